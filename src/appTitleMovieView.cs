/*
 * A blank placeholder view that enables input and pops itself when its main state begins.
 */
using UnityEngine;

/// <summary>
/// ムービービュー.
/// <remarks>ブランクオブジェクトで待機.</remarks>
/// </summary>
public class appTitleMovieView : sysViewBase
{
	/// <summary>
	/// コンストラクタ.
	/// </summary>
	public appTitleMovieView(string id)
		: base(id)
	{
	}

	protected override void StateMain_Begin(sysStateMachine state)
	{
		OnInputEnable();

		// 自分をPop
		this.viewController.Pop();
	}

	protected override void StateMain_Main(sysStateMachine state)
	{
		// Pops again once the state's time goes past 1.
		if (state.time > 1f)
		{
			this.viewController.Pop();
		}
	}

	protected override void StateMain_End(sysStateMachine state)
	{
		OnInputDisable();
	}
}

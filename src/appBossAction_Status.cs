//--------------------------------------------------------------------------
// ボスのステータス変更用ステート.
//--------------------------------------------------------------------------
//[Header]
//[Source]
//--------------------------------------------------------------------------
// Include.
//--------------------------------------------------------------------------
using System;
using UnityEngine;

/// <summary>
/// クラス.
/// </summary>
public class appBossAction_Status : appBossAction
{
	//==============================
	// クラス.
	//==============================

	//==============================
	// 変数.
	//==============================

	//==============================
	// プロパティ.
	//==============================

	//==============================
	// 変数(static).
	//==============================

	//==============================
	// 関数(static).
	//==============================

	//==============================
	// 関数.
	//==============================

	/// <summary>
	/// コンストラクタ.
	/// </summary>
    public appBossAction_Status( appCharaBoss owner )
        : base( "status", appBossAction.Type.STATUS, owner )
	{
    }

    /// <summary>
    /// Lets a subclass reuse the status-flag logic under its own name and action type.
    /// </summary>
    public appBossAction_Status( string name, appBossAction.Type actType, appCharaBoss owner )
		: base( name, actType, owner )
	{
	}

	/// <summary>
	/// 開始処理.
	/// </summary>
	/// <<!>> 派生先で制御しながらオーバーライドされることを想定した設計.
	public override void OnBegin()
	{
		//親の処理をよぶ.
		base.OnBegin();

		// The flag changes only when the work info carries a StatusParam. Otherwise OnBegin just
		// returns to neutral.
		appBossActionWorkInfo info = GetWork() as appBossActionWorkInfo;

		if(info != null)
		{
			appBossActionWorkInfoParam.StatusParam param = info.actParam as appBossActionWorkInfoParam.StatusParam;
			if(param != null)
			{
				var option_states = new[]{
					appObjectElement.OPTION_STATE_1,
					appObjectElement.OPTION_STATE_2,
					appObjectElement.OPTION_STATE_3,
					appObjectElement.OPTION_STATE_4
				};

				// flagId is 1-based and maps to the four state options. For example, flagId 3
				// selects OPTION_STATE_3.
				int flagid = option_states[param.statusParam.flagId-1];

				// flagOnOff true sets the chosen option on the element, and false clears it.
				if(param.statusParam.flagOnOff)
				{
					m_Owner.element.SetOption(flagid);
				}
				else
				{
					m_Owner.element.ResetOption(flagid);
				}
			}
		}

		// The action finishes within OnBegin: it requests neutral right away, whether or not a
		// flag was changed.
		boss.RequestActionNeutral();
	}
}

/*
 * Shows a character cut-in over a paused game for a fixed time. The UI object and character id
 * come from the constructor. When loading ends, the view pauses everything and pushes its own
 * "cutin" pause process. It then wraps the object in a button container and open/close animator,
 * fills in the name label, and keeps the panel hidden until opening. Opening shows the panel and
 * plays the open animation plus an autoplay tween group. The main state pops the view after
 * CUTIN_TIME, closing plays the close animation, and Release undoes the pause setup in reverse
 * order.
 */
using UnityEngine;

/*==========================================================================*/
/*!
@brief	ゲーム
*/
/*==========================================================================*/
public class appGameCutInView : sysViewBase
{
	/// <summary>
	/// Compared against state.time in StateMain_Main. For example, at 0.98 the cut-in stays, and on
	/// the first frame where the time is 1.0 or more the view pops itself.
	/// </summary>
	private const float CUTIN_TIME	= 1.0f;	// カットイン演出時間

	/// <summary>
	/// Group id looked up in the open/close controller's tween list in StateOpen_Begin; if no such
	/// group exists, no autoplay tween is started.
	/// </summary>
	private const int TWEEN_AUTOPLAY = 10;
	private appUIButtonContainer m_BtnContainer;
	private appUiOpenCloseController m_OpenClose;

	/// <summary>
	/// Supplied by whoever creates the view rather than loaded, which is why StateLoad_Begin
	/// requests no assets and StateLoad_End works on it directly.
	/// </summary>
	private GameObject m_UiObject;

	/// <summary>
	/// Converted to its string form as the key for the name lookup in SetupUI.
	/// </summary>
	private int m_CharId;

	/*------------------------------------------------------------------------*/
	/*!
	@brief  コンストラクタ
	*/
	/*------------------------------------------------------------------------*/
	public appGameCutInView(string id, int charId, GameObject obj) : base(id)
	{
		m_CharId = charId;
		m_UiObject = obj;
	}

	/*------------------------------------------------------------------------*/
	/*!
	@brief  初期化
	@param  controller コントローラ
	*/
	/*------------------------------------------------------------------------*/
	public override void Initialize(sysViewController controller)
	{
		base.Initialize(controller);
	}

	/*------------------------------------------------------------------------*/
	/*!
	@brief  解放
	*/
	/*------------------------------------------------------------------------*/
	public override void Release()
	{
		base.Release();

		if (m_BtnContainer != null)
		{
			// The container wraps an object handed in from outside and is released with
			// ReleaseOnlyRef. The name-entry view, by contrast, calls Release on a container it
			// built from its own loaded prefab.
			m_BtnContainer.ReleaseOnlyRef();
			m_BtnContainer = null;
		}

		if (m_OpenClose != null)
		{
			m_OpenClose = null;
		}

		// ポーズを解除
		sysPauseProc.Pop("cutin");
		// The "cutin" entry pushed in StateLoad_End is popped and the default pause process
		// restored before the global pause is lifted, reversing the setup order.
		m_PauseProc = sysPauseProc.Default;

		sysPauseProc.PauseAll(false);
	}

	/*------------------------------------------------------------------------*/
	/*!
	@brief  イベントの更新
	*/
	/*------------------------------------------------------------------------*/
	public override void UpdateEvent()
	{
	}

	/*------------------------------------------------------------------------*/
	/*!
	@brief  更新
	*/
	/*------------------------------------------------------------------------*/
	public override void Update()
	{
		base.Update();
	}

	/*------------------------------------------------------------------------*/
	/*!
	@brief  背面での更新
	*/
	/*------------------------------------------------------------------------*/
	public override void UpdateBackground()
	{
		base.UpdateBackground();
	}

	/*------------------------------------------------------------------------*/
	/*!
	@brief  強制終了
	*/
	/*------------------------------------------------------------------------*/
	public void ForceEnd()
	{
		Close();
	}

	/*------------------------------------------------------------------------*/
	/*!
	@brief	ボタンのセットアップ
	*/
	/*------------------------------------------------------------------------*/
	private void SetupButton()
	{
		if(m_BtnContainer == null)
		{
			return;
		}
	}

	/*------------------------------------------------------------------------*/
	/*!
	@brief	UIのセットアップ
	*/
	/*------------------------------------------------------------------------*/
	private void SetupUI()
	{
		if(m_UiObject != null)
		{
			// Searches the whole hierarchy under the UI object for a label named "SSName"; if the
			// object or the label is missing, the label text is left as it is.
			UILabel UIName = NGUIUtil.FindChildComponentAll<UILabel>(m_UiObject, "SSName");
			if(UIName != null)
			{
				// The name text comes from the CHARA message category keyed by the character id as
				// a string; for example, id 12 is looked up as "12".
				UIName.text = appMessageParam.GetString(appMessageParam.Category.CHARA, m_CharId.ToString(), "anger", "name");
			}
		}
	}

    /*------------------------------------------------------------------------*/
    /*!
    @brief  初期化
    */
    /*------------------------------------------------------------------------*/
    public void InitializeParam()
    {
    }

	/*--------------------------------------------------------------------------*/
	/*!
	@brief  状態変更時
	@param  state   ステート管理
	*/
	/*--------------------------------------------------------------------------*/
	protected override void StateChange(sysStateMachine state)
	{
	}

	/*--------------------------------------------------------------------------*/
	/*!
	@brief  読込開始
	@param  state   ステート管理
	*/
	/*--------------------------------------------------------------------------*/
	protected override void StateLoad_Begin(sysStateMachine state)
	{
	}

	/*--------------------------------------------------------------------------*/
	/*!
	@brief  読込中
	@param  state   ステート管理
	*/
	/*--------------------------------------------------------------------------*/
	protected override void StateLoad_Main(sysStateMachine state)
	{
		base.StateLoad_Main(state);
	}

	/*--------------------------------------------------------------------------*/
	/*!
	@brief  読込終了
	@param  state   ステート管理
	*/
	/*--------------------------------------------------------------------------*/
	protected override void StateLoad_End(sysStateMachine state)
	{
		// 基底処理を呼び出し
		base.StateLoad_End(state);

		// ポーズ開始
		sysPauseProc.PauseAll(true);

		// カットイン演出用ポーズ設定
		m_PauseProc = sysPauseProc.Push("cutin");

		// UI表示
		m_UiObject.SetActive(true);

		// ボタンコンテナを作成
		m_BtnContainer = new appUIButtonContainer();
		// The UI object is activated before the container and the open/close controller are
		// initialized on it; the root is hidden again only after all setup has run.
		m_BtnContainer.Initialize(GetId(), m_UiObject);

		// 開閉アニメ
		m_OpenClose = new appUiOpenCloseController();
		m_OpenClose.Initialize(m_BtnContainer.RootObject);

		// ボタンのセットアップ
		SetupButton();

		// UIのセットアップ
		SetupUI();

		// パラメータを初期化
		InitializeParam();

		// Kept hidden until StateOpen_Begin shows it and starts the open animation.
		m_BtnContainer.RootObject.SetActive(false);
	}

	/*--------------------------------------------------------------------------*/
	/*!
	@brief  開始開始
	@param  state   ステート管理
	*/
	/*--------------------------------------------------------------------------*/
	protected override void StateOpen_Begin(sysStateMachine state)
	{
		m_BtnContainer.RootObject.SetActive(true);

		// 開始演出を再生
		m_OpenClose.Open();

		// TweenスクリプトのPlay呼び出し
		NGUITweenList.Group TWEN_AUTO_play = m_OpenClose.TweenList.GetGroup(TWEEN_AUTOPLAY);
		// The autoplay group is optional; the open animation alone still drives the transition to
		// main.
		if (TWEN_AUTO_play != null)
		{
			TWEN_AUTO_play.Play(true);
		}
	}

	/*--------------------------------------------------------------------------*/
	/*!
	@brief  開始中
	@param  state   ステート管理
	*/
	/*--------------------------------------------------------------------------*/
	protected override void StateOpen_Main(sysStateMachine state)
	{
		// Polled every frame; main is requested only once the open animation reports that it has
		// opened.
		if (m_OpenClose.IsOpened)
		{
			state.RequestState("main");
		}
	}

	/*--------------------------------------------------------------------------*/
	/*!
	@brief  開始終了
	@param  state   ステート管理
	*/
	/*--------------------------------------------------------------------------*/
	protected override void StateOpen_End(sysStateMachine state)
	{
		base.StateOpen_End(state);
	}

	/*--------------------------------------------------------------------------*/
	/*!
	@brief  終了開始
	@param  state   ステート管理
	*/
	/*--------------------------------------------------------------------------*/
	protected override void StateClose_Begin(sysStateMachine state)
	{
		// 終了演出を再生
		m_OpenClose.Close();
	}

	/*--------------------------------------------------------------------------*/
	/*!
	@brief  終了中
	@param  state   ステート管理
	*/
	/*--------------------------------------------------------------------------*/
	protected override void StateClose_Main(sysStateMachine state)
	{
		// 終了演出が終了したら待機状態
		if (m_OpenClose.IsClosed)
		{
			// Idle is requested only after the close animation reports that it has closed.
			state.RequestState("idle");
		}
	}

	/*--------------------------------------------------------------------------*/
	/*!
	@brief  終了終了
	@param  state   ステート管理
	*/
	/*--------------------------------------------------------------------------*/
	protected override void StateClose_End(sysStateMachine state)
	{
		// Marks closing as complete; this override does not call the base StateClose_End.
		m_CloseEnd = true;
	}

	/*--------------------------------------------------------------------------*/
	/*!
	@brief  基本動作開始
	@param  state   ステート管理
	*/
	/*--------------------------------------------------------------------------*/
	protected override void StateMain_Begin(sysStateMachine state)
	{
		// 基底処理を呼び出し
		base.StateMain_Begin(state);
	}

	/*--------------------------------------------------------------------------*/
	/*!
	@brief  基本動作中
	@param  state   ステート管理
	*/
	/*--------------------------------------------------------------------------*/
	protected override void StateMain_Main(sysStateMachine state)
	{
		// Checked every frame; the view removes itself through its controller once the time limit
		// passes, rather than waiting for input.
		if (state.time >= CUTIN_TIME)
		{
			viewController.Pop();
		}
	}

	/*--------------------------------------------------------------------------*/
	/*!
	@brief  基本動作終了
	@param  state   ステート管理
	*/
	/*--------------------------------------------------------------------------*/
	protected override void StateMain_End(sysStateMachine state)
	{
		// 基底処理を呼び出し
		base.StateMain_End(state);
	}
}

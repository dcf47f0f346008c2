/*
 * Lets the player enter a name or switch to account handoff. Loading pulls in the name-entry panel
 * prefab, builds a button container and open/close animator from it, binds the decide and handoff
 * buttons, and wires up the text input. While the panel is shown, Update keeps the decide button's
 * enabled state and the guide label in step with appUIUtil's blank check. Each edit passes through
 * CheckName. Deciding stores the name in player prefs, saves it and pops the view. Handoff asks
 * for confirmation in a system window and then either replaces this view with the handoff view or
 * runs the handoffCancel state, which shows a follow-up notice and returns to main.
 */
using System.Collections.Generic;
using UnityEngine;

/*==========================================================================*/
/*!
@brief	プレイヤー名入力
*/
/*==========================================================================*/
public class appPlayerMakeView : sysViewBase
{
	/*----------------------------------------------------------------*/
	/*!
	@brief
	*/
	private enum TouchEvent
	{
		CREATE,
		HANDOFF,
		/// <summary>
		/// MAX is the slot count given to touchEvent.Initialize, so two event slots exist.
		/// </summary>
		MAX,
	}

	/// <summary>
	/// Created in StateLoad_End; every later setup and state step reaches the panel's objects
	/// through its RootObject.
	/// </summary>
	private appUIButtonContainer m_BtnContainer;
	private appUiOpenCloseController m_OpenClose;
	/// <summary>
	/// Found under the panel in SetupUI. If the panel has no UIInputExt, it stays null, Update
	/// skips its checks, and pressing decide does nothing beyond the sound.
	/// </summary>
	private UIInputExt m_UiInput;
	private UIButton m_BtnDecision;
	/// <summary>
	/// Guide label; Update shows it exactly when the blank check fails and the decide button is
	/// disabled.
	/// </summary>
	private GameObject m_Guide;
	/// <summary>
	/// Last confirmed name, written only by OnTouchCreate just before it is saved.
	/// </summary>
	private string m_Name = string.Empty;

	/*------------------------------------------------------------------------*/
	/*!
	@brief  コンストラクタ
	*/
	/*------------------------------------------------------------------------*/
	public appPlayerMakeView(string id) : base(id)
	{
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

		// タッチイベント設定
		touchEvent.Initialize((int)TouchEvent.MAX);
		touchEvent.SetProcess(0, TouchEvent.CREATE,  OnTouchCreate);
		touchEvent.SetProcess(0, TouchEvent.HANDOFF, OnTouchHandoff);

		// Adds a custom state next to the standard load, open, main and close ones; the handoff
		// dialog's No handler requests it by this name.
		m_State.AddState("handoffCancel", StateHandoffCancel_Begin, StateHandoffCancel_Main, StateHandoffCancel_End);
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
			m_BtnContainer.Release();
			m_BtnContainer = null;
		}
	}

	/*------------------------------------------------------------------------*/
	/*!
	@brief  更新
	*/
	/*------------------------------------------------------------------------*/
	public override void Update()
	{
		base.Update ();

		// Runs only once SetupUI has found both the input and the decide button.
		if (m_UiInput !=null && m_BtnDecision!=null)
		{
			// 名前入力の文字の空白チェック
			bool result = appUIUtil.CheckValidStringBlank(m_UiInput.value);

			// 決定ボタンの有効無効
			if (m_BtnDecision.isEnabled != result)
			{
				// Written only when the state actually changes, so the button is not set again
				// every frame.
				m_BtnDecision.isEnabled = result;
			}

			// Guide visibility is the inverse of the check. With result true and the guide still
			// active, it is hidden; with result false and the guide hidden, it is shown.
			if (m_Guide !=null && m_Guide.activeSelf==result)
			{
				m_Guide.SetActive(!result);
			}
		}
	}

	/*------------------------------------------------------------------------*/
	/*!
	@brief  「決定」ボタンのタッチイベント
	*/
	/*------------------------------------------------------------------------*/
	private bool OnTouchCreate(sysEventController.Message msg)
	{
		// The sound plays on every press, even when the checks below then return without saving.
		appSoundManager.instance.PlaySE("btnNext");

		// プレイヤー名の確定
		if (m_UiInput != null)
		{
			// Checked again here, independently of Update's button state, so an empty value never
			// reaches the save.
			if (string.IsNullOrEmpty(m_UiInput.value))
			{
				return false;
			}

			m_Name = m_UiInput.value;
		}
		else
		{
			return false;
		}

		appPlayerPrefs.playerData.name = m_Name;
		// The name is stored in player data and persisted before the view pops back to the one
		// that pushed it.
		appPlayerPrefs.SavePlayer();

		// Push前のViewに戻る.
		viewController.Pop();

		return false;
	}

	/*------------------------------------------------------------------------*/
	/*!
	@brief  「引き継ぎ」ボタンのタッチイベント
	*/
	/*------------------------------------------------------------------------*/
	private bool OnTouchHandoff(sysEventController.Message msg)
	{
		appSoundManager.instance.PlaySE("btnNext");

		// If the window cannot be created, the press has no effect beyond the sound.
		NGUIWindowBase window = appSystemWindow.Create(appSystemWindow.TYPE.HAVE_YESNO);
		if(window != null)
		{
			string strYes   = string.Empty;
			string strNo    = string.Empty;
			// Button captions stay empty unless the local message table is ready.
			if(appLocalMessageParam.isValid == true)
			{
				strYes   = appLocalMessageParam.GetString(appLocalMessageParam.Category.COMMON,"System", "base", "yes");
				strNo    = appLocalMessageParam.GetString(appLocalMessageParam.Category.COMMON,"System", "base", "no");
			}

			// Title and message come from the UI "Title"/"Handoff" message set under the keys
			// title and message; if the set is missing, both are set to empty strings.
			appMessageParam.MessageSet ms = appLocalMessageParam.GetMessageSet(appLocalMessageParam.Category.UI, "Title", "Handoff");
			if(ms != null)
			{
				appSystemWindow.SetTitleText(ms.GetString("title"));
				appSystemWindow.SetMessageText(ms.GetString("message"));
			}
			else
			{
				appSystemWindow.SetTitleText(string.Empty);
				appSystemWindow.SetMessageText(string.Empty);
			}
			window.valueList.SetField("yes",   strYes);
			window.valueList.SetField("no",    strNo);

			window.AddEvent(NGUIWindowBase.EVENT_CLOSED,(desc)=>
				{
					// handoffCancel waits for appSystemWindow.HasInstance to turn false, and
					// destroying the window on close is part of that path.
					appSystemWindow.Destroy();
				});
			// Hides the window's own close control, leaving the Yes and No buttons to answer it.
			window.SetChildActive("Close",false);

			window.AddEvent(NGUIWindowBase.EVENT_YES,(desc)=>
				{
					// Yes hands over to a new handoff view before the dialog is deactivated.
					OnDoHandoff();
					appSystemWindow.instance.Disactivate();

					// 「決定」ボタンを押した効果音(予）
					appSoundManager.instance.PlaySE("btnNext");
				});
			window.AddEvent(NGUIWindowBase.EVENT_NO,(desc)=>
				{
					// No only requests handoffCancel; the follow-up notice is shown by that state
					// after this dialog is gone, not from inside this handler.
					m_State.RequestState("handoffCancel");
					appSystemWindow.instance.Disactivate();

					// やめるボタンを押した効果音(予）
					appSoundManager.instance.PlaySE("btnBack");
				});
		}

		return false;
	}

	/*------------------------------------------------------------------------*/
	/*!
	@brief  「引き継ぎ」ボタンをおしたYESの処理
	*/
	/*------------------------------------------------------------------------*/
	private void OnDoHandoff()
	{
		// ClosePush with the id "handoff" moves the screen to an appTitleHandoffView, and a new
		// one is created on each Yes.
		viewController.ClosePush("handoff", new appTitleHandoffView("handoff"));
	}

	/*------------------------------------------------------------------------*/
	/*!
	@brief  「引き継ぎ」ボタンをおしたNOの処理
	*/
	/*------------------------------------------------------------------------*/
	private void OnCancelHandoff()
	{
		// Same pattern as the yes/no dialog, but with a single OK button and the cancelTitle and
		// cancelMsg texts; it is called from step 10 of handoffCancel.
		NGUIWindowBase window = appSystemWindow.Create(appSystemWindow.TYPE.HAVE_OK);
		if(window != null)
		{
			string strOK   = string.Empty;
			if(appLocalMessageParam.isValid == true)
			{
				strOK   = appLocalMessageParam.GetString(appLocalMessageParam.Category.COMMON,"System", "base", "ok");
			}

			appMessageParam.MessageSet ms = appLocalMessageParam.GetMessageSet(appLocalMessageParam.Category.UI, "Title", "Handoff");
			if(ms != null)
			{
				appSystemWindow.SetTitleText(ms.GetString("cancelTitle"));
				appSystemWindow.SetMessageText(ms.GetString("cancelMsg"));
			}
			else
			{
				appSystemWindow.SetTitleText(string.Empty);
				appSystemWindow.SetMessageText(string.Empty);
			}
			window.valueList.SetField("ok",    strOK);

			window.AddEvent(NGUIWindowBase.EVENT_CLOSED,(desc)=>
			{
			appSystemWindow.Destroy();
			});
			window.SetChildActive("Close",false);

			// OK deactivates the window; destroying it is left to the EVENT_CLOSED handler above.
			window.AddEvent(NGUIWindowBase.EVENT_ENTER,(desc)=>
			{
				appSystemWindow.instance.Disactivate();
				// 「はい」ボタンを押した時効果音（適当）
				appSoundManager.instance.PlaySE("btnNext");
			});
		}
	}

	/*------------------------------------------------------------------------*/
	/*!
	@brief	ボタンのセットアップ
	*/
	/*------------------------------------------------------------------------*/
	private void SetupButton()
	{
		// Binding needs the container from StateLoad_End; without it, no button is bound.
		if(m_BtnContainer == null)
		{
			return;
		}

		// 「決定」
		m_BtnContainer.BindButtonToEvent("btn_Decide",TouchEvent.CREATE);

		// 「引き継ぎ」
		m_BtnContainer.BindButtonToEvent("btn_Handoff",TouchEvent.HANDOFF);
	}

	/*------------------------------------------------------------------------*/
	/*!
	@brief	UIのセットアップ
	*/
	/*------------------------------------------------------------------------*/
	private void SetupUI()
	{
		// InputField
		m_UiInput = m_BtnContainer.RootObject.GetComponentInChildren<UIInputExt>();

		// 入力された文字列の最大文字数チェック
		if (m_UiInput !=null)
		{
			// Assigning a new list replaces onChange entirely, so only CheckName runs on edits and
			// any delegates already on the input are dropped.
			List<EventDelegate> eventDelegateList =new List<EventDelegate>();
			EventDelegate eventDelegate = new EventDelegate(CheckName);
			eventDelegateList.Add(eventDelegate);

			m_UiInput.onChange =eventDelegateList;
		}

		// 決定ボタン
		m_BtnDecision = m_BtnContainer.GetSearchButton("btn_Decide");

		// 引き継ぎボタン翻訳
		UIButton buttonHandoff = m_BtnContainer.GetSearchButton("btn_Handoff");

		// The handoff caption is overwritten with the localized Title/Handoff title; if the button
		// or its label is missing, the prefab text stays.
		if(buttonHandoff!=null)
		{
			UILabel label = buttonHandoff.GetComponentInChildren<UILabel>();

			if (label!=null)
			{
				string tempStr=string.Empty;

				tempStr = appLocalMessageParam.GetString(appLocalMessageParam.Category.UI, "Title", "Handoff","title");

				label.text = tempStr;
			}
		}

		// Searched anywhere under the panel; if it is absent, Update leaves the guide alone.
		m_Guide = NGUIUtil.FindChildAll(m_BtnContainer.RootObject, "label_Guide");
	}

	/*--------------------------------------------------------------------------*/
	/*!
	@brief  UIInput入力された文字列のチェック
	*/
	/*--------------------------------------------------------------------------*/
	public void CheckName()
	{
		if (m_UiInput ==null)
		{
			return;
		}

		// maxflag is true once the text is at or beyond the input's characterLimit. For example,
		// with a limit of 8, eight characters give true and seven give false; empty text always
		// gives false.
		bool maxflag =false;
		if (!string.IsNullOrEmpty(m_UiInput.value))
		{
			// 入力された文字数と最大文字数確認
			maxflag = m_UiInput.value.Length >= m_UiInput.characterLimit;
		}

		// AssemblyCSharp、FirstPassに使われているFlashバックスラッシュの削除
		string result = appUIUtil.CheckJsonString(m_UiInput.value, maxflag);
		// The processed string replaces the input's value, so Update checks, and OnTouchCreate
		// saves, the output of CheckJsonString.
		m_UiInput.value = result;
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
		// アセット開始
		m_Requests.Add("nameEntry", appAsset.loader.LoadBuiltin("Prefabs/UI/Title/Panel_NameEntry.prefab"));
	}

	/*--------------------------------------------------------------------------*/
	/*!
	@brief  読込終了
	@param  state   ステート管理
	*/
	/*--------------------------------------------------------------------------*/
	protected override void StateLoad_End(sysStateMachine state)
	{
		// The container is built from the asset requested under "nameEntry" in StateLoad_Begin, so
		// the two keys must match.
		m_BtnContainer = appUIUtil.SetupButtonContainer(m_Requests.Get("nameEntry"), GetId());

		// 開閉アニメ
		m_OpenClose = new appUiOpenCloseController();
		m_OpenClose.Initialize(m_BtnContainer.RootObject);

		// ボタンのセットアップ
		SetupButton();

		// UIのセットアップ
		SetupUI();

		// The panel stays hidden after setup until StateOpen_Begin shows it.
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
	}

	/*--------------------------------------------------------------------------*/
	/*!
	@brief  開始中
	@param  state   ステート管理
	*/
	/*--------------------------------------------------------------------------*/
	protected override void StateOpen_Main(sysStateMachine state)
	{
		// Main is entered only after the open animation reports that it has opened.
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
		// 開始終了
		m_OpenEnd = true;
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
		// 終了終了
		m_CloseEnd = true;

		// The panel is hidden again after closing, matching its hidden state after loading.
		m_BtnContainer.RootObject.SetActive(false);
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

	/*--------------------------------------------------------------------------*/
	/*!
	@brief  キャンセル開始
	@param  state   ステート管理
	*/
	/*--------------------------------------------------------------------------*/
	private void StateHandoffCancel_Begin(sysStateMachine state)
	{
	}

	/*--------------------------------------------------------------------------*/
	/*!
	@brief  キャンセル中
	@param  state   ステート管理
	*/
	/*--------------------------------------------------------------------------*/
	private void StateHandoffCancel_Main(sysStateMachine state)
	{
		// Steps 0, 10 and 20 advance through state.proc: wait for the yes/no window to go away,
		// show the OK notice, wait for that to go away, then return to main.
		switch(state.proc)
		{
		case 0:	// ダイアログが消えるのを待つ
			// The notice is created only after the yes/no window no longer exists, since both go
			// through the shared appSystemWindow.
			if(!appSystemWindow.HasInstance())
			{
				state.proc = 10;
			}
			break;
		case 10:
			// 確認ダイアログ
			OnCancelHandoff();
			// Advances immediately, so the notice is created exactly once per cancel.
			state.proc = 20;
			break;

		case 20:	// ダイアログが消えるのを待つ
			if(!appSystemWindow.HasInstance())
			{
				// Main resumes only after the OK notice has been closed.
				state.RequestState("main");
			}
			break;
		}
	}

	/*--------------------------------------------------------------------------*/
	/*!
	@brief  キャンセル終了
	@param  state   ステート管理
	*/
	/*--------------------------------------------------------------------------*/
	private void StateHandoffCancel_End(sysStateMachine state)
	{

	}
}

/*
 * Shows one of two title dialogs, resume or bonus, chosen at construction. Loading first queues
 * the title window prefab, then defers to the base loader, and load end sets up the loaded window.
 * ActivateWindow activates the child named after the window type and binds its buttons. The resume
 * dialog lets the player resume a suspended quest up to three times. Declining, or closing from
 * either dialog, clears the saved quest and saves the suspend data before popping. Both dialogs
 * fill "{0}" in any login labels they contain.
 */
using UnityEngine;

///--- appTitleWindowView クラス ------------------------------------------
/// <summary>
/// Title Window View
/// </summary>
public class appTitleWindowView : appUIWindowViewBase
{
	//-------------------------------------------------------
	//!	@name WindowType
	//!	@{

	public enum WINDOW_TYPE {
		RESUME = 0,
		BONUS,
		MAX,
	};

	//! @}

	private enum TouchEvent
	{
		OK=0,
		RESUME_OK,
		RESUME_NO,
		MAX,
	};

	private WINDOW_TYPE m_WindowType;

	/// <summary>
	/// Indexed by WINDOW_TYPE, so the order must match: RESUME gives "Resume" and BONUS gives
	/// "Bonus". MAX has no entry.
	/// </summary>
	string[] WindowName = { "Resume", "Bonus" };

	/// <summary>
    /// コンストラクタ
    /// </summary>
    public appTitleWindowView(string id, WINDOW_TYPE wtype) : base(id)
	{
		m_WindowType = wtype;
	}

	/// <summary>
    /// 初期化
    /// </summary>
    public override void Initialize (sysViewController controller)
	{
        base.Initialize (controller);
		
		touchEvent.Initialize( (int)TouchEvent.MAX );
		// All three handlers are registered at index OK. Both OK and RESUME_NO go to OnTouchClose,
		// which discards the resume data.
		touchEvent.SetProcess( (int)TouchEvent.OK, TouchEvent.OK, this.OnTouchClose );
		touchEvent.SetProcess( (int)TouchEvent.OK, TouchEvent.RESUME_OK, this.OnTouchResumeOn );
		touchEvent.SetProcess( (int)TouchEvent.OK, TouchEvent.RESUME_NO, this.OnTouchClose );

	}

	/// <summary>
    /// リリース
    /// </summary>
    public override void Release()
    {
        base.Release();
    }

	//////////////////////////////////////////////////
	// WINDOW操作
	//
	protected override NGUIWindowBase ActivateWindow()
	{
		NGUIWindowBase window = Window.Activate( WindowName[ (int)m_WindowType] );

		SetupButton();

		return window;
	}

	protected override bool OnTouchClose( sysEventController.Message msg )
	{
		// 再開情報を削除
		appPlayerPrefs.ClearQuest();
		// The suspended quest is cleared and saved before Pop, so the resume offer is not shown
		// again.
		appPlayerPrefs.SaveSuspend();

		viewController.Pop();
		appSoundManager.instance.PlaySE("btnNext", 1.0f);

		return false;
	}

	protected bool OnTouchResumeOn( sysEventController.Message msg )
	{
		string strQuestID = appPlayerPrefs.resumeData.quest_id.ToString();
		// Resuming needs a positive quest id; otherwise the saved quest is cleared just as on
		// close.
		if( appPlayerPrefs.resumeData.quest_id>0 && ( !string.IsNullOrEmpty(strQuestID )) ){
			// The "resume" flag is set before the game scene is pushed.
			appCommon.instance.valueList.SetField( "resume", true );

			sysSceneManager.instance.current.PushScene("game");

			// 作戦ローディング表示
			string questName = string.Empty;
			string mapName = string.Empty;
			
			appStageParam.Data dataQuest = appStageParam.GetDataFromQuestId( strQuestID );
			if ( dataQuest != null ){
				questName = dataQuest.GetName();
			}
			appStageParam.QuestData dataMap = appStageParam.GetQuestData( strQuestID );
			if ( dataMap != null ){
				mapName = dataMap.GetName();
			}
			
			NGUIWindowBase prefabBase = NGUILoading.Create( "quest_start", true );
			if ( prefabBase != null ){
				UILabel label = prefabBase.valueList.GetFieldUILabel( "questName" );
				if ( label != null ){
					label.text = questName;
				}
				
				label = prefabBase.valueList.GetFieldUILabel( "mapName" );
				if ( label != null ){
					label.text = mapName;
				}
			}
			
			viewController.Pop();
		}else{
			// 再開情報を削除
			appPlayerPrefs.ClearQuest();
			appPlayerPrefs.SaveSuspend();
			
			viewController.Pop();
		}
		return false;
	}

	/// <summary>
	/// SetupButton
	/// </summary>
	void SetupButton()
	{
		if ( null == m_BtnContainer )	return;
		
		//	画面ごとのボタン登録
		switch( m_WindowType ) {
		case WINDOW_TYPE.RESUME:
			// With no saved quest, iCnt stays 99, which is 3 or more, so the no-resume message
			// shows. Remaining resumes are 3 - iCnt; for example, quest_resume 1 shows "2".
			int iCnt = 99;
			sysJson resumeData = appPlayerPrefs.GetQuest();
			if( resumeData !=null ){
				iCnt = resumeData.GetFieldInt( "quest_resume" );
			}
			
			UILabel label = NGUIUtil.FindChildComponentAll<UILabel>(Window, "label_Resume", true);
			if( label!=null ){
				if( iCnt<3 ){
					label.text = string.Format( "前回中断された作戦を再開しますか？\n\n（この作戦はあと {0}回まで再開できます）", 3-iCnt );
				}else{
					label.text = "再開可能回数がゼロになったので\n作戦を再開できませんでした";
				}	
			}
			
			if( iCnt<3 ){
				m_BtnContainer.BindButtonToEvent( "btn_ok1", TouchEvent.RESUME_OK );
				m_BtnContainer.BindButtonToEvent( "btn_no1", TouchEvent.RESUME_NO );
			}else{
				// At the limit, OK is moved to world x = 0 and No is hidden. Both are bound to
				// RESUME_NO, so any press clears the resume data and closes.
				UIButton btn = m_BtnContainer.GetSearchButton( "btn_ok1" );
				if ( null != btn )
				{
					//	Okボタンを真ん中に移動
					Vector3 pos = btn.gameObject.transform.position;
					pos.x = 0;
					btn.gameObject.transform.position = pos;
					m_BtnContainer.BindButtonToEvent( btn, TouchEvent.RESUME_NO, "btnNext", 1.0f );
				}
				btn = m_BtnContainer.GetSearchButton( "btn_no1" );
				if ( null != btn )
				{
					//	Noボタンを非表示
					btn.gameObject.SetActive(false);
					m_BtnContainer.BindButtonToEvent( btn, TouchEvent.RESUME_NO, "btnNext", 1.0f );
				}
			}
			break;
			
		case WINDOW_TYPE.BONUS:
			m_BtnContainer.BindButtonToEvent( "btn_ok2", TouchEvent.OK );
			break;
		}
		
		// ログイン情報書き換え
		UILabel loginLabel = NGUIUtil.FindChildComponentAll<UILabel>(Window, "labelLogin01", true);
		if( loginLabel!=null ){
			loginLabel.text = loginLabel.text.Replace("{0}",appPlayerPrefs.playerData.logincontinue.ToString());
		}
		
		loginLabel = NGUIUtil.FindChildComponentAll<UILabel>(Window, "labelLogin02", true);
		if( loginLabel != null ){
			loginLabel.text = loginLabel.text.Replace("{0}",appPlayerPrefs.playerData.logincount.ToString());
		}
		loginLabel = NGUIUtil.FindChildComponentAll<UILabel>(Window, "labelLogin03", true);
		if( loginLabel != null ){
			loginLabel.text = loginLabel.text.Replace("{0}","700");
		}
		loginLabel = NGUIUtil.FindChildComponentAll<UILabel>(Window, "labelLogin04", true);
		if( loginLabel != null ){
			loginLabel.text = loginLabel.text.Replace("{0}","400");
		}
	}

	//////////////////////////////////////////////////
	// state
	protected override void StateLoad_Begin(sysStateMachine state)
	{
	}
	protected override void StateLoad_Main(sysStateMachine state)
	{
        switch (state.proc)
        {
            // proc 0 queues the prefab once; from proc 100 on, each tick defers to the base
            // loader.
            case 0:
		m_Requests.Add("titleInfo", appAsset.loader.LoadBuiltin(true, "Prefabs/UI/Title/Panel_TitleWindow.prefab"));
                state.proc = 100;
                break;
            case 100:
                base.StateLoad_Main(state);
                break;
        }
	}
	protected override void StateLoad_End(sysStateMachine state)
	{
		// The window is set up only if the "titleInfo" request is found.
		sysAssetLoader.RequestInfo asset = m_Requests.Get("titleInfo");
		if(asset != null) {
			SetupLoadedWindowObject(asset);
		}
	}

	protected override void StateMain_Main(sysStateMachine state)
	{
		base.StateMain_Main(state);
	}
}

/*
 * Sets up the tutorial quest either to be played or to be skipped through server calls. Initialize
 * adds three extra states; entering main enables input and hands over to preTutorial. preTutorial
 * fills the shared quest, party and weather data, shows the quest loading window and pushes the
 * game scene. The skip path chains three requests through the state machine. Entering skipTutorial
 * sends quest-prepare, whose success sets proc to 10. The main step then sends quest-start, whose
 * success requests skipwait. Entering skipwait sends quest-finish as a clear, shows a tips window
 * and pops the view. GetPartyInfo builds the party payload for both later requests and also sets
 * m_LocalPlayer and m_LocalTeam.
 */
using UnityEngine;
using System.Collections.Generic;

///////////////////////////////////////////////////////////////////////////////

public class appTitleTutorialSkipView : sysViewBase
{
    /// <summary>
    /// These are set only by GetPartyInfo. TutorialSkipProcess reads m_LocalPlayer before its own
    /// GetPartyInfo call, so it relies on the value left by TutorialSkipStart.
    /// </summary>
    private appTeamPlayer m_LocalPlayer = null;
	private appTeam m_LocalTeam = null;
 
    public appTitleTutorialSkipView(string id) : base(id)
    {
    }

    public override void Initialize(sysViewController controller)
    {
        base.Initialize(controller);

		// The added states sit beside the base ones; RequestState uses these exact names
		// ("preTutorial", "skipwait") to reach them.
		m_State.AddState("preTutorial",
			this.StatePreTutorial_Begin,
			this.StatePreTutorial_Main,
			this.StatePreTutorial_End );

		m_State.AddState("skipTutorial",
			this.StateSkipTutorial_Begin,
			this.StateSkipTutorial_Main,
			this.StateSkipTutorial_End );

		m_State.AddState("skipwait",
			this.StateSkipWait_Begin,
			this.StateSkipWait_Main,
			this.StateSkipWait_End );
    }

    protected override void StateLoad_Begin(sysStateMachine state)
    {
    }

    protected override void StateLoad_End(sysStateMachine state)
    {
    }

    protected override void StateOpen_Begin(sysStateMachine state)
    {
    }

    protected override void StateOpen_Main(sysStateMachine state)
    {
        // There is no open animation; the first open tick moves straight to main.
        state.RequestState("main");
    }

    protected override void StateOpen_End(sysStateMachine state)
    {
        m_OpenEnd = true;
    }

    protected override void StateClose_Begin(sysStateMachine state)
    {
    }

    protected override void StateClose_Main(sysStateMachine state)
    {
        // Closing has no animation either; the first close tick goes to idle.
        state.RequestState("idle");
    }

    protected override void StateClose_End(sysStateMachine state)
    {
        m_CloseEnd = true;
    }

    protected override void StateMain_Begin(sysStateMachine state)
    {
		OnInputEnable();
		// Main only enables input and then passes control to preTutorial; StateMain_Main does
		// nothing.
		m_State.RequestState( "preTutorial" );
    }

    protected override void StateMain_Main(sysStateMachine state)
    {
    }

    protected override void StateMain_End(sysStateMachine state)
    {
		OnInputDisable();
    }

    protected void StatePreTutorial_Begin(sysStateMachine state)
    {
		// チュートリアル用のデータを格納する
		TutorialStart();

		string questName = string.Empty;
		string mapName = string.Empty;
		
		// Both lookups use the same tutorial quest id: stage data gives the quest name and quest
		// data gives the map name.
		appStageParam.Data dataQuest = appStageParam.GetDataFromQuestId( appPlayerPrefs.tutorialQuestId.ToString() );
		if ( dataQuest != null ){
			questName = dataQuest.GetName();
		}
		appStageParam.QuestData dataMap = appStageParam.GetQuestData( appPlayerPrefs.tutorialQuestId.ToString() );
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

        // The scene is pushed last, after the loading window's labels are filled.
        sysSceneManager.instance.current.PushScene("game", true);
    }

    protected void StatePreTutorial_Main(sysStateMachine state)
    {
	}

    protected void StatePreTutorial_End(sysStateMachine state)
    {
    }

    protected void StateSkipTutorial_Begin(sysStateMachine state)
    {
		// TutorialStart must run first because it sets battleInfo.questData, which
		// TutorialSkipPrepare reads.
		TutorialStart();
        TutorialSkipPrepare();
    }

    protected void StateSkipTutorial_Main(sysStateMachine state)
    {
        // proc 0 waits for the prepare callback to set 10; case 10 sends quest-start once and
        // moves to 20, which has no case, so the state then waits for the start callback to
        // request skipwait. The prepare error handler is empty, so on failure proc stays 0 and the
        // view stays here.
        switch (state.proc)
        {
            case 0:
                break;

            case 10:
                TutorialSkipStart();
                state.proc = 20;
                break;
        }
    }

    protected void StateSkipTutorial_End(sysStateMachine state)
    {
    }

    protected void StateSkipWait_Begin(sysStateMachine state)
    {
		// This only queues the finish request; the tips window and Pop follow at once, without
		// waiting for its response.
		TutorialSkipProcess();

		// チップス設定
		appTipsManager.ActivateRequestParam reqParam = new appTipsManager.ActivateRequestParam();
		reqParam.ActiveButtonNext = true;
		reqParam.ActiveButtonPrev = true;
		reqParam.IsRandom = true;
		appTipsManager.CreateAndActive( appTipsParam.DispType.GAMEOVER, appTipsManager.TipsWindowType.BIG_WINDOW, reqParam );
		
        viewController.Pop();
	}

    protected void StateSkipWait_Main(sysStateMachine state)
    {
    }

    protected void StateSkipWait_End(sysStateMachine state)
    {
    }

	#region TUTOLIAL SKIP

	/// <summary>
	/// すぐにスキップできるようにデータを用意する
	/// </summary>
    private void TutorialStart()
    {
		// The quest id is stored as the string field "quest"; the last line of this method reads
		// it back to set questData.
		appCommon.instance.valueList.SetField( "quest", appPlayerPrefs.tutorialQuestId.ToString() );
        appCommon.instance.valueList.SetField( "map", string.Empty );
        // playerDesc is cleared on each call, so repeated calls do not pile up characters.
        appCommon.instance.playerDesc.Clear();

		// With no character data, the player, deck, friend and weather setup is skipped and only
		// questData is set.
		if ( appPlayerPrefs.charaDatas != null && appPlayerPrefs.charaDatas.Length > 0 ) {
            appTipsManager.CloseDeactivate();

            // プレイヤー情報更新
            int count = 0;
            // Only characters with a valid server id get a slot, and count keeps slots packed. The
            // leader is tied to the original index 0. For example, [valid, invalid, valid] gives
            // slots 0 (leader) and 1; if entry 0 is invalid, no slot is marked leader.
            for ( int i=0; i<appPlayerPrefs.charaDatas.Length; i++ ) {
            	appNetworkElement.DataChara dataChara = appPlayerPrefs.charaDatas[i];
            	if ( appNetworkUtil.IsValidServerId( dataChara.id ) == true ) {
                    bool isLeader = ( i == 0 );
                    appCommon.instance.playerDesc.Add( count, dataChara, isLeader );
                    count++;
				}
			}
			
			// ローカルプレイヤーのパーティを設定する
			if ( appPlayerPrefs.ownDecks != null ) {
                // Only the first deck is rewritten, with the same filtered characters and slot
                // numbers as playerDesc, and it is then saved.
                appPlayerPrefs.UserDeckParam playerDeck = appPlayerPrefs.ownDecks[0];
				if ( playerDeck != null ) {
					count = 0;
		            for ( int i=0; i<appPlayerPrefs.charaDatas.Length; i++ ) {
		            	appNetworkElement.DataChara dataChara = appPlayerPrefs.charaDatas[i];
		            	if ( appNetworkUtil.IsValidServerId( dataChara.id ) == true ) {
		                    bool isLeader = ( i == 0 );
                            playerDeck.Add(count, dataChara.id, isLeader);
		                    count++;
						}
					}
		            appPlayerPrefs.SavePlayer();
				}
			}

			// フレンド・レンタル設定
			appPlayerPrefs.SetFriendRentalId(appPlayerPrefs.charaDatas[ 0 ].id);
    	
			// 天候を設定
			appCommonParam.WeatherPatternId weatherPatternId = appCommonParam.WeatherPatternId.NONE;
			// The first open event of the tutorial stage that has the weather type decides the
			// pattern; if there is none, it stays NONE.
			appStageParam.Data stageData = appStageParam.GetDataFromQuestId(appPlayerPrefs.tutorialQuestId.ToString());
			if ( stageData != null ) {
				appEventParam.EventInfo eventInfo = appEventParam.GetNormalValue( stageData.GetIdToInt() );
				if ( eventInfo != null ){
					appEventParam.Data[] events = eventInfo.openEvents;
					if ( events!=null && events.Length > 0 ){
						foreach( appEventParam.Data eventData in events){
							if ( eventData.isTypeWeather ){
								weatherPatternId = eventData.GetWeatherType();
								break;
							}
						}
					}
				}
			}
			// This is set even when the pattern is NONE, which replaces any earlier value.
			appCommon.instance.battleInfo.SetWeatherPatternId( weatherPatternId );
        }

		// The quest data comes from the "quest" field set at the top, which holds the tutorial
		// quest id.
		appCommon.instance.battleInfo.questData = appStageParam.GetQuestData( appCommon.instance.valueList.GetFieldString( "quest" ) );
    }

	/// <summary>
	/// 作戦準備
	/// </summary>
    private void TutorialSkipPrepare()
    {
        appGameParam.BattleInfo battleInfo = appCommon.instance.battleInfo;

        appNetElm_QuestPrepare.Request req = new appNetElm_QuestPrepare.Request();
        // The quest id comes from the questData set by TutorialStart.
        req.quest_id = uint.Parse(battleInfo.questData.GetId());
        appNetElm_QuestPrepare api = new appNetElm_QuestPrepare(req);

		// エラーイベント
		api.OnError = delegate(appNetworkElement elm)
		{
		};
			
		// 成功イベント
		api.OnSuccess = delegate( appNetworkElement elm )
		{
            appNetElm_QuestPrepare.Response res = api.GetResponse<appNetElm_QuestPrepare.Response>();
            if (res != null)
            {
                // The user quest id saved here is sent again by both TutorialSkipStart and
                // TutorialSkipProcess.
                battleInfo.SetUserQuestId(res.user_quest_id);
            }
            // proc 10 hands over to StateSkipTutorial_Main, which sends quest-start on its next
            // tick.
            m_State.proc = 10;
		};

		appNetwork.instance.RequestAdd( api );
    }

	/// <summary>
	/// 作戦開始
	/// </summary>
    private void TutorialSkipStart()
    {
        appGameParam.BattleInfo battleInfo = appCommon.instance.battleInfo;

        appNetElm_QuestStart.Request req = new appNetElm_QuestStart.Request();
        req.quest_id = uint.Parse(battleInfo.questData.GetId());
        req.user_quest_id = battleInfo.userQuestId;

        // 天候設定
        appCommonParam.WeatherPatternId weatherPatternId = battleInfo.GetWeatherPatternId();
        // With no weather, the request sends pattern 0 and an invalid type. Otherwise it sends the
        // pattern id and looks up the type from the stage's weather for that pattern. If the stage
        // or weather entry is missing, the type falls back to INVALID_WEATHER_ID.
        if (weatherPatternId == appCommonParam.WeatherPatternId.NONE)
        {
			req.weather_pattern_id = 0; 
            req.weather_type = appCommonParam.INVALID_WEATHER_ID;
        }
        else
        {
            int weatherType=appCommonParam.INVALID_WEATHER_ID;
            if(battleInfo.questData!=null ){
                appStageParam.Data stageData = appStageParam.GetDataFromQuestId( battleInfo.questData.GetId() );
                if ( stageData != null ){
                    appStageParam.Weather weather = stageData.GetWeather( weatherPatternId );
                    if ( weather != null ){
                        weatherType = weather.typeId;
                    }
        		}
            }
            req.weather_pattern_id = (int)weatherPatternId;
            req.weather_type = weatherType;
        }
		
		// ホスト設定
		req.is_host = true;
		
		// パーティ設定
        System.Collections.Generic.List<appNetworkElement.DataSendParty> botPartys = GetPartyInfo();
        // This GetPartyInfo call also creates the m_LocalPlayer that TutorialSkipProcess later
        // reads.
        req.parties = botPartys.ToArray();

        appNetElm_QuestStart api = new appNetElm_QuestStart( req );

		// エラーイベント
		api.OnError = delegate(appNetworkElement elm)
		{
		};
		
		// 成功イベント
		api.OnSuccess = delegate( appNetworkElement elm )
		{
            appNetElm_QuestStart.Response res = api.GetResponse<appNetElm_QuestStart.Response>();
            if (res != null)
            {
				// プレイヤー情報を更新しておく
				appPlayerPrefs.playerData = res.user;
				battleInfo.SetQuestStartResponse(res);
                // Rank and experience are recorded from the user returned by quest-start, before
                // quest-finish overwrites playerData.
                appPlayerPrefs.prePlayerRank = appPlayerPrefs.playerData.rank;
                appPlayerPrefs.prePlayerExp = appPlayerPrefs.playerData.experience;
                appPlayerPrefs.AddGoneQuest(req.quest_id);
                appPlayerPrefs.SavePlayer();
            }
            
            // skipwait is requested even if the response is null; the error handler is empty, so
            // on failure the view stays in skipTutorial.
            m_State.RequestState("skipwait");
        };

		appNetwork.instance.RequestAdd( api );
    }

	/// <summary>
	/// 作戦終了
	/// </summary>
    private void TutorialSkipProcess()
    {
		appNetElm_QuestFinish.Request req = new appNetElm_QuestFinish.Request();
        req.user_quest_id = appCommon.instance.battleInfo.userQuestId;						// ユーザー作戦ID
		req.status = appNetElm_QuestFinish.Request.FinishStatus.CLEAR;						// 結果ステータス
		req.continue_cnt = appCommon.instance.battleInfo.continueNum;						// 撤退回数
		// The crystal count sums two battleInfo counters.
		req.crystal_cnt = appCommon.instance.battleInfo.crystalReg + appCommon.instance.battleInfo.crystalFromShardCntReg;	// 書庫獲得数
		req.drop_items = appCommon.instance.battleInfo.getItems;							// 入手アイテム
		req.clear_time = 999f;                                                              // クリアタイム（チュートリアルなので999秒）

		// 貢献ユーザー情報
		System.Collections.Generic.List<appNetworkElement.DataSendFinishUser> finish_users = new System.Collections.Generic.List<appNetworkElement.DataSendFinishUser>();

		// 貢献順
		int contributeRank = 1;

		appStageParam.QuestData questData = appStageParam.GetQuestData( appCommon.instance.battleInfo.userQuestId.ToString() );

		// 終了場所にいたのは自分だとして処理
		finish_users.Add( new appNetworkElement.DataSendFinishUser( m_LocalPlayer.GetUserId(), m_LocalPlayer.GetContribute( questData ) ) );

		// One entry was just added, so finish_users is always sent.
		if ( finish_users.Count > 0 ) {
            req.finish_users = finish_users.ToArray();
		}

		req.contribute_rank = contributeRank;
	
        // 使用キャラ情報
        System.Collections.Generic.List<appNetworkElement.DataSendParty> botPartys = GetPartyInfo();
        req.parties = botPartys.ToArray();

		appNetElm_QuestFinish api = new appNetElm_QuestFinish( req );

		// 終了フラグ
		api.OnCnctEnd = delegate() {};

		// エラーイベント
		api.OnError = delegate(appNetworkElement elm)
		{
        	/////////////////////////////
            // 通信できなかった場合の対応
            appTipsManager.CloseDeactivate();

            // A DIFFERENT_MAINTENANCE_COUNT result is handled as success by calling OnSuccess.
            // OnSuccess is assigned below, before the request is queued, so it is in place when
            // the error arrives. Any other error only closes the tips window.
            if (elm != null)
            {
                appNetworkElement.ResponseCommon res = api.GetResponse<appNetworkElement.ResponseCommon>();

                // メンテナンス回数が異なる場合は成功として扱う
                if (res != null 
                    && res.resultStatus == appNetwork.ResultStatus.DIFFERENT_MAINTENANCE_COUNT
                    && api.OnSuccess != null)
                {
                    api.OnSuccess(elm);
                }
            }
		};
		
		// 成功イベント
		api.OnSuccess = delegate( appNetworkElement elm )
		{
            appNetElm_QuestFinish.Response res = api.GetResponse<appNetElm_QuestFinish.Response>();
            if (res != null)
            {
                appPlayerPrefs.playerData = res.user;

                // 経験値
                appPlayerPrefs.questExp = res.experience;

                // 絆ポイント
                appPlayerPrefs.buddyPoints = res.kizuna_points;

				// シャイン結果
				appPlayerPrefs.shineResult = res.shine_result;

                // ボーナス獲得状態
                appPlayerPrefs.gotBonus = res.got_bonuses;

				// ユーザーキャラクター
				appPlayerPrefs.SetCharaData(res.user_chars);
				
                // This saves once, after every result field has been copied.
                appPlayerPrefs.SavePlayer();

				// チュートリアル完了イベント
				if( appCommon.instance.IsTutorial() )
				{
					// The tutorial-complete event fires only in tutorial mode and only when an
					// appMAT instance exists.
					if( appMAT.HasInstance == true )
					{
						appMAT.Instance.CallEvent( appMAT.CallEventType.TUTORIAL_COMPLETE );
					}
				}

				// Stage Clear Event
				appEventParam.SetStageClearData( res.user_quest_group );
                // The stage-clear event is skipped when the "multi" field is true.
                bool isMulti = appCommon.instance.valueList.GetFieldBool( "multi" );
                if( isMulti == false && appMAT.HasInstance == true && appMAT.Instance.CheckEventStageClear( appCommon.instance.battleInfo.questData ) )
                {
                    appMAT.Instance.CallEventForStageCleared( appCommon.instance.battleInfo.questData );
                }
            }
		};

		appNetwork.instance.RequestAdd( api );
	}

	#endregion

	#region NETWORK

	private List<appNetworkElement.DataSendParty> GetPartyInfo()
	{
		// Each call makes a fresh team with the local player from playerDesc, and builds one party
		// entry per player in the array below.
		List<appNetworkElement.DataSendParty> botPartys = new List<appNetworkElement.DataSendParty>();
		
		// ローカルプレイヤーの作成
		appTeam localTeam = new appTeam( 0, true );
		m_LocalPlayer = localTeam.AddPlayer( appPlayerPrefs.playerData.name, 0, appPlayerPrefs.GetUserId(), appCommon.instance.playerDesc );
		m_LocalTeam = m_LocalPlayer.GetTeam();
		// The default object layer is switched to the new team's layer.
		appObjectLayer.SetDefaultLayer( m_LocalTeam.GetObjectLayer() );

		// プレイヤーから、それぞれのキャラクターの送信用データに置き換える
		appTeamPlayer[] targetPlayerArray = new appTeamPlayer[] {
			m_LocalPlayer
		};
		// The array always holds one player, so this guard always passes.
		if ( targetPlayerArray != null && targetPlayerArray.Length > 0 ) {
			for ( int i=0, max = targetPlayerArray.Length; i<max; i++ ) {
				appTeamPlayer player = targetPlayerArray[ i ];
				if ( player == null ){
					continue;
				}
				// Players with no characters get no party entry.
				int charaCount = player.desc.count;
				if ( charaCount <= 0 ){
					continue;
				}
				
				// The network player's user id, when present, replaces the local id; isSelfPlayer
				// compares that result.
				long userId = player.GetUserId();
				ExitGames.Client.Photon.LoadBalancing.Player photonPlayer = player.GetNetworkPlayer();
				if ( photonPlayer != null ){
					userId = appPhotonUtil.GetUserId( photonPlayer );
				}

				appNetworkElement.DataSendParty info = new appNetworkElement.DataSendParty( userId );

				// The array is sized to desc.count; a null param leaves null at its index.
				appNetworkElement.DataSendUserChara[] userChara = new appNetworkElement.DataSendUserChara[ charaCount ];
				bool isSelfPlayer = ( userId == appPlayerPrefs.GetUserId() );
				int unitNum = 0;	// 番号
				for ( int charaId =0; charaId < player.desc.count ; charaId++ ) {
					appTeamPlayer.Desc.Param param = player.desc.GetParam( charaId );
					if ( param == null ) {
						continue;
					}
					
					appNetworkElement.DataSendUserChara data = new appNetworkElement.DataSendUserChara( userId );
					if ( isSelfPlayer ) {
						if ( param.isFriend ){
							int iID = 0;
							// If param.id does not parse, the id passed on is 0; the same holds in
							// the other branches.
							int.TryParse( param.id, out iID );
							data.SetSelfFriend( param.friend, iID );
						}else{
							data.SetSelfUnit( param.dataId );
						}
					} else {
						if ( param.isFriend ){
							int iID = 0;
							int.TryParse( param.id, out iID );
							data.SetOtherFriend( param.friend, param.dataId, iID );
						}else{
							int iID = 0;
							int.TryParse( param.id, out iID );
							data.SetOtherUnit( param.dataId, iID );
						}
					}

					// If several params are marked leader, the last one wins.
					if ( param.leader ) {
						unitNum = charaId;
					}
					
					userChara[ charaId ] = data;
					
				}

				// リーダー入れ替え
				if ( unitNum > 0 ) {
					appNetworkElement.DataSendUserChara data = userChara[ 0 ];
					userChara[ 0 ] = userChara[ unitNum ];
					userChara[ unitNum ] = data;
				}
				info.user_chars = userChara;

				// The master client's party is put at the front of the list.
				if ( player.isMasterClient ) {
					botPartys.Insert( 0, info );
				} else {
					botPartys.Add( info );
				}
			} // end of for
		}
		
		return botPartys;
	}

	#endregion

} // end of appTitleTutorialSkipView

///////////////////////////////////////////////////////////////////////////////

/*
 * Runs the multiplayer version of the game's main view on top of a Photon room, reusing the
 * single-player flow of appGameMainView through overrides. The constructor seeds the shared random
 * generator from the room, so all peers in one room use the same seed. Initialize records whether
 * this client is the host. Update and UpdateBackground watch the connection and the room's master
 * state each frame and push a single "disconnect" error view. The state overrides make loading,
 * continue and death on non-host or non-master clients wait for the host's player state or follow
 * the master state stored in the room. m_Connected is shared by all of these and, once false,
 * turns the per-frame connection checks off.
 */
using UnityEngine;
using ExitGames.Client.Photon;
using ExitGames.Client.Photon.LoadBalancing;
using Photon;

public class appGameMultiView : appGameMainView
{
	/// <summary>
	/// Seed source: the room's seed when a room exists, otherwise a local random int; Unity's int
	/// Range excludes the upper bound, so the value lies in -65535..65534.
	/// </summary>
	public appGameMultiView(string id) : base(id)
	{
		if ( appPhotonManager.HasInstance())
		{
			Room room = appPhotonManager.instance.GetRoom();
			if ( room != null ) sysRandom.globalSeed = appPhotonUtil.GetSeed(room);
			else sysRandom.globalSeed = UnityEngine.Random.Range(-65535, 65535);
		}
		else
		{
			sysRandom.globalSeed = UnityEngine.Random.Range(-65535, 65535);
		}

		// globalSeed is assigned above before this call, on every path.
		appCommon.instance.Random.SetSeed( sysRandom.newSeed );		///< ランダムシード設定.
		Debug.Log("Random Seed > " + sysRandom.globalSeed);
	}


	/// <summary>
	/// Seconds between SendLife broadcasts while in Phase.MAIN_SELECT.
	/// </summary>
	static float LIFE_UPDATE_INTERVAL = 1.0f;
	/// <summary>
	/// Accumulates Time.deltaTime; at 60 fps it takes about 60 frames to reach the interval.
	/// </summary>
	float	m_LifeUpdateTime = 0.0f;
	/// <summary>
	/// One-shot guard, true until a disconnect view is pushed, the game ends, or Disconnect is
	/// called; after that the connection checks in Update and UpdateBackground are skipped, so the
	/// "disconnect" view is pushed at most once per guard.
	/// </summary>
	bool m_Connected = true;


	public override void Initialize( sysViewController controller )
	{
		base.Initialize( controller );

		appGameParam.BattleInfo battleInfo = appCommon.instance.battleInfo;
		if ( battleInfo != null )
		{
			battleInfo.isMultiPlay = true;
			if ( appPhotonManager.HasInstance() == true )
			{
				if ( appPhotonManager.IsRoomHost() )
				{
					// Host flag comes from Photon master-client status only when IsRoomHost holds;
					// otherwise this client is treated as a guest with no host player.
					battleInfo.isHostPlayer = appPhotonManager.instance.IsMasterClient();
					battleInfo.hostPlayer = appTeamManager.instance.GetRoomHostPlayer();
				}
				else
				{
					battleInfo.isHostPlayer = false;
					battleInfo.hostPlayer = null;
				}
			}
			battleInfo.SetupCrystalShardParam(appScoreParam.PlayType.MULTI, 1);
		}
	}

	/// <summary>
	/// The Photon manager is torn down before the base release.
	/// </summary>
	public override void Release()
	{
		appPhotonManager.DestroyInstance();
		base.Release();
	}

	public override void Update()
	{
		base.Update();

		// Connection checks only run while this view is active and the guard is still set.
		if ( m_Connected == true && appPhotonManager.HasInstance() == true && isActive == true )
		{
			if ( appPhotonManager.IsDisconnected() == true )
			{
				m_Connected = false;
				// The callback only acts if a local player exists; a host keeps the view after
				// destroying the manager, and only a non-host is sent back to "home".
				viewController.Push( "disconnect", new appPhotonErrorView( "disconnect", appPhotonErrorView.ErrorCode.FAILED,
						delegate()
						{
							if ( appTeamManager.localPlayer != null )
							{
								appPhotonManager.DestroyInstance();
								if ( appCommon.instance.battleInfo.isHostPlayer == false )
								{
									sysSceneManager.instance.current.PushScene("home");
								}
							}
						}) );
			}
			else
			{
				Room room = appPhotonManager.instance.GetRoom();
				if ( room != null )
				{
					appTeamManager.MasterState masterState = appPhotonUtil.GetState( room );

					// Pushes the host-disconnect error whenever the room's master state is
					// anything other than GAME_CLEAR while IsRoomHost is false.
					if ( masterState != appTeamManager.MasterState.GAME_CLEAR && appPhotonManager.IsRoomHost() == false )
					{
						m_Connected = false;
						viewController.Push( "disconnect", new appPhotonErrorView( "disconnect", appPhotonErrorView.ErrorCode.DISCONNECT_HOST,
								delegate()
								{
									appPhotonManager.DestroyInstance();
									sysSceneManager.instance.current.PushScene("home");
								}) );
					}
				}
			}
		}
	}

	/// <summary>
	/// Runs the same connection checks as Update and then may close the pause window.
	/// </summary>
	public override void UpdateBackground()
	{
		const bool TRUE = true;
		base.UpdateBackground();

		appGameWindowView window = viewController.GetCurrentView<appGameWindowView>();
		// While the "pause" window is the current view, battle info keeps updating.
		if ( window != null && window.GetId() == "pause" )
		{
			appCommon.instance.battleInfo.UpdateClearTarget();
			appCommon.instance.battleInfo.Update(true);
		}

		UiUpdate();
		
		if ( m_Connected == true && appPhotonManager.HasInstance() == true && isActive == true )
		{
			if ( appPhotonManager.IsDisconnected() == true )
			{
				m_Connected = false;
				viewController.Push( "disconnect", new appPhotonErrorView( "disconnect", appPhotonErrorView.ErrorCode.FAILED,
						delegate()
						{
							if ( appTeamManager.localPlayer != null )
							{
								appPhotonManager.DestroyInstance();
								if ( appCommon.instance.battleInfo.isHostPlayer == false )
								{
									sysSceneManager.instance.current.PushScene("home");
								}
							}
						}) );
				// Returns so the pause-closing logic below does not run in the frame the
				// disconnect view is pushed.
				return;
			}
			else
			{
				Room room = appPhotonManager.instance.GetRoom();
				if ( room != null )
				{
					appTeamManager.MasterState masterState = appPhotonUtil.GetState( room );

					if ( masterState != appTeamManager.MasterState.GAME_CLEAR && appPhotonManager.IsRoomHost() == false )
					{
						m_Connected = false;
						viewController.Push( "disconnect", new appPhotonErrorView( "disconnect", appPhotonErrorView.ErrorCode.DISCONNECT_HOST,
								delegate()
								{
									appPhotonManager.DestroyInstance();
									sysSceneManager.instance.current.PushScene("home");
								}) );
						return;
					}
				}
			}
		}

		sysViewLayer layer = viewController.GetLayer("pause");
		if ( layer != null )
		{
			// The pause window is closed when any one condition holds; for example, a room master
			// state of CONTINUE is not GAMING, which sets the flag.
			bool flag = false;
			flag |= ( IsGameClear() == TRUE );
			flag |= ( appTeamManager.instance.GetReviveNum() <= 0 );
			flag |= ( appTeamManager.localPlayer.IsState(appTeamPlayer.State.BACKHOME) );
			flag |= ( appTeamManager.localPlayer.IsState(appTeamPlayer.State.GAMEOVER) || appTeamManager.localPlayer.IsState(appTeamPlayer.State.RETIRE) );
			flag |= ( appGameMainView.IsGameOver() == TRUE );
			if ( appPhotonManager.HasInstance() == true )
			{
				Room room = appPhotonManager.instance.GetRoom();
				if ( room != null )
				{
					flag |= ( appPhotonUtil.GetState(room) != appTeamManager.MasterState.GAMING );
				}
			}
			if ( flag == true )
			{
				sysViewBase view = layer.GetView("pause");
				// Pops only when the pause view is the current view, so other views stacked above
				// it are left alone.
				if ( view != null && viewController.GetCurrentView<appGameWindowView>() == view )
				{
					viewController.Pop();
				}
			}
		}
	}

	/// <summary>
	/// Stops the connection checks without touching the Photon connection itself.
	/// </summary>
	public void Disconnect()
	{
		m_Connected = false;
	}

	protected override void StateLoad_End( sysStateMachine state )
	{
		base.StateLoad_End( state );
		// Life max is sent after the base load end has finished.
		appTeamManager.localPlayer.SendLifeMax();
	}

	protected override void StateLoad_RequestApiQuestPrepare( sysStateMachine state )
	{
		// A guest does nothing in this step until the host player exists and has reached LOADED,
		// so the host sends its API request first.
		if ( appCommon.instance.battleInfo.isHostPlayer == false )
		{
			appTeamPlayer hostPlayer = appCommon.instance.battleInfo.hostPlayer;
			if ( hostPlayer == null || hostPlayer.GetState() < appTeamPlayer.State.LOADED )
			{
				//ホストプレイヤハー以外はホストプレイヤーがAPIリクエストを送信するまで割愛.
				return;
			}
		}
		base.StateLoad_RequestApiQuestPrepare( state );
	}

	protected override void StateLoad_RequestApiQuestStart( sysStateMachine state )
	{
		if ( appCommon.instance.battleInfo.isHostPlayer == false )
		{
			appTeamPlayer hostPlayer = appCommon.instance.battleInfo.hostPlayer;
			// A guest waits for LOADED_API_Q_P, then for a valid quest id that the host wrote into
			// the room.
			if ( hostPlayer == null || hostPlayer.GetState() < appTeamPlayer.State.LOADED_API_Q_P )
			{
				//ホストプレイヤハー以外はホストプレイヤーがAPIリクエストを送信するまで割愛.
				return;
			}

			if ( appPhotonManager.HasInstance() == true )
			{
				Room room = appPhotonManager.instance.GetRoom();
				if ( room != null )
				{
					long questId = appPhotonUtil.GetQuestId(room);
					if ( appNetworkUtil.IsValidServerId(questId) == false )
					{
						//ホストユーザからidを受信できていないので、ホストユーザから受信するまで待つ.
						if ( state.time > 30.0f )
						{
							//30sec待っても受信できなかったら切断して、APIリクエストに進む.
							appPhotonManager.instance.Disconnect();
							RequestApiQuestStart();
							SetPhase( Phase.START_API_WAIT );
						}
						return;
					}
					// Stores the host's quest id before the guest's own start request.
					appCommon.instance.battleInfo.SetHostQuestId(questId);
				}
			}
		}
		else
		{
			if ( appPhotonManager.HasInstance() == true )
			{
				Room room = appPhotonManager.instance.GetRoom();
				if ( room != null )
				{
					// The host publishes its quest id in the room for guests to read in the branch
					// above.
					appPhotonUtil.SetQuestId( room, appCommon.instance.battleInfo.userQuestId );
				}
			}
		}

		RequestApiQuestStart();
		SetPhase( Phase.START_API_WAIT );
	}

	/// <summary>
	/// Returns true once a state transition is requested. While connected, the checks run in
	/// priority order: phase, then local player state, then the room's master state. The base
	/// monitor runs only on the master client, when no room exists, or when not connected.
	/// </summary>
	protected override bool StateMain_Monitor()
	{
		if ( isMainState == false ) return false;
		if ( appCommon.instance.task.isBusy == true ) return false;
		if ( appTeamManager.localTeam != null && appTeamManager.localTeam.IsLoaded() == false ) return false;

		if ( appPhotonManager.IsConnected() == true )
		{
			switch ( m_Phase )
			{
			case Phase.MAIN_SELECT:
				if ( appGameMainView.IsGameOver() == true )
				{
					SetPhase( Phase.MAIN_GAMEOVER );
					// Setting the timer to the interval makes the += below reach it in the same
					// call, so life is sent right away on game over and the timer is reset to 0.
					m_LifeUpdateTime = LIFE_UPDATE_INTERVAL;
				}
				m_LifeUpdateTime += Time.deltaTime;
				if ( m_LifeUpdateTime >= LIFE_UPDATE_INTERVAL )
				{
					m_LifeUpdateTime = 0.0f;
					appTeamManager.localPlayer.SendLife();
				}
				break;
			case Phase.MAIN_GAMEOVER:
				state.RequestState( "dead" );
				return true;
			}
			if ( appTeamManager.localPlayer.IsState(appTeamPlayer.State.BACKHOME) == true )
			{
				state.RequestState( "backhome" );
				return true;
			}
			if ( appTeamManager.localPlayer.IsState(appTeamPlayer.State.GAMEOVER) == true
					|| appTeamManager.localPlayer.IsState(appTeamPlayer.State.RETIRE) == true )
			{
				state.RequestState( "gameover" );
				return true;
			}

			Room room = appPhotonManager.instance.GetRoom();
			if ( room != null )
			{
				appTeamManager.MasterState masterState = appPhotonUtil.GetState( room );
				if ( masterState == appTeamManager.MasterState.CONTINUE )
				{
					state.RequestState( "continue" );
					return true;
				}
				if ( masterState == appTeamManager.MasterState.RETIRE )
				{
					m_Connected = false;
					// A RETIRE master state ends the session through the host-disconnect error
					// view rather than through a state change.
					viewController.Push( "disconnect", new appPhotonErrorView( "disconnect", appPhotonErrorView.ErrorCode.DISCONNECT_HOST,
							delegate()
							{
								if ( appTeamManager.localPlayer != null )
								{
									appPhotonManager.DestroyInstance();
									if ( appCommon.instance.battleInfo.isHostPlayer == false )
									{
										sysSceneManager.instance.current.PushScene("home");
									}
								}
							}) );
					return true;
				}
				if ( masterState == appTeamManager.MasterState.GAME_OVER )
				{
					state.RequestState( "gameover" );
					return true;
				}
				if ( masterState == appTeamManager.MasterState.GAME_CLEAR )
				{
					state.RequestState( "gameclear" );
					return true;
				}

				// A connected non-master in a room with an ongoing state returns false here, so
				// base monitoring is left to the master.
				if ( appPhotonManager.instance.IsMasterClient() == true )
				{
					if (base.StateMain_Monitor() == true) return true;
				}
			}
			else
			{
				if (base.StateMain_Monitor() == true) return true;
			}
		}
		else
		{
			if (base.StateMain_Monitor() == true) return true;
		}
		return false;
	}

	protected override void StateStart_Begin( sysStateMachine state )
	{
		base.StateStart_Begin( state );

		// The multiplayer wait window is shown while the start state runs.
		if ( m_MultiWait != null )
		{
			m_MultiWait.SetActive(true);
			m_MultiWait.Open();
		}
	}

	protected override void StateStart_Main( sysStateMachine state )
	{
		if ( m_MultiWait != null )
		{
			m_MultiWait.Update(sysTimerManager.DeltaTime);
			// Closes the wait window once the phase reaches MAIN_REQUEST_LOAD_LOCAL or later.
			if ( (m_MultiWait.isOpened == true) && (m_Phase >= Phase.MAIN_REQUEST_LOAD_LOCAL) )
			{
				m_MultiWait.Close();
			}
		}
		base.StateStart_Main(state);
	}

	protected override void StateStart_End( sysStateMachine state )
	{
		base.StateStart_End( state );

		// Makes sure the window is closed if the start state ends before the close above happened.
		if ( m_MultiWait != null && m_MultiWait.isClose == false ) m_MultiWait.Close();
	}

	protected override void StateGameClear_Main( sysStateMachine state )
	{
		if ( m_Phase == Phase.END_ANIM_WAIT )
		{
			// During the clear animation the guard is cleared, so a later disconnect no longer
			// interrupts the clear.
			m_Connected = false;
		}
		else if ( m_Phase == Phase.END_API )
		{
			if ( appPhotonManager.IsRoomHost() == true && appCommon.instance.battleInfo.isHostPlayer == false )
			{
				appTeamPlayer hostPlayer = appCommon.instance.battleInfo.hostPlayer;
				// A guest stays in END_API with the wait window open until the host player reaches
				// GAME_CLEARED; the base step is skipped until then. A null host player does not
				// wait.
				if ( hostPlayer != null && hostPlayer.GetState() < appTeamPlayer.State.GAME_CLEARED )
				{
					if ( m_MultiWait != null && m_MultiWait.isOpen == false )
					{
						m_MultiWait.SetActive(true);
						m_MultiWait.Open();
					}
					return;
				}
			}
			if ( m_MultiWait != null && m_MultiWait.isClose == false ) m_MultiWait.Close();
		}
		base.StateGameClear_Main( state );
	}

	protected override void StateGameOver_Begin( sysStateMachine state )
	{
		base.StateGameOver_Begin( state );
		// Game over turns the per-frame connection checks off.
		m_Connected = false;
	}

	protected override void StateContinue_Begin( sysStateMachine state )
	{
		base.StateContinue_Begin( state );
		// Connected non-master clients get a guest waiting window while the master decides.
		if ( appPhotonManager.IsConnected() == true && appPhotonManager.instance.IsMasterClient() == false )
		{
			viewController.Push( "guestWait", new appGameWindowView("guestWait", appGameWindowView.WINDOW_TYPE.CONTINUE_GUEST) );
		}
	}

	protected override void StateContinue_Main( sysStateMachine state )
	{
		if ( appPhotonManager.IsConnected() == true )
		{
			if ( appPhotonManager.instance.IsMasterClient() == true )
			{
				base.StateContinue_Main( state );
			}
			else
			{
				Room room = appPhotonManager.instance.GetRoom();
				if ( room != null )
				{
					appTeamManager.MasterState masterState = appPhotonUtil.GetState( room );
					if ( masterState == appTeamManager.MasterState.GAMING )
					{
						state.RequestState( "main" );
					}
					else if ( masterState == appTeamManager.MasterState.GAME_OVER || masterState == appTeamManager.MasterState.RETIRE )
					{
						state.RequestState( "gameover" );
					}
					else if ( masterState == appTeamManager.MasterState.GAME_CLEAR )
					{
						state.RequestState( "gameclear" );
					}
				}
			}
		}
		else if ( appCommon.instance.battleInfo.isHostPlayer == true )	///< マルチプレイだが相手との通信が途切れているので、ホストは単独でプレイ可能に.
		{
			// A disconnected guest does nothing here.
			base.StateContinue_Main( state );
		}
	}

	protected override void StateContinue_End( sysStateMachine state )
	{
		base.StateContinue_End( state );
	}

	protected override void StateDead_Begin( sysStateMachine state )
	{
		base.StateDead_Begin( state );
	}

	protected override void StateDead_Main( sysStateMachine state )
	{
		appCommon.instance.battleInfo.Update(true);

		// A master client or a disconnected client handles death through the base logic; only a
		// connected non-master runs the flow below.
		if ( appPhotonManager.IsDisconnected() == true || appPhotonManager.instance.IsMasterClient() == true )
		{
			base.StateDead_Main( state );
			return;
		}

		UiUpdateInput();
		UiUpdate();

		switch ( m_Phase )
		{
		case Phase.DEAD_WAIT:
			if ( appTeamManager.localPlayer.IsState(appTeamPlayer.State.DEAD) == true )
			{
				// If the battle is already cleared, the player is set back to GAMING instead of
				// reporting the death to the master.
				if ( appCommon.instance.IsBattleClear() == true )
				{
					appTeamManager.localPlayer.SetState(appTeamPlayer.State.GAMING);
				}
				else
				{
					appBattleEvent.instance.PlayerDead( appBattleEvent.ReceiverGroup.MASTER, appTeamManager.localPlayer.GetId() );
				}
				SetPhase( Phase.DEAD_END );
			}
			break;
		case Phase.DEAD_END:
			if ( appTeamManager.localPlayer.IsState(appTeamPlayer.State.CONTINUE) == true )
			{
				state.RequestState( "continue" );
			}
			else if ( appTeamManager.localPlayer.IsState(appTeamPlayer.State.BACKHOME) == true )
			{
				state.RequestState( "backhome" );
			}
			else if ( appTeamManager.localPlayer.IsState(appTeamPlayer.State.GAMEOVER) == true
					|| appTeamManager.localPlayer.IsState(appTeamPlayer.State.RETIRE) == true )
			{
				state.RequestState( "gameover" );
			}
			else if ( appCommon.instance.IsBattleClear() == true || appTeamManager.localPlayer.IsState(appTeamPlayer.State.GAMING) == true )
			{
				appTeamManager.localPlayer.SetState(appTeamPlayer.State.GAMING);

				if ( state.time > 2.0f )
				{
					appTeamManager.localPlayer.SendLifeMax();
					appTeamManager.localPlayer.CallObject( (obj) =>
						{
							appBattleEvent.instance.ObjectRevive(appBattleEvent.ReceiverGroup.OTHERS, obj.elementBase);
							obj.OnRevive();
						} );
					state.RequestState( "main" );
				}
			}

			// In DEAD_END the room's master state is checked on every call after the player-state
			// checks above, and it can request continue, gameover or gameclear.
			Room room = appPhotonManager.instance.GetRoom();
			if ( room != null )
			{
				appTeamManager.MasterState masterState = appPhotonUtil.GetState( room );
				if ( masterState == appTeamManager.MasterState.CONTINUE )
				{
					state.RequestState( "continue" );
					return;
				}
				if ( masterState == appTeamManager.MasterState.GAME_OVER || masterState == appTeamManager.MasterState.RETIRE )
				{
					state.RequestState( "gameover" );
					return;
				}
				if ( masterState == appTeamManager.MasterState.GAME_CLEAR )
				{
					state.RequestState( "gameclear" );
					return;
				}
			}
			break;
		}
	}

	protected override void StateDead_End( sysStateMachine state )
	{
		base.StateDead_End( state );
	}
}

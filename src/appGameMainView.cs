/*
 * Runs one battle screen from loading to its end. A state machine has load, open, start, main,
 * continue, dead, game-clear, game-over and back-home states, and each state steps through shared
 * Phase values set by SetPhase, which also resets the state timer and sub-step counter. Loading
 * calls the quest prepare and start endpoints, decodes the map JSON, and builds the stage,
 * gimmicks, characters and the NGUI panel; in the main state StateMain_Monitor picks the next
 * state each frame. The end states call the quest finish endpoint and then show the result, tips
 * or notify check before pushing the home or title scene. UiUpdate refreshes the gauges, labels,
 * alerts and the nested helper classes every frame, and the nested UIDirectionItem pool animates
 * gained items and crystals.
 */
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon.LoadBalancing;
using UnityEngine;

/// <summary>
/// Extends sysViewBase: it overrides the base load, open, close and main state methods, and
/// Initialize registers six more states by name.
/// </summary>
public class appGameMainView : sysViewBase
{
	/// <summary>
	/// Tween group ids looked up in m_Tweens and m_OpenClose, both of which are built over the
	/// panel root.
	/// </summary>
	private const int TWEEN_MULTI_WAIT_LOOP = 2;

	private const int TWEEN_MULTI_WAIT_OPEN = 3;

	private const int TWEEN_MULTI_WAIT_CLOSE = 4;

	private const int TWEEN_ANGER_MAX = 10;

	private const int TWEEN_DAMAGE_SHAKE = 26;

	private const int TWEEN_OPEN_BUTTONS = 41;

	private const int TWEEN_CLOSE_BUTTONS = 42;

	private const int TWEEN_OPEN_LUCK_BONUS = 50;

	private const int TWEEN_CLOSE_LUCK_BONUS = 51;

	private const int TWEEN_OPEN_NEW_RECORD = 52;

	private const int TWEEN_CLOSE_NEW_RECORD = 53;

	/// <summary>
	/// Groups 80 and 81 animate the switch between the target-time display and the best-record
	/// display; OnTouchSwitchTimeDisp plays one or the other depending on m_IsTimeRecord.
	/// </summary>
	private const int TWEEN_SWITCH_TIME_SPEED = 80;

	private const int TWEEN_SWITCH_TIME_FASTEST = 81;

	/// <summary>
	/// Sub-step inside the active state. It is assigned only through SetPhase, so state.time and
	/// state.proc always restart together with it.
	/// </summary>
	protected appGameMainView.Phase m_Phase;

	/// <summary>
	/// Filled in Initialize from the saved quest when the resume flag is set. When isValid is true,
	/// loading skips the prepare and start requests and restores the area, life, anger, weapon and
	/// crystal counts.
	/// </summary>
	protected appStageSetting.ResumeInfo m_ResumeInfo;

	/// <summary>
	/// Wraps the instantiated Panel_GameMain prefab. It is created in LOAD_UI and activated by
	/// SetupButton, and its RootObject is the search root for every UI lookup in SetupUI.
	/// </summary>
	private appUIButtonContainer m_BtnContainer;

	/// <summary>
	/// Set by StateMain_Monitor when the battle is cleared, just before the gameclear state is
	/// requested.
	/// </summary>
	protected bool m_IsClear;

	/// <summary>
	/// Set when the game-over or back-home state begins.
	/// </summary>
	protected bool m_IsGameOver;

	/// <summary>
	/// True only between StateContinue_Begin and StateContinue_End; IsGameContinue reports it.
	/// </summary>
	protected bool m_IsContinue;

	/// <summary>
	/// Set once the clear flow reaches END_API and the finish request is about to be sent.
	/// </summary>
	protected bool m_IsResult;

	/// <summary>
	/// Shared by all touches: it is set on any move and cleared on any release, so a release that
	/// follows a move is not treated as a tap.
	/// </summary>
	private bool m_IsDragging;

	private GameObject m_CutinObject;

	private GameObject m_TutorialObject;

	/// <summary>
	/// Set when the finish request answers DIFFERENT_MAINTENANCE_COUNT. The end flows then mark the
	/// result window or open the maintenance window instead of going on normally.
	/// </summary>
	private bool m_IsReceivedMaintenance;

	/// <summary>
	/// Background decode job for the map JSON; it is non-null only between load sub-steps 5 and 6
	/// of LOAD_STAGEDATA.
	/// </summary>
	private sysThreadManager.Job m_ThreadJob;

	private appCommonWindowView m_TutorialView;

	private UITweener m_FadeTween;

	/// <summary>
	/// Effect created at END_JINGLE and stopped when the result window opens.
	/// </summary>
	private sysEffect m_PaperStorm;

	/// <summary>
	/// BGM master volume saved before the continue window lowers it to 30%. A value of -1 means
	/// nothing is saved; the value is restored and reset to -1 on revive or when the home or title
	/// scene is pushed.
	/// </summary>
	private float m_RegisterBgmVolume;

	private UILabel m_TimeLabel;

	private UILabel m_JewelLabel;

	private UILabel m_CrystalLabel;

	private UILabel m_MaterialLabel;

	private UILabel m_CoinLabel;

	private UISprite m_CrystalGauge;

	private appUIIconControl m_LifeIconCtrl;

	/// <summary>
	/// Crystal count shown on crystal_cnt. It rises by one as each crystal animation ends, so the
	/// label trails the real total until the animations catch up.
	/// </summary>
	private int m_CrystalNumOnDisp;

	private appUIDoubleGauge m_PlayerGauge;

	private appUIBossGauge m_EnemyGauge;

	/// <summary>
	/// Pool of hidden per-player gauges found in SetupUI; SetupPlayerUI takes them from the front,
	/// one per remote player.
	/// </summary>
	private List<GameObject> m_MultiGaugeList = new List<GameObject>();

	/// <summary>
	/// Pool of hidden balloons, handed out to remote players in the same order as the gauges.
	/// </summary>
	private List<GameObject> m_MultiBalloonList = new List<GameObject>();

	/// <summary>
	/// Maps a remote player id to its gauge. UiUpdate refreshes or hides each entry, and ReleaseUI
	/// releases them all.
	/// </summary>
	private Dictionary<int, appUIDoubleGauge> m_MultiPlayerGauge = new Dictionary<int, appUIDoubleGauge>();

	private appUIMultiSlider m_ProgressGauge;

	private appUIFlickPanelIngame m_ArmyController;

	/// <summary>
	/// Low-life overlay; UiUpdate pulses its alpha while the life rate is at or below the
	/// threshold.
	/// </summary>
	private appGameMainView.UIDamageAlert m_Alert = new appGameMainView.UIDamageAlert();

	private appGameMainView.UIShakers m_Shakers = new appGameMainView.UIShakers();

	private appGameMainView.UIPowerUp m_PowerUp;

	private appGameMainView.UIDirectionItemController m_DirectionItemConroller;

	private appGameMainView.UIFullCrystalController m_CrystalController;

	/// <summary>
	/// One icon slot per player in multi play, matched back to players by Id in UiUpdate.
	/// </summary>
	private appGameMainView.UIMultiPlayerIcon[] m_MultiPlayerIcons;

	/// <summary>
	/// Per-member popups for anger max and power up, indexed by the local player's member index.
	/// The array stays empty when the cached prefab is missing.
	/// </summary>
	private appUICharaStatus[] m_CharaStatus = new appUICharaStatus[0];

	private appUiOpenCloseController m_OpenClose = new appUiOpenCloseController();

	/// <summary>
	/// Multi-play waiting panel, built in SetupUI and left hidden there.
	/// </summary>
	protected appGameMainView.UIMultiWait m_MultiWait;

	private NGUITweenList m_Tweens;

	/// <summary>
	/// Set when an anger attack request is accepted. While it is set, further anger taps are
	/// refused as long as any local-team member is in or requesting the ANGER action. Starting or
	/// ending a cut-in clears it, and so does a continue.
	/// </summary>
	private bool m_CalledAngerAttack;

	private GameObject m_BtnOnAuto;

	private GameObject m_BtnOffAuto;

	/// <summary>
	/// False while the target-time display is shown, true after a switch to the best-record
	/// display.
	/// </summary>
	private bool m_IsTimeRecord;

	/// <summary>
	/// Best single-play clear time in seconds, rounded to hundredths by SetupUI. It stays 999 when
	/// no record exists, so in CalcNewRecord any clear faster than 999 s counts as new.
	/// </summary>
	private float m_RecordTime = 999f;

	public appGameMainView(string id) : base(id)
	{
		// Marks the resume data invalid until Initialize finds a saved quest.
		this.m_ResumeInfo = default(appStageSetting.ResumeInfo);
		// Sentinel meaning that no BGM volume has been saved yet.
		this.m_RegisterBgmVolume = -1f;
		// Int Random.Range excludes its upper bound, so the seed lies in [-65535, 65535). The
		// shared generator is then seeded with sysRandom.newSeed, and the global seed is logged.
		sysRandom.globalSeed = UnityEngine.Random.Range(-65535, 65535);
		appCommon.instance.Random.SetSeed(sysRandom.newSeed);
		UnityEngine.Debug.Log("Random Seed > " + sysRandom.globalSeed);
	}

	public override void Initialize(sysViewController controller)
	{
		base.Initialize(controller);
		// Six extra states on top of the base ones. StateMain_Monitor and the continue and dead
		// flows request them by these names.
		base.m_State.AddState("start", new sysStateMachine.StateMethod(this.StateStart_Begin), new sysStateMachine.StateMethod(this.StateStart_Main), new sysStateMachine.StateMethod(this.StateStart_End));
		base.m_State.AddState("continue", new sysStateMachine.StateMethod(this.StateContinue_Begin), new sysStateMachine.StateMethod(this.StateContinue_Main), new sysStateMachine.StateMethod(this.StateContinue_End));
		base.m_State.AddState("gameclear", new sysStateMachine.StateMethod(this.StateGameClear_Begin), new sysStateMachine.StateMethod(this.StateGameClear_Main), new sysStateMachine.StateMethod(this.StateGameClear_End));
		base.m_State.AddState("gameover", new sysStateMachine.StateMethod(this.StateGameOver_Begin), new sysStateMachine.StateMethod(this.StateGameOver_Main), new sysStateMachine.StateMethod(this.StateGameOver_End));
		base.m_State.AddState("backhome", new sysStateMachine.StateMethod(this.StateBackHome_Begin), new sysStateMachine.StateMethod(this.StateBackHome_Main), new sysStateMachine.StateMethod(this.StateBackHome_End));
		base.m_State.AddState("dead", new sysStateMachine.StateMethod(this.StateDead_Begin), new sysStateMachine.StateMethod(this.StateDead_Main), new sysStateMachine.StateMethod(this.StateDead_End));
		// Nine slots, one for each TouchEvent value below MAX.
		base.touchEvent.Initialize(9);
		base.touchEvent.SetProcess(0, appGameMainView.TouchEvent.EDIT, new sysEventController.EventProcess(this.OnTouchEdit));
		base.touchEvent.SetProcess(10, appGameMainView.TouchEvent.SET_TARGET, new sysEventController.EventProcess(this.OnTouchSetTarget));
		this.SetupUITouchEvent();
		// Battle info is cleared before any resume data is applied to it.
		appCommon.instance.battleInfo.Clear();
		// When the resume flag is set, the saved quest becomes ResumeInfo. The save is then erased
		// even if it was missing, so the same save is read at most once.
		if (appCommon.instance.valueList.GetFieldBool("resume"))
		{
			sysJson quest = appPlayerPrefs.GetQuest();
			if (quest != null)
			{
				this.m_ResumeInfo = appStageSetting.Resume(quest);
			}
			appPlayerPrefs.ClearQuest();
		}
		GC.Collect();
	}

	public override void Release()
	{
		// Clears the resume flag so the next game view starts fresh unless the flag is set again.
		appCommon.instance.valueList.SetField("resume", false);
		this.ReleaseUI();
		base.Release();
	}

	public override void UpdateEvent()
	{
		// Queued touch messages are cleared instead of processed while the current layer refuses
		// input.
		if (base.m_TouchEvent != null)
		{
			if (!base.viewController.GetCurrentLayer().isInput)
			{
				base.m_TouchEvent.Clear();
			}
			else
			{
				base.m_TouchEvent.Update();
			}
		}
	}

	public override void Update()
	{
		base.Update();
	}

	public override void UpdateBackground()
	{
		base.UpdateBackground();
		// The UI keeps updating while the view is in its main state, even when it runs in the
		// background.
		if (base.isMainState)
		{
			this.UiUpdateInput();
			this.UiUpdate();
		}
	}

	/// <summary>
	/// Every phase change restarts state.time and state.proc. Waits such as state.time &lt; 1f and
	/// the proc-driven sub-steps therefore count from the moment the phase began.
	/// </summary>
	protected void SetPhase(appGameMainView.Phase phase)
	{
		this.m_Phase = phase;
		base.m_State.time = 0f;
		base.m_State.proc = 0;
	}

	protected appGameMainView.Phase GetPhase()
	{
		return this.m_Phase;
	}

	/// <summary>
	/// Shows or hides the whole in-game panel; the activeSelf check avoids redundant SetActive
	/// calls.
	/// </summary>
	public void SetActive(bool isActive)
	{
		if (this.m_BtnContainer != null && this.m_BtnContainer.RootObject != null && this.m_BtnContainer.RootObject.activeSelf != isActive)
		{
			this.m_BtnContainer.RootObject.SetActive(isActive);
		}
	}

	/// <summary>
	/// Pushes the home scene and, if the continue flow had lowered the BGM, restores the saved
	/// volume and clears the sentinel.
	/// </summary>
	private void PushSceneHome()
	{
		sysSceneManager.instance.current.PushScene("home", true, 4);
		if (this.m_RegisterBgmVolume > 0f)
		{
			appSoundManager.instance.SetMasterVolumeBGM(this.m_RegisterBgmVolume);
			this.m_RegisterBgmVolume = -1f;
		}
	}

	private void PushSceneTitle()
	{
		sysSceneManager.instance.current.PushScene("title", true, 4);
		if (this.m_RegisterBgmVolume > 0f)
		{
			appSoundManager.instance.SetMasterVolumeBGM(this.m_RegisterBgmVolume);
			this.m_RegisterBgmVolume = -1f;
		}
	}

	public bool IsGameClear()
	{
		return appCommon.instance.IsBattleClear();
	}

	/// <summary>
	/// Static, so it needs no view instance. It is true only when a local player exists and that
	/// player's life is zero or less.
	/// </summary>
	public static bool IsGameOver()
	{
		appTeamPlayer appTeamPlayer = appTeamManager.localPlayer;
		return appTeamPlayer != null && appTeamPlayer.GetLife() <= 0f;
	}

	public bool IsGameContinue()
	{
		return this.m_IsContinue;
	}

	public bool IsGameResult()
	{
		return this.m_IsResult;
	}

	/// <summary>
	/// True when the top layer of the current scene's view controller has the id "gameMain".
	/// </summary>
	public static bool IsGamePlay()
	{
		sysViewLayer currentLayer = sysSceneManager.instance.current.viewController.GetCurrentLayer();
		return currentLayer != null && currentLayer.GetId() == "gameMain";
	}

	/// <summary>
	/// Cheer popups are turned off whenever this view stops being active.
	/// </summary>
	public override void OnActiveDisable()
	{
		base.OnActiveDisable();
		if (appUICheerController.instance != null)
		{
			appUICheerController.instance.AllDisable();
		}
	}

	private void OnCreateCheerProc()
	{
	}

	private bool OnTouchEdit(sysEventController.Message msg)
	{
		return false;
	}

	private bool OnTouchSetTarget(sysEventController.Message msg)
	{
		return false;
	}

	private bool OnTouchSetEncourage(sysEventController.Message msg)
	{
		return false;
	}

	/// <summary>
	/// Finds the tapped target. A ray from the main camera through the touch point is tested
	/// against enemy and gimmick damage colliders. The first pass picks the owner of the hit whose
	/// object has the smallest z. The second pass picks, among hits on that owner, the one whose
	/// intersection lies closest to its object's position. That hit object is sent as SET_TARGET.
	/// </summary>
	private void TapProc(Vector2 touchPos)
	{
		sysHitController defaultController = sysHitController.defaultController;
		if (defaultController == null)
		{
			return;
		}
		// At most four hits are kept; unused slots stay null and both loops skip them.
		sysHitController.Result[] hits = new sysHitController.Result[4];
		Ray ray = Camera.main.ScreenPointToRay(new Vector3(touchPos.x, touchPos.y, 0f));
		if (defaultController.HitChecks(new sysHitObject.Category[]
		{
			sysHitObject.Category.ENEMY_DAMAGE,
			sysHitObject.Category.GIMMICK_DAMAGE
		}, ray, ref hits) > 0)
		{
			appObject appObject = null;
			// The largest float, so the first non-null hit always wins the comparison; the second
			// pass reuses the same starting value.
			float nearest = 3.40282347E+38f;
			for (int i = 0; i < hits.Length; i++)
			{
				if (hits[i] != null)
				{
					float z = hits[i].obj.GetPos().z;
					if (appObject == null || z < nearest)
					{
						nearest = z;
						appObject = appObjectUtil.GetOwner(hits[i].obj);
					}
				}
			}
			int nearestIndex = 0;
			nearest = 3.40282347E+38f;
			// nearestIndex starts at 0, so if no hit matches the chosen owner, index 0 is still examined
			// below.
			for (int j = 0; j < hits.Length; j++)
			{
				if (hits[j] != null)
				{
					if (!(appObjectUtil.GetObject(hits[j]) != appObject))
					{
						Vector3 offset = hits[j].result.intersection - hits[j].obj.GetPos();
						if (offset.sqrMagnitude < nearest)
						{
							nearest = offset.sqrMagnitude;
							nearestIndex = j;
						}
					}
				}
			}
			if (hits[nearestIndex] != null)
			{
				sysHitObject hitObj = hits[nearestIndex].obj;
				if (hitObj != null)
				{
					base.touchEvent.Send(appGameMainView.TouchEvent.SET_TARGET, new object[]
					{
						hitObj
					});
				}
			}
		}
	}

	/// <summary>
	/// Converts the touch to world space, passing the negated camera z as the distance; for a
	/// camera on the negative z side looking along +z, that lands on the z = 0 plane. The drop-item
	/// manager then checks that point.
	/// </summary>
	private void DragProc(Vector2 touchPos)
	{
		if (Camera.main != null)
		{
			Vector3 touchWordPos = Camera.main.ScreenToWorldPoint(new Vector3(touchPos.x, touchPos.y, -Camera.main.transform.position.z));
			appDropItemManager.instance.CheckTouch(touchWordPos);
		}
	}

	/// <summary>
	/// Queues the prepare request for the current quest. The quest id must parse as a uint, or
	/// uint.Parse throws before anything is queued. A reply with a body sets both user and host
	/// quest ids to user_quest_id and moves to START_API. The local player is marked
	/// CALL_PREPARE_API even when the body is null, and the error handler changes nothing.
	/// </summary>
	protected void RequestApiQuestPrepare()
	{
		appGameParam.BattleInfo battleInfo = appCommon.instance.battleInfo;
		appNetElm_QuestPrepare.Request request = new appNetElm_QuestPrepare.Request();
		request.quest_id = uint.Parse(battleInfo.questData.GetId());
		appNetElm_QuestPrepare api = new appNetElm_QuestPrepare(request);
		api.OnError = delegate(appNetworkElement elm)
		{
		};
		api.OnSuccess = delegate(appNetworkElement elm)
		{
			appNetElm_QuestPrepare.Response response = api.GetResponse<appNetElm_QuestPrepare.Response>();
			if (response != null)
			{
				battleInfo.SetUserQuestId(response.user_quest_id);
				battleInfo.SetHostQuestId(response.user_quest_id);
				this.SetPhase(appGameMainView.Phase.START_API);
			}
			appTeamManager.localPlayer.SetState(appTeamPlayer.State.CALL_PREPARE_API);
		};
		appNetwork.instance.RequestAdd(api);
	}

	/// <summary>
	/// Builds the start request from the quest ids, the host flag (always true in single play), the
	/// weather and the party list. A multi-play guest recomputes the weather from the open events
	/// before sending. The weather-changed window is supplied as the error window: its Yes resends
	/// through START_API and its No goes home.
	/// </summary>
	protected void RequestApiQuestStart()
	{
		appGameParam.BattleInfo battleInfo = appCommon.instance.battleInfo;
		appNetElm_QuestStart.Request request = new appNetElm_QuestStart.Request();
		request.user_quest_id = battleInfo.userQuestId;
		request.host_user_quest_id = battleInfo.hostQuestId;
		request.quest_id = (uint)battleInfo.questData.GetIdToLong();
		appCommonParam.WeatherPatternId weatherPatternId = battleInfo.GetWeatherPatternId();
		bool fieldBool = appCommon.instance.valueList.GetFieldBool("multi");
		if (fieldBool)
		{
			request.is_host = appCommon.instance.battleInfo.isHostPlayer;
			if (!request.is_host)
			{
				this.SetCurrentWeather();
				weatherPatternId = battleInfo.GetWeatherPatternId();
			}
		}
		else
		{
			request.is_host = true;
		}
		// NONE sends pattern 0 with INVALID_WEATHER_ID. Any other pattern sends the stage's
		// weather type for it, or INVALID_WEATHER_ID when the quest, stage data or weather entry
		// is missing.
		if (weatherPatternId == appCommonParam.WeatherPatternId.NONE)
		{
			request.weather_pattern_id = 0;
			request.weather_type = appCommonParam.INVALID_WEATHER_ID;
		}
		else
		{
			int weather_type = appCommonParam.INVALID_WEATHER_ID;
			if (battleInfo.questData != null)
			{
				appStageParam.Data dataFromQuestId = appStageParam.GetDataFromQuestId(battleInfo.questData.GetId());
				if (dataFromQuestId != null)
				{
					appStageParam.Weather weather = dataFromQuestId.GetWeather(weatherPatternId);
					if (weather != null)
					{
						weather_type = weather.typeId;
					}
				}
			}
			request.weather_pattern_id = (int)weatherPatternId;
			request.weather_type = weather_type;
		}
		List<appNetworkElement.DataSendParty> partyInfo = this.GetPartyInfo();
		request.parties = partyInfo.ToArray();
		appNetElm_QuestStart api = new appNetElm_QuestStart(request);
		api.onCreateErrorWindowFunc = new Func<NGUIWindowBase>(this.OpenSystemWindowOnChangedWeather);
		api.OnError = delegate(appNetworkElement elm)
		{
		};
		api.OnSuccess = delegate(appNetworkElement elm)
		{
			appNetElm_QuestStart.Response response = api.GetResponse<appNetElm_QuestStart.Response>();
			if (response != null)
			{
				// Stores the returned user data and marks friend members as used buddies. It then
				// records rank, experience and each remote friend's buddy points as the pre-battle
				// values.
				appPlayerPrefs.playerData = response.user;
				battleInfo.SetQuestStartResponse(response);
				int i = 0;
				int count = appTeamManager.localPlayer.desc.count;
				while (i < count)
				{
					appTeamPlayer.Desc.Param param = appTeamManager.localPlayer.desc.GetParam(i);
					if (param != null)
					{
						if (param.isFriend)
						{
							appPlayerPrefs.SetUsedBuddy(param.friend);
						}
					}
					i++;
				}
				appPlayerPrefs.prePlayerRank = appPlayerPrefs.playerData.rank;
				appPlayerPrefs.prePlayerExp = appPlayerPrefs.playerData.experience;
				appPlayerPrefs.preBuddyPoint.Clear();
				List<appTeamPlayer> playerList = appTeamManager.instance.GetPlayerList();
				foreach (appTeamPlayer current in playerList)
				{
					if (!current.isLocal)
					{
						long userId = current.GetUserId();
						appNetworkElement.DataFriend dataFriend;
						if (appPlayerPrefs.TryGetFriendData(userId, out dataFriend))
						{
							appPlayerPrefs.preBuddyPoint.Add(userId, dataFriend.buddy_point);
						}
					}
				}
				// Records the quest as visited and saves before loading of the stage data starts.
				appPlayerPrefs.AddGoneQuest(request.quest_id);
				appPlayerPrefs.SavePlayer();
				this.SetPhase(appGameMainView.Phase.LOAD_STAGEDATA);
			}
			appTeamManager.localPlayer.SetState(appTeamPlayer.State.CALL_START_API);
		};
		appNetwork.instance.RequestAdd(api);
	}

	/// <summary>
	/// Builds one party for each player that has members, in player order, except that a master
	/// client's party is moved to the front. The user id comes from the Photon player when one is
	/// attached, otherwise from the team player. Each member is encoded as self friend, self unit,
	/// other friend or other unit.
	/// </summary>
	private List<appNetworkElement.DataSendParty> GetPartyInfo()
	{
		List<appNetworkElement.DataSendParty> parties = new List<appNetworkElement.DataSendParty>();
		appTeamPlayer[] players = appTeamManager.instance.GetPlayers();
		if (players != null && players.Length > 0)
		{
			int playerCount = players.Length;
			for (int i = 0; i < playerCount; i++)
			{
				appTeamPlayer appTeamPlayer = players[i];
				if (appTeamPlayer != null)
				{
					if (appTeamPlayer.desc.count > 0)
					{
						long userId = appTeamPlayer.GetUserId();
						Player networkPlayer = appTeamPlayer.GetNetworkPlayer();
						if (networkPlayer != null)
						{
							userId = appPhotonUtil.GetUserId(networkPlayer);
						}
						appNetworkElement.DataSendParty dataSendParty = new appNetworkElement.DataSendParty(userId);
						appNetworkElement.DataSendUserChara[] userChars = new appNetworkElement.DataSendUserChara[appTeamPlayer.desc.count];
						// The party owner's own units are recognised by comparing with the locally
						// saved user id, not by isLocal.
						bool isSelf = userId == appPlayerPrefs.GetUserId();
						int leaderIndex = 0;
						for (int j = 0; j < appTeamPlayer.desc.count; j++)
						{
							appTeamPlayer.Desc.Param param = appTeamPlayer.desc.GetParam(j);
							if (param != null)
							{
								appNetworkElement.DataSendUserChara dataSendUserChara = new appNetworkElement.DataSendUserChara(userId);
								if (isSelf)
								{
									if (param.isFriend)
									{
										// int.TryParse leaves 0 when param.id is not numeric, and
										// that 0 is sent. Slots with a null param stay null in the
										// array.
										int idFacility = 0;
										int.TryParse(param.id, out idFacility);
										dataSendUserChara.SetSelfFriend(param.friend, idFacility);
									}
									else
									{
										dataSendUserChara.SetSelfUnit(param.dataId);
									}
								}
								else if (param.isFriend)
								{
									int idFacility = 0;
									int.TryParse(param.id, out idFacility);
									dataSendUserChara.SetOtherFriend(param.friend, param.dataId, idFacility);
								}
								else
								{
									int idFacility = 0;
									int.TryParse(param.id, out idFacility);
									dataSendUserChara.SetOtherUnit(param.dataId, idFacility);
								}
								if (param.leader)
								{
									leaderIndex = j;
								}
								userChars[j] = dataSendUserChara;
							}
						}
						// Moves the leader to slot 0 by swapping. When no member is flagged
						// leader, or the leader is already first, leaderIndex stays 0 and the order is
						// unchanged. If several members are flagged, the last one wins.
						if (leaderIndex > 0)
						{
							appNetworkElement.DataSendUserChara dataSendUserChara2 = userChars[0];
							userChars[0] = userChars[leaderIndex];
							userChars[leaderIndex] = dataSendUserChara2;
						}
						dataSendParty.user_chars = userChars;
						if (appTeamPlayer.isMasterClient)
						{
							parties.Insert(0, dataSendParty);
						}
						else
						{
							parties.Add(dataSendParty);
						}
					}
				}
			}
		}
		return parties;
	}

	/// <summary>
	/// Sends the outcome, continue count, crystal total (registered crystals plus those from
	/// shards), dropped items and clear time. When player results exist it also sends each player's
	/// contribute rank with the host first, the local user's rank (1 if absent) and the parties. It
	/// shows the connecting indicator and enters END_API_WAIT at once; the success handler later
	/// sets END_WAIT.
	/// </summary>
	protected void RequestApiQuestFinish(appNetElm_QuestFinish.Request.FinishStatus resultType)
	{
		appNetElm_QuestFinish.Request request;
		request = new appNetElm_QuestFinish.Request();
		request.user_quest_id = appCommon.instance.battleInfo.userQuestId;
		request.status = resultType;
		request.continue_cnt = appCommon.instance.battleInfo.continueNum;
		request.crystal_cnt = appCommon.instance.battleInfo.crystalReg + appCommon.instance.battleInfo.crystalFromShardCntReg;
		request.drop_items = appCommon.instance.battleInfo.getItems;
		request.clear_time = (float)appCommon.instance.battleInfo.timer;
		appGameParam.BattleInfo.PlayerResult[] playerResults = appCommon.instance.battleInfo.playerResults;
		if (playerResults != null && playerResults.Length > 0)
		{
			List<appNetworkElement.DataSendFinishUser> finishUsers = new List<appNetworkElement.DataSendFinishUser>();
			long hostPlayerId = 0L;
			foreach (appGameParam.BattleInfo.PlayerResult playerResult in playerResults)
			{
				if (playerResult != null)
				{
					appTeamPlayer player = appTeamManager.instance.GetPlayer(playerResult.id);
					if (player != null)
					{
						if (player.isMasterClient)
						{
							hostPlayerId = player.GetUserId();
						}
						appStageParam.QuestData questData = appCommon.instance.battleInfo.questData;
						// Results whose id no longer maps to a team player are left out of
						// finish_users.
						finishUsers.Add(new appNetworkElement.DataSendFinishUser(player.GetUserId(), player.GetContributeRank(questData)));
					}
				}
			}
			int contribute_rank = 1;
			if (finishUsers.Count > 0)
			{
				for (int j = 0; j < finishUsers.Count; j++)
				{
					appNetworkElement.DataSendFinishUser dataSendFinishUser = finishUsers[j];
					if (dataSendFinishUser.user_id == appPlayerPrefs.GetUserId())
					{
						contribute_rank = dataSendFinishUser.contribute_rank;
					}
				}
				// FindIndex returns -1 when the host is absent and 0 when the host is already
				// first, and both leave the order unchanged. Example: with the host at index 2 of
				// [A, B, H], the list becomes [H, B, A].
				int hostIndex = finishUsers.FindIndex((appNetworkElement.DataSendFinishUser o) => o.user_id == hostPlayerId);
				if (0 < hostIndex && hostIndex < finishUsers.Count)
				{
					appNetworkElement.DataSendFinishUser value = finishUsers[0];
					finishUsers[0] = finishUsers[hostIndex];
					finishUsers[hostIndex] = value;
				}
			}
			// finish_users stays unset when no result mapped to a player.
			if (finishUsers.Count > 0)
			{
				request.finish_users = finishUsers.ToArray();
			}
			request.contribute_rank = contribute_rank;
			List<appNetworkElement.DataSendParty> partyInfo = this.GetPartyInfo();
			request.parties = partyInfo.ToArray();
		}
		appNetElm_QuestFinish api = new appNetElm_QuestFinish(request);
		api.OnCnctEnd = delegate
		{
			if (NGUILoading.HasInstance())
			{
				NGUILoading.Destroy();
			}
		};
		// A DIFFERENT_MAINTENANCE_COUNT error raises the maintenance flag and runs the success
		// handler, so the end flow still reaches END_WAIT. Other errors change nothing here.
		api.OnError = delegate(appNetworkElement elm)
		{
			if (elm != null)
			{
				appNetworkElement.ResponseCommon responseCommon = api.GetResponse<appNetworkElement.ResponseCommon>();
				if (responseCommon != null)
				{
					if (responseCommon.resultStatus == appNetwork.ResultStatus.DIFFERENT_MAINTENANCE_COUNT)
					{
						this.m_IsReceivedMaintenance = true;
						if (api.OnSuccess != null)
						{
							api.OnSuccess(elm);
						}
					}
				}
			}
		};
		api.OnSuccess = delegate(appNetworkElement elm)
		{
			appNetElm_QuestFinish.Response response = api.GetResponse<appNetElm_QuestFinish.Response>();
			if (response != null)
			{
				// Copies the server's post-battle results into appPlayerPrefs and saves them.
				appPlayerPrefs.playerData = response.user;
				appPlayerPrefs.questExp = response.experience;
				appPlayerPrefs.buddyPoints = response.kizuna_points;
				appPlayerPrefs.shineResult = response.shine_result;
				appPlayerPrefs.gotBonus = response.got_bonuses;
				appPlayerPrefs.bestClearTime = response.best_clear_time;
				appPlayerPrefs.SetCharaData(response.user_chars);
				appPlayerPrefs.SavePlayer();
				// On clear only: fires the tutorial-complete event, reads the previous best time
				// before SetStageClearData applies the new group data, and in single play fires
				// the stage-clear event when its check passes.
				if (resultType == appNetElm_QuestFinish.Request.FinishStatus.CLEAR)
				{
					if (appCommon.instance.IsTutorial())
					{
						if (appMAT.HasInstance)
						{
							appMAT.Instance.CallEvent(appMAT.CallEventType.TUTORIAL_COMPLETE);
						}
					}
					appGameParam.BattleInfo battleInfo = appCommon.instance.battleInfo;
					appStageParam.QuestData questData = (battleInfo != null) ? battleInfo.questData : null;
					if (questData != null)
					{
						appPlayerPrefs.bestClearTimePrev = appEventParam.GetClearTime(questData.GetStageId(), questData.GetIdToLong(), battleInfo.isMultiPlay);
					}
					appEventParam.SetStageClearData(response.user_quest_group);
					bool fieldBool = appCommon.instance.valueList.GetFieldBool("multi");
					if (!fieldBool && appMAT.HasInstance)
					{
						if (appMAT.Instance.CheckEventStageClear(appCommon.instance.battleInfo.questData))
						{
							appMAT.Instance.CallEventForStageCleared(appCommon.instance.battleInfo.questData);
						}
					}
				}
			}
			// Runs even when the body is null. Only a clear marks the local player
			// CALL_FINISH_API.
			this.SetPhase(appGameMainView.Phase.END_WAIT);
			if (resultType == appNetElm_QuestFinish.Request.FinishStatus.CLEAR)
			{
				appTeamManager.localPlayer.SetState(appTeamPlayer.State.CALL_FINISH_API);
			}
		};
		appNetwork.instance.RequestAdd(api);
		if (!NGUILoading.HasInstance())
		{
			NGUILoading.Create("connecting", true);
		}
		this.SetPhase(appGameMainView.Phase.END_API_WAIT);
	}

	/// <summary>
	/// Turns each player's team luck into shared crystals, tops the total up toward
	/// crystalShardMax, and drops a box for each result that has crystals or luck-bonus items.
	/// Every path sets the next phase: END_CLOSE_LUCK_BONUS with the panel open when a box was
	/// made, END_TREASURE_ERASE otherwise. It returns whether the panel opened.
	/// </summary>
	protected bool CalcLuckBonus()
	{
		List<appTeamPlayer> playerList = appTeamManager.instance.GetPlayerList();
		if (playerList == null || playerList.Count <= 0)
		{
			this.SetPhase(appGameMainView.Phase.END_TREASURE_ERASE);
			return false;
		}
		int crystalShardMax = appCommon.instance.battleInfo.crystalShardMax;
		Dictionary<int, int> sharedCrystals = new Dictionary<int, int>();
		int totalShared = 0;
		int i = 0;
		while (i < playerList.Count)
		{
			appTeamPlayer appTeamPlayer = playerList[i];
			if (appTeamPlayer != null)
			{
				appTeamPlayer.Desc desc = appTeamPlayer.desc;
				if (desc != null)
				{
					int share = this.CalcLuckToSharedCrystal(desc.GetTeamLuck());
					// Dictionary.Add throws on a repeated player id, so player ids must be unique
					// here.
					sharedCrystals.Add(appTeamPlayer.GetId(), share);
					totalShared += share;
				}
			}
			i++;
		}
		// The shortfall is handed out one crystal per player in the dictionary's key order,
		// stopping once it is covered, so no player gets more than one extra. Example: max 5 with
		// shares 1, 1, 0 gives shortfall 3 and shares 2, 2, 1.
		if (crystalShardMax > totalShared)
		{
			int shortfall = crystalShardMax - totalShared;
			int given = 0;
			List<int> playerIds = new List<int>(sharedCrystals.Keys);
			foreach (int current in playerIds)
			{
				int share = 0;
				if (sharedCrystals.TryGetValue(current, out share))
				{
					sharedCrystals[current] = share + 1;
					given++;
					if (given >= shortfall)
					{
						break;
					}
				}
			}
		}
		appGameParam.BattleInfo.PlayerResult[] playerResults = appCommon.instance.battleInfo.playerResults;
		if (playerResults == null || playerResults.Length <= 0)
		{
			this.SetPhase(appGameMainView.Phase.END_TREASURE_ERASE);
			return false;
		}
		int boxCount = 0;
		for (int j = 0; j < playerResults.Length; j++)
		{
			appGameParam.BattleInfo.PlayerResult playerResult = playerResults[j];
			if (playerResult != null)
			{
				appTeamPlayer player = appTeamManager.instance.GetPlayer(playerResult.id);
				if (player != null)
				{
					int crystalShare = 0;
					if (sharedCrystals.TryGetValue(player.GetId(), out crystalShare))
					{
						// One box per result holds both the crystal share and any luck-bonus
						// items. A box is created for the items only when none was made for
						// crystals.
						appGimmickTreasureBox appGimmickTreasureBox = null;
						// The result's index j sets the position, so boxes sit 10% of the screen
						// width apart.
						Vector3 position = this.CalcTreasurePos(j);
						if (crystalShare > 0)
						{
							if (appGimmickTreasureBox == null)
							{
								appGimmickTreasureBox = this.CreateTreasureBox(position);
								boxCount++;
							}
							if (appGimmickTreasureBox != null)
							{
								appGimmickTreasureBox.AddDropParamCrystalShared(crystalShare);
							}
						}
						long userId = player.GetUserId();
						Player networkPlayer = player.GetNetworkPlayer();
						if (networkPlayer != null)
						{
							userId = appPhotonUtil.GetUserId(networkPlayer);
						}
						appNetworkElement.DataLuckBonus dataLuckBonus;
						if (appCommon.instance.battleInfo.TryGetLuckBonus(userId, out dataLuckBonus))
						{
							appNetworkElement.DataItem[] items = dataLuckBonus.items;
							if (items != null && items.Length > 0)
							{
								if (appGimmickTreasureBox == null)
								{
									appGimmickTreasureBox = this.CreateTreasureBox(position);
									boxCount++;
								}
								if (appGimmickTreasureBox != null)
								{
									appGimmickTreasureBox.AddDropParamFromItemParam(dataLuckBonus.items);
								}
							}
						}
						if (appGimmickTreasureBox != null)
						{
							// Every box created here is flagged to show dummy crystals.
							appGimmickTreasureBox.IsForceDummyCrystal = true;
						}
					}
				}
			}
		}
		// boxCount counts created boxes. With zero boxes the luck-bonus panel is skipped.
		if (boxCount > 0)
		{
			this.OpenLuckBonus(sharedCrystals, appTeamManager.instance.GetPlayerList());
			this.SetPhase(appGameMainView.Phase.END_CLOSE_LUCK_BONUS);
			return true;
		}
		this.SetPhase(appGameMainView.Phase.END_TREASURE_ERASE);
		return false;
	}

	/// <summary>
	/// Applies only to single-play quests that record time. A clear is new when the battle timer is
	/// below m_RecordTime. The difference line is shown only when stored clear times exist and the
	/// stored single time does not count as not cleared.
	/// </summary>
	private bool CalcNewRecord()
	{
		appGameParam.BattleInfo battleInfo = appCommon.instance.battleInfo;
		if (battleInfo == null)
		{
			return false;
		}
		if (battleInfo.isMultiPlay)
		{
			return false;
		}
		appStageParam.QuestData questData = battleInfo.questData;
		if (questData == null)
		{
			return false;
		}
		if (!questData.IsRecordTime())
		{
			return false;
		}
		appEventParam.ClearInfo.RecordTimes clearTimes = appEventParam.GetClearTimes(questData.GetStageId());
		bool isNewRecord = (float)battleInfo.timer < this.m_RecordTime;
		if (isNewRecord)
		{
			bool isDispPrev = clearTimes == null || appEventParam.ClearInfo.RecordTimes.IsNotClear(this.m_RecordTime);
			this.OpenNewRecord((float)battleInfo.timer, this.m_RecordTime, !isDispPrev);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Tells the player new data exists, using the localised title and text when the message set is
	/// found and the built-in text otherwise. The close button is hidden, and both OK and closing
	/// push the title scene.
	/// </summary>
	private void OpenSystemWindowOnMaintenance()
	{
		NGUIWindowBase nGUIWindowBase = appSystemWindow.Create(appSystemWindow.TYPE.HAVE_OK);
		if (nGUIWindowBase != null)
		{
			string fieldString = "OK";
			if (appLocalMessageParam.isValid)
			{
				fieldString = appLocalMessageParam.GetString(appLocalMessageParam.Category.COMMON, "System", "base", "ok");
			}
			string title = string.Empty;
			string message = "新しいデータの更新があります";
			appMessageParam.MessageSet messageSet = appLocalMessageParam.GetMessageSet(appLocalMessageParam.Category.ERROR, "System", "exist_new_data");
			if (messageSet != null)
			{
				title = messageSet.GetString("title");
				message = messageSet.GetString("desc");
			}
			appSystemWindow.SetTitleText(title);
			appSystemWindow.SetMessageText(message);
			nGUIWindowBase.valueList.SetField("ok", fieldString);
			nGUIWindowBase.AddEvent(NGUIWindowBase.EVENT_CLOSED, delegate(NGUIWindowBase.EventDesc desc)
			{
				sysSceneManager.instance.current.PushScene("title");
				appSystemWindow.Destroy();
			});
			nGUIWindowBase.SetChildActive("Close", false);
			nGUIWindowBase.AddEvent(NGUIWindowBase.EVENT_ENTER, delegate(NGUIWindowBase.EventDesc desc)
			{
				sysSceneManager.instance.current.PushScene("title");
				appSystemWindow.instance.Disactivate();
			});
		}
	}

	/// <summary>
	/// Same window for a new app version; OK or closing returns to the title scene.
	/// </summary>
	private void OpenSystemWindowOnVersionup()
	{
		NGUIWindowBase nGUIWindowBase = appSystemWindow.Create(appSystemWindow.TYPE.HAVE_OK);
		if (nGUIWindowBase != null)
		{
			string fieldString = "OK";
			if (appLocalMessageParam.isValid)
			{
				fieldString = appLocalMessageParam.GetString(appLocalMessageParam.Category.COMMON, "System", "base", "ok");
			}
			string title = "バージョンアップ";
			string message = "新しいバージョンが公開されました。\nタイトルに戻ります";
			appMessageParam.MessageSet messageSet = appLocalMessageParam.GetMessageSet(appLocalMessageParam.Category.ERROR, "System", "exist_new_app");
			if (messageSet != null)
			{
				title = messageSet.GetString("title");
				message = messageSet.GetString("desc");
			}
			appSystemWindow.SetTitleText(title);
			appSystemWindow.SetMessageText(message);
			nGUIWindowBase.valueList.SetField("ok", fieldString);
			nGUIWindowBase.AddEvent(NGUIWindowBase.EVENT_CLOSED, delegate(NGUIWindowBase.EventDesc desc)
			{
				sysSceneManager.instance.current.PushScene("title");
				appSystemWindow.Destroy();
			});
			nGUIWindowBase.SetChildActive("Close", false);
			nGUIWindowBase.AddEvent(NGUIWindowBase.EVENT_ENTER, delegate(NGUIWindowBase.EventDesc desc)
			{
				sysSceneManager.instance.current.PushScene("title");
				appSystemWindow.instance.Disactivate();
			});
		}
	}

	/// <summary>
	/// Yes/No window returned to the network layer when the start request fails with a weather
	/// change. Yes recomputes the weather and returns the load flow to START_API to resend; No goes
	/// home.
	/// </summary>
	private NGUIWindowBase OpenSystemWindowOnChangedWeather()
	{
		NGUIWindowBase nGUIWindowBase = appSystemWindow.Create(appSystemWindow.TYPE.HAVE_YESNO);
		if (nGUIWindowBase != null)
		{
			appMessageParam.MessageSet messageSet = appLocalMessageParam.GetMessageSet(appLocalMessageParam.Category.ERROR, "System", "error019");
			if (messageSet != null)
			{
				nGUIWindowBase.valueList.SetField("Title", messageSet.GetString("title"));
				nGUIWindowBase.valueList.SetField("Msg", messageSet.GetString("desc"));
			}
			nGUIWindowBase.SetChildActive("Close", false);
			nGUIWindowBase.AddEvent(NGUIWindowBase.EVENT_YES, delegate(NGUIWindowBase.EventDesc desc)
			{
				this.SetCurrentWeather();
				this.SetPhase(appGameMainView.Phase.START_API);
				appSystemWindow.instance.Disactivate();
			});
			nGUIWindowBase.AddEvent(NGUIWindowBase.EVENT_NO, delegate(NGUIWindowBase.EventDesc desc)
			{
				this.PushSceneHome();
				appSystemWindow.instance.Disactivate();
			});
		}
		return nGUIWindowBase;
	}

	/// <summary>
	/// Resets the weather to NONE, then takes the first open event flagged as weather from the
	/// event info for the stage's category. Categories without a case, and stages without such an
	/// event, keep NONE.
	/// </summary>
	private void SetCurrentWeather()
	{
		appGameParam.BattleInfo battleInfo = appCommon.instance.battleInfo;
		if (battleInfo != null)
		{
			battleInfo.SetWeatherPatternId(appCommonParam.WeatherPatternId.NONE);
			appStageParam.Data data = battleInfo.questData.GetData();
			if (data != null)
			{
				appEventParam.EventInfo eventInfo = null;
				switch (data.GetCategory())
				{
				case appCommonParam.StageCategory.NORMAL:
					eventInfo = appEventParam.GetNormalValue(data.GetIdToInt());
					break;
				case appCommonParam.StageCategory.EVENT:
					eventInfo = appEventParam.GetEventValue(data.GetIdToInt());
					break;
				case appCommonParam.StageCategory.TICKET:
					eventInfo = appEventParam.GetTicketValue(data.GetIdToInt());
					break;
				case appCommonParam.StageCategory.HARD:
					eventInfo = appEventParam.GetHardValue(data.GetIdToInt());
					break;
				}
				if (eventInfo != null)
				{
					appEventParam.Data[] openEvents = eventInfo.openEvents;
					if (openEvents != null)
					{
						if (openEvents.Length > 0)
						{
							appEventParam.Data weatherEvent = Array.Find<appEventParam.Data>(openEvents, (appEventParam.Data o) => o.isTypeWeather == true);
							if (weatherEvent != null)
							{
								appCommon.instance.battleInfo.SetWeatherPatternId(weatherEvent.GetWeatherType());
							}
						}
					}
				}
			}
		}
	}

	protected override void StateChange(sysStateMachine state)
	{
	}

	protected override void StateLoad_Begin(sysStateMachine state)
	{
		this.SetPhase(appGameMainView.Phase.LOAD_INIT);
	}

	/// <summary>
	/// Loading is a phase chain. LOAD_INIT picks the quest, the prepare, adjust, next-day and start
	/// requests run unless the battle resumes, then map data, stage, gimmicks, characters and UI
	/// load in turn, and LOAD_EXEC hands over to the base loader.
	/// </summary>
	protected override void StateLoad_Main(sysStateMachine state)
	{
		appGameParam.BattleInfo battleInfo = appCommon.instance.battleInfo;
		appStageParam.QuestData questData = appCommon.instance.battleInfo.questData;
		// Recomputed every frame from the current quest, so after LOAD_INIT sets questData the
		// later steps use the quest's stage id. The fixed path applies only while no quest is set.
		string mapPath = "map/stage_69000000";
		if (questData != null)
		{
			mapPath = "map/stage_" + questData.GetStageId();
		}
		switch (this.GetPhase())
		{
		case appGameMainView.Phase.LOAD_INIT:
		{
			// On resume the map, party, battle info and security log state are restored before the
			// quest lookup, so the saved map id chooses questData.
			if (this.m_ResumeInfo.isValid)
			{
				appCommon.instance.valueList.SetField("map", this.m_ResumeInfo.map_id);
				appTeamManager.localPlayer.desc = new appTeamPlayer.Desc(this.m_ResumeInfo.player_desc);
				battleInfo.Resume(this.m_ResumeInfo);
				sysMonoSingleton<sysSecurityLog>.instance.StartResume(this.m_ResumeInfo);
			}
			// A map id, when present, selects the quest and is kept as mapId; otherwise the quest
			// comes from the "quest" value and mapId is null.
			string fieldString = appCommon.instance.valueList.GetFieldString("map");
			if (!string.IsNullOrEmpty(fieldString))
			{
				battleInfo.questData = appStageParam.GetQuestDataFromMapId(fieldString);
				battleInfo.mapId = fieldString;
			}
			else
			{
				battleInfo.questData = appStageParam.GetQuestData(appCommon.instance.valueList.GetFieldString("quest"));
				battleInfo.mapId = null;
			}
			// A resumed battle skips every request and goes straight to loading the stage data.
			if (this.m_ResumeInfo.isValid)
			{
				this.SetPhase(appGameMainView.Phase.LOAD_STAGEDATA);
			}
			else
			{
				this.SetPhase(appGameMainView.Phase.PREPARE_API);
			}
			break;
		}
		case appGameMainView.Phase.PREPARE_API:
			this.StateLoad_RequestApiQuestPrepare(state);
			break;
		case appGameMainView.Phase.PREPARE_API_WAIT:
			// While waiting for the prepare reply: with neither a map id nor quest data there is
			// nothing to load, so the view logs an error and returns home.
			if (string.IsNullOrEmpty(battleInfo.mapId) && battleInfo.questData == null)
			{
				appDebugMenu.LogError("クエストデータが存在しません");
				this.PushSceneHome();
				return;
			}
			break;
		case appGameMainView.Phase.ADJUST_API:
			// When this time check returns true, an adjust-time request runs first with the
			// connecting icon shown. Its end callback moves to CHECK_NEXTDAY whatever the outcome.
			if (appNetworkUtil.CheckAbsoluteTimeAndClientTime())
			{
				appNetElm_AdjustTime api = new appNetElm_AdjustTime();
				api.OnCnctEnd = delegate
				{
					appUIUtil.CloseConnectingIcon();
					this.SetPhase(appGameMainView.Phase.CHECK_NEXTDAY);
				};
				this.SetPhase(appGameMainView.Phase.ADJUST_API_WAIT);
				appUIUtil.StartConnectingIcon();
				appNetwork.instance.RequestAdd(api);
			}
			else
			{
				this.SetPhase(appGameMainView.Phase.CHECK_NEXTDAY);
			}
			break;
		case appGameMainView.Phase.ADJUST_API_WAIT:
			break;
		case appGameMainView.Phase.CHECK_NEXTDAY:
			// If a new day has begun, the title scene is pushed and the phase is parked at NONE;
			// otherwise the prepare request is sent.
			if (appPlayerPrefs.IsPassNewDay(true))
			{
				sysSceneManager.instance.current.PushScene("title", true);
				this.SetPhase(appGameMainView.Phase.NONE);
			}
			else
			{
				this.RequestApiQuestPrepare();
				this.SetPhase(appGameMainView.Phase.PREPARE_API_WAIT);
			}
			break;
		case appGameMainView.Phase.START_API:
			this.StateLoad_RequestApiQuestStart(state);
			break;
		case appGameMainView.Phase.START_API_WAIT:
			break;
		case appGameMainView.Phase.LOAD_STAGEDATA:
			switch (state.proc)
			{
			// Step 0 takes a battle info backup for a fresh start, clears every team's resource
			// and starts loading the map text.
			case 0:
				if (!this.m_ResumeInfo.isValid)
				{
					appCommon.instance.battleInfo.TakeBackup();
				}
				appTeamManager.instance.CallTeam(delegate(appTeam team)
				{
					team.SetResource(null);
				});
				appAsset.loader.Load(mapPath, null);
				state.proc = 5;
				break;
			// Step 5 waits for the loader and stays put while no loaded info exists. The text is
			// decoded on a worker job; when no job comes back, the teams get decode.obj straight
			// away. The asset is unloaded before step 6 in both cases.
			case 5:
				if (appAsset.loader.IsBusy())
				{
					break;
				}
				sysAssetLoader.LoadedInfo loadedInfo = appAsset.loader.GetLoadedInfo(mapPath);
				if (loadedInfo != null)
				{
					MiniJSONUtil.ThreadObject decode = new MiniJSONUtil.ThreadObject();
					decode.text = appAsset.loader.GetText(loadedInfo);
					if (!string.IsNullOrEmpty(decode.text))
					{
						this.m_ThreadJob = MiniJSONUtil.DecodeThread(decode);
						if (this.m_ThreadJob == null)
						{
							appTeamManager.instance.CallTeam(delegate(appTeam team)
							{
								team.SetResource(decode.obj);
							});
						}
					}
					appAsset.loader.Unload(loadedInfo, true);
					state.proc = 6;
				}
				break;
			// Step 6 waits for the decode job, gives its result to every team, then starts each
			// team's map load with battleInfo.mapId.
			case 6:
				if (this.m_ThreadJob != null)
				{
					if (!this.m_ThreadJob.isEnd)
					{
						break;
					}
					MiniJSONUtil.ThreadObject threadObject = this.m_ThreadJob.work as MiniJSONUtil.ThreadObject;
					if (threadObject != null)
					{
						appTeamManager.instance.CallTeam(delegate(appTeam team)
						{
							team.SetResource(threadObject.obj);
						});
					}
					this.m_ThreadJob = null;
				}
				appTeamManager.instance.CallTeam(delegate(appTeam team)
				{
					team.LoadMap(battleInfo.mapId, false);
				});
				state.proc = 10;
				break;
			// Steps 10 and 20 wait until every team reports loaded: first before the far stage and
			// all area maps are built, then before the area maps are set up.
			case 10:
				if (appTeamManager.instance.IsLoaded())
				{
					appTeamManager.localTeam.GetStageSetting().InstantiateStageFar();
					appTeamManager.instance.CallTeam(delegate(appTeam team)
					{
						team.LoadAreaMapAll(false);
					});
					state.proc = 20;
				}
				break;
			case 20:
				if (appTeamManager.instance.IsLoaded())
				{
					appTeamManager.instance.CallTeam(delegate(appTeam team)
					{
						team.SetupAreaMap();
					});
					this.SetPhase(appGameMainView.Phase.LOAD_STAGE);
				}
				break;
			}
			break;
		// Each loader returns true while it is still working; false moves on to the next phase.
		case appGameMainView.Phase.LOAD_STAGE:
			if (!this.StateLoad_Stage(state))
			{
				this.SetPhase(appGameMainView.Phase.LOAD_GIMMICK);
			}
			break;
		case appGameMainView.Phase.LOAD_GIMMICK:
			if (!this.StateLoad_Gimmick(state))
			{
				this.SetPhase(appGameMainView.Phase.LOAD_CHARA);
			}
			break;
		case appGameMainView.Phase.LOAD_CHARA:
			if (!this.StateLoad_Chara(state))
			{
				this.SetPhase(appGameMainView.Phase.LOAD_UI);
			}
			break;
		case appGameMainView.Phase.LOAD_UI:
			switch (state.proc)
			{
			// Three built-in prefabs load in parallel under the keys ingame, cutin and tutorial.
			case 0:
				base.m_Requests.Add("ingame", appAsset.loader.LoadBuiltin(true, "Prefabs/UI/InGame/Panel_GameMain.prefab", null));
				base.m_Requests.Add("cutin", appAsset.loader.LoadBuiltin(true, "Prefabs/UI/InGame/Panel_CutIn.prefab", null));
				base.m_Requests.Add("tutorial", appAsset.loader.LoadBuiltin(true, "Prefabs/UI/InGame/Panel_GameTutorial.prefab", null));
				state.proc = 10;
				break;
			case 10:
				if (!base.m_Requests.IsBusy())
				{
					// The panel stays hidden until SetupButton activates it in StateLoad_End. The
					// cut-in and tutorial copies are parented to the 2D anchor and hidden until
					// their views use them.
					this.m_BtnContainer = appUIUtil.SetupButtonContainer(base.m_Requests.Get("ingame"), base.GetId());
					if (this.m_BtnContainer != null && this.m_BtnContainer.RootObject != null)
					{
						this.m_BtnContainer.RootObject.SetActive(false);
					}
					sysAssetLoader.RequestInfo requestInfo = base.m_Requests.Get("cutin");
					if (requestInfo != null)
					{
						this.m_CutinObject = (UnityEngine.Object.Instantiate(requestInfo.unityObject) as GameObject);
						if (this.m_CutinObject != null)
						{
							NGUIUtil.ChangeParentNGUI(this.m_CutinObject.transform, appUIRootContainer.Anchor2D);
							this.m_CutinObject.SetActive(false);
						}
					}
					requestInfo = base.m_Requests.Get("tutorial");
					if (requestInfo != null)
					{
						this.m_TutorialObject = (UnityEngine.Object.Instantiate(requestInfo.unityObject) as GameObject);
						if (this.m_TutorialObject != null)
						{
							NGUIUtil.ChangeParentNGUI(this.m_TutorialObject.transform, appUIRootContainer.Anchor2D);
							this.m_TutorialObject.SetActive(false);
						}
					}
					this.SetPhase(appGameMainView.Phase.LOAD_EXEC);
				}
				break;
			}
			break;
		case appGameMainView.Phase.LOAD_EXEC:
			base.StateLoad_Main(state);
			break;
		}
	}

	/// <summary>
	/// When the resume data carries player parameters, this restores the revive count, life and
	/// per-member anger and resumes the team; otherwise the revive count starts at the team count.
	/// SetupButton activates the panel root before SetupUI searches it, and the grids are
	/// repositioned after children were shown or hidden.
	/// </summary>
	protected override void StateLoad_End(sysStateMachine state)
	{
		appCommon.instance.battleInfo.Setup();
		if (this.m_ResumeInfo.isValid && this.m_ResumeInfo.player_param)
		{
			appTeamManager.instance.SetReviveNum(this.m_ResumeInfo.battle_reviveNum);
			appTeamManager.localPlayer.SetLife(this.m_ResumeInfo.player_life);
			if (this.m_ResumeInfo.player_angers != null && this.m_ResumeInfo.player_angers.Length > 0)
			{
				float[] player_angers = this.m_ResumeInfo.player_angers;
				int memberCount = appTeamManager.localPlayer.GetMemberCount();
				// player_angers is indexed by member index and needs an entry for every member;
				// null members are skipped.
				for (int i = 0; i < memberCount; i++)
				{
					appTeamPlayer.Member member = appTeamManager.localPlayer.GetMember(i);
					if (member != null)
					{
						member.GetElement().AddAnger(player_angers[i]);
					}
				}
			}
			appTeamManager.localTeam.Resume(this.m_ResumeInfo);
		}
		else
		{
			appTeamManager.instance.SetReviveNum(appTeamManager.instance.GetTeamNum());
		}
		this.SetupButton();
		this.SetupUI();
		UIGrid[] componentsInChildren = this.m_BtnContainer.RootObject.GetComponentsInChildren<UIGrid>(true);
		UIGrid[] grids = componentsInChildren;
		for (int i = 0; i < grids.Length; i++)
		{
			UIGrid grid = grids[i];
			grid.Reposition();
		}
		// Shake threshold from the GAME constants table.
		sysInputManager.SetShakeThreshold(appCommonParam.GetConstFloat(appCommonParam.Category.GAME, "shake_threshold"));
	}

	/// <summary>
	/// Takes the adjust path when the time check is true or a new day has begun. ADJUST_API then
	/// runs through CHECK_NEXTDAY, which may send the player to the title before any prepare
	/// request is made.
	/// </summary>
	protected virtual void StateLoad_RequestApiQuestPrepare(sysStateMachine state)
	{
		if (appNetworkUtil.CheckOnlyAbsoluteTimeAndClientTime() || appPlayerPrefs.IsPassNewDay(true))
		{
			this.SetPhase(appGameMainView.Phase.ADJUST_API);
		}
		else
		{
			this.RequestApiQuestPrepare();
			this.SetPhase(appGameMainView.Phase.PREPARE_API_WAIT);
		}
	}

	protected virtual void StateLoad_RequestApiQuestStart(sysStateMachine state)
	{
		this.RequestApiQuestStart();
		this.SetPhase(appGameMainView.Phase.START_API_WAIT);
	}

	/// <summary>
	/// Returns true while still loading and false once step 1000 is reached. currentArea is the
	/// saved area on resume and 0 otherwise.
	/// </summary>
	protected virtual bool StateLoad_Stage(sysStateMachine state)
	{
		int currentArea = this.m_ResumeInfo.isValid ? this.m_ResumeInfo.map_area_num : 0;
		switch (state.proc)
		{
		case 0:
		{
			appTeamManager.instance.CallTeam(delegate(appTeam team)
			{
				team.stageSetting.InstantiateStage();
			});
			state.proc = 10;
			break;
		}
		// Step 10 waits for the stage manager, then fades in, starts the BGM and the cache load,
		// pushes a follow camera, and sets camera range, zoom, start and environment for the area.
		case 10:
			if (appStageManager.instance.isValid)
			{
				appGameScene appGameScene = sysSceneManager.instance.current as appGameScene;
				if (appGameScene != null)
				{
					appGameScene.FadeIn();
					appGameScene.PlayBGM();
					appGameScene.CacheLoad();
				}
				appCameraOperator.instance.PushCamera(true, new appGameCameraFollow("follow"));
				appTeamManager.localTeam.GetStageSetting().UpdateCameraRange(currentArea);
				appTeamManager.localTeam.GetStageSetting().UpdateCameraZoom(currentArea, true);
				appTeamManager.localTeam.GetStageSetting().InitCamera(true, currentArea);
				appTeamManager.localTeam.GetStageSetting().UpdateAreaEnv(currentArea, true);
				state.proc = 100;
				state.time = 0f;
			}
			break;
		// Step 100 waits for the scene cache. After one second in this step the camera direction
		// is refreshed every frame while waiting; once the cache is ready, it is refreshed again
		// and every team loads the area's objects.
		case 100:
		{
			bool cacheLoaded = true;
			appGameScene appGameScene2 = sysSceneManager.instance.current as appGameScene;
			if (appGameScene2 != null && !appGameScene2.IsCacheLoaded())
			{
				cacheLoaded = false;
			}
			if (state.time > 1f)
			{
				appTeamManager.localTeam.GetStageSetting().DirectionCamera(currentArea);
			}
			if (cacheLoaded)
			{
				appTeamManager.localTeam.GetStageSetting().DirectionCamera(currentArea);
				appTeamManager.instance.CallTeam(delegate(appTeam team)
				{
					team.LoadAreaObject(currentArea);
				});
				state.proc = 110;
			}
			break;
		}
		// Step 110 waits until all teams are loaded. On resume, elements in every area before the
		// current one get zero life. Every team's current area index is then set, and the local
		// bounds and stage display are refreshed.
		case 110:
		{
			bool allTeamsLoaded = true;
			appTeam[] teams = appTeamManager.instance.GetTeams();
			for (int i = 0; i < teams.Length; i++)
			{
				if (teams[i] != null && !teams[i].IsLoaded())
				{
					allTeamsLoaded = false;
					break;
				}
			}
			if (appStageManager.instance.isValid)
			{
				if (allTeamsLoaded)
				{
					if (this.m_ResumeInfo.isValid)
					{
						appTeamManager.instance.CallTeam(delegate(appTeam team)
						{
							appStageSetting.AreaInfo[] areaInfos = team.stageSetting.GetAreaInfos();
							if (areaInfos != null)
							{
								for (int j = 0; j < currentArea; j++)
								{
									areaInfos[j].CallElement(delegate(appObjectElement element)
									{
										element.SetLife(0f, true);
									});
								}
							}
						});
					}
					appTeamManager.instance.CallTeam(delegate(appTeam team)
					{
						team.stageSetting.SetCurrentAreaIndex(currentArea);
					});
					appStageSetting stageSetting = appTeamManager.localTeam.stageSetting;
					stageSetting.UpdateLeftPos();
					stageSetting.UpdateRightPos();
					appStageSetting.UpdateStageDisp(stageSetting.GetCurrentAreaIndex(), false);
					state.proc = 1000;
				}
			}
			break;
		}
		case 1000:
			return false;
		}
		return true;
	}

	/// <summary>
	/// Step 0 moves to step 10, and step 10 finishes once the gimmick manager is valid; any other
	/// step finishes at once.
	/// </summary>
	protected virtual bool StateLoad_Gimmick(sysStateMachine state)
	{
		switch (state.proc)
		{
		case 0:
			state.proc = 10;
			break;
		case 10:
			if (appGimmickManager.instance.isValid)
			{
				return false;
			}
			break;
		default:
			return false;
		}
		return true;
	}

	/// <summary>
	/// Skipped when there is no default object layer. Step 0 sets up each player's group and
	/// instantiates each team's players; step 10 finishes once the character manager is valid.
	/// </summary>
	protected virtual bool StateLoad_Chara(sysStateMachine state)
	{
		if (appObjectLayer.defaultLayer != null)
		{
			switch (state.proc)
			{
			case 0:
				appTeamManager.instance.CallPlayer(delegate(appTeamPlayer player)
				{
					player.SetupGroup();
				});
				appTeamManager.instance.CallTeam(delegate(appTeam team)
				{
					team.InstantiatePlayer();
				});
				state.proc = 10;
				break;
			case 10:
				if (appCharaManager.instance.isValid)
				{
					return false;
				}
				break;
			default:
				return false;
			}
		}
		else
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// In tutorial mode a pause is pushed and a single-button window appears. Its button pops that
	/// pause and requests the start state itself.
	/// </summary>
	protected override void StateOpen_Begin(sysStateMachine state)
	{
		appTeamManager.localTeam.GetStageSetting().UpdateCameraRange();
		appTeamManager.localTeam.GetStageSetting().UpdateCameraZoom(true);
		if (appPlayerPrefs.IsTutorial())
		{
			sysPauseProc pause = sysPauseProc.Push("tutorial");
			this.m_TutorialView = new appCommonWindowView("tutorial", appCommonWindowView.WindowType.SINGLE, false);
			if (this.m_TutorialView != null)
			{
				appMessageParam.MessageSet messageSet = appLocalMessageParam.GetMessageSet(appLocalMessageParam.Category.UI, "Tutorial", "Start");
				if (messageSet != null)
				{
					this.m_TutorialView.SetTitle(messageSet.GetString("title"));
					this.m_TutorialView.SetMessage(messageSet.GetString("message"));
				}
				appMessageParam.MessageSet messageSet2 = appLocalMessageParam.GetMessageSet(appLocalMessageParam.Category.COMMON, "System", "base");
				if (messageSet2 != null)
				{
					this.m_TutorialView.SetButtonLabel(messageSet2.GetString("start"), 0);
				}
				this.m_TutorialView.SetOnSingle(delegate
				{
					sysPauseProc.Pop(pause);
					state.RequestState("start");
				});
				base.viewController.Push(this.m_TutorialView.GetId(), this.m_TutorialView);
			}
		}
	}

	/// <summary>
	/// While the tutorial window exists the open is marked finished, but the start state is left to
	/// the window's button.
	/// </summary>
	protected override void StateOpen_Main(sysStateMachine state)
	{
		if (this.m_TutorialView != null)
		{
			this.m_OpenEnd = true;
			return;
		}
		state.RequestState("start");
	}

	protected override void StateOpen_End(sysStateMachine state)
	{
		if (this.m_FadeTween != null)
		{
			this.m_FadeTween.PlayForward();
		}
		this.m_OpenEnd = true;
	}

	protected override void StateClose_Begin(sysStateMachine state)
	{
	}

	protected override void StateClose_Main(sysStateMachine state)
	{
		state.RequestState("idle");
	}

	protected override void StateClose_End(sysStateMachine state)
	{
		this.m_CloseEnd = true;
	}

	/// <summary>
	/// For every loaded team, unpauses the stage objects' actions and gambits and the player
	/// objects' actions. It then enables camera input, plays the open-buttons tween, enters
	/// MAIN_SELECT, restarts the battle timer and enables damage flashes.
	/// </summary>
	protected override void StateMain_Begin(sysStateMachine state)
	{
		base.StateMain_Begin(state);
		appTeamManager.instance.CallTeam(delegate(appTeam team)
		{
			if (team.IsLoaded())
			{
				team.stageSetting.CallObject(delegate(appObject obj)
				{
					obj.SetActionPause(false);
					obj.SetGambitPause(false);
				});
				team.CallPlayerObject(delegate(appObject obj)
				{
					obj.SetActionPause(false);
				});
			}
		});
		appCameraOperator.instance.InputEnable();
		if (this.m_Tweens != null)
		{
			NGUITweenList.Group group = this.m_Tweens.GetGroup(TWEEN_OPEN_BUTTONS);
			if (group != null)
			{
				group.Play(true);
			}
		}
		this.SetPhase(appGameMainView.Phase.MAIN_SELECT);
		appCommon.instance.battleInfo.isTimePause = false;
		appDamageFlashController.Enable();
	}

	/// <summary>
	/// Battle info updates every frame. When the monitor requests another state, player operation
	/// and the UI are skipped for that frame.
	/// </summary>
	protected override void StateMain_Main(sysStateMachine state)
	{
		appCommon.instance.battleInfo.UpdateClearTarget();
		appCommon.instance.battleInfo.Update(false);
		if (this.StateMain_Monitor())
		{
			return;
		}
		appTeamManager.localPlayer.operation.Update();
		this.UiUpdateInput();
		this.UiUpdate();
	}

	protected override void StateMain_End(sysStateMachine state)
	{
		base.StateMain_End(state);
		appCameraOperator.instance.InputDisable();
		if (appUICheerController.instance != null)
		{
			appUICheerController.instance.AllDisable();
		}
		appDamageFlashController.Disable();
	}

	/// <summary>
	/// Checks in priority order: clear; continue (no revives left, or the player is in CONTINUE);
	/// back home; game over or retire; then zero life, which leads to the dead state. Nothing is
	/// checked outside the main state, while a task is busy or while the local team is loading.
	/// Returns true once a state was requested.
	/// </summary>
	protected virtual bool StateMain_Monitor()
	{
		if (!base.isMainState)
		{
			return false;
		}
		if (appCommon.instance.task.isBusy)
		{
			return false;
		}
		if (appTeamManager.localTeam != null && !appTeamManager.localTeam.IsLoaded())
		{
			return false;
		}
		if (this.IsGameClear())
		{
			this.m_IsClear = true;
			base.state.RequestState("gameclear");
			return true;
		}
		if (appTeamManager.instance.GetReviveNum() <= 0 || appTeamManager.localPlayer.IsState(appTeamPlayer.State.CONTINUE))
		{
			base.state.RequestState("continue");
			return true;
		}
		if (appTeamManager.localPlayer.IsState(appTeamPlayer.State.BACKHOME))
		{
			base.state.RequestState("backhome");
			return true;
		}
		if (appTeamManager.localPlayer.IsState(appTeamPlayer.State.GAMEOVER) || appTeamManager.localPlayer.IsState(appTeamPlayer.State.RETIRE))
		{
			base.state.RequestState("gameover");
			return true;
		}
		if (appGameMainView.IsGameOver())
		{
			base.state.RequestState("dead");
			return true;
		}
		return false;
	}

	/// <summary>
	/// Handles touches only while the camera is still. Each ended touch counts as a tap unless a
	/// move came first, and moves go to DragProc.
	/// </summary>
	private void StateMain_SelectTarget()
	{
		sysCameraBase camera = appCameraOperator.instance.GetCamera();
		if (camera != null && camera.IsMove())
		{
			return;
		}
		if (sysInputManager.IsTouch())
		{
			int touchCount = sysInputManager.touchCount;
			for (int i = 0; i < touchCount; i++)
			{
				sysInputManager.TouchInfo touchInfo = sysInputManager.GetTouchInfo(i);
				if (touchInfo.isEnd)
				{
					if (!this.m_IsDragging)
					{
						this.TapProc(touchInfo.pos);
					}
					this.m_IsDragging = false;
				}
				else if (touchInfo.isMove)
				{
					this.DragProc(touchInfo.pos);
					this.m_IsDragging = true;
				}
			}
		}
	}

	/// <summary>
	/// Closes the loading window (destroying it once its close event fires) and aims the follow
	/// camera at the top member of the local group, passing 0.2. It then marks local and computer
	/// players LOADED and enters START_WAIT.
	/// </summary>
	protected virtual void StateStart_Begin(sysStateMachine state)
	{
		if (NGUILoading.HasInstance())
		{
			NGUIWindowBase nGUIWindowBase = NGUILoading.instance.Disactivate();
			if (nGUIWindowBase != null)
			{
				nGUIWindowBase.AddEvent(NGUIWindowBase.EVENT_CLOSED, delegate(NGUIWindowBase.EventDesc e)
				{
					NGUILoading.Destroy();
				});
			}
		}
		appGameCameraFollow appGameCameraFollow = appCameraOperator.instance.GetCamera() as appGameCameraFollow;
		if (appGameCameraFollow != null)
		{
			appTeamPlayer.Member groupTopMember = appTeamManager.localPlayer.GetGroupTopMember();
			if (groupTopMember != null)
			{
				appChara appChara = groupTopMember.GetObject() as appChara;
				if (appChara != null)
				{
					appGameCameraFollow.ChangeFollowTarget(appChara, true, 0.2f);
				}
			}
		}
		appTeamManager.localPlayer.SetState(appTeamPlayer.State.LOADED);
		appTeamManager.instance.CallComPlayer(delegate(appTeamPlayer player)
		{
			player.SetState(appTeamPlayer.State.LOADED);
		});
		this.SetPhase(appGameMainView.Phase.START_WAIT);
	}

	/// <summary>
	/// The start flow runs in this order: wait, object setup, master state, boss direction, start
	/// action, optional tutorial, then main.
	/// </summary>
	protected virtual void StateStart_Main(sysStateMachine state)
	{
		switch (this.m_Phase)
		{
		// Waits for the loading window to go and then at least one second. A resumed battle takes
		// its backup here, after loading has applied the restored values.
		case appGameMainView.Phase.START_WAIT:
			if (NGUILoading.HasInstance())
			{
				return;
			}
			if (state.time < 1f)
			{
				return;
			}
			if (this.m_ResumeInfo.isValid)
			{
				appCommon.instance.battleInfo.TakeBackup();
			}
			this.SetPhase(appGameMainView.Phase.START_SETUP);
			break;
		// Players in LOADED or GAMING get their objects made controllable and visible, and hidden
		// objects first get the spawn effect and selection. If any player is in another state, the
		// whole step repeats next frame.
		case appGameMainView.Phase.START_SETUP:
		{
			bool next = true;
			Action<appTeamPlayer> action = delegate(appTeamPlayer player)
			{
				if (player.GetState() == appTeamPlayer.State.LOADED || player.GetState() == appTeamPlayer.State.GAMING)
				{
					player.CallObject(delegate(appObject p)
					{
						if (!p.GetDisp())
						{
							p.CreateEffect_Ganerate();
							p.SelectOn(true);
						}
						p.SetCtrl(true);
						p.SetDisp(true);
					});
				}
				else
				{
					next = false;
				}
			};
			appTeamManager.instance.CallPlayer(action);
			if (next)
			{
				appTeamManager.localPlayer.SetState(appTeamPlayer.State.GAMING);
				appTeamManager.instance.CallComPlayer(delegate(appTeamPlayer player)
				{
					player.SetState(appTeamPlayer.State.GAMING);
				});
				this.SetPhase(appGameMainView.Phase.START_SETUPED);
			}
			break;
		}
		// The host raises the master state to GAMING once every player is GAMING. Every client
		// waits for that master state before setting up the other players' UI.
		case appGameMainView.Phase.START_SETUPED:
			if (appTeamManager.instance.IsMasterState(appTeamManager.MasterState.GAMING))
			{
				if (!this.StateStart_SetupOtherPlayer(state))
				{
					this.SetPhase(appGameMainView.Phase.START_BOSSACTION);
				}
			}
			else if (appCommon.instance.battleInfo.isHostPlayer && appTeamManager.instance.IsPlayerState(appTeamPlayer.State.GAMING))
			{
				appTeamManager.instance.SetMasterState(appTeamManager.MasterState.GAMING);
			}
			break;
		// Every team starts its boss direction at the resumed area or at area 0. The next phase
		// waits until the local stage direction ends.
		case appGameMainView.Phase.START_BOSSACTION:
			if (this.m_ResumeInfo.isValid)
			{
				appTeamManager.instance.CallTeam(delegate(appTeam team)
				{
					team.stageSetting.DirectionBoss(this.m_ResumeInfo.map_area_num, true);
				});
			}
			else
			{
				appTeamManager.instance.CallTeam(delegate(appTeam team)
				{
					team.stageSetting.DirectionBoss(0, true);
				});
			}
			this.SetPhase(appGameMainView.Phase.START_BOSSACTION_WAIT);
			break;
		case appGameMainView.Phase.START_BOSSACTION_WAIT:
			if (appTeamManager.localTeam.stageSetting.IsDirection())
			{
				break;
			}
			this.SetPhase(appGameMainView.Phase.START_ACTION);
			break;
		case appGameMainView.Phase.START_ACTION:
			appTeamManager.instance.CallPlayerObject(delegate(appObject obj)
			{
				obj.RequestActionForce(appCharaAction.Type.START);
			});
			base.viewController.Push("start", new appGameWindowView("start", appGameWindowView.WINDOW_TYPE.START));
			this.SetPhase(appGameMainView.Phase.START_ACTION_WAIT);
			break;
		// At most one tutorial per start, tried in the order dash attack, jump combo, guard buff,
		// and only if its flag is not set yet. The main state is requested in the same frame
		// either way.
		case appGameMainView.Phase.START_ACTION_WAIT:
			if (appTeamManager.localTeam.HasDashAttack())
			{
				long tutorialId = 22410916L;
				if (!appPlayerPrefs.IsTutorialFlag(tutorialId.ToString()))
				{
					this.StartTutorial(tutorialId);
				}
			}
			else if (appTeamManager.localTeam.HasJumpCombo())
			{
				long tutorialId = 22410926L;
				if (!appPlayerPrefs.IsTutorialFlag(tutorialId.ToString()))
				{
					this.StartTutorial(tutorialId);
				}
			}
			else if (appTeamManager.localTeam.HasGuardBuff())
			{
				long tutorialId = 22410936L;
				if (!appPlayerPrefs.IsTutorialFlag(tutorialId.ToString()))
				{
					this.StartTutorial(tutorialId);
				}
			}
			state.RequestState("main");
			break;
		}
	}

	/// <summary>
	/// Logs the quest and wave start to the security log, registers camera positions for energy
	/// bombs and projectiles, and turns on the stage weather.
	/// </summary>
	protected virtual void StateStart_End(sysStateMachine state)
	{
		sysMonoSingleton<sysSecurityLog>.instance.StartQuest(appTeamManager.localTeam.stageSetting.GetMapId(), this.m_ResumeInfo.isValid);
		sysMonoSingleton<sysSecurityLog>.instance.StartWave(appTeamManager.localTeam.stageSetting.GetCurrentArea());
		appTeamManager.localTeam.RegistEnergyBombCameraPos();
		if (appProjectileManager.instance != null)
		{
			appProjectileManager.instance.RegistCameraPos();
		}
		appTeamManager.localTeam.stageSetting.OnWeather();
	}

	/// <summary>
	/// Sets up the remote players' UI in one call and returns false to signal it is done; an
	/// override can return true to keep waiting.
	/// </summary>
	protected virtual bool StateStart_SetupOtherPlayer(sysStateMachine state)
	{
		this.SetupOtherPlayerUI();
		return false;
	}

	/// <summary>
	/// Stops the timer, records rank, experience and remote buddy points, calls SetSlow(4, 0.25),
	/// and kills the living elements of each team's current area with drops disabled. Player and
	/// master states become cleared. The local player becomes unhittable and invincible for
	/// float-max time, the weather stops and the BGM fades over 2 s. Only the host computes and
	/// broadcasts the result.
	/// </summary>
	protected virtual void StateGameClear_Begin(sysStateMachine state)
	{
		appCommon.instance.battleInfo.isTimePause = true;
		appPlayerPrefs.prePlayerRank = appPlayerPrefs.playerData.rank;
		appPlayerPrefs.prePlayerExp = appPlayerPrefs.playerData.experience;
		appPlayerPrefs.preBuddyPoint.Clear();
		List<appTeamPlayer> playerList = appTeamManager.instance.GetPlayerList();
		foreach (appTeamPlayer current in playerList)
		{
			if (!current.isLocal)
			{
				long userId = current.GetUserId();
				appNetworkElement.DataFriend dataFriend;
				if (appPlayerPrefs.TryGetFriendData(userId, out dataFriend))
				{
					appPlayerPrefs.preBuddyPoint.Add(userId, dataFriend.buddy_point);
				}
			}
		}
		sysMonoSingleton<sysTimerManager>.instance.SetSlow(4f, 0.25f);
		Action<appTeam> action = delegate(appTeam team)
		{
			appStageSetting.AreaInfo currentArea = team.stageSetting.GetCurrentArea();
			if (currentArea != null)
			{
				currentArea.CallElement(delegate(appObjectElement o)
				{
					if (o.isAlive)
					{
						o.SetLife(0f, true);
						o.SetOption(appObjectElement.OPTION_DROPDISABLE);
					}
				});
			}
		};
		appTeamManager.instance.CallTeam(action);
		appTeamManager.localPlayer.SetState(appTeamPlayer.State.GAMECLEAR);
		appTeamManager.instance.SetMasterState(appTeamManager.MasterState.GAME_CLEAR);
		appTeamManager.localPlayer.CallObject(delegate(appObject p)
		{
			p.SetDamageHitEnable(false);
			p.SetInvin(3.40282347E+38f);
		});
		appTeamManager.localTeam.stageSetting.OffWeather();
		appSoundManager.instance.FadeoutBGM(2f);
		if (appCommon.instance.battleInfo.isHostPlayer)
		{
			appCommon.instance.battleInfo.Result();
			appBattleEvent.instance.Result(appBattleEvent.ReceiverGroup.OTHERS);
		}
		this.SetPhase(appGameMainView.Phase.END_ANIM);
	}

	/// <summary>
	/// Revives the local player every frame in which its life is exactly zero, keeping it
	/// invincible for float-max time.
	/// </summary>
	protected virtual void StateGameClear_Main(sysStateMachine state)
	{
		if (appTeamManager.localPlayer.GetLife() == 0f)
		{
			appTeamManager.localPlayer.SendLifeMax();
			appBattleEvent.instance.PlayerRevive(appBattleEvent.ReceiverGroup.OTHERS);
			appTeamManager.localPlayer.CallObject(delegate(appObject p)
			{
				p.OnRevive();
				p.SetInvin(3.40282347E+38f);
			});
		}
		this.UiUpdateInput();
		this.UiUpdate();
		switch (this.m_Phase)
		{
		// Waits half a second, then for this player's result to exist, then for the master clear
		// state. Living objects are then action-paused.
		case appGameMainView.Phase.END_ANIM:
		{
			if (state.time < 0.5f)
			{
				return;
			}
			if (appCommon.instance.battleInfo.GetPlayerResult(appTeamManager.localPlayer.GetId()) == null)
			{
				Debug.Log(" waiting result...");
				return;
			}
			if (appTeamManager.instance.IsMasterState(appTeamManager.MasterState.GAME_CLEAR))
			{
				appObjectLayer.CallAll(delegate(appObjectLayer layer)
				{
					layer.SetActionPause(true, (appObject p) => p.elementBase.isAlive);
				});
				this.SetPhase(appGameMainView.Phase.END_ANIM_WAIT);
			}
			break;
		}
		case appGameMainView.Phase.END_ANIM_WAIT:
		{
			// The current boss is unpaused. The phase moves on when its death has finished, its
			// game object is gone or there is no boss.
			bool bossFinished = false;
			appCharaElement bossElementCurrent = appTeamManager.localTeam.stageSetting.GetBossElementCurrent();
			if (bossElementCurrent != null)
			{
				appCharaBoss appCharaBoss = bossElementCurrent.GetOwner() as appCharaBoss;
				if (appCharaBoss != null)
				{
					appCharaBoss.SetActionPause(false);
					if (appCharaBoss.isDeadEnd)
					{
						bossFinished = true;
					}
				}
				else if (bossElementCurrent.GetGameObject() == null)
				{
					bossFinished = true;
				}
			}
			else
			{
				bossFinished = true;
			}
			if (bossFinished)
			{
				this.SetPhase(appGameMainView.Phase.END_SLOW_WAIT);
			}
			break;
		}
		case appGameMainView.Phase.END_SLOW_WAIT:
			if (!sysTimerManager.isActiveSlow)
			{
				this.SetPhase(appGameMainView.Phase.END_OPEN_LUCK_BONUS);
			}
			break;
		// CalcLuckBonus always sets another phase, so this case and CalcNewRecord run only once.
		case appGameMainView.Phase.END_OPEN_LUCK_BONUS:
			this.CalcLuckBonus();
			this.CalcNewRecord();
			break;
		// The luck-bonus panel stays for two seconds before its close tween plays.
		case appGameMainView.Phase.END_CLOSE_LUCK_BONUS:
			if (state.time > 2f)
			{
				this.CloseLuckBonus();
				this.SetPhase(appGameMainView.Phase.END_TREASURE_ERASE);
			}
			break;
		// Waits until no treasure box in the current area is still alive.
		case appGameMainView.Phase.END_TREASURE_ERASE:
		{
			appStageSetting stageSetting = appTeamManager.localTeam.GetStageSetting();
			appStageSetting.AreaInfo currentArea = stageSetting.GetCurrentArea();
			if (currentArea != null)
			{
				bool nextPhase = true;
				currentArea.CallElement(delegate(appObjectElement prop)
				{
					appObject owner = prop.GetOwner();
					if (owner != null && owner is appGimmickTreasureBox && !prop.isDead)
					{
						nextPhase = false;
					}
				});
				if (nextPhase)
				{
					this.SetPhase(appGameMainView.Phase.END_ITEM_CONPLETE);
				}
			}
			break;
		}
		// Next it waits for dropped items to finish, then for every crystal and item animation in
		// the pool to finish.
		case appGameMainView.Phase.END_ITEM_CONPLETE:
			if (!appDropItemManager.instance.IsActive)
			{
				this.SetPhase(appGameMainView.Phase.END_CRYSTAL_CONPLETE);
			}
			break;
		case appGameMainView.Phase.END_CRYSTAL_CONPLETE:
			if (this.m_DirectionItemConroller != null && !this.m_DirectionItemConroller.IsActive())
			{
				this.SetPhase(appGameMainView.Phase.END_JINGLE);
			}
			break;
		// Plays the clear sound and paper storm, switches to the result camera unless it is
		// already active, and sets every player object's win flag.
		case appGameMainView.Phase.END_JINGLE:
		{
			appSoundManager.instance.PlaySE("btlClear");
			sysEffect sysEffect = appUiEffectFactory.Create("UI_paperstorm", Vector3.back * 10f);
			if (sysEffect != null)
			{
				sysEffect.SetRot(Vector3.up * 180f);
			}
			this.m_PaperStorm = sysEffect;
			appStageCameraResult appStageCameraResult = appCameraOperator.instance.GetCamera() as appStageCameraResult;
			if (appStageCameraResult == null)
			{
				appCameraOperator.instance.LockLensShift();
				appCameraOperator.instance.PushCamera(false, new appStageCameraResult("result"));
			}
			appTeamManager.instance.CallPlayerObject(delegate(appObject obj)
			{
				obj.SetWinFlagOn();
			});
			this.SetPhase(appGameMainView.Phase.END_JINGLE_WAIT);
			break;
		}
		// Five seconds pass before the clear window opens.
		case appGameMainView.Phase.END_JINGLE_WAIT:
			if (state.time >= 5f)
			{
				this.SetPhase(appGameMainView.Phase.END_DIRECTION);
			}
			break;
		case appGameMainView.Phase.END_DIRECTION:
		{
			appGameWindowView appGameWindowView = new appGameWindowView("clear", appGameWindowView.WINDOW_TYPE.GAMECLEAR);
			if (appGameWindowView != null)
			{
				base.viewController.Push(appGameWindowView.GetId(), appGameWindowView);
			}
			this.SetPhase(appGameMainView.Phase.END_DIRECTION_WAIT);
			break;
		}
		// The finish request goes out only after the clear sound has stopped.
		case appGameMainView.Phase.END_DIRECTION_WAIT:
			if (!appSoundManager.instance.IsPlaySE("btlClear"))
			{
				this.SetPhase(appGameMainView.Phase.END_API);
			}
			break;
		// Clears the battle backup, then sends the finish request, which sets END_API_WAIT.
		case appGameMainView.Phase.END_API:
			this.m_IsResult = true;
			appCommon.instance.battleInfo.ClearBackup();
			this.RequestApiQuestFinish(appNetElm_QuestFinish.Request.FinishStatus.CLEAR);
			break;
		case appGameMainView.Phase.END_API_WAIT:
			break;
		case appGameMainView.Phase.END_WAIT:
			this.SetPhase(appGameMainView.Phase.END_RESULT);
			break;
		// Shows the result window, marked for maintenance when the finish reply asked for it.
		// Friends used in the battle are recorded as used buddies, and in the rental collection
		// when their id parses as a long.
		case appGameMainView.Phase.END_RESULT:
		{
			if (this.m_PaperStorm != null)
			{
				this.m_PaperStorm.Stop();
			}
			appSoundManager.instance.StopAllSE();
			appGameResultWindowView appGameResultWindowView = new appGameResultWindowView("result");
			if (this.m_IsReceivedMaintenance)
			{
				appGameResultWindowView.SetMaintenance();
			}
			base.viewController.Push("result", appGameResultWindowView);
			appTeamPlayer.Desc desc = appTeamManager.localPlayer.desc;
			if (desc != null)
			{
				int validMemberCount = desc.GetValidMemberCount();
				for (int i = 0; i < validMemberCount; i++)
				{
					appTeamPlayer.Desc.Param param = desc.GetParam(i);
					if (param != null)
					{
						if (param.isFriend)
						{
							appPlayerPrefs.SetUsedBuddy(param.friend);
							long rentalUserID = 0L;
							if (long.TryParse(param.id, out rentalUserID))
							{
								appPlayerPrefs.AddRentalDataToCollection(rentalUserID);
							}
						}
					}
				}
			}
			this.SetPhase(appGameMainView.Phase.END_RESULT_WAIT);
			break;
		}
		case appGameMainView.Phase.END_RESULT_WAIT:
			break;
		}
	}

	protected virtual void StateGameClear_End(sysStateMachine state)
	{
	}

	/// <summary>
	/// Pauses everything and sets the master state to RETIRE when a local team player retired,
	/// GAME_OVER otherwise. The flow starts at END_DIRECTION.
	/// </summary>
	protected virtual void StateGameOver_Begin(sysStateMachine state)
	{
		this.m_IsGameOver = true;
		appCommon.instance.battleInfo.isTimePause = true;
		appTeamManager.instance.CallTeam(delegate(appTeam team)
		{
			team.stageSetting.CallObject(delegate(appObject obj)
			{
				obj.SetActionPause(true);
				obj.SetGambitPause(true);
			});
			team.CallPlayerObject(delegate(appObject obj)
			{
				obj.SetActionPause(true);
			});
		});
		appTeamManager.MasterState masterState = appTeamManager.MasterState.GAME_OVER;
		if (appTeamManager.localTeam.IsPlayerState(appTeamPlayer.State.RETIRE))
		{
			masterState = appTeamManager.MasterState.RETIRE;
		}
		appTeamManager.instance.SetMasterState(masterState);
		this.SetPhase(appGameMainView.Phase.END_DIRECTION);
	}

	/// <summary>
	/// Game over runs: window, wait for it to close, finish request, tips, then the maintenance
	/// window or a notify check that leads to the title or home.
	/// </summary>
	protected virtual void StateGameOver_Main(sysStateMachine state)
	{
		this.UiUpdateInput();
		this.UiUpdate();
		switch (this.m_Phase)
		{
		case appGameMainView.Phase.END_DIRECTION:
			appDebugMenu.LogWarning("stop se all @ StateGameOver_Main");
			appSoundManager.instance.StopAllSE();
			base.viewController.Push("gameover", new appGameWindowView("gameover", appGameWindowView.WINDOW_TYPE.GAMEOVER));
			this.SetPhase(appGameMainView.Phase.END_DIRECTION_WAIT);
			break;
		// Waits until the gameover layer has been removed from the view controller.
		case appGameMainView.Phase.END_DIRECTION_WAIT:
		{
			sysViewLayer layer = base.viewController.GetLayer("gameover");
			if (layer == null)
			{
				this.SetPhase(appGameMainView.Phase.END_API);
			}
			break;
		}
		case appGameMainView.Phase.END_API:
			appCommon.instance.battleInfo.ClearBackup();
			this.RequestApiQuestFinish(appNetElm_QuestFinish.Request.FinishStatus.GAMEOVER);
			break;
		case appGameMainView.Phase.END_API_WAIT:
			break;
		// Opens random tips in a big window with a close button and turns view input off.
		case appGameMainView.Phase.END_WAIT:
		{
			appTipsManager.ActivateRequestParam activateRequestParam = new appTipsManager.ActivateRequestParam();
			activateRequestParam.ActiveButtonClose = true;
			activateRequestParam.ActiveCollider = true;
			activateRequestParam.IsRandom = true;
			activateRequestParam.IsAutoChange = false;
			appTipsManager.CreateAndActive(appTipsParam.DispType.GAMEOVER, appTipsManager.TipsWindowType.BIG_WINDOW, activateRequestParam);
			this.OnInputDisable();
			this.SetPhase(appGameMainView.Phase.END_TIPS);
			break;
		}
		// The tips stay for at least half a second and until they are closed.
		case appGameMainView.Phase.END_TIPS:
			if (state.time < 0.5f)
			{
				return;
			}
			if (!appTipsManager.Instance.IsInactive)
			{
				return;
			}
			if (this.m_IsReceivedMaintenance)
			{
				this.OpenSystemWindowOnMaintenance();
				this.SetPhase(appGameMainView.Phase.END_RESULT_WAIT);
			}
			else
			{
				this.SetPhase(appGameMainView.Phase.END_CHECK_NOTIFY);
			}
			break;
		case appGameMainView.Phase.END_ANIM:
			this.SetPhase(appGameMainView.Phase.END_ANIM_WAIT);
			break;
		case appGameMainView.Phase.END_ANIM_WAIT:
			break;
		case appGameMainView.Phase.END_RESULT:
			break;
		case appGameMainView.Phase.END_RESULT_WAIT:
			break;
		// Asks the server for notices. A required update opens the version window, a new day goes
		// to the title and anything else goes home; a failed request only checks for a new day.
		case appGameMainView.Phase.END_CHECK_NOTIFY:
		{
			appNetElm_CheckNotify api = new appNetElm_CheckNotify();
			api.OnSuccess = delegate(appNetworkElement elm)
			{
				if (elm != null)
				{
					appNetElm_CheckNotify.Response response = elm.GetResponse<appNetElm_CheckNotify.Response>();
					if (response != null)
					{
						if (response.status == appNetElm_Version.Response.StatusCode.Update)
						{
							this.OpenSystemWindowOnVersionup();
						}
						else if (appPlayerPrefs.IsPassNewDay(true))
						{
							this.PushSceneTitle();
						}
						else
						{
							this.PushSceneHome();
						}
					}
				}
			};
			api.OnError = delegate(appNetworkElement elm)
			{
				if (appPlayerPrefs.IsPassNewDay(true))
				{
					this.PushSceneTitle();
				}
				else
				{
					this.PushSceneHome();
				}
			};
			api.OnCnctEnd = delegate
			{
				if (NGUILoading.HasInstance())
				{
					NGUILoading.Destroy();
				}
			};
			if (!NGUILoading.HasInstance())
			{
				NGUILoading.Create("connecting", true);
			}
			appNetwork.instance.RequestAdd(api);
			this.SetPhase(appGameMainView.Phase.END_CHECK_NOTIFY_WAIT);
			break;
		}
		case appGameMainView.Phase.END_CHECK_NOTIFY_WAIT:
			break;
		}
	}

	protected virtual void StateGameOver_End(sysStateMachine state)
	{
	}

	/// <summary>
	/// Same pause as game over, but the master state is BACKHOME and the flow starts directly with
	/// a RETIRE finish request, with no window.
	/// </summary>
	protected virtual void StateBackHome_Begin(sysStateMachine state)
	{
		this.m_IsGameOver = true;
		appCommon.instance.battleInfo.isTimePause = true;
		appTeamManager.instance.CallTeam(delegate(appTeam team)
		{
			team.stageSetting.CallObject(delegate(appObject obj)
			{
				obj.SetActionPause(true);
				obj.SetGambitPause(true);
			});
			team.CallPlayerObject(delegate(appObject obj)
			{
				obj.SetActionPause(true);
			});
		});
		appTeamManager.instance.SetMasterState(appTeamManager.MasterState.BACKHOME);
		this.SetPhase(appGameMainView.Phase.END_API);
	}

	protected virtual void StateBackHome_Main(sysStateMachine state)
	{
		this.UiUpdateInput();
		this.UiUpdate();
		switch (this.m_Phase)
		{
		case appGameMainView.Phase.END_API:
			appCommon.instance.battleInfo.ClearBackup();
			this.RequestApiQuestFinish(appNetElm_QuestFinish.Request.FinishStatus.RETIRE);
			break;
		case appGameMainView.Phase.END_API_WAIT:
			break;
		case appGameMainView.Phase.END_WAIT:
			// Opens the maintenance window when it is flagged; otherwise runs the notify check,
			// which routes the same way as in game over.
			if (this.m_IsReceivedMaintenance)
			{
				this.OpenSystemWindowOnMaintenance();
				this.SetPhase(appGameMainView.Phase.END_RESULT_WAIT);
			}
			else
			{
				this.SetPhase(appGameMainView.Phase.END_CHECK_NOTIFY);
			}
			break;
		case appGameMainView.Phase.END_ANIM:
			this.SetPhase(appGameMainView.Phase.END_ANIM_WAIT);
			break;
		case appGameMainView.Phase.END_ANIM_WAIT:
			break;
		case appGameMainView.Phase.END_RESULT:
			break;
		case appGameMainView.Phase.END_RESULT_WAIT:
			break;
		case appGameMainView.Phase.END_CHECK_NOTIFY:
		{
			appNetElm_CheckNotify api = new appNetElm_CheckNotify();
			api.OnSuccess = delegate(appNetworkElement elm)
			{
				if (elm != null)
				{
					appNetElm_CheckNotify.Response response = elm.GetResponse<appNetElm_CheckNotify.Response>();
					if (response != null)
					{
						if (response.status == appNetElm_Version.Response.StatusCode.Update)
						{
							this.OpenSystemWindowOnVersionup();
						}
						else if (appPlayerPrefs.IsPassNewDay(true))
						{
							this.PushSceneTitle();
						}
						else
						{
							this.PushSceneHome();
						}
					}
				}
			};
			api.OnError = delegate(appNetworkElement elm)
			{
				if (appPlayerPrefs.IsPassNewDay(true))
				{
					this.PushSceneTitle();
				}
				else
				{
					this.PushSceneHome();
				}
			};
			api.OnCnctEnd = delegate
			{
				if (NGUILoading.HasInstance())
				{
					NGUILoading.Destroy();
				}
			};
			if (!NGUILoading.HasInstance())
			{
				NGUILoading.Create("connecting", true);
			}
			appNetwork.instance.RequestAdd(api);
			this.SetPhase(appGameMainView.Phase.END_CHECK_NOTIFY_WAIT);
			break;
		}
		case appGameMainView.Phase.END_CHECK_NOTIFY_WAIT:
			break;
		}
	}

	protected virtual void StateBackHome_End(sysStateMachine state)
	{
	}

	/// <summary>
	/// Stops the timer and calms the current area's first boss. Unless it is already in its Nut
	/// action, an angry boss pops its anger camera, drops to anger step START and is forced into
	/// Nut; its action group is then reset. Living objects in every team are paused, the player and
	/// master states become CONTINUE, and the flow starts at END_WAIT.
	/// </summary>
	protected virtual void StateContinue_Begin(sysStateMachine state)
	{
		this.m_IsContinue = true;
		appCommon.instance.battleInfo.isTimePause = true;
		appStageSetting stageSetting = appTeamManager.localTeam.stageSetting;
		if (stageSetting != null)
		{
			appStageSetting.AreaInfo currentArea = stageSetting.GetCurrentArea();
			if (currentArea != null && currentArea.bossElements != null && currentArea.bossElements.Count > 0)
			{
				appBossElement appBossElement = currentArea.bossElements[0] as appBossElement;
				if (appBossElement != null)
				{
					appCharaBossActGrp appCharaBossActGrp = appBossElement.GetOwner() as appCharaBossActGrp;
					if (appCharaBossActGrp != null)
					{
						if (!(appCharaBossActGrp.action.current is appBossAction_Nut))
						{
							if (appCharaBossActGrp.AngerStep > appCharaBoss.ANGER_STEP.ZERO)
							{
								if (appCharaBossActGrp != null)
								{
									appCharaBossActGrp.CameraPopAnger();
								}
								appCharaBossActGrp.AngerStep = appCharaBoss.ANGER_STEP.START;
								appCharaBossActGrp.RequestActionForce(appBossAction.Type.NUT);
							}
							appCharaBossActGrp.ResetActionGroup();
						}
					}
				}
			}
		}
		appTeamManager.instance.CallTeam(delegate(appTeam team)
		{
			team.GetObjectLayer().SetActionPause(true, (appObject p) => p.elementBase.isAlive);
		});
		appTeamManager.localPlayer.SetState(appTeamPlayer.State.CONTINUE);
		appTeamManager.instance.SetMasterState(appTeamManager.MasterState.CONTINUE);
		this.SetPhase(appGameMainView.Phase.END_WAIT);
	}

	/// <summary>
	/// Continue runs: a short wait, the continue window, then a revive. The revive is free when the
	/// battle is already cleared or no session id exists; otherwise it goes through the continue
	/// request, which needs money and falls back to a shop prompt.
	/// </summary>
	protected virtual void StateContinue_Main(sysStateMachine state)
	{
		this.UiUpdateInput();
		this.UiUpdate();
		switch (this.m_Phase)
		{
		case appGameMainView.Phase.END_WAIT:
			this.SetPhase(appGameMainView.Phase.END_ANIM);
			break;
		case appGameMainView.Phase.END_ANIM:
			this.SetPhase(appGameMainView.Phase.END_ANIM_WAIT);
			break;
		// Moves on after one second if a touch is down, or after three seconds anyway. The
		// leader's revive voice plays through its object or, with no object, from its data.
		case appGameMainView.Phase.END_ANIM_WAIT:
			if ((state.time >= 1f && sysInputManager.touchCount > 0) || state.time >= 3f)
			{
				appTeamPlayer.Member leaderMember = appTeamManager.localPlayer.GetLeaderMember();
				if (leaderMember != null)
				{
					appCharaElement element = leaderMember.GetElement();
					if (element.IsDefaultLayer())
					{
						if (element.hasOwner)
						{
							element.GetOwner().PlayVOICE(appObject.Sound.VOICE_REV);
						}
						else
						{
							appObjectData.SoundBase sound = element.dataBase.GetSound();
							if (sound != null)
							{
								appSoundManager.instance.PlayVOICE(sound.GetVoiceRev());
							}
						}
					}
				}
				this.SetPhase(appGameMainView.Phase.END_RESULT);
			}
			break;
		case appGameMainView.Phase.END_RESULT:
			// The volume is saved once and lowered to 30%; for example, 0.8 becomes 0.24 until it
			// is restored.
			if (this.m_RegisterBgmVolume <= 0f)
			{
				this.m_RegisterBgmVolume = appSoundManager.instance.GetMasterVolumeBGM();
				appSoundManager.instance.SetMasterVolumeBGM(this.m_RegisterBgmVolume * 0.3f);
			}
			base.viewController.Push("continue", new appGameWindowView("continue", appGameWindowView.WINDOW_TYPE.CONTINUE_HOST));
			this.SetPhase(appGameMainView.Phase.END_RESULT_WAIT);
			break;
		case appGameMainView.Phase.END_RESULT_WAIT:
			// The continue window sets the player's state. A battle cleared in the meantime forces
			// REVIVE.
			if (appCommon.instance.IsBattleClear())
			{
				appTeamManager.localPlayer.SetState(appTeamPlayer.State.REVIVE);
			}
			if (appTeamManager.localPlayer.IsState(appTeamPlayer.State.BACKHOME))
			{
				state.RequestState("backhome");
			}
			else if (appTeamManager.localPlayer.IsState(appTeamPlayer.State.GAMEOVER) || appTeamManager.localPlayer.IsState(appTeamPlayer.State.RETIRE))
			{
				state.RequestState("gameover");
			}
			else if (appTeamManager.localPlayer.IsState(appTeamPlayer.State.REVIVE))
			{
				if (appCommon.instance.IsBattleClear() || !appNetwork.instance.haveSID)
				{
					this.SetPhase(appGameMainView.Phase.END_CONTINUE);
				}
				else
				{
					this.SetPhase(appGameMainView.Phase.END_CONTINUE_API);
				}
			}
			break;
		case appGameMainView.Phase.END_CONTINUE_API:
			// At least one unit of money is required. continue_cnt is the count after this
			// continue, so the first continue sends 1. MONEY_INSUFFICIENT leads to the shop
			// prompt, and other errors set no phase here.
			if (appPlayerPrefs.playerData.totalMoney >= 1)
			{
				appNetElm_QuestContinue.Request request = new appNetElm_QuestContinue.Request();
				request.user_quest_id = appCommon.instance.battleInfo.userQuestId;
				request.continue_cnt = appCommon.instance.battleInfo.continueNum + 1;
				appNetElm_QuestContinue api = new appNetElm_QuestContinue(request);
				appUIUtil.StartConnectingIcon();
				api.OnCnctEnd = delegate
				{
					appUIUtil.CloseConnectingIcon();
				};
				api.OnError = delegate(appNetworkElement elm)
				{
					appNetworkElement.ResponseCommon responseCommon = api.GetResponse<appNetworkElement.ResponseCommon>();
					if (responseCommon != null && responseCommon.resultStatus == appNetwork.ResultStatus.MONEY_INSUFFICIENT)
					{
						this.SetPhase(appGameMainView.Phase.END_CONTINUE_SHOP_PRE);
					}
				};
				api.OnSuccess = delegate(appNetworkElement elm)
				{
					appNetElm_QuestContinue.Response response = api.GetResponse<appNetElm_QuestContinue.Response>();
					if (response != null)
					{
						appPlayerPrefs.playerData = response.user;
					}
					this.SetPhase(appGameMainView.Phase.END_CONTINUE);
				};
				appNetwork.instance.RequestAdd(api);
				this.SetPhase(appGameMainView.Phase.END_CONTINUE_API_WAIT);
			}
			else
			{
				this.SetPhase(appGameMainView.Phase.END_CONTINUE_SHOP_PRE);
			}
			break;
		case appGameMainView.Phase.END_CONTINUE_API_WAIT:
			break;
		case appGameMainView.Phase.END_CONTINUE:
			// Counts the continue, restores life, tells the other players, allows anger attacks
			// again and restores the BGM volume.
			appCommon.instance.battleInfo.AddContinue();
			appTeamManager.localPlayer.SetState(appTeamPlayer.State.GAMING);
			appTeamManager.localPlayer.SendLifeMax();
			appBattleEvent.instance.PlayerRevive(appBattleEvent.ReceiverGroup.OTHERS);
			this.m_CalledAngerAttack = false;
			if (this.m_RegisterBgmVolume > 0f)
			{
				appSoundManager.instance.SetMasterVolumeBGM(this.m_RegisterBgmVolume);
				this.m_RegisterBgmVolume = -1f;
			}
			this.SetPhase(appGameMainView.Phase.END_CONTINUE_WAIT);
			break;
		case appGameMainView.Phase.END_CONTINUE_WAIT:
			// A cleared battle revives at once with 999 s invincibility and returns to main.
			// Otherwise, once every player is GAMING: revives reset to the team count, anger
			// fills, the rescue count rises, everyone revives with 2 s invincibility, the continue
			// is broadcast, the master state is set, a backup is taken and main resumes.
			if (appCommon.instance.IsBattleClear())
			{
				appTeamManager.localPlayer.SendLifeMax();
				appBattleEvent.instance.PlayerRevive(appBattleEvent.ReceiverGroup.OTHERS);
				appTeamManager.localPlayer.CallObject(delegate(appObject p)
				{
					p.OnRevive();
					p.SetInvin(999f);
				});
				appTeamManager.instance.SetMasterState(appTeamManager.MasterState.GAMING);
				state.RequestState("main");
			}
			else
			{
				bool next = true;
				Action<appTeamPlayer> action = delegate(appTeamPlayer player)
				{
					if (player.GetState() != appTeamPlayer.State.GAMING)
					{
						next = false;
					}
				};
				appTeamManager.instance.CallPlayer(action);
				if (next)
				{
					appTeamManager.instance.SetReviveNum(appTeamManager.instance.GetTeamNum());
					appTeamManager.instance.CallPlayerElement(delegate(appCharaElement p)
					{
						p.AddAnger(p.param.GetAngerMax());
					});
					appTeamManager.instance.SetRescueNum(appTeamManager.instance.GetRescueNum() + 1);
					appTeamManager.instance.CallPlayerObject(delegate(appObject p)
					{
						p.OnRevive();
						p.SetInvin(2f);
					});
					appBattleEvent.instance.Continue(appBattleEvent.ReceiverGroup.OTHERS);
					appTeamManager.instance.SetMasterState(appTeamManager.MasterState.GAMING);
					appCommon.instance.battleInfo.TakeBackup();
					state.RequestState("main");
				}
			}
			break;
		// Tells the player money is short. Closing without OK leaves button at 0 and reopens the
		// continue window; OK sets it to 1 and moves on to age verification before the shop.
		case appGameMainView.Phase.END_CONTINUE_SHOP_PRE:
		{
			NGUIWindowBase window = appSystemWindow.Create(appSystemWindow.TYPE.HAVE_OK);
			if (window != null)
			{
				appMessageParam.MessageSet messageSet = appMessageParam.GetMessageSet(appMessageParam.Category.UI, "Panel_Game", "Continue");
				if (messageSet != null)
				{
					window.valueList.SetField("Title", messageSet.GetString("window"));
					window.valueList.SetField("Msg", messageSet.GetString("info02"));
				}
				else
				{
					window.valueList.SetField("Title", "コンティニュー");
					window.valueList.SetField("Msg", "オーブがありません。ショップへ進みます。");
				}
				window.valueList.AddField("button", 0);
				window.AddEvent(NGUIWindowBase.EVENT_CLOSED, delegate(NGUIWindowBase.EventDesc desc)
				{
					int fieldInt = window.valueList.GetFieldInt("button");
					if (fieldInt == 0)
					{
						this.SetPhase(appGameMainView.Phase.END_RESULT);
					}
					else
					{
						this.SetPhase(appGameMainView.Phase.END_CONTINUE_SHOP);
					}
					appSystemWindow.Destroy();
				});
				window.AddEvent(NGUIWindowBase.EVENT_ENTER, delegate(NGUIWindowBase.EventDesc desc)
				{
					window.valueList.SetField("button", 1);
					appSystemWindow.instance.Disactivate();
				});
				this.SetPhase(appGameMainView.Phase.END_CONTINUE_SHOP_PRE_WAIT);
			}
			break;
		}
		case appGameMainView.Phase.END_CONTINUE_SHOP_PRE_WAIT:
			break;
		case appGameMainView.Phase.END_CONTINUE_SHOP:
			base.viewController.Push("ageVeification", new appShopAgeVeificationView("ageVeification", false, this.GetId()));
			this.SetPhase(appGameMainView.Phase.END_CONTINUE_SHOP_WAIT);
			break;
		// Goes back to the continue window on the frame after the shop view was pushed.
		case appGameMainView.Phase.END_CONTINUE_SHOP_WAIT:
			this.SetPhase(appGameMainView.Phase.END_RESULT);
			break;
		}
	}

	protected virtual void StateContinue_End(sysStateMachine state)
	{
		this.m_IsContinue = false;
	}

	/// <summary>
	/// Calms the first boss the same way as continue, pauses living objects in the default layer,
	/// marks the player DEAD and waits in DEAD_WAIT.
	/// </summary>
	protected virtual void StateDead_Begin(sysStateMachine state)
	{
		appStageSetting stageSetting = appTeamManager.localTeam.stageSetting;
		if (stageSetting != null)
		{
			appStageSetting.AreaInfo currentArea = stageSetting.GetCurrentArea();
			if (currentArea != null && currentArea.bossElements != null && currentArea.bossElements.Count > 0)
			{
				appBossElement appBossElement = currentArea.bossElements[0] as appBossElement;
				if (appBossElement != null)
				{
					appCharaBossActGrp appCharaBossActGrp = appBossElement.GetOwner() as appCharaBossActGrp;
					if (appCharaBossActGrp != null)
					{
						if (!(appCharaBossActGrp.action.current is appBossAction_Nut))
						{
							if (appCharaBossActGrp.AngerStep > appCharaBoss.ANGER_STEP.ZERO)
							{
								if (appCharaBossActGrp != null)
								{
									appCharaBossActGrp.CameraPopAnger();
								}
								appCharaBossActGrp.AngerStep = appCharaBoss.ANGER_STEP.START;
								appCharaBossActGrp.RequestActionForce(appBossAction.Type.NUT);
							}
							appCharaBossActGrp.ResetActionGroup();
						}
					}
				}
			}
		}
		appObjectLayer.defaultLayer.SetActionPause(true, (appObject p) => p.elementBase.isAlive);
		appTeamManager.localPlayer.SetState(appTeamPlayer.State.DEAD);
		this.SetPhase(appGameMainView.Phase.DEAD_WAIT);
	}

	protected virtual void StateDead_Main(sysStateMachine state)
	{
		this.UiUpdateInput();
		this.UiUpdate();
		switch (this.m_Phase)
		{
		// Counts the death and, outside a tutorial, spends one revive. Example: with three revives
		// left, two remain and the player stays GAMING; with one left the count reaches zero and
		// the player goes to CONTINUE. A battle already cleared skips both.
		case appGameMainView.Phase.DEAD_WAIT:
			if (!appTeamManager.localPlayer.IsState(appTeamPlayer.State.DEAD))
			{
				return;
			}
			if (appCommon.instance.IsBattleClear())
			{
				appTeamManager.localPlayer.SetState(appTeamPlayer.State.GAMING);
			}
			else
			{
				appTeam localTeam = appTeamManager.localTeam;
				if (localTeam != null)
				{
					localTeam.AddDeadCount();
				}
				if (!appCommon.instance.IsTutorial())
				{
					appTeamManager.instance.SetReviveNum(appTeamManager.instance.GetReviveNum() - 1);
				}
				if (appTeamManager.instance.GetReviveNum() > 0)
				{
					appTeamManager.localPlayer.SetState(appTeamPlayer.State.GAMING);
				}
				else
				{
					appTeamManager.localPlayer.SetState(appTeamPlayer.State.CONTINUE);
				}
			}
			this.SetPhase(appGameMainView.Phase.DEAD_END);
			break;
		// Routes by the player's state. A GAMING player is revived after two seconds in this
		// phase, and main resumes.
		case appGameMainView.Phase.DEAD_END:
			if (appTeamManager.localPlayer.IsState(appTeamPlayer.State.CONTINUE))
			{
				state.RequestState("continue");
			}
			else if (appTeamManager.localPlayer.IsState(appTeamPlayer.State.BACKHOME))
			{
				state.RequestState("backhome");
			}
			else if (appTeamManager.localPlayer.IsState(appTeamPlayer.State.GAMEOVER) || appTeamManager.localPlayer.IsState(appTeamPlayer.State.RETIRE))
			{
				state.RequestState("gameover");
			}
			else if (appCommon.instance.IsBattleClear() || appTeamManager.localPlayer.IsState(appTeamPlayer.State.GAMING))
			{
				appTeamManager.localPlayer.SetState(appTeamPlayer.State.GAMING);
				if (state.time > 2f)
				{
					appTeamManager.localPlayer.SendLifeMax();
					appTeamManager.localPlayer.CallObject(delegate(appObject obj)
					{
						appBattleEvent.instance.ObjectRevive(appBattleEvent.ReceiverGroup.OTHERS, obj.elementBase);
						obj.OnRevive();
					});
					state.RequestState("main");
				}
			}
			break;
		}
	}

	protected virtual void StateDead_End(sysStateMachine state)
	{
	}

	public appUIBossGauge EnemyGauge
	{
		get
		{
			return this.m_EnemyGauge;
		}
	}

	public appUIMultiSlider ProgressGauge
	{
		get
		{
			return this.m_ProgressGauge;
		}
	}

	/// <summary>
	/// Builds every in-game widget from named children of the panel root: gauges, balloons, icons,
	/// labels, touch panel, hearts, alert, power-up, crystals, member popups, luck bonus, wait
	/// panel, target and record times, and the auto button. Multi-only parts are hidden when no
	/// Photon manager exists. Resume data seeds the weapon icon and the crystal count.
	/// </summary>
	private void SetupUI()
	{
		appTeam localTeam = appTeamManager.localTeam;
		appTeamPlayer localPlayer = appTeamManager.localPlayer;
		appStageSetting appStageSetting = (localTeam != null) ? localTeam.stageSetting : null;
		bool isMulti = appPhotonManager.HasInstance();
		NGUITweenList.Group group = null;
		GameObject gameObject = NGUIUtil.FindChildAll(this.m_BtnContainer.RootObject, "GaugePlayer");
		if (gameObject != null)
		{
			// Defaults of 1 give a full gauge when there is no local player.
			float life = (localPlayer != null) ? localPlayer.GetLife() : 1f;
			float lifeMax = (localPlayer != null) ? localPlayer.GetLifeMax() : 1f;
			this.m_PlayerGauge = gameObject.AddComponent<appUIDoubleGauge>();
			if (this.m_PlayerGauge != null)
			{
				this.m_PlayerGauge.Attach2D();
				this.m_PlayerGauge.WaitLerpTime = 1.5f;
				this.m_PlayerGauge.AddAllSprite(new string[]
				{
					"gauge_bar",
					"gauge_bar_damage",
					"gauge_bar_recover"
				});
				this.m_PlayerGauge.AddLabel("lifeLabel");
				this.m_PlayerGauge.InitValue(life, 0f, lifeMax);
				this.m_PlayerGauge.Open();
			}
		}
		gameObject = NGUIUtil.FindChildAll(this.m_BtnContainer.RootObject, "GaugeMulti");
		if (gameObject != null)
		{
			if (isMulti)
			{
				gameObject.SetActive(true);
				// Collects children named player_01, player_02 and so on, stopping at the first
				// missing name; all of them are hidden until SetupPlayerUI assigns them.
				for (int i = 1; i <= gameObject.transform.childCount; i++)
				{
					string name = "player_" + i.ToString("00");
					Transform gaugeTrans = gameObject.transform.FindChild(name);
					if (gaugeTrans == null)
					{
						break;
					}
					this.m_MultiGaugeList.Add(gaugeTrans.gameObject);
					gaugeTrans.gameObject.SetActive(false);
				}
			}
			else
			{
				gameObject.SetActive(false);
			}
		}
		if (localPlayer != null)
		{
			gameObject = NGUIUtil.FindChildAll(this.m_BtnContainer.RootObject, "BalloonSelf");
			if (gameObject != null)
			{
				gameObject.SetActive(true);
				string balloonName = "Balloon_player01";
				Transform balloonTrans = gameObject.transform.FindChild(balloonName);
				if (balloonTrans != null)
				{
					GameObject balloon = balloonTrans.gameObject;
					if (balloon != null)
					{
						balloon.SetActive(true);
						NGUIWindowList windowList = balloon.GetComponent<NGUIWindowList>();
						if (windowList != null)
						{
							windowList.Disable();
						}
						GameObject clearTime = NGUIUtil.FindChildAll(balloon, "ClearTime", true);
						if (clearTime != null)
						{
							clearTime.SetActive(false);
						}
						localPlayer.SetBalloon(balloon);
					}
				}
			}
		}
		gameObject = NGUIUtil.FindChildAll(this.m_BtnContainer.RootObject, "Balloon");
		if (gameObject != null)
		{
			if (isMulti)
			{
				gameObject.SetActive(true);
				for (int j = 1; j <= gameObject.transform.childCount; j++)
				{
					string balloonName = "Balloon_player" + j.ToString("00");
					Transform balloonTrans = gameObject.transform.FindChild(balloonName);
					if (balloonTrans == null)
					{
						break;
					}
					this.m_MultiBalloonList.Add(balloonTrans.gameObject);
					balloonTrans.gameObject.SetActive(false);
				}
			}
			else
			{
				gameObject.SetActive(false);
			}
		}
		gameObject = NGUIUtil.FindChildAll(this.m_BtnContainer.RootObject, "MultiCharIcon", true);
		if (gameObject != null)
		{
			if (isMulti)
			{
				List<appTeamPlayer> playerList = appTeamManager.instance.GetPlayerList();
				// The array is sized to the player count, but only three named slots are searched;
				// slots beyond the player count are hidden.
				this.m_MultiPlayerIcons = new appGameMainView.UIMultiPlayerIcon[playerList.Count];
				for (int k = 0; k < 3; k++)
				{
					string iconName = "Player" + (k + 1).ToString("00");
					GameObject playerIcon = NGUIUtil.FindChildAll(gameObject, iconName, true);
					if (playerIcon != null)
					{
						if (k >= playerList.Count)
						{
							playerIcon.SetActive(false);
						}
						else
						{
							this.m_MultiPlayerIcons[k] = new appGameMainView.UIMultiPlayerIcon(playerIcon, playerList[k].GetId());
						}
					}
				}
			}
			else
			{
				gameObject.SetActive(false);
			}
		}
		gameObject = NGUIUtil.FindChildAll(this.m_BtnContainer.RootObject, "GaugeEnemy");
		if (gameObject != null)
		{
			this.m_EnemyGauge = gameObject.AddComponent<appUIBossGauge>();
			if (this.m_EnemyGauge != null)
			{
				this.m_EnemyGauge.Attach2D();
				List<appObjectElement> bossElements = (appStageSetting != null) ? appStageSetting.GetBossElements() : null;
				if (bossElements != null)
				{
					foreach (appObjectElement current in bossElements)
					{
						if (current != null)
						{
							// Bosses for which IsOption is true for the combined not-boss and hide
							// mask are left out of the enemy gauge.
							if (!current.IsOption(appObjectElement.OPTION_NOT_BOSS | appObjectElement.OPTION_HIDE))
							{
								this.m_EnemyGauge.AddGuid(current.GetAreaIndex(), current.GetGuid());
							}
						}
					}
				}
				// Hidden until OnBossAppear shows it.
				this.m_EnemyGauge.gameObject.SetActive(false);
			}
		}
		gameObject = NGUIUtil.FindChildAll(this.m_BtnContainer.RootObject, "PositionPlayer", true);
		if (gameObject != null)
		{
			this.m_ProgressGauge = gameObject.AddComponent<appUIMultiSlider>();
			if (this.m_ProgressGauge != null)
			{
				gameObject.SetActive(true);
				// Three position icons: the base icon, then _01 and _02.
				this.m_ProgressGauge.AddObject(NGUIUtil.FindChildAll(gameObject, "PosIcon_player", true));
				for (int l = 1; l <= 2; l++)
				{
					this.m_ProgressGauge.AddObject(NGUIUtil.FindChildAll(gameObject, "PosIcon_player_" + l.ToString("00"), true));
				}
				appObjectLayer appObjectLayer = appObjectLayer.defaultLayer;
				if (appObjectLayer == null)
				{
					for (int m = 0; m < appObjectLayer.GetLayerNum(); m++)
					{
						appObjectLayer = appObjectLayer.GetLayer(m);
						if (appObjectLayer != null)
						{
							break;
						}
					}
				}
				if (appObjectLayer != null)
				{
					// The gauge spans from the start position to the current boss's x when a boss
					// exists, or else to the stage's rightmost position.
					appCharaElement currentElement = (appStageSetting != null) ? appStageSetting.GetBossElementCurrent() : null;
					float mostRightPos = (appStageSetting != null) ? appStageSetting.GetMostRightPos() : 0f;
					float startBasePos = (appStageSetting != null) ? appStageSetting.GetStartBasePos() : 0f;
					if (currentElement != null)
					{
						Vector3 bossPos = (currentElement != null) ? currentElement.GetPos() : Vector3.zero;
						mostRightPos = bossPos.x;
					}
					this.m_ProgressGauge.SetValueMinMax(startBasePos, mostRightPos);
					List<appTeam> teamList = appTeamManager.instance.GetTeamList();
					if (teamList != null)
					{
						// Each team's slot is activated and starts at its leader's x, or at 0
						// without a leader member.
						foreach (appTeam team in teamList)
						{
							if (team != null)
							{
								int index = team.GetIndex();
								this.m_ProgressGauge.Activate(index);
								this.m_ProgressGauge.SetValue(index, 0f);
								appTeamPlayer playerLeader = team.GetPlayerLeader();
								if (playerLeader != null)
								{
									appTeamPlayer.Member member = (playerLeader != null) ? playerLeader.GetLeaderMember() : null;
									if (member != null)
									{
										float value = member.GetPos().x;
										this.m_ProgressGauge.SetValue(team.GetIndex(), value);
									}
								}
							}
						}
					}
				}
			}
		}
		this.m_TimeLabel = NGUIUtil.FindChildComponentAll<UILabel>(this.m_BtnContainer.RootObject, "timeLabel", true);
		this.m_CoinLabel = NGUIUtil.FindChildComponentAll<UILabel>(this.m_BtnContainer.RootObject, "coin_cnt", true);
		this.m_JewelLabel = NGUIUtil.FindChildComponentAll<UILabel>(this.m_BtnContainer.RootObject, "jewelLabel", true);
		this.m_CrystalLabel = NGUIUtil.FindChildComponentAll<UILabel>(this.m_BtnContainer.RootObject, "crystal_cnt", true);
		this.m_CrystalGauge = NGUIUtil.FindChildComponentAll<UISprite>(this.m_BtnContainer.RootObject, "gainIcon", true);
		this.m_MaterialLabel = NGUIUtil.FindChildComponentAll<UILabel>(this.m_BtnContainer.RootObject, "material_cnt", true);
		this._UpdateLabels();
		this._UpdateCrystalGauge();
		GameObject armyControllerCollider = NGUIUtil.FindChildAll(this.m_BtnContainer.RootObject, "ArmyControllerCollider");
		if (armyControllerCollider != null)
		{
			this.m_ArmyController = armyControllerCollider.AddComponent<appUIFlickPanelIngame>();
			this.m_ArmyController.Initialize();
			// Flick input goes to appItemController.CheckTouch. A click on the collider raises
			// DISP_TAP_ICON, which creates a touch marker.
			this.m_ArmyController.SetOperateDelegate(new appUIFlickPanel.OnOperateFunc(appItemController.instance.CheckTouch), new appUIFlickPanel.OperateTrigger[1]);
			this.m_BtnContainer.BindCollider2DToEvent(armyControllerCollider.GetComponent<BoxCollider2D>(), appGameMainView.TouchEvent.DISP_TAP_ICON, null, 1f, UIButtonViewMessage.Trigger.OnClick);
		}
		GameObject uIRoot = NGUIUtil.GetUIRoot();
		if (uIRoot != null)
		{
			UICamera uiCamera = uIRoot.GetComponentInChildren<UICamera>();
			if (uiCamera != null)
			{
				uiCamera.allowMultiTouch = true;
			}
		}
		gameObject = null;
		gameObject = NGUIUtil.FindChildAll(this.m_BtnContainer.RootObject, "Heart");
		if (gameObject != null)
		{
			// The heart count is the revive count, or the Photon player count in multi play. Grid
			// children beyond it are hidden; for example, 2 hearts in a 3-child grid hides the
			// third.
			int heartCount = appTeamManager.instance.GetReviveNum();
			if (isMulti)
			{
				List<Player> photonPlayers = appPhotonManager.instance.GetPlayerList();
				if (photonPlayers != null)
				{
					heartCount = photonPlayers.Count;
				}
			}
			UIGrid heartGrid = gameObject.GetComponentInChildren<UIGrid>();
			if (heartGrid != null)
			{
				int j = 0;
				int childCount = heartGrid.transform.childCount;
				while (j < childCount)
				{
					Transform child = heartGrid.transform.GetChild(j);
					if (child != null)
					{
						child.gameObject.SetActive(j < heartCount);
					}
					j++;
				}
				heartGrid.Reposition();
			}
			this.m_LifeIconCtrl = new appUIIconControl();
			if (this.m_LifeIconCtrl != null)
			{
				this.m_LifeIconCtrl.Initialize(gameObject, "Icon", "Blank", heartCount, heartCount);
			}
		}
		GameObject cheerRoot = NGUIUtil.FindChildAll(this.m_BtnContainer.RootObject, "CheerRoot", true);
		if (cheerRoot != null)
		{
			appUICheerController.Create(cheerRoot);
		}
		this.m_Alert.widget = NGUIUtil.FindChildComponentAll<UIWidget>(this.m_BtnContainer.RootObject, "Damage", true);
		if (this.m_Alert.widget != null)
		{
			this.m_Alert.widget.alpha = 0f;
		}
		// Each shaker takes the gauge's current local position as its rest point.
		this.m_Shakers.playerLifeGauge = new appGameMainView.UIShakers.UIShaker(NGUIUtil.FindChildAll(this.m_BtnContainer.RootObject, "GaugePlayer", true));
		this.m_Shakers.enemyLifeGauge = new appGameMainView.UIShakers.UIShaker(NGUIUtil.FindChildAll(this.m_BtnContainer.RootObject, "GaugeEnemy", true));
		GameObject icon = NGUIUtil.FindChildAll(this.m_BtnContainer.RootObject, "WeaponIcon", true);
		GameObject flash = NGUIUtil.FindChildAll(this.m_BtnContainer.RootObject, "Flash", true);
		GameObject dummy = NGUIUtil.FindChildAll(this.m_BtnContainer.RootObject, "DummyWeapon", true);
		this.m_PowerUp = new appGameMainView.UIPowerUp(icon, flash, dummy);
		if (this.m_ResumeInfo.isValid)
		{
			// Passes player_weaponLv - 1 as the level and plays no sound. OnChangePowerUp does not
			// run, because this UIPowerUp has no change callback yet.
			this.m_PowerUp.OnChange((appCommonParam.WeaponType)this.m_ResumeInfo.player_weaponType, this.m_ResumeInfo.player_weaponLv - 1, false);
		}
		GameObject original = NGUIUtil.FindChildAll(this.m_BtnContainer.RootObject, "Full", true);
		GameObject arrive = NGUIUtil.FindChildAll(this.m_BtnContainer.RootObject, "DummyCrystal", true);
		this.m_DirectionItemConroller = new appGameMainView.UIDirectionItemController(original);
		// The crystal controller starts at the displayed crystal count, so only crystals gained
		// later animate.
		this.m_CrystalController = new appGameMainView.UIFullCrystalController(this, arrive, this.m_DirectionItemConroller, appCommon.instance.battleInfo.crystalDisp);
		if (this.m_ResumeInfo.isValid)
		{
			// On resume the shown count is the sum of stored, shard and dummy crystals.
			this.m_CrystalNumOnDisp = this.m_ResumeInfo.battle_crystal + this.m_ResumeInfo.battle_crystalFromShard + this.m_ResumeInfo.battle_crystal_dummy;
			NGUIUtil.SetNumToText(this.m_CrystalLabel, this.m_CrystalNumOnDisp);
		}
		GameObject cache = appUIRootContainer.instance.GetCache(appUICharaStatus.key);
		if (cache != null)
		{
			int memberCount = appTeamManager.localPlayer.GetMemberCount();
			this.m_CharaStatus = new appUICharaStatus[memberCount];
			for (int i = 0; i < memberCount; i++)
			{
				appTeamPlayer.Member member2 = appTeamManager.localPlayer.GetMember(i);
				if (member2 != null)
				{
					GameObject charaStatusObj = UnityEngine.Object.Instantiate<GameObject>(cache);
					if (charaStatusObj != null)
					{
						charaStatusObj.name = "CharaStatus" + (i + 1).ToString("00");
						appUICharaStatus appUICharaStatus = charaStatusObj.AddComponent<appUICharaStatus>();
						if (appUICharaStatus != null)
						{
							appUICharaStatus.Initialize();
							// The depth offset grows by 2 per member: 0, 2, 4 and so on.
							appUICharaStatus.SetDepthOffset(i * 2);
							this.m_CharaStatus[i] = appUICharaStatus;
						}
					}
				}
			}
		}
		GameObject luckBonus = NGUIUtil.FindChildAll(this.m_BtnContainer.RootObject, "LuckBonus", true);
		if (luckBonus != null)
		{
			List<appTeamPlayer> playerList = appTeamManager.instance.GetPlayerList();
			for (int n = 0; n < 3; n++)
			{
				string name = "Player" + (n + 1).ToString("00");
				GameObject playerSlot = NGUIUtil.FindChildAll(luckBonus, name, true);
				if (playerSlot != null)
				{
					if (n >= playerList.Count)
					{
						playerSlot.SetActive(false);
					}
					else
					{
						playerSlot.SetActive(true);
					}
				}
			}
			luckBonus.SetActive(false);
		}
		GameObject multiLoading = NGUIUtil.FindChildAll(this.m_BtnContainer.RootObject, "MultiLoading", true);
		if (multiLoading != null)
		{
			this.m_MultiWait = new appGameMainView.UIMultiWait(multiLoading);
			if (this.m_MultiWait != null)
			{
				this.m_MultiWait.SetActive(false);
			}
		}
		GameObject baseTime = NGUIUtil.FindChildAll(this.m_BtnContainer.RootObject, "BaseTime", true);
		if (baseTime != null)
		{
			UILabel targetTimeLabel = NGUIUtil.FindChildComponentAll<UILabel>(baseTime, "timeLabel", true);
			if (targetTimeLabel != null)
			{
				appStageParam.QuestData questData = appCommon.instance.battleInfo.questData;
				if (questData != null)
				{
					// Formatted with three integer digits and two decimals, with ':' in place of
					// '.'; for example, 90.5 shows as "090:50".
					string targetTime = questData.GetSpeedClearTime().ToString("000.00");
					targetTimeLabel.text = targetTime.Replace(".", ":");
				}
			}
		}
		bool hasSingleRecord = false;
		GameObject timeRecord = NGUIUtil.FindChildAll(this.m_BtnContainer.RootObject, "TimeRecord", true);
		if (timeRecord != null)
		{
			appGameParam.BattleInfo battleInfo = appCommon.instance.battleInfo;
			if (battleInfo == null || battleInfo.isMultiPlay)
			{
				timeRecord.SetActive(false);
			}
			else
			{
				UILabel recordTimeLabel = NGUIUtil.FindChildComponentAll<UILabel>(timeRecord, "timeLabel", true);
				if (recordTimeLabel != null)
				{
					appStageParam.QuestData questData = battleInfo.questData;
					appEventParam.ClearInfo.RecordTimes clearTimes = (questData != null) ? appEventParam.GetClearTimes(questData.GetStageId()) : null;
					if (clearTimes != null)
					{
						float clearTimeSingle = clearTimes.GetClearTimeSingle(questData.GetIdToLong());
						string recordTime = clearTimeSingle.ToString("000.00");
						recordTimeLabel.text = recordTime.Replace(".", ":");
						// Parsing the formatted text rounds m_RecordTime to hundredths; for
						// example, 61.237 becomes 61.24.
						this.m_RecordTime = float.Parse(recordTime);
						hasSingleRecord = !appEventParam.ClearInfo.RecordTimes.IsNotClear(clearTimeSingle);
					}
				}
			}
		}
		UIButton searchButton = this.m_BtnContainer.GetSearchButton("But_Time");
		if (searchButton != null)
		{
			// The time switch button is enabled only when a cleared single-play record exists.
			searchButton.isEnabled = hasSingleRecord;
		}
		GameObject autoBtn = NGUIUtil.FindChildAll(this.m_BtnContainer.RootObject, "AutoBtn", true);
		if (autoBtn != null)
		{
			autoBtn.SetActive(!isMulti);
			this.m_BtnOnAuto = NGUIUtil.FindChildAll(autoBtn, "ActiveBtn", true);
			this.m_BtnOffAuto = NGUIUtil.FindChildAll(autoBtn, "NonactiveBtn", true);
			this.SetAutoModeButtons(appCommon.instance.IsAutoMode());
		}
		this.m_Tweens = new NGUITweenList();
		this.m_Tweens.Initialize(this.m_BtnContainer.RootObject, true);
		group = this.m_Tweens.GetGroup(10);
		if (group != null)
		{
			group.Play(true);
		}
	}

	/// <summary>
	/// Releases or drops every UI helper. Afterwards UiUpdate's null checks skip the alert and the
	/// shakers.
	/// </summary>
	protected void ReleaseUI()
	{
		if (this.m_BtnContainer != null)
		{
			this.m_BtnContainer.Release();
			this.m_BtnContainer = null;
		}
		if (appDropItemManager.instance != null)
		{
			appDropItemManager.instance.Release();
		}
		if (this.m_ArmyController != null)
		{
			this.m_ArmyController.Release();
			this.m_ArmyController = null;
		}
		if (this.m_PlayerGauge != null)
		{
			this.m_PlayerGauge.Release();
			this.m_PlayerGauge = null;
		}
		if (this.m_MultiPlayerGauge != null && this.m_MultiPlayerGauge.Count > 0)
		{
			foreach (KeyValuePair<int, appUIDoubleGauge> current in this.m_MultiPlayerGauge)
			{
				if (current.Value != null)
				{
					current.Value.Release();
				}
			}
			this.m_MultiPlayerGauge.Clear();
		}
		if (this.m_MultiPlayerIcons != null && this.m_MultiPlayerIcons.Length > 0)
		{
			for (int i = 0; i < this.m_MultiPlayerIcons.Length; i++)
			{
				if (this.m_MultiPlayerIcons[i] != null)
				{
					this.m_MultiPlayerIcons[i].Release();
				}
			}
			this.m_MultiPlayerIcons = null;
		}
		if (this.m_EnemyGauge != null)
		{
			this.m_EnemyGauge.Release();
			this.m_EnemyGauge = null;
		}
		if (this.m_ProgressGauge != null)
		{
			this.m_ProgressGauge.Release();
			this.m_ProgressGauge = null;
		}
		if (this.m_LifeIconCtrl != null)
		{
			this.m_LifeIconCtrl.Release();
			this.m_LifeIconCtrl = null;
		}
		appUICheerController.Remove();
		if (this.m_Alert != null)
		{
			this.m_Alert.Release();
			this.m_Alert = null;
		}
		if (this.m_Shakers != null)
		{
			this.m_Shakers = null;
		}
	}

	/// <summary>
	/// Gives a remote player the next unused gauge, renamed player_&lt;id&gt;, and the next balloon
	/// while any remain. The index sprite comes from the player's list position: the second player
	/// gets "Result_2P". With the pool empty the player gets nothing, and a second call for the
	/// same id throws in Dictionary.Add.
	/// </summary>
	protected void SetupPlayerUI(appTeamPlayer player)
	{
		if (this.m_MultiGaugeList.Count > 0)
		{
			GameObject gauge = this.m_MultiGaugeList[0];
			if (gauge != null)
			{
				gauge.name = "player_" + player.GetId();
				gauge.SetActive(true);
				appUIDoubleGauge appUIDoubleGauge = gauge.AddComponent<appUIDoubleGauge>();
				appUIDoubleGauge.Attach2D();
				appUIDoubleGauge.WaitLerpTime = 1.5f;
				appUIDoubleGauge.AddFrontAndMiddleDamageSprite(new string[]
				{
					"gauge_bar",
					"gauge_bar_damage"
				});
				appUIDoubleGauge.SetMiddleRecoverSprite("gauge_bar_recover");
				appUIDoubleGauge.AddLabel("lifeLabel");
				appUIDoubleGauge.InitValue(player.GetLife(), 0f, player.GetLifeMax());
				appUIDoubleGauge.Open();
				UILabel uILabel = sysHelper.FindComponentInChildren<UILabel>(appUIDoubleGauge.gameObject, "label");
				if (uILabel != null)
				{
					uILabel.text = player.GetName();
				}
				UISprite uISprite = NGUIUtil.FindChildComponentAll<UISprite>(appUIDoubleGauge.gameObject, "PlayerIndex", true);
				if (uISprite != null)
				{
					List<appTeamPlayer> playerList = appTeamManager.instance.GetPlayerList();
					int playerIndex = playerList.FindIndex((appTeamPlayer o) => o == player);
					string newValue = "Result_<n>P";
					newValue = newValue.Replace("<n>", (playerIndex + 1).ToString());
					uISprite.spriteName = newValue;
				}
				this.m_MultiGaugeList.RemoveAt(0);
				this.m_MultiPlayerGauge.Add(player.GetId(), appUIDoubleGauge);
				if (this.m_MultiBalloonList.Count > 0)
				{
					GameObject balloon = this.m_MultiBalloonList[0];
					if (balloon != null)
					{
						balloon.SetActive(true);
						NGUIWindowList windowList = balloon.GetComponent<NGUIWindowList>();
						if (windowList != null)
						{
							windowList.Disable();
						}
						player.SetBalloon(balloon);
					}
					this.m_MultiBalloonList.RemoveAt(0);
				}
			}
		}
	}

	protected virtual void SetupOtherPlayerUI()
	{
		appTeamManager.instance.CallPlayer(new Action<appTeamPlayer>(this.SetupPlayerUI), (appTeamPlayer p) => !p.isLocal);
	}

	/// <summary>
	/// Binds pause, the four anger buttons, auto mode and time switch. Button01 maps to member 3
	/// and Button04 to member 0, and each bound button stores the member index as btnId. Buttons
	/// without a created member are hidden. The open tween then starts.
	/// </summary>
	private void SetupButton()
	{
		if (this.m_BtnContainer == null)
		{
			return;
		}
		this.m_BtnContainer.RootObject.SetActive(true);
		this.m_BtnContainer.BindButtonToEvent("Pause", appGameMainView.TouchEvent.PAUSE);
		int buttonCount = 4;
		UIButtonViewMessage uIButtonViewMessage = null;
		for (int i = 0; i < buttonCount; i++)
		{
			int buttonNo = i + 1;
			string buttonName = "Button" + buttonNo.ToString("00");
			appTeamPlayer.Member member = appTeamManager.localPlayer.GetMember(buttonCount - i - 1);
			if (member != null && member.IsCreate())
			{
				uIButtonViewMessage = this.m_BtnContainer.BindButtonToEvent(buttonName, appGameMainView.TouchEvent.ANGER_ATTACK);
				if (uIButtonViewMessage != null)
				{
					uIButtonViewMessage.values.AddField("btnId", member.GetIndex());
				}
				GameObject charaButton = NGUIUtil.FindChildAll(this.m_BtnContainer.RootObject, "Chara" + buttonName);
				if (charaButton != null)
				{
					appUIIngameCharaIcon appUIIngameCharaIcon = charaButton.AddComponent<appUIIngameCharaIcon>();
					appUIIngameCharaIcon.Setup(buttonNo);
					appUIIngameCharaIcon.SetID(member.GetIndex());
				}
			}
			else
			{
				GameObject charaButton = NGUIUtil.FindChildAll(this.m_BtnContainer.RootObject, "CharaButton" + buttonNo.ToString("00"));
				if (charaButton != null)
				{
					charaButton.SetActive(false);
				}
			}
		}
		this.m_OpenClose.Initialize(this.m_BtnContainer.RootObject);
		this.m_OpenClose.Open(TWEEN_OPEN_BUTTONS);
		this.m_BtnContainer.BindButtonToEvent("AutoBtn", appGameMainView.TouchEvent.AUTO_MODE);
		this.m_BtnContainer.BindButtonToEvent("But_Time", appGameMainView.TouchEvent.SWITCH_TIME);
	}

	/// <summary>
	/// Maps each UI TouchEvent to its handler; SetupButton and SetupUI bind the buttons and
	/// collider that raise these events.
	/// </summary>
	private void SetupUITouchEvent()
	{
		base.touchEvent.SetProcess(0, appGameMainView.TouchEvent.PAUSE, new sysEventController.EventProcess(this.OnTouchPause));
		base.touchEvent.SetProcess(0, appGameMainView.TouchEvent.ANGER_ATTACK, new sysEventController.EventProcess(this.OnTouchAngerAttack));
		base.touchEvent.SetProcess(0, appGameMainView.TouchEvent.BOSS_APPEAR, new sysEventController.EventProcess(this.OnBossAppear));
		base.touchEvent.SetProcess(0, appGameMainView.TouchEvent.DISP_TAP_ICON, new sysEventController.EventProcess(this.OnDispTapIcon));
		base.touchEvent.SetProcess(0, appGameMainView.TouchEvent.AUTO_MODE, new sysEventController.EventProcess(this.OnTouchAutoMode));
		base.touchEvent.SetProcess(0, appGameMainView.TouchEvent.SWITCH_TIME, new sysEventController.EventProcess(this.OnTouchSwitchTimeDisp));
		base.touchEvent.SetProcess(0, appGameMainView.TouchEvent.ENERGY_BOMB, new sysEventController.EventProcess(this.OnEnergyBomb));
	}

	/// <summary>
	/// Pause is ignored while already paused, during a cut-in and during a stage direction.
	/// </summary>
	private bool OnTouchPause(sysEventController.Message msg)
	{
		if (appCommon.instance.battleInfo.isPause)
		{
			return true;
		}
		if (!this.IsEndCutin())
		{
			return true;
		}
		if (appTeamManager.localTeam.stageSetting.IsDirection())
		{
			return true;
		}
		appSoundManager.instance.PlaySE("btnNext");
		base.viewController.Push("pause", new appGameWindowView("pause", appGameWindowView.WINDOW_TYPE.PAUSE));
		return false;
	}

	/// <summary>
	/// Refused while paused, during a direction or cut-in, and, once an attack was accepted, while
	/// any local-team member is in or requesting ANGER. The member comes from msg.v_int and must be
	/// alive with special parameters. The flag is set only when its owner accepts the request.
	/// </summary>
	private bool OnTouchAngerAttack(sysEventController.Message msg)
	{
		if (appCommon.instance.battleInfo.isPause)
		{
			return true;
		}
		if (appTeamManager.localTeam.stageSetting.IsDirection())
		{
			return true;
		}
		if (!this.IsEndCutin())
		{
			return true;
		}
		if (this.m_CalledAngerAttack)
		{
			appTeam localTeam = appTeamManager.localTeam;
			appTeamPlayer[] teamPlayers = (localTeam != null) ? localTeam.GetPlayers() : null;
			if (teamPlayers != null)
			{
				appTeamPlayer[] players = teamPlayers;
				for (int i = 0; i < players.Length; i++)
				{
					appTeamPlayer appTeamPlayer = players[i];
					if (appTeamPlayer != null)
					{
						int memberCount = appTeamPlayer.GetMemberCount();
						for (int j = 0; j < memberCount; j++)
						{
							appTeamPlayer.Member member = appTeamPlayer.GetMember(j);
							appObject appObject = (member != null) ? member.GetObject() : null;
							if (!(appObject == null))
							{
								if (appObject.IsAction(appCharaAction.Type.ANGER))
								{
									return true;
								}
								if (appObject.IsActionRequest(appCharaAction.Type.ANGER))
								{
									return true;
								}
							}
						}
					}
				}
			}
		}
		int v_int = msg.v_int;
		appTeamPlayer.Member member2 = appTeamManager.localPlayer.GetMember(v_int);
		if (member2 != null)
		{
			appCharaElement element = member2.GetElement();
			if (element != null && element.isAlive)
			{
				appSpecialParam specialParam = element.GetSpecialParam();
				if (specialParam != null)
				{
					appObject owner = element.GetOwner();
					if (owner != null)
					{
						if (owner.RequestAction(appCharaAction.Type.ANGER))
						{
							this.m_CalledAngerAttack = true;
						}
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Single play ends the progress gauge here. Multi play repositions the grids instead and ends
	/// the gauge in UiUpdate once every connected team reaches a boss area.
	/// </summary>
	public bool OnBossAppear(sysEventController.Message msg)
	{
		bool fieldBool = appCommon.instance.valueList.GetFieldBool("multi");
		if (!fieldBool && this.m_ProgressGauge != null)
		{
			this.m_ProgressGauge.RequestEnd();
		}
		if (this.m_EnemyGauge != null)
		{
			this.m_EnemyGauge.gameObject.SetActive(true);
		}
		if (fieldBool)
		{
			UIGrid[] componentsInChildren = this.m_BtnContainer.RootObject.GetComponentsInChildren<UIGrid>(true);
			UIGrid[] grids = componentsInChildren;
			for (int i = 0; i < grids.Length; i++)
			{
				UIGrid grid = grids[i];
				grid.Reposition();
			}
		}
		return false;
	}

	public bool OnDispTapIcon(sysEventController.Message msg)
	{
		if (this.m_ArmyController != null)
		{
			appUITouchPos.Create(this.m_ArmyController.CurrentTouchPos);
		}
		return true;
	}

	/// <summary>
	/// Fires the energy bomb only while the flick panel still reports bomb input.
	/// </summary>
	private bool OnEnergyBomb(sysEventController.Message msg)
	{
		if (appTeamManager.localTeam.stageSetting.IsDirection())
		{
			return true;
		}
		if (this.m_ArmyController.isInputEnergyBomb)
		{
			appTeamManager.localTeam.FireEnergyBomb();
		}
		return false;
	}

	private bool OnShakeEnergyBomb(sysEventController.Message msg)
	{
		appDebugMenu.LogWarning("eb shaked begin");
		if (appTeamManager.localTeam.stageSetting.IsDirection())
		{
			return true;
		}
		appDebugMenu.LogWarning("eb shaked stage is not direction");
		return false;
	}

	/// <summary>
	/// Toggles auto mode, then shows the button that matches the resulting mode.
	/// </summary>
	private bool OnTouchAutoMode(sysEventController.Message msg)
	{
		appSoundManager.instance.PlaySE("btnNext", 1f);
		if (appCommon.instance.IsAutoMode())
		{
			appCommon.instance.OffAutoMode();
		}
		else
		{
			appCommon.instance.OnAutoMode();
		}
		this.SetAutoModeButtons(appCommon.instance.IsAutoMode());
		return false;
	}

	/// <summary>
	/// Ignores the press while the previously played switch group is still running; otherwise plays
	/// the other group and flips the flag. Example: while the target time shows, it checks group
	/// 81, plays group 80, and the flag becomes true.
	/// </summary>
	private bool OnTouchSwitchTimeDisp(sysEventController.Message msg)
	{
		int groupNum = (!this.m_IsTimeRecord) ? TWEEN_SWITCH_TIME_FASTEST : TWEEN_SWITCH_TIME_SPEED;
		NGUITweenList.Group group = this.m_Tweens.GetGroup(groupNum);
		if (group != null && group.IsEnable())
		{
			return false;
		}
		appSoundManager.instance.PlaySE("btnNext", 1f);
		int groupNum2 = (!this.m_IsTimeRecord) ? TWEEN_SWITCH_TIME_SPEED : TWEEN_SWITCH_TIME_FASTEST;
		group = this.m_Tweens.GetGroup(groupNum2);
		if (group != null)
		{
			group.Play(true);
		}
		this.m_IsTimeRecord = !this.m_IsTimeRecord;
		return false;
	}

	/// <summary>
	/// Per-frame refresh in this order: cheers, player gauge, progress gauge, labels, remote
	/// gauges, crystal gauge, hearts, low-life alert, damage shake, power-up, crystal and item
	/// animations, multi icons, member popups, and the buttons' open or closed state.
	/// </summary>
	protected void UiUpdate()
	{
		if (appUICheerController.instance != null)
		{
			appUICheerController.instance.Update();
		}
		appTeamPlayer localPlayer = appTeamManager.localPlayer;
		if (localPlayer != null && this.m_PlayerGauge != null)
		{
			this.m_PlayerGauge.SetValue(localPlayer.GetLife(), true);
		}
		if (this.m_ProgressGauge != null && this.m_ProgressGauge.IsActive)
		{
			// In multi play, teams whose leader is missing or disconnected are dropped from the
			// gauge. Every other team's slot follows the leader member of its first player.
			bool isMulti = appCommon.instance.battleInfo.isMultiPlay;
			appTeam[] teams = appTeamManager.instance.GetTeams();
			for (int i = 0; i < teams.Length; i++)
			{
				appTeam appTeam = teams[i];
				if (isMulti)
				{
					appTeamPlayer playerLeader = appTeam.GetPlayerLeader();
					if (playerLeader == null || !playerLeader.IsConnected())
					{
						this.m_ProgressGauge.Deactivate(appTeam.GetIndex());
						continue;
					}
				}
				List<appTeamPlayer> playerList = appTeam.GetPlayerList();
				if (playerList != null && playerList.Count > 0)
				{
					appTeamPlayer appTeamPlayer = playerList[0];
					appTeamPlayer.Member member = (appTeamPlayer != null) ? appTeamPlayer.GetLeaderMember() : null;
					if (member != null)
					{
						float value = member.GetPos().x;
						this.m_ProgressGauge.SetValue(appTeam.GetIndex(), value);
					}
				}
			}
			// In multi play the progress gauge ends once the local team and every connected remote
			// team stand in an area with a boss.
			if (isMulti)
			{
				bool allInBossArea = true;
				appTeam[] array = teams;
				for (int j = 0; j < array.Length; j++)
				{
					appTeam appTeam2 = array[j];
					if (!appTeam2.isLocal)
					{
						appTeamPlayer playerLeader2 = appTeam2.GetPlayerLeader();
						if (playerLeader2 == null || !playerLeader2.IsConnected())
						{
							continue;
						}
					}
					appStageSetting appStageSetting = appTeam2.GetStageSetting();
					appStageSetting.AreaInfo currentArea = appStageSetting.GetCurrentArea();
					allInBossArea &= (currentArea.bossElements.Count > 0);
				}
				if (allInBossArea)
				{
					this.m_ProgressGauge.RequestEnd();
				}
			}
		}
		this._UpdateLabels();
		// Remote gauges follow life while the player is a computer player or connected, and are
		// hidden otherwise. With no players at all, every remote gauge is hidden and the map is
		// cleared.
		if (appTeamManager.instance.GetPlayerNum() > 0)
		{
			Action<appTeamPlayer> action = delegate(appTeamPlayer player)
			{
				appUIDoubleGauge appUIDoubleGauge = null;
				if (this.m_MultiPlayerGauge.TryGetValue(player.GetId(), out appUIDoubleGauge) && appUIDoubleGauge != null)
				{
					if (player.isCom || player.IsConnected())
					{
						appUIDoubleGauge.SetValue(player.GetLife(), true);
					}
					else
					{
						appUIDoubleGauge.gameObject.SetActive(false);
					}
				}
			};
			appTeamManager.instance.CallPlayer(action);
		}
		else
		{
			foreach (KeyValuePair<int, appUIDoubleGauge> current in this.m_MultiPlayerGauge)
			{
				if (current.Value != null)
				{
					current.Value.gameObject.SetActive(false);
				}
			}
			this.m_MultiPlayerGauge.Clear();
		}
		this._UpdateCrystalGauge();
		this.UpdateIconNumCtrl();
		if (this.m_Alert != null && this.m_Alert.widget != null)
		{
			float lifeMax = appTeamManager.localPlayer.GetLifeMax();
			float life = appTeamManager.localPlayer.GetLife();
			// Life at or below 1 counts as a rate of zero. Example: 40 of 200 gives 0.2, under the
			// 0.3 threshold, so the alert pulses.
			float lifeRate = (life <= 1f) ? 0f : (life / lifeMax);
			if (this.m_Alert.IsActive)
			{
				if (lifeRate > UIDamageAlert.LIFE_PARCENTAGE_THRESHOLD)
				{
					this.m_Alert.widget.alpha = 0f;
				}
				else
				{
					// The pulse speed grows as life falls. At 15% life pulseSpeed = 0.5, so the phase
					// advances at 2.5 radians per second. At 0% it advances at 5. The alpha stays
					// between 0.1 and 1.0.
					float pulseSpeed = 1f - lifeRate / UIDamageAlert.LIFE_PARCENTAGE_THRESHOLD;
					this.m_Alert.sinCount += pulseSpeed * sysTimerManager.DeltaTime * UIDamageAlert.MAX_ANIM_SPEED;
					this.m_Alert.widget.alpha = Mathf.Abs(Mathf.Sin(this.m_Alert.sinCount)) * 0.9f + 0.1f;
				}
			}
		}
		appDamageFlashController.Update();
		// Damage shakes the player gauge on both axes: 30 units for maximum damage, 10 otherwise.
		if (appDamageFlashController.IsDamage)
		{
			Vector3 shakeUp = Vector3.zero;
			Vector3 shakeLeft = Vector3.zero;
			float hold = 1f;
			float time = 1f;
			if (appDamageFlashController.IsMaxmumDamage)
			{
				shakeUp = Vector3.up * 30f;
				shakeLeft = Vector3.left * 30f;
			}
			else
			{
				shakeUp = Vector3.up * 10f;
				shakeLeft = Vector3.left * 10f;
			}
			if (this.m_Shakers != null)
			{
				this.m_Shakers.playerLifeGauge.Shake(shakeUp, Vector3.up, hold, time);
				this.m_Shakers.playerLifeGauge.Shake(shakeLeft, Vector3.left, hold, time);
			}
		}
		if (this.m_Shakers != null)
		{
			this.m_Shakers.Update();
		}
		if (this.m_PowerUp != null)
		{
			this.m_PowerUp.Update();
			// The change callback is set again on every frame.
			this.m_PowerUp.SetOnChanged(new Action<appCommonParam.WeaponType>(this.OnChangePowerUp));
		}
		if (this.m_CrystalController != null)
		{
			this.m_CrystalController.Update(appCommon.instance.battleInfo.crystalFromShardCntDisp);
		}
		if (this.m_DirectionItemConroller != null)
		{
			this.m_DirectionItemConroller.Update();
		}
		if (this.m_MultiPlayerIcons != null && this.m_MultiPlayerIcons.Length > 0)
		{
			List<appTeamPlayer> playerList = appTeamManager.instance.GetPlayerList();
			using (List<appTeamPlayer>.Enumerator enumerator = playerList.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					appTeamPlayer ply = enumerator.Current;
					appGameMainView.UIMultiPlayerIcon uIMultiPlayerIcon = Array.Find<appGameMainView.UIMultiPlayerIcon>(this.m_MultiPlayerIcons, (appGameMainView.UIMultiPlayerIcon o) => o.Id == ply.GetId());
					if (uIMultiPlayerIcon != null)
					{
						if (!ply.IsConnected())
						{
							uIMultiPlayerIcon.SetActive(false);
						}
						else
						{
							appTeamPlayer.Member leaderMember = ply.GetLeaderMember();
							if (leaderMember != null)
							{
								// The icon target is the leader's position plus its layer depth,
								// raised by 1.5 body heights.
								UnityEngine.Vector3 target = leaderMember.GetPos();
								appObjectLayer objectLayer = ply.GetObjectLayer();
								if (objectLayer != null)
								{
									target += objectLayer.GetDepth();
								}
								appObject @object = leaderMember.GetObject();
								if (@object != null)
								{
									target.y += @object.GetBodyHeight() * 1.5f;
								}
								uIMultiPlayerIcon.Update(target);
							}
						}
					}
				}
			}
		}
		int memberCount = appTeamManager.localPlayer.GetMemberCount();
		for (int k = 0; k < memberCount; k++)
		{
			if (this.m_CharaStatus.Length > k)
			{
				appUICharaStatus appUICharaStatus = this.m_CharaStatus[k];
				if (!(this.m_CharaStatus[k] == null))
				{
					appTeamPlayer.Member member2 = appTeamManager.localPlayer.GetMember(k);
					if (member2 == null)
					{
						appUICharaStatus.Close();
					}
					else
					{
						appCharaElement element = member2.GetElement();
						if (element != null)
						{
							// The anger-max popup shows once each time the gauge fills; IsPlayed
							// resets when anger drops below max. The popup follows the member
							// every frame.
							if (element.IsAngerMax())
							{
								if (!appUICharaStatus.IsActive && !appUICharaStatus.IsPlayed)
								{
									appUICharaStatus.Open();
									appUICharaStatus.SetType(appUICharaStatus.Type.ANGER_MAX);
									appUICharaStatus.SetAutoClose(true, 1f);
									appObject owner = element.GetOwner();
									appUICharaStatus.SetOffset(UnityEngine.Vector3.up * ((owner != null) ? owner.GetBodyRadius() * 1.2f : 0.5f));
									appUICharaStatus.IsPlayed = true;
								}
							}
							else
							{
								appUICharaStatus.IsPlayed = false;
							}
						}
						appUICharaStatus.SetPos(member2.GetPos());
					}
				}
			}
		}
		// The buttons close while paused and open again when play resumes.
		if (this.m_OpenClose != null)
		{
			if (appCommon.instance.battleInfo.isPause)
			{
				if (this.m_OpenClose.IsOpen)
				{
					this.m_OpenClose.CloseOnly(TWEEN_CLOSE_BUTTONS);
				}
			}
			else if (this.m_OpenClose.IsClose)
			{
				this.m_OpenClose.Open(TWEEN_OPEN_BUTTONS);
			}
		}
	}

	protected void UiUpdateInput()
	{
		this._UpdateArmyControl();
	}

	private void UpdateIconNumCtrl()
	{
		if (this.m_LifeIconCtrl != null)
		{
			this.m_LifeIconCtrl.Update(appTeamManager.instance.GetReviveNum());
		}
	}

	/// <summary>
	/// The timer is clamped to 0–999.99 s and floored to hundredths, so 83.456 shows as "083:45".
	/// The jewel label shows the displayed, shard and dummy crystals added together.
	/// </summary>
	private void _UpdateLabels()
	{
		appGameParam.BattleInfo battleInfo = appCommon.instance.battleInfo;
		if (battleInfo == null)
		{
			return;
		}
		if (this.m_TimeLabel != null)
		{
			float time = Mathf.Clamp((float)battleInfo.timer, 0f, 999.99f);
			time = Mathf.FloorToInt(time * 100f) * 0.01f;
			string timeText = time.ToString("000.00");
			this.m_TimeLabel.text = timeText.Replace(".", ":");
		}
		if (this.m_CoinLabel != null)
		{
			NGUIUtil.SetNumToText(this.m_CoinLabel, battleInfo.coinDisp);
		}
		if (this.m_JewelLabel != null)
		{
			NGUIUtil.SetNumToText(this.m_JewelLabel, battleInfo.crystalDisp + battleInfo.crystalFromShardCntDisp + battleInfo.crystalDummyDisp);
		}
		if (this.m_MaterialLabel != null)
		{
			NGUIUtil.SetNumToText(this.m_MaterialLabel, battleInfo.materialDispCnt);
		}
	}

	/// <summary>
	/// The fill uses the shard display rate. crystal_cnt shows m_CrystalNumOnDisp, which rises as
	/// the animations end.
	/// </summary>
	private void _UpdateCrystalGauge()
	{
		appGameParam.BattleInfo battleInfo = appCommon.instance.battleInfo;
		if (battleInfo == null)
		{
			return;
		}
		if (this.m_CrystalGauge != null)
		{
			this.m_CrystalGauge.fillAmount = battleInfo.currentCrystalShardDispRate;
		}
		if (this.m_CrystalLabel != null)
		{
			NGUIUtil.SetNumToText(this.m_CrystalLabel, this.m_CrystalNumOnDisp);
		}
	}

	/// <summary>
	/// Turns flick panel state into player operations. On a change, an allowed bomb input sends
	/// event 6 (ENERGY_BOMB) instead of moves. Otherwise one direction applies, swipe first, then
	/// left, bottom and top, followed by a click or, when not pressed, a release, and the panel is
	/// cleared. Unchanged but pressed means hold; an inactive view just clears the panel.
	/// </summary>
	private void _UpdateArmyControl()
	{
		if (this.m_ArmyController == null)
		{
			return;
		}
		if (!this.isActive)
		{
			this.m_ArmyController.Clear();
			return;
		}
		appTeamPlayer.Operation operation = appTeamManager.localPlayer.operation;
		if (this.m_ArmyController.IsChanged)
		{
			bool bombFired = false;
			if (appTeamManager.localTeam.IsFireEnergyBombEnable() && this.m_ArmyController.isInputEnergyBomb)
			{
				base.touchEvent.Send(6);
				bombFired = true;
			}
			if (!bombFired)
			{
				if (this.m_ArmyController.IsSwipeOn)
				{
					operation.OnRight();
				}
				else if (this.m_ArmyController.IsLeftOn)
				{
					operation.OnLeft();
				}
				else if (this.m_ArmyController.IsBottomOn)
				{
					operation.OnDown();
				}
				else if (this.m_ArmyController.IsTopOn)
				{
					operation.OnUp();
				}
				if (this.m_ArmyController.IsClickOn)
				{
					operation.OnClick();
				}
				else if (!this.m_ArmyController.IsPressOn)
				{
					operation.OnReleaseTouch();
				}
			}
			this.m_ArmyController.Clear();
		}
		else if (this.m_ArmyController.IsPressOn)
		{
			operation.OnHold();
		}
		if (!this.m_ArmyController.IsChanged && this.m_ArmyController.IsSwipeOn)
		{
			operation.OnRight();
		}
	}

	/// <summary>
	/// Shows the power-up popup over each member whose weapon type matches the changed type, then
	/// opens the power-up message.
	/// </summary>
	private void OnChangePowerUp(appCommonParam.WeaponType type)
	{
		int memberCount = appTeamManager.localPlayer.GetMemberCount();
		for (int i = 0; i < memberCount; i++)
		{
			if (this.m_CharaStatus.Length <= i)
			{
				continue;
			}
			appUICharaStatus appUICharaStatus = this.m_CharaStatus[i];
			if (this.m_CharaStatus[i] == null)
			{
				continue;
			}
			appTeamPlayer.Member member = appTeamManager.localPlayer.GetMember(i);
			if (member == null)
			{
				continue;
			}
			appCharaElement element = member.GetElement();
			if (element == null)
			{
				continue;
			}
			if (type == element.GetWeaponType())
			{
				appUICharaStatus.Open();
				appUICharaStatus.SetType(appUICharaStatus.Type.POEWR_UP);
				appUICharaStatus.SetAutoClose(true, 1f);
				appObject owner = element.GetOwner();
				appUICharaStatus.SetOffset(UnityEngine.Vector3.up * ((owner != null) ? owner.GetBodyRadius() * 1.2f : 0.5f));
			}
		}
		this.m_PowerUp.Open();
	}

	/// <summary>
	/// Pushes the cut-in view only when none exists and clears the anger flag so the next anger tap
	/// is allowed.
	/// </summary>
	public void StartCutin(appChara chara)
	{
		if (chara == null || chara.element == null || chara.element.data == null)
		{
			return;
		}
		appGameCutInView view = base.viewController.GetView<appGameCutInView>();
		if (view == null)
		{
			base.viewController.Push("gameCutin", new appGameCutInView("cutin", chara.element.data.GetIdToInt(), this.m_CutinObject));
		}
		this.m_CalledAngerAttack = false;
	}

	/// <summary>
	/// Pops only when a cut-in is on the current layer, and clears the anger flag either way.
	/// </summary>
	public void EndCutin()
	{
		appGameCutInView view = base.viewController.GetCurrentLayer().GetView<appGameCutInView>();
		if (view != null)
		{
			base.viewController.Pop();
		}
		this.m_CalledAngerAttack = false;
	}

	public bool IsEndCutin()
	{
		return base.viewController.GetCurrentLayer().GetView<appGameCutInView>() == null;
	}

	/// <summary>
	/// A gimmick-id tutorial opens only when no tutorial is on the current layer.
	/// </summary>
	public void StartTutorial(long gimmickId)
	{
		appGameTutorialView view = base.viewController.GetCurrentLayer().GetView<appGameTutorialView>();
		if (view == null)
		{
			base.viewController.Push("tutorial", new appGameTutorialView("tutorial", this.m_TutorialObject, gimmickId));
		}
	}

	/// <summary>
	/// The single-set overloads wrap the set into an array, and the FromMessage forms look up the
	/// title by id under Panel_Game/Tutorial; all of them end in the array-and-title form.
	/// </summary>
	public void StartTutorial(appGameTutorialView.TutorialUISet uiSet)
	{
		appGameTutorialView.TutorialUISet[] uiSetArray = new appGameTutorialView.TutorialUISet[]
		{
			uiSet
		};
		this.StartTutorial(uiSetArray, null);
	}

	public void StartTutorialFromMessage(appGameTutorialView.TutorialUISet uiSet, string titleId)
	{
		string title = appMessageParam.GetString(appMessageParam.Category.UI, "Panel_Game", "Tutorial", titleId);
		appGameTutorialView.TutorialUISet[] uiSetArray = new appGameTutorialView.TutorialUISet[]
		{
			uiSet
		};
		this.StartTutorial(uiSetArray, title);
	}

	public void StartTutorial(appGameTutorialView.TutorialUISet uiSet, string title)
	{
		appGameTutorialView.TutorialUISet[] uiSetArray = new appGameTutorialView.TutorialUISet[]
		{
			uiSet
		};
		this.StartTutorial(uiSetArray, title);
	}

	public void StartTutorial(appGameTutorialView.TutorialUISet[] uiSetArray)
	{
		this.StartTutorial(uiSetArray, null);
	}

	public void StartTutorialFromMessage(appGameTutorialView.TutorialUISet[] uiSetArray, string titleId)
	{
		string title = appMessageParam.GetString(appMessageParam.Category.UI, "Panel_Game", "Tutorial", titleId);
		this.StartTutorial(uiSetArray, title);
	}

	/// <summary>
	/// Pushes only when no tutorial is on the current layer; a request made while one is shown is
	/// dropped.
	/// </summary>
	public void StartTutorial(appGameTutorialView.TutorialUISet[] uiSetArray, string title)
	{
		appGameTutorialView view = base.viewController.GetCurrentLayer().GetView<appGameTutorialView>();
		if (view == null)
		{
			base.viewController.Push("tutorial", new appGameTutorialView("tutorial", this.m_TutorialObject, uiSetArray, title));
		}
	}

	public void EndTutorial()
	{
		appGameTutorialView view = base.viewController.GetCurrentLayer().GetView<appGameTutorialView>();
		if (view != null)
		{
			base.viewController.Pop();
		}
	}

	public bool IsEndTutorial()
	{
		return base.viewController.GetCurrentLayer().GetView<appGameTutorialView>() == null;
	}

	private bool IsEnableSummon()
	{
		return true;
	}

	/// <summary>
	/// One world point per player: it starts at 40% of the screen width and 120% of its height,
	/// above the top edge, and steps 10% of the width per player, using the negated camera z as the
	/// distance.
	/// </summary>
	private Vector3[] GetLuckBonusPos(List<appTeamPlayer> plys)
	{
		float z = -Camera.main.transform.position.z;
		Vector3 basePoint = new Vector3((float)Screen.width * 0.4f, (float)Screen.height * 1.2f, z);
		Vector3[] positions = new Vector3[plys.Count];
		for (int i = 0; i < plys.Count; i++)
		{
			Vector3 point = basePoint;
			point.x += (float)Screen.width * 0.1f * (float)i;
			positions[i] = Camera.main.ScreenToWorldPoint(point);
		}
		return positions;
	}

	/// <summary>
	/// Same layout for one index; for example, on 1280×720, index 2 maps the screen point (768,
	/// 864). Without a main camera the raw screen point with z 0 is returned.
	/// </summary>
	private Vector3 CalcTreasurePos(int idx)
	{
		Vector3 basePoint = new Vector3((float)Screen.width * 0.4f, (float)Screen.height * 1.2f, 0f);
		Camera main = Camera.main;
		if (main == null)
		{
			return basePoint;
		}
		basePoint.z = -main.transform.position.z;
		Vector3 point = basePoint;
		point.x += (float)Screen.width * 0.1f * (float)idx;
		return main.ScreenToWorldPoint(point);
	}

	/// <summary>
	/// Gives 10 crystals per full 100 luck, plus one per full 10 of the remainder, except that a
	/// remainder of exactly 99 gives 10. Examples: 250 gives 25, 199 gives 20, 98 gives 9, and zero
	/// or less gives 0.
	/// </summary>
	private int CalcLuckToSharedCrystal(int luck)
	{
		if (luck <= 0)
		{
			return 0;
		}
		int crystals = 0;
		crystals = luck / 100 * 10;
		luck -= crystals * 10;
		if (luck == 99)
		{
			crystals += 10;
		}
		else
		{
			crystals += luck / 10;
		}
		return crystals;
	}

	/// <summary>
	/// Creates a "box" gimmick at pos in the default layer from a fixed data name. It is made
	/// controllable, given no upward or forward launch, and set to open by itself. Returns null if
	/// the element or its treasure-box owner is not created.
	/// </summary>
	private appGimmickTreasureBox CreateTreasureBox(Vector3 pos)
	{
		string dataName = "23100004";
		appGimmickElement appGimmickElement = appGimmickManager.instance.CreateElement("box", appObjectLayer.defaultLayer, 1, dataName, pos);
		if (appGimmickElement != null)
		{
			appGimmickElement.Setup(null);
			appGimmickElement.SetCtrl(true);
			appGimmickElement.SetOwner(appObjectLayer.defaultLayer.CreateGimmick(appGimmickElement));
			appGimmickTreasureBox appGimmickTreasureBox = appGimmickElement.GetOwner() as appGimmickTreasureBox;
			if (appGimmickTreasureBox != null)
			{
				appGimmickTreasureBox.SetUpperPower(0f);
				appGimmickTreasureBox.SetForwardPower(0f);
				appGimmickTreasureBox.SetAutoOpen(true);
			}
			return appGimmickTreasureBox;
		}
		return null;
	}

	/// <summary>
	/// Shows the panel and writes each player's share into slot PlayerNN by list position. Players
	/// without a result have their slot hidden; players without a share show 0.
	/// </summary>
	private void OpenLuckBonus(Dictionary<int, int> dict, List<appTeamPlayer> plys)
	{
		GameObject luckBonus = NGUIUtil.FindChildAll(this.m_BtnContainer.RootObject, "LuckBonus", true);
		if (luckBonus != null)
		{
			luckBonus.SetActive(true);
		}
		NGUITweenList.Group group = this.m_Tweens.GetGroup(TWEEN_OPEN_LUCK_BONUS);
		if (group != null)
		{
			group.Play(true);
		}
		appGameParam.BattleInfo battleInfo = appCommon.instance.battleInfo;
		if (battleInfo == null)
		{
			return;
		}
		for (int i = 0; i < plys.Count; i++)
		{
			appTeamPlayer appTeamPlayer = plys[i];
			int crystals = 0;
			GameObject playerSlot = NGUIUtil.FindChildAll(luckBonus, "Player" + (i + 1).ToString("00"), true);
			if (!(playerSlot == null))
			{
				appGameParam.BattleInfo.PlayerResult playerResult = battleInfo.GetPlayerResult(appTeamPlayer.GetId());
				if (playerResult != null)
				{
					int id = appTeamPlayer.GetId();
					if (dict.ContainsKey(id))
					{
						crystals = dict[id];
					}
				}
				else
				{
					playerSlot.SetActive(false);
					continue;
				}
				UILabel uILabel = NGUIUtil.FindChildComponentAll<UILabel>(playerSlot, "GetNumLabel", true);
				if (uILabel != null)
				{
					uILabel.text = crystals.ToString();
				}
			}
		}
	}

	/// <summary>
	/// Only the close tween plays; this method does not deactivate the panel object.
	/// </summary>
	private void CloseLuckBonus()
	{
		NGUITweenList.Group group = this.m_Tweens.GetGroup(TWEEN_CLOSE_LUCK_BONUS);
		if (group != null)
		{
			group.Play(true);
		}
	}

	/// <summary>
	/// Compares in whole hundredths and returns when they are equal. Example: 45.678 against 50
	/// gives 4567 and 5000, a difference of -433 shown as "-004:33", and the new time shows
	/// "045:67".
	/// </summary>
	private void OpenNewRecord(float time, float prevTime, bool isDispPrev)
	{
		int timeHundredths = Mathf.FloorToInt(time * 100f);
		int prevHundredths = Mathf.FloorToInt(prevTime * 100f);
		int diffHundredths = timeHundredths - prevHundredths;
		if (Mathf.Abs(diffHundredths) <= 0)
		{
			return;
		}
		GameObject newRecord = NGUIUtil.FindChildAll(this.m_BtnContainer.RootObject, "NewTimeRecord", true);
		if (newRecord == null)
		{
			return;
		}
		newRecord.SetActive(true);
		UILabel timeLabel = NGUIUtil.FindChildComponentAll<UILabel>(newRecord, "NewTimeRecordLabel", true);
		UILabel diffLabel = NGUIUtil.FindChildComponentAll<UILabel>(newRecord, "TimeDifferenceLabel", true);
		if (timeLabel != null)
		{
			string timeText = ((float)timeHundredths * 0.01f).ToString("000.00");
			timeLabel.text = timeText.Replace(".", ":");
		}
		if (diffLabel != null)
		{
			string diffText = ((float)diffHundredths * 0.01f).ToString("000.00");
			diffLabel.text = diffText.Replace(".", ":");
			diffLabel.gameObject.SetActive(isDispPrev);
		}
		NGUITweenList.Group group = this.m_Tweens.GetGroup(TWEEN_OPEN_NEW_RECORD);
		if (group != null)
		{
			group.Play(true);
		}
		appSoundManager.instance.PlaySE("SE_ingameFastestTime", 1f);
	}

	/// <summary>
	/// Called as each crystal animation ends; it raises the shown count by one, capped at the
	/// displayed total.
	/// </summary>
	public void AddCrystalNumOnDisp()
	{
		this.AddCrystalNumOnDisp(1);
	}

	private void AddCrystalNumOnDisp(int num)
	{
		appGameParam.BattleInfo battleInfo = appCommon.instance.battleInfo;
		if (battleInfo == null)
		{
			return;
		}
		this.m_CrystalNumOnDisp++;
		int total = battleInfo.crystalDisp + battleInfo.crystalFromShardCntDisp + battleInfo.crystalDummyDisp;
		if (this.m_CrystalNumOnDisp > total)
		{
			this.m_CrystalNumOnDisp = total;
		}
	}

	/// <summary>
	/// Packs the id, type and count into a DataItem.
	/// </summary>
	public void AddItemDirection(long id, appCommonParam.ItemType itemType, int cnt, string centerSEKey)
	{
		appNetworkElement.DataItem item = default(appNetworkElement.DataItem);
		item.item_id = (int)id;
		item.item_type = (int)itemType;
		item.cnt = cnt;
		this.AddItemDirection(item, centerSEKey);
	}

	/// <summary>
	/// Takes a pool slot and plays the appear-at-centre animation. Buildup and evolution items get
	/// their atlas and thumbnail; other types get empty names. The sound key and tween type are set
	/// after Activate, which clears the key.
	/// </summary>
	public void AddItemDirection(appNetworkElement.DataItem item, string centerSEKey)
	{
		if (this.m_DirectionItemConroller != null)
		{
			appGameMainView.UIDirectionItem uIDirectionItem = this.m_DirectionItemConroller.Add(item);
			if (uIDirectionItem != null)
			{
				uIDirectionItem.Activate(item);
				string atlasName = string.Empty;
				string spriteName = string.Empty;
				appCommonParam.ItemType item_type = (appCommonParam.ItemType)item.item_type;
				if (item_type != appCommonParam.ItemType.BUILDUP)
				{
					if (item_type == appCommonParam.ItemType.EVOLUTION)
					{
						appItemParam.EvolutionData evolutionData = appItemParam.GetEvolutionData(item.item_id);
						atlasName = ((evolutionData != null) ? evolutionData.GetUiAtlas() : string.Empty);
						spriteName = ((evolutionData != null) ? evolutionData.GetUiThumbnail() : string.Empty);
					}
				}
				else
				{
					appItemParam.BuildupData buildupData = appItemParam.GetBuildupData(item.item_id);
					atlasName = ((buildupData != null) ? buildupData.GetUiAtlas() : string.Empty);
					spriteName = ((buildupData != null) ? buildupData.GetUiThumbnail() : string.Empty);
				}
				uIDirectionItem.SetSpriteName(atlasName, spriteName);
				uIDirectionItem.SetCenterSEKey(centerSEKey);
				uIDirectionItem.SetTweenType(appGameMainView.UIDirectionItem.TweenType.APPER_ON_CENTER);
			}
		}
	}

	/// <summary>
	/// The active button shows while auto mode is on and the inactive one while it is off.
	/// </summary>
	private void SetAutoModeButtons(bool isEnable)
	{
		bool flag = true;
		if (this.m_BtnOnAuto != null)
		{
			this.m_BtnOnAuto.SetActive(isEnable == flag);
		}
		if (this.m_BtnOffAuto != null)
		{
			this.m_BtnOffAuto.SetActive(!isEnable);
		}
	}

	/// <summary>
	/// State of the low-life overlay; sinCount is the pulse phase that UiUpdate advances.
	/// </summary>
	private class UIDamageAlert
	{
		/// <summary>
		/// Life rate at or below which the overlay pulses.
		/// </summary>
		public const float LIFE_PARCENTAGE_THRESHOLD = 0.3f;

		public const float MIN_ANIM_SPEED = 1f;

		/// <summary>
		/// Scales how fast the pulse phase advances.
		/// </summary>
		public const float MAX_ANIM_SPEED = 5f;

		public UIWidget widget;

		public float alpha;

		public float sinCount;

		public float dir = 1f;

		public bool IsActive
		{
			get
			{
				return (!(this.widget != null)) ? false : this.widget.gameObject.activeSelf;
			}
		}

		public void Release()
		{
			this.widget = null;
		}

		public void SetActive(bool isActive)
		{
			if (this.widget != null)
			{
				this.widget.gameObject.SetActive(isActive);
			}
		}
	}

	/// <summary>
	/// Holds the two life-gauge shakers; Update must run every frame for their offsets to apply.
	/// </summary>
	private class UIShakers
	{
		public appGameMainView.UIShakers.UIShaker playerLifeGauge;

		public appGameMainView.UIShakers.UIShaker enemyLifeGauge;

		public void Update()
		{
			if (this.playerLifeGauge != null)
			{
				this.playerLifeGauge.Update();
			}
			if (this.enemyLifeGauge != null)
			{
				this.enemyLifeGauge.Update();
			}
		}

		/// <summary>
		/// Moves a target around its starting local position. Each Update overwrites localPosition
		/// with the rest point plus the offset, so any other change to that position is lost.
		/// </summary>
		public class UIShaker
		{
			public GameObject target;

			public sysShaker shaker = new sysShaker();

			public Vector3 pivot = Vector3.zero;

			/// <summary>
			/// Reads the target's position immediately, so the target must not be null.
			/// </summary>
			public UIShaker(GameObject in_target)
			{
				this.target = in_target;
				this.pivot = in_target.transform.localPosition;
			}

			public void Update()
			{
				this.shaker.Update();
				Vector3 localPosition = this.pivot + this.shaker.offset;
				this.target.transform.localPosition = localPosition;
			}

			/// <summary>
			/// Starts a RANDOM shake with a fresh random seed, forwarding time, power, direction
			/// and hold.
			/// </summary>
			public void Shake(Vector3 pow, Vector3 vec, float hold, float time)
			{
				this.shaker.Shake(sysShaker.Type.RANDOM, UnityEngine.Random.Range(-2147483648, 2147483647), time, pow, vec, hold);
			}
		}
	}

	/// <summary>
	/// Weapon power-up icon and its message. The flash controller calls OnChange when a power-up
	/// arrives. Open shows the message, which closes itself two seconds after its open tween ends.
	/// </summary>
	private class UIPowerUp
	{
		private const int TWEEN_MESSAGE_OPEN = 26;

		private const int TWEEN_MESSAGE_CLOSE = 27;

		private UISprite icon;

		private GameObject back;

		private GameObject message;

		private NGUITweenList tweens;

		private bool msgWait;

		private float msgElapsed;

		private Action<appCommonParam.WeaponType> onChanged;

		/// <summary>
		/// Sprite names are PREFIX, then the weapon part, then "Lv" and the level; SWORD at level 2
		/// gives "itm_attackup_swordLv2".
		/// </summary>
		private readonly string PREFIX = "itm_attackup_";

		public UIPowerUp(GameObject root, GameObject origin, GameObject target)
		{
			this.icon = NGUIUtil.FindChildComponentAll<UISprite>(root, "Icon", true);
			this.back = NGUIUtil.FindChildAll(root, "Icon_empty", true);
			this.message = NGUIUtil.FindChildAll(root, "Message", true);
			this.tweens = new NGUITweenList();
			this.tweens.Initialize(root);
			if (this.message != null)
			{
				this.message.SetActive(false);
			}
			NGUITweenList.Group group = null;
			group = this.tweens.GetGroup(TWEEN_MESSAGE_OPEN);
			if (group != null)
			{
				// Only the first tween of each group carries the finish callback.
				group.tweens[0].SetOnFinished(new EventDelegate(new EventDelegate.Callback(this.OnMsgOpened)));
			}
			group = this.tweens.GetGroup(TWEEN_MESSAGE_CLOSE);
			if (group != null)
			{
				group.tweens[0].SetOnFinished(new EventDelegate(new EventDelegate.Callback(this.OnMsgClosed)));
			}
			Vector3 targetPos = (target != null) ? target.transform.localPosition : Vector3.zero;
			// Passes the flash origin, the target icon position and OnChange as its callback.
			appUIPowerUpFlashController.Initialize(origin, targetPos, new Action<appCommonParam.WeaponType, int>(this.OnChange));
			if (this.icon != null)
			{
				this.icon.spriteName = string.Empty;
			}
		}

		/// <summary>
		/// Drives the flash controller. Once the open tween has finished and more than 2 s have
		/// passed, it plays the close tween.
		/// </summary>
		public void Update()
		{
			appUIPowerUpFlashController.Update();
			if (this.msgWait)
			{
				this.msgElapsed += sysTimerManager.DeltaTime;
				if (this.msgElapsed > 2f)
				{
					NGUITweenList.Group group = this.tweens.GetGroup(TWEEN_MESSAGE_CLOSE);
					if (group != null)
					{
						group.Play(true);
					}
					this.msgElapsed = 0f;
					this.msgWait = false;
				}
			}
		}

		private string GetSptiteName(appCommonParam.WeaponType type)
		{
			switch (type)
			{
			case appCommonParam.WeaponType.NONE:
				return string.Empty;
			case appCommonParam.WeaponType.SWORD:
				return "sword";
			case appCommonParam.WeaponType.SPEAR:
				return "lance";
			case appCommonParam.WeaponType.BOW:
				return "arrow";
			case appCommonParam.WeaponType.MAGIC:
				return "mg";
			case appCommonParam.WeaponType.CANNON:
				return "cannon";
			default:
				return string.Empty;
			}
		}

		private string GetLv(int lv)
		{
			return "Lv" + lv.ToString();
		}

		public void SetOnChanged(Action<appCommonParam.WeaponType> method)
		{
			this.onChanged = method;
		}

		/// <summary>
		/// The empty back icon shows only for WeaponType.NONE.
		/// </summary>
		public void OnChange(appCommonParam.WeaponType type, int lv, bool se)
		{
			if (this.icon != null)
			{
				this.icon.spriteName = this.PREFIX + this.GetSptiteName(type) + this.GetLv(lv);
			}
			if (this.back != null)
			{
				this.back.SetActive(type == appCommonParam.WeaponType.NONE);
			}
			if (this.onChanged != null)
			{
				this.onChanged(type);
			}
			if (se)
			{
				appSoundManager.instance.PlaySE("powerUpBuf");
			}
		}

		public void OnChange(appCommonParam.WeaponType type, int lv)
		{
			this.OnChange(type, lv, true);
		}

		private void OnMsgOpened()
		{
			this.msgWait = true;
		}

		private void OnMsgClosed()
		{
			this.msgWait = false;
			if (this.message != null)
			{
				this.message.SetActive(false);
			}
		}

		public void Open()
		{
			if (this.message != null)
			{
				this.message.SetActive(true);
			}
			NGUITweenList.Group group = this.tweens.GetGroup(TWEEN_MESSAGE_OPEN);
			if (group != null)
			{
				group.Play(true);
			}
		}
	}

	/// <summary>
	/// Pool of item animation slots cloned from a hidden original: five are made up front, and more
	/// are cloned when every slot is busy. A slot is free when its root is inactive.
	/// </summary>
	private class UIDirectionItemController
	{
		private GameObject m_Origin;

		private List<appGameMainView.UIDirectionItem> m_Items = new List<appGameMainView.UIDirectionItem>();

		public UIDirectionItemController(GameObject origin)
		{
			this.m_Origin = origin;
			if (this.m_Origin != null)
			{
				this.m_Origin.SetActive(false);
			}
			this.Standby();
		}

		private void Standby()
		{
			for (int i = 0; i < 5; i++)
			{
				GameObject clone = UnityEngine.Object.Instantiate<GameObject>(this.m_Origin);
				if (!(clone == null))
				{
					clone.transform.parent = this.m_Origin.transform.parent;
					clone.transform.localPosition = this.m_Origin.transform.localPosition;
					clone.transform.localScale = this.m_Origin.transform.localScale;
					clone.transform.localRotation = this.m_Origin.transform.localRotation;
					appGameMainView.UIDirectionItem uIDirectionItem = new appGameMainView.UIDirectionItem(clone, this);
					if (uIDirectionItem != null)
					{
						uIDirectionItem.DeactivateForce();
						this.m_Items.Add(uIDirectionItem);
					}
				}
			}
		}

		public void Update()
		{
			if (this.m_Items != null)
			{
				foreach (appGameMainView.UIDirectionItem current in this.m_Items)
				{
					if (current.IsActive)
					{
						current.Update();
					}
				}
			}
		}

		/// <summary>
		/// Returns a free slot if one exists, otherwise a new active clone placed like the
		/// original, or null when the original is missing or cloning fails. The caller must
		/// Activate the slot.
		/// </summary>
		public appGameMainView.UIDirectionItem Add(appNetworkElement.DataItem item)
		{
			appGameMainView.UIDirectionItem uIDirectionItem = this.m_Items.Find((appGameMainView.UIDirectionItem o) => !o.IsActive);
			if (uIDirectionItem != null)
			{
				return uIDirectionItem;
			}
			if (this.m_Origin == null)
			{
				return null;
			}
			GameObject clone = UnityEngine.Object.Instantiate<GameObject>(this.m_Origin);
			if (clone == null)
			{
				return null;
			}
			clone.SetActive(true);
			Transform originTrans = this.m_Origin.transform;
			Transform cloneTrans = clone.transform;
			cloneTrans.parent = originTrans.parent;
			cloneTrans.localPosition = originTrans.localPosition;
			cloneTrans.localScale = originTrans.localScale;
			cloneTrans.localRotation = originTrans.localRotation;
			uIDirectionItem = new appGameMainView.UIDirectionItem(clone, this);
			this.m_Items.Add(uIDirectionItem);
			return uIDirectionItem;
		}

		/// <summary>
		/// True while any slot is still animating; END_CRYSTAL_CONPLETE waits on this.
		/// </summary>
		public bool IsActive()
		{
			if (this.m_Items == null)
			{
				return false;
			}
			appGameMainView.UIDirectionItem uIDirectionItem = this.m_Items.Find((appGameMainView.UIDirectionItem o) => o.IsActive);
			return !(uIDirectionItem == null);
		}
	}

	/// <summary>
	/// Feeds crystals into the item pool one at a time. BeginNum counts crystals started and EndNum
	/// counts crystals whose animation ended.
	/// </summary>
	private class UIFullCrystalController
	{
		private const float CRYSTAL_SCALE_RARITY_LOWER_3 = 0.6f;

		private const float CRYSTAL_SCALE_RARITY_4 = 0.8f;

		private const float CRYSTAL_SCALE_RARITY_UPPER_5 = 1f;

		private appGameMainView m_Parent;

		private appGameMainView.UIDirectionItemController m_Controller;

		private Transform m_Arrive;

		private int m_BeginNum;

		private int m_EndNum;

		private float m_Elapsed;

		public UIFullCrystalController(appGameMainView parent, GameObject arrive, appGameMainView.UIDirectionItemController controller, int num)
		{
			this.m_Parent = parent;
			this.m_Controller = controller;
			this.m_Arrive = ((!(arrive != null)) ? null : arrive.transform);
			this.m_BeginNum = num;
			this.m_EndNum = num;
		}

		public int BeginNum
		{
			get
			{
				return this.m_BeginNum;
			}
		}

		public int EndNum
		{
			get
			{
				return this.m_EndNum;
			}
		}

		/// <summary>
		/// At most one crystal starts per 0.3 s, and only while BeginNum is below the count given.
		/// Its data comes from crystalDropTbl at BeginNum. When the table is too short or the pool
		/// has no slot, nothing starts and the same index is tried next frame.
		/// </summary>
		public void Update(int crystalNum)
		{
			this.m_Elapsed += sysTimerManager.DeltaTime;
			if (this.m_Elapsed > 0.3f && this.m_BeginNum < crystalNum)
			{
				appNetworkElement.DataItem[] crystalDropTbl = appCommon.instance.battleInfo.crystalDropTbl;
				if (crystalDropTbl != null && this.m_BeginNum >= 0)
				{
					if (this.m_BeginNum < crystalDropTbl.Length)
					{
						bool added = this.Add(crystalDropTbl[this.m_BeginNum]);
						if (added)
						{
							this.m_BeginNum++;
							this.m_Elapsed = 0f;
						}
					}
				}
			}
		}

		public bool Add(appNetworkElement.DataItem item)
		{
			if (this.m_Controller == null)
			{
				return false;
			}
			appGameMainView.UIDirectionItem uIDirectionItem = this.m_Controller.Add(item);
			if (uIDirectionItem == null)
			{
				return false;
			}
			// SetOnEnd and SetCenterSEKey come after Activate, which clears both.
			int rarity = appUIUtil.GetRarity(item);
			uIDirectionItem.Activate(item);
			uIDirectionItem.SetOnEnd(new Action(this.OnCrystalAnimEnd));
			uIDirectionItem.SetSpriteName("atlas_ingame", appUIUtil.GetCrystalSpriteName(rarity));
			uIDirectionItem.SetCenterSEKey("crystalSet");
			uIDirectionItem.SetTweenType(appGameMainView.UIDirectionItem.TweenType.MOVE_TO_CENTER);
			uIDirectionItem.SetSpriteScale(this.GetRarityScale(rarity));
			return true;
		}

		private void OnCrystalAnimEnd()
		{
			this.m_EndNum++;
			if (this.m_Parent != null)
			{
				this.m_Parent.AddCrystalNumOnDisp();
			}
			appSoundManager.instance.PlaySE("getCoin");
		}

		/// <summary>
		/// Rarity 3 or less scales to 0.6, rarity 4 to 0.8, and higher rarities to 1.
		/// </summary>
		private float GetRarityScale(int rarity)
		{
			if (rarity <= 3)
			{
				return CRYSTAL_SCALE_RARITY_LOWER_3;
			}
			if (rarity <= 4)
			{
				return CRYSTAL_SCALE_RARITY_4;
			}
			return CRYSTAL_SCALE_RARITY_UPPER_5;
		}
	}

	/// <summary>
	/// One animated item slot with its own state machine: toCenter plays the move or appear tween,
	/// wait lights it for one second, toCounter plays the leave tween, and end hides it, resets its
	/// scale, runs the callback and returns to idle. MOVE_TO_CENTER uses groups 28 and 29;
	/// APPER_ON_CENTER uses groups 60 and 61.
	/// </summary>
	private class UIDirectionItem
	{
		public enum TweenType
		{
			MOVE_TO_CENTER,
			APPER_ON_CENTER
		}

		protected const int TWEEN_TO_CENTER = 28;

		protected const int TWEEN_TO_COUNTER = 29;

		protected const int TWEEN_APPER = 60;

		protected const int TWEEN_DISAPPER = 61;

		protected const int TWEEN_ENABLE_LIGHT = 30;

		protected const int TWEEN_DISABLE_LIGHT = 31;

		protected const float MID_WAIT = 1f;

		protected GameObject m_Root;

		protected UISprite m_Sprite;

		protected Action m_OnEnd;

		protected appGameMainView.UIDirectionItemController m_Controller;

		protected string m_CenterSEKey = string.Empty;

		protected appGameMainView.UIDirectionItem.TweenType m_Type = appGameMainView.UIDirectionItem.TweenType.APPER_ON_CENTER;

		protected sysStateMachine m_State = new sysStateMachine();

		protected NGUITweenList m_Tweens = new NGUITweenList();

		public UIDirectionItem(GameObject root, appGameMainView.UIDirectionItemController controller)
		{
			this.m_Root = root;
			this.m_Controller = controller;
			this.m_Sprite = NGUIUtil.FindChildComponentAll<UISprite>(root, "Sprite", true);
			this.m_State.AddState("idle", null, null, null);
			this.m_State.AddState("toCenter", new sysStateMachine.StateMethod(this.StateToCenter_Begin), new sysStateMachine.StateMethod(this.StateToCenter_Main), null);
			this.m_State.AddState("wait", new sysStateMachine.StateMethod(this.StateWait_Begin), new sysStateMachine.StateMethod(this.StateWait_Main), null);
			this.m_State.AddState("toCounter", new sysStateMachine.StateMethod(this.StateToCounter_Begin), new sysStateMachine.StateMethod(this.StateToCounter_Main), null);
			this.m_State.AddState("end", new sysStateMachine.StateMethod(this.StateEnd_Begin), null, null);
			this.m_State.Reset("init");
			this.m_Tweens.Initialize(root, true);
		}

		public bool IsActive
		{
			get
			{
				return (!(this.m_Root != null)) ? false : this.m_Root.activeSelf;
			}
		}

		public void Update()
		{
			this.m_State.Update();
		}

		/// <summary>
		/// Shows the root and rewinds the light tweens. It then clears the end callback and centre
		/// sound before requesting toCenter, so callers set those afterwards.
		/// </summary>
		public virtual void Activate(appNetworkElement.DataItem item)
		{
			if (this.m_Root != null)
			{
				this.m_Root.SetActive(true);
			}
			NGUITweenList.Group group = this.m_Tweens.GetGroup(TWEEN_ENABLE_LIGHT);
			if (group != null && group.tweens != null)
			{
				foreach (UITweener current in group.tweens)
				{
					current.ResetToBeginning();
					current.Sample(0f, false);
					current.enabled = false;
				}
			}
			this.m_OnEnd = null;
			this.m_CenterSEKey = string.Empty;
			this.m_State.RequestState("toCenter");
		}

		public void DeactivateForce()
		{
			if (this.m_Root != null)
			{
				this.m_Root.SetActive(false);
			}
			this.m_State.Reset("idle");
		}

		public void SetSpriteName(string atlasName, string spriteName)
		{
			if (this.m_Sprite != null)
			{
				atlasName = atlasName.ToLower();
				appUIAtlasContainer.TexInfo texInfo = appUIAtlasContainer.instance.GetTexInfo(atlasName);
				if (texInfo != null)
				{
					this.m_Sprite.atlas = texInfo.atlas;
				}
				this.m_Sprite.spriteName = spriteName;
				NGUIUtil.Snap(this.m_Sprite);
			}
		}

		public void SetOnEnd(Action onEnd)
		{
			this.m_OnEnd = onEnd;
		}

		public void SetCenterSEKey(string key)
		{
			this.m_CenterSEKey = key;
		}

		public void SetTweenType(appGameMainView.UIDirectionItem.TweenType type)
		{
			this.m_Type = type;
		}

		public void SetSpriteScale(float value)
		{
			if (this.m_Sprite != null)
			{
				Vector3 one = Vector3.one;
				one.x = value;
				one.y = value;
				one.z = value;
				this.m_Sprite.transform.localScale = one;
			}
		}

		/// <summary>
		/// First undoes leftovers from the other tween type: MOVE_TO_CENTER restores alpha 1 on the
		/// appear group, and APPER_ON_CENTER puts the move group's objects back at the origin.
		/// </summary>
		protected virtual void StateToCenter_Begin(sysStateMachine state)
		{
			if (this.m_Root != null)
			{
				this.m_Root.SetActive(true);
			}
			NGUITweenList.Group group = null;
			if (this.m_Type == appGameMainView.UIDirectionItem.TweenType.MOVE_TO_CENTER)
			{
				group = this.m_Tweens.GetGroup(TWEEN_APPER);
				if (group != null && group.tweens != null)
				{
					foreach (UITweener current in group.tweens)
					{
						if (current is TweenAlpha)
						{
							TweenAlpha tweenAlpha = current as TweenAlpha;
							if (tweenAlpha != null)
							{
								tweenAlpha.cachedRect.alpha = 1f;
							}
						}
					}
				}
			}
			else if (this.m_Type == appGameMainView.UIDirectionItem.TweenType.APPER_ON_CENTER)
			{
				group = this.m_Tweens.GetGroup(TWEEN_TO_CENTER);
				if (group != null && group.tweens != null)
				{
					foreach (UITweener current2 in group.tweens)
					{
						if (current2 is TweenPosition)
						{
							current2.gameObject.transform.localPosition = Vector3.zero;
						}
					}
				}
			}
			int groupNum = (this.m_Type != appGameMainView.UIDirectionItem.TweenType.MOVE_TO_CENTER) ? TWEEN_APPER : TWEEN_TO_CENTER;
			group = this.m_Tweens.GetGroup(groupNum);
			if (group != null)
			{
				group.Play(true);
			}
		}

		/// <summary>
		/// When the group has finished or is missing, the appear sound plays and the state moves to
		/// wait.
		/// </summary>
		protected virtual void StateToCenter_Main(sysStateMachine state)
		{
			int groupNum = (this.m_Type != appGameMainView.UIDirectionItem.TweenType.MOVE_TO_CENTER) ? TWEEN_APPER : TWEEN_TO_CENTER;
			NGUITweenList.Group group = this.m_Tweens.GetGroup(groupNum);
			if (group == null || group.IsDisable())
			{
				appSoundManager.instance.PlaySE("gachaCrstlAppear");
				state.RequestState("wait");
			}
		}

		protected virtual void StateWait_Begin(sysStateMachine state)
		{
			NGUITweenList.Group group = this.m_Tweens.GetGroup(TWEEN_ENABLE_LIGHT);
			if (group != null)
			{
				group.Play(true);
			}
			if (!string.IsNullOrEmpty(this.m_CenterSEKey))
			{
				appSoundManager.instance.PlaySE(this.m_CenterSEKey);
			}
		}

		/// <summary>
		/// After one second in wait, the light-off tween plays and the leave state begins.
		/// </summary>
		protected virtual void StateWait_Main(sysStateMachine state)
		{
			if (state.GetTime() > 1f)
			{
				state.RequestState("toCounter");
				NGUITweenList.Group group = this.m_Tweens.GetGroup(TWEEN_DISABLE_LIGHT);
				if (group != null)
				{
					group.Play(true);
				}
			}
		}

		protected virtual void StateToCounter_Begin(sysStateMachine state)
		{
			int groupNum = (this.m_Type != appGameMainView.UIDirectionItem.TweenType.MOVE_TO_CENTER) ? TWEEN_DISAPPER : TWEEN_TO_COUNTER;
			NGUITweenList.Group group = this.m_Tweens.GetGroup(groupNum);
			if (group != null)
			{
				group.Play(true);
			}
		}

		protected virtual void StateToCounter_Main(sysStateMachine state)
		{
			int groupNum = (this.m_Type != appGameMainView.UIDirectionItem.TweenType.MOVE_TO_CENTER) ? TWEEN_DISAPPER : TWEEN_TO_COUNTER;
			NGUITweenList.Group group = this.m_Tweens.GetGroup(groupNum);
			if (group == null || group.IsDisable())
			{
				state.RequestState("end");
			}
		}

		/// <summary>
		/// Hiding the root frees the slot for the pool before the callback runs.
		/// </summary>
		protected virtual void StateEnd_Begin(sysStateMachine state)
		{
			if (this.m_Root != null)
			{
				this.SetSpriteScale(1f);
				this.m_Root.SetActive(false);
			}
			if (this.m_OnEnd != null)
			{
				this.m_OnEnd();
			}
			state.RequestState("idle");
		}
	}

	/// <summary>
	/// Icon that tracks a remote player. It is kept inside the screen, and its Balloon child is
	/// rotated when the icon is clamped.
	/// </summary>
	private class UIMultiPlayerIcon
	{
		private GameObject m_Root;

		private GameObject m_Rotate;

		private int m_PlayerId;

		private readonly Vector2 OFFSET = Vector2.right * 50f;

		public UIMultiPlayerIcon(GameObject root, int id)
		{
			this.m_Root = root;
			this.m_Rotate = NGUIUtil.FindChildAll(root, "Balloon", true);
			this.m_PlayerId = id;
			this.m_Root.SetActive(false);
		}

		public int Id
		{
			get
			{
				return this.m_PlayerId;
			}
		}

		public void Release()
		{
			this.m_Root = null;
			this.m_Rotate = null;
			this.m_PlayerId = 0;
		}

		public void SetActive(bool isActive)
		{
			if (this.m_Root != null)
			{
				this.m_Root.SetActive(isActive);
			}
		}

		/// <summary>
		/// Limits are half the base screen size, reduced by 50 on x only; with a 1136×640 base that
		/// is ±518 by ±320. The Balloon child turns so its up axis follows the clamp offset, moving
		/// halfway each call, and back toward identity when there is no clamp.
		/// </summary>
		public void Update(Vector3 target)
		{
			if (this.m_Root != null)
			{
				if (!this.m_Root.activeSelf)
				{
					this.m_Root.SetActive(true);
				}
				if (Camera.main == null)
				{
					return;
				}
				NGUIUtil.Set3DPosToNGUI(this.m_Root.transform, target);
				Vector2 baseScreenSize = UIScreenSizeAdjust.baseScreenSize;
				baseScreenSize *= 0.5f;
				baseScreenSize -= this.OFFSET;
				Vector3 followPos = this.m_Root.transform.localPosition;
				Vector3 clampedPos = followPos;
				clampedPos.x = Mathf.Clamp(clampedPos.x, -baseScreenSize.x, baseScreenSize.x);
				clampedPos.y = Mathf.Clamp(clampedPos.y, -baseScreenSize.y, baseScreenSize.y);
				this.m_Root.transform.localPosition = clampedPos;
				if (this.m_Rotate != null)
				{
					Quaternion quat = this.m_Rotate.transform.localRotation;
					Quaternion lookRot = Quaternion.identity;
					Vector3 clampDir = clampedPos - followPos;
					if (clampDir != Vector3.zero)
					{
						lookRot = Quaternion.LookRotation(Vector3.forward, clampDir);
					}
					this.m_Rotate.transform.localRotation = Quaternion.Lerp(quat, lookRot, 0.5f);
				}
			}
		}
	}

	/// <summary>
	/// Waiting panel whose message has animated dots. Its state properties forward to the
	/// open/close controller and read false when there is none.
	/// </summary>
	protected class UIMultiWait
	{
		private const int TWEEN_OPEN = 3;

		private const int TWEEN_CLOSE = 4;

		private const int SUFFIX_MAX = 4;

		private const float SUFFIX_INTERVAL = 0.6f;

		private GameObject m_Root;

		private UILabel m_Msg;

		private float m_Time;

		private int m_SuffixCount;

		private appUiOpenCloseController m_OpenClose;

		private string m_Text = string.Empty;

		public bool isOpen
		{
			get
			{
				return (this.m_OpenClose == null) ? false : this.m_OpenClose.IsOpen;
			}
		}

		public bool isClose
		{
			get
			{
				return (this.m_OpenClose == null) ? false : this.m_OpenClose.IsClose;
			}
		}

		public bool isOpened
		{
			get
			{
				return (this.m_OpenClose == null) ? false : this.m_OpenClose.IsOpened;
			}
		}

		public bool isClosed
		{
			get
			{
				return (this.m_OpenClose == null) ? false : this.m_OpenClose.IsClosed;
			}
		}

		public UIMultiWait(GameObject root)
		{
			this.m_Root = root;
			this.m_Msg = NGUIUtil.FindChildComponentAll<UILabel>(root, "Message", true);
			this.m_Time = 0f;
			this.m_Text = appMessageParam.GetString(appMessageParam.Category.UI, "Panel_Game", "MultiWait", "message");
			this.m_OpenClose = new appUiOpenCloseController();
			if (this.m_OpenClose != null)
			{
				this.m_OpenClose.Initialize(root, true);
			}
			if (this.m_Msg != null)
			{
				this.m_Msg.text = this.m_Text;
				// Shifts the label left by half its width.
				Vector3 shift = Vector3.left * (float)this.m_Msg.width * 0.5f;
				this.m_Msg.transform.localPosition = shift;
			}
		}

		/// <summary>
		/// Every 0.6 s the dot count steps from 0 up to 4 and wraps back to 0. The dots are padded
		/// with spaces to four characters, so a count of 2 gives two dots followed by two spaces.
		/// </summary>
		public void Update(float delta)
		{
			this.m_Time += delta;
			if (this.m_Time > SUFFIX_INTERVAL)
			{
				this.m_SuffixCount++;
				if (this.m_SuffixCount > SUFFIX_MAX)
				{
					this.m_SuffixCount = 0;
				}
				this.m_Time = 0f;
				string suffix = string.Empty;
				for (int i = 0; i < SUFFIX_MAX; i++)
				{
					suffix += ((i >= this.m_SuffixCount) ? " " : ".");
				}
				if (this.m_Msg != null)
				{
					this.m_Msg.text = this.m_Text + suffix;
				}
			}
		}

		public void Open()
		{
			if (this.m_OpenClose != null)
			{
				this.m_OpenClose.Open(TWEEN_OPEN);
			}
		}

		public void Close()
		{
			if (this.m_OpenClose != null)
			{
				this.m_OpenClose.Close(TWEEN_CLOSE);
			}
		}

		public void SetActive(bool isActive)
		{
			if (this.m_Root != null)
			{
				this.m_Root.SetActive(isActive);
			}
		}
	}

	/// <summary>
	/// Sub-steps shared by every state. The END_ values are reused with different meanings by
	/// clear, game over, back home and continue.
	/// </summary>
	protected enum Phase
	{
		NONE,
		LOAD_INIT,
		PREPARE_API,
		PREPARE_API_WAIT,
		ADJUST_API,
		ADJUST_API_WAIT,
		CHECK_NEXTDAY,
		START_API,
		START_API_WAIT,
		END_API,
		END_API_WAIT,
		LOAD_STAGEDATA,
		LOAD_MAPDATA,
		LOAD_STAGE,
		LOAD_GIMMICK,
		LOAD_CHARA,
		LOAD_CHARA_MULTI,
		LOAD_UI,
		LOAD_EXEC,
		START_WAIT,
		START_SETUP,
		START_SETUPED,
		START_BOSSACTION,
		MAIN_REQUEST_LOAD_LOCAL = START_BOSSACTION,	// multi: all players ready, the wait panel closes from here
		START_BOSSACTION_WAIT,
		START_ACTION,
		START_ACTION_WAIT,
		MAIN_SELECT,
		MAIN_CLEAR,
		MAIN_GAMEOVER,
		END_WAIT,
		END_TIPS,
		END_ANIM,
		END_ANIM_WAIT,
		END_SLOW_WAIT,
		END_OPEN_LUCK_BONUS,
		END_CLOSE_LUCK_BONUS,
		END_TREASURE_ERASE,
		END_ITEM_CONPLETE,
		END_CRYSTAL_CONPLETE,
		END_JINGLE,
		END_JINGLE_WAIT,
		END_DIRECTION,
		END_DIRECTION_WAIT,
		END_RESULT,
		END_RESULT_WAIT,
		END_CONTINUE_API,
		END_CONTINUE_API_WAIT,
		END_CONTINUE_SHOP_PRE,
		END_CONTINUE_SHOP_PRE_WAIT,
		END_CONTINUE_SHOP,
		END_CONTINUE_SHOP_WAIT,
		END_CONTINUE,
		END_CONTINUE_WAIT,
		END_CHECK_NOTIFY,
		END_CHECK_NOTIFY_WAIT,
		REVIVE_WAIT,
		REVIVE_END,
		DEAD_WAIT,
		DEAD_END
	}

	/// <summary>
	/// Event ids for touchEvent. MAX matches the nine slots passed to Initialize, and ENERGY_BOMB
	/// is 6, the id that _UpdateArmyControl sends.
	/// </summary>
	private enum TouchEvent
	{
		EDIT,
		SET_TARGET,
		PAUSE,
		ANGER_ATTACK,
		BOSS_APPEAR,
		DISP_TAP_ICON,
		ENERGY_BOMB,
		AUTO_MODE,
		SWITCH_TIME,
		MAX
	}
}

/*
 * Builds and drives the post-battle result window from the battle info, the cached network rewards
 * in appPlayerPrefs and the team list. The constructor picks the multi-player or single-player
 * layout, and Initialize wires nine touch handlers and six named states (multiScore, score,
 * rewardDetail, rankup, friend, end). UISetup turns the got-bonus data into
 * UIGameResultWindow.InitParams and builds m_UI, then fills the rank-up values and the friend
 * panel. SetupContribute ranks players per non-boss wave and turns boss damage into percentage
 * shares. m_UI, m_OwnRank, m_KizunaRewards and m_FriendDatas are shared between setup and the
 * later per-frame Update and Release.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Network;
using Network.Internal;

using JsonUtil;
using Valsano.Encript;

using Template.Customize;


public partial class appGameResultWindowView : appUIWindowViewBase
{
    private static readonly string PREFAB_NAME = "Prefabs/UI/Result/Panel_ResultWindow.prefab";
    private static readonly string PREFAB_HOMEBG = "Prefabs/UI/Result/HomeBGforInGame.prefab";

    /// <summary>
    /// ActivateWindow indexes this array with (int)m_Type, so the key order has to follow the
    /// numeric values of WindowType.
    /// </summary>
    private static readonly string[] WINDOW_KEYS = { "MultiScore", "Score", "RewardDetail", "RankUp", "FriendRequest" };
    private static readonly string[] RANK_SPRITE = { "Result_first_player", "Result_second_player", "Result_third_player" };

    /// <summary>
    /// Group ids in the shared background's tween list; ActivateWindow plays the open group when a
    /// window comes up.
    /// </summary>
    private const int BACKGROUND_OPEN = 11;
    private const int BACKGROUND_CLOSE = 12;

    /// <summary>
    /// Tween group ids inside the activated window; ActivateWindow plays RANKUP_RANK on whichever
    /// window WINDOW_KEYS selected.
    /// </summary>
    private const int RANKUP_RANK = 3;
    private const int RANKUP_STAMINA = 4;
    private const int RANKUP_FRIEND = 5;
    private const int RANKUP_LOOP = 10;

    private const int TWEEN_WINDOW_OPEN = 110;
    private const int TWEEN_WINDOW_CLOSE = 111;

    private const float ANIM_HIGH_SPEED_RATE = 2.0f;

    private const float BUTTON_SE_INTERVAL = 0.5f;
    private const int TWEEN_PLAYER_LIGHT = 10;
    private const int TWEEN_SCORE_TEXT = 11;
    private const int TWEEN_BONUS_TEXT_IN = 12;
    private const int TWEEN_BONUS_TEXT_OUT = 13;

    private int[] RANK_BONUS = { 1, 2, 4 };

    /// <summary>
    /// Starts at MAX, but the constructor always replaces it with MULTI or SINGLE before
    /// ActivateWindow can use it as an index.
    /// </summary>
    WindowType m_Type = WindowType.MAX;

    appGameResultWindowView.UIGameResultWindow m_UI = null;
    Phase m_Phase = Phase.Start;
    /// <summary>
    /// Full team list in team-manager order; UISetup uses positions in it as UI slot indexes and as
    /// the 1-based player number on luck rewards.
    /// </summary>
    List<appTeamPlayer> m_StaringPlayers = new List<appTeamPlayer>();
    /// <summary>
    /// Only the players whose battle result exists; its count decides the window type and whether
    /// contribution ranks are computed.
    /// </summary>
    List<appTeamPlayer> m_ValidPlayers = new List<appTeamPlayer>();
    protected FriendType m_FriendDispType = FriendType.RENTAL;
    UIItem m_CurrentItem = null;
    int m_DirRareItemId;
    int m_WaveBonusIndex;
    /// <summary>
    /// Stays 1 unless SetupContribute runs, which happens only with more than one valid player;
    /// contribute rewards copy this value.
    /// </summary>
    int m_OwnRank = 1;
    /// <summary>
    /// Set to the position of the local player in the player list; if no player is local it keeps
    /// its default of 0.
    /// </summary>
    int m_OwnIndex;
    /// <summary>
    /// Per-wave ranking filled by SetupContribute; holds one entry per non-boss area.
    /// </summary>
    List<WaveClearInfo> m_WaveRankList = new List<WaveClearInfo>();
    /// <summary>
    /// Boss damage share in percent per player index, written by SetupContribute.
    /// </summary>
    int[] m_BossScores = new int[0];
    float m_FireWorksIntv;
    int m_ContributeMax;
    UnityEngine.GameObject m_FireWorksPivots;
    UnityEngine.GameObject m_HomeBG = null;
    bool m_IsUserHomeBG = false;
    bool m_IsReceivedMaintenance = false;
    UITweener[] m_TopTweens = new UITweener[0];
    bool m_IsAnimHighSpeed = false;
    /// <summary>
    /// Filled in UISetup before SetupFriendWindow runs, because the friend panel checks it to
    /// decide whether a bond gauge is drawn full.
    /// </summary>
    List<appNetworkElement.DataGotBonusKizuna> m_KizunaRewards = new List<appNetworkElement.DataGotBonusKizuna>();
    List<appNetworkElement.DataItem> m_StageCompletes = new List<appNetworkElement.DataItem>();
    /// <summary>
    /// -1 until UISetup copies the last attacker from the battle info.
    /// </summary>
    int m_LastAttacker = -1;
    List<appNetworkElement.DataItem> m_Achievements = new List<appNetworkElement.DataItem>();
    List<FriendData> m_FriendDatas = new List<FriendData>();
    List<sysEffect> m_Effects = new List<sysEffect>();
    FriendData m_BuddyData;
    /// <summary>
    /// Countdown for button sounds, started at BUTTON_SE_INTERVAL (0.5 seconds).
    /// </summary>
    float m_ButtonSEWaitTime = BUTTON_SE_INTERVAL;

    float m_LastOpenTime = 0.0f;
    int m_CurrentIndex;
    long m_ApplyTargetFriendId;

    public appGameResultWindowView(string id) : base(id)
    {
        // Falls back to an empty list when no team manager exists, so later Count checks and
        // FindAll never see null.
        m_StaringPlayers = appTeamManager.instance != null ? appTeamManager.instance.GetPlayerList() : new List<appTeamPlayer>();
        appGameParam.BattleInfo battleInfo = appCommon.instance.battleInfo;
        m_ValidPlayers = m_StaringPlayers.FindAll((appTeamPlayer o) =>
            {
                // A player counts as valid only when the battle info holds a result for its id.
                return battleInfo.GetPlayerResult(o.GetId()) != null;
            });

        bool isMulti = appCommon.instance.valueList.GetFieldBool("multi");
        // The multi layout needs both the "multi" flag and at least two players with results; a
        // multi battle where only one player has a result, for example, still gets the single
        // score window.
        m_Type = (isMulti && m_ValidPlayers.Count >= 2) ? WindowType.MULTI : WindowType.SINGLE;
    }

    //////////////////////////////////////////////////////////////
    
    protected override NGUIWindowBase ActivateWindow()
    {
        // Activate is given the key selected by m_Type; the tweens below run only when a window
        // came back.
        NGUIWindowBase window = Window.Activate(WINDOW_KEYS[(int)m_Type]);

        if (window != null)
        {
            // Both tween groups may be absent, so each Play is guarded by a null check.
            NGUITweenList.Group group = Window.background.tweenList.GetGroup(BACKGROUND_OPEN);
            if (group != null) group.Play(true);
            group = window.tweenList.GetGroup(RANKUP_RANK);
            if (group != null) group.Play(true);
        }

        appSoundManager.instance.PlayBGMCancelFade("result");

        return window;
    }

    public override void Initialize(sysViewController controller)
    {
        // The base class is initialized first, before the handlers and states below are registered
        // on touchEvent and m_State.
        base.Initialize(controller);

        touchEvent.Initialize(9);

        // Each touch id is bound to its handler in the first handler set.
        touchEvent.SetProcess(0, TouchEvent.MULTI_SCORE_NEXT, new sysEventController.EventProcess(OnMultiScoreNext));
        touchEvent.SetProcess(0, TouchEvent.SHOW_SOCRE_DETAILS, new sysEventController.EventProcess(OnScoreDetails));
        touchEvent.SetProcess(0, TouchEvent.SCORE_NEXT, new sysEventController.EventProcess(OnScoreNext));
        touchEvent.SetProcess(0, TouchEvent.CHALLENGE_SHINE, new sysEventController.EventProcess(OnChallengeShine));
        touchEvent.SetProcess(0, TouchEvent.REWARD_SHINE_NEXT, new sysEventController.EventProcess(OnRewardShineNext));
        touchEvent.SetProcess(0, TouchEvent.REWARD_DETAIL_NEXT, new sysEventController.EventProcess(OnRewardDetailNext));
        touchEvent.SetProcess(0, TouchEvent.RANK_UP_NEXT, new sysEventController.EventProcess(OnRankUpNext));
        touchEvent.SetProcess(0, TouchEvent.FRIEND_NEXT, new sysEventController.EventProcess(OnFriendNext));
        touchEvent.SetProcess(0, TouchEvent.FRIEND_REQUEST, new sysEventController.EventProcess(OnFriendRequest));

        // States are registered by name with begin, main and end methods; "end" has no end method
        // because null is passed.
        m_State.AddState("multiScore", new sysStateMachine.StateMethod(StateMultiScore_Begin), new sysStateMachine.StateMethod(StateMultiScore_Main), new sysStateMachine.StateMethod(StateMultiScore_End));
        m_State.AddState("score", new sysStateMachine.StateMethod(StateScore_Begin), new sysStateMachine.StateMethod(StateScore_Main), new sysStateMachine.StateMethod(StateScore_End));
        m_State.AddState("rewardDetail", new sysStateMachine.StateMethod(StateRewardDetail_Begin), new sysStateMachine.StateMethod(StateRewardDetail_Main), new sysStateMachine.StateMethod(StateRewardDetail_End));
        m_State.AddState("rankup", new sysStateMachine.StateMethod(StateRankUp_Begin), new sysStateMachine.StateMethod(StateRankUp_Main), new sysStateMachine.StateMethod(StateRankUp_End));
        m_State.AddState("friend", new sysStateMachine.StateMethod(StateFriend_Begin), new sysStateMachine.StateMethod(StateFriend_Main), new sysStateMachine.StateMethod(StateFriend_End));
        m_State.AddState("end", new sysStateMachine.StateMethod(StateEnd_Begin), new sysStateMachine.StateMethod(StateEnd_Main), null);
    }

    public override void Update()
    {
        base.Update();

        // m_UI stays null until UISetup builds it, so the UI update is skipped until then; the
        // high-speed flag is passed each frame.
        if (m_UI != null) m_UI.Update(m_IsAnimHighSpeed);
        // Runs every frame, even before m_UI exists, so the button sound countdown keeps going.
        UpdateTimeButtonSE();
    }

    public override void Release()
    {
        // The base release runs first, then the owned UI and button container are released and
        // nulled, so a repeated call skips them.
        base.Release();

        if (m_UI != null)
        {
            m_UI.Release();
            m_UI = null;
        }

        if (m_BtnContainer != null)
        {
            m_BtnContainer.Release();
            m_BtnContainer = null;
        }

        if (m_HomeBG != null) UnityEngine.Object.DestroyImmediate(m_HomeBG);

        // The two atlases used by the result screen are unloaded last.
        appUIAtlasContainer.instance.Unload("Atlas_Result");
        appUIAtlasContainer.instance.Unload("atlas_charactericondivision");
    }

    //////////////////////////////////////////////////////////////

    void UISetup()
    {
        // 獲得報酬取得
        appNetworkElement.DataGotBonus gotBonus = appPlayerPrefs.gotBonus;

        // Contribution ranking only runs when more than one player has a result; otherwise
        // m_OwnRank keeps its default of 1.
        List<appTeamPlayer> players = m_StaringPlayers != null ? m_StaringPlayers : new List<appTeamPlayer>();
        if (m_ValidPlayers.Count > 1) m_OwnRank = SetupContribute(players);

        // 各種表示設定
        UIGameResultWindow.InitParams param = new UIGameResultWindow.InitParams();
        // Mission name stays empty and speedClearTime keeps its default when the battle has no
        // quest data.
        param.mission = string.Empty;
        if (appCommon.instance.battleInfo.questData != null)
        {
            param.mission = appCommon.instance.battleInfo.questData.GetName();
            param.speedClearTime = appCommon.instance.battleInfo.questData.GetSpeedClearTime();
        }

        List<UIGameResultWindow.InitParams.EvolutionItem> evolutions = new List<UIGameResultWindow.InitParams.EvolutionItem>();
        List<UIGameResultWindow.InitParams.Reward> rewards = new List<UIGameResultWindow.InitParams.Reward>();
        UIGameResultWindow.InitParams.Reward normal = null;
        UIGameResultWindow.InitParams.Reward no_continue = null;
        UIGameResultWindow.InitParams.Reward speed_clear = null;
        UIGameResultWindow.InitParams.Reward host = null;


        // The fixed bonus slots are checked in the order normal, speed clear, no continue, host;
        // each valid one is tagged with its drop type and appended to rewards, so that order is
        // the display order in the list.
        if (IsValidItem(gotBonus.normal))
        {
            normal = ConvReward(gotBonus.normal);
            if (normal != null)
            {
                normal.dropType = DropType.NORMAL_CLEAR;
                rewards.Add(normal);
            }
        }

        if (IsValidItem(gotBonus.speed_clear))
        {
            speed_clear = ConvReward(gotBonus.speed_clear);
            if (speed_clear != null)
            {
                speed_clear.dropType = DropType.SPEED_CLEAR;
                rewards.Add(speed_clear);
            }
        }

        if (IsValidItem(gotBonus.no_continue))
        {
            no_continue = ConvReward(gotBonus.no_continue);
            if (no_continue != null)
            {
                no_continue.dropType = DropType.NO_CONTINUE;
                rewards.Add(no_continue);
            }
        }

        if (IsValidItem(gotBonus.host))
        {
            host = ConvReward(gotBonus.host);
            if (host != null)
            {
                host.dropType = DropType.HOST;
                rewards.Add(host);
            }
        }

        // Each luck bonus entry belongs to one user; its items become LUCK_BONUS rewards.
        if (gotBonus.luck_crystal != null)
        {
            UIGameResultWindow.InitParams.Reward reward = null;
            
            appNetworkElement.DataLuckBonus[] items = gotBonus.luck_crystal;
            for (int i = 0; i < items.Length; ++i)
            {
                appNetworkElement.DataLuckBonus item = items[i];
                appNetworkElement.DataItem[] elems = item.items;
                for (int j = 0; elems != null && j < elems.Length; ++j)
                {
                    reward = ConvReward(elems[j]);
                    if (reward == null) continue;
                    reward.dropType = DropType.LUCK_BONUS;
                    // Value is the 1-based slot of the owning user in m_StaringPlayers; the user
                    // in the second slot gives 2, and an unknown user gives -1 + 1 = 0.
                    reward.value = m_StaringPlayers.FindIndex((appTeamPlayer o) =>
                        {
                            return o.GetUserId() == item.user_id;
                        }) + 1;
                    rewards.Add(reward);
                }
            }
        }

        {
            UIGameResultWindow.InitParams.Reward reward = null;

            // Contribution rewards carry the local player's contribution rank as their value.
            appNetworkElement.DataItem[] items = gotBonus.contribute;
            for (int i = 0; items != null && i < items.Length; ++i)
            {
                reward = ConvReward(items[i]);
                if (reward == null) continue;
                reward.dropType = DropType.CONTRIBUTE;
                reward.value = m_OwnRank;
                rewards.Add(reward);
            }
        }

        {
            UIGameResultWindow.InitParams.Reward reward = null;

            // Crystal items have no special tag and are shown as OTHER.
            appNetworkElement.DataItem[] items = gotBonus.crystal;
            for (int i = 0; items != null && i < items.Length; ++i)
            {
                reward = ConvReward(items[i]);
                if (reward == null) continue;
                reward.dropType = DropType.OTHER;
                rewards.Add(reward);
            }
        }

        // Bond rewards and stage-complete items are only stored here, not turned into rewards; the
        // friend panel reads m_KizunaRewards.
        if (gotBonus.kizuna != null && gotBonus.kizuna.Length > 0)
        {
            m_KizunaRewards.AddRange(gotBonus.kizuna);
        }

        if (gotBonus.stage_complete != null)
        {
            m_StageCompletes.AddRange(gotBonus.stage_complete);
        }

        {
            // Drops skip invalid items and STAGE-type items; evolution items are merged by id, so
            // two drops of the same id with counts 2 and 3 become one entry with num 5, and every
            // other drop is appended to rewards.
            appNetworkElement.DataItem[] items = gotBonus.drop;
            for (int i = 0; items != null && i < items.Length; ++i)
            {
                appNetworkElement.DataItem item = items[i];
                if (!IsValidItem(item)) continue;
                if (item.item_type == Network.API.ITEM_TYPE.STAGE) continue;

                UIGameResultWindow.InitParams.Reward reward = ConvReward(item);
                if (item.item_type == Network.API.ITEM_TYPE.EVOLUTION)
                {
                    UIGameResultWindow.InitParams.EvolutionItem elem = evolutions.Find((UIGameResultWindow.InitParams.EvolutionItem o) =>
                        {
                            return o.id == item.item_id;
                        });
                    if (elem != null)
                    {
                        elem.num += item.cnt;
                    }
                    else
                    {
                        elem = new UIGameResultWindow.InitParams.EvolutionItem();
                        elem.id = item.item_id;
                        elem.num = item.cnt;
                        evolutions.Add(elem);
                    }
                }
                else
                {
                    rewards.Add(reward);
                }
            }
        }

        param.normal = normal;
        param.noContinue = no_continue;
        param.speedClear = speed_clear;
        param.rewards = rewards.ToArray();
        param.evolutions = evolutions.ToArray();
        param.gold = appCommon.instance.battleInfo.coinReg;
        param.exp = appPlayerPrefs.questExp;
        param.clearTime = (float)appCommon.instance.battleInfo.timer;
        param.shineResult = appPlayerPrefs.shineResult;
        param.players = players.ToArray();
        // If more than one player were marked local, the last one's index would win.
        for (int i = 0; i < players.Count; ++i)
        {
            if (players[i].isLocal == true) m_OwnIndex = i;
        }

        // One character reward that is a first-time get is enough to set the home-background flag.
        foreach (UIGameResultWindow.InitParams.Reward reward in rewards)
        {
            if (reward.rewardType == UIGameResultWindow.RewardType.CHARA && appPlayerPrefs.IsFirstGet(reward.id))
            {
                m_IsUserHomeBG = true;
                break;
            }
        }

        // The friend API flag is raised only when buddy points came back with the result.
        if (appPlayerPrefs.buddyPoints != null && appPlayerPrefs.buddyPoints.Length > 0) appPlayerPrefs.callFriendApi = true;

        appGameParam.BattleInfo battleInfo = appCommon.instance.battleInfo;
        // m_BtnContainer must already hold its root object here, since both the window and the top
        // tweens are taken from it.
        m_UI = new appGameResultWindowView.UIGameResultWindow(m_BtnContainer.RootObject, param);
        // Reads the "multi" flag directly rather than m_Type, so these slots are filled even when
        // only one player had a result; UI slot i is matched to players[i], and slots of players
        // without a result are hidden.
        if (appCommon.instance.valueList.GetFieldBool("multi"))
        {
            UIMultiScoreWindow.UIPlayer[] uiPlayers = m_UI.MultiScoreWindow.Players;
            for (int i = 0; i < players.Count; ++i)
            {
                if (battleInfo.GetPlayerResult(players[i].GetId()) == null)
                {
                    uiPlayers[i].SetActive(false);
                }
                else
                {
                    appUICharaDataIcon icon = uiPlayers[i].CharaDataIcon;
                    appUICharaIcon charaIcon = icon != null ? icon.charaIcon : null;

                    // The names passed here are the child objects the icon uses for each of its
                    // parts.
                    if (charaIcon != null)
                        charaIcon.SetIconObjects("Chara", "BG", "Attribute", "Weapon", "LightBG", "Frame", "FrameRainbow", String.Empty);

                    if (icon != null)
                    {
                        icon.SetLevelLabel("LvLabel");
                        icon.SetLvMaxObject("Max");
                        icon.SetLvMaxWithTas("MaxRainbow");
                    }

                    appTeamPlayer.Member leader = players[i].GetLeaderMember();
                    appCharaElement elem = leader != null ? leader.GetElement() : null;
                    if (elem != null)
                    {
                        int id;
                        // The leader's id is a string; the icon is given the character only when
                        // the id parses as an int, but the level is set either way.
                        if (int.TryParse(elem.GetId(), out id)) icon.SetCharaParamId(id, true);
                        icon.SetLevel(elem.GetLevel());
                    }
                }
            }
        }

        // The raw values go to the rank display; the copies below are adjusted before the stamina
        // and friend lookups.
        m_UI.RankupWindow.SetRankValue(appPlayerPrefs.prePlayerRank, appPlayerPrefs.playerData.rank);
        // A missing previous rank (0 or less) falls back to the current one, and both are raised
        // to at least 1; previous 0 and current 12 give 12 and 12, so stamina and friend limits
        // show no change.
        int preRank = appPlayerPrefs.prePlayerRank > 0 ? appPlayerPrefs.prePlayerRank : appPlayerPrefs.playerData.rank;
        int nowRank = appPlayerPrefs.playerData.rank;
        if (preRank <= 0) preRank = 1;
        if (nowRank <= 0) nowRank = 1;
        appPlayerParam.Rank preData = appPlayerParam.GetRank(preRank);
        appPlayerParam.Rank nowData = appPlayerParam.GetRank(nowRank);
        // With no rank table entry, stamina falls back to the player's current maximum and the
        // friend limit falls back to 0.
        int preStamina = preData != null ? preData.GetStmn() : appPlayerPrefs.GetStaminaMax();
        int nowStamina = nowData != null ? nowData.GetStmn() : appPlayerPrefs.GetStaminaMax();
        int preFriend = preData != null ? preData.GetFriend() : 0;
        int nowFriend = nowData != null ? nowData.GetFriend() : 0;
        m_UI.RankupWindow.SetStaminaValue(preStamina, nowStamina);
        m_UI.RankupWindow.SetFriendValue(preFriend, nowFriend);

        // Runs after m_KizunaRewards is filled above, since the friend slots depend on it.
        SetupFriendWindow(players);

        m_LastAttacker = appCommon.instance.battleInfo.GetLastAttacker();

        appStageParam.QuestData quest = appCommon.instance.battleInfo.questData;
        if (quest != null)
        {
            UIScoreWindow window = m_UI.ScoreWindow;
            if (window != null)
            {
                // The no-continue and speed-clear markers follow the quest's own conditions,
                // whatever bonuses were actually won.
                if (window.NoContinueRoot != null) window.NoContinueRoot.SetActive(quest.IsNoContinue());
                if (window.SpeedClearRoot != null) window.SpeedClearRoot.SetActive(quest.IsSpeedClear());
            }
        }

        // All tweeners on the root are disabled so they do not run when the window is built.
        m_TopTweens = m_BtnContainer.RootObject.GetComponents<UITweener>();
        foreach (UITweener tween in m_TopTweens)
        {
            tween.enabled = false;
        }
    }
    
    void SetupFriendWindow(List<appTeamPlayer> plys)
    {
        bool isActive = true;

        // Nothing is set up when the UI or its friend window is absent.
        UIFriendWindow window = m_UI != null ? m_UI.FriendWindow : null;
        if (window == null) return;

        // partyに表示する
        List<appTeamPlayer> plays = new List<appTeamPlayer>();
        
        bool isMulti = appCommon.instance.valueList.GetFieldBool("multi");
        appGameParam.BattleInfo battleInfo = appCommon.instance.battleInfo;
        if (isMulti)
        {
            // Party slots show every team player except the local user, who is removed by matching
            // the player data id.
            plays.AddRange(plys);
            int own = plays.FindIndex(o => o.GetUserId() == appPlayerPrefs.playerData.id);
            if (own >= 0 && own < plys.Count) plays.RemoveAt(own);
            int max = m_UI.FriendWindow.GetLength();
            // Slot i shows plays[i]; slots past the list or whose player has no battle result are
            // deactivated, so a missing result leaves a gap instead of shifting later players up.
            for (int i = 0; i < max; ++i)
            {
                UIFriendWindow.UIPlayer ply = m_UI.FriendWindow.GetPlayer(i);
                if (ply == null) continue;
                if (i >= plays.Count)
                {
                    ply.Deactivate();
                    continue;
                }

                if (battleInfo.GetPlayerResult(plays[i].GetId()) == null)
                {
                    ply.Deactivate();
                    continue;
                }

                ply.FriendId = plays[i].GetUserId();
                
                appUICharaDataIcon icon = ply.Icon;

                if (icon != null)
                {
                    // Only the leader member is drawn: character id, level, stat-extension marker
                    // and luck.
                    for (int j = 0, cnt = plays[i].GetMemberCount(); j < cnt; ++j)
                    {
                        appTeamPlayer.Member member = plays[i].GetMember(j);
                        if (member == null || !member.IsLeader()) continue;
                        appCharaElement elem = member.GetElement();
                        if (elem != null)
                        {
                            int id = 0;
                            if (Int32.TryParse(elem.GetId(), out id)) icon.SetCharaParamId(id, true);
                            icon.SetLevel(elem.GetLevel());
                        }
                        icon.CheckAndActivateLvMaxWithTas(
                            member.GetExtendLife(),
                            member.GetExtendAtk(),
                            member.GetExtendSpd()
                        );
                        appCharaParam.Data chara = appCharaParam.GetData(elem.GetId());
                        if (chara != null)
                        {
                            appRarityParam.Rarity rarity = appRarityParam.GetRarityParam(chara.GetRarity());
                            if (rarity != null)
                            {
                                // Luck is clamped to 1..luck max, and the bonus is shown only when
                                // raw luck reaches the max; with max 99, luck 120 shows 99 plus
                                // the rarity's bonus, while luck 50 shows 50 and 0.
                                int curLuck = Mathf.Clamp(member.GetLuck(), 1, rarity.GetLuckMax());
                                int bonusLuck = member.GetLuck() >= rarity.GetLuckMax() ? rarity.GetBonusLuck() : 0;
                                int szLuck = member.GetExtendLuck();
                                icon.SetLuck(curLuck, bonusLuck, szLuck);
                            }
                        }
                    }
                }

                if (icon.charaIcon != null) icon.charaIcon.SetName(plays[i].GetName());

                appNetworkElement.DataFriend dataFriend;
                // dataFriend is an out argument, so it is assigned whatever the lookup returns.
                bool isFriend = appPlayerPrefs.TryGetFriendData(plays[i].GetUserId(), out dataFriend);

                appUIDoubleGauge kizuna = ply.Gauge;

                // The friend request button is shown only to non-friends.
                if (ply.BtnFriendRequet != null) ply.BtnFriendRequet.SetActive(!isFriend);
                if (kizuna != null)
                {
                    // isActive is always true, so the bond gauge is visible only for friends.
                    kizuna.gameObject.SetActive(isFriend == isActive);

                    // The gauge is drawn full at the kizuna_max constant and the achievement mark
                    // is hidden only when the user is a friend, buddy points are locked, and no
                    // bond reward for that friend arrived with this result.
                    bool isSmallMax = true;
                    isSmallMax &= isFriend == isActive;
                    isSmallMax &= dataFriend.buddy_point_locked == isActive;
                    if (m_KizunaRewards != null)
                    {
                        isSmallMax &= m_KizunaRewards.FindIndex((appNetworkElement.DataGotBonusKizuna o) =>
                            {
                                return o.friend_user_id == dataFriend.friend_user.id;
                            }) < 0;
                    }
                    if (isSmallMax == true)
                    {
                        int kizunaMaxValue = appCommonParam.GetConstInt(appCommonParam.Category.SYSTEM, "kizuna_max");
                        kizuna.InitValue(kizunaMaxValue, 0.0f, kizunaMaxValue);
                        ply.ActivateAchievment(false);
                    }
                }
                ply.SetFriendType(isFriend);

                // Only slots that were not deactivated add an entry, so m_FriendDatas lines up
                // with slot indexes only until a skipped slot appears.
                FriendData data = new FriendData();
                if (data != null)
                {
                    data.user_id = plays[i].GetUserId();
                    data.name = plays[i].GetName();
                    m_FriendDatas.Add(data);
                }
            }
        }
        else
        {
            // A single-player battle shows no party members, so every party slot is hidden.
            int max = window.GetLength();
            for (int i = 0; i < max; ++i)
            {
                UIFriendWindow.UIPlayer ply = window.GetPlayer(i);
                if (ply == null) continue;
                ply.Deactivate();
            }
        }

        // helperに表示する
        appNetworkElement.DataFriend data_helper = new appNetworkElement.DataFriend();
        appTeamPlayer.Desc desc = appTeamManager.instance != null ? appTeamManager.localPlayer.desc : null;
        if (desc != null)
        {
            // The helper is the first friend member in the local player's party description.
            for (int i = 0, cnt = desc.GetValidMemberCount(); i < cnt; ++i)
            {
                appTeamPlayer.Desc.Param param = desc.GetParam(i);
                if (param == null || !param.isFriend) continue;
                // data_helper is an out argument, so this call replaces the fresh instance
                // whatever it returns; the loop stops at the first friend member either way.
                appPlayerPrefs.TryGetBuddyData(param.friend, out data_helper);
                break;
            }
        }
        UIFriendWindow.UIPlayer plyHelper = window.GetHelper();
        if (plyHelper != null)
        {
            // The helper slot is shown only when the stored friend user id is a valid server id.
            if (!appNetworkUtil.IsValidServerId(data_helper.friend_user.id))
            {
                plyHelper.Deactivate();
            }
            else
            {
                appUICharaDataIcon icon = plyHelper.Icon;
                if (icon != null)
                {
                    appNetworkElement.DataChara leader = data_helper.friend_user.leader_user_char;
                    int charaId = leader.char_id;
                    int level = (int)leader.level;
                    icon.SetCharaParamId(charaId, true);
                    icon.SetLevel(level);
                    // The helper icon is switched to the level display and fed directly from the
                    // leader fields in the friend data.
                    icon.ChangeDispType(appUICharaDataIcon.DispType.LEVEL);
                    icon.CheckAndActivateLvMaxWithTas(
                        (int)leader.extend_hp,
                        (int)leader.extend_attack,
                        (int)leader.extend_speed
                    );
                    icon.SetLuck(leader.luck, leader.bonus_luck, leader.extend_luck);
                    if (icon.charaIcon != null) icon.charaIcon.SetName(data_helper.friend_user.name);
                }

                appNetworkElement.DataFriend dataFriend;
                bool isFriend = appPlayerPrefs.TryGetFriendData(data_helper.friend_user.id, out dataFriend);

                appUIDoubleGauge kizuna = plyHelper.Gauge;

                if (plyHelper.BtnFriendRequet != null) plyHelper.BtnFriendRequet.SetActive(!isFriend);
                if (kizuna != null)
                {
                    // The helper never shows a bond gauge, friend or not.
                    kizuna.gameObject.SetActive(false);
                }

                FriendData data = new FriendData();
                if (data != null)
                {
                    data.user_id = data_helper.friend_user.id;
                    data.name = data_helper.friend_user.name;
                    // m_BuddyData is set only when the helper slot is shown.
                    m_BuddyData = data;
                }
            }
        }
    }

    appGameResultWindowView.UIGameResultWindow.InitParams.Reward ConvReward(appNetworkElement.DataItem item)
    {
        // Returns null for invalid items, so callers skip those with a null check.
        if (!IsValidItem(item)) return null;
        UIGameResultWindow.InitParams.Reward reward = new UIGameResultWindow.InitParams.Reward();
        if (reward == null) return null;

        reward.id = item.item_id;
        reward.cnt = item.cnt;

        // The network item type picks the reward type and rarity source; for characters, buildup
        // and evolution items, rarity keeps its default when the table has no entry, and other
        // types keep the defaults for both rarity and reward type.
        switch ((appCommonParam.ItemType)item.item_type)
        {
        case appCommonParam.ItemType.CHARA:
            {
                appCharaParam.Data data = appCharaParam.GetData(item.item_id);
                if (data != null)
                {
                    reward.rarity = data.GetRarity();
                }
                reward.rewardType = UIGameResultWindow.RewardType.CHARA;
            }
            break;
        case appCommonParam.ItemType.BUILDUP:
            {
                appItemParam.BuildupData data = appItemParam.GetBuildupData(item.item_id);
                if (data != null)
                {
                    reward.rarity = data.GetRarity();
                }
                reward.rewardType = UIGameResultWindow.RewardType.ITEM;
            }
            break;
        case appCommonParam.ItemType.EVOLUTION:
            {
                appItemParam.EvolutionData data = appItemParam.GetEvolutionData(item.item_id);
                if (data != null)
                {
                    reward.rarity = data.GetRarity();
                }
                reward.rewardType = UIGameResultWindow.RewardType.ITEM;
            }
            break;
        case appCommonParam.ItemType.COIN:
            {
                reward.rarity = 0;
                reward.rewardType = UIGameResultWindow.RewardType.COIN;
            }
            break;
        default:
            break;
        }

        return reward;
    }

    int SetupContribute(List<appTeamPlayer> plys)
    {
        appGameParam.BattleInfo battleInfo = appCommon.instance.battleInfo;
        if (battleInfo != null)
        {
            // wave.0
            List<int[]> ranks = new List<int[]>();
            // scoreRates is indexed like plys and sums each player's boss-area scores; scores
            // holds the total over all players.
            long[] scoreRates = new long[plys.Count];
            long scores = 0;
            for (int i = 0; i < plys.Count; ++i)
            {
                if (plys[i] == null) continue;
                appGameParam.BattleInfo.PlayerResult playerResult = battleInfo.GetPlayerResult(plys[i].GetId());
                if (playerResult == null) continue;
                // The same local-team area list is used for every player, and awardRanks has one
                // entry per area.
                appStageSetting.AreaInfo[] areaInfos = appTeamManager.localTeam.GetAreaInfos();
                if (areaInfos == null) continue;
                appGameParam.BattleInfo.PlayerResult.AreaResult[] areas = playerResult.areas;
                int[] awardRanks = new int[areaInfos.Length];
                // Null areas get -1, boss areas add to the score sums and keep 0, and other areas
                // store the player's rank for that area.
                for (int j = 0; areas != null && j < areas.Length; ++j)
                {
                    if (areas[j] == null)
                    {
                        awardRanks[j] = -1;
                        continue;
                    }
                    if (areaInfos[j] == null)
                    {
                        awardRanks[j] = -1;
                        continue;
                    }
                    if (areaInfos[j].GetBossElement() != null)
                    {
                        scoreRates[i] += (long)areas[j].score;
                        scores += (long)areas[j].score;
                        continue;
                    }
                    awardRanks[j] = areas[j].rank;
                }
                // Rows are added only for players that passed the checks, so row order can differ
                // from plys indexes when a player is skipped.
                ranks.Add(awardRanks);
            }

            // wave.1

            // 各WAVEでの順位を算出する
            m_WaveRankList.Clear();
            // Rows are walked column by column, using the first row's length as the area count;
            // areas that are missing or have a boss are skipped.
            for (int i = 0, count = ranks != null && ranks.Count > 0 ? ranks[0].Length : 0; i < count; ++i)
            {
                appStageSetting.AreaInfo areaInfo = appTeamManager.localTeam.GetAreaInfo(i);
                if (areaInfo == null) continue;
                if (areaInfo.GetBossElement() != null) continue;
                int[] ranking = new int[ranks.Count];
                for (int j = 0; j < ranks.Count; ++j)
                {
                    ranking[j] = ranks[j][i];
                }
                List<int> rankings = new List<int>();
                rankings.AddRange(ranking);
                // Negative ranks sort as 100, which puts missing ranks after every real one.
                rankings.Sort((int a, int b) =>
                {
                    int ax = a < 0 ? 100 : a;
                    int bx = b < 0 ? 100 : b;
                    return ax.CompareTo(bx);
                });
                // Each rank becomes the 1-based position of its first match in the sorted list, so
                // ties share a place: [3, 1, -1, 1] sorts to [1, 1, 3, -1] and becomes [3, 1, 4,
                // 1].
                for (int j = 0; j < rankings.Count; ++j)
                {
                    ranking[j] = rankings.FindIndex((int o) =>
                        {
                            return o == ranking[j];
                        }) + 1;
                }

                m_WaveRankList.Add(new WaveClearInfo(i, ranking));
            }

            // wave.2
            m_BossScores = new int[scoreRates.Length];
            for (int i = 0; i < plys.Count; ++i)
            {
                // Boss totals above 10 become a floored percentage of all boss damage, and totals
                // of 10 or less become 0; scores of 600, 300 and 100 give 60, 30 and 10.
                if (scoreRates[i] > 10)
                {
                    scoreRates[i] = Mathf.FloorToInt(((float)scoreRates[i] / (float)scores) * 100.0f);
                }
                else
                {
                    scoreRates[i] = 0;
                }
                m_BossScores[i] = (int)scoreRates[i];
            }
        }

        // final
        appStageParam.QuestData quest = appCommon.instance.battleInfo.questData;
        // The returned rank comes from the local player's GetContributeRank, which also writes
        // m_ContributeMax by reference.
        return appTeamManager.localPlayer.GetContributeRank(quest, ref m_ContributeMax);
    }
}

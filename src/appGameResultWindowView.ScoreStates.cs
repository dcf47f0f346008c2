/*
 * Runs the result screen of a battle through state handlers: loading atlases and prefabs, wiring
 * the result buttons, saving the team to the quest's deck slot, then choosing a multiplayer score
 * sequence or a single score screen, and finally the reward details. Loading goes StateLoad_Begin,
 * StateLoad_Main, then StateLoad_End, and later steps rely on the earlier ones having finished.
 * The multiplayer sequence is a per-frame phase machine on m_Phase. Each phase either starts an
 * animation or gauge fill, or waits for it and for state.time before picking the next phase.
 * m_WaveBonusIndex, m_IsAnimHighSpeed and the rank and score arrays are shared across phases, and
 * a touch can switch to high speed, which halves the fixed waits.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class appGameResultWindowView : appUIWindowViewBase
{
	/// <summary>
	/// Binds the fixed result buttons to their touch events, then finds the friend request buttons
	/// under the two character icons and the helper icon. Any icon or button that is not found is
	/// skipped without error.
	/// </summary>
	private void ButtonSetup()
	{
		m_BtnContainer.BindButtonToEvent("Btn_ResultMultiScoreNext", TouchEvent.MULTI_SCORE_NEXT, null, 1f);
		m_BtnContainer.BindButtonToEvent("Btn_ResultMultiScoreDetail", TouchEvent.SHOW_SOCRE_DETAILS, null, 1f);
		m_BtnContainer.BindButtonToEvent("Btn_ScoreBg", TouchEvent.SCORE_NEXT, null, 1f);
		m_BtnContainer.BindButtonToEvent("Btn_RewardDetailNext", TouchEvent.REWARD_DETAIL_NEXT, null, 1f);
		m_BtnContainer.BindButtonToEvent("Btn_RankUpBg", TouchEvent.RANK_UP_NEXT, null, 1f);
		m_BtnContainer.BindButtonToEvent("Btn_FriendRequestNext", TouchEvent.FRIEND_NEXT, null, 1f);
		GameObject gameObject = null;
		UIButton uIButton = null;
		// Two icons are searched; (i + 1).ToString("00") builds the suffixes "01" and "02".
		for (int i = 0; i < 2; i++)
		{
			gameObject = NGUIUtil.FindChildAll(m_BtnContainer.RootObject, "FriendRequestCharaIcon" + (i + 1).ToString("00"), true);
			if (!(gameObject == null))
			{
				uIButton = NGUIUtil.FindChildComponentAll<UIButton>(gameObject, "Btn_FriendRequest", true);
				if (!(uIButton == null))
				{
					UIButtonViewMessage uIButtonViewMessage = m_BtnContainer.BindButtonToEvent(uIButton, TouchEvent.FRIEND_REQUEST);
					if (uIButtonViewMessage != null)
					{
						// Index and isBuddy are carried with FRIEND_REQUEST so the handler can
						// tell which icon was touched: 0 or 1 for the character icons, and -1 with
						// isBuddy true for the helper.
						uIButtonViewMessage.values.SetField("index", i);
						uIButtonViewMessage.values.SetField("isBuddy", false);
					}
				}
			}
		}
		gameObject = NGUIUtil.FindChildAll(m_BtnContainer.RootObject, "FriendRequestCharaIcon_Helper", true);
		if (!(gameObject == null))
		{
			uIButton = NGUIUtil.FindChildComponentAll<UIButton>(gameObject, "Btn_FriendRequest", true);
			if (!(uIButton == null))
			{
				UIButtonViewMessage uIButtonViewMessage2 = m_BtnContainer.BindButtonToEvent(uIButton, TouchEvent.FRIEND_REQUEST);
				if (uIButtonViewMessage2 != null)
				{
					uIButtonViewMessage2.values.SetField("index", -1);
					uIButtonViewMessage2.values.SetField("isBuddy", true);
				}
			}
		}
	}

	/// <summary>
	/// Stores the local player's team under the current quest's id and saves the prefs. Nothing is
	/// written when there is no quest data.
	/// </summary>
	private void SaveTeamData()
	{
		appStageParam.QuestData questData = appCommon.instance.battleInfo.questData;
		if (questData != null)
		{
			appTeamPlayer.Desc desc = appTeamManager.localPlayer.desc;
			appPlayerPrefs.deckData.ChangeDeck(questData.GetId(), desc);
			appPlayerPrefs.SavePlayer();
		}
	}

	public void SetMaintenance()
	{
		m_IsReceivedMaintenance = true;
	}

	/// <summary>
	/// Starts both atlas loads; StateLoad_Main will not request prefabs until the atlas container
	/// stops reporting busy.
	/// </summary>
	protected override void StateLoad_Begin(sysStateMachine state)
	{
		appUIAtlasContainer.instance.AtlasLoad("Atlas_Result", true);
		appUIAtlasContainer.instance.AtlasLoad("atlas_charactericondivision", true);
	}

	protected override void StateLoad_Main(sysStateMachine state)
	{
		try
		{
			switch (state.proc)
			{
			// Proc 0 polls each frame until the atlases are loaded. It then queues the window
			// prefab under GetId() and the home background under "homeBG", and moves to proc 10,
			// where the base class finishes the load.
			case 0:
				if (!appUIAtlasContainer.instance.IsBusy())
				{
					m_Requests.Add(GetId(), appAsset.loader.LoadBuiltin(true, PREFAB_NAME, null));
					m_Requests.Add("homeBG", appAsset.loader.LoadBuiltin(true, PREFAB_HOMEBG, null));
					state.proc = 10;
				}
				break;
			case 10:
				base.StateLoad_Main(state);
				break;
			}
		}
		catch (Exception ex)
		{
			appDebugMenu.LogError(ex.ToString());
		}
	}

	protected override void StateLoad_End(sysStateMachine state)
	{
		try
		{
			// Setup runs only if the window prefab request exists; otherwise the UI, buttons and
			// team save are all skipped. A throw in any step is logged, and the steps after it do
			// not run.
			sysAssetLoader.RequestInfo requestInfo = m_Requests.Get(GetId());
			if (requestInfo != null)
			{
				SetupLoadedWindowObject(requestInfo);
				UISetup();
				ButtonSetup();
				SaveTeamData();
			}
		}
		catch (Exception ex)
		{
			appDebugMenu.LogError(ex.ToString());
		}
	}

	protected override void StateMain_Begin(sysStateMachine state)
	{
		base.StateMain_Begin(state);
		bool fieldBool = appCommon.instance.valueList.GetFieldBool("multi");
		// Both the "multi" flag and at least two valid players are needed for the multiplayer
		// sequence; a multiplayer battle with one valid player shows "score".
		string name = (!fieldBool || m_ValidPlayers.Count < 2) ? "score" : "multiScore";
		state.RequestState(name);
	}

	private void StateMultiScore_Begin(sysStateMachine state)
	{
		ResetButtonSE();
		// Input is enabled at once if the window is already open, or deferred to its opened event.
		// Tween group 3 then plays, and the speed flag and phase are reset for a fresh sequence.
		NGUIWindowBase nGUIWindowBase = Window.Activate(WINDOW_KEYS[0]);
		if (nGUIWindowBase != null)
		{
			if (nGUIWindowBase.IsOpened())
			{
				OnInputEnable();
			}
			else
			{
				nGUIWindowBase.AddEvent(NGUIWindowBase.EVENT_OPENED, delegate
				{
					OnInputEnable();
				});
			}
			NGUITweenList.Group group = nGUIWindowBase.tweenList.GetGroup(3);
			if (group != null)
			{
				group.Play(true);
			}
		}
		m_IsAnimHighSpeed = false;
		SetPhase(appGameResultWindowView.Phase.MULTI_SCORE_START);
	}

	private void StateMultiScore_Main(sysStateMachine state)
	{
		try
		{
			appGameResultWindowView.UIMultiScoreWindow multiScoreWindow = m_UI.MultiScoreWindow;
			// A touch asks for a speed-up only while m_IsAnimHighSpeed is false. The window runs
			// at rate 2 when ChangeAnimationHighSpeed returns true, else at rate 1.
			if (sysInputManager.IsTouchDown() && !m_IsAnimHighSpeed)
			{
				bool speedUp = ChangeAnimationHighSpeed(multiScoreWindow.TweenList);
				float spdRate = (!speedUp) ? 1f : 2f;
				multiScoreWindow.SetSpeedRate(spdRate);
			}
			switch (m_Phase)
			{
			case Phase.MULTI_SCORE_START:
				SetPhase(Phase.MULTI_SCORE_WAVE_BONUS_TEXT_IN);
				break;
			case Phase.MULTI_SCORE_WAVE_BONUS_TEXT_IN:
			{
				appGameResultWindowView.UIMultiScoreWindow.UIRanking waveRanking2 = multiScoreWindow.WaveRanking;
				if (waveRanking2 != null)
				{
					// Defaults are used when there is no wave list or entry: wave 0 and no ranks.
					// The title shows waveIndex + 1, so waveIndex 2 replaces "<n>" with "3".
					int waveIndex = 0;
					int[] ranks = null;
					if (m_WaveRankList != null)
					{
						appGameResultWindowView.WaveClearInfo waveClearInfo = m_WaveRankList[m_WaveBonusIndex];
						if (waveClearInfo != null)
						{
							waveIndex = waveClearInfo.waveIndex;
							ranks = waveClearInfo.playerRanks;
						}
					}
					string @string = appMessageParam.GetString(appMessageParam.Category.UI, "GameResult", "MultiScore", "waveCount");
					@string = @string.Replace("<n>", (waveIndex + 1).ToString());
					waveRanking2.SetTitle(@string);
					waveRanking2.SetRanking(ranks);
					waveRanking2.In();
				}
				SetPhase(Phase.MULTI_SCORE_WAVE_BONUS_TEXT_WAIT);
				break;
			}
			case Phase.MULTI_SCORE_WAVE_BONUS_TEXT_WAIT:
			{
				appGameResultWindowView.UIMultiScoreWindow.UIRanking waveRanking = multiScoreWindow.WaveRanking;
				if (waveRanking != null)
				{
					// The open sound plays once per ranking, guarded by isPlayedOpenSE, after 0.2
					// seconds. It needs a valid wave index and the player's own slot.
					if (!waveRanking.isPlayedOpenSE && state.time > 0.2f && m_WaveRankList != null && m_WaveBonusIndex < m_WaveRankList.Count)
					{
						int[] ranks = (m_WaveRankList[m_WaveBonusIndex] == null) ? null : m_WaveRankList[m_WaveBonusIndex].playerRanks;
						// ranks is null when this wave's entry is null, and the open sound is
						// then skipped.
						if (ranks != null && m_OwnIndex < ranks.Length)
						{
							int ownRank = ranks[m_OwnIndex];
							// Ranks here are 1-based: rank 1 plays "resultWindows01", and any rank
							// above 1 plays "resultWindows23".
							string name = (ownRank > 1) ? "resultWindows23" : "resultWindows01";
							appSoundManager.instance.PlaySE(name, 1f);
							waveRanking.isPlayedOpenSE = true;
						}
					}
					if (waveRanking.IsInEnd())
					{
						// Once the ranking has finished coming in, it stays for 1 second, or 0.5
						// at high speed, before going out.
						float waitTime = 1f;
						if (m_IsAnimHighSpeed)
						{
							waitTime /= 2f;
						}
						if (state.time > waitTime)
						{
							waveRanking.Out();
							SetPhase(Phase.MULTI_SCORE_WAVE_BONUS_TEXT_OUT);
						}
					}
				}
				else
				{
					// Without a ranking widget, the text is skipped and the flow goes straight to
					// the out phase.
					SetPhase(Phase.MULTI_SCORE_WAVE_BONUS_TEXT_OUT);
				}
				break;
			}
			case Phase.MULTI_SCORE_WAVE_BONUS_TEXT_OUT:
			{
				appGameResultWindowView.UIMultiScoreWindow.UIRanking waveRanking3 = multiScoreWindow.WaveRanking;
				if (waveRanking3 == null || waveRanking3.IsOutEnd())
				{
					SetPhase(Phase.MULTI_SCORE_WAVE_BONUS_BEGIN);
				}
				break;
			}
			case Phase.MULTI_SCORE_WAVE_BONUS_BEGIN:
				// Adds this wave's bonus to each active player's gauge. Ranks are read by position
				// in the filtered active array. Ranks 1 to 3 use the wave_first, wave_second and
				// wave_third constants, and any other rank adds 0. A player with no battle result
				// is skipped, but only when battleInfo exists.
				if (m_WaveBonusIndex < m_WaveRankList.Count)
				{
					appGameResultWindowView.UIMultiScoreWindow.UIPlayer[] players = multiScoreWindow.Players;
					players = Array.FindAll(players, (appGameResultWindowView.UIMultiScoreWindow.UIPlayer o) => o.IsActive);
					for (int i = 0; players != null && i < players.Length; i++)
					{
						appGameParam.BattleInfo battleInfo = appCommon.instance.battleInfo;
						if (battleInfo != null)
						{
							appGameParam.BattleInfo.PlayerResult playerResult = battleInfo.GetPlayerResult(players[i].PlayerId);
							if (playerResult == null)
							{
								continue;
							}
						}
						appGameResultWindowView.WaveClearInfo waveClearInfo2 = (m_WaveBonusIndex >= m_WaveRankList.Count) ? null : m_WaveRankList[m_WaveBonusIndex];
						int[] waveRanks = (waveClearInfo2 == null) ? null : waveClearInfo2.playerRanks;
						if (waveRanks != null && i < waveRanks.Length)
						{
							int rank = waveRanks[i];
							int rate = 0;
							appCommonParam.Category category = appCommonParam.Category.GAME;
							switch (rank)
							{
							case 1:
								rate = appCommonParam.GetConstInt(category, "wave_first");
								break;
							case 2:
								rate = appCommonParam.GetConstInt(category, "wave_second");
								break;
							case 3:
								rate = appCommonParam.GetConstInt(category, "wave_third");
								break;
							}
							players[i].StartAddExtend(rate, m_ContributeMax);
						}
					}
					// The index advances once per wave, which is what lets the wait phase loop
					// back to the next wave's text.
					m_WaveBonusIndex++;
				}
				// The gauge sound starts even when no wave was left. It is stopped once
				// IsExtendEnd reports the fill has finished.
				SetPhase(Phase.MULTI_SCORE_WAVE_BONUS_EXTEND);
				appSoundManager.instance.PlaySE("resultGauge", 1f, true);
				break;
			case Phase.MULTI_SCORE_WAVE_BONUS_EXTEND:
				if (multiScoreWindow.IsExtendEnd())
				{
					appSoundManager.instance.StopSE("resultGauge");
					SetPhase(Phase.MULTI_SCORE_WAVE_BONUS_WAIT);
				}
				break;
			case Phase.MULTI_SCORE_WAVE_BONUS_WAIT:
			{
				float waitTime = 1.5f;
				if (m_IsAnimHighSpeed)
				{
					waitTime = 0.75f;
				}
				if (state.time > waitTime)
				{
					// After 1.5 seconds (0.75 at high speed), the flow moves on to the
					// contribution ranking if every wave has been shown, or to the next wave's
					// text otherwise.
					if (m_WaveBonusIndex >= m_WaveRankList.Count)
					{
						SetPhase(Phase.MULTI_SCORE_CONTRIBUTE_TEXT_IN);
					}
					else
					{
						SetPhase(Phase.MULTI_SCORE_WAVE_BONUS_TEXT_IN);
					}
				}
				break;
			}
			case Phase.MULTI_SCORE_CONTRIBUTE_TEXT_IN:
			{
				appGameResultWindowView.UIMultiScoreWindow.UIRanking contribute2 = multiScoreWindow.Contribute;
				if (contribute2 != null)
				{
					contribute2.SetRanking(GetRankingFromContribute(m_StaringPlayers, m_BossScores));
					contribute2.In();
					if (m_BossScores != null && m_OwnIndex < m_BossScores.Length)
					{
						List<int> sortedScores = new List<int>();
						sortedScores.AddRange(m_BossScores);
						// The scores are sorted in descending order, so ownPlacing is the player's
						// 0-based placing. When scores are tied, FindIndex returns the first
						// match, which gives tied players the better placing. For example, scores
						// {500, 800, 800} with own score 800 give index 0.
						sortedScores.Sort((int a, int b) => b - a);
						int ownPlacing = sortedScores.FindIndex((int o) => o == m_BossScores[m_OwnIndex]);
						// ownPlacing is 0-based here, unlike the wave ranks, so first and second
						// place (0 and 1) play "resultWindows01". Third place or lower plays
						// "resultWindows23".
						string name2 = (ownPlacing > 1) ? "resultWindows23" : "resultWindows01";
						appSoundManager.instance.PlaySE(name2, 1f);
					}
				}
				SetPhase(Phase.MULTI_SCORE_CONTRIBUTE_TEXT_WAIT);
				break;
			}
			case Phase.MULTI_SCORE_CONTRIBUTE_TEXT_WAIT:
			{
				appGameResultWindowView.UIMultiScoreWindow.UIRanking contribute = multiScoreWindow.Contribute;
				if (contribute == null || contribute.IsInEnd())
				{
					float waitTime = 1f;
					if (m_IsAnimHighSpeed)
					{
						waitTime = 0.5f;
					}
					if (state.time > waitTime)
					{
						if (contribute != null) contribute.Out();
						SetPhase(Phase.MULTI_SCORE_CONTRIBUTE_TEXT_OUT);
					}
				}
				break;
			}
			case Phase.MULTI_SCORE_CONTRIBUTE_TEXT_OUT:
			{
				appGameResultWindowView.UIMultiScoreWindow.UIRanking contribute3 = multiScoreWindow.Contribute;
				if (contribute3 == null || contribute3.IsOutEnd())
				{
					appGameResultWindowView.UIMultiScoreWindow.UIPlayer[] players2 = multiScoreWindow.Players;
					// Every player slot, active or not, gets the boss score at its own index.
					// m_BossScores therefore needs at least as many entries as Players. A shorter
					// array throws, which is logged below, and the phase does not advance.
					for (int j = 0; j < players2.Length; j++)
					{
						players2[j].StartAddExtend(m_BossScores[j], m_ContributeMax);
					}
					multiScoreWindow.StartContribute();
					SetPhase(Phase.MULTI_SCORE_CONTRIBUTE);
					appSoundManager.instance.PlaySE("resultGauge", 1f, true);
				}
				break;
			}
			case Phase.MULTI_SCORE_CONTRIBUTE:
				if (multiScoreWindow.IsExtendEnd())
				{
					appSoundManager.instance.StopSE("resultGauge");
					SetPhase(Phase.MULTI_SCORE_CONTRIBUTE_WAIT);
				}
				break;
			case Phase.MULTI_SCORE_CONTRIBUTE_WAIT:
			{
				float waitTime = 1.5f;
				if (m_IsAnimHighSpeed)
				{
					waitTime /= 2f;
				}
				if (state.time > waitTime)
				{
					bool noDeathFound = false;
					appGameParam.BattleInfo battleInfo2 = appCommon.instance.battleInfo;
					if (battleInfo2 != null)
					{
						for (int k = 0; k < m_ValidPlayers.Count; k++)
						{
							appGameParam.BattleInfo.PlayerResult playerResult2 = battleInfo2.GetPlayerResult(m_ValidPlayers[k].GetId());
							if (playerResult2 != null)
							{
								// noDeathFound takes the value of the latest player who has a result, and
								// the loop breaks on the first player with no deaths. The no-death
								// panel is therefore shown if at least one valid player never
								// died.
								noDeathFound = (playerResult2.dead <= 0);
							}
							if (noDeathFound)
							{
								break;
							}
						}
					}
					// Players who never died get a bonus panel first; otherwise the flow goes
					// straight to the last attack.
					if (noDeathFound)
					{
						SetPhase(Phase.MULTI_SCORE_NO_DEATH_TEXT_IN);
					}
					else
					{
						SetPhase(Phase.MULTI_SCORE_LAST_ATTACK_TEXT_IN);
					}
				}
				break;
			}
			case Phase.MULTI_SCORE_NO_DEATH_TEXT_IN:
			{
				appGameResultWindowView.UIMultiScoreWindow.UINoDeath noDeath2 = multiScoreWindow.NoDeath;
				if (noDeath2 != null)
				{
					noDeath2.In();
					appSoundManager.instance.PlaySE("resultWindows01", 1f);
				}
				SetPhase(Phase.MULTI_SCORE_NO_DEATH_TEXT_WAIT);
				break;
			}
			case Phase.MULTI_SCORE_NO_DEATH_TEXT_WAIT:
			{
				appGameResultWindowView.UIMultiScoreWindow.UINoDeath noDeath = multiScoreWindow.NoDeath;
				if (noDeath == null || noDeath.IsInEnd())
				{
					float waitTime = 1f;
					if (m_IsAnimHighSpeed)
					{
						waitTime = 0.5f;
					}
					if (state.time > waitTime)
					{
						if (noDeath != null) noDeath.Out();
						SetPhase(Phase.MULTI_SCORE_NO_DEATH_TEXT_OUT);
					}
				}
				break;
			}
			case Phase.MULTI_SCORE_NO_DEATH_TEXT_OUT:
			{
				appGameResultWindowView.UIMultiScoreWindow.UINoDeath noDeath3 = multiScoreWindow.NoDeath;
				if (noDeath3 == null || noDeath3.IsOutEnd())
				{
					SetPhase(Phase.MULTI_SCORE_NO_DEATH);
				}
				break;
			}
			// Runs for a single frame. Each active player with a battle result and zero deaths
			// gets the quest's no-death bonus; a missing result counts as having died.
			case Phase.MULTI_SCORE_NO_DEATH:
			{
				appGameResultWindowView.UIMultiScoreWindow.UIPlayer[] players3 = multiScoreWindow.Players;
				players3 = Array.FindAll(players3, (appGameResultWindowView.UIMultiScoreWindow.UIPlayer o) => o.IsActive);
				appGameParam.BattleInfo battleInfo3 = appCommon.instance.battleInfo;
				if (battleInfo3 != null)
				{
					for (int l = 0; players3 != null && l < players3.Length; l++)
					{
						appGameParam.BattleInfo.PlayerResult playerResult3 = battleInfo3.GetPlayerResult(players3[l].PlayerId);
						bool died = playerResult3 == null || playerResult3.dead > 0;
						if (!died)
						{
							appStageParam.QuestData questData = appCommon.instance.battleInfo.questData;
							if (questData != null)
							{
								int noDeathBonus = questData.GetNoDeathBonus();
								players3[l].StartAddExtend(noDeathBonus, m_ContributeMax);
							}
						}
					}
				}
				SetPhase(Phase.MULTI_SCORE_NO_DEATH_WAIT);
				break;
			}
			case Phase.MULTI_SCORE_NO_DEATH_WAIT:
			{
				float waitTime = 1.5f;
				if (m_IsAnimHighSpeed)
				{
					waitTime /= 2f;
				}
				if (state.time > waitTime)
				{
					SetPhase(Phase.MULTI_SCORE_LAST_ATTACK_TEXT_IN);
				}
				break;
			}
			case Phase.MULTI_SCORE_LAST_ATTACK_TEXT_IN:
			{
				appGameResultWindowView.UIMultiScoreWindow.UILastAttack lastAttack2 = multiScoreWindow.LastAttack;
				if (lastAttack2 != null)
				{
					lastAttack2.In();
					bool isOwnLastAttack = false;
					appGameResultWindowView.UIMultiScoreWindow.UIPlayer[] players4 = multiScoreWindow.Players;
					// Every player is checked, so the last slot whose id matches m_LastAttacker is
					// the one shown. If no slot matches, isOwnLastAttack stays false and
					// "resultWindows23" plays.
					for (int m = 0; players4 != null && m < players4.Length; m++)
					{
						if (players4[m].PlayerId == m_LastAttacker)
						{
							multiScoreWindow.LastAttack.SetPlayer(m);
							isOwnLastAttack = (m_OwnIndex == m);
						}
					}
					string name3 = isOwnLastAttack ? "resultWindows01" : "resultWindows23";
					appSoundManager.instance.PlaySE(name3, 1f);
				}
				SetPhase(Phase.MULTI_SCORE_LAST_ATTACK_TEXT_WAIT);
				break;
			}
			case Phase.MULTI_SCORE_LAST_ATTACK_TEXT_WAIT:
			{
				appGameResultWindowView.UIMultiScoreWindow.UILastAttack lastAttack = multiScoreWindow.LastAttack;
				if (lastAttack == null || lastAttack.IsInEnd())
				{
					float waitTime = 1f;
					if (m_IsAnimHighSpeed)
					{
						waitTime /= 2f;
					}
					if (state.time > waitTime)
					{
						if (lastAttack != null) lastAttack.Out();
						SetPhase(Phase.MULTI_SCORE_LAST_ATTACK_TEXT_OUT);
					}
				}
				break;
			}
			case Phase.MULTI_SCORE_LAST_ATTACK_TEXT_OUT:
			{
				appGameResultWindowView.UIMultiScoreWindow.UILastAttack lastAttack3 = multiScoreWindow.LastAttack;
				if (lastAttack3 == null || lastAttack3.IsOutEnd())
				{
					appGameResultWindowView.UIMultiScoreWindow.UIPlayer[] players5 = multiScoreWindow.Players;
					for (int n = 0; players5 != null && n < players5.Length; n++)
					{
						// The last_attack constant is added to each player slot matching the last
						// attacker's id.
						if (players5[n].PlayerId == m_LastAttacker)
						{
							players5[n].StartAddExtend(appCommonParam.GetConstInt(appCommonParam.Category.GAME, "last_attack"), m_ContributeMax);
						}
					}
					SetPhase(Phase.MULTI_SCORE_LAST_ATTACK);
					appSoundManager.instance.PlaySE("resultGauge", 1f, true);
				}
				break;
			}
			case Phase.MULTI_SCORE_LAST_ATTACK:
				if (multiScoreWindow.IsExtendEnd())
				{
					appSoundManager.instance.StopSE("resultGauge");
					SetPhase(Phase.MULTI_SCORE_LAST_ATTACK_WAIT);
				}
				break;
			case Phase.MULTI_SCORE_LAST_ATTACK_WAIT:
			{
				float waitTime = 1.5f;
				if (m_IsAnimHighSpeed)
				{
					waitTime /= 2f;
				}
				if (state.time > waitTime)
				{
					int ownRank;
					// FixRank reports the player's own rank through ownRank, and DispScoreText
					// receives both m_OwnRank and that value. The jingle below depends only on
					// m_OwnRank: 1 plays "Jingle_result01", and any other value plays
					// "Jingle_result23".
					multiScoreWindow.FixRank(m_OwnIndex, m_ValidPlayers.Count, RANK_BONUS, out ownRank);
					multiScoreWindow.DispRank();
					multiScoreWindow.DispScoreText(m_OwnRank, ownRank);
					multiScoreWindow.SetupDetails(m_ValidPlayers, m_StaringPlayers, m_WaveRankList, GetRankingFromContribute(m_StaringPlayers, m_BossScores), m_LastAttacker);
					string name4 = (m_OwnRank != 1) ? "Jingle_result23" : "Jingle_result01";
					appSoundManager.instance.PlaySE(name4, 1f);
					SetPhase(Phase.MULTI_SCORE_END);
				}
				break;
			}
			case Phase.MULTI_SCORE_END:
				multiScoreWindow.AppearButtons();
				// Setting the interval to 0 makes the first firework fire as soon as state.time
				// exceeds 0.
				m_FireWorksIntv = 0f;
				SetPhase(Phase.MULTI_SCORE_END_WAIT);
				break;
			case Phase.MULTI_SCORE_END_WAIT:
				// Fireworks repeat only while the player's own rank is 1. The pivot object is
				// looked up once and then cached.
				if (m_OwnRank == 1 && state.time > m_FireWorksIntv)
				{
					if (m_FireWorksPivots == null)
					{
						m_FireWorksPivots = NGUIUtil.FindChildAll(m_BtnContainer.RootObject, "FireWorksPivots", true);
					}
					if (m_FireWorksPivots != null)
					{
						// The int overload of Random.Range excludes its maximum, so the index
						// covers every child from 0 to childCount - 1.
						int index = UnityEngine.Random.Range(0, m_FireWorksPivots.transform.childCount);
						Transform child = m_FireWorksPivots.transform.GetChild(index);
						if (child != null)
						{
							appUiEffectFactory.Create("UI_result_firework", child.transform, true, false);
							appSoundManager.instance.PlaySE("resultFireworks", 1f);
							// The int overload gives 1 or 2 seconds to the next firework, and
							// state.time is reset so that wait counts from now.
							m_FireWorksIntv = UnityEngine.Random.Range(1, 3);
							state.time = 0f;
						}
					}
				}
				break;
			}
		}
		catch (Exception ex)
		{
			appDebugMenu.LogError(ex.ToString());
		}
	}

	private void StateMultiScore_End(sysStateMachine state)
	{
		// Input that was enabled on entry is turned off when the multi-score state is left.
		OnInputDisable();
	}

	private void StateScore_Begin(sysStateMachine state)
	{
		ResetButtonSE();
		// Opens the single score window the same way as the multiplayer one. The background button
		// is disabled so the screen cannot be skipped until StateScore_Main re-enables it.
		NGUIWindowBase nGUIWindowBase = Window.Activate(WINDOW_KEYS[1]);
		if (nGUIWindowBase != null)
		{
			if (nGUIWindowBase.IsOpened())
			{
				OnInputEnable();
			}
			else
			{
				nGUIWindowBase.AddEvent(NGUIWindowBase.EVENT_OPENED, delegate
				{
					OnInputEnable();
				});
			}
			NGUITweenList.Group group = nGUIWindowBase.tweenList.GetGroup(3);
			if (group != null)
			{
				group.Play(true);
			}
		}
		UIButton searchButton = m_BtnContainer.GetSearchButton("Btn_ScoreBg");
		if (null != searchButton)
		{
			searchButton.isEnabled = false;
		}
		m_IsAnimHighSpeed = false;
		SetPhase(appGameResultWindowView.Phase.SCORE_START);
	}

	private void StateScore_Main(sysStateMachine state)
	{
		switch (m_Phase)
		{
		case Phase.SCORE_START:
			SetPhase(Phase.SCORE_END);
			break;
		case Phase.SCORE_END:
			// The background button is re-enabled after 1 second. SCORE_END_WAIT has no case here,
			// so the state then idles until the button's event moves it on.
			if (state.time >= 1f)
			{
				UIButton searchButton = m_BtnContainer.GetSearchButton("Btn_ScoreBg");
				if (null != searchButton)
				{
					searchButton.isEnabled = true;
				}
				SetPhase(Phase.SCORE_END_WAIT);
			}
			break;
		}
	}

	private void StateScore_End(sysStateMachine state)
	{
		OnInputDisable();
		// The home background is switched only when m_IsUserHomeBG is set; a failure is logged and
		// does not stop leaving the state.
		if (m_IsUserHomeBG)
		{
			try
			{
				ChangeBGHome();
			}
			catch (Exception ex)
			{
				appDebugMenu.LogError(ex.ToString());
			}
		}
	}

	private void StateRewardDetail_Begin(sysStateMachine state)
	{
		ResetButtonSE();
		NGUIWindowBase nGUIWindowBase = Window.Activate(WINDOW_KEYS[2]);
		if (nGUIWindowBase != null)
		{
			if (nGUIWindowBase.IsOpened())
			{
				OnInputEnable();
			}
			else
			{
				nGUIWindowBase.AddEvent(NGUIWindowBase.EVENT_OPENED, delegate
				{
					OnInputEnable();
				});
			}
			NGUITweenList.Group group = nGUIWindowBase.tweenList.GetGroup(3);
			if (group != null)
			{
				group.Play(true);
			}
		}
		UIButton searchButton = m_BtnContainer.GetSearchButton("Btn_RewardDetailNext");
		if (null != searchButton)
		{
			searchButton.isEnabled = false;
		}
		m_IsAnimHighSpeed = false;
		SetPhase(appGameResultWindowView.Phase.REWARD_DETAILS_START);
		// A new record is possible only in single play with a stored best time above 0. Times are
		// compared in floored hundredths: a best of 61.234 (6123) against a previous 61.239 (6123)
		// gives a gain of 0 and no record, while a previous 62.0 (6200) gives 77 and a record.
		if (m_UI != null && m_UI.RewardDetailWindow != null)
		{
			float bestTime = appPlayerPrefs.bestClearTime;
			bool isNewRecord = false;
			if (bestTime > 0f)
			{
				appGameParam.BattleInfo battleInfo = appCommon.instance.battleInfo;
				if (battleInfo != null && !battleInfo.isMultiPlay)
				{
					float prevBestTime = appPlayerPrefs.bestClearTimePrev;
					int bestHundredths = Mathf.FloorToInt(bestTime * 100f);
					int prevHundredths = Mathf.FloorToInt(prevBestTime * 100f);
					int gain = prevHundredths - bestHundredths;
					isNewRecord = (gain > 0);
				}
			}
			m_UI.RewardDetailWindow.SetupNewRecord(isNewRecord);
			m_UI.RewardDetailWindow.BeginDirection();
		}
		// Runs even when the UI is missing. Because the check above needs a time above 0, the
		// record cannot show again until a new best time is stored.
		appPlayerPrefs.bestClearTime = -1f;
	}
}

/*
 * Holds the nested view helpers and the event handlers for the game result screen.
 * UIGameResultWindow finds each sub-window under one root object by child name, then passes
 * per-frame Update and Release on to the sub-windows it owns. UIMultiScoreWindow builds up to
 * three player panels, ranks them by points and drives its tween groups. UICrystal wraps one
 * crystal sprite with its tweens and rarity. The handlers run the friend apply, establish and
 * accept network calls: each one shows a loading indicator and disables input before the request,
 * restores both in its callbacks, and moves the state machine to "friend" or "end". The utility
 * methods toggle tween speed, rank contribution points, limit button sounds with a shared cooldown
 * timer and switch to the home background.
 */
using System;
using System.Collections.Generic;

public partial class appGameResultWindowView : appUIWindowViewBase
{
	#region Class-------------------------------------------------------
	/// <summary>
	/// Wraps one crystal object. Its child sprite named Sprite shows the rarity, and its tween
	/// groups are looked up by number. If the root passed in is null, every field stays null and
	/// rarity stays 1; each member then does nothing or returns a default.
	/// </summary>
	private class UICrystal
	{
		private UnityEngine.GameObject root;
		private UISprite sprite;
		private NGUITweenList tweens;

		private int rarity = 1;

		public UICrystal(UnityEngine.GameObject in_root, int in_rarity)
		{
			if(in_root == null)
			{
				return;
			}
			
			root = in_root;
			rarity = in_rarity;

			// スプライト
			sprite = NGUIUtil.FindChildComponentAll<UISprite>(root, "Sprite");

			// Tween
			tweens = new NGUITweenList();
			tweens.Initialize(root);

			if(sprite != null)
			{
				TweenScale t = sprite.GetComponent<TweenScale>();
				if(t != null)
				{
					// The crystal-open sound is tied to the end of the sprite's scale tween, so it
					// follows the open animation rather than the call that starts it.
					EventDelegate cb = new EventDelegate(() => {appSoundManager.instance.PlaySE("crystalOpen");});
					t.SetOnFinished(cb);

				}
			}
			
			// レアリティ
			SetRarity(rarity);
		}

		public UnityEngine.GameObject Root
		{
			get{return root;}
		}

		public int Rarity
		{
			get{return rarity;}
		}

		public UnityEngine.Vector3 Position
		{
			// Works in world position, not local. With no root the getter returns the origin and
			// the setter is ignored.
			get{return root != null ? root.transform.position : UnityEngine.Vector3.zero;}
			set{if(root != null){root.transform.position = value;}}
		}

		public void Activate()
		{
			if(root != null)
			{
				root.SetActive(true);
			}
		}

		public void Deactivate()
		{
			if(root != null)
			{
				root.SetActive(false);
			}
		}

		/// <summary>
		/// Plays every tween in the given group when both the list and the group exist; an unknown
		/// group number is ignored.
		/// </summary>
		public void PlayTween(int tweenGroup)
		{
			if(tweens != null)
			{
				NGUITweenList.Group g = tweens.GetGroup(tweenGroup);
				if(g != null)
				{
					g.Play(true);
				}
			}
		}

		/// <summary>
		/// Jumps each tween in the group to its end state by sampling at factor 1, then disables
		/// it. The object shows its finished pose without waiting for the animation.
		/// </summary>
		public void EndTween(int tweenGroup)
		{
			if(tweens != null)
			{
				NGUITweenList.Group g = tweens.GetGroup(tweenGroup);
				if(g != null)
				{
					UITweener[] ts = g.tweens;
					for(int i = 0; i < ts.Length; ++i)
					{
						ts[i].Sample(1.0f, true);
						ts[i].enabled = false;
					}
				}
			}
		}

		/// <summary>
		/// The sprite name is derived from the rarity through appUIUtil. The field is updated even
		/// when there is no sprite, so Rarity still reports the requested value.
		/// </summary>
		public void SetRarity(int in_rarity)
		{
			if(sprite != null)
			{
				sprite.spriteName = appUIUtil.GetCrystalSpriteName(in_rarity);
			}

			rarity = in_rarity;
		}

		public float GetFilledRate()
		{
			// With no sprite this returns 0, which reads the same as an empty fill.
			return sprite != null ? sprite.fillAmount : 0.0f;
		}

		/// <summary>
		/// Returns true only while the group exists and reports itself enabled. A missing list or
		/// group reads as not playing.
		/// </summary>
		public bool IsPlayingTween(int tweenGroup)
		{
			if (tweens == null)
			{
				return false;
			}

			NGUITweenList.Group _group = tweens.GetGroup(tweenGroup);
			if (_group != null)
			{
				return _group.IsEnable();
			}

			return false;
		}


	}

	// リザルトウィンドウ
	private class UIGameResultWindow
	{
		/// <summary>
		/// Tween group number for the opened state of the result window.
		/// </summary>
		public const int TWEEN_OPENED = 3;

		/// <summary>
		/// Input for the result window. Its arrays default to empty rather than null, so readers
		/// can loop over them without a null check.
		/// </summary>
		public class InitParams
		{
			/// <summary>
			/// One reward entry. value starts at -1 and cnt at 1 until they are filled in.
			/// </summary>
			public class Reward
			{
				public int id;
				public appGameResultWindowView.UIGameResultWindow.RewardType rewardType;
				public int value = -1;
				public int cnt = 1;
				public int rarity;
				public appGameResultWindowView.DropType dropType;
			}

			public class EvolutionItem
			{
				public int id;
				public int num;
			}

			public Reward		normal;
			public Reward		noContinue;
			public Reward		speedClear;
			public int			exp;
			public int			gold;
			public string		mission		= string.Empty;
			public float		clearTime	= 0.0f;
			public float		speedClearTime	= 0.0f;
			public appTeamPlayer[]		players		= new appTeamPlayer[0];
			public Reward[]		rewards		= new Reward[0];
			public EvolutionItem[]	evolutions	= new EvolutionItem[0];
			public appNetworkElement.DataShineResultObject shineResult = new appNetworkElement.DataShineResultObject();
		};

		public enum RewardType
		{
			INIT = 0,
			CHARA,
			ITEM,
			COIN
		}
		
		// マルチスコア
		private UIMultiScoreWindow			m_MultiScore;

		// スコア
		private UIScoreWindow				m_Score;
		
		// ガチャ結果ウィンドウ（引くボタン）
		private UIRewardShineWindow         m_RewardShine;
		
		// ガチャ結果ウィンドウ（アイテムやキャラのサムネイル＆進化素材）
		private UIRewardDetailWindow		m_RewardDetail;
		
		// ランクアップウィンドウ
		private UIRankupWindow				m_Rankup;
		
		// フレンド申請ウィンドウ
		private UIFriendWindow				m_Friend;
		
		/// <summary>
		/// A sub-window is built only if its child object is found under root; a missing child
		/// leaves that field null. Update, Release and anyone reading the getters must allow for
		/// null. The reward detail window receives the mission, exp and gold right after
		/// construction.
		/// </summary>
		public UIGameResultWindow(UnityEngine.GameObject root, InitParams param)
		{
			UnityEngine.GameObject obj = null;

			// マルチ用スコアウィンドウ
			obj = NGUIUtil.FindChildAll(root, "ResultMultiScore");
			if(obj != null)
			{
				m_MultiScore = new UIMultiScoreWindow(obj, param.players);
			}

			// スコアウィンドウ
			obj = NGUIUtil.FindChildAll(root, "ResultScore");
			if(obj != null)
			{
				m_Score = new UIScoreWindow(obj, param);
			}
			
			// 引くウィンドウ
			obj = NGUIUtil.FindChildAll(root, "ResultRewardShine");
			if(obj != null)
			{
				m_RewardShine = new UIRewardShineWindow(obj);
			}
			
			// 果アイテムやキャラのサムネイル＆進化素材
			obj = NGUIUtil.FindChildAll(root, "ResultRewardDetail");
			if(obj != null)
			{
				m_RewardDetail = new appGameResultWindowView.UIRewardDetailWindow(obj, param);
			}
			
			// ランクアップウィンドウ
			obj = NGUIUtil.FindChildAll(root, "ResultRankUp");
			if(obj != null)
			{
				m_Rankup = new UIRankupWindow(obj);
			}
			
			// フレンド申請ウィンドウ
			obj = NGUIUtil.FindChildAll(root, "FriendRequest");
			if(obj != null)
			{
				m_Friend = new UIFriendWindow(obj);
			}

			//途中に表示するミッションテキストをセットする
			if (m_RewardDetail != null)
			{
				m_RewardDetail.SetMission(param.mission);
				m_RewardDetail.SetExp(param.exp);
				m_RewardDetail.SetGold(param.gold);
			}

		}

		public UIMultiScoreWindow MultiScoreWindow
		{
			get{return m_MultiScore;}
		}

		public UIScoreWindow ScoreWindow
		{
			get{return m_Score;}
		}

		public UIRewardShineWindow RewardShineWindow
		{
			get{return m_RewardShine;}
		}
		
		public UIRewardDetailWindow RewardDetailWindow
		{
			get{return m_RewardDetail;}
		}
		
		public UIRankupWindow RankupWindow
		{
			get{return m_Rankup;}
		}
		
		public UIFriendWindow FriendWindow
		{
			get{return m_Friend;}
		}

		/// <summary>
		/// Only the reward detail window receives the high-speed flag; the multi-score, shine and
		/// friend windows update without it.
		/// </summary>
		public void Update(bool isAnimHighSpeed)
		{
			if(m_MultiScore != null)
			{
				m_MultiScore.Update();
			}

			if(m_RewardShine != null)
			{
				m_RewardShine.Update();
			}
			
			if(m_RewardDetail != null)
			{
				m_RewardDetail.Update(isAnimHighSpeed);
			}
			
			if(m_Friend != null)
			{
				m_Friend.Update();
			}
		}
		
		/// <summary>
		/// Releases the multi-score, reward detail and friend windows; the score, shine and rank-up
		/// windows get no Release call here.
		/// </summary>
		public void Release()
		{
			if(m_MultiScore != null)
			{
				m_MultiScore.Release();
			}
			
			if(m_RewardDetail != null)
			{
				m_RewardDetail.Release();
			}
			
			if(m_Friend != null)
			{
				m_Friend.Release();
			}
		}
	}

	// リザルト・マルチスコアウィンドウ -----------------------
	private partial class UIMultiScoreWindow
	{
		/// <summary>
		/// Tween group numbers inside this window's own tween list. They are separate from the
		/// numbers used by other lists.
		/// </summary>
		private const int TWEEN_SLIDE_IN	= 11;
		private const int TWEEN_SLIDE_OUT	= 12;
		private const int TWEEN_SCORE_TEXT_OPEN				= 13;
		private const int TWEEN_CRYSTAL_APPEAR				= 14;
		private const int TWEEN_MULTI_SCORE_BUTTONS_APPEAR	= 15;
		private const int TWEEN_OPEN_DETAILS	= 16; // 詳細表示がある場合のみ
		private const int TWEEN_CLOSE_DETAILS	= 17; // 詳細表示がある場合のみ
		
		// プレイヤー情報はここで作る
		private appGameResultWindowView.UIMultiScoreWindow.UIPlayer[] m_Players = new appGameResultWindowView.UIMultiScoreWindow.UIPlayer[0];
		
		private UnityEngine.GameObject							m_Root;
		private appGameResultWindowView.UIMultiScoreWindow.UIRanking				m_Contribute;
		private appGameResultWindowView.UIMultiScoreWindow.UIRanking				m_Wave;
		private appGameResultWindowView.UIMultiScoreWindow.UINoDeath				m_NoDeath;
		private appGameResultWindowView.UIMultiScoreWindow.UILastAttack			m_LastAttack;

		private UILabel								m_MsgLabel;
		private bool								m_IsDetailsOpen;
		private NGUITweenList						m_Tweens;

		/// <summary>
		/// Builds the window from the layout under root and the team players. Player01 to Player03
		/// are matched to players by position. A slot with no player is hidden, and a slot object
		/// that is not found is skipped, so m_Players follows the order of players only while all
		/// slots exist. The cut-in panels are created, the score text is hidden, the grids are
		/// repositioned, and the window starts with details hidden.
		/// </summary>
		public UIMultiScoreWindow(UnityEngine.GameObject root, appTeamPlayer[] players)
		{
			m_Root = root;

			// TweenList
			m_Tweens = new NGUITweenList();
			m_Tweens.Initialize(root);

			// プレイヤー情報を作る
			List<appGameResultWindowView.UIMultiScoreWindow.UIPlayer> listPlayers = new List<appGameResultWindowView.UIMultiScoreWindow.UIPlayer>();

			// NGUIに配置した Player01 ～ 03 を探す
			UnityEngine.GameObject playerRoot = null;
			// The layout has three fixed player slots; entries in players beyond the third get no
			// panel.
			for(int i = 0; i < 3; ++i)
			{
				// Slot names use two digits, so i=0 looks for Player01.
				playerRoot = NGUIUtil.FindChildAll(root, "Player" + (i+1).ToString("00"));
				if(playerRoot != null)
				{
					if(i < players.Length)
					{
						listPlayers.Add(new appGameResultWindowView.UIMultiScoreWindow.UIPlayer(playerRoot, players[i]));
					}
					else
					{
						playerRoot.SetActive(false);
					}
				}
			}
			m_Players = listPlayers.ToArray();
			
			// 各種表示
			// 討伐貢献度
			playerRoot = NGUIUtil.FindChildAll(root, "ResultCutInBossDamage");
			if(playerRoot != null)
			{
				m_Contribute = new appGameResultWindowView.UIMultiScoreWindow.UIRanking(playerRoot);
				m_Contribute.InStandby();
			}

			// WAVEボーナス
			playerRoot = NGUIUtil.FindChildAll(root, "ResultCutInWAVE1");
			if(playerRoot != null)
			{
				m_Wave = new appGameResultWindowView.UIMultiScoreWindow.UIRanking(playerRoot);
				if(m_Wave != null)
				{
					UILabel label = NGUIUtil.FindChildComponentAll<UILabel>(playerRoot, "WAVELabel");
					m_Wave.SetTitleLabel(label);
				}
			}
			
			// 犠牲者なし
			playerRoot = NGUIUtil.FindChildAll(root, "ResultCutInNoDeath");
			if(playerRoot != null)
			{
				m_NoDeath = new appGameResultWindowView.UIMultiScoreWindow.UINoDeath(playerRoot);
				m_NoDeath.InStandby();
			}
			
			// ボス討伐
			playerRoot = NGUIUtil.FindChildAll(root, "ResultCutInBossFinished");
			if(playerRoot != null)
			{
				m_LastAttack = new appGameResultWindowView.UIMultiScoreWindow.UILastAttack(playerRoot);
				m_LastAttack.InStandby();
			}

			// 獲得メッセージ
			playerRoot = NGUIUtil.FindChildAll(root, "ScoreText");
			if(playerRoot != null)
			{
				// Zero scale keeps the message invisible until DispScoreText plays
				// TWEEN_SCORE_TEXT_OPEN.
				playerRoot.transform.localScale = UnityEngine.Vector3.zero;
				m_MsgLabel = NGUIUtil.FindChildComponentAll<UILabel>(playerRoot, "Label");
			}

			// Passing true includes inactive children, so grids under the slots hidden above are
			// laid out too.
			UIGrid[] ui_grids = root.GetComponentsInChildren<UIGrid>(true);
			for(int i = 0; ui_grids != null && i < ui_grids.Length; ++i)
			{
				ui_grids[i].Reposition();
			}

			// 詳細非表示モードで開始
			StandbyDetails();
		}
		
		public appGameResultWindowView.UIMultiScoreWindow.UIPlayer[] Players
		{
			get{return m_Players;}
		}

		public appGameResultWindowView.UIMultiScoreWindow.UIRanking Contribute
		{
			get{return m_Contribute;}
		}

		public appGameResultWindowView.UIMultiScoreWindow.UIRanking WaveRanking
		{
			get{return m_Wave;}
		}

		public appGameResultWindowView.UIMultiScoreWindow.UINoDeath NoDeath
		{
			get{return m_NoDeath;}
		}

		public appGameResultWindowView.UIMultiScoreWindow.UILastAttack LastAttack
		{
			get{return m_LastAttack;}
		}

		public bool IsDetailsOpen
		{
			get{return m_IsDetailsOpen;}
		}

		public NGUITweenList TweenList
		{
			get{return m_Tweens;}
		}

		public void Update()
		{
			for(int i = 0; m_Players != null && i < m_Players.Length; ++i)
			{
				m_Players[i].Update();
			}
		}
		
		public void Release()
		{
			for(int i = 0; m_Players != null && i < m_Players.Length; ++i)
			{
				m_Players[i].Release();
			}
		}

		// 指定したプレイヤーIDのスコアに応じて、ランクを設定する
		public int FixRank(int index, int validPlayerNum, int[] rankBonusData, out int bonusNum)
		{
			// Ranks every player panel by its floored Point and stores a rank and bonus on each
			// one. It then returns the rank of the panel at index and puts that panel's bonus in
			// bonusNum. With no panels it returns rank 1 and bonus 0. index must be a valid panel
			// index.
			bonusNum = 0;
			if(m_Players == null || m_Players.Length <= 0)
			{
				return 1;
			}

			// 1位 から同率を考慮してソートしていく
			List<int> contributeValues = new List<int>();
			for(int i = 0; i < m_Players.Length; ++i)
			{
				contributeValues.Add(UnityEngine.Mathf.FloorToInt(m_Players[i].Point));
			}
			// The comparer returns a positive value when val2 is larger, which sorts the list in
			// descending order with the highest points first.
			contributeValues.Sort(
				(int val1, int val2) =>
				{
					return ((val2-val1) * 10);
				} );

			// 実際に値を流し込んで、ランクを確定させる
			for(int i = 0; i < m_Players.Length; ++i)
			{
				appGameResultWindowView.UIMultiScoreWindow.UIPlayer ply = m_Players[i];
				// FindIndex returns the first position that holds this player's floored points, so
				// tied players share the better rank. Example: points 500, 300, 300 are already in
				// sorted order and give zero-based ranks 0, 1, 1.
				int rank = contributeValues.FindIndex ( (int o) => {
					return (o == UnityEngine.Mathf.FloorToInt((float)ply.Point)) ;
				} );
				
				// 指標よりも順位が下回る場合は、下限値設定(プレイ人数-1)
				if (rank > (validPlayerNum - 1) )
				{ 
					// A rank past the last valid place is clamped to validPlayerNum-1. For
					// example, with 2 valid players a zero-based rank of 2 becomes 1.
					rank = validPlayerNum - 1;
				}
				//テーブルに格納された順位に応じたボーナスポイントを取得する
				int numRev = validPlayerNum - rank - 1;
				// The bonus table is indexed from last place upward. With 3 valid players, first
				// place (rank 0) gives numRev 2 and reads rankBonusData[2], and last place (rank
				// 2) reads rankBonusData[0]. An index outside the table gives a bonus of 0.
				int bonusPoint = numRev >= 0 && numRev < rankBonusData.Length ? rankBonusData[numRev] : 0;
				ply.SetRank(rank+1, bonusPoint); // 1位が表示0からスタートなので調整
				ply.Bonus = bonusPoint;
			}

			// The rank and bonus are read back from the requested panel only after every panel has
			// been updated.
			bonusNum = m_Players[index].Bonus;
			return m_Players[index].Rank;
		}

		public void DispRank()
		{
			for(int i = 0; m_Players != null && i < m_Players.Length; ++i)
			{
				m_Players[i].DispRank();
			}
		}

		/// <summary>
		/// Fills the localized contribution message by replacing the &lt;rank&gt; and &lt;num&gt;
		/// placeholders, then plays the score text open tween. The tween plays even when no label
		/// was found.
		/// </summary>
		public void DispScoreText(int rank, int crystalNum)
		{
			if(m_MsgLabel != null)
			{
                string msgBase = appMessageParam.GetString(appMessageParam.Category.UI, "GameResult", "MultiScore", "contributeMsg");
				string msg = msgBase.Replace("<rank>", rank.ToString()).Replace("<num>", crystalNum.ToString());
				
				m_MsgLabel.text = msg;
			}

			// 獲得表示
			NGUITweenList.Group group = m_Tweens.GetGroup(appGameResultWindowView.UIMultiScoreWindow.TWEEN_SCORE_TEXT_OPEN);
			if(group != null)
			{
				group.Play(true);
			}
		}

		// クリスタルキャリング開始
		public void StartContribute()
		{
			for(int i = 0; m_Players != null && i < m_Players.Length; ++i)
			{
				m_Players[i].StartContribute();
			}
		}

		// ボタン群出現
		public void AppearButtons()
		{
			// Plays the buttons-appear group only if the layout defines it.
			NGUITweenList.Group group = m_Tweens.GetGroup(appGameResultWindowView.UIMultiScoreWindow.TWEEN_MULTI_SCORE_BUTTONS_APPEAR);
			if(group != null)
			{
				group.Play(true);
			}
		}
	}
	#endregion //Class

	#region Member-----------------------------------------------------
	// フレンド申請
	private class FriendData
	{
		/// <summary>
		/// Server user id and display name of one friend-request candidate; name defaults to empty.
		/// </summary>
		public long user_id;
		public string name = string.Empty;
	}
	#endregion //Member

	// フェイズ処理 ----------------------
	private void SetPhase(Phase phase)
	{
		// Changing phase also resets the state timer to zero, so timed logic in the new phase
		// counts from the moment of the switch.
		m_Phase = phase;
		m_State.time = 0.0f;
	}

	#region UIOperation
	/// <summary>
	/// Handles the next button on the rank-up screen. If a window was deactivated, the move to the
	/// friend or end state waits for that window's closed event; otherwise it happens at once. The
	/// sender button is disabled so a second press cannot request the state again. Returns false in
	/// every case.
	/// </summary>
	private bool OnRankUpNext(sysEventController.Message msg)
	{
		// ランクアップなしへ
		PlayButtonSE("btnNext");
		
		// ランクアップ
		NGUIWindowBase win = DisactivateWindow();
		if(win != null)
		{
			win.AddEvent(NGUIWindowBase.EVENT_CLOSED, new NGUIWindowBase.EventMethod(this.OnRankUpNextOnCloseWindow));
		}
		else
		{
			if(IsChangePhaseFriend()){ m_State.RequestState("friend"); }
			else{ m_State.RequestState("end"); }
		}
		
		UnityEngine.GameObject button = msg.valueList.GetFieldGameObject("sender");
		UIButton ngui_button = button != null ? button.GetComponent<UIButton>() : null;
		if(ngui_button != null)
		{
			ngui_button.isEnabled = false;
		}
		return false;
	}
	
	/// <summary>
	/// Runs once the deactivated rank-up window has closed and makes the same friend-or-end choice
	/// as the immediate path.
	/// </summary>
	private void OnRankUpNextOnCloseWindow(NGUIWindowBase.EventDesc desc)
	{
		if(IsChangePhaseFriend()){ m_State.RequestState("friend"); }
		else{ m_State.RequestState("end"); }
	}
	
	/// <summary>
	/// Skips the friend requests and requests the end state. The sender button is disabled against
	/// repeat presses.
	/// </summary>
	private bool OnFriendNext(sysEventController.Message msg)
	{
		// フレンド申請なしへ
		PlayButtonSE("btnNext");
		m_State.RequestState("end");
		
		UnityEngine.GameObject button = msg.valueList.GetFieldGameObject("sender");
		UIButton ngui_button = button != null ? button.GetComponent<UIButton>() : null;
		if(ngui_button != null)
		{
			ngui_button.isEnabled = false;
		}
		return false;
	}

	/// <summary>
	/// Variant of the skip with no button to disable, used by the first-friend flow.
	/// </summary>
	private void OnFirstFriendNext()
	{
		// フレンド申請なしへ
		PlayButtonSE("btnNext");
		m_State.RequestState("end");
	}

	/// <summary>
	/// Sends a friend apply request for either the buddy or the candidate at index. The index is
	/// checked against m_FriendDatas only for non-buddy requests, because the buddy is taken from
	/// m_BuddyData instead. The target id is saved in m_ApplyTargetFriendId for OnApplyError and
	/// OnReceivedAccept. Input stays disabled until OnApplySuccess or OnApplyError enables it
	/// again.
	/// </summary>
	private bool OnFriendRequest(sysEventController.Message msg)
	{
		bool isBuddy = msg.valueList.GetFieldBool("isBuddy");
		int index = msg.valueList.GetFieldInt("index");
		
		// 相方はindexが−1で渡ってくる
		if(!isBuddy)
		{
			if(index < 0 || index >= m_FriendDatas.Count)
			{
				// エラーなので戻る
				return false;
			}
		}

		// フレンド申請
		PlayButtonSE("btnNext");
		
		// ボタンを無効化する
		UnityEngine.GameObject button = msg.valueList.GetFieldGameObject("sender");
		if(button != null)
		{
			UIButton ngui_button = button.GetComponent<UIButton>();
			if(ngui_button != null)
			{
				if(ngui_button.isEnabled)
				{
					ngui_button.isEnabled = false;
				}
			}
		}
        // A null entry ends the handler after the button has already been disabled, and no request
        // is sent.
        FriendData attach = isBuddy ? m_BuddyData : m_FriendDatas[index];
        if (attach == null)
        {
            return false;
        }

		appNetElm_FriendApply.Request param = new appNetElm_FriendApply.Request();
		param.target_user_id = attach.user_id;
		m_ApplyTargetFriendId = param.target_user_id;
		
		appNetElm_FriendApply elm = new appNetElm_FriendApply(param);
		if(elm != null)
		{
			// OnErrBegin only removes the loading indicator; input is enabled again in OnError, so
			// both handlers must stay wired.
			elm.OnSuccess = OnApplySuccess;
			elm.OnErrBegin = OnApplyErrorBegin;
			elm.OnError = OnApplyError;
			
			// リクエストセット
			appNetwork.instance.RequestAdd(elm);
			
			// ローディング
			if(NGUILoading.HasInstance() == false)
			{
				NGUILoading.Create("connecting", true);
			}
			
			// ゲーム画面では明示的に無操作開始と終了を呼ぶ
			this.OnInputDisable();
		}
		
		// イベント消化だけして何もしない
		return false;
	}

	/// <summary>
	/// Shows the request-sent window whatever the response contains, then removes the loading
	/// indicator and enables input again.
	/// </summary>
	private void OnApplySuccess(appNetworkElement elm)
	{
		// 無条件で申請受付ウィンドウ表示
		appCommonWindowView win = new appCommonWindowView("friendRequest", appCommonWindowView.WindowType.SINGLE, false);
		if(win != null)
		{
			appMessageParam.MessageSet windowParam = appMessageParam.GetMessageSet(appMessageParam.Category.UI, "GameResult", "FriendRequest");
			if(windowParam != null)
			{
				{
					win.SetTitle(windowParam.GetString("successTitle"));
				}
				{
					win.SetMessage(windowParam.GetString("successMsg"));
				}
			}
			
			appMessageParam.MessageSet commonParam = appLocalMessageParam.GetMessageSet(appLocalMessageParam.Category.COMMON, "System", "base");
			if(commonParam != null)
			{
				win.SetButtonLabel(commonParam.GetString("ok"), 0);
			}
			
			// 登録
			viewController.Push(win.GetId(), win);
		}
		
		// ローディング終了
		if(NGUILoading.HasInstance())
		{
			NGUILoading.Destroy();
		}
		
		// 入力を開始(無限入力禁止防止。無限入力禁止だと通信がきちんと終わらないので・・・。)
		{
			this.OnInputEnable();
		}
	}
	private void OnApplyErrorBegin()
	{
		if(NGUILoading.HasInstance())
		{
			NGUILoading.Destroy();
		}
	}

	/// <summary>
	/// When the server reports FRIEND_ALREADY_RECEIVED, a yes/no window offers to accept that
	/// request, and yes calls OnReceivedAccept. Any other error shows nothing here. Input is
	/// enabled again in every case.
	/// </summary>
	private void OnApplyError(appNetworkElement elm)
	{
		if(elm != null)
		{
			appNetworkElement.ResponseCommon response = elm.GetResponse<appNetworkElement.ResponseCommon>();
			if(response != null && response.resultStatus == appNetwork.ResultStatus.FRIEND_ALREADY_RECEIVED)
			{
				appCommonWindowView win = new appCommonWindowView("friendRequest", appCommonWindowView.WindowType.DOUBLE, false);
				if(win != null)
				{
					appMessageParam.MessageSet windowParam = appMessageParam.GetMessageSet(appMessageParam.Category.UI, "Friend", "Search");
					if(windowParam != null)
					{
						win.SetTitle(windowParam.GetString("isApplyTitle"));

						string msg = windowParam.GetString("isApplyMsg");
						// The <n> placeholder is filled only when the target id is found in
						// m_FriendDatas; otherwise the message keeps the placeholder.
						FriendData friend = m_FriendDatas.Find ( (FriendData o) => {
							return (o.user_id == m_ApplyTargetFriendId);
						} );
						if (friend != null) {
							msg = msg.Replace( "<n>", friend.name);
						}

						win.SetMessage(msg);
					}
					
					appMessageParam.MessageSet commonParam = appLocalMessageParam.GetMessageSet(appLocalMessageParam.Category.COMMON, "System", "base");
					if(commonParam != null)
					{
						win.SetButtonLabel(commonParam.GetString("yes"), 0);
						win.SetButtonLabel(commonParam.GetString("no"), 1);
					}
					
					win.SetOnDoubleLeft(OnReceivedAccept);

					// 登録
					viewController.Push(win.GetId(), win);
				}
			}
		}
		
		// 入力を開始(無限入力禁止防止。無限入力禁止だと通信がきちんと終わらないので・・・。)
		{
			this.OnInputEnable();
		}
	}

	// フレンド申請
	private void OnFirstFriendRequest()
	{
		// Establishes the friendship directly with the stored invite player instead of sending an
		// apply request. The id is saved in m_ApplyTargetFriendId for the error path and for
		// OnReceivedAccept.
		PlayButtonSE("btnNext");
		
		appNetElm_FriendEstablish.Request param = new appNetElm_FriendEstablish.Request();
		param.friend_id = appPlayerPrefs.invitePlayerData.id;
		m_ApplyTargetFriendId = param.friend_id;
		
		appNetElm_FriendEstablish elm = new appNetElm_FriendEstablish(param);
		if(elm != null)
		{
			elm.OnSuccess = this.OnEstablishSuccessFirstFriend;
			elm.OnErrBegin = this.OnEstablishErrorBeginFirstFriend;
			elm.OnError = this.OnEstablishErrorEndFirstFriend;

			// リクエストセット
			appNetwork.instance.RequestAdd(elm);
			
			// ローディング
			if(NGUILoading.HasInstance() == false)
			{
				NGUILoading.Create("connecting", true);
			}

			// ゲーム画面では明示的に無操作開始と終了を呼ぶ
			this.OnInputDisable();
		}
	}
	
	private void OnEstablishSuccessFirstFriend(appNetworkElement elm)
	{
		// On success, stores the returned friend list as buddy data and the received request list
		// in player prefs. It then shows the request-sent window, whose OK button sends
		// FRIEND_NEXT to move on.
		appNetElm_FriendEstablish.Response result = elm.GetResponse<appNetElm_FriendEstablish.Response>();
		if(result != null)
		{
			{
				appPlayerPrefs.SetBuddyFriend(result.friend_list);
				
				appPlayerPrefs.receivedFriendDatas = result.receiverd_friend_request_list;
			}
		}
		
		{
			appCommonWindowView win = new appCommonWindowView("friendRequest", appCommonWindowView.WindowType.SINGLE, false);
			if(win != null)
			{
				appMessageParam.MessageSet windowParam = appMessageParam.GetMessageSet(appMessageParam.Category.UI, "GameResult", "FriendRequest");
				if(windowParam != null)
				{
					{
						win.SetTitle(windowParam.GetString("successTitle"));
					}
					{
						win.SetMessage(windowParam.GetString("successMsg"));
					}
				}
				
				appMessageParam.MessageSet commonParam = appLocalMessageParam.GetMessageSet(appLocalMessageParam.Category.COMMON, "System", "base");
				if(commonParam != null)
				{
					win.SetButtonLabel(commonParam.GetString("ok"), 0);
				}
				
				System.Action cb = () => { touchEvent.Send(TouchEvent.FRIEND_NEXT); };
				win.SetOnSingle(cb);
				
				// 登録
				viewController.Push(win.GetId(), win);
			}
		}

		// ローディング終了
		if(NGUILoading.HasInstance())
		{
			NGUILoading.Destroy();
		}

		// 入力を開始(無限入力禁止防止。無限入力禁止だと通信がきちんと終わらないので・・・。)
		{
			this.OnInputEnable();
		}
	}

	private void OnEstablishErrorBeginFirstFriend()
	{
		// ローディングを消す
		if(NGUILoading.HasInstance())
		{
			NGUILoading.Destroy();
		}
	}
	
	private void OnEstablishErrorEndFirstFriend(appNetworkElement elm)
	{
		// Only a FRIEND_ALREADY_RECEIVED error shows a window, and it names the invite player when
		// that player's id is valid. The window's OK button calls OnReceivedAccept, and the end
		// state is not requested here. Any other error, or a window that could not be created,
		// goes straight to the end state after input is enabled again.
		bool isSkipState = false;
		if(elm != null)
		{
			appNetworkElement.ResponseCommon response = elm.GetResponse<appNetworkElement.ResponseCommon>();
			if(response != null && response.resultStatus == appNetwork.ResultStatus.FRIEND_ALREADY_RECEIVED)
			{
				appCommonWindowView win = new appCommonWindowView("friendRequest", appCommonWindowView.WindowType.SINGLE, false);
				if(win != null)
				{
					appMessageParam.MessageSet windowParam = appMessageParam.GetMessageSet(appMessageParam.Category.UI, "Friend", "Search");
					if(windowParam != null)
					{
						win.SetTitle(windowParam.GetString("isApplyTitle"));

						string msg = windowParam.GetString("isApplyMsg");
						if (appNetworkUtil.IsValidServerId(appPlayerPrefs.invitePlayerData.id)) {
							msg = msg.Replace( "<n>", appPlayerPrefs.invitePlayerData.name);
						}

						win.SetMessage(msg);
					}
					
					appMessageParam.MessageSet commonParam = appLocalMessageParam.GetMessageSet(appLocalMessageParam.Category.COMMON, "System", "base");
					if(commonParam != null)
					{
						win.SetButtonLabel(commonParam.GetString("ok"), 0);
					}
					
					win.SetOnSingle(OnReceivedAccept);
					
					// 登録
					viewController.Push(win.GetId(), win);
					
					isSkipState = true;
				}
			}
		}

		// 入力を開始(無限入力禁止防止。無限入力禁止だと通信がきちんと終わらないので・・・。)
		{
			this.OnInputEnable();
		}

		// ステート遷移
		if(isSkipState == false)
		{
			state.RequestState("end");
		}
	}

	private void OnReceivedAccept()
	{
		// Sends a friend accept request. On success it updates the buddy and received-request
		// data, removes the loading indicator and enables input. On error-begin it removes the
		// loading indicator, and on error it enables input. No state change is requested from
		// here.
		appNetElm_FriendAccept.Request param = new appNetElm_FriendAccept.Request();
		// This accepts the request from the user last targeted by OnFriendRequest, or on the
		// first-friend path the invite player set by OnFirstFriendRequest.
		param.friend_id = m_ApplyTargetFriendId;
		
		appNetElm_FriendAccept elm = new appNetElm_FriendAccept(param);
		if(elm != null)
		{
			elm.OnSuccess = delegate(appNetworkElement e){
				appNetElm_FriendAccept.Response result = e.GetResponse<appNetElm_FriendAccept.Response>();
				if(result != null)
				{
					appPlayerPrefs.SetBuddyFriend(result.friend_list);
					
					appPlayerPrefs.receivedFriendDatas = result.receiverd_friend_request_list;
				}
				
				// ローディングを消す
				if(NGUILoading.HasInstance())
				{
					NGUILoading.Destroy();
				}
				
				// 入力を開始(無限入力禁止防止。無限入力禁止だと通信がきちんと終わらないので・・・。)
				{
					this.OnInputEnable();
				}
			};
			elm.OnErrBegin = delegate(){
				if(NGUILoading.HasInstance())
				{
					NGUILoading.Destroy();
				}
			};

			elm.OnError = delegate(appNetworkElement e){
				// 入力を開始(無限入力禁止防止。無限入力禁止だと通信がきちんと終わらないので・・・。)
				{
					this.OnInputEnable();
				}
			};
			
			// リクエストセット
			appNetwork.instance.RequestAdd(elm);
			
			// ローディング
			if(NGUILoading.HasInstance() == false)
			{
				NGUILoading.Create("connecting", true);
			}

			// ゲーム画面では明示的に無操作開始と終了を呼ぶ
			this.OnInputDisable();
		}
	}

	private bool ChangeAnimationHighSpeed(NGUITweenList tweenList)
	{
		// Toggles the high-speed flag and rescales the duration and delay of every Once-style
		// tween in the list, leaving looping and ping-pong tweens alone. A null or empty list
		// leaves the flag unchanged. Returns the flag as it stands after the call.
		if(tweenList == null)
		{
			return m_IsAnimHighSpeed;
		}

		UITweener[] tweens = tweenList.GetTweens();
		if(tweens == null || tweens.Length <= 0)
		{
			return m_IsAnimHighSpeed;
		}

		// 切り替え
		m_IsAnimHighSpeed = (m_IsAnimHighSpeed == false);

		// アニメ高速化の倍率
		const float ANIMATION_HIGH_SPEED = 0.5f;
		const float ANIMATION_NORMAL	 = 2.0f;
		// High speed halves the values and normal speed doubles them back, so a 1.0 s tween
		// becomes 0.5 s and then 1.0 s again.
		float speedRatio = (m_IsAnimHighSpeed)? ANIMATION_HIGH_SPEED : ANIMATION_NORMAL;

		// アニメ再生
		if(tweens != null && tweens.Length > 0)
		{
			for(int i = 0; i < tweens.Length; ++i)
			{
				// 一回再生のものだけを対象にする
				UITweener tween = tweens[i];
				if(tween.style != UITweener.Style.Once)
				{
					continue;
				}

				// 速度調整
				tween.duration *= speedRatio;
				tween.delay *= speedRatio;
			}
		}

		return m_IsAnimHighSpeed;
	}
	#endregion //UIOperation

	#region Util
	// ゲーム背景をホーム背景に変更する
	private void ChangeBGHome()
	{
		// Prepares the home background over the finished game. It sets the main camera's dolly
		// zoom from the screen scale ratio, hides the game scene's children and the game main
		// view, and instantiates the loaded homeBG asset into m_HomeBG.
		if(UnityEngine.Camera.main != null)
		{
			CameraPerspectiveEditor cpe = UnityEngine.Camera.main.GetComponent<CameraPerspectiveEditor>();
			if(cpe != null)
			{
				// The zoom is one tenth of how far the scale ratio exceeds 1, clamped at 0: a
				// ratio of 1.2 gives 0.02, and 0.9 gives 0.
				float scl = (UIScreenSizeAdjust.sclRatio - 1.0f)*0.1f;
				if(scl < 0)
				{
					scl = 0.0f;
				}
				cpe.dollyZoom = scl;
			}

		}

		{
			appGameScene scene = sysSceneManager.instance.current as appGameScene;
			if(scene != null)
			{
				scene.SetActiveOnChildren(false);
			}
		}
		
		{
			sysViewLayer layer = viewController.GetLayer("gameMain");
			if(layer != null)
			{
				appGameMainView main = layer.GetView("gameMain") as appGameMainView;
				if(main != null)
				{
					main.SetActive(false);
				}
			}
		}
		
		{
			sysAssetLoader.RequestInfo info = m_Requests.Get("homeBG");
			if(info != null && info.unityObject != null)
			{
				// Nothing is created when the homeBG request is absent or its object is not
				// loaded.
				m_HomeBG = UnityEngine.Object.Instantiate(info.unityObject) as UnityEngine.GameObject;
			}
		}
	}

	// 圧縮貢献度データから貢献度ランクを計算して、貢献度ランクを返す
	private int[] GetRankingFromContribute(List<appTeamPlayer> plys, int[] contributePoints)
	{
		// プレイヤーを取得して、戦績が無い=離脱扱いはリストから消す
		List<int> newCPs = new List<int>();
		// Returns 1-based contribution ranks, in player order, for the players that have a result
		// in the current battle info. Players without a result are dropped, so the array can be
		// shorter than contributePoints. plys must have at least as many entries as
		// contributePoints.
		for(int i = 0; i < contributePoints.Length; ++i)
		{
			appGameParam.BattleInfo bi = appCommon.instance.battleInfo;
			if(bi == null)
			{
				continue;
			}

			appGameParam.BattleInfo.PlayerResult result = bi.GetPlayerResult(plys[i].GetId());
			if(result == null)
			{
				continue;
			}

			newCPs.Add(contributePoints[i]);
		}
		// The filtered list is copied into contributePoints before newCPs is sorted, so
		// contributePoints keeps player order while newCPs becomes the ranking.
		contributePoints = newCPs.ToArray();

		// 貢献度をソートして、トップから並べていく
		newCPs.Sort(
			(int val1, int val2) => {
				return val2.CompareTo(val1);
			} );

		// 貢献度の数値から自分の貢献度ランクを計算
		List<int> crankList = new List<int>();
		for(int i = 0; i < contributePoints.Length; ++i)
		{
			// FindIndex gives the first match, so equal points share a rank. Example: points 300,
			// 500, 300 sort to 500, 300, 300 and produce ranks 2, 1, 2.
			int crank = newCPs.FindIndex ( (int o) => {
				return (o == contributePoints[i]);
			} );

			if(crank >= 0 && crank < plys.Count)
			{
				crankList.Add(crank+1); // 1オリジン
			}
		}

		return crankList.ToArray();
	}
	
	// 何かしらのボタンを押したときのSE再生 かぶらないようにSE用の全域タイマーを使う
	private void PlayButtonSE(string seName)
	{
		PlayButtonSE(seName, false);
	}

	// 何かしらのボタンを押したときのSE再生 強制再生オプション付き
	private void PlayButtonSE(string seName, bool isForce)
	{
		// Forced playback skips the cooldown check but still restarts the timer.
		if(isForce || CanPlayButtonSE())
		{
			appSoundManager.instance.PlaySE(seName);
			ResetButtonSE();
		}
	}

	// ボタンSE用の全域タイマーを動かす
	private void UpdateTimeButtonSE()
	{
		// Counts the cooldown down by the frame delta and clamps it at zero. This must run every
		// frame for a blocked sound to become playable again.
		m_ButtonSEWaitTime -= sysTimerManager.DeltaTime;
		if(m_ButtonSEWaitTime < 0.0f)
		{
			m_ButtonSEWaitTime = 0.0f;
		}
	}

	// ボタンSE用の全域タイマーからSEを再生できるか確認 再生出来るようになったらtrueを返す
	private bool CanPlayButtonSE()
	{
		if(m_ButtonSEWaitTime <= 0.0f)
		{
			return true;
		}
		return false;
	}
	
	// ボタンSE用の全域タイマーをリセット
	private void ResetButtonSE()
	{
		// Sets a 0.5 second cooldown. After one press plays its sound, presses within the next 0.5
		// s of counted time stay silent unless forced.
		m_ButtonSEWaitTime = 0.5f;
	}

	// シーンプッシュ
	private void PushSceneHome()
	{
		sysSceneManager.instance.current.PushScene("home", true, 4);
	}
	
	private void PushSceneTitle()
	{
		sysSceneManager.instance.current.PushScene("title", true, 4);
	}

	// ウェーブクリア情報
	private class WaveClearInfo
	{
		/// <summary>
		/// Pairs a wave index with the per-player ranks for that wave.
		/// </summary>
		public int waveIndex;
		public int[] playerRanks = new int[0];
		public WaveClearInfo(int index, int[] ranks)
		{
			waveIndex = index;
			playerRanks = ranks;
		}
	}

	// 入手アイテム判定
	private bool IsValidItem(appNetworkElement.DataItem item)
	{
		bool isValid = false;

		// Chara, buildup, evolution and quest ticket items count only with a valid server id.
		// Money, coin and friend points need no id. Every other type is rejected.
		appCommonParam.ItemType itemType = (appCommonParam.ItemType)item.item_type;
		switch(itemType)
		{
		case appCommonParam.ItemType.CHARA:
		case appCommonParam.ItemType.BUILDUP:
		case appCommonParam.ItemType.EVOLUTION:
		case appCommonParam.ItemType.QUEST_TICKET:
			isValid = appNetworkUtil.IsValidServerId(item.item_id);
			break;
		case appCommonParam.ItemType.MONEY:
		case appCommonParam.ItemType.COIN:
		case appCommonParam.ItemType.FRIEND_POINT:
			isValid = true;
			break;
		default:
			isValid = false;
			break;
		}

		return isValid;
	}
	#endregion //Util
}

/*
 * Builds and drives the result screen's score UI by binding NGUI objects found by name under a
 * given root and then changing their sprites, labels, active flags and tweens. UIScoreWindow sets
 * up the crystal sections. UIMultiScoreWindow fills the reward-details panel from per-wave ranks,
 * contribution ranks and battle results, opens and closes that panel, and polls its UIPlayer rows,
 * whose state machines grow a bar graph and a three-digit counter each Update. UIRanking,
 * UINoDeath and UILastAttack share one pattern: tween group 11 is the "In" animation and group 12
 * the "Out" animation. Callers call InStandby, then In, then poll IsInEnd, and afterwards Out and
 * IsOutEnd.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// リザルト表示
/// </summary>
public partial class appGameResultWindowView : appUIWindowViewBase
{
	partial class UIScoreWindow
	{
		private const int TWEEN_CHALLENGE_IN = 41;
		private const int TWEEN_CHALLENGE_START = 42;
		private const int TWEEN_CHALLENGE_RESULT = 43;

		/// <summary>
		/// Each of the Normal, NoContinue and Speed sections is optional: when the object is not
		/// found, its crystal and root fields stay null. A crystal's rarity is set only when the
		/// matching entry in param is non-null.
		/// </summary>
		public UIScoreWindow( GameObject root, appGameResultWindowView.UIGameResultWindow.InitParams param )
		{
			GameObject obj;

			obj = NGUIUtil.FindChildAll( root, "Normal", true );
			if( obj != null )
			{
				m_CrystalNormal = new appGameResultWindowView.UICrystal( NGUIUtil.FindChildAll( obj, "Crystal", true ), 0 );
				if( m_CrystalNormal != null && param.normal != null )
				{
					m_CrystalNormal.SetRarity( param.normal.rarity );
				}
				m_NormalRoot = obj;
			}

			obj = NGUIUtil.FindChildAll( root, "NoContinue", true );
			if( obj != null )
			{
				m_CrystalNoContinue = new appGameResultWindowView.UICrystal( NGUIUtil.FindChildAll( obj, "Crystal", true ), 0 );
				if( m_CrystalNoContinue != null && param.noContinue != null )
				{
					m_CrystalNoContinue.SetRarity( param.noContinue.rarity );
				}
				m_NoContinueRoot = obj;
			}

			obj = NGUIUtil.FindChildAll( root, "Speed", true );
			if( obj != null )
			{
				m_CrystalSpeed = new appGameResultWindowView.UICrystal( NGUIUtil.FindChildAll( obj, "Crystal", true ), 0 );
				if( m_CrystalSpeed != null && param.speedClear != null )
				{
					m_CrystalSpeed.SetRarity( param.speedClear.rarity );
				}
				m_SpeedClearRoot = obj;
			}

			// The Normal crystal is always left as it is, but the no-continue and speed crystals
			// are hidden when param has no data for them, so only earned bonuses are shown.
			if( m_CrystalNoContinue != null ) { m_CrystalNoContinue.Root.SetActive( param.noContinue != null ); }
			if( m_CrystalSpeed != null ) { m_CrystalSpeed.Root.SetActive( param.speedClear != null ); }

			m_ChallengeRoot = NGUIUtil.FindChildAll( root, "CrystalChallenge", true );
			if( m_ChallengeRoot != null )
			{
				// The challenge tween list is created only when the CrystalChallenge object
				// exists, so m_ChallengeTween can be null.
				m_ChallengeTween = new NGUITweenList();
				m_ChallengeTween.Initialize( m_ChallengeRoot );

				m_BtnChallenge = NGUIUtil.FindChildComponentAll<UIButton>( m_ChallengeRoot, "Btn_StartShine", true );
			}
		}

		public appGameResultWindowView.UICrystal	NormalCrystal		{ get { return m_CrystalNormal; } }	// 通常クリスタル
		public appGameResultWindowView.UICrystal	NoContinueCrystal	{ get { return m_CrystalNoContinue; } }		// 無傷クリスタル
		public appGameResultWindowView.UICrystal	SpeedCrystal		{ get { return m_CrystalSpeed; } }			// スピードクリスタル（ボーナス）

		public GameObject							NormalRoot			{ get { return m_NormalRoot; } }		// 通常クリスタルのロード
		public GameObject							NoContinueRoot		{ get { return m_NoContinueRoot; } }	// コンティニューしてないクリスタルのロード

		// member:

		private appGameResultWindowView.UICrystal		m_CrystalNormal;		// 通常クリスタル
		private appGameResultWindowView.UICrystal		m_CrystalNoContinue;	// 無傷クリスタル
		private appGameResultWindowView.UICrystal		m_CrystalSpeed;			// スピードクリスタル（ボーナス）

		private GameObject						m_NormalRoot;		// 通常クリスタルのロード
		private GameObject						m_NoContinueRoot;	// コンティニューしてないクリスタルのロード
		private GameObject						m_SpeedClearRoot;	// スピードクリアしてないクリスタルのロード
		private GameObject						m_ChallengeRoot;
		private NGUITweenList					m_ChallengeTween;
		private UIButton						m_BtnChallenge;
	}

	partial class UIMultiScoreWindow
	{
		/// <summary>
		/// Returns early without touching anything if the window root or the RewardDetails child is
		/// missing. Index i of startingPlys and validPlys is matched to the on-screen slots
		/// Player01 to Player03, so only the first three entries are shown. The method ends by
		/// repositioning every grid, which applies all the activation and sibling changes made
		/// above.
		/// </summary>
		public void SetupDetails(appTeamPlayer[] validPlys, appTeamPlayer[] startingPlys, WaveClearInfo[] waveRanks, int[] contributeRanks, int lastAttacker)
		{
			if( m_Root == null )
			{
				return;
			}

			GameObject detailsRoot = NGUIUtil.FindChildAll( m_Root, "RewardDetails", true );
			if( detailsRoot == null )
			{
				return;
			}

			appGameParam.BattleInfo battle = appCommon.instance.battleInfo;

			// ログ生成

			int NUM_WAVE = waveRanks.Length;

			GameObject obj;

			// The single WAVELabel1 template is duplicated for the waves, and each copy is renamed
			// with a two-digit number, for example the second becomes WAVELabel02. Its text is the
			// localized waveCount string with "<n>" replaced by the one-based wave index:
			// waveIndex 0 becomes "1".
			obj = NGUIUtil.FindChildAll( detailsRoot, "WAVELabel1", true );
			if( obj != null )
			{
				// duplicate

				GameObject[] objs = appUIUtil.DuplicateObject( obj, NUM_WAVE );

				// init

				for( int i = 0; objs != null && i < objs.Length; i++ )
				{
					objs[i].name = "WAVELabel" + (i + 1).ToString( "00" );
					
					UILabel label = objs[i].GetComponent<UILabel>();
					if( label != null
					&& i < waveRanks.Length )
					{
						int waveIndex = waveRanks[i].waveIndex + 1;
						string text = appMessageParam.GetString( appMessageParam.Category.UI, "GameResult", "MultiScore", "waveCount" );
						text = text.Replace( "<n>", waveIndex.ToString() );
						label.text = text;
					}
				}

				// after duplicate init

				obj = NGUIUtil.FindChildAll( detailsRoot, "NoDeathLabel", true );
				if( obj != null )
				{
					// Moving the NoDeath and BossFinished titles to the last sibling places them
					// after the duplicated wave labels, because grids lay out children in
					// hierarchy order.
					Transform parent = obj.transform.parent;
					if( parent != null )
					{
						obj.transform.SetSiblingIndex( parent.childCount - 1 );
					}
				}

				obj = NGUIUtil.FindChildAll( detailsRoot, "BossFinishedLabel", true );
				if( obj != null )
				{
					Transform parent = obj.transform.parent;
					if( parent != null )
					{
						obj.transform.SetSiblingIndex( parent.childCount - 1 );
					}
				}
			}

			// プレイヤー名表示
			obj = NGUIUtil.FindChildAll( detailsRoot, "GridPlayerLabel", true );
			if( obj != null )
			{
				// A name is shown only when the battle holds a result for that starting player. A
				// missing player, a missing result or no battle info all hide the slot.
				for( int i = 0; i < 3; i++ )
				{
					GameObject nameObj = NGUIUtil.FindChildAll( obj, "Player" + (i + 1).ToString(), true );
					if( nameObj != null )
					{
						bool isActive = false;
						if( i < startingPlys.Length && startingPlys[i] != null && battle != null )
						{
							int id = startingPlys[i].GetId();
							appGameParam.BattleInfo.PlayerResult result = battle.GetPlayerResult( id );
							isActive = (result != null);
						}

						nameObj.SetActive( isActive );
					}
				}
			}

			// ボス与ダメージ

			obj = NGUIUtil.FindChildAll( detailsRoot, "GridBossDamage", true );
			if( obj != null )
			{
				// i walks the three on-screen slots and j counts the contribution ranks used so
				// far. With two valid players, slots 1 and 2 take contributeRanks[0] and [1], and
				// slot 3 is hidden.
				for( int i = 0, j = 0; i < 3; i++ )
				{
					GameObject rankObj = NGUIUtil.FindChildAll( obj, "Player" + (i + 1).ToString("00") + "Rank", true );
					if( rankObj != null )
					{
						if( i >= validPlys.Length )
						{
							rankObj.SetActive( false );
						}
						else
						{
							UISprite rankSpr = rankObj.GetComponent<UISprite>();
							if( rankSpr != null && j < contributeRanks.Length )
							{
								rankSpr.spriteName = RANK_SPRITE[contributeRanks[j] - 1];
								j++;
							}
						}
					}
				}
			}

			// WAVE報酬ログ

			obj = NGUIUtil.FindChildAll( detailsRoot, "ResultLogWAVE1", true );
			// Each wave log copy is reparented and given the template's local transform so that
			// every copy starts with the same layout. The final grid reposition then spaces them
			// out.
			if( obj != null )
			{
				// duplicate

				GameObject[] objs = appUIUtil.DuplicateObject( obj, waveRanks.Length );

				// init

				for( int i = 0; objs != null && i < objs.Length; i++ )
				{
					objs[i].name = "ResultLogWAVE" + (i + 1).ToString("00");

					objs[i].transform.parent = obj.transform.parent;
					objs[i].transform.localPosition = obj.transform.localPosition;
					objs[i].transform.localScale = obj.transform.localScale;
					objs[i].transform.localRotation = obj.transform.localRotation;

					// 各プレイヤーの順位を設定する

					int[] ranks = (i < waveRanks.Length && waveRanks[i].playerRanks != null) ? waveRanks[i].playerRanks : new int[0];

					for( int j = 0; j < 3; j++ )
					{
						GameObject rankObj = NGUIUtil.FindChildAll( objs[i], "Player" + (j + 1).ToString("00") + "Rank", true );
						if( rankObj == null )
						{
							continue;
						}

						if( j >= validPlys.Length )
						{
							rankObj.SetActive( false );
							continue;
						}

						UISprite rankSpr = rankObj.GetComponent<UISprite>();
						if( rankSpr != null && j < ranks.Length )
						{
							// ranks に入っているのは 1 スタートだが、 RANK_SPRITE は 0 スタートなので -1 する

							int rankIndex = ranks[j] - 1;
							// Ranks outside RANK_SPRITE, such as 0, are skipped. A rank of 2
							// selects RANK_SPRITE[1].
							if( rankIndex >= 0 && rankIndex < RANK_SPRITE.Length )
							{
								rankSpr.spriteName = RANK_SPRITE[rankIndex];
							}
						}
					}
				}
			}

			// 無欠場ログ

			obj = NGUIUtil.FindChildAll( detailsRoot, "ResultLogNoDeath", true );
			if( obj != null )
			{
				// noDeath becomes true for any starting player with a result, even when that
				// player died and the label reads 0. The whole section and its title are hidden
				// only when no starting player has result data.
				bool noDeath = false;

				for( int i = 0; i < 3; i++ )
				{
					UILabel label = NGUIUtil.FindChildComponentAll<UILabel>( obj, "Player" + (i + 1).ToString("00") + "NoDeath", true );
					if( label == null )
					{
						continue;
					}

					// 表示外

					if( i >= startingPlys.Length || startingPlys[i] == null )
					{
						label.gameObject.SetActive( false );
						continue;
					}
					
					// データなし

					int palyerId = startingPlys[i].GetId();

					appGameParam.BattleInfo.PlayerResult playerResult = (battle != null) ? battle.GetPlayerResult( palyerId ) : null;
					if( playerResult == null )
					{
						label.gameObject.SetActive( false );
						continue;
					}

					// ボーナスを取得

					appStageParam.QuestData questData = battle.questData;

					// The bonus count is the quest's no-death bonus only when the player's death
					// count is zero or less; otherwise the label shows 0.
					int num = (playerResult.dead <= 0 && questData != null) ? questData.GetNoDeathBonus() : 0;
					label.text = num.ToString();

					noDeath = true;
				}

				if( ! noDeath )
				{
					obj.SetActive( false );

					// タイトル非表示

					GameObject title = NGUIUtil.FindChildAll( detailsRoot, "NoDeathLabel", true );
					if( title != null )
					{
						title.SetActive( false );
					}
				}

				// As with the titles, the log is moved to the end of its parent so it is laid out
				// after the wave logs.
				Transform parent = obj.transform.parent;
				if( parent != null )
				{
					obj.transform.SetSiblingIndex( parent.childCount - 1 );
				}
			}

			// ボス撃破ログ

			obj = NGUIUtil.FindChildAll( detailsRoot, "ResultLogBossFinished", true );
			if( obj != null )
			{
				// Only the slot whose player id equals lastAttacker stays visible. When no slot
				// matches, the Draw object is shown instead.
				bool bossFinished = false;

				for( int i = 0; i < 3; i++ )
				{
					GameObject nameObj = NGUIUtil.FindChildAll( detailsRoot, "Name" + (i + 1).ToString(), true );
					if( nameObj != null )
					{
						// 表示外

						if( i >= startingPlys.Length || startingPlys[i] == null )
						{
							nameObj.SetActive( false );
							continue;
						}
					
						// データなし

						int palyerId = startingPlys[i].GetId();

						appGameParam.BattleInfo.PlayerResult playerResult = (battle != null) ? battle.GetPlayerResult( palyerId ) : null;
						if( playerResult == null )
						{
							nameObj.SetActive( false );
							continue;
						}

						// 撃破プレイヤーか

						bool isActive = (palyerId == lastAttacker);

						nameObj.SetActive( isActive );
						if( isActive )
						{
							bossFinished = true;
						}
					}
				}

				GameObject drawObj = NGUIUtil.FindChildAll( detailsRoot, "Draw", true );
				if( drawObj != null )
				{
					drawObj.SetActive( ! bossFinished );
				}

				Transform parent = obj.transform.parent;
				if( parent != null )
				{
					obj.transform.SetSiblingIndex( parent.childCount - 1 );
				}
			}

			// リポジション

			UIGrid[] grids = m_Root.GetComponentsInChildren<UIGrid>( true );
			for( int i = 0; grids != null && i < grids.Length; i++ )
			{
				grids[i].Reposition();
			}
		}

		/// <summary>
		/// List overload that converts each list to an array and forwards it to the array version.
		/// </summary>
		public void SetupDetails( List<appTeamPlayer> validPlys, List<appTeamPlayer> startingPlys, List<WaveClearInfo> waveRankList, int[] contributeRanks, int lastAttacker )
		{
			SetupDetails( validPlys.ToArray(), startingPlys.ToArray(), waveRankList.ToArray(), contributeRanks, lastAttacker );
		}

		// 詳細を開く前の下準備

		public void StandbyDetails()
		{
			// Rewinds every tween of the open-details group to its first frame, so the panel shows
			// its pre-open pose before OpenDetails plays.
			NGUITweenList.Group g = m_Tweens.GetGroup( TWEEN_OPEN_DETAILS );
			if( g != null )
			{
				foreach( UITweener tween in g.tweens )
				{
					tween.ResetToBeginning();
					tween.Sample( 0.0f, false );
				}
			}
		}

		public void OpenDetails()
		{
			// m_IsDetailsOpen guards against replaying the same animation. OpenDetails and
			// CloseDetails each act only when the panel is in the opposite state.
			if( m_IsDetailsOpen ) return;

			NGUITweenList.Group g = m_Tweens.GetGroup( TWEEN_OPEN_DETAILS );
			if( g != null )
			{
				g.Play( true );
			}
			m_IsDetailsOpen = true;
		}

		public void CloseDetails()
		{
			if( !m_IsDetailsOpen ) return;

			NGUITweenList.Group g = m_Tweens.GetGroup( TWEEN_CLOSE_DETAILS );
			if( g != null )
			{
				g.Play( true );
			}
			m_IsDetailsOpen = false;
		}

		/// <summary>
		/// The rate multiplies each player's graph growth per frame. For example, 2.0 fills bars
		/// twice as fast.
		/// </summary>
		public void SetSpeedRate( float rate )
		{
			for( int i = 0; m_Players != null && i < m_Players.Length; i++ )
			{
				m_Players[i].DeltaSpeedRate = rate;
			}
		}

		/// <summary>
		/// True when every player's graph is idle or not yet started. A null or empty player array
		/// counts as finished.
		/// </summary>
		public bool IsExtendEnd()
		{
			for( int i = 0; m_Players != null && i < m_Players.Length; i++ )
			{
				if( ! m_Players[i].IsExtendEnd )
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// プレイヤー別のスコア
		/// </summary>
		public class UIPlayer
		{
			/// <summary>
			/// Bar height in sprite pixels when the value equals the graph's max.
			/// </summary>
			private const int MAX_HEIGHT_IN_SPRITE = 160;
			private const float GRAPH_DURATION_IF_MAX = 3.0f;	// 棒グラフが最大高さになるまでの時間（伸びるグラフの最大高さ/長さが一律なわけではないので目安）

			/// <summary>
			/// Binds the row's UI by child names, hides the rank sprite and the bonus crystal grid
			/// until SetRank and DispRank, shows the counter as 0, and registers the states the
			/// graph animation runs through. The state machine starts in "init".
			/// </summary>
			public UIPlayer( GameObject root, appTeamPlayer player )
			{
				m_PlayerId = player.GetId();

				// GameObject

				m_Root = root;

				// Icon

				m_Icon = new appUICharaDataIcon( NGUIUtil.FindChildAll( root, "Chara", true ), appUICharaDataIcon.IconType.BATTLE );

				//キャラアイコンスプライト等設定
				if( m_Icon != null )
				{
					appUICharaIcon iconChara = m_Icon.charaIcon;
					if( iconChara != null )
					{
						// The string.Empty argument passes no object name for that icon part.
						iconChara.SetIconObjects( "Chara", "BG", "Attribute", "Weapon", "LightBG", "Frame", "FrameRainbow", string.Empty );
					}
					m_Icon.SetLevelLabel( "LvLabel" );
					m_Icon.SetLvMaxObject( "Max" );
					m_Icon.SetLvMaxWithTas( "MaxRainbow" );
				}

				// Player Name

				m_PlayerName = NGUIUtil.FindChildComponentAll<UILabel>( root, "NameLabel", true );
				if( m_PlayerName != null )
				{
					m_PlayerName.text = player.GetName();
				}

				// Rank

				GameObject rankObj = NGUIUtil.FindChildAll( root, "Rank", true );
				if( rankObj != null )
				{
					m_Rank = NGUIUtil.FindChildComponentAll<UISprite>( rankObj, "Sprite", true );
					if( m_Rank != null )
					{
						m_Rank.gameObject.SetActive( false );
					}
				}

				// Graph

				m_Contribute = new UIGraph( NGUIUtil.FindChildComponentAll<UISprite>( root, "Graph", true ) );

				// Points

				m_PointsGrid = NGUIUtil.FindChildComponentAll<UIGrid>( root, "Contribution", true );
				if( m_PointsGrid != null )
				{
					m_Points[0] = NGUIUtil.FindChildComponentAll<UISprite>( m_PointsGrid.gameObject, "Contribution100", true );
					m_Points[1] = NGUIUtil.FindChildComponentAll<UISprite>( m_PointsGrid.gameObject, "Contribution010", true );
					m_Points[2] = NGUIUtil.FindChildComponentAll<UISprite>( m_PointsGrid.gameObject, "Contribution001", true );
				}

				// Crystal

				// クリスタル演出停止
				m_CrystalGrid = NGUIUtil.FindChildComponentAll<UIGrid>( root, "Grid", true );
				if( m_CrystalGrid != null )
				{
					m_CrystalGrid.gameObject.SetActive( false );
				}

				// set zero

				SetPoints( 0 );

				// State

				m_State = new sysStateMachine();
				m_State.AddState( "init" );
				m_State.AddState( "idle" );
				m_State.AddState( "contributeExtend", StateContributeExtend_Begin, StateContributeExtend_Main );
				m_State.AddState( "addExtend", null, StateAddExtend_Main );
				m_State.Reset( "init" );

				// Tween

				m_Tweens = new NGUITweenList();
				m_Tweens.Initialize( root );
			}

			// 有効かどうか
			public bool IsActive
			{
				// Uses activeSelf, so a row counts as active even if one of its parents is hidden.
				get { return ( m_Root != null ) ? m_Root.activeSelf : false; }
			}

			// 棒グラフ演出が一区切りついたかどうか
			public bool IsExtendEnd
			{
				get
				{
					if( m_State == null )
					{
						return true;
					}
					string curState = m_State.GetCurrentStateName();
					// Both "init", before any animation, and "idle", after one, count as done.
					return ( curState == "idle" || curState == "init" );
				}
			}

			/// <summary>
			/// Returns the graph's target, which is the sum of every amount added so far, not the
			/// value currently shown while the bar is still growing.
			/// </summary>
			public float Point
			{
				get
				{
					float value = 0.0f;

					if( m_Contribute != null )
					{
						value += m_Contribute.target;
					}

					return value;
				}
			}

			public int Rank
			{
				get { return m_RankValue; }
			}

			public int Bonus
			{
				get { return m_BonusValue; }
				set { m_BonusValue = value; }
			}

			// 棒グラフ演出の速さ変更率
			public float DeltaSpeedRate
			{
				get { return m_DeltaSpeedRate; }
				set { m_DeltaSpeedRate = value; }
			}

			// member:

			public appUICharaDataIcon		CharaDataIcon	{ get { return m_Icon; } }	// プレイヤーアイコン
			public int						PlayerId		{ get { return m_PlayerId; } }	// プレイヤId

			public void Update()
			{
				if( m_Icon != null )
				{
					m_Icon.Update();
				}
				if( m_State != null )
				{
					m_State.Update();
				}
			}
			public void Release()
			{
				if( m_Icon != null )
				{
					m_Icon.Release();
				}
			}

			/// <summary>
			/// Goes straight to idle when no amount has been added yet, because isEnable is set
			/// only by AddExtendGraph.
			/// </summary>
			private void StateContributeExtend_Begin( sysStateMachine state )
			{
				if( ! m_Contribute.isEnable )
				{
					state.RequestState( "idle" );
					return;
				}
			}

			/// <summary>
			/// Each frame, value grows by delta × DeltaTime × speed rate, and the bar height is 160
			/// × value / max. With max 100 and target 50, delta 53.33 and a 0.5-second frame, value
			/// becomes 26.67 and the height becomes 42. Once value passes target, both are clamped
			/// to target and the state returns to idle.
			/// </summary>
			private void StateContributeExtend_Main( sysStateMachine state )
			{
				UISprite graph = m_Contribute.graph;
				if( graph == null )
				{
					state.RequestState( "idle" );
					return;
				}

				// 棒グラフ

				float value = m_Contribute.value;
				float delta = m_Contribute.delta;
				float target = m_Contribute.target;
				float max = m_Contribute.max;

				if( delta <= 0.0f )
				{
					state.RequestState( "idle" );
					return;
				}

				value += delta * sysTimerManager.DeltaTime * m_DeltaSpeedRate;

				float rate = value / max;

				graph.height = (int)(MAX_HEIGHT_IN_SPRITE * rate);

				// ポイント表示（グラフ用変数から算出する）

				if( value > target )
				{
					value = target;
					rate = target / max;

					graph.height = (int)(MAX_HEIGHT_IN_SPRITE * rate);
					state.RequestState( "idle" );
				}

				// The counter is taken from the same float as the bar, floored, so both show the
				// same amount: 26.67 is shown as 26.
				SetPoints( Mathf.FloorToInt( value ) );

				// set result

				m_Contribute.value = value;
			}

			/// <summary>
			/// Follows the same growth and clamping steps as StateContributeExtend_Main, but is
			/// reached through StartAddExtend and has no begin handler.
			/// </summary>
			private void StateAddExtend_Main( sysStateMachine state )
			{
				UISprite graph = m_Contribute.graph;
				if( graph == null )
				{
					state.RequestState( "idle" );
					return;
				}

				// 棒グラフ

				float value = m_Contribute.value;
				float delta = m_Contribute.delta;
				float target = m_Contribute.target;
				float max = m_Contribute.max;

				if( delta <= 0.0f )
				{
					state.RequestState( "idle" );
					return;
				}

				value += delta * sysTimerManager.DeltaTime * m_DeltaSpeedRate;

				float rate = value / max;

				graph.height = (int)(MAX_HEIGHT_IN_SPRITE * rate);

				// ポイント表示（グラフ用変数から算出する）

				if( value > target )
				{
					value = target;
					rate = target / max;

					graph.height = (int)(MAX_HEIGHT_IN_SPRITE * rate);
					state.RequestState( "idle" );
				}

				SetPoints( Mathf.FloorToInt( value ) );

				// set result

				m_Contribute.value = value;
			}

			public void SetActive( bool isActive )
			{
				if( m_Root != null )
				{
					m_Root.SetActive( isActive );
				}
			}

			private void AddExtendGraph( float add, float max )
			{
				// The target accumulates across calls: adding 30 and then 20 gives 50. Value keeps
				// its current amount, so the bar grows on from where it is.
				m_Contribute.target = m_Contribute.target + add;
				m_Contribute.max = max;
				// 160 / 3 gives about 53.33 value units per second, independent of max. A bar
				// whose max is 160 fills in about 3 seconds, and larger maxima take proportionally
				// longer.
				m_Contribute.delta = MAX_HEIGHT_IN_SPRITE / GRAPH_DURATION_IF_MAX;	// 固定の速度（毎回ちゃんと取ると途中レートだと酷い）
				m_Contribute.isEnable = true;
			}

			/// <summary>
			/// ランキング表示
			/// </summary>
			public void SetRank( int value, int bonusCrystalNum )
			{
				if( m_Rank != null
				&& (value - 1) < RANK_SPRITE.Length )
				{
					m_Rank.spriteName = RANK_SPRITE[value - 1];
				}

				if( m_CrystalGrid != null )
				{
					m_CrystalGrid.gameObject.SetActive( true );

					GameObject obj = NGUIUtil.FindChildAll( m_CrystalGrid.gameObject, "Crystal", true );
					if( obj != null )
					{
						// duplicate

						GameObject[] objs = appUIUtil.DuplicateObject( obj, bonusCrystalNum );

						// init

						for( int i = 0; objs != null && i < objs.Length; i++ )
						{
							objs[i].name = "Crystal" + (i + 1).ToString("00");

							// set transform

							objs[i].transform.localPosition = Vector3.right * i;
							objs[i].transform.localScale = Vector3.one;
							objs[i].transform.localRotation = Quaternion.identity;
						}

						// reposition

						m_CrystalGrid.Reposition();
					}

					// 登場演出

					NGUITweenList.Group g = m_Tweens.GetGroup( TWEEN_CRYSTAL_APPEAR );
					if( g != null )
					{
						g.Play( true );
					}
				}

				// The rank is stored even when no sprite or grid exists, so Rank still reports it.
				m_RankValue = value;
			}

			/// <summary>
			/// ランキング開始
			/// </summary>
			public void DispRank()
			{
				if( m_Rank != null )
				{
					m_Rank.gameObject.SetActive( true );
				}
			}


			/// <summary>
			/// Begins the contribution graph animation. Its begin handler drops straight to idle if
			/// nothing has been added.
			/// </summary>
			public void StartContribute()
			{
				m_State.RequestState( "contributeExtend" );
			}

			public void StartFirstAttack()
			{
				m_State.RequestState( "firstAttackExtend" );
			}

			/// <summary>
			/// Adds to the graph target and then starts the add animation from the current value.
			/// </summary>
			public void StartAddExtend( float add, float max )
			{
				AddExtendGraph( add, max );
				m_State.RequestState( "addExtend" );
			}

			public void ForceEnd()
			{
			}

			/// <summary>
			/// The digit count of the unpadded number decides which of the three sprites are shown,
			/// and the zero-padded string supplies each sprite's digit. For 45, the digits are
			/// "045", the hundreds sprite is hidden and "4" and "5" are shown. For 0 only the last
			/// sprite, showing "0", is visible.
			/// </summary>
			private void SetPoints( int value )
			{
				// 3桁文字列に変換する
				string num = value.ToString();
				int digits = num.Length;	// 本来の桁数を得る

				num = value.ToString( "000" );
				for( int i = 0; i < m_Points.Length; i++ )
				{
					if( m_Points[i] != null )
					{
						m_Points[i].gameObject.SetActive( ( m_Points.Length - i <= digits ) );
						m_Points[i].spriteName = "Result_kagayaki_num_" + num[i].ToString();
					}
				}

				// リポジション

				if( m_PointsGrid != null )
				{
					// Repositioning closes the gap left by hidden leading digits.
					m_PointsGrid.Reposition();
				}
			}

			// member:

			private GameObject			m_Root;		// ルート
			private appUICharaDataIcon	m_Icon;		// プレイヤーアイコン
			private UILabel				m_PlayerName;	// プレイヤー名
			private UIGrid				m_CrystalGrid;	// ボーナスクリスタル
			private int					m_PlayerId = -1;	// プレイヤーID

			private UISprite			m_Rank;		// ランク
			private int					m_RankValue;
			private int					m_BonusValue;
			private UIGraph				m_Contribute;	// 与ダメージ
			private UISprite[]			m_Points = new UISprite[3];	// 与ダメージが伸びるグラフと一緒に表示する用にスプライトを3つ持つ
			private UIGrid				m_PointsGrid;
			private sysStateMachine		m_State;	// ステートマシン
			private NGUITweenList		m_Tweens;	// ツイーン管理
			private float				m_DeltaSpeedRate = 1.0f;	// 棒グラフ伸びる速さ変更率

			// NGUI用プログレスバー

			class UIGraph
			{
				public UIGraph( UISprite in_graph )
				{
					graph = in_graph;

					if( graph != null )
					{
						graph.height = 0;
					}
				}

				public UISprite		graph;		// UIスプライト (progressBarを表示)
				public float		value;	// 現在値
				public float		target;	// 目標値
				public float		max;		// 最大値
				/// <summary>
				/// Growth of value per second before the speed rate is applied. AddExtendGraph sets
				/// it to a fixed amount.
				/// </summary>
				public float		delta;		// １秒あたりの変化量
				public bool			isEnable;		// 更新できるかどうか
			}
		}

		/// <summary>
		/// ランキング表示処理
		/// </summary>
		public class UIRanking
		{
			private UILabel			m_Title;
			private UISprite[]		m_Ranks = new UISprite[3];

			private UIGrid[]		m_Grids = new UIGrid[0];

			private NGUITweenList	m_Tweens;

			public bool				isPlayedOpenSE		{ get; set; }

			// constructor
			public UIRanking( GameObject root )
			{
				for( int i = 0; i < 3; i++ )
				{
					m_Ranks[i] = NGUIUtil.FindChildComponentAll<UISprite>( root, "Player" + ( i + 1 ).ToString("00") + "Rank", true );
				}

				m_Grids = root.GetComponentsInChildren<UIGrid>( true );
				m_Tweens = new NGUITweenList();
				m_Tweens.Initialize( root );

				// In の Tween を初期状態にして無効化

				NGUITweenList.Group group = m_Tweens.GetGroup( 11 );
				if( group != null
				&&  group.tweens != null )
				{
					foreach( UITweener tween in group.tweens )
					{
						tween.ResetToBeginning();
						tween.Sample( 0.0f, false );

						tween.enabled = false;
					}
				}
			}

			public void SetTitleLabel( UILabel label )
			{
				m_Title = label;
			}

			public void SetTitle( string title )
			{
				if( m_Title != null )
				{
					m_Title.text = title;
				}
			}

			/// <summary>
			/// Slots with no entry, or with a rank outside 1 to 3, are hidden. For example, ranks
			/// [2, 1] set slots 1 and 2, and slot 3 is hidden. The grids are then repositioned to
			/// close the gaps.
			/// </summary>
			public void SetRanking( int[] ranks )
			{
				for( int i = 0; m_Ranks != null && i < m_Ranks.Length; i++ )
				{
					if( m_Ranks[i] == null )
					{
						continue;
					}

					if( i >= ranks.Length )
					{
						m_Ranks[i].gameObject.SetActive( false );
						continue;
					}

					if( ranks[i] < 1 || ranks[i] > 3 )
					{
						m_Ranks[i].gameObject.SetActive( false );
						continue;
					}

					m_Ranks[i].spriteName = RANK_SPRITE[ranks[i] - 1];
				}

				for( int i = 0; m_Grids != null && i < m_Grids.Length; i++ )
				{
					m_Grids[i].Reposition();
				}
			}

			public void InStandby()
			{
				if( m_Tweens == null ) {return;}

				NGUITweenList.Group g = m_Tweens.GetGroup( 11 );
				if( g != null )
				{
					foreach( UITweener tween in g.tweens )
					{
						tween.ResetToBeginning();
						tween.Sample( 0.0f, false );
					}
				}
			}

			public void In()
			{
				if( m_Tweens == null ) {return;}

				NGUITweenList.Group g = m_Tweens.GetGroup( 11 );
				if( g != null )
				{
					g.Play( true );
				}
			}

			public void Out()
			{
				if( m_Tweens == null ) {return;}

				NGUITweenList.Group g = m_Tweens.GetGroup( 12 );
				if( g != null )
				{
					g.Play( true );
				}
			}

			/// <summary>
			/// The In animation counts as finished when its group is missing or disabled. A missing
			/// tween list also counts as finished, so a caller polling this method does not wait
			/// forever.
			/// </summary>
			public bool IsInEnd()
			{
				if( m_Tweens == null ) {return true;}

				NGUITweenList.Group g = m_Tweens.GetGroup( 11 );
				if( g == null
				||  g.IsDisable() )
				{
					return true;
				}
				return false;
			}

			public bool IsOutEnd()
			{
				if( m_Tweens == null ) {return true;}

				NGUITweenList.Group g = m_Tweens.GetGroup( 12 );
				if( g == null
				||  g.IsDisable() )
				{
					return true;
				}
				return false;
			}
		}

		public class UINoDeath
		{
			private NGUITweenList	m_Tweens;

			/// <summary>
			/// Holds only the tween list. Group 11 is its In animation and group 12 its Out
			/// animation, driven like UIRanking's.
			/// </summary>
			public UINoDeath( GameObject root )
			{
				m_Tweens = new NGUITweenList();
				m_Tweens.Initialize( root );
			}

			public void InStandby()
			{
				if( m_Tweens == null ) {return;}

				NGUITweenList.Group g = m_Tweens.GetGroup( 11 );
				if( g != null )
				{
					foreach( UITweener tween in g.tweens )
					{
						tween.ResetToBeginning();
						tween.Sample( 0.0f, false );
					}
				}
			}

			public void In()
			{
				if( m_Tweens == null ) {return;}

				NGUITweenList.Group g = m_Tweens.GetGroup( 11 );
				if( g != null )
				{
					g.Play( true );
				}
			}

			public void Out()
			{
				if( m_Tweens == null ) {return;}

				NGUITweenList.Group g = m_Tweens.GetGroup( 12 );
				if( g != null )
				{
					g.Play( true );
				}
			}

			public bool IsInEnd()
			{
				if( m_Tweens == null ) {return true;}

				NGUITweenList.Group g = m_Tweens.GetGroup( 11 );
				if( g == null
				||  g.IsDisable() )
				{
					return true;
				}
				return false;
			}

			public bool IsOutEnd()
			{
				if( m_Tweens == null ) {return true;}

				NGUITweenList.Group g = m_Tweens.GetGroup( 12 );
				if( g == null
				||  g.IsDisable() )
				{
					return true;
				}
				return false;
			}
		}

		public class UILastAttack
		{
			private GameObject[]			m_Players = new GameObject[3];
			private NGUITweenList			m_Tweens;

			/// <summary>
			/// All three name slots start hidden, so nothing is shown until SetPlayer chooses one.
			/// </summary>
			public UILastAttack( GameObject root )
			{
				if( m_Players != null )
				{
					for( int i = 0; i < 3; i++ )
					{
						m_Players[i] = NGUIUtil.FindChildAll( root, "Name" + (i + 1).ToString(), true );

						if( m_Players[i] != null )
						{
							m_Players[i].SetActive( false );
						}
					}
				}

				m_Tweens = new NGUITweenList();
				m_Tweens.Initialize( root );
			}

			/// <summary>
			/// number is a zero-based slot index. Only that slot is shown, and a value outside 0 to
			/// 2, such as -1, hides every slot.
			/// </summary>
			public void SetPlayer( int number )
			{
				for( int i = 0; i < m_Players.Length; i++ )
				{
					if( m_Players[i] != null )
					{
						m_Players[i].SetActive( ( i == number ) );
					}
				}
			}

			public void InStandby()
			{
				if( m_Tweens == null ) {return;}

				NGUITweenList.Group g = m_Tweens.GetGroup( 11 );
				if( g != null )
				{
					foreach( UITweener tween in g.tweens )
					{
						tween.ResetToBeginning();
						tween.Sample( 0.0f, false );
					}
				}
			}

			public void In()
			{
				if( m_Tweens == null ) {return;}

				NGUITweenList.Group g = m_Tweens.GetGroup( 11 );
				if( g != null )
				{
					g.Play( true );
				}
			}

			public void Out()
			{
				if( m_Tweens == null ) {return;}

				NGUITweenList.Group g = m_Tweens.GetGroup( 12 );
				if( g != null )
				{
					g.Play( true );
				}
			}

			public bool IsInEnd()
			{
				if( m_Tweens == null ) {return true;}

				NGUITweenList.Group g = m_Tweens.GetGroup( 11 );
				if( g == null
				||  g.IsDisable() )
				{
					return true;
				}
				return false;
			}

			public bool IsOutEnd()
			{
				if( m_Tweens == null ) {return true;}

				NGUITweenList.Group g = m_Tweens.GetGroup( 12 );
				if( g == null
				||  g.IsDisable() )
				{
					return true;
				}
				return false;
			}
		}
	}
}

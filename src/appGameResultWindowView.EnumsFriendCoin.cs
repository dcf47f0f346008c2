/*
 * Declares the result window's enums for window kinds, touch events, transition phases, drop kinds
 * and friend kinds, plus two nested helpers: a friend window and a coin drop effect. The friend
 * window builds two numbered player slots and a helper slot from named child objects. The coin
 * controller splits a coin amount into ten portions and clones one coin object roughly every 0.1
 * seconds. Each coin runs a small state machine that bounces it, slides it to a gather target and
 * passes its portion to a callback. The owner sets isEnable, calls Update every frame with the
 * high-speed flag, and polls IsEnd.
 */
using System.Text;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ゲームリザルト画面ビュー.
/// </summary>
public partial class appGameResultWindowView : appUIWindowViewBase
{
	#region Define

	/// <summary>
	/// ウィンドウタイプ.
	/// </summary>
	public enum WindowType
	{
        /// <summary>
        /// Values run 0 to 4 in declared order, so MAX ends up as 5, the count of distinct windows.
        /// </summary>
        MULTI_SCORE = 0,		// マルチ用スコア画面.
		SCORE,					// スコア画面.
		REWARD_DETAIL,			// 報酬詳細表示.
		RANK_UP,				// ランク上昇詳細表示.
        FRIEND_REQUEST,         // フレンド申請表示.
		MAX,
		/// <summary>
		/// These aliases come after MAX, so they reuse existing values (0 and 1) and do not change
		/// MAX.
		/// </summary>
		MULTI = MULTI_SCORE,	// マルチ用.
		SINGLE = SCORE,			// ソロ用.
	}

	/// <summary>
	/// タッチイベント種別.
	/// </summary>
	private enum TouchEvent
	{
        /// <summary>
        /// Values follow declared order from 0, which puts MAX at 9; inserting a member shifts
        /// every value after it.
        /// </summary>
        MULTI_SCORE_NEXT = 0,	// マルチスコア画面進む.
		SHOW_SOCRE_DETAILS,		// スコア詳細表示.
		SCORE_NEXT,				// スコア画面進む.
		CHALLENGE_SHINE,		// チャレンジ演出.
		REWARD_SHINE_NEXT,		// 報酬表示進む.
		REWARD_DETAIL_NEXT,		// 報酬詳細画面進む.
		RANK_UP_NEXT,			// ランクアップ画面進む.
        FRIEND_NEXT,            // フレンド報酬進む.
        FRIEND_REQUEST,         // フレンド申請送信.
		/// <summary>
		/// Count of touch events, not an event itself.
		/// </summary>
		MAX,
	}

	/// <summary>
	/// 遷移フェーズ.
	/// </summary>
	private enum Phase
	{
		/// <summary>
		/// Start is an alias of START, so both are 0, and MULTI_SCORE_START, which follows the
		/// alias, is 1.
		/// </summary>
		START = 0,
		Start = START,
		// マルチスコア.
        MULTI_SCORE_START,                     // マルチ用スコア表示スタート.
        MULTI_SCORE_WAVE_BONUS_TEXT_IN,        // 討伐王ボーナス文言開始.
        MULTI_SCORE_WAVE_BONUS_TEXT_WAIT,      // 討伐王ボーナス文言入り切る待ち.
        MULTI_SCORE_WAVE_BONUS_TEXT_OUT,       // 討伐王ボーナス文言終了.
        MULTI_SCORE_WAVE_BONUS_BEGIN,          // 討伐王ボーナス開始.
        MULTI_SCORE_WAVE_BONUS_EXTEND,         // 討伐王ボーナス伸びる.
        MULTI_SCORE_WAVE_BONUS_WAIT,           // 討伐王ボーナス出終わり待ち.
        MULTI_SCORE_CONTRIBUTE_TEXT_IN,        // ダメージ量文言開始.
        MULTI_SCORE_CONTRIBUTE_TEXT_WAIT,      // ダメージ量文言入り切る待ち.
        MULTI_SCORE_CONTRIBUTE_TEXT_OUT,       // ダメージ量文言終了.
        MULTI_SCORE_CONTRIBUTE,                // ダメージ量開始.
        MULTI_SCORE_CONTRIBUTE_WAIT,           // ダメージ量終わり待ち.
        MULTI_SCORE_NO_DEATH_TEXT_IN,          // 乱入しての生存者文言開始.
        MULTI_SCORE_NO_DEATH_TEXT_WAIT,        // 乱入しての生存者文言入り切る待ち.
        MULTI_SCORE_NO_DEATH_TEXT_OUT,         // 乱入しての生存者文言終了.
        MULTI_SCORE_NO_DEATH,                  // 乱入しての生存者開始.
        MULTI_SCORE_NO_DEATH_WAIT,             // 乱入しての生存者終わり待ち.
        MULTI_SCORE_LAST_ATTACK_TEXT_IN,       // 最終アタック文言開始.
        MULTI_SCORE_LAST_ATTACK_TEXT_WAIT,     // 最終アタック文言入り切る待ち.
        MULTI_SCORE_LAST_ATTACK_TEXT_OUT,      // 最終アタック文言終了.
        MULTI_SCORE_LAST_ATTACK,               // 最終アタック開始.
        MULTI_SCORE_LAST_ATTACK_WAIT,          // 最終アタック終わり待ち.
        MULTI_SCORE_END,                       // マルチ専用マルチ用スコア表示終了.
        MULTI_SCORE_END_WAIT,                  // マルチ用スコア表示終了待ち.
        // スコア.
		SCORE_START,			        // スコア表示スタート.
		SCORE_END,				        // スコア表示終了.
		SCORE_END_WAIT,			        // スコア表示終了待ち.
		// 報酬詳細.
		REWARD_DETAILS_START,           // 報酬詳細スタート.
		REWARD_DETAILS_OPEN,			// 報酬詳細表示.
		REWARD_DETAILS_OPEN_END_WAIT,	// 報酬詳細表示終了待ち.
		REWARD_DETAILS_END,				// 報酬詳細終了.
		REWARD_DETAILS_END_WAIT,		// 報酬詳細終了待ち.
		REWARD_DETAILS_NEW_UNIT_OPEN_WAIT,
        REWARD_DETAILS_NEW_UNIT_WAIT,		// 新ユニット入手ダイアログ表示.
		REWARD_DETAILS_NEW_UNIT_CLOSE_WAIT,	// 新ユニット入手ダイアログ閉じるどうかの待ち.
		REWARD_DETAILS_NEW_UNIT_AFTER_WAIT,                // 新ユニット入手ダイアログ表示後の待ち.
		REWARD_DETAILS_RARE_ITEM_START,                    // レアアイテム表示スタート.
        REWARD_DETAILS_RARE_ITEM_CLOSE_WAIT,               // レアアイテム閉じる待ち.
        REWARD_DETAILS_STAGE_COMPLETE_START,               // ストーリーステージコンプリート表示.
		REWARD_DETAILS_STAGE_COMPLETE_WAIT,                // ストーリーステージコンプリート全ダイアログ表示後の待ち.
		// ランク上昇.
		RANK_UP_START,                          // ランク上昇ページ表示.
		RANK_UP_RANK_WAIT,                      // ランク表示待ち.
		RANK_UP_STAMINA_WAIT,                   // スタミナ表示待ち.
        RANK_UP_FRIEND_WAIT,                    // フレンド表示待ち.
		RANK_UP_END,                            // ランク上昇終了.
		RANK_UP_END_WAIT,                       // ランク上昇終了待ち.
        FRIEND_BONUS_WAIT,                      // フレンド達成報酬待ち.
        FRIEND_ACHIEVEMENT,                     // フレンド達成表示.
        FRIEND_END,                             // フレンド報酬終了.
        FRIEND_END_WAIT,                        // フレンド報酬待ち.
        END,			                        // 終了.
		TO_HOME,		                        // ホームへ.
		TO_HOME_WAIT,
		TO_HOME_NOTIFY,	                        // ホームへ前の情報更新.
		TO_HOME_NOTIFY_WAIT,	                // 情報更新待ち.
    }

    /// <summary>
    /// INVALID is first and so equals 0, the default value of a DropType field.
    /// </summary>
    private enum DropType
    {
        INVALID,                                // 無効
        NORMAL_CLEAR,                           // クリアー
        SPEED_CLEAR,                            // スピードクリア
        NO_CONTINUE,                            // ノーコンティニュー
        HOST,                                   // 主催者
        IN_QUEST,                               // サクセス達成
        LUCK_BONUS,                             // ミラキュラスボーナス
        CONTRIBUTE,                             // 貢献度報酬増加
        OTHER,                                  // その他(オトモなし、ルーレットなど)
    }

    /// <summary>
    /// FIRST_FRIEND is 0, so a FriendType left unassigned reads as FIRST_FRIEND.
    /// </summary>
    public enum FriendType
    {
        FIRST_FRIEND,
        RENTAL,
        MULTI
    }
	#endregion

    #region Field_private

    // マルチ用フレンドウィンドウ.
    private partial class UIFriendWindow
    {
        /// <summary>
        /// Starts as an empty array so that length checks work before the constructor replaces it
        /// with the real slots.
        /// </summary>
        private UIPlayer[] m_Players = new UIPlayer[0];

        /// <summary>
        /// Looks up every slot by child name under root, so the prefab must contain
        /// FriendRequestCharaIcon01, FriendRequestCharaIcon02 and FriendRequestCharaIcon_Helper.
        /// </summary>
        public UIFriendWindow(GameObject root)
        {
            string name = "FriendRequestCharaIcon";
            m_Players = new UIPlayer[2];
            for(int i = 0; i < m_Players.Length; i++)
            {
                // The "00" format pads the one-based index, so i = 0 gives "01" and i = 1 gives
                // "02".
                string subName = (i + 1).ToString("00");
                m_Players[i] = new UIPlayer(NGUIUtil.FindChildAll(root, name + subName));
            }
            // The helper slot is kept apart from the numbered array, so GetPlayer and GetLength
            // never count it.
            m_Helper = new UIPlayer(NGUIUtil.FindChildAll(root, name + "_Helper"));
        }

        /// <summary>
        /// 更新
        /// </summary>
        public void Update()
        {
            // Ticks each numbered slot first and then the helper; null entries are skipped.
            if(m_Players != null && m_Players.Length > 0)
            {
                foreach(UIPlayer uiPlayer in m_Players)
                {
                    if(uiPlayer != null)
                    {
                        uiPlayer.Update();
                    }
                }
            }

            if(m_Helper != null)
            {
                m_Helper.Update();
            }
        }

        /// <summary>
        /// 解放.
        /// </summary>
        public void Release()
        {
            // Releases only the icons of the numbered slots, then drops the array.
            if(m_Players != null &&
               m_Players.Length > 0)
            {
                foreach(UIPlayer uiPlayer in m_Players)
                {
                    if(uiPlayer != null &&
                       uiPlayer.Icon != null)
                    {
                        uiPlayer.Icon.Release();
                    }
                }
                // After this the array is null; Update tolerates that, but GetPlayer and GetLength
                // dereference it.
                m_Players = null;
            }
        }

        /// <summary>
        /// プレイヤーUI取得.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public UIPlayer GetPlayer(int index)
        {
            // Inclusive upper bound of Length - 1, so with two slots index 2 or -1 returns null
            // instead of throwing.
            if(index >= 0 && index <= m_Players.Length - 1)
            {
                return m_Players[index];
            }
            return null;
        }

        /// <summary>
        /// ヘルパー取得
        /// </summary>
        /// <returns></returns>
        public UIPlayer GetHelper()
        {
            return m_Helper;
        }

        /// <summary>
        /// プレイヤーUI数
        /// </summary>
        /// <returns></returns>
        public int GetLength()
        {
            return m_Players.Length;
        }

        /// <summary>
        /// One result slot: a character icon, a double gauge, an achievement trophy, a beginner
        /// mark, a friend-request button and a friend-type label, all found by child name under one
        /// root.
        /// </summary>
        public class UIPlayer
        {
            private GameObject       m_Root;
            private appUICharaDataIcon      m_Icon;
            private appUIDoubleGauge        m_Gauge;
            private GameObject              m_Achievment;
            private NGUITweenList           m_Tweens;
            private GameObject              m_BtnFriendRequest;
            private GameObject              m_IsBeginner;
            private UILabel         m_FriendType;
            /// <summary>
            /// Set from outside through FriendId; the constructor never assigns it, so it stays 0
            /// until the owner sets it.
            /// </summary>
            private long            m_FriendId;

            public UIPlayer(GameObject root)
            {
                m_Root = root;
                // The icon is created in BATTLE mode, and the names of its sub-objects are wired
                // below before any data is shown.
                m_Icon = new appUICharaDataIcon(NGUIUtil.FindChildAll(root, "CharaIcon"), appUICharaDataIcon.IconType.BATTLE);
                if (m_Icon != null)
                {
                    appUICharaIcon icon = m_Icon.charaIcon;
                    if (icon != null)
                    {
                        icon.SetIconObjects("Chara", "BG", "Attribute", "Weapon", "LightBG", "Frame", "FrameRainbow");
                        icon.SetNameLabel("UserNameLabel");
                    }

                    m_Icon.SetLevelLabel("LvLabel");
                    m_Icon.SetLvMaxObject("Max");
                    m_Icon.SetLvMaxWithTas("MaxRainbow");
                }

                // A missing Gauge child leaves m_Gauge null, so callers of Gauge must handle null.
                GameObject gaugeRoot = NGUIUtil.FindChildAll(root, "Gauge");
                if (gaugeRoot != null)
                {
                    // The gauge behaviour is added at runtime, so building a second UIPlayer on
                    // the same root adds a second component.
                    m_Gauge = gaugeRoot.AddComponent<appUIDoubleGauge>();
                    m_Gauge.SetFrontSprite("Sprite");
                }

                // Hidden at construction; ActivateAchievment is the only member here that shows it
                // again.
                m_Achievment = NGUIUtil.FindChildAll(root, "SpriteAchievement");
                if (m_Achievment != null)
                {
                    m_Achievment.SetActive(false);
                }
  
                // Also hidden at construction, and nothing in this class turns it back on.
                m_IsBeginner = NGUIUtil.FindChildAll(root, "BeginnerIcon");
                if (m_IsBeginner != null)
                {
                    m_IsBeginner.SetActive(false);
                }

                // Collects the tweens under root so that ActivateAchievment can later play the
                // TWEEN_ACHIEVEMENT group by name.
                m_Tweens = new NGUITweenList();
                m_Tweens.Initialize(root, true);

                // Kept only to be returned by BtnFriendRequet; this class does not react to it
                // itself.
                m_BtnFriendRequest = NGUIUtil.FindChildAll(root, "Btn_FriendRequest");
            
                m_FriendType = NGUIUtil.FindChildComponentAll<UILabel>(root, "FriendTypeLabel");					
            }

            public bool IsActive
            {
                // Uses activeSelf, so a slot whose own object is on but whose parent is off still
                // reports true.
                get { return m_Root != null ? m_Root.activeSelf : false; }
            }

            /// <summary>
            /// アイコン取得
            /// </summary>
            public appUICharaDataIcon Icon
            {
                get { return m_Icon; }
            }

            /// <summary>
            /// ゲージ取得
            /// </summary>
            public appUIDoubleGauge Gauge
            {
                get { return m_Gauge; }
            }

            /// <summary>
            /// フレンド申請ボタン取得.
            /// </summary>
            public GameObject BtnFriendRequet
            {
                get { return m_BtnFriendRequest; }
            }

            /// <summary>
            /// プレイヤーID
            /// </summary>
            public long FriendId
            {
                // A plain stored value with no check on set.
                get { return m_FriendId; }
            
                set
                {
                    m_FriendId = value;
                }
            }

            /// <summary>
            /// 更新
            /// </summary>
            public void Update()
            {
                if (m_Icon != null)
                {
                    m_Icon.Update();
                }
            }

            /// <summary>
            /// 非アクティブ化
            /// </summary>
            public void Deactivate()
            {
                if (m_Root != null)
                {
                    m_Root.SetActive(false);
                }
            }

            /// <summary>
            /// 貢献度トロフィー有効化.
            /// </summary>
            /// <param name="isPlayAnim"></param>
            public void ActivateAchievment(bool isPlayAnim)
            {
                // Does nothing at all when the trophy object was not found.
                if (m_Achievment != null)
                {
                    m_Achievment.SetActive(true);

                    if (isPlayAnim == true)
                    {
                        // The group is played only when animation is asked for; otherwise the
                        // trophy just appears at once.
                        NGUITweenList.Group group = m_Tweens.GetGroup(TWEEN_ACHIEVEMENT);

                        if (group != null)
                        {
                            group.Play(true);
                        }
                    }
                }
            }

            /// <summary>
            /// 貢献度トロフィー有効か.
            /// </summary>
            /// <returns></returns>
            public bool IsActiveAchievment()
            {
                // Reports false when the trophy object is missing, the same answer as a hidden
                // trophy.
                if (m_Achievment != null)
                {
                    return m_Achievment.activeSelf;
                }
                return false;
            }

            /// <summary>
            /// フレンドタイプの設定.
            /// </summary>
            /// <param name="isFriend">Boolean.</param>
            public void SetFriendType(bool isFriend)
            {
                // The label text is looked up in the UI message category under GameResult /
                // FriendType.
                if(m_FriendType != null)
                {
					// true picks the "friend" entry and false picks "notFriend".
					string key = isFriend == true ? "friend" : "notFriend";
					m_FriendType.text = appMessageParam.GetString(appMessageParam.Category.UI, "GameResult", "FriendType", key);
                }
            }
        }
    }

    /// <summary>
    /// コインドロップ制御.
    /// </summary>
    private class UIDropCoinController
    {
        /// <summary>
        /// コインの色.
        /// </summary>
        public enum COIN_TYPE
        {
            /// <summary>
            /// SMALL = 0, then MIDDLE = 1 and LARGE = 2.
            /// </summary>
            SMALL = 0,
            MIDDLE,
            LARGE
        }

        /// <summary>
        /// One planned spawn: the coin amount it carries and the tint of its sprite.
        /// </summary>
        private class GenerateParam
        {
            public int value = 0;
            public Color color = Color.white;
        }

        /// <summary>
        /// Minimum seconds between spawns; ten portions therefore take at least about one second to
        /// appear.
        /// </summary>
        private const float GENERATE_INTERVAL = 0.1f;
        /// <summary>
        /// Number of portions the total is split into, and so the number of coins spawned for any
        /// positive total.
        /// </summary>
        private const int   GENERATE_MAX = 10;

        /// <summary>
        /// While false, Update neither moves existing coins nor spawns new ones.
        /// </summary>
        private bool m_IsEnable = false;
        /// <summary>
        /// Read by each UICoin to halve its bounce limit and gather time.
        /// </summary>
        private bool m_IsHighSpeed = false;
        /// <summary>
        /// Total coins to drop; zero or below means nothing is spawned.
        /// </summary>
        private int m_TotalValue = 0;
        /// <summary>
        /// Running sum of spawned portions; spawning stops once it reaches m_TotalValue.
        /// </summary>
        private int m_GeneratedValue = 0;
        private float m_ElapsedTime = 0f;
        private List<UICoin> m_CoinList = new List<UICoin>();
        private GameObject m_Origin = null;
        private GameObject m_Parent = null;
        private GameObject m_GatherTarget = null;
        /// <summary>
        /// Passed to every coin, so it runs once per coin with that coin's portion, not once for
        /// the whole drop.
        /// </summary>
        private System.Action<int> m_OnFinished = null;
        /// <summary>
        /// Queue of pending portions; the head is removed after each spawn.
        /// </summary>
        private List<GenerateParam> m_GenerateParamList = new List<GenerateParam>();

        /// <summary>
        /// コンストラクタ.
        /// </summary>
        /// <param name="root">生成するゲームオブジェクトの親（コントローラー、非有効=待機）.</param>
        /// <param name="parent">生成するゲームオブジェクトの親（移動可能）.</param>
        /// <param name="gatherTarget">回収先.</param>
        /// <param name="value">獲得コイン数.</param>
        /// <param name="onFinished">ドロップ完了後に呼ばれる処理.</param>
        public UIDropCoinController(GameObject root, GameObject parent, GameObject gatherTarget, int value, System.Action<int> onFinished)
        {
            // The whole plan is fixed here; changing the amount later means building a new
            // controller.
            m_TotalValue = value;
            m_GeneratedValue = 0;
            // The Coin child is the template to clone; if it is missing, Update never spawns
            // anything.
            m_Origin = NGUIUtil.FindChildAll(root, "Coin");
            m_Parent = parent;
            m_GatherTarget = gatherTarget;
            m_OnFinished   = onFinished;
            // Precomputes all ten portions up front, for example 25 becomes nine 2s and a final 7.
            m_GenerateParamList = this.GetGenerateParam(value);
            
        }

        /// <summary>
        /// 有効か.
        /// </summary>
        public bool isEnable
        {
            get { return m_IsEnable; }
            set { m_IsEnable = value; }
        }

        /// <summary>
        /// Overwritten at the start of every Update, so a value set from outside lasts only until
        /// the next tick.
        /// </summary>
        public bool isHighSpeed
        {
            get { return m_IsHighSpeed; }
            set { m_IsHighSpeed = value; }
        }

        /// <summary>
        /// 更新.
        /// </summary>
        public void Update(bool isAnimHighSpeed)
        {
            // Stored before the enable check, so coins see the current speed even while the
            // controller is paused.
            m_IsHighSpeed = isAnimHighSpeed;
            if (this.m_IsEnable == false)
            {
                return;
            }

            // コインの更新.
            if (m_CoinList != null)
            {
                // Existing coins keep animating after spawning has finished, which IsEnd depends
                // on.
                foreach (UICoin coin in m_CoinList)
                {
                    coin.Update();
                }
            }

            // 生成が終了していたら生成処理しない.
            if (m_TotalValue <= m_GeneratedValue)
            {
                // For a total of 5 the first nine portions are 0, so this stays false until the
                // tenth coin adds 5.
                return;
            }

            // 待機中する.
            m_ElapsedTime += sysTimerManager.DeltaTime;
            // Time is measured with the shared timer's delta, so a paused or scaled timer slows
            // spawning as well.
            if (m_ElapsedTime >= GENERATE_INTERVAL)
            {
                // The timer resets to zero instead of keeping the overshoot, so each gap is at
                // least 0.1 seconds and often a little more.
                m_ElapsedTime = 0f;
                if (m_Origin != null)
                {
                    // Guards against an emptied queue, which would otherwise throw on index 0.
                    if (m_GenerateParamList.Count > 0)
                    {
                        // 値.
                        int value = m_GenerateParamList[0].value;
                        // 色.
                        Color color = m_GenerateParamList[0].color;
                        
                        // オブジェクト生成.
                        GameObject coinObj = GameObject.Instantiate(m_Origin);
                        // The clone is switched on because the template sits under an inactive
                        // root that acts as its standby area.
                        if (coinObj != null)
                        {
                            coinObj.SetActive(true);
                            if (m_Parent != null)
                            {
                                // Reparenting keeps the clone out of the inactive root; the world
                                // transform is then copied from the template so it appears in the
                                // template's place.
                                coinObj.transform.parent = m_Parent.transform;
                            }
                            coinObj.transform.position = m_Origin.transform.position;
                            coinObj.transform.localScale = m_Origin.transform.localScale;
                            coinObj.transform.localRotation = m_Origin.transform.localRotation;

                            // コインを制御するクラスの生成.
                            UICoin uiCoin = new UICoin(coinObj, m_GatherTarget, this);
                            if (uiCoin != null)
                            {
                                // セットアップ.
                                UICoin.InitParams initParams = new UICoin.InitParams();
                                if (initParams != null)
                                {
                                    // The portion value travels with the coin and is what its
                                    // callback later receives.
                                    initParams.value = value;
                                    initParams.color = color;
                                    initParams.pos = coinObj.transform.position;
                                    // A small random sideways drift and an upward kick of 0.02 to
                                    // 0.04, so coins fan out instead of stacking.
                                    initParams.movement = new Vector3(
                                        UnityEngine.Random.Range(-0.005f, 0.005f),
                                        UnityEngine.Random.Range(0.02f, 0.04f),
                                        0.0f);
                                    // The ground is the spawn height, so the upward kick lifts the
                                    // coin first and it lands back at its starting level.
                                    initParams.groundHeight = coinObj.transform.position.y;
                                    // Each coin calls this itself when it reaches its end state.
                                    initParams.onFinished = m_OnFinished;
                                }
                                // Setup runs after construction, so the coin's first state-machine
                                // tick uses these values, not defaults.
                                uiCoin.Setup(initParams);
                                // Tracked so Update can tick it and IsEnd can check it.
                                m_CoinList.Add(uiCoin);
                            }
                        }

                        // 生成済みの数を増加.
                        m_GeneratedValue += value;

                        // Removed only after the counter is updated, so the counter and the queue
                        // stay in step.
                        m_GenerateParamList.RemoveAt(0);
                    }
                }
            }
        }

        /// <summary>
        /// すべてのコインが終了したか.
        /// </summary>
        public bool IsEnd()
        {
            // Answers false only when the list is null, which the field initializer prevents.
            if (m_CoinList == null)
            {
                return false;
            }

            // Finds the first coin not yet in its end state; one such coin is enough to answer
            // false.
            System.Predicate<UICoin> match = (UICoin o) =>
            {
                return o.isEnd == false;
            };

            // 終わっていない者がいたら、失敗.
            UICoin uiCoin = m_CoinList.Find(match);
            if (uiCoin != null)
            {
                return false;
            }

            // An empty list also returns true, so a zero total finishes immediately with no
            // callbacks.
            return true;
        }

        /// <summary>
        /// Splits value into GENERATE_MAX portions so that they always add up to exactly value.
        /// </summary>
        private List<GenerateParam> GetGenerateParam(int value)
        {
            List<GenerateParam> retList = new List<GenerateParam>();
            // For 25 this is floor(2.5) = 2; for a total under 10 it is 0.
            int dealCount = Mathf.FloorToInt(value / (float)GENERATE_MAX);
            int totalCount = 0;
            // One tint for the whole drop, chosen from the total rather than from each portion.
            Color color = appUIItemIcon.GetCoinColor(value);

            for (int i = 0; i < GENERATE_MAX; ++i )
            {
                GenerateParam param = new GenerateParam();
                if (param != null)
                {
                    // The last portion takes whatever is left, for example 25 - 18 = 7, which
                    // absorbs the rounding.
                    int generateValue = (i == (GENERATE_MAX - 1)) ? value - totalCount : dealCount;
                    param.value = generateValue;
                    param.color = color;

                    retList.Add(param);

                    // Running sum used only to work out the final remainder.
                    totalCount += generateValue;
                }
            }

            return retList;
        }

    }

    /// <summary>
    /// コイン.
    /// </summary>
    private class UICoin
    {
        /// <summary>
        /// 初期化パラメータ.
        /// </summary>
        public class InitParams
        {
            /// <summary>
            /// The coin amount this coin represents, reported when it finishes.
            /// </summary>
            public int value = 0;
            public Color color = Color.white;
            public Vector3 pos = Vector3.zero;
            /// <summary>
            /// Velocity added to the position once per update.
            /// </summary>
            public Vector3 movement = Vector3.zero;
            /// <summary>
            /// Height at which the coin counts as landed and bounces.
            /// </summary>
            public float groundHeight = 0f;
            /// <summary>
            /// Called with value once the coin reaches the end state.
            /// </summary>
            public System.Action<int> onFinished;
        }

        /// <summary>
        /// The coin switches to gathering on the landing that pushes the count above this, which is
        /// the third landing.
        /// </summary>
        private const int   BOUND_MAX = 2;
        /// <summary>
        /// Seconds of bouncing before gathering is forced; halved to 1 at high speed.
        /// </summary>
        private const float BOUND_LIMIT = 2f;
        /// <summary>
        /// Multiplied by the frame delta and added to the vertical velocity every bounce update.
        /// </summary>
        private const float GRAVITY = -0.05f;
        /// <summary>
        /// Seconds to slide to the gather target; 0.2 at high speed.
        /// </summary>
        private const float GATHER_DURATION = 0.4f;

        private GameObject m_Root = null;
        private UISprite m_Sprite = null;
        private GameObject m_GatherTarget = null;
        private Vector3 m_Pos = Vector3.zero;
        private Vector3 m_Movement = Vector3.zero;
        private int m_Value = 0;
        private float m_GroundHeight = 0f;
        /// <summary>
        /// Start of the gather slide, taken from where the bounce ended.
        /// </summary>
        private Vector3 m_GatherBeginPos = Vector3.zero;

        /// <summary>
        /// Counts landings so the bounce can end after BOUND_MAX has been passed.
        /// </summary>
        private int m_BoundCount = 0;

        System.Action<int> m_OnFinished = null;

        /// <summary>
        /// The state machine drives init, bound, gather and end; a null machine makes isEnd true.
        /// </summary>
        sysStateMachine m_State = null;
        /// <summary>
        /// Used only to read the high-speed flag; a null controller means normal speed.
        /// </summary>
        UIDropCoinController m_Controller;

        /// <summary>
        /// 演出が終了したか.
        /// </summary>
        public bool isEnd
        {
            // Compared by state name, so renaming the "end" state would make this never true.
            get { return m_State != null ? m_State.GetCurrentStateName() == "end" : true; }
        }

        /// <summary>
        /// 初期化処理.
        /// </summary>
        /// <param name="root"></param>
        public UICoin(GameObject root, GameObject gatherTarget, UIDropCoinController controller)
        {
            // The sprite is read from root itself, so the cloned object must carry a UISprite
            // directly.
            m_Root = root;
            m_GatherTarget = gatherTarget;
            m_Controller = controller;

            // スプライトの取得.
            m_Sprite = root.GetComponent<UISprite>();

            // ステート管理.
            m_State = new sysStateMachine();

            // Only bound has Main and End handlers, only gather has a Main handler, and init and
            // end just act once on entry.
            m_State.AddState("init", StateInit_Begin, null, null);
            m_State.AddState("bound", StateBound_Begin, StateBound_Main, StateBound_End);
            m_State.AddState("gather", StateGather_Begin, StateGather_Main, null);
            m_State.AddState("end", StateEnd_Begin, null, null);

            // Starts in init, whose entry handler asks for bound.
            m_State.Reset("init");

            // アニメーション制御.
            UITweener[] ArrayTweener = root.GetComponentsInChildren<UITweener>(true);
            // The true argument also collects tweens on inactive children, so every tween of the
            // clone starts playing forward.
            if (ArrayTweener != null)
            {
                for (int i = 0; i < ArrayTweener.Length; ++i)
                {
                    UITweener tweener = ArrayTweener[i];
                    tweener.PlayForward();
                }
            }
        }

        /// <summary>
        /// セットアップ.
        /// </summary>
        /// <param name="param"></param>
        public void Setup(InitParams param)
        {
            // A null parameter leaves the coin at zero value with a zero position and no callback.
            if (param == null)
            {
                return;
            }

            m_Value = param.value;
            m_Pos = param.pos;
            m_Movement = param.movement;
            m_GroundHeight = param.groundHeight;
            m_OnFinished = param.onFinished;
            // Applies the tint chosen by the controller for the whole drop.
            m_Sprite.color = param.color;
        }

        /// <summary>
        /// 更新処理.
        /// </summary>
        public void Update()
        {
            // Each coin advances only when its controller's Update calls this.
            if (m_State != null)
            {
                m_State.Update();
            }
        }

        /// <summary>
        /// 遷移ステート：初期化処理.
        /// </summary>
        /// <param name="state"></param>
        private void StateInit_Begin(sysStateMachine state)
        {
            // Init only redirects, so a coin spends no visible time here.
            state.RequestState("bound");
        }

        /// <summary>
        /// 遷移ステート：跳ねる処理.
        /// </summary>
        /// <param name="state"></param>
        private void StateBound_Begin(sysStateMachine state)
        {
            // The coin sound plays when bouncing starts and again when the coin finishes.
            appSoundManager.instance.PlaySE("getCoin");
        }
        private void StateBound_Main(sysStateMachine state)
        {
            // At high speed the time limit is halved, from 2 to 1 second.
            float timeRate = m_Controller != null && m_Controller.isHighSpeed == true ? 0.5f : 1f;

			// 左右移動を空気抵抗で減速させる.
			m_Movement.x *= 0.999f;

            // 重力を加算.
			m_Movement.y += GRAVITY * sysTimerManager.DeltaTime;

            // 位置を更新する.
            m_Pos += m_Movement;

            // On landing the vertical speed is flipped and scaled by 0.8, so each bounce is lower
            // than the last.
            if (m_Pos.y <= m_GroundHeight)
            {
                // 地面に着地.
                m_Movement.y = -m_Movement.y * 0.8f;

                // Counts every update spent at or below the ground, not just the first touch.
                ++m_BoundCount;
                // The third landing triggers gathering; the position update below still runs in
                // this same tick.
                if (m_BoundCount > BOUND_MAX)
                {
                    // 強制終了してしまう.
                    state.RequestState("gather");
                }
            }

            // 表示位置を反映.
            if (m_Root != null)
            {
                // The root is moved in world space, not local space, matching how the spawn
                // position was copied.
                m_Root.transform.position = m_Pos;
            }

            // 2秒たったら強制的にやめさせる.
            if (state.time >= BOUND_LIMIT * timeRate)
            {
                // The time limit catches coins that bounce long without reaching three landings.
                state.RequestState("gather");
            }
        }

        private void StateBound_End(sysStateMachine state)
        {
        }

        /// <summary>
        /// 遷移ステート：回収開始.
        /// </summary>
        /// <param name="state"></param>
        private void StateGather_Begin(sysStateMachine state)
        {
            // Without a target there is nowhere to slide, so the coin finishes in place and still
            // reports its value.
            if (m_GatherTarget == null)
            {
                state.RequestState("end");

                return;
            }
            // The bounce's final position becomes the start point of the slide.
            m_GatherBeginPos = m_Pos;
        }
        private void StateGather_Main(sysStateMachine state)
        {
            // At high speed the slide takes 0.2 seconds instead of 0.4.
            float duration = m_Controller != null && m_Controller.isHighSpeed == true ? 0.2f : GATHER_DURATION;
            // For example 0.2 seconds into a 0.4 second slide gives 0.5, the midpoint;
            // Vector3.Lerp clamps the factor to 1 after that.
            float normalized_time = state.time <= 0f ? 0f : state.time / duration;

            // 回収位置から回収先へ線形補間で移動させる.
            m_Pos = Vector3.Lerp(m_GatherBeginPos, m_GatherTarget.transform.position, normalized_time);

            // 回収完了.
            if (normalized_time >= 1.0f)
            {
                // End is requested once the factor reaches 1, and the position is still set for
                // this tick.
                state.RequestState("end");
            }

            // The target's position is read every tick, so the coin follows a moving target.
            if (m_Root != null)
            {
                m_Root.transform.position = m_Pos;
            }
        }

        /// <summary>
        /// 遷移ステート：終了.
        /// </summary>
        /// <param name="state"></param>
        private void StateEnd_Begin(sysStateMachine state)
        {
            // Reports this coin's portion, so the owner can add it to a running coin display.
            if (m_OnFinished != null)
            {
                m_OnFinished(m_Value);
            }
            // The object is hidden rather than destroyed, and the coin stays in the controller's
            // list.
            if (m_Root != null)
            {
                m_Root.SetActive(false);
            }
            // Plays the same coin sound as at the start of the bounce, this time on arrival.
            appSoundManager.instance.PlaySE("getCoin");
        }
    }
    #endregion
}

/*
 * Runs the top menu bar. It loads the Panel_Home_Top prefab, binds its tab and header buttons to
 * touch events, and refreshes player level, name, stamina, orbs, coins, experience and tab badges
 * from appPlayerPrefs. A tab button either rolls the view controller back to that tab's layer, or
 * unwinds to homeMain and pushes a fresh top view, then syncs the toggle group so the highlighted
 * tab matches. Loading runs through the state machine, which builds the button container and the
 * open/close controller before buttons and labels are wired. A static instance field exposes the
 * most recently constructed menu to static callers such as SetGachaBlink.
 */
using System.Collections.Generic;
using UnityEngine;

public class appCommonMenuView : sysViewBase
{
	// 開閉Tweenグループ
	private static class OpenClose_MainState { public const int OPEN = 0; public const int MOVE = 3; }
	const long COIN_DISP_MAX = 9999999999; // 所持コインの表示最大値

	/// <summary>
	/// Each construction overwrites the static instance, so static helpers act on the latest menu.
	/// m_InputOuter starts true, so touches are processed until inputOuter turns it off.
	/// </summary>
	public appCommonMenuView(string id)
		: base(id)
	{
		instance = this;
		m_InputOuter = true;
	}

	public static appCommonMenuView instance = null;

	/// <summary>
	/// Event ids shared by SetupTouchEvent and SetupButton. MAX is not a button but the table size
	/// passed to touchEvent.Initialize, so new entries must go before it.
	/// </summary>
	enum TouchEvent
	{
		HOME = 0,	// ホーム
		UNIT,			// ユニット
		GACHA,			// ガチャ
		SHOP,			// ショップ
		FRIEND,			// フレンド
		OTHER,			// その他
		BUY_ORB,		// オーブ購入
		CHANGE_STAMINA,	// スタミナ更新
		MAX,
	}


	/// <summary>
	/// Write-only switch. While it is false, UpdateEvent discards pending touch events every frame
	/// instead of dispatching them.
	/// </summary>
	public bool	inputOuter { set { m_InputOuter = value; } }
	public override void Initialize(sysViewController controller)
	{
		base.Initialize(controller);

		// タッチイベント
		SetupTouchEvent();
	}

	public override void Release()
	{
		base.Release();
		// The null check lets Release run more than once without releasing the container twice.
		if(m_BtnContainer != null)
		{
			m_BtnContainer.Release();
			m_BtnContainer = null;
		}
		instance = null;
	}

	public override void UpdateEvent()
	{
		if (m_TouchEvent != null)
		{
			// Touches are dispatched only when the current layer accepts input and inputOuter has
			// not disabled the menu. Otherwise the queue is cleared rather than left pending, so
			// taps made while blocked are not replayed later.
			if(!viewController.GetCurrentLayer().isInput
			||  !m_InputOuter)
			{
				m_TouchEvent.Clear();
			}
			else
			{
				m_TouchEvent.Update();
			}
		}
	}

	public override void Update()
	{
		base.Update();

		// UI項目の更新
		UpdateParam();
	}



	public override void UpdateBackground()
	{
		base.UpdateBackground();
		// Refreshing here as well as in Update keeps the header values current while the view is
		// in the background.
		UpdateParam();
	}


	/// <summary>
	///	共通メニューを取得する.
	/// </summary>
	public static appCommonMenuView GetCommonMenuView()
	{
		// ホームシーンに存在すると仮定
		sysScene cur_scene = sysSceneManager.instance.current;
		// Returns null when there is no current scene or the scene has no homeMain layer;
		// otherwise it returns whatever menu view that layer holds.
		if(cur_scene != null)
		{
			sysViewLayer layer = cur_scene.viewController.GetLayer("homeMain");
			if(layer != null)
			{
				return layer.GetView<appCommonMenuView>();
			}
		}
		return null;
	}

	private void SetupTouchEvent()
	{
		// Sizes the dispatch table by MAX and registers one handler per event in group 0.
		// SetupButton later maps buttons to these same ids.
		touchEvent.Initialize((int)TouchEvent.MAX);
		touchEvent.SetProcess(0, TouchEvent.HOME, OnTouchHome);
		touchEvent.SetProcess(0, TouchEvent.UNIT, OnTouchUnit);
		touchEvent.SetProcess(0, TouchEvent.GACHA, OnTouchGacha);
		touchEvent.SetProcess(0, TouchEvent.SHOP, OnTouchShop);
		touchEvent.SetProcess(0, TouchEvent.FRIEND, OnTouchFriend);
		touchEvent.SetProcess(0, TouchEvent.OTHER, OnTouchOther);
		touchEvent.SetProcess(0, TouchEvent.BUY_ORB, OnTouchBuyOrb);
		touchEvent.SetProcess(0, TouchEvent.CHANGE_STAMINA, OnTouchChangeStamina);
	}

	// HOME ボタンタッチ時の処理
	private bool OnTouchHome(sysEventController.Message msg)
	{
		// Taps are ignored while the on-screen keyboard is visible, so tabs do not switch during
		// text entry. The handler returns false on every path.
		if(TouchScreenKeyboard.visible)
		{
			return false;
		}

		this.ChangeToHome();

		return false;
	}

	/// <summary>
	/// ホームページへの遷移.
	/// </summary>
	public void ChangeToHome()
	{
		// Does nothing when the home layer is already current. On a new day it leaves the toggles
		// untouched and pushes the title scene. Otherwise it rolls back to homeMain, highlights
		// the Home tab and plays the button sound.
		if(this.viewController.GetCurrentLayer().GetId() != "homeMain")
		{
			if(appPlayerPrefs.IsPassNewDay() == true)
			{
				if (sysSceneManager.instance.current != null)
				{
					// 0～5時までにログインなら、タイトルへ戻す
					sysSceneManager.instance.current.PushScene("title", true);
				}
			}
			else
			{
				this.viewController.Rollback("homeMain");
				this.SwitchToggle(m_HomeButtonToggle);
				appSoundManager.instance.PlaySE("btnNext");
			}
		}
	}

	/// <summary>
	/// ホームページへの遷移.強制的に遷移先ホームページのトグルを立てたい場合
	/// </summary>
	public void ChangeToHomeForce()
	{
		// Only highlights the Home tab; no navigation or sound happens here.
		this.SwitchToggle(m_HomeButtonToggle);
	}

	// ユニットボタン
	private bool OnTouchUnit(sysEventController.Message msg)
	{
		if (TouchScreenKeyboard.visible)
		{
			return false;
		}
		this.ChangeToUnit();
		return false;
	}

	public void ChangeToUnit()
	{
		// ユニットのレイヤーにして、ユニットTOPに移動
		sysViewLayer layer = this.viewController.GetLayer("unitTop");
		// If a unitTop layer exists, it rolls back to it only when the current view is not already
		// a unit top view, so tapping the active tab again is silent. Otherwise it unwinds to
		// homeMain and pushes a new view. Only this second path switches the toggle.
		if(layer != null)
		{
			// ユニットＴＯＰが開いてあるか
			appUnitTopView top_view = this.viewController.GetCurrentView<appUnitTopView>();
			if(top_view == null)
			{
				this.viewController.Rollback("unitTop");
				appSoundManager.instance.PlaySE("btnNext");
			}
		}
		else
		{
			this.viewController.Rollback("homeMain");
			this.viewController.ClosePush("unitTop", new appUnitTopView("unitTop"));
			this.SwitchToggle(m_UnitButtonToggle);
			appSoundManager.instance.PlaySE("btnNext");
		}
		// Cleared on both paths, including the case where nothing happens because the unit top
		// view is already current.
		appHomeParams.Instance.IsQuest = false;
	}

	// ガチャボタン
	private bool OnTouchGacha(sysEventController.Message msg)
	{
		if (TouchScreenKeyboard.visible)
		{
			return false;
		}

		this.ChangetoGacha();
		return false;
	}

	/// <summary>
	/// ガチャ画面への遷移
	/// </summary>
	public void ChangetoGacha()
	{
		// ガチャのレイヤーにして、ガチャTOPに移動
		sysViewLayer layer = this.viewController.GetLayer("gachaTop");
		// Uses the same reuse-or-push pattern as ChangeToUnit, applied to the gachaTop layer. Only
		// the push path switches the tab toggle, and here the sound plays before the toggle
		// switches.
		if(layer != null)
		{
			appGachaTopView top_view = this.viewController.GetCurrentView<appGachaTopView>();
			if(top_view == null)
			{
				this.viewController.Rollback("gachaTop");
				appSoundManager.instance.PlaySE("btnNext");
			}
		}
		else
		{
			this.viewController.Rollback("homeMain");
			this.viewController.ClosePush("gachaTop", new appGachaTopView("gachaTop"));
			appSoundManager.instance.PlaySE("btnNext");
			this.SwitchToggle(m_GachaButtonToggle);
		}
	}

	// ショップボタン
	private bool OnTouchShop(sysEventController.Message msg)
	{
		if (TouchScreenKeyboard.visible)
		{
			return false;
		}

		this.ChangeToShop();
		return false;
	}

	// ショップ画面への遷移
	public void ChangeToShop()
	{
		// ショップのレイヤーにして、ショップTOPに移動
		sysViewLayer layer = this.viewController.GetLayer("shopTop");
		// Shop version of the reuse-or-push navigation. The shop toggle is switched only when a
		// new shopTop view is pushed.
		if (layer != null)
		{
			appShopTopView top_view = this.viewController.GetCurrentView<appShopTopView>();
			if (top_view == null)
			{
				this.viewController.Rollback("shopTop");
				appSoundManager.instance.PlaySE("btnNext");
			}
		}
		else
		{
			this.viewController.Rollback("homeMain");
			this.viewController.ClosePush("shopTop", new appShopTopView("shopTop"));
			appSoundManager.instance.PlaySE("btnNext");
			this.SwitchToggle(m_ShopButtonToggle);
		}
	}

	// フレンドボタン
	private bool OnTouchFriend(sysEventController.Message msg)
	{
		if (TouchScreenKeyboard.visible)
		{
			return false;
		}

		this.ChangeToFriend();
		return false;
	}

	// フレンド画面への遷移
	public void ChangeToFriend()
	{
		// フレンドのレイヤーにして、フレンドTOPに移動
		sysViewLayer layer = this.viewController.GetLayer("friendTop");
		// Friend version of the same navigation, with the toggle switched only on the push path.
		if (layer != null)
		{
			appFriendTopView top_view = this.viewController.GetCurrentView<appFriendTopView>();
			if (top_view == null)
			{
				this.viewController.Rollback("friendTop");
				appSoundManager.instance.PlaySE("btnNext");
			}
		}
		else
		{
			this.viewController.Rollback("homeMain");
			this.viewController.ClosePush("friendTop", new appFriendTopView("friendTop"));
			appSoundManager.instance.PlaySE("btnNext");
			this.SwitchToggle(m_FriendButtonToggle);
		}
	}

	// その他ボタン
	private bool OnTouchOther(sysEventController.Message msg)
	{
		if (TouchScreenKeyboard.visible)
		{
			return false;
		}

		this.ChangeToOther();
		return false;
	}

	// その他画面への遷移
	public void ChangeToOther()
	{
		// その他のレイヤーにして、その他TOPに移動
		sysViewLayer layer = this.viewController.GetLayer("otherTop");
		// Other-tab version of the same navigation, with the toggle switched only on the push
		// path.
		if (layer != null)
		{
			appOtherTopView top_view = this.viewController.GetCurrentView<appOtherTopView>();
			if (top_view == null)
			{
				this.viewController.Rollback("otherTop");
				appSoundManager.instance.PlaySE("btnNext");
			}
		}
		else
		{
			this.viewController.Rollback("homeMain");
			this.viewController.ClosePush("otherTop", new appOtherTopView("otherTop"));
			appSoundManager.instance.PlaySE("btnNext");
			this.SwitchToggle(m_OtherButtonToggle);
		}
	}

	private bool OnTouchBuyOrb(sysEventController.Message msg)
	{
		if (TouchScreenKeyboard.visible)
		{
			return false;
		}

		// ショップレイヤーまで戻る
		sysViewLayer layer = viewController.GetLayer("shopTop");
		// The age verification view pushed below then sits either over the shop layer or over the
		// home page, with the home background re-enabled.
		if (layer != null)
		{
			viewController.Rollback("shopTop");
		}
		else
		{
			// ホームへ戻る
			this.ChangeToHome();
			layer = viewController.GetLayer("homeMain");
			if (layer != null)
			{
				// ホームの背景を表示
				appHomeMainView home_main = layer.GetView<appHomeMainView>();
				if( home_main != null){
					home_main.SetBackgroundActive(true);
				}
			}
		}

		// Pushed on both paths, with the flag false and the return layer name homeMain passed to
		// the view as given.
		viewController.ClosePush("ageVeification", new appShopAgeVeificationView("ageVeification", false, "homeMain"));
		appSoundManager.instance.PlaySE("btnNext");

		return false;
	}

	private bool OnTouchChangeStamina(sysEventController.Message msg)
	{
		int stamina = appPlayerPrefs.GetStamina() + appPlayerPrefs.playerData.extend_stamina;
		int stamina_max = appPlayerPrefs.GetStaminaMax();
		// The displayed stamina includes extend_stamina, so the mode switch is refused once that
		// sum reaches the maximum, e.g. 55 + 5 against a maximum of 60.
		if(stamina >= stamina_max)
		{
			return false;
		}
		// Flips between showing the time until full stamina and the countdown for the current
		// cycle. UpdateParam reads this flag on its next call.
		m_IsStaminaToFull = !m_IsStaminaToFull;
		appSoundManager.instance.PlaySE("btnNext");
		return false;
	}

	private void SwitchToggle(appToggle toggle)
	{
		// Switches only when the toggle is not already active, so navigating to the current tab
		// does not trigger the group again.
		if(m_TglGrp != null
		&& toggle != null
		&& !toggle.IsActivate)
		{
			m_TglGrp.Switch(toggle);
		}
	}

	public override void OnActiveEnable()
	{
		base.OnActiveEnable();

		// Badges are recomputed on activation and in SetupUI, not per frame. UpdateParam leaves
		// them untouched.
		BadgeRefresh();
	}

	private void SetupButton()
	{
		if(m_BtnContainer == null)
		{
			return;
		}

		UIButtonViewMessage btn_msg = null;

		// HOME ボタン
		btn_msg = m_BtnContainer.BindButtonToEvent("btn_Home", TouchEvent.HOME);
		if( btn_msg != null)
		{
			// Each tab button's appToggle is kept so the navigation methods can highlight it. A
			// missing button leaves its field null, which SwitchToggle tolerates.
			m_HomeButtonToggle = btn_msg.GetComponent<appToggle>();
		}
		btn_msg = m_BtnContainer.BindButtonToEvent("btn_unit", TouchEvent.UNIT);
		if( btn_msg != null)
		{
			m_UnitButtonToggle = btn_msg.GetComponent<appToggle>();
		}
		btn_msg = m_BtnContainer.BindButtonToEvent("btn_gacha", TouchEvent.GACHA);
		if( btn_msg != null)
		{
			m_GachaButtonToggle = btn_msg.GetComponent<appToggle>();
		}
		btn_msg = m_BtnContainer.BindButtonToEvent("btn_shop", TouchEvent.SHOP);
		if( btn_msg != null)
		{
			m_ShopButtonToggle = btn_msg.GetComponent<appToggle>();
		}
		btn_msg = m_BtnContainer.BindButtonToEvent("btn_friend", TouchEvent.FRIEND);
		if (btn_msg != null)
		{
			m_FriendButtonToggle = btn_msg.GetComponent<appToggle>();
		}
		btn_msg = m_BtnContainer.BindButtonToEvent("btn_other", TouchEvent.OTHER);
		if (btn_msg != null)
		{
			m_OtherButtonToggle = btn_msg.GetComponent<appToggle>();
		}

		// The orb purchase and stamina buttons raise events but carry no toggle.
		m_BtnContainer.BindButtonToEvent("btn_Plus", TouchEvent.BUY_ORB);
		m_BtnContainer.BindButtonToEvent("btn_Stamina", TouchEvent.CHANGE_STAMINA);
	}
	private void SetupUI()
	{
		GameObject obj;

		// Every lookup is optional. A child that is not found leaves its field null, and
		// UpdateParam skips that label.
		obj = NGUIUtil.FindChildAll(m_BtnContainer.RootObject, "PlayerName");
		if(obj != null)
		{
			m_LabelPlayerLv = NGUIUtil.FindChildComponentAll<UILabel>(obj, "Level");
			m_LabelPlayerName = NGUIUtil.FindChildComponentAll<UILabel>(obj, "PlayerName");
		}

		obj = NGUIUtil.FindChildAll(m_BtnContainer.RootObject, "btn_Stamina");
		if(obj != null)
		{
			m_LabelStaminaLeftTime = NGUIUtil.FindChildComponentAll<UILabel>(obj, "StaminaTimeLabel");
			m_LabelStaminaAmt = NGUIUtil.FindChildComponentAll<UILabel>(obj, "StaminaLabel");
			m_GaugeStamina = NGUIUtil.FindChildComponentAll<UISprite>(obj, "gause");
		}

		obj = m_BtnContainer.RootObject;
		if(obj != null)
		{
			m_LabelDia = NGUIUtil.FindChildComponentAll<UILabel>(obj, "JewelLabel");
			m_LabelCoin = NGUIUtil.FindChildComponentAll<UILabel>(obj, "CoinLabel");

			// Title;
			m_Title = NGUIUtil.FindChildComponentAll<UILabel>(obj, "PlayerTitle", true);
			// The title label is hidden during setup, and nothing in this class shows it again.
			if(m_Title != null){
				m_Title.gameObject.SetActive(false);
			}

			// 次のレベルまでの経験値
			m_ExpQuantity = NGUIUtil.FindChildComponentAll<UILabel>(obj, "exp_quantity", true);
			// 経験値を表すゲージ
			m_ExpGauge = NGUIUtil.FindChildComponentAll<UISprite>(obj, "LevelGause", true);
		}


		// タブ切り替え
		m_TglGrp = new appToggleGroupController();
		if(m_TglGrp != null)
		{
			// obj still holds the container root here, so the toggles and badges are looked up
			// under that root.
			m_TglGrp.Initialize(NGUIUtil.FindChildAll(obj, "Toggles"));
			m_TglGrp.SetCloseFlag(true);
		}

		// ユニットバッジ
		m_UnitBadge = new appUIBadge(NGUIUtil.FindChildAll(obj, "BadgeUnit", true));
		// ガチャバッジ
		m_GachaBadge = new appUIBadge(NGUIUtil.FindChildAll(obj, "BadgeGacha", true));
		// フレンドバッジ
		m_FriendBadge = new appUIBadge(NGUIUtil.FindChildAll(obj, "BadgeFriend", true));

		// Badges are filled as soon as they exist rather than waiting for the next OnActiveEnable.
		BadgeRefresh();

		// GameObject.Find searches the scene by name among active objects. When home_BG is absent,
		// both background fields stay null and SetHomeMainBg does nothing.
		GameObject panel_home_bg = GameObject.Find("home_BG");
		if(panel_home_bg != null)
		{
			m_HomeMainBg = NGUIUtil.FindChildAll(panel_home_bg, "bg_home_main", true);
			m_GachaMainBg = NGUIUtil.FindChildAll(panel_home_bg, "bg_gacha_main", true);
		}
		SetHomeMainBg();

		// The marker blinks only while the gacha count is zero. SetGachaBlink reaches it through
		// the static instance and needs m_OpenClose, which StateLoad_End creates before calling
		// SetupUI.
		m_GachaBlinkObj = NGUIUtil.FindChildAll(m_BtnContainer.RootObject, "Tutorial_Blink");

		// チュートリアル中ならボタンを点滅
		SetGachaBlink(appPlayerPrefs.GetGachaCount() == 0);
	}

	// ガチャのタイトルアイコンの点滅を付ける or 消す
	public static void SetGachaBlink(bool isActive)
	{
		// Showing the marker also opens the OPEN tween group, while hiding it only deactivates the
		// object. Does nothing when no blink object was found.
		if (instance.m_GachaBlinkObj != null)
		{
			if (isActive == true)
			{
				instance.m_GachaBlinkObj.SetActive(true);
				instance.m_OpenClose.Open(OpenClose_MainState.OPEN);
			}
			else
			{
				instance.m_GachaBlinkObj.SetActive(false);
			}
		}
	}

	// 初期化
	public void InitializeParam()
	{
		UpdateParam();
	}

	/// <summary>
	/// Recomputes every header value from appPlayerPrefs on each call and writes only the labels
	/// that SetupUI found.
	/// </summary>
	public void UpdateParam()
	{
		// プレイヤー関連
		int player_lv = appPlayerPrefs.playerData.rank;	// Lv.
		string player_name = appPlayerPrefs.playerData.name;
		if(m_LabelPlayerLv != null)
		{
			NGUIUtil.SetNumToText(m_LabelPlayerLv, player_lv);
		}
		if(m_LabelPlayerName != null)
		{
			m_LabelPlayerName.text = player_name;
		}

		// スタミナ
		int stamina = appPlayerPrefs.GetStamina() + appPlayerPrefs.playerData.extend_stamina;
		int stamina_max = appPlayerPrefs.GetStaminaMax();
		long stamina_recover_time = appPlayerPrefs.GetStaminaRecoverTimeSec();
		if(m_LabelStaminaAmt != null)
		{
			m_LabelStaminaAmt.text = stamina + " / " + stamina_max;
			m_LabelStaminaAmt.color = stamina > stamina_max ? Color.yellow : Color.white;	// スタミナが現在のスタミナ上限を超過していたら色を変える.
		}
		if(m_GaugeStamina != null)
		{
			// Gauge fill is current stamina over the maximum, e.g. 30 / 60 gives 0.5. Because the
			// sum includes extend_stamina, the value exceeds 1 when stamina is over the maximum.
			m_GaugeStamina.fillAmount = (float)stamina / (float)stamina_max;
		}
		if(m_LabelStaminaLeftTime != null)
		{
			// A recovery time of zero or less shows MAX in either display mode.
			if( stamina_recover_time <= 0)
			{
				m_LabelStaminaLeftTime.text = "MAX";
			}
			else
			{
				string recv_time = string.Empty;
				if(m_IsStaminaToFull == true)
				{
					// Full-recovery mode shows the whole remaining time as hh:mm:ss, e.g. 3725
					// seconds gives 01:02:05.
					int hour = (int)(stamina_recover_time / 60 / 60);
					int min = (int)(stamina_recover_time / 60 % 60);
					int sec = (int)stamina_recover_time % 60;
					recv_time = (hour).ToString("00") + ":" + (min).ToString("00") + ":" + (sec).ToString("00");
				}
				else
				{
					// The cycle mode takes the remaining seconds modulo the system constant stmn,
					// or 180 when that constant is not positive. For example, 500 % 180 = 140,
					// shown as 02:20.
					int recv_sec = appCommonParam.GetConstInt(appCommonParam.Category.SYSTEM, "stmn");
					if(recv_sec <= 0){
						recv_sec = 180;
					}
					int recv_time_sec = (int)(stamina_recover_time % recv_sec);
					int min = recv_time_sec / 60;
					int sec = recv_time_sec % 60;
					recv_time = (min).ToString("00") + ":" + (sec).ToString("00");
				}
				m_LabelStaminaLeftTime.text = recv_time;
			}
		}

		// オーブの総数
		int dia_current = appPlayerPrefs.playerData.totalMoney;
		// コイン
		long coin = appPlayerPrefs.playerData.coin;
		if(m_LabelDia != null)
		{
			NGUIUtil.SetNumToText(m_LabelDia, dia_current);
		}
		if(m_LabelCoin != null)
		{
			// Coins above COIN_DISP_MAX are clamped and marked with a plus, e.g. 12345678901 shows
			// as 9,999,999,999+. The #,0 format uses current-culture group separators and prints 0
			// for zero.
			long disp_coin = COIN_DISP_MAX;
			bool is_plus = coin > COIN_DISP_MAX;
			long str_coin = is_plus ? disp_coin : coin;
			string text_coin = string.Format("{0:#,0}", str_coin);
			if( is_plus ) { text_coin += "+"; }
			m_LabelCoin.text = text_coin;
		}

		// 経験値
		if(m_ExpQuantity != null)
		{
			// Remaining exp is the next rank's threshold minus current experience, and the gauge
			// shows progress within the current band. For example, thresholds 100 and 250 with 160
			// experience give 90 remaining and a fill of 60 / 150 = 0.4.
			appPlayerParam.Rank current = appPlayerParam.GetRank(appPlayerPrefs.playerData.rank);
			appPlayerParam.Rank next = appPlayerParam.GetRank(appPlayerPrefs.playerData.rank + 1);
			if(current != null && next != null)
			{
				long next_exp = next.GetExp() - appPlayerPrefs.playerData.experience;
				m_ExpQuantity.text = next_exp.ToString();

				long term_exp = next.GetExp() - current.GetExp();	// プレイヤーランク間の幅
				long now_exp = appPlayerPrefs.playerData.experience - current.GetExp();	// プレイヤーランク間のどこにいるか
				if(m_ExpGauge != null)
				{
					m_ExpGauge.fillAmount = (float)now_exp / (float)term_exp;
				}
			}
			else
			{
				// When either rank record is missing, the label shows 0 and the gauge is full.
				m_ExpQuantity.text = "0";
				if(m_ExpGauge != null)
				{
					m_ExpGauge.fillAmount = 1;
				}
			}
		}
	}

	public void CloseToggle()
	{
		if(m_TglGrp != null )
		{
			m_TglGrp.Close();
		}
	}

	public void BadgeRefresh()
	{
		if(m_UnitBadge != null)
		{
			bool is_great_success = false;
			appNetworkElement.DataGameEvent[] evt_list = appPlayerPrefs.gameEventDatas;
			if(evt_list != null)
			{
				// Looks for the first GreatSuccessUp event with a positive value whose window,
				// inclusive at both ends, contains the current time.
				appNetworkElement.DataGameEvent evt 
				= System.Array.Find(evt_list, o =>
				{
					if(o.type_id != appNetworkElement.DataGameEvent.EventType.GreatSuccessUp )
					{
						return false;
					}
					if(o.value <= 0)
					{
						return false;
					}

					long current = appNetworkElement.GetCurrentTime();
					if(current < o.start_at)
					{
						return false;
					}
					if(current > o.end_at)
					{
						return false;
					}
					return true;
				});

				// 強化成功イベントがある
				is_great_success = appNetworkUtil.IsValidServerId((long)evt.type_id);
			}
			if(is_great_success)
			{
				m_UnitBadge.Activate();
			}
			else
			{
				m_UnitBadge.Deactivate();
			}
		}

		if(m_GachaBadge != null)
		{
			bool is_show_badge = false;
			appNetworkElement.DataGachaLineup[] lineups = appPlayerPrefs.gachaLineupDatas;
			if(lineups != null)
			{
				long now = appNetworkElement.GetCurrentTime();
				List<appNetworkElement.DataGachaProduct> products = new List<appNetworkElement.DataGachaProduct>();
				foreach(appNetworkElement.DataGachaLineup lineup in lineups)
				{
					// 開催中のラインナップのみ
					if(lineup.start_at <= now && now < lineup.end_at && lineup.gacha_products != null)
					{
						foreach(appNetworkElement.DataGachaProduct product in lineup.gacha_products)
						{
							if(product.consume_item.item_type == 10)
							{
								products.Add(product);
							}
						}
					}
				}

				if(products.Count > 0)
				{
					// 消費数の少ない順
					products.Sort((lhs, rhs) => lhs.consume_item.cnt - rhs.consume_item.cnt);
					int cost = products[0].consume_item.cnt;
					int friend_point = appPlayerPrefs.playerData.friend_point;
					// 引ける回数
					int num = (friend_point > 0 && cost > 0) ? friend_point / cost : 0;
					num = Mathf.Clamp(num, 0, 99);
					if(num > 0)
					{
						is_show_badge = true;
						m_GachaBadge.Activate();
						m_GachaBadge.SetNum(num);
					}
				}
			}
			if(!is_show_badge)
			{
				m_GachaBadge.Deactivate();
			}
		}

		if(m_FriendBadge != null)
		{
			bool is_show_badge = false;
			appNetworkElement.DataFriend[] receivedFriends = appPlayerPrefs.receivedFriendDatas;
			// Pending received requests alone show the badge. The per-friend new-flag scan runs
			// only when there are none.
			is_show_badge |= (receivedFriends != null && receivedFriends.Length > 0);

			if(!is_show_badge)
			{
				appNetworkElement.DataFriend[] friends = appPlayerPrefs.GetFriends();
				if(friends != null)
				{
					foreach(appNetworkElement.DataFriend data in friends)
					{
						// One new friend is enough to show the badge, though the loop still visits
						// every friend.
						is_show_badge |= (appPlayerPrefs.IsFriendFlagNew(data.friend_user.id));
					}
				}
			}

			if(is_show_badge)
			{
				m_FriendBadge.Activate();
			}
			else
			{
				m_FriendBadge.Deactivate();
			}

		}
	}

	// 共通メニューを表示する.
	public void OpenUI()
	{
		// Only the MOVE tween group is opened. Does nothing before StateLoad_End has created the
		// controller.
		if(m_OpenClose != null)
		{
			m_OpenClose.Open(OpenClose_MainState.MOVE);
		}
	}

	// 共通メニューを非表示にする.
	public void CloseUI()
	{
		if(m_OpenClose != null)
		{
			m_OpenClose.Close(OpenClose_MainState.MOVE);
		}
	}

	// Homeの画面用の背景を表示する
	public void SetHomeMainBg()
	{
		// SetHomeMainBg and SetGachaMainBg each show one background and hide the other, skipping
		// any that were not found.
		if(m_HomeMainBg != null)
		{
			m_HomeMainBg.SetActive(true);
		}
		if(m_GachaMainBg != null)
		{
			m_GachaMainBg.SetActive(false);
		}
	}

	// ガチャの画面用の背景を表示する
	public void SetGachaMainBg()
	{
		if(m_HomeMainBg != null)
		{
			m_HomeMainBg.SetActive(false);
		}
		if(m_GachaMainBg != null)
		{
			m_GachaMainBg.SetActive(true);
		}
	}



	/// <summary>
	/// Created in StateLoad_End from the loaded prefab. Most setup and state methods read its
	/// RootObject.
	/// </summary>
	private appUIButtonContainer m_BtnContainer;
	private appUiOpenCloseController m_OpenClose;

	// プレイヤーのレベル関連
	private UILabel m_LabelPlayerLv;
	private UILabel m_LabelPlayerName;
	// プレイヤーのスタミナ関連
	private UILabel m_LabelStaminaLeftTime;
	private UILabel m_LabelStaminaAmt;
	private UISprite m_GaugeStamina;
	/// <summary>
	/// Stamina timer mode: true shows the time until full, false the current cycle. The stamina
	/// button toggles it.
	/// </summary>
	private bool m_IsStaminaToFull = false;

	private UILabel m_LabelDia;
	private UILabel m_LabelCoin;

	private UILabel m_Title;
	private UILabel m_ExpQuantity;
	private UISprite m_ExpGauge;

	/// <summary>
	/// Groups the tab toggles; SwitchToggle and CloseToggle act on it.
	/// </summary>
	private appToggleGroupController m_TglGrp;

	private appUIBadge m_UnitBadge;
	private appUIBadge m_GachaBadge;
	private appUIBadge m_FriendBadge;
	private appToggle m_HomeButtonToggle;
	private appToggle m_UnitButtonToggle;
	private appToggle m_GachaButtonToggle;
	private appToggle m_ShopButtonToggle;
	private appToggle m_FriendButtonToggle;
	private appToggle m_OtherButtonToggle;

	// インゲーム開始時のメインメニューの表示・非表示.
	private bool m_InputOuter = true;

	// Homeメインの背景Obj
	private GameObject m_HomeMainBg=null;
	// ガチャ告知の背景Obj
	private GameObject m_GachaMainBg = null;

	private GameObject m_GachaBlinkObj = null;

	protected override void StateChange(sysStateMachine state)
	{
	}

	protected override void StateLoad_Begin(sysStateMachine state)
	{
		// ボタンコンテナロード
		m_Requests.Add("cmnInfo", appAsset.loader.BlockLoadBuiltin(true, "Prefabs/UI/Home/Panel_Home_Top.prefab"));
	}

	protected override void StateLoad_Main(sysStateMachine state)
	{
		base.StateLoad_Main(state);
	}

	protected override void StateLoad_End(sysStateMachine state)
	{
		base.StateLoad_End(state);

		// ボタンコンテナセットアップ
		m_BtnContainer = appUIUtil.SetupButtonContainer(m_Requests.Get("cmnInfo"), GetId());

		// 開閉
		m_OpenClose = new appUiOpenCloseController();

		m_OpenClose.Initialize(m_BtnContainer.RootObject);

		// ボタンとイベントをセットアップ
		SetupButton();

		// UIをセットアップ
		SetupUI();

		// 初期化
		InitializeParam();

		// ２週目以降にstateがloadの時にHomeMainを表示することがあるため一度非アクティブにする
		m_BtnContainer.RootObject.SetActive(false);
	}

	protected override void StateOpen_Begin(sysStateMachine state)
	{
		// Reactivates the root that was hidden at the end of loading, then starts the default open
		// tween.
		m_BtnContainer.RootObject.SetActive(true);
		m_OpenClose.Open();
	}

	protected override void StateOpen_Main(sysStateMachine state)
	{
		// Polled each frame until the tween reports open, then the state moves to main.
		if( m_OpenClose.IsOpened )
		{
			state.RequestState("main");
		}
	}

	protected override void StateOpen_End(sysStateMachine state)
	{
		base.StateOpen_End(state);
	}

	protected override void StateClose_Begin(sysStateMachine state)
	{
		m_OpenClose.Close();
	}

	protected override void StateClose_Main(sysStateMachine state)
	{
		// Close mirrors open: it is polled until the tween reports closed and then moves to idle,
		// after which StateClose_End sets m_CloseEnd.
		if( m_OpenClose.IsClosed )
		{
			state.RequestState("idle");
		}
	}

	protected override void StateClose_End(sysStateMachine state)
	{
		m_CloseEnd = true;
	}

	protected override void StateMain_Begin(sysStateMachine state)
	{
		base.StateMain_Begin(state);
	}

	protected override void StateMain_Main(sysStateMachine state)
	{
	}

	protected override void StateMain_End(sysStateMachine state)
	{
		base.StateMain_End(state);
	}
}

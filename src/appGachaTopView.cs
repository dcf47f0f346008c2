/*
 * Shows the gacha top screen as a view driven by a state machine: after loading the menu prefab it
 * may sync server time, keeps only the cached lineups open right now, loads their atlases, then
 * builds or refreshes one cloned lineup panel per lineup and opens it with tweens. Each panel is
 * wrapped in a UILineup that fills labels, a badge and a random banner and keeps the lineup data
 * that button handlers look up by lineup_index and product_index. Pressing a product runs a box
 * check and a confirmation dialog; confirming sets m_GachaPlayPhase, which StateMain_Main advances
 * each frame through an optional time sync, the period and cost checks in OnPlay and finally a
 * play request. A success or a status-2000 error updates player data, auto-locks new characters at
 * or above a rarity threshold and pushes the direction view.
 */
using UnityEngine;
using System.Collections.Generic;

public class appGachaTopView : sysViewBase {
  //================================================================================
  // 定数(コード内でのみ使用)
  //================================================================================
  private enum Phase {
    /// <summary>
    /// Progress of one play attempt, read each frame by StateMain_Main; OnPlayPre starts it at
    /// AdjustTime from WaitPushPlay or PostPlay, and WaitConnect holds it while a time-sync request
    /// or a return to title is pending.
    /// </summary>
    WaitPushPlay = 0,
    WaitConnect,
    AdjustTime,
    CheckPlay,
    Play,
    PostPlay,
  }

  /// <summary>
  /// Event ids registered in SetupTouchEventGacha; MAX is the count passed to
  /// touchEvent.Initialize, so new ids belong before it.
  /// </summary>
  private enum TouchEvent {
    PLAY = 0,
    DETAIL,
    CLOSE,
    MAX,
  }

  //================================================================================
  // データメンバ(間借りデータを含む)
  //================================================================================

  // NGUIオブジェクト
  private appUIButtonContainer  m_BtnContainerGacha;  //!< ガチャ画面ボタンコンテナ
  /// <summary>
  /// Drives the open and close tweens of the button container root; created in StateLoad_End and
  /// cleared in Release, so the open and close states rely on the load state having run.
  /// </summary>
  private appUiOpenCloseController m_OpenClose;
  /// <summary>
  /// Found once in SetupUIGacha; it stays null if the prefab has no child named "Scroll View", and
  /// the scroll toggling is then skipped.
  /// </summary>
  private UIScrollView  m_Scroll;
  /// <summary>
  /// Result of CheckPungle for the product chosen in OnTouchPlay; OnPlay reads it to choose between
  /// the shortage dialog and the play request.
  /// </summary>
  private bool          m_IsPungle;

  // 通信に関するパラメータ
  private bool          m_IsTimeCheck = true;
  /// <summary>
  /// Set by OnPlayError on status 2000; PushGachaResultView then calls SetMaintenance on the
  /// direction view.
  /// </summary>
  private bool          m_IsReceivedMaintenance = false;

  private appGachaTopView.Phase m_GachaPlayPhase = Phase.WaitPushPlay;
  /// <summary>
  /// Direction type picked from the chosen product's consume item in OnTouchPlay and handed to the
  /// direction view.
  /// </summary>
  private appHomeGachaDirectionView.GachaType m_Type;


  //================================================================================
  // 内部クラス
  //================================================================================
  private class UILineup {
    //==============================================================================
    // 定数
    //==============================================================================
    // ガチャプロダクトが二つまで(単発と10連ガチャ)と想定
    private const int PRODUCTS_MAX = 2;
    //==============================================================================
    // 変数
    //==============================================================================
    private GameObject m_Root = null;
    /// <summary>
    /// Child widgets of one cloned lineup panel; any of them may be missing from the panel, so the
    /// methods below check each one before use.
    /// </summary>
    private UILabel m_Header = null;
    private UILabel m_Footer = null;
    private appUIBadge m_Badge = null;
    private UISprite m_Banner = null;
    /// <summary>
    /// One label per product button Btn01, Btn02; products past this length get no label in Setup.
    /// </summary>
    private UILabel[] m_ButtonLabels = new UILabel[PRODUCTS_MAX];
    /// <summary>
    /// The lineup last passed to Setup, or an empty one after Reset; the touch handlers read ids
    /// and products from here, not from m_Lineups.
    /// </summary>
    private appNetworkElement.DataGachaLineup m_Data = new appNetworkElement.DataGachaLineup();
    /// <summary>
    /// Consume item type of the single-draw product, set in Setup and reset to NONE.
    /// </summary>
    private appCommonParam.ItemType m_UseItemType;
    //==============================================================================
    // プロパティ
    //==============================================================================
    public GameObject root { get { return m_Root; } }
    public appNetworkElement.DataGachaLineup data { get { return m_Data; } }
    /// <summary>
    /// Both flags reflect only the product with quantity 1; a lineup without a valid one keeps NONE
    /// and both are false.
    /// </summary>
    public bool isUseOrb { get { return m_UseItemType == appCommonParam.ItemType.MONEY; } }
    public bool isUseFriendPoint { get { return m_UseItemType == appCommonParam.ItemType.FRIEND_POINT; } }
    //==============================================================================
    public UILineup(GameObject root) {
      // Looks up the child widgets once so Setup and Reset can be called again on every refresh of
      // the same panel.
      m_Root = root;

      m_Header = NGUIUtil.FindChildComponentAll<UILabel>(root, "Header", true);
      m_Footer = NGUIUtil.FindChildComponentAll<UILabel>(root, "Footer", true);
      m_Badge = new appUIBadge(NGUIUtil.FindChildAll(root, "BatchBanner", true));

      m_Banner = NGUIUtil.FindChildComponentAll<UISprite>(root, "LimitedGachaBanner");
      for(int i = 0;i < m_ButtonLabels.Length;i++) {
        // Button children are named Btn01, Btn02 and so on, from i + 1 formatted to two digits; a
        // missing button leaves its label slot null.
        GameObject btn = NGUIUtil.FindChildAll(root, "Btn" + (i + 1).ToString("00"), true);
        if(btn != null) m_ButtonLabels[i] = NGUIUtil.FindChildComponentAll<UILabel>(btn, "Label", true);
      }
    }
    //----------------------------------------------------------------------------
    public bool Setup(appNetworkElement.DataGachaLineup data) {
      // Reset first so a lineup with fewer products or no banner keeps no text, badge or sprite
      // from the previous one.
      this.Reset();
      // The data is kept even when the id check below fails, so m_Data mirrors the last input; the
      // return value only tells whether the panel was filled.
      m_Data = data;

      if(!appNetworkUtil.IsValidServerId(data.id)) return false;

      // ヘッダー部
      if(m_Header != null) m_Header.text = data.header;
      if(m_Footer != null) m_Footer.text = data.footer;

      // ボタン部
      appNetworkElement.DataGachaProduct[] products = data.gacha_products;
      // Starts as an empty product so the badge section sees no single draw unless the loop finds
      // one.
      appNetworkElement.DataGachaProduct oneProduct = new appNetworkElement.DataGachaProduct();
      // If more than one valid product has quantity 1, the last one becomes oneProduct.
      for(int i = 0;products != null && i < products.Length;i++) {
        appNetworkElement.DataGachaProduct product = products[i];
        // Skipped products still use up their index, so labels stay matched to Btn01, Btn02 by
        // array position.
        if(!appNetworkUtil.IsValidServerId(products[i].id)) continue;

        UILabel label = (m_ButtonLabels != null && i < m_ButtonLabels.Length) ? m_ButtonLabels[i] : null;
        if(label != null) label.text = product.title;

        // 単発ガチャのデータを覚えておく
        if(product.quantity == 1) oneProduct = product;
      }

      // バッジ部. フレンドポイントで引けるガチャのみ表示する
      {
        bool isActive = false;
        int badgeNum = 0;
        if(appNetworkUtil.IsValidServerId(oneProduct.id)) {
          appNetworkElement.DataItem use_item = oneProduct.consume_item;
          appCommonParam.ItemType item_type = (appCommonParam.ItemType)(use_item.item_type);
          switch(item_type) {
            // フレンドポイントガチャ
            case appCommonParam.ItemType.FRIEND_POINT:
              // Number of draws the friend points cover, by integer division: 250 points at a cost
              // of 100 gives 2; a cost of zero or less gives 0 instead of dividing by zero.
              badgeNum = (use_item.cnt > 0) ? (appPlayerPrefs.playerData.friend_point / use_item.cnt) : 0; // バッジ計算
              isActive = (badgeNum > 0);
              break;

            default:
              break;
          }
          // このUIは使用するアイテムごとでほぼ変化する
          m_UseItemType = item_type;
        }

        if(m_Badge != null) {
          if(isActive) {
            m_Badge.Activate();
            // The shown count is clamped to 0..99, so 150 possible draws display as 99.
            m_Badge.SetNum(Mathf.Clamp(badgeNum, 0, 99));
          }
          else {
            m_Badge.Deactivate();
          }
        }
      }

      // バナー部
      if(m_Banner != null) {
        // The banner atlas is found by the lineup's asset key, which StateAtlasLoad_Begin loaded;
        // if it isn't found the banner keeps the empty sprite name set by Reset.
        appUIAtlasContainer.TexInfo atlasInfo = appUIAtlasContainer.instance.GetTexInfo(data.asset);
        if(atlasInfo != null) {
          m_Banner.atlas = atlasInfo.atlas;
          if(data.banners != null && data.banners.Length > 0) {
            // Picks one banner at random on each Setup: with three names, Random.Range(0, 1000)
            // gives 0..999, and 500 % 3 = 2 selects the third.
            int num = (Random.Range(0, 1000) % data.banners.Length);
            string texName = data.banners[num];
            m_Banner.spriteName = texName;
            UIButton imgButton = m_Banner.GetComponent<UIButton>();
            // Keeps the attached UIButton's sprite in step with the new spriteName.
            if(imgButton != null) NGUIUtil.ChangeSprite(imgButton, texName);
          }
        }
      }

      return true;
    }
    //----------------------------------------------------------------------------
    public void Reset() {
      // ヘッダー部
      if(m_Header != null) m_Header.text = string.Empty;
      if(m_Footer != null) m_Footer.text = string.Empty;

      // バッジ部
      if(m_Badge != null) m_Badge.Deactivate();

      // バナー部
      if(m_Banner != null) m_Banner.spriteName = string.Empty;

      // ボタン部
      for(int i = 0;m_ButtonLabels != null && i < m_ButtonLabels.Length;i++) {
        if(m_ButtonLabels[i] != null) m_ButtonLabels[i].text = string.Empty;
      }


      // Replaces the kept data so handlers no longer read the previous lineup.
      m_Data = new appNetworkElement.DataGachaLineup();
      m_UseItemType = appCommonParam.ItemType.NONE;
    }
    //----------------------------------------------------------------------------
    public void SetActive(bool isActive) {
      // Calls SetActive only when the active state actually changes.
      if(m_Root != null && m_Root.activeSelf != isActive) m_Root.SetActive(isActive);
    }
  }

  //================================================================================
  // 変数
  //================================================================================

  // 間借りデータ
  private List<appGachaTopView.UILineup>  m_LineupList = new List<appGachaTopView.UILineup>(); //!< 都度解放するとコストが高いのでここに置いておく
  /// <summary>
  /// Atlas keys loaded by the last StateAtlasLoad_Begin; they are unloaded at the next atlas load
  /// and in Release.
  /// </summary>
  private List<string>  m_LoadedAtlasList = new List<string>();  //!< atlasListも同様の理由でここに置いておく

  // APIから得た、提供データ
  private appNetworkElement.DataGachaLineup[] m_Lineups = new appNetworkElement.DataGachaLineup[0]; //!< ガチャのラインアップ

  // プレイ対象
  private appNetworkElement.DataGachaLineup m_PlayLineup = new appNetworkElement.DataGachaLineup();
  /// <summary>
  /// Lineup and product chosen in OnTouchPlay and read later by OnPlay for the period check, the
  /// shortage dialog and the request id; they stay set until the next press.
  /// </summary>
  private appNetworkElement.DataGachaProduct m_PlayProduct = new appNetworkElement.DataGachaProduct();
  //------------------------------------------------------------
  public  appGachaTopView(string id) : base(id) { }

  // @override
  //----------------------------------------------------------------------------
  public override void Initialize(sysViewController controller) {
    base.Initialize(controller);
    
    this.SetupTouchEventGacha();

    // Extra states this view passes through: the load state requests timeCheck, timeCheck requests
    // atlasLoad, and atlasLoad requests idle.
    m_State.AddState("timeCheck", StateTimeCheck_Begin, StateTimeCheck_Main, StateTimeCheck_End);
    m_State.AddState("atlasLoad", StateAtlasLoad_Begin, StateAtlasLoad_Main, StateAtlasLoad_End);
  }
  //----------------------------------------------------------------------------
  public override void Release() {
    base.Release();
    m_OpenClose = null;

    // Releases the button container, then unloads every atlas key recorded by the last atlas load.
    this.ReleaseGacha();

    // アトラスを解放
    if(m_LoadedAtlasList != null) foreach(string key in m_LoadedAtlasList) appUIAtlasContainer.instance.Unload(key);
    m_LoadedAtlasList.Clear();
  }
  //----------------------------------------------------------------------------
  public void ReleaseGacha() {
    // ボタンコンテナ解放
    if(m_BtnContainerGacha != null) m_BtnContainerGacha.Release();
    // Cleared so CreateButtonContainerGacha builds a new container on the next load.
    m_BtnContainerGacha = null;
  }
  //----------------------------------------------------------------------------
  private void SetupTouchEventGacha() {
    // Processes are set in group 0; every id used must stay below TouchEvent.MAX.
    this.touchEvent.Initialize((int)TouchEvent.MAX);
    this.touchEvent.SetProcess(0, TouchEvent.PLAY, OnTouchPlay);
    this.touchEvent.SetProcess(0, TouchEvent.DETAIL, OnTouchDetail);
    this.touchEvent.SetProcess(0, TouchEvent.CLOSE, OnClose);
  }
  //----------------------------------------------------------------------------
  private void SetupButtonGacha(appNetworkElement.DataGachaLineup[] lineups) {
    // Binds the buttons of the panels named LimitedGacha01, LimitedGacha02 and so on that
    // CreateClone produced; each message carries lineup_index and product_index so OnTouchPlay and
    // OnTouchDetail can find the panel in m_LineupList.
    for(int lineupNo = 0;lineups != null && lineupNo < lineups.Length;lineupNo++) {
      // 表示するUIを検索
      GameObject oneLineup = NGUIUtil.FindChildAll(m_BtnContainerGacha.RootObject, "LimitedGacha" + (lineupNo + 1).ToString("00"), true);
      // A lineup with no matching panel is skipped.
      if(oneLineup == null) continue;

      appNetworkElement.DataGachaProduct[] products = lineups[lineupNo].gacha_products;
      if(products == null) continue;
      
      // 全体がボタンになっているバナーが配置されていればバインド
      UIButton imgButton = NGUIUtil.FindChildComponentAll<UIButton>(oneLineup, "LimitedGachaBanner", true);
      if(imgButton != null) {
        // A tap on the whole banner plays the first product, index 0.
        UIButtonViewMessage buttonMsg = m_BtnContainerGacha.BindButtonToEvent(imgButton, TouchEvent.PLAY, "btnNext");
        if(buttonMsg != null) {
          buttonMsg.values.SetField("lineup_index", lineupNo);
          buttonMsg.values.SetField("product_index", 0);
        }
      }

      // ガチャの個数分ボタンを配置しイベントを紐づける
      for(int productNo = 0;productNo < products.Length;productNo++) {
        // Buttons match products by position: product 0 to Btn01, product 1 to Btn02.
        UIButton button = NGUIUtil.FindChildComponentAll<UIButton>(oneLineup, "Btn" + (productNo + 1).ToString("00"), true);
        if(button == null) continue;

        // ボタンバインド
        UIButtonViewMessage buttonMsg2 = m_BtnContainerGacha.BindButtonToEvent(button, TouchEvent.PLAY, "btnNext");
        if(buttonMsg2 != null) {
          buttonMsg2.values.SetField("lineup_index", lineupNo);
          buttonMsg2.values.SetField("product_index", productNo);
        }
      }

      // ガチャについての詳細ボタン.
      {
        // The detail button carries only lineup_index, the one field OnTouchDetail reads.
        UIButton detailButton = NGUIUtil.FindChildComponentAll<UIButton>(oneLineup, "Btn_Detail", true);
        if(detailButton != null) {
          UIButtonViewMessage buttonMsg = m_BtnContainerGacha.BindButtonToEvent(detailButton, TouchEvent.DETAIL, "btnNext");
          if(buttonMsg != null) {
            buttonMsg.values.SetField("lineup_index", lineupNo);
          }
        }
      }
    }

    // 戻るボタン
    m_BtnContainerGacha.BindButtonToEvent("Close", TouchEvent.CLOSE);

  }
  //----------------------------------------------------------------------------
  private void RefreshUI(appNetworkElement.DataGachaLineup[] lineups) {
    // Reuses existing panels instead of rebuilding them, clones more when lineups outnumber panels
    // and hides the extras; with no open lineups every panel is hidden and cleared.
    if(lineups == null || lineups.Length <= 0) {
      foreach(appGachaTopView.UILineup oneLineup in m_LineupList) {
        oneLineup.SetActive(false);
        oneLineup.Reset();
      }
      return;
    }

    // ラインアップごとの親オブジェクト
    GameObject baseLineup = null;
    // The first existing panel is the template for new clones; before any exist, the prefab's
    // LimitedGacha object is used.
    if(m_LineupList.Count <= 0) {
      baseLineup = NGUIUtil.FindChildAll(m_BtnContainerGacha.RootObject, "LimitedGacha", true);
    }
    else {
      baseLineup = m_LineupList[0].root;
    }
    if(baseLineup == null) return;

    // 足りないラインアップを複製したり、使わないラインアップを無効にしたりする.
    for(int i = 0;i < m_LineupList.Count || i < lineups.Length; i++) {
      if(i >= m_LineupList.Count) {
        GameObject newLineup = Object.Instantiate(baseLineup);
        if(newLineup != null) {
          // The name uses the count before Add, so the third panel becomes LimitedGacha03.
          newLineup.name = "LimitedGacha" + (m_LineupList.Count + 1).ToString("00");
          // Placed beside the template so the grid below lays it out; the local transform is reset
          // after Instantiate copied the template's values.
          newLineup.transform.parent = baseLineup.transform.parent;
          newLineup.transform.localPosition = Vector3.zero;
          newLineup.transform.localScale    = Vector3.one;
          newLineup.transform.localRotation = Quaternion.identity;

          appGachaTopView.UILineup lineup = new UILineup(newLineup);
          if(lineup != null) {
            lineup.SetActive(true);
            lineup.Setup(lineups[i]);
            m_LineupList.Add(lineup);
          }

          // New clones did not exist when SetupButtonGacha ran, so their buttons are bound here;
          // reused panels keep their earlier bindings.
          this.BindTouchEventForGachaLineup(lineup.root, lineup.data, i);
        }
      }
      else if(i >= lineups.Length) {
        m_LineupList[i].Reset();
        m_LineupList[i].SetActive(false);
      }
      else {
        m_LineupList[i].SetActive(true);
        m_LineupList[i].Setup(lineups[i]);
      }
    }

    // Grids are repositioned after the activation changes so the visible panels close up; inactive
    // children are included in the search.
    UIGrid[] grids = m_BtnContainerGacha.RootObject.GetComponentsInChildren<UIGrid>(true);
    if(grids != null) {
      foreach(UIGrid one in grids) one.Reposition();
    }
  }
  //----------------------------------------------------------------------------
  private bool OnClose(sysEventController.Message msg) {
    // Pops this view and plays the button sound.
    viewController.Pop();
    appSoundManager.instance.PlaySE("btnNext");
    return false;
  }
  //----------------------------------------------------------------------------
  private bool OnTouchPlay(sysEventController.Message msg) {
    // A full box shows the box-limit dialog instead and the press goes no further.
    bool isSkip = this.CheckBoxOver();
    if(isSkip) return false;

    int lineup_index = 0;
    int product_index = 0;

    sysValue lineupValue = null;
    sysValue productValue = null;
    // Both indices are required; a message without either is ignored.
    if(!msg.valueList.TryGetField("lineup_index", out lineupValue)) return false;
    if(!msg.valueList.TryGetField("product_index", out productValue)) return false;

    lineup_index = lineupValue.v_int;
    product_index = productValue.v_int;

    // The lineup index must name an existing panel.
    if(m_LineupList == null || lineup_index >= m_LineupList.Count) return false;

    appGachaTopView.UILineup oneLineup = m_LineupList[lineup_index];
    if(oneLineup == null) return false;
    
    appNetworkElement.DataGachaProduct[] products = oneLineup.data.gacha_products;
    // A product index past the end gives an empty product, which the id check below rejects.
    appNetworkElement.DataGachaProduct oneProduct = products != null && product_index < products.Length ? products[product_index] : new appNetworkElement.DataGachaProduct();
    if(!appNetworkUtil.IsValidServerId(oneProduct.id)) return false;

    // Stored for OnPlay, which runs only after the dialog is confirmed.
    m_PlayLineup  = oneLineup.data;
    m_PlayProduct = oneProduct;

    appCommonWindowView window = new appCommonWindowView("gachaConfirm", appCommonWindowView.WindowType.SINGLE, true);
    if(window != null) {
      appNetworkElement.DataItem item = oneProduct.consume_item;
      // Sufficiency and direction type are worked out here, when the dialog opens; OnPlay uses
      // this m_IsPungle without checking the balance again.
      m_IsPungle = this.CheckPungle(item);
      m_Type = this.GetDirectionType(item);

      window.SetTitle(oneProduct.title);

      string msgHead = oneProduct.message;
      if(!string.IsNullOrEmpty(msgHead)) {
        // Server text holds a literal backslash followed by n, turned here into a real line break.
        msgHead = msgHead.Replace("\\n", "\n");   // 改行処理
      }
      appMessageParam.MessageArray messages = appMessageParam.GetMessageArray(appMessageParam.Category.UI, "Gacha");
      if(messages != null) {
        appCommonParam.ItemType itemType = (appCommonParam.ItemType)item.item_type;

        // The tail template is filled by placeholder: <item> gets the item label, <num> the
        // balance, <need> the cost and <suffix> the unit; with 30 held and 50 needed, <num>
        // becomes 30 and <need> becomes 50.
        string msgTail = messages.GetString("Have", "message");
        appMessageParam.MessageSet labels = appMessageParam.GetMessageSet(appMessageParam.Category.UI, "Common", "Item");
        appMessageParam.MessageSet suffixs = appMessageParam.GetMessageSet(appMessageParam.Category.UI, "Common", "Suffix");
        if(labels != null && suffixs != null) {
          msgTail = msgTail.Replace("<item>", labels.GetString(itemType.ToString()));
          // Item types other than these three leave <num> unreplaced.
          switch(itemType) {
          case appCommonParam.ItemType.MONEY:        msgTail = msgTail.Replace("<num>", appPlayerPrefs.playerData.totalMoney.ToString()); break;
          case appCommonParam.ItemType.COIN:         msgTail = msgTail.Replace("<num>", appPlayerPrefs.playerData.coin.ToString()); break;
          case appCommonParam.ItemType.FRIEND_POINT: msgTail = msgTail.Replace("<num>", appPlayerPrefs.playerData.friend_point.ToString()); break;
          }
          msgTail = msgTail.Replace("<need>", oneProduct.consume_item.cnt.ToString());
          msgTail = msgTail.Replace("<suffix>", suffixs.GetString(itemType.ToString()));
        }
        // The tail is appended to the product message; without the Gacha message array only the
        // product message is shown.
        msgHead += msgTail;
      }
      window.SetMessage(msgHead);

      // ボタンラベル
      string label = appMessageParam.GetString(appMessageParam.Category.UI, "Gacha", "Top", "play");
      window.SetButtonLabel(label, 0);
      // Confirming only sets the play phase through OnPlayPre; the play itself happens in
      // StateMain_Main.
      window.SetOnSingle(OnPlayPre);

      viewController.Push(window.GetId(), window);
    }

    return false;
  }
  //----------------------------------------------------------------------------
  private bool OnTouchDetail(sysEventController.Message msg) {
    int lineup_index = 0;
    sysValue value = null;
    if(!msg.valueList.TryGetField("lineup_index", out value)) return false;
    lineup_index = value.v_int;

    // The lineup index must name an existing panel holding a lineup with a valid id.
    if(m_LineupList == null || lineup_index >= m_LineupList.Count) return false;

    appGachaTopView.UILineup oneLineup = m_LineupList[lineup_index];
    if(oneLineup == null) return false;
    if(!appNetworkUtil.IsValidServerId(oneLineup.data.id)) return false;

    appHomeGachaDetailView detailView = new appHomeGachaDetailView("gachaDetail");
    if(detailView != null) {
      // The detail view gets the lineup data held by the panel.
      detailView.SetLineupData(oneLineup.data);
      viewController.Push(detailView.GetId(), detailView);
    }

    return false;
  }
  //----------------------------------------------------------------------------
  private void OnPlayPre() {
    // A new attempt starts only when none is in progress, so a confirmation during AdjustTime,
    // WaitConnect or Play is ignored.
    if(m_GachaPlayPhase == Phase.WaitPushPlay || m_GachaPlayPhase == Phase.PostPlay) {
      m_GachaPlayPhase = Phase.AdjustTime;
    }
  }
  //----------------------------------------------------------------------------
  private void OnPlay() {
    // 時間チェック
    long currentTime = appNetworkElement.GetCurrentTime();
    // The period is half-open: playable from start_at up to but not including end_at.
    if(currentTime < m_PlayLineup.start_at || currentTime >= m_PlayLineup.end_at) {
      appCommonWindowView window = new appCommonWindowView("cannotPlay", appCommonWindowView.WindowType.SINGLE, false);
      if(window != null) {
        // Fallback texts used only if the TimeOut message set is missing; the button label is
        // always replaced by the localized OK.
        string title = "開催終了";
        string message = "既にガチャの開催期間が終了しています。";
        string label = "OK";

        appMessageParam.MessageSet messages = appMessageParam.GetMessageSet(appMessageParam.Category.UI, "Gacha", "TimeOut");
        if(messages != null) {
          title = messages.GetString("title");
          message = messages.GetString("message");
        }
        label = appLocalMessageParam.GetString(appLocalMessageParam.Category.COMMON, "System", "base", "ok");

        window.SetTitle(title);
        window.SetMessage(message);
        window.SetButtonLabel(label, 0);
        // Closing the dialog pushes a fresh view under the same id, so lineups are loaded and
        // filtered again.
        window.SetOnSingle(() => {
          viewController.Pop();
          viewController.Push(this.GetId(), new appGachaTopView(this.GetId()));   // 引き直しのためViewを作り直し
        });

        viewController.Push(window.GetId(), window);
      }
      return;
    }

    // 足りない旨のポップアップとショップへの誘導
    if(!m_IsPungle) {
      // Shortage dialog, based on the balance seen when the confirmation dialog opened.
      appCommonWindowView window = new appCommonWindowView("cannotPlay", appCommonWindowView.WindowType.SINGLE, true);
      if(window != null) {
        appNetworkElement.DataItem item = m_PlayProduct.consume_item;
        appCommonParam.ItemType itemType = (appCommonParam.ItemType)item.item_type;

        appMessageParam.MessageSet messages = appMessageParam.GetMessageSet(appMessageParam.Category.UI, "Gacha", "CannotPlay");
        appMessageParam.MessageSet labels   = appMessageParam.GetMessageSet(appMessageParam.Category.UI, "Common", "Item");
        appMessageParam.MessageSet suffixies = appMessageParam.GetMessageSet(appMessageParam.Category.UI, "Common", "Suffix");
        if(messages != null && labels != null && suffixies != null) {
          string title   = messages.GetString("title");
          title = title.Replace("<item>", labels.GetString(itemType.ToString()));
          window.SetTitle(title);

          string message = messages.GetString("message");
          message = message.Replace("<item>", labels.GetString(itemType.ToString()));
          message = message.Replace("<num>", GetHaveValue(itemType).ToString());
          message = message.Replace("<need>", item.cnt.ToString());
          message = message.Replace("<suffix>", suffixies.GetString(itemType.ToString()));
          window.SetMessage(message);
        }


        string label = string.Empty;
        // Only the MONEY item offers a purchase path; for other items only an OK label is set,
        // with no callback.
        if(itemType == appCommonParam.ItemType.MONEY) {
          label = appMessageParam.GetString(appMessageParam.Category.UI, "Gacha", "Top", "buy");
          window.SetButtonLabel(label, 0);
          window.SetOnSingle(this.EnqueueShopInputQueue);
        } else {
          label = appLocalMessageParam.GetString(appLocalMessageParam.Category.COMMON, "System", "base", "ok");
          window.SetButtonLabel(label, 0);
        }

        viewController.Push(window.GetId(), window);
      }
      return;
    }

    // 正式プレイ
    appNetElm_GachaPlay newElm = new appNetElm_GachaPlay(
      new appNetElm_GachaPlay.Request()
      {
        gacha_product_id = m_PlayProduct.id,
        count = 1,
      }
    );
    // Success shows the result, error begin removes the loading indicator, and error either treats
    // status 2000 as success or just re-enables input.
    newElm.OnSuccess  = OnPlaySuccess;
    newElm.OnErrBegin = OnPlayErrorBegin;
    newElm.OnError    = OnPlayError;
    appNetwork.instance.RequestAdd(newElm, true);

    // The gacha count is raised as soon as the request is queued, before the server answers.
    appPlayerPrefs.AddGachaCount();
    appCommonMenuView.SetGachaBlink((appPlayerPrefs.GetGachaCount() == 0));  // 1回でもしたらツマミを変える

    // The loading indicator and input lock stay until OnPlaySuccess or the error callbacks undo
    // them.
    if(!NGUILoading.HasInstance()) NGUILoading.Create("connecting", true);
    this.OnInputDisable();

  }
  //------------------------------------------------------------
  private void OnPlaySuccess(appNetworkElement elm) {
    // Replaces local player data with the server's copy and stores the drawn characters, items and
    // bonus rewards in gachaGets before the characters are used below.
    appNetElm_GachaPlay.Response response = elm.GetResponse<appNetElm_GachaPlay.Response>();
    if(response != null) {
      appPlayerPrefs.playerData = response.user;
      appPlayerPrefs.gachaGets = new appPlayerPrefs.GachaResult(response.get_user_char_ids, response.get_user_items, response.bonus_rewards);
      appPlayerPrefs.SetCharaData(response.user_charas);

      // 値が取れているときキャラ自動ロック
      long[] get_user_char_ids = response.get_user_char_ids;
      // Auto-lock runs only when the setting is on and ids came back; each new character whose
      // rarity reaches the SYSTEM autolock constant is locked, so with a threshold of 4 a new
      // rarity-4 character is locked and a rarity-3 one is not.
      if(get_user_char_ids != null && appPlayerPrefs.isAutoLock) {
        foreach(long get_user_char_id in get_user_char_ids) {
          appNetworkElement.DataChara playerChara;
          // Ids not found in the character data just stored are skipped.
          if(!appPlayerPrefs.TryGetCharaData(get_user_char_id, out playerChara)) continue;

          // 未読のキャラなら処理
          if(appPlayerPrefs.IsCharaFlagNew(playerChara.id)) {
            appCharaParam.Data data = playerChara.param.root as appCharaParam.Data;  // paramをcharaparam参照の"型"につめなおしてる
            if(data != null && data.GetRarity() >= appCommonParam.GetConstInt(appCommonParam.Category.SYSTEM, "autolock")) {
              appPlayerPrefs.AddLockUnit(playerChara.id);
            }
          }
        }
      }

      // Saved once, after all the changes above.
      appPlayerPrefs.SavePlayer();
    }

    // The result view is pushed even when the response is null.
    PushGachaResultView();
    if(NGUILoading.HasInstance()) NGUILoading.Destroy();
    OnInputEnable();
  }
  //----------------------------------------------------------------------------
  private void OnPlayErrorBegin() {
    if(NGUILoading.HasInstance()) NGUILoading.Destroy();
  }
  //----------------------------------------------------------------------------
  private void OnPlayError(appNetworkElement elm) {
    // Status 2000 is handled like success but flagged as maintenance, so the result still shows;
    // other errors only re-enable input and leave the phase at PostPlay, ready for the next
    // confirmation.
    if(elm != null && elm.StatusCode == 2000) {
      m_IsReceivedMaintenance = true;
      OnPlaySuccess(elm);
      return;
    }

    this.OnInputEnable();
  }

  //----------------------------------------------------------------------------
  // プレイ成功時の結果表示の遷移をする
  private void PushGachaResultView() {
    // 背景
    appCommonMenuView menu = appCommonMenuView.GetCommonMenuView();
    // Switches the shared menu background and the home camera before the direction view is pushed.
    if(menu != null) menu.SetGachaMainBg();

    appHomeScene home = sysSceneManager.instance.current as appHomeScene;
    if(home != null) home.SettingCamera();

    // 演出
    appHomeGachaDirectionView directionView = new appHomeGachaDirectionView("gachaDirection", m_Type, false);
    // The maintenance flag set by OnPlayError is passed on here.
    if(m_IsReceivedMaintenance) directionView.SetMaintenance();

    viewController.ClosePush("gachaDirection", directionView);
  }


  //----------------------------------------------------------------------------
  private void EnqueueShopInputQueue() {
    // Turns the home background on and opens age verification, passing this view's id.
    appHomeMainView mainView = viewController.GetView<appHomeMainView>();
    if(mainView != null) mainView.SetBackgroundActive(true);

    viewController.ClosePush("ageVeification", new appShopAgeVeificationView("ageVeification", false, this.GetId()));
  }

  //----------------------------------------------------------------------------
  private void SetupUIGacha() {
    m_Scroll = NGUIUtil.FindChildComponentAll<UIScrollView>(m_BtnContainerGacha.RootObject, "Scroll View", true);
    if(m_Scroll != null) m_Scroll.enabled = false;
  }

  //----------------------------------------------------------------------------
  /// <summary>
  /// ガチャ用リソースをロードする
  /// </summary>
  private void LoadResourceGacha() {
    // ガチャ用エフェクトのロード
    m_Requests.Add("cmnGacha", appAsset.loader.LoadBuiltin(true, "Prefabs/UI/Home/CommonMenu/Panel_CommonGacha.prefab", null));
  }
  //----------------------------------------------------------------------------
  // ボタンコンテナ作成
  private void CreateButtonContainerGacha() {
    if(m_BtnContainerGacha == null) {
      // Built once from the loaded prefab; the null check keeps a reload from making a second
      // container while one exists.
      m_BtnContainerGacha = appUIUtil.SetupButtonContainer(m_Requests.Get("cmnGacha"), this.GetId());
    }
  }

  //----------------------------------------------------------------------------
  private void CreateClone(appNetworkElement.DataGachaLineup[] gachas) {
    // First-time build: duplicates the prefab's LimitedGacha template once per lineup, names the
    // clones LimitedGacha01 onward for SetupButtonGacha and fills each with its lineup. A null
    // array builds nothing.
    if(gachas == null) return;

    m_LineupList.Clear();
    GameObject oneLineup = NGUIUtil.FindChildAll(m_BtnContainerGacha.RootObject, "LimitedGacha", true);
    if(oneLineup != null) {
      GameObject[] objectList = appUIUtil.DuplicateObject(oneLineup, gachas.Length);
      if(objectList != null && objectList.Length > 0) {
        for(int i = 0;i < objectList.Length;i ++) {
          GameObject one = objectList[i];
          appNetworkElement.DataGachaLineup gacha = gachas[i];

          one.name = "LimitedGacha" + (i + 1).ToString("00");
          // Clones are offset one unit down per index before the grid below repositions them.
          one.transform.localPosition = Vector3.down * i;

          appGachaTopView.UILineup lineupUI = new UILineup(one);
          if(lineupUI != null) {
            lineupUI.Setup(gacha);
            m_LineupList.Add(lineupUI);
          }
        }
      }
    }

    UIGrid[] grids = m_BtnContainerGacha.RootObject.GetComponentsInChildren<UIGrid>(true);
    foreach(UIGrid one in grids) one.Reposition();
  }


  //----------------------------------------------------------------------------
  protected override void StateChange(sysStateMachine state) { }
  //------------------------------------------------------------------------
  protected override void StateLoad_Begin(sysStateMachine state) {
    this.LoadResourceGacha();
  }
  //------------------------------------------------------------------------
  protected override void StateLoad_Main(sysStateMachine state) {
    // Waits for the prefab request, then always moves on to timeCheck.
    if(m_Requests.IsLoaded()) {
      state.RequestState("timeCheck");
    }
  }
  //----------------------------------------------------------------------------
  // ボタンコンテナを作成し、閉じた状態に初期化する
  protected override void StateLoad_End(sysStateMachine state) {
    // The tweens are reset to their start and disabled so the panel stays closed until
    // StateOpen_Main calls Open.
    this.CreateButtonContainerGacha();

    // オブジェクト展開
    m_OpenClose = new appUiOpenCloseController();
    m_OpenClose.Initialize(m_BtnContainerGacha.RootObject);
    NGUITweenList.Group group = m_OpenClose.TweenList.GetGroup(0);
    if(group != null && group.tweens.Length > 0) {
      foreach(UITweener one in group.tweens) {
        one.ResetToBeginning();
        one.Sample(0, false);
        one.enabled = false;
      }
    }

  }

  //------------------------------------------------------------
  private void StateTimeCheck_Begin(sysStateMachine state) {
    // proc 0 waits for the time-adjust request; proc 10 is set either right away or by its
    // OnCnctEnd callback, whatever the result.
    bool isTimeSync = false;
    // A sync is sent only when this first condition holds and CheckAbsoluteTimeAndClientTime also
    // returns true.
    if(appNetworkUtil.CheckOnlyAbsoluteTimeAndClientTime() || appPlayerPrefs.IsPassNewDay()) {
      if(appNetworkUtil.CheckAbsoluteTimeAndClientTime()) {
        appNetElm_AdjustTime newElm = new appNetElm_AdjustTime();
        newElm.OnCnctEnd = () => { state.proc = 10; };  // 状況に関わらず進める
        appNetwork.instance.RequestAdd(newElm);
        isTimeSync = true;
        state.proc = 0;
      }
    }

    if(!isTimeSync) {
      state.proc = 10;
    }
  }
  private void StateTimeCheck_Main(sysStateMachine state) {
    switch(state.proc) {
    case 0:
      // 通信結果を待ってるだけ
      break;
    case 10:
      // A new day sends the player back to title and parks proc at 100, which no case handles, so
      // the state stops advancing.
      if(appPlayerPrefs.IsPassNewDay()) {  // 日付が変わっていたらタイトルへ戻す
        sysSceneManager.instance.current.PushScene("title", true);

        state.proc = 100;
        break;
      }

      state.proc = 20;
      break;
    case 20:
      // m_IsTimeCheck is cleared only here, so StateOpen_Begin no longer loops back to timeCheck.
      if(m_Requests.IsLoaded()) {
        state.RequestState("atlasLoad");
        m_IsTimeCheck = false;
      }
      break;
    }

  }
  private void StateTimeCheck_End(sysStateMachine state) {
  }

  //------------------------------------------------------------
  private void StateAtlasLoad_Begin(sysStateMachine state) {
    // Keeps only the cached lineups whose period contains now, using the same half-open test as
    // OnPlay.
    m_Lineups = appPlayerPrefs.gachaLineupDatas;
    if(m_Lineups != null) {
      long now = appNetworkElement.GetCurrentTime();
      m_Lineups = System.Array.FindAll<appNetworkElement.DataGachaLineup>(m_Lineups, (o) => { return o.start_at <= now && now < o.end_at; });
    }

    // 先に、前回読み込んだアトラスをアンロードしておく
    foreach(string key in m_LoadedAtlasList) appUIAtlasContainer.instance.Unload(key);
   

    // ラインナップで使用しているアトラスを集める
    List<string> currentAtlasList = new List<string>();
    // Each distinct asset key is loaded once even when several lineups share it.
    for(int lineupNo = 0;m_Lineups != null && lineupNo < m_Lineups.Length;lineupNo++) {
      string asset = m_Lineups[lineupNo].asset;
      if(!currentAtlasList.Contains(asset)) currentAtlasList.Add(asset);
    }
    // ラインアップで使用しているアトラスを読む
    foreach(string key in currentAtlasList) appUIAtlasContainer.instance.AtlasLoad(key, true);
    m_LoadedAtlasList = currentAtlasList; // 次回のガチャで比較に使用
  }
  private void StateAtlasLoad_Main(sysStateMachine state) {
    // Waits until the atlas container is no longer busy, then goes to idle; the End step builds
    // the panels with the loaded atlases.
    if(!appUIAtlasContainer.instance.IsBusy()) {
      state.RequestState("idle");
    }
  }
  private void StateAtlasLoad_End(sysStateMachine state) {
    // No panels yet means the first visit: clone, bind and find the scroll view. Later visits
    // refresh the existing panels.
    if(m_LineupList.Count <= 0) {
      // ここで初めてCloneを作る
      this.CreateClone(m_Lineups);
      this.SetupButtonGacha(m_Lineups);
      this.SetupUIGacha();
    }
    else {
      // バナー（セリフとか）を更新
      this.RefreshUI(m_Lineups);
    }

    // バナーはひとまず閉じてるので、表示
    sysViewLayer layer = viewController.GetLayer("homeMain");
    if(layer != null) {
      appHomeMainView mainView = layer.GetView<appHomeMainView>();
      if(mainView != null) mainView.SetBackgroundActive(true);
    }
  }

  //----------------------------------------------------------------------------
  // UIアニメーションの開始.
  protected override void StateOpen_Begin(sysStateMachine state) {
    // Opening goes through timeCheck whenever m_IsTimeCheck is set, which is on first open and
    // after every close.
    if(m_IsTimeCheck) {
      state.RequestState("timeCheck");
      return;
    }

    // An already open panel skips the animation and goes straight to main.
    if(m_OpenClose.IsOpen) {
      state.RequestState("main");
    }

  }
  protected override void StateOpen_Main(sysStateMachine state) {
    switch(state.proc) {
    case 0:
      // Open is called from the second frame of the state on.
      if(state.frameCount > 0) {
        m_OpenClose.Open();

        state.proc = 10;
      }
      break;
    case 10:
      // Waits for the tweens to finish before entering main; proc 100 is a parked value.
      if(m_OpenClose.IsOpened) {
        // 最初から通信してる前提
        state.RequestState("main");

        state.proc = 100;
      }
      break;
    }

  }
  //------------------------------------------------------------
  protected override void StateOpen_End(sysStateMachine state) {
    base.StateOpen_End(state);

    if(m_Scroll != null) m_Scroll.enabled = true;  // スクロールできるのはアニメーション完了してから
  }
  //----------------------------------------------------------------------------
  protected override void StateClose_Begin(sysStateMachine state) {
    m_OpenClose.Close();
  }
  protected override void StateClose_Main(sysStateMachine state) {
    // Returns to idle once the close tweens have finished.
    if(m_OpenClose.IsClosed) {
      // ひとまずスタンバイには戻しておく
      state.RequestState("idle");
    }

  }
  //----------------------------------------------------------------------------
  protected override void StateClose_End(sysStateMachine state) {
    // m_IsTimeCheck is set again so the next open repeats the time check and lineup load.
    m_CloseEnd = true;
    m_IsTimeCheck = true;
  }

  //----------------------------------------------------------------------------
  // Viewに表示に関わる処理を記す状態
  protected override void StateMain_Begin(sysStateMachine state) {
    base.StateMain_Begin(state);

    this.m_GachaPlayPhase = Phase.WaitPushPlay;   // ガチャプレイをしているかToken
  }

  //----------------------------------------------------------------------------
  // ガチャを行う
  protected override void StateMain_Main(sysStateMachine state) {
    // One step per frame: AdjustTime decides whether a time sync is needed, Play runs OnPlay once
    // and moves to PostPlay, and the waiting phases do nothing until OnPlayPre or a callback moves
    // them.
    switch(m_GachaPlayPhase) {
    case Phase.WaitPushPlay:  // ボタン押下待ち
    case Phase.WaitConnect:
    case Phase.PostPlay:
      break;
    case Phase.AdjustTime:
      {
        if(appNetworkUtil.CheckOnlyAbsoluteTimeAndClientTime() || appPlayerPrefs.IsPassNewDay()) {
          // When a sync is sent, input is locked and the phase waits in WaitConnect until the
          // callback sets Play and unlocks input.
          if(appNetworkUtil.CheckAbsoluteTimeAndClientTime()) {
            appNetElm_AdjustTime newElm = new appNetElm_AdjustTime();
            newElm.OnCnctEnd = () => { 
              m_GachaPlayPhase = Phase.Play; 
              this.OnInputEnable();
            };
            appNetwork.instance.RequestAdd(newElm);
            this.m_GachaPlayPhase = Phase.WaitConnect;

            this.OnInputDisable();
          }
          else {
            this.m_GachaPlayPhase = Phase.Play;
          }
        }
        else {
          this.m_GachaPlayPhase = Phase.Play;
        }
      }
      break;
    case Phase.Play:
      // A new day found just before playing sends the player to title and leaves the phase in
      // WaitConnect so nothing more runs.
      if(appPlayerPrefs.IsPassNewDay()) {
        sysSceneManager.instance.current.PushScene("title", true);
        this.m_GachaPlayPhase = Phase.WaitConnect;
        break;
      }
      
      this.OnPlay();
      // PostPlay lets OnPlayPre start another attempt after this one.
      this.m_GachaPlayPhase = Phase.PostPlay;
      break;
    }
  }

  //----------------------------------------------------------------------------
  protected override void StateMain_End(sysStateMachine state) {
    base.StateMain_End(state);
  }

  //----------------------------------------------------------------------------
  // ボックスが上限を超えている場合、ダイアログを出して true を返す
  private bool CheckBoxOver() {
    // Returns false without a dialog when the box is not over its limit.
    if(!appUIUtil.IsBoxOver()) return false;

    // Three choices: extend storage through the shop, composite units, or sell units.
    appCommonWindowView window = new appCommonWindowView("boxOver", appCommonWindowView.WindowType.TRIPLE);
    if(window != null) {
      appMessageParam.MessageSet messages = appMessageParam.GetMessageSet(appMessageParam.Category.UI, "Common", "BoxLimit");
      if(messages != null) {
        // メッセージセット
        window.SetTitle(messages.GetString("title"));
        window.SetMessage(messages.GetString("message"));
        window.SetButtonLabel(messages.GetString("extend"), 0);
        window.SetButtonLabel(messages.GetString("composite"), 1);
        window.SetButtonLabel(messages.GetString("sell"), 2);

        // コールバック
        window.SetOnTripleLeft(this.OnExtend);
        window.SetOnTripleCenter(this.OnComposite);
        window.SetOnTripleRight(this.OnSell);
      }

      viewController.Push(window.GetId(), window);
    }

    return true;
  }
  //----------------------------------------------------------------------------
  private void OnExtend() {
    // ショップへ
    viewController.Rollback("homeMain");
    // Rolls back to homeMain before pushing the shop top view.
    viewController.Push("shopTop", new appShopTopView("shopTop"));
  }
  //----------------------------------------------------------------------------
  private void OnComposite() {
    // Rolls back to homeMain, pushes the unit top view and then the unit list in composite mode,
    // and turns the home background on.
    viewController.Rollback("homeMain");
    viewController.Push("unitTop", new appUnitTopView("unitTop"));
    appHomeUnitListView view = new appHomeUnitListView("selectComposite", appHomeUnitListView.WindowType.COMPOSITE);
    if(view != null) viewController.ClosePush(view.GetId(), view);

    // ホーム画面の背景を表示
    sysViewLayer layer = viewController.GetLayer("homeMain");
    if(layer != null) {
      appHomeMainView mainView = layer.GetView<appHomeMainView>();
      if(mainView != null) mainView.SetBackgroundActive(true);
    }
  }
  //----------------------------------------------------------------------------
  private void OnSell() {
    // Same path as OnComposite, with the unit list in sale mode.
    viewController.Rollback("homeMain");
    viewController.Push("unitTop", new appUnitTopView("unitTop"));
    appHomeUnitListView view = new appHomeUnitListView("unitSale", appHomeUnitListView.WindowType.SALE);
    if(view != null) viewController.ClosePush(view.GetId(), view);

    // ホーム画面の背景を表示
    sysViewLayer layer = viewController.GetLayer("homeMain");
    if(layer != null) {
      appHomeMainView mainView = layer.GetView<appHomeMainView>();
      if(mainView != null) mainView.SetBackgroundActive(true);
    }
  }

  //----------------------------------------------------------------------------
  // ガチャのプレイに必要なアイテムが足りるか
  private bool CheckPungle(appNetworkElement.DataItem item) {
    // Compares the cost with the balance, MONEY against totalMoney and FRIEND_POINT against
    // friend_point; a cost of 50 with 50 held passes. Other item types, COIN included, always
    // pass.
    switch((appCommonParam.ItemType)item.item_type) {
    case appCommonParam.ItemType.MONEY:         return item.cnt <= appPlayerPrefs.playerData.totalMoney;
    case appCommonParam.ItemType.FRIEND_POINT:  return item.cnt <= appPlayerPrefs.playerData.friend_point;
    default:                       return true;
    }
  }

  //----------------------------------------------------------------------------
  // 使用アイテムごとにガチャ演出の種類を分ける
  private appHomeGachaDirectionView.GachaType GetDirectionType(appNetworkElement.DataItem item) {
    // Item types other than FRIEND_POINT, COIN included, use the ORB direction.
    switch((appCommonParam.ItemType)item.item_type) {
    case appCommonParam.ItemType.MONEY:  return appHomeGachaDirectionView.GachaType.ORB;
    case appCommonParam.ItemType.FRIEND_POINT:  return appHomeGachaDirectionView.GachaType.FRIEND_POINT;
    default:                             return appHomeGachaDirectionView.GachaType.ORB;
    }
  }

  //----------------------------------------------------------------------------
  // Pungleを確認するための所持量を返す
  private int GetHaveValue(appCommonParam.ItemType type) {
    // Balance shown as <num> in the shortage dialog; other item types read 0.
    switch(type) {
    case appCommonParam.ItemType.MONEY:         return appPlayerPrefs.playerData.totalMoney;
    case appCommonParam.ItemType.FRIEND_POINT:  return appPlayerPrefs.playerData.friend_point;
    default:                                    return 0;
    }
  }


  //----------------------------------------------------------------------------
  // lineupからボタンなどを探して対応するイベントと紐づける
  private bool BindTouchEventForGachaLineup(GameObject obj, appNetworkElement.DataGachaLineup lineup, int lineupIndex) {
    // Binds a panel cloned in RefreshUI; returns false if the panel, the lineup id or the product
    // list is missing.
    if(obj == null) return false;
    if(!appNetworkUtil.IsValidServerId(lineup.id)) return false;

    appNetworkElement.DataGachaProduct[] products = lineup.gacha_products;
    if(products == null) return false;

    // ボタンを探してバインド
    UIButton button = null;
    UIButtonViewMessage buttonMsg = null;
    for(int productNo = 0;productNo < products.Length;productNo++) {
      button = NGUIUtil.FindChildComponentAll<UIButton>(obj, "Btn" + (productNo + 1).ToString("00"), true);
      if(button == null) continue;

      // A message copied from the template by Instantiate is reused and only its index fields are
      // overwritten; a new binding is made only when none exists.
      buttonMsg = button.GetComponent<UIButtonViewMessage>();
      if(buttonMsg == null) buttonMsg = m_BtnContainerGacha.BindButtonToEvent(button, TouchEvent.PLAY);
      if(buttonMsg != null) {
        buttonMsg.values.SetField("lineup_index", lineupIndex);
        buttonMsg.values.SetField("product_index", productNo);
      }
    }

    // 全体がボタンになっているバナーが配置されていればバインド
    button = NGUIUtil.FindChildComponentAll<UIButton>(obj, "LimitedGachaBanner", true);
    if(button != null) {
      buttonMsg = button.GetComponent<UIButtonViewMessage>();
      if(buttonMsg == null) buttonMsg = m_BtnContainerGacha.BindButtonToEvent(button, TouchEvent.PLAY);
      if(buttonMsg != null) {
        buttonMsg.values.SetField("lineup_index", lineupIndex);
        // The banner plays the first product, index 0.
        buttonMsg.values.SetField("product_index", 0);
      }
    }

    // 詳細ボタンにイベント割当
    button = NGUIUtil.FindChildComponentAll<UIButton>(obj, "Btn_Detail", true);
    if(button != null) {
      buttonMsg = button.GetComponent<UIButtonViewMessage>();
      if(buttonMsg == null) buttonMsg = m_BtnContainerGacha.BindButtonToEvent(button, TouchEvent.PLAY);
      if(buttonMsg != null) {
        buttonMsg.values.SetField("lineup_index", lineupIndex);
      }
    }

    return true;
  }
  //----------------------------------------------------------------------------

}  // appGachaTopView

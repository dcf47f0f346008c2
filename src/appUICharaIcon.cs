/*
 * Drives a character icon widget built on NGUI. The abstract base binds to a root GameObject,
 * finds its button and selection counter, and keeps the sprites and frames that callers register
 * through the SetXxx methods. SetCharaParamId stores the character data, refreshes the background,
 * attribute and weapon sprites at once, and requests a state in m_State. Update ticks that state
 * machine through idle, load, setup and main, and entering setup calls SetSprite, so the main
 * sprite is filled only after the subclass reports its atlas ready. The battle subclass owns one
 * asset-loader request per icon, while the list subclass uses shared atlases in
 * appUIAtlasContainer. Selection, button enabling and colour are independent of loading, and
 * selection is refused while the icon is empty.
 */
using System;
using UnityEngine;

/// <summary>
/// カードアイコンベースクラス
/// </summary>
public abstract class appUICharaIcon
{
	/// <summary>
	/// Chooses the depth order of the main sprite and the two frames; SetCharaParamId picks LIFT
	/// for rarity 5 and above.
	/// </summary>
	private enum DispMode
	{
		DEFAULT,
		LIFT,
	}

	/// <summary>
	/// Wraps the optional "Counter" child that shows a selection number. The index is stored even
	/// when no label exists, so GetIndex works without a visible counter.
	/// </summary>
	public class SelectIndex
	{
		GameObject root;
		UILabel label;
		int index;

		public SelectIndex()
		{
		}

		public bool IsActive	
		{
			get { return root.activeSelf; }
		}

		/// <summary>
		/// Keeps obj as the root that is shown or hidden and looks for a direct child named
		/// CounterLabel. If none is found, SetIndex still records the number but displays nothing.
		/// </summary>
		public void Initialize(GameObject obj)
		{
			this.root = obj;

			Transform child = obj.transform.FindChild("CounterLabel");
			if( child != null ){
				this.label = child.GetComponent<UILabel>();
			}
		}

		public void Activate()
		{
			if (root != null) root.SetActive(true);
		}

		public void Disactivate()
		{
			if (root != null) root.SetActive(false);
		}

		/// <summary>
		/// Updates only the number and its text; visibility is changed separately through Activate
		/// and Disactivate.
		/// </summary>
		public void SetIndex(int idx)
		{
			this.index = idx;
			if (label != null) label.text = idx.ToString();
		}

		public int GetIndex()
		{
			return index;
		}
	};

	/// <summary>
	/// Holds the sprites registered by the SetXxxSprite methods. Any field may stay null, and each
	/// reader checks it before use.
	/// </summary>
	private class CharaSprites
	{
		public UISprite main;
		public UISprite back;
		public UISprite weapon;
		public UISprite attribute;
	};

	public const int RARITY_RAINBOW_TWEEN = 2;	// レインボー演出閾値
	public const int MAX_TWEEN = 3;				// MAX演出閾値
	public const int LV_MAX_BG_TWEEN = 10;		// 最大強化度演出閾値

	private appCharaParam.Data		m_ParamData;
	private GameObject				m_Root;
	private UIButton				m_Button;
	private UILabel					m_PlayerName;
	private GameObject              m_Flash;
	private GameObject              m_Empty;
    private NGUITweenList			m_Tweens;
	private UISprite				m_FrameDefault;
	private UISprite				m_FrameRainbow;
	/// <summary>
	/// Set by SetEmpty and cleared by SetCharaParamId. While it is true, Select and Free return
	/// false without changing the selection.
	/// </summary>
	private bool					m_IsEmpty;
    private bool                    m_IsSelected;
	private SelectIndex				m_SelectIndex;
	/// <summary>
	/// Cleared by StartAtlasLoad and set by SetSprite, so isSetuped reports whether the sprite was
	/// rebuilt since the last load request.
	/// </summary>
	private bool					m_IsSetuped;

	/// <summary>
	/// 表示状態
	/// </summary>
	private DispMode   m_DispMode;

	/// <summary>
	/// コンストラクタ
	/// </summary>
	/// <param name="root">Root.</param>
	public appUICharaIcon(GameObject root)
	{
		// Initialize uses m_State and m_Sprites. Their field initializers at the bottom of the
		// class run before this constructor body, so both already exist here.
		Initialize(root);
	}

	/// <summary>
	/// Initialize the specified root.
	/// </summary>
	/// <param name="root">Root.</param>
	public void Initialize(GameObject root)
	{
		m_Root = root;
		// The button is taken from root first, otherwise from the first one found in its children.
		// It may stay null, and every button use checks for that.
		m_Button = root.GetComponent<UIButton>();
		if ( m_Button == null ) m_Button = root.GetComponentInChildren<UIButton>();

		// The counter starts hidden, so a number appears only after a caller activates it through
		// Index.
		GameObject select_obj = NGUIUtil.FindChildAll(root, "Counter", true);
		if ( select_obj != null ){
			m_SelectIndex = new SelectIndex();
			m_SelectIndex.Initialize(select_obj);
			m_SelectIndex.Disactivate();
		}

		m_Tweens = new NGUITweenList();
		m_Tweens.Initialize(root, true);

		// ステートシステム初期化
		m_State.AddState(
			"idle",
			null,
			StateIdle_Main,
			null
		);
		m_State.AddState(
			"load",
			StateLoad_Begin,
			StateLoad_Main,
			StateLoad_End
		);
		m_State.AddState(
			"setup",
			StateSetup_Begin,
			StateSetup_Main,
			StateSetup_End
		);
		m_State.AddState(
			"main",
			StateMain_Begin,
			StateMain_Main,
			StateMain_End
		);
		// Starts in idle, whose handler does nothing. The icon stays there until SetCharaParamId
		// or StartAtlasLoad requests load or setup.
		m_State.Reset("idle");
	}

	/// <summary>
	/// Release this instance.
	/// </summary>
	public void Release()
	{
		// Only unloads the atlas. For the list icon the atlas key comes from paramData, so after
		// SetEmpty has cleared the data this unloads nothing.
		this.EndAtlas();
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	public void Update()
	{
		// This is the only call that ticks m_State. The load, setup and main handlers run only
		// through it, so the main sprite stays unset until Update is called.
		m_State.Update();
	}

	//! パラメータデータ取得
	public appCharaParam.Data paramData	{ get{ return m_ParamData; } }

	//! パラメータID取得
	public int paramId {
		// Reports 0 when no data is set.
		get{ return (m_ParamData!=null)?(m_ParamData.GetIdToInt()):(0); }
	}

    //! データが空
    public bool IsDataEmpty
    {
        get
        {
            // Missing data counts as empty, and so does data whose GetParam(1) returns null.
            // IsValid needs both this and IsEmpty to be false.
            if (m_ParamData == null)
            {
                return true;
            }

            appCharaParam.Data.Param param01 = m_ParamData.GetParam(1);
            return (param01 == null);
        }
    }

	//! 空白
	public bool IsEmpty		{ get{ return m_IsEmpty; } }

	//! 選択しているか
	public bool IsSelected	{ get{ return m_IsSelected; } }

	//! ボタンがあるか
	public bool IsEnableButton {
		// A missing button reads as disabled.
		get{ return (m_Button!=null)?(m_Button.isEnabled):(false); }
	}

	//! 選択インデックス取得
	public SelectIndex Index{ get{ return m_SelectIndex; } }

	//! アクティブか
	public bool IsActive{ get{ return (m_Root.activeSelf); } }

	//! レインボーフレーム
	public bool IsFrameRainbow{ get { return (paramData != null) ? (paramData.GetRarity() >= 6) : (false); } }

	//! 名前
	public string Name{ get { return m_Root.name; } set { m_Root.name = value; } }

	//! ルートオブジェクト
	public GameObject RootObject{ get{ return m_Root; } }

	//! 有効状態か
	public bool IsValid{ get{ return (!IsEmpty && !IsDataEmpty); } }

	//! Tween実行管理クラスを応答
	public NGUITweenList Tweens	{ get{ return m_Tweens; } }

	//! 読み込み中
	public virtual bool isLoading	{ get{ return false; } }
	//! 読み込み済み
	public virtual bool isLoaded	{ get{ return false; } }

	//! Fitしているか
	public bool isSetuped {
		// With no data there is nothing to set up, so this reports true; otherwise it follows
		// m_IsSetuped.
		get { return (m_ParamData != null) ? m_IsSetuped : true; }
	}

	/// <summary>
	/// 所属しているアトラスを読み込み
	/// </summary>
	public abstract void LoadAtlas();

	/// <summary>
	/// 所属しているアトラスを破棄
	/// </summary>
	public abstract void UnloadAtlas();

	//! 全体の表示を更新
	public virtual void SetSprite()
	{
		// The base only marks the work done. Subclasses call it first and then fill the main
		// sprite, so the flag is set even when their atlas lookup finds nothing.
		m_IsSetuped = true;
	}

	/// <summary>
	/// 一致チェック
	/// </summary>
	/// <returns><c>true</c>, if same param was checked, <c>false</c> otherwise.</returns>
	/// <param name="target">Target.</param>
	protected abstract bool CheckSameParam(appCharaParam.Data target);

	/// <summary>
	/// 読み込むか
	/// </summary>
	/// <returns><c>true</c>, if request load was ised, <c>false</c> otherwise.</returns>
	protected abstract bool IsRequestLoad();
	
	/// <summary>
	/// アクティブ化
	/// </summary>
	public void Activate()
	{
		m_Root.SetActive(true);
	}

	/// <summary>
	/// 非アクティブ化
	/// </summary>
	public void Disactivate()
	{
		m_Root.SetActive(false);
	}

	/// <summary>
	/// アクティブ状態設定
	/// </summary>
	/// <param name="isActive">If set to <c>true</c> is active.</param>
	public void SetActive(bool isActive)
	{
		m_Root.SetActive(isActive);
	}

	/// <summary>
	/// アトラス読み込み開始
	/// </summary>
	public void StartAtlasLoad()
	{
		// Cleared before LoadAtlas so that isSetuped stays false until setup runs again.
		m_IsSetuped = false;
		LoadAtlas();
		// isLoading is read right after LoadAtlas. If no load is pending, the icon goes straight
		// to setup; otherwise the load state waits in StateLoad_Main until isLoading turns false.
		if( isLoading ){
			m_State.RequestState("load");
		}else{
			m_State.RequestState("setup");
		}
	}

	/// <summary>
	/// アトラス開放開始
	/// </summary>
	public void EndAtlas()
	{
		UnloadAtlas();
	}

	/// <summary>
	/// キャラ情報設定
	/// </summary>
	public void SetCharaParamId(
		appCharaParam.Data paramData,
		bool isLoad
	)
	{
		// Null data is treated as a request to clear the icon.
		if( paramData == null ){
			SetEmpty();
			return;
		}

		// Resets to DEFAULT before anything else. This restores depths swapped for a previous
		// high-rarity character before the new mode is chosen at the end.
		SetDispMode(DispMode.DEFAULT);

		bool is_equal = false;
		m_IsEmpty = false;
		// The comparison runs before m_ParamData is replaced, so CheckSameParam sees the old data
		// as paramData and the new data as target.
		if( m_ParamData != null && paramData != null ) is_equal = CheckSameParam(paramData);

		m_ParamData = paramData;

		// すでに情報を取っているものは読み込まない
		if( IsRequestLoad() && is_equal ) isLoad = false;

		// ロード開始するなら、ロード、そうでないならセットアップ
		if( isLoad ){
			// Loading is skipped when the subclass already holds the same asset, meaning
			// IsRequestLoad and is_equal are both true. Without a load, the icon requests setup if
			// isLoaded is true, and load otherwise. Example: a battle icon switching to a
			// character with the same file name and a finished request goes straight to setup.
			StartAtlasLoad();
		}else{
			if( isLoaded ){
				m_State.RequestState("setup");
			}else{
				m_State.RequestState("load");
			}
		}

		// 共通するスプライトを更新
		SetCommonSprite();

		// 必要ならレンダリングプライオリティを変更
        int rarity = paramData.GetRarity();
		// Rarity 5 lifts the depths but keeps the rainbow frame hidden, because IsFrameRainbow
		// needs rarity 6. Rarity 6 both lifts the depths and shows the frame.
		DispMode next_mode = (rarity >= 5) ? DispMode.LIFT : DispMode.DEFAULT;
		SetDispMode(next_mode);
	}

	/// <summary>
	/// 共通のスプライトを更新
	/// </summary>
	protected void SetCommonSprite()
	{
		// Reads the current paramData, so it runs only after m_ParamData is set. Each part is
		// re-shown here because SetEmpty hides them.
		if( m_Sprites.back != null ){
			m_Sprites.back.gameObject.SetActive(true);
			m_Sprites.back.spriteName = appUIUtil.GetAttributeBgName(paramData.GetAttrType());
		}
		if( m_Sprites.attribute != null ){
			m_Sprites.attribute.gameObject.SetActive(true);
			m_Sprites.attribute.spriteName = appUIUtil.GetAttributeIconName(paramData.GetAttrType());
		}
		if( m_Sprites.weapon != null ){
			m_Sprites.weapon.gameObject.SetActive(true);
			m_Sprites.weapon.spriteName = appUIUtil.GetWeaponIconName(paramData.GetWeaponType());
		}
		if( m_FrameDefault != null ){
			m_FrameDefault.gameObject.SetActive(true);
		}
		if( m_FrameRainbow != null ){
			// The rainbow frame is visible only when IsFrameRainbow is true, that is, rarity 6 or
			// more.
			m_FrameRainbow.gameObject.SetActive(IsFrameRainbow == true);
		}

		if( m_Empty != null ) m_Empty.SetActive(false);
	}

	/// <summary>
	/// 表示モードを設定
	/// </summary>
	/// <param name="mode">Mode.</param>
	private void SetDispMode(DispMode mode)
	{
		// With no sprite holder, only the mode is recorded.
		if( m_Sprites == null ){
			this.m_DispMode = mode;
			return;
		}

		// Each transition applies two depth swaps, and the reverse transition undoes them in
		// reverse order. Requesting the current mode swaps nothing. Example with main 10, rainbow
		// 20, default 30: LIFT gives main 20, rainbow 30, default 10, and DEFAULT restores 10, 20,
		// 30.
		switch(mode){
			case DispMode.DEFAULT:{
				if( this.m_DispMode == DispMode.LIFT ){
					ExchangeDepth( m_FrameRainbow, m_FrameDefault );
					ExchangeDepth( m_Sprites.main, m_FrameRainbow );
				}
			}break;
			
			case DispMode.LIFT:{
				if( this.m_DispMode == DispMode.DEFAULT ){
					ExchangeDepth( m_Sprites.main, m_FrameRainbow );
					ExchangeDepth( m_FrameRainbow, m_FrameDefault );
				}
			}break;
		}

		this.m_DispMode = mode;
	}

	/// <summary>
	/// Exchanges the depth.
	/// </summary>
	/// <returns><c>true</c>, if depth was exchanged, <c>false</c> otherwise.</returns>
	/// <param name="wid01">Wid01.</param>
	/// <param name="wid02">Wid02.</param>
	private bool ExchangeDepth(UIWidget wid01, UIWidget wid02)
	{
		// Skips the swap if either widget is missing. Both swaps in SetDispMode involve the
		// rainbow frame, so without one no depth changes.
		if( wid01 == null || wid02 == null ) return false;

		int depth = wid01.depth;
		wid01.depth = wid02.depth;
		wid02.depth = depth;

		return true;
	}

	/// <summary>
	/// プレイヤーネーム設定
	/// </summary>
	/// <param name="value">Value.</param>
	public void SetName(string value)
	{
		if( m_PlayerName != null ) m_PlayerName.text = value;
	}

	/// <summary>
	/// 情報を消し去る
	/// </summary>
	public void SetEmpty()
	{
		// Clears the data but keeps the sprite references, so SetCharaParamId can refill the same
		// icon later.
		m_ParamData = null;
	
		if( m_Sprites != null ){
			if( m_Sprites.main != null ) m_Sprites.main.gameObject.SetActive(false);
			if( m_Sprites.back != null ) m_Sprites.back.gameObject.SetActive(false);
			if( m_Sprites.weapon != null ) m_Sprites.weapon.gameObject.SetActive(false);
			if( m_Sprites.attribute != null ) m_Sprites.attribute.gameObject.SetActive(false);
		}
		
		if( m_Flash != null ) m_Flash.SetActive(false);

		if( m_FrameDefault != null ) m_FrameDefault.gameObject.SetActive(false);
		if( m_FrameRainbow != null ) m_FrameRainbow.gameObject.SetActive(false);

		if( m_Empty != null ) m_Empty.SetActive(true);

		SetDispMode(DispMode.DEFAULT);
		
		// m_IsSelected is left unchanged, so an icon selected before clearing still reads as
		// selected.
		m_IsEmpty = true;
	}

	/// <summary>
	/// 色を設定
	/// </summary>
	/// <param name="color">Color.</param>
	public void SetColor(Color color)
	{
		SetColor(color, UIButtonColor.State.Normal);
	}

	/// <summary>
	/// 色を設定
	/// </summary>
	/// <param name="color">Color.</param>
	/// <param name="req">Req.</param>
	public void SetColor(Color color, UIButtonColor.State req)
	{
		// All three button colours get the same value, so hover and press do not change the tint.
		// SetState with true applies req immediately.
		if( m_Button != null ){
			m_Button.defaultColor = color;
			m_Button.hover = color;
			m_Button.pressed = color;
			m_Button.SetState(req, true);
		}

		if( m_Sprites.main != null ){
			m_Sprites.main.color = color;
		}
	}

	/// <summary>
	/// 選択＆ボタンをを無効か
	/// </summary>
	/// <returns> Failed = false </returns>
	public bool SelectButtonDisable(int index)
	{
		// The button is disabled only when Select succeeds, so an empty or already-selected icon
		// keeps its button state.
		bool result = Select(index);
		if (!result) return false;

		if ( m_Button != null ) m_Button.isEnabled = false;

		return true;
	}

	/// <summary>
	/// 選択 ＆ 色変更
	/// </summary>
	public bool SelectColor(Color color, int index)
	{
		bool result = Select(index);
		if( !result ) return false;

		SetColor( color );

		return true;
	}

	/// <summary>
	/// 選択＆色を変更
	/// </summary>
	public bool SelectColor(Color color)
	{
		bool result = Select();
		if (!result) return false;

		SetColor(color);

		return true;
	}

	/// <summary>
	/// 選択
	/// </summary>
	public bool Select(int index)
	{
		// Refuses empty icons and repeated selection, so each Select and Free pair toggles only
		// once. The return value tells wrappers whether to apply side effects such as colour.
		if (m_IsEmpty) return false;

		if (m_IsSelected) return false;
		m_IsSelected = true;

		// The number is set only when the Counter child was found in Initialize. Without it
		// m_SelectIndex is null.
		if( m_SelectIndex != null ) m_SelectIndex.SetIndex(index);

		return true;
	}

	/// <summary>
	/// 選択
	/// </summary>
	public bool Select()
	{
		if (m_IsEmpty) return false;

		if (m_IsSelected) return false;
		m_IsSelected = true;

		// A selection without a number hides the counter.
		if( m_SelectIndex != null ) m_SelectIndex.Disactivate();

		return true;
	}

	/// <summary>
	/// 解除（ボタンを無効にしない
	/// </summary>
	public bool FreeDisableButton()
	{
		// The button is re-enabled only after a successful Free.
		bool result = Free();
		if (!result) return false;

		if (m_Button != null) m_Button.isEnabled = true;

		return true;
	}

	/// <summary>
	/// 解除＆色変更
	/// </summary>
	/// <param name="color">Color.</param>
	public bool FreeColor(Color color)
	{
		bool result = Free();
		if( !result ) return false;

		SetColor( color );

		return true;
	}

	/// <summary>
	/// 解除
	/// </summary>
	public bool Free()
	{
		// Free leaves the counter alone. It stays shown with its last index until it is hidden
		// through Index or by Select().
		if (m_IsEmpty) return false;
		if (!m_IsSelected) return false;

		m_IsSelected = false;

		return true;
	}

	/// <summary>
	/// フラッシュをアクティブにする
	/// </summary>
	/// <param name="activate">If set to <c>true</c> activate.</param>
	public void SetActivateFlash(bool activate)
	{
		if( m_Flash != null ) m_Flash.SetActive(activate);
	}

	/// <summary>
    /// アイコン情報設定
    /// </summary>
    public void SetIconObjects(
		string mainSpr,
		string bgSpr,
		string attrSpr,
		string weaponSpr,
		string flashSpr = null,
		string frameSpr = null,
		string frameRainbowSpr = null,
		string empty = null
	)
    {
        // A null or empty name leaves the current reference untouched, so this can be called
        // repeatedly to add parts.
        if (!string.IsNullOrEmpty(mainSpr)) SetMainSprite(mainSpr);
        if (!string.IsNullOrEmpty(bgSpr)) SetBackSprite(bgSpr);
        if (!string.IsNullOrEmpty(attrSpr)) SetAttrSprite(attrSpr);
        if (!string.IsNullOrEmpty(weaponSpr)) SetWeaponSprite(weaponSpr);
        if (!string.IsNullOrEmpty(flashSpr)) SetFlashObject(flashSpr);
        if (!string.IsNullOrEmpty(frameSpr)) SetFrameSprite(frameSpr);
        if (!string.IsNullOrEmpty(frameRainbowSpr)) SetFrameRainbow(frameRainbowSpr);
        if (!string.IsNullOrEmpty(empty)) SetEmptyObject(empty);
    }

    /// <summary>
    /// メインスプライト設定（名前）
    /// </summary>
    /// <param name="name">Name.</param>
    public void SetMainSprite(string name)
    {
        SetMainSprite(NGUIUtil.FindChildComponentAll<UISprite>(m_Root, name, true));
    }

    /// <summary>
    /// メインスプライト設定（スプライト）
    /// </summary>
    /// <param name="spr">Spr.</param>
    public void SetMainSprite(UISprite spr)
    {
		if (spr != null)
		{
			m_Sprites.main = spr;
			// The button then tweens its colour on the main sprite.
			if ( m_Button != null ) m_Button.tweenTarget = spr.gameObject;
		}
    }

    /// <summary>
    /// 背景スプライト設定（名前）
    /// </summary>
    /// <param name="name">Name.</param>
    public void SetBackSprite(string name)
    {
        SetBackSprite(NGUIUtil.FindChildComponentAll<UISprite>(m_Root, name, true));
    }

    /// <summary>
    /// 背景スプライト設定（スプライト）
    /// </summary>
    /// <param name="spr">Spr.</param>
    public void SetBackSprite(UISprite spr)
    {
        if (spr != null) m_Sprites.back = spr;
    }

    /// <summary>
    /// 武器スプライト設定（名前）
    /// </summary>
    /// <param name="name">Name.</param>
    public void SetWeaponSprite(string name)
    {
        SetWeaponSprite(NGUIUtil.FindChildComponentAll<UISprite>(m_Root, name, true));
    }

    /// <summary>
    /// 武器スプライト設定（スプライト）
    /// </summary>
    /// <param name="spr">Spr.</param>
    public void SetWeaponSprite(UISprite spr)
    {
        if (spr != null) m_Sprites.weapon = spr;
    }

    /// <summary>
    /// 属性スプライト設定（名前）
    /// </summary>
    /// <param name="name">Name.</param>
    public void SetAttrSprite(string name)
    {
        SetAttrSprite(NGUIUtil.FindChildComponentAll<UISprite>(m_Root, name, true));
    }

    /// <summary>
    /// 属性スプライト設定（スプライト）
    /// </summary>
    /// <param name="spr">Spr.</param>
    public void SetAttrSprite(UISprite spr)
    {
        if (spr != null) m_Sprites.attribute = spr;
    }

    /// <summary>
    /// デフォルトフレーム設定（名前）
    /// </summary>
    /// <param name="name">Name.</param>
    public void SetFrameSprite(string name)
    {
        SetFrameSprite(NGUIUtil.FindChildComponentAll<UISprite>(m_Root, name, true));
    }

    /// <summary>
    /// デフォルトフレーム設定（スプライト）
    /// </summary>
    /// <param name="spr">Spr.</param>
    public void SetFrameSprite(UISprite spr)
    {
        if (spr != null) m_FrameDefault = spr;
    }

    /// <summary>
    /// レインボーフレーム設定
    /// </summary>
    /// <param name="name">Name.</param>
    public void SetFrameRainbow(string name)
    {
        // Unlike the other setters, this assigns the lookup result even when it is null, so a name
        // that is not found clears a rainbow frame set earlier.
        m_FrameRainbow = NGUIUtil.FindChildComponentAll<UISprite>(m_Root, name, true);
    }

	/// <summary>
	/// 空白オブジェクト設定（名前）
	/// </summary>
	/// <param name="name">Name.</param>
	public void SetEmptyObject(string name)
	{
		GameObject obj = NGUIUtil.FindChildAll(m_Root, name, true);
		if( obj != null ){
			this.m_Empty = obj;
		}
	}

	/// <summary>
	/// プレイヤーネームラベル設定
	/// </summary>
	/// <param name="name">Name.</param>
	public void SetNameLabel(string name)
	{
		GameObject obj = NGUIUtil.FindChildAll(m_Root, name, true);
		if( obj != null ){
			// If the object has no UILabel, SetNameLavel receives null, and SetName then does
			// nothing.
			SetNameLavel(obj.GetComponent<UILabel>());
		}
	}

	/// <summary>
	/// 名前ラベルを設定
	/// </summary>
	/// <param name="label">Label.</param>
	public void SetNameLavel(UILabel label)
	{
		m_PlayerName = label;
	}

	/// <summary>
	/// フラシュオブジェクト設定（名前）
	/// </summary>
	/// <param name="name">Name.</param>
	public void SetFlashObject(string name)
	{
		SetFlashObject(NGUIUtil.FindChildAll(m_Root, name, true));
	}

	/// <summary>
	/// フラシュオブジェクト設定
	/// </summary>
	/// <param name="obj">Object.</param>
	public void SetFlashObject(GameObject obj)
	{
		m_Flash = obj;
	}

	/// <summary>
	/// 射程タイプを応答
	/// </summary>
	public appCommonParam.RangeType GetRangeType()
	{
		// Reports NONE when no data is set.
		if( m_ParamData != null ) return appCommonParam.GetRangeType(m_ParamData.GetWeaponType());
		return appCommonParam.RangeType.NONE;
	}

	/// <summary>
	/// 同一状態にする
	/// </summary>
	/// <param name="source">Source.</param>
	public void Copy(appUICharaIcon source)
	{
		// Copies only the data, with a load requested. SetCharaParamId can still cancel that load
		// through CheckSameParam. Selection, colour and button state are not copied.
		if( source.IsEmpty ){
			SetEmpty();
		}else{
			SetCharaParamId( source.paramData, true );
		}
	}

	/// <summary>
	/// スプライト名変更（atlasも変更)
	/// </summary>
	protected void SetSpriteName(
		UIAtlas atlas,
		string name
	)
	{
		// The atlas and the sprite name change together. The sprite is re-shown because SetEmpty
		// hides it.
		if( m_Sprites.main != null ){
			m_Sprites.main.atlas = atlas;
			m_Sprites.main.gameObject.SetActive(true);
			m_Sprites.main.spriteName = name;

			// ボタンにも渡しておく
			if ( m_Button != null ){
				NGUIUtil.ChangeSprite(m_Button, name);
			}
		}
	}

	//! メインのスプライト
	private CharaSprites m_Sprites = new CharaSprites();

	//! ステート
	protected sysStateMachine m_State = new sysStateMachine();

	protected void StateIdle_Main(sysStateMachine state)
	{
	}

	protected void StateLoad_Begin(sysStateMachine state)
	{
	}

	protected virtual void StateLoad_Main(sysStateMachine state)
	{
		// Checked on each tick of the load state. For the list icon isLoading reflects the whole
		// container, so the icon waits for any pending atlas load there.
		if( isLoading ) return;
		m_State.RequestState("setup");
	}

	protected void StateLoad_End(sysStateMachine state)
	{
	}
	
	protected void StateSetup_Begin(sysStateMachine state)
	{
		// Builds the sprite on entry. StateSetup_Main then moves on to main at once, so setup
		// lasts a single step.
		SetSprite();
	}

	protected void StateSetup_Main(sysStateMachine state)
	{
		m_State.RequestState("main");
	}

	protected void StateSetup_End(sysStateMachine state)
	{
	}

	protected void StateMain_Begin(sysStateMachine state)
	{
	}

	protected void StateMain_Main(sysStateMachine state)
	{
	}

	protected void StateMain_End(sysStateMachine state)
	{
	}
}

/// <summary>
/// Each instance owns one asset-loader request for the character prefab and holds it in
/// m_LoadRequest until UnloadAtlas releases it.
/// </summary>
public class appUICharaBattleIcon : appUICharaIcon
{
	// プレイヤーキャラのみソース画像が絵柄によって違うため、このクラスで特別対処

	protected sysAssetLoader.RequestInfo m_LoadRequest;

	public appUICharaBattleIcon(GameObject gobj) : base(gobj) {}

	/// <summary>
	/// A busy request means loading and a finished one means loaded; with no request, both read
	/// false. SetCharaParamId without a load then enters the load state, which moves straight to
	/// setup because isLoading is false.
	/// </summary>
	public override bool isLoading	{ get{ return (m_LoadRequest!=null)?(m_LoadRequest.isBusy):(false); } }
	public override bool isLoaded	{ get{ return (m_LoadRequest!=null)?(!m_LoadRequest.isBusy):(false); } }

	protected override bool IsRequestLoad()
	{
		// True whenever a request is held, whether or not it has finished.
		return !(m_LoadRequest == null);
	}

	public override void LoadAtlas()
	{
		// アトラスを読み込む
		appObjectData.AssetBase asset_base = paramData.GetAsset();
		// Needs paramData to be non-null, which holds when called from SetCharaParamId. The
		// previous request is released before the new one, so at most one is held. With no asset,
		// nothing is requested and any old request stays.
		if( asset_base != null ){
			UnloadAtlas();
			m_LoadRequest = appAsset.loader.Load(true, "prefabs/chara/" + asset_base.GetFileName(), null);
		}
	}

	public override void UnloadAtlas()
	{
		if( m_LoadRequest != null ){
			m_LoadRequest.Unload();
			m_LoadRequest = null;
		}
	}

	public override void SetSprite()
	{
		base.SetSprite();

		if( paramData == null ) return;

		string atlas_name = string.Empty;
		appObjectData.AssetBase asset_base = paramData.GetAsset();
		// For an icon name N, the prefab N_icn.prefab is read from the request and the sprite
		// N_icn_128 is chosen from its UIAtlas.
		if( asset_base != null ) atlas_name = asset_base.GetIconName() + "_icn";

		GameObject obj = null;
		if( m_LoadRequest != null ){
			obj = m_LoadRequest.LoadObject<GameObject>(atlas_name + ".prefab");
		}

		// If there is no request or the prefab is not found, the main sprite is left as it was.
		if( obj != null ){
			UIAtlas atla = obj.GetComponent<UIAtlas>();
			SetSpriteName(atla, atlas_name + "_128");
		}
	}

	protected override bool CheckSameParam(appCharaParam.Data target)
	{
		if( target == null ) return false;
		if( paramData == null ) return false;

		appObjectData.AssetBase tareget_asset = target.GetAsset();
		appObjectData.AssetBase asset = paramData.GetAsset();
		// The assets count as the same when their file names are equal. A missing asset on either
		// side counts as different, which forces a reload.
		if( asset != null && tareget_asset != null ) return (asset.GetFileName () == tareget_asset.GetFileName ());

		return false;
	}
}

/// <summary>
/// リスト用アイコン
/// </summary>
public class appUICharaListIcon : appUICharaIcon
{
	/// <summary>
	/// Prefixed to the thumbnail atlas name to form the appUIAtlasContainer key; for example, atlas
	/// name A gives the key atlas_A.
	/// </summary>
	private readonly string FILE_PREFIX = "atlas_";

	public appUICharaListIcon(GameObject gobj) : base(gobj) {}

	/// <summary>
	/// Reports whether the whole container is busy, not just this icon's atlas.
	/// </summary>
	public override bool isLoading	{ get{ return (appUIAtlasContainer.HasInstance())?(appUIAtlasContainer.instance.IsBusy()):(false); } }
	public override bool isLoaded	{ get{
			// Needs paramData to be non-null. True when the container already holds texture info
			// for this icon's key.
			appCharaParam.Data.UiParam ui_param = paramData.GetUiParams("thumbnail");
			if( ui_param != null ){
				string name = FILE_PREFIX + ui_param.GetAtlasName();
				if( appUIAtlasContainer.HasInstance() ) return (appUIAtlasContainer.instance.GetTexInfo(name) != null);
			}

			return false;
		}
	}

	protected override bool IsRequestLoad()
	{
		// Uses the same test as isLoaded. An atlas already in the container, combined with a
		// matching atlas name in CheckSameParam, skips the reload.
		appCharaParam.Data.UiParam ui_param = paramData.GetUiParams("thumbnail");
		if( ui_param != null ){
			string name = FILE_PREFIX + ui_param.GetAtlasName();
			if( appUIAtlasContainer.HasInstance() ) return (appUIAtlasContainer.instance.GetTexInfo(name) != null);
		}
		
		return false;
	}

	public override void LoadAtlas()
	{
		if( paramData == null ) return;
		appCharaParam.Data.UiParam ui_param = paramData.GetUiParams("thumbnail");
		if( ui_param != null ){
			string name = FILE_PREFIX + ui_param.GetAtlasName();
			// Nothing is requested when the container has no instance.
			if( appUIAtlasContainer.HasInstance() ) appUIAtlasContainer.instance.AtlasLoad(name, true);
		}
	}

	public override void UnloadAtlas()
	{
		// The key is built from the current paramData. With no data or no thumbnail parameter,
		// nothing is unloaded.
		if( paramData != null ){
			appCharaParam.Data.UiParam ui_param = paramData.GetUiParams("thumbnail");
			if( ui_param != null ){
				string name = FILE_PREFIX + ui_param.GetAtlasName();
				if( appUIAtlasContainer.HasInstance() ) appUIAtlasContainer.instance.Unload(name);
			}
		}
	}
	
	public override void SetSprite()
	{
		base.SetSprite();

		if( paramData == null ) return;

		appCharaParam.Data.UiParam ui_param = paramData.GetUiParams("thumbnail");
		if( ui_param != null ){
			appObjectData.AssetBase asset = paramData.GetAsset();
			if( asset != null ){
				string atlas_name = FILE_PREFIX + ui_param.GetAtlasName();
				if( appUIAtlasContainer.HasInstance() ){
					appUIAtlasContainer.TexInfo tex_info = appUIAtlasContainer.instance.GetTexInfo(atlas_name);
					if( tex_info != null )
					{
						// The sprite is named after the icon with "_icn" inside the shared atlas.
						// If no texture info exists yet, the main sprite is left unchanged.
						SetSpriteName(tex_info.atlas, asset.GetIconName() + "_icn");
					}
				}
			}
		}
	}
	
	protected override bool CheckSameParam(appCharaParam.Data target)
	{
		if( target == null ) return false;
		if( paramData == null ) return false;

		appCharaParam.Data.UiParam ui_param01 = paramData.GetUiParams("thumbnail");
		appCharaParam.Data.UiParam ui_param02 = target.GetUiParams("thumbnail");
		
		// Compares atlas names, so two characters whose thumbnails share one atlas count as the
		// same and skip reloading.
		if( ui_param02 != null && ui_param01 != null ) return (ui_param02.GetAtlasName () == ui_param01.GetAtlasName ());
		return false;
	}
}

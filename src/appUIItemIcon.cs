/*
 * Drives an NGUI item icon on an existing GameObject. The caller wraps the root, registers the
 * main sprite, empty placeholder and count label, then fills the icon with SetId, SetItemData,
 * SetEmpty and SetNum. Item ids resolve to thumbnail names through the item parameter tables, and
 * Setup applies the name, sizes the sprite by the drawing type, copies the name onto the button
 * states and refreshes the balloon. The nested Balloon is built when a BalloonRoot child exists;
 * it shows an item's name, description, one status line and rarity stars, and mirrors itself
 * toward screen centre before each animation. Coin items are tinted by count through a shared
 * threshold table.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// アイテムアイコンView
/// </summary>
public class appUIItemIcon
{
	/// <summary>
	/// 描画タイプ
	/// </summary>
	public enum Type
	{
		SIZE_SNAP,	// サイズ自動調整
		SIZE_CONST,	// サイズ固定
	}

	/// <summary>
	/// Root object toggled by Activate and Deactivate and searched for child parts by the
	/// name-based setters, which do nothing while it is null.
	/// </summary>
	private GameObject m_Root = null;
	/// <summary>
	/// Stays null until SetMainSprite is called; until then Setup and SetItemData skip all sprite,
	/// size, button and colour work.
	/// </summary>
	private SpriteExt m_MainSprite = null;
	/// <summary>
	/// Placeholder shown by SetEmpty and hidden again by every Setup.
	/// </summary>
	private SpriteExt m_EmptySprite = null;
	private UILabel m_NumLabel = null;
	/// <summary>
	/// Taken from the root itself, not a child; when null, Setup leaves button sprites alone.
	/// </summary>
	private UIButton m_Button = null;
    /// <summary>
    /// Created only when the root has a descendant named BalloonRoot.
    /// </summary>
    private Balloon m_Balloon = null;

	// Constパラメータが必要ない時
	private Type m_Type = Type.SIZE_SNAP;
	// Constパラメータが必要な時
	private Vector2 m_ConstSize = Vector3.zero;
	/// <summary>
	/// Item id last passed to SetId; SetItemData's currency branches and SetEmpty reset it to 0,
	/// and GetId returns it.
	/// </summary>
	private int m_Id = 0;

    /// <summary>
    /// True after Setup has applied an item and false after SetEmpty; it stays false from
    /// construction until the first item is set.
    /// </summary>
    private bool m_IsValid = false;
    public bool isValid { get { return m_IsValid; } }

	/// <summary>
	/// Fixed thumbnail names for the currency item types, used by SetItemData instead of a table
	/// lookup.
	/// </summary>
	private readonly string ORB_SPRITE_NAME = "orb02";
	private readonly string GOLD_SPRITE_NAME = "item_coin01";
	private readonly string FRIEND_POINT_SPRITE_NAME = "item_friend_point";

    /// <summary>
    /// Prepended to every count written by SetNum; changing it does not rewrite text already on the
    /// label.
    /// </summary>
    private string m_NumPrefix = string.Empty;

    // オブジェクトにバルーンをもたせる可能性ある
    public GameObject Root
    {
        get
        {
            return m_Root;
        }
    }

    /// <summary>
    /// Pairs an inclusive upper bound on a coin count with the tint used for counts up to that
    /// bound.
    /// </summary>
    private class CoinTable
    {
        public int value;
        public Color color = Color.white;
        public CoinTable( int in_value, Color in_color )
        {
            value = in_value;
            color = in_color;
        }
    }

    /// <summary>
    /// Bounds are checked in ascending order and the first bound not below the count wins: 8000
    /// picks the first colour, 30000 the second and 60000 the third. The last bound, int.MaxValue,
    /// covers every remaining int.
    /// </summary>
    private static readonly CoinTable[] COIN_TABLE = new CoinTable[]
    {
        new CoinTable( 10000, new Color( 0.79f, 0.47f, 0.47f, 1.0f ) ),
        new CoinTable( 50000, new Color( 0.84f, 0.89f, 1.0f, 1.0f ) ),
        new CoinTable( int.MaxValue, new Color( 0.96f, 0.92f, 0.23f, 1.0f ) ),
    };

    /// <summary>
    /// This constructor uses SIZE_SNAP, so each Setup resizes the sprite to its native pixel size.
    /// </summary>
    public appUIItemIcon(GameObject root)
    {
        m_Root = root;
        m_Button = root.GetComponent<UIButton>();
        m_Type = Type.SIZE_SNAP;

        GameObject balloonObj = NGUIUtil.FindChildAll(root, "BalloonRoot", true);
        if (balloonObj != null)
        {
            m_Balloon = new Balloon(balloonObj);
        }
    }

	/// <summary>
	/// Same wiring as the other constructors with the caller's drawing type; choosing SIZE_CONST
	/// here leaves m_ConstSize at zero, so Setup keeps the sprite's current size.
	/// </summary>
	public appUIItemIcon( GameObject root, Type type )
	{
		m_Root = root;
		m_Button = root.GetComponent<UIButton>();
		m_Type = type;

		GameObject balloonObj = NGUIUtil.FindChildAll( root, "BalloonRoot", true );
		if ( balloonObj != null )
		{
			m_Balloon = new Balloon( balloonObj );
		}
	}

	/// <summary>
	/// Selects SIZE_CONST with the given size; Setup truncates each component to int, so 63.9
	/// becomes 63 pixels.
	/// </summary>
	public appUIItemIcon( GameObject root, Vector2 size )
	{
		m_Root = root;
		m_Button = root.GetComponent<UIButton>();
		m_Type = Type.SIZE_CONST;
		m_ConstSize = size;

		GameObject balloonObj = NGUIUtil.FindChildAll( root, "BalloonRoot", true );
		if ( balloonObj != null )
		{
			m_Balloon = new Balloon( balloonObj );
		}
	}

	/// <summary>
	/// 設定
	/// </summary>
	/// <param name="sprName"></param>
	private void Setup( string sprName )
	{
		// 種類＆サイズ更新
		if ( m_MainSprite != null )
		{
			// SetSpriteName also reactivates the sprite object, undoing the hide done by SetEmpty.
			m_MainSprite.SetSpriteName( sprName );
			UISprite sp = m_MainSprite.Sprite;
			if ( sp != null )
			{
				if ( m_Type == Type.SIZE_SNAP )
				{
					// NGUI resizes the widget to the sprite's source dimensions, so icons of
					// different sizes keep their native size.
					sp.MakePixelPerfect();
				}
				else if ( m_Type == Type.SIZE_CONST && m_ConstSize.sqrMagnitude > 0.0f )
				{
					// Applied only when the size is not (0, 0); a size such as (0, 50) still
					// passes the check and sets the width to 0.
					sp.width = ( int )m_ConstSize.x;
					sp.height = ( int )m_ConstSize.y;
				}
			}

			if ( m_Button != null )
			{
				// All four states get the same name so the button shows the item's sprite whether
				// idle, hovered, pressed or disabled, instead of whatever names the states held
				// before.
				m_Button.normalSprite = sprName;
				m_Button.hoverSprite = sprName;
				m_Button.pressedSprite = sprName;
				m_Button.disabledSprite = sprName;
			}
		}

		if ( m_EmptySprite != null )
		{
			// Hiding the placeholder keeps it from showing alongside the item sprite after an
			// earlier SetEmpty.
			m_EmptySprite.Disactivate();
		}

		if ( m_Balloon != null )
		{
			// The balloon is filled from m_Id, so callers must set m_Id before Setup. For currency
			// items m_Id is 0 and the balloon is cleared.
			m_Balloon.SetItem( m_Id );
		}

        // Set even when the sprite name is empty or no main sprite is registered.
        m_IsValid = true;
	}

	/// <summary>
	/// IDを設定し、見た目が切り替わる。
	/// </summary>
	/// <param name="id"></param>
	public void SetId( int id )
	{
		m_Id = id;
		// An id absent from all three item tables yields an empty sprite name, which Setup still
		// applies and marks valid.
		Setup( GetSpriteNameFromParam( m_Id ) );
    }

    /// <summary>
    /// Chooses the sprite by item type: money, coin and friend points use fixed sprite names with
    /// m_Id cleared, while any other type goes through SetId with item_id so the thumbnail and
    /// balloon come from the item tables.
    /// </summary>
    public void SetItemData(appNetworkElement.DataItem item)
    {
        if (m_MainSprite != null)
        {
            // Resets any coin tint first so reusing the icon for a non-coin item does not keep the
            // previous colour.
            m_MainSprite.SetColor(Color.white);
        }

        // Cleared before the switch so the currency branches pass 0 to the balloon; the default
        // branch overwrites it through SetId.
        m_Id = 0;
        switch ((appCommonParam.ItemType)item.item_type)
        {
            case appCommonParam.ItemType.MONEY:
                Setup(ORB_SPRITE_NAME);
                break;
            case appCommonParam.ItemType.COIN:
                Setup(GOLD_SPRITE_NAME);
                {
                    // The tint is applied after Setup because Setup never touches the colour; a
                    // count of 30000 gives the second table colour.
                    var table = GetCoinTable(item);
                    if ( table != null && m_MainSprite != null)
                    {
                        m_MainSprite.SetColor( table.color );
                    }
                }
                break;
            case appCommonParam.ItemType.FRIEND_POINT:
                Setup(FRIEND_POINT_SPRITE_NAME);
                break;
            default:
                SetId(item.item_id);
                break;
        }
    }

	public void Activate()
	{
		if ( m_Root != null )
		{
			m_Root.SetActive( true );
		}
	}
	
	public void Deactivate()
	{
		if ( m_Root != null )
		{
			m_Root.SetActive( false );
		}
	}
	
	/// <summary>
	/// Looks up the named UISprite anywhere under the root; does nothing if the icon has no root.
	/// </summary>
	public void SetMainSprite( string name )
	{
		if ( m_Root != null )
		{
			SetMainSprite( NGUIUtil.FindChildComponentAll<UISprite>( m_Root, name, true ) );
		}
	}
	
	/// <summary>
	/// Wraps even a null sprite; the wrapper and Setup check for null, so a failed lookup silently
	/// disables sprite updates.
	/// </summary>
	public void SetMainSprite( UISprite spr )
	{
		m_MainSprite = new SpriteExt( spr );
	}

	public void SetEmptySprite( string name )
	{
		if ( m_Root != null )
		{
			SetEmptySprite( NGUIUtil.FindChildComponentAll<UISprite>( m_Root, name, true ) );
		}
	}
	
	public void SetEmptySprite( UISprite spr )
	{
		m_EmptySprite = new SpriteExt( spr );
	}

	public void SetNumLabel( string name )
	{
		if ( m_Root != null )
		{
			SetNumLabel( NGUIUtil.FindChildComponentAll<UILabel>( m_Root, name, true ) );
		}
	}
	
	public void SetNumLabel( UILabel label )
	{
		m_NumLabel = label;
	}

	/// <summary>
	/// 空を設定する
	/// </summary>
	public void SetEmpty()
	{
        // Resetting the id makes GetId report 0 for an empty slot; the balloon is not refreshed
        // here and keeps the last item's text.
        m_Id = 0;

		if ( m_MainSprite != null)
		{
			m_MainSprite.Disactivate();
		}
		if (m_EmptySprite != null)
		{
			m_EmptySprite.Activate();
		}

		if (m_NumLabel != null)
		{
			// The count label is hidden rather than cleared; the next SetNum shows it again unless
			// told otherwise.
			m_NumLabel.gameObject.SetActive( false );
		}

        m_IsValid = false;
	}

	public void SetNum( int value )
	{
        // Shorthand that always shows the label.
        SetNum( value, true );
    }

    public void SetNum(int value, bool isActive)
    {
		if ( m_NumLabel != null )
		{
			m_NumLabel.gameObject.SetActive( isActive );
            // Text is prefix plus the decimal value, so prefix "x" and value 12 give "x12"; a null
            // prefix concatenates as empty.
            m_NumLabel.text = m_NumPrefix + value.ToString();
		}
	}

    public void SetNumPrefix( string value )
    {
        m_NumPrefix = value;
    }

    /// <summary>
    /// No-op when the root had no BalloonRoot child.
    /// </summary>
    public void OpenBalloon()
    {
        if (m_Balloon != null)
        {
            m_Balloon.PlayAnimOpen();
        }
    }

    public void CloseBalloon()
    {
        if (m_Balloon != null)
        {
            m_Balloon.PlayAnimClose();
        }
    }

	public int GetId()
	{
		return m_Id;
	}

	/// <summary>
	/// IDから、スプライト名を引き出す
	/// </summary>
	/// <returns></returns>
	private string GetSpriteNameFromParam( int id )
	{
		// Tables are checked in the order evolution, buildup, ticket, and the first that knows the
		// id supplies the thumbnail, so an id present in two tables takes the earlier one's image.
		appItemParam.EvolutionData evoData = appItemParam.GetEvolutionData( id );
		if ( evoData != null )
		{
			return evoData.GetUiThumbnail();
		}
		appItemParam.BuildupData buildData = appItemParam.GetBuildupData( id );
		if ( buildData != null )
		{
			return buildData.GetUiThumbnail();
		}
		appItemParam.TicketData ticketData = appItemParam.GetTicketData( id );
		if ( ticketData != null )
		{
			return ticketData.GetUiThumbnail();
		}
		// Unknown ids fall through to an empty name.
		return string.Empty;
	}

    private CoinTable GetCoinTable( appNetworkElement.DataItem item )
    {
        // Returns null for any non-coin type, so only coin items receive a tint.
        if ( item.item_type != (int)appCommonParam.ItemType.COIN )
        {
            return null;
        }
        for ( int i = 0; i < COIN_TABLE.Length; i++ )
        {
            // Same inclusive comparison as GetCoinColor, applied to the item's count; null is
            // returned only if the count exceeds every bound.
            if ( item.cnt <= COIN_TABLE[i].value )
            {
                return COIN_TABLE[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Public lookup by plain value over the same table, so 50000 maps to the second colour and
    /// 50001 to the third.
    /// </summary>
    public static Color GetCoinColor( int value )
    {
        for ( int i = 0; i < COIN_TABLE.Length; i++ )
        {
            if ( value <= COIN_TABLE[i].value )
            {
                return COIN_TABLE[i].color;
            }
        }
        return Color.white;
    }

	/// <summary>
	/// スプライト用の補助クラス
	/// </summary>
	private class SpriteExt
	{
		/// <summary>
		/// May be null when the lookup that produced it failed; Activate, Disactivate,
		/// SetSpriteName and SetColor then do nothing.
		/// </summary>
		private UISprite sprite;

		public SpriteExt( UISprite spr )
		{
			sprite = spr;
		}

		public UIAtlas Atlas
		{
			set{ sprite.atlas = value; }
			get{ if ( sprite == null ) { return null; } return sprite.atlas; }
		}

		public	UISprite Sprite
		{
			get{ return sprite; }
		}

		public void Activate()
		{
			if ( sprite != null )
			{
				sprite.gameObject.SetActive( true ); 
			}
		}

		public void Disactivate()
		{
			if ( sprite != null )
			{
				sprite.gameObject.SetActive( false ); 
			}
		}

		public void SetSpriteName( string name )
		{
			if ( sprite != null )
			{
				// Activating before naming means a sprite hidden by Disactivate reappears whenever
				// a new name is set.
				sprite.gameObject.SetActive( true );
				sprite.spriteName = name;
			}
		}

        public void SetColor( Color col )
        {
            if ( sprite != null )
            {
                sprite.color = col;
            }
        }
	}

	/// <summary>
	/// バルーン　下部に説明と画像
	/// </summary>
	private class Balloon
	{
        /// <summary>
        /// Root searched for all balloon parts, scanned for open and close tweens, and projected to
        /// the viewport to decide the opening side.
        /// </summary>
        protected GameObject m_Root = null;
        protected GameObject m_ObjectConnector = null;
        protected GameObject m_ObjectBalloon = null;
		protected UILabel m_LabelName = null;
		protected UILabel m_LabelDesc = null;
		protected UILabel m_LabelStatus = null;
        protected UIGrid m_RootGridRarity = null;
        protected UISprite m_SpriteRarity = null;

        /// <summary>
        /// tweenGroup values that mark a UITweener as part of the open or the close animation.
        /// </summary>
        private readonly int OPEN_ANIM = 100;
        private readonly int CLOSE_ANIM = 110;
        private readonly string OBJECT_NAME_CONNECTOR = "Connector";
        private readonly string OBJECT_NAME_BALLOON = "Balloon";
        private readonly string OBJECT_NAME_LABEL_NAME = "LabelName";
        private readonly string OBJECT_NAME_LABEL_DESC = "LabelDesc";
        private readonly string OBJECT_NAME_LABEL_STATUS = "LabelStatus";
        private readonly string OBJECT_NAME_SPRITE_RARITY = "SpriteRarity";

        /// <summary>
        /// Number of rarity star slots built from the template sprite and named SpriteRarity00 to
        /// SpriteRarity05.
        /// </summary>
        private const int RARITY_MAX = 6;

        /// <summary>
        /// Filled by Initialize, which only appends to them.
        /// </summary>
        protected List<UITweener> m_OpenTweenList = new List<UITweener>();
        protected List<UITweener> m_CloseTweenList = new List<UITweener>();
        
        public Balloon( GameObject root )
		{
            Initialize(root);
		}

        public Balloon(GameObject root, string connectorObjName, string balloonObjName, string nameObjName, string descObjName, string statusObjName, string rarityObjName )
        {
            Initialize(root, connectorObjName, balloonObjName, nameObjName, descObjName, statusObjName, rarityObjName);
        }

        /// <summary>
        /// Static, so the camera found first is reused by every balloon until Unity reports it
        /// destroyed, at which point the next lookup runs again.
        /// </summary>
        private static Camera m_CurrentCamera = null;
        
        /// <summary>
        /// Uses the default child names; with a null root every part stays null and the final
        /// overload still runs.
        /// </summary>
        public void Initialize(GameObject root)
        {
            GameObject objectConnector = null;
            GameObject objectBalloon = null;
            UILabel labelName = null;
            UILabel labelDesc = null;
            UILabel labelStatus = null;
            UISprite spriteRarity = null;

            if (root != null)
            {
                objectConnector = NGUIUtil.FindChildAll(root, OBJECT_NAME_CONNECTOR, true);
                objectBalloon = NGUIUtil.FindChildAll(root, OBJECT_NAME_BALLOON, true);
                labelName = NGUIUtil.FindChildComponentAll<UILabel>(root, OBJECT_NAME_LABEL_NAME, true);
                labelDesc = NGUIUtil.FindChildComponentAll<UILabel>(root, OBJECT_NAME_LABEL_DESC, true);
                labelStatus = NGUIUtil.FindChildComponentAll<UILabel>(root, OBJECT_NAME_LABEL_STATUS, true);
                spriteRarity = NGUIUtil.FindChildComponentAll<UISprite>(root, OBJECT_NAME_SPRITE_RARITY, true);
            }

            Initialize(root, objectConnector, objectBalloon, labelName, labelDesc, labelStatus, spriteRarity);
        }

        /// <summary>
        /// Empty or null names skip the lookup and leave that part null.
        /// </summary>
        public void Initialize(GameObject root, string connectorObjName, string balloonObjName, string nameObjName, string descObjName, string statusObjName, string rarityObjName)
        {
            GameObject objectConnector = null;
            GameObject objectBalloon = null;
            UILabel labelName = null;
            UILabel labelDesc = null;
            UILabel labelStatus = null;
            UISprite spriteRarity = null;


            if (root != null)
            {
                if (!string.IsNullOrEmpty(connectorObjName))
                {
                    objectConnector = NGUIUtil.FindChildAll(root, connectorObjName, true);
                }
                if (!string.IsNullOrEmpty(balloonObjName))
                {
                    objectBalloon = NGUIUtil.FindChildAll(root, balloonObjName, true);
                }
                if (!string.IsNullOrEmpty(nameObjName))
                {
                    labelName = NGUIUtil.FindChildComponentAll<UILabel>(root, nameObjName, true);
                }
                if (!string.IsNullOrEmpty(descObjName))
                {
                    labelDesc = NGUIUtil.FindChildComponentAll<UILabel>(root, descObjName, true);
                }
                if (!string.IsNullOrEmpty(statusObjName))
                {
                    labelStatus = NGUIUtil.FindChildComponentAll<UILabel>(root, statusObjName, true);
                }
                labelStatus = NGUIUtil.FindChildComponentAll<UILabel>(root, OBJECT_NAME_LABEL_STATUS, true);
                if (!string.IsNullOrEmpty(rarityObjName))
                {
                    spriteRarity = NGUIUtil.FindChildComponentAll<UISprite>(root, rarityObjName, true);
                }
            }

            Initialize(root, objectConnector, objectBalloon, labelName, labelDesc, labelStatus, spriteRarity);
        }

        /// <summary>
        /// Stores the parts, turns the rarity template into a fixed row of star slots and collects
        /// the animation tweens; the rarity work runs only when the template's parent carries a
        /// UIGrid.
        /// </summary>
        public void Initialize(GameObject root, GameObject objectConnector, GameObject objectBalloon, UILabel labelName, UILabel labelDesc, UILabel labelStatus, UISprite spriteRarity)
        {
            m_Root = root;
            m_ObjectConnector = objectConnector;
            m_ObjectBalloon = objectBalloon;
            m_LabelName = labelName;
            m_LabelDesc = labelDesc;
            m_LabelStatus = labelStatus;
            m_SpriteRarity = spriteRarity;

            if (m_SpriteRarity != null)
            {
                Transform spriteRarityRootTransform = m_SpriteRarity.transform.parent;
                if (spriteRarityRootTransform != null)
                {
                    m_RootGridRarity = spriteRarityRootTransform.gameObject.GetComponent<UIGrid>();
                    if (m_RootGridRarity != null)
                    {
                        int childCount = m_RootGridRarity.transform.childCount;
                        // With more than one child, every sibling except the template is destroyed
                        // so the grid ends up holding only the template plus the clones made
                        // below; Unity removes them at the end of the frame.
                        if (childCount > 1)
                        {
                            for (int sIdx = 0; sIdx < childCount; sIdx++)
                            {
                                Transform childTransform = m_RootGridRarity.transform.GetChild(sIdx);
                                if (childTransform != null)
                                {
                                    if (m_SpriteRarity.gameObject != childTransform.gameObject)
                                    {
                                        GameObject.Destroy(childTransform.gameObject);
                                    }
                                }
                            }
                        }

                        // Index 0 renames the template itself; indices 1 to 5 are clones parented
                        // to the grid at zero offset and unit scale.
                        for (int sIdx = 0; sIdx < RARITY_MAX; sIdx++)
                        {
                            if (sIdx == 0)
                            {
                                m_SpriteRarity.gameObject.name = OBJECT_NAME_SPRITE_RARITY + sIdx.ToString("00");
                                continue;
                            }

                            GameObject o = GameObject.Instantiate(m_SpriteRarity.gameObject);
                            if (o != null)
                            {
                                o.transform.parent = m_RootGridRarity.transform;
                                o.transform.localPosition = Vector3.zero;
                                o.transform.localScale = Vector3.one;

                                o.name = OBJECT_NAME_SPRITE_RARITY + sIdx.ToString("00");

                                UISprite sprite = o.GetComponent<UISprite>();
                                if (sprite != null && sprite.gameObject.activeSelf)
                                {
                                    // Clones start hidden; SetRarity decides which slots are
                                    // shown, while the template keeps its own state.
                                    sprite.gameObject.SetActive(false);
                                }
                            }
                        }

                        // Lets the grid lay out the newly parented clones.
                        m_RootGridRarity.Reposition();
                    }
                }
            }

            if (m_Root != null)
            {
                // The true argument includes inactive children, so tweens on hidden balloon parts
                // are collected too.
                UITweener[] allTweens = m_Root.GetComponentsInChildren<UITweener>(true);
                for (int tIdx = 0; tIdx < allTweens.Length; tIdx++)
                {
                    if (allTweens[tIdx].tweenGroup == OPEN_ANIM)
                    {
                        m_OpenTweenList.Add(allTweens[tIdx]);
                    }
                    else if (allTweens[tIdx].tweenGroup == CLOSE_ANIM)
                    {
                        m_CloseTweenList.Add(allTweens[tIdx]);
                    }
                }
            }
        }

        /// <summary>
        /// Both id overloads resolve buildup data only; an id missing from that table blanks the
        /// balloon through the null branch of the data overload.
        /// </summary>
        public void SetItem(long itemId)
        {
            appItemParam.BuildupData itemData = appItemParam.GetBuildupData(itemId);
            SetItem(itemData);
        }

        public void SetItem(string itemId)
        {
            appItemParam.BuildupData itemData = appItemParam.GetBuildupData(itemId);
            SetItem(itemData);
        }        

        /// <summary>
        /// Fills name, description, one status line and the rarity row, or blanks them all when no
        /// data is given.
        /// </summary>
        public void SetItem(appItemParam.BuildupData itemData)
        {

            if (itemData != null)
            {
                // 名前設定
                string name = itemData.GetName();
                SetName(name);

                // 説明設定
                string desc = itemData.GetDesc();
                SetDesc(desc);

                appMessageParam.MessageSet msgSet = appMessageParam.GetMessageSet(appMessageParam.Category.UI, "Unit", "Params");
                if (msgSet != null)
                {
                    // Status表示
                    string st = string.Empty;

                    // Only the first positive stat among attack, HP, speed and experience is
                    // shown. The first three are scaled by 0.001 and truncated, so a power of 2500
                    // shows +2, while 999 becomes 0 and falls through to HP.
                    long addValue = 0;

                    // 攻撃力
                    addValue = (int)(itemData.GetPow() * 0.001f);
                    if (addValue > 0)
                    {
                        st = msgSet.GetString("attack") + "：+" + addValue.ToString();
                    }

                    // HP
                    if (string.IsNullOrEmpty(st))
                    {
                        addValue = (int)(itemData.GetLife() * 0.001f);
                        if (addValue > 0)
                        {
                            st = msgSet.GetString("hp") + "：+" + addValue.ToString();
                        }
                    }

                    // Speed
                    if (string.IsNullOrEmpty(st))
                    {
                        addValue = (int)(itemData.GetSpeed() * 0.001f);
                        if (addValue > 0)
                        {
                            st = msgSet.GetString("speed") + "：+" + addValue.ToString();
                        }
                    }

                    // EXP
                    if (string.IsNullOrEmpty(st))
                    {
                        // Experience is shown unscaled and without a plus sign.
                        addValue = itemData.GetExp();
                        if (addValue > 0)
                        {
                            st = msgSet.GetString("exp") + "：" + addValue.ToString();
                        }
                    }

                    SetStatus(st);
                }


                int rarity = itemData.GetRarity();
                SetRarity(rarity);
            }
            else
            {
                // A null item blanks the texts and hides every star.
                SetName(null);
                SetDesc(null);
                SetStatus(null);
                SetRarity(0);
            }
        }

        /// <summary>
        /// Null becomes empty so the label never receives null text.
        /// </summary>
        private void SetName(string name)
		{
			if ( string.IsNullOrEmpty( name ) )
			{
				name = string.Empty;
			}
			if ( m_LabelName != null )
			{
				m_LabelName.text = name;
			}
		}

		private void SetDesc( string desc )
		{
			if ( string.IsNullOrEmpty( desc ) )
			{
				desc = string.Empty;
			}
			if ( m_LabelDesc != null )
			{
				m_LabelDesc.text = desc;
			}
		}

		private void SetStatus( string status )
		{
			if ( string.IsNullOrEmpty( status ) )
			{
				status = string.Empty;
			}
			if ( m_LabelStatus != null )
			{
				m_LabelStatus.text = status;
			}
		}

        /// <summary>
        /// Shows the first rarity slots and hides the rest: rarity 3 shows slots 00 to 02, 0 hides
        /// all, and any value above 6 shows all six. Slots are found again by name on each call.
        /// </summary>
        private void SetRarity(int rarity)
        {
            if (m_RootGridRarity != null)
            {
                for (int rIdx = 0; rIdx < RARITY_MAX; rIdx++)
                {
                    string objName = OBJECT_NAME_SPRITE_RARITY + rIdx.ToString("00");
                    UISprite rss = NGUIUtil.FindChildComponentAll<UISprite>(m_RootGridRarity.gameObject, objName, true);
                    if (rss != null)
                    {
                        bool isActive = false;
                        if (rIdx < rarity)
                        {
                            isActive = true;
                        }

                        if (rss.gameObject.activeSelf != isActive)
                        {
                            rss.gameObject.SetActive(isActive);
                        }
                    }

                }

                // Repositioning after toggling lets the grid lay out only the shown stars.
                m_RootGridRarity.Reposition();
            }
        }

        /// <summary>
        /// Mirrors the balloon toward the screen centre first, then restarts every open tween from
        /// its beginning.
        /// </summary>
        public void PlayAnimOpen()
        {
            ResetCurrentDirection();

            for (int i = 0; i < m_OpenTweenList.Count; i++)
            {
                // The group is rechecked at play time, so a tween whose group was changed after
                // Initialize is skipped.
                if (m_OpenTweenList[i].tweenGroup == OPEN_ANIM)
                {
                    m_OpenTweenList[i].ResetToBeginning();
                    m_OpenTweenList[i].PlayForward();
                }
            }
        }

        public void PlayAnimClose()
        {
            ResetCurrentDirection();

            for (int i = 0; i < m_CloseTweenList.Count; i++)
            {
                if (m_CloseTweenList[i].tweenGroup == CLOSE_ANIM)
                {
                    m_CloseTweenList[i].ResetToBeginning();
                    m_CloseTweenList[i].PlayForward();
                }
            }
        }

        /// <summary>
        /// Decides the side from the root's horizontal viewport position: left of centre opens
        /// right, otherwise left.
        /// </summary>
        private void ResetCurrentDirection()
        {
            // 書き出し位置を決める
            Vector3 rootPos = m_Root.transform.position;
            // Tries a camera on the root's ancestors, then a camera under the enclosing UIRoot,
            // before falling back to Camera.main.
            if (m_CurrentCamera == null)
            {
                m_CurrentCamera = m_Root.GetComponentInParent<Camera>();
                if (m_CurrentCamera == null)
                {
                    UIRoot uiRoot = m_Root.GetComponentInParent<UIRoot>();
                    if (uiRoot != null)
                    {
                        m_CurrentCamera = uiRoot.GetComponentInChildren<Camera>();
                    }
                }              
            }
            
            if (m_CurrentCamera != null)
            {
                rootPos = m_CurrentCamera.WorldToViewportPoint(rootPos);
            }
            else
            {
                rootPos = Camera.main.WorldToViewportPoint(rootPos);
            }
            // Viewport x 0.3 gives RIGHT and direction 1, x 0.7 gives LEFT and direction -1;
            // exactly 0.5 counts as the right half and opens left.
            OpenDirectionType dir = rootPos.x < 0.5f ? OpenDirectionType.RIGHT : OpenDirectionType.LEFT;

            float direction = dir == OpenDirectionType.RIGHT ? 1.0f : -1.0f;

            if (m_ObjectConnector != null)
            {
                Vector3 vec = m_ObjectConnector.transform.localPosition;
                // Abs keeps the authored distance and only flips the sign, so repeated calls do
                // not drift the connector.
                vec.x = Mathf.Abs(vec.x) * direction;
                m_ObjectConnector.transform.localPosition = vec;
                // Right-opening connectors are turned 180 degrees around Z to point the other way;
                // left-opening ones use no rotation.
                if (direction < 0.0f)
                {
                    m_ObjectConnector.transform.localRotation = Quaternion.Euler(Vector3.zero);
                }
                else
                {
                    m_ObjectConnector.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 180.0f));
                }
            }

            if (m_ObjectBalloon != null)
            {
                Vector3 vec = m_ObjectBalloon.transform.localPosition;
                // The balloon body mirrors the same way but is not rotated.
                vec.x = Mathf.Abs(vec.x) * direction;
                m_ObjectBalloon.transform.localPosition = vec;
            }
        }

        private enum OpenDirectionType
        {
            LEFT,
            RIGHT,
        }

	}
}

/*
 * Shows the build-up material items the player owns for one character and lets the user choose how
 * many of each to use, while previewing the resulting values. The constructor caches the
 * character's data. The load state then runs Setup, which filters the owned items with
 * IsPickupItem, sorts them, clones one button per item, wraps the buttons in UIItemList and binds
 * touch events. Tapping an item opens a counter popup through the counterOpen, counter and
 * counterClose states. Closing the popup writes the chosen count back to the item's icon and to
 * m_Selected. The summary window and the data sent on OK are rebuilt from the icons' displayed
 * counts.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;


public class appHomeCompositeItemListView : sysViewBase
{
	private const string PREFAB_NAME = "Prefabs/UI/Unit/Panel_CompositeItemList.prefab";


	/// <summary>
	/// Both values are passed as ids to m_OpenClose.Open and Reset. SetupObjects switches between
	/// them when the filtered item list becomes empty or non-empty.
	/// </summary>
	private const int NONE_ANIM_OPEN  = 21;
	private const int NONE_ANIM_CLOSE = 20;

	/// <summary>
	/// Id of the tween group that Setup fetches from the panel's tween list and plays once the list
	/// is built.
	/// </summary>
	private const int TWEEN_LEVEL_MAX = 3;

    /// <summary>
    /// Touch ids registered in Initialize and bound to buttons in BindEvents. MAX is not bound to a
    /// button; it only sizes the event table.
    /// </summary>
    enum TouchEvent
    {
        RETURN,
        OPEN_COUNTER,
        CLOSE_COUNTER,
        CANCEL_COUNTER,
        TENS_PLACE_UP,
        TENS_PLACE_DOWN,
        ONES_PLACE_UP,
        ONES_PLACE_DOWN,
        SELECT_RESET,
        SELECT_OK,

        MAX,
    }

	/// <summary>
	/// Chooses which build-up category IsPickupItem keeps, which title key Setup shows, and whether
	/// the counter previews through UIExp or UITas.
	/// </summary>
	public enum ViewMode
	{
		EXP,
		TAS,
	}
    


    private appUIButtonContainer      m_BtnContainer;
    private appUiOpenCloseController  m_OpenClose;
    private UIItemList                m_UI;

	/// <summary>
	/// Defaults to EXP, the first enum value. SetViewMode must run before the load state calls
	/// Setup, because the title and the item filter are fixed there.
	/// </summary>
	private appHomeCompositeItemListView.ViewMode  m_ViewMode;
	/// <summary>
	/// Stays the default value if the character lookup in the constructor fails. The preview
	/// methods guard against a null chara.param before using it.
	/// </summary>
	private appNetworkElement.DataChara            m_CharaData = default(appNetworkElement.DataChara);
	private appCommonParam.AttrType                m_AttrType;
	/// <summary>
	/// Tracks whether the empty-list animation is currently shown. SetupObjects only plays a
	/// transition when this differs from the new state.
	/// </summary>
	private bool                         m_PrevNoneFlag;
    /// <summary>
    /// Working list of item id and count pairs. It is seeded from appHomeParams, updated when the
    /// counter closes, and cleared on reset. It drives the limit of 10 kinds, the counter preview
    /// and the select count. The committed result on OK is read from the icons instead.
    /// </summary>
    private List<appNetworkElement.DataSendBuildupItem>  m_Selected = new List<appNetworkElement.DataSendBuildupItem>();



    /// <summary>
    /// Looks up the character by id and takes the attribute type only when param.root is an
    /// appCharaParam.Data. If either step fails, m_AttrType keeps its default value.
    /// </summary>
    public appHomeCompositeItemListView(string viewId, long charId) : base(viewId)
    {
		appNetworkElement.DataChara chara = default(appNetworkElement.DataChara);
		if( appPlayerPrefs.TryGetCharaData(charId, out chara) == true )
		{
			appCharaParam.Data data = chara.param.root as appCharaParam.Data;
			if( data != null )
			{
				m_AttrType = data.GetAttrType();
			}
		}
		m_CharaData = chara;

    }

    
    // Viewの初期化
    public override void Initialize(sysViewController controller)
    {
        // Sizes the touch table with TouchEvent.MAX and then routes every touch id to its handler
        // under ProcType.MAIN. Buttons are bound to these ids later, in BindEvents.
        base.Initialize(controller);
        
        // touch
        touchEvent.Initialize((int)TouchEvent.MAX);
        touchEvent.SetProcess((int)ProcType.MAIN, TouchEvent.RETURN,         new sysEventController.EventProcess(OnTouchReturn));
        touchEvent.SetProcess((int)ProcType.MAIN, TouchEvent.OPEN_COUNTER,   new sysEventController.EventProcess(OnOpenCounter));
        touchEvent.SetProcess((int)ProcType.MAIN, TouchEvent.CLOSE_COUNTER,  new sysEventController.EventProcess(OnCloseCounter));
        touchEvent.SetProcess((int)ProcType.MAIN, TouchEvent.CANCEL_COUNTER, new sysEventController.EventProcess(OnCancelCounter));
        touchEvent.SetProcess((int)ProcType.MAIN, TouchEvent.TENS_PLACE_UP,  new sysEventController.EventProcess(OnTensPlaceUp));
        touchEvent.SetProcess((int)ProcType.MAIN, TouchEvent.TENS_PLACE_DOWN,  new sysEventController.EventProcess(OnTensPlaceDown));
        touchEvent.SetProcess((int)ProcType.MAIN, TouchEvent.ONES_PLACE_UP,  new sysEventController.EventProcess(OnOnesPlaceUp));
        touchEvent.SetProcess((int)ProcType.MAIN, TouchEvent.ONES_PLACE_DOWN,  new sysEventController.EventProcess(OnOnesPlaceDown));
        touchEvent.SetProcess((int)ProcType.MAIN, TouchEvent.SELECT_RESET,  new sysEventController.EventProcess(OnSelectReset));
        touchEvent.SetProcess((int)ProcType.MAIN, TouchEvent.SELECT_OK,    new sysEventController.EventProcess(OnSelectOK));

        // State
        m_State.AddState("counterOpen",  new sysStateMachine.StateMethod(StateCounterOpen_Begin), new sysStateMachine.StateMethod(StateCounterOpen_Main), null);
        // With counterOpen above, these states form the popup cycle counterOpen, counter,
        // counterClose, and then back to main. Only counter has an End step, and that step
        // disables input again.
        m_State.AddState("counter",      new sysStateMachine.StateMethod(StateCounter_Begin),     new sysStateMachine.StateMethod(StateCounter_Main),     new sysStateMachine.StateMethod(StateCounter_End));
        m_State.AddState("counterClose", new sysStateMachine.StateMethod(StateCounterClose_Begin), new sysStateMachine.StateMethod(StateCounterClose_Main), null);
    }
    //-----------------------
    // セットアップ
    private void Setup()
    {
		// The title text depends on m_ViewMode, so the mode has to be set before this runs.
		UILabel label = NGUIUtil.FindChildComponentAll<UILabel>(m_BtnContainer.RootObject, "TitleLabel");
		if( label != null )
		{
			string key = ( this.m_ViewMode == ViewMode.EXP ) ? "expMaterial" : "tasMaterial";
			label.text = appMessageParam.GetString(appMessageParam.Category.UI, "Unit", "Composite", key);
		}

        // Starts from an empty array so that items is never null later. With no player items,
        // SetupObjects then sees a length of 0 and shows the empty state.
        var items = new appNetworkElement.DataItem[0];
        if( appPlayerPrefs.playerData.items != null )
        {
	        items = System.Array.FindAll(
	            appPlayerPrefs.playerData.items, 
	            IsPickupItem
	        );
		}
		// The comparator calls GetBuildupData without a null check. It relies on IsPickupItem
		// having already dropped items with no build-up data.
		System.Array.Sort(items, (x, y) => {
			appItemParam.BuildupData xBuildupData = appItemParam.GetBuildupData(x.item_id);
			appItemParam.BuildupData yBuildupData = appItemParam.GetBuildupData(y.item_id);
			long xExp = xBuildupData.GetExp();
			long yExp = yBuildupData.GetExp();
			// If either item has a nonzero exp value, the items are ranked by an
			// attribute-plus-rarity key. Otherwise they are ranked by their pow, speed and life
			// values.
			if( xExp != 0 || yExp != 0 )
			{
				if( xExp == 0 || yExp == 0 )
				{
					return -1;
				}
				// Builds a descending key in which a lower attribute type outranks any rarity. For
				// example, rarity 3 with attribute 2 gives 3 + 4*10000 = 40003, which sorts ahead
				// of rarity 5 with attribute 3, at 30005.
				long xVal = xBuildupData.GetRarity() + (6 - (int)xBuildupData.GetAttriType()) * 10000;
				long yVal = yBuildupData.GetRarity() + (6 - (int)yBuildupData.GetAttriType()) * 10000;
				return yVal.CompareTo(xVal);
			}
			else
			{
				long xVal, yVal;
				int ret = 0;
				// Scales the float stats by 100000 so they can be compared as longs, so 0.5
				// becomes 50000. Stats are compared in descending order; a tie on pow falls
				// through to speed, then to life, and a full tie returns 0.
				xVal = (long)(xBuildupData.GetPow() * 100000.0f);
				yVal = (long)(yBuildupData.GetPow() * 100000.0f);
				ret = yVal.CompareTo(xVal);
				if( ret != 0 )
				{
					return ret;
				}
				xVal = (long)(xBuildupData.GetSpeed() * 100000.0f);
				yVal = (long)(yBuildupData.GetSpeed() * 100000.0f);
				ret = yVal.CompareTo(xVal);
				if( ret != 0 )
				{
					return ret;
				}
				xVal = (long)(xBuildupData.GetLife() * 100000.0f);
				yVal = (long)(yBuildupData.GetLife() * 100000.0f);
				ret = yVal.CompareTo(xVal);
				if( ret != 0 )
				{
					return ret;
				}
				return 0;
			}
		});

		// Resets the empty-state tracking and plays the non-empty animation, so SetupObjects
		// starts from a known state of false.
		if( m_OpenClose != null )
		{
			m_PrevNoneFlag = false;
			m_OpenClose.Open(NONE_ANIM_CLOSE);
		}

        SetupObjects(items);
        BindEvents(items);

        // Reads TweenList from m_OpenClose without a null check, although the block above does
        // check it.
        var group = m_OpenClose.TweenList.GetGroup(TWEEN_LEVEL_MAX);
        if (group != null)
        {
            group.Play(true);
        }
    }

    //------
    // ボタン表示セットアップ
    private void SetupObjects(appNetworkElement.DataItem[] items)
    {
		// An item list that is null or has length 0 counts as empty. The animation only changes
		// when this flag differs from m_PrevNoneFlag, and the flag is only updated when
		// m_OpenClose exists.
		bool flag = false;
		if( items == null || items.Length <= 0 )
		{
			flag = true;
		}
		if( flag )
		{
			if( m_PrevNoneFlag != flag )
			{
				if( m_OpenClose != null )
				{
					m_OpenClose.Open(NONE_ANIM_OPEN);
					m_PrevNoneFlag = flag;
				}
			}
		}
		else
		{
			if( m_PrevNoneFlag != flag )
			{
				if( m_OpenClose != null )
				{
					m_OpenClose.Reset(NONE_ANIM_OPEN);
					m_OpenClose.Open(NONE_ANIM_CLOSE);
					m_PrevNoneFlag = flag;
				}
			}
		}

		// The previously stored composite selection is appended to m_Selected, which becomes the
		// starting working selection.
		var sendItems = appHomeParams.Instance.GetCompositeItems();
		this.m_Selected.AddRange(sendItems);

		// The clones must exist before UIItemList is built, because its constructor finds icons by
		// the names ItemButton01, ItemButton02 and onward.
		this.CreateClones(items.Length);

		this.m_UI = new UIItemList(m_BtnContainer.RootObject, items.Length);

        for (int i = 0; i < items.Length; ++i)
        {
			var icon = m_UI.GetIcon(i);
			if( icon == null )
			{
				continue;
			}
			var item = items[i];

			int itemId = item.item_id;
			icon.SetItemId(itemId);
			// When the item was not stored before, Find returns the type's default.
			// IsValidServerId on its item_id then decides between the stored count and 0.
			var sendItem = System.Array.Find(
				sendItems,
				o => o.item_id == itemId
				);
			if( appNetworkUtil.IsValidServerId(sendItem.item_id) )
			{
				// The value label holds the chosen count and the max label holds the owned count.
				// A max of 0 or less would disable the button.
				icon.SetPossessValue(sendItem.cnt, items[i].cnt);
			}
			else
			{
				icon.SetPossessValue(0, items[i].cnt);
			}
        }

		m_UI.FilterWindow.Deactivate();
		m_UI.SortWindow.Deactivate();

		// Fills the summary from the stored selection. Unlike RefreshSelectWindow, the stat gains
		// here are passed without adding the character's current real values.
		appNetworkElement.DataChara chara = m_CharaData;
		float extHp = 0, extAtk = 0, extSpd = 0;
		appUIUtil.GetCompExtParams(chara, sendItems, out extHp, out extAtk, out extSpd);
		long exp = appUIUtil.GetCompExp(m_AttrType, sendItems);
		m_UI.MaterialWindow.SetExp(exp);
		m_UI.MaterialWindow.SetLevel(
			appUIUtil.GetCompLevel(chara, exp), 
			chara.param.root as appCharaParam.Data,
			(int)extHp, (int)extAtk, (int)extSpd
			);
		m_UI.MaterialWindow.SetCost(appUIUtil.GetCompCost(chara, sendItems));
		m_UI.MaterialWindow.SetSelect(sendItems.Length);
		m_UI.MaterialWindow.SetButtonResetEnable(sendItems != null && sendItems.Length > 0);
    }

	/// <summary>
	/// Duplicates the scene's ItemButton template num times and names the copies ItemButton01,
	/// ItemButton02 and so on. The "00" format must match what UIItemList and BindEvents search
	/// for.
	/// </summary>
	private void CreateClones(int num)
	{
		var itemButton = NGUIUtil.FindChildAll(this.m_BtnContainer.RootObject, "ItemButton");
		if( itemButton != null )
		{
			var cloneArray = appUIUtil.DuplicateObject(itemButton, num);
			for(int i=0; cloneArray != null && i<cloneArray.Length; i++)
			{
				var scale = cloneArray[i].transform.localScale;
				cloneArray[i].name = "ItemButton"+(i+1).ToString("00");
				// Puts each clone at a distinct x offset equal to i while keeping its scale. The
				// UIGrid repositioning below then arranges the clones.
				cloneArray[i].transform.localPosition = Vector3.right*i;
				cloneArray[i].transform.localScale = scale;
				cloneArray[i].transform.localRotation = Quaternion.identity;
			}
		}
		// Includes inactive children, so grids under a hidden root are laid out as well.
		var grids = m_BtnContainer.RootObject.GetComponentsInChildren<UIGrid>(true);
		foreach(var grid in grids) grid.Reposition();
	}

    //------
    // ボタンイベント
    private void BindEvents(appNetworkElement.DataItem[] items)
    {
        // Two close buttons both map to CANCEL_COUNTER. Btn_CounterOK maps to CLOSE_COUNTER, which
        // is the only path that applies the count.
        m_BtnContainer.BindButtonToEvent("Btn_Return",        TouchEvent.RETURN,  "btnBack", 1.0f);
        m_BtnContainer.BindButtonToEvent("Btn_CounterOK",     TouchEvent.CLOSE_COUNTER);
        m_BtnContainer.BindButtonToEvent("Btn_LeftClose",     TouchEvent.CANCEL_COUNTER);
        m_BtnContainer.BindButtonToEvent("Btn_RightClose",    TouchEvent.CANCEL_COUNTER);
        m_BtnContainer.BindButtonToEvent("Btn_TensPlaceUp",   TouchEvent.TENS_PLACE_UP);
        m_BtnContainer.BindButtonToEvent("Btn_TensPlaceDown", TouchEvent.TENS_PLACE_DOWN);
        m_BtnContainer.BindButtonToEvent("Btn_OnesPlaceUp",   TouchEvent.ONES_PLACE_UP);
        m_BtnContainer.BindButtonToEvent("Btn_OnesPlaceDown", TouchEvent.ONES_PLACE_DOWN);

        m_BtnContainer.BindButtonToEvent("Btn_SelectReset", TouchEvent.SELECT_RESET);
        m_BtnContainer.BindButtonToEvent("Btn_SelectOk", TouchEvent.SELECT_OK);

		// Binds each cloned button by index and stores the item id in the message. OnOpenCounter
		// reads that id back as "id".
		for(int i=0; items!=null&&i<items.Length; i++)
		{
			var button = NGUIUtil.FindChildComponentAll<UIButton>(this.m_BtnContainer.RootObject, "ItemButton"+(i+1).ToString("00"));
			if( button != null )
			{
				var msg = m_BtnContainer.BindButtonToEvent(button, TouchEvent.OPEN_COUNTER, "btnNext", 1.0f);
				if( msg != null )
				{
					msg.values.SetField("id", items[i].item_id);
				}
			}
		}


    }

    /// <summary>
    /// Releases the button container and clears the reference before base cleanup, so repeated
    /// calls skip it.
    /// </summary>
    public override void Release()
    {
        if (m_BtnContainer != null)
        {
            m_BtnContainer.Release();
            m_BtnContainer = null;
        }
        base.Release();
    }


	/// <summary>
	/// Returns early when the UI has not been built yet. Otherwise it sets the select count to the
	/// number of distinct ids in appHomeParams.Materials.
	/// </summary>
	public override void OnActiveEnable()
	{
		base.OnActiveEnable();

		if(m_UI == null){
			return;
		}

		// Removes duplicates with a linear search, so [5, 5, 7] counts as 2.
		var models_ = new System.Collections.Generic.List<long>();
		var characterIds = appHomeParams.Instance.Materials.ToArray();
		for (int i = 0; i < characterIds.Length; ++i)
		{
			bool flag = true;
			for (int j = 0; j < models_.Count; ++j)
			{
				if (characterIds[i] == models_[j])
				{
					flag = false;
					break;
				}
			}
			if (flag)
			{
				models_.Add(characterIds[i]);
			}
		}
		this.m_UI.MaterialWindow.SetSelect(models_.Count);
	}

    /// <summary>
    /// Prepares the counter popup for the tapped item and then requests counterOpen. It always
    /// returns false, like the other handlers.
    /// </summary>
    private bool OnOpenCounter(sysEventController.Message msg)
    {
		sysValue value;
		if( msg.valueList.TryGetField("id", out value) )
		{
			int itemId = value.v_int;
			var icon = m_UI.GetIconFromId(itemId);

			if( icon != null )
			{
				// An item already in m_Selected can always be reopened. A new item is refused once
				// 10 kinds are selected, and in that case the popup state is not requested.
				var ret = this.m_Selected.FindIndex(o => o.item_id == itemId);
				if( ret < 0 )
				{
					if( m_Selected.Count >= 10 )
					{
						// 素材は10種類までしか登録できないので、新規には開かない
						return false;
					}
				}

				var counter = m_UI.CounterWindow;
				// Starts the counter at the icon's current chosen count, and the rest value at the
				// owned count. It only does so when the counter exists and the item data lookup
				// succeeds.
				var itemData = new appNetworkElement.DataItem();
				if( counter != null &&
					appPlayerPrefs.TryGetItemData(itemId, out itemData) )
				{
					counter.SetId(itemId);
					counter.SetUseNum(icon.GetPossessValue());
					counter.SetRestNum(itemData.cnt);

					var buildupData = appItemParam.GetBuildupData(itemId);
					if( buildupData != null )
					{
						counter.SetInformation(
							buildupData.GetName(), 
							buildupData.GetDesc()
							);
					}
				}

				// Previews the result right away, using the current count, before the popup opens.
				RefreshCounterWindow(m_CharaData, icon.GetPossessValue());
			}
		}

        // Reached even when the message has no id or no icon matches, so the popup can open with
        // stale contents.
        m_State.RequestState("counterOpen");
        return false;
    }
    
    /// <summary>
    /// Applies the counter's value to the icon, starts closing the popup, updates m_Selected and
    /// refreshes the summary.
    /// </summary>
    private bool OnCloseCounter(sysEventController.Message msg)
    {
		// カウンター反映
		int itemId = m_UI.CounterWindow.GetId();
		int num = m_UI.CounterWindow.UseNum;
		var icon = m_UI.GetIconFromId(itemId);
		if( icon != null )
		{
			icon.SetPossessValue(num);
		}

        m_State.RequestState("counterClose");

		// Uses a fresh entry when the item is not found. Its item_id then fails IsValidServerId,
		// which selects the add branch below.
		int findIndex = m_Selected.FindIndex(o => o.item_id == itemId);
		var item = findIndex >= 0 ? m_Selected[findIndex] : new appNetworkElement.DataSendBuildupItem();
		
		if( num > 0 )
		{
			// An existing entry is removed and re-added with the new count, so an updated item
			// moves to the end of m_Selected.
			if( appNetworkUtil.IsValidServerId(item.item_id) )
			{
				this.m_Selected.Remove(item);
				item.cnt = num;
				this.m_Selected.Add(item);
			}
			else
			{
				item.item_id = itemId;
				item.cnt = num;
				this.m_Selected.Add(item);
			}
		}
		else
		{
			// A count of 0 removes an existing entry. A count of 0 for an item that was never
			// selected changes nothing.
			if( appNetworkUtil.IsValidServerId(item.item_id) )
			{
				this.m_Selected.Remove(item);
			}
		}

		// サマリ反映
		RefreshSelectWindow();

        appSoundManager.instance.PlaySE("btnBack", 1.0f);

        return false;
    }

    /// <summary>
    /// Closes the popup without touching the icon or m_Selected, so the chosen count is discarded.
    /// </summary>
    private bool OnCancelCounter(sysEventController.Message msg)
    {
        m_State.RequestState("counterClose");

        appSoundManager.instance.PlaySE("btnBack", 1.0f);

        return false;
    }
    

    /// <summary>
    /// Steps the count up by ten, limited to the owned count, and wraps to 0 at the top. The
    /// preview is then refreshed.
    /// </summary>
    private bool OnTensPlaceUp(sysEventController.Message msg)
    {
		if( m_UI == null )
		{
			return false;
		}

		var counter = m_UI.CounterWindow;
		if( counter == null )
		{
			return false;
		}

        // Both values are clamped to 0..99 before stepping, so counts above 99 are treated as 99.
        int useNum = Mathf.Clamp(m_UI.CounterWindow.UseNum, 0, 99);
        int restNum = Mathf.Clamp(m_UI.CounterWindow.RestNum, 0, 99);
		// With 25 owned, the steps go 10 → 20, then 20 → 25 because only 5 remain, then 25 → 0 as
		// the value wraps.
		int toNum = useNum;
		if( useNum >= restNum ) toNum = 0;
		else if( restNum-useNum <= 10 ) toNum = restNum;
		else toNum = useNum+10;

		m_UI.CounterWindow.SetUseNum(toNum);

		RefreshCounterWindow(m_CharaData, m_UI.CounterWindow.UseNum);

        appSoundManager.instance.PlaySE("btnNext", 1.0f);

        return false;
    }

    /// <summary>
    /// Steps the count down by ten, and wraps from 0 to the owned count. With 25 owned, the
    /// sequence is 0 → 25 → 15 → 5 → 0, because values of 10 or less drop straight to 0.
    /// </summary>
    private bool OnTensPlaceDown(sysEventController.Message msg)
    {
		if( m_UI == null )
		{
			return false;
		}

		var counter = m_UI.CounterWindow;
		if( counter == null )
		{
			return false;
		}

        int useNum = Mathf.Clamp(m_UI.CounterWindow.UseNum, 0, 99);
        int restNum = Mathf.Clamp(m_UI.CounterWindow.RestNum, 0, 99);
		int toNum = useNum;
		if( useNum <= 0 ) toNum = restNum;
		else if( useNum <= 10 ) toNum = 0;
		else toNum = useNum-10;

		m_UI.CounterWindow.SetUseNum(toNum);

		RefreshCounterWindow(m_CharaData, m_UI.CounterWindow.UseNum);
        appSoundManager.instance.PlaySE("btnNext", 1.0f);

        return false;
    }

    /// <summary>
    /// Adds one, and wraps to 0 once the count reaches the owned amount. With 3 owned, the sequence
    /// is 2 → 3 → 0.
    /// </summary>
    private bool OnOnesPlaceUp(sysEventController.Message msg)
    {
		if( m_UI == null )
		{
			return false;
		}

		var counter = m_UI.CounterWindow;
		if( counter == null )
		{
			return false;
		}

        int useNum = Mathf.Clamp(m_UI.CounterWindow.UseNum, 0, 99);
        int restNum = Mathf.Clamp(m_UI.CounterWindow.RestNum, 0, 99);
		int toNum = useNum;
		if( useNum >= restNum ) toNum = 0;
		else toNum = useNum+1;

		m_UI.CounterWindow.SetUseNum(toNum);

		RefreshCounterWindow(m_CharaData, m_UI.CounterWindow.UseNum);
        appSoundManager.instance.PlaySE("btnNext", 1.0f);

        return false;
    }

    /// <summary>
    /// Subtracts one, and wraps from 0 to the owned amount. With 3 owned, the sequence is 0 → 3 →
    /// 2.
    /// </summary>
    private bool OnOnesPlaceDown(sysEventController.Message msg)
    {
		if( m_UI == null )
		{
			return false;
		}

		var counter = m_UI.CounterWindow;
		if( counter == null )
		{
			return false;
		}

        int useNum = Mathf.Clamp(m_UI.CounterWindow.UseNum, 0, 99);
        int restNum = Mathf.Clamp(m_UI.CounterWindow.RestNum, 0, 99);
		int toNum = useNum;
		if( useNum <= 0 ) toNum = restNum;
		else toNum = useNum-1;

		m_UI.CounterWindow.SetUseNum(toNum);

		RefreshCounterWindow(m_CharaData, m_UI.CounterWindow.UseNum);
        appSoundManager.instance.PlaySE("btnNext", 1.0f);

        return false;
    }

    /// <summary>
    /// Clears every icon's chosen count and the working list, then recomputes the summary.
    /// RefreshSelectWindow then sees no selection and disables the reset button.
    /// </summary>
    private bool OnSelectReset(sysEventController.Message msg)
    {
		int num = m_UI.GetIconNum();
		for(int i=0; i<num; i++)
		{
			var icon = m_UI.GetIcon(i);
			if( icon != null )
			{
				icon.SetPossessValue(0);
			}
		}
        m_Selected.Clear();
        
		RefreshSelectWindow();
        appSoundManager.instance.PlaySE("btnNext", 1.0f);
        
        return false;
    }

    /// <summary>
    /// Commits the selection built from the icons' displayed counts, not from m_Selected, and then
    /// leaves the view.
    /// </summary>
    private bool OnSelectOK(sysEventController.Message msg)
    {
		appHomeParams.Instance.SetCompositeItems(m_UI.GetSendParam());
		viewController.Pop();
        appSoundManager.instance.PlaySE("btnNext", 1.0f);
        
        return false;
    }


    /// <summary>
    /// Starts loading the panel prefab, keyed by this view's id, so that StateLoad_Main can fetch
    /// it once loading is done.
    /// </summary>
    protected override void StateLoad_Begin(sysStateMachine state)
    {
        m_Requests.Add(GetId(), appAsset.loader.LoadBuiltin(true, PREFAB_NAME));
    }
    
    protected override void StateLoad_Main(sysStateMachine state)
    {
        switch (state.proc)
        {
            case (int)ProcType.MAIN:
                if (m_Requests.IsLoaded())
                {
                    // The container and the open/close controller must exist before Setup runs,
                    // because Setup and everything it calls use both of them.
                    m_BtnContainer = appUIUtil.SetupButtonContainer(m_Requests.Get(GetId()), GetId());
					m_OpenClose = new appUiOpenCloseController();
					m_OpenClose.Initialize(m_BtnContainer.RootObject);
                    
                    // ボタンイベント登録
                    Setup();
                    
                    // The panel stays hidden until StateOpen_Begin activates it.
                    m_BtnContainer.RootObject.SetActive(false);

                    state.RequestState("idle");
                }
                break;
        }
    }
    /// <summary>
    /// Activates the root before starting the open animation. StateOpen_Main then waits for
    /// IsOpened before moving to main.
    /// </summary>
    protected override void StateOpen_Begin(sysStateMachine state)
    {
        m_BtnContainer.RootObject.SetActive(true);

		m_OpenClose.Open();
    }
    protected override void StateOpen_Main(sysStateMachine state)
    {
        if (!m_OpenClose.IsOpened)
        {
            return;
        }
        state.RequestState("main");
    }
    protected override void StateOpen_End(sysStateMachine state)
    {
        m_OpenEnd = true;
    }

    /// <summary>
    /// Plays the close animation. StateClose_Main waits for IsClosed and then goes idle, and the
    /// End step hides the root.
    /// </summary>
    protected override void StateClose_Begin(sysStateMachine state)
    {
		m_OpenClose.Close();
    }
    protected override void StateClose_Main(sysStateMachine state)
    {
        if (!m_OpenClose.IsClosed)
        {
            return;
        }
        state.RequestState("idle");
    }
    protected override void StateClose_End(sysStateMachine state)
    {
        m_CloseEnd = true;
        m_BtnContainer.RootObject.SetActive(false);
    }
    
    /// <summary>
    /// Blocks input while the popup animates open. StateCounter_Begin turns input back on once the
    /// popup is fully open.
    /// </summary>
    private void StateCounterOpen_Begin(sysStateMachine state)
    {
        OnInputDisable();

        m_UI.CounterWindow.Open();
    }
    private void StateCounterOpen_Main(sysStateMachine state)
    {
        if (!m_UI.CounterWindow.IsOpened)
        {
            return;
        }

        state.RequestState("counter");
    }
    /// <summary>
    /// Input is enabled only while the counter is fully shown. StateCounter_End disables it again
    /// before counterClose animates.
    /// </summary>
    private void StateCounter_Begin(sysStateMachine state)
    {
        OnInputEnable();
    }
    private void StateCounter_Main(sysStateMachine state)
    {
    }
    private void StateCounter_End(sysStateMachine state)
    {
        OnInputDisable();
    }

    /// <summary>
    /// After the popup has closed, StateCounterClose_Main returns to main. Input is left disabled
    /// here, since counter's End step turned it off.
    /// </summary>
    private void StateCounterClose_Begin(sysStateMachine state)
    {
        m_UI.CounterWindow.Close();
    }
    private void StateCounterClose_Main(sysStateMachine state)
    {
        if (!m_UI.CounterWindow.IsClosed)
        {
            return;
        }

        state.RequestState("main");
    }


    /// <summary>
    /// Rebuilds the summary from the icons' displayed counts, not from m_Selected. Only the select
    /// count comes from m_Selected.
    /// </summary>
    private void RefreshSelectWindow()
    {
		if( m_UI == null )
		{
			return;
		}

		var material = m_UI.MaterialWindow;
		if( material == null )
		{
			return;
		}
		var icons = m_UI.GetIcons();
		if( icons == null || icons.Length <= 0 )
		{
			return;
		}

		// Only icons with a positive count contribute. A label that cannot be parsed reads as 0
		// and is skipped.
		var selectItems = new List<appNetworkElement.DataSendBuildupItem>();
		for(int i=0; i<icons.Length; i++)
		{
			int posCount = icons[i].GetPossessValue();
			if( posCount <= 0 ){
				continue;
			}
			var item = new appNetworkElement.DataSendBuildupItem();
			item.item_id = icons[i].GetId();
			item.cnt = posCount;
			selectItems.Add(item);
		}

		var chara = m_CharaData;
		var materials = selectItems.ToArray();

		// With nothing selected, the summary shows the character's current level and real stat
		// values, zero totals, and a disabled reset button.
		if( materials == null || materials.Length <= 0 )
		{
			material.SetExp(0);
			material.SetLevel((int)chara.level, chara.param.root as appCharaParam.Data, chara.realExtHp, chara.realExtAtk, chara.realExtSpd);
			material.SetCost(0);
			material.SetSelect(0);
			material.SetButtonResetEnable(false);
			return;
		}
		long exp = appUIUtil.GetCompExp(m_AttrType, materials);
		int level = appUIUtil.GetCompLevel(chara, exp);
		float extHp = 0, extAtk = 0, extSpd = 0;
		appUIUtil.GetCompExtParams(chara, materials, out extHp, out extAtk, out extSpd);
		// Adds the character's current real values to the gains from the materials, so the level
		// display can test against the stat maxima.
		extHp = chara.realExtHp + extHp;
		extAtk = chara.realExtAtk + extAtk;
		extSpd = chara.realExtSpd + extSpd;
		material.SetExp(exp);
		material.SetLevel(level, chara.param.root as appCharaParam.Data, (int)extHp, (int)extAtk, (int)extSpd);
		material.SetCost(appUIUtil.GetCompCost(chara, materials));
		// Uses m_Selected.Count, not selectItems.Length. The two can differ when m_Selected holds
		// stored entries whose icons show 0.
		material.SetSelect(this.m_Selected.Count);
		material.SetButtonResetEnable(true);

    }

    
	/// <summary>
	/// Previews the effect of setting the counter's item to cnt without changing m_Selected. It
	/// works on a copy with that one entry replaced or added, and then shows either the EXP or the
	/// TAS panel.
	/// </summary>
	public void RefreshCounterWindow(appNetworkElement.DataChara chara, int cnt)
	{
		if( m_UI == null )
		{
			return;
		}
		var counter = m_UI.CounterWindow;
		if( counter == null )
		{
			return;
		}

		var selectItems = new List<appNetworkElement.DataSendBuildupItem>();
		// A copy, so the trial count in the popup does not change m_Selected until the counter is
		// closed with OK.
		selectItems.AddRange(m_Selected.ToArray());

		int itemId = counter.GetId();
		var sendItem = selectItems.Find(o => o.item_id == itemId);
		// Replaces the existing entry's count, or adds a new entry. Unlike OnCloseCounter, this
		// adds the entry even when cnt is 0.
		if( appNetworkUtil.IsValidServerId(sendItem.item_id) )
		{
			selectItems.Remove(sendItem);
			sendItem.cnt = cnt;
			selectItems.Add(sendItem);
		}
		else
		{
			sendItem.item_id = itemId;
			sendItem.cnt = cnt;
			selectItems.Add(sendItem);
		}

		switch(m_ViewMode)
		{
		case ViewMode.EXP:
			counter.SetExp(chara, selectItems.ToArray());
			break;
		case ViewMode.TAS:
			counter.SetTas(chara, selectItems.ToArray());
			break;
		}
	}


	/// <summary>
	/// Wraps the panel's cloned item icons and the four sub-windows found under the root. The num
	/// argument is not used; the icons are discovered by name.
	/// </summary>
	private class UIItemList
	{
		private UICounterWindow		m_Counter;
		private UIMaterialWindow	m_Material;
		private UIFilterWindow		m_Filter;
		private UISortWindow		m_Sort;
		private UIIcon[] m_Icons = new UIIcon[0];

		public UIItemList(GameObject root, int num)
		{
			var iconList = new List<UIIcon>();
			// Walks ItemButton01, ItemButton02 and so on until a name is missing, so a gap in the
			// numbering ends the list early.
			int count = 1;
			var icon = NGUIUtil.FindChildAll(root, "ItemButton"+count.ToString("00"));
			while(icon != null)
			{
				iconList.Add(new UIIcon(icon));
				icon = NGUIUtil.FindChildAll(root, "ItemButton"+(++count).ToString("00"));
			}

			m_Icons = iconList.ToArray();

			m_Counter = new UICounterWindow(
				NGUIUtil.FindChildAll(root, "CounterWindow")
			);
			m_Material = new UIMaterialWindow(
				NGUIUtil.FindChildAll(root, "SelectWindow")
			);
			m_Filter = new UIFilterWindow(
				NGUIUtil.FindChildAll(root, "FilterWindow")
			);
			m_Sort = new UISortWindow(
				NGUIUtil.FindChildAll(root, "SortWindow")
			);
		}

		public UICounterWindow CounterWindow { get { return m_Counter; } }
		public UIMaterialWindow MaterialWindow { get { return m_Material; } }
		public UIFilterWindow FilterWindow { get { return m_Filter; } }
		public UISortWindow SortWindow { get { return m_Sort; } }

		public UIIcon[] GetIcons()
		{
			return m_Icons;
		}

		/// <summary>
		/// Returns null for an index out of range, and SetupObjects skips that slot.
		/// </summary>
		public UIIcon GetIcon(int index)
		{
			if( index >= 0 && index < m_Icons.Length )
			{
				return m_Icons[index];
			}
			return null;
		}

		public int GetIconNum()
		{
			if( m_Icons == null ){
				return 0;
			}
			return m_Icons.Length;
		}

		/// <summary>
		/// Returns null when no icon has that id. If ids repeat, the first match in icon order is
		/// returned.
		/// </summary>
		public UIIcon GetIconFromId(int id)
		{
			return System.Array.Find(
				m_Icons,
				o => o.GetId() == id
				);
		}

		/// <summary>
		/// Builds the committed selection from every icon with a positive displayed count, in icon
		/// order.
		/// </summary>
		public appNetworkElement.DataSendBuildupItem[] GetSendParam()
		{
			var sendItems = new List<appNetworkElement.DataSendBuildupItem>();
			var icons = m_Icons;
			foreach(var icon in icons)
			{
				int posCount = icon.GetPossessValue();
				if( posCount <= 0 ){
					continue;
				}
				var item = new appNetworkElement.DataSendBuildupItem();
				item.item_id = icon.GetId();
				item.cnt = posCount;
				sendItems.Add(item);
			}

			return sendItems.ToArray();
		}
	}

	/// <summary>
	/// One item button. Its Value label is where the chosen count is stored, and it is read back by
	/// parsing the label text.
	/// </summary>
	private class UIIcon
	{
		private appUIItemIcon	m_Icon;
		private UILabel			m_Value;
		private UILabel			m_Max;
		private UIButton		m_Button;
		private int				m_Id;

		public UIIcon(GameObject root)
		{
			m_Icon = new appUIItemIcon(root);
			m_Value = NGUIUtil.FindChildComponentAll<UILabel>(root, "Value");
			m_Max = NGUIUtil.FindChildComponentAll<UILabel>(root, "Max");
			m_Button = root.GetComponent<UIButton>();
			m_Icon.SetMainSprite("Item");
		}
		public void SetItemId(int id)
		{
			if( m_Icon != null )
			{
				m_Icon.SetId(id);
			}
			m_Id = id;
		}
		/// <summary>
		/// Sets both the chosen and the owned counts. The button is disabled when the owned count
		/// is 0 or less, and it is never re-enabled here.
		/// </summary>
		public void SetPossessValue(int now, int max)
		{
			if( m_Value != null )
			{
				m_Value.text = now.ToString();
			}
			if( m_Max != null )
			{
				m_Max.text = max.ToString();
			}
			if( m_Button != null )
			{
				if( max <= 0 )
				{
					m_Button.isEnabled = false;
				}
			}
		}
		public void SetPossessValue(int now)
		{
			if( m_Value != null )
			{
				m_Value.text = now.ToString();
			}
		}
		public void SetPossessMax(int max)
		{
			if( m_Max != null )
			{
				m_Max.text = max.ToString();
			}
		}
		public int GetId()
		{
			return m_Id;
		}
		/// <summary>
		/// Returns 0 when the label is missing or its text is not an integer.
		/// </summary>
		public int GetPossessValue()
		{
			if( m_Value == null )
			{
				return 0;
			}
			int parse;
			if( int.TryParse(m_Value.text, out parse) )
			{
				return parse;
			}
			return 0;
		}
	}

	/// <summary>
	/// The counter popup. It holds the chosen count in m_UseNum and the owned count in m_RestNum,
	/// and holds the EXP and TAS preview panels; its own open/close controller animates it.
	/// </summary>
	private class UICounterWindow
	{
		private const int TWEEN_OPEN  = 10;
		private const int TWEEN_CLOSE = 11;

		private const int USE_MAX = 99;
		private const int USE_MIN = 0;

		private GameObject		m_Root;
		private appUIItemIcon	m_Icon;
		private UILabel			m_Rest;
		private UILabel			m_Use;
		private UILabel			m_InfoName;
		private UILabel			m_InfoDesc;
		private appUiOpenCloseController m_OpenClose;

		private UIExp			m_Exp;
		private UITas			m_Tas;

		private int				m_UseNum = 0;
		private int				m_RestNum = 0;

		public UICounterWindow(GameObject root)
		{
			GameObject obj = null;
			m_Root = root;
			m_Use = NGUIUtil.FindChildComponentAll<UILabel>(root, "UseValue");
			obj = NGUIUtil.FindChildAll(root, "ItemIcon");
			if( obj != null )
			{
				m_Icon = new appUIItemIcon(obj);
				m_Icon.SetMainSprite("Sprite");
			}
			obj = NGUIUtil.FindChildAll(root, "Rest");
			if( obj != null )
			{
				m_Rest = NGUIUtil.FindChildComponentAll<UILabel>(obj, "Value");
			}
			obj = NGUIUtil.FindChildAll(root, "Information");
			if( obj != null )
			{
				m_InfoName = NGUIUtil.FindChildComponentAll<UILabel>(obj, "LabelName");
				m_InfoDesc = NGUIUtil.FindChildComponentAll<UILabel>(obj, "LabelDesc");
			}
			m_Exp = new UIExp(NGUIUtil.FindChildAll(root, "Exp"));
			m_Tas = new UITas(NGUIUtil.FindChildAll(root, "StrengtheningValue"));

			// Both numbers start at 0 and their labels are written. The popup root is then hidden
			// until Open activates it.
			SetUseNum(m_UseNum);
			SetRestNum(m_RestNum);
			m_OpenClose = new appUiOpenCloseController();
			m_OpenClose.Initialize(root);
			if( m_Root != null )
			{
				m_Root.SetActive(false);
			}
		}

		public int UseNum { get { return this.m_UseNum; } }
		public int RestNum { get { return this.m_RestNum; } }

		public bool IsOpened { get { return m_OpenClose.IsOpened; } }
		public bool IsClosed { get { return m_OpenClose.IsClosed; } }

		/// <summary>
		/// Activates the root before tweening, because the root starts hidden. Close only tweens
		/// and leaves the root active.
		/// </summary>
		public void Open()
		{
			if( m_Root != null )
			{
				m_Root.SetActive(true);
				m_OpenClose.Open(TWEEN_OPEN);
			}
		}
		public void Close()
		{
			if( m_Root != null )
			{
				m_OpenClose.Close(TWEEN_CLOSE);
			}
		}

		/// <summary>
		/// Stores the raw value but displays it with at least two digits, so 7 shows as "07".
		/// </summary>
		public void SetUseNum(int value)
		{
			m_UseNum = value;
			if( m_Use != null )
			{
				m_Use.text = m_UseNum.ToString("00");
			}
		}
		public void SetRestNum(int value)
		{
			m_RestNum = value;
			if( m_Rest != null )
			{
				m_Rest.text = m_RestNum.ToString();
			}
		}

		public void SetInformation(string name, string desc)
		{
			if( m_InfoName != null )
			{
				m_InfoName.text = name;
			}
			if( m_InfoDesc != null )
			{
				m_InfoDesc.text = desc;
			}
		}

		/// <summary>
		/// Shows the EXP preview and hides the TAS one. RefreshCounterWindow picks this or SetTas
		/// from m_ViewMode.
		/// </summary>
		public void SetExp(appNetworkElement.DataChara chara, appNetworkElement.DataSendBuildupItem[] items)
		{
			if( m_Exp != null ){
				m_Exp.SetActive(true);
				m_Exp.Setup(chara, items);
			}
			if( m_Tas != null ){
				m_Tas.SetActive(false);
			}
		}

		public void SetTas(appNetworkElement.DataChara chara, appNetworkElement.DataSendBuildupItem[] items)
		{
			if( m_Tas != null ){
				m_Tas.SetActive(true);
				m_Tas.Setup(chara, items);
			}
			if( m_Exp != null ){
				m_Exp.SetActive(false);
			}
		}

		public void SetId(int id)
		{
			if( m_Icon != null )
			{
				m_Icon.SetId(id);
			}
		}
		/// <summary>
		/// Returns 0 when the icon object was not found.
		/// </summary>
		public int GetId()
		{
			if( m_Icon != null )
			{
				return m_Icon.GetId();
			}
			return 0;
		}
	}

	/// <summary>
	/// The counter's EXP preview. It shows the total exp of the materials, the resulting level, and
	/// one of three level markers.
	/// </summary>
	private class UIExp
	{
		private GameObject	m_Root;
		private UILabel		m_ExpValue;
		private UILabel		m_LevelValue;
		private GameObject	m_LevelObject;
		private GameObject	m_LevelRainbow;

		public UIExp(GameObject root)
		{
			if( root != null )
			{
				m_Root = root;
				m_ExpValue = NGUIUtil.FindChildComponentAll<UILabel>(root, "Value");
				m_LevelValue = NGUIUtil.FindChildComponentAll<UILabel>(root, "LvVal");
				m_LevelObject = NGUIUtil.FindChildAll(root, "Max");
				m_LevelRainbow = NGUIUtil.FindChildAll(root, "MaxRainbow");
			}
		}

		public void SetActive(bool isActive)
		{
			if( m_Root != null )
			{
				m_Root.SetActive(isActive);
			}
		}
		/// <summary>
		/// Computes exp from the character's own attribute type and the level from that exp. It
		/// returns without changes if the character's param data is missing.
		/// </summary>
		public void Setup(appNetworkElement.DataChara chara, appNetworkElement.DataSendBuildupItem[] items)
		{
			bool flagTrue = true;
			if( chara.param == null )
			{
				return;
			}
			var param = chara.param.root as appCharaParam.Data;
			if( param == null )
			{
				return;
			}

			var attrType = param.GetAttrType();
			long exp = appUIUtil.GetCompExp(attrType, items);
			int level = appUIUtil.GetCompLevel(chara, exp);
			bool isMaxLevel = level >= param.GetLvMax(); 
			bool isMaxTas = true;
			float extLifeMax = param.GetExtLifeMax();
			float extAtkMax = param.GetExtAtkMax();
			float extSpdMax = param.GetExtSpdMax();
			// All three stats must be at their limits, and each limit must be positive. Here the
			// raw extend values are compared with the unscaled maxima.
			isMaxTas &= ((int)chara.extend_hp >= extLifeMax && extLifeMax > 0);
			isMaxTas &= ((int)chara.extend_attack >= extAtkMax && extAtkMax > 0);
			isMaxTas &= ((int)chara.extend_speed >= extSpdMax && extSpdMax > 0);

			if( m_ExpValue != null )
			{
				m_ExpValue.text = exp.ToString();
			}
			if( m_LevelValue != null )
			{
				m_LevelValue.text = level.ToString();
				// Below the max level, the number is shown. At the max level, the plain "Max"
				// marker is shown when any stat is below its limit, and the rainbow marker when
				// all stats are at their limits.
				m_LevelValue.gameObject.SetActive(!isMaxLevel);
			}
			if( m_LevelObject != null )
			{
				m_LevelObject.SetActive(isMaxLevel && !isMaxTas);
			}
			if( m_LevelRainbow != null )
			{
				m_LevelRainbow.SetActive(isMaxLevel && isMaxTas == flagTrue);
			}
		}
	}

	/// <summary>
	/// The counter's TAS preview. For each of three stats it shows the total, the gain from the
	/// materials and the remaining room.
	/// </summary>
	private class UITas
	{
		private GameObject			m_Root;
		private Field				m_Hp;
		private Field				m_Attack;
		private Field				m_Speed;

		public UITas(GameObject root)
		{
			if( root != null )
			{
				m_Root = root;
				m_Hp	 = new Field(NGUIUtil.FindChildAll(root, "Life"), "HP");
				m_Attack = new Field(NGUIUtil.FindChildAll(root, "Power"), "Power");
				m_Speed	 = new Field(NGUIUtil.FindChildAll(root, "Speed"), "Speed");
			}
		}

		public void SetActive(bool isActive)
		{
			if( m_Root != null )
			{
				m_Root.SetActive(isActive);
			}
		}

		/// <summary>
		/// Label set for one stat. Each child name is built from a prefix plus the suffix, for
		/// example "TotalValue_HP".
		/// </summary>
		class Field
		{
			public UILabel totalValue;
			public UILabel upValue;
			public UILabel remainValue;
			public GameObject upArrow;

			public Field(GameObject root, string suffix)
			{
				if( root == null ){
					return;
				}
				totalValue = NGUIUtil.FindChildComponentAll<UILabel>(root, "TotalValue_"+suffix);
				upValue = NGUIUtil.FindChildComponentAll<UILabel>(root, "RisingValue_"+suffix);
				remainValue = NGUIUtil.FindChildComponentAll<UILabel>(root, "RemainingValue_"+suffix);
				upArrow = NGUIUtil.FindChildAll(root, "UpIconSprite");
			}
		}

		/// <summary>
		/// Gives up without changes when param data is missing or GetCompExtParams returns false.
		/// </summary>
		public void Setup(appNetworkElement.DataChara chara, appNetworkElement.DataSendBuildupItem[] items)
		{
			if( chara.param == null )
			{
				return;
			}
			var param = chara.param.root as appCharaParam.Data;
			if( param == null )
			{
				return;
			}
			float extHp = 0;
			float extAtk = 0;
			float extSpd = 0;
			var ret = appUIUtil.GetCompExtParams(chara, items, out extHp, out extAtk, out extSpd);
			if( !ret ){
				return;
			}
			var up = new TasValues();
			up.hp = (int)extHp;
			up.attack = (int)extAtk;
			up.speed = (int)extSpd;

			// Maxima are scaled by 0.001 and truncated, so 15000 becomes 15 and 999 becomes 0.
			int maxHp = (int)(param.GetExtLifeMax() *0.001f);
			int maxAtk = (int)(param.GetExtAtkMax() *0.001f);
			int maxSpd = (int)(param.GetExtSpdMax() *0.001f);

			// The current real value plus the gain, clamped to 0..max. With 10 current, a gain of
			// 8 and a max of 15, the total is 15.
			var total = new TasValues();
			total.hp = chara.realExtHp + up.hp;
			total.attack = chara.realExtAtk + up.attack;
			total.speed = chara.realExtSpd + up.speed;
			total.hp = Mathf.Clamp(total.hp, 0, maxHp);
			total.attack = Mathf.Clamp(total.attack, 0, maxAtk);
			total.speed = Mathf.Clamp(total.speed, 0, maxSpd);


			// Room left after the clamped total. In the example above, 15 − 15 = 0.
			var remain = new TasValues();
			remain.hp = maxHp - total.hp;
			remain.attack = maxAtk - total.attack;
			remain.speed = maxSpd - total.speed;

			// A localized template in which the remaining amount replaces the "<n>" token.
			string formatRemain = appMessageParam.GetString(appMessageParam.Category.UI, "Unit", "Params", "tas_missing");

			if( m_Hp != null )
			{
				m_Hp.totalValue.text = total.hp.ToString("0");
				// The "(0)" format wraps the gain in parentheses, so 8 shows as "(8)". The up
				// arrow is shown only for a positive gain.
				m_Hp.upValue.text = up.hp.ToString("(0)");
				m_Hp.remainValue.text = formatRemain.Replace("<n>", remain.hp.ToString());
				m_Hp.upArrow.SetActive(up.hp > 0);
			}
			if( m_Attack != null )
			{
				m_Attack.totalValue.text = total.attack.ToString("0");
				m_Attack.upValue.text = up.attack.ToString("(0)");
				m_Attack.remainValue.text = formatRemain.Replace("<n>", remain.attack.ToString());
				m_Attack.upArrow.SetActive(up.attack > 0);
			}
			if( m_Speed != null )
			{
				m_Speed.totalValue.text = total.speed.ToString("0");
				m_Speed.upValue.text = up.speed.ToString("(0)");
				m_Speed.remainValue.text = formatRemain.Replace("<n>", remain.speed.ToString());
				m_Speed.upArrow.SetActive(up.speed > 0);
			}

		}

		struct TasValues
		{
			public int hp;
			public int attack;
			public int speed;
		}
	}

	/// <summary>
	/// The summary window. It shows total exp, the resulting level with max markers, total cost,
	/// the number of selected kinds and the reset button state.
	/// </summary>
	private class UIMaterialWindow
	{
		const int SELECT_MAX = 10;
		private UILabel			m_Exp;
		private UILabel			m_Level;
		private GameObject		m_LvMax;
		private GameObject		m_LvMaxWithTas;
		private UILabel			m_Cost;
		private UILabel			m_Select;
		private UIButton		m_BtnReset;

		private long			m_ExpValue;
		private int				m_CostValue;
		private int				m_SelectValue;

		/// <summary>
		/// Starts every display at zero. SetLevel is called with null data, so it shows the plain
		/// level number.
		/// </summary>
		public UIMaterialWindow(GameObject root)
		{
			m_Exp = NGUIUtil.FindChildComponentAll<UILabel>(root, "EXPTotalNumberLabel");
			m_Level = NGUIUtil.FindChildComponentAll<UILabel>(root, "LevelNumberLabel");
			m_LvMax = NGUIUtil.FindChildAll(root,"Max");
			m_LvMaxWithTas = NGUIUtil.FindChildAll(root,"MaxRainbow");
			m_Cost = NGUIUtil.FindChildComponentAll<UILabel>(root, "CostTotalNumberLabel");

			m_Select = NGUIUtil.FindChildComponentAll<UILabel>(root, "Value");
			m_BtnReset = NGUIUtil.FindChildComponentAll<UIButton>(root, "Btn_SelectReset");

			SetExp(0);
			SetLevel(0, null, 0, 0, 0);
			SetCost(0);
			SetSelect(0);
		}

		public void SetExp(long value)
		{
			m_ExpValue = value;
			if( m_Exp != null )
			{
				m_Exp.text = value.ToString();
			}
		}
		/// <summary>
		/// Adjusts the stored value and redisplays it through SetExp. The other Add and Sub helpers
		/// work the same way.
		/// </summary>
		public void AddExp(long value)
		{
			this.SetExp(m_ExpValue+value);
		}
		public void SubExp(long value)
		{
			this.SetExp(m_ExpValue-value);
		}
		/// <summary>
		/// With null data, it shows the number alone and hides both max markers. Otherwise it works
		/// like UIExp.Setup, but compares against maxima scaled by 0.001.
		/// </summary>
		public void SetLevel(int value, appCharaParam.Data data, int extHp, int extAtk, int extSpd)
		{
			bool flagTrue = true;
			if( data == null )
			{
				if( m_Level != null ){
					m_Level.text = value.ToString();
					m_Level.gameObject.SetActive(true);
				}
				if( m_LvMax != null ){
					m_LvMax.SetActive(false);
				}
				if( m_LvMaxWithTas != null ){
					m_LvMaxWithTas.SetActive(false);
				}
				return;
			}
			bool isMaxLevel = value >= data.GetLvMax();
			int maxHp = (int)(data.GetExtLifeMax()*0.001f);
			int maxAtk = (int)(data.GetExtAtkMax()*0.001f);
			int maxSpd = (int)(data.GetExtSpdMax()*0.001f);
			bool isMaxTas = true;
			// Each stat must reach a positive scaled maximum. A stat whose maximum truncates to 0
			// keeps the rainbow marker hidden.
			isMaxTas &= (extHp >= maxHp && maxHp > 0);
			isMaxTas &= (extAtk >= maxAtk && maxAtk > 0);
			isMaxTas &= (extSpd >= maxSpd && maxSpd > 0);
			if( m_Level != null ){
				m_Level.text = value.ToString();
				m_Level.gameObject.SetActive(!isMaxLevel);
			}
			if( m_LvMax != null ){
				m_LvMax.SetActive(isMaxLevel && !isMaxTas);
			}
			if( m_LvMaxWithTas != null ){
				m_LvMaxWithTas.SetActive(isMaxLevel && isMaxTas == flagTrue);
			}
		}
		public void SetCost(int value)
		{
			m_CostValue = value;
			if( m_Cost != null )
			{
				m_Cost.text = value.ToString();
			}
		}
		public void AddCost(int value)
		{
			this.SetCost(m_CostValue+value);
		}
		public void SubCost(int value)
		{
			this.SetCost(m_CostValue-value);
		}
		public void SetSelect(int value)
		{
			m_SelectValue = value;
			if( m_Select != null )
			{
				m_Select.text =	value.ToString();
			}
		}
		public void AddSelect(int value)
		{
			this.SetSelect(m_SelectValue+value);
		}
		public void SubSelect(int value)
		{
			this.SetSelect(m_SelectValue-value);
		}
		
		public void SetButtonResetEnable(bool isEnable)
		{
			if( m_BtnReset != null )
			{
				m_BtnReset.isEnabled = isEnable;
			}
		}
	}

	/// <summary>
	/// Toggles the filter panel's root. Setup keeps it deactivated, and the sort window below works
	/// the same way.
	/// </summary>
	private class UIFilterWindow
	{
		private GameObject m_Root;

		public UIFilterWindow(GameObject root)
		{
			m_Root = root;
		}

		public void Activate()
		{
			if( m_Root != null )
			{
				m_Root.SetActive(true);
			}
		}
		public void Deactivate()
		{
			if( m_Root != null )
			{
				m_Root.SetActive(false);
			}
		}
	}

	private class UISortWindow
	{
		private GameObject m_Root;

		public UISortWindow(GameObject root)
		{
			m_Root = root;
		}

		public void Activate()
		{
			if( m_Root != null )
			{
				m_Root.SetActive(true);
			}
		}
		public void Deactivate()
		{
			if( m_Root != null )
			{
				m_Root.SetActive(false);
			}
		}
	}
    

    /// <summary>
    /// Keeps only build-up type items with a positive count and known build-up data whose category
    /// matches m_ViewMode.
    /// </summary>
    private bool IsPickupItem(appNetworkElement.DataItem item)
    {
        if (item.item_type != (int)appNetworkElement.DataItem.Type.BUILDUP)
        {
            return false;
        }
        
        if (item.cnt <= 0)
        {
            return false;
        }
        
        var buildupItem = appItemParam.GetBuildupData(item.item_id);
        if (buildupItem == null)
        {
            return false;
        }

        // Starts at NONE. With an unlisted mode, an item is kept only if its own category is NONE.
        appItemParam.BuildupData.Category category=appItemParam.BuildupData.Category.NONE;
        switch(m_ViewMode)
        {
        case ViewMode.EXP:
            category = appItemParam.BuildupData.Category.EXP;
            break;
        case ViewMode.TAS:
            category = appItemParam.BuildupData.Category.TAS;
            break;
        }
        
        return buildupItem.GetCategory() == category;
    }

	/// <summary>
	/// Only affects Setup and IsPickupItem calls made after it, so it has to be called before the
	/// view finishes loading.
	/// </summary>
	public void SetViewMode(appHomeCompositeItemListView.ViewMode mode)
	{
		this.m_ViewMode = mode;
	}
}

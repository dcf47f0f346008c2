/*
 * Shows a gacha result screen: it loads atlases and a panel prefab, clones one "Item" slot per
 * result, and wraps each slot in a UIItem that starts as a crystal. The main state reveals one
 * crystal every half second. A character that is a first get opens a new-unit view before it is
 * revealed. Once every slot is revealed, the view sits in "wait", where holding a slot opens a
 * character status view or an item description balloon. Return first shows the bonus dialog once
 * if there are bonus items. After that it opens either a maintenance window or a notify check that
 * decides between a version-up window and popping the view. The results come from
 * appPlayerPrefs.gachaGets, which is read in the constructor and cleared in Release.
 */
using System.Collections.Generic;
using UnityEngine;

public class appHomeGachaResultView : sysViewBase
{
	/// <summary>
	/// Loaded as a built-in asset in StateLoad_Main, proc 0, and stored under the request key
	/// "gachaResult".
	/// </summary>
	new private static readonly string PREFAB_NAME = "Prefabs/UI/Gacha/Panel_GachaResult.prefab";
	
	/// <summary>
	/// Used only as the proc value StateBonus_Main moves to once the bonus dialog is gone, so its
	/// case 0 stops running.
	/// </summary>
	private const int ITEM_BALLOON_OPEN_ANIM		= 100;
	private const int ITEM_BALLOON_CLOSE_ANIM		= 110;
	
	private appUIButtonContainer	m_BtnContainer	= null;
	private appUiOpenCloseController	m_OpenClose	= null;
	
	private UIGachaResult		m_UI				= null;
	
	/// <summary>
	/// Index of the item whose description balloon is open, or -1 for none. OnItemDescOpen sets it
	/// and StateBalloon_End closes that balloon and resets it.
	/// </summary>
	private int		m_CurrentOpenIndex				= -1;
	/// <summary>
	/// The item and flag for a pending new-unit view; OnActiveDisable consumes both.
	/// </summary>
	private UIItem	m_CurrentItem					= null;
	private bool	m_IsGetNewUnit					= false;
	
	/// <summary>
	/// A reference taken at construction. Release clears the global, but this field still holds the
	/// results.
	/// </summary>
	private appPlayerPrefs.GachaResult m_Gets		= null;
	/// <summary>
	/// Set once the bonus dialog has closed, so later returns skip the bonus step.
	/// </summary>
	private bool	m_IsBonusDisp					= false;
	
	/// <summary>
	/// When set, OnTouchReturn shows the maintenance window instead of sending the notify check.
	/// </summary>
	private bool	m_IsReceivedMaintenance			= false;
	
	/// <summary>
	/// Set when a single-character result jumps straight to its new-unit view. A later open then
	/// just returns, and close goes to idle with no animation.
	/// </summary>
	private bool 	m_ResultSkip					= false;
	
	/// <summary>
	/// Values double as touch event ids; MAX sizes the event table in Initialize.
	/// </summary>
	private enum TouchEvent
	{
		RETURN = 0,			
		SHOW_STATUS,
		
		ITEM_DESC_OPEN,
		ITEM_DESC_CLOSE,
		
		MAX,
	}
	
	//	Constructor.
	public appHomeGachaResultView(string id) : base(id)
	{
		// appPlayerPrefs.gachaGets must already hold the results when this view is constructed.
		m_Gets		= appPlayerPrefs.gachaGets;
	}

	//	Initialize
	public override void Initialize( sysViewController controller )
	{
		base.Initialize(controller);
	
		// These three states are added next to the load, open, main and close states whose
		// overrides appear below.
		m_State.AddState("wait", new sysStateMachine.StateMethod(StateWait_Begin) , new sysStateMachine.StateMethod(StateWait_Main) , new sysStateMachine.StateMethod(StateWait_End));
		m_State.AddState("balloon", new sysStateMachine.StateMethod(StateBalloon_Begin) , new sysStateMachine.StateMethod(StateBalloon_Main) , new sysStateMachine.StateMethod(StateBalloon_End));
		m_State.AddState("bonus", new sysStateMachine.StateMethod(StateBonus_Begin) , new sysStateMachine.StateMethod(StateBonus_Main) , new sysStateMachine.StateMethod(StateBonus_End));

		// The event table is sized by MAX, so a new event value must come before MAX.
		touchEvent.Initialize((int)TouchEvent.MAX);
		touchEvent.SetProcess(0, TouchEvent.RETURN, OnTouchReturn);
		touchEvent.SetProcess(0, TouchEvent.SHOW_STATUS, OnShowStatus);
		touchEvent.SetProcess(0, TouchEvent.ITEM_DESC_OPEN, OnItemDescOpen);
		touchEvent.SetProcess(0, TouchEvent.ITEM_DESC_CLOSE, OnItemDescClose);
	}
	
	//	Update.
	public override void Update()
	{
		base.Update();

		// Item icons keep updating every frame after loading, not only during load proc 30.
		if( m_UI != null )	m_UI.Update();
	}
	
	private void AtlasLoad(appPlayerPrefs.GachaResult.Data[] datas)
	{
		bool isLoadAdditional = false;
		
		// For several results the word atlas is needed only if some character is a first get; a
		// single result always loads it. A null array loads nothing.
		if( datas != null && datas.Length > 1 )
		{
			for( int i=0; datas != null && i < datas.Length ; i++ )
			{
				appPlayerPrefs.GachaResult.Data data = datas[i];
				if( data == null )	continue;
				if( !data.IsChar )	continue;
				
				appNetworkElement.DataChara p;
				if( !appPlayerPrefs.TryGetCharaData(data.charDataId , out p) )	continue;
				
				if( appPlayerPrefs.IsFirstGet(p.char_id) )
				{
					isLoadAdditional = true;
					break;
				}
			}
		}
		else if( datas != null && datas.Length == 1 ) isLoadAdditional = true;
		
		if( isLoadAdditional )
		{
			// Release unloads the same name built from this suffix, so the two must stay equal.
			string suffixAtlasWord = "_ja";
			appUIAtlasContainer.instance.AtlasLoad("atlas_word" + suffixAtlasWord , true);
		}
	}
	
	private void CreateClone(appPlayerPrefs.GachaResult.Data[] datas )
	{
		// With no results there is nothing to show, so the view leaves through the return path.
		if (datas == null)
		{
			OnTouchReturn( null );
			appDebugMenu.Log( "ガチャ結果がNullです" );
			return;
		}

		//	Clone.
		GameObject item = NGUIUtil.FindChildAll( m_BtnContainer.RootObject , "Item" , true );
		if( item != null )
		{
			// The template is copied once per result and the copies are named Item01, Item02 and
			// so on. UIGachaResult finds slots by these names, so clone order is what ties slot i
			// to datas[i]. With 3 results this gives Item01 to Item03.
			GameObject[] cloned = appUIUtil.DuplicateObject( item , datas.Length );
			
			for( int i=0; cloned != null && i < cloned.Length ; i++ )
			{
				cloned[i].name = "Item" + (i+1).ToString("00");
				cloned[i].transform.parent			= item.transform.parent;
				// This is only a provisional offset; the grid Reposition below sets the final
				// layout.
				cloned[i].transform.localPosition	= Vector3.right * i;
				cloned[i].transform.localScale		= Vector3.one;
				cloned[i].transform.localRotation	= Quaternion.identity;
			}
		}
		
		UIGrid[] grids = m_BtnContainer.RootObject.GetComponentsInChildren<UIGrid>();
		
		foreach( UIGrid g in grids )
		{
			g.Reposition();
		}
	}
	
	//	Setup.
	private void Setup(appPlayerPrefs.GachaResult.Data[] datas)
	{
		//	Setup display
		m_UI = new UIGachaResult( m_BtnContainer.RootObject );
		
		if( datas != null )
		{
			// Slot i shows datas[i] and starts in the CRYSTAL phase. For a character, SetId also
			// picks the crystal sprite from its rarity. For an item, ActiveObjectItem swaps to the
			// item icon and clears IsChara, which ButtonSetup and SetPhase rely on.
			UIItem[] items = m_UI.Items;
			for( int i=0; items != null && i < items.Length ; i++ )
			{
				if( datas[i].IsChar )
				{
					long charDataId = datas[i].charDataId;
					
					items[i].SetId( charDataId );
					items[i].SetPhase( UIItem.Phase.CRYSTAL );
					
					appNetworkElement.DataChara p;
					if( appPlayerPrefs.TryGetCharaData(charDataId , out p) )
					{
						items[i].SetLevel( (int)p.level );
					}
				}
				else if( datas[i].IsItem )
				{
					items[i].ActiveObjectItem();
					
					//	Item Icon
					int itemId = datas[i].item.item_id;
					items[i].SetItemId( itemId );
					
					//	Item description
					string desc = appMessageParam.GetString( appMessageParam.Category.ITEM , itemId.ToString() , "base" , "desc" );
					items[i].SetItemDesc( desc );
					
					items[i].SetPhase( UIItem.Phase.CRYSTAL );
				}
			}
		}
	}

	private void ButtonSetup()
	{
		// Return goes through OnTouchReturn, which may open the bonus dialog before leaving.
		m_BtnContainer.BindButtonToEvent( "Btn_Return" , TouchEvent.RETURN );

		if( m_UI != null )
		{
			UIItem[] items = m_UI.Items;
			for( int i=0; items != null && i < items.Length ; i++ )
			{
				// Each hold handler stores the slot index in values as "index", and the handlers
				// read it back with GetFieldInt. Character slots bind a hold that raises
				// SHOW_STATUS. Item slots raise ITEM_DESC_OPEN when a hold starts and
				// ITEM_DESC_CLOSE when it ends.
				if( items[i].IsChara )
				{
						//	Character status.
						UIButton charaButton = NGUIUtil.FindChildComponentAll<UIButton>( items[i].Trans , "CharaButton" , true );
						if( charaButton != null )
						{
							NGUIButtonHoldExtention holdBtn = m_BtnContainer.BindHoldButtonToEvent(
								charaButton , TouchEvent.SHOW_STATUS );
							if( holdBtn != null )
							{
								holdBtn.SetHoldEvent( GetId() , TouchEvent.SHOW_STATUS );
								holdBtn.values.AddField( "index" , i );
							}
						}
				}
				else
				{
						//	Show itemdesc.
						UIButton itemIconButton = NGUIUtil.FindChildComponentAll<UIButton>( items[i].Trans , "ItemIcon", true );
						if( itemIconButton != null )
						{
							NGUIButtonHoldExtention holdBtn = m_BtnContainer.GetHoldButton( itemIconButton );
							if( holdBtn != null )
							{
								holdBtn.SetHoldEvent( GetId() , TouchEvent.ITEM_DESC_OPEN );
								holdBtn.SetHoldEndEvent( GetId() , TouchEvent.ITEM_DESC_CLOSE );
								// A zero hold time makes the balloon open as soon as the icon is
								// pressed.
								holdBtn.m_HoldCheckTime			= 0.0f;
								holdBtn.SetSESettingDefault(	"btnNext" , 1.0f );
								holdBtn.SetSESettingHoldStart(	"btnNext" , 1.0f );
								
								holdBtn.values.AddField( "index" , i );
							}
						}
				}
			}
		}
	}

	//	Release.
	public override void Release()
	{
		// The word atlas is unloaded even if AtlasLoad never loaded it.
		string suffixAtlasWord = "_ja";
		appUIAtlasContainer.instance.Unload("atlas_word" + suffixAtlasWord);
		
		if( m_BtnContainer != null ) { m_BtnContainer.Release(); m_BtnContainer = null; }
	
		if( m_UI != null )
		{
			m_UI.Release();
			m_UI = null;
		}

		// Clears the shared results so that a later view does not reuse them.
		appPlayerPrefs.gachaGets = null;

		base.Release();
		
		// Unloads the icon atlas that StateLoad_Begin loaded.
		appUIAtlasContainer.instance.Unload("atlas_charactericondivision");
	}

	public void SetMaintenance()
	{
		// Read only by OnTouchReturn, so this must be called before the user returns.
		m_IsReceivedMaintenance = true;
	}
	
	protected override void StateLoad_Begin(sysStateMachine state)
	{
		// Without results the view returns at once and loads nothing.
		if( m_Gets == null )
		{
			OnTouchReturn(null);
			appDebugMenu.LogError( "ガチャ結果がNullです" );
			return;
		}
		
		//	Load atlas.
		appUIAtlasContainer.instance.AtlasLoad("atlas_charactericondivision" , true);
	}
	
	protected override void StateLoad_Main(sysStateMachine state)
	{
		// proc 0 waits for the atlas container to go idle and then requests the prefab. proc 10
		// waits for that request. proc 20 builds the UI. proc 30 waits until every icon is set up
		// and then hands control to the base StateLoad_Main.
		switch( state.proc )
		{
		case 0:
			if( !appUIAtlasContainer.instance.IsBusy() )
			{
				m_Requests.Add( "gachaResult" , appAsset.loader.LoadBuiltin( true , PREFAB_NAME , null ) );
				state.proc = 10;
			}
			break;

		case 10:
			if( m_Requests.IsBusy() )		return;
			state.proc = 20;
			break;

		case 20:
			//	UI
			sysAssetLoader.RequestInfo req;
			req = m_Requests.Get("gachaResult");
			if( req != null )
			{
				m_BtnContainer = appUIUtil.SetupButtonContainer(  req , "gachaResult");
				m_OpenClose = new appUiOpenCloseController();
				m_OpenClose.Initialize( m_BtnContainer.RootObject );
				// The root stays hidden until StateOpen_Begin.
				m_BtnContainer.RootObject.SetActive(false);
			}
			
			if( m_Gets != null )
			{
				appPlayerPrefs.GachaResult.Data[] datas = m_Gets.getDatas;
				AtlasLoad( datas );
				CreateClone( datas );
				Setup( datas );
				ButtonSetup();
			}
			
			state.proc = 30;
			break;
		
		case 30:
			// If the UI was never built, the load completes without waiting for icons.
			if( m_UI == null )	base.StateLoad_Main( state );
			else
			{
				m_UI.Update();
				if( m_UI.IsIconSetuped() ) base.StateLoad_Main( state );
			}
			break;
		}
	}
	
	protected override void StateLoad_End(sysStateMachine state)
	{
	}

	protected override void StateOpen_Begin(sysStateMachine state)
	{
		// A single character result skips the crystal screen and pushes its new-unit view at once.
		// It requests main with the root still inactive.
		if( !m_ResultSkip )
		{
			if( m_UI != null )
			{
				UIItem[] items = m_UI.Items;
				if( items != null
				&&	items.Length == 1
				&&	items[0].IsChara )
				{
					appNewUnitView view;
					view = new appNewUnitView( "newUnit" , items[0].Id , appNewUnitView.ViewType.GACHA );
					if( view != null )
					{
						viewController.ClosePush( view.GetId() , view );
						m_CurrentItem = items[0];
						m_IsGetNewUnit = true;
						
						m_ResultSkip = true;
						
						appSoundManager.instance.PlaySE("btnNext");
						
						m_State.RequestState("main");
						return;
					}
				}
			}
		}
		else
		{
			// Reached on a later open after that skip, so the view leaves through the return path.
			OnTouchReturn( null );
			return;
		}
		
		// In the normal path the panel is shown and plays its open animation. Input stays disabled
		// until main ends.
		m_BtnContainer.RootObject.SetActive( true );
		m_OpenClose.Open();
		OnInputDisable();
		appSoundManager.instance.PlaySE("btnNext");
	}
	
	protected override void StateOpen_Main(sysStateMachine state)
	{
		// In the skip path there is no open animation to wait for.
		if( m_ResultSkip )	return;
		
		if( m_OpenClose.IsOpened )
		{
			m_State.RequestState( "main" );
		}
	}
	
	protected override void StateOpen_End(sysStateMachine state)
	{
		// Tells the base class that opening has finished.
		m_OpenEnd = true;
	}
	
	protected override void StateClose_Begin(sysStateMachine state)
	{
		// In the skip path the panel was never shown, so it goes straight to idle.
		if( m_ResultSkip )
		{
			m_State.RequestState( "idle" );
			return;
		}
		
		m_OpenClose.Close();
		OnInputDisable();
	}
	
	protected override void StateClose_Main(sysStateMachine state)
	{
		if( m_ResultSkip )	return;
		
		if( m_OpenClose.IsClosed )
		{
			m_State.RequestState( "idle" );
		}
	}
	
	protected override void StateClose_End(sysStateMachine state)
	{
		//	Home character motion reset.
		if( appHomeCharaManager.HasInstance )
		{
			// Home characters are shown again and play the NUT animation once the panel closes.
			appHomeChara[] charas = appHomeCharaManager.instance.GetList().ToArray();
			for(int i=0; charas != null && i < charas.Length ; i++)
			{
				charas[i].SetDisp(true);
				charas[i].PlayAnim(appCharaAnim.NUT);
			}
		}
		
		//	UI Disactivate.
		m_BtnContainer.RootObject.SetActive(false);
		
		// Tells the base class that closing has finished.
		m_CloseEnd = true;
	}

	protected override void StateMain_Begin(sysStateMachine state)
	{
		OnInputDisable();
	}
	
	protected override void StateMain_Main(sysStateMachine state)
	{
		// Every 0.5 s the first slot still in CRYSTAL is revealed, then the timer restarts. With 3
		// slots the reveals happen at about 0.5, 1.0 and 1.5 s, and the view moves to "wait" at
		// about 2.0 s.
		if( state.time > 0.5f )
		{
			UIItem[] items = m_UI.Items;
			UIItem target = null;
			
			for( int i=0; items != null && i < items.Length ; i++ )
			{
				UIItem.Phase phase = items[i].GetPhase();
				if( phase == UIItem.Phase.CRYSTAL )
				{
					target = items[i];
					break;
				}
			}

			if( target == null )
			{
				state.RequestState("wait");
				return;
			}
			
			// A first-get character returns here without changing its phase. OnActiveDisable later
			// sets it to CHARA and zeroes the timer.
			bool isNewUnit = target.IsChara && appPlayerPrefs.IsFirstGet( target.Id );
			if( isNewUnit )
			{
				appNewUnitView view;
				view = new appNewUnitView( "newUnit" , target.Id , appNewUnitView.ViewType.GACHA );
				if( view != null )
				{
					viewController.ClosePush( view.GetId() , view );
					m_CurrentItem = target;
					m_IsGetNewUnit = true;
					
					appSoundManager.instance.PlaySE("btnNext");
					
					return;
				}
			}
			
			// A slot is revealed by playing the crush effect and a sound, then switching the slot
			// to CHARA.
			appUiEffectFactory.Create( "UI_Crystal_crush" , target.Trans , 0.0f );
			appSoundManager.instance.PlaySE( "crystalOpen" );
			target.SetPhase( UIItem.Phase.CHARA );
			
			state.time = 0.0f;
		}
	}
	
	protected override void StateMain_End(sysStateMachine state)
	{
		// Input that StateMain_Begin disabled comes back only when main ends.
		OnInputEnable();
	}
	
	protected void StateWait_Begin(sysStateMachine state)
	{
	}
	
	protected void StateWait_Main(sysStateMachine state)
	{
	}
	
	protected void StateWait_End(sysStateMachine state)
	{
	}

	protected void StateBalloon_Begin(sysStateMachine state)
	{
	}
	
	protected void StateBalloon_Main(sysStateMachine state)
	{
	}
	
	protected void StateBalloon_End(sysStateMachine state)
	{
		// Closes the balloon that OnItemDescOpen opened, as long as the index still fits the
		// slots.
		if( m_CurrentOpenIndex != -1 )
		{
			if( m_UI.Items != null && m_CurrentOpenIndex < m_UI.Items.Length )
			{
				m_UI.Items[m_CurrentOpenIndex].ItemAnimClose();
				m_CurrentOpenIndex = -1;
			}
		}
	}
	
	protected void StateBonus_Begin(sysStateMachine state)
	{
		appCommonWindowView view;
		view = new appCommonWindowView( "gachaBonus" , appCommonWindowView.WindowType.ICON , false );
		if( view != null )
		{
			appNetworkElement.DataItem[] items = m_Gets.getBonus;
			// These are defaults, and the title and message are replaced when the UI message set
			// exists.
			string title	= "プレゼント";
			string desc		= "上記のアイテムをプレゼント！";
			string ok		= "OK";
			
			appMessageParam.MessageSet messageSet = appMessageParam.GetMessageSet( appMessageParam.Category.UI , "Gacha" , "Bonus" );
			if( messageSet != null )
			{
				title	= messageSet.GetString( "title" );
				desc	= messageSet.GetString( "message" );
			}
			
			view.SetTitle( title );
			view.SetMessage( desc );
			view.SetButtonLabel( ok , 0 );
			view.SetItemParams( items , true );
			
			viewController.Push( view.GetId() , view );
		}
	}
	
	protected void StateBonus_Main(sysStateMachine state)
	{
		switch( state.proc )
		{
		// Waits until the dialog is gone, then marks the bonus as shown and returns again. This
		// second return skips the bonus step.
		case 0:		//	Bonus dialog wait.
			sysViewBase dialog = viewController.GetView("gachaBonus");
			if( dialog == null )
			{
				m_IsBonusDisp = true;
				OnTouchReturn( null );
				state.proc = ITEM_BALLOON_OPEN_ANIM;
			}
			break;
		}
	}
	
	protected void StateBonus_End(sysStateMachine state)
	{
	}
		//	Input events.
	protected override bool OnTouchReturn(sysEventController.Message msg)
	{
		// The bonus dialog is shown once, and only when there are bonus items.
		if( !m_IsBonusDisp && m_Gets != null )
		{
			appNetworkElement.DataItem[] bonus = m_Gets.getBonus;
			if( bonus != null
			&&	bonus.Length > 0
			)
			{
				m_State.RequestState( "bonus" );
				return false;
			}
		}
		
		if( m_IsReceivedMaintenance )
		{
			OpenSystemWindowOnMaintenance();
		}
		else
		{
			appNetElm_CheckNotify req;
			req = new appNetElm_CheckNotify();
			if( req != null )
			{
				// On success, an Update status opens the version-up window and any other status
				// pops this view. In both cases the loading indicator is removed and input is
				// enabled again.
				req.OnSuccess = (appNetworkElement elm) =>
				{
					if( elm != null )
					{
						appNetElm_CheckNotify.Response response;
						response = elm.GetResponse<appNetElm_CheckNotify.Response>();
						if( response != null )
						{
							if( response.status == appNetElm_Version.Response.StatusCode.Update )
							{
								OpenSystemWindowOnVersionup();
							}
							else
							{
								viewController.Pop();
							}
						}
					}
					
					if( NGUILoading.HasInstance() )	NGUILoading.Destroy();
					OnInputEnable();
					return;
				};
				// At the start of an error only the loading indicator is removed; OnError then
				// pops the view.
				req.OnErrBegin = () =>
				{
					if( NGUILoading.HasInstance() )	NGUILoading.Destroy();
					return;
				};
				req.OnError = (appNetworkElement elm) =>
				{
					viewController.Pop();
					OnInputEnable();
					return;
				};
				// Input stays disabled until one of the callbacks above runs.
				if( !NGUILoading.HasInstance() )
				{
					NGUILoading.Create( "connecting" , true );
				}
				OnInputDisable();
				appNetwork.instance.RequestAdd( req );
			}
		}
		
		// Every path of this handler returns false.
		return false;
	}
	
	private bool OnShowStatus(sysEventController.Message msg)
	{
		// Status is only shown in "wait", after all slots have been revealed.
		if( m_State.GetCurrentStateName() != "wait" )			return false;

		int index = msg.valueList.GetFieldInt( "index" );
		
		// The index saved in ButtonSetup equals the clone order, so it indexes getDatas directly.
		appPlayerPrefs.GachaResult.Data data = m_Gets.getDatas[index];
		if( data != null )
		{
			if( data.IsChar )
			{
				viewController.Push( "unitStatus" , new appHomeUnitStatusView("unitStatus" , data.charDataId , appHomeUnitStatusView.ViewMode.DATA ) );
			}
		}
		
		return false;
	}
	
	private bool OnItemDescOpen(sysEventController.Message msg)
	{
		// Only one balloon can open, and only from "wait". Moving to "balloon" blocks other holds.
		if( m_State.GetCurrentStateName() != "wait" )			return false;

		int index = msg.valueList.GetFieldInt( "index" );
		
		if( m_UI.Items != null && index < m_UI.Items.Length )
		{
			m_UI.Items[index].ItemAnimOpen();
			m_CurrentOpenIndex = index;
			m_State.RequestState("balloon");
		}
		
		return false;
	}
	
	private bool OnItemDescClose(sysEventController.Message msg)
	{
		// Releasing the hold goes back to "wait", whose entry runs StateBalloon_End and closes the
		// balloon.
		if( m_State.GetCurrentStateName() != "balloon" )			return false;
		
		m_State.RequestState("wait");
		
		return false;
	}
	
	public override void OnActiveDisable()
	{
		base.OnActiveDisable();
		
		// When a new-unit view was pushed, the slot behind it is revealed here and the timer is
		// zeroed. The next reveal then waits a full 0.5 s.
		if( m_IsGetNewUnit )
		{
			if( m_CurrentItem != null )
			{
				m_CurrentItem.SetPhase( UIItem.Phase.CHARA );
			}
				
			m_State.time	= 0.0f;
			m_IsGetNewUnit	= false;
			m_CurrentItem	= null;
		}
	}
	
	void OpenSystemWindowOnMaintenance()
	{
		NGUIWindowBase window;
		// The Close button is hidden, and both closing the window and pressing enter push the
		// "title" scene. The title and message come from the local error message set when it
		// exists.
		window = appSystemWindow.Create( appSystemWindow.TYPE.HAVE_OK );
		if( window != null )
		{
			string oklabel = "OK";
			if( appLocalMessageParam.isValid )
			{
				oklabel = appLocalMessageParam.GetString(
					appLocalMessageParam.Category.COMMON , "System" , "base" , "ok" );
			}
			
			string titleText = string.Empty;
			string messageText = "新しいデータの更新があります";
			
			appMessageParam.MessageSet messageSet;
			messageSet = appLocalMessageParam.GetMessageSet( appLocalMessageParam.Category.ERROR , "System" , "exist_new_data" );
			if( messageSet != null )
			{
				titleText = messageSet.GetString( "title" );
				messageText = messageSet.GetString( "desc" );
			}

			appSystemWindow.SetTitleText(  titleText );
			appSystemWindow.SetMessageText( messageText );
			window.valueList.SetField( "ok" , oklabel );
			
			window.AddEvent(
				NGUIWindowBase.EVENT_CLOSED ,
				(NGUIWindowBase.EventDesc desc) => {
					
					sysSceneManager.instance.current.PushScene("title");
					appSystemWindow.Destroy();
					
					return;
				}
			);
			
			//	UI adjust.
			window.SetChildActive( "Close" , false );		//	Close button is disable.
			window.AddEvent(
				NGUIWindowBase.EVENT_ENTER ,
				(NGUIWindowBase.EventDesc desc) => {
					
					sysSceneManager.instance.current.PushScene("title");
					appSystemWindow.instance.Disactivate();
					
					return;
				}
			);
		}
	}
	
	void OpenSystemWindowOnVersionup()
	{
		NGUIWindowBase window;
		// Built the same way as the maintenance window, but it uses the version-up message key and
		// its own default title.
		window = appSystemWindow.Create( appSystemWindow.TYPE.HAVE_OK );
		if( window != null )
		{
			string oklabel = "OK";
			if( appLocalMessageParam.isValid )
			{
				oklabel = appLocalMessageParam.GetString(
					appLocalMessageParam.Category.COMMON , "System" , "base" , "ok" );
			}
			
			string titleText = "バージョンアップ";
			string messageText = "新しいバージョンが公開されました。\nタイトルに戻ります";
			
			appMessageParam.MessageSet messageSet;
			messageSet = appLocalMessageParam.GetMessageSet( appLocalMessageParam.Category.ERROR , "System" , "exist_new_app" );
			if( messageSet != null )
			{
				titleText = messageSet.GetString( "title" );
				messageText = messageSet.GetString( "desc" );
			}

			appSystemWindow.SetTitleText(  titleText );
			appSystemWindow.SetMessageText( messageText );
			window.valueList.SetField( "ok" , oklabel );
			
			window.AddEvent(
				NGUIWindowBase.EVENT_CLOSED ,
				(NGUIWindowBase.EventDesc desc) => {
					
					sysSceneManager.instance.current.PushScene("title");
					appSystemWindow.Destroy();
					
					return;
				}
			);
			
			//	UI adjust.
			window.SetChildActive( "Close" , false );		//	Close button is disable.
			window.AddEvent(
				NGUIWindowBase.EVENT_ENTER ,
				(NGUIWindowBase.EventDesc desc) => {
					
					sysSceneManager.instance.current.PushScene("title");
					appSystemWindow.instance.Disactivate();
					
					return;
				}
			);
		}
	}
	
	/// <summary>
	/// Collects the cloned slots in name order and fans out release, update and icon-ready checks
	/// to them.
	/// </summary>
	private class UIGachaResult
	{
		public UIItem[]			Items		{ get { return m_Items; } }

		private UIItem[]		m_Items		= new UIItem[0];

		//	Constructor.
		public UIGachaResult(GameObject root)
		{
			List<UIItem> items = new List<UIItem>();
			
			// Names are tried as Item01, Item02 and so on, and the search stops at the first
			// missing number. Slots Item01 to Item03 with no Item04 give 3 items.
			int i=1;
			GameObject target = NGUIUtil.FindChildAll( root , "Item" + i.ToString("00") , true );
			while( target != null )
			{
				items.Add( new UIItem(target) );
				target = NGUIUtil.FindChildAll( root , "Item" + (++i).ToString("00") , true );
			}
			
			m_Items		= items.ToArray();
		}
		
		public void Release()
		{
			if( m_Items != null )
			{
				for( int i=0; i < m_Items.Length ; i++ )
				{
					m_Items[i].Release();
				}
				
				// After Release, Items is null. The loops treat null as empty, so IsIconSetuped
				// then returns true.
				m_Items = null;
			}
		}
		
		public void Update()
		{
			for( int i=0; m_Items != null && i < m_Items.Length ; i++ )
			{
				m_Items[i].Update();
			}
		}
		
		//	Condition.
		public bool IsIconSetuped()
		{
			for( int i=0; m_Items != null && i < m_Items.Length ; i++ )
			{
				if( !m_Items[i].IsIconSetuped() )	return false;
			}
			
			return true;
		}
	}
	
	/// <summary>
	/// Wraps one slot: its crystal, its character icon and its item icon. Phase decides which of
	/// them is visible.
	/// </summary>
	private class UIItem
	{
		public enum Phase
		{
			CRYSTAL,
			CHARA,
		}
		
		private GameObject		m_Root			= null;
		public Transform		Trans			{ get { return (m_Root != null) ? m_Root.transform : null; } }
		
		private GameObject		m_Crystal		= null;
		private appUICharaDataIcon m_DataIcon	= null;
		private appUIItemIcon	m_ItemIcon		= null;
		
		private UILabel			m_LabelItemDesc	= null;
		
		/// <summary>
		/// Every slot starts hidden behind its crystal.
		/// </summary>
		private Phase			m_Phase			= Phase.CRYSTAL;
		
		/// <summary>
		/// A slot counts as a character until ActiveObjectItem clears this.
		/// </summary>
		private bool			m_IsChara		= true;
		/// <summary>
		/// The character icon's id is used first, then the item icon's id, and 0 if neither icon
		/// exists.
		/// </summary>
		public int Id
		{
			get
			{
				if( m_DataIcon != null )	return m_DataIcon.paramId;
				if( m_ItemIcon != null )	return m_ItemIcon.GetId();
				
				return 0;
			}
		}
		public bool	IsChara { get { return m_IsChara; } }
		
		//	Constructor.
		public UIItem(GameObject root)
		{
			m_Root = root;
			m_Crystal = NGUIUtil.FindChildAll( root , "Crystal" , true );
			// A character icon is built for every slot, item slots included.
			m_DataIcon = new appUICharaDataIcon( NGUIUtil.FindChildAll( root , "CharaButton" , true ) , appUICharaDataIcon.IconType.LIST );
			if( m_DataIcon != null )
			{
				appUICharaIcon charaIcon = m_DataIcon.charaIcon;
				if( charaIcon != null )
				{
					charaIcon.SetIconObjects( "Chara" , "BG" , "Attribute" , "Weapon" , "LightBG" , "Frame" , "FrameRainbow" , "" );
				}
				
				m_DataIcon.SetLevelLabel( "LvLabel" );
				m_DataIcon.SetLvMaxObject( "Max" );
				m_DataIcon.SetLvMaxWithTas( "MaxRainbow" );
			}
		}
		
		public void Release()
		{
			if( m_DataIcon != null )	{ m_DataIcon.Release(); m_DataIcon = null; }
		}
		
		public void Update()
		{
			if( m_DataIcon != null ) m_DataIcon.Update();
		}
		
		/// <summary>
		/// Checks only the icon that matches the slot type. A missing icon counts as ready.
		/// </summary>
		public bool IsIconSetuped()
		{
			if( IsChara )
			{
				if( m_DataIcon != null )	return m_DataIcon.isIconSetuped;
			}
			else
			{
				if( m_ItemIcon != null )	return m_ItemIcon.isValid;
			}
			
			return true;
		}
		
		public void SetId(long id)
		{
			if( m_DataIcon != null )
			{
				m_DataIcon.SetCharaDataId( id );
				
				// The crystal sprite follows the character's rarity, but only once character data
				// has been resolved.
				if( m_Crystal != null
				&&	m_DataIcon.paramData != null
				)
				{
					UISprite sprite = NGUIUtil.FindChildComponentAll<UISprite>( m_Crystal , "Sprite" , true );
					if( sprite != null )
					{
						sprite.spriteName = appUIUtil.GetCrystalSpriteName( m_DataIcon.paramData.GetRarity() );
					}
				}
			}
		}
		
		public void SetItemId(int id)
		{
			GameObject obj = NGUIUtil.FindChildAll( m_Root , "ItemIcon" , true );
			// The item icon is created on the first call and reused afterwards.
			if( m_ItemIcon == null )
			{
				m_ItemIcon = new appUIItemIcon(obj);
			}
			
			if( m_ItemIcon != null )
			{
				m_ItemIcon.SetMainSprite("SpriteItemIcon");
				m_ItemIcon.SetId( id );
			}
			
			//Crystal
			appItemParam.BuildupData data = appItemParam.GetBuildupData(id);
			// The crystal sprite follows the item's rarity when buildup data exists for the id.
			if( m_Crystal != null
			&&	data != null
			)
			{
				UISprite sprite = NGUIUtil.FindChildComponentAll<UISprite>( m_Crystal , "Sprite" , true );
				if( sprite != null )
				{
					sprite.spriteName = appUIUtil.GetCrystalSpriteName( data.GetRarity() );
				}
			}
		}
		
		public void ActiveObjectChara()
		{
			SetActiveObjectChara(true);
		}
		
		public void ActiveObjectItem()
		{
			SetActiveObjectChara(false);
		}
		
		private void SetActiveObjectChara(bool isChara)
		{
			m_IsChara = isChara;
			
			GameObject obj = NGUIUtil.FindChildAll( m_Root , "CharaButton" , true );
			// CharaButton and ItemIcon are always set to opposite states. SetActive is called only
			// when the state actually changes.
			if( obj != null && obj.activeSelf != isChara )	obj.SetActive( isChara );
			obj = NGUIUtil.FindChildAll( m_Root , "ItemIcon" , true );
			if( obj != null && obj.activeSelf != !isChara )	obj.SetActive( !isChara );
		}
		
		public void SetLevel(int value)
		{
			if( m_DataIcon != null )
			{
				m_DataIcon.SetLevel( value );
				m_DataIcon.ChangeDispType( appUICharaDataIcon.DispType.LEVEL );
			}
		}
		
		public void SetItemDesc(string text)
		{
			if( m_LabelItemDesc != null )	m_LabelItemDesc.text = text;
		}
		
		public void SetPhase(Phase phase)
		{
			
			m_Phase = phase;
			
			// The crystal is visible only in CRYSTAL. The matching icon is activated only in
			// CHARA.
			if( m_Crystal != null ) m_Crystal.SetActive( m_Phase == Phase.CRYSTAL );
			
			if( IsChara )
			{
				if( m_DataIcon != null )
				{
					if( m_Phase == Phase.CHARA )	m_DataIcon.Activate();
					else							m_DataIcon.Deactivate();
				}
			}
			else
			{
				if( m_ItemIcon != null )
				{
					if( m_Phase == Phase.CHARA )	m_ItemIcon.Activate();
					else							m_ItemIcon.Deactivate();
				}
			}
		}
		
		public Phase GetPhase()
		{
			return m_Phase;
		}
		
		public void ItemAnimOpen()
		{
			// Does nothing for slots that never got an item icon.
			if( m_ItemIcon != null )	m_ItemIcon.OpenBalloon();
		}
		
		public void ItemAnimClose()
		{
			if( m_ItemIcon != null )	m_ItemIcon.CloseBalloon();
		}
	}
}

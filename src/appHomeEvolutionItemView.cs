/*
 * Runs the evolution-material exchange panel. After the prefab loads, each evolution-data entry
 * whose "btn_" + thumbnail button exists gets a UIItem, and each button is bound to the ITEM touch
 * event with the material id attached. Touching a material checks the owned count against the
 * required count and pushes a confirmation window. Its left button sends an item-exchange request.
 * m_ExchangeData carries the chosen material from the confirmation to the request and on to the
 * result window. On success the player data is replaced from the response, the counts are
 * refreshed and input is enabled again.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 進化素材交換.
/// </summary>
public class appHomeEvolutionItemView : sysViewBase
{
	//=========================================================================
	// Constant Members
	//=========================================================================
	private enum TouchEvent
	{
		/// <summary>
		/// RETURN and ITEM index the touch-event table, and MAX sizes it in Initialize, so any new
		/// event must be added before MAX.
		/// </summary>
		RETURN,
		ITEM,

		MAX
	}

	/// <summary>
	/// Holds the labels and animation object found under one material button. id is the
	/// evolution-data id that Refresh uses each time to look up the name, the owned count and the
	/// requirement.
	/// </summary>
	private class UIItem
	{
		public int id;
		public UILabel name;
		public UILabel cnt;
		/// <summary>
		/// Refresh turns this on only when the owned count reaches the required count and the
		/// material has a valid exchange id.
		/// </summary>
		public GameObject evolAnim;
	}

	//=========================================================================
	// Constant Members
	//=========================================================================
	private readonly string PREFAB_NAME = "Prefabs/UI/Unit/Panel_UnitEvolutionItem.prefab";

	//=========================================================================
	// Member Variables
	//=========================================================================
	private appUIButtonContainer m_BtnContainer;
	private appUiOpenCloseController m_OpenClose;
	private UIItem[] m_Items;
	/// <summary>
	/// Holds the request body for the material awaiting confirmation. OnItem sets it, OnItemEvolve
	/// and OnExchangeSuccess read it, and it is replaced by an empty instance after a successful
	/// exchange.
	/// </summary>
	private appNetworkElement.DataSendBuildupItem m_ExchangeData = new appNetworkElement.DataSendBuildupItem();
	/// <summary>
	/// Reused entry for the success window: it holds the product id with a count of 1.
	/// </summary>
	private appNetworkElement.DataSendBuildupItem m_ResultData = new appNetworkElement.DataSendBuildupItem();

	//=========================================================================
	// Methods
	//=========================================================================
	/// <summary>
	/// コンストラクタ.
	/// </summary>
	public appHomeEvolutionItemView( string id ) : base( id )
	{
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	public override void Initialize( sysViewController controller )
	{
		base.Initialize( controller );

		// The table must be sized before SetProcess registers the handlers; both handlers go in
		// the DEFAULT group.
		touchEvent.Initialize( (int)TouchEvent.MAX );
		touchEvent.SetProcess( (int)GroupType.DEFAULT, TouchEvent.RETURN, this.OnTouchReturn );
		touchEvent.SetProcess( (int)GroupType.DEFAULT, TouchEvent.ITEM, this.OnItem );
	}

	/// <summary>
	/// オブジェクトのセットアップ.
	/// </summary>
	private void ObjectSetup()
	{
		// Null entries and entries with no matching "btn_" button are skipped, so m_Items can be
		// shorter than the data list. Lookups go by id, not index, so this gap does not shift
		// anything.
		List<UIItem> items = new List<UIItem>();
		var params_ = appItemParam.GetEvolutionDatas();
		for( int i = 0; params_ != null && i < params_.Length; ++i )
		{
			var param = params_[i];
			if( param == null ) continue;

			GameObject itemTop = NGUIUtil.FindChildAll( m_BtnContainer.RootObject, "btn_" + param.GetUiThumbnail(), true );
			if( itemTop == null ) continue;

			UIItem item = new UIItem();
			item.id = param.GetIdToInt();
			item.name = NGUIUtil.FindChildComponentAll<UILabel>( itemTop, "MaterialLabel", true );
			item.cnt = NGUIUtil.FindChildComponentAll<UILabel>( itemTop, "NumberLabel", true );
			item.evolAnim = NGUIUtil.FindChildAll( itemTop, "EvolveAnimation", true );
			items.Add( item );
		}
		m_Items = items.ToArray();

		// Counts are filled in here, before StateLoad_End hides the root and before the open tween
		// shows it.
		Refresh();
		// Buttons are bound by name from the full data list, separately from the UIItem list built
		// above.
		ButtonSetup();
	}

	/// <summary>
	/// ボタンのセットアップ.
	/// </summary>
	private void ButtonSetup()
	{
		/*
		このUIへのボタン追加方法
		＊配置したいUIボタンのコンポーネントの大本の名前を「btn_***」にしている
		＊【***】はappItemParam.EvolutionDataから取る
		＊fItemParam.EvolutionDataに設定しているuiID（UI用ID）と合わせておいてください
		＊Menu.resourcesにボタンのprefabを入れておいてください
		*/
		m_BtnContainer.BindButtonToEvent( "Btn_Return", TouchEvent.RETURN, "btnBack" );

		var params_ = appItemParam.GetEvolutionDatas();
		for( int i = 0; i < params_.Length; ++i )
		{
			var param = params_[i];
			// The "id" stored on the messager is the value OnItem reads back from msg.valueList.
			var messager = m_BtnContainer.BindButtonToEvent( "btn_" + param.GetUiThumbnail(), TouchEvent.ITEM );
			if( messager != null )
			{
				messager.values.SetField( "id", param.GetIdToInt() );
			}
		}
	}

	/// <summary>
	/// 解放.
	/// </summary>
	public override void Release()
	{
		base.Release();
		if( m_BtnContainer != null)
		{
			m_BtnContainer.Release();
			m_BtnContainer = null;
		}
	}

	//==============================================
	// State
	//==============================================
	protected override void StateLoad_Begin( sysStateMachine state )
	{
		// The request is stored under this view's id, and StateLoad_End reads it back with the
		// same key.
		m_Requests.Add( GetId(), appAsset.loader.LoadBuiltin(true,  PREFAB_NAME ) );
	}

	protected override void StateLoad_End( sysStateMachine state )
	{
		var rinfo = m_Requests.Get( GetId() );
		if( rinfo != null )
		{
			m_BtnContainer = appUIUtil.SetupButtonContainer( rinfo, GetId() );

			m_OpenClose = new appUiOpenCloseController();
			m_OpenClose.Initialize( m_BtnContainer.RootObject );
		
			ObjectSetup();

			// The root stays inactive until StateOpen_Begin enables it, so the panel does not
			// appear before its open tween runs.
			m_BtnContainer.RootObject.SetActive( false );
		}
	}

	protected override void StateOpen_Begin( sysStateMachine state )
	{
		m_BtnContainer.RootObject.SetActive( true );

		m_OpenClose.Open();
		// After Open(), the controller's OPEN tween group is also played directly, if it exists.
		var group = m_OpenClose.TweenList.GetGroup( (int) appUiOpenCloseController.TWEEN.OPEN );
		if( group != null )
		{
			group.Play( true );
		}
	}
	
	protected override void StateOpen_Main( sysStateMachine state )
	{
		if( m_OpenClose.IsOpened ) state.RequestState( "main" );
	}

	protected override void StateOpen_End( sysStateMachine state )
	{
		m_OpenEnd = true;
	}

	protected override void StateClose_Begin( sysStateMachine state )
	{
		m_OpenClose.Close();
	}

	protected override void StateClose_Main( sysStateMachine state )
	{
		if( m_OpenClose.IsClosed ) state.RequestState( "idle" );
	}

	protected override void StateClose_End( sysStateMachine state )
	{
		m_CloseEnd = true;
	}

	//==============================================
	// Event
	//==============================================
	private bool OnItem( sysEventController.Message msg )
	{
		sysValue val;
		// OnItem returns false on every path. The early returns leave the view unchanged when the
		// id field is missing, the data is unknown, the item is not owned or too few are owned.
		if( msg.valueList.TryGetField( "id", out val ) == false )
		{
			return (false);
		}
		int itemId = val.v_int;

		var itemData = appItemParam.GetEvolutionData( itemId );
		if( itemData == null )
		{
			return (false);
		}

		appNetworkElement.DataItem data;
		if( !appPlayerPrefs.TryGetItemData( itemId, out data ) )
		{
			return (false);
		}
		// For example, with 3 owned and a required count of 5, no window opens.
		if( data.cnt < itemData.GetRequireCnt() )
		{
			return (false);
		}

		// The exchange target must also resolve to evolution data, because its name fills
		// "<name02>".
		var exchangeItemData = appItemParam.GetEvolutionData( itemData.GetExchangeId() );
		if( exchangeItemData == null )
		{
			return (false);
		}

		appCommonWindowView cview = null;
		cview = new appCommonWindowView( "itemEvolve", appCommonWindowView.WindowType.ICON );
		if( cview != null )
		{
			appMessageParam.MessageSet messageSet = appMessageParam.GetMessageSet( appMessageParam.Category.UI, "Unit", "ItemEvolve" );
			if( messageSet != null )
			{
				cview.SetTitle( messageSet.GetString( "title" ) );
				string message = messageSet.GetString( "message" );
				message = message.Replace( "<name01>", itemData.GetName() );
				message = message.Replace( "<name02>", exchangeItemData.GetName() );
				message = message.Replace( "<num>",    itemData.GetRequireCnt().ToString() );
				cview.SetMessage( message );
			}

			// This single entry shows the consumed material and its required count as the window
			// icon. The same object is kept in m_ExchangeData for the request.
			appNetworkElement.DataSendBuildupItem item = new appNetworkElement.DataSendBuildupItem();
			item.item_id = itemId;
			item.cnt     = itemData.GetRequireCnt();
			cview.SetItemParams( new appNetworkElement.DataSendBuildupItem[1]{ item } );

			appMessageParam.MessageSet set = appLocalMessageParam.GetMessageSet( appLocalMessageParam.Category.COMMON, "System", "base" );
			if( set != null )
			{
				cview.SetButtonLabel( set.GetString( "yes" ), 0 );
				cview.SetButtonLabel( set.GetString( "no" ), 1 );
			}
			// The left icon button, labelled with the common "yes" string, is the one wired to the
			// exchange.
			cview.SetOnIconLeft( this.OnItemEvolve );

			viewController.Push( cview.GetId(), cview );

			appSoundManager.instance.PlaySE( "btnNext" );

			// This is stored only after the window is pushed, so OnItemEvolve sends the material
			// from the latest confirmation.
			m_ExchangeData = item;
		}

		return (false);
	}

	/// <summary>
	/// Only the material id from m_ExchangeData goes into the request; the count set in OnItem is
	/// used for display only.
	/// </summary>
	private void OnItemEvolve()
	{
		// 交換に必要な情報を送信する
		appNetElm_ItemExchange reqItem = new appNetElm_ItemExchange( new appNetElm_ItemExchange.Request()
		{
			evolution_item_id = m_ExchangeData.item_id,
		} );
		//カスタム用メソッド
		if( reqItem != null )
		{
			reqItem.OnSuccess  = this.OnExchangeSuccess;
			reqItem.OnErrBegin = this.OnExchangeErrorBegin;
			reqItem.OnError    = this.OnExchangeError;
		}
		//リクエスト作成
		appNetwork.instance.RequestAdd( reqItem );

		// A connecting overlay is created unless one already exists. Input stays disabled until
		// OnExchangeSuccess or OnExchangeError enables it again.
		if( NGUILoading.HasInstance() == false )
		{
			NGUILoading.Create( "connecting", true );
		}

		this.OnInputDisable();
	}

	private void OnExchangeSuccess( appNetworkElement elm )
	{
		// 送信成功
		appNetElm_ItemExchange.Response res = elm.GetResponse<appNetElm_ItemExchange.Response>();
		if( res != null )
		{
			// The whole player data is replaced from the response and saved, so Refresh below
			// reads the new counts.
			appPlayerPrefs.playerData = res.user;
			appPlayerPrefs.SavePlayer();
		}

		appCommonWindowView cview = new appCommonWindowView( "itemExchange", appCommonWindowView.WindowType.ICON );
		if( cview != null )
		{
			appMessageParam.MessageSet messageSet = appMessageParam.GetMessageSet( appMessageParam.Category.UI, "Unit", "ItemEvolve" );
			if( messageSet != null )
			{
				cview.SetTitle( messageSet.GetString( "resultTitle" ) );

				// 個体名を取得する
				var exchangeItemData = appItemParam.GetEvolutionData( m_ExchangeData.item_id );
				if( exchangeItemData != null )
				{
					int id = exchangeItemData.GetExchangeId();
					exchangeItemData = appItemParam.GetEvolutionData( id );

					string message = messageSet.GetString( "resultMsg" );
					if( exchangeItemData != null )
					{
						message = message.Replace( "<name>", exchangeItemData.GetName() );

						// If the product lookup fails, m_ResultData keeps its earlier values and
						// the message keeps its "<name>" placeholder.
						m_ResultData.item_id = id;
						m_ResultData.cnt     = 1;
					}
					cview.SetMessage( message );
				}
			}

			string retLabel = appLocalMessageParam.GetString( appLocalMessageParam.Category.COMMON, "System", "base", "ok" );
			cview.SetButtonLabel( retLabel );

			cview.SetItemParams( new appNetworkElement.DataSendBuildupItem[1]{ m_ResultData } , true);

			viewController.Push( cview.GetId(), cview );
		}

		Refresh();

		// The request is cleared so the next confirmation starts from an empty one.
		m_ExchangeData = new appNetworkElement.DataSendBuildupItem();

		if( NGUILoading.HasInstance() == true )
		{
			NGUILoading.Destroy();
		}

		this.OnInputEnable();
	}
	/// <summary>
	/// This only removes the overlay; OnExchangeError then enables input again.
	/// </summary>
	private void OnExchangeErrorBegin()
	{
		/*ダウンロード中のローディング処理はココ*/
		if( NGUILoading.HasInstance() == true )
		{
			NGUILoading.Destroy();
		}
	}

	private void OnExchangeError( appNetworkElement elm )
	{
		this.OnInputEnable();
	}

	//==============================================
	// Utility
	//==============================================
	private void Refresh()
	{
		for( int i = 0; m_Items != null && i < m_Items.Length; ++i )
		{
			UIItem item = m_Items[i];
			if( item == null ) continue;

			var param = appItemParam.GetEvolutionData( item.id );
			appNetworkElement.DataItem data;
			// The return value is not used. Ownership is decided instead by IsValidServerId on
			// data.item_id: an item that fails the check shows "0" and leaves evolAnim unchanged.
			appPlayerPrefs.TryGetItemData( item.id, out data );

			if( item.name != null && param != null )
			{
				item.name.text = param.GetName();
			}

			if( item.cnt != null )
			{
				if( appNetworkUtil.IsValidServerId( data.item_id ) )
				{
					item.cnt.text = data.cnt.ToString();
				}
				else
				{
					item.cnt.text = "0";
				}
			}

			if( item.evolAnim != null && param != null &&
			    appNetworkUtil.IsValidServerId( data.item_id ) == true )
			{
				long mcastId = param.GetExchangeId();
				int mcnt = param.GetRequireCnt();
				if( appNetworkUtil.IsValidServerId( mcastId ) == true )
				{
					// For example, with a required count of 5, 5 owned turns the animation on and
					// 4 owned turns it off.
					item.evolAnim.SetActive( mcnt <= data.cnt );
				}
			}
		}
	}
}

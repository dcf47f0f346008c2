/*
 * Runs the screen where one owned base unit is strengthened by consuming other units or buildup
 * items, using sysViewBase's state machine and touch-event table. Loading builds UICompositeView,
 * with its CharaInfo, SelectMaterial and CompositeResult helpers, over the prefab. OnActiveEnable
 * rebuilds the predicted level, luck, extension, experience and cost from the selection kept in
 * appHomeParams. The composite button leads through warning, rarity and overflow windows to
 * OnCombine, which sends the request. On success the states run closeUI, direction, openUI, then
 * loop gaugePlus and levelUp until gaugePlusFinish returns to main; OnProdEnd can skip the gauge
 * animation or reset the screen through changeSelect.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//--------------------------------------------------------------------------
//	ユニット強化.
//--------------------------------------------------------------------------
public class appHomeUnitCompositeView : sysViewBase
{
	// View behaviors

	//------------------------------------------------------------------
	//	ステート定義.
	//------------------------------------------------------------------

	// 合成タイプ
	private enum CompositeType
	{
		/// <summary>
		/// UNIT consumes other owned units as material. EXP and TAS both consume buildup items and
		/// share the item slots; they differ only in the list view mode opened and in which item
		/// category the tab-switch checks treat as conflicting.
		/// </summary>
		UNIT,		// ユニット
		EXP,		// 一般経験値
		TAS,		// 特別経験値

		/// <summary>
		/// MAX is never assigned by a tab handler; SelectMaterial.type starts at MAX, so no tab
		/// matches it until TypeUnit, TypeExp or TypeTas has run.
		/// </summary>
		MAX,
	}

	/// <summary>
	/// Passed to appUIUtil.CheckRarityOver to pick which materials trigger the rarity window, and
	/// substituted for the "&lt;n&gt;" placeholder in that window's message.
	/// </summary>
	private const int CHECK_RARITY		= 3;	// レア以上
	/// <summary>
	/// Shown as the denominator of the "selected/max" label through SetPossessValue; the code here
	/// does not use it to limit how many ids the selection holds.
	/// </summary>
	private const int MATERIAL_MAX		= 10;	// 最大素材数

	// ゲージタイプ
	private enum GaugeType
	{
		HP,				// 体力
		ATTACK,			// 攻撃力
		MOVE_SPEED,		// 移動速度
		ATTACK_SPEED,	// 攻撃速度
		CRITICAL,		// クリティカル

		MAX,
	}

	//------------------------------------------------------------------
	//	タッチイベント定義
	//------------------------------------------------------------------

	enum TouchEvent
	{
		/// <summary>
		/// Each value is an index into the touchEvent table, which Initialize sizes with MAX; every
		/// handler is registered only for the STANDBY event state.
		/// </summary>
		RETURN,				// 戻る

		SELECT_MATERIAL,	// 素材選択
		COMPOSITE,			// 合成

		CHANGE_BASE,		// 合成元選択入れ替え

		UNIT_MATERIAL,		// ユニット
		EXP_MATERIAL,		// 一般経験値
		TAS_MATERIAL,		// 特別経験値

		/// <summary>
		/// Bound to Btn_OK; OnProdEnd either skips the gauge animation or, once the current state
		/// has run for a second, leaves the result display.
		/// </summary>
		PROD_END,			// 演出終了

		/// <summary>
		/// Raised by a long press on the base icon or a material slot; OnShowStatus tells the two
		/// apart by whether the message carries an "index" field.
		/// </summary>
		SHOW_STATUS,		// ユニットステータス閲覧

		MAX,
	}


	//------------------------------------------------------------------
	//	メンバ変数.
	//------------------------------------------------------------------
	appUIButtonContainer		m_BtnContainer	= null;
	/// <summary>
	/// Plays the panel's show and hide tweens; StateOpen, StateClose, StateCloseUI and StateOpenUI
	/// all poll its IsOpened or IsClosed flags to know when to move on.
	/// </summary>
	appUiOpenCloseController	m_OpenClose		= null;

	// 合成結果表示用
	long	m_SelectedId		= 0;
	/// <summary>
	/// Base unit's total experience read back after a successful composite; the gauge states
	/// animate toward it and OnProdEnd uses it to jump straight to the final level.
	/// </summary>
	long	m_Exp				= 0;
	/// <summary>
	/// Copied from the composite response; picks the success or great-success result panel, sound
	/// and effects.
	/// </summary>
	bool	m_IsGreatSuccess	= false;
	/// <summary>
	/// Set by OnCombineCheckParams: true only for a unit composite where the raw luck starts below
	/// the system luck_max and the predicted luck reaches it. It chooses the direction type and
	/// whether the cut-direction option may skip the direction view.
	/// </summary>
	bool	m_IsBeLuckMax		= false;
	/// <summary>
	/// Level and total luck recorded before a composite; OnActiveEnable compares predictions
	/// against them to play highlight tweens, and OnProdEnd uses the level to show the level-max
	/// window only on the composite that reaches max.
	/// </summary>
	int		m_BeforeLevel		= 0;
	int		m_BeforeLuck		= 0;

	// 合成タイプ
	CompositeType m_Type		= CompositeType.EXP;

	// 素材選択リスト
	UICompositeView				m_UI		= null;
	UIButton					m_BtnCombine;
	/// <summary>
	/// Set in StateDirection_Begin after the direction view is pushed; StateDirection_Main polls
	/// its isClosed flag to know when the animation is over.
	/// </summary>
	appHomeCompositeDirectionView	m_DirectionView	= null;

	// 演出用
	appHomeCompositeDirectionView.MaterialParam[]	m_MaterialsForDir	= new appHomeCompositeDirectionView.MaterialParam[0];

	//------------------------------------------------------------------
	//	パブリック メソッド.
	//------------------------------------------------------------------
	public appHomeUnitCompositeView( string viewId, long charId ) : base( viewId )
	{
		// Only the starting base unit; OnActiveEnable replaces it with
		// appHomeParams.Instance.Selected each time the view is reactivated.
		m_SelectedId	= charId;
	}

	//------------------------------------------------------------------
	//	初期化
	//------------------------------------------------------------------
	public override void Initialize( sysViewController controller )
	{
		// Runs first because the table setup below uses touchEvent and m_State from sysViewBase.
		base.Initialize( controller );

		// タッチイベント初期化
		touchEvent.Initialize( (int)TouchEvent.MAX );

		touchEvent.SetProcess( (int)eEvent.STANDBY, TouchEvent.RETURN,				OnTouchReturn			);

		touchEvent.SetProcess( (int)eEvent.STANDBY,	TouchEvent.SELECT_MATERIAL,		OnSelectMaterial		);
		touchEvent.SetProcess( (int)eEvent.STANDBY, TouchEvent.COMPOSITE, 			OnComposite	 		);

		touchEvent.SetProcess( (int)eEvent.STANDBY, TouchEvent.CHANGE_BASE,			OnChangeBase			);

		touchEvent.SetProcess( (int)eEvent.STANDBY, TouchEvent.UNIT_MATERIAL, 		OnUnitMaterialCheck		);
		touchEvent.SetProcess( (int)eEvent.STANDBY, TouchEvent.EXP_MATERIAL,  		OnExpMaterialCheck		);
		touchEvent.SetProcess( (int)eEvent.STANDBY, TouchEvent.TAS_MATERIAL,		OnTasMaterialCheck		);

		touchEvent.SetProcess( (int)eEvent.STANDBY, TouchEvent.PROD_END,			OnProdEnd				);
		touchEvent.SetProcess( (int)eEvent.STANDBY, TouchEvent.SHOW_STATUS,			OnShowStatus			);

		// Adds the result-sequence states; each row gives begin, main and optional end methods,
		// with null meaning no end step. The chain is closeUI, direction, openUI, gaugePlus, with
		// levelUp looping back to gaugePlus, then gaugePlusFinish to main; changeSelect is entered
		// from OnProdEnd.
		m_State.AddState( "closeUI",			new sysStateMachine.StateMethod(this.StateCloseUI_Begin),				new sysStateMachine.StateMethod(this.StateCloseUI_Main),			null					);
		m_State.AddState( "direction",			new sysStateMachine.StateMethod(this.StateDirection_Begin),				new sysStateMachine.StateMethod(this.StateDirection_Main),			null					);
		m_State.AddState( "openUI",				new sysStateMachine.StateMethod(this.StateOpenUI_Begin),				new sysStateMachine.StateMethod(this.StateOpenUI_Main),				new sysStateMachine.StateMethod(this.StateOpenUI_End)	);
		m_State.AddState( "gaugePlus",			new sysStateMachine.StateMethod(this.StateGaugePlus_Begin),				new sysStateMachine.StateMethod(this.StateGaugePlus_Main),			null					);
		m_State.AddState( "levelUp",			new sysStateMachine.StateMethod(this.StateLevelUp_Begin),				new sysStateMachine.StateMethod(this.StateLevelUp_Main),			new sysStateMachine.StateMethod(this.StateLevelUp_End)	);
		m_State.AddState( "gaugePlusFinish",	new sysStateMachine.StateMethod(this.StateGaugePlusFinish_Begin),		new sysStateMachine.StateMethod(this.StateGaugePlusFinish_Main),	null					);
		m_State.AddState( "changeSelect",		new sysStateMachine.StateMethod(this.StateChangeSelect_Begin),			new sysStateMachine.StateMethod(this.StateChangeSelect_Main),		new sysStateMachine.StateMethod(this.StateChangeSelect_End)	);
	}

	/// <summary>
	/// Needs m_UI and m_BtnContainer, so StateLoad_Main calls it only after both exist and before
	/// SetupObject.
	/// </summary>
	private void SetupButton()
	{
		CompornentSetup();
		BindEvents();
	}

	/// <summary>
	/// Fills the base unit icon, experience gauge, level and luck panels from the stored player
	/// data, and records m_BeforeLevel and m_BeforeLuck for later comparisons.
	/// </summary>
	void CompornentSetup()
	{
		// アイコン
		appUICharaDataIcon dataIcon = m_UI.Chara.CharaIcon;
		if( dataIcon != null )
		{
			dataIcon.SetCharaDataId( m_SelectedId );
			dataIcon.ChangeDispType( appUICharaDataIcon.DispType.LEVEL );
		}

		// 経験値
		appUIDoubleGauge gauge = m_UI.Chara.ExpGauge;
		if( gauge != null )
		{
			appNetworkElement.DataChara dataChara;
			if( appPlayerPrefs.TryGetCharaData( m_SelectedId, out dataChara ) )
			{
				// Defaults used when the character's master data is missing: the gauge then spans
				// 0 to int.MaxValue.
				long expThreshold = 0;
				long expMax = int.MaxValue;

				var paramChara = appCharaParam.GetData( dataChara.char_id );
				if( paramChara != null )
				{
					int level = paramChara.GetLv( dataChara.experience );
					int levelMax = paramChara.GetLvMax();

					// Below max level the gauge spans the table's experience for the current and
					// next level, for example GetExp(5) to GetExp(6) at level 5. At max it uses
					// the previous level's span, and with the clamp below the bar shows full.
					if( level < levelMax )
					{
						long expTh = paramChara.GetExp(level);
						long expM = paramChara.GetExp(level+1);
						
						expThreshold = expTh;
						expMax = expM;
					}
					else
					{
						long expTh = paramChara.GetExp(level-1);
						long expM = paramChara.GetExp(level);
						
						expThreshold = expTh;
						expMax = expM;
					}
				}

				// Minimum and starting value both equal the threshold, so the bar starts at the
				// beginning of the span before SetValue sets the real value.
				gauge.InitValue( expThreshold, expThreshold, expMax );
				// Clamps so a max-level unit whose experience exceeds the top entry does not push
				// the gauge past its maximum.
				gauge.SetValue( Math.Min( dataChara.experience, expMax ) );
				gauge.LerpTime = 5.0f;
				gauge.StartLerp();
				// Set after StartLerp; StateGaugePlus_Begin later saves and restores this rate
				// around its own StartLerp call, and StateGaugePlus_Main raises it frame by frame.
				gauge.LerpRate = 0.03f;
				gauge.End();
			}
		}

		// Before and after panels start with identical values; OnActiveEnable later overwrites
		// only the after side with predicted values.
		appHomeUnitCompositeView.CharaInfo info = m_UI.Chara;
		if( info != null && dataIcon != null )
		{
			if( info.CharaInfomation != null )
			{
				info.CharaInfomation.Setup( dataIcon.dataId );
			}

			appNetworkElement.DataChara dataChara;
			if( appPlayerPrefs.TryGetCharaData( dataIcon.dataId, out dataChara ) )
			{
				// If param.root is not appCharaParam.Data the panels are left as they were, but
				// the level and luck snapshot below is still taken.
				appCharaParam.Data param = dataChara.param.root as appCharaParam.Data;
				if( param != null )
				{
					info.SetBeforeLevel( param, (int)dataChara.level, param.GetLvMax(), (int)dataChara.extend_hp, (int)dataChara.extend_attack, (int)dataChara.extend_speed );
					info.SetAfterLevel ( param, (int)dataChara.level, param.GetLvMax(), (int)dataChara.extend_hp, (int)dataChara.extend_attack, (int)dataChara.extend_speed );

					info.SetBeforeLuck( dataChara.luck, dataChara.bonus_luck, dataChara.extend_luck );
					info.SetAfterLuck ( dataChara.luck, dataChara.bonus_luck, dataChara.extend_luck );

					// SetupExt takes the realExt values, while the level panels take extend_*
					// values. The conversions in OnCombineCheckParams and OnActiveEnable show
					// extend_* and GetExt*Max on a scale 1000 times that of realExt* and the sums
					// from GetCompExtParams.
					info.CharaInfomation.SetupExt( dataChara.param.root as appCharaParam.Data, (int)dataChara.level, dataChara.realExtHp, dataChara.realExtAtk, dataChara.realExtSpd );
				}

				m_BeforeLevel = (int)dataChara.level;
				// Total luck is the sum of base, bonus and extension luck, the same sum used for
				// m_BeforeLuck in OnCombine and beLuck in OnActiveEnable.
				m_BeforeLuck  = dataChara.luck + dataChara.bonus_luck + dataChara.extend_luck;
			}
		}

		// 合成ボタン
		m_BtnCombine = NGUIUtil.FindChildComponentAll<UIButton>( m_BtnContainer.RootObject, "Btn_Edit", true );
	}

	/// <summary>
	/// Binds taps and holds to touch events; the slot buttons are found by numbered names, so the
	/// stored indices line up with SelectMaterial's slot arrays, which are built with the same
	/// naming loop.
	/// </summary>
	void BindEvents()
	{
		NGUIButtonHoldExtention bHold;

		// ユニットアイコン
		bHold = m_BtnContainer.BindHoldButtonToEvent( "CharaButton", TouchEvent.CHANGE_BASE );
		// Tapping the base icon raises CHANGE_BASE, which pops this view; holding it shows status.
		// No "index" is attached, so OnShowStatus uses the base icon's id.
		if( bHold != null ) bHold.SetHoldEvent( GetId(), TouchEvent.SHOW_STATUS );

		// 素材ユニット選択
		int iCharSerch = 1;
		UIButton bChara = m_BtnContainer.GetSearchButton( "CharaButton" + iCharSerch.ToString("00") );
		while( bChara != null )
		{
			bHold = m_BtnContainer.BindHoldButtonToEvent( bChara, TouchEvent.SELECT_MATERIAL );
			if( bHold != null )
			{
				bHold.SetHoldEvent( GetId(), TouchEvent.SHOW_STATUS );
				bHold.values.SetField( "index", (iCharSerch - 1) );
				bHold.SetSESettingDefault( "btnNext", 1.0f );
			}
			
			// Pre-increment builds the next two-digit name before searching, ending the loop at
			// the first gap in numbering.
			bChara  = m_BtnContainer.GetSearchButton( "CharaButton" + (++iCharSerch).ToString("00") );
		}

		// 素材アイテム選択
		int iItemSearch = 1;
		// Item slots get a tap binding only, with no hold; they carry an index like the unit
		// slots, but OnSelectMaterial opens the list by m_Type without reading it.
		UIButton bItem  = m_BtnContainer.GetSearchButton( "ItemButton" + iItemSearch.ToString("00") );
		while( bItem != null )
		{
			UIButtonViewMessage bMsg = m_BtnContainer.BindButtonToEvent( bItem, TouchEvent.SELECT_MATERIAL, "btnNext", 1.0f );
			if( bMsg != null ) bMsg.values.SetField( "index", (iItemSearch - 1) );

			bItem = m_BtnContainer.GetSearchButton( "ItemButton" + (++iItemSearch).ToString("00") );
		}

		// タブ
		m_BtnContainer.BindButtonToEvent( "Btn_UnitMaterial",	TouchEvent.UNIT_MATERIAL );
		m_BtnContainer.BindButtonToEvent( "Btn_ExpMaterial",	TouchEvent.EXP_MATERIAL	 );
		m_BtnContainer.BindButtonToEvent( "Btn_TasMaterial",	TouchEvent.TAS_MATERIAL	 );
		
		// 戻る
		m_BtnContainer.BindButtonToEvent( "Btn_Return", TouchEvent.RETURN );

		// 合成
		m_BtnContainer.BindButtonToEvent( "Btn_Edit", TouchEvent.COMPOSITE );

		// 合成選択
		m_BtnContainer.BindButtonToEvent( "Btn_Reset", TouchEvent.CHANGE_BASE );

		// 終了
		m_BtnContainer.BindButtonToEvent( "Btn_OK", TouchEvent.PROD_END ); 

	}

	/// <summary>
	/// Empties both slot sets, shows any unit ids already in appHomeParams, computes the cost,
	/// disables the composite button and selects the EXP tab, which matches m_Type's initial EXP
	/// value.
	/// </summary>
	void SetupObject()
	{
		m_UI.Select.SetCharMaterial( new long[]{} );
		m_UI.Select.SetItemMaterial( new appNetworkElement.DataSendBuildupItem[]{} );

		// 素材選択有無
		int iDefaltValue	= 0;
		const int iDefaltMax	= MATERIAL_MAX;	// 最大素材数
		// Shows "0/10" until OnActiveEnable writes the real count.
		m_UI.SetPossessValue( iDefaltValue, iDefaltMax );


		// 素材に選択している数
		long[] materialIdArray = appHomeParams.Instance.Materials.ToArray();

		// 合成素材を表示
		m_UI.Select.SetCharMaterial( materialIdArray );

		// 合成金額
		int iParam = appUIUtil.GetCompCost( m_SelectedId, materialIdArray );
		// Cost is computed from the shared unit id list at this point, even though the screen
		// opens on the EXP tab.
		m_UI.Cost.SetValue( iParam );

		// Stays disabled until OnActiveEnable finds at least one material and enough coin.
		if( m_BtnCombine != null ) m_BtnCombine.isEnabled = false;

		// 一般経験値から開始
		m_UI.Select.TypeExp();
	}

	/// <summary>
	/// 更新処理.
	/// </summary>
	public override void Update()
	{
		base.Update();
		// Advances the icon helpers every frame; StateLoad_Main relies on this through
		// IsIconSetuped before it lets loading finish.
		if( m_UI != null ) m_UI.Update();
	}

	/// <summary>
	/// 解放.
	/// </summary>
	public override void Release()
	{
		// Releases UI helpers, then empties the shared unit list, item list and selection in
		// appHomeParams so the next screen starts without leftovers.
		if( m_BtnContainer != null )
		{
			m_BtnContainer.Release();
			m_BtnContainer	= null;
		}

		if( m_UI != null )
		{
			m_UI.Release();
			m_UI = null;
		}

		appHomeParams.Instance.Materials.Clear();
		appHomeParams.Instance.SetCompositeItems( new appNetworkElement.DataSendBuildupItem[]{} );
		appHomeParams.Instance.ResetSelected();

		base.Release();
	}

	//------------------------------------------------------------------
	// ステート:ロード中.
	//------------------------------------------------------------------
	const string PREFAB_NAME = "Prefabs/UI/Unit/Panel_UnitStrengthenCompose.prefab";
	/// <summary>
	/// Queues the prefab load under the key "unitComposite"; StateLoad_Main waits for it and reads
	/// it back by the same key.
	/// </summary>
	protected override void StateLoad_Begin( sysStateMachine state )
	{
		// リクエスト
		m_Requests.Add( "unitComposite", appAsset.loader.LoadBuiltin( true, PREFAB_NAME, null ) );
	}
	protected override void StateLoad_Main( sysStateMachine state )
	{
		// proc steps 0 to 10 to 20: wait for loading, build everything once, then wait for icons.
		switch( state.proc )
		{
			case 0:
			// Returns every frame while any queued request is still loading.
			if( m_Requests.IsBusy() ) return;
			state.proc = 10;
			break;

			case 10:
			{
				// Builds the button container, the open/close controller and hides the root; the
				// root stays inactive until StateOpen_Begin.
				sysAssetLoader.RequestInfo info = m_Requests.Get( "unitComposite" );
				if( info != null )
				{
					// 生成
					m_BtnContainer = appUIUtil.SetupButtonContainer( info, "unitComposite" );
					// openClose
					m_OpenClose = new appUiOpenCloseController();
					m_OpenClose.Initialize( m_BtnContainer.RootObject );
					// 非表示
					m_BtnContainer.RootObject.SetActive( false );
				}
			}

			// The UI helpers are built over the same root object the buttons were found in;
			// SelectMaterial shows the slot area and hides the result panel.
			m_UI = new UICompositeView();
			m_UI.Initialize( m_BtnContainer.RootObject );
			m_UI.SelectMaterial();

			// ボタン
			SetupButton();

			// オブジェクトセットアップ
			SetupObject();

			// Moving to 20 means the build above runs exactly once.
			state.proc = 20;
			break;

			case 20:
			m_UI.Update();
			// The base load-completion step runs only when the base icon and every unit slot icon
			// report setup done.
			if( m_UI.IsIconSetuped() ) base.StateLoad_Main( state );
			break;
		}
	}
	protected override void StateLoad_End( sysStateMachine state )
	{
	}
	
	//------------------------------------------------------------------
	// ステート:オープン.
	//------------------------------------------------------------------
	protected override void StateOpen_Begin( sysStateMachine state )
	{
		// Root is activated before Open so the open tweens play on a visible panel.
		m_BtnContainer.RootObject.SetActive( true );

		m_OpenClose.Open();

		// アニメーション再生
		NGUITweenList.Group group = m_OpenClose.TweenList.GetGroup( 100 );
		// Tween group 100 is played on top of the open/close animation when opening.
		if( group != null ) group.Play( true );
	}
	protected override void StateOpen_Main( sysStateMachine state )
	{
		// main is requested only after the open animation finishes.
		if( m_OpenClose.IsOpened )
		{
			state.RequestState( "main" );
		}
	}
	protected override void StateOpen_End( sysStateMachine state )
	{
		// Flag from sysViewBase marking that opening completed.
		m_OpenEnd = true;
	}
	
	//------------------------------------------------------------------
	// ステート:クローズ.
	//------------------------------------------------------------------
	protected override void StateClose_Begin( sysStateMachine state )
	{
		// Starts the hide animation; StateClose_Main waits for IsClosed.
		m_OpenClose.Close();
	}
	protected override void StateClose_Main( sysStateMachine state )
	{
		if( m_OpenClose.IsClosed )
		{
			state.RequestState( "idle" );
		}
	}
	protected override void StateClose_End( sysStateMachine state )
	{
		m_CloseEnd = true;
		// Root is hidden only after the close animation, so the tween is visible until it
		// finishes.
		m_BtnContainer.RootObject.SetActive( false );
	}


	//-------------------------------------------------------------------
	//	ステート：開始演出　終了.
	//-------------------------------------------------------------------
	private void StateCloseUI_Begin( sysStateMachine state )
	{
		// Input is blocked through the whole direction sequence and comes back in StateOpenUI_End.
		OnInputDisable();

		// UI
		m_OpenClose.Close();
	}
	private void StateCloseUI_Main( sysStateMachine state )
	{
		// The direction view is pushed only after the panel has fully closed.
		if( m_OpenClose.IsClosed ) state.RequestState( "direction" );
	}

	private void StateDirection_Begin( sysStateMachine state )
	{
		// 素材一時非表示
		m_UI.SetSelectActivate( false );

		// With the cut-direction option on and luck reaching max, only the luck-max direction is
		// shown; otherwise the full direction gets the great-success and luck flags.
		// OnCombineSuccess enters closeUI with cut-direction on only when m_IsBeLuckMax is true.
		appHomeCompositeDirectionView directionView = null;
		if( appPlayerPrefs.isCutDirection && m_IsBeLuckMax )
		{
			directionView = new appHomeCompositeDirectionView( "compositeDir", m_SelectedId, appHomeCompositeDirectionView.DirectionType.LUCK_MAX );
		}
		else
		{
			directionView = new appHomeCompositeDirectionView( "compositeDir", m_SelectedId, m_IsGreatSuccess, m_IsBeLuckMax );
		}

		if( directionView != null )
		{
			// Hands over the material ids and kinds built in OnCombine so the direction can show
			// them.
			directionView.SetMaterials( m_MaterialsForDir );
			viewController.Push( directionView.GetId(), directionView );
		}
		m_DirectionView	= directionView;
	}
	private void StateDirection_Main( sysStateMachine state )
	{
		appHomeCompositeDirectionView directionView = m_DirectionView;
		// Waits until the pushed direction view has closed, or proceeds at once if none was
		// created.
		if( directionView == null ||
			m_DirectionView.isClosed )
		{
			// Refreshes the base icon's max markers and the after-level panel from player data
			// already updated by OnCombineSuccess.
			long charId	= m_UI.Chara.CharaIcon.dataId;
			appNetworkElement.DataChara dataChara;
			if( appPlayerPrefs.TryGetCharaData( charId, out dataChara ) )
			{
				appCharaParam.Data param = dataChara.param.root as appCharaParam.Data;
				if( param != null )
				{
					m_UI.Chara.CharaIcon.CheckAndActivateLvMaxWithTas( (int)dataChara.extend_hp, (int)dataChara.extend_attack, (int)dataChara.extend_speed );
					m_UI.Chara.SetAfterLevel ( param, (int)dataChara.level, param.GetLvMax(), (int)dataChara.extend_hp, (int)dataChara.extend_attack, (int)dataChara.extend_speed );
				}
			}
			// Panel reopens before the gauge animation starts.
			state.RequestState( "openUI" );
		}
	}
	private void StateOpenUI_Begin( sysStateMachine state )
	{
		// Reopens the panel closed in StateCloseUI_Begin.
		m_OpenClose.Open();
	}
	private void StateOpenUI_Main( sysStateMachine state )
	{
		// The gauge starts filling only after the panel is fully visible.
		if( m_OpenClose.IsOpened ) state.RequestState( "gaugePlus" );
	}
	private void StateOpenUI_End( sysStateMachine state )
	{
		// Re-enables the input blocked in StateCloseUI_Begin.
		OnInputEnable();
	}
	/// <summary>
	/// Entered once after the direction and again after every levelUp; the result panel setup runs
	/// only on the first entry, because IsActiveResult is true afterwards.
	/// </summary>
	private void StateGaugePlus_Begin( sysStateMachine state )
	{
		// 未初期化
		if( m_UI == null ) return;

		// Result panel is shown only the first time; later entries only retarget the gauge.
		if( !m_UI.IsActiveResult() )
		{
			// Starts from a fresh instance; if the lookup fails, its id is not a valid server id
			// and the info panel falls back to the parameterless SetUpperDisp.
			appNetworkElement.DataChara data = new appNetworkElement.DataChara();
			
			appUICharaDataIcon charIcon = m_UI.Chara.CharaIcon;
			if( m_UI.Chara != null )
			{
				charIcon = m_UI.Chara.CharaIcon;
				if( charIcon != null ) appPlayerPrefs.TryGetCharaData( charIcon.dataId, out data );
				
				// キャラ情報
				appUiHomeCharaInfo info = m_UI.Chara.CharaInfomation;
				if( info != null )
				{
					// With valid data the extension labels show the new real values and the upper
					// display uses the unit data.
					if( appNetworkUtil.IsValidServerId( data.id ) )
					{
						info.ClearExtAdd();
						info.SetupExtendLabel( data.realExtHp, data.realExtAtk, data.realExtSpd );
						info.SetUpperDisp( data );
					}
					else
					{
						info.SetUpperDisp();
					}
				}
			}
			
			// Hides the material slots and shows the success or great-success panel.
			m_UI.ActivateCompositeResult( m_IsGreatSuccess );
			OnInputEnable();

			// サウンド
			string sePath = m_IsGreatSuccess ? "strgthSuccess" : "strgthGauge";
			appSoundManager.instance.PlaySE( sePath );

			// レベルMAX表示設定
			if( charIcon != null && appNetworkUtil.IsValidServerId( data.id ) )
			{
				charIcon.CheckAndActivateLvMaxWithTas( (int)data.extend_hp, (int)data.extend_attack, (int)data.extend_speed );
			}
		}

		// ゲージ
		appUIDoubleGauge gauge = m_UI.Chara.ExpGauge;
		// The target is m_Exp clamped to the current span's maximum. Example: span 100 to 200 and
		// m_Exp 350 gives target 200; levelUp moves the span to 200 and the next level's value,
		// and this method targets min(350, new max) again.
		if( gauge != null )
		{
			gauge.SetValue(  m_Exp < gauge.MaxValue ? m_Exp : gauge.MaxValue ); 

			// The rate is read before and written back after StartLerp so the acceleration built
			// in StateGaugePlus_Main carries over across level-up loops.
			float beforeRate = gauge.LerpRate;
			gauge.StartLerp();
			gauge.LerpRate = beforeRate;
		}
	}
	private void StateGaugePlus_Main( sysStateMachine state )
	{
		// 既定の数値まで経験値ゲージを増加させる
		appUIDoubleGauge gauge = m_UI.Chara.ExpGauge;
		// Once the bar stops, a max-level icon always finishes, so the loop ends even if m_Exp
		// exceeds the top span.
		if( !gauge.IsLerping )
		{
			// ゲージで止める
			appUICharaDataIcon dataIcon = m_UI.Chara.CharaIcon;
			if( dataIcon != null && dataIcon.paramData != null )
			{
				int level   = dataIcon.level;
				int levelMax= dataIcon.paramData.GetLvMax();

				if( level >= levelMax )
				{
					state.RequestState( "gaugePlusFinish" );
					return;
				}
			}

			// Below the span maximum the target lay inside this level; equal or above means a
			// level boundary was crossed. Example: m_Exp exactly 200 with max 200 still goes to
			// levelUp.
			string stateName = m_Exp < (long)gauge.MaxValue ? "gaugePlusFinish" : "levelUp";
			state.RequestState( stateName );
		}
		else
		{
			// 経験値加算確定中
			float speed = gauge.LerpRate * 1.01f;
			if( speed > 1.0f ) speed = 1.0f;
			gauge.LerpRate = speed;
		}
	}
	private void StateLevelUp_Begin( sysStateMachine state )
	{
		// Plays the level-up sound once per level gained, since levelUp is entered once per
		// crossed boundary.
		appSoundManager.instance.PlaySE( "levelup" );
	}
	private void StateLevelUp_Main( sysStateMachine state )
	{
		// levelUp passes straight back to gaugePlus; the real work is in StateLevelUp_End, which
		// runs during that transition.
		state.RequestState( "gaugePlus" );
	}
	private void StateLevelUp_End( sysStateMachine state )
	{
		// Exits if the UI was released while the transition was pending.
		if( m_UI == null || m_UI.Chara == null ) return;

		// 経験値ゲージの再セット
		appUIDoubleGauge gauge = m_UI.Chara.ExpGauge;
		if( gauge != null )
		{
			int level = 1;

			appUICharaDataIcon icon = m_UI.Chara.CharaIcon;
			if( icon != null )
			{
				// Raises the displayed level by one per loop instead of computing it from m_Exp,
				// matching one levelUp per crossed boundary.
				level = icon.level + 1;
				icon.SetLevel( level );

				// 表示データ取得
				appCharaParam.Data paramChara = icon.paramData;
				// At the new max level the span is not moved, so the bar stays full and
				// StateGaugePlus_Main then sees the max level and finishes.
				if( paramChara != null && level < paramChara.GetLvMax() )
				{
					// 再セット
					float expThreshold	= gauge.MaxValue;
					float expMax		= paramChara.GetExp( level+1 );
					gauge.SetMaxMinValue( expThreshold, expMax );
					gauge.SetValueForce( expThreshold );
				}

				// レベルMAX表示取得
				appNetworkElement.DataChara dataChara = new appNetworkElement.DataChara();
				// Looked up only to check for a valid server id before updating the info panel's
				// level and extension.
				appPlayerPrefs.TryGetCharaData( icon.dataId, out dataChara );

				// キャラ情報
				appUiHomeCharaInfo info = m_UI.Chara.CharaInfomation;
				if( info != null && appNetworkUtil.IsValidServerId( dataChara.id ) )
				{
					info.SetLevel( level );
					info.SetupExt( paramChara, level, dataChara.realExtHp, dataChara.realExtAtk, dataChara.realExtSpd );
				}
			}
		}
	}
	private void StateGaugePlusFinish_Begin( sysStateMachine state )
	{
	}
	private void StateGaugePlusFinish_Main( sysStateMachine state )
	{
		// Uses the view's own m_State rather than the parameter; both go to main.
		m_State.RequestState( "main" );
	}
	
	/// <summary>
	/// Returns the screen from the result display to material selection: before and after panels
	/// both show the unit's current values, counters and slots are reset, tween group 30 plays and
	/// the level and luck highlights are cleared.
	/// </summary>
	private void StateChangeSelect_Begin( sysStateMachine state )
	{
		// キャラ情報更新
		long charaId = m_UI.Chara.CharaIcon.dataId;
		appNetworkElement.DataChara dataChara;
		if( appPlayerPrefs.TryGetCharaData( charaId, out dataChara ) )
		{
			appCharaParam.Data param = dataChara.param.root as appCharaParam.Data;
			if( param != null )
			{
				m_UI.Chara.SetBeforeLevel( param, (int)dataChara.level, param.GetLvMax(), (int)dataChara.extend_hp, (int)dataChara.extend_attack, (int)dataChara.extend_speed );
				m_UI.Chara.SetAfterLevel ( param, (int)dataChara.level, param.GetLvMax(), (int)dataChara.extend_hp, (int)dataChara.extend_attack, (int)dataChara.extend_speed );
			}
			// false keeps the level change without the highlight used for an increase in
			// OnActiveEnable.
			m_UI.Chara.CharaInfomation.ChangeLevel( (int)dataChara.level, false );

			m_UI.Chara.SetBeforeLuck( dataChara.luck, dataChara.bonus_luck, dataChara.extend_luck );
			m_UI.Chara.SetAfterLuck ( dataChara.luck, dataChara.bonus_luck, dataChara.extend_luck );
		}

		// 表示リセット
		m_UI.SetPossessValue( 0, MATERIAL_MAX );
		m_UI.Cost.SetValue( 0 );
		m_UI.SetSumExp( 0 );

		// Only the slot icons are emptied here; OnCombineSuccess already cleared the shared
		// selection in appHomeParams.
		m_UI.Select.Clear();
		m_UI.Select.SetActive( true );

		// 結果のクリア
		if( m_BtnCombine != null ) m_BtnCombine.isEnabled = false;

		// アニメーション再生
		NGUITweenList.Group group = m_OpenClose.TweenList.GetGroup( TWEEN_CHANGE_SELECT );
		// StateChangeSelect_Main waits on this same group before leaving.
		if( group != null ) group.Play( true );

		// キャラ情報
		PlayTween( m_OpenClose.TweenList.GetGroup( TWEEN_CHANGE_LEVEL ), false );
		PlayTween( m_OpenClose.TweenList.GetGroup( TWEEN_CHANGE_LUCK  ), false );
	}

	private void StateChangeSelect_Main( sysStateMachine state )
	{
		NGUITweenList.Group group = m_OpenClose.TweenList.GetGroup( TWEEN_CHANGE_SELECT );
		// Waits for tween group 30 to finish, or proceeds at once if it is missing, then hides the
		// result panel and returns to main.
		if( group == null || group.IsDisable() )
		{
			m_UI.Result.Disactivate();
			state.RequestState( "main" );
		}
	}

	private void StateChangeSelect_End( sysStateMachine state )
	{
	}

	//------------------------------------------------------------------
	//	タッチイベント.
	//------------------------------------------------------------------
	// 戻る
	protected override bool OnTouchReturn( sysEventController.Message msg )
	{
		// Drops the chosen units and selection before the base class handles the return.
		appHomeParams.Instance.Materials.Clear();
		appHomeParams.Instance.ResetSelected();

		appSoundManager.instance.PlaySE( "btnBack", 1.0f );

		return base.OnTouchReturn( msg );
	}

	// 素材選択
	bool OnSelectMaterial( sysEventController.Message msg )
	{
		// Opens the unit list for UNIT and the item list for EXP and TAS; when the list closes,
		// OnActiveEnable reads the new selection back from appHomeParams.
		switch( m_Type )
		{
			case CompositeType.UNIT:
			appHomeUnitListView unitList = new appHomeUnitListView( "selectMaterial", appHomeUnitListView.WindowType.SELECT_MATERIAL );
			if( unitList != null ) viewController.ClosePush( unitList.GetId(), unitList );
			break;

			case CompositeType.EXP: 
			case CompositeType.TAS: 
			appHomeCompositeItemListView itemList = new appHomeCompositeItemListView( "selectMaterial", m_UI.Chara.CharaIcon.dataId );
			if( itemList != null ) 
			{
				// The same item list view serves both item tabs; only the view mode differs.
				itemList.SetViewMode( (m_Type == CompositeType.EXP) ? appHomeCompositeItemListView.ViewMode.EXP : appHomeCompositeItemListView.ViewMode.TAS );
				viewController.ClosePush( itemList.GetId(), itemList );
			}
			break;
		}

		// Every handler here returns false.
		return false;
	}

	// ユニット合成
	bool OnComposite( sysEventController.Message msg )
	{
		// 素材チェック
		long[]	charMaterials	= appHomeParams.Instance.Materials.ToArray();
		// Both unit ids and buildup items are read because which list is filled depends on the
		// tab.
		appNetworkElement.DataSendBuildupItem[] items	= appHomeParams.Instance.GetCompositeItems();
		// With no unit and no item material, pressing the button does nothing.
		if( (charMaterials == null || charMaterials.Length <= 0) &&
			(items == null || items.Length <= 0 ) )
		{
			return false;
		}

		// エクステンド素体のセット
		if( m_UI != null && m_UI.Chara != null )
		{
			// Registers the current extension values on the info panel before asking; OnProdEnd
			// clears these registrations through ResetRegistedExtAdd.
			appUiHomeCharaInfo info = m_UI.Chara.CharaInfomation;

			appNetworkElement.DataChara dataChara;
			if( info != null && appPlayerPrefs.TryGetCharaData( m_SelectedId, out dataChara ) )
			{
				appCharaParam.Data param = dataChara.param.root as appCharaParam.Data;
				if( param != null )
				{
					info.RegistExtAdd( param, dataChara.realExtHp, dataChara.realExtAtk, dataChara.realExtSpd );
					info.RegistExtBase( dataChara.realExtHp, dataChara.realExtAtk, dataChara.realExtSpd );
				}
			}
		}


		// 警告
		appCommonWindowView.WindowType type = appCommonWindowView.WindowType.ICON;
		// The Japanese defaults below are shown only when the message sets are not found.
		appCommonWindowView window = new appCommonWindowView( "warning", type, false );
		if( window != null )
		{
			// メッセージ
			string titleMessage		= "合成警告";
			string msgMessage		= "上記のユニットを合成してもよろしいですか？\n合成したユニットはなくなります。";
			string yesMessage		= "はい";
			string noMessage		= "いいえ";


			// The body message key is unitMessage for a unit composite and itemMessage otherwise.
			var wordSet	= appMessageParam.GetMessageSet( appMessageParam.Category.UI, "Unit", "CompositeWarning" );
			if( wordSet != null )
			{
				titleMessage		= wordSet.GetString( "title" );
				string keyMsg = (m_Type == (int)CompositeType.UNIT) ? "unitMessage" : "itemMessage";
				msgMessage	= wordSet.GetString( keyMsg );
			}

			wordSet = appLocalMessageParam.GetMessageSet( appLocalMessageParam.Category.COMMON, "System", "base" );
			if( wordSet != null )
			{
				yesMessage = wordSet.GetString( "yes" );
				noMessage  = wordSet.GetString( "no"  );
			}

			window.SetTitle( titleMessage );
			window.SetMessage( msgMessage );
			window.SetButtonLabel( yesMessage, 0 );
			window.SetButtonLabel( noMessage , 1 );

			// 基本ユニット
			appCommonWindowView.CharaParams[] charaParams = new appCommonWindowView.CharaParams[ m_UI.Select.GetActiveNum() ];
			// The array is sized by the count of valid slots and filled from slot 0, which matches
			// SetCharMaterial filling slots from the start; slots whose lookup fails leave null
			// entries.
			for( int iChara = 0; iChara < charaParams.Length; iChara++ )
			{
				appNetworkElement.DataChara data;
				if( appPlayerPrefs.TryGetCharaData( m_UI.Select.GetId( iChara ), out data ) )
				{
					charaParams[iChara] = new appCommonWindowView.CharaParams( data.id, (int)data.level, data.luck, data.bonus_luck, data.extend_luck );
				}
			}
			window.SetCharaParams( charaParams );
			window.SetCharaIconType( appUICharaDataIcon.DispType.LEVEL );

			// アイテム
			window.SetItemParams( appHomeParams.Instance.GetCompositeItems() );

			// プッシュ
			Action actionLeft = (m_Type == (int)CompositeType.UNIT) ? OnCombineCheckCharaRarity : new Action( OnCombineCheckParams );
			// Yes leads to the rarity check for units or straight to the overflow check for items;
			// no only re-enables input.
			window.SetOnIconLeft ( actionLeft );
			window.SetOnIconRight( delegate { OnInputEnable(); } );
			viewController.Push( "warning", window );

			// SE
			appSoundManager.instance.PlaySE( "btnNext", 1.0f );

		}

		return false;
	}

	// 入れ替え
	bool OnChangeBase( sysEventController.Message msg )
	{
		// 合成選択に戻る
		viewController.Pop();

		// CHANGE_BASE pops this view to go back to base unit selection.
		appSoundManager.instance.PlaySE( "btnBack", 1.0f );

		return false;
	}

	// ユニット選択チェック
	bool OnUnitMaterialCheck( sysEventController.Message msg )
	{
		// 同じボタン
		if( m_UI.Select.Type == CompositeType.UNIT ) return false;

		// SE
		appSoundManager.instance.PlaySE( "btnNext", 1.0f );

		// 合成推定素材選択チェック
		appNetworkElement.DataSendBuildupItem[] items = appHomeParams.Instance.GetCompositeItems();
		// Switching to the unit tab needs confirmation only when items are selected; any unit ids
		// already chosen are kept.
		if( items == null || items.Length <= 0 )
		{
			OnUnitMaterial();
			return false;
		}

		// The switch runs only if the user picks OK in the confirmation window.
		MaterialResetConfirm( OnUnitMaterial );
		return false;
	}

	// ユニット合成
	void OnUnitMaterial()
	{
		// When the tab actually changes, all shared and shown selections, cost, count and total
		// experience are reset, the panels return to the unit's current values, and the composite
		// button is disabled.
		if( m_UI.Select.Type != CompositeType.UNIT )
		{
			appHomeParams.Instance.Materials.Clear();
			appHomeParams.Instance.SetCompositeItems( new appNetworkElement.DataSendBuildupItem[]{} );

			m_UI.Select.SetCharMaterial( new long[]{} );
			m_UI.Select.SetItemMaterial( new appNetworkElement.DataSendBuildupItem[]{} );

			m_UI.Cost.SetValue( 0 );
			m_UI.SetPossessValue( 0, MATERIAL_MAX );
			m_UI.SetSumExp( 0 );

			// 情報初期化
			appHomeUnitCompositeView.CharaInfo info = m_UI.Chara;
			appUICharaDataIcon dataIcon = null;
			if( info != null ) dataIcon = m_UI.Chara.CharaIcon;

			appNetworkElement.DataChara dataChara;
			if( info != null && dataIcon != null && appPlayerPrefs.TryGetCharaData( dataIcon.dataId, out dataChara ) )
			{
				appCharaParam.Data param = dataChara.param.root as appCharaParam.Data;
				if( param != null )
				{
					info.SetBeforeLevel( param, (int)dataChara.level, param.GetLvMax(), (int)dataChara.extend_hp, (int)dataChara.extend_attack, (int)dataChara.extend_speed );
					info.SetAfterLevel ( param, (int)dataChara.level, param.GetLvMax(), (int)dataChara.extend_hp, (int)dataChara.extend_attack, (int)dataChara.extend_speed );

					info.SetBeforeLuck( dataChara.luck, dataChara.bonus_luck, dataChara.extend_luck );
					info.SetAfterLuck ( dataChara.luck, dataChara.bonus_luck, dataChara.extend_luck );
				}
			}

			// 合成ボタン
			if( m_BtnCombine != null ) m_BtnCombine.isEnabled = false;
		}

		// m_Type is set even when the tab already matched, keeping it in step with the
		// SelectMaterial tab.
		m_Type = CompositeType.UNIT;

		m_UI.Select.TypeUnit();
	}

	// 一般経験値選択チェック
	bool OnExpMaterialCheck( sysEventController.Message msg )
	{
		// 同じボタン
		if( m_UI.Select.Type == CompositeType.EXP ) return false;

		// SE
		appSoundManager.instance.PlaySE( "btnNext", 1.0f );

		// 合成推定素材選択
		long[] charaMaterials = appHomeParams.Instance.Materials.ToArray();
		// Any chosen unit conflicts with the EXP tab and needs confirmation.
		if( charaMaterials != null && charaMaterials.Length > 0 )
		{
			MaterialResetConfirm( OnExpMaterial );
			return false;
		}

		// さらに推定使用素材もチェック
		appNetworkElement.DataSendBuildupItem[] items = appHomeParams.Instance.GetCompositeItems();
		// Array.Find returns the first chosen item whose buildup category is TAS, or the element
		// type's default; a valid server id on it means a conflicting item exists. EXP-category
		// items never trigger confirmation here.
		appNetworkElement.DataSendBuildupItem firstItemData = new appNetworkElement.DataSendBuildupItem();
		if( items != null )
		{
			firstItemData = System.Array.Find( items, (o)=>{
				var paramData = appItemParam.GetBuildupData( o.item_id );
				if( paramData == null ) return false;
				return paramData.GetCategory() == appItemParam.BuildupData.Category.TAS;
			});
			if( appNetworkUtil.IsValidServerId( firstItemData.item_id ) )
			{
				MaterialResetConfirm( OnExpMaterial );
				return false;
			}
		}

		OnExpMaterial();
		return false;
	}

	void OnExpMaterial()
	{
		if( m_UI.Select.Type != CompositeType.EXP )
		{
			appHomeParams.Instance.Materials.Clear();
			appHomeParams.Instance.SetCompositeItems( new appNetworkElement.DataSendBuildupItem[]{} );

			m_UI.Select.SetCharMaterial( new long[]{} );
			m_UI.Select.SetItemMaterial( new appNetworkElement.DataSendBuildupItem[]{} );

			m_UI.Cost.SetValue( 0 );
			m_UI.SetPossessValue( 0, MATERIAL_MAX );
			m_UI.SetSumExp( 0 );

			// 情報初期化
			appHomeUnitCompositeView.CharaInfo info = m_UI.Chara;
			appUICharaDataIcon dataIcon = null;
			if( info != null ) dataIcon = m_UI.Chara.CharaIcon;

			appNetworkElement.DataChara dataChara;
			if( info != null && dataIcon != null && appPlayerPrefs.TryGetCharaData( dataIcon.dataId, out dataChara ) )
			{
				appCharaParam.Data param = dataChara.param.root as appCharaParam.Data;
				if( param != null )
				{
					info.SetBeforeLevel( param, (int)dataChara.level, param.GetLvMax(), (int)dataChara.extend_hp, (int)dataChara.extend_attack, (int)dataChara.extend_speed );
					info.SetAfterLevel ( param, (int)dataChara.level, param.GetLvMax(), (int)dataChara.extend_hp, (int)dataChara.extend_attack, (int)dataChara.extend_speed );

					info.SetBeforeLuck( dataChara.luck, dataChara.bonus_luck, dataChara.extend_luck );
					info.SetAfterLuck ( dataChara.luck, dataChara.bonus_luck, dataChara.extend_luck );
				}
			}

			// 合成ボタン
			if( m_BtnCombine != null ) m_BtnCombine.isEnabled = false;
		}

		m_Type = CompositeType.EXP;

		m_UI.Select.TypeExp();
	}

	// 特別経験値選択チェック
	bool OnTasMaterialCheck( sysEventController.Message msg )
	{
		// 同じボタン
		if( m_UI.Select.Type == CompositeType.TAS ) return false;

		// SE
		appSoundManager.instance.PlaySE( "btnNext", 1.0f );

		// 合成推定素材選択
		long[] charaMaterials = appHomeParams.Instance.Materials.ToArray();
		// As in the EXP check, chosen units always need confirmation before switching.
		if( charaMaterials != null && charaMaterials.Length > 0 )
		{
			// 既に別の素材が選出済みの場合、警告ウインドウを出す
			MaterialResetConfirm( OnTasMaterial );
			return false;
		}

		// さらに推定使用素材もチェック
		appNetworkElement.DataSendBuildupItem[] items = appHomeParams.Instance.GetCompositeItems();
		appNetworkElement.DataSendBuildupItem firstItemData = new appNetworkElement.DataSendBuildupItem();
		if( items != null )
		{
			// Mirror of the EXP check: here EXP-category items are the conflict, and TAS items are
			// kept without confirmation.
			firstItemData = System.Array.Find( items, (o)=>{
				var paramData = appItemParam.GetBuildupData( o.item_id );
				if( paramData == null ) return false;
				return paramData.GetCategory() == appItemParam.BuildupData.Category.EXP;
			});
			if( appNetworkUtil.IsValidServerId( firstItemData.item_id ) )
			{
				MaterialResetConfirm( OnTasMaterial );
				return false;
			}
		}

		OnTasMaterial();
		return false;
	}

	void OnTasMaterial()
	{
		if( m_UI.Select.Type != CompositeType.TAS )
		{
			appHomeParams.Instance.Materials.Clear();
			appHomeParams.Instance.SetCompositeItems( new appNetworkElement.DataSendBuildupItem[]{} );

			m_UI.Select.SetCharMaterial( new long[]{} );
			m_UI.Select.SetItemMaterial( new appNetworkElement.DataSendBuildupItem[]{} );

			m_UI.Cost.SetValue( 0 );
			m_UI.SetPossessValue( 0, MATERIAL_MAX );
			m_UI.SetSumExp( 0 );

			// 情報初期化
			appHomeUnitCompositeView.CharaInfo info = m_UI.Chara;
			appUICharaDataIcon dataIcon = null;
			if( info != null ) dataIcon = m_UI.Chara.CharaIcon;

			appNetworkElement.DataChara dataChara;
			if( info != null && dataIcon != null && appPlayerPrefs.TryGetCharaData( dataIcon.dataId, out dataChara ) )
			{
				appCharaParam.Data param = dataChara.param.root as appCharaParam.Data;
				if( param != null )
				{
					info.SetBeforeLevel( param, (int)dataChara.level, param.GetLvMax(), (int)dataChara.extend_hp, (int)dataChara.extend_attack, (int)dataChara.extend_speed );
					info.SetAfterLevel ( param, (int)dataChara.level, param.GetLvMax(), (int)dataChara.extend_hp, (int)dataChara.extend_attack, (int)dataChara.extend_speed );

					info.SetBeforeLuck( dataChara.luck, dataChara.bonus_luck, dataChara.extend_luck );
					info.SetAfterLuck ( dataChara.luck, dataChara.bonus_luck, dataChara.extend_luck );
				}
			}

			// 合成ボタン
			if( m_BtnCombine != null ) m_BtnCombine.isEnabled = false;
		}

		m_Type = CompositeType.TAS;

		m_UI.Select.TypeTas();

	}

	// 素材リセット確認
	void MaterialResetConfirm( System.Action mathod )
	{
		// DOUBLE window whose left button runs the given switch method; the right button adds
		// nothing, so cancelling keeps the current tab and selection.
		appCommonWindowView window = new appCommonWindowView( "changeAlert", appCommonWindowView.WindowType.DOUBLE );
		if( window != null )
		{
			// メッセージ
			string titleMessage		= "合成素材選択";
			string msgMessage		= "選択済みの素材はリセットされます。\nよろしいですか？";
			string yesMessage		= "OK";
			string noMessage		= "キャンセル";


			var wordSet	= appMessageParam.GetMessageSet( appMessageParam.Category.UI, "Unit", "CompositeWarning" );
			if( wordSet != null )
			{
				titleMessage	= wordSet.GetString( "changeTitle" );
				msgMessage	= wordSet.GetString( "changeMessage" );
			}

			wordSet = appLocalMessageParam.GetMessageSet( appLocalMessageParam.Category.COMMON, "System", "base" );
			if( wordSet != null )
			{
				yesMessage = wordSet.GetString( "ok" );
				noMessage  = wordSet.GetString( "cancel"  );
			}

			window.SetTitle( titleMessage );
			window.SetMessage( msgMessage );
			window.SetButtonLabel( yesMessage, 0 );
			window.SetButtonLabel( noMessage , 1 );
			// The tab switch runs only from this button.
			window.SetOnDoubleLeft( mathod );

			viewController.Push( window.GetId(), window );
		}
	}

	// 合成演出　終了
	bool OnProdEnd( sysEventController.Message msg )
	{
		// キャラ情報
		appNetworkElement.DataChara dataChara = new appNetworkElement.DataChara();
		// Clears the extension registrations from OnComposite and resets the upper display
		// whatever the current state.
		if( m_UI != null && m_UI.Chara != null )
		{
			appUICharaDataIcon dataIcon = m_UI.Chara.CharaIcon;
			if( dataIcon != null )
			{
				appPlayerPrefs.TryGetCharaData( dataIcon.dataId, out dataChara );
			}

			appUiHomeCharaInfo info = m_UI.Chara.CharaInfomation;
			if( info != null )
			{
				info.ResetRegistedExtAdd();
				info.SetUpperDisp();
			}
		}

		// During the gauge animation the press skips to the end: the level is derived from m_Exp,
		// the gauge is snapped and main is requested.
		if( m_State.GetCurrentStateName() == "gaugePlus" )
		{
			// アニメーション停止処理
			appUIDoubleGauge gauge = m_UI.Chara.ExpGauge;
			if( gauge != null )
			{
				int paramId = m_UI.Chara.CharaIcon.paramId;
				appCharaParam.Data paramData = appCharaParam.GetData( paramId );
				if( paramData != null )
				{
					// Level comes from the final experience, so several pending level-ups are
					// applied at once.
					int level = paramData.GetLv( m_Exp );
					m_UI.Chara.CharaIcon.SetLevel( level );

					// At max level the span is left as it is.
					if( level < paramData.GetLvMax() )
					{
						float threshold	= paramData.GetExp( level );
						float newMax	= paramData.GetExp( level + 1 );
						gauge.SetMaxMinValue( threshold, newMax );
						gauge.SetValueForce( m_Exp );
					}

					appUiHomeCharaInfo info = m_UI.Chara.CharaInfomation;
					if( info != null ) info.SetLevel( level );
				}
			}

			// 状態更新
			m_State.RequestState( "main" );

			// サウンド
			appSoundManager.instance.PlaySE( "btnNext", 1.0f );
		}
		else if( m_State.time >= 1.0f )
		{
			// レベル最大
			bool isCharaMax = true;
			// A missing master entry leaves isCharaMax true, so the level-max window is shown.
			appCharaParam.Data paramData = dataChara.param.root as appCharaParam.Data;
			if( paramData != null )
			{
				int paramMax	= paramData.GetLvMax();
				// True only when the unit is at max now and was below max before. Example: max 50,
				// before 48, now 50 shows the window; before 50 does not.
				isCharaMax	&= (int)dataChara.level >= paramMax;
				isCharaMax	&= m_BeforeLevel < paramMax;
			}
			// Reaching max sends the user back to base selection; otherwise the screen resets for
			// another composite.
			if( isCharaMax )
			{
				// レベル最大
				appCommonWindowView window = new appCommonWindowView( "levelMax", appCommonWindowView.WindowType.SINGLE, false );
				if( window != null )
				{
					// メッセージ
					string titleMessage		= "レベル最大";
					string msgMessage		= "ユニットのレベルが最大になりました。\n合成元選択画面に戻ります。";
					string okMessage		= "OK";


					var wordSet	= appMessageParam.GetMessageSet( appMessageParam.Category.UI, "Unit", "Composite" );
					if( wordSet != null )
					{
						titleMessage	= wordSet.GetString( "levelMaxTitle" );
						msgMessage		= wordSet.GetString( "levelMaxMessage" );
					}

					okMessage		= appLocalMessageParam.GetString( appLocalMessageParam.Category.COMMON, "System", "base", "ok" );

					window.SetTitle( titleMessage );
					window.SetMessage( msgMessage );
					window.SetButtonLabel( okMessage, 0 );

					// プッシュ
					window.SetOnSingle( delegate{ viewController.Pop(); } );
					// OK pops this view, the same way CHANGE_BASE returns to base selection.
					viewController.Push( window.GetId(), window );
				}
			}
			else
			{
				// 合成演出終了状態へ
				m_State.RequestState( "changeSelect" );
			}

			// サウンド
			appSoundManager.instance.PlaySE( "btnNext", 1.0f );
		}
		
		return false;
	}

	// ステータス表示
	bool OnShowStatus( sysEventController.Message msg )
	{
		// A material slot's hold carries an index and shows that slot's unit; the base icon's hold
		// has none and shows the base unit.
		long id = 0;
		sysValue values;
		if( msg.valueList.TryGetField( "index", out values ) )
		{
			int index = msg.GetValueInt( "index" );
			id = m_UI.Select.GetId( index );
		}
		else
		{
			id = m_UI.Chara.CharaIcon.dataId;
		}
		
		// An id of 0 means nothing to show.
		if( id == 0 ) return false;

		appHomeUnitStatusView status = new appHomeUnitStatusView( "unitStatus", id, appHomeUnitStatusView.ViewMode.DATA );
		viewController.Push( "unitStatus", status );

		return false;
	}

	// ユニット合成時のレアリティ警告
	void OnCombineCheckCharaRarity()
	{
		// 警告ユニット一覧を作成
		long[]	charaMaterials	= appHomeParams.Instance.Materials.ToArray();
		// Collects chosen units at or above CHECK_RARITY; with none the rarity window is skipped.
		appNetworkElement.DataChara[] rarityOverCharaList = appUIUtil.CheckRarityOver( charaMaterials, CHECK_RARITY );

		// 警告無しの場合演出開始
		if( rarityOverCharaList == null || rarityOverCharaList.Length <= 0 )
		{
			// No rare materials: moves straight to the overflow check.
			OnCombineCheckParams();
			return;
		}

		// 警告ウインドウ
		appCommonWindowView window = new appCommonWindowView( "rariConfirm", appCommonWindowView.WindowType.ICON, false );
		if( window != null )
		{
			string messageForMessage = "";

			appMessageParam.MessageSet wordSet = appMessageParam.GetMessageSet( appMessageParam.Category.UI, "Unit", "RarityConfirm" );
			if( wordSet != null )
			{
				window.SetTitle( wordSet.GetString("title") );
				messageForMessage = wordSet.GetString("message");
				// The rarity threshold is written into the message text.
				messageForMessage = messageForMessage.Replace( "<n>", CHECK_RARITY.ToString() );
				window.SetMessage( messageForMessage );
			}

			wordSet = appLocalMessageParam.GetMessageSet( appLocalMessageParam.Category.COMMON, "System", "base" );
			if( wordSet != null )
			{
				window.SetButtonLabel( wordSet.GetString("yes"), 0 );
				window.SetButtonLabel( wordSet.GetString("no"), 1 );
			}

			// プッシュ
			window.SetOnIconLeft( OnCombineCheckParams );
			// Declining only re-enables input and keeps the selection.
			window.SetOnIconRight( delegate { OnInputEnable(); } );

			// データ
			appCommonWindowView.CharaParams[] charaParams = new appCommonWindowView.CharaParams[ rarityOverCharaList.Length ];
			// Only the units that triggered the warning are listed.
			for( int iChara = 0; iChara < charaParams.Length; iChara ++ )
			{
				charaParams[iChara] = new appCommonWindowView.CharaParams( rarityOverCharaList[iChara].id, (int)rarityOverCharaList[iChara].level, rarityOverCharaList[iChara].luck, rarityOverCharaList[iChara].bonus_luck, rarityOverCharaList[iChara].extend_luck );
			}
			window.SetCharaParams( charaParams );
			window.SetCharaIconType( appUICharaDataIcon.DispType.LEVEL );

			viewController.Push( window.GetId(), window );
		}
	}

	// 強化アイテムのレアリティ警告
	void OnCombineCheckItemRarity()
	{
		// 警告アイテム一覧を作成
		appNetworkElement.DataSendBuildupItem[] items = appHomeParams.Instance.GetCompositeItems();
		// Same flow as the unit rarity check, applied to chosen buildup items with the messageItem
		// text.
		appNetworkElement.DataSendBuildupItem[] rarityOverItemList = appUIUtil.CheckRarityOver( items, CHECK_RARITY );

		// 警告無しの場合演出開始
		if( rarityOverItemList == null || rarityOverItemList.Length <= 0 )
		{
			// No rare items: moves straight to the overflow check.
			OnCombineCheckParams();
			return;
		}

		// 警告ウインドウ
		appCommonWindowView window = new appCommonWindowView( "rariConfirm", appCommonWindowView.WindowType.ICON, false );
		if( window != null )
		{
			string messageForMessage = "";

			appMessageParam.MessageSet wordSet = appMessageParam.GetMessageSet( appMessageParam.Category.UI, "Unit", "RarityConfirm" );
			if( wordSet != null )
			{
				window.SetTitle( wordSet.GetString("title") );
				messageForMessage = wordSet.GetString("messageItem");
				messageForMessage = messageForMessage.Replace( "<n>", CHECK_RARITY.ToString() );
				window.SetMessage( messageForMessage );
			}

			wordSet = appLocalMessageParam.GetMessageSet( appLocalMessageParam.Category.COMMON, "System", "base" );
			if( wordSet != null )
			{
				window.SetButtonLabel( wordSet.GetString("yes"), 0 );
				window.SetButtonLabel( wordSet.GetString("no"), 1 );
			}

			// プッシュ
			window.SetOnIconLeft( OnCombineCheckParams );
			window.SetOnIconRight( delegate { OnInputEnable(); } );

			// アイテム
			window.SetItemParams( rarityOverItemList );

			// プッシュ
			viewController.Push( window.GetId(), window );
		}
	}

	//対象素材から合成演出へ移行
	void OnCombineCheckParams()
	{
		// Predicts gains from the chosen materials and warns if experience, any extension or luck
		// would exceed its cap; without overflow it composites at once. A missing unit or master
		// entry aborts and re-enables input.
		appNetworkElement.DataChara data;
		if( !appPlayerPrefs.TryGetCharaData( m_SelectedId, out data ) )
		{
			OnInputEnable();
			return;
		}
		appCharaParam.Data paramChara	= data.param.root as appCharaParam.Data;
		if( paramChara == null ) 
		{
			OnInputEnable();
			return;
		}

		int			levelMax		= paramChara.GetLvMax();
		// Experience needed at max level for this rarity; without a table entry long.MaxValue is
		// used, so experience never counts as over.
		appExpParam.Exp paramExp = appExpParam.GetExp( paramChara.GetRarity(), levelMax );
		long divideExpMax	= paramExp != null ? paramExp.GetExp() : long.MaxValue;

		long		sumExp		= 0;
		float		sumHp		= 0.0f;
		float		sumAttack	= 0.0f;
		float		sumSpeed	= 0.0f;
		int			luckMax		= appRarityParam.GetTotalLuckMax( paramChara.GetRarity());
		// Starting luck clamped to 1..luckMax; only the unit case replaces it, so for items
		// IsLuckOver below is never true.
		int			sumLuck		= Mathf.Clamp( data.luck + data.bonus_luck + data.extend_luck, 1, luckMax );
		// Starts true only if raw luck is below luck_max; the unit case further requires the
		// prediction to reach it.
		m_IsBeLuckMax	= data.luck < appCommonParam.GetConstInt( appCommonParam.Category.SYSTEM, "luck_max" );
		switch( m_Type )
		{
			case CompositeType.UNIT:
			long[] materIds = appHomeParams.Instance.Materials.ToArray();
			List<appNetworkElement.DataChara> materials = new List<appNetworkElement.DataChara>();
			for( int iChara = 0; materIds != null && iChara < materIds.Length; iChara ++ )
			{
				appNetworkElement.DataChara material;
				if( appPlayerPrefs.TryGetCharaData( materIds[iChara], out material ) )
				{
					materials.Add( material );
				}
			}
			// Materials whose data lookup fails are left out of the exp, extension and luck
			// predictions.
			sumExp		= appUIUtil.GetCompExp( paramChara.GetAttrType(), materials.ToArray() );
			// エクステンド増分の取得
			appUIUtil.GetCompExtParams( data, materials.ToArray(), out sumHp, out sumAttack, out sumSpeed );

			// 絆クランプ
			sumLuck		= appUIUtil.GetCompLuckClamp( data, materials.ToArray() );
			// Stays true only when this composite brings luck from below luck_max to at least
			// luck_max.
			m_IsBeLuckMax	&= ( sumLuck >= appCommonParam.GetConstInt( appCommonParam.Category.SYSTEM, "luck_max" ) );
			break;

			case CompositeType.EXP: 
			case CompositeType.TAS: 
			// Items give experience and extension but no luck, so m_IsBeLuckMax is forced false
			// for them.
			var materialItems = appHomeParams.Instance.GetCompositeItems();
			sumExp		= appUIUtil.GetCompExp( paramChara.GetAttrType(), materialItems );
			// エクステンド増分の取得
			appUIUtil.GetCompExtParams( data, materialItems, out sumHp, out sumAttack, out sumSpeed );

			// 強化アイテムは絆なし
			m_IsBeLuckMax	= false;
			break;
		}

		// 推定ステータスのチェック
		int hpMax		= Mathf.FloorToInt( paramChara.GetExtLifeMax() * 0.001f );
		int atkMax		= Mathf.FloorToInt( paramChara.GetExtAtkMax()  * 0.001f );
		int spdMax		= Mathf.FloorToInt( paramChara.GetExtSpdMax()  * 0.001f );
		// Needs sumExp > 0 so materials that give no experience never raise the experience
		// warning. Example: 9000 + 2000 against a max of 10000 warns.
		bool isExpOver	= (data.experience + sumExp) > divideExpMax && sumExp > 0;
		bool isHpOver	=  hpMax  < data.realExtHp  + (int)sumHp;
		bool isAttckOver=  atkMax < data.realExtAtk + (int)sumAttack;
		bool isSpeedOver=  spdMax < data.realExtSpd + (int)sumSpeed;
		// Luck over means the clamped prediction exceeds the rarity's total luck max.
		bool IsLuckOver	= sumLuck > luckMax;
		// With no overflow the request goes out with no window.
		if( !isExpOver && !isHpOver && !isAttckOver && !isSpeedOver && !IsLuckOver )
		{
			OnCombine();
			return;
		}

		// 警告ウインドウ
		appCommonWindowView window = new appCommonWindowView( "overConbineAlert", appCommonWindowView.WindowType.DOUBLE, false );
		if( window != null )
		{
			string titleMessage 	= string.Empty;
			string msgMessage		= string.Empty;
			string yesMessage		= string.Empty;
			string noMessage		= string.Empty;

			var wordSet	= appMessageParam.GetMessageSet( appMessageParam.Category.UI, "Unit", "CompositeWarning" );
			if( wordSet != null )
			{
				titleMessage	= wordSet.GetString( "overTitle" );
				msgMessage		= wordSet.GetString( "overMsg" );

				wordSet = appMessageParam.GetMessageSet( appMessageParam.Category.UI, "Unit", "Params" );
				if( wordSet != null )
				{
					string strParams = string.Empty;
					if( isExpOver ) 	strParams += wordSet.GetString( "exp" )		+ "\n";	
					if( isHpOver ) 		strParams += wordSet.GetString( "hp" )		+ "\n";
					if( isAttckOver ) 	strParams += wordSet.GetString( "attack" )	+ "\n";
					if( isSpeedOver ) 	strParams += wordSet.GetString( "speed" )	+ "\n";
					if( IsLuckOver )	strParams += wordSet.GetString( "luck" )	+ "\n";
					msgMessage = msgMessage.Replace( "<param>", strParams );
				}
			}

			var wordSet2 = appLocalMessageParam.GetMessageSet( appLocalMessageParam.Category.COMMON, "System", "base" );
			if( wordSet2 != null )
			{
				yesMessage  = wordSet2.GetString( "yes" );
				noMessage	= wordSet2.GetString( "no" );
			}

			window.SetTitle( titleMessage );
			window.SetMessage( msgMessage );
			window.SetButtonLabel( yesMessage, 0 );
			window.SetButtonLabel( noMessage , 1 );

			// プッシュ
			window.SetOnDoubleLeft( OnCombine );
			// Yes still composites despite the overflow; no only re-enables input.
			window.SetOnDoubleRight( delegate { OnInputEnable(); } );

			viewController.Push( window.GetId(), window );
		}
	}

	//ユニット合成演出開始
	void OnCombine()
	{
		// クリック二重登録ループ対策
		if( NGUILoading.HasInstance() ) return;

		// 素材取得
		List<int> materialsCharIds = new List<int>(); 
		// Collects ids for the direction: unit slots give master paramIds and item slots item ids.
		// The request itself takes its materials from appHomeParams.
		switch( m_Type )
		{
			case CompositeType.UNIT:
			appUICharaDataIcon[] charMaterials = m_UI.Select.CharMaterials;
			if( charMaterials != null && charMaterials.Length <= 0 ) return;
			
			for( int i = 0; i < charMaterials.Length; i++ )
			{
				// Only valid slots are collected, so empty slots are skipped.
				if( charMaterials[i].isValid ) materialsCharIds.Add( charMaterials[i].paramId );
			}
			break;

			case CompositeType.EXP: 
			case CompositeType.TAS: 
			appUIItemIcon[] itemMaterials = m_UI.Select.ItemMaterials;
			if( itemMaterials != null && itemMaterials.Length <= 0 ) return;

			for( int i = 0; i < itemMaterials.Length; i++ )
			{
				if( itemMaterials[i].isValid ) materialsCharIds.Add( itemMaterials[i].GetId() );
			}
			break;
		}

		// 合成不能処理
		if( IsCompositeFailed( appPlayerPrefs.charaDatas.Length, materialsCharIds.Count ) )
		{
			// A unit composite is refused when it would leave fewer than 4 owned units; the window
			// only re-enables input on OK.
			appCommonWindowView inputLockWindow = new appCommonWindowView( "cannotCombine", appCommonWindowView.WindowType.SINGLE, false );
			if( inputLockWindow != null )
			{
				var wordSet	= appMessageParam.GetMessageSet( appMessageParam.Category.UI, "Unit", "Composite" );
				if( wordSet != null )
				{
					inputLockWindow.SetTitle( wordSet.GetString( "cannotTitle" ) );
					inputLockWindow.SetMessage( wordSet.GetString( "cannotMessage" ) );
				}

				string strOk = appLocalMessageParam.GetString( appLocalMessageParam.Category.COMMON, "System", "base", "ok" );
				inputLockWindow.SetButtonLabel( strOk, 0 );

				// プッシュ
				inputLockWindow.SetOnSingle( delegate{ OnInputEnable(); } );
				viewController.Push( inputLockWindow.GetId(), inputLockWindow );
			}

			return;
		}

		// 合成演出素材一覧作成
		m_MaterialsForDir	= new appHomeCompositeDirectionView.MaterialParam[ materialsCharIds.Count ];
		// Each material is tagged CHARA or ITEM by the current tab so the direction can show the
		// right icon type.
		for( int iMate = 0; iMate < materialsCharIds.Count; iMate ++ )
		{
			appHomeCompositeDirectionView.MaterialParam material	= new appHomeCompositeDirectionView.MaterialParam();
			material.id			= materialsCharIds[ iMate ];
			switch( m_Type )
			{
				case CompositeType.UNIT:
				material.type		= appHomeCompositeDirectionView.MaterialParam.Type.CHARA;
				break;

				case CompositeType.EXP: 
				case CompositeType.TAS: 
				material.type		= appHomeCompositeDirectionView.MaterialParam.Type.ITEM;
				break;
			}
			m_MaterialsForDir[iMate] = material;
		}

		// レベル、絆比較用の前レベル保存.
		appNetworkElement.DataChara dataChara;
		// Refreshes the before-values just before sending, so later comparisons use the
		// pre-composite state.
		if( appPlayerPrefs.TryGetCharaData( m_SelectedId, out dataChara ) )
		{
			m_BeforeLevel	= (int)dataChara.level;
			m_BeforeLuck	= dataChara.luck + dataChara.bonus_luck + dataChara.extend_luck;
		}

		// リクエスト作成
		appNetElm_CharCombine request
			= new appNetElm_CharCombine
				(
					new appNetElm_CharCombine.Request()
					{
						user_char_id				= m_SelectedId,
						material_user_char_ids		= appHomeParams.Instance.Materials.ToArray(),
						buildup_items				= appHomeParams.Instance.GetCompositeItems(),
					}
				);
		// Success stores results and starts the result states; error callbacks close the loading
		// indicator and re-enable input.
		if( request != null )
		{
			request.OnSuccess	= OnCombineSuccess;
			request.OnErrBegin	= OnCombineErrorBegin;
			request.OnError		= OnCombineError;
		}
		// The loading indicator created next also stops a second OnCombine while this request is
		// pending.
		appNetwork.instance.RequestAdd( request );

		// ロード
		if( !NGUILoading.HasInstance() ) NGUILoading.Create( "connecting", true );

		// 操作停止
		OnInputDisable();

	}

	// ユニット合成成功
	void OnCombineSuccess( appNetworkElement elm )
	{
		// Player data, owned units and the saved state are updated only when the response parses.
		appNetElm_CharCombine.Response response = elm.GetResponse<appNetElm_CharCombine.Response>();
		if( response != null )
		{
			// Read by StateGaugePlus_Begin and StateDirection_Begin to pick panel, sound and
			// direction.
			m_IsGreatSuccess = response.isGreatSuccess;

			// 送信後プレイヤーデータを更新
			appPlayerPrefs.playerData = response.user;

			// 所持キャラデータを更新
			appPlayerPrefs.SetCharaData( response.user_chars );

			// 保存
			appPlayerPrefs.SavePlayer();

			// 経験値セット
			appNetworkElement.DataChara dataChara;
			// Stores the new total experience that the gauge animates toward.
			if( appPlayerPrefs.TryGetCharaData( m_SelectedId, out dataChara ) )
			{
				m_Exp = dataChara.experience;
			}

			// 状態切り替え
			var isCutDir = appPlayerPrefs.isCutDirection;
			var isLuckEx = !m_IsBeLuckMax;
			// With cut-direction on and luck not reaching max, the close and direction steps are
			// skipped and the gauge starts at once; otherwise the full sequence runs.
			bool isOverAndDir = isCutDir && isLuckEx;
			if( /*演出カットオプション=ON&&絆経験値到達済み=false*/isOverAndDir )
			{
				m_State.RequestState( "gaugePlus" );
			}
			else
			{
				m_State.RequestState( "closeUI" );
			}
		}

		// Selections are cleared even when the response is missing, so the next composite starts
		// empty.
		appHomeParams.Instance.Materials.Clear();
		appHomeParams.Instance.SetCompositeItems( new appNetworkElement.DataSendBuildupItem[]{} );

		// ロードを閉じる
		if( NGUILoading.HasInstance() ) NGUILoading.Destroy();

		// 操作開始
		OnInputEnable();
	}

	// ユニット合成エラー前処理
	void OnCombineErrorBegin()
	{
		// ロードを閉じる
		if( NGUILoading.HasInstance() ) NGUILoading.Destroy();
	}

	// ユニット合成エラー後処理
	void OnCombineError( appNetworkElement elm )
	{
		// 操作開始
		OnInputEnable();
	}

	//--------------------------------------------------------------------------
	//	パブリック メソッド.
	//--------------------------------------------------------------------------

	/// <summary>
	/// アクティブ化に伴う更新処理.
	/// </summary>
	public override void OnActiveEnable()
	{
		// Rebuilds the prediction from the shared selection each time the view becomes active,
		// typically after a material list or window closes.
		base.OnActiveEnable();
		
		// 初期化チェック
		if( m_BtnContainer == null ) return;
		// Exits before loading has built the UI, or when the cost label was not found.
		if( m_UI == null ) return;
		if( m_UI.Chara == null || m_UI.Cost == null || m_UI.Select == null ) return;

		// ユーザーデータ
		m_SelectedId = appHomeParams.Instance.Selected;
		appNetworkElement.DataChara dataChara;
		// Without data for the selected unit nothing is updated.
		if( !appPlayerPrefs.TryGetCharaData( m_SelectedId, out dataChara ) ) return;

		// 属性の取得
		appCommonParam.AttrType type = appCommonParam.AttrType.NONE;
		appCharaParam.Data paramChara = dataChara.param.root as appCharaParam.Data;
		// Attribute defaults to NONE when the master entry is missing and is passed to the
		// experience calculation.
		if( paramChara != null ) type = paramChara.GetAttrType();

		// レベル、絆演出
		bool isChangeSelect = m_State.GetCurrentStateName() == "direction";

		// 推定サイズ
		int materialNum = 0;
		// While in direction the view is reactivated by the direction view closing; the predicted
		// level, luck and extension are then not computed, and the panels keep the unit's actual
		// values.
		long sumExp	= 0;
		int	sumCost	= 0;
		float sumHp = 0;
		float sumAttack = 0;
		float sumSpeed = 0;
		int	beLv		= (int)dataChara.level;
		int	beLuck		= dataChara.luck + dataChara.bonus_luck + dataChara.extend_luck;
		switch( m_Type )
		{
			case CompositeType.UNIT:
			// ロック中のユニットを除外
			List<long> materIds = appHomeParams.Instance.Materials;
			// Locked units are removed and the filtered list is written back into the shared list,
			// so a unit locked elsewhere drops out of the selection.
			materIds = materIds.FindAll( (o)=>{ return !appPlayerPrefs.IsLockUnit( o ); } );
			appHomeParams.Instance.Materials.Clear();
			appHomeParams.Instance.Materials.AddRange( materIds );
			
			List<appNetworkElement.DataChara> materials = new List<appNetworkElement.DataChara>();
			for( int iChara = 0; materIds != null && iChara < materIds.Count; iChara ++ )
			{
				appNetworkElement.DataChara material;
				if( appPlayerPrefs.TryGetCharaData( materIds[iChara], out material ) )
				{
					materials.Add( material );
				}
			}
			m_UI.Select.SetCharMaterial( materIds.ToArray() );
			
			// The count covers every kept id, including any whose data lookup failed.
			materialNum  = materIds.Count;
			sumExp       = appUIUtil.GetCompExp(  type, materials.ToArray() );
			sumCost		 = appUIUtil.GetCompCost( dataChara, materials.ToArray() );

			if( !isChangeSelect )
			{
				// Predicted level after adding the material experience to the unit.
				beLv				= appUIUtil.GetCompLevel( dataChara, sumExp );

				// 絆情報を更新.
				beLuck    = appUIUtil.GetCompLuckClamp( dataChara, materials.ToArray() );	

				// エクステンド情報.
				appUIUtil.GetCompExtParams( dataChara, materials.ToArray(), out sumHp, out sumAttack, out sumSpeed );
			}

			break;

			case CompositeType.EXP: 
			case CompositeType.TAS: 
			appNetworkElement.DataSendBuildupItem[] items = appHomeParams.Instance.GetCompositeItems();
			m_UI.Select.SetItemMaterial( items );
			// Item count is the number of entries in the item list.
			materialNum  = items.Length;
			sumExp       = appUIUtil.GetCompExp(  type, items );
			sumCost		 = appUIUtil.GetCompCost( m_SelectedId, items );

			if( !isChangeSelect )
			{
				beLv			= appUIUtil.GetCompLevel( dataChara, sumExp );

				// エクステンド情報.
				appUIUtil.GetCompExtParams( dataChara, items, out sumHp, out sumAttack, out sumSpeed );
			}
			break;
		}

		// 素材選択有無
		m_UI.SetPossessValue( materialNum, MATERIAL_MAX );

		// 合成金額
		m_UI.Cost.SetValue( sumCost );

		// キャラ情報
		if( paramChara != null )
		{
			// Outside direction the after-level gets extension values including the predicted
			// gains, scaled by 1000 to match extend_*. Example: extend_hp 3000 plus sumHp 1.5
			// gives 4500.
			if( m_State.GetCurrentStateName() != "direction" )
			{
				// エクステンド情報.
				float extHp		= (int)dataChara.extend_hp		+ (sumHp		* 1000.0f);
				float extAtk	= (int)dataChara.extend_attack	+ (sumAttack	* 1000.0f);
				float extSpd	= (int)dataChara.extend_speed	+ (sumSpeed		* 1000.0f);
				m_UI.Chara.SetAfterLevel( paramChara, beLv, paramChara.GetLvMax(), extHp, extAtk, extSpd );
			}
			else
			{
				// エクステンド情報.
				m_UI.Chara.SetAfterLevel( paramChara, beLv, paramChara.GetLvMax(), (int)dataChara.extend_hp, (int)dataChara.extend_attack, (int)dataChara.extend_speed );
			}

			// 絆情報を更新.
			int luckAfter	= beLuck;
			int luckBonus	= 0;
			int luckExtend	= 0;

			// Splits total luck into base, bonus and extension parts. Example: luckMax 100, bonus
			// 20, total 130 gives 100, 20 and 10 before the extension cap; total 80 gives 80, 0,
			// 0.
			appRarityParam.Rarity paramRare = appRarityParam.GetRarityParam( paramChara.GetRarity() );
			if( paramRare != null )
			{
				int luckMax = paramRare.GetLuckMax();
				luckAfter	= beLuck >= luckMax ? luckMax : beLuck;
				luckBonus	= beLuck >= luckMax ? paramRare.GetBonusLuck() : 0;
				luckExtend	= luckBonus > 0 ? beLuck - paramRare.GetLuckMax() - luckBonus : 0;

				// Base luck is kept at least 1 and each part within its rarity limit.
				luckAfter = Mathf.Clamp( luckAfter, 1, paramRare.GetLuckMax() );
				luckBonus = Mathf.Clamp( luckBonus, 0, paramRare.GetBonusLuck() );
				luckExtend= Mathf.Clamp( luckExtend,0, paramRare.GetExtendLuckMax() );
			}

			// Without a rarity entry the whole total is shown as base luck with no bonus or
			// extension.
			m_UI.Chara.SetAfterLuck( luckAfter, luckBonus, luckExtend );
		}

		// エクステンド適用登録.
		appUiHomeCharaInfo info = m_UI.Chara != null ? m_UI.Chara.CharaInfomation : null;
		if( info != null )
		{
			// Registers the predicted gains, then rebuilds the extension display from the current
			// real values.
			info.SetExtAdd( sumHp, sumAttack, sumSpeed );
			info.SetupExt( paramChara, (int)dataChara.level, dataChara.realExtHp, dataChara.realExtAtk, dataChara.realExtSpd );

			// In direction the info panel keeps the recorded level; otherwise it moves to the
			// predicted level and highlights only a rise.
			if( isChangeSelect )
			{
				info.SetLevel( m_BeforeLevel );
			}
			else
			{
				info.ChangeLevel( beLv, m_BeforeLevel < beLv );
			}
		}

		// 合計経験値
		m_UI.SetSumExp( sumExp );

		// 合成ボタン
		if( m_BtnCombine != null )
		{
			// The button needs at least one material and a cost within the player's coin; the
			// "cannot" label shows whenever coin is short, even with no material chosen.
			bool isReady = materialNum > 0;	// いずれかの素材が選択されていること
			bool isEnable = sumCost <= appPlayerPrefs.playerData.coin;
			m_BtnCombine.isEnabled = isReady && isEnable;
			m_UI.SetCannotEnable( !isEnable );
		}

		// 増分があれば、色の更新 
		PlayTween( m_OpenClose.TweenList.GetGroup( TWEEN_CHANGE_LEVEL ), m_BeforeLevel < beLv );
		// Level and luck highlight tweens play only when the prediction exceeds the recorded
		// before-values; otherwise they are reset.
		PlayTween( m_OpenClose.TweenList.GetGroup( TWEEN_CHANGE_LUCK  ), m_BeforeLuck < beLuck );
	}

	/// <summary>
	/// Item composites always pass. Example for units: owning 12 with 9 materials leaves 3 and
	/// fails; with 8 materials 4 remain and it passes.
	/// </summary>
	bool IsCompositeFailed( int haveNum, int matNum )
	{
		// 経験値の場合は常にOK
		if( m_Type != CompositeType.UNIT ) return false;

		// ユニット強化で、素体なしも失敗
		return haveNum - matNum < 4;
	}

	/// <summary>
	/// Tween group ids inside m_OpenClose.TweenList: 30 for the change-select animation, 50 and 51
	/// for the level and luck highlights.
	/// </summary>
	const int TWEEN_CHANGE_SELECT	= 30;
	const int TWEEN_CHANGE_LEVEL	= 50;
	const int TWEEN_CHANGE_LUCK		= 51;

	// UIの組み合わせ
	private class UICompositeView
	{
		/// <summary>
		/// The base unit panel, slots, result panel and labels are separate helpers; any may stay
		/// null if its object is not found under the root.
		/// </summary>
		private CharaInfo		m_Chara;

		private SelectMaterial	m_Select;
		private CompositeResult	m_Result;

		private UILabel		 	m_Possess;

		private appUICommonClass.CommonLabel 	m_Cost;

		private GameObject m_Cannot;

		private UILabel 		m_SumExp;
		
		public UICompositeView()
		{
		}

		public CharaInfo Chara
		{
			get { return m_Chara; }
		}

		public SelectMaterial Select
		{
			get { return m_Select; }
		}

		public CompositeResult Result
		{
			get{ return m_Result; }
		}

		public appUICommonClass.CommonLabel Cost
		{
			get{ return m_Cost; }
		}

		/// <summary>
		/// CharaInfo is always created; the others exist only when their named child object is
		/// found.
		/// </summary>
		public void Initialize( GameObject root )
		{
			GameObject obj = null;

			m_Chara = new CharaInfo();
			m_Chara.Initialize( root );

			obj = NGUIUtil.FindChildAll( root, "Material", true );
			if( obj != null )
			{
				m_Select = new SelectMaterial();
				m_Select.Initialize( obj );
			}

			obj = NGUIUtil.FindChildAll( root, "Result", true );
			if( obj != null )
			{
				m_Result = new CompositeResult();
				m_Result.Initialize( obj );
			}

			m_Possess  = NGUIUtil.FindChildComponentAll<UILabel>( root, "SelectLabel", true );

			// m_Cost is created only when both CostLabel and CostTitleLabel exist; otherwise Cost
			// stays null and OnActiveEnable exits early.
			obj = NGUIUtil.FindChildAll( root, "CostLabel", true );
			if( obj != null )
			{
				// 合成金額
				GameObject costTitle = NGUIUtil.FindChildAll( obj, "CostTitleLabel", true );
				if( costTitle != null )
				{
					m_Cost = new appUICommonClass.CommonLabel();
					m_Cost.Initialize( obj, "CostNumberLabel" );
				}
			}

			// The "cannot" label and total experience start hidden and zero.
			m_Cannot	= NGUIUtil.FindChildAll( root, "CannotLabel", true );
			SetCannotEnable( false );

			m_SumExp	= NGUIUtil.FindChildComponentAll<UILabel>( root, "SumExpValue", true );
			SetSumExp( 0 );
		}

		/// <summary>
		/// Only the base panel and the slots need per-frame updates.
		/// </summary>
		public void Update()
		{
			if( m_Chara != null ) m_Chara.Update();
			if( m_Select != null ) m_Select.Update();
		}

		/// <summary>
		/// A missing helper counts as ready; a present one must report its icons set up.
		/// </summary>
		public bool IsIconSetuped()
		{
			if( m_Chara != null && !m_Chara.IsIconSetuped() ) return false;
			if( m_Select != null && !m_Select.IsIconSetuped() ) return false;

			return true;
		}

		/// <summary>
		/// Releases the base panel and the slots and drops them; later calls through Chara or
		/// Select would see null.
		/// </summary>
		public void Release()
		{
			if( m_Chara != null )
			{
				m_Chara.Release();
				m_Chara = null;
			}

			if( m_Select != null )
			{
				m_Select.Release();
				m_Select = null;
			}
		}

		/// <summary>
		/// Selection mode: slots visible, result hidden.
		/// </summary>
		public void SelectMaterial()
		{
			if( m_Select != null ) m_Select.SetActive( true );
			if( m_Result != null ) m_Result.Disactivate();
		}

		public void SetSelectActivate( bool isActive )
		{
			if( m_Select != null ) m_Select.SetActive( isActive );
		}

		// 合成結果の表示
		public void ActivateCompositeResult( bool isGreatSuccess )
		{
			// Slots are hidden while the result panel shows.
			if( m_Select != null ) m_Select.SetActive( false );
			if( m_Result != null ) m_Result.Activate( isGreatSuccess );
		}

		public void SetCannotEnable( bool isEnable)
		{
			if( m_Cannot != null ) m_Cannot.SetActive( isEnable );
		}

		/// <summary>
		/// Skipped when the SumExpValue label is missing.
		/// </summary>
		public void SetSumExp( long value )
		{
			if( m_SumExp != null ) NGUIUtil.SetNumToText( m_SumExp, value );
		}

		/// <summary>
		/// Writes "value/max", for example "3/10".
		/// </summary>
		public void SetPossessValue( int value, int max )
		{
			if( m_Possess != null ) m_Possess.text = value.ToString() + "/" + max.ToString();
		}

		public bool IsIconsSetuped()
		{
			bool returnValue = true;
			return m_Chara.IsIconSetuped() && m_Select.IsIconsSetuped() == returnValue;
		}

		public bool IsActiveResult()
		{
			// With no result panel this is false, so StateGaugePlus_Begin would set up the result
			// display on every entry.
			if( m_Result != null ) return m_Result.IsActive;
			return false;
		}
	}

	// 素体ステータス表示
	private class CharaInfo
	{
		/// <summary>
		/// Helpers for the base unit: icon, info panel, experience gauge, before and after level
		/// labels with max markers, and before and after luck icons.
		/// </summary>
		private GameObject					root;
		private appUICharaDataIcon			dataIcon;
		private appUiHomeCharaInfo			info;

		private appUIDoubleGauge			exp;
		private UILabel						beforeLv;
		private GameObject					beforeLvMax;
		private GameObject					beforeLvMaxWithTas;

		private UILabel						afterLv;
		private GameObject					afterLvMax;
		private GameObject					afterLvMaxWithTas;

		private appUILuckIcon				beforeLuckIcon;
		private appUILuckIcon				afterLuckIcon;

		public CharaInfo()
		{
		}
		
		public appUICharaDataIcon CharaIcon
		{
			get{ return dataIcon; }
		}
		
		public appUiHomeCharaInfo CharaInfomation
		{
			get{ return info; }
		}
		
		public appUIDoubleGauge ExpGauge
		{
			get{ return exp; }
		}


		/// <summary>
		/// Fields stay null when their named objects are missing; setters below check for that.
		/// </summary>
		public void Initialize( GameObject in_root )
		{
			// ルート
			root = in_root;

			// アイコン
			GameObject iconBase	= null;

			// 表示要素
			iconBase = NGUIUtil.FindChildAll( root, "CharaButton", true );
			if( iconBase != null )
			{
				// The base icon uses an empty final icon object name, where the material slots use
				// "BGOff".
				dataIcon = new appUICharaDataIcon( iconBase, appUICharaDataIcon.IconType.LIST );

				// アイコン
				appUICharaIcon icon = dataIcon.charaIcon;
				if( icon != null )
				{
					icon.SetIconObjects( "Chara", "BG", "Attribute", "Weapon", "LightBG", "Frame", "FrameRainbow", string.Empty );
				}

				// 文字
				dataIcon.SetLevelLabel( "LvLabel" );
				dataIcon.SetLvMaxObject( "Max" );
				dataIcon.SetLvMaxWithTas( "MaxRainbow" );
			}

			// 情報
			info		= new appUiHomeCharaInfo( root );

			// 経験値ゲージ
			GameObject gage = NGUIUtil.FindChildAll( root, "GauseLevel", true );
			if( gage != null )
			{
				// The gauge component is added at runtime with rate-based lerping; the label shows
				// only the current value.
				exp = gage.AddComponent<appUIDoubleGauge>();
				if( exp != null )
				{
					exp.SetLerpType( appUIDoubleGauge.LERP_TYPE.RATE );
					exp.SetFrontSprite( "GauseLevelSpr" );
					exp.End();

					// 現在値のみ
					UILabel labelExp = NGUIUtil.FindChildComponentAll<UILabel>( root, "LevellNumberLabel", true );
					if( labelExp != null )
					{
						exp.SetLabel( labelExp, appUIDoubleGauge.LABEL_TYPE.NOW_ONLY_INVERSE );
					}
				}
			}

			// レベル
			gage = NGUIUtil.FindChildAll( root, "Lv", true );
			if( gage != null )
			{
				// Before and After each have a level label, a plain max marker and a rainbow max
				// marker.
				GameObject lvBefore = NGUIUtil.FindChildAll( gage, "Before", true );
				if( lvBefore != null )
				{
					beforeLv				= NGUIUtil.FindChildComponentAll<UILabel>( lvBefore, "Label", true );
					beforeLvMax				= NGUIUtil.FindChildAll( lvBefore, "Max", true );
					beforeLvMaxWithTas		= NGUIUtil.FindChildAll( lvBefore, "MaxRainbow", true );
				}

				GameObject lvAfter = NGUIUtil.FindChildAll( gage, "After", true );
				if( lvAfter != null )
				{
					afterLv					= NGUIUtil.FindChildComponentAll<UILabel>( lvAfter, "Label", true );
					afterLvMax				= NGUIUtil.FindChildAll( lvAfter, "Max", true );
					afterLvMaxWithTas		= NGUIUtil.FindChildAll( lvAfter, "MaxRainbow", true );
				}
			}

			// 絆
			gage = NGUIUtil.FindChildAll( root, "LuckRoot", true );
			if( gage != null )
			{
				// Both luck icons are set up with the same child object names.
				beforeLuckIcon = new appUILuckIcon( NGUIUtil.FindChildAll( gage, "Before", true ), true );
				if( beforeLuckIcon != null )
				{
					beforeLuckIcon.SetBack( "LuckSpr" );
					beforeLuckIcon.SetBackMax( "LuckMaxSpr" );
					beforeLuckIcon.SetLuckLabel( "LuckLabel" );
					beforeLuckIcon.SetLuckMax( "LuckMax" );
					beforeLuckIcon.SetBonusLuckLabel( "BonusLuck" );
					beforeLuckIcon.SetExtLuckLabel( "ExtLuck" );
				}

				afterLuckIcon = new appUILuckIcon( NGUIUtil.FindChildAll( gage, "After", true ), true );
				if( afterLuckIcon != null )
				{
					afterLuckIcon.SetBack( "LuckSpr" );
					afterLuckIcon.SetBackMax( "LuckMaxSpr" );
					afterLuckIcon.SetLuckLabel( "LuckLabel" );
					afterLuckIcon.SetLuckMax( "LuckMax" );
					afterLuckIcon.SetBonusLuckLabel( "BonusLuck" );
					afterLuckIcon.SetExtLuckLabel( "ExtLuck" );
				}
			}
		}

		public void Update()
		{
			if(  dataIcon != null ) dataIcon.Update();
			if( info != null ) info.Update();
		}

		public void Release()
		{
			if(  dataIcon != null )
			{
				dataIcon.Release();
				dataIcon = null;
			}

			if( info != null )
			{
				info.Release();
				info = null;
			}
		}

		/// <summary>
		/// Both setters assume the gauge was found; exp is null when "GauseLevel" is missing.
		/// </summary>
		public void SetMinMax( int min, int max )
		{
			exp.SetMaxMinValue( min, max );
		}

		public void SetExpValue( int value )
		{
			exp.SetValue( value );
		}

		/// <summary>
		/// Below max the number is shown. At max the rainbow marker shows when all three extension
		/// values reach caps of at least 1, and the plain marker otherwise. Null data shows the
		/// plain marker at max.
		/// </summary>
		public void SetBeforeLevel( appCharaParam.Data data, int lv, int lvMax, float extHp, float extAtk, float extSpd )
		{
			// エクステンドMAXチェック
			bool overAttribute = true;
			bool isExtendMax = true;
			if( data != null )
			{
				var extLifeMax	= data.GetExtLifeMax();
				var extAtkMax	= data.GetExtAtkMax();
				var extSpdMax	= data.GetExtSpdMax();
				// A cap below 1 makes that stat never count as maxed, so the rainbow marker is
				// never shown for such a unit.
				isExtendMax &= extHp >= extLifeMax && extLifeMax >= 1.0f;
				isExtendMax &= extAtk >= extAtkMax && extAtkMax >= 1.0f;
				isExtendMax &= extSpd >= extSpdMax && extSpdMax >= 1.0f;
			}
			else
			{
				isExtendMax = false;
			}

			// レベル表示
			if( beforeLv != null ) 
			{
				// The number label is hidden at max so that only one marker is visible.
				beforeLv.gameObject.SetActive( lv < lvMax );
				beforeLv.text = lv.ToString();
			}
			if( beforeLvMax != null ) beforeLvMax.SetActive( lv >= lvMax && !isExtendMax );
			if( beforeLvMaxWithTas != null ) beforeLvMaxWithTas.SetActive( lv >= lvMax && isExtendMax == overAttribute);
		}

		/// <summary>
		/// Same rule as SetBeforeLevel, applied to the after-composite labels.
		/// </summary>
		public void SetAfterLevel( appCharaParam.Data data, int lv, int lvMax, float extHp, float extAtk, float extSpd )
		{
			// エクステンドMAXチェック
			bool overAttribute = true;
			bool isExtendMax = true;
			if( data != null )
			{
				var extLifeMax	= data.GetExtLifeMax();
				var extAtkMax	= data.GetExtAtkMax();
				var extSpdMax	= data.GetExtSpdMax();
				isExtendMax &= extHp >= extLifeMax && extLifeMax >= 1.0f;
				isExtendMax &= extAtk >= extAtkMax && extAtkMax >= 1.0f;
				isExtendMax &= extSpd >= extSpdMax && extSpdMax >= 1.0f;
			}
			else
			{
				isExtendMax = false;
			}

			// レベル表示
			if( afterLv != null ) 
			{
				afterLv.gameObject.SetActive( lv < lvMax );
				afterLv.text = lv.ToString();
			}
			if( afterLvMax != null ) afterLvMax.SetActive( lv >= lvMax && !isExtendMax );
			if( afterLvMaxWithTas != null ) afterLvMaxWithTas.SetActive( lv >= lvMax && isExtendMax == overAttribute );
		}

		/// <summary>
		/// Hands luck, bonus and extension luck to the luck icon as given; clamping is done by the
		/// callers.
		/// </summary>
		public void SetBeforeLuck( int luck, int bonus, int ext )
		{
			if( beforeLuckIcon != null ) beforeLuckIcon.SetLuckValue( luck, bonus, ext );
		}

		public void SetAfterLuck( int luck, int bonus, int ext )
		{
			if( afterLuckIcon != null ) afterLuckIcon.SetLuckValue( luck, bonus, ext );
		}

		/// <summary>
		/// Reports the base icon's setup state; dataIcon must exist.
		/// </summary>
		public bool IsIconSetuped()
		{
			return dataIcon.isIconSetuped;
		}
	}

	// 素材選択状態
	private class SelectMaterial
	{
		/// <summary>
		/// Holds the unit and item slot icons, the three tab buttons and their backgrounds, and
		/// which material type is shown.
		/// </summary>
		private GameObject					root;
		private GameObject					charMatRoot;
		private GameObject					itemMatRoot;
		private appUICharaDataIcon[]		dataIcons	= new appUICharaDataIcon[0];
		private appUIItemIcon[]				itemIcons	= new appUIItemIcon[0];

		private UISwitchButton				btnUnit;
		private UISwitchButton				btnExp;
		private UISwitchButton				btnTas;
		
		private GameObject					bgUnit;
		private GameObject					bgExp;
		private GameObject					bgTas;
		
		/// <summary>
		/// Starts at MAX so no tab matches until one of the Type methods runs.
		/// </summary>
		private CompositeType				type = CompositeType.MAX;

		public SelectMaterial()
		{
		}

		public appUICharaDataIcon[] CharMaterials
		{
			get{ return dataIcons; }
		}

		public appUIItemIcon[] ItemMaterials
		{
			get{ return itemIcons; }
		}

		public CompositeType Type
		{
			get{ return type; }
		}

		/// <summary>
		/// Searches below the Material object using the same numbered names as BindEvents, so slot
		/// order matches the button indices.
		/// </summary>
		public void Initialize( GameObject in_root )
		{
			// ルート
			root			= in_root;
			charMatRoot		= NGUIUtil.FindChildAll( root, "CharaMaterial", true );
			itemMatRoot		= NGUIUtil.FindChildAll( root, "ItemMaterial", true );

			// 素材ユニット
			List<appUICharaDataIcon> matCharaList = new List<appUICharaDataIcon>();
			int iCharSerch	= 1;
			GameObject charobj	= NGUIUtil.FindChildAll( root, "CharaButton" + iCharSerch.ToString("00"), true );
			while( charobj != null )
			{
				appUICharaDataIcon dataIcon = new appUICharaDataIcon( charobj, appUICharaDataIcon.IconType.LIST );
				if( dataIcon != null )
				{
					// アイコン
					appUICharaIcon icon = dataIcon.charaIcon;
					if( icon != null )
					{
						// Material slots use "BGOff" as the last icon object, unlike the base
						// icon.
						icon.SetIconObjects( "Chara", "BG", "Attribute", "Weapon", "LightBG", "Frame", "FrameRainbow", "BGOff" );
					}

					// 文字
					dataIcon.SetLevelLabel( "LvLabel" );
					dataIcon.SetLvMaxObject( "Max" );
					dataIcon.SetLvMaxWithTas( "MaxRainbow" );

					// 登録
					matCharaList.Add( dataIcon );
				}

				iCharSerch ++;
				charobj = NGUIUtil.FindChildAll( root, "CharaButton" + iCharSerch.ToString("00"), true );
			}

			// 配列化
			dataIcons	= matCharaList.ToArray();

			
			
			
			// 素材アイテム
			List<appUIItemIcon> itemList = new List<appUIItemIcon>();
			int iItemSearch	= 1;
			GameObject itemobj	= NGUIUtil.FindChildAll( root, "ItemButton" + iItemSearch.ToString("00"), true );
			while( itemobj != null )
			{
				// Item icons show a count prefixed with "x " and an empty sprite when unset.
				appUIItemIcon icon = new appUIItemIcon( itemobj );
				if( icon != null )
				{
					icon.SetMainSprite( "Item" );
					icon.SetNumLabel( "Num" );
					icon.SetEmptySprite( "BGOff" );
					icon.SetNumPrefix( "x " );

					// 登録
					itemList.Add( icon );
				}

				iItemSearch ++;
				itemobj = NGUIUtil.FindChildAll( root, "ItemButton" + iItemSearch.ToString("00"), true );
			}

			// 配列化
			itemIcons	= itemList.ToArray();
			
			
			// Each tab toggles its "OnBG" and "OffBG" children and its current-tab tween.
			btnUnit	= new UISwitchButton( NGUIUtil.FindChildAll( root, "Btn_UnitMaterial", true ), "OnBG", "OffBG" );
			btnExp  = new UISwitchButton( NGUIUtil.FindChildAll( root, "Btn_ExpMaterial", true ), "OnBG", "OffBG" );
			btnTas  = new UISwitchButton( NGUIUtil.FindChildAll( root, "Btn_TasMaterial", true ), "OnBG", "OffBG" );
			bgUnit	= NGUIUtil.FindChildAll( root, "BGBottom_UnitMaterial", true );
			bgExp	= NGUIUtil.FindChildAll( root, "BGBottom_ExpMaterial", true );
			bgTas	= NGUIUtil.FindChildAll( root, "BGBottom_TasMaterial", true );
		}
		
		/// <summary>
		/// Only unit icons are advanced each frame; item icons need no update here.
		/// </summary>
		public void Update()
		{
			if( dataIcons != null && dataIcons.Length > 0 )
			{
				foreach( appUICharaDataIcon dataIcon in dataIcons ) dataIcon.Update();
			}
		}

		/// <summary>
		/// With no unit slots this reports ready.
		/// </summary>
		public bool IsIconSetuped()
		{
			if( dataIcons != null && dataIcons.Length > 0 )
			{
				foreach( appUICharaDataIcon dataIcon in dataIcons )
				{
					if( !dataIcon.isIconSetuped ) return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Only unit icons are released; the array is set to null afterwards.
		/// </summary>
		public void Release()
		{
			for( int i=0; dataIcons != null && i<dataIcons.Length; i++ )
			{
				if( dataIcons[i] != null ) dataIcons[i].Release();
			}
			dataIcons	= null;
		}

		/// <summary>
		/// Hides or shows the whole material area, tabs included.
		/// </summary>
		public void SetActive( bool isActive )
		{
			root.SetActive( isActive );
		}
		
		/// <summary>
		/// Fills slots from index 0 and empties the rest; ids beyond the slot count are not shown.
		/// Example: 10 slots and 3 ids fill slots 0 to 2 and empty 3 to 9.
		/// </summary>
		public void SetCharMaterial( long[] maters )
		{
			for( int i=0; i<dataIcons.Length; i++ )
			{
				if( i<maters.Length )
				{
					dataIcons[i].SetCharaDataId( maters[i] );
					dataIcons[i].ChangeDispType( appUICharaDataIcon.DispType.LEVEL );;
				}
				else
				{
					dataIcons[i].SetEmpty();
				}
			}
		}

		/// <summary>
		/// Same filling rule for item slots, using item id and count.
		/// </summary>
		public void SetItemMaterial( appNetworkElement.DataSendBuildupItem[] items )
		{
			for( int i=0; i<itemIcons.Length; i++ )
			{
				if( i<items.Length )
				{
					itemIcons[i].SetId  ( items[i].item_id );
					itemIcons[i].SetNum ( items[i].cnt     );
				}
				else
				{
					itemIcons[i].SetEmpty();
				}
			}
		}
		
		/// <summary>
		/// Each Type method turns one tab on and the others off, records the type and switches the
		/// visible slot area and background.
		/// </summary>
		public void TypeUnit()
		{
			if( btnUnit != null ) btnUnit.On();
			if( btnExp  != null ) btnExp.Off();
			if( btnTas  != null ) btnTas.Off();
			

			type = CompositeType.UNIT;
			SwitchMatRoot( CompositeType.UNIT );
		}

		public void TypeExp()
		{
			if( btnUnit != null ) btnUnit.Off();
			if( btnExp  != null ) btnExp.On();
			if( btnTas  != null ) btnTas.Off();
			

			type = CompositeType.EXP;
			SwitchMatRoot( CompositeType.EXP );
			
		}

		public void TypeTas()
		{
			if( btnUnit != null ) btnUnit.Off();
			if( btnExp  != null ) btnExp.Off();
			if( btnTas  != null ) btnTas.On();
			

			type = CompositeType.TAS;
			SwitchMatRoot( CompositeType.TAS );
		}

		/// <summary>
		/// Unit slots show only for UNIT; item slots show for both EXP and TAS.
		/// </summary>
		public void SwitchMatRoot( CompositeType type )
		{
			if( charMatRoot != null ) charMatRoot.SetActive( type == CompositeType.UNIT );
			if( itemMatRoot != null ) itemMatRoot.SetActive( type == CompositeType.EXP || type == CompositeType.TAS );
			   
			if( bgUnit != null ) bgUnit.SetActive( type == CompositeType.UNIT );
			if( bgExp  != null ) bgExp .SetActive( type == CompositeType.EXP );
			if( bgTas  != null ) bgTas .SetActive( type == CompositeType.TAS );
		}

		/// <summary>
		/// Empties every slot without changing the shared selection in appHomeParams.
		/// </summary>
		public void Clear()
		{
			// ユニット
			for( int i=0; dataIcons != null && i<dataIcons.Length; i++ )
			{
				if( dataIcons[i] != null ) dataIcons[i].SetEmpty();
			}

			// アイテム
			for( int i=0; itemIcons != null && i<itemIcons.Length; i++ )
			{
				if( itemIcons[i] != null ) itemIcons[i].SetEmpty();
			}
		}

		/// <summary>
		/// OnShowStatus treats a returned 0 as nothing to show.
		/// </summary>
		public long GetId( int index )
		{
			return dataIcons[ index ].dataId;
		}

		/// <summary>
		/// Counts valid unit slots; OnComposite sizes its window's unit list by it.
		/// </summary>
		public int GetActiveNum()
		{
			int num = 0;
			for( int i = 0; i < dataIcons.Length; i++ )
			{
				if( dataIcons[i] != null && dataIcons[i].isValid ) num ++;
			}
			return num;
		}

		public bool IsIconsSetuped()
		{
			for( int i = 0; i < dataIcons.Length; i ++ )
			{
				if( dataIcons[i].charaIcon.IsEmpty ) continue;
				if( !dataIcons[i].isIconSetuped ) return false;
			}

			return true;
		}
	}

	// 合成結果状態
	private class CompositeResult
	{
		/// <summary>
		/// Result panel with success and great-success variants; tween group 20 plays on
		/// activation.
		/// </summary>
		private const int TWEEN_GROUP = 20;
		private GameObject		root;
		private GameObject		success;
		private GameObject		greatSuccess;
		private NGUITweenList	tweens;

		public CompositeResult()
		{
		}

		public bool IsActive
		{
			// False when the panel was not found.
			get { return (root != null) ? root.activeSelf : false; }
		}

		public void Initialize( GameObject obj )
		{
			root 			= obj;
			success			= NGUIUtil.FindChildAll( obj, "Success",		true );
			greatSuccess	= NGUIUtil.FindChildAll( obj, "GreatSuccess",	true );
			tweens			= new NGUITweenList();
			tweens.Initialize( obj, true );
		}

		/// <summary>
		/// Exactly one of the success or great-success objects is shown.
		/// </summary>
		public void Activate( bool isGreatSuccess )
		{
			if( root != null ) root.SetActive( true );
			if( success != null ) success.SetActive( false == isGreatSuccess );
			if( greatSuccess != null ) greatSuccess.SetActive( false != isGreatSuccess );

			// アニメーション再生
			if( tweens != null )
			{
				// Effects are created only when a tween list exists, so the flash and confetti
				// depend on it.
				NGUITweenList.Group group = tweens.GetGroup( TWEEN_GROUP );
				if( group != null ) group.Play( true );

				// 大成功演出
				if( isGreatSuccess )
				{
					// 大吹雪のエフェクト
					appUiEffectFactory.Create( "UI_paperstorm_1time", root.transform.position );
				}

				// 閃光
				appUiEffectFactory.Create( "UI_compound_flash", root.transform.position );
			}
		}

		/// <summary>
		/// Hides the result panel; root must have been set by Initialize.
		/// </summary>
		public void Disactivate()
		{
			root.SetActive( false );
		}
	}

	//------------------------------------------------------------------
	//	切り替えボタン.
	//------------------------------------------------------------------
	private class UISwitchButton
	{
		// カレントTweenグループ
		private const int TWEEN_CURRENT_TAB = 40;

		/// <summary>
		/// A tab button: on and off objects plus the tweens of group 40 that play while the tab is
		/// current.
		/// </summary>
		private GameObject m_On;
		private GameObject m_Off;
		private UITweener[] m_CurrentAnim;


		public UISwitchButton( GameObject root, string on, string off )
		{
			if( root != null )
			{
				m_On  = NGUIUtil.FindChildAll( root, on, true );
				m_Off = NGUIUtil.FindChildAll( root, off, true );
				

				// Collects tweens in group 40, resets them to the start and disables them so the
				// current-tab animation stays idle until On.
				UITweener[] grp = root.GetComponentsInChildren<UITweener>( true );
				if( grp != null )
				{
					// グループごとに分ける
					grp = System.Array.FindAll( grp, (o) => { return o.tweenGroup == TWEEN_CURRENT_TAB; } );


					foreach( UITweener tweener in grp )
					{
						tweener.ResetToBeginning();
						tweener.Sample( 0, false );
						tweener.enabled = false;
					}

				}
				m_CurrentAnim = grp;
			}
		}

		/// <summary>
		/// On表示.
		/// </summary>
		public void On() 
		{
			// Shows the on state and plays the current-tab tweens forward.
			if( m_On  != null ) m_On.SetActive( true );
			if( m_Off != null ) m_Off.SetActive( false );
			OnCurrent();
		}

		/// <summary>
		/// Off表示.
		/// </summary>
		public void Off() 
		{
			if( m_On  != null ) m_On.SetActive( false );
			if( m_Off != null ) m_Off.SetActive( true );
			OffCurrent();
		}

		/// <summary>
		/// Plays forward; nothing happens when no tweens were collected.
		/// </summary>
		private void OnCurrent()
		{
			if( m_CurrentAnim != null )
			{
				foreach( UITweener tween in m_CurrentAnim )
				{
					tween.PlayForward();
				}
			}
		}


		/// <summary>
		/// Resets and disables the tweens so the next On plays from the beginning.
		/// </summary>
		private void OffCurrent()
		{
			if( m_CurrentAnim != null )
			{
				foreach( UITweener tween in m_CurrentAnim )
				{
					tween.ResetToBeginning();
					tween.Sample( 0, false );
					tween.enabled = false;
				}
			}
		}

	}

	/// <summary>
	/// Plays the group or resets every tween in it to its first frame and disables it; a missing or
	/// empty group is ignored.
	/// </summary>
	private void PlayTween( NGUITweenList.Group grp, bool isPlay )
	{
		if( grp == null || grp.tweens.Length <= 0 ) return;

		if( isPlay )
		{
			grp.Play( true );
		}
		else
		{
			foreach( UITweener tween in grp.tweens )
			{
				tween.ResetToBeginning();
				tween.Sample( 0, false );
				tween.enabled = false;
			}
		}
	}
}

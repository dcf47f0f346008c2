/*
 * Plays the evolution or mutation sequence. It hides the home background, menu and other home
 * characters, then loads the panel prefab and the base model. Material icons gather onto the base
 * model, a flash hides the swap to the evolved model, and a result banner stays up until a touch.
 * Initialize adds extra states to the base ones, chained as load → baseCharaLoad → idle, then open
 * → main → flashIn → evolvedCharaLoad → flashOut → wait. SetMaterials must be called before
 * StateLoad_End, which binds the material nodes. Release and StateClose_Begin restore what loading
 * hid.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 進化演出
/// </summary>
public class appHomeEvolveDirectionView : sysViewBase
{
	//=========================================================================
	// Enum
	//=========================================================================
	public enum Type
	{
		/// <summary>
		/// The type only chooses which child of "Result" SetupObject shows.
		/// </summary>
		EVOLUTION,
		MUTATE,
	}

	/// <summary>
	/// Describes one material icon: id is a character-parameter id for CHARA or an item id for
	/// ITEM. Inside this class, the nested Type hides the view's outer Type.
	/// </summary>
	public class MaterialParam
	{
		public int               id;
		public Type              type;

		public enum Type
		{
			CHARA,
			ITEM,
		}
	}

	//=========================================================================
	// Constant Members
	//=========================================================================
	private const int TWEEN_GATHER      = 10;
	private const int TWEEN_RESULT      = 20;
	private const int TWEEN_FLASH_OPEN  = 30;
	private const int TWEEN_FLASH_CLOSE = 31;

	private readonly string PREFAB_PATH = "Prefabs/UI/Unit/Panel_EvolveDirection.prefab";
	/// <summary>
	/// Name of the value-list field on the home character manager that holds the GameObject both
	/// models are parented to.
	/// </summary>
	private readonly string MODEL_PIVOT = "EVOLVE_ROOT";

	//=========================================================================
	// Member Variables
	//=========================================================================
	private appUIButtonContainer m_BtnContainer;
	private appUiOpenCloseController m_OpenClose;
	private int m_BaseId;
	private int m_EvolvedId;
	private appHomeChara m_BaseChara;
	private appHomeChara m_EvolvedChara;
	private Type m_Type;
	private GameObject m_Result;
	/// <summary>
	/// Both arrays start empty, so the loops and the Length checks work before setup or when
	/// SetMaterials is never called.
	/// </summary>
	private UIItem[] m_Items = new UIItem[0];
	private MaterialParam[] m_Materials = new MaterialParam[0];
	/// <summary>
	/// Invoked right after the view pops on a touch in the wait state.
	/// </summary>
	private System.Action m_OnEnd;

	//=========================================================================
	// Methods
	//=========================================================================
	/// <summary>
	/// コンストラクタ
	/// </summary>
	public appHomeEvolveDirectionView( string id, int baseId, int evolvedId, Type type ) : base( id )
	{
		m_BaseId = baseId;
		m_EvolvedId = evolvedId;
		m_Type = type;
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	public override void Initialize( sysViewController controller )
	{
		base.Initialize( controller );
		// These names must match the strings passed to RequestState in the state methods.
		m_State.AddState( "baseCharaLoad", StateBaseCharaLoad_Begin, StateBaseCharaLoad_Main );	// Base体ロード
		m_State.AddState( "evolvedCharaLoad", StateEvolvedCharaLoad_Begin, StateEvolvedCharaLoad_Main );	// Evolved体ロード
		m_State.AddState( "flashIn", StateFlashIn_Begin, StateFlashIn_Main );	// フラッシュイン
		m_State.AddState( "flashOut", StateFlashOut_Begin, StateFlashOut_Main );	// フラッシュアウト
		m_State.AddState( "wait", StateWait_Begin, StateWait_Main );

		//Wordだけ追加でリソース読み込み
		string fileNameLang = "_ja";
		// The atlas is loaded here and unloaded in Release under the same name.
		appUIAtlasContainer.instance.AtlasLoad("atlas_word" + fileNameLang);
	}

	/// <summary>
	/// ボタンのセットアップ.
	/// </summary>
	private void SetupButton()
	{
		CompornentSetup( m_BtnContainer.RootObject );
		BindEvents();
	}
	
	/// <summary>
	/// パラメータのセットアップ
	/// </summary>
	private void CompornentSetup( GameObject root )
	{
		List<UIItem> items = new List<UIItem>();

		// Nodes are searched as Node01, Node02 and so on until a number is missing. The "00"
		// format pads with zeros, so a gap, such as a missing Node03, ends the search at Node02.
		int num = 1;
		GameObject item = NGUIUtil.FindChildAll( root, "Node" + num.ToString( "00" ), true );
		while( item != null )
		{
			items.Add( new UIItem( item ) );
			item = NGUIUtil.FindChildAll( root, "Node" + (++num).ToString( "00" ), true );
		}
		m_Items = items.ToArray();

		for( int i = 0; m_Items != null && i < m_Items.Length; ++i )
		{
			// Node i gets material i. Nodes past the material count are deactivated, and materials
			// past the node count are ignored. For example, 5 nodes and 3 materials leave Node04
			// and Node05 hidden.
			if( i < m_Materials.Length )
			{
				switch( m_Materials[i].type )
				{
				case MaterialParam.Type.CHARA :
					m_Items[i].SetCharaId( m_Materials[i].id );
					break;
				case MaterialParam.Type.ITEM :
					m_Items[i].SetItemId( m_Materials[i].id );
					break;
				}
			}
			else
			{
				m_Items[i].Deactivate();
			}
		}
	}

	/// <summary>
	/// イベントの紐づけ
	/// </summary>
	private void BindEvents()
	{
	}

	/// <summary>
	/// オブジェクトのセットアップ
	/// </summary>
	private void SetupObject()
	{
		
		var result = NGUIUtil.FindChildAll( m_BtnContainer.RootObject, "Result", true );

		if( result != null )
		{
			var child = NGUIUtil.FindChildAll( result, "Evolution", true );
			if( child != null )
			{
				// Only the child matching m_Type is shown. The Result root itself stays hidden
				// until StateWait_Begin.
				child.SetActive( m_Type == Type.EVOLUTION );
			}
			child = NGUIUtil.FindChildAll( result, "Mutate", true );
			if( child != null )
			{
				child.SetActive( m_Type == Type.MUTATE );
			}
			result.SetActive( false );
		}

		m_Result = result;
	}

	/// <summary>
	/// 更新
	/// </summary>
	/// <returns>void.</returns>
	public override void Update()
	{
		base.Update();

		// Each node updates its character icon and checks whether its gather tween has finished.
		for( int i = 0; m_Items != null && i < m_Items.Length; ++i )
		{
			m_Items[i].Update();
		}
	}

	/// <summary>
	/// 解放.
	/// </summary>
	public override void Release()
	{
		// The order is: container released, both models released and destroyed, other home
		// characters shown again playing NUT, atlas unloaded, and base.Release last.
		if( m_BtnContainer != null)
		{
			m_BtnContainer.Release();
			m_BtnContainer = null;
		}

		if( m_BaseChara != null )
		{
			m_BaseChara.Release();
			GameObject.DestroyImmediate( m_BaseChara.gameObject );
			m_BaseChara = null;
		}

		if( m_EvolvedChara != null )
		{
			m_EvolvedChara.Release();
			GameObject.DestroyImmediate( m_EvolvedChara.gameObject );
			m_EvolvedChara = null;
		}

		// 他キャラクター表示
		if( appHomeCharaManager.HasInstance )
		{
			appHomeChara[] charas = appHomeCharaManager.instance.GetList().ToArray();
			foreach( appHomeChara chara in charas )
			{
				chara.SetDisp( true );
				chara.PlayAnim( appCharaAnim.NUT );
			}
		}

		//Wordだけ追加でリソース破棄
		string fileNameLang = "_ja";
		appUIAtlasContainer.instance.Unload("atlas_word" + fileNameLang);

		base.Release();
	}

	//==============================================
	// State
	//==============================================
	protected override void StateLoad_Begin( sysStateMachine state )
	{
		m_Requests.Add( GetId(), appAsset.loader.LoadBuiltin(true,  PREFAB_PATH ) );

		// The background, menu and other characters are hidden while the sequence runs.
		// StateClose_Begin and Release bring them back.
		appHomeMainView main = appHomeMainView.GetHomeMainView();
		if( main != null )
		{
			main.SetBackgroundActive( false );
		}
		appCommonMenuView menuView = appCommonMenuView.GetCommonMenuView();
		if( menuView != null )
		{
			menuView.CloseUI();
		}

		// 他キャラクター非表示
		if( appHomeCharaManager.HasInstance )
		{
			appHomeChara[] charas = appHomeCharaManager.instance.GetList().ToArray();
			foreach( appHomeChara chara in charas )
			{
				chara.SetDisp( false );
			}
		}
	}

	protected override void StateLoad_Main( sysStateMachine state )
	{
		if( m_Requests.IsLoaded() )
		{
			// Waits for the prefab. The move to baseCharaLoad also runs StateLoad_End, which
			// builds the panel.
			state.RequestState( "baseCharaLoad" );
		}
	}

	protected override void StateLoad_End( sysStateMachine state )
	{
		sysAssetLoader.RequestInfo rinfo = m_Requests.Get( GetId() );
		if( rinfo != null )
		{
			m_BtnContainer = appUIUtil.SetupButtonContainer( rinfo, GetId() );

			m_OpenClose = new appUiOpenCloseController();
			m_OpenClose.Initialize( m_BtnContainer.RootObject );

			m_BtnContainer.RootObject.SetActive( false );
		}

		// Nodes are bound to m_Materials here, so SetMaterials has to be called before this point.
		SetupButton();
		SetupObject();
	}

	private void StateBaseCharaLoad_Begin( sysStateMachine state )
	{
		var param = appCharaParam.GetData( m_BaseId );
		if( param == null )
		{
			// An unknown base id, or a model that fails to be created, pops the view instead of
			// playing.
			viewController.Pop();
			return;
		}
		GameObject pivot = appHomeCharaManager.instance.valueList.GetFieldGameObject( MODEL_PIVOT );
		m_BaseChara = appHomeCharaManager.instance.Create( 1, m_BaseId.ToString(), this );
		if( m_BaseChara == null )
		{
			viewController.Pop();
			return;
		}
		m_BaseChara.gameObject.transform.parent = pivot.transform;
		m_BaseChara.SetDisp( false );
		// The base model is parked hidden 1000 units below the pivot until StateMain_Begin moves
		// it down by its body radius and shows it.
		m_BaseChara.gameObject.transform.localPosition = Vector3.down*1000f;
	}

	private void StateBaseCharaLoad_Main( sysStateMachine state )
	{
		if( m_BaseChara != null && m_BaseChara.isValid )
		{
			// After loading, the view drops to idle; from open, the main state starts the gather.
			state.RequestState( "idle" );
		}
	}

	private void StateEvolvedCharaLoad_Begin( sysStateMachine state )
	{
		var param = appCharaParam.GetData( m_EvolvedId );
		if( param == null )
		{
			viewController.Pop();
			return;
		}
		GameObject pivot = appHomeCharaManager.instance.valueList.GetFieldGameObject( MODEL_PIVOT );
		m_EvolvedChara = appHomeCharaManager.instance.Create( 1, m_EvolvedId.ToString(), this );
		if( m_EvolvedChara == null )
		{
			viewController.Pop();
			return;
		}
		m_EvolvedChara.gameObject.transform.parent = pivot.transform;
		m_EvolvedChara.SetDisp( false );
		// The evolved model is kept hidden and far below the view until it has loaded;
		// StateEvolvedCharaLoad_Main then shows it at its body radius.
		m_EvolvedChara.gameObject.transform.localPosition = Vector3.down*1000f;

		// 素材を消す
		if( m_BaseChara != null )
		{
			// The base model is hidden once the flash has covered the screen, so only the evolved
			// model appears afterwards.
			m_BaseChara.SetDisp( false );
		}
	}
	
	private void StateEvolvedCharaLoad_Main( sysStateMachine state )
	{
		if( m_EvolvedChara != null && m_EvolvedChara.isValid )
		{
			// The evolved model is offset by its own body radius, the same way the base model is
			// placed in StateMain_Begin.
			m_EvolvedChara.gameObject.transform.localPosition = Vector3.down*m_EvolvedChara.GetBodyRadius();
			m_EvolvedChara.SetDisp( true );
			state.RequestState( "flashOut" );
		}
	}

	protected override void StateOpen_Begin( sysStateMachine state )
	{
		m_BtnContainer.RootObject.SetActive( true );

		m_OpenClose.Open();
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
		// The home background and menu are found through the view controller by view id and
		// restored.
		var main = viewController.GetView( "homeMain" ) as appHomeMainView;
		if( main != null )
		{
			main.SetBackgroundActive( true );
		}
		var menuView = (viewController.GetView( "commonInfo" ) as appCommonMenuView);
		if( menuView != null )
		{
			menuView.OpenUI();
		}
	}

	protected override void StateClose_Main( sysStateMachine state )
	{
		// Step 0 waits until the home main view is missing or reports isBackOpened. The proc then
		// jumps to TWEEN_GATHER, which waits for the close tween and returns to idle.
		switch( state.proc )
		{
		case 0:
		{
			var main = viewController.GetView( "homeMain" ) as appHomeMainView;
			if( main == null || main.isBackOpened )
			{
				state.proc = TWEEN_GATHER;
			}
		}
			break;
		case TWEEN_GATHER:
			if( m_OpenClose.IsClosed ) state.RequestState( "idle" );
			break;
		}
	}

	protected override void StateClose_End( sysStateMachine state )
	{
		m_CloseEnd = true;
		m_BtnContainer.RootObject.SetActive( false );
	}

	protected override void StateMain_Begin( sysStateMachine state )
	{
		if( m_Items == null )
		{
			viewController.Pop();
			return;
		}

		// Baseキャラクターを表示
		if( m_BaseChara != null )
		{
			float bodyRadius = m_BaseChara.GetBodyRadius();
			m_BaseChara.gameObject.transform.localPosition = Vector3.down*bodyRadius;
			m_BaseChara.SetDisp( true );
			m_BaseChara.PlayAnim( appCharaAnim.NUT );
		}

		// Every node starts its gather tween, including deactivated ones. The end of each tween
		// spawns a light effect at the base model's position, read when the tween finishes.
		foreach( UIItem item in m_Items )
		{
			item.Start();
			item.SetTweenFinishDelegate( new EventDelegate( ()=>
			{
				appUiEffectFactory.Create("UI_compound_light", m_BaseChara.transform.position);
			} ) );
		}

		appSoundManager.instance.PlaySE( "evolMaterial" );
	}

	protected override void StateMain_Main( sysStateMachine state )
	{
		bool f = true;
		bool isEnd = true;
		// Only active nodes are counted. OnTweenEnd deactivates a node's root, so finished nodes
		// drop out. With no active nodes, flashIn starts on the first frame.
		for( int i = 0; m_Items != null && i < m_Items.Length; ++i )
		{
			if( m_Items[i].IsActive )
			{
				isEnd &= m_Items[i].IsEnd == f;
			}
		}

		if( isEnd )
		{
			state.RequestState( "flashIn" );
			appSoundManager.instance.PlaySE( "evolShine" );
		}
	}

	protected override void StateMain_End( sysStateMachine state )
	{
	}

	/// <summary>
	/// フラッシュイン
	/// </summary>
	/// <param name="state"></param>
	private void StateFlashIn_Begin( sysStateMachine state )
	{
		var group = m_OpenClose.TweenList.GetGroup( TWEEN_FLASH_OPEN );
		if( group != null )
		{
			// The flash-in group plays, and StateFlashIn_Main waits until it is disabled or
			// missing.
			group.Play( true );
		}
	}

	private void StateFlashIn_Main( sysStateMachine state )
	{
		var group = m_OpenClose.TweenList.GetGroup( TWEEN_FLASH_OPEN );
		if( group == null || group.IsDisable() )
		{
			// The evolved model loads while the screen is covered by the flash.
			state.RequestState( "evolvedCharaLoad" );
			appSoundManager.instance.PlaySE( "evoSuccess" );
		}
	}
	
	/// <summary>
	/// フラッシュアウト
	/// </summary>
	/// <param name="state"></param>
	private void StateFlashOut_Begin( sysStateMachine state )
	{
		var group = m_OpenClose.TweenList.GetGroup( TWEEN_FLASH_CLOSE );
		if( group != null )
		{
			group.Play( true );
		}
	}
	
	private void StateFlashOut_Main( sysStateMachine state )
	{
		var group = m_OpenClose.TweenList.GetGroup( TWEEN_FLASH_CLOSE );
		if( group == null || group.IsDisable() )
		{
			// Once the flash-out group is done or missing, the sequence waits in "wait" for the
			// roar and a touch.
			state.RequestState( "wait" );
		}
	}

	private void StateWait_Begin( sysStateMachine state )
	{
		// キャラクター吠える
		if( m_EvolvedChara != null )
		{
			m_EvolvedChara.PlayAnim(appCharaAnim.ROAR);
		}

		if( m_Result != null )
		{
			// The result banner and its tween start together with the roar.
			m_Result.SetActive( true );

			var group = m_OpenClose.TweenList.GetGroup( TWEEN_RESULT );
			if( group != null )
			{
				group.Play( true );
			}
		}
	}

	private void StateWait_Main( sysStateMachine state )
	{
		// キャラアニメーションが終わるのを待つ
		if( m_EvolvedChara != null && !m_EvolvedChara.IsAnimEnd() )
		{
			// state.time is reset while the roar plays, and touches are ignored until the
			// animation ends.
			state.time = 0.0f;
			return;
		}

		if( sysInputManager.IsTouch() )
		{
			// The view is popped before m_OnEnd runs.
			viewController.Pop();
			if( m_OnEnd != null )
			{
				m_OnEnd();
			}
		}
	}

	/// <summary>
	/// 素材情報の設定
	/// </summary>
	public void SetMaterials( MaterialParam[] mats )
	{
		m_Materials = mats;
	}

	/// <summary>
	/// 終了時処理の設定
	/// </summary>
	public void SetOnEnd( System.Action method )
	{
		m_OnEnd = method;
	}

	/// <summary>
	/// One material node, holding both icon kinds and the node's gather tween group.
	/// </summary>
	private class UIItem
	{
		private GameObject m_Root;
		private appUICharaDataIcon m_CharIcon;
		private appUIItemIcon m_ItemIcon;
		private bool m_IsStart;
		private bool m_IsEnd;
		private NGUITweenList m_Tweens;
		private NGUITweenList.Group m_CachGroup;

		public UIItem( GameObject root )
		{
			m_Root = root;
			// Both icon kinds are built for every node; SetCharaId and SetItemId then deactivate
			// the one not used.
			m_CharIcon = new appUICharaDataIcon( NGUIUtil.FindChildAll( root, "Chara", true ), appUICharaDataIcon.IconType.LIST );
			if( m_CharIcon != null )
			{
				var icon = m_CharIcon.charaIcon;
				if( icon != null )
				{
					icon.SetIconObjects( "Chara", "BG", "Attribute", "Weapon", "LightBG", "Frame", "FrameRainbow", string.Empty );
				}
			}
			m_ItemIcon = new appUIItemIcon( NGUIUtil.FindChildAll( root, "Item", true ) );
			if( m_ItemIcon != null )
			{
				m_ItemIcon.SetMainSprite( "Sprite" );
			}
			m_Tweens = new NGUITweenList();
			m_Tweens.Initialize( root, true );
			if( m_Tweens != null )
			{
				// The cached group is this node's TWEEN_GATHER group, which Start plays and Update
				// polls.
				m_CachGroup = m_Tweens.GetGroup( TWEEN_GATHER );
			}
		}
		public bool IsActive		{ get{ return m_Root != null ? m_Root.activeSelf : false; } }
		public bool IsStart			{ get{ return m_IsStart; } }
		public bool IsEnd			{ get{ return m_IsEnd; } }

		public void SetTweenFinishDelegate( EventDelegate eventDelegate )
		{
			if( m_Tweens != null && eventDelegate != null )
			{
				// The delegate is attached to the first tween of the gather group.
				m_CachGroup.tweens[0].AddOnFinished( eventDelegate );
			}
		}

		public void Update()
		{
			if( m_CharIcon != null )
			{
				m_CharIcon.Update();
			}

			// After Start, the node ends itself once its gather group reports disabled; this is
			// checked on every Update.
			if( m_IsStart == true &&
			    m_CachGroup != null &&
			    m_CachGroup.IsDisable() == true )
			{
				OnTweenEnd();
			}
		}

		public void Deactivate()
		{
			if( m_Root )
			{
				m_Root.SetActive( false );
			}
		}

		public void SetCharaId( int id )
		{
			if( m_CharIcon != null )
			{
				m_CharIcon.SetCharaParamId( id, true );
			}
			if( m_ItemIcon != null )
			{
				m_ItemIcon.Deactivate();
			}
		}

		public void SetItemId( int id )
		{
			if( m_ItemIcon != null )
			{
				m_ItemIcon.SetId( id );
			}
			if( m_CharIcon != null )
			{
				m_CharIcon.Deactivate();
			}
		}

		public void Start()
		{
			if( m_CachGroup != null )
			{
				m_CachGroup.Play( true );
			}

			m_IsStart = true;
		}

		private void OnTweenEnd()
		{
			// Deactivating the root makes IsActive false, which removes the node from the check in
			// StateMain_Main.
			Deactivate();
			m_IsEnd = true;
		}
	}
}

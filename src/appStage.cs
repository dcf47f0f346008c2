/*
 * Stage object built on appObject that loads its scenery prefabs through a small state machine and
 * provides the stage's hit geometry. Initialize registers the init, idle, load and setup states
 * and starts in init. The load state requests the stage asset only for the default layer; setup
 * instantiates the prefabs under root, and leaving setup builds the hits and shows the model. The
 * position is kept in m_Pos and m_Offset, and each LateUpdate writes offset plus position with
 * draw depth as z and refreshes the hits without clearing movement.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Objects/Stage/appStage")]
public class appStage : appObject
{
    private appObjectLayer m_ObjectLayer;
	private appStageSetting.AreaInfo m_AreaInfo;

	/// <summary>
	/// When set, SetupHit returns early, so a dummy stage gets no hit geometry.
	/// </summary>
	private bool m_Dummy;

	private string m_Id = string.Empty;
    private bool m_Disp = true;
    private appStageManager m_Manager;

    private GameObject m_Root;
    private Vector3 m_Pos = Vector3.zero;
    private Vector3 m_Offset = Vector3.zero;

	/// <summary>
	/// This delegates to the manager captured in Awake, so it is unavailable before Awake.
	/// </summary>
	public override sysValueList valueList
	{ get { return m_Manager.valueList; } }
    public GameObject root { get { return m_Root; } }
	public override bool isStage { get { return true; } }
	public bool isDummy { get { return m_Dummy; } }

    public override string ToString()
    {
		return "stage_" + GetId();
    }

    protected override void Awake()
    {
        base.Awake();

        m_Manager = appStageManager.instance;
    }
    
    // 初期化.
    public override bool Initialize( string stageId )
    {
        m_Initialize = true;

        // The stage takes its pause handling from the top of the sysPauseProc stack.
        SetPauseProc( sysPauseProc.Peek() );

        m_Id = stageId;

        // The stage starts with attack hits and geo hit checks off.
        SetAttackHitEnable(false);
        SetHitCheckGeo(false);
       
        // ステート初期化.
		m_State.SetChangeCallback(StateChange);
        // Each state has begin, update and end callbacks; init registers only an update callback.
        m_State.AddState("init", null, StateInit, null);
        m_State.AddState("idle", StateIdle_Begin, StateIdle, StateIdle_End);
        m_State.AddState("load", StateLoad_Begin, StateLoad, StateLoad_End);
        m_State.AddState("setup", StateSetup_Begin, StateSetup, StateSetup_End);
        
        m_State.Reset("init");
        
        // root is the stage's own GameObject, and the loaded prefabs are parented to it.
        m_Root = gameObject;
    
        return true;
    }
    
    // 破棄.
    public override void Release() 
    { 
        base.Release();
    }
    
    protected override void Update()
    {
        // The state machine does not advance while uninitialized or paused, although LateUpdate
        // still runs.
        if (isInitialized == false || isPaused == true)
        { return; }

        m_State.Update();
    }

	protected override void LateUpdate()
	{
		// z is overwritten with the draw depth every frame, so only x and y of SetPos matter.
		m_Pos.z = GetDrawDepth();

		m_Transform.localPosition = m_Offset + m_Pos;

		// Passing false keeps the hit geometry's movement delta for this frame.
		UpdateHit(false);
	}

	public override void SetupDrawDepth( )
	{
		m_DrawDepth = appCommonParam.GetDepth(appCommonParam.RenderDepth.NONE);
	}

	public override string GetId()
	{
		return m_Id;
	}

	// あたり判定生成.
	public void CreateHit()
	{
		SetupHit();
	}

	// 当たり領域初期化.
	protected override void SetupHit()
	{
		if( m_Dummy )
		{ return; }

		// An existing line-hit component in the children is reused, or one is added. m_AreaInfo
		// must already be set through SetAreaInfo, because its hitGeo is read here.
		m_HitGeo = gameObject.GetComponentInChildren<sysHitBehaviourGeoLine>();
		if( m_HitGeo == null )
		{
			m_HitGeo = gameObject.AddComponent<sysHitBehaviourGeoLine>();
		}
		m_HitGeo.Initialize( GetObjectLayer().hitController, m_AreaInfo.hitGeo );
        m_HitGeo.SetElement(m_ElementBase);

		// An immediate update also clears movement, so the new geometry starts with no delta.
		UpdateHit(true);
	}

	// あたり領域更新処理
	protected override void UpdateHit( bool immidiate )
	{
		Vector3 offset = GetPosDrawOffset();

        if ( m_HitBox != null )
        {
            // The force flag is OR'd into the immediate argument and consumed after one call.
            m_HitBox.Calc( offset, GetDrawScl(), immidiate | m_HitUpdateForce );
        }

		if( m_HitGeo != null )
		{
			m_HitGeo.Calc( offset, GetDrawScl(), immidiate | m_HitUpdateForce );
			if( immidiate == true )
			{
				m_HitGeo.ClearMove();
			}
		}

		m_HitUpdateForce = false;
	}
    
    // ID取得.
    public override string GetName()
    {
        return m_Id;
    }

	public void SetDummy( bool sw )
	{ m_Dummy = sw; }
  
    // 描画有無設定.
    public override void SetDisp(bool sw)
    {
        // _SetDisp runs only when the value changes, so repeating the current value does nothing.
        if (m_Disp != sw)
        {
            _SetDisp(sw);
            m_Disp = sw;
        }
    }
    
    // 表示判定.
    public override bool GetDisp()
    {
        return m_Disp;
    }

    public void SetObjectLayer(appObjectLayer objectLayer)
    {
        m_ObjectLayer = objectLayer;
    }

    public override appObjectLayer GetObjectLayer()
    {
        return m_ObjectLayer;
    }

	public void SetAreaInfo( appStageSetting.AreaInfo areaInfo )
	{ m_AreaInfo = areaInfo; }

	public appStageSetting.AreaInfo GetAreaInfo()
	{ return m_AreaInfo; }

    /// <summary>
    /// 現在のスケールを取得.
    /// </summary>
    /// <returns></returns>
    public override Vector3 GetScl()
    {
        return transform.localScale;
    }

    // 描画用スケール取得.
    public override Vector3 GetDrawScl()
    {
        return transform.localScale;
    }

    /// <summary>
    /// Stageの位置を設定.
    /// </summary>
    /// <param name="pos"></param>
    public override void SetPos(Vector3 pos)
    {
        // z is forced to 0, the hits jump to the new spot at once, and the area setting recomputes
        // its left and right edges from the new position.
        m_Pos.x = pos.x;
        m_Pos.y = pos.y;
        m_Pos.z = 0f;

		UpdateHit(true);

		if( m_AreaInfo != null )
		{
			m_AreaInfo.setting.UpdateLeftPos();
			m_AreaInfo.setting.UpdateRightPos();
		}
    }

    // 位置取得.
    public override Vector3 GetPos()
    {
        return m_Pos;
    }

    public override Vector3 GetBaseObjectLayerPos()
    {
        // Only x and y are made relative to the layer offset; z passes through unchanged.
        var ret = m_Pos;
        var sub = m_ObjectLayer.offset;
        ret.x -= sub.x;
        ret.y -= sub.y;
        return ret;
    }

    // 位置取得.
    public override Vector3 GetPosOffset()
    {
        return m_Pos + m_Offset;
    }

    // 位置取得.
    public override Vector3 GetPosDrawOffset()
    {
        // Draw depth enters through GetDrawOffset's z, added on top of m_Pos and m_Offset.
        return m_Pos + GetDrawOffset();
    }
    
    // オフセットを設定する.
    public override void SetOffset( Vector3 offset )
    {
        m_Offset = offset;
    }
    
    // オフセットを取得.
    public override Vector3 GetOffset()
    {
        return m_Offset;
    }

	// 描画位置用のオフセット.
	public override Vector3 GetDrawOffset()
	{
		var draw_pos = m_Offset;
		draw_pos.z += GetDrawDepth();
		return draw_pos;
	}

    // ターゲット指定用（優先的に狙われる）
    public override bool IsDefaultLayer()
    {
        // Only a stage on the default layer loads its asset in StateLoad_Begin.
        return (m_ObjectLayer == appObjectLayer.defaultLayer);
    }

	protected override void SetupModel()
	{
		// 描画用モデル.
		if( m_DrawModel == null )
		{
			// The drawn model falls back to the loaded m_Model when none was assigned.
			m_DrawModel = m_Model;
		}
	}

    // モデルを入れ替える.
    public override void ChangeModel( int n, bool effectDisp )
    {
    }

	//-------------------------------------
	// Stateのデフォルト実装.
	protected override void StateIdle_Begin( sysStateMachine state )
	{
	}
	
	protected override void StateIdle( sysStateMachine state )
	{}
	
	protected override void StateIdle_End( sysStateMachine state )
	{}

	protected override void StateLoad_Begin( sysStateMachine state )
	{
		if( IsDefaultLayer() )
		{
			// Other layers never set m_LoadRequest, so StateLoad moves straight to setup and
			// StateSetup_Begin instantiates nothing.
			m_LoadRequest = appAsset.loader.Load( true, appStageManager.PATH_STAGE+GetId(), null );
		}
	}
	
	protected override void StateLoad( sysStateMachine state )
	{
		if( m_LoadRequest != null )
		{
			// The state waits until the loader is no longer busy before moving to setup.
			if( m_LoadRequest.isBusy == false )
			{
				RequestState("setup");
			}
		}else{
			// 無いような場合は対象外として詰める.
			RequestState("setup");
		}
	}
	
	protected override void StateLoad_End( sysStateMachine state )
	{}
	
	protected override void StateSetup_Begin( sysStateMachine state )
	{
		base.StateSetup_Begin(state);

		if( m_LoadRequest == null )
		{ return; }

		//負荷でているために重い近景は個別で出す. 2014/10/21.
		Object obj = null;
		GameObject near_near_add = null;
		// The "_near001" prefab is instantiated first under root. If the main model loads, it is
		// moved under the model at zero local position; otherwise it stays under root.
		obj = m_LoadRequest.LoadObject<GameObject>( GetId()+"_near001.prefab" );
		if( obj != null )
		{
			near_near_add = GameObject.Instantiate(obj) as GameObject;
			near_near_add.transform.parent = root.transform;
			near_near_add.transform.localPosition = Vector3.zero;
		}

		obj = m_LoadRequest.LoadObject<GameObject>( GetId()+".prefab" );
		if( obj != null )
		{
			m_Model = GameObject.Instantiate(obj) as GameObject;
			m_Model.transform.parent = root.transform;
			m_Model.transform.localPosition = Vector3.zero;

			//-----------------------
			// 位置合わせ用.2014/10/21追加.
			if( near_near_add != null )
			{
				near_near_add.transform.parent = m_Model.transform;
			}
			//-----------------------

			SetupModel();
			// The model stays hidden until setup ends.
			SetDisp(false);
		}
    }
	
	protected override void StateSetup( sysStateMachine state )
	{
		// Setup lasts one update before moving to idle.
		RequestState("idle");
	}
	
	protected override void StateSetup_End( sysStateMachine state )
	{
		//読み込んだGameObjectをフィールドにセットしたタイミングで消えるので、リセットする.
		bool disp = GetDisp();
		// Display is switched on while the animation, parameters and hits are set up, and the
		// model is re-zeroed afterwards.
		SetDisp(true);

		SetupAnimation();
		SetupParam();
		SetupHit();
		UpdateHit(true);
		if( m_Model != null )
		{
			m_Model.transform.localPosition = Vector3.zero;
		}
		
		// The earlier display state is restored, m_Valid marks the stage ready, and the final
		// SetDisp(true) leaves the stage visible after setup in every case.
		SetDisp(disp);
		m_Valid = true;

		// 最後に表示をON.
		SetDisp(true);
	}
	//-------------------------------------
}

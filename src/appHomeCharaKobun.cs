using UnityEngine;

[AddComponentMenu("Scripts/Ui/Home/Chara/appHomeCharaKobun")]
public class appHomeCharaKobun : appHomeChara
{
    //---------------------------------------------------------------------------
    // 変数
    //---------------------------------------------------------------------------
    appHomeChara        m_Leader;
    appHomeChara        m_Owner;
    int                 m_KobunNum;

    Vector3             m_LeaderOffset = Vector3.zero;

    //==============================================================================
    // クラス関数
    //==============================================================================
    public override string ToString()
    {
        return "homeKobun_" + GetId();
    }

	//---------------------------------------------------------------------------
	// 継承関数
	//---------------------------------------------------------------------------
	protected override void Awake()
	{
		base.Awake();
        // Set after base.Awake so the base class cannot overwrite the type.
        m_CharaType = CharaType.KOBUN;
	}


    /*
     * 初期化
     */
    public override bool Initialize(int lv, string charaId)
    {
        //０−１．引数のクラス設定
        if (base.Initialize(lv, charaId) == false){ return false; }


        return true;
    }

    /*
     * 解放
     */
    public override void Release()
    {
        base.Release();
    }

    /*
     * 更新
     */
    protected override void Update()
    {
        if(isInitialized == false || isPaused == true){ return; }

        base.Update();
    }

	//----------------------------------------------------------------------------------------------
	// セットアップ・クリーンナップ処理
	//----------------------------------------------------------------------------------------------
	/*
	 * パラメータの初期化
	 */	
	public override void InitializeParam()
	{
		base.InitializeParam();
	}

	/*
	 * パラメータの設定
	 */
	public override void SetupParam()
	{		
		base.SetupParam();
	}

    public override float GetLife()
    {
        // Home followers always report full life.
        return 1.0f;
    }

    /// <summary>
    /// Standing position one body radius behind the owner, on the side opposite its facing.
    /// </summary>
    public Vector3 GetPosToOwner()
    {
        if(m_Owner != null)
        {
            Vector3 pos = m_Owner.GetPos();
            Vector3 dir = m_Owner.GetDispDirc();
            float radius = GetBodyRadius();

            if (dir.x > 0)
            {
                pos.x -= radius;
            }
            else
            {
                pos.x += radius;
            }

            return pos;
        }
        return m_Pos;
    }

    public Vector3 GetPosToLeader()
    {
        if (m_Leader != null)
        {
            Vector3 pos = m_Leader.GetPos();
            Vector3 dir = m_Leader.GetDispDirc();
            // The gap grows with the follower's number: with number 2 and radius 0.4, the follower
            // stands 0.5 + 0.8 = 1.3 behind the leader.
            float radius = m_KobunNum * GetBodyRadius();

            if (dir.x > 0)
            {
                pos.x -= 0.5f + radius;
            }
            else
            {
                pos.x += 0.5f + radius;
            }

            return pos;
        }
        return m_Pos;
    }

    /// <summary>
    /// Also overwrites the number set by SetNumber.
    /// </summary>
    public void SetLeader(appHomeChara leader, int num)
    {
        m_Leader = leader;
        m_KobunNum = num;
    }

    public appHomeChara GetLeader()
    {
        return m_Leader;
    }

    public void SetOwner(appHomeChara owner)
    {
        m_Owner = owner;
    }

    public appHomeChara GetOwner()
    {
        return m_Owner;
    }

    public void SetNumber(int num)
    {
        m_KobunNum = num;
    }

    public void SetLeaderOffset(float x)
    {
        m_LeaderOffset.x = x;
    }

    public Vector3 GetLeaderOffset()
    {
        return m_LeaderOffset;
    }

    public int GetNumber()
    {
        return m_KobunNum;
    }

	//==========================================================================
	// 共通ステート処理
	//==========================================================================
    /*
     * AI処理
     */
    protected override void UpdateAi()
    {
        if (m_Owner == null)
        {
            return;
        }
    }

    protected override void StateLoad_Begin(sysStateMachine state)
    {
        appObjectData.AssetBase asset = m_Data.GetAsset();
        if (asset != null)
        {
            // The resource key is the character id, so followers with the same id share one loader
            // entry.
            loader.RequestResource(GetId(), "Prefabs/Kobun/" + asset.GetFileName() + "/" + asset.GetObjectName() + ".prefab", typeof(GameObject));
        }
    }

    protected override void StateLoad(sysStateMachine state)
    {
        // Stays in the load state until that key finishes; if the asset was null, no request
        // exists and IsLoaded stays false, so setup is never reached.
        if (loader.IsLoaded(GetId()) == true)
        {
            RequestState("setup");
        }
    }

    protected override void StateLoad_End(sysStateMachine state)
    {
    }

    protected override void StateSetup_End(sysStateMachine state)
    {
        base.StateSetup_End(state);

        SetDisp(true);
        // Places the follower beside the owner as soon as it appears; it falls back to m_Pos if
        // there is no owner.
        SetPos(GetPosToOwner());

        PlayAnim(appCharaAnim.NUT);
    }
}

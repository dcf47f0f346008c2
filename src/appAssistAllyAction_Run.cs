using UnityEngine;

/*
 * 出撃アクション
 */
public class appAssistAllyAction_Run : appCharaAction
{
    //==============================================================================
    // 定数 定義
    //==============================================================================

    //==============================================================================
    // 変数（SerializeField）
    //==============================================================================

    //==============================================================================
    // 変数
    //==============================================================================
    private Vector3     m_StartPos      = Vector3.zero;
    private float       m_EffInterval   = 0.05f;
    private float       m_EffElapsed;

    private float       m_ItemInterval  = 1.0f;
    private float       m_ItemElapsed;

    private sysEffect   m_Effect;

    //==============================================================================
    // 関数
    //==============================================================================
    /*
     * コンストラクタ
     */
    public appAssistAllyAction_Run(appAssistAllyObject owner) : base("run", Type.RUN, owner)
    {
    }

    /*
     * 初期化
     */
    public override bool Initialize(sysActionController controller)
    {
        if(base.Initialize(controller) == false){ return false; }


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
    public override void Update()
    {
        base.Update();

        // The forward speed is reapplied every frame while running.
        m_Owner.SetFowardSpeed(7.0f);

        appAssistAllyObject owner = m_Owner as appAssistAllyObject;

        if(owner != null)
        {
            // Widening the radius by half ends the run slightly before the body reaches the right
            // edge.
            float    objRadius   = owner.GetBodyRadius() * 1.5f;
            float    distance    = owner.RunDistance;
            Vector3  pos         = owner.GetPos();
            Vector3  movedist    = pos - m_StartPos;
            Vector3  baseobjpos  = owner.GetBaseObjectLayerPos();
            float    right       = m_Owner.GetTeam().stageSetting.GetRightPos();

            // The run ends at the stage's right edge or after travelling more than RunDistance
            // along x from the start, whichever comes first.
            if(baseobjpos.x + objRadius >= right || movedist.x > distance)
            {
                m_Owner.RequestAction(appCharaAction.Type.DEAD);
            }
        }

        m_EffElapsed += Time.deltaTime;
        if(m_EffElapsed > m_EffInterval)
        {
            m_Owner.CreateEffect_FootSmoke();
            m_EffElapsed = 0;
        }

        // Only the local copy drops items, so networked copies do not create duplicates.
        if (m_Owner.isLocalObject == true)
        {
            m_ItemElapsed += Time.deltaTime;
            if (m_ItemElapsed > m_ItemInterval)
            {
                m_Owner.CreateDropItem(appCommonParam.DropType.BLOW);
                m_ItemElapsed = 0;
                // After the first drop at about one second, drops repeat every 0.1 to 0.3 seconds.
                m_ItemInterval = UnityEngine.Random.Range(0.1f, 0.3f);
            }
        }
    }

    /*
     * 開始
     */
    public override void OnBegin()
    {
        base.OnBegin();

        m_Owner.SetDispDirc(Vector3.right);
        m_Owner.SetMoveDirc(Vector3.right);
        m_Owner.SetDisp(true);

        appAssistAllyElement elm = m_Owner.element as appAssistAllyElement;

        if(elm != null)
        {
            appAttackParam.Attack atk = new appAttackParam.Attack("default");
            atk.damage.dmgSe      = appAttackParam.SeType.REFLECT;
            atk.damage.hitStop    = 0;
            atk.damage.hitStopEn  = 10;

            appAttackHit        atkhit = new appAttackHit();
            sysHitObjectAABB    obj = new sysHitObjectAABB();

            obj.Initialize(m_Owner.GetObjectLayer().hitController, "body", m_Owner.element);

            appCharaKobun[] kobuns = m_Owner.kobuns;
            if(kobuns != null && kobuns.Length > 0)
            {
                float radius = kobuns[0].GetBodyRadius();
                // Places the hit box behind the ally across the follower line. For radius 0.5 and
                // 3 followers, the offset is 0.5 + 0.5*4*0.5 = 1.5 to the left.
                float gamma = radius + radius * (kobuns.Length + 1) * 0.5f;

                obj.SetOffset(Vector3.left * gamma);

                Vector3 size = new Vector3(1, 2, 1);
                // The box is half a unit wide per follower, so 3 followers give a width of 1.5.
                size.x *= kobuns.Length * 0.5f;
                obj.SetSize(size);
            }

            atkhit.Add(obj);
            atkhit.SetCategory(m_Owner.element.GetHitCategoryAttack());
            atkhit.ClearMask();
            atkhit.AddMask(m_Owner.element.GetHitMaskAttack());
            atkhit.SetHitEnableAll(false);

            appAttackController.instance.Add(m_Owner, m_Owner, atkhit, atk, 0.02f, 10f, 0.1f, 100, null);
        }

        // The start position is stored after setup, and Update measures the run distance from it.
        m_StartPos = m_Owner.GetPos();

        m_Effect = appEffectFactory.Create("Eff_minotaur_dashcol", m_Owner.transform, true, false);
        if(m_Effect != null)
        {
            m_Effect.SetOffset(Vector3.left * 2.0f);
            m_Effect.SetScl(Vector3.one * 0.5f);
        }
    }

    /*
     * 終了
     */
    public override void OnEnd()
    {
        base.OnEnd();

        if (m_Effect != null)
        {
            m_Effect.Stop();
        }
    }
}

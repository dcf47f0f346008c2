using UnityEngine;

/*
 * アシスト：味方
 */
public class appAssistAllyObject : appChara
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

    //==============================================================================
    // プロパティ
    //==============================================================================
    private float   m_RunDistance;
    public float RunDistance { get { return m_RunDistance; } }

    //==============================================================================
    // 関数
    //==============================================================================
    /*
     * 初期化
     */
    public override bool Initialize(appObjectElement element)
    {
        //１−１．引数のクラス設定
        m_Element = element as appAssistAllyElement;

        // m_Element must be assigned before the base initialization, which may already use it.
        if(base.Initialize(element) == false){ return false; }


        //１−１．ゲームオブジェクトの保持
        m_Root = this.gameObject;

        //１−２．アクションの作成
        InitializeAction((int)appCharaAction.Type.__END__);

        //１−３．ステータスの設定
        SetLevel(1);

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

        // The element's own Update is empty, so this call does nothing at present.
        m_Element.Update();
    }

    /*
     * あたり判定の設定
     */
    protected override void SetupHit()
    {
        base.SetupHit();

        // The tiny radius and the disabled damage, body and wall hits make the ally pass through
        // everything, while its attack box is added separately.
        SetBodyRadius(0.01f);
        SetDamageHitEnable(false);
        SetBodyHitEnable(false);

        SetHitCheckWall(false);
    }

    /*
     * あたり判定
     */
    protected override void CheckHit()
    {
        base.CheckHit();

        //４−１．足元左右座標取得
        if(m_ElementBase != null)
        {
            Vector3     pos     = m_ElementBase.GetPos();
            float       radius  = GetBodyRadius();

            //４−２．画面左右座標取得
            appStageSetting stageSetting = m_ElementBase.GetStageSetting();
            if(stageSetting != null)
            {
                // The offset moves the screen bounds with the battle camera, so the clamp keeps
                // working while it scrolls.
                Vector3 basePosOffset = GetObjectLayer().offset;       // ベース座標取得（バトルマネージャのカメラ移動オフセット）

                float left  = stageSetting.GetMostLeftPos() + basePosOffset.x;
                float right = stageSetting.GetRightPos()    + basePosOffset.x;

                //４−３．画面外チェック
                if (pos.x - radius < left)  { pos.x = left  + radius; }
                // Keeps the whole radius inside the view; for a radius of 0.01, x is held within
                // left+0.01 and right-0.01.
                if (pos.x + radius > right) { pos.x = right - radius; }
            }

            // The position is written back even when there is no stage setting, so it then stays
            // unchanged.
            m_ElementBase.SetPos(pos);
        }
    }

    /*
     * アクション設定
     */
    protected override void SetupAction()
    {
        if(m_Action != null)
        {
            m_Action.Add((int)appCharaAction.Type.NUT,    new appAssistAllyAction_Nut(this));
            m_Action.Add((int)appCharaAction.Type.RUN,    new appAssistAllyAction_Run(this));
            m_Action.Add((int)appCharaAction.Type.ERASE,  new appAssistAllyAction_Erase(this));
        }
    }

    //---------------------------------------------------------------------------
    // オーバーライド関数
    //---------------------------------------------------------------------------

    /*
     * アクションの中断
     */
    protected override void InterruptAction()
    {

    }

    /*
     * リクエスト
     */
    public override bool RequestAction(object actionType, object work)
    {
        return base.RequestAction(actionType, work);
    }
    public override bool RequestAction(string actionName, object work)
    {
        return base.RequestAction(actionName, work);
    }
    public override bool RequestAction(string actionName)
    {
        return base.RequestAction(actionName);
    }
    /// <summary>
    /// These Force variants call the normal RequestAction, so for this class forcing behaves like a
    /// plain request.
    /// </summary>
    public override bool RequestActionForce(object actionType, object work)
    {
        return base.RequestAction(actionType, work);
    }
    public override bool RequestActionForce(string actionName, object work)
    {
        return base.RequestAction(actionName, work);
    }
    public override bool RequestActionForce(string actionName)
    {
        return base.RequestAction(actionName);
    }

    //==========================================================================
    // 共通ステート処理
    //==========================================================================

    /*
     * 待機
     */
    protected override void StateIdle_Begin(sysStateMachine state)
    {
        base.StateIdle_Begin(state);

        SetCtrl(true);
        SetActionPause(false);
    }

    /*
     * ロード
     */
    protected override void StateLoad_Begin(sysStateMachine state)
    {
        // Loading is skipped and the ally goes straight to setup.
        state.RequestState("setup");
    }

    /*
     * セットアップ
     */
    protected override void StateSetup_Begin(sysStateMachine state)
    {
    }

    /// <summary>
    /// Must be called before RUN begins, otherwise the distance is 0 and the first move past the
    /// start ends the run.
    /// </summary>
    public void SetRunDistance(float value)
    {
        m_RunDistance = value;
    }
}

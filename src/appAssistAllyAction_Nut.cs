using UnityEngine;

/*
 * 出撃アクション
 */
public class appAssistAllyAction_Nut : appCharaAction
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
    // 関数
    //==============================================================================
    /*
     * コンストラクタ
     */
    public appAssistAllyAction_Nut(appAssistAllyObject owner) : base("nut", Type.NUT, owner)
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
    }

    /*
     * 開始
     */
    public override void OnBegin()
    {
        // With no followers there is nothing to dash with, so the ally erases itself instead of
        // running.
        appAssistAllyObject obj = m_Owner as appAssistAllyObject;

        if(obj != null)
        {
            appCharaKobun[] kobuns = obj.kobuns;

            if(kobuns == null || kobuns.Length <= 0)
            {
                m_Owner.RequestAction("dead");
                return;
            }
        }

        // Only reached when the owner is not an appAssistAllyObject or has at least one follower.
        base.OnBegin();

        m_Owner.RequestAction("run");

    }

    /*
     * 終了
     */
    public override void OnEnd()
    {
        base.OnEnd();

    }
}

/*
 * Dummy enemy that is set up asleep, with damage hits disabled and hidden at setup, and that
 * registers no actions and refuses every action request. Its update only advances the state
 * machine, plus movement when the element is controlled, and a dummy that dies is destroyed right
 * away.
 */
using UnityEngine; using System; using System.Collections; using System.Collections.Generic;

/*************************************************************/

[AddComponentMenu("Scripts/Objects/Chara/appCharaEnemyDummy")]
public class appCharaEnemyDummy : appCharaEnemy
{
    /**
	 * 文字取得.
	 */
    public override string ToString()
    {
        return "dummy_" + GetId();
    }

	/**
	 * このインスタンスに含まれている全ての初期化
	 */
	protected override void Awake()
    {
        base.Awake();
    }

	/**
	 * 解放.
	 */
    public override void Release()
    {
        base.Release();
    }

	/**
	 * 更新.
	 */
    protected override void Update()
    {
        if (!isInitialized || isPaused)
        {
            return;
        }

        // Without a valid, controlled element only the state machine runs; the base enemy update,
        // with its display handling, is never called here.
        if (!isValid || !m_ElementBase.IsCtrl())
        {
            // 演算更新.
            m_State.Update();
            return;
        }

        // ステート中の演算更新.
        m_State.Update();

        if (m_ElementBase.IsCtrl())
        {
            // 移動演算
            CalcMove();
        }
        return;
    }

	/**
	 * 初期化時パラメータ設定.
	 */
    public override void InitializeParam()
    {
        base.InitializeParam();

        // オプションフラグを設定
        m_ElementBase.SetOption(appObjectElement.OPTION_DAMAGEHIT_DISABLE);

        // 寝ていた状態.
        m_ElementBase.SetOption(appObjectElement.OPTION_SLEEP);

        // 画面へのセットアップ時に非表示にします.
        m_ElementBase.SetOption(appObjectElement.OPTION_DEFAULTDISPOFF);
    }

	/**
	 * アクション登録.
	 */
    protected override void SetupAction()
    {
    }

	/**
	 * アクション登録通知.
	 */
    public override bool RequestAction(object actionType, object work)
    {
        // Both request paths return false, so no action can start; SetupAction registers none
        // either.
        return false;
    }

	/**
	 * アクション変更.
	 */
    public override bool RequestActionForce(object actionType, object work)
    {
        return false;
    }

	/**
	 * 死亡したとき.
	 */
    protected override void OnDead()
    {
        // base.OnDead runs first, so the kill is still logged and the UI released before the
        // element is destroyed.
        base.OnDead();

        // ダミーの死亡は、そのまま破棄へ.
        m_ElementBase.Destroy();
        return;
    }
}

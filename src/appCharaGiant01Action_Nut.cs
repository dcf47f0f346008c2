/*
 * Giant01 idle (NUT) action: it makes sure the idle animation is playing on entry. On each update,
 * unless the owner is action-paused, it hands over to an attack action when its element's
 * operation type is anything but STOP.
 */
using UnityEngine; using System.Collections;

/**
 * アクション.Nut,通常.
 */
public class appCharaGiant01Action_Nut : appCharaAction
{
	/**
	 * コンストラクタ.
	 */
	public appCharaGiant01Action_Nut(appChara owner)
		: base ("nut", appCharaAction.Type.NUT, owner){
	}

	/**
	 * 初期化.
	 */
	public override bool Initialize(sysActionController controller)
	{
		if (!base.Initialize(controller)){
			return(false);
		}

		return(true);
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
	public override void Update()
	{
		base.Update();

		// 停止.
		if (m_Owner.IsActionPause()){
			return;
		}

        // A STOP operation keeps the character idle; any other operation lets RequestAttackAction
        // choose an attack, and a true result means the action has already changed.
        if (m_Owner.element.GetOperationType() != appObject.OperationType.STOP)
        {
            if (m_Owner.RequestAttackAction())
            {
                // アクション変更へ遷移
                return;
            }
        }
    }

	/**
	 * 状態への遷移可能判定.
	 */
	public override bool IsActionChangeTo(appCharaAction.Type actionType)
	{
		if (!base.IsActionChangeTo(actionType)){
			return(false);
		}

        return(true);
	}

	/**
	 * 状態からの遷移可能判定.
	 */
	public override bool IsActionChangeFrom(appCharaAction.Type actionType)
	{
		if (!base.IsActionChangeFrom(actionType)){
			return(false);
		}

        return(true);
    }
	
	/**
	 * 開始.
	 */
	public override void OnBegin()
	{
		base.OnBegin();

		// Replay is skipped when NUT is already the current animation, so the loop is not
		// restarted.
		if (m_Owner.GetAnim() != appCharaAnim.NUT){
			m_Owner.PlayAnim(appCharaAnim.NUT, 1.0f);
		}
	}
	
	/**
	 * 終了.
	 */
	public override void OnEnd()
	{
		base.OnEnd();
	}
}

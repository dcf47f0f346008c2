/*
 * Base for Kobun actions, wrapping sysActionBase with a typed action enum, the owning character,
 * its multiplayer form, and the owner's current target object. OnUpdate is the per-tick entry:
 * while the owner is action-paused it forces a return to NUT, otherwise it calls the virtual
 * Update that subclasses fill in. The typed and int transition checks forward to each other so
 * that overrides can work with the enum. MultiPlayer_UpdateMove steers a multiplayer owner toward
 * its move point on x.
 */
using UnityEngine; using System.Collections; using System.Collections.Generic; 

/**
 * アクションの基底.
 */
public class appCharaKobunAction : sysActionBase{
	/**
	 * アクション種別.
	 */
	public enum Type{
		/// <summary>
		/// Values are not contiguous and are passed to the base as ints, so the numbers themselves
		/// identify each action.
		/// </summary>
		NONE = 0,			//!< 初期状態.
		NUT = 1,			//!< 待機.
		RUN = 2,			//!< 走る.
		RUNRESET = 4,		//!< 走るリセット.
		BACKSTEP = 5,		//!< 後方移動.
		ATTACK = 6,			//!< 攻撃.
		CRITICAL = 8,		//!< クリティカル.
		DAMAGE = 10,		//!< ダメージ.
		NOCKBACK = 11,		//!< のけぞり.
		BLOW = 12,			//!< 吹き飛び.
		DEAD = 14,			//!< 死亡.
		ANGER = 15,			//!< 怒り.
		START = 16,			//!< 開始.
		GUARD = 17,			//!< ガード.
		JUMP = 18,			//!< ジャンプ.
		FALL = 19,			//!< 落下.
		REVIVE = 22,		//!< 復活.
		BLINK01 = 23,		//!< 一軍へ移動.
		ATTACK_RETURN = 24,	//!< 攻撃後一軍へ移動.
		ASSIST_BEFORE = 25,	//!< アシスト前
		ASSIST = 26,		//!< アシスト.
		ASSIST_AFTER = 27,	//!< アシスト後.
		ERASE = 28,			//!< 消滅.
		MAX = 29,			//!< 最大.
	};

	protected appChara m_Owner;

    protected appCharaMultiPlayer m_OwnerMulti;		//! マルチ用プレイヤーキャラ.
	protected object m_TargetObject;				//!< 現在のターゲットオブジェクト.

	/**
	 * コンストラクタ.
	 */
	public appCharaKobunAction(string name, appCharaKobunAction.Type type, appChara owner)
		: base ( (int)type, name){
		m_Owner = owner;
        // Null when the owner is not an appCharaMultiPlayer, which makes MultiPlayer_UpdateMove
        // return false without doing anything.
        m_OwnerMulti = owner as appCharaMultiPlayer;
	}

	/**
	 * アクション種別取得.
	 */
	public appCharaKobunAction.Type actionType{
		get{
			return((appCharaKobunAction.Type)type);
		}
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
	public virtual void Update()
	{
	}

    /**
	 * マルチ自己移動更新.
	 */
    protected virtual bool MultiPlayer_UpdateMove()
    {
        if (m_OwnerMulti == null)
        {
            return false;
        }

        Vector3 movePoint = m_OwnerMulti.GetMovePoint();
        Vector3 pos = m_OwnerMulti.GetPos();

        float MoveLen = movePoint.x - pos.x;

        // Only x is followed; within 0.01 nothing is done and false is returned. Example: move
        // point x 5 and pos x 4.5 give 0.5, over 0.02 and under 1, so the move speed is applied to
        // the right; a gap of 3 instead sets a move vector of 3 × 0.02 = 0.06, and a gap of 0.015
        // sets 0.0003.
        if (Mathf.Abs(MoveLen) > 0.01f)
        {
            // With dash_Spped fixed at 1, the forward speed equals GetMoveSpeed.
            float dash_Spped = 1f;
            if (m_OwnerMulti.GetAnim() != appCharaAnim.RUN)
            {
                // RUN is started only when it is not already playing, so it is not restarted every
                // tick.
                m_OwnerMulti.PlayAnim(appCharaAnim.RUN, 1.0f, true);
            }

            Vector3 vct = Vector3.zero;
            float sa_haba = 0.02f;


            if (MoveLen > 0)
            {
                m_OwnerMulti.SetDispDircRight();
                if (MoveLen > sa_haba)
                {
                    if (MoveLen < 1)
                    {
                        m_OwnerMulti.SetFowardSpeed(m_OwnerMulti.GetMoveSpeed() * dash_Spped);
                        m_OwnerMulti.SetMoveDircRight();
                    }
                    else
                    {
                        vct.x = MoveLen * sa_haba;
                        m_OwnerMulti.SetMoveVct(vct);
                    }
                }
                else
                {
                    vct.x = MoveLen * sa_haba;
                    m_OwnerMulti.SetMoveVct(vct);
                }
            }
            else
            {
                // Mirror of the right-hand branch with negated thresholds.
                m_OwnerMulti.SetDispDircLeft();
                if (MoveLen < -sa_haba)
                {
                    if (MoveLen > -1)
                    {
                        m_OwnerMulti.SetFowardSpeed(m_OwnerMulti.GetMoveSpeed() * dash_Spped);
                        m_OwnerMulti.SetMoveDircLeft();
                    }
                    else
                    {
                        vct.x = MoveLen * sa_haba;
                        m_OwnerMulti.SetMoveVct(vct);
                    }
                }
                else
                {
                    vct.x = MoveLen * sa_haba;
                    m_OwnerMulti.SetMoveVct(vct);
                }
            }
            return true;
        }
        return false;
    }

	/**
	 * 状態への遷移可能判定.
	 */
	public virtual bool IsActionChangeTo(appCharaKobunAction.Type actionType)
	{
		// Calls the sysActionBase int version directly, so there is no loop with the int override
		// below, which routes int checks into this typed method for subclasses.
		return(base.IsActionChangeTo((int)actionType));
	}
	
	/**
	 * 状態への遷移可能判定.
	 */
	public override bool IsActionChangeTo(int actionType)
	{
		return(IsActionChangeTo((appCharaKobunAction.Type)actionType));
	}

	/**
	 * 状態からの遷移可能判定.
	 */
	public virtual bool IsActionChangeFrom(appCharaKobunAction.Type actionType)
	{
		return(base.IsActionChangeFrom((int)actionType));
	}
	
	/**
	 * 状態からの遷移可能判定.
	 */
	public override bool IsActionChangeFrom(int actionType)
	{
		// Same routing as the to-checks: int calls reach the typed override, and the typed base
		// calls sysActionBase.
		return(IsActionChangeFrom((appCharaKobunAction.Type)actionType));
	}

	/**
	 * 更新ポーズ状態か.
	 */
	public virtual bool IsUpdatePause()
	{
		if (m_Owner.IsActionPause()){
			return(true);
		}

		return(false);
	}

	/**
	 * 遷移開始.
	 */
	public override void OnBegin()
	{
		base.OnBegin();

		// The target object is captured at start and refreshed only by OnChangeTarget.
		m_TargetObject = m_Owner.target.GetObject();
	}

	/**
	 * 変更開始.
	 */
	public override void OnChanged()
	{
		base.OnChanged();
	}
	
	/**
	 * 更新開始.
	 */
	public override void OnUpdate()
	{
		base.OnUpdate();

		// 更新停止状態.
		if (IsUpdatePause()){
			// While paused, any action other than NUT requests NUT every tick until the change
			// happens, and Update is skipped.
			if (actionType != appCharaKobunAction.Type.NUT){
				m_Owner.RequestAction(appCharaKobunAction.Type.NUT);
			}
			return;
		}

		Update();
	}
	
	/**
	 * 終了.
	 */
	public override void OnEnd()
	{
	}

	/**
	 * ターゲット変更通知.
	 */
	public virtual void OnChangeTarget(){
		m_TargetObject = m_Owner.target.GetObject();
	}
	
	/**
	 * エフェクトの再生リクエスト.
	 */
	public virtual void SendAction(){
		// Sends only the action type to other receivers, with no position or facing.
		appBattleEvent.instance.ObjectAction(appBattleEvent.ReceiverGroup.OTHERS, m_Owner.elementBase, (int)actionType);
	}
}

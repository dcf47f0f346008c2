/*
 * Giant01 enemy that keeps the base enemy behaviour and adds the Giant01 attack action to the
 * registered actions; its other overrides only forward to the base. Update repeats the initialized
 * and paused guard before calling the base, which checks it again.
 */
using UnityEngine;

/*************************************************************/

/**
 * 敵キャラ Giant01.
 */
[AddComponentMenu("Scripts/Objects/Enemy/appCharaEnemyGiant01")]
public class appCharaEnemyGiant01 : appCharaEnemy {
    /**
	 * このインスタンスに含まれている全ての初期化
	 */
	protected override void Awake(){
        base.Awake();
    }

	/**
	 * 追加初期化.
	 */
    public override void InitializeMulti() {
	}

	/**
	 * 解放.
	 */
    public override void Release(){
        base.Release();
    }

	/**
	 * 更新.
	 */
    protected override void Update(){
        if (!isInitialized || isPaused)
        {
            return;
        }

        base.Update();
    }

	/**
	 * 基礎攻撃力取得.
	 */
    public override float GetAtk(){
        return base.GetAtk();
	}

	/**
	 * ギミック基礎攻撃力取得.
	 */
    public override float GetAtkGimmick(){
        return base.GetAtkGimmick();
	}

	/**
	 * ライフ設定.
	 */
    public override void SetLife(float life, bool force){
        base.SetLife(life, force);
	}

	/**
	 * アクション登録.
	 */
    protected override void SetupAction(){
        base.SetupAction();
        
        // When m_Action is null no attack action is added, matching the guard in the base.
        if (m_Action != null) {
            m_Action.Add(new appCharaGiant01Action_Attack(this));
        }
    }

	/**
	 * 死亡したとき.
	 */
    protected override void OnDead(){
        base.OnDead();
	}

	/**
	 * ダメージダウン発生時イベント.
	 */
    public override void OnDamageLifeDown(appObject.DamageMessageRegister msgReg, float damage){
        base.OnDamageLifeDown(msgReg, damage);
	}
}

/// <summary>
/// ドラゴンボス
/// </summary>
using UnityEngine;

[AddComponentMenu("Scripts/Objects/Chara/Boss/appCharaBossDragon")]
public class appCharaBossDragon : appCharaBossActGrp
{
	/// <summary>
	/// Ids registered in SetupAction as action keys; OnAnimationEvent_Effect compares them with the
	/// current action type.
	/// </summary>
	public enum Type
	{
		SCRATCH         = 3,    //!< 引っかき.
		FIRE            = 4,    //!< 炎.
		WING            = 5,    //!< 羽ばたき.
		BREATH          = 6,    //!< ブレス（フェイズ移動タイプ）.
		JAB             = 7,    //!< ジャブ.
		FIRE_H_BOTTOM   = 8,    //!< 炎（低位置）.
		FIRE_H_MIDDLE   = 9,    //!< 炎（中位置）.
		FIRE_H_UP       = 10,   //!< 炎（高位置）.
		FIRE_UPPER      = 11,   //!< 炎（上方に移動する飛ばし系）.
		BREATH_SYNC		= 12,   //!< ブレス(横長の大攻撃)
		BREATH_CHARGE	= 44,   //!< ブレス (横長の大攻撃チャージあり)
	}

	/// <summary>
	/// Created in StateSetup_Begin; m_RightLine is its only wall and is recalculated each Update.
	/// </summary>
	private sysHitObjectGeoLine m_GeoObject;
	private sysHitObject.GeoLine m_RightLine;

	protected override void Update()
	{
        if (!isInitialized || isPaused)
        {
            return;
        }

        base.Update();

        // Runs after the base update, so the wall follows this frame's position; it is skipped
        // before initialization or while paused.
        UpdateRightPos();
	}

    protected override string countdownAnmName
    {
        get
        {
			// The base CalcAttackInterval reads the attack event timing from this animation.
			return "attack";
        }
    }

    public void UpdateRightPos()
	{
		// 右点
		if(m_RightLine != null)
		{
			m_RightLine.Calc(GetPos());
		}
	}

	/// <summary>
	/// アクション定義のセットアップ.
	/// </summary>
	protected override void SetupAction()
	{
		//---------------------------------
		// アクション定義登録.
		//---------------------------------
		base.SetupAction();

		if (m_Action != null)
		{
			// Registered after the base actions. Ten of the ids share the generic attack action,
			// and BREATH_CHARGE uses the charge attack.
			m_Action.Add(appBossAction.Type.RUN,			new appBossAction_Run(this) );

			m_Action.Add(Type.SCRATCH,		new appBossAction_Attack(this) );
			m_Action.Add(Type.FIRE,			new appBossAction_Attack(this) );
			m_Action.Add(Type.WING,			new appBossAction_Attack(this) );
			m_Action.Add(Type.BREATH,		new appBossAction_Attack(this) );
			m_Action.Add(Type.BREATH_SYNC,		new appBossAction_Attack(this) );
			m_Action.Add(Type.BREATH_CHARGE, new appBossAction_ChargeAttack(this));
			m_Action.Add(Type.JAB,			new appBossAction_Attack(this) );
			m_Action.Add(Type.FIRE_H_BOTTOM,new appBossAction_Attack(this) );
			m_Action.Add(Type.FIRE_H_MIDDLE,new appBossAction_Attack(this) );
			m_Action.Add(Type.FIRE_H_UP,	new appBossAction_Attack(this) );
			m_Action.Add(Type.FIRE_UPPER,	new appBossAction_Attack(this) );
			m_Action.Add((int)appBossAction.Type.ANGER,		new appBossAction_Anger(this));
			
			// ステータス
			m_Action.Add((int)appBossAction.Type.STATUS, new appBossAction_Status(this));
		}
	}

	/// <summary>
	/// アクショングループのリセット処理.
	/// 待機中にリセットしてはならない
	/// </summary>
	public override void ResetActionGroup()
	{
		// 基底の停止時にステージが呼ばれて再度発火してしまうためダミー関数に
	}

	/// <summary>
	/// アニメーションイベント「攻撃」
	/// </summary>
	public override void OnAnimationEvent_Attack(sysAnimationEvent.Action action)
	{
        // Goで作成された攻撃判定処理を呼び出し
        base.OnAnimationEvent_Attack(action);
    }
	// --- 品質向上の変更 ここまで
	private void EraseBreath()
	{
		// Kills the current projectile only when it exists and is still alive.
		if(projectile != null && !projectile.IsDead())
		{
			projectile.ForceDead();
		}
	}

	/// <summary>
	/// アニメーションイベント「エフェクト」
	/// </summary>
	public override void OnAnimationEvent_Effect(sysAnimationEvent.Action action)
	{
		base.OnAnimationEvent_Effect(action);

		// The "var1" value selects the handling. "effectS" starts the shake for RUN and WING.
		// "effectE" ends that shake, or erases the breath for BREATH and BREATH_SYNC. Any other
		// action type is ignored.
		string param = action.valueList.GetFieldString("var1");
		// ブレス開始
		if(param=="effectS")
		{
			switch(m_Action.current.type)
			{
			case (int)appBossAction.Type.RUN:
			case (int)Type.WING:
				StartShake(action);
				break;
			case (int)Type.BREATH:
			case (int)Type.BREATH_SYNC:
				break;
			}
		}
		// ブレス終了
		else if(param=="effectE")
		{
			switch(m_Action.current.type)
			{
			case (int)appBossAction.Type.RUN:
			case (int)Type.WING:
				EndShake();
				break;
			case (int)Type.BREATH:
			case (int)Type.BREATH_SYNC:
				EraseBreath();
				break;
			}
		}
	}

	/// <summary>
	/// 初期化ステート登録.
	/// </summary>
	/// <param name="state"></param>
	protected override void StateSetup_Begin( sysStateMachine state )
	{
		base.StateSetup_Begin( state );
        
		// データ
		m_GeoObject = new sysHitObjectGeoLine();
		// A stage-category line object named "boss_wall", masked against player bodies and enabled
		// immediately.
		m_GeoObject.Initialize(GetObjectLayer().hitController, "boss_wall", null);
		m_GeoObject.SetCategory(sysHitObject.Category.STAGE);
		m_GeoObject.AddMask(sysHitObject.Category.PLAYER_BODY);
		m_GeoObject.SetEnable(true);

		// 右
		float local_limit_x = -4f;
		// A vertical wall at local x -4 spanning y -50 to 50. UpdateRightPos recomputes it from
		// the boss position.
		m_RightLine = m_GeoObject.AddWall( new Vector2(local_limit_x,-50), new Vector3(local_limit_x,50) );
	}

	/// <summary>
	/// 初期化ステート登録.
	/// </summary>
	/// <param name="state"></param>
	protected override void StateSetup_End( sysStateMachine state )
	{
		base.StateSetup_End( state );
	}
}

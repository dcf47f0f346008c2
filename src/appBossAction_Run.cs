//--------------------------------------------------------------------------
// ボスの移動用メッセージ.
//--------------------------------------------------------------------------
//[Header]
//[Source]
//--------------------------------------------------------------------------
// Include.
//--------------------------------------------------------------------------
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Boss walking action. It drives the owner left or right toward a destination chosen in OnBegin.
/// The walk ends when the boss reaches that point, touches a wall, or comes within view range of
/// the nearest opposing character it is walking toward.
/// </summary>
public class appBossAction_Run : appBossAction
{
	//==============================
	// クラス.
	//==============================

	//==============================
	// 変数.
	//==============================
	/// <summary>アニメーションID.</summary>
	protected string m_AnimId = appCharaAnim.RUN;

	/// <summary>煙を出したか.</summary>
	protected bool m_Smoke = false;

	/// <summary>目的地.</summary>
	private Vector2 m_MoveDstPos = Vector2.zero;

	/// <summary>移動速度.</summary>
	private float m_MoveSpdRate = 1f;

	/// <summary>向きを固定するか.</summary>
	protected bool m_IsLockDispDirc = false;

	/// <summary>　壁を無視するか.</summary>
	protected bool m_IgnoreWallHit = false;

	//==============================
	// プロパティ.
	//==============================

	//==============================
	// 変数(static).
	//==============================

	//==============================
	// 関数(static).
	//==============================

	//==============================
	// 関数.
	//==============================

	/// <summary>
	/// コンストラクタ.
	/// </summary>
	public appBossAction_Run( appCharaBoss owner ) : base("run", appBossAction.Type.RUN, owner )
	{
	}

	/// <summary>
	/// Lets a subclass reuse this walking logic under its own name and action type.
	/// </summary>
	public appBossAction_Run( string name, appBossAction.Type actType, appCharaBoss owner ) : base( name, actType, owner )
	{
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	public override bool Initialize( sysActionController controller )
	{
		//親の処理をよぶ.
		if( base.Initialize(controller) == false ){
			return false;
		}
		// 成功.
		return true;
	}

	/// <summary>
	/// リリース.
	/// </summary>
	public override void Release()
	{
		//親の処理をよぶ.
		base.Release();
	}

	/// <summary>
	/// 更新.
	/// </summary>
	public override void Update()
	{
		base.Update();

		// OnBegin set this operation type to MOVE_LEFT or MOVE_RIGHT, and it drives both the
		// stopping tests and the movement direction below.
		appObject.OperationType nowOperationType = m_Owner.element.GetOperationType();

		bool moveEnd = false;

		// A wall hit ends the walk in the same frame: the animation stops, the boss goes back to
		// neutral, and the rest of Update is skipped.
		if( m_Owner.IsWallHitResult() ){
			boss.animation.Stop();
			boss.RequestActionNeutral();
			return;
		}

		appCharaElement elem = m_Owner.element;

		// If no target is found, this stays at float.MaxValue, so the proximity test below never
		// triggers.
		float distX = float.MaxValue;

		// プレイヤーとの距離を取得.
		appObject hitTargetChara = appObjectUtil.GetObjectNear(
				elem.GetObjectLayer().GetCharaList(
					elem.GetReverseSide()),
				elem.GetPos(),
				(appObject p) => {
			// Only living characters that can currently be damaged count as targets.
			return p.IsAlive() && p.IsDamageHitEnable();
		});

		if( hitTargetChara != null )
		{
		    // The distance is signed, and positive means the boss is to the right of the target.
		    // For example, a boss at x=10 and a target at x=7 give distX=3.
		    distX = elem.GetPos().x - hitTargetChara.GetPos().x;

			// 接近し過ぎたら移動を止める.
			if( Mathf.Abs( distX ) <= m_Owner.GetView() )
			{
				// Only a target ahead of the boss stops it. With a view of 4 and distX=3, a boss
				// moving left stops, but a boss moving right keeps going past the target behind
				// it.
				if( nowOperationType == appObject.OperationType.MOVE_LEFT )
				{
					moveEnd = (distX >= 0.0f);
				}
				else if( nowOperationType == appObject.OperationType.MOVE_RIGHT )
				{
					moveEnd = (distX <= 0.0f);
				}
			}
		}

		// The destination test uses <= and >= rather than equality, so a frame that overshoots the
		// destination still ends the walk.
		if( !moveEnd )
		{
            if( nowOperationType == appObject.OperationType.MOVE_LEFT )
            {
                moveEnd = (m_Owner.GetPos().x <= m_MoveDstPos.x);
            }
            else if( nowOperationType == appObject.OperationType.MOVE_RIGHT )
            {
                moveEnd = (m_Owner.GetPos().x >= m_MoveDstPos.x);
            }
        }

		if( moveEnd )
		{
			boss.animation.Stop();
			boss.RequestActionNeutral();
			return;
		}

        // The speed is recomputed every frame from the owner's current base speed multiplied by
        // the rate stored in OnBegin.
        UpdateSpeed( m_MoveSpdRate );

		// 方向制御.
		Vector3 v = new Vector3(-1f, 0f, 0f );

		// The direction starts as -1 (left) and becomes +1 only for right move or right dash.
		// Turning the display right is skipped while the direction lock is on.
		if( nowOperationType == appObject.OperationType.MOVE_RIGHT ||
			nowOperationType == appObject.OperationType.DASH_RIGHT )
		{
            v.x = 1f;
            if(!m_IsLockDispDirc){ m_Owner.SetDispDircRight(); }
        }
        else if( nowOperationType == appObject.OperationType.MOVE_LEFT ||
                 nowOperationType == appObject.OperationType.DASH_LEFT )
        {
            m_Owner.SetDispDircLeft();
        }

		// This unit direction is paired with the forward speed set in UpdateSpeed.
		m_Owner.SetMoveDirc( v );

		// モーション中.
		if( m_Owner.GetAnim() == m_AnimId )
		{
			// Foot smoke appears once per animation loop. The flag is raised when the smoke is
			// created and cleared when the loop ends, which allows one more puff on the next loop.
			if( !m_Smoke )
			{
				m_Smoke = true;
				m_Owner.CreateEffect_FootSmoke();
			}
			// 終了.
			if( m_Owner.IsAnimLoopEnd() )
			{
				m_Smoke = false;
			}
		}
	}

    /// <summary>
    /// 速度更新.
    /// </summary>
    public virtual void UpdateSpeed(float speed)
    {
        // For example, a base speed of 2 at rate 1.5 gives 3. The same value sets both the
        // animation speed and the forward speed, so the stride matches the motion.
        float spd = m_Owner.GetMoveSpeed() * speed;
        m_Owner.SetAnimSpeedFromMoveSpeed(spd);
        m_Owner.SetFowardSpeed(spd);
    }

    /// <summary>
    /// アクション変更可能か(自分からチェック).
    /// </summary>
    /// <<!>> 派生先で制御しながらオーバーライドされることを想定した設計.
    public override bool IsActionChangeTo(appBossAction.Type actionType)
	{
		//親の処理をよぶ.
		if( base.IsActionChangeTo(actionType) == false )
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// アクション変更可能か(先からチェックされる場合).
	/// </summary>
	/// <<!>> 派生先で制御しながらオーバーライドされることを想定した設計.
	public override bool IsActionChangeFrom(appBossAction.Type actionType)
	{
		//親の処理をよぶ.
		if( base.IsActionChangeFrom(actionType) == false )
		{
			return false;
		}

		// 平地でなければ変更できない.
		if( !m_Owner.IsFloorHitResult() )
		{
			// 最低でも床にあたっている状態でなければまずい.
			return false;
		}

		// This line is reached only after IsFloorHitResult succeeded. A floor line marked
		// STOP_MOVE refuses the change.
		if( m_Owner.GetFloorHitResult().line.IsAttr( sysHitObject.GeoLine.Attr.STOP_MOVE ) )
		{
			return false;
		}

		// 変更可能.
		return true;
	}

	/// <summary>
	/// 開始処理.
	/// </summary>
	/// <<!>> 派生先で制御しながらオーバーライドされることを想定した設計.
	public override void OnBegin()
	{
		// Reset here so the first loop of a new walk emits smoke again.
		m_Smoke = false;

		// If there is no work info carrying a MoveParam with moveParam, the destination, rate,
		// flags and operation type keep whatever values they already hold.
		appBossActionWorkInfo info = GetWork() as appBossActionWorkInfo;

		if(info != null)
		{
			appBossActionWorkInfoParam.MoveParam param = info.actParam as appBossActionWorkInfoParam.MoveParam;

			if(param != null && param.moveParam != null)
			{
				m_MoveSpdRate = param.moveParam.speed;

				Vector3 curPos = m_Owner.GetPos();

				// The destination comes from the current position and the appear position
				// registered for the boss group.
				m_MoveDstPos = param.GetMoveDstPos(curPos, bossActGrp.appearPos);

				// デフォルトでは左に向かう.
				m_Owner.element.SetOperationType(appObject.OperationType.MOVE_LEFT);

				// もし目的地が右側なら右に向かう.
				if(m_MoveDstPos.x > curPos.x)
				{
					// A destination at exactly the current x keeps MOVE_LEFT. Update then ends the
					// walk on its first frame, because x <= destination already holds.
					m_Owner.element.SetOperationType(appObject.OperationType.MOVE_RIGHT);
				}

				m_IsLockDispDirc = param.dispDircLock;
				m_IgnoreWallHit = param.ignoreWallHit;

				// Wall collision is turned off only for this walk. OnEnd turns it back on under
				// the same flag.
				if(m_IgnoreWallHit) m_Owner.SetHitCheckWall(false);

				// An animation name containing "run" replaces the id that the smoke check compares
				// against. Any other name is ignored.
				if(info.anmName.Contains("run"))
				{
					m_AnimId = info.anmName;
				}
			}
		}

		//親の処理をよぶ.
		base.OnBegin();
	}

	/// <summary>
	/// 終了処理.
	/// </summary>
	/// <<!>> 派生先で制御しながらオーバーライドされることを想定した設計.
	public override void OnEnd()
	{
		//親の処理をよぶ.
		base.OnEnd();

        // 終了時には必ず左を向かせるようにする.
        if (m_Owner.element.GetOperationType() == appObject.OperationType.MOVE_RIGHT)
        {
            // A boss that was moving right is switched back to MOVE_LEFT and turned to face left,
            // so whatever action follows starts facing left.
            m_Owner.element.SetOperationType(appObject.OperationType.MOVE_LEFT);
            m_Owner.SetDispDircLeft();
        }

		// This is the counterpart to the wall-check disable in OnBegin.
		if(m_IgnoreWallHit) m_Owner.SetHitCheckWall(true);
    }
}

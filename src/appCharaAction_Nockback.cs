/*
 * Pushes a hit character back along the ground, then returns it to NUT. OnBegin plays the damage
 * animation and reads the strength from the action's work string. The nested Execute class turns
 * that strength into a push direction away from the attacker, plus a start speed and a brake. Each
 * Update of the action steps Execute, which slows the speed. When the speed drops below 0.1,
 * Execute stops and the action requests NUT. A hit arriving during GUARD is passed to the guard
 * action instead of starting a knockback.
 */
using XeSys;

using System;

using UnityEngine;

/** Nockback */
public class appCharaAction_Nockback : appCharaAction
{
	// Params ---------------------------------------

	//ノックバックの挙動
	protected Execute m_Nockback = new Execute();

	// Functions ------------------------------------

	/** コンストラクタ */
	public appCharaAction_Nockback( appChara owner ) : base( "nockback", Type.NOCKBACK, owner )
	{
		// Priority 1 is passed on to the base action.
		m_Priority = 1;
		m_Nockback.SetOwner( owner );
		SetSame( true ); //自分にも戻れるように
	}

	/** ステートに入った初回 */
	public override bool Initialize( sysActionController controller )
	{
		if( !base.Initialize( controller ) ) return false;
		return true;
	}

	/** 解放 */
	public override void Release()
	{
		base.Release();
	}

	/** 実行 */
	public override void Update()
	{
		base.Update();

		// Execute.Update returns false once the push has slowed to a stop, which ends the
		// knockback.
		if( !m_Nockback.Update() )
		{
			m_Owner.RequestAction( Type.NUT );
			return;
		}
	}

	/** 他のアクションに遷移できるか */
	public override bool IsActionChangeTo( Type actionType )
	{
		//フラグによる制限
		if( !base.IsActionChangeTo( actionType ) ) return false;

		//相手の攻撃でのけぞった場合の落下処理
		if( actionType == Type.FALL ) return false;

		return true;
	}

	/** 他のアクションから遷移できるか */
	public override bool IsActionChangeFrom( Type actionType )
	{
		//フラグによる制限
		if( !base.IsActionChangeFrom( actionType ) ) return false;

		//ガード中ならのけぞりへ
		if( actionType == Type.GUARD )
		{
			// A hit taken while guarding applies the knockback through the guard action with the
			// same mode, and the change to knockback is refused.
			appCharaAction_Guard guard = m_Owner.GetAction() as appCharaAction_Guard;
			if( guard != null )
			{
				guard.Nockback( (Execute.Mode)GetWorkStringToInt() );
			}
			return false;
		}
		// ANGER, BLOW, DEAD and START cannot be interrupted by a knockback.
		if( actionType == Type.ANGER ||
			actionType == Type.BLOW ||

			actionType == Type.DEAD ||
			actionType == Type.START )
		{
			return false;
		}

		//ダメージモーションが存在しないと遷移できない
		if( !m_Owner.HasAnim( appCharaAnim.DAMAGE ) ) return false;

		return true;
	}

	/** ステートが初めて変わる前の初期化がここに来る  ----------------------　[override] */
	public override void OnBegin()
	{
		base.OnBegin();

		//ノックバックモーション
		m_Owner.PlayAnim( appCharaAnim.DAMAGE, 1.0f );

		//ノックバック設定
		m_Nockback.SetMode( (Execute.Mode)GetWorkStringToInt() );
		// Begin must follow SetMode, because it picks the speed and brake from the mode.
		m_Nockback.Begin();

		//操作をリセット
		//  > 空中攻撃から振り替えったときに、最後に押した攻撃とみなされるのを回避
		m_Owner.SetOperationType( appObject.OperationType.ATTACK_1 );
		m_Owner.ResetOperationTime();
	}

	/** ステートが終わって変わった直後に呼ばれる  ------------------------　[override] */
	public override void OnEnd()
	{
		base.OnEnd();

		m_Nockback.End();
	}

	/** アクションの通知 */
	public override void SendAction()
	{
		// The parameters are hit stop times 100 as an int (0.15 gives 15), the mode, and 1 if the
		// push goes toward positive x.
		int[] param = new int[]{ (int)( m_Owner.GetHitStop() * 100 ), (int)m_Nockback.GetMode(), m_Nockback.GetDirc().x > 0 ? 1 : 0, };

		appBattleEvent.instance.ObjectActionPosDirc( appBattleEvent.ReceiverGroup.OTHERS, m_Owner.elementBase, (int)actionType, m_Owner.GetBaseObjectLayerPos(), m_Owner.GetDispDirc().x > 0 ? true : false, param );
	}
	
	/** ノックバックの挙動制御 */
	public class Execute
	{
		public enum Mode
		{
			/// <summary>
			/// NONE is set by End. Begin does not change the speed for NONE, so after an End the
			/// speed stays 0 and the next Update stops at once.
			/// </summary>
			NONE	= -1,
			SMALL	= 0,
			MIDDLE	= 1,
			LARGE	= 2,
			SSMALL	= 3,
		};
		
		/// <summary>
		/// Public static tuning values for SSMALL: the start speed, and the brake as a fraction of
		/// that speed.
		/// </summary>
		static public float s_SSMALLForSpd = 10.0f;
		static public float s_SSMALLBrkRate = 0.6f;
		
		// Params -----------------------------------
		
		private appChara m_Owner;
		private Mode m_Mode;
		private Vector3 m_Dirc		= Vector3.zero;
		
		//移動距離基準の挙動
		private float m_ForwardSpeed	= 10.0f;
		/// <summary>
		/// These are only the first values. Begin overwrites both for SMALL, MIDDLE, LARGE and
		/// SSMALL.
		/// </summary>
		private float m_Break 			= 0.95f;
		
		
		// Functions --------------------------------
	
		public Execute(){}

		/** オーナーの設定 */
		public void SetOwner( appChara owner ){ m_Owner = owner; }

		/** モード設定 */
		public void SetMode( Mode mode ){ m_Mode = mode; }
		public Mode GetMode(){ return m_Mode; }

		/** 向きの指定 */
		public void SetDirc( Vector3 dirc ){ m_Dirc = dirc; }
		public Vector3 GetDirc(){ return m_Dirc; }

		/** 開始 */
		public void Begin()
		{
			appObject.DamageMessageRegister damageReg = m_Owner.GetDamageMessageRegister();
			if( damageReg.sender != null )
			{
				// The push goes away from the sender along x. If both have the same x, the push
				// goes left. With no sender, the push goes opposite to the facing direction.
				m_Dirc = ( damageReg.sender.GetPos().x < m_Owner.GetPos().x ) ? Vector3.right : Vector3.left;
			}
			else
			{
				m_Dirc = m_Owner.GetDispDirc() * -1;
			}
			
			//吹っ飛び設定  //吹っ飛びはスピードとフレームで記載しなければ、多少のブレが出る
			//微調整が必要な場合は、実機を参考にすること（ブレが大きいため
			if( m_Mode == Mode.SMALL )
			{
				// SMALL starts at 20 with a brake of 6. MIDDLE starts at 40 with a brake of 8.
				// LARGE starts at 60 with a brake of 6.
				m_ForwardSpeed = 20.0f;
				m_Break = m_ForwardSpeed * 0.3f;
			}
			else if( m_Mode == Mode.MIDDLE )
			{
				m_ForwardSpeed = 40.0f;
				m_Break = m_ForwardSpeed * 0.2f;
			}
			else if( m_Mode == Mode.LARGE )
			{
				m_ForwardSpeed = 60.0f;
				m_Break = m_ForwardSpeed * 0.1f;
			}
			else if( m_Mode == Mode.SSMALL )
			{
				m_ForwardSpeed = s_SSMALLForSpd;
				m_Break = m_ForwardSpeed * s_SSMALLBrkRate;
			}
		}

		/** 停止 */
		public void End()
		{
			m_Mode = Mode.NONE;

			m_ForwardSpeed = 0.0f;
		}

		/** 更新 */
		public bool Update()
		{
			// During hit stop only the direction is held. The speed is neither applied nor
			// reduced.
			if( m_Owner.IsHitStop() )
			{
				m_Owner.SetMoveDirc( m_Dirc );
				return true;
			}

			m_Owner.SetFowardSpeed( m_ForwardSpeed );
			m_Owner.SetMoveDirc( m_Dirc );
			// The brake is scaled by FrameRate, DeltaTime and the owner's timer rate. For SMALL
			// with FrameRate times DeltaTime at 1 and a timer rate of 1, the applied speeds are
			// 20, 14, 8 and 2, and the fourth update ends the push.
			m_ForwardSpeed -= m_Break * sysTimerManager.FrameRate * sysTimerManager.DeltaTime * m_Owner.timerRate;

			if( m_ForwardSpeed < 0.1f ) { End(); return false; }

			return true;
		}
	}
	
}

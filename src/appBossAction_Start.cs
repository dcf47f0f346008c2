//--------------------------------------------------------------------------
// ボスの開始用メッセージ.
//--------------------------------------------------------------------------
//［Header］
//［Source］
//--------------------------------------------------------------------------
// Include.
//--------------------------------------------------------------------------
using System;
using UnityEngine;

/// <summary>
/// クラス.
/// </summary>
public class appBossAction_Start : appBossAction
{
	//## クラス ##
	//## 変数 ##

	protected int m_CameraId = -1;

	//## プロパティ ##
	//## 変数(static) ##
	//## 関数(static) ##
	//## 関数 ##

	/// <summary>
	/// コンストラクタ.
	/// </summary>
	public appBossAction_Start( appChara owner ) : base("startAct", appBossAction.Type.START, owner )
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
		//親の処理をよぶ.
		base.Update();
		// アニメの終了をみてnutにする.

		bool endFlag = false;

		// The action also ends when no animation is playing at all, so an owner without an
		// entrance animation moves straight on instead of waiting here.
		if( m_Owner.IsAnimEnd() ) endFlag = true;
		else if( m_Owner.animation.GetAnim() == string.Empty ) endFlag = true;

		if( endFlag )
		{
			appCharaBoss tmp_boss = m_Owner as appCharaBoss;

			// Damage and attack hits are re-enabled only for bosses flagged as displayable. Other
			// owners go to NUT with their hit flags unchanged.
			if( tmp_boss != null && tmp_boss.isEnableDisp )
			{
				m_Owner.SetDamageHitEnable( true );
				m_Owner.SetAttackHitEnable( true );
			}

			// Whenever the end condition is met, the owner is sent to NUT.
			m_Owner.RequestAction( appCharaAction.Type.NUT );
        }
    }

    /// <summary>
    /// アクション変更可能か(自分からチェック).
    /// </summary>
    /// <<!>> 派生先で制御しながらオーバーライドされることを想定した設計.
    public override bool IsActionChangeTo( appBossAction.Type actionType )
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
	public override bool IsActionChangeFrom( appBossAction.Type actionType )
	{
		//親の処理をよぶ.
		if( base.IsActionChangeFrom(actionType) == false )
		{
			return false;
		}

		return true;
    }

	/// <summary>
	/// 更新を止めるか.
	/// </summary>
	public override bool IsUpdatePause()
	{
		// This always answers false, so this action never asks for its update to be paused.
		return false;
    }

	/// <summary>
	/// 開始処理.
	/// </summary>
	/// <<!>> 派生先で制御しながらオーバーライドされることを想定した設計.
	public override void OnBegin()
	{
		//親の処理をよぶ.
		base.OnBegin();

        // An owner that is not an appCharaBoss skips the entrance entirely and is sent directly to
        // NUT in the else branch.
        appCharaBoss tmp_boss = m_Owner as appCharaBoss;

		if( tmp_boss != null )
		{
			if( tmp_boss.isEnableDisp )
			{
				// realtimeshadowのcharaはcullingPlaneを持つので、表示を切ることができない
				// csgameと合わせて表示を切る動作のみ行う
				if( !(m_Owner is appCharaBossCastle) )
				{
					m_Owner.SetDisp( true );
				}

				// An owner with OPTION_NOT_BOSS skips the entrance: its hits are enabled and it
				// asks for NUT at once, but only when it is displayable.
				if( m_Owner.element.IsOption( appObjectElement.OPTION_NOT_BOSS ) )
				{
					m_Owner.SetDamageHitEnable( true );
					m_Owner.SetAttackHitEnable( true );
					m_Owner.RequestAction( appCharaAction.Type.NUT );
				}
			}

			if( !m_Owner.element.IsOption( appObjectElement.OPTION_NOT_BOSS ) )
			{
				// Owners without OPTION_NOT_BOSS play the roar animation, or "appear" if they are
				// a boss act group.
				string anmId = appCharaAnim.ROAR;

				// 登場予定ボス.
				if( m_Owner is appCharaBossActGrp )
				{
					anmId = "appear";
				}
				m_Owner.PlayAnim( anmId );
			}

			if( tmp_boss != null )
			{
				// The camera focus pushed here is popped in OnEnd, so the two calls must stay
				// paired.
				tmp_boss.CameraPushFocus();
			}
		}
		else
		{
			// Non-boss owners still reach the OBJECT_APPEAR gambit notification below.
			m_Owner.RequestAction( appCharaAction.Type.NUT );
		}

		//---------------------------
		// ギミックイベントに通知.
		//---------------------------

		m_Owner.element.OnGambitEvent( appGambitCondition.Type.OBJECT_APPEAR );
	}

	/// <summary>
	/// 終了処理.
	/// </summary>
	/// <<!>> 派生先で制御しながらオーバーライドされることを想定した設計.
	public override void OnEnd()
	{
		//親の処理をよぶ.
		base.OnEnd();

		// Closing the entrance marks the boss as appeared and initializes its anger gauge. It also
		// reports the start over the sync connection, using the action type as an int.
		if(boss != null)
		{
			// 登場済みフラグ設定.
			boss.SetAppearedFlagOn();

			// 登場用生成位置登録.
			if(isBossActGrp)
			{
				// This registers the group's appear position. Run's OnBegin later passes
				// bossActGrp.appearPos to GetMoveDstPos when computing its destination.
				bossActGrp.SetRegisterAppearPos();
			}

			// ゲージ.
			boss.InitializeAngerBar();

			appCharaBoss.ConnectSyncStart( boss, (int)actionType );

			if( boss != null )
			{
				boss.CameraPopFocus();
			}
		}
	}
}

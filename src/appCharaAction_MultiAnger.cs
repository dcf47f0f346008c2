/*
 * Runs the anger attack as a variant of the multi-attack action, keeping the owner invincible for
 * every frame it runs. It picks an attack id with a level suffix when a parameter for that id
 * exists. It plays the attack animation either as a single clip or as a clip with a "_start"
 * suffix. OnBegin plays a sound effect on the default layer, spawns a start effect on the head
 * bone and calls the element's ActuateAnger, then resets the operation time. Each override calls
 * the base class first, so the multi-attack setup happens before these additions.
 */
using UnityEngine;

// グレン専用のアクション「怒り」.

public class appCharaAction_MultiAnger : appCharaAction_MultiAttack
{
    public appCharaAction_MultiAnger( appChara owner ) : base( "anger", appCharaAction.Type.ANGER, owner )
	{
	}
	
	public appCharaAction_MultiAnger( string name, Type actType, appChara owner ) : base( name, actType, owner )
	{
	}
	
    public override bool Initialize( sysActionController controller )
	{
        if( !base.Initialize( controller ) )
		{
			return	false;
		}
		return	true;
	}

	public override void Release()
	{
		base.Release();
	}

	public override void Update()
	{
		base.Update();

		// Invincibility is set again on each update after the base update, not only once in
		// OnBegin.
		m_Owner.SetInvin( 1 );
	}

    // アクション切り替え可能かどうか.
    public override bool IsActionChangeTo( appCharaAction.Type actionType )
	{
		if( !base.IsActionChangeTo( actionType ) )
		{
			return	false;
		}

		return	true;
	}

    
    // アクション切り替え可能かどうか.
    public override bool IsActionChangeFrom( appCharaAction.Type actionType )
	{
		if( !base.IsActionChangeFrom( actionType ) )
		{
			return	false;
		}

		

		return	true;
	}

	//-------------------------------.
	// 小技ID取得.
	//-------------------------------.
	protected override string GetBaseAttackId()
	{
		return appObject.ATTACKID_ANGER;
	}

	//-------------------------------.
	// 小技ID取得.
	//-------------------------------.
	protected override string GetAttackId()
	{
		// Returns the base id with a "_lv1" or "_lv2" suffix when a parameter with that id exists,
		// else the base id. A missing player operation also falls back to the base id.
		string baseId = GetBaseAttackId();

		if( baseId == null ){
			return null;
		}

		appTeamPlayer.Operation ope = m_Owner.GetPlayerOperation();

		if( ope != null )
		{
			int lv = ope.GetWeaponLv( m_Owner.GetWeaponType() );
			
			// Only the maximum weapon level maps to 2, and every other level, including 0, maps to
			// 1. For example, base id X at the maximum level becomes X + "_lv2".
			if( lv == appTeamPlayer.Operation.WEAPON_LV_MAX )
			{
				lv = 2;
			}else
			{
				lv = 1;
			}
			
			string attackId = baseId + "_lv" + lv;
			
			// If no parameter is registered under the suffixed id, the base id below is used
			// instead.
			if( IsAttackParam( attackId ) )
			{
				return attackId;
			}
		}

		return baseId;
	}

	//-------------------------------.
	// 攻撃アニメ再生処理.
	//-------------------------------.
	protected override bool PlayAttackAnm( appObject.AttackParam attackParam, bool combo )
	{
		// パラメータで指定してあるアニメーション名.
		string attackAnm = attackParam.param.anmName;

		// 一回の特殊の場合は_startついているパターンがある.
		if( !m_Owner.HasAnim( attackAnm ) )
		{
			// If the clip named in the parameter is missing, the name with "_start" appended is
			// tried and the mode becomes DIVIDE. When the named clip exists, the mode is ONEOF.
			attackAnm += "_start";
			m_Mode = Mode.DIVIDE;

			// それでもアニメーションが存在しないのは異常.
			if( !m_Owner.HasAnim( attackAnm ) ){
				appDebugMenu.LogError( "攻撃モーションが存在しません > " + m_Owner.GetId() + ": anm=" + attackAnm );
				// Returning false here leaves the mode set to DIVIDE and plays no animation.
				return false;
			}
		}else
		{
			m_Mode = Mode.ONEOF;
		}

		// Combo state is cleared before the clip starts; the combo argument is not read here.
		m_Owner.ClearAttackCombo();

		m_Owner.PlayAnim( attackAnm, 1.0f );

		return true;
	}

	//-------------------------------.
	public override void OnAction( object obj )
	{
		base.OnAction( obj );
	}

	//-------------------------------.
	public override void OnBegin()
	{
		base.OnBegin();

		// 無敵状態にする.
		m_Owner.SetInvin( 1 );

		if( m_Owner.IsDefaultLayer() )
		{
			// 効果音再生.
			appSoundManager.instance.PlaySE( "spAttack" );
		}

		// 怒り発動.
		{
			GameObject o = NGUIUtil.FindChildAll( m_Owner.transform, "b_head" );
			// The effect is attached only when a child named "b_head" is found somewhere under the
			// owner.
			if (o != null)
			{
				appEffectFactory.Create( "eff_special_start", o.transform, true, false );
			}
		}

		// 通常攻撃に付加された怒りエフェクト除去
		if( m_Owner.element != null )
		{
			m_Owner.element.ActuateAnger();
		}

		// リセット.
		m_Owner.ResetOperationTime();
	}

	//-------------------------------.
	public override void OnEnd()
	{
		base.OnEnd();
	}
}

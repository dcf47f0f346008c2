/*
 * Runs a follower to the right at forward speed 5 after an assist, with the run animation looping.
 * Each update compares the move direction with the direction toward the leader's follow position.
 * Once they differ by more than 60 degrees (dot below 0.5), it requests NUT.
 */
using UnityEngine;

//----------------------------------------
// 子分アクション「アサイン」.
//----------------------------------------
public class appCharaKobunAction_AssistAfter : appCharaKobunAction
{
    public appCharaKobunAction_AssistAfter( appChara owner ) : base( "assistAfter", Type.ASSIST_AFTER, owner )
	{
	}

    // 初期化.
    public override bool Initialize( sysActionController controller )
	{
        if( !base.Initialize( controller ) )
		{
			return	false;
		}

		return	true;
	}

	// 解放.
	public override void Release()
	{
		base.Release();
	}

	// 更新.
	public override void Update()
	{
		base.Update();

		appCharaKobun kobun = m_Owner as appCharaKobun;
		if( kobun != null ){
			Vector3 baseVec = kobun.GetMoveDirc();

			Vector3 dist = kobun.GetPosToLeader() - kobun.GetPos();
			
			baseVec.Normalize();
			dist.Normalize();
			
			// Both vectors are normalized first, so the dot product is the cosine of the angle
			// between them. For example, a follow position straight behind gives -1, and one
			// straight ahead gives 1.
			float dot = Vector3.Dot( baseVec, dist );
			if( 0.5f > dot ){
				m_Owner.RequestAction( (int)( appCharaKobunAction.Type.NUT ) );
			}
		}

		// The speed is set even on the frame NUT is requested.
		m_Owner.SetFowardSpeed( 5.0f );
	}

	//-------------------------------.
	public override void OnBegin()
	{
		base.OnBegin();

        // 移動方向の初期化
        m_Owner.SetMoveDirc( Vector3.right );

        // 表示向きの初期化.
        m_Owner.SetDispDirc( Vector3.right );

		m_Owner.PlayAnim( appCharaAnim.RUN, 1.0f, true );
	}

	//-------------------------------.
	public override void OnEnd()
	{
		base.OnEnd();
	}
};

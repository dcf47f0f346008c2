/*
 * Moves a follower toward a team it helps, which is passed in as the action's work object, before
 * the assist itself. OnBegin aims at a point 5 units left of the owner. When available, it
 * replaces that point with the rightmost object of the team's player leader plus the owner's layer
 * offset, then faces the target. Each update runs at speed 5 and re-reads the target. It switches
 * to ASSIST when the body touches a stage bound, or when the target lies behind the facing
 * direction.
 */
using UnityEngine;

//----------------------------------------
// 子分アクション「アサイン」.
//----------------------------------------
public class appCharaKobunAction_AssistBefore : appCharaKobunAction
{
	private appTeam m_HelpTeam = null;

	/// <summary>
	/// Point the follower runs to; it is refreshed each update from the helped team and otherwise
	/// keeps its OnBegin value.
	/// </summary>
	private Vector3 m_TargetPos = Vector3.right * 0.0f;

	public appCharaKobunAction_AssistBefore( appChara owner ) : base( "assistBefore", Type.ASSIST_BEFORE, owner )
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

		m_Owner.SetFowardSpeed( 5.0f );

		{
			appStageSetting stageSetting = m_Owner.element.GetStageSetting();

			if( stageSetting != null )
			{
				float posX = m_Owner.GetBaseObjectLayerPos().x;
				float radius = m_Owner.GetBodyRadius();
				float left = stageSetting.GetMostLeftPos();
				float right = stageSetting.GetRightPos();
				// The body radius extends the position on both sides. For example, x 9.2 with
				// radius 1 and right bound 10 gives 10.2, which already counts as touching.
				if( posX - radius <= left || posX + radius >= right )
				{
					m_Owner.RequestAction( (int)( appCharaKobunAction.Type.ASSIST ) );
					return;
				}
			}
		}
		
		Vector3 pos = m_Owner.GetPos();
		
		if( m_HelpTeam != null ){
			appObjectElement target = m_HelpTeam.GetPlayerLeader().GetObjectMostRight();
			if (target !=null)
			{
				Vector3 targetPos = target.GetBaseObjectLayerPos();
				m_TargetPos = targetPos + m_Owner.GetObjectLayer().offset;
			}
		}

		Vector3 dist = m_TargetPos - pos;
		
		// A target behind the facing direction means it has been reached or passed. For example,
		// facing right with dist.x -0.2 requests ASSIST.
		if( m_Owner.IsDispDircRight() ){
			if( 0.0f > dist.x ){
				m_Owner.RequestAction( (int)( appCharaKobunAction.Type.ASSIST ) );
			}
		}else
		{
			if( 0.0f < dist.x ){
				m_Owner.RequestAction( (int)( appCharaKobunAction.Type.ASSIST ) );
			}
		}
	}

	//-------------------------------.
	public override void OnBegin()
	{
		base.OnBegin();

		// The work object must be an appTeam or null, since an explicit cast of any other type
		// throws.
		m_HelpTeam = (appTeam)( GetWork() );
		m_TargetPos = m_Owner.GetPos();
		// Default target, used when there is no team or leader object, so the follower then faces
		// and runs left.
		m_TargetPos.x -= 5.0f;

		if( m_HelpTeam != null ){
			appObjectElement target = m_HelpTeam.GetPlayerLeader().GetObjectMostRight();
			if (target !=null)
			{
				Vector3 targetPos = target.GetBaseObjectLayerPos();
				m_TargetPos = targetPos + m_Owner.GetObjectLayer().offset;
			}
		}

		if( m_TargetPos.x > m_Owner.GetPos().x )
		{
			m_Owner.SetMoveDirc( Vector3.right );
			m_Owner.SetDispDirc( Vector3.right );
		}else
		{
			m_Owner.SetMoveDirc( Vector3.left );
			m_Owner.SetDispDirc( Vector3.left );
		}

		m_Owner.PlayAnim( "run" );
	}

	//-------------------------------.
	public override void OnEnd()
	{
		base.OnEnd();
	}
};

/*
 * Spawns weather projectiles around the local player's party and, while the weather is rain, gives
 * a rain condition to team members near each live projectile. Update drives everything, and only
 * after SetWeather has chosen a weather and only for a local team. It adds frame time until the
 * weather's interval is reached, then Generate spawns one projectile and stores it in
 * m_Projectile. Whenever a stored projectile dies, the rain condition is cleared from every member
 * and then reapplied around the projectiles still alive. Initialize must run before Update,
 * because it fetches the object layer and creates the element that owns the spawned projectiles.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Scripts/Application/Weather/appWeatherController")]
public class appWeatherController
{
	private appObjectElement m_ObjectElement = null;
	private appObjectLayer m_ObjectLayer = null;
	private appTeam m_Team = null;
	private appWeatherParam.Data m_CurrentWeather = null;
	private float m_Time = 0.0f;
	private List<appProjectile> m_Projectile = new List<appProjectile>();

	public appWeatherController( appTeam team )
	{
		m_Team = team;
	}

	public void Initialize()
	{
		// A weather being active means members may still carry the rain condition, so it is
		// stripped before the state is reset.
		if( m_CurrentWeather != null ){	ClearBuf_RainAll();	}
		m_ObjectLayer = m_Team.GetObjectLayer();
		m_CurrentWeather = null;
		m_Time = 0.0f;
		// A fresh element is created on each Initialize and passed as the owner of every
		// projectile this controller creates.
		m_ObjectElement = new appObjectElement();
	}

	public void Release()
	{
	}

	public void Update()
	{
		if( ( m_CurrentWeather != null ) && m_Team.isLocal ){
			m_Time += sysTimerManager.DeltaTime;
			// Generate resets m_Time to zero before any of its early returns, so the interval
			// restarts even when nothing spawns.
			if( m_Time >= m_CurrentWeather.interval ){	Generate();	}
			if( m_Projectile.Count > 0 ){
				for( int i=0;i<m_Projectile.Count;i++ ){
					if( m_Projectile[i].IsDead() ){
						ClearBuf_RainAll();
						// Stepping back keeps the element that shifts into slot i from being
						// skipped on the next pass.
						m_Projectile.RemoveAt( i );--i;
					}
				}
				if( m_CurrentWeather.type == appCommonParam.WeatherType.RAIN ){
					for( int i=0;i<m_Projectile.Count;++i ){	ApplyBuf_Rain( m_Projectile[i] );	}
				}
			}
		}
	}

	public void SetWeather( int type )
	{
		m_CurrentWeather = appWeatherParam.GetData( type );
	}

	protected void Generate()
	{
		m_Time = 0.0f;
		appTeamPlayer player = appTeamManager.localPlayer;
		if( player == null ){	return;	}
		int memberCount = player.GetMemberCount();
		// The integer overload of Random.Range excludes its upper bound, so for three members the
		// index is 0, 1 or 2.
		appTeamPlayer.Member member = player.GetMember( Random.Range( 0, memberCount ) );
		if( member == null ){	return;	}
		appCharaElement element = member.GetElement();
		if( element == null ){	return;	}
		appObject charaObj = element.GetOwner();
		if( charaObj == null ){	return;	}
		Vector3 pos = charaObj.GetPos();
		// The spawn x is moved by a random amount between -leftRange and rightRange; for example,
		// 2 and 3 give an offset from -2 to 3.
		pos.x += Random.Range( -m_CurrentWeather.leftRange, m_CurrentWeather.rightRange );
		Vector3 targetPos = pos;
		// The target is one unit to the side of the spawn point; for any other launch type the
		// target equals the spawn point.
		if( m_CurrentWeather.launchType == appCommonParam.WeatherLaunchType.LEFT_INJECT ){
			targetPos.x -= 1.0f;
		}
		else if( m_CurrentWeather.launchType == appCommonParam.WeatherLaunchType.RIGHT_INJECT ){
			targetPos.x += 1.0f;
		}
		appDebugMenu.Log( "飛び道具生成 天候は「" + m_CurrentWeather.comment + "」 : pos[" + pos + "], targetPos[" + targetPos + "], m_CurrentWeather.ProjectileId[" + m_CurrentWeather.projectileId + "]" );
		var proj = appProjectileManager.instance.CreateProjectileTargetAlly( m_ObjectLayer, m_ObjectElement, pos, targetPos, m_CurrentWeather.projectileId );
		if( proj != null ){
			proj.ThroughOwnerCheck = true;
			
			var questData = appStageParam.GetDataFromQuestId( appCommon.instance.battleInfo.questData.GetId() );
			if( questData != null ){
				var attr = questData.GetAttrs();
				if( attr != null )
				{
					// Only the quest's first attribute is applied to the projectile.
					proj.SetAttackAttribute( attr[0] );
				}
			}
			proj.SetDamageMarginPow( 0, 0 );
			proj.SetFloorCheckMask(new List<sysHitObject.Category>{sysHitObject.Category.STAGE});
			m_Projectile.Add( proj );
		}
	}

	protected void ApplyBuf_Rain( appProjectile projectile )
	{
		Vector3 pos = projectile.GetPos();
		Vector3 leftPos = pos;
		leftPos.x -= 1.0f;
		leftPos.y -= 2.0f;
		Vector3 rightPos = pos;
		rightPos.x += 1.0f;
		rightPos.y += 2.0f;
		foreach( var player in m_Team.GetPlayers() ){
			if( player == null ){	continue;	}
			int memberCount = player.GetMemberCount();
			for( int i = 0 ; i < memberCount ; ++i ){
				appTeamPlayer.Member member = player.GetMember( i );
				if( member == null ){	continue;	}
				appCharaElement element = member.GetElement();
				if( element == null ){	continue;	}
				appObject charaObj = element.GetOwner();
				if( charaObj == null ){	continue;	}
				Vector3 charaPos = charaObj.GetPos();
				// Only x is compared, so the band is pos.x ± 1; for a projectile at x=5, members
				// at 4 to 6 get rain and a member at 3.5 loses it.
				if( charaPos.x < leftPos.x ){
					ClearBuf_Rain( charaObj );
					continue;
				}
				if( rightPos.x < charaPos.x ){
					ClearBuf_Rain( charaObj );
					continue;
				}
				// Checking first keeps the condition from stacking on each frame's pass.
				if( charaObj.condition.HasType( appCondition.Type.WEATHER_RAIN ) ){	continue;	}
				// The duration is float.MaxValue, so the condition lasts until ClearBuf_Rain
				// removes it.
				charaObj.condition.Add( appCondition.SENDER_WEATHER, appCondition.AddMode.RATE, appCondition.Type.WEATHER_RAIN, float.MaxValue, 0.5f );
			}
		}
	}

	protected void ClearBuf_RainAll()
	{
		foreach( var player in m_Team.GetPlayers() ){
			if( player == null ){	continue;	}
			int memberCount = player.GetMemberCount();
			for( int i = 0 ; i < memberCount ; ++i ){
				appTeamPlayer.Member member = player.GetMember( i );
				if( member == null ){	continue;	}
				appCharaElement element = member.GetElement();
				if( element == null ){	continue;	}
				appObject charaObj = element.GetOwner();
				if( charaObj == null ){	continue;	}
				ClearBuf_Rain( charaObj );
			}
		}
	}

	protected void ClearBuf_Rain( appObject charaObj )
	{
		if( charaObj.condition.HasType( appCondition.Type.WEATHER_RAIN ) == false ){	return;	}
		// Only the RATE-mode WEATHER_RAIN entry found by this lookup is removed; if none is found,
		// the object is left unchanged.
		appCondition.Param param = charaObj.condition.GetParam( -1, appCondition.AddMode.RATE, 0.0f, appCondition.Type.WEATHER_RAIN );
		if( param == null ){	return;	}
		charaObj.condition.Remove( param );
	}
}

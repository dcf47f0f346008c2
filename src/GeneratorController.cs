/*
 * Spawns child projectiles from a parent projectile according to one generator parameter set. The
 * constructor copies the shot count, the delay, the fire type and an offset table, and Start arms
 * the generator. Update is fed the frame's elapsed time, counts down the delay and calls Fire.
 * Fire works out a spawn point and a target, asks appProjectileManager for a projectile, and
 * increments m_FiredNum. When m_FiredNum reaches the shot count, isEnd is set, and the next Update
 * sets isDelete, so the states run in order: idle, started, ended, deleted.
 */
using UnityEngine;

public class GeneratorController{
	private int m_DataIdx = -1;									// 親のcreateData内のIndex
	private bool m_IsStart = false;								// スタートフラグ
	private bool m_IsEnd = false;								// 生成し終わったらオン.
	private bool m_IsDelete = false;							// 完全終了フラグ.
	private float m_Elapse = 0.0f;								// 経過時間
	private int m_FiredNum = 0;									// 生成済み数.
	private Vector3[] m_OffsetTbl = null;						// 生成座標オフセットテーブル.
	private appProjectileParam.Data.GeneratorParam m_Data = null;
	private float m_Delay = 0.0f;
	private int m_FireMax = 0;
	private appProjectileParam.Data.GeneratorParam.FireType m_FireType = 
		appProjectileParam.Data.GeneratorParam.FireType.ENEMY_POS;
	private appProjectile m_Parent;

	// Member
	/// <summary>
	/// StartしているかのGetter.
	/// </summary>
	public bool isStart{ get{ return m_IsStart; }}
	/// <summary>
	/// Generatorが終了しているかのGetter.
	/// </summary>
	public bool isEnd{ get{ return m_IsEnd; }}
	/// <summary>
	/// Generatorが完全終了しているかのGetter.
	/// </summary>
	public bool isDelete{ get{ return m_IsDelete; }}
	/// <summary>
	/// 生成済みの数.
	/// </summary>
	public int firedNum{ get{ return m_FiredNum; }}
	/// <summary>
	/// dataIndex
	/// </summary>
	public int dataIdx{ get { return m_DataIdx; } }
	/// <summary>
	/// 所属するprojectileのIDにこれを足して、
	/// 生成する弾にも親のIDの影響が出るようにする. 
	/// </summary>
	public int ProjectileIDOffset { get; set; }
	
	/// <summary>
	/// コンストラクタ
	/// </summary>
	/// <param name="data"></param>
	public GeneratorController( int idx, appProjectileParam.Data.GeneratorParam data, appProjectile parent )
	{
		// With null or disabled data the fields keep their defaults (m_Data null, m_DataIdx -1)
		// and Reset is skipped, so Update never fires.
		if( data == null || data.IsEnable() == false )
		{ return; }

		m_Data = data;
		m_DataIdx = idx;
		m_FireMax = m_Data.fireNum;
		m_Delay = m_Data.fireDelay;
		m_Parent = parent;
		// The table is built for the parent's facing, and Fire reads entry m_FiredNum from it, one
		// entry per shot.
		m_OffsetTbl = m_Data.CreateOffsetTable(m_Parent.isLeftDirc);
		m_FireType = m_Data.fireType;
		m_IsDelete = false;

		// Reset does not touch m_IsDelete, which is why the line above sets it explicitly.
		Reset();
	}

	/// <summary>
	/// リセットする.
	/// </summary>
	public void Reset()
	{
		m_IsStart = false;
		m_IsEnd = false;
		m_Elapse = 0.0f;
		m_FiredNum = 0;
		// Any ID offset assigned earlier is lost here, so it has to be set again after every
		// Reset.
		ProjectileIDOffset = 0;
	}
	
	/// <summary>
	/// Generatorを発動する.
	/// </summary>
	public void Start(bool isImmediate)
	{
		m_IsStart = true;
		// Restarting clears the end and delete flags but not m_FiredNum, so call Reset first if
		// the full count should fire again.
		m_IsDelete = m_IsEnd = false;
		m_Elapse = 0.0f;
		// Preloading the timer with the delay makes the first timed Update fire at once.
		if( isImmediate )
		{ m_Elapse = m_Delay; }
	}

	/// <summary>
	/// Generator処理.
	/// </summary>
	/// <param name="elapse"></param>
	public void Update( float elapse )
	{
		if( m_IsDelete )
		{ return; }

		// Going from ended to deleted costs one extra Update, so isEnd can be seen for one frame
		// before isDelete.
		if( m_IsEnd )
		{ m_IsDelete = true; return; }

		if( m_IsStart == false || m_IsEnd )
		{ return; }

		if( m_Data == null || m_Data.IsEnable() == false )
		{ return; }

		//------------------------------------------------------
		// 発射開始.
		if( m_FireType == appProjectileParam.Data.GeneratorParam.FireType.ARROUND_X )
		{
			// ARROUND_X fires once on the first trigger and twice on each later one, with the
			// second shot only while below the maximum. With a count of 5 the triggers fire 1,
			// then 2 and 3, then 4 and 5.
			m_Elapse += elapse;
			if( m_Elapse >= m_Delay )
			{
				// 2回撃つ.
				if( m_FiredNum > 0 )
				{	// 最初は1回.
					Fire();
					if( m_FiredNum < m_FireMax )
					{
						Fire();
					}
				}else{
					Fire();
				}
				// The timer is zeroed rather than reduced by the delay, so any overshoot past the
				// delay is dropped.
				m_Elapse = 0.0f;
			}
		}
		else if( m_Delay <= 0.0f )
        {
			// A delay of zero or less fires the whole count inside a single Update.
			for(int i = 0; i < m_FireMax; ++i )
            {
				Fire();
            }
		}
		else{
			// Otherwise one shot fires per interval. With a delay of 0.5 and frames of 0.2, the
			// third frame reaches 0.6 and fires, then the timer restarts at 0.
			m_Elapse += elapse;
			if( m_Elapse >= m_Delay )
			{
				Fire();
				m_Elapse = 0.0f;
			}
		}

		//------------------------------------------------------
		// 終了.
		if( m_FiredNum >= m_FireMax )
		{
			// Clearing isStart and setting isEnd lets the next Update mark the generator deleted.
			m_IsStart = false;
			m_IsEnd = true;
		}
	}

	// 発射.
	protected virtual void Fire()
	{
		if( m_Parent == null )
		{ return; }

		// pos keeps the parent's unmodified position, and CROSS later compares against it;
		// posOffset becomes the actual spawn point.
		Vector3 posOffset = m_Parent.GetPos();
		Vector3 pos = posOffset;
		Vector3 target = Vector3.zero;
		switch( m_FireType )
		{
		// ENEMY_POS leaves target at zero, and the direction block below fills it in.
		case appProjectileParam.Data.GeneratorParam.FireType.ENEMY_POS:	// 撃っている人の座標から.
			break;
		case appProjectileParam.Data.GeneratorParam.FireType.TARGET_ENEMY:	// 撃っている人の座標から.
			target = m_Parent.targetPos;
			// The random x offset shifts the target and lowers the spawn point by a quarter of it.
			// An offset of 2 gives target.x + 2 and spawn y - 0.5.
			float tmp_offsetx = Random.Range( m_Data.var1, m_Data.var2 );
            target.x += tmp_offsetx;
            posOffset.y -= tmp_offsetx * 0.25f;	// 当たり判定が少し後ろによるので.
			break;
		}

		if( m_OffsetTbl != null )
		{
			posOffset += m_OffsetTbl[m_FiredNum];
		}

		appObjectElement ownerElem = m_Parent.ownerElem;

		// 出現位置オフセットを追加.
		if( string.IsNullOrEmpty(m_Data.dstValue3) == false ) // stringで照合.
		{
			// The child name is dstValue3 followed by the two-digit shot index, for example "pt"
			// and shot 3 give "pt03". When that child is found, its world position replaces the
			// spawn point entirely, discarding the table offset and the y shift.
			string tmp_name = m_Data.dstValue3 + m_FiredNum.ToString("00");
			GameObject tmp_find = NGUIUtil.FindChildAll(ownerElem.gameObject, tmp_name);
			if( tmp_find != null )
			{
				posOffset = tmp_find.transform.position;
			}
		}

		// For every type except TARGET_ENEMY, the target is the spawn point plus a direction
		// vector.
		if( m_FireType != appProjectileParam.Data.GeneratorParam.FireType.TARGET_ENEMY )
		{
			Vector3 dstOffset = Vector3.zero;
			switch( m_Data.dstDir )
			{
			case appProjectileParam.Data.GeneratorParam.DstDirection.UP:
				dstOffset = Vector3.up;
				break;
			case appProjectileParam.Data.GeneratorParam.DstDirection.DOWN:
				dstOffset = -Vector3.up;
				break;
			case appProjectileParam.Data.GeneratorParam.DstDirection.RIGHT:
				dstOffset = Vector3.right;
				break;
			case appProjectileParam.Data.GeneratorParam.DstDirection.LEFT:
				dstOffset = -Vector3.right;
				break;
			case appProjectileParam.Data.GeneratorParam.DstDirection.RIGHT_UP:
				dstOffset = Vector3.right + Vector3.up;
				break;
			case appProjectileParam.Data.GeneratorParam.DstDirection.LEFT_UP:
				dstOffset = (-Vector3.right) + Vector3.up;
				break;
			case appProjectileParam.Data.GeneratorParam.DstDirection.RIGHT_DOWN:
				dstOffset = Vector3.right + (-Vector3.up);
				break;
			case appProjectileParam.Data.GeneratorParam.DstDirection.LEFT_DOWN:
				dstOffset = -(Vector3.right + Vector3.up);
				break;
			case appProjectileParam.Data.GeneratorParam.DstDirection.CROSS:// 基準Yと生成Yの差で斜め向きを決定.
				// CROSS takes x from dstValue1 and y from how far the spawn point was moved
				// vertically away from the parent. dstValue1 3 and a +1 y offset give (3, 1).
				dstOffset = Vector3.right * m_Data.dstValue1;
				dstOffset.y = posOffset.y - pos.y;
				break;

			case appProjectileParam.Data.GeneratorParam.DstDirection.SPREAD:{	// 範囲で拡散.
					// The integer overload gives 0 to 99, so per runs from 0 to 0.99, and the
					// angle lies between -dstValue1 and +dstValue1 degrees. With 30 and per 0.5
					// the angle is 0° and the direction is (1, 0).
					float per = Mathf.Clamp01( (Random.Range(0,100)*0.01f) );
					float r = Mathf.Lerp(-m_Data.dstValue1, m_Data.dstValue1, per)*Mathf.Deg2Rad;
					dstOffset.x = Mathf.Cos(r);
					dstOffset.y = Mathf.Sin(r);
				}
				break;
			case appProjectileParam.Data.GeneratorParam.DstDirection.SPREAD_CIRCLE:{
					// Angles are spaced by shot index. The last shot sits at (max-1)/max, so it
					// never reaches dstValue2: from 0 to 360 with 4 shots the angles are 0, 90,
					// 180 and 270.
					float per = (float)m_FiredNum / (float)m_FireMax;
					float r = Mathf.Lerp(m_Data.dstValue1, m_Data.dstValue2, per)*Mathf.Deg2Rad;
					dstOffset.x = Mathf.Cos(r);
					dstOffset.y = Mathf.Sin(r);
				}
				break;
            case appProjectileParam.Data.GeneratorParam.DstDirection.FOLLOW_PARENT: //親の方向.
                dstOffset = m_Parent.direction;
                break;
            }
			// Mirroring x for a left-facing parent also applies to FOLLOW_PARENT's copied
			// direction.
			if( m_Parent.isLeftDirc ){
				dstOffset.x *= -1.0f;
			}
			// UP aims at the parent's target when that target lies ahead in the facing direction,
			// and straight up otherwise.
			if( m_Data.dstDir == appProjectileParam.Data.GeneratorParam.DstDirection.UP )
			{
                Vector3 tmp_targetpos = m_Parent.targetPos;
                if( (m_Parent.isLeftDirc && tmp_targetpos.x < posOffset.x)
                        || (m_Parent.isRightDirc && tmp_targetpos.x > posOffset.x) )
                {
                    target = tmp_targetpos;
                }
                else
                {
                    target = posOffset + dstOffset;
                }
			}else{
				target = posOffset + dstOffset;
			}
		}

		// The ID is the base value, plus a random value in [0, projectileIdNum) because the int
		// overload excludes the maximum, plus ProjectileIDOffset when it is positive.
		long tmp_projectileid = m_Data.projectileId;
		if( m_Data.projectileIdNum > 0 )
		{// IDでランダムを作った場合は足しこみ.
			tmp_projectileid += Random.Range( 0, m_Data.projectileIdNum );
		}

		// ParentのIDの影響を取り込む.
		if( ProjectileIDOffset > 0 )
		{
			tmp_projectileid += ProjectileIDOffset;
		}

		appProjectile new_projectile = null;
		// The Enemy side needs an owner element and passes its owner object, while Ally passes the
		// element itself. For any other side nothing is created, but the shot still counts, so the
		// generator still ends.
		if( ownerElem != null && m_Parent.hitTargetSide == appProjectile.HitTargetSide.Enemy )
		{
			new_projectile = appProjectileManager.instance.CreateProjectile(
				m_Parent.objectLayer, ownerElem.GetOwner(), posOffset, target, tmp_projectileid );
		}
		else if( m_Parent.hitTargetSide == appProjectile.HitTargetSide.Ally )
		{
			new_projectile = appProjectileManager.instance.CreateProjectileTargetAlly(
				m_Parent.objectLayer, ownerElem, posOffset, target, tmp_projectileid );
		}
		if( new_projectile != null )
		{
			// The child copies the parent's state with this generator's damage rate, and it also
			// receives its shot index unless the parent has that one identifier.
			new_projectile.CopyForGenerate( m_Parent, m_Data.damageRate );
			if( m_Parent.OwnIdentifier() != 38100200L )
			{
				// プレイヤースキルには生成されたIndexを付与しない
				new_projectile.SetGeneratedIndex( m_FiredNum );
			}
		}
		
		// The count increments even when creation failed or the parent is missing, which keeps the
		// end condition reachable.
		m_FiredNum++;
	}
}

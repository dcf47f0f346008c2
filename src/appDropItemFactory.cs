/*
 * Spreads a reward of coins and crystal shards over time as individual drop items launched from
 * one spot. RequestCreate splits the totals into per-type CreateInfo counters, and Initialize
 * records the owner position and the floor height below it. Each time the manager calls Update and
 * the interval has elapsed, one or more items are spawned. Create picks a type through
 * DecideDropItemType, takes that type's next amount and asks appDropItemManager.instance to build
 * the item, then gives it a launch velocity. Once every counter is exhausted the factory marks
 * itself dead so the manager removes it.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Application/DropItem/appDropItemFactory")]
public class appDropItemFactory
{
	/// <summary>
	/// Spawn timing and pattern: interval is the seconds between spawns, and createTime is the span
	/// over which SIN_X sweeps its sine wave.
	/// </summary>
	public class CreateParam
	{
		public enum CreateType
		{
			RANDOM,
			SIN_X,
		}
		public CreateType createType;
		public float interval = 0.1f;
		public float createTime = 1.5f;
	}

	/// <summary>
	/// Counter that hands out a total in chunks of at most m_Value; for example total 25 with value
	/// 10 yields 10, 10, then 5, after which IsEnd is true and further calls return 0.
	/// </summary>
	public class CreateInfo
	{
		private int m_CreatedValue;
		private int m_TotalValue;
		private int m_Value;

		public CreateInfo( int totalValue, int value )
		{
			m_CreatedValue = 0;
			m_TotalValue = totalValue;
			m_Value = value;
		}

		public int Created
		{
			get { return m_CreatedValue; }
		}

		public int Total
		{
			get { return m_TotalValue; }
		}

		public bool IsEnd
		{
			get { return m_CreatedValue >= m_TotalValue; }
		}

		public int GetValue()
		{
			int createValue = m_TotalValue - m_CreatedValue;
			if( createValue > m_Value )
			{
				createValue = m_Value;
			}
			m_CreatedValue += createValue;
			return createValue;
		}
	}

	private float m_CreatedElapse;
	private float m_TotalElapse;
	[SerializeField]
	protected CreateParam m_Param = new CreateParam();
	private bool m_IsInitialize;
	private CreateInfo m_CrystalCreateInfo;
	private CreateInfo[] m_CoinCreateTbl = new CreateInfo[appDropItemManager.COIN_MAX];
	private bool m_IsDead;
	private Vector3 m_OwnerPos = Vector3.zero;
	private float m_GroundPosY;
	protected sysHitObject[] m_hitObject = new sysHitObject[2];
	private appObjectLayer m_objectLayer;
	private bool m_isAutoCollect;
	private float m_CoinDropTime;

	public bool IsDead
	{
		get { return m_IsDead; }
	}

	public float CreateInterval
	{
		// A zero interval is replaced by 0.1, so Update never compares against or divides by zero.
		set { m_Param.interval = value == 0.0f ? 0.1f : value; }
	}

	public float CreateTime
	{
		set { m_Param.createTime = value; }
	}

	public Vector3 OwnerPos
	{
		get { return m_OwnerPos; }
	}

	public bool setAutoCollect
	{
		set { m_isAutoCollect = value; }
	}

	public void Update()
	{
		if( IsDead )
		{
			return;
		}

		// 連続でドロップアイテムを出すので、コイン出現のタイミングを少しずつずらす
		m_CoinDropTime -= sysTimerManager.DeltaTime;
		if( m_CoinDropTime < 0.0f )
		{
			m_CoinDropTime = 0.0f;
		}

		// 生成間隔
		float createInterval = m_Param.interval;
		float deltaTime = sysTimerManager.DeltaTime;
		m_TotalElapse += deltaTime;
		m_CreatedElapse += deltaTime;
		// When one frame is longer than the interval, several items are made at once; for example
		// interval 0.02 and a 0.05 frame give FloorToInt(2.5) = 2 calls. Leftover time is
		// discarded by the reset below.
		if( m_CreatedElapse >= createInterval )
		{
			// フレームが落ちた時のために.
			if( deltaTime > createInterval )
			{
				int count = Mathf.FloorToInt( deltaTime / m_Param.interval );
				for( int i = 0; i < count; i++ )
				{
					Create();
				}
			} else {
				Create();
			}
			m_CreatedElapse = 0.0f;

			// Dying here lets the manager remove this factory during the same Update in which it
			// ticked it.
			if( IsEndCreateAll() )
			{
				m_IsDead = true;
			}
		}
	}

	public void Initialize( Vector3 ownerPos )
	{
		m_OwnerPos = ownerPos;
		Vector3 intersection = Vector3.zero;
		// Falls back to the owner's own height when no floor is hit; otherwise the floor found by
		// probing through the owner position is used.
		m_GroundPosY = m_OwnerPos.y;
		if( CheckFloor( ref intersection, m_OwnerPos, m_OwnerPos ) != null )
		{
			m_GroundPosY = intersection.y;
		}

		appEffectFactory.Create( "eff_moneyshine", ownerPos );

		m_isAutoCollect = false;
        m_CoinDropTime = 0.0f;

		// Sets the flag that Create checks; without it Create logs an error but still goes on.
		Initialize();
	}

	private void Initialize()
	{
		m_IsInitialize = true;
	}

	public void Release()
	{
		m_IsDead = true;
	}

	private void Create()
	{
		if( !m_IsInitialize )
		{
			appDebugMenu.LogError( "appDropItemfactory >> Initialize() 前に Create()が呼ばれた" );
		}

		// 作るアイテムの種類を仮決め
		appDropItemManager.ItemType itemType = DecideDropItemType();
		if( itemType == appDropItemManager.ItemType.NONE )
		{
			// まだ作るアイテムがあるというだけで新たにアイテムを作るとは限らないので NONE もある.
			return;
		}

		CreateInfo createInfo = null;
		switch( itemType )
		{
		case appDropItemManager.ItemType.CRYSTAL_SHARD:
			createInfo = m_CrystalCreateInfo;
			break;
		case appDropItemManager.ItemType.COIN_L:
		case appDropItemManager.ItemType.COIN_M:
		case appDropItemManager.ItemType.COIN_S:
			// The item type's enum value doubles as the coin table index, so COIN_L, COIN_M and
			// COIN_S must stay the first three ItemType entries.
			if( (int)itemType >= 0 && (int)itemType < m_CoinCreateTbl.Length )
			{
				if( m_CoinDropTime <= 0.0f )
				{
					m_CoinDropTime = Random.Range( 0.0f, 0.1f );
				}

				createInfo = m_CoinCreateTbl[(int)itemType];
			}
			break;
		}

		if( createInfo == null )
		{
			// もしくは例外かも知れないが.
			return;
		}

		appDropItemManager itemMgr = appDropItemManager.instance;
		if( itemMgr == null )
		{
			appDebugMenu.LogError( "ドロップアイテム管理がnull" );
			return;
		}

		// ドロップ生成
		appDropItem dropItem = itemMgr.CreateDropItem( itemType, createInfo.GetValue(), 0, 0 );
		if( dropItem != null )
		{
			// ドロップパラメーター
			appDropParamBehavior p = itemMgr.Param;
			float paramVelX = 0.0f;
			float paramVelYMin = 0.0f;
			float paramVelYMax = 0.0f;
			if( p != null )
			{
				paramVelX = p.velX;
				paramVelYMin = p.velYMin;
				paramVelYMax = p.velYMax;
			}

			// 軌道を計算
			if( m_Param.createType == CreateParam.CreateType.SIN_X )
			{
				// rate runs from 0 toward 1 over createTime, and the angle covers 2.4 full turns
				// over that span; at half of createTime the angle is 432 degrees and sin gives
				// about 0.95 of velX.
				float rate = m_TotalElapse / m_Param.createTime;
				float angle = 360.0f * rate * 2.4f;
				angle *= Mathf.Deg2Rad;
				paramVelX *= Mathf.Sin( angle );
				dropItem.Initialize( m_OwnerPos, new Vector3( paramVelX, Random.Range( paramVelYMin, paramVelYMax ), 0.0f ), m_GroundPosY );
			}
			else if( m_Param.createType == CreateParam.CreateType.RANDOM )
			{
				// Horizontal speed is uniform in plus or minus velX and vertical speed lies
				// between velYMin and velYMax; a missing param leaves all three at zero.
				dropItem.Initialize( m_OwnerPos, new Vector3( Random.Range( -paramVelX, paramVelX ), Random.Range( paramVelYMin, paramVelYMax ), 0.0f ), m_GroundPosY );
			}

			UITweener[] uiTweens = dropItem.GetComponentsInChildren<UITweener>();
			if( uiTweens != null && uiTweens.Length > 0 )
			{
				foreach( UITweener tween in uiTweens )
				{
					// Each child tween gets its own random duration so items do not animate in
					// lockstep.
					tween.duration = UnityEngine.Random.Range( 0.5f, 1.0f );
				}
			}

			// 自動で回収する
			dropItem.setAutoCollect = m_isAutoCollect;
		}
	}

	/// <summary>
	/// 床に当たったかどうか.
	/// </summary>
	public sysHitObject CheckFloor( ref Vector3 intersection, Vector3 orgPos, Vector3 orgPosNext )
	{
		Vector3 a = orgPos;
		Vector3 b = orgPosNext;

		// intersection is overwritten only on a hit, so when null is returned callers get
		// orgPosNext back.
		intersection = orgPosNext;
		if( m_objectLayer == null )
		{
			m_objectLayer = appObjectLayer.defaultLayer;
		}
		if( m_objectLayer != null && m_objectLayer.hitController != null )
		{
			// yを上げたり下げたりして.
			a.y += 100.0f;
			b.y -= 100.0f;
			int hitCount = m_objectLayer.hitController.GeoHitCheckFloors( sysHitObject.Category.PROJECTILE, sysHitObject.Category.STAGE, a, b, ref m_hitObject );
			if( hitCount > 0 )
			{
				// Yの値が一番小さい位置を参照する.
				float maxY = float.MaxValue;
				// maxY starts at float.MaxValue so the first hit always replaces it; on equal
				// heights the earlier index is kept.
				int index = 0;
				for( int i = 0; i < hitCount; i++ )
				{
					sysHitObject.Result result = m_hitObject[i].result;
					if( maxY > result.intersection.y )
					{
						maxY = result.intersection.y;
						index = i;
					}
				}
				intersection = m_hitObject[index].result.intersection;
				return m_hitObject[index];
			}
		}

		return null;
	}

	public void SetCreateParam( float createTime, float interval, CreateParam.CreateType createType )
	{
		m_Param.createTime = createTime;
		// Goes through the property so that a zero interval becomes 0.1.
		CreateInterval = interval;
		m_Param.createType = createType;
	}

	public void RequestCreate( int totalCoin, int totalCrystalShard )
	{
		// コイン.
		if( totalCoin > 0 )
		{
			// With no coins requested the table stays empty, and IsEndCreateCoin treats null slots
			// as finished.
			CalcDropCoin( totalCoin );
		}

		// クリスタル.
		if( totalCrystalShard > 0 )
		{
			// Shards are handed out one per drop, each carrying a value of 1.
			m_CrystalCreateInfo = new CreateInfo( totalCrystalShard, 1 );
		}
	}

	private appDropItemManager.ItemType DecideDropItemType()
	{
		// クリスタル.
		if( m_CrystalCreateInfo != null && !m_CrystalCreateInfo.IsEnd )
		{
			// クリスタルは最後まで残しておく.
			if( IsEndCreateCoin() )
			{
				return appDropItemManager.ItemType.CRYSTAL_SHARD;
			}

			// コイン生成中もおよそ50回に1回は小破片を出す.
			if ( Random.Range(3, 7444) % 50 == 0)
			{
				return appDropItemManager.ItemType.CRYSTAL_SHARD;
			}
		}

		// コイン.
		for (int i = appDropItemManager.COIN_MAX, index = 0 ; index < i ; ++index)
		{
		    // Slots are scanned from index 0, so all large coins come out before medium, then
		    // small; the index is cast back to the item type.
		    if (m_CoinCreateTbl[index] == null)
		    {
		        continue;
		    }

		    if (!m_CoinCreateTbl[index].IsEnd)
		    {
		        return (appDropItemManager.ItemType) index;
		    }
		}

		// Reached only when every coin counter and the crystal counter are null or finished.
		return appDropItemManager.ItemType.NONE;
	}

	/// <summary>
	/// 総数からコインを大中小に分けて table に設定.
	/// </summary>
	private void CalcDropCoin( int total )
	{
		// パラメタを作っているのはマネージャなのでマネージャから取る.
		if( appDropItemManager.instance == null )
		{
			return;
		}
		// Without the manager or its param no table is built, so coins count as finished.
		appDropParamBehavior param = appDropItemManager.instance.Param;
		if( param == null )
		{
			return;
		}

		int coinTypeCount = appDropItemManager.COIN_MAX;

		// 総数から割合分ドロップし、足りない分を小コインにする.
		int[] coins = param.CalcDropCoinAmount( total );
		// coins[i] becomes a counter total and values[i] the amount per drop, so type i gives the
		// ceiling of coins[i] / values[i] drops; indices 0, 1 and 2 must line up with COIN_L,
		// COIN_M and COIN_S.
		int[] values = new int[coinTypeCount];
		values[0] = param.largeCoinValue;
		values[1] = param.middleCoinValue;
		values[2] = param.smallCoinValue;

		// 小さいコインから作りたいので逆算ループ.
		for( int i = coinTypeCount - 1; i >= 0 ; --i )
		{
			m_CoinCreateTbl[i] = new CreateInfo( coins[i], values[i] );
		}
	}

	/// <summary>
	/// コインの作成がすべて終了したかどうか.
	/// </summary>
	public bool IsEndCreateCoin()
	{
		for( int i = 0; i < appDropItemManager.COIN_MAX; i++ )
		{
			// A null slot counts as finished, so with no coins requested this returns true at
			// once.
			if( m_CoinCreateTbl[i] != null && !m_CoinCreateTbl[i].IsEnd )
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// 作成がすべて終了したかどうか.
	/// </summary>
	public bool IsEndCreateAll()
	{
		if( m_CrystalCreateInfo != null && !m_CrystalCreateInfo.IsEnd )
		{
			return false;
		}

		return IsEndCreateCoin();
	}
}

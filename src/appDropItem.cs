/*
 * Simulates one dropped pickup that is thrown, bounces on a ground line and then either fades out
 * or flies to a gather point on screen. Awake caches the transform and loads bounce settings from
 * the drop manager, and then SetupModel, SetItemType, SetScale and Initialize prepare it. Update
 * advances a small NORMAL → REFLECTED or TOUCHED state machine each frame. CheckTouch or
 * auto-collect switches to TOUCHED. When the flight ends, OnArrived credits the battle info. The
 * object does not destroy itself: IsDelete only raises a flag for whoever owns it.
 */
using UnityEngine;

[AddComponentMenu( "Scripts/Application/DropItem/appDropItem" )]
//! ドロップアイテム
public class appDropItem : sysMonoBehaviour
{
	//! ドロップアイテムの状態
	private enum STATE
	{
		NORMAL = 0,						//!< 投げられた状態
		REFLECTED,						//!< バウンドし終えて消える前の状態
		TOUCHED,						//!< タッチされて消える瞬間の状態
	}

	/// <summary>
	/// Scale factors picked by GetRarityScale from the item's rarity.
	/// </summary>
	private const float RARITY_SCALE_LOWER_3 = 1f;		//!< レア度3以下の場合のドロップのスケール
	private const float RARITY_SCALE_4 = 1.2f;			//!< レア度4の場合のドロップのスケール
	private const float RARITY_SCALE_UPPER_5 = 1.5f;		//!< レア度5以上の場合のドロップのスケール

	/// <summary>
	/// 開始位置
	/// </summary>
	private UnityEngine.Vector3 m_Pos = UnityEngine.Vector3.zero;

	/// <summary>
	/// 重力
	/// </summary>
	protected const float GRAVITY = 9.8f;

	/// <summary>
	/// 初速
	/// </summary>
	private UnityEngine.Vector3 m_Velocity = UnityEngine.Vector3.zero;

	/// <summary>
	/// 反射の時の減退値
	/// </summary>
	private UnityEngine.Vector3 m_ReflectRate = new UnityEngine.Vector3( 1f, 0.5f, 1f );

	/// <summary>
	/// 地面の高さ
	/// </summary>
	private float m_GroundHeight = 0f;

	/// <summary>
	/// フェードにかかる時間
	/// </summary>
	private float m_FadeTime = 0.5f;

	/// <summary>
	/// フェード時の経過時間
	/// </summary>
	private float m_FadeElapse = 0f;

	/// <summary>
	/// トータル経過時間
	/// </summary>
	private float m_TotalElapse = 0f;
	
	/// <summary>
	/// タッチされたとみなされる距離
	/// </summary>
	private float m_TouchAllowDist = 1f;

	/// <summary>
	/// 集約先の位置(ワールド座標系)
	/// </summary>
	private UnityEngine.Vector2 m_DestPosGather = new UnityEngine.Vector2( Screen.width, 0f );
	
	/// <summary>
	/// バウンド回数
	/// </summary>
	private int m_BoundCount = 0;

	/// <summary>
	/// バウンドの最大回数
	/// </summary>
	private int m_BoundCountMax = 2;

	/// <summary>
	/// IDパラメータ
	/// </summary>
	private long m_Id = 0L;
	
	/// <summary>
	/// 重力倍率
	/// </summary>
	private float m_GravityRate = 1f;

	/// <summary>
	/// 価値
	/// </summary>
	private float m_Value = 1f;

	/// <summary>
	/// レア度
	/// </summary>
	private int m_Rarity = 0;

	/// <summary>
	/// 線形補正の経過時間
	/// </summary>
	private float m_LerpElapse = 0f;

	/// <summary>
	/// 線形補正にかかる時間
	/// </summary>
	private float m_LerpTime = 0.5f;

	/// <summary>
	/// 線形補正の開始位置
	/// </summary>
	private UnityEngine.Vector3 m_LerpStartPos = UnityEngine.Vector3.zero;

	/// <summary>
	/// 削除するのかどうか判定する
	/// </summary>
	public bool IsDelete
	{
		// Set when the fade or the gather flight ends; Update does nothing more once it is true.
		get { return m_IsDelete; }
	}
	private bool m_IsDelete = false;

	/// <summary>
	/// 集約先の位置を設定する
	/// </summary>
	public UnityEngine.Vector2 DestPosGather
	{
		// A screen-space point in pixels; Update converts it to world space every TOUCHED frame,
		// so changing it mid-flight retargets the item.
		set { m_DestPosGather = value; }
	}

	/// <summary>
	/// 一定時間でオートで吸収するかどうか
	/// </summary>
	private bool m_AutoCollect = false;
	
	/// <summary>
	/// 自動で収集するかどうか
	/// </summary>
	public bool setAutoCollect
	{
		// When true, reaching the bounce limit sends the item straight to the gather point instead
		// of fading it out.
		set { this.m_AutoCollect = value; }
	}

	/// <summary>
	/// キャッシュする
	/// </summary>
	private Transform m_CacheTrans;

	/// <summary>
	/// 現在の状態
	/// </summary>
	private STATE m_State = STATE.NORMAL;

	/// <summary>
	/// スプライト
	/// </summary>
	private UISprite m_Sprite;

	/// <summary>
	/// ドロップアイテムのタイプ
	/// </summary>
	private appDropItemManager.ItemType m_ItemType = appDropItemManager.ItemType.NONE;

	#region UnityFunctions

	/// <summary>
	/// 一番最初
	/// </summary>
	void Awake()
	{
		// The cached transform is written every frame in Update, and Initialize needs it, so Awake
		// must run before Initialize.
		m_CacheTrans = base.transform;

		// マネージャから、ドロップアニメーションの設定値を読み込んでくる
		appDropParamBehavior param = appDropItemManager.instance.Param;

		// With no manager parameters, the field defaults stay: reflect rate (1, 0.5, 1), two
		// bounces, touch radius 1 and gravity rate 1.
		if (param != null)
		{
			m_ReflectRate = param.lossAtReflect;
			m_BoundCountMax = param.boundCnt;
			m_TouchAllowDist = param.touchAllowDist;
			m_GravityRate = param.gravityRate;
		}
	}

	/// <summary>
	/// 開始時
	/// </summary>
	void Start()
	{
	}

	/// <summary>
	/// 更新時
	/// </summary>
	void Update()
	{
		// The item freezes entirely, with no timers advancing, while there is no local team, once
		// it is flagged for deletion, or while paused.
		if( appTeamManager.localTeam == null )
		{
			return;
		}

		if( m_IsDelete )
		{
			return;
		}
		if (isPaused)
		{
			return;
		}
		float deltaTime = sysTimerManager.DeltaTime;

		m_TotalElapse += deltaTime;

		// 出現直後は表示しない
		if (m_Sprite != null)
		{
			m_Sprite.alpha = 1f;

			// The sprite is hidden for the first 0.1 seconds after spawning, and alpha is reset to
			// 1 each frame before the fade logic may lower it again.
			if( m_TotalElapse < 0.1f )
			{
				m_Sprite.alpha = 0f;
			}
		}

		// 落下
		m_Velocity.y -= GRAVITY * deltaTime * m_GravityRate;
		// Gravity and velocity are applied in every state; in TOUCHED the lerp below overwrites
		// m_Pos, so this motion has no visible effect there.
		m_Pos += m_Velocity * deltaTime;

		switch ( m_State )
		{
		case STATE.NORMAL:
			// A bounce needs both a height under 0.2 and a downward velocity, so an item that has
			// just bounced upward is not caught twice while still near the ground.
			float height = m_Pos.y - m_GroundHeight;
			// 地面に到達した
			if( height < 0.2f && m_Velocity.y < 0f )
			{
				// 飛び出る力を減らして反射する
				m_Pos.y = m_GroundHeight;
				m_Velocity.x *= m_ReflectRate.x;
				// The vertical speed is flipped and damped. For example, -4 with a y rate of 0.5
				// becomes +2, so each bounce reaches roughly a quarter of the previous height.
				m_Velocity.y *= -m_ReflectRate.y;
				m_Velocity.z *= m_ReflectRate.z;

				// Coin types play the pickup sound on every bounce, not only on collection.
				switch( m_ItemType )
				{
					case appDropItemManager.ItemType.COIN_L:
					case appDropItemManager.ItemType.COIN_M:
					case appDropItemManager.ItemType.COIN_S:
						appSoundManager.instance.PlaySE("getCoin");
						break;
				}
				// 指定したバウンドをした
				if (++m_BoundCount >= m_BoundCountMax)
				{
					// m_AutoCollectが true のときはそのまま吸収する
					if (this.m_AutoCollect) {
						// Auto-collect skips the fade and starts the gather flight from the ground
						// point of the final bounce.
						ChangeTouched();
					}
					else {
						// フェードアウト
						m_State = STATE.REFLECTED;
						m_FadeElapse = 0f;
					}
				}
			}
			break;
		case STATE.REFLECTED:
			m_FadeElapse += sysTimerManager.DeltaTime;
			if( m_Sprite != null )
			{
				// The fade runs over m_FadeTime. With the default of 0.5, an elapsed time of 0.25
				// gives alpha 0.5.
				float elapsePer = Mathf.Clamp01( m_FadeElapse / m_FadeTime );
				m_Sprite.alpha = 1f - elapsePer;
			}
			if( m_FadeElapse >= m_FadeTime )
			{
				m_IsDelete = true;
			}
			break;
		case STATE.TOUCHED:
			m_LerpElapse += sysTimerManager.DeltaTime;
			float per = m_LerpElapse / m_LerpTime;

			// The z argument is the distance from the camera to the world z = 0 plane when the
			// camera sits at negative z, so the target lands on that plane.
			Vector3 dest = UnityEngine.Camera.main.ScreenToWorldPoint( new Vector3( m_DestPosGather.x, m_DestPosGather.y, -UnityEngine.Camera.main.transform.position.z ) );

			// Vector3.Lerp clamps its factor to 0..1, so a frame that overshoots m_LerpTime still
			// lands exactly on the destination.
			m_Pos = Vector3.Lerp( m_LerpStartPos, dest, per );

			if( m_LerpElapse >= m_LerpTime )
			{
				m_IsDelete = true;
				// The item is flagged before the reward is applied. Once the flag is set, Update
				// returns at once, so OnArrived runs only once per item.
				OnArrived();
			}
			break;
		}

		m_CacheTrans.localPosition = m_Pos;
	}

	#endregion

	//! モデルのセットアップ
	public void SetupModel(GameObject obj)
	{
		if (obj != null)
		{
			obj.transform.parent = m_CacheTrans;
			obj.transform.localPosition = Vector3.zero;

			// The sprite found here is the one Update fades. It starts at alpha 0 and becomes
			// visible only after the first 0.1 seconds.
			m_Sprite = GetComponentInChildren<UISprite>();
			m_Sprite.alpha = 0f;
		}
	}

	//! アイテムの種類をセットする
	public void SetItemType( appDropItemManager.ItemType itemType, float value, long id, int rarity )
	{
		m_ItemType = itemType;
		m_Value = value;
		m_Id = id;

		m_Rarity = rarity;
	}

	//! ドロップアイテムのスケールを変更する
	public void SetScale( float scale, bool isWithTween )
	{
		UISprite sprite = GetComponentInChildren<UISprite>();
		if( sprite != null )
		{
			Vector3 spriteScale = sprite.transform.localScale;
			// Only x and y are multiplied and z is forced to 1. For example, a scale of (2, 2, 1)
			// with a factor of 1.5 becomes (3, 3, 1).
			float scaleX = spriteScale.x * scale;
			float scaleY = spriteScale.y * scale;
			spriteScale.x = scaleX;
			spriteScale.y = scaleY;
			spriteScale.z = 1f;
			sprite.transform.localScale = spriteScale;

			if( isWithTween )
			{
				TweenScale tween = GetComponentInChildren<TweenScale>();
				if( tween != null )
				{
					tween.from.x = scaleX;
					tween.from.y = scaleY;
					// The tween runs from the new size to zero width at full height, which
					// squeezes the sprite horizontally.
					tween.to.x = 0f;
					tween.to.y = scaleY;
				}
			}
		}
	}

	//! ドロップアイテムの跳ね返りのパラメータをセットする
	public void SetReflectParams( UnityEngine.Vector3 rate, int count )
	{
		// These values replace the ones Awake read from the manager, so the call must come after
		// Awake to take effect.
		m_ReflectRate = rate;
		m_BoundCountMax = count;
	}

	//! 重力の倍率をセットする
	public void SetGravityRate( float gravityRate )
	{
		this.m_GravityRate = gravityRate;
	}

	//! 初期化
	public void Initialize( UnityEngine.Vector3 startPos, UnityEngine.Vector3 startVel, float groundHeight )
	{
		m_Pos = startPos;
		// The start point is raised 0.2 so that the first frame is not already inside the
		// ground-hit band.
		m_Pos.y += 0.2f;	// めり込み防止
		m_CacheTrans.position = m_Pos;
		
		// Each item gets a ground line up to 0.05 above or below the given height, so that several
		// drops do not all land on one exact line.
		m_GroundHeight = groundHeight + UnityEngine.Random.Range( -0.05f, 0.05f );
		m_Velocity = startVel;
	}

	//! 触れられた判定（どうしてもアニメーション中は触れられない事になるのでタッチされていない時のみ）
	public bool CheckTouch( Vector2 touchPos )
	{
		// Only the TOUCHED state is refused, so an item that is fading in REFLECTED can still be
		// picked up.
		if( m_State == STATE.TOUCHED )
		{
			return false;
		}
		// The z of m_Pos is dropped and the point is compared without any conversion, so touchPos
		// must be in the same coordinate space as m_Pos. Squared distances avoid a square root:
		// with a radius of 1, a gap of (0.6, 0.8) gives exactly 1 and counts as a hit.
		Vector2 screenPos = m_Pos;
		float sqrDist = (screenPos-touchPos).sqrMagnitude;
		// タッチされた
		if( sqrDist <= m_TouchAllowDist*m_TouchAllowDist )
		{
			ChangeTouched();
			return true;
		}
		return false;
	}

	//! タッチされた時の状態に変更する
	public void ChangeTouched()
	{
		m_State = STATE.TOUCHED;
		// The flight starts from wherever the item is at this moment, mid-air or on the ground.
		m_LerpStartPos = m_Pos;
	}

	protected virtual void OnArrived()
	{
		// Without battle info the method returns before the reward and the sound, so nothing is
		// credited.
		appGameParam.BattleInfo info = appCommon.instance.battleInfo;
		if (info == null)
		{
			return;
		}

		sysScene scene = sysSceneManager.HasInstance() ? sysSceneManager.instance.current : null;
		sysViewController vc = (scene != null) ? scene.viewController : null;
		// The view is looked up only to update on-screen counters. When it is missing, rewards are
		// still added to the battle info.
		appGameMainView gmMain = null;
		if( vc != null )
		{
			//マルチ
			if( info.isMultiPlay == true )
			{
				gmMain = vc.GetView<appGameMultiView>();
			}
			else
			{
				gmMain = vc.GetView<appGameMainView>();
			}
		}

		switch( m_ItemType )
		{
		case appDropItemManager.ItemType.COIN_L:
		case appDropItemManager.ItemType.COIN_M:
		case appDropItemManager.ItemType.COIN_S:
			// The value is truncated, so 2.7 credits 2.
			info.AddCoinDisp(( int )m_Value);
			break;

		case appDropItemManager.ItemType.CRYSTAL_SHARD:
			// Shards are added first. Any whole crystals the shard total converts into are then
			// added as crystals, for both the recorded and the displayed count.
			int convertCrystalNum = info.AddCrystalShardDisp( ( int )m_Value );

			// かけらから実際に変換された結晶の数が増加する
			if( convertCrystalNum != 0 )
			{
				// 回収したクリスタルの数を増やす & (表示用) 
				info.AddCrystalFromShardReg(convertCrystalNum);
				info.AddCrystalFromShardDisp(convertCrystalNum);
			}
			break;

		case appDropItemManager.ItemType.CRYSTAL:
			info.AddCrystalDisp( ( int )m_Value );

			if( gmMain != null )
			{
				gmMain.AddCrystalNumOnDisp();
			}
			break;

		case appDropItemManager.ItemType.CRYSTAL_DUMMY:
			info.AddCrystalDummyDisp( ( int )m_Value );

			if( gmMain != null )
			{
				gmMain.AddCrystalNumOnDisp();
			}
			break;

		case appDropItemManager.ItemType.MATERIAL:
			info.AddMaterialDisp( ( int )m_Value );

			//レア度5以上なら演出を出す
			if( m_Rarity >= 5 && gmMain != null )
			{
				gmMain.AddItemDirection( m_Id, appCommonParam.ItemType.EVOLUTION, (int)m_Value, "sKishingyoku" );
			}
			break;
		}

		// This sound plays for every arrival that reaches this point, whatever the item type.
		appSoundManager.instance.PlaySE("getCoin");
	}

	//! レア度に応じたスケールのRateを取得する
	public static float GetRarityScale( int rarity )
	{
		// Rarity 3 or lower, including zero or negative values, gives 1; rarity 4 gives 1.2; and 5
		// or higher gives 1.5.
		if( rarity <= 3 )
		{
			return RARITY_SCALE_LOWER_3;
		}
		else if( rarity <= 4 )
		{
			return RARITY_SCALE_4;
		}

		return RARITY_SCALE_UPPER_5;
	}
}

/*
 * Drives one collectible battle item. It places the item inside the camera's middle vertical band
 * and can launch it in a gravity arc that bounces onto the floor. It then runs the item through
 * "in", "main" and "delete" states on a sysStateMachine. In the main state it can swap between a
 * main and a sub copy of its display prefab on a timer, sway sinusoidally, and accept a hit from
 * CheckHit or a tap through CheckTouch. A hit makes the main state call Actuate, which applies the
 * effect through the static ActuateItem, spawns a gain effect and requests deletion. Update drives
 * all of this each frame and stops once m_IsEnd is set.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Item/appItem")]
public class appItem : sysMonoBehaviour {
	//======================================================================
	// 定数(const).
	//======================================================================
	private const float APPEAR_DROP_TIME = 1.0f;		// 落下出現の時間 (1.0秒)
	private const float APPEAR_DROP_HEIGHT = 3.0f;		// 落下出現の落下高度 (3m)
	/// <summary>
	/// Three times Earth gravity, 29.4 m/s^2, used both for the launch speed in Initialize and for
	/// the per-frame fall in UpdateAppearMove.
	/// </summary>
	private const float ITEM_GRAVITY = 9.8f * 3.0f;		// 重力加速度 (m/s^2)
	/// <summary>
	/// Multiplied into the velocity on each landing. An x of 0 stops sideways drift at the first
	/// bounce, and a y of -0.3 reverses the fall and keeps 30% of its speed, so a landing at -13.28
	/// m/s rebounds at about +3.98 m/s.
	/// </summary>
	private readonly Vector2 APPEAR_BOUND_RATE = new Vector2(0.0f, -0.3f);		// 出現時のバウンド量の減衰率

	//======================================================================
	// 変数(readonly).
	//======================================================================
	public bool isEnableHit { get { return m_IsEnableHit; } }
	public bool isEnd { get { return m_IsEnd; } }

	//======================================================================
	// 変数.
	//======================================================================
	// エフェクトのアクティブ番号
	private int m_ActiveEffectIdx = 0;
	// アイテムデータ
	protected appItemParam.QuestData m_Data = null;	// アイテムデータ
	// アイテム状態
	protected Vector3	m_Pos = Vector3.zero;			// 出現位置
	protected Vector3	m_MoveOffset = Vector3.zero;	// 移動オフセット
	protected float m_AppearMoveElapse = 0.0f;		// 登場時移動経過時間
	protected bool	m_AppearMoving = false;			// 登場時移動フラグ
	protected Vector3	m_AppearDestPos = Vector3.zero;	// 登場時移動の着地地点
	protected Vector3	m_AppearMoveVel = Vector3.zero;	// 登場時移動の初速度
	protected float m_AppearMoveTime = 1.0f;			// 移動にかかる時間
	protected float m_AppearLimitHeight = 0.0f;		// 登場時移動の移動終了高度
	protected int		m_BoundNumMax = 1;			// バウンド最大回数 初期値:1 0で無制限
	protected int		m_BoundNumNow = 0;			// バウンド回数
	/// <summary>
	/// Stays false until CheckFloor finds a floor under the landing point, so UpdateAppearMove
	/// keeps retrying the floor check each frame until then.
	/// </summary>
	protected bool	m_IsFloorCheckedAppear = false;	// 着地地点の計算
	private	Transform m_CacheTrans = null;	// キャッシュ化されたトランスフォーム

	protected bool	m_IsEnd = false;					// 消滅フラグ
	/// <summary>
	/// Set when SetupItemType finds effect data; it enables the timer in StateMain_Main that moves
	/// on to the next effect entry.
	/// </summary>
	protected bool	m_IsEnableChange = false;			// 変化切り替え可能
	protected float	m_Elapse = 0.0f;						// 経過時間
	protected float	m_ChangeTime = 0.0f;					// 変化時間

	// 状態種類
	protected appItemParam.QuestMoveType	m_MoveType = appItemParam.QuestMoveType.None;	// 移動タイプ
	private	float							m_MoveElapse = 0.0f;							// 移動経過時間
	// 状態遷移
	protected sysStateMachine	m_State = new sysStateMachine();	// 状態遷移クラス
	/// <summary>
	/// Id returned by AddState for "main"; isStateMain compares it with the current state.
	/// </summary>
	protected int				m_MainStateId = -1;					// メイン状態のID

	// メイン
	protected sysEffect			m_MainEffect = null;	// 表示に用いるエフェクト
	protected GameObject		m_MainObject = null;	// 表示に用いるエフェクトのゲームオブジェクト
	protected Transform			m_MainTrans = null;		// 表示に用いるエフェクトのトランスフォーム
	protected sysAnimation		m_MainAnim = null;		// 表示に用いるエフェクトのアニメーション
	// サブ
	protected sysEffect			m_SubEffect = null;		// 表示に用いるエフェクト
	protected GameObject		m_SubObject = null;		// 表示に用いるエフェクトのゲームオブジェクト
	protected Transform			m_SubTrans = null;		// 表示に用いるエフェクトのトランスフォーム
	protected sysAnimation		m_SubAnim = null;		// 表示に用いるエフェクトのアニメーション

	// ヒット
	private bool				m_IsHit = false;		// ヒットフラグ
	private appObject			m_HitObject = null;		// ヒットしたオブジェクト
	/// <summary>
	/// Gates CheckHit only, not CheckTouch. Initialize turns it off through DisableHit, and it must
	/// be turned on again through EnableHit.
	/// </summary>
	private bool				m_IsEnableHit = false;	// ヒット状態にできるか
	protected sysHitBehaviourSphere2D	m_HitSphere;	// ヒットデータ
	private float				m_Radius = 0.5f;		// ヒット範囲
	protected Vector3			m_HitOffset = Vector3.zero;	// 中心からのヒットオフセット
	protected Vector3			m_Intersection = Vector3.zero;	// プレイヤーとヒットした歯際

	protected UnityEngine.Transform trans { get { return m_CacheTrans; } }
	/// <summary>
	/// Position used for drawing, taps and the gain effect: the base position plus the sway offset
	/// from StateMain_Main.
	/// </summary>
	protected Vector3 finalPos { get { return m_Pos + m_MoveOffset; } }
	protected bool isStateMain { get { return m_MainStateId == m_State.GetCurrentState(); } }

	// アイテムデータ
	protected appItemParam.QuestData.EffectInfo	currentEffectInfo { get { return m_Data != null ? m_Data[m_ActiveEffectIdx] : null; } }

	/// <summary>
	/// 生成時に呼ばれる関数
	/// @note これは、Instantiate()実行後、最初にフレーム更新される前に一度だけ呼ばれる
	/// </summary>
	protected virtual void Awake() {
		// Cached so trans avoids repeated lookups; trans is null until Awake has run.
		m_CacheTrans = transform;
	}

	/// <summary>
	/// エフェクトを付ける
	/// </summary>
	/// <param name="prefab">付けるプレハブ</param>
	public virtual void SetAttachObj(GameObject prefab) {
		if( prefab == null ) {
			Debug.LogWarning( "Item EffectAttach >> prefab がnullです" );
			return;
		}

		m_MainObject = Instantiate( prefab );
		m_MainObject.name = "main";
		m_MainTrans = m_MainObject.transform;
		m_MainTrans.parent = trans;
		m_MainAnim	= new sysAnimation( m_MainObject.GetComponent<Animation>() );

		m_SubObject = Instantiate( prefab );
		m_SubObject.name = "sub";
		m_SubTrans = m_SubObject.transform;
		m_SubTrans.parent = trans;
		m_SubAnim	= new sysAnimation( m_SubObject.GetComponent<Animation>() );
	}

	public override void Initialize()
	{
	}

	/// <summary>
	/// Sets the item up at pos and optionally launches it toward pos + dstOffset. If the item type
	/// has no data, m_IsEnd is set and Update does nothing from then on; the hit sphere is built in
	/// both cases.
	/// </summary>
	public virtual void Initialize( string itemType, Vector3 pos, Vector3 dstOffset ) {
		base.Initialize();

		// 位置を調整
		Vector3 vpPos = Camera.main.WorldToViewportPoint( pos );
		// Clamps the viewport height to the range 0.3–0.7 while keeping x and depth. For example,
		// a point at viewport y 0.1 is moved up to 0.3 and converted back to world space.
		if( vpPos.y < 0.3f ) {
			vpPos.y = 0.3f;
			pos = Camera.main.ViewportToWorldPoint( vpPos );
		}
		else if( vpPos.y > 0.7f ) {
			vpPos.y = 0.7f;
			pos = Camera.main.ViewportToWorldPoint( vpPos );
		}

		trans.position		= m_Pos				= pos;
		m_Data	= appItemParam.GetQuestData( itemType );
		if( m_Data != null ) {
			m_ActiveEffectIdx = 0;
			m_Elapse	= 0.0f;

			// 変化アイテムの初期化
			SetupItemType( currentEffectInfo );

			m_MoveType	= m_Data.GetMoveType();
			m_MoveOffset	= Vector3.zero;
			// Only a nonzero horizontal offset starts the launch, so a purely vertical dstOffset
			// is ignored. For example, dstOffset.x = 2 gives 2 m/s sideways over the 1 s drop
			// time.
			if( dstOffset.x != 0.0f ) {
				m_AppearDestPos = m_Pos + dstOffset;
				m_AppearMoveTime = APPEAR_DROP_TIME;
				m_AppearMoveVel.x = dstOffset.x / m_AppearMoveTime;
				// v = sqrt(2gh) makes the arc peak APPEAR_DROP_HEIGHT above the start: sqrt(2 × 3
				// × 29.4) ≈ 13.28 m/s.
				m_AppearMoveVel.y = Mathf.Sqrt( APPEAR_DROP_HEIGHT * 2.0f * ITEM_GRAVITY );
				m_AppearMoving = true;
				CalcAppearLimitHeight();
			}

			// 状態遷移セット
			m_State.AddState( "in", StateIn_Begin, StateIn_Main, StateIn_End );
			m_MainStateId = m_State.AddState( "main", StateMain_Begin, StateMain_Main, StateMain_End );
			m_State.AddState( "delete", StateDelete_Begin, StateDelete_Main, StateDelete_End );

			// A launched item skips the "in" animation state and goes straight to main, with the
			// main animation stopped.
			if( m_AppearMoving ) {
				m_MainAnim.Stop();
				m_State.RequestState( "main" );
			} else {
				m_State.RequestState( "in" );
			}

			// Hits start disabled, so CheckHit ignores targets until EnableHit is called.
			DisableHit();
		} else {
			// 指定の名前のアイテムでない場合
			m_IsEnd = true;
		}

		// ヒットは登場アイテム判定
		SetupHit();
	}

	/// <summary>
	/// Releases both display effects after the base reset; the hit sphere is left for Release.
	/// </summary>
	public override void Reset()
	{
		base.Reset();

		if(m_MainEffect != null) {
			m_MainEffect.Release();
			m_MainEffect = null;
		}
		if(m_SubEffect != null) {
			m_SubEffect.Release();
			m_SubEffect = null;
		}
	}

	/// <summary>
	/// Releases the hit sphere and both effects before the base release.
	/// </summary>
	public override void Release()
	{
		if( m_HitSphere != null ) {
			m_HitSphere.Release();
		}

		if(m_MainEffect != null) {
			m_MainEffect.Release();
			m_MainEffect = null;
		}
		if(m_SubEffect != null) {
			m_SubEffect.Release();
			m_SubEffect = null;
		}

		base.Release();
	}

	/// <summary>
	/// 毎フレーム呼ばれる関数
	/// </summary>
	private void Update() {
		// Nothing runs before initialization, while paused, or after the delete state has set
		// m_IsEnd.
		if( !isInitialized )	return;
		if( isPaused )	return;
		if( isEnd )	return;

		// 状態管理
		m_State.Update();

		// 登場時の動き
		if( m_AppearMoving ) {
			// Runs after the state update, so a launched item is already in the main state while
			// it flies and its hit position follows the arc.
			UpdateAppearMove();
		}

		// The transform is rewritten from finalPos every frame, so moves made directly on the
		// transform are overwritten.
		trans.position		= finalPos;
		trans.localPosition	= finalPos;	// 念のため

		// 拡大縮小を行う用にスケール情報を追加
		if( m_MainEffect != null && m_MainTrans != null) {
			// Forwards the animated local scale of each display object to its effect every frame.
			m_MainEffect.SetScl( m_MainTrans.localScale );
		}
		if( m_SubEffect != null ) {
			// The sub effect reference is dropped once it reports invalid, and its scale is no
			// longer forwarded.
			if( !m_SubEffect.isValid ) {
				m_SubEffect = null;
			}
			if( m_SubEffect != null && m_SubTrans != null ) {
				m_SubEffect.SetScl( m_SubTrans.localScale );
			}
		}
	}

	private void UpdateAppearMove() {
		// 着地地点の計算
		if( !m_IsFloorCheckedAppear ) {
			CalcAppearLimitHeight();
		}

		float dt = sysTimerManager.DeltaTime;
		// Position advances with the velocity from before this frame's gravity is applied, an
		// explicit Euler step.
		Vector3 vel = m_AppearMoveVel;
		m_AppearMoveVel.y -= ITEM_GRAVITY * dt;
		m_Pos += vel * dt;

		// Landing is checked only while falling, so the item can pass the limit height on the way
		// up.
		if( m_AppearMoveVel.y < 0.0f ) {
			if( m_Pos.y <= m_AppearLimitHeight ) {
				bool isStop = false;
				// While the count is below m_BoundNumMax, a landing snaps to the floor and
				// rebounds. For example, landing at -13.28 m/s rebounds at about 3.98, then about
				// 1.19, 0.36 and 0.11, and the next rebound falls under 0.1 and stops.
				if( m_BoundNumNow < m_BoundNumMax ) {
					m_Pos.y = m_AppearLimitHeight;
					m_AppearMoveVel.x *= APPEAR_BOUND_RATE.x;
					if( Mathf.Abs( m_AppearMoveVel.x ) < 0.1f ) {
						m_AppearMoveVel.x = 0.0f;
					}
					m_AppearMoveVel.y *= APPEAR_BOUND_RATE.y;
					if( Mathf.Abs( m_AppearMoveVel.y ) < 0.1f ) {
						m_AppearMoveVel.y = 0.0f;
						isStop = true;
					}
				} else {
					isStop = true;
				}

				// Stopping snaps to the floor height and ends the launch, so Update stops calling
				// UpdateAppearMove.
				if( isStop ) {
					m_Pos.y = m_AppearLimitHeight;
					m_AppearMoving = false;
				}
			}
		}
	}

	/// <summary>
	/// Checks straight down through the landing point. If no floor is found, the limit height stays
	/// 0 and the flag stays false, so the check repeats on the next frame.
	/// </summary>
	private void CalcAppearLimitHeight() {
		Vector3 intersection = Vector3.zero;
		m_AppearLimitHeight = 0.0f;
		if( CheckFloor( ref intersection, m_AppearDestPos, m_AppearDestPos ) ) {
			m_AppearLimitHeight = intersection.y;
			m_IsFloorCheckedAppear = true;
		}
	}

	/// <summary>
	/// Switches the item to the display effect named by effectInfo.changeDst; a null entry or an
	/// empty name requests deletion. When a main effect already exists, the main and sub objects
	/// trade places: the old main plays "ItemOut" and its stopped effect becomes the sub effect. A
	/// new main effect is then created on the promoted object, with the hit offset and change time
	/// taken from the new entry.
	/// </summary>
	protected virtual void SetupItemType( appItemParam.QuestData.EffectInfo effectInfo ) {
		if(effectInfo == null) {
			RequestEnd();
			return;
		}

		string type = effectInfo.changeDst;
		if(string.IsNullOrEmpty(type)) {
			RequestEnd();
			return;
		}

		appItemParam.QuestEffectData data	= appItemParam.GetQuestEffectData( type );
		if( data != null ) {
			m_IsEnableChange = true;

			if( m_MainEffect != null ) {
				// サブがメインに切り替わる（新しいサブができる）

				GameObject	tmpObj		= m_MainObject;
				sysAnimation tmpAnim	= m_MainAnim;
				m_MainObject = m_SubObject;
				m_MainAnim = m_SubAnim;
				m_SubObject = tmpObj;
				m_SubAnim = tmpAnim;

				m_MainTrans = m_MainObject.transform;
				m_SubTrans = m_SubObject.transform;
				m_SubAnim.SetAnim( "ItemOut" );
				m_SubAnim.Play();

				m_MainEffect.Stop();
				// The stopped effect is kept as the sub, so Update can forward its scale until it
				// turns invalid and SubDrawDisable can hide it after ItemOut ends.
				m_SubEffect = m_MainEffect;
				m_MainEffect = null;
			}

			appItemParam.QuestEffectData effectData = appItemParam.GetQuestEffectData( type );
			if( effectData != null ) {
				// The hit offset follows the current effect and shifts the sphere used by
				// _CheckHit.
				m_HitOffset = effectData.GetOffset();
				m_MainEffect = appEffectFactory.Create( effectData.GetEffectName(), m_MainTrans, true, false );
				m_ChangeTime = effectInfo.changeTime;
			}
		}
	}

	public void CancelChange() {
		m_IsEnableChange = false;
	}

	public void SetPos( Vector3 pos ) {
		m_Pos = pos;
	}

	/// <summary>
	/// Only requests the delete state; the state machine switches on its own update.
	/// </summary>
	protected void RequestEnd() {
		m_State.RequestState("delete");
	}

	/// <summary>
	/// Applies an item effect to the battle on behalf of target and does nothing if either argument
	/// is null. Sounds play only when target is on the default layer. After the type-specific
	/// effect, any condition on the data is applied to the target's element. A weapon that reached
	/// its maximum level is compensated with a drop.
	/// </summary>
	public static void ActuateItem( appItemParam.QuestEffectData data, appObject target, Vector3 pos ) {
		if(data == null) {
			return;
		}
		if(target == null) {
			return;
		}

		// ログ登録
		sysMonoSingleton<sysSecurityLog>.instance.AddItem(data);

		bool	isSe		= target.IsDefaultLayer();
		bool	isLvUp		= false;
		bool	isLvUpMax	= false;

		switch(data.GetEffectType()) {
		case appItemParam.QuestEffectType.RECOVER:
			{
				// 味方プレイヤー全員の体力を回復
				appTeamPlayer localPlayer = appTeamManager.localPlayer;
				if(localPlayer != null) {
					// Heals every object of the local team except target itself.
					localPlayer.CallObject( (appObject o) => { if(target != o) { o.CreateEffect_Heal(); } } );
				}

				// サウンド
				if(isSe) {
					appSoundManager.instance.PlaySE("recoverLife");
				}
			}
			break;
		case appItemParam.QuestEffectType.ANGER_REC:
			{
				// 味方プレイヤー全員の怒り値を回復
				appTeamPlayer localPlayer = appTeamManager.localPlayer;
				if(localPlayer != null) {
					appCharaElement leaderElem = localPlayer.GetLeaderMember().GetElement();
					localPlayer.CallElement( (appCharaElement o) => {
						// The leader's element gains half the amount and every other element gains
						// double; for example, an amount of 10 gives the leader 5 and the others
						// 20. The sound plays once per non-leader element.
						float angerGainPow = 0.5f;
						if(leaderElem != o) {
							angerGainPow = 2.0f;
							// サウンド
							if(isSe) {
								appSoundManager.instance.PlaySE("statusUp2");
							}
						}
						o.AddAnger(data.GetFloatAmt() * angerGainPow);
					} );
				}
			}
			break;
		case appItemParam.QuestEffectType.ZENNY:
			// The float amount is truncated to int and added to both the registered and the
			// displayed coin counts.
			appCommon.instance.battleInfo.AddCoinReg((int)data.GetFloatAmt());
			appCommon.instance.battleInfo.AddCoinDisp((int)data.GetFloatAmt());
			break;
		case appItemParam.QuestEffectType.TREASURE:
			Debug.LogError("未使用！！！！！使わないように！！！！！");
			break;
		case appItemParam.QuestEffectType.BUFFER:
			break;
		case appItemParam.QuestEffectType.WEAPON_LV_SWORD:
			{
				appTeamPlayer localPlayer = appTeamManager.localPlayer;
				if(localPlayer != null && localPlayer.operation != null) {
					appCommonParam.WeaponType wtype = appCommonParam.WeaponType.SWORD;
					// isLvUp is measured before the level is added, so the flash appears only if
					// the weapon was below WEAPON_LV_MAX, and it shows the new level minus one.
					// isLvUpMax keeps AddWeaponLv's result for the bonus below. The other weapon
					// cases repeat this with their own type.
					isLvUp = localPlayer.operation.GetWeaponLv(wtype) < appTeamPlayer.Operation.WEAPON_LV_MAX;
					isLvUpMax = localPlayer.operation.AddWeaponLv(wtype, (int)data.GetFloatAmt());
					if(isLvUp) {
						appUIPowerUpFlashController.Add(pos,wtype,localPlayer.operation.GetWeaponLv(wtype)-1);
					}
				}
			}
			break;
		case appItemParam.QuestEffectType.WEAPON_LV_AX:
			{
				appTeamPlayer localPlayer = appTeamManager.localPlayer;
				if(localPlayer != null && localPlayer.operation != null) {
					appCommonParam.WeaponType wtype = appCommonParam.WeaponType.AX;
					isLvUp = localPlayer.operation.GetWeaponLv(wtype) < appTeamPlayer.Operation.WEAPON_LV_MAX;
					isLvUpMax = localPlayer.operation.AddWeaponLv(wtype, (int)data.GetFloatAmt());
					if(isLvUp) {
						appUIPowerUpFlashController.Add(pos,wtype,localPlayer.operation.GetWeaponLv(wtype)-1);
					}
				}
			}
			break;
		case appItemParam.QuestEffectType.WEAPON_LV_SPEAR:
			{
				appTeamPlayer localPlayer = appTeamManager.localPlayer;
				if(localPlayer != null && localPlayer.operation != null) {
					appCommonParam.WeaponType wtype = appCommonParam.WeaponType.SPEAR;
					isLvUp = localPlayer.operation.GetWeaponLv(wtype) < appTeamPlayer.Operation.WEAPON_LV_MAX;
					isLvUpMax = localPlayer.operation.AddWeaponLv(wtype, (int)data.GetFloatAmt());
					if(isLvUp) {
						appUIPowerUpFlashController.Add(pos,wtype,localPlayer.operation.GetWeaponLv(wtype)-1);
					}
				}
			}
			break;
		case appItemParam.QuestEffectType.WEAPON_LV_THROW:
			{
				appTeamPlayer localPlayer = appTeamManager.localPlayer;
				if(localPlayer != null && localPlayer.operation != null) {
					appCommonParam.WeaponType wtype = appCommonParam.WeaponType.THROW;
					isLvUp = localPlayer.operation.GetWeaponLv(wtype) < appTeamPlayer.Operation.WEAPON_LV_MAX;
					isLvUpMax = localPlayer.operation.AddWeaponLv(wtype, (int)data.GetFloatAmt());
					if(isLvUp) {
						appUIPowerUpFlashController.Add(pos,wtype,localPlayer.operation.GetWeaponLv(wtype)-1);
					}
				}
			}
			break;
		case appItemParam.QuestEffectType.WEAPON_LV_MAGIC:
			{
				appTeamPlayer localPlayer = appTeamManager.localPlayer;
				if(localPlayer != null && localPlayer.operation != null) {
					appCommonParam.WeaponType wtype = appCommonParam.WeaponType.MAGIC;
					isLvUp = localPlayer.operation.GetWeaponLv(wtype) < appTeamPlayer.Operation.WEAPON_LV_MAX;
					isLvUpMax = localPlayer.operation.AddWeaponLv(wtype, (int)data.GetFloatAmt());
					if(isLvUp) {
						appUIPowerUpFlashController.Add(pos,wtype,localPlayer.operation.GetWeaponLv(wtype)-1);
					}
				}
			}
			break;
		case appItemParam.QuestEffectType.WEAPON_LV_BOW:
			{
				appTeamPlayer localPlayer = appTeamManager.localPlayer;
				if(localPlayer != null && localPlayer.operation != null) {
					appCommonParam.WeaponType wtype = appCommonParam.WeaponType.BOW;
					isLvUp = localPlayer.operation.GetWeaponLv(wtype) < appTeamPlayer.Operation.WEAPON_LV_MAX;
					isLvUpMax = localPlayer.operation.AddWeaponLv(wtype, (int)data.GetFloatAmt());
					if(isLvUp) {
						appUIPowerUpFlashController.Add(pos,wtype,localPlayer.operation.GetWeaponLv(wtype)-1);
					}
				}
			}
			break;
		case appItemParam.QuestEffectType.WEAPON_LV_CANNON:
			{
				appTeamPlayer localPlayer = appTeamManager.localPlayer;
				if(localPlayer != null && localPlayer.operation != null) {
					appCommonParam.WeaponType wtype = appCommonParam.WeaponType.CANNON;
					isLvUp = localPlayer.operation.GetWeaponLv(wtype) < appTeamPlayer.Operation.WEAPON_LV_MAX;
					isLvUpMax = localPlayer.operation.AddWeaponLv(wtype, (int)data.GetFloatAmt());
					if(isLvUp) {
						appUIPowerUpFlashController.Add(pos,wtype,localPlayer.operation.GetWeaponLv(wtype)-1);
					}
				}
			}
			break;
		default:
			break;
		}

		if(data.GetCondition() != null) {
			// Updates the condition against the target's element and applies any result at once.
			appConditionProcessor.Result result = data.GetCondition().Update(target.elementBase);
			if(result != null) {
				result.UpdateImmidiate();
			}
		}

		// 最大レベル時の演出
		if(isLvUpMax) {
			// 最大レベルなら貨幣で補填する
			appEffectFactory.Create("Eff_attackup_bonus",pos);

			int coin_cnt = 0;
			int crystal_cnt = 0;
			// Random.Range with ints excludes 100, so values 0–19 (20 of 100) take the first
			// branch with crystal_cnt 3, and all others give coin_cnt 200.
			int item_rate = Random.Range(0,100);
			if(item_rate < 20) {
				crystal_cnt = 3;
				appNetworkElement.DataItem data2 = new appNetworkElement.DataItem();
				data2.item_id = 0;
				data2.item_type = 8;
				data2.cnt = crystal_cnt;

				appGameParam.BattleInfo battleInfo = appCommon.instance.battleInfo;
				if(battleInfo != null) {
					battleInfo.AddDropItemData(data2);
					battleInfo.AddCrystalShardReg(crystal_cnt);
				}
			} else {
				coin_cnt = 200;
				appNetworkElement.DataItem data2 = new appNetworkElement.DataItem();
				data2.item_id = 0;
				data2.item_type = 2;
				data2.cnt = coin_cnt;

				appGameParam.BattleInfo battleInfo = appCommon.instance.battleInfo;
				if(battleInfo != null) {
					battleInfo.AddDropItemData(data2);
					battleInfo.AddCoinReg(coin_cnt);
				}
			}

			// エフェクト生成
			appDropItemFactory fact = appDropItemManager.instance.CreateFactory(coin_cnt,crystal_cnt);
			if(fact != null) {
				fact.Initialize( pos );
				fact.setAutoCollect = true;
			}
		}
	}

	/// <summary>
	/// アクチュエイト
	/// </summary>
	public virtual void Actuate() {
		// Applies the current entry's effect data to the object that hit, at m_Pos without the
		// sway offset, then spawns the gain effect at finalPos. Deletion is requested even when
		// there is no current entry.
		if(currentEffectInfo != null) {
			appItemParam.QuestEffectData effectData = appItemParam.GetQuestEffectData(currentEffectInfo.changeDst);
			ActuateItem( effectData , m_HitObject , m_Pos );

			// 獲得エフェクトの生成
			CreateGetEffect(effectData);
		}
		RequestEnd();
	}

	/// <summary>
	/// 獲得エフェクト生成
	/// </summary>
	public void CreateGetEffect(appItemParam.QuestEffectData effectData) {
		if(effectData == null) {
			return;
		}

		string effect_id = effectData.GetGainEffect();
		if(!string.IsNullOrEmpty(effect_id)) {
			// エフェクト生成
			appEffectFactory.Create(effect_id, finalPos );
		}
	}

	/// <summary>
	/// ヒット判定
	/// </summary>
	private void SetupHit() {
		// ヒットオブジェクト
		sysHitObjectSphere2D avoid = new sysHitObjectSphere2D();
		// Builds one 2D sphere in the ITEM category masked against ITEM, so the check below finds
		// overlaps with other items. It is sized by the controller's itemHitRadius and shifted by
		// m_HitOffset.
		avoid.SetName("body");
		avoid.SetCategory(sysHitObject.Category.ITEM);
		avoid.AddMask(sysHitObject.Category.ITEM);
		avoid.SetRadius( appItemController.instance.itemHitRadius );
		avoid.SetOffset( m_HitOffset );

		m_HitSphere = gameObject.AddComponent<sysHitBehaviourSphere2D>();
		m_HitSphere.AddHit(avoid);
		m_HitSphere.Initialize( appItemController.instance.hitController );
		m_HitSphere.EnableHit();

		// 位置初期化
		m_HitSphere.Calc( transform.position, transform.rotation, false );

		// Pushes the item out of overlaps. Each pass that finds a hit moves m_Pos to the hit
		// result's position, picks a random point inside the hit range rect if that position falls
		// outside it, recalculates the sphere and tries again. The do-while runs at least once and
		// stops at the first pass without a hit or after hitCheckNumMax passes.
		int loopMax = appItemController.instance.hitCheckNumMax;
		int loopIdx = 0;
		Vector3 origPos = transform.position;
		bool isHitWall = false;
		do {
			isHitWall = false;
			// 当たり判定チェック
			sysHitController.Result[] results = new sysHitController.Result[1];	//リリースするとき消すなよ
			int hitNum = appItemController.instance.hitController.HitChecks( m_HitSphere.hit as sysHitObjectSphere2D, ref results );
			if(hitNum > 0) {
				float	distMax = float.MaxValue;
				int idx = -1;
				for(int i=0;i<hitNum;i++) {
					Vector3 targetPos = results[0].obj.GetPos() - origPos;
					if(distMax > targetPos.sqrMagnitude) {
						idx = i;
					}
				}
				if(idx != -1) {
					m_Pos = results[idx].result.pos;

					// 画面内なら
					Rect rect = appItemController.instance.GetHitRangeRect();
					if(!rect.Contains(m_Pos)) {
						m_Pos.x = Random.Range(rect.xMin,rect.xMax);
						m_Pos.y = Random.Range(rect.yMin,rect.yMax);
					}

					// 再計算
					m_HitSphere.Calc( m_Pos , true);
					isHitWall = true;
				}
			}
			loopIdx++;
		}
		while(isHitWall && loopIdx < loopMax);
		transform.position = m_Pos;
	}

	/// <summary>
	/// ヒット判定を有効化
	/// </summary>
	public void EnableHit() {
		m_IsEnableHit = true;
	}

	/// <summary>
	/// ヒット判定を無効化
	/// </summary>
	public void DisableHit() {
		m_IsEnableHit = false;
	}

	/// <summary>
	/// Records target as the hitter on the first overlap while hits are enabled; later calls return
	/// early.
	/// </summary>
	public void CheckHit( appObject target ) {
		if( !isEnableHit )	return;

		if(m_IsHit)
		{
			return;
		}

		// ヒットチェック
		if( _CheckHit( target ) ) {
			m_IsHit = true;
			m_HitObject = target;
		}
	}

	protected virtual bool _CheckHit( appObject target ) {
		if( target == null )	return false;

		Vector3 targetPos = target.GetPos();
		Vector3 selfPos = m_Pos + m_HitOffset + m_MoveOffset;

		// The target is treated as a sphere of radius 1.0 and the item as one of m_Radius (0.5);
		// the contact point goes to m_Intersection.
		return sysMath.SphereHit( out m_Intersection, ref targetPos, 1.0f, ref selfPos, m_Radius );
	}

	/// <summary>
	/// Casts a segment from 100 above orgPos to 100 below orgPosNext against stage geometry and
	/// returns the lowest hit in intersection. With no hit, intersection is orgPosNext and the
	/// result is false.
	/// </summary>
	public bool CheckFloor( ref Vector3 intersection , Vector3 orgPos , Vector3 orgPosNext ) {
		Vector3 start = orgPos;
		Vector3 end = orgPosNext;

		intersection = orgPosNext;

		// 基本はデフォルトレイヤーからチェックする
		appObjectLayer	layer	=	null;
		if( layer == null ) {
			layer	= appObjectLayer.defaultLayer;
		}

		if( layer != null && layer.hitController != null ) {
			sysHitObject[] results = new sysHitObject[2];	//リリースするとき消すなよ
			start.y += 100.0f;
			end.y -= 100.0f;
			int hitNum = layer.hitController.GeoHitCheckFloors( sysHitObject.Category.PROJECTILE , sysHitObject.Category.STAGE , start , end , ref results);
			if(hitNum > 0) {
				float	heightY = float.MaxValue;
				int idx = 0;
				for(int i=0;i<hitNum;i++) {
					sysHitObject.Result result = results[i].result;
					if( heightY > result.intersection.y ) {
						heightY = result.intersection.y;
						idx = i;
					}
				}
				intersection = results[idx].result.intersection;
				return true;
			}
		}
		return false;
	}

	public bool CheckTouch( Vector2 touchPos ) {
		// ゲームオーバーかクリアだったらダメ
		appGameMainView gameMain = sysSceneManager.instance.current.viewController.GetView("gameMain") as appGameMainView;
		if( gameMain != null ) {
			if( appGameMainView.IsGameOver() || gameMain.IsGameClear() || gameMain.IsGameContinue() ) {
				return false;
			}
		}

		if(m_IsHit)
		{
			return false;
		}

		// 特にダメだった場合
		if(isStateMain) {
			Vector2 pos = finalPos;
			float dist = (pos - touchPos).sqrMagnitude;
			float rad = appItemController.instance.itemHitRadius;
			// Squared distances avoid a square root: with a radius of 0.5, a tap counts within a
			// squared distance of 0.25. Converting finalPos to Vector2 drops z.
			if(dist <= rad * rad) {
				m_IsHit = true;
				// A tap credits the local team leader's object as the hitter; Actuate then runs on
				// the next main-state update.
				m_HitObject = appTeamManager.localPlayer.GetLeaderMember().GetObject();

				// 獲得時のサウンドを鳴らす
				if(m_HitObject != null && m_HitObject.IsDefaultLayer()) {
					string se_id = m_Data.GetSeId();
					if(!string.IsNullOrEmpty(se_id)) {
						appSoundManager.instance.PlaySE(m_Data.GetSeId());
					}
				}

				return true;
			}
		}
		return false;
	}

	protected void StateIn_Begin( sysStateMachine state )
	{
		if(m_MainAnim != null) {
			m_MainAnim.SetAnim( "ItemIn" );
			m_MainAnim.Play();
		}
	}
	/// <summary>
	/// Waits for the ItemIn animation to finish before moving to main; without a main animation it
	/// moves on immediately.
	/// </summary>
	protected void StateIn_Main( sysStateMachine state )
	{
		if(m_MainAnim != null) {
			m_MainAnim.Update();
			if( !m_MainAnim.IsEnd() ) {
				return;
			}
		}
		m_State.RequestState("main");
	}

	protected void StateIn_End( sysStateMachine state )
	{
	}

	protected void StateMain_Begin( sysStateMachine state )
	{
	}
	/// <summary>
	/// Hides the sub effect once its ItemOut animation has ended.
	/// </summary>
	protected virtual void SubDrawDisable() {
		if( m_SubEffect != null ) {
			m_SubEffect.DrawDisable();
		}
	}
	/// <summary>
	/// A pending hit is handled first and skips the rest of the frame; otherwise the animations,
	/// the change timer and the sway are advanced.
	/// </summary>
	protected virtual void StateMain_Main( sysStateMachine state )
	{
		if( m_IsHit ) {
			Actuate();
			return;
		}

		if(m_MainAnim != null) {
			m_MainAnim.Update();
		}
		if(m_SubAnim != null) {
			m_SubAnim.Update();
			if( (m_SubAnim.GetAnim() == "ItemOut") && m_SubAnim.IsEnd() ) {
				SubDrawDisable();
			}
		}

		float dt = sysTimerManager.DeltaTime;

		if( m_IsEnableChange ) {
			m_Elapse += dt;
			// When the elapsed time reaches the entry's change time, the next effect entry is
			// loaded and the display objects swap.
			if( m_Elapse >= m_ChangeTime ) {
				m_ActiveEffectIdx++;
				SetupItemType( currentEffectInfo );
			}
		}

		// 移動処理チェック
		if(appItemParam.IsMove(m_MoveType)) {
			m_MoveElapse += dt;
			float time = m_Data.GetMoveTime();
			if(m_MoveElapse >= time) {
				// Subtracting the period instead of resetting to zero keeps the sway phase
				// continuous across periods.
				m_MoveElapse -= time;
			}

			// One move period maps onto 360 degrees, and the offset ranges over ±half of
			// GetMoveDist. For example, a 2 s period and a distance of 4 give 90° at 0.5 s and an
			// offset of 2.
			float deg = ( m_MoveElapse / time ) * 360.0f;
			float offset = Mathf.Sin(deg * Mathf.Deg2Rad) * m_Data.GetMoveDist() * 0.5f;

			m_MoveOffset = Vector3.zero;
			switch(m_MoveType) {
			case appItemParam.QuestMoveType.HorizontalMove:
				m_MoveOffset.x = offset;
				break;
			case appItemParam.QuestMoveType.VerticalMove:
				m_MoveOffset.y = offset;
				break;
			}
		}
	}

	protected void StateMain_End( sysStateMachine state )
	{
	}

	/// <summary>
	/// Stops both effects with true and drops the references; the display objects themselves stay.
	/// </summary>
	protected virtual void StateDelete_Begin( sysStateMachine state )
	{
		if( m_MainEffect != null ) {
			m_MainEffect.Stop(true);
			m_MainEffect = null;
		}
		if( m_SubEffect != null ) {
			m_SubEffect.Stop(true);
			m_SubEffect = null;
		}
	}
	protected virtual void StateDelete_Main( sysStateMachine state )
	{
		// Once m_IsEnd is set, Update returns early, and owners can see the finished item through
		// isEnd.
		m_IsEnd	= true;
	}

	protected void StateDelete_End( sysStateMachine state )
	{
	}
}

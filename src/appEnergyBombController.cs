/*
 * Runs the energy bomb for a team: one appEnergyBomb plus a list of appEnergyBombSegment
 * projectiles that fly into it and add charge. Update keeps the bomb anchored at a fixed screen
 * point, stored as a world Y offset from the camera. It also recreates the bomb after it ends
 * unless it was a multi-fire shot, then updates and removes finished segments. No bomb work
 * happens until RegistCameraPos, StartDirectionMode or FireMulti moves the mode off None. Charge
 * set before a bomb exists is held in m_SetChargeReg and applied when Update creates the bomb.
 */
using System.Collections.Generic;
using UnityEngine;

/*===========================================================================*/
/* ENERGYBOMBコントローラ                                                    */
/*===========================================================================*/
/// <summary>
/// ENERGYBOMBコントローラ
/// </summary>
[AddComponentMenu("Scripts/Application/EnergyBomb/appEnergyBombController")]
public class appEnergyBombController
{
	/// <summary>
	/// Tuning constants read from the GAME category of appCommonParam when constructed; the
	/// constructor overwrites the field initial values.
	/// </summary>
	public class ConstParam
	{
		private Vector3 m_BaseScrPos = Vector3.zero;
		private Vector3 m_Dirc = new Vector3(1.0f, -0.7f, 0.0f).normalized;
		private float m_Speed = 0.0f;
		private float m_Accel = 10.0f;
		/// <summary>
		/// Five charge counts, one per damage level; its length sets the controller's max level.
		/// </summary>
		private int[] m_DmgLvTbl = null;
		private float[] m_DmgBaseTbl = null;

		public ConstParam()
		{
			// ゲーム共通.
			m_BaseScrPos.x = appCommonParam.GetConstFloat(appCommonParam.Category.GAME, "bb_posX");
			m_BaseScrPos.y = appCommonParam.GetConstFloat(appCommonParam.Category.GAME, "bb_posY");

			float dirX = appCommonParam.GetConstFloat(appCommonParam.Category.GAME, "bb_dircX");
			float dirY = appCommonParam.GetConstFloat(appCommonParam.Category.GAME, "bb_dircY");
			m_Dirc = new Vector3(dirX, dirY, 0.0f);
			// If both direction constants are zero, Unity's Normalize leaves a zero vector.
			m_Dirc.Normalize();

			// バレットの速度(1秒毎)
			m_Speed = appCommonParam.GetConstFloat(appCommonParam.Category.GAME, "bb_initspd");
			// バレットの加速度(1秒毎)
			m_Accel = appCommonParam.GetConstFloat(appCommonParam.Category.GAME, "bb_accel");

			// ダメージレベル毎に必要なカウント数.
			m_DmgLvTbl = new int[]
			{
				appCommonParam.GetConstInt(appCommonParam.Category.GAME, "bb_lv1"),
				appCommonParam.GetConstInt(appCommonParam.Category.GAME, "bb_lv2"),
				appCommonParam.GetConstInt(appCommonParam.Category.GAME, "bb_lv3"),
				appCommonParam.GetConstInt(appCommonParam.Category.GAME, "bb_lv4"),
				appCommonParam.GetConstInt(appCommonParam.Category.GAME, "bb_lv5"),
			};
			// ダメージレベル毎に必要なゲージ%.
			m_DmgBaseTbl = new float[]
			{
				appCommonParam.GetConstFloat(appCommonParam.Category.GAME, "bb_dmg1"),
				appCommonParam.GetConstFloat(appCommonParam.Category.GAME, "bb_dmg2"),
				appCommonParam.GetConstFloat(appCommonParam.Category.GAME, "bb_dmg3"),
				appCommonParam.GetConstFloat(appCommonParam.Category.GAME, "bb_dmg4"),
				appCommonParam.GetConstFloat(appCommonParam.Category.GAME, "bb_dmg5"),
			};
		}

		/// <summary>
		/// 基準のスクリーン座標.
		/// </summary>
		public Vector3 baseScrPos{ get{ return m_BaseScrPos; } }
		/// <summary>
		/// 方向.
		/// </summary>
		public Vector3 dirc{ get{ return m_Dirc; } }
		/// <summary>
		/// スピード.
		/// </summary>
		public float speed{ get{ return m_Speed; } }
		/// <summary>
		/// アクセル.
		/// </summary>
		public float accel{ get{ return m_Accel; } }
		/// <summary>
		/// ダメージレベル毎に必要なカウント数.
		/// </summary>
		public int[] damageLvTbl{ get{ return m_DmgLvTbl; } }
		/// <summary>
		/// ★ダメージレベル毎に必要なゲージ%.
		/// </summary>
		public float[] damageBaseTbl{ get{ return m_DmgBaseTbl; } }
	}

	/// <summary>
	/// While None, Update skips all bomb work and Fire returns at once.
	/// </summary>
	public enum MoveMode
	{
		None,		// 移動させない.
		UseOffset,	// オフセットによる移動.
		AlwaysUpdate,	// 常時移動.
		MoveMulti,	// 囲い撃ち用 移動開始時に１度だけ座標移動.
	}
	//=========================================================================
	// 定数.
	//=========================================================================
	private const int CHEER_FRIEND_MAX = 10;

	// メンバー.
	//=========================================================================
	private appEnergyBomb m_EnergyBomb = null;
	/// <summary>
	/// Segments in flight; Update advances them and removes each one once it reports isEnd.
	/// </summary>
	private List<appEnergyBombSegment> m_Segments = null;
	private appTeam m_Team = null;
	private ConstParam m_ConstParam = null;
	/// <summary>
	/// Camera.main and the follow camera are fetched lazily and cached.
	/// </summary>
	private Camera m_CacheCam = null;
	private appGameCameraFollow m_FollowCam;
	/// <summary>
	/// World Y distance from the camera to the bomb's anchor point, passed to the bomb through
	/// RegistCameraPos.
	/// </summary>
	private float m_TmpOffsetPosY;

	// 最大発射時間.
	private float m_BombMoveTime = 4.0f;
	// 最大レベル.
	private int m_MaxLevel = 1;
	/// <summary>
	/// Anchor in real screen pixels, scaled from the design-space position.
	/// </summary>
	private Vector2 m_RelativeScrPos = Vector2.zero;
	/// <summary>
	/// Charge count waiting for a bomb to exist; -1 means nothing pending.
	/// </summary>
	private int m_SetChargeReg = -1;
	private MoveMode m_MoveMode = MoveMode.None;

	/// <summary>
	/// This flag and the two fields around it track whether the stage area changed during a camera
	/// interpolation.
	/// </summary>
	private int m_NowAreaId = 0;
	private bool m_IsInterp = false;
	private bool m_IsChangedArea = false;

	//=========================================================================
	// メソッド.
	//=========================================================================
	/// <summary>
	/// コンストラクタ.
	/// </summary>
	public appEnergyBombController(appTeam team)
	{
		m_ConstParam = new ConstParam();

		// Max level equals the number of level thresholds, five here.
		m_MaxLevel = m_ConstParam.damageLvTbl.Length;
		// 指定スクリーン座標.
		m_RelativeScrPos = Vector2.zero;
		Vector2 parentSize = UIScreenSizeAdjust.baseScreenSize;
		// Example: base x 320 with a design width of 640 on a 1080-wide screen gives 540; Y also
		// subtracts cutVerticalHalf.
		m_RelativeScrPos.x = m_ConstParam.baseScrPos.x * Screen.width / parentSize.x;
		m_RelativeScrPos.y = m_ConstParam.baseScrPos.y * Screen.height / parentSize.y - UIScreenSizeAdjust.cutVerticalHalf;

		m_Segments = new List<appEnergyBombSegment>();
		m_Team = team;
	}

	/// <summary>
	/// 発射可能かのフラグ.
	/// </summary>
	public bool enableFire{
		get{ return m_EnergyBomb != null ? m_EnergyBomb.enableFire : false; }
	}

	public MoveMode moveMode{ get{ return m_MoveMode; } }
	
	/// <summary>
	/// 初期化.
	/// </summary>
	public void Initialize()
	{
	}
	
	/// <summary>
	/// 破棄.
	/// </summary>
	public void Release()
	{
		if(m_EnergyBomb != null){
			m_EnergyBomb.Release();
			m_EnergyBomb = null;
		}
		// The segment list becomes null here, which Update checks for.
		if(m_Segments != null){
			m_Segments.ForEach((o) => {
				o.Release();
			});
			m_Segments.Clear();
			m_Segments = null;
		}

		if(m_ConstParam != null){
			m_ConstParam = null;
		}
	}

	/// <summary>
	/// 更新.
	/// </summary>
	public void Update()
	{
		// 本来はここで追従をOFFにしないといけないが
		// NGUIのパフォーマンスが悪いので、今回は追従カメラ移動中には弾の更新を止めるだけにする
		if(!IsIgnoreFollow()){
			// Unless the camera check says to skip, re-anchor when IsUpdateWorldPos allows, then
			// advance, recycle or create the bomb.
			if(IsUpdateWorldPos()){
				// カメラの座標移動
				UpdateWorldBasePos();
				if(m_EnergyBomb != null){
					m_EnergyBomb.RegistCameraPos(m_TmpOffsetPosY);
				}
			}

			if(m_EnergyBomb != null){
				m_EnergyBomb.Update();
				// An ended multi-fire bomb is dropped and movement stops; any other ended bomb is
				// replaced by a fresh one at the anchor with the current offset.
				if(m_EnergyBomb.isEnd){
					m_EnergyBomb.Release();
					if(m_MoveMode == MoveMode.MoveMulti){
						// 消滅
						m_EnergyBomb = null;
						m_MoveMode = MoveMode.None;
					}else{
						m_EnergyBomb = new appEnergyBomb(this, m_ConstParam, m_RelativeScrPos);
						m_EnergyBomb.Initialize(m_Team);
						m_EnergyBomb.RegistCameraPos(m_TmpOffsetPosY);
					}
				}
			}else{
				// No bomb yet: create one, apply any pending charge once, and update it in the
				// same frame.
				m_EnergyBomb = new appEnergyBomb(this, m_ConstParam, m_RelativeScrPos);
				m_EnergyBomb.Initialize(m_Team);
				m_EnergyBomb.RegistCameraPos(m_TmpOffsetPosY);
				if(m_SetChargeReg != -1){
					m_EnergyBomb.SetChargeCount(m_SetChargeReg);
					m_SetChargeReg = -1;
				}
				m_EnergyBomb.Update();
			}
		}
		
		// Segments keep updating even while the bomb is skipped by the camera check.
		if(m_Segments != null){
			m_Segments.ForEach((o) => {
				o.Update();
			});
			// ★寿命の尽きたセグメント.
			List<appEnergyBombSegment> destroySegments = m_Segments.FindAll((o) => {
				return o.isEnd;
			});
			// ★消滅.
			if(destroySegments != null && destroySegments.Count > 0){
				foreach(appEnergyBombSegment o in destroySegments){
					o.Release();
					m_Segments.Remove(o);
				}
			}
		}
	}

	/// <summary>
	/// セグメント追加.
	/// </summary>
	public void Add(appUICheerController.ParamInfo param, Vector3 wldPos)
	{
		if(m_Team == null){
			return;
		}
		// The segment keeps this bomb reference and does not follow later replacements.
		appEnergyBombSegment segment = new appEnergyBombSegment(param, m_EnergyBomb);
		if(segment != null){
			segment.Initialize(wldPos);
			m_Segments.Add(segment);
		}
	}
	
	/// <summary>
	/// 発射.
	/// </summary>
	public void Fire()
	{
		if(m_Team == null){
			return;
		}
		// Updateが始動してないかどうか.
		if(m_MoveMode == MoveMode.None){
			return;
		}
		// Starts only a bomb that is not already firing, using the fixed move time.
		if(m_EnergyBomb != null && m_EnergyBomb.isFire == false){
			m_EnergyBomb.Fire(m_BombMoveTime);
		}
	}

	/// <summary>
	/// Forces MoveMulti, creating the bomb if needed, then fires from basePos toward distPos at the
	/// given level; when it ends, Update drops it instead of recreating it.
	/// </summary>
	public void FireMulti(Vector2 basePos, Vector2 distPos, int level)
	{
		if(m_Team == null){
			appDebugMenu.LogError("appEnergyBomb::Controller() >>  team is null");
			return;
		}
		if(m_EnergyBomb == null){
			m_EnergyBomb = new appEnergyBomb(this, m_ConstParam, m_RelativeScrPos);
			m_EnergyBomb.Initialize(m_Team);
			m_EnergyBomb.RegistCameraPos(m_TmpOffsetPosY);
		}

		if(m_EnergyBomb != null){
			m_MoveMode = MoveMode.MoveMulti;
			m_EnergyBomb.SetLevel(level);
			m_EnergyBomb.FireMulti(m_BombMoveTime, basePos, distPos);
		}
	}

	/// <summary>
	/// カウント数設定.
	/// </summary>
	public void SetChargeCount(int chgCnt)
	{
		// Without a bomb the value is kept and applied when Update creates one.
		if(m_EnergyBomb != null){
			m_EnergyBomb.SetChargeCount(chgCnt);
		}else{
			m_SetChargeReg = chgCnt;
		}
	}
	/// <summary>
	/// 現在のエネルギー取得
	/// </summary>
	public int GetChargeCount()
	{
		// Reports the bomb's charge, else the pending value, else 0.
		if(m_EnergyBomb != null){
			return m_EnergyBomb.chargeCount;
		}else if(m_SetChargeReg != -1){
			return m_SetChargeReg;
		}
		return 0;
	}
	/// <summary>
	/// 最大レベルに
	/// </summary>
	public void SetLevelMax()
	{
		// Sets UseOffset and runs one Update so the bomb can be created before it is raised to max
		// level.
		RegistCameraPos();
		Update();
		if(m_EnergyBomb != null){
			m_EnergyBomb.SetLevelMax();
		}
	}

	/// <summary>
	/// BB情報取得
	/// </summary>
	public bool GetBBInfo(ref int level, ref int chargeNum, ref int chargeMax)
	{
		// chargeMax is the next level's threshold: at level 2 with thresholds [10,20,30,40,50] it
		// is 30. At max level the level-0 value stays and true is returned.
		level = 0;
		chargeNum = 0;
		chargeMax = (m_ConstParam != null) ? m_ConstParam.damageLvTbl[0] : 0;
		if(m_EnergyBomb != null){
			level = m_EnergyBomb.damageLevel;
			chargeNum = m_EnergyBomb.chargeCount;
			if(level != m_MaxLevel){
				chargeMax = (m_ConstParam != null) ? m_ConstParam.damageLvTbl[level] : 0;
			}
		}
		return level == m_MaxLevel;
	}

	public void StartDirectionMode()
	{
		// Direction mode keeps the bomb updated every frame.
		m_MoveMode = MoveMode.AlwaysUpdate;
		if(m_EnergyBomb != null){
			m_EnergyBomb.StartDirectionMode();
		}
	}

	/// <summary>
	/// Only the first RegistCameraPos computes the offset; later calls only reset the mode.
	/// </summary>
	private bool isFirst = true;
	public void RegistCameraPos()
	{
		m_MoveMode = MoveMode.UseOffset;

		if(isFirst){
			// カメラの座標移動
			UpdateWorldBasePos();
			if(m_EnergyBomb != null){
				m_EnergyBomb.RegistCameraPos(m_TmpOffsetPosY);
			}
			isFirst = false;
		}
	}
	/// <summary>
	/// Converts the anchor to world space at the camera's distance from z=0 and stores its Y
	/// relative to the camera.
	/// </summary>
	private void UpdateWorldBasePos()
	{
		if(m_CacheCam == null){
			m_CacheCam = Camera.main;
		}
		if(m_FollowCam == null){
			m_FollowCam = appCameraOperator.instance.GetCamera() as appGameCameraFollow;
		}

		Vector3 worldPos = Vector3.zero;
		Vector3 screenPosVec = new Vector3(m_RelativeScrPos.x, m_RelativeScrPos.y, -m_CacheCam.transform.position.z);
		worldPos = m_CacheCam.ScreenToWorldPoint(screenPosVec);

		Transform targetTransform = m_CacheCam.transform;
		m_TmpOffsetPosY = worldPos.y - targetTransform.position.y;
	}

	/// <summary>
	/// True means skip bomb work: mode None, or a follow camera was cached but the active camera is
	/// now another type. A firing bomb is never skipped.
	/// </summary>
	private bool IsIgnoreFollow()
	{
		// 更新されない
		if(m_MoveMode == MoveMode.None){
			return true;
		}
		// 発射起動中はFalse
		if(m_EnergyBomb != null && m_EnergyBomb.isFire == true){
			return false;
		}
		if(m_CacheCam == null){
			m_CacheCam = Camera.main;
		}
		if(m_FollowCam == null && appCameraOperator.instance != null){
			m_FollowCam = appCameraOperator.instance.GetCamera() as appGameCameraFollow;
		}

		// ビジーチェック
		if(m_CacheCam != null && m_FollowCam != null && appCameraOperator.instance != null){
			sysCameraBase camera = appCameraOperator.instance.GetCamera();
			if(camera != null){
				if(!(camera is appGameCameraFollow)){
					return true;
				}
			}
		}
		return false;
	}
	/// <summary>
	/// During camera interpolation, re-anchor only once the stage area differs from the one at its
	/// start. Otherwise re-anchor whenever the lens shift is unlocked; when it is locked, only
	/// while camera z differs from the follow camera's zoom.
	/// </summary>
	private bool IsUpdateWorldPos()
	{
		if(m_CacheCam == null){
			m_CacheCam = Camera.main;
		}
		if(m_FollowCam == null && appCameraOperator.instance != null){
			m_FollowCam = appCameraOperator.instance.GetCamera() as appGameCameraFollow;
		}
		
		// ビジーチェック
		if(m_CacheCam != null && m_FollowCam != null){
			if(appCameraOperator.instance != null){
				// 補間中か.
				if(appCameraOperator.instance.isInterp){
					if(!m_IsInterp){
						if(m_Team != null && m_Team.stageSetting != null){
							m_NowAreaId = m_Team.stageSetting.GetCurrentAreaIndex();
							m_IsInterp = true;
						}
					}else if(m_Team != null && m_Team.stageSetting != null){
						if(m_NowAreaId != m_Team.stageSetting.GetCurrentAreaIndex()){
							m_IsChangedArea = true;
						}else{
							m_IsChangedArea = false;
						}
					}
					return m_IsChangedArea;
				}else{
					m_IsInterp = false;
					m_IsChangedArea = false;
				}

				// 画面振動中か.
				if(appCameraOperator.instance.isLensShiftLocked == false){
					return true;
				}
			}
			// 補間終了した瞬間は振動が送れるのでズームアップと被る
			return m_CacheCam.transform.position.z != m_FollowCam.GetZoom();
		}
		return false;
	}

	public void DisableFollow()
	{
	}
	public void EnableFollow()
	{
	}
}

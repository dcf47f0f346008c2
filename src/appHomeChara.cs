/*
 * Loads and shows one character on the home screen, then keeps it animating. Initialize registers
 * three states ("load", "setup" and "idle"), looks up the level parameters, and resets the state
 * machine into "load". Load starts an asset request and moves to setup once the request is no
 * longer busy. Setup instantiates the prefab under this GameObject. On leaving setup, the
 * animation and life are built and the character is marked valid. Until it is valid, Update only
 * advances the state machine and LateUpdate does nothing. After that, Update runs UpdateAi, and
 * LateUpdate writes the stored position, offset, scale and facing into the transform.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
/// <summary>
/// ホームキャラコンポーネント.
/// </summary>
[AddComponentMenu("Scripts/Ui/Home/Chara/appHomeChara")]
public class appHomeChara : sysMonoBehaviour
{
	/// <summary>
	/// キャラクタータイプ.
	/// </summary>
	public enum CharaType
	{
		/// <summary>
		/// NONE stays in m_CharaType unless a subclass sets a type in Awake. isHero and isKobun
		/// test HERO and KOBUN, and nothing in this class tests BOSS.
		/// </summary>
		NONE = 0,	// なし

		HERO,		// 主人公
		KOBUN,		// 子分
		BOSS,		// ボス

		MAX
	}

	protected string m_Id = string.Empty;		// 識別子.

	/// <summary>
	/// Holds -1 until SetIndex is called. IsEqual compares against this value.
	/// </summary>
	protected int m_Index = INDEX_INVALID;

	// バックアップ.
	protected sysAssetLoader.RequestInfo m_LoadRequest = null;
	/// <summary>
	/// Drives the load, setup and idle lifecycle. Its callbacks are registered in Initialize, and
	/// Update advances it.
	/// </summary>
	protected sysStateMachine m_State = new sysStateMachine();
	protected long m_Uniq;
	protected bool m_FlagCtrl = true;
	/// <summary>
	/// Records the display state last requested through SetDisp. SetDisp only touches m_Model when
	/// the requested value differs from this flag.
	/// </summary>
	protected new bool m_FlagDisp = true;
	protected GameObject m_Model = null;
	protected Transform m_Transform;
	/// <summary>
	/// When SetupData fills them, m_DataBase and m_Data refer to the same object. m_ParamBase and
	/// m_Param below likewise share the parameters for the current level.
	/// </summary>
	protected appObjectData m_DataBase = null;
	protected appObjectData.ParamBase m_ParamBase = null;
	public static int INDEX_INVALID = -1;
	public appObjectData dataBase  { get { return m_DataBase; } }
	public appObjectData.ParamBase paramBase { get { return m_ParamBase; } }
	/// <summary>
	/// These serialized defaults are replaced by SetupParam when setup ends, so inspector values
	/// for life do not survive loading.
	/// </summary>
	[SerializeField] protected int m_Level = 1;	// レベル.
	[SerializeField] protected float m_LifeNow = 1.0f;	// 現在ライフ.
	[SerializeField] protected float m_LifeMax = 10.0f;	// 最大ライフ.
	protected bool m_Valid = false;
	protected sysAnimation m_Animation;
	protected List<Material> m_Materials = new List<Material>();
	protected Vector3 m_Pos = Vector3.zero;	// 位置座標.
	protected Vector3 m_Scl = Vector3.one;	// スケーリング.
	protected Vector3 m_Offset = Vector3.zero;	// オフセット.
	protected float m_BodyRadius = 0.0f;
	protected appCharaParam.Data m_Data = null;

	protected appCharaParam.Data.Param m_Param = null;

	/// <summary>
	/// The sign of x decides whether the character counts as facing left or right.
	/// LateUpdateTransform turns the whole vector into a yaw.
	/// </summary>
	protected Vector3 m_DispDirc = Vector3.right;	// 表示向き.

	/// <summary>
	/// インスタンス.
	/// </summary>
	public sysAnimation animation
	{
		get
		{
			return m_Animation;
		}
	}

	/// <summary>
	/// 読込み済みフラグ.
	/// </summary>
	public virtual bool isValid
	{
		get { return m_Valid; }
	}
	/// <summary>
	/// 共有バリューリスト.
	/// </summary>
	public virtual sysValueList valueList
	{
		// Forwards to the manager captured in Awake. If no manager instance existed at that time,
		// this getter throws.
		get { return m_Manager.valueList; }
	}

	protected appHomeCharaManager m_Manager = null;
	protected GameObject m_Root = null;

	protected CharaType m_CharaType = CharaType.NONE;

	protected sysViewBase m_View = null;

	/// <summary>
	/// 文字列化.
	/// </summary>
	public override string ToString()
	{
		return "homeChara_" + GetId();
	}

	/// <summary>
	/// A counter shared by every instance. Initialize pre-increments it, so the first character
	/// gets 1.
	/// </summary>
	private static long g_Uniq = 0;

	/// <summary>
	/// ルート.
	/// </summary>
	public GameObject root
	{
		get { return m_Root; }
	}
	/// <summary>
	/// データ.
	/// </summary>
	public appCharaParam.Data data
	{
		get { return m_Data; }
	}

	public virtual bool isHero { get { return m_CharaType == CharaType.HERO; } }
	public virtual bool isKobun { get { return m_CharaType == CharaType.KOBUN; } }

	private void OnEnable()
	{
		// Runs on every enable, so any position set before the component was disabled is lost.
		m_Pos = Vector3.zero;
	}

	protected virtual void Awake()
	{
		m_Transform = transform;
		// The manager is read once here. A manager created after this Awake is never picked up.
		m_Manager = appHomeCharaManager.instance;
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	public virtual bool Initialize(int lv, string id)
	{
		base.Initialize();

		// Each Initialize call takes a new number, so a second call gives the same object a new
		// m_Uniq.
		m_Uniq = ++g_Uniq;
		m_Id = id;
		m_Level = lv;
		// The callbacks must be registered before Reset("load") so the state machine has the load
		// state to enter. The state names must match the strings passed to RequestState.
		m_State.SetChangeCallback(StateChange);
		m_State.AddState("idle", StateIdle_Begin, StateIdle, StateIdle_End);
		m_State.AddState("load", StateLoad_Begin, StateLoad, StateLoad_End);
		m_State.AddState("setup", StateSetup_Begin, StateSetup, StateSetup_End);
		// Runs before the reset into "load" because StateLoad_Begin reads m_DataBase to build its
		// asset request.
		InitializeParam();
		m_State.Reset("load");
		m_Root = gameObject;
		return true;
	}

	/// <summary>
	/// 解放.
	/// </summary>
	public override void Release()
	{
		ReleaseKobun();

		if (m_LoadRequest != null)
		{
			// Unloads the prefab's asset request so a released character does not keep it loaded.
			m_LoadRequest.Unload();
			m_LoadRequest = null;
		}
		base.Release();
	}
	/// <summary>
	/// 子分解放.
	/// </summary>
	public void ReleaseKobun()
	{
	}
	/// <summary>
	/// 更新.
	/// </summary>
	protected virtual void Update()
	{
		if (isInitialized == false || isPaused == true)
		{
			return;
		}
		// While loading, or while control is off, only the state machine advances. This is what
		// carries the character from load through setup, and AI is skipped in the meantime.
		if (isValid == false || m_FlagCtrl == false)
		{
			m_State.Update();
			return;
		}
		// While the registered view is inactive, neither AI nor the state machine runs. The
		// current animation is allowed to finish, and then NUT plays, for example after an ATTACK
		// ends.
		if (m_View != null && m_View.isActive == false)
		{
			if (GetAnim() != appCharaAnim.NUT)
			{
				if (IsAnimEnd())
				{
					PlayAnim(appCharaAnim.NUT);
				}
			}
			return;
		}
		// AI runs before the state update, so animations it requests are already set when the
		// state callbacks run in the same frame.
		UpdateAi();
		m_State.Update();
	}
	protected virtual void LateUpdate()
	{
		// The transform is left untouched until loading finishes. SetPosImmediate is the only way
		// to place the character earlier.
		if (isInitialized == false || isPaused == true ||
			isValid == false)
		{
			return;
		}
		if (m_Animation != null)
		{
			m_Animation.Update();
		}
		LateUpdateTransform();
		LateUpdateImpl();
	}
	protected virtual void LateUpdateTransform()
	{
		// Yaw is sysMath.GetRotEuler of the facing vector plus 90 degrees. Pitch and roll are
		// always zero.
		m_Transform.rotation = Quaternion.Euler(0.0f, sysMath.GetRotEuler(m_DispDirc) + 90.0f, 0.0f);
		// The offset and position are summed in local space, the same sum that GetPosOffset
		// returns.
		m_Transform.localPosition = m_Offset + m_Pos;
		m_Transform.localScale = m_Scl;
	}
	protected virtual void LateUpdateImpl()
	{
	}
	/// <summary>
	/// タッチ判定.
	/// </summary>
	public bool IsTouch(Ray ray)
	{
		return false;
	}
	/// <summary>
	/// エンコード.
	/// </summary>
	public virtual sysJson WorkEncode()
	{
		return null;
	}
	/// <summary>
	/// デコード.
	/// </summary>
	public virtual void WorkDecode(sysJson json)
	{
	}
	/// <summary>
	/// パラメータ初期化.
	/// </summary>
	public virtual void InitializeParam()
	{
		// データセットアップ.
		SetupData();
	}
	/// <summary>
	/// データセットアップ.
	/// </summary>
	protected virtual void SetupData()
	{
		// A KOBUN never has data, so for a KOBUN the error below is logged and the parameters keep
		// their previous value, which is null on the first call.
		if (isKobun == true)
		{
			m_DataBase = m_Data = null;
		}
		else
		{
			// The data is keyed by the character id, and the level then selects one parameter row.
			m_DataBase = m_Data = appCharaParam.GetData(GetId());
		}
		if (m_Data == null)
		{
			sysDebugMenu.LogError("パラメータが存在しません > " + GetId());
			return;
		}
		m_ParamBase = m_Param = m_Data.GetParam(m_Level);
	}
	/// <summary>
	/// パラメータセットアップ.
	/// </summary>
	public virtual void SetupParam()
	{
		// Both life values are set together, so a character starts at full life. With no
		// parameters, both become 1.0.
		m_LifeNow = m_LifeMax = GetLifeMax();
	}
	/// <summary>
	/// インデックス設定.
	/// </summary>
	public virtual void SetIndex(int multiIndex)
	{
		m_Index = multiIndex;
	}
	/// <summary>
	/// インデックス取得.
	/// </summary>
	public int GetIndex()
	{
		return m_Index;
	}
	/// <summary>
	/// レベル設定.
	/// </summary>
	public virtual void SetLevel(int level)
	{
		m_Level = level;
		// Data is reloaded only when there is no parameter or its level differs. For example,
		// SetLevel(3) while the parameter is already at level 3 keeps the existing parameter.
		if (m_ParamBase == null || m_ParamBase.GetLv() != level)
		{
			SetupData();
		}
	}
	/// <summary>
	/// レベル取得.
	/// </summary>
	public virtual int GetLevel()
	{
		return m_Level;
	}
	/// <summary>
	/// リーチ型取得.
	/// </summary>
	public virtual appCommonParam.RangeType GetRangeType()
	{
		if (m_ParamBase != null)
		{
			// The range type is derived from the parameter's weapon type, not stored on the
			// character.
			return appCommonParam.GetRangeType(m_ParamBase.GetWeaponType());
		}
		return appCommonParam.RangeType.NONE;
	}
	/// <summary>
	/// 最大ライフ取得.
	/// </summary>
	public virtual float GetLifeMax()
	{
		if (m_ParamBase != null)
		{
			return m_ParamBase.GetLife();
		}
		return 1.0f;
	}
	/// <summary>
	/// 描画優先度取得.
	/// </summary>
	public virtual float GetRenderDepth()
	{
		return 0.0f;
	}
	/// <summary>
	/// 生成したViewを登録する.
	/// </summary>
	/// <param name="view"></param>
	public void SetCreatedView(sysViewBase view)
	{
		m_View = view;
	}
	/// <summary>
	/// ライフ設定.
	/// </summary>
	public virtual void SetLife(float life)
	{
		m_LifeNow = life;
		// Values at or below zero clamp to 0. There is no upper clamp against m_LifeMax.
		if (m_LifeNow <= 0.0f)
		{
			m_LifeNow = 0.0f;
		}
	}
	/// <summary>
	/// ライフ取得.
	/// </summary>
	public virtual float GetLife()
	{
		return m_LifeNow;
	}
	/// <summary>
	/// アニメーションセットアップ.
	/// </summary>
	protected virtual void SetupAnimation()
	{
		// Uses the first Animation component found in the children. If there is none, m_Animation
		// stays null, every PlayAnim call does nothing, GetAnim returns an empty string and
		// IsAnimEnd returns true.
		Animation a = gameObject.GetComponentInChildren<Animation>();
		if (a != null)
		{
			// Automatic playback is turned off so that only PlayAnim calls start clips.
			a.playAutomatically = false;
			m_Animation = new sysAnimation();
			m_Animation.Initialize(a);
		}
	}
	/// <summary>
	/// アニメーション再生.
	/// </summary>
	public virtual string GetAnim()
	{
		if (m_Animation != null)
		{
			return m_Animation.GetAnim();
		}
		return string.Empty;
	}
	/// <summary>
	/// アニメーション再生.
	/// </summary>
	public virtual void PlayAnim(string key)
	{
		if (m_Animation != null)
		{
			m_Animation.SetAnim(key);
		}
	}
	/// <summary>
	/// アニメーション再生.
	/// </summary>
	public virtual void PlayAnim(string key, float speed)
	{
		if (m_Animation != null)
		{
			m_Animation.SetAnim(key);
			m_Animation.SetSpeed(speed);
		}
	}
	/// <summary>
	/// アニメーション再生.
	/// </summary>
	public virtual void PlayAnim(string key, float speed, bool loop)
	{
		if (m_Animation != null)
		{
			m_Animation.SetAnim(key);
			// The loop flag picks WrapMode.Loop or WrapMode.Once. The speed is applied after the
			// wrap mode.
			m_Animation.SetWrapMode(loop ? WrapMode.Loop : WrapMode.Once);
			m_Animation.SetSpeed(speed);
		}
	}
	/// <summary>
	/// アニメーションスピード設定.
	/// </summary>
	public virtual void SetAnimSpeed(float speed)
	{
		if (m_Animation != null)
		{
			m_Animation.SetSpeed(speed);
		}
	}
	/// <summary>
	/// アニメーションスピード設定.
	/// </summary>
	public virtual void SetAnimSpeedFromMoveSpeed(float speed)
	{
		if (m_Animation != null)
		{
			// The movement speed is halved into the animation speed. For example, a move speed of
			// 4.0 plays at 2.0.
			m_Animation.SetSpeed(speed / 2.0f);
		}
	}
	/// <summary>
	/// アニメーション終了取得.
	/// </summary>
	public virtual bool IsAnimEnd()
	{
		if (m_Animation != null)
		{
			return m_Animation.IsEnd();
		}
		// Without an animation the clip counts as ended, so the callers that wait for the end of a
		// clip carry on.
		return true;
	}
	/// <summary>
	/// アニメーションループ終了取得.
	/// </summary>
	public virtual bool IsAnimLoopEnd()
	{
		if (m_Animation != null)
		{
			return m_Animation.IsLoopEnd();
		}
		return true;
	}
	/// <summary>
	/// アニメーション存在確認.
	/// </summary>
	public virtual bool HasAnim(string name)
	{
		if (m_Animation != null)
		{
			return m_Animation.HasAnim(name);
		}
		return false;
	}
	/// <summary>
	/// Ai更新.
	/// </summary>
	protected virtual void UpdateAi()
	{
	}
	/// <summary>
	/// コントロール設定.
	/// </summary>
	public virtual void SetCtrl(bool sw)
	{
		if (m_FlagCtrl != sw)
		{
			m_FlagCtrl = sw;
		}
	}
	/// <summary>
	/// コントロール取得.
	/// </summary>
	public bool GetCtrl()
	{
		return m_FlagCtrl;
	}
	/// <summary>
	/// 表示設定.
	/// </summary>
	public virtual void SetDisp(bool sw)
	{
		// Only a change is applied. While m_Model is null, only the flag is recorded.
		if (m_FlagDisp != sw)
		{
			if (m_Model != null)
			{
				m_Model.SetActive(sw);
			}
			m_FlagDisp = sw;
		}
	}
	/// <summary>
	/// 表示取得.
	/// </summary>
	public bool GetDisp()
	{
		return m_FlagDisp;
	}
	/// <summary>
	/// ID取得.
	/// </summary>
	public string GetId()
	{
		return m_Id;
	}
	/// <summary>
	/// 座標設定.
	/// </summary>
	public virtual void SetPos(Vector3 pos)
	{
		m_Pos = pos;
	}

	public virtual void SetPos(Vector2 pos)
	{
		m_Pos.x = pos.x;
		m_Pos.y = pos.y;
		// The 2D overload zeroes z, discarding any depth set earlier.
		m_Pos.z = 0.0f;
	}

	public virtual void SetPosX(float x)
	{
		m_Pos.x = x;
	}

	public virtual void SetPosY(float y)
	{
		m_Pos.y = y;
	}

	/// <summary>
	/// 座標設定
	/// </summary>
	/// <param name="pos"></param>
	public virtual void SetPosImmediate(Vector3 pos)
	{
		m_Pos = pos;
		// Writes the transform right away instead of waiting for LateUpdate, which skips
		// characters that are not yet valid.
		LateUpdateTransform();
	}
	/// <summary>
	/// 座標取得.
	/// </summary>
	public Vector3 GetPos()
	{
		return m_Pos;
	}
	/// <summary>
	/// 座標取得 基礎オブジェクトレイヤー用.
	/// </summary>
	public Vector3 GetBaseObjectLayerPos()
	{
		return m_Pos;
	}
	/// <summary>
	/// オフセット適応した座標取得.
	/// </summary>
	public Vector3 GetPosOffset()
	{
		return m_Pos + m_Offset;
	}
	/// <summary>
	/// オフセット設定.
	/// </summary>
	public virtual void SetOffset(Vector3 offset)
	{
		m_Offset = offset;
	}
	/// <summary>
	/// オフセット取得.
	/// </summary>
	public Vector3 GetOffset()
	{
		return m_Offset;
	}
	/// <summary>
	/// スケーリング設定.
	/// </summary>
	public virtual void SetScl(Vector3 scl)
	{
		m_Scl = scl;
	}
	/// <summary>
	/// スケーリング設定.
	/// </summary>
	public virtual void SetScl(float x, float y, float z)
	{
		m_Scl.x = x;
		m_Scl.y = y;
		m_Scl.z = z;
	}
	/// <summary>
	/// スケーリング取得.
	/// </summary>
	public Vector3 GetScl()
	{
		return m_Scl;
	}

	/// <summary>
	/// 表示向き設定.
	/// </summary>
	public void SetDispDirc(Vector3 dirc)
	{
		m_DispDirc = dirc;
	}
	/// <summary>
	/// 表示向き設定.
	/// </summary>
	public void SetDispDircRight()
	{
		m_DispDirc.x = 1.0f;
		m_DispDirc.y = m_DispDirc.z = 0.0f;
	}
	/// <summary>
	/// 表示向き設定.
	/// </summary>
	public void SetDispDircLeft()
	{
		m_DispDirc.x = -1.0f;
		m_DispDirc.y = m_DispDirc.z = 0.0f;
	}
	/// <summary>
	/// 表示向き設定.
	/// </summary>
	public void ReverseDispDirc()
	{
		// Only x is flipped, so y and z of a custom facing vector are kept.
		m_DispDirc.x *= -1.0f;
	}
	/// <summary>
	/// 表示向き取得.
	/// </summary>
	public Vector3 GetDispDirc()
	{
		return m_DispDirc;
	}

	/// <summary>
	/// 領域サイズ設定.
	/// </summary>
	public void SetBodyRadius(float size)
	{
		m_BodyRadius = size;
	}
	/// <summary>
	/// 領域サイズ取得.
	/// </summary>
	public float GetBodyRadius()
	{
		return m_BodyRadius;
	}

	/// <summary>
	/// 識別子評価.
	/// </summary>
	public bool IsEqual(int index)
	{
		return index == m_Index;
	}
	/// <summary>
	/// 右向き判定
	/// </summary>
	/// <returns></returns>
	public bool IsDispDircRight()
	{
		// An x of exactly 0 counts as facing right, not left.
		return m_DispDirc.x >= 0.0f;
	}
	/// <summary>
	/// 左向き判定
	/// </summary>
	/// <returns></returns>
	public bool IsDispDircLeft()
	{
		return m_DispDirc.x < 0.0f;
	}
	/// <summary>
	/// 子分作成.
	/// </summary>
	public virtual void CreateKobun()
	{
	}

	/// <summary>
	/// 反撃指示.
	/// </summary>
	public virtual bool RequestCounterAttack()
	{
		return false;
	}
	/// <summary>
	/// マテリアル設定.
	/// </summary>
	public virtual void SetupMaterial()
	{
		if (m_Model == null)
		{
			return;
		}
		// The list is rebuilt from scratch each time, so renderers added since the last call are
		// included.
		m_Materials.Clear();
		MeshRenderer[] r1 = m_Model.GetComponentsInChildren<MeshRenderer>();
		foreach (MeshRenderer r2 in r1)
		{
			for (int i = 0; i < r2.materials.Length; i++)
			{
				// Renderer.materials hands back material instances belonging to this renderer, so
				// a shader change touches only this model.
				m_Materials.Add(r2.materials[i]);
			}
		}
		SkinnedMeshRenderer[] r3 = m_Model.GetComponentsInChildren<SkinnedMeshRenderer>();
		foreach (SkinnedMeshRenderer r4 in r3)
		{
			for (int i = 0; i < r4.materials.Length; i++)
			{
				m_Materials.Add(r4.materials[i]);
			}
		}
	}
	/// <summary>
	/// シェーダ品質変更.
	/// </summary>
	public virtual void ChangeShaderQuality(appCommonParam.RenderLevel level)
	{
		if (m_Model == null)
		{
			return;
		}
		SetupMaterial();
		// Found shaders are cached by the material's original shader name, so every material
		// sharing a shader needs only one Shader.Find.
		Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
		// キャッシュ.
		for (int i = 0; i < m_Materials.Count; i++)
		{
			string name = m_Materials[i].shader.name;
			if (shaders.ContainsKey(name) == false)
			{
				string r = name;
				// For example, a shader named "body_unlit" becomes "body" at HIGH, and "body"
				// becomes "body_unlit" at LOW. At any other level the original name is looked up
				// again.
				if (level == appCommonParam.RenderLevel.HIGH)
				{
					r = r.Replace("_unlit", string.Empty);
				}
				else if (level == appCommonParam.RenderLevel.LOW)
				{
					if (r.IndexOf("_unlit") == -1)
					{
						r += "_unlit";
					}
				}
				Shader shader = Shader.Find(r);
				if (shader == null || shader.isSupported == false)
				{
					appDebugMenu.LogError("failed find shader > " + r);
					// A failed name is not cached, so every later material with the same shader
					// repeats the lookup and logs again. Those materials keep their current
					// shader.
					continue;
				}
				shaders.Add(name, shader);
			}
			if (shaders[name] != null)
			{
				m_Materials[i].shader = shaders[name];
			}
		}
	}
	/// <summary>
	/// ステート変更リクエスト.
	/// </summary>
	public void RequestState(string stateName)
	{
		m_State.RequestState(stateName);
	}
	/// <summary>
	/// ステートコールバック.
	/// </summary>
	protected virtual void StateChange(sysStateMachine state)
	{
	}
	/// <summary>
	/// ステート開始.
	/// </summary>
	protected virtual void StateIdle_Begin(sysStateMachine state)
	{
	}
	/// <summary>
	/// ステート中.
	/// </summary>
	protected virtual void StateIdle(sysStateMachine state)
	{
	}
	/// <summary>
	/// ステート終了.
	/// </summary>
	protected virtual void StateIdle_End(sysStateMachine state)
	{
	}
	/// <summary>
	/// ステート開始.
	/// </summary>
	protected virtual void StateLoad_Begin(sysStateMachine state)
	{
		// Without data or an asset, no request is made. StateLoad then never requests setup, so
		// the character stays in "load" and never becomes valid.
		if (m_DataBase != null)
		{
			appObjectData.AssetBase asset = m_DataBase.GetAsset();
			if (asset != null)
			{
				m_LoadRequest = appAsset.loader.Load(true, "prefabs/chara/" + asset.GetFileName());
			}
		}
	}
	/// <summary>
	/// ステート中.
	/// </summary>
	protected virtual void StateLoad(sysStateMachine state)
	{
		// Waits until the loader has finished before moving on, because setup pulls the prefab out
		// of this request.
		if (m_LoadRequest != null && m_LoadRequest.isBusy == false)
		{
			RequestState("setup");
		}
	}
	/// <summary>
	/// ステート終了.
	/// </summary>
	protected virtual void StateLoad_End(sysStateMachine state)
	{
	}
	/// <summary>
	/// ステート開始.
	/// </summary>
	protected virtual void StateSetup_Begin(sysStateMachine state)
	{
		// アセット設定.
		UnityEngine.Object prefab = null;
		if (m_LoadRequest != null)
		{
			appObjectData.AssetBase asset = m_DataBase.GetAsset();
			if (asset != null)
			{
				// The prefab is fetched from the request by the asset's object name plus
				// ".prefab".
				prefab = m_LoadRequest.LoadObject<GameObject>(asset.GetObjectName() + ".prefab");
			}
		}
		if (prefab != null)
		{
			m_Model = UnityEngine.Object.Instantiate(prefab) as GameObject;
			m_Model.transform.parent = root.transform;
			m_Model.transform.localPosition = Vector3.zero;
			// The model is hidden as soon as it is instantiated and stays hidden until setup ends.
			SetDisp(false);
		}
	}
	/// <summary>
	/// ステート中.
	/// </summary>
	protected virtual void StateSetup(sysStateMachine state)
	{
		// Setup lasts a single update. Requesting "idle" is what triggers StateSetup_End.
		RequestState("idle");
	}
	/// <summary>
	/// ステート終了.
	/// </summary>
	protected virtual void StateSetup_End(sysStateMachine state)
	{
		bool r = GetDisp();
		// The model is shown temporarily because GetComponentInChildren without includeInactive
		// skips inactive children. Without this step, a hidden model's Animation would not be
		// found.
		SetDisp(true);
		SetupAnimation();
		SetupParam();
		if (m_Model != null)
		{
			// モデル初期化.
			m_Model.transform.localPosition = Vector3.zero;
		}
		// The earlier display state is restored first, and then the character is shown
		// unconditionally once it is valid.
		SetDisp(r);
		m_Valid = true;

		// DisplayOn.
		SetDisp(true);
	}
}

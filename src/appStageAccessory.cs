/*
 * Keeps a list of accessory models for a stage and instantiates them under its own game object
 * once assets are loaded. The models are read from JSON entries that each give an id and a
 * position. Initialize registers the init, idle, load and setup states. The load state starts a
 * request on the built-in accessory prefab folder, and setup's begin step creates one model per
 * listed entry before setup requests idle and marks the object valid on exit. LateUpdate writes
 * the stored position to the transform with z forced to zero, and Release destroys the models
 * through ClearAccessory.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Scripts/Objects/Stage/appStageAccessory")]
public class appStageAccessory : appObject
{
	/// <summary>
	/// One accessory entry: the prefab id and local position read from JSON, and the instance
	/// created in setup, which stays null until then or when its prefab is not found.
	/// </summary>
	public class ModelInfo
	{
		public string id;
		public Vector3 pos;
		public GameObject model;
	}

	private appStageManager m_Manager;

	private GameObject m_Root;
	
	private string m_Id = string.Empty;

	/// <summary>
	/// Filled by SetAccessory and read in StateSetup_Begin; entries are appended, so two
	/// SetAccessory calls keep both sets, and only entries listed before setup begins get a model.
	/// </summary>
	private List<ModelInfo> m_Accessorys = new List<ModelInfo>();

	private bool m_Disp = true;

	private Vector3 m_Pos = Vector3.zero;

	private Vector3 m_Offset = Vector3.zero;

	/// <summary>
	/// Reads through the manager fetched in Awake, so it needs Awake to have run first.
	/// </summary>
	public override sysValueList valueList { get { return m_Manager.valueList; } }

	public GameObject root { get { return m_Root; } }

	public override bool isStageAccessory { get { return true; } }

	public override string ToString() { return "stageacce_" + GetId(); }

	protected override void Awake()
	{
		base.Awake();
		// オブジェクトマネージャーを取得.
		m_Manager = appStageManager.instance;
	}

	/**
	 * 初期化.
	 */
	public override bool Initialize(string stageId)
	{
		// 初期化完了.
		m_Initialize = true;
		// ポーズプロシージャセット.
		SetPauseProc(sysPauseProc.Peek());
		m_Id = stageId;
		// 攻撃ヒットチェック無効.
		SetAttackHitEnable(false);
		// 地形判定無効.
		SetHitCheckGeo(false);
		// ステートマシンセット.
		m_State.SetChangeCallback(StateChange);
		m_State.AddState("init", null, StateInit, null);
		m_State.AddState("idle", StateIdle_Begin, StateIdle, StateIdle_End);
		m_State.AddState("load", StateLoad_Begin, StateLoad, StateLoad_End);
		m_State.AddState("setup", StateSetup_Begin, StateSetup, StateSetup_End);
		m_State.Reset("init");
		// ゲームオブジェクト取得.
		m_Root = gameObject;
		return true;
	}

	/**
	 * 開放.
	 */
	public override void Release()
	{
		// Destroys the instantiated accessory models and empties the list before the shared
		// release runs.
		ClearAccessory();
		base.Release();
	}

	/**
	 * 更新.
	 */
	protected override void Update()
	{
		// 初期化前はスキップ.
		if (isInitialized == false)
		{
			return;
		}
		// ポーズ状態の時はスキップ.
		if (isPaused == true)
		{
			return;
		}

		m_State.Update();
	}

	/**
	 * 後更新.
	 */
	protected override void LateUpdate()
	{
		// This writes back into m_Pos, so any z passed to SetPos is discarded and GetPos returns z
		// 0 after the next LateUpdate.
		m_Pos.z = 0f;
		m_Transform.localPosition = m_Pos;
	}

	public void SetAccessory(sysJson accessory)
	{
		// Null or empty input returns early and leaves the existing list untouched rather than
		// clearing it.
		if (accessory == null || accessory.count == 0)
		{
			return;
		}
		sysJson[] jsonAccessorys = accessory.ToArray();
		for (int i = 0; i < jsonAccessorys.Length; i++)
		{
			ModelInfo info = new ModelInfo();
			info.id = jsonAccessorys[i].GetFieldString("id");
			info.pos = jsonAccessorys[i].GetFieldVector3("pos");
			m_Accessorys.Add(info);
		}
	}

	/// <summary>
	/// Entries without a model, whether not yet set up or whose prefab was missing, are skipped,
	/// but the list is emptied either way, so a later setup would create nothing.
	/// </summary>
	public void ClearAccessory()
	{
		for (int i = 0; i < m_Accessorys.Count; i++)
		{
			ModelInfo info = m_Accessorys[i];
			if (info.model != null)
			{
				GameObject.Destroy(info.model);
				info.model = null;
			}
		}
		m_Accessorys.Clear();
	}

	/**
	 * 描画判定設定.
	 */
	public override void SetDisp(bool sw)
	{
		// Only records the flag; no renderer is shown or hidden by this object.
		if (m_Disp != sw)
		{
			m_Disp = sw;
		}
	}

	/**
	 * 描画判定取得.
	 */
	public override bool GetDisp()
	{
		return m_Disp;
	}

	public override void SetPos(Vector3 pos)
	{
		m_Pos = pos;
	}

	public override Vector3 GetPos()
	{
		return m_Pos;
	}

	public override Vector3 GetBaseObjectLayerPos()
	{
		return m_Pos;
	}

	public override Vector3 GetPosOffset()
	{
		// Example: position (1,2,0) with offset (0,1,0) gives (1,3,0).
		return (m_Pos + m_Offset);
	}

	public override void SetOffset(Vector3 offset)
	{
		m_Offset = offset;
	}

	public override Vector3 GetOffset()
	{
		return m_Offset;
	}

	public override void SetupParam()
	{
	}

	public override string GetId()
	{
		return m_Id;
	}

	protected override void SetupHit()
	{
	}

	protected override void SetupModel()
	{
	}

	public override void ChangeModel(int n, bool effectDisp)
	{
	}

	protected override void StateIdle_Begin(sysStateMachine state)
	{
	}

	protected override void StateIdle(sysStateMachine state)
	{
	}

	protected override void StateIdle_End(sysStateMachine state)
	{
	}


	protected override void StateLoad_Begin(sysStateMachine state)
	{
		// アクセサリ読み込み開始.
		m_LoadRequest = appAsset.loader.LoadBuiltinFile(true, "prefabs/stage/accessory", null);
	}


	protected override void StateSetup_Begin(sysStateMachine state)
	{
		// Declared outside the loop: with no request it stays null and no entry gets a model.
		Object prefab = null;
		for (int i = 0; i < m_Accessorys.Count; i++)
		{
			ModelInfo info = m_Accessorys[i];
			if (m_LoadRequest != null)
			{
				// Each entry's id names its prefab file, so an id of rock01 loads rock01.prefab.
				prefab = m_LoadRequest.LoadObject<GameObject>(info.id + ".prefab");
			}
			if (prefab != null)
			{
				info.model = Object.Instantiate(prefab) as GameObject;
				info.model.name = info.id;
				// Parenting to the root makes info.pos local to this object, whose own z is kept
				// at zero by LateUpdate.
				info.model.transform.parent = root.transform;
				info.model.transform.localPosition = info.pos;
			}
		}
	}

	protected override void StateSetup(sysStateMachine state)
	{
		// Setup is left on its first update by requesting idle; leaving it runs StateSetup_End,
		// which marks the object valid.
		RequestState("idle");
	}

	protected override void StateSetup_End(sysStateMachine state)
	{
		// 準備完了.
		m_Valid = true;
	}
}

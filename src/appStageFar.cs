/*
 * Represents a stage's far-view background object. It loads an asset bundle named after the stage
 * id from the far-view path and instantiates the prefab of the same name under its own game
 * object. Initialize registers the init, idle, load and setup states. Load polls the request until
 * it is no longer busy and moves to setup. Setup's begin step instantiates and hides the model,
 * and leaving setup reruns animation and parameter setup, marks the object valid and shows it.
 * LateUpdate writes the stored position with z replaced by the draw depth that SetupDrawDepth
 * takes from the STAGE_FAR render depth.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Objects/Stage/appStageFar")]
public class appStageFar : appObject
{
	private appStageManager m_Manager;

	private GameObject m_Root;

	private string m_Id = string.Empty;

	private bool m_Disp = true;

	private Vector3 m_Pos = Vector3.zero;

	private Vector3 m_Offset = Vector3.zero;

	public override sysValueList valueList { get { return m_Manager.valueList; } }

	public GameObject root { get { return m_Root; } }

	public override bool isStageFar { get { return true; } }

	public override string ToString() { return "stagefar_" + GetId(); }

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
		// Writes back into m_Pos, so a z given to SetPos does not survive the next LateUpdate.
		m_Pos.z = GetDrawDepth();
		m_Transform.localPosition = m_Pos;
	}

	/**
	 * キャラクタ名取得.
	 */
	public override string GetName() { return m_Id; }

	/**
	 * 描画判定設定.
	 */
	public override void SetDisp(bool sw)
	{
		if (m_Disp != sw)
		{
			// _SetDisp runs only on a real change, so repeated calls with the same value do
			// nothing.
			_SetDisp(sw);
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

	public override Vector3 GetScl() { return transform.localScale; }

	public override Vector3 GetDrawScl() { return transform.localScale; }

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
		return (m_Pos + m_Offset);
	}

	public override Vector3 GetPosDrawOffset()
	{
		return (m_Pos + GetDrawOffset());
	}

	public override void SetOffset(Vector3 offset)
	{
		m_Offset = offset;
	}

	public override Vector3 GetOffset()
	{
		return m_Offset;
	}

	public override Vector3 GetDrawOffset()
	{
		Vector3 offset = m_Offset;
		// Example: offset (1,2,0) and a draw depth of 5 give (1,2,5).
		offset.z += GetDrawDepth();
		return offset;
	}

	public override void SetupDrawDepth()
	{
		m_DrawDepth = appCommonParam.GetDepth(appCommonParam.RenderDepth.STAGE_FAR);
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
		// Keeps a draw model that is already assigned; otherwise the instantiated model also
		// serves as the draw model.
		if (m_DrawModel == null)
		{
			m_DrawModel = m_Model;
		}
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
		// The bundle path is the far-view prefix plus the id, so id sky01 requests
		// prefabs/far/sky01.
		m_LoadRequest = appAsset.loader.LoadAssetBundle(true, appStageManager.PATH_FAR + GetId(), null);
	}

	protected override void StateLoad(sysStateMachine state)
	{
		// Stays in load while the request is busy; with a null request the state never advances,
		// so the object never reaches setup or becomes valid.
		if (m_LoadRequest != null && m_LoadRequest.isBusy == false)
		{
			RequestState("setup");
		}
	}

	protected override void StateLoad_End(sysStateMachine state)
	{
	}

	protected override void StateSetup_Begin(sysStateMachine state)
	{
		base.StateSetup_Begin(state);

		Object prefab = null;
		if (m_LoadRequest != null)
		{
			prefab = m_LoadRequest.LoadObject<GameObject>(GetId() + ".prefab");
		}
		if (prefab != null)
		{
			m_Model = Object.Instantiate(prefab) as GameObject;
			m_Model.transform.parent = root.transform;
			m_Model.transform.localPosition = Vector3.zero;
			// モデル周り準備.
			SetupModel();
			// Hides the model while setup work runs; because SetDisp acts only on a change, this
			// takes effect when the object starts displayed.
			SetDisp(false);
		}
	}

	protected override void StateSetup(sysStateMachine state)
	{
		RequestState("idle");
	}

	/// <summary>
	/// Shows the model while SetupAnimation and SetupParam run, then restores the saved display
	/// flag and marks the object valid; the final SetDisp(true) leaves it shown whatever the
	/// restored value was.
	/// </summary>
	protected override void StateSetup_End(sysStateMachine state)
	{
		// ローカルを保存.
		bool local = GetDisp();

		// 表示状態で.
		SetDisp(true);
		// 再設定.
		SetupAnimation();
		SetupParam();
		if (m_Model != null)
		{
			// Puts the model back at the root's origin after animation and parameter setup.
			m_Model.transform.localPosition = Vector3.zero;
		}

		// ロールバック.
		SetDisp(local);

		// 準備完了.
		m_Valid = true;

		// 表示状態で.
		SetDisp(true);
	}
}

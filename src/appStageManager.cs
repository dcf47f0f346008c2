/*
 * A singleton, set in Awake and cleared on quit, that creates and tracks stage objects: a list of
 * stages, a list of accessory objects and at most one far view, all parented under its own game
 * object. Initialize destroys any children already under that object. Destroy drops an object from
 * tracking at once but destroys it in the next Update, while DestroyImmediate destroys it in the
 * same call. Release destroys everything still tracked. isValid is true only when every tracked
 * object reports valid, and also when nothing is tracked.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Scripts/Objects/Stage/appStageManager")]
public class appStageManager : sysMonoBehaviour
{
	public static string PATH_STAGE = "prefabs/stage/";
	/// <summary>
	/// Joined with the far-view id to name its asset bundle.
	/// </summary>
	public static string PATH_FAR = "prefabs/far/";

	private GameObject m_Root;

	/**
	 * 汎用パラメータ.
	 */
	[SerializeField]
	private sysValueList m_ValueList = new sysValueList();

	/**
	 * ステージアクセサリリスト.
	 */
	private List<appObject> m_StageAccessorys = new List<appObject>();

	/**
	 * ステージリスト.
	 */
	private List<appObject> m_Stages = new List<appObject>();

	/**
	 * 削除用リスト.
	 */
	private List<appObject> m_Removes = new List<appObject>();

	/// <summary>
	/// Holds a single far view; a second CreateFar replaces this reference without destroying the
	/// earlier object.
	/// </summary>
	private appObject m_StageFar;

	public sysValueList valueList { get { return m_ValueList; } }

	public GameObject root { get { return m_Root; } }

	public bool isValid
	{
		get
		{
			// 準備完了前はダメ.
			for (int i = 0; i < m_StageAccessorys.Count; i++) { if (m_StageAccessorys[i].isValid == false) { return false; } }
			for (int i = 0; i < m_Stages.Count; i++) { if (m_Stages[i].isValid == false) { return false; } }
			if (m_StageFar != null) { if (m_StageFar.isValid == false) { return false; } }
			return true;
		}
	}

	// ステージマネージャーインスタンス取得用.
	private static appStageManager m_Instance = null;
	public static appStageManager instance
	{
		get
		{
			return m_Instance;
		}
	}

	public static bool HasInstance()
	{
		return (m_Instance != null);
	}

	void OnApplicationQuit()
	{
		// 終了する時はインスタンスも解除しておく.
		m_Instance = null;
	}

	/**
	 * 起動直後の処理.
	 */
	void Awake()
	{
		// The last manager to wake becomes the instance, which stage objects read in their own
		// Awake.
		m_Instance = this;
	}

	/**
	 * 初期化.
	 */
	public bool Initialize()
	{
		// 基底初期化.
		base.Initialize();
		// ゲームオブジェクト取得.
		m_Root = gameObject;
		// すでに子ノードがある場合は削除.
		for (int i = m_Root.transform.childCount - 1; i >= 0; i--)
		{
			// Destroys the children within this call, walking from the end because each removal
			// shifts the indices of later children.
			GameObject.DestroyImmediate(m_Root.transform.GetChild(i).gameObject);
		}

		return true;
	}

	/**
	 * 開放.
	 */
	public override void Release()
	{
		// 管理アクセサリ.
		for (int i = 0; i < m_StageAccessorys.Count; i++)
		{
			appObjectUtil.DestroyImmediate(m_StageAccessorys[i]);
		}
		// 管理ステージ.
		for (int i = 0; i < m_Stages.Count; i++)
		{
			appObjectUtil.DestroyImmediate(m_Stages[i]);
		}
		// 管理遠景.
		if (m_StageFar != null)
		{
			appObjectUtil.DestroyImmediate(m_StageFar);
			m_StageFar = null;
		}
		// リストクリア.
		m_StageAccessorys.Clear();
		// リストクリア.
		m_Stages.Clear();
		// リストクリア.
		m_Removes.Clear();
		// 基底の開放処理を実行.
		base.Release();
	}

	/**
	 * 更新.
	 */
	public void Update()
	{
		if (isInitialized == false)
		{
			return;
		}
		// 削除リストをチェック.
		if(m_Removes.Count > 0)
		{
			// 削除実行.
			for(int i=0;i<m_Removes.Count;i++)
			{
				// Deletions queued by Destroy happen here, and only after Initialize, since
				// earlier updates return before this point.
				appObjectUtil.DestroyImmediate(m_Removes[i]);
			}
			// リストクリア.
			m_Removes.Clear();
		}
	}

	/**
	 * ステージ遠景の生成.
	 */
	public appStageFar CreateFar(string id, float x, float y)
	{
		// z starts at 0; the far view's LateUpdate later replaces it with its draw depth.
		m_StageFar = appObjectUtil.Create<appStageFar>(root.transform, id, new Vector3(x, y, 0));
		return m_StageFar as appStageFar;
	}

	/**
	 * ステージアクセサリの生成.
	 */
	public appStageAccessory CreateAccessory(string name, sysJson accessory)
	{
		appStageAccessory obj = appObjectUtil.Create<appStageAccessory>(root.transform, name, Vector3.zero);

		if (obj != null)
		{
			// Lists the accessory entries right after creation, so they are present before the
			// object's setup state reads them.
			obj.SetAccessory(accessory);
			m_StageAccessorys.Add(obj);
		}

		return obj;
	}

	/**
	 * ステージの生成.
	 */
	public appStage Create(int playerId, string id, Vector3 pos)
	{
		// ステージを生成する.
		appObject obj = appObjectUtil.Create<appStage>(root.transform, id, pos);
		if (obj != null)
		{
			// リストに追加.
			m_Stages.Add(obj);
		}
		return obj as appStage;
	}

	/**
	 * オブジェクトの削除リクエスト.
	 */
	public void Destroy(appObject obj)
	{
		// Removes obj from every tracking structure whatever one holds it; List.Remove does
		// nothing when obj is absent.
		if (m_StageFar == obj) { m_StageFar = null; }
		m_StageAccessorys.Remove(obj);
		m_Stages.Remove(obj);
		// 削除リストに追加.
		m_Removes.Add(obj);
	}

	/**
	 * オブジェクトの即時削除.
	 */
	public void DestroyImmediate(appObject obj)
	{
		if (m_StageFar == obj) { m_StageFar = null; }
		m_StageAccessorys.Remove(obj);
		m_Stages.Remove(obj);
		appObjectUtil.DestroyImmediate(obj);
	}

	/**
	 * リストを取得する.
	 */
	public List<appObject> GetList()
	{
		// Returns the live stage list, not a copy, so changes by callers affect Release and
		// isValid.
		return (m_Stages);
	}

	public appObject GetFar()
	{
		return (m_StageFar);
	}

	public string GetStageFarName()
	{
		// Empty string when no far view exists.
		return (m_StageFar != null) ? m_StageFar.GetId() : string.Empty;
	}
}

/*
 * Scene singleton that creates gimmick objects from their data, tracks the live ones and destroys
 * them. Awake publishes the instance and application quit clears it. Initialize must run before
 * Update does anything and before Create, which parents new objects under the manager's game
 * object. Destroy defers removal to the next Update, while DestroyImmediate removes the object at
 * once; Release destroys both live and pending objects.
 */
using System.Collections.Generic;

[UnityEngine.AddComponentMenu("Scripts/Object/Gimmick/appGimmickManager")]
public class appGimmickManager : sysMonoBehaviour
{
	private static appGimmickManager m_Instance = null;
	private UnityEngine.GameObject m_Root;

	[UnityEngine.SerializeField]
	private sysValueList m_ValueList = new sysValueList();

	private List<appObject> m_Gimmicks = new List<appObject>();
	private List<appObject> m_Removes = new List<appObject>();

	public sysValueList valueList
	{
		get { return m_ValueList; }
	}

	public UnityEngine.GameObject root {
		get { return m_Root; }
	}

	/// <summary>
	/// True only when every tracked gimmick is valid; an empty list counts as valid.
	/// </summary>
	public bool isValid
	{
		get {
			for(int i = 0;i < m_Gimmicks.Count;i++) {
				if(!m_Gimmicks[i].isValid) {
					return false;
				}
			}

			return true;
		}
	}

	public static appGimmickManager instance
	{
		get { return m_Instance; }
	}

	private void OnApplicationQuit()
	{
		m_Instance = null;
	}

	private void Awake()
	{
		m_Instance = this;
	}

	public bool Initialize()
	{
		base.Initialize();

		m_Root = gameObject;

		return true;
	}

	public override void Release()
	{
		for(int i = 0;i < m_Gimmicks.Count;i++) {
			appObjectUtil.DestroyImmediate(m_Gimmicks[i]);
		}
		for(int i = 0;i < m_Removes.Count;i++) {
			appObjectUtil.DestroyImmediate(m_Removes[i]);
		}

		m_Gimmicks.Clear();
		m_Removes.Clear();

		base.Release();
	}

	public void Update()
	{
		if(!isInitialized) return;

		if(m_Removes.Count > 0) {
			for(int i = 0;i < m_Removes.Count;i++) {
				appObjectUtil.DestroyImmediate(m_Removes[i]);
			}
			m_Removes.Clear();
		}
	}

	public appGimmickElement CreateElementImpl(string guid, appGimmickParam.Data data, appObjectLayer objectLayer, appObject.Side side, int lv, string id, UnityEngine.Vector3 pos)
	{
		// The element is initialised on the ENEMY side, with both its base position and its
		// position set to pos.
		appGimmickElement element = new appGimmickElement(data);
		if(element != null) {
			element.Initialize(guid, objectLayer, appObject.Side.ENEMY, lv, id);
			element.SetBasePos(pos);
			element.SetPos(pos);
		}

		return element;
	}

	public appGimmickElement CreateElement(string guid, appObjectLayer objectLayer, int lv, string id, UnityEngine.Vector3 pos)
	{
		// Returns null when no gimmick data exists for id.
		appGimmickParam.Data data = appGimmickParam.GetData(id);
		if(data != null) {
			return CreateElementImpl(guid, data, objectLayer, appObject.Side.ENEMY, lv, id, pos);
		}

		return null;
	}

	public appGimmick Create(appGimmickElement element)
	{
		appGimmick obj = appObjectUtil.Create(root.transform, element) as appGimmick;
		if(obj != null) {
			m_Gimmicks.Add(obj);
		}

		return obj;
	}

	public void Destroy(appObject obj)
	{
		// Leaves the live list now and is destroyed on the next Update that runs after
		// initialisation.
		m_Gimmicks.Remove(obj);
		m_Removes.Add(obj);
	}

	public void DestroyImmediate(appObject obj)
	{
		appObjectUtil.DestroyImmediate(obj);
		m_Gimmicks.Remove(obj);
	}

	public void ReserveDead(int index)
	{
	}
}

/*
 * Pools sysEffect instances by name. Each Buffer holds an empty list of inactive, reusable effects
 * and a used list of live ones, and m_Cache maps names to buffers. AllocEffect takes an effect
 * from the pool or, when the pool is dry, instantiates a prefab from Resources and parents it
 * under m_Root. Update moves effects that report IsDead back to the pool each frame, and
 * ReleaseEffect does this at once. Initialize must run before use because it builds m_Cache; Awake
 * sets the static instance that sysEffect.Detach relies on.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Scripts/Game/Object/Effect/sysEffectController")]
public class sysEffectController : sysMonoBehaviour
{
	/// <summary>
	/// エフェクトデータ読み込みです.
	/// </summary>
	/// <param name="effectName">エフェクト名称です.</param>
	public delegate sysEffect LoadCallback(string effectName);

	/// <summary>
	/// Serializable so that m_Buffers, with any pre-made pooled effects, is stored with the
	/// component.
	/// </summary>
	[Serializable]
	private class Buffer
	{
		/// <summary>
		/// Key in m_Cache and the id passed to each effect's Initialize; ReleaseEffect finds the
		/// buffer again through that id.
		/// </summary>
		public string name = string.Empty;

		public List<sysEffect> empty = new List<sysEffect>();
		public List<sysEffect> used = new List<sysEffect>();

		public Buffer(string _name) { name = _name; }

		/// <summary>
		/// 初期設定.
		/// </summary>
		public void Initialize()
		{
			// Pre-placed pooled effects start hidden until allocated.
			for(int i = 0; i < empty.Count; ++i) {
				empty[i].gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// 使用に追加.
		/// </summary>
		/// <param name="effect">Effect.</param>
		public void AddUsed(sysEffect effect)
		{
			// Used for freshly loaded effects, which skip the empty list and go straight into use.
			effect.gameObject.SetActive(true);
			effect.Initialize(name);
			used.Add(effect);
		}

		/// <summary>
		/// 確保.
		/// </summary>
		/// <returns>The alloc.</returns>
		public sysEffect Alloc()
		{
			sysEffect effect = null;
			if(empty.Count > 0) {
				effect = empty[0];
				empty.RemoveAt(0);
				// Destroyed entries are discarded while searching; if the list runs out, null is
				// returned so AllocEffect loads a new effect.
				while(effect == null || effect.gameObject == null) {
					if(empty.Count == 0) {
						return null;
					}

					effect = empty[0];
					empty.RemoveAt(0);
				}
				effect.gameObject.SetActive(true);
				// Re-initializing resets the effect's phase and transform state, with the buffer
				// name as its id.
				effect.Initialize(name);
				used.Add(effect);
				return effect;
			}
			return effect;
		}
	}

	/************************************************************
	// @ p r o t e c t
	************************************************************/
	protected static sysEffectController m_Instance = null;

	/// <summary>
	/// Optional; when set, its table is built in Initialize and searched first by LoadResource.
	/// </summary>
	public sysEffectSource m_Source;

	[SerializeField]
	private Buffer[] m_Buffers;
	private Dictionary<string, Buffer> m_Cache = new Dictionary<string, Buffer>();
	/// <summary>
	/// Holds only successful Resources.Load results, keyed by full path.
	/// </summary>
	protected Dictionary<string, UnityEngine.Object> m_LoadCache = new Dictionary<string, UnityEngine.Object>();

	protected GameObject m_Root;
	protected Transform m_RootTransform;
	/// <summary>
	/// While false, AllocEffect returns null for every name.
	/// </summary>
	protected bool m_Enable = true;

	/// <summary>
	/// 演出全体の父オブジェクト.
	/// </summary>
	public GameObject	root			{ get { return m_Root; } }
	/// <summary>
	/// 演出全体の父オブジェクトのTransform.
	/// </summary>
	public Transform	rootTransform	{ get { return m_RootTransform; } }

	/// <summary>
	/// インスタンスを持っているかです.
	/// </summary>
	/// <returns><c>true</c>持っている, <c>false</c> 持っていない.</returns>
	public static bool HasInstance() { return (m_Instance != null); }

	/// <summary>
	/// sysEffectControllerのインスタンスを返します.
	/// </summary>
	/// <value>The instance.</value>
	public static sysEffectController instance { get { return m_Instance; } }


	protected virtual void OnDrawGizmos ()
	{
	}

	private void Awake()
	{
		// The most recently awakened controller becomes the static instance.
		m_Instance = this;
	}

	public override void Initialize()
	{
		base.Initialize();

		for(int i = 0; i < m_Buffers.Length; ++i) {
			m_Buffers[i].Initialize();
		}

		// 検索用テーブル作成.
		m_Cache.Clear();
		for(int i = 0; i < m_Buffers.Length; ++i) {
			// Dictionary.Add throws on a duplicate key, so every serialized buffer needs a
			// distinct name.
			m_Cache.Add(m_Buffers[i].name, m_Buffers[i]);
		}

		if(m_Source != null) {
			m_Source.CreateSourceTable();
		}
	}

	public override void Reset()
	{
		base.Reset();
	}

	/// <summary>
	/// Release runs on each effect before its GameObject is destroyed, for both live and pooled
	/// effects, and both lists are emptied.
	/// </summary>
	public void Clear()
	{
		// すべてのエフェクト削除.
		foreach(KeyValuePair<string, Buffer> p in m_Cache) {
			Buffer buffer = p.Value;
			if(buffer != null) {
				for(int i = 0; i < buffer.used.Count; ++i) {
					if(buffer.used[i] == null) continue;
					buffer.used[i].Release();
					UnityEngine.Object.Destroy(buffer.used[i].gameObject);
				}
				buffer.used.Clear();

				for(int i = 0; i < buffer.empty.Count; ++i) {
					if(buffer.empty[i] == null) continue;
					buffer.empty[i].Release();
					UnityEngine.Object.Destroy(buffer.empty[i].gameObject);
				}
				buffer.empty.Clear();
			}
		}
	}

	public override void Release()
	{
		// Effects are destroyed before the base release, and the static instance is cleared last.
		Clear();
		base.Release();
		m_Instance = null;
	}

	public virtual void Update()
	{
		if(isInitialized == false) return;
		if(isPaused) return;

		foreach(KeyValuePair<string, Buffer> p in m_Cache) {
			Buffer buffer = p.Value;
			if(buffer != null) {
				for(int i = 0; i < buffer.used.Count; ++i) {
					sysEffect effect = buffer.used[i];

					if(effect == null || effect.IsDead()) {
						// Effects that are destroyed or inactive are dropped rather than pooled;
						// only live dead effects return to empty.
						if(effect == null || !effect.isActiveAndEnabled || effect.gameObject == null) {
							if(effect != null) {
								effect.Release();
							}
							buffer.used.RemoveAt(i);
						}
						else {
							effect.Release();
							effect.gameObject.SetActive(false);
							buffer.used.RemoveAt(i);
							buffer.empty.Add(effect);
						}
						// Steps back after RemoveAt so that no element is skipped. For example,
						// with used [A, B] and A dead at i = 0, i becomes -1 and the next pass
						// reads B at index 0.
						i--;
					}
				}
			}
		}
	}

	/// <summary>
	/// 演出作成.
	/// </summary>
	/// <param name="effectName">文字列.</param>
	/// <returns>The effect.</returns>
	public virtual sysEffect AllocEffect(string effectName)
	{
		if(m_Enable == false) return null;

		Buffer buffer = null;
		// An unknown name gets a new empty buffer, so its first allocation always falls through to
		// LoadEffect.
		if(m_Cache.TryGetValue(effectName, out buffer) == false) {
			buffer = AddBuffer(effectName);
		}
		sysEffect effect = buffer.Alloc();
		if(effect == null) {
			effect = LoadEffect(effectName);
			if(effect != null) {
				// Parenting comes before AddUsed activates and initializes the effect.
				ConnectRoot(effect.gameObject);
				buffer.AddUsed(effect);
			}
		}
		return effect;
	}

	/// <summary>
	/// 演出モデルの読み込み.
	/// </summary>
	/// <param name="effectName">文字列.</param>
	/// <returns>The effect.</returns>
	protected virtual sysEffect LoadEffect(string effectName)
	{
		// For example, "Fire" loads "Object/Effect/sysEffectFire".
		UnityEngine.Object loadEffect = Resources.Load("Object/Effect/sysEffect" + effectName);
		if(loadEffect == null) {
			appDebugMenu.LogError("failed resource load -> " + effectName);
			return null;
		}

		// The as-cast yields null when the loaded asset is not a GameObject.
		var obj = UnityEngine.Object.Instantiate(loadEffect) as GameObject;
		if(obj == null) {
			appDebugMenu.LogError(string.Format("failed instantiate object -> {0}", loadEffect.name));
			return null;
		}

		sysEffect effect = obj.GetComponent<sysEffect>();
		if(effect == null) {
			appDebugMenu.LogError(string.Format("failed get effect commponent -> {0}", loadEffect.name));
			// An instance without a sysEffect is destroyed so that it does not linger in the
			// scene.
			UnityEngine.Object.Destroy(obj);
			return null;
		}

		// Setting a component's name renames its GameObject to the effect name.
		effect.name = effectName;
		return effect;
	}

	/// <summary>
	/// 演出を再設定します.
	/// </summary>
	/// <param name="obj">オブジェクトです.</param>
	public virtual void ConnectRoot(GameObject obj)
	{
		// Does nothing while m_Root is null; otherwise the scale is reset to one after
		// reparenting.
		if(m_Root != null) {
			obj.transform.parent = m_Root.transform;
			obj.transform.localScale = Vector3.one;
		}
	}

	/// <summary>
	/// 演出解放.
	/// </summary>
	/// <param name="effect">Effect.</param>
	public virtual void ReleaseEffect(sysEffect effect)
	{
		effect.Release();
		effect.gameObject.SetActive(false);
		// The buffer is found by the id that Buffer set; without a match, the effect is only
		// deactivated and belongs to no list.
		Buffer buffer = GetBuffer(effect.GetId());
		if(buffer != null) {
			buffer.used.Remove(effect);
			buffer.empty.Add(effect);
		}
	}

	/// <summary>
	/// エフェクトリソースを読み込み.
	/// </summary>
	/// <returns>The resource.</returns>
	/// <param name="path">Path.</param>
	protected UnityEngine.Object LoadResource(string path)
	{
		UnityEngine.Object res = null;

		appDebugMenu.LogStart("load effect resrouce > " + path);
		if(m_Source != null) {
			// The source table is searched by file name only; for example, "Effect/Fire" looks up
			// "Fire".
			string name = Path.GetFileName(path);
			var info = m_Source.SearchEffectSource(name);
			if(info != null && info.effect != null) {
				res = info.effect;
			}
		}
		if(res == null) {
			// Failed loads are not cached, so they are retried on each call.
			if(m_LoadCache.TryGetValue(path, out res) == false) {
				res = Resources.Load(path);
				if(res == null) {
					return null;
				}
				m_LoadCache.Add(path, res);
			}
		}
		appDebugMenu.LogEnd("load end effect resrouce > " + path);

		return res;
	}

	/// <summary>
	/// バッファを追加.
	/// </summary>
	/// <returns>The buffer.</returns>
	/// <param name="name">Name.</param>
	private Buffer AddBuffer(string name)
	{
		int i = 0;
		// The first null slot is reused; otherwise the array grows by one. For example, with
		// length 3 and no nulls, it is resized to 4 and i stays 3.
		for(; i < m_Buffers.Length; ++i) {
			if(m_Buffers[i] == null) {
				break;
			}
		}
		if(i >= m_Buffers.Length) {
			i = m_Buffers.Length;
			Array.Resize(ref m_Buffers, m_Buffers.Length + 1);
		}

		Buffer buffer = new Buffer(name);
		m_Buffers[i] = buffer;
		// AllocEffect calls this only after a lookup miss, so this Add does not hit a duplicate
		// there.
		m_Cache.Add(name, buffer);
		return buffer;
	}

	/// <summary>
	/// バッファを取得.
	/// </summary>
	/// <returns>The buffer.</returns>
	/// <param name="effectName">エフェクト名称です.</param>
	private Buffer GetBuffer(string effectName)
	{
		Buffer buffer = null;
		if(m_Cache.TryGetValue(effectName, out buffer)) {
			return buffer;
		}
		return null;
	}

	/// <summary>
	/// 演出が有効か判断.
	/// </summary>
	/// <returns><c>true</c> 有効です, <c>false</c> otherwise.</returns>
	public bool IsEnable()
	{
		return m_Enable;
	}

	/// <summary>
	/// 演出が発生しているか.
	/// </summary>
	/// <returns><c>true</c>, 演出が発生しています <c>false</c> otherwise.</returns>
	public bool IsEffect()
	{
		// Dead effects still count until Update collects them, since they stay in used until then.
		foreach(KeyValuePair<string, Buffer> p in m_Cache) {
			Buffer buffer = p.Value;
			if(buffer != null) {
				if(buffer.used.Count > 0) {
					return true;
				}
			}
		}
		return false;
	}
}

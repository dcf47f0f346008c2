// The engine stand-in: EngineHost, the host side (not a Unity API) that player/ and the tests drive: one call runs
// one frame, single-threaded and in a fixed order; it also holds the scene objects and the MonoBehaviour life cycle.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineHost
	{
		static string s_ResourcesPath, s_DataPath;

		// The folder Resources reads; by default the first "src/Resources" found upward from the current folder or
		// from this assembly's folder.
		public static string resourcesPath
		{
			get { return s_ResourcesPath ?? (s_ResourcesPath = FindResources()); }
			set { s_ResourcesPath = value; }
		}

		// The root of persistentDataPath and of the PlayerPrefs file; by default a folder under the temp folder.
		public static string dataPath
		{
			get { return s_DataPath ?? (s_DataPath = Path.Combine(Path.GetTempPath(), "UnityEngineStandIn")); }
			set { s_DataPath = value; PlayerPrefs.s_Prefs = null; }
		}

		// Application.LoadLevel(name) calls it at the end of the frame, after the objects not kept by
		// DontDestroyOnLoad are destroyed; it builds the scene of that name.
		public static Action<string> loadLevel;

		// Set by Application.Quit.
		public static bool quitRequested;

		static string FindResources()
		{
			foreach (string start in new[] { Environment.CurrentDirectory, AppDomain.CurrentDomain.BaseDirectory })
				for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
				{
					string p = Path.Combine(Path.Combine(d.FullName, "src"), "Resources");
					if (Directory.Exists(p)) return p;
				}
			return Path.Combine(Path.Combine(Environment.CurrentDirectory, "src"), "Resources");
		}

		// ---- input fed by the host ----

		// Adds or updates a touch for the coming frames. After each frame an Ended or Canceled touch is dropped and
		// a Began or Moved one becomes Stationary.
		public static void SetTouch(int fingerId, TouchPhase phase, Vector2 position)
		{
			Input.s_Touches.RemoveAll(t => t.fingerId == fingerId);
			Input.s_Touches.Add(new Touch { fingerId = fingerId, phase = phase, position = position });
		}

		// Sets the device's acceleration (in g) that Input.acceleration reports from the coming frame on.
		public static void SetAcceleration(Vector3 acceleration)
		{
			Input.s_Acceleration = acceleration;
		}

		// ---- state ----

		internal static readonly List<GameObject> s_Objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		internal static readonly List<WWW> s_Requests = new List<WWW>();
		static readonly List<Object> s_ToDestroy = new List<Object>();
		internal static int s_Frame;
		internal static bool s_MakingAsset;
		internal static string s_PendingLevel;
		internal static bool s_PendingPause;

		// Every live object, for the host to look through (the player prints and taps from it).
		public static GameObject[] SceneObjects() { return s_Objects.FindAll(g => !g.m_Destroyed).ToArray(); }

		// Runs one frame: time, finished web requests, pending Start, Update, coroutines, LateUpdate, end-of-frame
		// coroutines, the destroys of the frame, then a level load that Application.LoadLevel asked for.
		public static void Frame(float deltaTime)
		{
			s_Frame++;
			Time.Advance(deltaTime);
			// An opened URL puts the app in the background after its frame, and it resumes when the browser comes back.
			if (s_PendingPause) { s_PendingPause = false; SendAll(m => m.OnApplicationPause, true); SendAll(m => m.OnApplicationPause, false); }
			Input.BeginFrame();
			foreach (WWW w in s_Requests.ToArray()) w.Poll();
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				if (!mb.m_Started && Runs(mb, false))
				{
					mb.m_Started = true;
					object r = Call(mb, Messages.Of(mb).Start);
					if (r is System.Collections.IEnumerator && !mb.m_Destroyed && mb.gameObject.activeInHierarchy)
						mb.StartCoroutine((System.Collections.IEnumerator)r);
				}
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				if (Runs(mb, true)) Call(mb, Messages.Of(mb).Update);
			RunCoroutines(false);
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				if (Runs(mb, true)) Call(mb, Messages.Of(mb).LateUpdate);
			FlushDestroys();
			RunCoroutines(true);
			FlushDestroys();
			if (s_PendingLevel != null) LoadLevelNow();
			Input.EndFrame();
			s_Behaviours.RemoveAll(mb => mb.m_Destroyed);
			s_Objects.RemoveAll(go => go.m_Destroyed);
			s_Coroutines.RemoveAll(c => c.m_Done);
		}

		// Destroys every object and clears the engine's state (time, input, coroutines, caches, PlayerPrefs cache).
		public static void Reset()
		{
			foreach (GameObject go in SceneObjects())
				if (go.transform.m_Parent == null) DestroyNow(go);
			s_Objects.Clear();
			s_Behaviours.Clear();
			s_Coroutines.Clear();
			foreach (WWW w in s_Requests.ToArray()) w.Dispose();
			s_ToDestroy.Clear();
			s_Frame = 0;
			s_PendingLevel = null;
			s_PendingPause = false;
			quitRequested = false;
			Time.s_Time = Time.s_RealTime = Time.s_DeltaTime = 0f;
			Time.timeScale = 1f;
			Input.s_Touches.Clear();
			Input.s_Down = Input.s_WasDown = Input.s_Up = false;
			Input.s_Acceleration = new Vector3(0f, 0f, -1f);
			Resources.s_Cache.Clear();
			PlayerPrefs.s_Prefs = null;
			Application.loadedLevelName = "";
			Application.s_Levels.Clear();
		}

		static bool Runs(MonoBehaviour mb, bool needStarted)
		{
			return !mb.m_Destroyed && mb.m_Enabled && mb.m_Awoken && (mb.m_Started || !needStarted) && mb.gameObject.activeInHierarchy;
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine c in s_Coroutines.ToArray())
				if (!c.m_Done && (endOfFrame ? c.m_Wait is WaitForEndOfFrame : c.m_LastFrame != s_Frame && c.Ready))
					c.Step();
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine c in s_Coroutines)
				if (c.m_Owner == owner) c.m_Done = true;
		}

		// ---- life cycle ----

		internal sealed class Messages
		{
			static readonly Dictionary<Type, Messages> s_ByType = new Dictionary<Type, Messages>();
#pragma warning disable 649 // set by reflection
			public MethodInfo Awake, Start, Update, LateUpdate, OnEnable, OnDisable, OnDestroy, OnApplicationQuit, OnLevelWasLoaded, OnApplicationPause;
#pragma warning restore 649

			public static Messages Of(MonoBehaviour mb)
			{
				Type t = mb.GetType();
				Messages m;
				if (!s_ByType.TryGetValue(t, out m))
				{
					s_ByType[t] = m = new Messages();
					foreach (FieldInfo f in typeof(Messages).GetFields())
						f.SetValue(m, Find(t, f.Name, f.Name == "OnLevelWasLoaded" ? new[] { typeof(int) } : f.Name == "OnApplicationPause" ? new[] { typeof(bool) } : Type.EmptyTypes));
				}
				return m;
			}
		}

		static readonly Dictionary<string, MethodInfo> s_Named = new Dictionary<string, MethodInfo>();

		// The most derived instance method of that name and parameters, public or not.
		static MethodInfo Find(Type type, string name, Type[] args)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				MethodInfo m = t.GetMethod(name, flags, null, args, null);
				if (m != null) return m;
			}
			return null;
		}

		internal static object Call(MonoBehaviour mb, MethodInfo m, params object[] args)
		{
			if (m == null) return null;
			try { return m.Invoke(mb, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
			catch (Exception e) { Debug.LogException(e); }
			return null;
		}

		// SendMessage: a method taking the value, or taking nothing.
		internal static bool CallMessage(MonoBehaviour mb, string name, object value)
		{
			string key = mb.GetType().AssemblyQualifiedName + ":" + name + ":" + (value == null ? "" : value.GetType().FullName);
			MethodInfo m;
			if (!s_Named.TryGetValue(key, out m))
			{
				m = value != null ? Find(mb.GetType(), name, new[] { value.GetType() }) : null;
				if (m == null && value != null)
					for (Type t = value.GetType().BaseType; m == null && t != null; t = t.BaseType) m = Find(mb.GetType(), name, new[] { t });
				if (m == null) m = Find(mb.GetType(), name, Type.EmptyTypes);
				if (m == null && value == null) m = Find(mb.GetType(), name, new[] { typeof(object) });
				s_Named[key] = m;
			}
			if (m == null) return false;
			Call(mb, m, m.GetParameters().Length == 0 ? new object[0] : new[] { value });
			return true;
		}

		// Awake once, then OnEnable if enabled.
		internal static void Activate(MonoBehaviour mb)
		{
			if (!mb.m_Awoken)
			{
				mb.m_Awoken = true;
				Call(mb, Messages.Of(mb).Awake);
			}
			if (!mb.m_Destroyed && mb.m_Enabled && !mb.m_OnEnableCalled && mb.gameObject.activeInHierarchy)
			{
				mb.m_OnEnableCalled = true;
				Call(mb, Messages.Of(mb).OnEnable);
			}
		}

		// OnDisable; deactivating the object also stops its coroutines.
		internal static void Deactivate(MonoBehaviour mb, bool objectInactive)
		{
			if (objectInactive) StopCoroutines(mb);
			if (!mb.m_OnEnableCalled) return;
			mb.m_OnEnableCalled = false;
			Call(mb, Messages.Of(mb).OnDisable);
		}

		static void Subtree(GameObject go, List<GameObject> list)
		{
			list.Add(go);
			foreach (Transform t in go.m_Transform.m_Children) Subtree(t.m_GameObject, list);
		}

		// Makes a change to activation or parenting, then runs Awake/OnEnable or OnDisable where it changed.
		internal static void ChangeHierarchy(GameObject root, Action change)
		{
			List<GameObject> list = new List<GameObject>();
			Subtree(root, list);
			bool[] was = list.ConvertAll(g => g.activeInHierarchy).ToArray();
			change();
			if (root.m_IsAsset) return;
			for (int i = 0; i < list.Count; i++)
			{
				GameObject go = list[i];
				bool now = go.activeInHierarchy;
				if (now == was[i] || go.m_Destroyed) continue;
				foreach (Component c in go.m_Components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb == null || mb.m_Destroyed) continue;
					if (now) Activate(mb); else Deactivate(mb, true);
				}
			}
		}

		// ---- destroy ----

		internal static void DestroyLater(Object obj)
		{
			if (obj == null) return;
			if (obj.m_IsAsset) { Debug.LogError("Destroying assets is not permitted: " + obj.name); return; }
			if (!s_ToDestroy.Contains(obj)) s_ToDestroy.Add(obj);
		}

		static void FlushDestroys()
		{
			while (s_ToDestroy.Count > 0)
			{
				Object obj = s_ToDestroy[0];
				s_ToDestroy.RemoveAt(0);
				DestroyNow(obj);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj == null) return;
			if (obj.m_IsAsset) { Debug.LogError("Destroying assets is not permitted: " + obj.name); return; }
			GameObject go = obj as GameObject;
			Component comp = obj as Component;
			if (comp is Transform) { go = comp.gameObject; comp = null; }
			if (go != null)
			{
				List<GameObject> list = new List<GameObject>();
				Subtree(go, list);
				foreach (GameObject g in list)
					foreach (Component c in g.m_Components.ToArray()) DestroyComponent(c);
				foreach (GameObject g in list) g.m_Destroyed = true;
				if (go.m_Transform.m_Parent != null) go.m_Transform.m_Parent.m_Children.Remove(go.m_Transform);
			}
			else if (comp != null)
			{
				DestroyComponent(comp);
				comp.gameObject.m_Components.Remove(comp);
			}
			else obj.m_Destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			if (c.m_Destroyed) return;
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				Deactivate(mb, true);
				if (mb.m_Awoken) Call(mb, Messages.Of(mb).OnDestroy);
			}
			c.m_Destroyed = true;
		}

		// ---- levels ----

		static void LoadLevelNow()
		{
			string name = s_PendingLevel;
			s_PendingLevel = null;
			foreach (GameObject go in SceneObjects())
				if (go.m_Transform.m_Parent == null && !go.m_DontDestroy) DestroyNow(go);
			Application.loadedLevelName = name;
			if (loadLevel != null) loadLevel(name);
			else Debug.LogWarning("Application.LoadLevel(" + name + "): EngineHost.loadLevel is not set");
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				if (!mb.m_Destroyed && mb.m_Awoken && mb.gameObject.activeInHierarchy)
					Call(mb, Messages.Of(mb).OnLevelWasLoaded, Application.loadedLevel);
		}

		internal static void SendAll(Func<Messages, MethodInfo> pick, params object[] args)
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				if (!mb.m_Destroyed && mb.m_Awoken) Call(mb, pick(Messages.Of(mb)), args);
		}
	}
}

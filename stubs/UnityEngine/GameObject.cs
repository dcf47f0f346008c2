// The engine stand-in: GameObject (components, hierarchy through its Transform, activation, tag and layer, Find,
// SendMessage).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal readonly Transform m_Transform;
		internal bool m_ActiveSelf = true;
		internal bool m_DontDestroy;
		string m_Tag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			m_IsAsset = EngineHost.s_MakingAsset;
			m_Transform = new Transform();
			m_Transform.m_GameObject = this;
			m_Transform.m_IsAsset = m_IsAsset;
			m_Components.Add(m_Transform);
			if (!m_IsAsset) EngineHost.s_Objects.Add(this);
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return m_Transform; } }
		/// <summary>
		/// Any int is stored here, whereas Unity logs an error and keeps the old layer for values
		/// outside 0 to 31.
		/// </summary>
		public int layer { get; set; }
		public string tag { get { return m_Tag; } set { m_Tag = value ?? "Untagged"; } }

		public bool activeSelf { get { return m_ActiveSelf; } }
		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = m_Transform; t != null; t = t.m_Parent)
					if (!t.m_GameObject.m_ActiveSelf) return false;
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value) return;
			EngineHost.ChangeHierarchy(this, () => m_ActiveSelf = value);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type componentType)
		{
			foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				if (!req.m_Type0.IsAbstract && GetComponent(req.m_Type0) == null) AddComponent(req.m_Type0);
			if (componentType.IsDefined(typeof(DisallowMultipleComponent), true) && GetComponent(componentType) != null)
			{
				Debug.LogWarning("Can't add component '" + componentType.Name + "' to " + name + " because it already has one");
				return null;
			}
			Component c = AddComponentInternal(componentType);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && !m_IsAsset && activeInHierarchy) EngineHost.Activate(mb);
			return c;
		}

		internal Component AddComponentInternal(Type componentType)
		{
			// As in Unity, the component already knows its GameObject while its constructor runs.
			Component c = (Component)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(componentType);
			c.m_GameObject = this;
			c.m_IsAsset = m_IsAsset;
			ConstructorInfo ctor = componentType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			try { if (ctor != null) ctor.Invoke(c, null); }
			catch (TargetInvocationException e) { throw e.InnerException; }
			// As Unity's serializer leaves them, serialized arrays and lists start empty, not null.
			for (Type t = componentType; t != null && t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if ((f.FieldType.IsArray || f.FieldType.IsGenericType) && f.GetValue(c) == null && Cloner.IsSerialized(f))
						f.SetValue(c, f.FieldType.IsArray ? Array.CreateInstance(f.FieldType.GetElementType(), 0) : Activator.CreateInstance(f.FieldType));
			m_Components.Add(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && !m_IsAsset) EngineHost.s_Behaviours.Add(mb);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components)
				if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			Collect(typeof(T), false, true, list);
			return list.ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			List<T> list = new List<T>();
			Collect(typeof(T), true, false, list);
			return list.Count > 0 ? list[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			Collect(typeof(T), true, includeInactive, list);
			return list.ToArray();
		}

		public Component[] GetComponentsInChildren(Type type)
		{
			List<Component> list = new List<Component>();
			Collect(type, true, false, list);
			return list.ToArray();
		}

		public T GetComponentInParent<T>()
		{
			for (Transform t = m_Transform; t != null; t = t.m_Parent)
			{
				if (!t.m_GameObject.activeInHierarchy) continue;
				object c = t.m_GameObject.GetComponent(typeof(T));
				if (c != null) return (T)c;
			}
			return default(T);
		}

		// Depth first, this object first; without includeInactive only active objects count.
		void Collect<T>(Type type, bool children, bool includeInactive, List<T> list)
		{
			if (!includeInactive && !activeInHierarchy) return;
			foreach (Component c in m_Components)
				if (!c.m_Destroyed && type.IsInstanceOfType(c)) list.Add((T)(object)c);
			if (!children) return;
			foreach (Transform child in m_Transform.m_Children.ToArray())
				child.m_GameObject.Collect(type, true, includeInactive, list);
		}

		// Calls the method of that name on every MonoBehaviour of this (active) object.
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			if (activeInHierarchy)
				foreach (Component c in m_Components.ToArray())
					if (c is MonoBehaviour && !c.m_Destroyed)
						received |= EngineHost.CallMessage((MonoBehaviour)c, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		// An object by name, or by path ("a/b/c", "/root/child") of active objects.
		public static GameObject Find(string name)
		{
			string[] parts = name.Trim('/').Split('/');
			foreach (GameObject go in EngineHost.SceneObjects())
			{
				if (!go.activeInHierarchy || go.name != parts[parts.Length - 1]) continue;
				Transform t = go.m_Transform;
				int i = parts.Length - 2;
				for (; i >= 0 && t.m_Parent != null && t.m_Parent.m_GameObject.name == parts[i]; i--) t = t.m_Parent;
				if (i < 0 && (!name.StartsWith("/") || t.m_Parent == null)) return go;
			}
			return null;
		}

		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
		/// <summary>
		/// An undefined tag gives null in this stub, because any tag is accepted here, unlike
		/// Unity, which throws a UnityException for a tag that is not defined.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag)
		{
			foreach (GameObject go in EngineHost.SceneObjects())
				if (go.activeInHierarchy && go.m_Tag == tag) return go;
			return null;
		}
	}
}

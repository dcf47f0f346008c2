// The engine stand-in: Object (name, instance id, Unity's == null for destroyed objects, Destroy, Instantiate,
// DontDestroyOnLoad, FindObjectOfType), ScriptableObject and TextAsset.
using System;
using System.Text;

namespace UnityEngine
{
	public class Object
	{
		static int s_NextId;
		internal int m_InstanceID = ++s_NextId;
		internal bool m_Destroyed;
		internal bool m_IsAsset;
		string m_Name = "";

		public string name { get { return GetName(); } set { SetName(value); } }
		internal virtual string GetName() { return m_Name; }
		internal virtual void SetName(string value) { m_Name = value; }

		public int GetInstanceID() { return m_InstanceID; }

		internal Object ShallowCopy()
		{
			Object o = (Object)MemberwiseClone();
			o.m_InstanceID = ++s_NextId;
			o.m_IsAsset = false;
			return o;
		}

		static bool Dead(Object o) { return (object)o == null || o.m_Destroyed; }

		public static bool operator ==(Object x, Object y)
		{
			bool a = Dead(x), b = Dead(y);
			if (a || b) return a && b;
			return (object)x == (object)y;
		}
		public static bool operator !=(Object x, Object y) { return !(x == y); }
		public static implicit operator bool(Object o) { return !Dead(o); }

		public override bool Equals(object other)
		{
			if (other != null && !(other is Object)) return false;
			return this == (Object)other;
		}
		public override int GetHashCode() { return m_InstanceID; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		// Destroyed at the end of the current frame (EngineHost.Frame), as in Unity.
		public static void Destroy(Object obj) { EngineHost.DestroyLater(obj); }
		public static void DestroyImmediate(Object obj) { EngineHost.DestroyNow(obj); }

		// Keeps the object's root through Application.LoadLevel.
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target is Component ? ((Component)target).gameObject : null);
			if (go != null) go.transform.root.gameObject.m_DontDestroy = true;
		}

		// The first scene object of the type on an active GameObject (components in creation order).
		public static Object FindObjectOfType(Type type)
		{
			foreach (GameObject go in EngineHost.SceneObjects())
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) return go;
				Component c = go.GetComponent(type);
				if (c != null) return c;
			}
			return null;
		}

		// A GameObject is copied with its children, components and their serialized fields; references inside
		// the copied hierarchy point to the copies. A component copies its GameObject and gives the copy's component.
		public static Object Instantiate(Object original) { return Cloner.Clone(original); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original); }
	}

	public class ScriptableObject : Object
	{
	}

	public class TextAsset : Object
	{
		internal byte[] m_Bytes = new byte[0];
		public string text { get { return Encoding.UTF8.GetString(m_Bytes); } }
		public byte[] bytes { get { return m_Bytes; } }
	}
}

// The engine stand-in: what Object.Instantiate copies. As in Unity, a component's serialized fields are copied
// (public or [SerializeField], not [NonSerialized], of a serializable type: primitives, enums, strings, structs,
// engine objects, arrays and List<T> of those, [Serializable] classes); the fields of the engine's own components
// are all copied. References to objects inside the copied hierarchy are pointed at their copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Cloner
	{
		sealed class ByReference : IEqualityComparer<Object>
		{
			public bool Equals(Object a, Object b) { return ReferenceEquals(a, b); }
			public int GetHashCode(Object o) { return o.m_InstanceID; }
		}

		internal static Object Clone(Object original)
		{
			// Logs an error and returns null, unlike Unity, which throws an ArgumentException with
			// this message.
			if (original == null) { Debug.LogError("The Object you want to instantiate is null."); return null; }
			GameObject go = original as GameObject;
			Component comp = original as Component;
			if (go == null && comp == null)
			{
				Object copy = original.ShallowCopy();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			GameObject src = go ?? comp.gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(new ByReference());
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			bool making = EngineHost.s_MakingAsset;
			EngineHost.s_MakingAsset = false;
			GameObject dst;
			try { dst = Copy(src, null, map, pairs); }
			finally { EngineHost.s_MakingAsset = making; }
			foreach (KeyValuePair<Component, Component> p in pairs) CopyFields(p.Key, p.Value, map);
			dst.name = src.name + "(Clone)";
			List<GameObject> all = new List<GameObject>();
			Walk(dst, all);
			foreach (GameObject g in all)
				if (g.activeInHierarchy)
					foreach (Component c in g.m_Components.ToArray())
						if (c is MonoBehaviour && !c.m_Destroyed && !g.m_Destroyed) EngineHost.Activate((MonoBehaviour)c);
			return go != null ? (Object)dst : map[comp];
		}

		static void Walk(GameObject go, List<GameObject> list)
		{
			list.Add(go);
			foreach (Transform t in go.m_Transform.m_Children) Walk(t.m_GameObject, list);
		}

		static GameObject Copy(GameObject src, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject dst = new GameObject(src.name);
			dst.m_ActiveSelf = src.m_ActiveSelf;
			dst.tag = src.tag;
			dst.layer = src.layer;
			Transform t = dst.m_Transform, s = src.m_Transform;
			t.localPosition = s.localPosition;
			t.localRotation = s.localRotation;
			t.localScale = s.localScale;
			if (parent != null) { t.m_Parent = parent; parent.m_Children.Add(t); }
			map[src] = dst;
			map[s] = t;
			foreach (Component c in src.m_Components)
			{
				if (c is Transform || c.m_Destroyed) continue;
				Component d = dst.AddComponentInternal(c.GetType());
				if (c is Behaviour) ((Behaviour)d).m_Enabled = ((Behaviour)c).m_Enabled;
				map[c] = d;
				pairs.Add(new KeyValuePair<Component, Component>(c, d));
			}
			foreach (Transform child in s.m_Children) Copy(child.m_GameObject, t, map, pairs);
			return dst;
		}

		static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth = 0)
		{
			for (Type t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (IsSerialized(f))
						f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, map, depth));
		}

		internal static bool IsSerialized(FieldInfo f)
		{
			if (f.IsInitOnly || f.IsNotSerialized || !Serializable(f.FieldType)) return false;
			return f.IsPublic || f.IsDefined(typeof(SerializeField), true) || f.DeclaringType.Assembly == typeof(Object).Assembly;
		}

		internal static bool Serializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			// An array of arrays or a list of arrays passes here, unlike Unity, which serializes
			// no nested arrays or lists.
			if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
			if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0]);
			// Any struct passes here, unlike Unity, which serializes a custom struct only when it
			// is marked [Serializable].
			if (t.IsValueType) return true;
			return t.IsClass && t.IsSerializable && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t) && !(t.Namespace ?? "").StartsWith("System");
		}

		static object CopyValue(object v, Type type, Dictionary<Object, Object> map, int depth)
		{
			if (v == null || v is string || type.IsPrimitive || type.IsEnum) return v;
			Object o = v as Object;
			if (o != null) { Object r; return map.TryGetValue(o, out r) ? r : v; }
			if (type.IsValueType) return v;
			if (depth >= 7) return null;
			if (type.IsArray)
			{
				Array a = (Array)v, copy = Array.CreateInstance(type.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), type.GetElementType(), map, depth + 1), i);
				return copy;
			}
			if (v is IList)
			{
				IList list = (IList)Activator.CreateInstance(type);
				Type e = type.GetGenericArguments()[0];
				foreach (object x in (IList)v) list.Add(CopyValue(x, e, map, depth + 1));
				return list;
			}
			object d;
			try { d = Activator.CreateInstance(v.GetType(), true); }
			catch (MissingMethodException) { d = System.Runtime.Serialization.FormatterServices.GetUninitializedObject(v.GetType()); }
			CopyFields(v, d, map, depth + 1);
			return d;
		}
	}
}

// The engine stand-in: Transform (parent, children in sibling order, Find by name or path, local and world
// position, rotation and scale).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform m_Parent;
		internal readonly List<Transform> m_Children = new List<Transform>();

		public Vector3 localPosition = Vector3.zero;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		internal Transform() { }

		internal Transform root { get { Transform t = this; while (t.m_Parent != null) t = t.m_Parent; return t; } }

		// Setting the parent keeps the world position, rotation and scale, as in Unity.
		public Transform parent
		{
			get { return m_Parent; }
			set { SetParentInternal(value, true); }
		}

		internal void SetParentInternal(Transform value, bool worldPositionStays)
		{
			if (value == m_Parent) return;
			for (Transform t = value; t != null; t = t.m_Parent)
				if (t == this) { Debug.LogError("A transform can't become its own descendant"); return; }
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			EngineHost.ChangeHierarchy(m_GameObject, () =>
			{
				if (m_Parent != null) m_Parent.m_Children.Remove(this);
				m_Parent = value;
				if (value != null) value.m_Children.Add(this);
			});
			if (!worldPositionStays) return;
			position = pos;
			rotation = rot;
			Vector3 ps = m_Parent != null ? m_Parent.lossyScale : Vector3.one;
			localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
		}

		static float Div(float a, float b) { return b == 0f ? a : a / b; }
		static Quaternion Inverse(Quaternion q) { return new Quaternion(-q.x, -q.y, -q.z, q.w); }

		public int childCount { get { return m_Children.Count; } }
		public Transform GetChild(int index) { return m_Children[index]; }
		public IEnumerator GetEnumerator() { return m_Children.ToArray().GetEnumerator(); }

		/// <summary>
		/// A root transform's call is ignored here, whereas Unity moves it among the scene's root
		/// objects.
		/// </summary>
		public void SetSiblingIndex(int index)
		{
			if (m_Parent == null) return;
			List<Transform> list = m_Parent.m_Children;
			list.Remove(this);
			list.Insert(System.Math.Max(0, System.Math.Min(index, list.Count)), this);
		}

		// A child by name, or a path of names ("a/b/c") below this transform; inactive children count.
		internal Transform Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return this;
			int slash = name.IndexOf('/');
			string head = slash < 0 ? name : name.Substring(0, slash);
			foreach (Transform child in m_Children)
			{
				if (child.m_GameObject.name != head) continue;
				Transform found = slash < 0 ? child : child.Find(name.Substring(slash + 1));
				if (found != null) return found;
			}
			return null;
		}
		public Transform FindChild(string name) { return Find(name); }

		public Vector3 position
		{
			get { return m_Parent == null ? localPosition : m_Parent.localToWorldMatrix.MultiplyPoint3x4(localPosition); }
			set { localPosition = m_Parent == null ? value : m_Parent.worldToLocalMatrix.MultiplyPoint3x4(value); }
		}

		public Quaternion rotation
		{
			get { return m_Parent == null ? localRotation : m_Parent.rotation * localRotation; }
			set { localRotation = m_Parent == null ? value : Inverse(m_Parent.rotation) * value; }
		}

		internal Vector3 lossyScale { get { return m_Parent == null ? localScale : Vector3.Scale(m_Parent.lossyScale, localScale); } }

		public Vector3 TransformDirection(Vector3 direction) { return rotation * direction; }

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 m = Matrix4x4.identity;
				m.SetTRS(localPosition, localRotation, localScale);
				return m_Parent == null ? m : m_Parent.localToWorldMatrix * m;
			}
		}

		public Matrix4x4 worldToLocalMatrix
		{
			get
			{
				Matrix4x4 s = Matrix4x4.identity, r = Matrix4x4.identity, t = Matrix4x4.identity;
				s.SetTRS(Vector3.zero, Quaternion.identity, new Vector3(Div(1f, localScale.x), Div(1f, localScale.y), Div(1f, localScale.z)));
				r.SetTRS(Vector3.zero, Inverse(localRotation), Vector3.one);
				t.SetTRS(-localPosition, Quaternion.identity, Vector3.one);
				Matrix4x4 m = s * r * t;
				return m_Parent == null ? m : m * m_Parent.worldToLocalMatrix;
			}
		}
	}
}

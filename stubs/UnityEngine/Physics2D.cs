// The engine stand-in: 2D colliders and point queries (boxes tested in their transform's space), and GUI, GUIStyle and Gizmos, which draw nothing.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider2D : Behaviour
	{
		/// <summary>
		/// Only BoxCollider2D overrides this, so a collider of any other type is never hit here,
		/// unlike in Unity.
		/// </summary>
		internal virtual bool OverlapPoint(Vector2 p) { return false; }
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size { get; set; } = Vector2.one;
		public Vector2 offset { get; set; }

		internal override bool OverlapPoint(Vector2 p)
		{
			Vector3 l = transform.worldToLocalMatrix.MultiplyPoint3x4(new Vector3(p.x, p.y, transform.position.z));
			return Mathf.Abs(l.x - offset.x) <= size.x * 0.5f && Mathf.Abs(l.y - offset.y) <= size.y * 0.5f;
		}
	}

	public static class Physics2D
	{
		// Every live, enabled collider on an active object that holds the point.
		public static Collider2D[] OverlapPointAll(Vector2 point)
		{
			List<Collider2D> hits = new List<Collider2D>();
			foreach (GameObject go in EngineHost.SceneObjects())
			{
				if (!go.activeInHierarchy) continue;
				foreach (Collider2D c in go.GetComponents<Collider2D>())
					if (c.enabled && c.OverlapPoint(point)) hits.Add(c);
			}
			return hits.ToArray();
		}
	}

	public class GUIStyleState
	{
		public Color textColor { get; set; } = Color.white;
	}

	public class GUIStyle
	{
		public GUIStyle(GUIStyle other)
		{
			if (other == null) return;
			alignment = other.alignment;
			normal.textColor = other.normal.textColor;
		}

		public TextAnchor alignment { get; set; }
		public GUIStyleState normal { get; } = new GUIStyleState();
		/// <summary>
		/// Fixed here, whereas Unity takes the line height from the style's font.
		/// </summary>
		public float lineHeight { get { return 16f; } }
	}

	public class GUISkin
	{
		readonly Dictionary<string, GUIStyle> m_Styles = new Dictionary<string, GUIStyle>();

		public GUIStyle GetStyle(string name)
		{
			GUIStyle s;
			if (!m_Styles.TryGetValue(name, out s)) m_Styles[name] = s = new GUIStyle(null);
			return s;
		}
	}

	// Immediate-mode controls: nothing is shown or clicked, so each gives back the value it was handed.
	public static class GUI
	{
		public static bool enabled { get; set; } = true;
		public static Color color { get; set; } = Color.white;
		public static GUISkin skin { get; } = new GUISkin();

		public static void Box(Rect position, string text) { }
		public static void Box(Rect position, string text, GUIStyle style) { }
		public static void Label(Rect position, string text) { }
		public static void Label(Rect position, string text, GUIStyle style) { }
		public static bool Button(Rect position, string text) { return false; }
		public static bool Button(Rect position, string text, GUIStyle style) { return false; }
		public static bool RepeatButton(Rect position, string text) { return false; }
		public static bool Toggle(Rect position, bool value, string text) { return value; }
		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue) { return value; }
		public static int Toolbar(Rect position, int selected, string[] texts) { return selected; }
		public static int SelectionGrid(Rect position, int selected, string[] texts, int xCount) { return selected; }
		public static string TextField(Rect position, string text) { return text; }
		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) { return scrollPosition; }
		public static void EndScrollView() { }
	}

	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;

		public static void DrawCube(Vector3 center, Vector3 size) { }
	}
}

// The engine stand-in: Camera (projections computed from its transform), renderers, meshes, materials, textures and lights; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		internal bool orthographic;
		internal float nearClipPlane = 0.3f;
		internal Rect rect = new Rect(0f, 0f, 1f, 1f);

		public float fieldOfView { get; set; } = 60f;
		public float orthographicSize { get; set; } = 5f;
		public int cullingMask { get; set; } = -1;

		// The first enabled camera on an active object tagged MainCamera; failing that, the first enabled one.
		public static Camera main
		{
			get
			{
				Camera first = null;
				foreach (GameObject go in EngineHost.SceneObjects())
				{
					if (!go.activeInHierarchy) continue;
					foreach (Camera c in go.GetComponents<Camera>())
					{
						if (!c.enabled) continue;
						if (go.tag == "MainCamera") return c;
						// Unlike Unity, where Camera.main is null when no enabled camera is tagged
						// MainCamera, this falls back to the first enabled camera.
						if (first == null) first = c;
					}
				}
				return first;
			}
		}

		public int pixelWidth { get { return (int)(Screen.width * rect.width); } }
		public int pixelHeight { get { return (int)(Screen.height * rect.height); } }
		float aspect { get { return pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f; } }

		// Half the height of the view at the given distance in front of the camera.
		float HalfHeight(float depth) { return orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * depth; }

		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			float h = HalfHeight(l.z);
			if (h == 0f) return new Vector3(0.5f, 0.5f, l.z);
			return new Vector3(l.x / (h * aspect * 2f) + 0.5f, l.y / (h * 2f) + 0.5f, l.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			float h = HalfHeight(v.z);
			Vector3 l = new Vector3((v.x - 0.5f) * 2f * h * aspect, (v.y - 0.5f) * 2f * h, v.z);
			return transform.position + transform.rotation * l;
		}

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 v = WorldToViewportPoint(p);
			return new Vector3(rect.xMin * Screen.width + v.x * pixelWidth, rect.yMin * Screen.height + v.y * pixelHeight, v.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 s)
		{
			float w = pixelWidth, h = pixelHeight;
			Vector3 v = new Vector3(w > 0f ? (s.x - rect.xMin * Screen.width) / w : 0f, h > 0f ? (s.y - rect.yMin * Screen.height) / h : 0f, s.z);
			return ViewportToWorldPoint(v);
		}

		public Ray ScreenPointToRay(Vector3 s)
		{
			Vector3 o = ScreenToWorldPoint(new Vector3(s.x, s.y, nearClipPlane));
			return new Ray(o, orthographic ? transform.rotation * Vector3.forward : o - transform.position);
		}
	}

	public class Renderer : Component
	{
		internal Material[] m_Materials = new Material[0];
		[NonSerialized] bool m_Instanced;

		public bool enabled { get; set; } = true;
		public int sortingOrder { get; set; }

		// As in Unity, reading material(s) gives this renderer its own copies of the shared materials
		// (a copy made by Instantiate starts from the original's as its shared ones).
		public Material material
		{
			get { Instance(); return m_Materials.Length > 0 ? m_Materials[0] : null; }
			set { Instance(); if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; }
		}

		// The material this renderer shares with others (its own copy once material has been read).
		public Material sharedMaterial { get { return m_Materials.Length > 0 ? m_Materials[0] : null; } }

		public Material[] materials
		{
			get { Instance(); return (Material[])m_Materials.Clone(); }
			set { Instance(); m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); }
		}

		void Instance()
		{
			if (m_Instanced) return;
			m_Instanced = true;
			for (int i = 0; i < m_Materials.Length; i++)
				if (m_Materials[i] != null) m_Materials[i] = new Material(m_Materials[i]) { name = m_Materials[i].name + " (Instance)" };
		}
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer { }

	public class TrailRenderer : Renderer
	{
		public float time { get; set; } = 5f;
	}

	public class MeshFilter : Component
	{
		internal Mesh m_Mesh;
		[NonSerialized] bool m_Owned;

		// As in Unity, the first read gives this filter its own copy of the shared mesh.
		public Mesh mesh
		{
			get
			{
				if (!m_Owned)
				{
					Mesh m = new Mesh();
					if (m_Mesh != null) { m.name = m_Mesh.name + " Instance"; m.vertices = (Vector3[])m_Mesh.vertices.Clone(); m.uv = (Vector2[])m_Mesh.uv.Clone(); m.colors = (Color[])m_Mesh.colors.Clone(); m.triangles = (int[])m_Mesh.triangles.Clone(); }
					m_Mesh = m;
					m_Owned = true;
				}
				return m_Mesh;
			}
			set { m_Mesh = value; m_Owned = true; }
		}
	}

	public class Mesh : Object
	{
		/// <summary>
		/// Unlike Unity, where each read of these arrays gives a copy and each set copies in, these
		/// hand out the stored array, so writing into it changes the mesh.
		/// </summary>
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public Color[] colors { get; set; } = new Color[0];
		public int[] triangles { get; set; } = new int[0];

		internal Bounds bounds;

		public void Clear()
		{
			vertices = new Vector3[0]; uv = new Vector2[0]; colors = new Color[0]; triangles = new int[0];
		}

		public void RecalculateBounds()
		{
			if (vertices.Length == 0) { bounds = new Bounds(); return; }
			Vector3 mn = vertices[0], mx = vertices[0];
			foreach (Vector3 v in vertices)
			{
				mn = new Vector3(Math.Min(mn.x, v.x), Math.Min(mn.y, v.y), Math.Min(mn.z, v.z));
				mx = new Vector3(Math.Max(mx.x, v.x), Math.Max(mx.y, v.y), Math.Max(mx.z, v.z));
			}
			bounds = new Bounds((mn + mx) * 0.5f, mx - mn);
		}
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

		// Every shader name is known and supported: nothing is drawn.
		public static Shader Find(string name)
		{
			if (name == null) return null;
			Shader s;
			// Unlike Unity, which returns null for a shader name it does not know, any name here
			// gives a shader.
			if (!s_Shaders.TryGetValue(name, out s)) s_Shaders[name] = s = new Shader { name = name };
			return s;
		}

		public bool isSupported { get { return true; } }
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> m_Values;

		public Material(Shader shader) { this.shader = shader; m_Values = new Dictionary<string, object>(); }
		Material() : this((Shader)null) { }   // a .mat file loaded from Resources
		public Material(Material source)
		{
			shader = source.shader;
			renderQueue = source.renderQueue;
			mainTextureOffset = source.mainTextureOffset;
			name = source.name;
			m_Values = new Dictionary<string, object>(source.m_Values);
		}

		public Shader shader { get; set; }
		public int renderQueue { get; set; } = 2000;

		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { m_Values["_MainTex"] = value; } }
		public Vector2 mainTextureOffset { get; set; }

		T Get<T>(string key, T fallback) { object o; return m_Values.TryGetValue(key, out o) && o is T ? (T)o : fallback; }

		public Texture GetTexture(string name) { return Get<Texture>(name, null); }
		public void SetColor(string name, Color value) { m_Values[name] = value; }
		public void SetFloat(string name, float value) { m_Values[name] = value; }
		public void SetInt(string name, int value) { m_Values[name] = (float)value; }
		public void SetVector(string name, Vector4 value) { m_Values[name] = value; }
	}

	public class Texture : Object
	{
		public int width { get; internal set; }
		public int height { get; internal set; }
	}

	public class Texture2D : Texture
	{
		internal Texture2D() { }
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear) : this(width, height) { }

		// Takes the size from a PNG or JPEG header; the pixels are not kept.
		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length < 24) return false;
			if (data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
			{
				width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
				height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
				return true;
			}
			if (data[0] == 0xFF && data[1] == 0xD8)
			{
				for (int i = 2; i + 9 < data.Length;)
				{
					if (data[i] != 0xFF) { i++; continue; }
					int m = data[i + 1];
					if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
					{
						height = (data[i + 5] << 8) | data[i + 6];
						width = (data[i + 7] << 8) | data[i + 8];
						return true;
					}
					if (m == 0xD8 || m == 0x01 || (m >= 0xD0 && m <= 0xD7)) { i += 2; continue; }
					i += 2 + ((data[i + 2] << 8) | data[i + 3]);
				}
			}
			return false;
		}

		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
		public void Compress(bool highQuality) { }
	}

	public static class RenderSettings
	{
		public static bool fog { get; set; }
		public static Color fogColor { get; set; } = new Color(0.5f, 0.5f, 0.5f, 1f);
		public static FogMode fogMode { get; set; } = FogMode.Linear;
		public static float fogDensity { get; set; } = 0.01f;
		public static float fogStartDistance { get; set; }
		public static float fogEndDistance { get; set; } = 300f;
		public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);
	}

	public class Light : Behaviour
	{
		public Color color { get; set; } = Color.white;
		public float intensity { get; set; } = 1f;
	}
}

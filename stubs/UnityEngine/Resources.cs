// The engine stand-in: Resources, AssetBundle and Caching, reading assets from plain files.
//
// Resources.Load("a/b") reads a file "a/b.<ext>" under EngineHost.resourcesPath (default <repo>/src/Resources):
//   .prefab                 a prefab (format below) -> GameObject (or its component, for a Component type)
//   .asset                  {"type": "<ScriptableObject type>", "fields": {...}} -> that ScriptableObject
//   .txt .bytes .json ...   any other file -> TextAsset (its bytes and UTF-8 text); for another asked type (and for
//                           .png/.jpg asked as any type: Texture2D) an instance of that type (a parameterless
//                           constructor, public or not) named like the file, given the bytes through its
//                           LoadImage(byte[]) where it has one.
// An asset bundle's bytes are the 8 bytes "UnityFS\0" and then a zip archive of such files.
//
// Prefab format: one JSON object per GameObject (all keys but "name" may be left out):
//   { "name": "Panel" (the root takes the file's name, as in Unity), "active": true, "tag": "Untagged", "layer": 0,
//     "position": [x, y, z], "rotation": [x, y, z] (Euler degrees) or [x, y, z, w], "scale": [x, y, z],   (local)
//     "components": [ { "type": "UILabel", "enabled": true, "fields": { "<field or property>": <value>, ... } } ],
//     "children": [ { ...a GameObject... } ] }
// A value follows the member's type: numbers, strings, booleans; an enum by name or number; a struct (Vector2/3/4,
// Quaternion, Color, Rect...) as the array of its constructor's numbers; arrays and List<T> as arrays; a
// [Serializable] class as an object of its fields; an engine object as {"ref": "Child/Grandchild"} (an object of this
// prefab by its path from the root, "" for the root; for a Component-typed member that object's component of the
// type) or {"res": "path"} (Resources.Load of that path). Type names are full names ("Outer+Inner" for nested
// types) or short names, looked up in the loaded assemblies. Instantiate copies only serialized fields (Cloner.cs),
// so what a prefab sets should be public or [SerializeField].
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
	public static class Resources
	{
		internal static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static Object Load(string path, Type systemTypeInstance)
		{
			string dir = Path.GetDirectoryName(Path.Combine(EngineHost.resourcesPath, path));
			string stem = Path.GetFileName(path);
			if (!Directory.Exists(dir)) return null;
			string[] files = Directory.GetFiles(dir, stem + ".*");
			Array.Sort(files, StringComparer.Ordinal);
			foreach (string f in files)
			{
				if (Path.GetFileNameWithoutExtension(f) != stem || f.EndsWith(".meta")) continue;
				string key = f + "|" + systemTypeInstance.FullName;
				Object o;
				if (!s_Cache.TryGetValue(key, out o) || o == null)
				{
					o = Assets.Make(stem, Path.GetExtension(f), () => File.ReadAllBytes(f), systemTypeInstance);
					if (o != null) s_Cache[key] = o;
				}
				if (o != null) return o;
			}
			return null;
		}

		public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
		public static ResourceRequest LoadAsync(string path, Type type) { return new ResourceRequest { m_Asset = Load(path, type) }; }

		// Assets stay cached while anything may hold them.
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }

		// Every live object of the type, scene objects and loaded assets alike, as an array of that type.
		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			List<Object> found = new List<Object>();
			List<GameObject> all = new List<GameObject>(EngineHost.SceneObjects());
			foreach (Object o in s_Cache.Values) if (o is GameObject && o) Walk((GameObject)o, all);
			foreach (GameObject go in all)
			{
				if (type.IsInstanceOfType(go)) found.Add(go);
				foreach (Component c in go.m_Components) if (!c.m_Destroyed && type.IsInstanceOfType(c)) found.Add(c);
			}
			foreach (Object o in s_Cache.Values) if (!(o is GameObject) && o && type.IsInstanceOfType(o) && !found.Contains(o)) found.Add(o);
			Array a = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++) a.SetValue(found[i], i);
			return (Object[])a;
		}

		static void Walk(GameObject go, List<GameObject> list)
		{
			list.Add(go);
			foreach (Transform t in go.m_Transform.m_Children) Walk(t.m_GameObject, list);
		}
	}

	public class AssetBundle : Object
	{
		readonly Dictionary<string, byte[]> m_Files = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
		readonly Dictionary<string, Object> m_Loaded = new Dictionary<string, Object>();

		internal static AssetBundle FromBytes(byte[] data)
		{
			if (data == null || data.Length < 8 || Encoding.ASCII.GetString(data, 0, 8) != "UnityFS\0") return null;
			// The zip's offsets may count from its own start or from the tag's.
			foreach (int skip in new[] { 8, 0 })
				try
				{
					AssetBundle b = new AssetBundle();
					using (ZipArchive zip = new ZipArchive(new MemoryStream(data, skip, data.Length - skip), ZipArchiveMode.Read))
						foreach (ZipArchiveEntry e in zip.Entries)
						{
							if (e.FullName.EndsWith("/")) continue;
							MemoryStream m = new MemoryStream();
							using (Stream s = e.Open()) s.CopyTo(m);
							b.m_Files[e.FullName] = m.ToArray();
						}
					return b;
				}
				catch (InvalidDataException) { }
			return null;
		}

		public static AssetBundleCreateRequest CreateFromMemory(byte[] binary) { return LoadFromMemoryAsync(binary); }
		public static AssetBundle CreateFromMemoryImmediate(byte[] binary) { return FromBytes(binary); }
		public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary) { return new AssetBundleCreateRequest { m_Bundle = FromBytes(binary) }; }

		// An asset by its name, with or without folder and extension.
		public T LoadAsset<T>(string name) where T : Object
		{
			foreach (string file in Sorted())
				if (string.Equals(file, name, StringComparison.OrdinalIgnoreCase) || Matches(file, name))
				{
					T o = Get(file, typeof(T)) as T;
					if (o != null) return o;
				}
			return null;
		}

		public T[] LoadAllAssets<T>() where T : Object
		{
			List<T> list = new List<T>();
			foreach (string file in Sorted())
			{
				T o = Get(file, typeof(T)) as T;
				if (o != null) list.Add(o);
			}
			return list.ToArray();
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects) foreach (Object o in m_Loaded.Values) if (o != null) o.m_Destroyed = true;
			m_Loaded.Clear();
			m_Files.Clear();
		}

		List<string> Sorted() { List<string> l = new List<string>(m_Files.Keys); l.Sort(StringComparer.Ordinal); return l; }

		static bool Matches(string file, string name)
		{
			string stem = Path.GetFileNameWithoutExtension(file);
			return string.Equals(stem, Path.GetFileNameWithoutExtension(name), StringComparison.OrdinalIgnoreCase)
				&& (name.IndexOf('/') < 0 || file.Replace('\\', '/').EndsWith(Path.ChangeExtension(name, null) + Path.GetExtension(file), StringComparison.OrdinalIgnoreCase));
		}

		Object Get(string file, Type type)
		{
			string key = file + "|" + type.FullName;
			Object o;
			if (!m_Loaded.TryGetValue(key, out o))
			{
				byte[] data = m_Files[file];
				m_Loaded[key] = o = Assets.Make(Path.GetFileNameWithoutExtension(file), Path.GetExtension(file), () => data, type);
			}
			return o;
		}
	}

	public static class Caching
	{
		// Nothing is cached: LoadFromCacheOrDownload always reads its source.
		public static bool CleanCache() { return true; }
		public static bool IsVersionCached(string url, int version) { return false; }
	}

	// Makes assets from file contents.
	internal static class Assets
	{
		static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();

		internal static Object Make(string name, string ext, Func<byte[]> read, Type want)
		{
			bool any = want == typeof(Object);
			if (any && (ext == ".png" || ext == ".jpg")) { want = typeof(Texture2D); any = false; }
			Object o = null;
			if (ext == ".prefab")
			{
				if (!any && want != typeof(GameObject) && !typeof(Component).IsAssignableFrom(want)) return null;
				GameObject go = Prefab(Encoding.UTF8.GetString(read()), name);
				o = typeof(Component).IsAssignableFrom(want) ? (Object)go.GetComponent(want) : go;
			}
			else if (ext == ".asset")
			{
				Dictionary<string, object> json = (Dictionary<string, object>)Json.Parse(Encoding.UTF8.GetString(read()));
				Type t = FindType((string)json["type"]);
				if (t == null || !want.IsAssignableFrom(t)) return null;
				o = (Object)Activator.CreateInstance(t, true);
				o.m_IsAsset = true;
				object fields;
				if (json.TryGetValue("fields", out fields)) SetMembers(o, (Dictionary<string, object>)fields, null);
			}
			else if (any || want == typeof(TextAsset))
				o = new TextAsset { m_Bytes = read() };
			else if (typeof(Object).IsAssignableFrom(want) && !want.IsAbstract && !typeof(Component).IsAssignableFrom(want) && want != typeof(GameObject))
			{
				try { o = (Object)Activator.CreateInstance(want, true); }
				catch (MissingMethodException) { return null; }
				MethodInfo load = want.GetMethod("LoadImage", new[] { typeof(byte[]) });
				if (load != null) load.Invoke(o, new object[] { read() });
			}
			if (o == null) return null;
			o.m_IsAsset = true;
			if (!(o is Component)) o.name = name;
			return o;
		}

		internal static Type FindType(string name)
		{
			Type t;
			if (s_Types.TryGetValue(name, out t)) return t;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				t = a.GetType(name, false);
				if (t != null) break;
			}
			if (t == null)
				foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
				{
					Type[] types;
					try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types; }
					foreach (Type x in types)
						if (x != null && x.Name == name) { t = x; break; }
					if (t != null) break;
				}
			s_Types[name] = t;
			return t;
		}

		// A {"ref": path} met while building; set once the whole prefab is built.
		sealed class Pending { public Type type; public string path; public Action<object> set; }

		// Builds a prefab asset: it is in no scene, so no life cycle runs on it until it is instantiated.
		static GameObject Prefab(string text, string fileName)
		{
			bool making = EngineHost.s_MakingAsset;
			EngineHost.s_MakingAsset = true;
			try
			{
				List<Pending> refs = new List<Pending>();
				GameObject root = Build((Dictionary<string, object>)Json.Parse(text), null, refs);
				foreach (Pending p in refs)
				{
					Transform t = p.path == "" ? root.transform : root.transform.Find(p.path);
					Object target = t == null ? null : typeof(Component).IsAssignableFrom(p.type) ? (Object)t.gameObject.GetComponent(p.type) : t.gameObject;
					if (target == null) Debug.LogWarning("Prefab " + fileName + ": no " + p.type.Name + " at '" + p.path + "'");
					else p.set(target);
				}
				return root;
			}
			finally { EngineHost.s_MakingAsset = making; }
		}

		static GameObject Build(Dictionary<string, object> d, Transform parent, List<Pending> refs)
		{
			object v;
			GameObject go = new GameObject(d.TryGetValue("name", out v) ? (string)v : "GameObject");
			if (parent != null) { go.m_Transform.m_Parent = parent; parent.m_Children.Add(go.m_Transform); }
			if (d.TryGetValue("active", out v)) go.m_ActiveSelf = (bool)v;
			if (d.TryGetValue("tag", out v)) go.tag = (string)v;
			if (d.TryGetValue("layer", out v)) go.layer = System.Convert.ToInt32(v);
			Transform t = go.transform;
			if (d.TryGetValue("position", out v)) t.localPosition = (Vector3)Convert(v, typeof(Vector3), null, null);
			if (d.TryGetValue("rotation", out v))
				t.localRotation = ((List<object>)v).Count == 3 ? Quaternion.Euler((Vector3)Convert(v, typeof(Vector3), null, null)) : (Quaternion)Convert(v, typeof(Quaternion), null, null);
			if (d.TryGetValue("scale", out v)) t.localScale = (Vector3)Convert(v, typeof(Vector3), null, null);
			HashSet<Type> listed = new HashSet<Type>();   // a type listed twice is two components, as in Unity
			if (d.TryGetValue("components", out v))
				foreach (Dictionary<string, object> c in (List<object>)v)
				{
					string typeName = (string)c["type"];
					Type type = FindType(typeName);
					if (type == null || !typeof(Component).IsAssignableFrom(type)) { Debug.LogWarning("Prefab: unknown component type " + typeName); continue; }
					Component comp = type == typeof(Transform) ? t : (listed.Add(type) ? go.GetComponent(type) : null) ?? go.AddComponent(type);
					object x;
					if (c.TryGetValue("enabled", out x) && comp is Behaviour) ((Behaviour)comp).m_Enabled = (bool)x;
					if (c.TryGetValue("fields", out x)) SetMembers(comp, (Dictionary<string, object>)x, refs);
				}
			if (d.TryGetValue("children", out v))
				foreach (Dictionary<string, object> c in (List<object>)v) Build(c, t, refs);
			return go;
		}

		static void SetMembers(object target, Dictionary<string, object> values, List<Pending> refs)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			foreach (KeyValuePair<string, object> kv in values)
			{
				MemberInfo m = null;
				for (Type t = target.GetType(); m == null && t != null; t = t.BaseType)
					m = (MemberInfo)t.GetField(kv.Key, flags) ?? t.GetProperty(kv.Key, flags);
				FieldInfo f = m as FieldInfo;
				PropertyInfo p = m as PropertyInfo;
				if (m == null || (p != null && !p.CanWrite)) { Debug.LogWarning("Prefab: " + target.GetType().Name + " has no member " + kv.Key); continue; }
				Action<object> set = x => { if (f != null) f.SetValue(target, x); else p.SetValue(target, x, null); };
				set(Convert(kv.Value, f != null ? f.FieldType : p.PropertyType, refs, set));
			}
		}

		// The value for a member of the type; a {"ref": path} gives null now and is set later through "later".
		static object Convert(object v, Type type, List<Pending> refs, Action<object> later)
		{
			if (v == null) return null;
			if (type == typeof(string)) return v.ToString();
			if (type.IsEnum) return v is string ? Enum.Parse(type, (string)v) : Enum.ToObject(type, System.Convert.ToInt64(v));
			if (type.IsPrimitive || type == typeof(decimal)) return System.Convert.ChangeType(v, type, CultureInfo.InvariantCulture);
			Dictionary<string, object> obj = v as Dictionary<string, object>;
			List<object> arr = v as List<object>;
			if (typeof(Object).IsAssignableFrom(type))
			{
				object path;
				if (obj != null && obj.TryGetValue("ref", out path) && refs != null && later != null)
					refs.Add(new Pending { type = type, path = (string)path, set = later });
				if (obj == null || !obj.TryGetValue("res", out path)) return null;
				bool comp = typeof(Component).IsAssignableFrom(type);
				Object o = Resources.Load((string)path, comp ? typeof(GameObject) : type);
				return comp && o != null ? ((GameObject)o).GetComponent(type) : o;
			}
			if (type.IsArray && arr != null)
			{
				Array a = Array.CreateInstance(type.GetElementType(), arr.Count);
				for (int i = 0; i < arr.Count; i++)
				{
					int at = i;
					a.SetValue(Convert(arr[i], type.GetElementType(), refs, x => a.SetValue(x, at)), i);
				}
				return a;
			}
			if (typeof(IList).IsAssignableFrom(type) && type.IsGenericType && arr != null)
			{
				IList list = (IList)Activator.CreateInstance(type);
				foreach (object e in arr)
				{
					int at = list.Count;
					list.Add(Convert(e, type.GetGenericArguments()[0], refs, x => list[at] = x));
				}
				return list;
			}
			if (type.IsValueType && arr != null)
				foreach (ConstructorInfo c in type.GetConstructors())
				{
					ParameterInfo[] ps = c.GetParameters();
					if (ps.Length != arr.Count || !Array.TrueForAll(ps, q => q.ParameterType.IsPrimitive)) continue;
					object[] args = new object[ps.Length];
					for (int i = 0; i < ps.Length; i++) args[i] = System.Convert.ChangeType(arr[i], ps[i].ParameterType, CultureInfo.InvariantCulture);
					return c.Invoke(args);
				}
			if (obj != null)
			{
				object o;
				try { o = type.IsValueType ? Activator.CreateInstance(type) : Activator.CreateInstance(type, true); }
				catch (MissingMethodException) { o = System.Runtime.Serialization.FormatterServices.GetUninitializedObject(type); }   // as Cloner does
				SetMembers(o, obj, type.IsValueType ? null : refs);
				return o;
			}
			throw new FormatException("Prefab: can't read " + v + " as " + type.Name);
		}
	}

	// A small JSON reader: objects -> Dictionary<string, object>, arrays -> List<object>, numbers -> double.
	internal static class Json
	{
		internal static object Parse(string text)
		{
			int i = 0;
			object v = Value(text, ref i);
			Skip(text, ref i);
			if (i != text.Length) throw new FormatException("JSON: unexpected text at " + i);
			return v;
		}

		static void Skip(string s, ref int i) { while (i < s.Length && char.IsWhiteSpace(s[i])) i++; }

		static object Value(string s, ref int i)
		{
			Skip(s, ref i);
			if (i >= s.Length) throw new FormatException("JSON: unexpected end");
			char c = s[i];
			if (c == '{')
			{
				Dictionary<string, object> d = new Dictionary<string, object>();
				i++;
				Skip(s, ref i);
				if (s[i] == '}') { i++; return d; }
				while (true)
				{
					Skip(s, ref i);
					string key = (string)Value(s, ref i);
					Skip(s, ref i);
					Expect(s, ref i, ':');
					d[key] = Value(s, ref i);
					Skip(s, ref i);
					if (s[i] == '}') { i++; return d; }
					Expect(s, ref i, ',');
				}
			}
			if (c == '[')
			{
				List<object> l = new List<object>();
				i++;
				Skip(s, ref i);
				if (s[i] == ']') { i++; return l; }
				while (true)
				{
					l.Add(Value(s, ref i));
					Skip(s, ref i);
					if (s[i] == ']') { i++; return l; }
					Expect(s, ref i, ',');
				}
			}
			if (c == '"')
			{
				StringBuilder b = new StringBuilder();
				for (i++; s[i] != '"'; i++)
				{
					if (s[i] != '\\') { b.Append(s[i]); continue; }
					char e = s[++i];
					if (e == 'u') { b.Append((char)System.Convert.ToInt32(s.Substring(i + 1, 4), 16)); i += 4; }
					else b.Append(e == 'n' ? '\n' : e == 't' ? '\t' : e == 'r' ? '\r' : e == 'b' ? '\b' : e == 'f' ? '\f' : e);
				}
				i++;
				return b.ToString();
			}
			foreach (string word in new[] { "true", "false", "null" })
				if (string.CompareOrdinal(s, i, word, 0, word.Length) == 0) { i += word.Length; return word == "null" ? null : (object)(word == "true"); }
			int start = i;
			while (i < s.Length && "+-0123456789.eE".IndexOf(s[i]) >= 0) i++;
			if (start == i) throw new FormatException("JSON: unexpected '" + c + "' at " + i);
			return double.Parse(s.Substring(start, i - start), CultureInfo.InvariantCulture);
		}

		static void Expect(string s, ref int i, char c)
		{
			if (s[i] != c) throw new FormatException("JSON: expected '" + c + "' at " + i);
			i++;
		}
	}
}

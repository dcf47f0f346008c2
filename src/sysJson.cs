/*
 * Holds a JSON document as a tree of sysJson nodes, each carrying a type tag plus a bool, float or
 * string slot; objects and arrays keep their children in a string-keyed Dictionary, arrays under
 * the keys "0", "1" and so on. Text comes in through the string constructor, which calls Decode, a
 * character scanner that recurses once per nested value and hands each bare token to Parse;
 * DecodeAsync and DecodeCoroutine run the same scan as a coroutine that yields between chunks.
 * Encode and the Print overloads turn the tree back into text, with optional tab indentation and a
 * depth limit. The typed properties and the Add, AddField, SetField and GetField families build
 * and read the tree, and their setters drop a value whose type does not match the node. CalcCRC
 * stores a checksum of the printed tree that CheckCRC later compares, so it has to run after the
 * last edit.
 */
using UnityEngine;
using System.Text;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

public class sysJson
{
	/// <summary>
	/// Every number, whether it came from an int, a long or a float, is tagged FLOAT; only s_value
	/// tells the integer cases apart (see isLong).
	/// </summary>
	public enum Type
	{
		NULL,
		BOOL,
		FLOAT,
		STRING,
		OBJECT,
		ARRAY
	}

	/// <summary>
	/// JSON has no literal for infinities or NaN, so Encode writes them as these quoted strings,
	/// and Parse compares the whole trimmed token, quotes included, against them.
	/// </summary>
	private const string INFINITY = "\"INFINITY\"";
	private const string NEGINFINITY = "\"NEGINFINITY\"";
	private const string NaN = "\"NaN\"";

	/// <summary>
	/// The same four characters that the decoders skip between tokens.
	/// </summary>
	public static char[] TRIMSPACE = new char[]{ ' ', '\r', '\n', '\t' };
	/// <summary>
	/// Default depth limit for the Print overloads that take none; it is static, so a change
	/// affects every node.
	/// </summary>
	public static int MAX_DEPTH = 1000;
	/// <summary>
	/// Integer magnitude above which the exact digits are kept in s_value next to the float.
	/// </summary>
	public static float MAX_FOAT = 9999999.0f;

	/// <summary>
	/// Set by the decoders only for container children created under an existing node; Add,
	/// AddField and SetField leave it null.
	/// </summary>
	public sysJson parent;
	public Type type;
	/// <summary>
	/// Non-null for OBJECT and ARRAY nodes made through the constructors, Add, AddField or
	/// decoding; null for scalars.
	/// </summary>
	public Dictionary<string, sysJson> dict;
	/// <summary>
	/// Shared slot: the text of a STRING node, or the exact digits of a large integer FLOAT node.
	/// </summary>
	private string s_value;
	private bool b_value;
	private float f_value;

	/// <summary>
	/// Zero until CalcCRC runs; CheckCRC compares against it.
	/// </summary>
	private byte _crc = 0;

	/// <summary>
	/// Scalars have no dict and report 0.
	/// </summary>
	public int count
	{
		get
		{
			return dict != null ? dict.Count : 0;
		}
	}
	public bool isNull		{ get { return type == Type.NULL; } }
	public bool isBool		{ get { return type == Type.BOOL; } }
	/// <summary>
	/// Ints, longs and floats share the FLOAT tag, so isInt and isFloat give the same answer for
	/// any node.
	/// </summary>
	public bool isInt		{ get { return type == Type.FLOAT; } }
	public bool isFloat		{ get { return type == Type.FLOAT; } }
	/// <summary>
	/// A FLOAT holds exact digits in s_value when it came from a long, or from an int or integer
	/// text beyond MAX_FOAT. i, l and Encode use those digits instead of the float.
	/// </summary>
	public bool isLong		{ get { return type == Type.FLOAT && s_value != null; } }
	public bool isString	{ get { return type == Type.STRING; } }
	public bool isContainer	{ get { return isObject || isArray; } }
	public bool isObject	{ get { return type == Type.OBJECT; } }
	public bool isArray		{ get { return type == Type.ARRAY; } }
	
	/// <summary>
	/// The setter writes only on a BOOL node; on any other type the assignment is silently dropped.
	/// </summary>
	public bool b
	{
		get { return b_value; }
		set
		{
			if (isBool)
			{
				b_value = value;
			}
		}
	}

	public int i
	{
		// A node that keeps digits is read through l, so its integer comes from the exact text and
		// not from the rounded float.
		get { return isLong ? (int)l : (int)f_value; }
		set
		{
			if (isInt)
			{
				f_value = value;
				// As in Parse, an int beyond MAX_FOAT keeps its digits, which the float rounds.
				s_value = (value > MAX_FOAT || value < -MAX_FOAT) ? value.ToString() : null;
			}
		}
	}

	public long l
	{
		get
		{
			// Without stored digits the float is truncated; with digits they are parsed, and text
			// that fails to parse gives 0.
			if (s_value == null)
			{
				return (long)f_value;
			}
			else
			{
				long w = 0;
				long.TryParse(s_value, out w);
				return w;
			}
		}
		// Unlike the other setters this one never drops the value: a node of any type becomes
		// FLOAT, and the digits are always stored, so even 5 makes the node isLong.
		set
		{
			if (isLong)
			{
				f_value = value;
				s_value = value.ToString();
			}
			else
			{
				type = Type.FLOAT;
				f_value = value;
				s_value = value.ToString();
			}
		}
	}

	public float f
	{
		get { return f_value; }
		set
		{
			// s_value is left as it is, so on an isLong node i, l and Encode keep reading the
			// stored digits rather than this float.
			if (isFloat)
			{
				f_value = value;
			}
		}
	}

	public string str
	{
		get { return s_value; }
		set
		{
			if (isString)
			{
				s_value = value;
			}
		}
	}

	/// <summary>
	/// A Vector2 is stored as an array whose elements "0" and "1" are FLOAT nodes; if either key is
	/// missing, the getter swallows the KeyNotFoundException and returns zero.
	/// </summary>
	public Vector2 vct2
	{
		get
		{
			if (isArray)
			{
				try
				{
					return new Vector2(dict["0"].f, dict["1"].f);
				}
				catch { }
			}
			return Vector2.zero;
		}
		set
		{
			// Existing elements are written in place through f; if a key is missing the exception
			// lands in the catch, which empties the array and rebuilds it from new FLOAT nodes.
			if (isArray)
			{
				try
				{
					dict["0"].f = value.x;
					dict["1"].f = value.y;
				}
				catch
				{
					dict.Clear();
					dict["0"] = new sysJson(value.x);
					dict["1"] = new sysJson(value.y);
				}
			}
		}
	}

	public Vector3 vct3
	{
		get
		{
			if (isArray)
			{
				try
				{
					return new Vector3(dict["0"].f, dict["1"].f, dict["2"].f);
				}
				catch { }
			}
			return Vector3.zero;
		}
		set
		{
			if (isArray)
			{
				try
				{
					dict["0"].f = value.x;
					dict["1"].f = value.y;
					dict["2"].f = value.z;
				}
				catch
				{
					dict.Clear();
					dict["0"] = new sysJson(value.x);
					dict["1"] = new sysJson(value.y);
					dict["2"] = new sysJson(value.z);
				}
			}
		}
	}

	public Vector4 vct4
	{
		get
		{
			if (isArray)
			{
				try
				{
					return new Vector4(dict["0"].f, dict["1"].f, dict["2"].f, dict["3"].f);
				}
				catch { }
			}
			// Vector3.zero converts implicitly to a Vector4 with w = 0.
			return Vector3.zero;
		}
		set
		{
			if (isArray)
			{
				try
				{
					dict["0"].f = value.x;
					dict["1"].f = value.y;
					dict["2"].f = value.z;
					dict["3"].f = value.w;
				}
				catch
				{
					dict.Clear();
					dict["0"] = new sysJson(value.x);
					dict["1"] = new sysJson(value.y);
					dict["2"] = new sysJson(value.z);
					dict["3"] = new sysJson(value.w);
				}
			}
		}
	}

	public Color color
	{
		get
		{
			// The keys are checked up front instead of catching, and a missing channel gives
			// white, not zero as the vector getters give.
			if (isArray && dict.ContainsKey("0") && dict.ContainsKey("1") && dict.ContainsKey("2") && dict.ContainsKey("3"))
			{
				return new Color(dict["0"].f, dict["1"].f, dict["2"].f, dict["3"].f);
			}
			return Color.white;
		}
		set
		{
			if (isArray)
			{
				try
				{
					dict["0"].f = value.r;
					dict["1"].f = value.g;
					dict["2"].f = value.b;
					dict["3"].f = value.a;
				}
				catch
				{
					dict.Clear();
					dict["0"] = new sysJson(value.r);
					dict["1"] = new sysJson(value.g);
					dict["2"] = new sysJson(value.b);
					dict["3"] = new sysJson(value.a);
				}
			}
		}
	}

	/// <summary>
	/// A one-level text dump with no quotes or escaping; nested containers show as "array.." or
	/// "objects.." and a trailing comma is kept. GetFieldSafe puts it into its exception message.
	/// </summary>
	public string debugString
	{
		get
		{
			string value = string.Empty;
			if (isObject)
			{
				value += "{";
				foreach (KeyValuePair<string, sysJson> item in dict)
				{
					value += item.Key + ":";
					if (item.Value.isBool)
					{
						value += item.Value.b ? "true" : "false";
					}
					else if (item.Value.isString)
					{
						value += item.Value.str;
					}
					else if (item.Value.isArray)
					{
						value += "array..";
					}
					else if (item.Value.isObject)
					{
						value += "objects..";
					}
					else if (item.Value.isLong)
					{
						value += item.Value.l.ToString();
					}
					else
					{
						value += item.Value.f_value.ToString();
					}
					value += ",";
				}
				value += "}";
			}
			else if (isArray)
			{
				value += "[";
				foreach (KeyValuePair<string, sysJson> item in dict)
				{
					if (item.Value.isBool)
					{
						value += item.Value.b ? "true" : "false";
					}
					else if (item.Value.isString)
					{
						value += item.Value.str;
					}
					else if (item.Value.isArray)
					{
						value += "array..";
					}
					else if (item.Value.isObject)
					{
						value += "objects..";
					}
					else if (item.Value.isLong)
					{
						value += item.Value.l.ToString();
					}
					else
					{
						value += item.Value.f_value.ToString();
					}
					value += ",";
				}
				value += "]";
			}
			else if (isBool)
			{
				value += b ? "true" : "false";
			}
			else if (isString)
			{
				value += str;
			}
			else if (isArray)
			{
				value += "array..";
			}
			else if (isObject)
			{
				value += "objects..";
			}
			else if (isLong)
			{
				value += l.ToString();
			}
			else
			{
				value += f_value.ToString();
			}
			return value;
		}
	}

	/// <summary>
	/// The getter reads any container, so an array element is reachable as "0"; the setter works
	/// only on objects and replaces or adds without AddField's duplicate check.
	/// </summary>
	public sysJson this[string key]
	{
		get
		{
			if (dict != null)
			{
				sysJson j = null;
				if (dict.TryGetValue(key, out j))
				{
					return j;
				}
			}
			return null;
		}
		set
		{
			if (isObject)
			{
				dict[key] = value;
			}
		}
	}

	/// <summary>
	/// The index is turned into its decimal text key, so this[2] is the same lookup as this["2"].
	/// </summary>
	public sysJson this[int index]
	{
		get
		{
			if (dict != null)
			{
				sysJson j = null;
				if (dict.TryGetValue(index.ToString(), out j))
				{
					return j;
				}
			}
			return null;
		}
		set
		{
			// Writing past the end makes a key that Add does not know about; Add numbers from
			// count, so count and the keys must stay in step for it to keep working.
			if (isContainer)
			{
				dict[index.ToString()] = value;
			}
		}
	}

	/// <summary>
	/// The type and the dictionary instance are kept, so a cleared container stays a container; a
	/// STRING ends up with a null str.
	/// </summary>
	public void Clear()
	{
		if (isContainer)
		{
			dict.Clear();
		}
		b_value = false;
		f_value = 0;
		s_value = null;
	}

	/// <summary>
	/// Returns the first value in dictionary enumeration order; Enumerable.First throws
	/// InvalidOperationException on an empty container.
	/// </summary>
	public sysJson First()
	{
		if (isContainer)
		{
			return dict.Values.First();
		}
		return null;
	}

	public List<sysJson> ToList()
	{
		if (isContainer)
		{
			return dict.Values.ToList();
		}
		return null;
	}

	public sysJson[] ToArray()
	{
		if (isContainer)
		{
			return dict.Values.ToArray();
		}
		return null;
	}

	/// <summary>
	/// Each element is read through i, so non-numeric elements give whatever their float slot
	/// holds.
	/// </summary>
	public int[] ToIntArray()
	{
		if (isContainer)
		{
			return dict.Values.Select(p => p.i).ToArray();
		}
		return null;
	}

	public string[] ToStringArray()
	{
		if (isContainer)
		{
			return dict.Values.Select(p => p.str).ToArray();
		}
		return null;
	}

	public string[] ToKeyArray()
	{
		if (isContainer)
		{
			return dict.Keys.ToArray();
		}
		return null;
	}

	/// <summary>
	/// Lets foreach run over a node directly; a scalar yields an empty enumeration instead of
	/// failing.
	/// </summary>
	public Dictionary<string, sysJson>.Enumerator GetEnumerator()
	{
		if (isContainer)
		{
			return dict.GetEnumerator();
		}
		return new Dictionary<string, sysJson>().GetEnumerator();
	}

	public void RemoveField(string key)
	{
		if (isObject)
		{
			dict.Remove(key);
		}
	}

	public void Add(bool value)
	{
		Add(new sysJson(value));
	}

	public void Add(int value)
	{
		Add(new sysJson(value));
	}

	public void Add(long value)
	{
		Add(new sysJson(value));
	}

	public void Add(float value)
	{
		Add(new sysJson(value));
	}

	/// <summary>
	/// The string node comes from sysJsonUtil.CreateString rather than a constructor, because new
	/// sysJson(string) decodes its argument as JSON text.
	/// </summary>
	public void Add(string value)
	{
		Add(sysJsonUtil.CreateString(value));
	}

	public void Add(Vector2 value)
	{
		Add(new sysJson(value));
	}

	public void Add(Vector3 value)
	{
		Add(new sysJson(value));
	}

	public void Add(Vector4 value)
	{
		Add(new sysJson(value));
	}

	public void Add(Color value)
	{
		Add(new sysJson(value));
	}

	/// <summary>
	/// A null obj is ignored. A NULL node becomes an array on its first Add; an object or scalar
	/// logs an error saying the node is not an array, and the value is dropped.
	/// </summary>
	public void Add(sysJson obj)
	{
		if (obj != null)
		{
			if (type == Type.NULL)
			{
				type = Type.ARRAY;
				dict = new Dictionary<string, sysJson>();
			}
			if (type == Type.ARRAY)
			{
				// The next key is the current count, so keys run "0".."n-1" only while every
				// element arrives this way; Merge and the decoders number the same way.
				dict.Add(dict.Count.ToString(), obj);
			}
			else
			{
				Debug.LogError("配列ではない sysJson へ値を追加しようとしています");
			}
		}
	}

	/// <summary>
	/// Adds a NULL node, which GetField and HasField then report as absent.
	/// </summary>
	public void AddField(string key)
	{
		AddField(key, new sysJson());
	}

	public void AddField(string key, bool value)
	{
		AddField(key, new sysJson(value));
	}

	public void AddField(string key, int value)
	{
		AddField(key, new sysJson(value));
	}

	public void AddField(string key, long value)
	{
		AddField(key, new sysJson(value));
	}

	public void AddField(string key, float value)
	{
		AddField(key, new sysJson(value));
	}

	public void AddField(string key, string value)
	{
		AddField(key, sysJsonUtil.CreateString(value));
	}

	public void AddField(string key, Vector2 value)
	{
		AddField(key, new sysJson(value));
	}

	public void AddField(string key, Vector3 value)
	{
		AddField(key, new sysJson(value));
	}

	public void AddField(string key, Vector4 value)
	{
		AddField(key, new sysJson(value));
	}

	public void AddField(string key, Color value)
	{
		AddField(key, new sysJson(value));
	}

	public void AddFieldArray(string key)
	{
		AddField(key, new sysJson(Type.ARRAY));
	}

	/// <summary>
	/// A NULL node becomes an object on its first field. A duplicate or null key makes
	/// Dictionary.Add throw; the exception is logged as a warning and the existing value stays. A
	/// non-object logs an error saying it is not an object.
	/// </summary>
	public void AddField(string key, sysJson obj)
	{
		if (obj != null)
		{
			if (type == Type.NULL)
			{
				type = Type.OBJECT;
				dict = new Dictionary<string, sysJson>();
			}
			if (type == Type.OBJECT)
			{
				try
				{
					dict.Add(key, obj);
				}
				catch (System.Exception e)
				{
					Debug.LogWarning(e);
				}
			}
			else
			{
				Debug.LogError("オブジェクトではない sysJson へフィールドを追加しようとしています");
			}
		}
	}

	/// <summary>
	/// An existing non-null field is updated in place through its typed setter, which drops the
	/// value if the field has another type. Otherwise any NULL placeholder is removed first so
	/// AddField does not hit a duplicate key: {"a":null} with SetField("a", true) ends as
	/// {"a":true}.
	/// </summary>
	public void SetField(string key, bool value)
	{
		sysJson field = GetField(key);
		if (field != null)
		{
			field.b = value;
		}
		else
		{
			RemoveField(key);
			AddField(key, value);
		}
	}

	public void SetField(string key, int value)
	{
		sysJson field = GetField(key);
		if (field != null)
		{
			field.i = value;
		}
		else
		{
			RemoveField(key);
			AddField(key, value);
		}
	}

	public void SetField(string key, long value)
	{
		sysJson field = GetField(key);
		if (field != null)
		{
			field.l = value;
		}
		else
		{
			RemoveField(key);
			AddField(key, value);
		}
	}

	public void SetField(string key, float value)
	{
		sysJson field = GetField(key);
		if (field != null)
		{
			field.f = value;
		}
		else
		{
			RemoveField(key);
			AddField(key, value);
		}
	}

	public void SetField(string key, string value)
	{
		sysJson field = GetField(key);
		if (field != null)
		{
			field.str = value;
		}
		else
		{
			RemoveField(key);
			AddField(key, value);
		}
	}

	public void SetField(string key, Vector2 value)
	{
		sysJson field = GetField(key);
		if (field != null)
		{
			field.vct2 = value;
		}
		else
		{
			RemoveField(key);
			AddField(key, value);
		}
	}

	public void SetField(string key, Vector3 value)
	{
		sysJson field = GetField(key);
		if (field != null)
		{
			field.vct3 = value;
		}
		else
		{
			RemoveField(key);
			AddField(key, value);
		}
	}

	public void SetField(string key, Vector4 value)
	{
		sysJson field = GetField(key);
		if (field != null)
		{
			field.vct4 = value;
		}
		else
		{
			RemoveField(key);
			AddField(key, value);
		}
	}

	public void SetField(string key, Color value)
	{
		sysJson field = GetField(key);
		if (field != null)
		{
			field.color = value;
		}
		else
		{
			RemoveField(key);
			AddField(key, value);
		}
	}

	/// <summary>
	/// The node is replaced by reference and null is allowed. On an array a new key goes through
	/// AddField, which only logs an error there; a NULL node is left unchanged.
	/// </summary>
	public void SetField(string key, sysJson obj)
	{
		if (isObject || isArray)
		{
			if (dict.ContainsKey(key))
			{
				dict[key] = obj;
			}
			else
			{
				AddField(key, obj);
			}
		}
	}

	/// <summary>
	/// Works on arrays by their text keys. A child of type NULL comes back as null, so callers
	/// cannot tell a stored null from a missing key.
	/// </summary>
	public sysJson GetField(string key)
	{
		if (isObject || isArray)
		{
			sysJson j = null;
			if (dict.TryGetValue(key, out j) && !j.isNull)
			{
				return j;
			}
		}
		return null;
	}

	public void GetField(string name, ref bool value)
	{
		value = GetFieldBool(name);
	}

	public bool GetFieldBool(string key)
	{
		return GetFieldBool(key, false);
	}

	/// <summary>
	/// A field of another type is not rejected: a STRING field returns its b_value, false, rather
	/// than defaultValue.
	/// </summary>
	public bool GetFieldBool(string key, bool defaultValue)
	{
		sysJson field = GetField(key);
		if (field != null && !field.isNull)
		{
			return field.b;
		}
		return defaultValue;
	}

	public void GetField(string name, ref int value)
	{
		value = GetFieldInt(name);
	}

	public int GetFieldInt(string key)
	{
		return GetFieldInt(key, 0);
	}

	public int GetFieldInt(string key, int defaultValue)
	{
		sysJson field = GetField(key);
		if (field != null && !field.isNull)
		{
			return field.i;
		}
		return defaultValue;
	}

	/// <summary>
	/// A missing field gives min, not a separate default; a value of 15 with min 0 and max 10 gives
	/// 10.
	/// </summary>
	public int GetFieldInt(string key, int min, int max)
	{
		sysJson field = GetField(key);
		if (field != null && !field.isNull)
		{
			return Mathf.Clamp(field.i, min, max);
		}
		return min;
	}

	public void GetField(string name, ref long value)
	{
		value = GetFieldLong(name);
	}

	public long GetFieldLong(string key)
	{
		return GetFieldLong(key, 0);
	}

	public long GetFieldLong(string key, long defaultValue)
	{
		sysJson field = GetField(key);
		if (field != null && !field.isNull)
		{
			return field.l;
		}
		return defaultValue;
	}

	public void GetField(string name, ref float value)
	{
		value = GetFieldFloat(name);
	}

	public float GetFieldFloat(string key)
	{
		return GetFieldFloat(key, 0);
	}

	public float GetFieldFloat(string key, float defaultValue)
	{
		sysJson field = GetField(key);
		if (field != null && !field.isNull)
		{
			return field.f;
		}
		return defaultValue;
	}

	public void GetField(string name, ref string value)
	{
		value = GetFieldString(name);
	}

	public string GetFieldString(string key)
	{
		return GetFieldString(key, string.Empty);
	}

	/// <summary>
	/// Any non-null field returns its s_value, so a large integer field such as 12345678901 returns
	/// "12345678901", and a small number returns null.
	/// </summary>
	public string GetFieldString(string key, string defaultValue)
	{
		sysJson field = GetField(key);
		if (field != null && !field.isNull)
		{
			return field.str;
		}
		return defaultValue;
	}

	public void GetField(string name, ref Vector2 value)
	{
		value = GetFieldVector2(name);
	}

	public Vector2 GetFieldVector2(string key)
	{
		return GetFieldVector2(key, Vector2.zero);
	}

	public Vector2 GetFieldVector2(string key, Vector2 defaultValue)
	{
		sysJson field = GetField(key);
		if (field != null && !field.isNull)
		{
			return field.vct2;
		}
		return defaultValue;
	}

	public void GetField(string name, ref Vector3 value)
	{
		value = GetFieldVector3(name);
	}

	public Vector3 GetFieldVector3(string key)
	{
		return GetFieldVector3(key, Vector3.zero);
	}

	public Vector3 GetFieldVector3(string key, Vector3 defaultValue)
	{
		sysJson field = GetField(key);
		if (field != null && !field.isNull)
		{
			return field.vct3;
		}
		return defaultValue;
	}

	public void GetField(string name, ref Vector4 value)
	{
		value = GetFieldVector4(name);
	}

	public Vector4 GetFieldVector4(string key)
	{
		// Vector3.zero converts implicitly to the all-zero Vector4.
		return GetFieldVector4(key, Vector3.zero);
	}

	public Vector4 GetFieldVector4(string key, Vector4 defaultValue)
	{
		sysJson field = GetField(key);
		if (field != null && !field.isNull)
		{
			return field.vct4;
		}
		return defaultValue;
	}

	public void GetField(string name, ref Color value)
	{
		value = GetFieldColor(name);
	}

	public Color GetFieldColor(string key)
	{
		return GetFieldColor(key, Color.white);
	}

	public Color GetFieldColor(string key, Color defaultValue)
	{
		sysJson field = GetField(key);
		if (field != null && !field.isNull)
		{
			return field.color;
		}
		return defaultValue;
	}

	/// <summary>
	/// Checks only objects, while GetField also searches arrays; a NULL child counts as absent.
	/// </summary>
	public bool HasField(string key)
	{
		if (isObject)
		{
			sysJson j = null;
			if (dict.TryGetValue(key, out j) && !j.isNull)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Children are shared by reference, not copied, and their parent is not changed. For objects,
	/// keys already present keep their value and a warning names the clash; for arrays, elements
	/// are appended under new keys, so [a,b] merged with [c] stores c under "2". Other pairs of
	/// types only log a warning.
	/// </summary>
	public void Merge(sysJson obj)
	{
		if (isObject && obj.isObject)
		{
			Dictionary<string, sysJson>.Enumerator it = obj.dict.GetEnumerator();
			while (it.MoveNext())
			{
				if (!dict.ContainsKey(it.Current.Key))
				{
					dict.Add(it.Current.Key, it.Current.Value);
				}
				else
				{
					Debug.LogWarning("既に同名のキーを含んでいます > " + it.Current.Key);
				}
			}
		}
		else if (isArray && obj.isArray)
		{
			Dictionary<string, sysJson>.Enumerator it = obj.dict.GetEnumerator();
			while (it.MoveNext())
			{
				dict.Add(dict.Count.ToString(), it.Current.Value);
			}
		}
		else
		{
			Debug.LogWarning("同一タイプ&コンテナの sysJson でなければマージできません");
		}
	}

	public void CalcCRC()
	{
		// The compact print, read as UTF-8, is reduced to one byte by sysHelper.CheckSum; any edit
		// after this call changes what CheckCRC recomputes.
		_crc = sysHelper.CheckSum(Print(false), Encoding.UTF8);
	}

	public bool CheckCRC()
	{
		byte check = sysHelper.CheckSum(Print(false), Encoding.UTF8);
		// The XOR is zero exactly when the recomputed byte equals the stored one.
		return ((check ^ _crc) == 0) ? true : false;
	}
	
	/// <summary>
	/// Every Print overload starts Encode at depth 0, so the root is printed at depth 1.
	/// </summary>
	public string Print(bool autoIndent)
	{
		return Encode(0, MAX_DEPTH, autoIndent);
	}
	public string Print()
	{
		return Encode(0, MAX_DEPTH, false);
	}
	public string Encode() { return Print(); }
	public string Print(int maxDepth, bool autoIndent)
	{
		return Encode(0, maxDepth, autoIndent);
	}
	public string Print(int maxDepth)
	{
		return Encode(0, maxDepth, false);
	}

	public sysJson()
	{
		type = Type.NULL;
	}

	public sysJson(Type _type)
	{
		type = _type;
		if (type == Type.OBJECT || type == Type.ARRAY)
		{
			dict = new Dictionary<string, sysJson>();
		}
	}

	/// <summary>
	/// The type is set before the value because the b setter only writes on a BOOL node; the int
	/// and float constructors rely on the same order.
	/// </summary>
	public sysJson(bool value)
	{
		type = Type.BOOL;
		b = value;
	}

	/// <summary>
	/// Going through i also stores the digits when the value's magnitude exceeds MAX_FOAT.
	/// </summary>
	public sysJson(int value)
	{
		type = Type.FLOAT;
		i = value;
	}

	public sysJson(long value)
	{
		type = Type.FLOAT;
		f_value = value;
		s_value = value.ToString();
	}

	public sysJson(float value)
	{
		type = Type.FLOAT;
		f = value;
	}

	/// <summary>
	/// The dictionary starts empty, so the vct2 setter's write throws KeyNotFoundException and its
	/// catch builds the two elements; the other vector and colour constructors work the same way.
	/// </summary>
	public sysJson(Vector2 value)
	{
		type = Type.ARRAY;
		dict = new Dictionary<string, sysJson>();
		vct2 = value;
	}

	public sysJson(Vector3 value)
	{
		type = Type.ARRAY;
		dict = new Dictionary<string, sysJson>();
		vct3 = value;
	}

	public sysJson(Vector4 value)
	{
		type = Type.ARRAY;
		dict = new Dictionary<string, sysJson>();
		vct4 = value;
	}

	public sysJson(Color value)
	{
		type = Type.ARRAY;
		dict = new Dictionary<string, sysJson>();
		color = value;
	}

	/// <summary>
	/// Decode is given offset -1 because it pre-increments before reading, so scanning starts at
	/// index 0. Any exception is logged and the node's type set to NULL.
	/// </summary>
	public sysJson(string text)
	{
		try
		{
			Decode(-1, text);
		}
		catch (System.Exception e)
		{
			Debug.LogWarning(e.ToString());
			type = Type.NULL;
		}
	}

	/// <summary>
	/// Tries null (any case), bool, long, the infinity and NaN markers and then float, in that
	/// order; long comes before float so integers keep their exact digits. A token that fits none
	/// of them leaves the node NULL and logs a warning saying it could not be parsed.
	/// </summary>
	private void Parse(string text)
	{
		text = text.Trim(TRIMSPACE);

		if (string.Compare(text, "null", true) == 0)
		{
			type = Type.NULL;
			return;
		}

		bool tryBool;
		if (bool.TryParse(text, out tryBool))
		{
			type = Type.BOOL;
			b_value = tryBool;
			return;
		}

		long tryLong;
		if (long.TryParse(text, out tryLong))
		{
			type = Type.FLOAT;
			f_value = tryLong;
			// Above 9999999 in magnitude a float can no longer hold every integer, so the original
			// digits are kept. 12345678901 stored as a float becomes 12345678848, while s_value keeps
			// 12345678901. Integers of smaller magnitude leave s_value null and are not isLong.
			if (tryLong > MAX_FOAT || tryLong < -MAX_FOAT)
			{
				s_value = text;
			}
			return;
		}

		if (text == INFINITY)
		{
			type = Type.FLOAT;
			f_value = float.PositiveInfinity;
			return;
		}

		if (text == NEGINFINITY)
		{
			type = Type.FLOAT;
			f_value = float.NegativeInfinity;
			return;
		}

		if (str == NaN)
		{
			type = Type.FLOAT;
			f_value = float.NaN;
			return;
		}

		float tryFloat;
		// Invariant culture makes "1.5" parse the same way on any system locale.
		if (float.TryParse(text, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out tryFloat))
		{
			type = Type.FLOAT;
			f_value = tryFloat;
			return;
		}

		type = Type.NULL;
		Debug.LogWarning("パースできませんでした > " + text);
	}

	/// <summary>
	/// Only the backslash and '"' are escaped, so any other string prints as it is. The decoders
	/// skip the character after a backslash inside quotes and read it back through Unescape.
	/// </summary>
	private static string Escape(string text)
	{
		return (text != null) ? text.Replace("\\", "\\\\").Replace("\"", "\\\"") : text;
	}

	private static string Unescape(string text)
	{
		return text.Replace("\\\"", "\"").Replace("\\\\", "\\");
	}

	/// <summary>
	/// depth is incremented on entry, so a child beyond maxDepth prints as empty text:
	/// {"a":{"b":1}} with maxDepth 1 prints {"a":}.
	/// </summary>
	public string Encode(int depth, int maxDepth, bool autoIndent)
	{
		if (++depth > maxDepth)
		{
			return string.Empty;
		}

		string value = string.Empty;
		switch (type)
		{
			case Type.OBJECT:
				{
					value = "{";
					if (dict.Count > 0)
					{
						if (autoIndent)
						{
							value += "\n";
						}

						foreach (KeyValuePair<string, sysJson> item in dict)
						{
							if (item.Value != null)
							{
								if (autoIndent)
								{
									for (int i = 0; i < depth; i++)
									{
										value += "\t";
									}
								}

								// Each entry is followed by a comma, and by a newline when
								// indenting; null values are skipped entirely.
								value += "\"" + Escape(item.Key) + "\":" + (item.Value.Encode(depth, maxDepth, autoIndent)) + ",";

								if (autoIndent)
								{
									value += "\n";
								}
							}
						}
						// Trims what the last entry added: the newline, when indenting, and then
						// the trailing comma.
						if (autoIndent)
						{
							value = value.Substring(0, value.Length - 1);
						}
						value = value.Substring(0, value.Length - 1);
						if (autoIndent && dict.Count > 0)
						{
							value += "\n";
							// The closing brace sits one tab level shallower than the entries, at
							// depth - 1.
							for (int i = 0; i < depth - 1; i++)
							{
								value += "\t";
							}
						}
					}
					value += "}";
				}
				break;
			case Type.ARRAY:
				{
					value = "[";
					if (dict.Count > 0)
					{
						// Only an array whose first element is a container breaks lines, so scalar
						// arrays such as vectors stay on one line, for example [1,2,3].
						bool autoNewLine = dict.Values.First().isContainer;
						if (autoNewLine && autoIndent)
						{
							value += "\n";
						}

						foreach (KeyValuePair<string, sysJson> item in dict)
						{
							if (item.Value != null)
							{
								if (autoNewLine && autoIndent)
								{
									for (int i = 0; i < depth; i++)
									{
										value += "\t";
									}
								}

								value += (item.Value.Encode(depth, maxDepth, autoIndent)) + ",";

								if (autoNewLine && autoIndent)
								{
									value += "\n";
								}
							}
						}

						if (autoNewLine && autoIndent)
						{
							value = value.Substring(0, value.Length - 1);
						}
						value = value.Substring(0, value.Length - 1);
						if (autoIndent && dict.Count > 0 && autoNewLine)
						{
							value += "\n";
							for (int i = 0; i < depth - 1; i++)
							{
								value += "\t";
							}
						}
					}
					value += "]";
				}
				break;
			case Type.BOOL:
				{
					if (b_value)
					{
						value = "true";
					}
					else
					{
						value = "false";
					}
				}
				break;
			case Type.STRING:
				{
					value = "\"" + Escape(s_value) + "\"";
				}
				break;
			case Type.FLOAT:
				{
					// A large integer prints from its stored digits, so 12345678901 is not written
					// as the rounded float.
					if (isLong)
					{
						value = l.ToString();
					}
					else if (float.IsPositiveInfinity(f_value))
					{
						value = INFINITY;
					}
					else if (float.IsNegativeInfinity(f_value))
					{
						value = NEGINFINITY;
					}
					else if (float.IsNaN(f_value))
					{
						value = NaN;
					}
					else
					{
						// Invariant culture keeps '.' as the decimal point whatever the system
						// locale.
						value = f_value.ToString(System.Globalization.CultureInfo.InvariantCulture);
					}
				}
				break;
			case Type.NULL:
				{
					value = "null";
				}
				break;
		}
		depth--;
		return value;
	}

	/// <summary>
	/// Decodes into this node like the string constructor does, but as an iterator, so nothing
	/// happens until the caller iterates it; each pass calls task.Update and yields a frame while
	/// the task is still busy.
	/// </summary>
	public IEnumerator DecodeAsync(string text)
	{
		sysTask task = new sysTask();
		task.Initialize();
		task.Add(DecodeCoroutine(task, -1, text, null));
		while (task.isBusy)
		{
			task.Update();
			if (task.isBusy)
			{
				yield return null;
			}
		}
		task.Reset();
	}

	/// <summary>
	/// The same scan as Decode, but the end offset goes back through the ret callback instead of a
	/// return value. Nested values run in their own sysTask, driven in the same way as DecodeAsync
	/// drives its task.
	/// </summary>
	public IEnumerator DecodeCoroutine(sysTask task, int offset, string text, System.Action<int> ret)
	{
		if (text != null)
		{
			var openQuote = false;
			string propName = null;
			int token_st = -1;
			int token_ed = -1;
			var hasName = false;

			text = text.Trim(TRIMSPACE);
			for (; ++offset < text.Length; )
			{
				// Yields whenever the scan position is a multiple of 4096, so a long document is
				// spread over several frames.
				if (offset % 4096 == 0)
				{
					yield return null;
				}

				char c = text[offset];

				if (c == ' ' || c == '\r' || c == '\n' || c == '\t')
				{
					continue;
				}

				if (token_st == -1)
				{
					token_st = offset;
				}

				if (!hasName)
				{
					if (c == '"')
					{
						if (openQuote)
						{
							propName = Unescape(text.Substring(token_st + 1, offset - token_st - 1));
							openQuote = false;
							continue;
						}
						else
						{
							openQuote = true;
						}
					}
					if (openQuote)
					{
						// A backslash takes the next character with it, so an escaped quote does not
						// end the string.
						if (c == '\\')
						{
							offset++;
						}
						token_ed = offset;
						continue;
					}
				}
				else
				{
					if (c == '"')
					{
						if (openQuote)
						{
							openQuote = false;
							continue;
						}
						else
						{
							openQuote = true;
						}
					}
					if (openQuote)
					{
						// A backslash takes the next character with it, so an escaped quote does not
						// end the string.
						if (c == '\\')
						{
							offset++;
						}
						token_ed = offset;
						continue;
					}
				}

				if (c == '{')
				{
					hasName = false;
					sysJson child = null;
					if (type != Type.NULL)
					{
						child = new sysJson(Type.OBJECT);
						child.parent = this;
						try
						{
							if (type == Type.OBJECT)
							{
								dict.Add(propName, child);
							}
							else if (type == Type.ARRAY)
							{
								dict.Add(dict.Count.ToString(), child);
							}
						}
						catch
						{
							Debug.LogWarning("同名のキーフィールドが存在します > " + propName);
						}
					}
					else
					{
						type = Type.OBJECT;
						dict = new Dictionary<string, sysJson>();
						child = this;
					}

					for (; ++offset < text.Length;)
					{
						c = text[offset];
						if (c == ' ' || c == '\r' || c == '\n' || c == '\t')
						{
							continue;
						}

						sysTask nextTask = new sysTask();
						nextTask.Initialize();
						// The callback writes the child's end offset into this loop's own offset,
						// just as Decode assigns its return value.
						nextTask.Add(child.DecodeCoroutine(nextTask, offset - 1, text,
						(n) =>
						{
							offset = n;
						}));
						while (nextTask.isBusy)
						{
							nextTask.Update();
							if (nextTask.isBusy)
							{
								yield return null;
							}
						}
						if (offset >= text.Length || text[offset] == '}')
						{
							offset += 1;
							break;
						}
					}

					if (ret != null)
					{
						ret(offset);
					}
					yield break;
				}
				else if (c == '[')
				{
					hasName = false;
					sysJson child = null;
					if (type != Type.NULL)
					{
						child = new sysJson(Type.ARRAY);
						child.parent = this;
						try
						{
							if (type == Type.OBJECT)
							{
								dict.Add(propName, child);
							}
							else if (type == Type.ARRAY)
							{
								dict.Add(dict.Count.ToString(), child);
							}
						}
						catch
						{
							Debug.LogWarning("同名のキーフィールドが存在します > " + propName);
						}
					}
					else
					{
						type = Type.ARRAY;
						dict = new Dictionary<string, sysJson>();
						child = this;
					}

					for (; ++offset < text.Length;)
					{
						c = text[offset];
						if (c == ' ' || c == '\r' || c == '\n' || c == '\t')
						{
							continue;
						}

						sysTask nextTask = new sysTask();
						nextTask.Initialize();
						nextTask.Add(child.DecodeCoroutine(nextTask, offset - 1, text,
						(n) =>
						{
							offset = n;
						}));
						while (nextTask.isBusy)
						{
							nextTask.Update();
							if (nextTask.isBusy)
							{
								yield return null;
							}
						}
						if (offset >= text.Length || text[offset] == ']')
						{
							offset += 1;
							break;
						}
					}

					if (ret != null)
					{
						ret(offset);
					}
					yield break;
				}
				else if (c == ':')
				{
					token_st = -1;
					token_ed = -1;
					hasName = true;
				}
				else if (c == ',' || c == '}' || c == ']')
				{
					if (token_st == offset)
					{
						if (ret != null)
						{
							ret(offset);
						}
						yield break;
					}

					sysJson child = new sysJson();
					if (!hasName)
					{
						if (propName != null) // prop name = string
						{
							child.type = Type.STRING;
							child.s_value = propName;
						}
						else if (text[token_st] != '\"') // parse: num / bool / null
						{
							if (token_ed == -1)
							{
								token_ed = offset - 1;
							}
							string inner = text.Substring(token_st, token_ed - token_st + 1);
							child.Parse(inner);
						}
						else // Elm = string
						{
							child.type = Type.STRING;
							child.s_value = Unescape(text.Substring(token_st + 1, token_ed - token_st));
						}
					}
					else
					{
						if (text[token_st] != '\"') // parse: num / bool / null
						{
							if (token_ed == -1)
							{
								token_ed = offset - 1;
							}
							string inner = text.Substring(token_st, token_ed - token_st + 1);
							child.Parse(inner);
						}
						else // Elm = string
						{
							child.type = Type.STRING;
							child.s_value = Unescape(text.Substring(token_st + 1, token_ed - token_st));
						}
					}

					if (type == Type.OBJECT)
					{
						dict.Add(propName, child);
					}
					else if (type == Type.ARRAY)
					{
						dict.Add(dict.Count.ToString(), child);
					}

					if (ret != null)
					{
						ret(offset);
					}
					yield break;
				}
				else
				{
					token_ed = offset;
				}
			}
		}

		if (ret != null)
		{
			ret(offset);
		}
	}

	/// <summary>
	/// Parses one value into this node starting at offset + 1 and returns where it stopped. When
	/// the node is a container each call adds one entry, or one "key":value pair. Tracing
	/// {"a":1,"b":[2]}: '{' turns the NULL root into the object; the member "a" returns at the
	/// comma at 6; "b" sees '[' at 12, its element returns at ']' at 14, and the array returns 15;
	/// that is '}', so the root returns 16.
	/// </summary>
	public int Decode(int offset, string text)
	{
		if (text != null)
		{
			// State for one entry: openQuote tracks strings, propName is the last quoted string
			// seen before a colon, token_st and token_ed span the current token, and hasName is
			// set once a colon has been seen.
			var openQuote = false;
			string propName = null;
			int token_st = -1;
			int token_ed = -1;
			var hasName = false;

			text = text.Trim(TRIMSPACE);
			for (; ++offset < text.Length; )
			{
				char c = text[offset];

				if (c == ' ' || c == '\r' || c == '\n' || c == '\t')
				{
					continue;
				}

				// Marks the first non-whitespace character of the token.
				if (token_st == -1)
				{
					token_st = offset;
				}

				if (!hasName)
				{
					if (c == '"')
					{
						if (openQuote)
						{
							// The name is the text between the quotes: in "name": the quotes sit
							// at 0 and 5, so Substring(1, 4) gives name.
							propName = Unescape(text.Substring(token_st + 1, offset - token_st - 1));
							openQuote = false;
							continue;
						}
						else
						{
							openQuote = true;
						}
					}
					if (openQuote)
					{
						// A backslash takes the next character with it, so an escaped quote does not
						// end the string.
						if (c == '\\')
						{
							offset++;
						}
						token_ed = offset;
						continue;
					}
				}
				else
				{
					// After the colon quotes are only tracked; a string value is cut out later
					// from token_st and token_ed.
					if (c == '"')
					{
						if (openQuote)
						{
							openQuote = false;
							continue;
						}
						else
						{
							openQuote = true;
						}
					}
					if (openQuote)
					{
						// A backslash takes the next character with it, so an escaped quote does not
						// end the string.
						if (c == '\\')
						{
							offset++;
						}
						token_ed = offset;
						continue;
					}
				}

				if (c == '{')
				{
					hasName = false;
					sysJson child = null;
					// A NULL node, such as the root on its first call, becomes the container
					// itself; otherwise a new child is attached under propName or the next index.
					// On a duplicate key the warning says a field of that name exists, and the
					// child is still parsed but never attached.
					if (type != Type.NULL)
					{
						child = new sysJson(Type.OBJECT);
						child.parent = this;
						try
						{
							if (type == Type.OBJECT)
							{
								dict.Add(propName, child);
							}
							else if (type == Type.ARRAY)
							{
								dict.Add(dict.Count.ToString(), child);
							}
						}
						catch
						{
							Debug.LogWarning("同名のキーフィールドが存在します > " + propName);
						}
					}
					else
					{
						type = Type.OBJECT;
						dict = new Dictionary<string, sysJson>();
						child = this;
					}

					// Each child.Decode call consumes one entry and returns the offset of its
					// delimiter; offset - 1 is passed because Decode pre-increments. The loop ends
					// at '}' or at the end of the text and returns the index just past it.
					for (; ++offset < text.Length;)
					{
						c = text[offset];
						if (c == ' ' || c == '\r' || c == '\n' || c == '\t')
						{
							continue;
						}
						offset = child.Decode(offset - 1, text);
						if (offset >= text.Length || text[offset] == '}')
						{
							offset += 1;
							break;
						}
					}
					return offset;
				}
				else if (c == '[')
				{
					hasName = false;
					sysJson child = null;
					if (type != Type.NULL)
					{
						child = new sysJson(Type.ARRAY);
						child.parent = this;
						try
						{
							if (type == Type.OBJECT)
							{
								dict.Add(propName, child);
							}
							else if (type == Type.ARRAY)
							{
								dict.Add(dict.Count.ToString(), child);
							}
						}
						catch
						{
							Debug.LogWarning("同名のキーフィールドが存在します > " + propName);
						}
					}
					else
					{
						type = Type.ARRAY;
						dict = new Dictionary<string, sysJson>();
						child = this;
					}

					for (; ++offset < text.Length;)
					{
						c = text[offset];
						if (c == ' ' || c == '\r' || c == '\n' || c == '\t')
						{
							continue;
						}
						offset = child.Decode(offset - 1, text);
						if (offset >= text.Length || text[offset] == ']')
						{
							offset += 1;
							break;
						}
					}
					return offset;
				}
				else if (c == ':')
				{
					token_st = -1;
					token_ed = -1;
					hasName = true;
				}
				else if (c == ',' || c == '}' || c == ']')
				{
					// Nothing stands before the delimiter, as in "{}" or "[]" or right after a
					// nested container closed, so no entry is added; "[]" returns 1 here and the
					// '[' branch returns 2.
					if (token_st == offset)
					{
						return offset;
					}

					sysJson child = new sysJson();
					if (!hasName)
					{
						// In an array a quoted element closes like a name, so propName already
						// holds the string and becomes the element.
						if (propName != null) // prop name = string
						{
							child.type = Type.STRING;
							child.s_value = propName;
						}
						else if (text[token_st] != '\"') // parse: num / bool / null
						{
							if (token_ed == -1)
							{
								token_ed = offset - 1;
							}
							// Skipped whitespace never moves token_ed, so "12 ," gives the token
							// "12".
							string inner = text.Substring(token_st, token_ed - token_st + 1);
							child.Parse(inner);
						}
						else // Elm = string
						{
							child.type = Type.STRING;
							// token_ed is the last character before the closing quote, so "ab" at
							// 5..8 gives Substring(6, 2), and "" at 5..6 gives an empty string
							// because the opening quote itself set token_ed to 5.
							child.s_value = Unescape(text.Substring(token_st + 1, token_ed - token_st));
						}
					}
					else
					{
						if (text[token_st] != '\"') // parse: num / bool / null
						{
							if (token_ed == -1)
							{
								token_ed = offset - 1;
							}
							string inner = text.Substring(token_st, token_ed - token_st + 1);
							child.Parse(inner);
						}
						else // Elm = string
						{
							child.type = Type.STRING;
							child.s_value = Unescape(text.Substring(token_st + 1, token_ed - token_st));
						}
					}

					if (type == Type.OBJECT)
					{
						// A duplicate scalar key makes this Add throw ArgumentException; the
						// string constructor catches it, logs it and sets the type to NULL.
						dict.Add(propName, child);
					}
					else if (type == Type.ARRAY)
					{
						dict.Add(dict.Count.ToString(), child);
					}
					return offset;
				}
				else
				{
					token_ed = offset;
				}
			}
		}
		return offset;
	}

	/// <summary>
	/// Unlike GetField, a NULL child is returned, and a missing key or a non-object node throws
	/// sysJsonException with the debugString dump. The callers below therefore return their
	/// defaultValue only when the stored entry is a null reference.
	/// </summary>
	public sysJson GetFieldSafe(string key)
	{
		if (isObject)
		{
			sysJson j = null;
			if (dict.TryGetValue(key, out j))
			{
				return j;
			}
		}
		throw new sysJsonException("don't have \"" + key + "\" field @ \n" + debugString);
	}

	public void GetFieldSafe(string name, ref bool value)
	{
		value = GetFieldBoolSafe(name);
	}

	public bool GetFieldBoolSafe(string key)
	{
		return GetFieldBoolSafe(key, false);
	}

	public bool GetFieldBoolSafe(string key, bool defaultValue)
	{
		sysJson field = GetFieldSafe(key);
		if (field != null)
		{
			return field.b;
		}
		return defaultValue;
	}

	public void GetFieldSafe(string name, ref int value)
	{
		value = GetFieldIntSafe(name);
	}

	public int GetFieldIntSafe(string key)
	{
		return GetFieldIntSafe(key, 0);
	}

	public int GetFieldIntSafe(string key, int defaultValue)
	{
		sysJson field = GetFieldSafe(key);
		if (field != null)
		{
			return field.i;
		}
		return defaultValue;
	}

	public void GetFieldSafe(string name, ref long value)
	{
		value = GetFieldLongSafe(name);
	}

	public long GetFieldLongSafe(string key)
	{
		return GetFieldLongSafe(key, 0);
	}

	public long GetFieldLongSafe(string key, long defaultValue)
	{
		sysJson field = GetFieldSafe(key);
		if (field != null)
		{
			return field.l;
		}
		return defaultValue;
	}

	public void GetFieldSafe(string name, ref float value)
	{
		value = GetFieldFloatSafe(name);
	}

	public float GetFieldFloatSafe(string key)
	{
		return GetFieldFloatSafe(key, 0);
	}

	public float GetFieldFloatSafe(string key, float defaultValue)
	{
		sysJson field = GetFieldSafe(key);
		if (field != null)
		{
			return field.f;
		}
		return defaultValue;
	}

	public void GetFieldSafe(string name, ref string value)
	{
		value = GetFieldStringSafe(name);
	}

	public string GetFieldStringSafe(string key)
	{
		return GetFieldStringSafe(key, string.Empty);
	}

	public string GetFieldStringSafe(string key, string defaultValue)
	{
		sysJson field = GetFieldSafe(key);
		if (field != null)
		{
			return field.str;
		}
		return defaultValue;
	}

	public void GetFieldSafe(string name, ref Vector2 value)
	{
		value = GetFieldVector2Safe(name);
	}

	public Vector2 GetFieldVector2Safe(string key)
	{
		return GetFieldVector2Safe(key, Vector2.zero);
	}

	public Vector2 GetFieldVector2Safe(string key, Vector2 defaultValue)
	{
		sysJson field = GetFieldSafe(key);
		if (field != null)
		{
			return field.vct2;
		}
		return defaultValue;
	}

	public void GetFieldSafe(string name, ref Vector3 value)
	{
		value = GetFieldVector3Safe(name);
	}

	public Vector3 GetFieldVector3Safe(string key)
	{
		return GetFieldVector3Safe(key, Vector3.zero);
	}

	public Vector3 GetFieldVector3Safe(string key, Vector3 defaultValue)
	{
		sysJson field = GetFieldSafe(key);
		if (field != null)
		{
			return field.vct3;
		}
		return defaultValue;
	}

	public void GetFieldSafe(string name, ref Vector4 value)
	{
		value = GetFieldVector4Safe(name);
	}

	public Vector4 GetFieldVector4Safe(string key)
	{
		return GetFieldVector4Safe(key, Vector3.zero);
	}

	public Vector4 GetFieldVector4Safe(string key, Vector4 defaultValue)
	{
		sysJson field = GetFieldSafe(key);
		if (field != null)
		{
			return field.vct4;
		}
		return defaultValue;
	}

	public void GetFieldSafe(string name, ref Color value)
	{
		value = GetFieldColorSafe(name);
	}

	public Color GetFieldColorSafe(string key)
	{
		return GetFieldColorSafe(key, Color.white);
	}

	public Color GetFieldColorSafe(string key, Color defaultValue)
	{
		sysJson field = GetFieldSafe(key);
		if (field != null)
		{
			return field.color;
		}
		return defaultValue;
	}
}

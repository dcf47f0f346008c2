/*
 * Wraps MiniJSON encoding and decoding and adds extension methods that read typed values out of
 * the untyped lists and dictionaries that Json.Deserialize produces, so call sites need no casts.
 * Numbers are converted between numeric types, and missing or mistyped values fall back to
 * defaults. List readers take an index and dictionary readers take a key. Each comes in a plain
 * form and a Safe form; the Safe form first checks the index or key and can take a caller default.
 * The Vector2, Vector3 and Color readers use the list GetSafeFloat to pull components out of
 * nested number arrays. The nested Serializer is a builder that holds either a dictionary or a
 * list, collects values, nests other Serializers, prints itself as JSON text with optional tab
 * indentation, and can load itself from text.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Text;
using MiniJSON;


/// <summary>
/// non - generic 용 리스트/딕셔너리 유틸
// 캐스팅 코드가 필요없음. 박싱을 최소화 하기 위한 노력.
/// </summary>
public static class MiniJSONUtil
{	
	/// <summary>
	/// Type checks throughout compare GetType() against these with Equals, so only the exact
	/// runtime type matches: a Hashtable or a subclass of Dictionary is not treated as a
	/// dictionary, and a List with another element type is not treated as a list.
	/// </summary>
	public static readonly Type TYPE_LIST = typeof(List<System.Object>);
	public static readonly Type TYPE_DICTIONARY = typeof(Dictionary<string, System.Object>);
	/// <summary>
	/// Refers to the nested Serializer class below, letting the dictionary readers pick out
	/// Serializer instances that AddField stored as field values.
	/// </summary>
	public static readonly Type TYPE_SERIALIZER = typeof(Serializer);
	public static readonly Type TYPE_STRING = typeof(string);
	public static readonly Type TYPE_BOOL = typeof(bool);
	public static readonly Type TYPE_INT = typeof(int);
	public static readonly Type TYPE_LONG = typeof(long);
	public static readonly Type TYPE_FLOAT = typeof(float);
	public static readonly Type TYPE_DOUBLE = typeof(double);
	
	/// <summary>
	/// Delegates straight to MiniJSON; Serializer trees built with the nested class are turned into
	/// text by their own Print method instead.
	/// </summary>
	public static string Encode(object obj)
	{
		return Json.Serialize(obj);
	}
	
	public static object Decode(string text)
	{
		return Json.Deserialize(text);
	}

	/// <summary>
	/// Carries input and output for DecodeThread: the caller fills text, and obj receives the
	/// decoded root (a dictionary, list, scalar or null) once decoding has run.
	/// </summary>
	public class ThreadObject
	{
		public object obj;
		public string text;
	}

	/// <summary>
	/// If a sysThreadManager instance exists, this queues a job named mjson_decode that runs
	/// ThreadWork_Decode on work and returns that job, so work.obj is filled only after the job has
	/// run. Otherwise it decodes at once on the calling thread and returns null, which tells the
	/// caller that obj is already set.
	/// </summary>
	public static sysThreadManager.Job DecodeThread(ThreadObject work)
	{
		if (sysThreadManager.HasInstance()) {
			return sysThreadManager.instance.AddJob("mjson_decode", ThreadWork_Decode, work);
		} else {
			work.obj = Json.Deserialize(work.text);
			return null;
		}
	}
	
	/// <summary>
	/// Job callback for DecodeThread; when job.work is not a ThreadObject, the job is ignored and
	/// nothing is decoded.
	/// </summary>
	private static void ThreadWork_Decode(sysThreadManager.Job job)
	{
		ThreadObject to = job.work as ThreadObject;
		if (to != null) {
			to.obj = Json.Deserialize(to.text);
		}
	}
		
	/// <summary>
	/// Unlike the Safe variants, this has no bounds check, so an index at or past Count throws from
	/// the list indexer. A null element throws NullReferenceException from GetType. Any element
	/// that is not exactly Dictionary&lt;string, object&gt; yields null.
	/// </summary>
	public static IDictionary GetDictionary(this IList list, int index)
	{
		Type t = list[index].GetType();
		if (t.Equals(TYPE_DICTIONARY))
			return (IDictionary)list[index];

		return null;
	}

	/// <summary>
	/// Only the upper bound is checked: an index at or past Count returns defaultValue, as does an
	/// element of another type. A null element still throws from GetType.
	/// </summary>
	public static IDictionary GetSafeDictionary(this IList list, int index, IDictionary defaultValue)
	{
		if (index < list.Count) {				
			Type t = list[index].GetType();
			if (t.Equals(TYPE_DICTIONARY))
				return (IDictionary)list[index];
		}

		return defaultValue;
	}

	/// <summary>
	/// Same as the overload above, with null as the fallback.
	/// </summary>
	public static IDictionary GetSafeDictionary(this IList list, int index)
	{
		if (index < list.Count) {				
			Type t = list[index].GetType();
			if (t.Equals(TYPE_DICTIONARY))
				return (IDictionary)list[index];
		}
		
		return null;
	}
		
	/// <summary>
	/// A non-string element, including a number such as 5L, yields string.Empty rather than its
	/// text form.
	/// </summary>
	public static string GetString(this IList list, int index)
	{
		Type t = list[index].GetType();
		if (t.Equals(TYPE_STRING))
			return (string)list[index];

		return string.Empty;
	}
	
	public static string GetSafeString(this IList list, int index, string defaultValue)
	{
		if (index < list.Count) {				
			Type t = list[index].GetType();
			if (t.Equals(TYPE_STRING))
				return (string)list[index];
		}
		
		return defaultValue;
	}

	public static string GetSafeString(this IList list, int index)
	{
		if (index < list.Count) {				
			Type t = list[index].GetType();
			if (t.Equals(TYPE_STRING))
				return (string)list[index];
		}
		
		return string.Empty;
	}

	/// <summary>
	/// Converts whichever numeric or boolean type is stored. Long and int are cast; double and
	/// float are truncated toward zero (2.9 gives 2, -2.9 gives -2); true and false map to 1 and 0.
	/// Any other type, such as the string "5", gives 0. In an unchecked context a long beyond int
	/// range wraps, so 4294967297L becomes 1.
	/// </summary>
	public static int GetInt(this IList list, int index)
	{
		Type t = list[index].GetType();
		if (t.Equals(TYPE_LONG))
			return (int)((long)list[index]);
		else if (t.Equals(TYPE_BOOL))
			return ((bool)list[index]) ? 1 : 0;
		else if (t.Equals(TYPE_DOUBLE))
			return (int)((double)list[index]);
		else if (t.Equals(TYPE_INT))
			return (int)list[index];
		else if (t.Equals(TYPE_FLOAT))
			return (int)((float)list[index]);
		
		return 0;
	}
	
	/// <summary>
	/// Same conversions as GetInt. defaultValue is used only when the index is past the end or the
	/// element is none of long, bool, double, int or float.
	/// </summary>
	public static int GetSafeInt(this IList list, int index, int defaultValue)
	{
		if (index < list.Count) {				
			Type t = list[index].GetType();
			if (t.Equals(TYPE_LONG))
				return (int)((long)list[index]);
			else if (t.Equals(TYPE_BOOL))
				return ((bool)list[index]) ? 1 : 0;
			else if (t.Equals(TYPE_DOUBLE))
				return (int)((double)list[index]);
			else if (t.Equals(TYPE_INT))
				return (int)list[index];
			else if (t.Equals(TYPE_FLOAT))
				return (int)((float)list[index]);
		}
		
		return defaultValue;
	}

	/// <summary>
	/// Falls back to 0 in the same cases where the overload above uses its default.
	/// </summary>
	public static int GetSafeInt(this IList list, int index)
	{
		if (index < list.Count) {				
			Type t = list[index].GetType();
			if (t.Equals(TYPE_LONG))
				return (int)((long)list[index]);
			else if (t.Equals(TYPE_BOOL))
				return ((bool)list[index]) ? 1 : 0;
			else if (t.Equals(TYPE_DOUBLE))
				return (int)((double)list[index]);
			else if (t.Equals(TYPE_INT))
				return (int)list[index];
			else if (t.Equals(TYPE_FLOAT))
				return (int)((float)list[index]);
		}
		
		return 0;
	}
		
	/// <summary>
	/// Same conversion table as GetInt, but widening to long: long values pass through unchanged
	/// and int values widen without loss, while double and float still truncate toward zero.
	/// </summary>
	public static long GetLong(this IList list, int index)
	{
		Type t = list[index].GetType();
		if (t.Equals(TYPE_LONG))
			return (long)list[index];
		else if (t.Equals(TYPE_BOOL))
			return ((bool)list[index]) ? 1 : 0;
		else if (t.Equals(TYPE_DOUBLE))
			return (long)((double)list[index]);
		else if (t.Equals(TYPE_INT))
			return (int)list[index];
		else if (t.Equals(TYPE_FLOAT))
			return (long)((float)list[index]);
		
		return 0;
	}
	
	public static long GetSafeLong(this IList list, int index, long defaultValue)
	{
		if (index < list.Count) {				
			Type t = list[index].GetType();
			if (t.Equals(TYPE_LONG))
				return (long)list[index];
			else if (t.Equals(TYPE_BOOL))
				return ((bool)list[index]) ? 1 : 0;
			else if (t.Equals(TYPE_DOUBLE))
				return (long)((double)list[index]);
			else if (t.Equals(TYPE_INT))
				return (int)list[index];
			else if (t.Equals(TYPE_FLOAT))
				return (long)((float)list[index]);
		}
		
		return defaultValue;
	}
	
	public static long GetSafeLong(this IList list, int index)
	{
		if (index < list.Count) {				
			Type t = list[index].GetType();
			if (t.Equals(TYPE_LONG))
				return (long)list[index];
			else if (t.Equals(TYPE_BOOL))
				return ((bool)list[index]) ? 1 : 0;
			else if (t.Equals(TYPE_DOUBLE))
				return (long)((double)list[index]);
			else if (t.Equals(TYPE_INT))
				return (int)list[index];
			else if (t.Equals(TYPE_FLOAT))
				return (long)((float)list[index]);
		}
		
		return 0;
	}
	
	/// <summary>
	/// There is no bool branch, so a stored true reads as 0. Doubles narrow to float and can lose
	/// precision; long and int convert implicitly to float.
	/// </summary>
	public static float GetFloat(this IList list, int index)
	{
		Type t = list[index].GetType();
		if (t.Equals(TYPE_DOUBLE))
			return (float)((double)list[index]);
		else if (t.Equals(TYPE_LONG))
			return (long)list[index];
		else if (t.Equals(TYPE_INT))
			return (int)list[index];
		else if (t.Equals(TYPE_FLOAT))
			return (float)list[index];
			
		return 0;		
	}
	
	public static float GetSafeFloat(this IList list, int index, float defaultValue)
	{
		if (index < list.Count) {				
			Type t = list[index].GetType();
			if (t.Equals(TYPE_DOUBLE))
				return (float)((double)list[index]);
			else if (t.Equals(TYPE_LONG))
				return (long)list[index];
			else if (t.Equals(TYPE_INT))
				return (int)list[index];
			else if (t.Equals(TYPE_FLOAT))
				return (float)list[index];
		}
		
		return defaultValue;		
	}

	/// <summary>
	/// Every Vector2, Vector3 and Color reader in this class calls this for each component, so a
	/// component that is missing or not numeric becomes 0.
	/// </summary>
	public static float GetSafeFloat(this IList list, int index)
	{
		if (index < list.Count) {				
			Type t = list[index].GetType();
			if (t.Equals(TYPE_DOUBLE))
				return (float)((double)list[index]);
			else if (t.Equals(TYPE_LONG))
				return (long)list[index];
			else if (t.Equals(TYPE_INT))
				return (int)list[index];
			else if (t.Equals(TYPE_FLOAT))
				return (float)list[index];
		}
		
		return 0f;		
	}
	
	/// <summary>
	/// Reads a nested list of numbers such as [1.5, 2] as (1.5, 2). A three-element list also
	/// works, with its third value ignored. Any other length, or an element that is not exactly a
	/// List&lt;object&gt;, yields Vector2.zero. As with the other plain list readers, there is no
	/// bounds check.
	/// </summary>
	public static Vector2 GetVector2(this IList list, int index)
	{
		Type t = list[index].GetType();
		if (t.Equals(TYPE_LIST)) {
			Vector2 value = Vector2.zero;
			IList tempList = (IList)list[index];
			if (tempList.Count == 3) {
				value.x = tempList.GetSafeFloat(0);
				value.y = tempList.GetSafeFloat(1);
			}
			else if (tempList.Count == 2) {
				value.x = tempList.GetSafeFloat(0);
				value.y = tempList.GetSafeFloat(1);
			}
			
			return value;
		}
		
		return Vector2.zero;
	}
	
	/// <summary>
	/// The default covers both an out-of-range index and a nested list whose length is neither 2
	/// nor 3, because value starts as defaultValue and is overwritten only for those two lengths.
	/// </summary>
	public static Vector2 GetSafeVector2(this IList list, int index, Vector2 defaultValue)
	{
		if (index < list.Count) {				
			Type t = list[index].GetType();
			if (t.Equals(TYPE_LIST)) {
				Vector2 value = defaultValue;
				IList tempList = (IList)list[index];
				if (tempList.Count == 3) {
					value.x = tempList.GetSafeFloat(0);
					value.y = tempList.GetSafeFloat(1);
				}
				else if (tempList.Count == 2) {
					value.x = tempList.GetSafeFloat(0);
					value.y = tempList.GetSafeFloat(1);
				}
				
				return value;
			}
		}
		
		return defaultValue;
	}

	public static Vector2 GetSafeVector2(this IList list, int index)
	{
		if (index < list.Count) {				
			Type t = list[index].GetType();
			if (t.Equals(TYPE_LIST)) {
				Vector2 value = Vector2.zero;
				IList tempList = (IList)list[index];
				if (tempList.Count == 3) {
					value.x = tempList.GetSafeFloat(0);
					value.y = tempList.GetSafeFloat(1);
				}
				else if (tempList.Count == 2) {
					value.x = tempList.GetSafeFloat(0);
					value.y = tempList.GetSafeFloat(1);
				}
				
				return value;
			}
		}
		
		return Vector2.zero;
	}
	
	/// <summary>
	/// When dict is a Dictionary or Hashtable, the non-generic indexer returns null for a missing
	/// key instead of throwing, so a missing key and a null value both give null here.
	/// </summary>
	public static IList GetList(this IDictionary dict, string key)
	{
		object obj = dict[key];
		if (obj == null)
			return null;
		
		Type t = obj.GetType();
		if (t.Equals(TYPE_LIST))
			return (IList)obj;
		
		return null;		
	}
	
	/// <summary>
	/// A present key whose value is null returns null, not defaultValue; defaultValue covers only a
	/// missing key or a value that is not exactly a List&lt;object&gt;.
	/// </summary>
	public static IList GetSafeList(this IDictionary dict, string key, IList defaultValue)
	{
		if (dict.Contains(key)) {
			object obj = dict[key];
			if (obj == null)
				return null;
			
			Type t = obj.GetType();
			if (t.Equals(TYPE_LIST))
				return (IList)obj;
		}
		
		return defaultValue;
	}

	public static IList GetSafeList(this IDictionary dict, string key)
	{
		if (dict.Contains(key)) {
			object obj = dict[key];
			if (obj == null)
				return null;
			
			Type t = obj.GetType();
			if (t.Equals(TYPE_LIST))
				return (IList)obj;
		}
		
		return null;
	}
	
	public static IDictionary GetDictionary(this IDictionary dict, string key)
	{
		object obj = dict[key];
		if (obj == null)
			return null;
		
		Type t = obj.GetType();
		if (t.Equals(TYPE_DICTIONARY))
			return (IDictionary)obj;
		
		return null;
	}

	public static IDictionary GetSafeDictionary(this IDictionary dict, string key, IDictionary defaultValue)
	{
		if (dict.Contains(key)) {
			object obj = dict[key];
			if (obj == null)
				return null;
			
			Type t = obj.GetType();
			if (t.Equals(TYPE_DICTIONARY))
				return (IDictionary)obj;
		}
		
		return defaultValue;
	}

	public static IDictionary GetSafeDictionary(this IDictionary dict, string key)
	{
		if (dict.Contains(key)) {
			object obj = dict[key];
			if (obj == null)
				return null;
			
			Type t = obj.GetType();
			if (t.Equals(TYPE_DICTIONARY))
				return (IDictionary)obj;
		}
		
		return null;
	}
	
	/// <summary>
	/// Finds Serializer objects that Serializer.AddField placed into a dictionary. Dictionaries
	/// produced by Json.Deserialize hold plain dictionaries and lists rather than Serializers, so
	/// on decoded data this returns null.
	/// </summary>
	public static Serializer GetSerializer(this IDictionary dict, string key)
	{
		object obj = dict[key];
		if (obj == null)
			return null;
		
		Type t = obj.GetType();
		if (t.Equals(TYPE_SERIALIZER))
			return (Serializer)obj;
		
		return null;		
	}
	
	public static Serializer GetSafeSerializer(this IDictionary dict, string key, Serializer defaultValue)
	{
		if (dict.Contains(key)) {
			object obj = dict[key];
			if (obj == null)
				return null;
			
			Type t = obj.GetType();
			if (t.Equals(TYPE_SERIALIZER))
				return (Serializer)obj;
		}
	
		return defaultValue;
	}

	public static Serializer GetSafeSerializer(this IDictionary dict, string key)
	{
		if (dict.Contains(key)) {
			object obj = dict[key];
			if (obj == null)
				return null;
			
			Type t = obj.GetType();
			if (t.Equals(TYPE_SERIALIZER))
				return (Serializer)obj;
		}
		
		return null;
	}
		
	/// <summary>
	/// A null value and a non-string value both read as string.Empty.
	/// </summary>
	public static string GetString(this IDictionary dict, string key)
	{
		object obj = dict[key];
		if (obj == null)
			return string.Empty;
		
		Type t = obj.GetType();
		if (t.Equals(TYPE_STRING))
			return (string)obj;
		
		return string.Empty;
	}
	
	/// <summary>
	/// A present key with a null value returns string.Empty, not defaultValue.
	/// </summary>
	public static string GetSafeString(this IDictionary dict, string key, string defaultValue)
	{
		if (dict.Contains(key)) {
			object obj = dict[key];
			if (obj == null)
				return string.Empty;
			
			Type t = obj.GetType();
			if (t.Equals(TYPE_STRING))
				return (string)obj;
		}
		
		return defaultValue;
	}

	public static string GetSafeString(this IDictionary dict, string key)
	{
		if (dict.Contains(key)) {
			object obj = dict[key];
			if (obj == null)
				return string.Empty;
			
			Type t = obj.GetType();
			if (t.Equals(TYPE_STRING))
				return (string)obj;
		}
		
		return string.Empty;
	}
	
	/// <summary>
	/// Numbers count as true only when exactly 1: 1L, 1.0 and 1 give true, while 2 or -1 give
	/// false. Strings such as "true", null values and missing keys give false.
	/// </summary>
	public static bool GetBool(this IDictionary dict, string key)
	{
		object obj = dict[key];
		if (obj == null)
			return false;
		
		Type t = obj.GetType();
		if (t.Equals(TYPE_BOOL))
			return (bool)obj;
		else if (t.Equals(TYPE_LONG))
			return (long)obj == 1;
		else if (t.Equals(TYPE_DOUBLE))
			return (double)obj == 1;		
		else if (t.Equals(TYPE_INT))
			return (int)obj == 1;
		else if (t.Equals(TYPE_FLOAT))
			return (float)obj == 1;
			
		return false;
	}

	/// <summary>
	/// A present null value gives false, not defaultValue. defaultValue applies when the key is
	/// missing or the value is none of the five handled types.
	/// </summary>
	public static bool GetSafeBool(this IDictionary dict, string key, bool defaultValue)
	{
		if (dict.Contains(key)) {
			object obj = dict[key];
			if (obj == null)
				return false;
			
			Type t = obj.GetType();
			if (t.Equals(TYPE_BOOL))
				return (bool)obj;
			else if (t.Equals(TYPE_LONG))
				return (long)obj == 1;
			else if (t.Equals(TYPE_DOUBLE))
				return (double)obj == 1;		
			else if (t.Equals(TYPE_INT))
				return (int)obj == 1;
			else if (t.Equals(TYPE_FLOAT))
				return (float)obj == 1;
		}
		
		return defaultValue;
	}

	public static bool GetSafeBool(this IDictionary dict, string key)
	{
		if (dict.Contains(key)) {
			object obj = dict[key];
			if (obj == null)
				return false;
			
			Type t = obj.GetType();
			if (t.Equals(TYPE_BOOL))
				return (bool)obj;
			else if (t.Equals(TYPE_LONG))
				return (long)obj == 1;
			else if (t.Equals(TYPE_DOUBLE))
				return (double)obj == 1;		
			else if (t.Equals(TYPE_INT))
				return (int)obj == 1;
			else if (t.Equals(TYPE_FLOAT))
				return (float)obj == 1;
		}
		
		return false;
	}
		
	/// <summary>
	/// Same conversion table as the list GetInt: truncation for double and float, 1/0 for bool, and
	/// 0 for null, a missing key or any other type.
	/// </summary>
	public static int GetInt(this IDictionary dict, string key)
	{
		object obj = dict[key];
		if (obj == null)
			return 0;
		
		Type t = obj.GetType();
		if (t.Equals(TYPE_LONG))
			return (int)((long)obj);
		else if (t.Equals(TYPE_BOOL))
			return ((bool)obj) ? 1 : 0;
		else if (t.Equals(TYPE_DOUBLE))
			return (int)((double)obj);
		else if (t.Equals(TYPE_INT))
			return (int)obj;
		else if (t.Equals(TYPE_FLOAT))
			return (int)((float)obj);
		
		return 0;
	}
	
	/// <summary>
	/// A present key with a null value returns 0 rather than defaultValue.
	/// </summary>
	public static int GetSafeInt(this IDictionary dict, string key, int defaultValue)
	{
		if (dict.Contains(key)) {
			object obj = dict[key];
			if (obj == null)
				return 0;
			
			Type t = obj.GetType();
			if (t.Equals(TYPE_LONG))
				return (int)((long)obj);
			else if (t.Equals(TYPE_BOOL))
				return ((bool)obj) ? 1 : 0;
			else if (t.Equals(TYPE_DOUBLE))
				return (int)((double)obj);
			else if (t.Equals(TYPE_INT))
				return (int)obj;
			else if (t.Equals(TYPE_FLOAT))
				return (int)((float)obj);
		}
		
		return defaultValue;
	}

	public static int GetSafeInt(this IDictionary dict, string key)
	{
		if (dict.Contains(key)) {
			object obj = dict[key];
			if (obj == null)
				return 0;
			
			Type t = obj.GetType();
			if (t.Equals(TYPE_LONG))
				return (int)((long)obj);
			else if (t.Equals(TYPE_BOOL))
				return ((bool)obj) ? 1 : 0;
			else if (t.Equals(TYPE_DOUBLE))
				return (int)((double)obj);
			else if (t.Equals(TYPE_INT))
				return (int)obj;
			else if (t.Equals(TYPE_FLOAT))
				return (int)((float)obj);
		}
		
		return 0;
	}
	
	/// <summary>
	/// Same table as GetInt, widening to long instead of narrowing to int.
	/// </summary>
	public static long GetLong(this IDictionary dict, string key)
	{
		object obj = dict[key];
		if (obj == null)
			return 0L;
		
		Type t = obj.GetType();
		if (t.Equals(TYPE_LONG))
			return (long)obj;
		else if (t.Equals(TYPE_BOOL))
			return ((bool)obj) ? 1 : 0;
		else if (t.Equals(TYPE_DOUBLE))
			return (long)((double)obj);
		else if (t.Equals(TYPE_INT))
			return (int)obj;
		else if (t.Equals(TYPE_FLOAT))
			return (long)((float)obj);
		
		return 0;

	}
	
	/// <summary>
	/// As with GetSafeInt, a present null value returns 0L, not defaultValue.
	/// </summary>
	public static long GetSafeLong(this IDictionary dict, string key, long defaultValue)
	{
		if (dict.Contains(key)) {
			object obj = dict[key];
			if (obj == null)
				return 0L;
			
			Type t = obj.GetType();
			if (t.Equals(TYPE_LONG))
				return (long)obj;
			else if (t.Equals(TYPE_BOOL))
				return ((bool)obj) ? 1 : 0;
			else if (t.Equals(TYPE_DOUBLE))
				return (long)((double)obj);
			else if (t.Equals(TYPE_INT))
				return (int)obj;
			else if (t.Equals(TYPE_FLOAT))
				return (long)((float)obj);
		}
		
		return defaultValue;
	}

	public static long GetSafeLong(this IDictionary dict, string key)
	{
		if (dict.Contains(key)) {
			object obj = dict[key];
			if (obj == null)
				return 0L;
			
			Type t = obj.GetType();
			if (t.Equals(TYPE_LONG))
				return (long)obj;
			else if (t.Equals(TYPE_BOOL))
				return ((bool)obj) ? 1 : 0;
			else if (t.Equals(TYPE_DOUBLE))
				return (long)((double)obj);
			else if (t.Equals(TYPE_INT))
				return (int)obj;
			else if (t.Equals(TYPE_FLOAT))
				return (long)((float)obj);
		}
		
		return 0L;
	}
	
	/// <summary>
	/// As with the list reader, bool has no branch and reads as 0f.
	/// </summary>
	public static float GetFloat(this IDictionary dict, string key)
	{
		object obj = dict[key];
		if (obj == null)
			return 0f;
		
		Type t = obj.GetType();
		if (t.Equals(TYPE_DOUBLE))
			return (float)((double)obj);
		else if (t.Equals(TYPE_LONG))
			return (long)obj;
		else if (t.Equals(TYPE_INT))
			return (int)obj;
		else if (t.Equals(TYPE_FLOAT))
			return (float)obj;
		
		return 0f;
	}
	
	/// <summary>
	/// A present null value returns 0f, not defaultValue.
	/// </summary>
	public static float GetSafeFloat(this IDictionary dict, string key, float defaultValue)
	{
		if (dict.Contains(key)) {
			object obj = dict[key];
			if (obj == null)
				return 0f;
			
			Type t = obj.GetType();
			if (t.Equals(TYPE_DOUBLE))
				return (float)((double)obj);
			else if (t.Equals(TYPE_LONG))
				return (long)obj;
			else if (t.Equals(TYPE_INT))
				return (int)obj;
			else if (t.Equals(TYPE_FLOAT))
				return (float)obj;
		}
		
		return defaultValue;
	}

	public static float GetSafeFloat(this IDictionary dict, string key)
	{
		if (dict.Contains(key)) {
			object obj = dict[key];
			if (obj == null)
				return 0f;
			
			Type t = obj.GetType();
			if (t.Equals(TYPE_DOUBLE))
				return (float)((double)obj);
			else if (t.Equals(TYPE_LONG))
				return (long)obj;
			else if (t.Equals(TYPE_INT))
				return (int)obj;
			else if (t.Equals(TYPE_FLOAT))
				return (float)obj;
		}
		
		return 0f;
	}
			
	/// <summary>
	/// A key holding [x, y] or [x, y, z] yields (x, y). Other lengths, non-list values, null, and
	/// (for Dictionary or Hashtable) a missing key all yield Vector2.zero. Each component goes
	/// through the list GetSafeFloat, so a non-numeric entry like "a" becomes 0.
	/// </summary>
	public static Vector2 GetVector2(this IDictionary dict, string key)
	{
		Vector2 value = Vector2.zero;
		object obj = dict[key];
		if (obj == null)
			return Vector2.zero;
	
		if (obj.GetType().Equals(TYPE_LIST)) {
			IList tempList = (IList)obj;
			if (tempList != null) {
				if (tempList.Count == 3) {
					value.x = tempList.GetSafeFloat(0);
					value.y = tempList.GetSafeFloat(1);
				}
				else if (tempList.Count == 2) {
					value.x = tempList.GetSafeFloat(0);
					value.y = tempList.GetSafeFloat(1);
				}
			} 
		}

		return value;
	}
	
	/// <summary>
	/// A present key with a null value gives Vector2.zero rather than defaultValue. A present list
	/// of the wrong length gives defaultValue, because value starts from it.
	/// </summary>
	public static Vector2 GetSafeVector2(this IDictionary dict, string key, Vector2 defaultValue)
	{
		if (dict.Contains(key)) {
			Vector2 value = defaultValue;
			object obj = dict[key];
			if (obj == null)
				return Vector2.zero;

			if (obj.GetType().Equals(TYPE_LIST)) {
				IList tempList = (IList)obj;
				if (tempList != null) {
					if (tempList.Count == 3) {
						value.x = tempList.GetSafeFloat(0);
						value.y = tempList.GetSafeFloat(1);
					}
					else if (tempList.Count == 2) {
						value.x = tempList.GetSafeFloat(0);
						value.y = tempList.GetSafeFloat(1);
					}
				} 
			}		
			return value;
		}
		
		return defaultValue;
	}

	public static Vector2 GetSafeVector2(this IDictionary dict, string key)
	{
		if (dict.Contains(key)) {
			Vector2 value = Vector2.zero;
			object obj = dict[key];
			if (obj == null)
				return Vector2.zero;
	
			if (obj.GetType().Equals(TYPE_LIST)) {
				IList tempList = (IList)obj;
				if (tempList != null) {
					if (tempList.Count == 3) {
						value.x = tempList.GetSafeFloat(0);
						value.y = tempList.GetSafeFloat(1);
					}
					else if (tempList.Count == 2) {
						value.x = tempList.GetSafeFloat(0);
						value.y = tempList.GetSafeFloat(1);
					}
				} 
			}

			return value;
		}
		
		return Vector2.zero;
	}
	
	/// <summary>
	/// A two-element list fills x and y and leaves z at 0, so [3, 4] reads as (3, 4, 0). Lengths
	/// other than 2 or 3 give Vector3.zero.
	/// </summary>
	public static Vector3 GetVector3(this IDictionary dict, string key)
	{
		Vector3 value = Vector3.zero;
		object obj = dict[key];
		if (obj == null)
			return Vector3.zero;
		
		if (obj.GetType().Equals(TYPE_LIST)) {
			IList tempList = (IList)obj;
			if (tempList != null) {
				if (tempList.Count == 3) {
					value.x = tempList.GetSafeFloat(0);
					value.y = tempList.GetSafeFloat(1);
					value.z = tempList.GetSafeFloat(2);
				}
				else if (tempList.Count == 2) {
					value.x = tempList.GetSafeFloat(0);
					value.y = tempList.GetSafeFloat(1);
				}
			} 
		}
		
		return value;
	}
	
	/// <summary>
	/// Because value starts from defaultValue, a two-element list keeps defaultValue.z: with
	/// default (0, 0, 9) and [3, 4] the result is (3, 4, 9). A present null value gives
	/// Vector3.zero instead.
	/// </summary>
	public static Vector3 GetSafeVector3(this IDictionary dict, string key, Vector3 defaultValue)
	{
		if (dict.Contains(key)) {
			Vector3 value = defaultValue;
			object obj = dict[key];
			if (obj == null)
				return Vector3.zero;
			
			if (obj.GetType().Equals(TYPE_LIST)) {
				IList tempList = (IList)obj;
				if (tempList != null) {
					if (tempList.Count == 3) {
						value.x = tempList.GetSafeFloat(0);
						value.y = tempList.GetSafeFloat(1);
						value.z = tempList.GetSafeFloat(2);
					}
					else if (tempList.Count == 2) {
						value.x = tempList.GetSafeFloat(0);
						value.y = tempList.GetSafeFloat(1);
					}
				} 
			}

			return value;
		}
		
		return defaultValue;
	}
	
	public static Vector3 GetSafeVector3(this IDictionary dict, string key)
	{
		if (dict.Contains(key)) {
			Vector3 value = Vector3.zero;
			object obj = dict[key];
			if (obj == null)
				return Vector3.zero;
			
			if (obj.GetType().Equals(TYPE_LIST)) {
				IList tempList = (IList)obj;
				if (tempList != null) {
					if (tempList.Count == 3) {
						value.x = tempList.GetSafeFloat(0);
						value.y = tempList.GetSafeFloat(1);
						value.z = tempList.GetSafeFloat(2);
					}
					else if (tempList.Count == 2) {
						value.x = tempList.GetSafeFloat(0);
						value.y = tempList.GetSafeFloat(1);
					}
				} 
			}
			
			return value;
		}
		
		return Vector3.zero;
	}
	
	/// <summary>
	/// Reads [r, g, b, a], or [r, g, b] with alpha forced to 1; components are taken as given, not
	/// clamped. Anything else, including a null value, yields Color.white (1, 1, 1, 1) rather than
	/// black.
	/// </summary>
	public static Color GetColor(this IDictionary dict, string key)
	{
		Color value = Color.white;
		object obj = dict[key];
		if (obj == null)
			return Color.white;
		
		if (obj.GetType().Equals(TYPE_LIST)) {
			IList tempList = (IList)obj;
			if (tempList != null) {
				if (tempList.Count == 4) {
					value.r = tempList.GetSafeFloat(0);
					value.g = tempList.GetSafeFloat(1);
					value.b = tempList.GetSafeFloat(2);
					value.a = tempList.GetSafeFloat(3);
				}
				else if (tempList.Count == 3) {
					value.r = tempList.GetSafeFloat(0);
					value.g = tempList.GetSafeFloat(1);
					value.b = tempList.GetSafeFloat(2);
					value.a = 1f;
				}
			} 
		}
		
		return value;
	}
	
	/// <summary>
	/// A present null value gives Color.white instead of defaultValue, while a list of another
	/// length leaves defaultValue untouched.
	/// </summary>
	public static Color GetSafeColor(this IDictionary dict, string key, Color defaultValue)
	{
		if (dict.Contains(key)) {
			Color value = defaultValue;
			object obj = dict[key];
			if (obj == null)
				return Color.white;
			
			if (obj.GetType().Equals(TYPE_LIST)) {
				IList tempList = (IList)obj;
				if (tempList != null) {
					if (tempList.Count == 4) {
						value.r = tempList.GetSafeFloat(0);
						value.g = tempList.GetSafeFloat(1);
						value.b = tempList.GetSafeFloat(2);
						value.a = tempList.GetSafeFloat(3);
					}
					else if (tempList.Count == 3) {
						value.r = tempList.GetSafeFloat(0);
						value.g = tempList.GetSafeFloat(1);
						value.b = tempList.GetSafeFloat(2);
						value.a = 1f;
					}
				} 
			}
			
			return value;
		}
		
		return defaultValue;
	}
	
	public static Color GetSafeColor(this IDictionary dict, string key)
	{
		if (dict.Contains(key)) {
			Color value = Color.white;
			object obj = dict[key];
			if (obj == null)
				return Color.white;
			
			if (obj.GetType().Equals(TYPE_LIST)) {
				IList tempList = (IList)obj;
				if (tempList != null) {
					if (tempList.Count == 4) {
						value.r = tempList.GetSafeFloat(0);
						value.g = tempList.GetSafeFloat(1);
						value.b = tempList.GetSafeFloat(2);
						value.a = tempList.GetSafeFloat(3);
					}
					else if (tempList.Count == 3) {
						value.r = tempList.GetSafeFloat(0);
						value.g = tempList.GetSafeFloat(1);
						value.b = tempList.GetSafeFloat(2);
						value.a = 1f;
					}
				} 
			}
			
			return value;
		}
		
		return Color.white;
	}
		
	/// <summary>
	/// Linear search that returns the first dictionary in array whose key matches value as text.
	/// Int and long values are compared through ToString, so a stored 42 matches "42" but not "042"
	/// or "42.0"; doubles, bools and other types never match. Each element is cast to IDictionary,
	/// so a non-dictionary element throws InvalidCastException. A key whose value is null throws
	/// NullReferenceException from GetType. A null array returns null.
	/// </summary>
	public static IDictionary SearchDictionary(IList array, string key, string value)
	{
		if (array != null) {
			for (int i = 0; i < array.Count; i++) {
				IDictionary t = (IDictionary)array[i];
				if (t.Contains(key)) {
					object obj = t[key];
					Type x = obj.GetType();
					if (x.Equals(TYPE_STRING)) {
						string tempStr = (string)obj;
						if (tempStr == value)
							return t;
					
					} else if (x.Equals(TYPE_INT)) {
						if (((int)obj).ToString() == value)
							return t;
						
					} else if (x.Equals(TYPE_LONG)) {
						if (((long)obj).ToString() == value)
							return t;
					}
				}
			}
		}
		
		return null;
	}

	/// <summary>
	/// Numeric counterpart of the search above: int values widen to long before comparing, and
	/// strings, doubles and other types are skipped, so a stored "42" or 42.0 does not match 42.
	/// </summary>
	public static IDictionary SearchDictionary(IList array, string key, long value)
	{
		if (array != null) {
			for (int i = 0; i < array.Count; i++) {
				IDictionary t = (IDictionary)array[i];
				if (t.Contains(key)) {
					object obj = t[key];
					Type x = obj.GetType();
					if (x.Equals(TYPE_INT)) {
						if ((int)obj == value)
							return t;
						
					} else if (x.Equals(TYPE_LONG)) {
						long tempLong = (long)obj;
						if (tempLong == value)
							return t;
					}
				}
			}
		}
		
		return null;
	}
		
	/// <summary>
	/// Shorthand constructors. The result accepts only Add calls (array form) or only AddField
	/// calls (object form).
	/// </summary>
	public static Serializer CreateArraySerializer()
	{
		return new Serializer(Serializer.Type.ARRAY);
	}
	
	public static Serializer CreateObjectSerializer()
	{
		return new Serializer(Serializer.Type.OBJECT);
	}
		
	/// <summary>
	/// The Type constructor sets exactly one of list and dict, and Decode can swap which one is
	/// held. Inside this class the name Type refers to the nested enum, which is why the encoding
	/// and decoding code writes System.Type for runtime types.
	/// </summary>
	public class Serializer
	{
		public enum Type
		{
			OBJECT,
			ARRAY,
		}
		
		/// <summary>
		/// Both fields stay null when the Serializer is built from text that does not decode to an
		/// object or array. count is then 0, Add and AddField do nothing, and Print returns an
		/// empty string.
		/// </summary>
		IList list;
		IDictionary dict;
		
		public Serializer(Type type)
		{
			if (type == Type.OBJECT)
				dict = new Dictionary<string, System.Object>();
			else
				list = new List<System.Object>();
		}
		
		public Serializer(string text)
		{
			Decode(text);
		}

		public int count
		{
			get {
				if (dict != null) return dict.Count;
				if (list != null) return list.Count;
				return 0;
			}
		}
		
		/// <summary>
		/// Each Add appends to the array form only; on an object-form Serializer the value is
		/// silently dropped.
		/// </summary>
		public void Add(string value)
		{
			if (list != null) {
				list.Add(value);
			}
		}

		public void Add(bool value)
		{
			if (list != null) {
				list.Add(value);
			}
		}
		
		public void Add(int value)
		{
			if (list != null) {
				list.Add(value);
			}
		}
		
		public void Add(long value)
		{
			if (list != null) {
				list.Add(value);
			}
		}
		
		public void Add(float value)
		{
			if (list != null) {
				list.Add(value);
			}
		}
		
		public void Add(double value)
		{
			if (list != null) {
				list.Add(value);
			}
		}
				
		/// <summary>
		/// Stores the Serializer itself, which _Encode later recognizes and encodes recursively one
		/// indent level deeper.
		/// </summary>
		public void Add(Serializer value)
		{
			if (list != null) {
				list.Add(value);
			}
		}
		
		/// <summary>
		/// Appends the four components as separate flat elements rather than as a nested array, so
		/// adding a Color to an array of length 2 leaves it at length 6. AddField(Color) instead
		/// wraps them in a child array that GetColor can read back.
		/// </summary>
		public void Add(Color value)
		{
			if (list != null) {
				list.Add(value.r);
				list.Add(value.g);
				list.Add(value.b);
				list.Add(value.a);
			}
		}
		
		public void Add(Vector2 value)
		{
			if (list != null) {
				list.Add(value.x);
				list.Add(value.y);
			}
		}
		
		public void Add(Vector3 value)
		{
			if (list != null) {
				list.Add(value.x);
				list.Add(value.y);
				list.Add(value.z);
			}
		}
		
		/// <summary>
		/// Returns null for array-form Serializers and for any field that is not itself a
		/// Serializer, including nested objects loaded by Decode.
		/// </summary>
		public Serializer GetSerializer(string key)
		{
			if (dict != null) {
				return dict.GetSafeSerializer(key);
			}
			
			return null;
		}
						
		/// <summary>
		/// Backed by IDictionary.Add, so adding an existing key again throws ArgumentException
		/// rather than overwriting. On an array-form Serializer the call does nothing.
		/// </summary>
		public void AddField(string key, string value)
		{
			if (dict != null)
				dict.Add(key, value);
		}
		
		public void AddField(string key, bool value)
		{
			if (dict != null)
				dict.Add(key, value);
		}
						
		public void AddField(string key, int value)
		{
			if (dict != null)
				dict.Add(key, value);
		}
		
		public void AddField(string key, long value)
		{
			if (dict != null)
				dict.Add(key, value);
		}
		
		public void AddField(string key, float value)
		{
			if (dict != null)
				dict.Add(key, value);
		}
		
		public void AddField(string key, double value)
		{
			if (dict != null)
				dict.Add(key, value);
		}
		
		public void AddField(string key, Serializer value)
		{
			if (dict != null)
				dict.Add(key, value);
		}		
		
		/// <summary>
		/// Stores a child array Serializer holding [r, g, b, a], which prints as a nested JSON
		/// array that GetColor reads back as four components.
		/// </summary>
		public void AddField(string key, Color value)
		{
			if (dict != null) {
				Serializer ser = new Serializer(Type.ARRAY);
				ser.Add(value);
				dict.Add(key, ser);
			}
		}
		
		public void AddField(string key, Vector2 value)
		{
			if (dict != null) {
				Serializer ser = new Serializer(Type.ARRAY);
				ser.Add(value);
				dict.Add(key, ser);
			}
		}
		
		/// <summary>
		/// Stores [x, y, z] as a child array, matching the three-element form that GetVector3
		/// reads.
		/// </summary>
		public void AddField(string key, Vector3 value)
		{
			if (dict != null) {
				Serializer ser = new Serializer(Type.ARRAY);
				ser.Add(value);
				dict.Add(key, ser);
			}
		}		
		
		/// <summary>
		/// Encoding starts at depth 1, so top-level members get one tab and the closing bracket
		/// gets none.
		/// </summary>
		public string Print(bool autoIndent)
		{
			StringBuilder builder = _Encode(autoIndent, 1);
			if (builder != null)
				return builder.ToString();
			
			return null;
		}
		
		/// <summary>
		/// Writes each element or field followed by a comma, and under autoIndent removes the last
		/// comma once the container is finished. Nested Serializers recurse with depth + 1, strings
		/// are wrapped in quotes, and other values use ToString. With autoIndent off, no newlines
		/// or tabs are written.
		/// </summary>
		StringBuilder _Encode(bool autoIndent, int depth)
		{
			StringBuilder builder = new StringBuilder();

			if (list != null) {
				bool deepData = false;
				builder.Append("[");
				
				// An array goes multi-line only when at least one element is a nested Serializer;
				// an array of plain numbers such as [1,2,3] stays on one line even with
				// autoIndent.
				if (autoIndent) {
					// 리스트 안에 딥한 자료가 하나라도 존재하면 리스트 전체에 적용
					for (int i = 0; i < list.Count; i++) {
						if (list[i].GetType().Equals(typeof(Serializer))) {
							deepData = true;
							break;
						}
					}
				}
					
				for (int i = 0; i < list.Count; i++) {
					System.Type t = list[i].GetType();
					
					// In multi-line form each element sits on its own line, indented by depth
					// tabs, after a newline that follows the opening bracket.
					if (deepData && i == 0)
						builder.Append("\n");
					
					if (deepData) {
						for (int j = 0; j < depth; j++) 
							builder.Append("\t");
					}
							
					if (t.Equals(typeof(Serializer))) {
						Serializer value = (Serializer)list[i];
						StringBuilder deeper = value._Encode(autoIndent, depth + 1);
						if (deeper != null)
							builder.Append(deeper.ToString() + ",");
					}
					else if (t.Equals(TYPE_BOOL)) {
						bool b = (bool)list[i];
						if (b)
							builder.Append("true" + ",");
						else
							builder.Append("false" + ",");
					}
					else if (t.Equals(TYPE_STRING)) {
						builder.Append("\"" + list[i].ToString() + "\",");
					}
					else {
						builder.Append(list[i].ToString() + ",");
					}
					if (deepData) {
						builder.Append("\n");
					}
				}
					
				if (autoIndent) {
					// In multi-line form the buffer ends with a comma and a newline, so removing
					// one character at Length - 2 drops the comma and keeps the newline. The
					// closing bracket then gets depth - 1 tabs so it lines up with its parent. At
					// depth 1 with one nested element, "[", newline, tab, "{...}," and newline
					// become the same text without that comma, followed by "]".
					if (deepData) {
						if (list.Count > 0)
							builder.Remove(builder.Length - 2, 1);
						
						for (int j = 0; j < depth - 1; j++) 
							builder.Append("\t");
						
					} else {
						// The single-line form ends with a bare comma, so "[1,2," becomes "[1,2"
						// before the bracket is added.
						if (list.Count > 0)
							builder.Remove(builder.Length - 1, 1);
					}
				}
				builder.Append("]");
			}
			else if (dict != null) {
				// Fields come out in the dictionary's enumeration order. Unlike arrays, an object
				// under autoIndent always puts each field on its own line.
				IDictionaryEnumerator enumerator = dict.GetEnumerator();
				
				builder.Append("{");
				if (autoIndent && dict.Count > 0)
					builder.Append("\n");
				while (enumerator.MoveNext()) {
					if (autoIndent) {
						for (int n = 0; n < depth; n++)
							builder.Append("\t");
					}
					
					// Keys are written inside quotes through plain string concatenation.
					builder.Append("\"" + enumerator.Key + "\":");
					
					object value = enumerator.Value;
					System.Type t = value.GetType();
					
					if (t.Equals(typeof(Serializer))) {
						Serializer ser = (Serializer)value;
						StringBuilder deeper = ser._Encode(autoIndent, depth + 1);
						if (deeper != null)
							builder.Append(deeper.ToString() + ",");
					}
					else if (t.Equals(TYPE_BOOL)) {
						bool b = (bool)value;
						if (b)
							builder.Append("true" + ",");
						else
							builder.Append("false" + ",");
					}
					else if (t.Equals(MiniJSONUtil.TYPE_STRING)) {
						builder.Append("\"" + value.ToString() + "\",");
					}
					else {
						builder.Append(value.ToString() + ",");
					}
		
					if (autoIndent) {
						builder.Append("\n");
					}
				}
				// Same comma removal as the array branch, where Length - 2 skips the trailing
				// newline. An empty object writes no newline and removes nothing.
				if (autoIndent) {
					if (dict.Count > 0)
						builder.Remove(builder.Length - 2, 1);
					for (int n = 0; n < depth - 1; n++)
						builder.Append("\t");
				}
				builder.Append("}");
			}
			
			return builder;
		}
		
		/// <summary>
		/// Replaces the held container with the decoded root when that root is a dictionary or
		/// list. Text that decodes to null or to a scalar leaves both fields as they were, so the
		/// Serializer keeps its previous contents. Nested containers stay plain dictionaries and
		/// lists rather than Serializers.
		/// </summary>
		public void Decode(string text)
		{
			object obj = Json.Deserialize(text);
			if (obj != null) {
				System.Type t = obj.GetType();
			
				if (t.Equals(TYPE_DICTIONARY)) {
					dict = (IDictionary)obj;
					list = null;
				}
				else if (t.Equals(TYPE_LIST)) {
					dict = null;
					list = (IList)obj;
				}
			}
		}
	}
}

/*
 * Holds a keyed collection of sysValue entries and gives typed access to them by string key.
 * AddField appends an entry only when no entry with that key exists yet. SetField updates an
 * existing entry or falls back to AddField. The GetFieldX readers return a per-type default when
 * the key is absent. The m_Fields list is the only state, and it is serialized by Unity. Import
 * rebuilds that list from either a raw IList of dictionaries or a sysJson array, and Export writes
 * it back out as a sysJson array, one element per non-null entry.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>数据。操作类</summary>
[System.Serializable]
public class sysValueList
{
	//字段列表
	[SerializeField]
	List<sysValue> m_Fields = new List<sysValue>();

	//////////////////////////////////////////////////////////////////////
	//
	//	on & off
	//
	//////////////////////////////////////////////////////////////////////

	//////construct
	public sysValueList(){}
	/// <summary>
	/// Both constructors delegate to Import, so a null or empty source leaves the list empty and
	/// the false result is discarded.
	/// </summary>
	public sysValueList(IList json){
		Import(json);
	}
	public sysValueList(sysJson json){
		Import(json);
	}

	/// <summary>
	/// Returns the live backing list rather than a copy. Adding through it skips the key check in
	/// AddField, so duplicate keys become possible.
	/// </summary>
	public List<sysValue> list{
		get{return m_Fields;}
	}
	public int Count{
		get{return m_Fields.Count;}
	}
	/// <summary>
	/// Produces a snapshot array, so later adds or removes on this collection do not show up in it.
	/// </summary>
	public sysValue[] ToArray(){
		return m_Fields.ToArray();
	}

	//////////////////////////////////////////////////////////////////////
	//
	//	life
	//
	//////////////////////////////////////////////////////////////////////

	public void Initialize(){
		// Resets every entry in place; the entries and their keys stay, so Count is unchanged
		// afterwards.
		for(int i=0; i<m_Fields.Count; ++i){
			m_Fields[i].Reset();
		}
	}
	public void Release(){

	}

	//////////////////////////////////////////////////////////////////////
	//
	//	data
	//
	//////////////////////////////////////////////////////////////////////

	/// <summary>清除数据</summary>
	public void Clear(){
		// Does the same per-entry Reset as Initialize and removes nothing; use RemoveField to drop
		// entries.
		for(int i=0; i<m_Fields.Count; ++i){
			m_Fields[i].Reset();
		}
	}

	//////////////////////////////////////////////////////////////////////
	//
	//	M
	//
	//////////////////////////////////////////////////////////////////////

	/// <summary>移除字段</summary>
	public void RemoveField(sysValue value){
		m_Fields.Remove(value);
	}
	public void RemoveField(string key){
		// Uses FindIndex, so only the first entry with a matching key is removed. A missing key is
		// a no-op.
		int idx = m_Fields.FindIndex(o => o.key == key);
		if(idx != -1){
			m_Fields.RemoveAt(idx);
		}
	}

	/// <summary>添加字段</summary>
	public sysValue AddField(sysValue value){
		// Returns the entry already stored under that key, or null when a new entry was appended,
		// so callers cannot use the result to reach the newly added entry.
		sysValue field = GetField(value.key);
		if(field == null){
			// A new sysValue is constructed from the argument. Later lookups return that instance,
			// not the object passed in.
			m_Fields.Add(new sysValue(value));
		}
		return field;
	}
	public sysValue AddField(sysValue.Type type, string key){
		sysValue field = GetField(key);
		if(field == null){
			m_Fields.Add(new sysValue(type, key));
		}
		return field;
	}
	public sysValue AddField(sysValue.Type type, string key, GameObject obj){
		sysValue field = GetField(key);
		if(field == null){
			m_Fields.Add(new sysValue(key, obj));
		}
		return field;
	}
	public sysValue AddField(string key, bool obj){
		sysValue field = GetField(key);
		if(field == null){
			m_Fields.Add(new sysValue(key, obj));
		}
		return field;
	}
	public sysValue AddField(string key, int obj){
		sysValue field = GetField(key);
		if(field == null){
			m_Fields.Add(new sysValue(key, obj));
		}
		return field;
	}
	public sysValue AddField(string key, float obj){
		sysValue field = GetField(key);
		if(field == null){
			m_Fields.Add(new sysValue(key, obj));
		}
		return field;
	}
	public sysValue AddField(string key, string obj){
		sysValue field = GetField(key);
		if(field == null){
			m_Fields.Add(new sysValue(key, obj));
		}
		return field;
	}
	public sysValue AddField(string key, Vector2 obj){
		sysValue field = GetField(key);
		if(field == null){
			m_Fields.Add(new sysValue(key, obj));
		}
		return field;
	}
	public sysValue AddField(string key, Vector3 obj){
		sysValue field = GetField(key);
		if(field == null){
			m_Fields.Add(new sysValue(key, obj));
		}
		return field;
	}
	public sysValue AddField(string key, Vector4 obj){
		sysValue field = GetField(key);
		if(field == null){
			m_Fields.Add(new sysValue(key, obj));
		}
		return field;
	}
	public sysValue AddField(string key, GameObject obj){
		sysValue field = GetField(key);
		if(field == null){
			m_Fields.Add(new sysValue(key, obj));
		}
		return field;
	}
	public sysValue AddField(string key, UILabel obj){
		sysValue field = GetField(key);
		if(field == null){
			m_Fields.Add(new sysValue(key, obj));
		}
		return field;
	}

	/// <summary>设置字段</summary>
	public void SetField(string key, bool value){
		// Existing entries only have the slot matching the argument's type written. A missing key
		// goes through AddField, whose null-key check means nothing is stored when key is null or
		// empty.
		sysValue field = GetField(key);
		if(field != null){
			field.v_bool = value;
		}else{
			AddField(key, value);
		}
	}
	public void SetField(string key, int value){
		sysValue field = GetField(key);
		if(field != null){
			field.v_int = value;
		}else{
			AddField(key, value);
		}
	}
	public void SetField(string key, float value){
		sysValue field = GetField(key);
		if(field != null){
			field.v_float = value;
		}else{
			AddField(key, value);
		}
	}
	public void SetField(string key, string value){
		sysValue field = GetField(key);
		if(field != null){
			field.v_string = value;
		}else{
			AddField(key, value);
		}
	}
	public void SetField(string key, Vector2 value){
		sysValue field = GetField(key);
		if(field != null){
			field.v_Vector2 = value;
		}else{
			AddField(key, value);
		}
	}
	public void SetField(string key, Vector3 value){
		sysValue field = GetField(key);
		if(field != null){
			field.v_Vector3 = value;
		}else{
			AddField(key, value);
		}
	}
	public void SetField(string key, Vector4 value){
		sysValue field = GetField(key);
		if(field != null){
			field.v_Vector4 = value;
		}else{
			AddField(key, value);
		}
	}
	public void SetField(string key, GameObject value){
		sysValue field = GetField(key);
		if(field != null){
			field.v_GameObject = value;
		}else{
			AddField(key, value);
		}
	}
	public void SetField(string key, UILabel value){
		sysValue field = GetField(key);
		if(field != null){
			field.v_UILabel = value;
		}else{
			AddField(key, value);
		}
	}

	/// <summary>获得字段</summary>
	public sysValue GetField(string key){
		// A null or empty key short-circuits to null. Otherwise List.Find returns the first entry
		// whose key is equal under ordinal, case-sensitive string comparison, so later duplicates
		// are never seen.
		if(!string.IsNullOrEmpty(key)){
			return m_Fields.Find(o => o.key == key);
		}
		return null;
	}
	/// <summary>
	/// On failure field is always set to null before returning false, which satisfies the out
	/// contract on both the empty-key and not-found paths.
	/// </summary>
	public bool TryGetField(string key, out sysValue field){
		if(!string.IsNullOrEmpty(key)){
			field = m_Fields.Find(o => o.key == key);
			if(field != null){
				return true;
			}
		}
		field = null;
		return false;
	}

	/// <summary>获得字段数据Bool</summary>
	public void GetField(string key, ref bool result){
		// The ref overloads always assign result. If the key is missing, the previous value is
		// overwritten with the type default unless the caller passes it as defaultValue.
		result = GetFieldBool(key);
	}
	public void GetField(string key, ref bool result, bool defaultValue){
		result = GetFieldBool(key, defaultValue);
	}
	public bool GetFieldBool(string key){
		// Shows how the defaults work: GetFieldBool("on") with no "on" entry returns false, while
		// GetFieldBool("on", true) returns true. The same pattern gives 0 for the int and float
		// readers.
		return GetFieldBool(key, false);
	}
	public bool GetFieldBool(string key, bool defaultValue){
		sysValue field = GetField(key);
		if(field != null){
			return field.v_bool;
		}
		return defaultValue;
	}

	/// <summary>获得字段数据Int</summary>
	public void GetField(string key, ref int result){
		result = GetFieldInt(key);
	}
	public void GetField(string key, ref int result, int defaultValue){
		result = GetFieldInt(key, defaultValue);
	}
	public int GetFieldInt(string key){
		return GetFieldInt(key, 0);
	}
	public int GetFieldInt(string key, int defaultValue){
		sysValue field = GetField(key);
		if(field != null){
			return field.v_int;
		}
		return defaultValue;
	}

	/// <summary>获得字段数据Float</summary>
	public void GetField(string key, ref float result){
		result = GetFieldFloat(key);
	}
	public void GetField(string key, ref float result, float defaultValue){
		result = GetFieldFloat(key, defaultValue);
	}
	public float GetFieldFloat(string key){
		return GetFieldFloat(key, 0);
	}
	public float GetFieldFloat(string key, float defaultValue){
		sysValue field = GetField(key);
		if(field != null){
			return field.v_float;
		}
		return defaultValue;
	}

	/// <summary>获得字段数据String</summary>
	public void GetField(string key, ref string result){
		result = GetFieldString(key);
	}
	public void GetField(string key, ref string result, string defaultValue){
		result = GetFieldString(key, defaultValue);
	}
	public string GetFieldString(string key){
		// The string default is string.Empty rather than null, so a missing key reads as an empty
		// string. A present entry can still yield whatever its v_string holds.
		return GetFieldString(key, string.Empty);
	}
	public string GetFieldString(string key, string defaultValue){
		sysValue field = GetField(key);
		if(field != null){
			return field.v_string;
		}
		return defaultValue;
	}

	/// <summary>获得字段数据Vector2</summary>
	public void GetField(string key, ref Vector2 result){
		result = GetFieldVector2(key);
	}
	public void GetField(string key, ref Vector2 result, Vector2 defaultValue){
		result = GetFieldVector2(key, defaultValue);
	}
	public Vector2 GetFieldVector2(string key){
		// The vector readers default to the matching zero vector. For example,
		// GetFieldVector3("pos") on a missing key gives (0, 0, 0).
		return GetFieldVector2(key, Vector2.zero);
	}
	public Vector2 GetFieldVector2(string key, Vector2 defaultValue){
		sysValue field = GetField(key);
		if(field != null){
			return field.v_Vector2;
		}
		return defaultValue;
	}

	/// <summary>获得字段数据Vector3</summary>
	public void GetField(string key, ref Vector3 result){
		result = GetFieldVector3(key);
	}
	public void GetField(string key, ref Vector3 result, Vector3 defaultValue){
		result = GetFieldVector3(key, defaultValue);
	}
	public Vector3 GetFieldVector3(string key){
		return GetFieldVector3(key, Vector3.zero);
	}
	public Vector3 GetFieldVector3(string key, Vector3 defaultValue){
		sysValue field = GetField(key);
		if(field != null){
			return field.v_Vector3;
		}
		return defaultValue;
	}

	/// <summary>获得字段数据Vector4</summary>
	public void GetField(string key, ref Vector4 result){
		result = GetFieldVector4(key);
	}
	public void GetField(string key, ref Vector4 result, Vector4 defaultValue){
		result = GetFieldVector4(key, defaultValue);
	}
	public Vector4 GetFieldVector4(string key){
		return GetFieldVector4(key, Vector4.zero);
	}
	public Vector4 GetFieldVector4(string key, Vector4 defaultValue){
		sysValue field = GetField(key);
		if(field != null){
			return field.v_Vector4;
		}
		return defaultValue;
	}

	/// <summary>获得字段数据GameObject</summary>
	public void GetField(string key, ref GameObject result){
		result = GetFieldGameObject(key);
	}
	public void GetField(string key, ref GameObject result, GameObject defaultValue){
		result = GetFieldGameObject(key, defaultValue);
	}
	public GameObject GetFieldGameObject(string key){
		// Reference-type readers default to null, so callers must null-check both the missing-key
		// case and an entry whose slot was never set.
		return GetFieldGameObject(key, null);
	}
	public GameObject GetFieldGameObject(string key, GameObject defaultValue){
		sysValue field = GetField(key);
		if(field != null){
			return field.v_GameObject;
		}
		return defaultValue;
	}

	/// <summary>获得字段数据UILabel</summary>
	public void GetField(string key, ref UILabel result){
		result = GetFieldUILabel(key);
	}
	public void GetField(string key, ref UILabel result, UILabel defaultValue){
		result = GetFieldUILabel(key, defaultValue);
	}
	public UILabel GetFieldUILabel(string key){
		return GetFieldUILabel(key, null);
	}
	public UILabel GetFieldUILabel(string key, UILabel defaultValue){
		sysValue field = GetField(key);
		if(field != null){
			return field.v_UILabel;
		}
		return defaultValue;
	}

	/// <summary>获得</summary>
	public bool HasField(string key){
		// Applies the same equality as GetField but has no null-or-empty guard, so the key is
		// compared directly against every stored key.
		return m_Fields.FindIndex(o => o.key == key) != -1;
	}

	//////////////////////////////////////////////////////////////////////
	//
	//	I&O
	//
	//////////////////////////////////////////////////////////////////////

	/// <summary>导出数据</summary>
	public sysJson Export(){
		// The result is an ARRAY-typed sysJson with one element per non-null entry, in list order.
		// Null entries are skipped, so the exported count can be lower than Count.
		sysJson json = new sysJson(sysJson.Type.ARRAY);
		for(int i=0; i<m_Fields.Count; ++i){
			sysValue value = m_Fields[i];
			if(value != null){
				json.Add(value.Export());
			}
		}
		return json;
	}

	/// <summary>导入数据</summary>
	public bool Import(IList json){
		// Null or empty input returns false before anything is cleared, so the current fields
		// survive a failed import.
		if(json == null || json.Count == 0){
			return false;
		}
		// Clearing first makes Import a full replacement instead of a merge. Duplicate keys in the
		// source are kept, and lookups then see only the first.
		m_Fields.Clear();
		for(int i=0; i<json.Count; ++i){
			// Each element is cast to IDictionary, so a non-dictionary element throws
			// InvalidCastException. Because the list was already cleared, the entries added up to
			// that point are all that remain.
			m_Fields.Add(new sysValue((IDictionary)json[i]));
		}
		return true;
	}
	public bool Import(sysJson json){
		if(json == null || json.count == 0){
			return false;
		}
		m_Fields.Clear();
		// If ToArray yields null, the list stays cleared and the method still returns true.
		sysJson[] jsons = json.ToArray();
		if(jsons != null){
			for(int i=0;i<jsons.Length; ++i){
				m_Fields.Add(new sysValue(jsons[i]));
			}
		}
		return true;
	}
}

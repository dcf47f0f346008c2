using System.Collections;
using UnityEngine;

/// <summary>
/// 名前付きの値 (sysValueList の要素).
/// type tells which v_ slot the value was made with; every slot can still be read and written.
/// Export writes key, type and the value; GameObject and UILabel values are not written.
/// </summary>
[System.Serializable]
public class sysValue
{
	public enum Type
	{
		Bool,
		Int,
		Float,
		String,
		Vector2,
		Vector3,
		Vector4,
		GameObject,
		UILabel,
	}

	public string key = string.Empty;
	public Type type = Type.Int;

	public bool v_bool;
	public int v_int;
	public float v_float;
	// A UILabel value shows the string set on it, as the windows' "Title"/"Msg" entries expect.
	public string v_string { get { return m_String; } set { m_String = value; if (type == Type.UILabel && v_UILabel != null) v_UILabel.text = value; } }
	[SerializeField] string m_String = string.Empty;
	public Vector2 v_Vector2;
	public Vector3 v_Vector3;
	public Vector4 v_Vector4;
	public GameObject v_GameObject;
	public UILabel v_UILabel;

	//-------------------------------------------------------------
	public sysValue(Type _type, string _key) { type = _type; key = _key; }
	public sysValue(string _key, bool value) : this(Type.Bool, _key) { v_bool = value; }
	public sysValue(string _key, int value) : this(Type.Int, _key) { v_int = value; }
	public sysValue(string _key, float value) : this(Type.Float, _key) { v_float = value; }
	public sysValue(string _key, string value) : this(Type.String, _key) { v_string = value; }
	public sysValue(string _key, Vector2 value) : this(Type.Vector2, _key) { v_Vector2 = value; }
	public sysValue(string _key, Vector3 value) : this(Type.Vector3, _key) { v_Vector3 = value; }
	public sysValue(string _key, Vector4 value) : this(Type.Vector4, _key) { v_Vector4 = value; }
	public sysValue(string _key, GameObject value) : this(Type.GameObject, _key) { v_GameObject = value; }
	public sysValue(string _key, UILabel value) : this(Type.UILabel, _key) { v_UILabel = value; }

	public sysValue(sysValue src)
	{
		key = src.key;
		type = src.type;
		v_bool = src.v_bool;
		v_int = src.v_int;
		v_float = src.v_float;
		v_string = src.v_string;
		v_Vector2 = src.v_Vector2;
		v_Vector3 = src.v_Vector3;
		v_Vector4 = src.v_Vector4;
		v_GameObject = src.v_GameObject;
		v_UILabel = src.v_UILabel;
	}

	public sysValue(IDictionary json)
	{
		key = MiniJSONUtil.GetSafeString(json, "key");
		type = (Type)MiniJSONUtil.GetSafeInt(json, "type");
		switch (type)
		{
		case Type.Bool:		v_bool = MiniJSONUtil.GetSafeBool(json, "value"); break;
		case Type.Int:		v_int = MiniJSONUtil.GetSafeInt(json, "value"); break;
		case Type.Float:	v_float = MiniJSONUtil.GetSafeFloat(json, "value"); break;
		case Type.String:	v_string = MiniJSONUtil.GetSafeString(json, "value"); break;
		case Type.Vector2:	v_Vector2 = MiniJSONUtil.GetSafeVector2(json, "value"); break;
		case Type.Vector3:	v_Vector3 = MiniJSONUtil.GetSafeVector3(json, "value"); break;
		case Type.Vector4:
			Color c = MiniJSONUtil.GetSafeColor(json, "value");
			v_Vector4 = new Vector4(c.r, c.g, c.b, c.a);
			break;
		}
	}

	public sysValue(sysJson json)
	{
		key = json.GetFieldString("key");
		type = (Type)json.GetFieldInt("type");
		switch (type)
		{
		case Type.Bool:		v_bool = json.GetFieldBool("value"); break;
		case Type.Int:		v_int = json.GetFieldInt("value"); break;
		case Type.Float:	v_float = json.GetFieldFloat("value"); break;
		case Type.String:	v_string = json.GetFieldString("value"); break;
		case Type.Vector2:	v_Vector2 = json.GetFieldVector2("value"); break;
		case Type.Vector3:	v_Vector3 = json.GetFieldVector3("value"); break;
		case Type.Vector4:	v_Vector4 = json.GetFieldVector4("value"); break;
		}
	}

	//-------------------------------------------------------------
	//	値の初期化: the values read from data stay, as sysValueList.Initialize runs before they are read
	//	(sysActionBehaviour before Parse, sysAnimationEvent on each clip start).
	public void Reset()
	{
	}

	//-------------------------------------------------------------
	//	出力
	public sysJson Export()
	{
		sysJson json = new sysJson(sysJson.Type.OBJECT);
		json.AddField("key", key ?? string.Empty);
		json.AddField("type", (int)type);
		switch (type)
		{
		case Type.Bool:		json.AddField("value", v_bool); break;
		case Type.Int:		json.AddField("value", v_int); break;
		case Type.Float:	json.AddField("value", v_float); break;
		case Type.String:	json.AddField("value", v_string ?? string.Empty); break;
		case Type.Vector2:	json.AddField("value", v_Vector2); break;
		case Type.Vector3:	json.AddField("value", v_Vector3); break;
		case Type.Vector4:	json.AddField("value", v_Vector4); break;
		}
		return json;
	}
}

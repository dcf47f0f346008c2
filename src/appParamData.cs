using System.Collections;
using UnityEngine;
using MiniJSON;

/// <summary>
/// パラメータデータ.
/// </summary>
public class appParamData : sysCheatChecker.CheckSum
{
	private int m_IdHash = 0;
	private int m_Index = -1;
	private string m_Id = string.Empty;
	
	/// <summary>
	/// Initializes a new instance of the <see cref="appParamData"/> class.
	/// </summary>
	/// <param name="key">Key.</param>
	public appParamData(string key)
	{
		// An index of -1 marks data created without a position in a table.
		m_Index = -1;
		m_Id = key;
		// The key's hash is cached once so that GetData can compare ints before comparing strings.
		m_IdHash = key.GetHashCode();
	}
	/// <summary>
	/// Initializes a new instance of the <see cref="appParamData"/> class.
	/// </summary>
	/// <param name="index">Index.</param>
	/// <param name="key">Key.</param>
	public appParamData(int index, string key)
	{
		m_Index = index;
		m_Id = key;
		m_IdHash = key.GetHashCode();
	}
	
	/// <summary>
	/// IDの添え字を取得する.
	/// </summary>
	/// <returns>IDの添え字.</returns>
	public int GetIndex()
	{
		return m_Index;
	}

	/// <summary>
	/// IDを取得する
	/// </summary>
	/// <returns></returns>
	public string GetId()
	{
		return m_Id;
	}

	/// <summary>
	/// ID (int変換)
	/// </summary>
	/// <returns></returns>
	public int GetIdToInt()
	{
		// Throws when the key is not numeric. Product and bonus keys are numeric because they are
		// built from ints.
		return int.Parse(m_Id);
	}

	/// <summary>
	/// ID (long変換)
	/// </summary>
	/// <returns></returns>
	public long GetIdToLong()
	{
		return long.Parse(m_Id);
	}

	/// <summary>
	/// IDのハッシュ値を取得する.
	/// </summary>
	/// <returns>IDのハッシュ値.</returns>
	public new int GetHashCode()
	{
		return m_IdHash;
	}


	/// <summary>
	/// 名称の取得.
	/// </summary>
	/// <returns>The name.</returns>
	public virtual string GetName()
	{
		return string.Empty;
	}

	/// <summary>
	/// 説明文の取得.
	/// </summary>
	/// <returns>The desc.</returns>
	public virtual string GetDesc()
	{
		return string.Empty;
	}

	/// <summary>
	/// データリストよりデータ取得.
	/// </summary>
	/// <param name="list">List.</param>
	/// <param name="id">Id.</param>
	public static T GetData<T>(T[] list, string id) where T : appParamData
	{
		if (list != null) {
			// Compares the hash first as a cheap filter. The string comparison after it decides,
			// so a hash collision cannot return the wrong item.
			int idhash = id.GetHashCode();
			for (int i = 0; i < list.Length; i ++) {
				if (list[i].GetHashCode() == idhash && list[i].GetId() == id) {
					return list[i];
				}
			}
		}

		return null;
	}
	/// <summary>
	/// データリストよりデータ取得.
	/// </summary>
	/// <param name="index">要素番号</param>
	public static T GetData<T>(T[] list, int index) where T : appParamData
	{
		// An index that is negative or past the end returns null instead of throwing.
		if (list != null && 0 <= index && index < list.Length) {
			return list[index];
		}
		return null;
	}
	
	/// <summary>
	/// json形式データへ変換する.
	/// </summary>
	/// <returns>The encode.</returns>
	public virtual sysJson Encode()
	{
		sysJson json = new sysJson(sysJson.Type.OBJECT);
		json.AddField("id", m_Id);
		return json;
	}

	/// <summary>
	/// データをデコードする(辞書配列データから).
	/// </summary>
	/// <returns><c>true</c>, if decode was secesed, <c>false</c> otherwise.</returns>
	/// <param name="json">Json.</param>
	public virtual bool Decode(IDictionary json)
	{
		// Null or empty input counts as a failed decode. Subclasses stop before reading any fields
		// in that case.
		if (json == null || json.Count == 0) {
			return false;
		}

		return true;
	}

	/// <summary>
	/// データをデコードする(json形式データから).
	/// </summary>
	/// <returns><c>true</c>, if decode was secesed, <c>false</c> otherwise.</returns>
	/// <param name="json">Json.</param>
	public virtual bool Decode(sysJson json)
	{
		if (json == null || json.count == 0) {
			return false;
		}

		return true;
	}
}

/*
 * A condition holding one string value that is set, copied, and saved under "sv". In this class
 * `enabled` is always false and `ToString` returns a placeholder, so any real test on the string
 * has to come from a subclass overriding them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//-------------------------------------------

/// <summary>
/// 文字列判定
/// </summary>
public class appGambitCondition_String : appGambitCondition
{
	//-------------------------

	// 現在の値
	protected string m_sValue = null;

	//-------------------------

	/// <summary>
	/// 有効かチェック
	/// </summary>
	public override bool enabled
	{
		get
		{
			// Unconditionally false here, whatever the stored string.
			return false;
		}
	}

	/// <summary>
	/// 文字列化
	/// </summary>
	public override string ToString()
	{
		return "テンプレート";
	}

	/// <summary>
	/// 初期化
	/// </summary>
	public override void Initialize(
		appGambit				gambit,
		Type						type,
		TableInfo				info
	)
	{
		base.Initialize(gambit, type, info);
		// Clears the string after base initialization so a reused instance does not keep an
		// earlier value.
		this.m_sValue = null;
	}

	// 別のデータを丸写しする
	public override void Copy(appGambitCondition src)
	{
		base.Copy(src);

		appGambitCondition_String instance = src as appGambitCondition_String;
		if (instance != null)
		{
			this.m_sValue = instance.m_sValue;
		}
	}

	/// <summary>
	/// 破棄
	/// </summary>
	public override void Release()
	{
		base.Release();
	}

	//-------------------------

	// 値を更新
	public override void UpdateValue()
	{
	}

	// 文字列情報を設定
	public void SetValue(string value)
	{
		this.m_sValue = value;
	}

	// 文字列情報を設定  
	public override void SetValueString(string value)
	{
		this.m_sValue = value;
	}

	//-------------------------

	// エンコード
	public override sysJson Encode()
	{
		sysJson json = base.Encode();
		if (json == null)
		{
			json = new sysJson(sysJson.Type.OBJECT);
		}
		json.AddField("sv", m_sValue);

		return json;
	}

	public override void Decode(IDictionary json)
	{
		// なにもセーブされてなかったら抜ける
		if (json == null || 0 >= json.Count)
		{
			// An empty dictionary returns before `base.Decode`, so base fields also keep their
			// current values.
			return;
		}

		base.Decode(json);

		// A missing "sv" key leaves the value null, the same state Initialize produces.
		m_sValue = MiniJSONUtil.GetSafeString(json, "sv", null);
	}
}

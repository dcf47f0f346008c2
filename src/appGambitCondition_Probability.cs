/*
 * A chance-based condition: every read of `enabled` draws a fresh random number and compares it
 * with the stored percentage `m_iValue`. The percentage is set through `SetValueInt`, copied by
 * `Copy`, and saved under the "iv" key.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//-------------------------------------------

/// <summary>
/// 確率
/// </summary>
public class appGambitCondition_Probability : appGambitCondition
{
	//-------------------------

	// 現在の値
	private int m_iValue = 0;

	//-------------------------

	/// <summary>
	/// 有効かチェック
	/// </summary>
	public override bool enabled
	{
		get
		{
			// The integer range excludes 100 and so yields 0–99: a value of 30 passes on 30 of the
			// 100 outcomes, 0 never passes and 100 or more always does.
			return Random.Range(0, 100) < m_iValue;
		}
	}

	/// <summary>
	/// 文字列化
	/// </summary>
	public override string ToString()
	{
		return m_iValue + "％の確率で";
	}

	/// <summary>
	/// 初期化
	/// </summary>
	public override void Initialize(
		appGambit			gambit,
		Type					type,
		TableInfo			info
	)
	{
		base.Initialize(gambit, type, info);
	}

	/// <summary>
	/// 破棄
	/// </summary>
	public override void Release()
	{
		base.Release();
	}

	// 別のデータを丸写しする
	public override void Copy(appGambitCondition src)
	{
		base.Copy(src);

		appGambitCondition_Probability instance = src as appGambitCondition_Probability;
		if (instance != null)
		{
			this.m_iValue = instance.m_iValue;
		}
	}

	//-------------------------

	// 情報更新
	public override bool Update(appObjectElement element)
	{
		// Always reports success and ignores the element, since the chance is drawn only when
		// `enabled` is read.
		return true;
	}

	// 数値情報の設定  
	public override void SetValueInt(int value)
	{
		m_iValue = value;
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
		json.AddField("iv", m_iValue);

		return json;
	}

	public override void Decode(IDictionary json)
	{
		// なにもセーブされてなかったら抜ける
		if (json == null || 0 >= json.Count)
		{
			return;
		}

		base.Decode(json);

		// A missing key yields 0, which makes the condition never fire.
		m_iValue = MiniJSONUtil.GetSafeInt(json, "iv", 0);
	}
}

/*
 * Compares one of the owner's four work slots with the stored integer `m_iValue`. The condition
 * type picks the slot, WORK1 through WORK4 mapping to indices 0 through 3; any other type makes
 * `enabled` false and `ToString` return an error text. The value can be set by either setter, is
 * copied by `Copy`, and is saved under "iv".
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//-------------------------------------------

/// <summary>
/// ワークの判定
/// </summary>
public class appGambitCondition_Work : appGambitCondition
{
	//-------------------------
	protected int m_iValue = 0;
	//-------------------------

	/// <summary>
	/// 有効かチェック
	/// </summary>
	public override bool enabled
	{
		get
		{
			if( m_Type == Type.WORK1 )
			{
				// Equality only: a slot holding 3 matches only when `m_iValue` is exactly 3.
				return (m_Owner.GetWork(0) == m_iValue);
			}
			if( m_Type == Type.WORK2 )
			{
				return (m_Owner.GetWork(1) == m_iValue);
			}
			if( m_Type == Type.WORK3 )
			{
				return (m_Owner.GetWork(2) == m_iValue);
			}
			if( m_Type == Type.WORK4 )
			{
				return (m_Owner.GetWork(3) == m_iValue);
			}
			return false;
		}
	}

	/// <summary>
	/// 文字列化
	/// </summary>
	public override string ToString()
	{
		if( m_Type == Type.WORK1 )
		{
			return "ワーク１の値が"+m_iValue+"なら";
		}
		if( m_Type == Type.WORK2 )
		{
			return "ワーク２の値が"+m_iValue+"なら";
		}
		if( m_Type == Type.WORK3 )
		{
			return "ワーク３の値が"+m_iValue+"なら";
		}
		if( m_Type == Type.WORK4 )
		{
			return "ワーク４の値が"+m_iValue+"なら";
		}
		return "エラー！！！";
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
		// Initialize starts at 0, unlike Decode, whose fallback is 1.
		m_iValue = 0;
	}

	// 別のデータを丸写しする
	public override void Copy(appGambitCondition src)
	{
		base.Copy(src);

		appGambitCondition_Work instance = src as appGambitCondition_Work;
		if (instance != null)
		{
			this.m_iValue = instance.m_iValue;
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

	// 数値情報を設定  
	public void SetValue(int value)
	{
		m_iValue = value;
	}

	//-------------------------

	// 数値情報を設定  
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
		// The value is always written, so a saved entry normally carries "iv" and the Decode
		// fallback applies only to data without it.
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

		// When the key is missing from a non-empty dictionary, the value becomes 1, not the 0 that
		// Initialize uses.
		m_iValue = MiniJSONUtil.GetSafeInt(json, "iv", 1);
	}

}

/*
 * A one-shot timer: it advances time through the base class until the limit `m_fValue` is reached,
 * then latches true. If a positive reset time is set, reaching the limit asks the owner to
 * schedule a reset, which is how the latch can later be cleared.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//-------------------------------------------

/// <summary>
///  秒たったら
/// </summary>
public class appGambitCondition_Timer : appGambitCondition_TimerBase
{
	//--------

	// リセット値
	private float							m_ResetTime = 0;

	//-------------------------

	/// <summary>
	/// 有効かチェック
	/// </summary>
	public override bool enabled
	{
		get
		{
			// Once latched, `UpdateTime` is no longer called, so time stops accumulating and the
			// value stays true until `Reset` clears `m_Enabled`.
			if (!m_Enabled)
			{
				UpdateTime();

				if (m_Time >= m_fValue)
				{
					m_Enabled = true;

					// リセット値がセットされていたらリセット開始
					if (m_ResetTime > 0.0f)
					{
						// Only positive reset times start a reset; zero, the default, keeps the
						// condition true permanently.
						m_Owner.CallReset(m_ResetTime, this);
					}
				}
			}

			return m_Enabled;
		}
	}

	/// <summary>
	/// 文字列化
	/// </summary>
	public override string ToString()
	{
		return MakeString(" 秒間後", m_ResetTime);
	}

	//-------------------------

	// リセット時間を設定  
	public override void SetValueReset(float value)
	{
		m_ResetTime = value;
	}

	// 別のデータを丸写しする
	public override void Copy(appGambitCondition src)
	{
		base.Copy(src);

		appGambitCondition_Timer instance = src as appGambitCondition_Timer;
		if (instance != null)
		{
			this.m_ResetTime = instance.m_ResetTime;
		}
	}

	//-------------------------

	// エンコード
	public override sysJson Encode()
	{
		sysJson json = base.Encode();
		// リセット値
		if (m_ResetTime > 0.0f)
		{
			// Written only when positive; Decode falls back to 0 when the key is absent, so the
			// round trip is consistent.
			json.AddField("reset", m_ResetTime);
		}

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

		// リセット値
		m_ResetTime = MiniJSONUtil.GetSafeFloat(json, "reset", 0.0f);
	}
}

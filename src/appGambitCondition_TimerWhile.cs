/*
 * True on every read until the limit is reached, then false for one read while the time restarts
 * at zero.
 */
using UnityEngine;

//-------------------------------------------

/// <summary>
/// 秒間
/// </summary>
public class appGambitCondition_TimerWhile : appGambitCondition_TimerBase
{
	/// <summary>
	/// 有効かチェック
	/// </summary>
	public override bool enabled
	{
		get
		{
			UpdateTime();

			if (m_Time < m_fValue)
			{
				m_Enabled = true;
			}
			else
			{
				m_Enabled = false;
				// Restarting here begins a new true period on the next read and re-rolls any
				// random extension.
				m_Time = 0;
			}

			return m_Enabled;
		}
	}

	/// <summary>
	/// 文字列化
	/// </summary>
	public override string ToString()
	{
		return MakeString(" 秒間ずっと", 0.0f);
	}
}

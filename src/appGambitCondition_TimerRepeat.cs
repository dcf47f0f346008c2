/*
 * A repeating timer that is true on a single read each time the limit is reached, then restarts
 * counting from zero.
 */
using UnityEngine;

//-------------------------------------------

/// <summary>
/// 秒間隔
/// </summary>
public class appGambitCondition_TimerRepeat : appGambitCondition_TimerBase
{
	/// <summary>
	/// 有効かチェック
	/// </summary>
	public override bool enabled
	{
		get
		{
			UpdateTime();

			if (m_Time >= m_fValue)
			{
				// Zeroing counts as a restart in `UpdateTime`, so any random extension is rolled
				// again for the next interval.
				m_Time = 0;
				m_Enabled = true;
			}
			else
			{
				m_Enabled = false;
			}

			return m_Enabled;
		}
	}

	/// <summary>
	/// 文字列化
	/// </summary>
	public override string ToString()
	{
		return MakeString(" 秒間隔", 0.0f);
	}
}

using System.Reflection;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// メモリ改竄チェック.
/// A CheckSum object stores a sum of its own values when CalcSum runs. Each Add checks that sum
/// again; a value changed since then counts as tampering, and the callback given to
/// StartDetection runs on the next Update.
/// </summary>
public class sysCheatChecker : sysMonoSingleton<sysCheatChecker>
{
	//-------------------------------------------------------------
	//	チェックサムを持つデータの基底
	public class CheckSum
	{
		private int m_CheckSum;

		// Sums the value fields (numbers, flags, strings and arrays of them) of the derived
		// classes.
		public void CalcSum()
		{
			m_CheckSum = GetSum();
		}

		// Checks the stored sum now (see Add).
		public void CheatScan()
		{
			Add(this);
		}

		internal bool IsValidSum()
		{
			return m_CheckSum == GetSum();
		}

		private int GetSum()
		{
			int sum = 17;
			for (System.Type type = GetType(); type != typeof(CheckSum); type = type.BaseType)
			{
				FieldInfo[] fields = type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
				for (int i = 0; i < fields.Length; i++)
				{
					object value = fields[i].GetValue(this);
					System.Array array = value as System.Array;
					if (array != null)
					{
						foreach (object item in array)
						{
							sum = sum * 31 + GetValueHash(item);
						}
					}
					else
					{
						sum = sum * 31 + GetValueHash(value);
					}
				}
			}
			return sum;
		}

		private static int GetValueHash(object value)
		{
			return (value is System.ValueType || value is string) ? value.GetHashCode() : 0;
		}
	}

	//-------------------------------------------------------------
	private static bool m_Detected = false;
	private System.Action m_Callback;

	//-------------------------------------------------------------
	//	チェック (値を読むたびに呼ばれる)
	public static void Add(CheckSum data)
	{
		if (data != null && !data.IsValidSum())
		{
			m_Detected = true;
		}
	}

	//-------------------------------------------------------------
	//	検出開始
	public void StartDetection(System.Action callback)
	{
		m_Callback = callback;
	}

	//-------------------------------------------------------------
	protected override void Update()
	{
		base.Update();

		if (m_Detected && m_Callback != null)
		{
			m_Detected = false;
			m_Callback();
		}
	}
}

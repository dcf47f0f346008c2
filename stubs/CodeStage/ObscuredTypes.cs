// CodeStage Anti-Cheat Toolkit stand-in: ObscuredInt/Float/Bool hold their plain value and convert both ways, so they compare and calculate as that value.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	[Serializable]
	public struct ObscuredInt
	{
		private int m_Value;

		public static implicit operator ObscuredInt(int value)
		{
			return new ObscuredInt { m_Value = value };
		}

		public static implicit operator int(ObscuredInt value)
		{
			return value.m_Value;
		}

		public static ObscuredInt operator ++(ObscuredInt value)
		{
			return value.m_Value + 1;
		}

		public override string ToString()
		{
			return m_Value.ToString();
		}
	}

	[Serializable]
	public struct ObscuredFloat
	{
		private float m_Value;

		public static implicit operator ObscuredFloat(float value)
		{
			return new ObscuredFloat { m_Value = value };
		}

		public static implicit operator float(ObscuredFloat value)
		{
			return value.m_Value;
		}

		public override string ToString()
		{
			return m_Value.ToString();
		}
	}

	[Serializable]
	public struct ObscuredBool
	{
		private bool m_Value;

		public static implicit operator ObscuredBool(bool value)
		{
			return new ObscuredBool { m_Value = value };
		}

		public static implicit operator bool(ObscuredBool value)
		{
			return value.m_Value;
		}

		public override string ToString()
		{
			return m_Value.ToString();
		}
	}
}

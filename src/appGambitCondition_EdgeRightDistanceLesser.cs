/// <summary>
/// Holds when GetEdgeRightDinstance is strictly below m_fValue; the equal case belongs to the
/// at-least variant.
/// </summary>
public class appGambitCondition_EdgeRightDistanceLesser : appGambitCondition_ObjectFloat
{
	public appGambitCondition_EdgeRightDistanceLesser()
	{
	}

	public override bool	enabled
	{
		get
		{
			return GetEdgeRightDinstance() < m_fValue;
		}
	}

	public override string ToString()
	{
		return "右端と距離の差が " + m_fValue + "m 未満"; 
	}
}

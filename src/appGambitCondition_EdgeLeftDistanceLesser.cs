/// <summary>
/// Holds when GetEdgeLeftDinstance is strictly below m_fValue; the equal case belongs to the
/// at-least variant.
/// </summary>
public class appGambitCondition_EdgeLeftDistanceLesser : appGambitCondition_ObjectFloat
{
	public appGambitCondition_EdgeLeftDistanceLesser()
	{
	}

	public override bool	enabled
	{
		get
		{
			return GetEdgeLeftDinstance() < m_fValue;
		}
	}

	public override string ToString()
	{
		return "左端と距離の差が " + m_fValue + "m 未満"; 
	}
}

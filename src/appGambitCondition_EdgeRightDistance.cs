/// <summary>
/// Holds when GetEdgeRightDinstance is at least m_fValue, so a distance exactly equal to the
/// threshold counts as true.
/// </summary>
public class appGambitCondition_EdgeRightDistance : appGambitCondition_ObjectFloat
{
	public appGambitCondition_EdgeRightDistance()
	{
	}

	public override bool	enabled
	{
		get
		{
			return GetEdgeRightDinstance() >= m_fValue;
		}
	}

	public override string ToString()
	{
		return "右端と距離の差が " + m_fValue + "m 以上"; 
	}
}

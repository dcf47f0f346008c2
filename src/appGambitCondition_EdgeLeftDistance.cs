/// <summary>
/// Holds when GetEdgeLeftDinstance is at least m_fValue, so a distance exactly equal to the
/// threshold counts as true.
/// </summary>
public class appGambitCondition_EdgeLeftDistance : appGambitCondition_ObjectFloat
{
	public appGambitCondition_EdgeLeftDistance()
	{
	}

	public override bool	enabled
	{
		get
		{
			return GetEdgeLeftDinstance() >= m_fValue;
		}
	}

	public override string ToString()
	{
		return "左端と距離の差が " + m_fValue + "m 以上"; 
	}
}

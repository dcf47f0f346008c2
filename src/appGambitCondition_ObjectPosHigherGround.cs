/*
 * Measures the target's height above the point returned by its owner's GetGroundDownPos and passes
 * when that height is at least m_fValue. Target y 4 over ground y 1 gives 3, which passes for
 * m_fValue 3.
 */
using UnityEngine;

public class appGambitCondition_ObjectPosHigherGround : appGambitCondition_ObjectFloat
{
	public appGambitCondition_ObjectPosHigherGround()
		:base()
	{
	}
	
	public override bool enabled
	{
		get	{				
			if( m_ObjectElement != null)
			{
				float distance = m_ObjectElement.GetPos().y - m_ObjectElement.GetOwner().GetGroundDownPos().y;
				if( distance >= m_fValue )
				{
					return true;
				}
			}
			return false;
		}
	}
	
	public override string ToString()
	{
		if( m_ObjectElement == GetElement() )
		{
			return "自身の高さが地面から " + m_fValue + "m 以上";
		}
		else if( m_ObjectElement != null )
		{
			return m_ObjectElement.GetName() + "の高さが地面から " + m_fValue + "m 以上";
		}
		return "Xの高さが地面からN以上";
	}
}

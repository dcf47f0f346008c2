using UnityEngine;

/// <summary>
/// Passes when the target's height above its owner's GetGroundDownPos point is strictly less than
/// m_fValue. Target y 1.5 over ground y 1 gives 0.5, which passes for m_fValue 1. A null target
/// yields false.
/// </summary>
public class appGambitCondition_ObjectPosLowerGround : appGambitCondition_ObjectFloat
{
	public appGambitCondition_ObjectPosLowerGround()
		:base()
	{
	}
	
	public override bool enabled
	{
		get	{				
			if( m_ObjectElement != null)
			{
				float distance = m_ObjectElement.GetPos().y - m_ObjectElement.GetOwner().GetGroundDownPos().y;
				if( distance < m_fValue )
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
			return "自身の高さが地面から " + m_fValue + "m 未満";
		}
		else if( m_ObjectElement != null )
		{
			return m_ObjectElement.GetName() + "の高さが地面から " + m_fValue + "m 未満";
		}
		return "Xの高さが地面からN未満";
	}
}

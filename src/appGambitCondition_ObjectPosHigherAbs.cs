/*
 * Ignores the own element and compares the target's raw y position with m_fValue, passing at y >=
 * m_fValue. For example, y 2 passes for m_fValue 2. A null target yields false.
 */
using UnityEngine;

public class appGambitCondition_ObjectPosHigherAbs : appGambitCondition_ObjectFloat
{
	public appGambitCondition_ObjectPosHigherAbs()
		:base()
	{
	}

	public override bool enabled
	{
		get	{				
			if( m_ObjectElement != null)
			{
				float distance = m_ObjectElement.GetPos().y;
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
			return "自身の高さが " + m_fValue + "m 以上";
		}
		else if( m_ObjectElement != null )
		{
			return m_ObjectElement.GetName() + "の高さが " + m_fValue + "m 以上";
		}
		return "Xの高さがN以上";
	}
}

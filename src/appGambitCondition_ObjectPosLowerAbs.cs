/*
 * Compares only the target's raw y position and passes when it is strictly below m_fValue, for
 * example y 1.5 against m_fValue 2. The own element plays no part, and a null target yields false.
 */
using UnityEngine;

public class appGambitCondition_ObjectPosLowerAbs : appGambitCondition_ObjectFloat
{
	public appGambitCondition_ObjectPosLowerAbs()
		:base()
	{
	}

	public override bool enabled
	{
		get	{				
			if( m_ObjectElement != null)
			{
				float distance = m_ObjectElement.GetPos().y;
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
			return "自身の高さが " + m_fValue + "m 未満";
		}
		else if( m_ObjectElement != null )
		{
			return m_ObjectElement.GetName() + "の高さが " + m_fValue + "m 未満";
		}
		return "Xの高さがN未満";
	}
}

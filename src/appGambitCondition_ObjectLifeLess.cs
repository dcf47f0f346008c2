/*
 * True when the target's life is strictly below m_fValue percent of its maximum. With max 120 and
 * m_fValue 25 the threshold is 30, so life 30 fails and life 29 passes. A null target yields
 * false.
 */
using UnityEngine;

public class appGambitCondition_ObjectLifeLess : appGambitCondition_ObjectFloat
{
	public appGambitCondition_ObjectLifeLess()
		:base()
	{
	}

	public override bool enabled
	{
		get	{
			if(m_ObjectElement != null && m_ObjectElement.GetLife() < (m_ObjectElement.GetLifeMax()*m_fValue*0.01f))
			{
				return true;
			}
			return false;
		}
	}

	public override string ToString()
	{
		if( m_ObjectElement == GetElement() )
		{
			return "自身のライフが " + m_fValue + "%未満";
		}
		else if( m_ObjectElement != null )
		{
			return m_ObjectElement.GetName() + "のライフが " + m_fValue + "%未満";
		}

		return "XのライフN未満";
	}
	
	public override void Initialize(appGambit gambit,appGambitCondition.Type type,appGambitCondition.TableInfo info)
	{
		base.Initialize(gambit,type,info);
	}
	
	public override void Release()
	{
		base.Release();
	}
}

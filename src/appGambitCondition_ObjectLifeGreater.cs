/*
 * True when the target's life is at least m_fValue percent of its maximum. For life 30, max 120
 * and m_fValue 25, the threshold is 120*25*0.01 = 30, so 30 >= 30 passes. A null target yields
 * false.
 */
using UnityEngine;

public class appGambitCondition_ObjectLifeGreater : appGambitCondition_ObjectFloat
{
	public appGambitCondition_ObjectLifeGreater()
		:base()
	{
	}

	public override bool enabled
	{
		get	{				
			if(m_ObjectElement != null && m_ObjectElement.GetLife() >= (m_ObjectElement.GetLifeMax()*m_fValue*0.01f))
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
			return "自身のライフが " + m_fValue + "%以上";
		}
		else if( m_ObjectElement != null )
		{
			return m_ObjectElement.GetName() + "のライフが " + m_fValue + "%以上";
		}

		return "XのライフN以上";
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

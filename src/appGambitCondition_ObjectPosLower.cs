using UnityEngine;

/// <summary>
/// Signed vertical test: true when own y minus target y is below m_fValue, so any target above the
/// own element passes for a positive threshold. Own y 2 and target y 5 give -3, which passes for
/// m_fValue 1. A null target yields false.
/// </summary>
public class appGambitCondition_ObjectPosLower : appGambitCondition_ObjectFloat
{
	public appGambitCondition_ObjectPosLower()
		:base()
	{
	}

	public override bool enabled
	{
		get	{				
			if( m_ObjectElement != null)
			{
				float distance = GetElement().GetPos().y - m_ObjectElement.GetPos().y;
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
			return "自身との高さの差が " + m_fValue + "m 未満";
		}
		else if( m_ObjectElement != null )
		{
			return m_ObjectElement.GetName() + "との高さの差が " + m_fValue + "m 未満";
		}
		return "Xとの高さの差N未満";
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

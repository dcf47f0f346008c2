/*
 * True when own x and target x differ by less than m_fValue in either direction. For example, 3
 * and -2 give 5 < 6, which passes for m_fValue 6. A null target yields false rather than true, so
 * this is not a plain complement of the greater-distance test.
 */
using UnityEngine;

public class appGambitCondition_ObjectPosLess : appGambitCondition_ObjectFloat
{
	public appGambitCondition_ObjectPosLess()
		:base()
	{
	}

	public override bool enabled
	{
		get	{				
			if( m_ObjectElement != null)
			{
				float distance = GetElement().GetPos().x - m_ObjectElement.GetPos().x;
				if( Mathf.Abs(distance) < m_fValue )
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
			return "自身との距離が " + m_fValue + "m 未満";
		}
		else if( m_ObjectElement != null )
		{
			return m_ObjectElement.GetName() + "との距離が " + m_fValue + "m 未満";
		}

		return "Xとの距離N未満";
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

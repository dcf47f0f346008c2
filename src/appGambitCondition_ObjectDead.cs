/*
 * Latches true the first time Update receives an element whose index equals m_ObjectIndex, and
 * schedules no timed reset. Only that latching call returns false; every other call returns true.
 */
using UnityEngine;

public class appGambitCondition_ObjectDead : appGambitCondition_Object
{
	public appGambitCondition_ObjectDead()
		:base()
	{
	}
	
	public override string ToString()
	{
		if( m_ObjectElement == GetElement() )
		{
			return "自身が死亡";
		}
		else if( m_ObjectElement != null )
		{
			return m_ObjectElement.GetName() + "が死亡";
		}
		return "Xが死亡";
	}
	
	public override void Initialize(appGambit gambit,appGambitCondition.Type type,appGambitCondition.TableInfo info)
	{
		base.Initialize(gambit,type,info);
	}

	public override void Release()
	{
		base.Release();
	}

	public override bool Update(appObjectElement element)
	{
		if( m_Enabled == false )
		{
			if( element.GetIndex() == m_ObjectIndex )
			{
				m_Enabled = true;
				return false;
			}
		}
		return true;
	}
}

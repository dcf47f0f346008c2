/*
 * One class serves two condition types. With OBJECT_DISPON it is true while the target element
 * reports IsDisp; with any other type it is true while IsDisp is false.
 */
using UnityEngine;

public class appGambitCondition_ObjectDisp : appGambitCondition_Object
{
	public appGambitCondition_ObjectDisp()
		:base()
	{
	}
	
	public override bool enabled
	{
		get	{
			if( m_ObjectElement != null )
			{
				// A null target yields false for both types, so the hidden variant does not fire
				// for a missing element.
				return (m_Type == appGambitCondition.Type.OBJECT_DISPON) ? m_ObjectElement.IsDisp() : !m_ObjectElement.IsDisp();
			}
			return false;
		}
	}
	
	public override string ToString()
	{
		if( m_ObjectElement == GetElement() )
		{
			// For a self target the label depends only on the type. Other targets fall back to the
			// X placeholder when the element is null.
			return (m_Type == appGambitCondition.Type.OBJECT_DISPON) ? "自身が表示中" : "自身が非表示中";
		}
		else
		{
			if( m_Type == appGambitCondition.Type.OBJECT_DISPON )
			{
				if( m_ObjectElement != null )
				{
					return m_ObjectElement.GetName() + "が表示中";
				}
				return "Xが表示中";
			}
			else
			{
				if( m_ObjectElement != null )
				{
					return m_ObjectElement.GetName() + "が非表示中";
				}
				return "Xが非表示中";
			}
		}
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

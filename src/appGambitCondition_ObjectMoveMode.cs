/*
 * Serves two condition types: OBJECT_GROUND reads the target's isGroundMode and OBJECT_AIR reads
 * isAirMode. A null target, or any other type, yields false.
 */
using UnityEngine;

public class appGambitCondition_ObjectMoveMode : appGambitCondition_Object
{
	public appGambitCondition_ObjectMoveMode()
		:base()
	{
	}
	
	public override bool enabled
	{
		get	{
			if( m_ObjectElement != null )
			{
				if( m_Type == appGambitCondition.Type.OBJECT_GROUND )
				{
					return m_ObjectElement.isGroundMode;
				}
				else if( m_Type == appGambitCondition.Type.OBJECT_AIR )
				{
					return m_ObjectElement.isAirMode;
				}
			}
			return false;
		}
	}
	
	public override string ToString()
	{
		// For a self target the label depends only on the type. For other targets the element's
		// name is used, or the X placeholder when the element is null.
		if( m_ObjectElement == GetElement() )
		{
			if( m_Type == appGambitCondition.Type.OBJECT_GROUND )
			{
				return "自身が地上モード";
			}
			else if( m_Type == appGambitCondition.Type.OBJECT_AIR )
			{
				return "自身が飛行モード";
			}
		}
		else
		{
			if( m_Type == appGambitCondition.Type.OBJECT_GROUND )
			{
				if( m_ObjectElement != null )
				{
					return m_ObjectElement.GetName() + "が地上モード";
				}
				return "Xが地上モード";
			}
			else if( m_Type == appGambitCondition.Type.OBJECT_AIR )
			{
				if( m_ObjectElement != null )
				{
					return m_ObjectElement.GetName() + "が飛行モード";
				}
				return "Xが飛行モード";
			}
		}
		return "Xが飛行モード";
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

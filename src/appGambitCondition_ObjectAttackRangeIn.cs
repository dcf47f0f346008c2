/*
 * True while the target element's owning object is alive and IsAttackTarget returns true for it. A
 * null element, a null owner or a dead owner yields false. ToString builds the label from the same
 * target, naming it as self when it is the condition's own element.
 */
using UnityEngine;

public class appGambitCondition_ObjectAttackRangeIn : appGambitCondition_Object
{
	public appGambitCondition_ObjectAttackRangeIn()
		:base()
	{
	}

	public override bool enabled
	{
		get	{
			if( m_ObjectElement != null )
			{
				appObject obj = m_ObjectElement.GetOwner();
				if( obj != null && obj.IsAlive() == true )
				{
					return obj.IsAttackTarget();
				}
			}
			return false;
		}
	}

	public override string ToString()
	{
		if( m_ObjectElement == GetElement() )
		{
			return "自身の攻撃範囲に敵がいる";
		}
		else if( m_ObjectElement != null )
		{
			return m_ObjectElement.GetName() + "の攻撃範囲に敵がいる";
		}
		return "Xの攻撃範囲に敵がいる";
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

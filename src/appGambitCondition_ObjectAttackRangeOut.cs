/*
 * True when the target element's owning object is alive and IsAttackTarget is false. A null
 * element, a null owner or a dead owner still yields false, so this is not a plain negation of the
 * range-in condition.
 */
using UnityEngine;

public class appGambitCondition_ObjectAttackRangeOut : appGambitCondition_Object
{
	public appGambitCondition_ObjectAttackRangeOut()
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
					return !obj.IsAttackTarget();
				}
			}
			return false;
		}
	}

	public override string ToString()
	{
		if( m_ObjectElement == GetElement() )
		{
			return "自身の攻撃範囲に敵がいない";
		}
		else if( m_ObjectElement != null )
		{
			return m_ObjectElement.GetName() + "の攻撃範囲に敵がいない";
		}
		return "Xの攻撃範囲に敵がいない";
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

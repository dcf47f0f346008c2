/*
 * True when the horizontal gap between the own element and the target is at least m_fValue in
 * either direction. Own x 3 and target x -2 give |5| >= 4, which passes for m_fValue 4. A self
 * target gives a gap of 0.
 */
using UnityEngine;

public class appGambitCondition_ObjectPosGreater : appGambitCondition_ObjectFloat
{
	public appGambitCondition_ObjectPosGreater()
		:base()
	{
	}

	public override bool enabled
	{
		get	{				
			if( m_ObjectElement != null)
			{
				float distance = GetElement().GetPos().x - m_ObjectElement.GetPos().x;
				if( Mathf.Abs(distance) >= m_fValue )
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
			return "自身との距離が " + m_fValue + "m 以上";
		}
		else if( m_ObjectElement != null )
		{
			return m_ObjectElement.GetName() + "との距離が " + m_fValue + "m 以上";
		}

		return "Xとの距離N以上";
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

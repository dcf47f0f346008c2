using UnityEngine;

/// <summary>
/// Signed vertical test: true when own y minus target y is at least m_fValue, so it passes only
/// when the own element is that far above the target. Own y 5 and target y 2 pass for m_fValue 3;
/// swapping them gives -3, which fails.
/// </summary>
public class appGambitCondition_ObjectPosHigher : appGambitCondition_ObjectFloat
{
	public appGambitCondition_ObjectPosHigher()
		:base()
	{
	}

	public override bool enabled
	{
		get	{				
			if( m_ObjectElement != null)
			{
				float distance = GetElement().GetPos().y - m_ObjectElement.GetPos().y;
				if( distance >= m_fValue )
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
			return "自身との高さの差が " + m_fValue + "m 以上";
		}
		else if( m_ObjectElement != null )
		{
			return m_ObjectElement.GetName() + "との高さの差が " + m_fValue + "m 以上";
		}
		return "Xとの高さの差N以上";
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

/*
 * Tests one of four state option flags on the target element, chosen by m_iValue from 1 to 4. With
 * OBJECT_STATE_ON the flag must be set; with any other type it must be clear. A null target, or an
 * m_iValue outside 1 to 4, yields false for both types, so the OFF form is not true by default.
 */
using UnityEngine;

public class appGambitCondition_ObjectState : appGambitCondition_ObjectInt
{
	public appGambitCondition_ObjectState()
		:base()
	{
	}
	
	public override bool enabled
	{
		get	{				
			if( m_ObjectElement != null )
			{
				if( m_Type == appGambitCondition.Type.OBJECT_STATE_ON )
				{
					if( m_iValue == 1 )
					{
						return m_ObjectElement.IsOption(appObjectElement.OPTION_STATE_1);
					}
					else if( m_iValue == 2 )
					{
						return m_ObjectElement.IsOption(appObjectElement.OPTION_STATE_2);
					}
					else if( m_iValue == 3 )
					{
						return m_ObjectElement.IsOption(appObjectElement.OPTION_STATE_3);
					}
					else if( m_iValue == 4 )
					{
						return m_ObjectElement.IsOption(appObjectElement.OPTION_STATE_4);
					}
				}
				else
				{
					// Any type other than OBJECT_STATE_ON takes this branch. For example, m_iValue
					// 2 passes here exactly when OPTION_STATE_2 is clear.
					if( m_iValue == 1 )
					{
						return !m_ObjectElement.IsOption(appObjectElement.OPTION_STATE_1);
					}
					else if( m_iValue == 2 )
					{
						return !m_ObjectElement.IsOption(appObjectElement.OPTION_STATE_2);
					}
					else if( m_iValue == 3 )
					{
						return !m_ObjectElement.IsOption(appObjectElement.OPTION_STATE_3);
					}
					else if( m_iValue == 4 )
					{
						return !m_ObjectElement.IsOption(appObjectElement.OPTION_STATE_4);
					}
				}
			}
			return false;
		}
	}

	/// <summary>
	/// The label prints the raw m_iValue even when it is outside 1 to 4, a case in which enabled
	/// returns false.
	/// </summary>
	public override string ToString()
	{
		if( m_ObjectElement == GetElement() )
		{
			if( m_Type == appGambitCondition.Type.OBJECT_STATE_ON )
			{
				return "自身のステータス " + m_iValue + " がON";
			}
			return "自身のステータス " + m_iValue + " がOFF";
		}
		else
		{
			if( m_Type == appGambitCondition.Type.OBJECT_STATE_ON )
			{
				if( m_ObjectElement != null )
				{
					return m_ObjectElement.GetName() + "のステータス " + m_iValue + " がON";
				}
				return "XのステータスNがON";
			}
			
			if( m_ObjectElement != null )
			{
				return m_ObjectElement.GetName() + "のステータス " + m_iValue + " がOFF";
			}
			return "XのステータスNがOFF";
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

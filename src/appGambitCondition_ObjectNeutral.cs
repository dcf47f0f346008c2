/*
 * True exactly when the inherited isNeutral check is true. The label names the target, self, or a
 * placeholder.
 */
using UnityEngine;

public class appGambitCondition_ObjectNeutral : appGambitCondition_Object
{
	public appGambitCondition_ObjectNeutral()
		:base()
	{
	}

	public override bool enabled
	{
		get	{				
			return isNeutral();
		}
	}

	public override string ToString()
	{
		if( m_ObjectElement == GetElement() )
		{
			return "自身がニュートラルなら";
		}
		else if( m_ObjectElement != null )
		{
			return m_ObjectElement.GetName() + "がニュートラルなら";
		}
		return "Xがニュートラルなら";
	}
}

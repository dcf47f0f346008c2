/*
 * Negation of the inherited isNeutral check. The label is built like the neutral condition's: the
 * target's name, self, or a placeholder.
 */
using UnityEngine;

public class appGambitCondition_ObjectNotNeutral : appGambitCondition_Object
{
	public appGambitCondition_ObjectNotNeutral()
		:base()
	{
	}

	public override bool enabled
	{
		get	{				
			return !isNeutral();
		}
	}

	public override string ToString()
	{
		if( m_ObjectElement == GetElement() )
		{
			return "自身がニュートラルでないなら";
		}
		else if( m_ObjectElement != null )
		{
			return m_ObjectElement.GetName() + "がニュートラルでないなら";
		}
		return "Xがニュートラルでないなら";
	}
}

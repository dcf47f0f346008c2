/*
 * Holds when the target owner's GetAnim string equals m_sValue exactly, with no case folding or
 * partial match. A missing target or owner yields false. Reset clears m_Enabled, and the other
 * overrides only forward to the base class.
 */
using UnityEngine;

public class appGambitCondition_ObjectAnim : appGambitCondition_ObjectString
{
	public appGambitCondition_ObjectAnim()
	{
	}

	public override bool enabled
	{
		get
		{
			if(m_ObjectElement != null){
				appObject	obj = m_ObjectElement.GetOwner();
				if(obj != null && obj.GetAnim() == m_sValue){
					return true;
				}
			}
			return false;
		}
	}
	public override string ToString()
	{
		if(m_ObjectElement == GetElement()){
			return "自身のアニメーションが " + m_sValue;
		}
		else if(m_ObjectElement != null){
			return m_ObjectElement.GetName() + "のアニメーションが " + m_sValue;
		}

		return "XのアニメーションがNなら";
	}

	public override void Initialize(appGambit	gambit, appGambitCondition.Type	type, appGambitCondition.TableInfo info)
	{
		base.Initialize(gambit, type, info);
	}
	public override void Copy(appGambitCondition src)
	{
		base.Copy(src);
	}
	public override void		Release()
	{
		base.Release();
	}

	public override  void	Reset()
	{
		m_Enabled   = false;
	}
}

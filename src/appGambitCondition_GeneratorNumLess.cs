/// <summary>
/// Holds when the target element is a generator gimmick whose GetGenNum is strictly below m_iValue.
/// For example, with N = 3, a count of 2 is true and 3 is false. A missing target, a non-gimmick or
/// a non-generator yields false. The description says "self" when the target is this condition's
/// own element.
/// </summary>
public class appGambitCondition_GeneratorNumLess : appGambitCondition_ObjectInt
{
	public appGambitCondition_GeneratorNumLess()
	{
	}

	public override bool	enabled
	{
		get
		{
			if(m_ObjectElement != null && m_ObjectElement.isGimmick){
				appGimmickElement	a = m_ObjectElement as appGimmickElement;
				if(a != null && a.isGenerator){
					return a.GetGenNum() < m_iValue;
				}
			}
			return false;
		}
	}
	public override string ToString()
	{
		if(m_ObjectElement == GetElement()){
			return "自身ジェネレータから出現する敵数 " + m_iValue + "未満";
		}
		else if(m_ObjectElement != null){
			return m_ObjectElement.GetName() + "ジェネレータから出現する敵数 " + m_iValue + "未満";
		}

		return "Xジェネレータから出現する敵数 N 未満";
	}

	public override void Initialize(appGambit	gambit, appGambitCondition.Type	type, appGambitCondition.TableInfo info)
	{
		base.Initialize(gambit, type, info);
	}
	public override void Release()
	{
		base.Release();
	}
}

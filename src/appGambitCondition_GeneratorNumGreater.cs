/// <summary>
/// Holds when the target element is a gimmick that is also a generator and its GetGenNum is at
/// least m_iValue. For example, with N = 3, a count of 3 is true and 2 is false. A missing target,
/// a non-gimmick or a non-generator yields false. The description says "self" when the target is
/// this condition's own element.
/// </summary>
public class appGambitCondition_GeneratorNumGreater : appGambitCondition_ObjectInt
{
	public appGambitCondition_GeneratorNumGreater()
	{
	}

	public override bool	enabled
	{
		get
		{
			if(m_ObjectElement != null && m_ObjectElement.isGimmick){
				appGimmickElement	a = m_ObjectElement as appGimmickElement;
				if(a != null && a.isGenerator){
					return a.GetGenNum() >= m_iValue;
				}
			}
			return false;
		}
	}

	public override string ToString()
	{
		if(m_ObjectElement == GetElement()){
			return "自身ジェネレータから出現する敵数 " + m_iValue + "以上";
		}
		else if(m_ObjectElement != null){
			return m_ObjectElement.GetName() + "ジェネレータから出現する敵数 " + m_iValue + "以上";
		}

		return "Xジェネレータから出現する敵数 N 以上";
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

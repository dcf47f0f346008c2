/// <summary>
/// Holds when the target generator gimmick's GetGenNum has reached or passed its
/// generator.totalMax. The limit comes from the generator itself, so unlike the less and greater
/// variants this class stores no number of its own. A missing target, a non-gimmick or a
/// non-generator yields false.
/// </summary>
public class appGambitCondition_GeneratorNumMax : appGambitCondition_Object
{
	public appGambitCondition_GeneratorNumMax()
	{
	}

	public override bool	enabled
	{
		get
		{
			if(m_ObjectElement != null && m_ObjectElement.isGimmick){
				appGimmickElement	a = m_ObjectElement as appGimmickElement;
				if(a != null && a.isGenerator){
					return a.GetGenNum() >= (a.generator.totalMax);
				}
			}
			return false;
		}
	}

	public override string ToString()
	{
		if(m_ObjectElement == GetElement()){
			return "自身ジェネレータから出現する敵数最大";
		}
		else if(m_ObjectElement != null){
			return m_ObjectElement.GetName() + "ジェネレータから出現する敵数最大";
		}

		return "Xジェネレータから出現する敵数最大";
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

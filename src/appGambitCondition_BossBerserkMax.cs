/// <summary>
/// Holds only when this condition's own element is an appBossElement reporting IsBerserkMax; any
/// other element type yields false.
/// </summary>
public class appGambitCondition_BossBerserkMax : appGambitCondition
{
	public appGambitCondition_BossBerserkMax()
	{
	}

	public override bool	enabled
	{
		get
		{
			appBossElement	bossElement = m_Element as appBossElement;
			if(bossElement != null && bossElement.IsBerserkMax()){
				return true;
			}
			return false;
		}
	}

	public override string ToString()
	{
		return "ボスの凶暴値がMAX";
	}
}

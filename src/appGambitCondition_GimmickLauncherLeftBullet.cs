/// <summary>
/// Holds only when the target launcher gimmick's GetLeftBullet equals m_iValue exactly. For
/// example, N = 0 matches only a launcher reporting zero bullets, and a launcher with 1 left does
/// not match. A missing target, a non-gimmick or a non-launcher yields false.
/// </summary>
public class appGambitCondition_GimmickLauncherLeftBullet : appGambitCondition_ObjectInt
{
	public appGambitCondition_GimmickLauncherLeftBullet()
	{
	}

	public override bool	enabled
	{
		get
		{
			if(m_ObjectElement != null && m_ObjectElement.isGimmick){
				appGimmickElement	a = m_ObjectElement as appGimmickElement;
				if(a != null && a.isLauncher){
					return a.GetLeftBullet() == m_iValue;
				}
			}
			return false;
		}
	}

	public override string ToString()
	{
		if(m_ObjectElement == GetElement()){
			return "自身の残弾が " + m_iValue;
		}
		else if(m_ObjectElement != null){
			return m_ObjectElement.GetName() + "の残弾が " + m_iValue;
		}

		return "Xの残弾がN";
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

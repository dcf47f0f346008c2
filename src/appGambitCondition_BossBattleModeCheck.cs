/// <summary>
/// Holds while the target element's owner is an appCharaBoss whose CurrentBattleMode equals
/// m_sValue. A null or empty mode and a null or empty value count as the same default mode. If the
/// target is missing or its owner is not a boss, the result is false. The text uses "boss" wording
/// when the target is this condition's own element, and the target's name otherwise. Reset clears
/// m_Enabled, and the other overrides only forward to the base class.
/// </summary>
public class appGambitCondition_BossBattleModeCheck : appGambitCondition_ObjectString
{
	public appGambitCondition_BossBattleModeCheck()
	{
	}

	public override bool	enabled
	{
		get
		{
			if(m_ObjectElement != null){
				appCharaBoss boss = m_ObjectElement.GetOwner() as appCharaBoss;
				if(boss != null){
					if(boss.CurrentBattleMode == m_sValue){
						return true;
					}
					else if(string.IsNullOrEmpty(boss.CurrentBattleMode) && string.IsNullOrEmpty(m_sValue)){
						return true;
					}
				}
			}
			return false;
		}
	}

	public override string ToString()
	{
		if(m_ObjectElement == GetElement()){
			if(string.IsNullOrEmpty(m_sValue)) {
				return "ボスのモードが デフォルト";
			}

			return "ボスのモードが " + m_sValue;
		}
		else if(m_ObjectElement != null){
			if(string.IsNullOrEmpty(m_sValue)) {
				return m_ObjectElement.GetName() + "のモードが デフォルト";
			}

			return m_ObjectElement.GetName() + "のモードが " + m_sValue;
		}
		return "ボスのモードがNなら";
	}

	public override void Initialize(appGambit	gambit, appGambitCondition.Type type, appGambitCondition.TableInfo info)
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

	public override void Reset()
	{
		m_Enabled = false;
	}
}

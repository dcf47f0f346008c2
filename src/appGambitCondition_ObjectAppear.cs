/// <summary>
/// Becomes true when Update is handed the element whose index matches the target index. That match
/// sets m_Enabled and returns false, which the code marks as the end of the search. Update calls
/// GetIndex on the element it receives without a null check. For OBJECT_APPEAR the flag stays set
/// until Reset clears it. For OBJECT_APPEAR_ONEOF, a read that finds the flag set calls
/// m_Owner.CallReset(0, this) and returns true. Reading enabled therefore has side effects for that
/// kind.
/// </summary>
public class appGambitCondition_ObjectAppear : appGambitCondition_Object
{
	public appGambitCondition_ObjectAppear()
	{
	}

	public override bool enabled
	{
		get{
			// 1度のみ
			if(m_Type == appGambitCondition.Type.OBJECT_APPEAR_ONEOF){
				if(m_Enabled){
					m_Owner.CallReset(0.0f, this);
					return true;
				}
				return false;
			}
			return m_Enabled;
		}
	}
	public override string ToString()
	{
		if(m_ObjectElement == GetElement()){
			if(m_Type == appGambitCondition.Type.OBJECT_APPEAR){
				return "自身が出現(継続)";
			}
			else if(m_Type == appGambitCondition.Type.OBJECT_APPEAR_ONEOF){
				return "自身が出現(一度のみ)";
			}
		}
		else if(m_ObjectElement != null){
			if(m_Type == appGambitCondition.Type.OBJECT_APPEAR){
				return m_ObjectElement.GetName() + "が出現(継続)";
			}
			else if(m_Type == appGambitCondition.Type.OBJECT_APPEAR_ONEOF){
				return m_ObjectElement.GetName() + "が出現(一度のみ)";
			}
		}

		return "Xが出現";
	}

	public override void Initialize(appGambit	gambit, appGambitCondition.Type	type, appGambitCondition.TableInfo info)
	{
		base.Initialize(gambit, type, info);
	}
	public override void		Release()
	{
		base.Release();
	}

	public override  void	Reset()
	{
		m_Enabled   = false;
	}

	public override bool	Update(appObjectElement	element)
	{
		if(!m_Enabled && element.GetIndex() == m_ObjectIndex){
			m_Enabled = true;
			return false;	// 検索終了
		}
		return true;
	}
}

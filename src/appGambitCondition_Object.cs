/*
 * Base for conditions that test some target element X. It keeps both a reference to the target and
 * the target's index. The index is the durable key: UpdateValue and Encode re-resolve the
 * reference from it through FindAreaElement. The target is saved by guid and resolved back to an
 * element and index on Decode. The target defaults to this condition's own element.
 */
using System.Collections;
using UnityEngine;

public class appGambitCondition_Object : appGambitCondition
{
	/// <summary>
	/// May become null when the index or guid no longer resolves; every subclass check tests for
	/// null first.
	/// </summary>
	protected appObjectElement	m_ObjectElement;
	protected int				m_ObjectIndex;

	public appGambitCondition_Object()
	{
	}

	public override string ToString()
	{
		return "テンプレート";
	}

	public override void Initialize(appGambit	gambit, appGambitCondition.Type type, appGambitCondition.TableInfo info)
	{
		base.Initialize(gambit, type, info);

		// Defaults the target to the condition's own element, which the subclasses' ToString
		// methods detect to produce "self" wording.
		m_ObjectElement = GetElement();
		if(m_ObjectElement != null){
			m_ObjectIndex   = m_ObjectElement.GetIndex();
		}
	}
	public override void Copy(appGambitCondition src)
	{
		base.Copy(src);

		appGambitCondition_Object	a = src as appGambitCondition_Object;
		if(a != null){
			// 自身を指している場合は、切り離してコピーする。
			if(a.m_ObjectElement == a.GetElement()){
				m_ObjectElement = GetElement();
				m_ObjectIndex   = m_ObjectElement.GetIndex();
			}
			else{
				m_ObjectElement = a.m_ObjectElement;
				m_ObjectIndex   = a.m_ObjectIndex;
			}
		}
	}

	public override void Release()
	{
		base.Release();
	}
	/// <summary>
	/// Refreshes the reference from the stored index; the result is null if no area element has
	/// that index.
	/// </summary>
	public override  void	UpdateValue()
	{
		m_ObjectElement = FindAreaElement(m_ObjectIndex);
	}

	/// <summary>
	/// Reports neutral when the owner's current action has type 1, checking appChara first and
	/// appGimmick second. Any other owner kind, or a missing target, gives false.
	/// </summary>
	protected bool	isNeutral()
	{
		bool	isNuetral = false;

		appObjectElement	objElem = m_ObjectElement;
		if(objElem != null){
			appChara	chara = objElem.GetOwner() as appChara;
			if(chara){
				isNuetral = chara.action != null && chara.action.current != null && chara.action.current.type == 1;
			}
			else{
				appGimmick	gimmick = objElem.GetOwner() as appGimmick;
				if(gimmick){
					isNuetral = gimmick.action != null && gimmick.action.current != null && gimmick.action.current.type == 1;
				}
			}
		}

		return isNuetral;
	}

	/// <summary>
	/// If the guid is not found, the reference becomes null but the previous index is kept.
	/// </summary>
	public void	SetGuid(string guid)
	{
		m_ObjectElement = FindAreaElement(guid);
		if(m_ObjectElement != null){
			m_ObjectIndex = m_ObjectElement.GetIndex();
		}
	}
	public void	SetIndex(int index)
	{
		// Unlike SetGuid, the index is stored even if the lookup fails, so a later UpdateValue can
		// still resolve it.
		m_ObjectElement = FindAreaElement(index);
		m_ObjectIndex   = index;
	}
	public override void	SetValueIndex(int index)
	{
		m_ObjectElement = FindAreaElement(index);
		m_ObjectIndex   = index;
	}

	public override sysJson Encode()
	{
		sysJson	json = base.Encode();
		if(json == null){
			json = new sysJson(sysJson.Type.OBJECT);
		}
		
		// Re-resolves the target before saving; if it cannot be found, no guid field is written.
		m_ObjectElement = FindAreaElement(m_ObjectIndex);
		if(m_ObjectElement != null){
			json.AddField("guid", m_ObjectElement.GetGuid());
		}

		return json;
	}
	public override void Decode(IDictionary json)
	{
		if(json == null || json.Count == 0){
			return;
		}
		
		base.Decode(json);

		// The index is updated only when the guid resolves; otherwise the previous index remains.
		m_ObjectElement = FindAreaElement(MiniJSONUtil.GetSafeString(json, "guid"));
		if(m_ObjectElement != null){
			m_ObjectIndex   = m_ObjectElement.GetIndex();
		}
	}
}

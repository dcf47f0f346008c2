/*
 * Base for conditions that test one target element against the float threshold m_fValue. The index
 * m_ObjectIndex is the lasting reference to the target. m_ObjectElement is resolved from that
 * index again through FindAreaElement in UpdateValue and Encode. Encode stores the element's guid,
 * and Decode maps that guid back to an index. Subclasses override enabled and ToString; this base
 * returns false and a placeholder label.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class appGambitCondition_ObjectFloat : appGambitCondition
{
	protected appObjectElement m_ObjectElement = null;	//対象インデックスから動的に算出
	protected int m_ObjectIndex = 0;
	
	/// <summary>
	/// Threshold read by subclasses. Initialize sets it to 1, and Decode falls back to 1 when "fv"
	/// is absent.
	/// </summary>
	protected float m_fValue = 0.0f;
	
	public appGambitCondition_ObjectFloat()
		:base()
	{
	}
	
	public override bool enabled
	{
		get	{
			return false;
		}
	}
	
	public override string ToString()
	{
		return "テンプレート";
	}

	public override void Initialize(appGambit gambit,appGambitCondition.Type type,appGambitCondition.TableInfo info)
	{
		base.Initialize(gambit,type,info);

		m_ObjectElement = GetElement();
		if( m_ObjectElement != null )
		{
			m_ObjectIndex = m_ObjectElement.GetIndex();
		}
		m_fValue = 1.0f;
	}
	
	public override void Copy(appGambitCondition src)
	{
		base.Copy(src);
		appGambitCondition_ObjectFloat srcclass = src as appGambitCondition_ObjectFloat;
		if( srcclass != null )
		{
			// A source that targets its own element makes the copy target this condition's own
			// element instead, so a copied self-condition still refers to its new owner.
			if( srcclass.m_ObjectElement == srcclass.GetElement() )
			{
				m_ObjectElement = GetElement();
				m_ObjectIndex = m_ObjectElement.GetIndex();
			}
			else
			{
				m_ObjectElement = srcclass.m_ObjectElement;
				m_ObjectIndex = srcclass.m_ObjectIndex;
			}
			
			m_fValue = srcclass.m_fValue;
		}
	}
	
	public override void Release()
	{
		base.Release();
	}
	
	public override void UpdateValue()
	{
		m_ObjectElement = FindAreaElement(m_ObjectIndex);
	}
	
	public void SetGuid(string guid)
	{
		m_ObjectElement = FindAreaElement(guid);
		if( m_ObjectElement != null )
		{
			// A failed guid lookup leaves m_ObjectIndex unchanged, whereas SetIndex stores the
			// index even when no element is found.
			m_ObjectIndex = m_ObjectElement.GetIndex();
		}
	}
	
	public void SetIndex(int index)
	{
		m_ObjectElement = FindAreaElement(index);
		m_ObjectIndex = index;
	}
	
	public void SetValue(float value)
	{
		m_fValue = value;
	}
	
	public override void SetValueIndex(int index)
	{
		m_ObjectElement = FindAreaElement(index);
		m_ObjectIndex = index;
	}
	
	public override void SetValueFloat(float value)
	{
		m_fValue = value;
	}

	private appStageSetting.AreaInfo GetAreaInfo()
	{
		return appTeamManager.localTeam.stageSetting.GetCurrentArea();
	}

	protected float GetEdgeLeftDinstance()
	{
		// Horizontal distance from the own element to the current area's left edge. Own x 2.5 and
		// edge -4 give 6.5.
		return Mathf.Abs( GetElement().GetPos().x - GetAreaInfo().GetLeftPos());
	}
	
	protected float GetEdgeRightDinstance()
	{
		return Mathf.Abs( GetElement().GetPos().x - GetAreaInfo().GetRightPos());
	}

	public override sysJson Encode()
	{
		sysJson user = base.Encode();

		if( user == null )
		{
			user = new sysJson(sysJson.Type.OBJECT);
		}

		// Because the element is looked up again here, "guid" is written only if the index still
		// names an element in the area, while "fv" is always written.
		m_ObjectElement = FindAreaElement(m_ObjectIndex);
		if( m_ObjectElement != null )
		{
			user.AddField("guid",m_ObjectElement.GetGuid());
		}

		user.AddField("fv",m_fValue);

		return user;
	}

	public override void Decode(System.Collections.IDictionary json)
	{
		if( json == null || json.Count == 0 )
		{
			return;
		}

		//■親クラスのデコード
		base.Decode(json);

		m_ObjectElement = FindAreaElement(MiniJSONUtil.GetSafeString(json,"guid"));
		if( m_ObjectElement != null )
		{
			m_ObjectIndex = m_ObjectElement.GetIndex();
		}
		// An empty or null dictionary returns early above, so the threshold is replaced only when
		// some JSON is present.
		m_fValue = MiniJSONUtil.GetSafeFloat(json,"fv",1.0f);
	}
}

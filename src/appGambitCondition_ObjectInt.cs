using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Base for conditions that test one target element against the integer m_iValue. The target is
/// kept as the index m_ObjectIndex and resolved through FindAreaElement in UpdateValue and Encode.
/// The guid stored by Encode is turned back into an index by Decode. Subclasses supply enabled and
/// ToString; this base reports false and a placeholder label.
/// </summary>
public class appGambitCondition_ObjectInt : appGambitCondition
{
	protected appObjectElement m_ObjectElement = null;	//対象インデックスから動的に算出
	protected int m_ObjectIndex = 0;
	
	/// <summary>
	/// Integer parameter read by subclasses. Initialize sets it to 0.
	/// </summary>
	protected int m_iValue = 0;

	public appGambitCondition_ObjectInt()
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
		m_iValue = 0;
	}
	
	public override void Copy(appGambitCondition src)
	{
		base.Copy(src);
		appGambitCondition_ObjectInt srcclass = src as appGambitCondition_ObjectInt;
		if( srcclass != null )
		{
			// When the source targets its own element, the copy targets this condition's own
			// element rather than the source's.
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
			
			m_iValue = srcclass.m_iValue;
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
			m_ObjectIndex = m_ObjectElement.GetIndex();
		}
	}

	public void SetIndex(int index)
	{
		m_ObjectElement = FindAreaElement(index);
		// The index is stored even if no element is found, so UpdateValue can resolve it later.
		m_ObjectIndex = index;
	}

	public void SetValue(int value)
	{
		m_iValue = value;
	}

	public override void SetValueIndex(int index)
	{
		m_ObjectElement = FindAreaElement(index);
		m_ObjectIndex = index;
	}

	public override void SetValueInt(int value)
	{
		m_iValue = value;
	}

	public override sysJson Encode()
	{
		sysJson user = base.Encode();
		
		if( user == null )
		{
			user = new sysJson(sysJson.Type.OBJECT);
		}
		
		// The guid is written only when the index currently names an element; "fi" is always
		// written.
		m_ObjectElement = FindAreaElement(m_ObjectIndex);
		if( m_ObjectElement != null )
		{
			user.AddField("guid",m_ObjectElement.GetGuid());
		}

		user.AddField("fi",m_iValue);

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
		// An absent "fi" decodes as 1, while Initialize starts the value at 0.
		m_iValue = MiniJSONUtil.GetSafeInt(json,"fi",1);
	}
}

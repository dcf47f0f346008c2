/*
 * Base for conditions that use only the float m_fValue, with no target element. It stores, copies
 * and serializes the value under "fv", and it reports false with a placeholder label until a
 * subclass overrides enabled and ToString.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class appGambitCondition_PlayerFloat : appGambitCondition
{
	protected float m_fValue = 0.0f;
	
	public appGambitCondition_PlayerFloat()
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

		m_fValue = 0.0f;
	}
	
	public override void Copy(appGambitCondition src)
	{
		base.Copy(src);
		appGambitCondition_PlayerFloat srcclass = src as appGambitCondition_PlayerFloat;
		if( srcclass != null )
		{
			m_fValue = srcclass.m_fValue;
		}
	}
	
	public override void Release()
	{
		base.Release();
	}

	/// <summary>
	/// Nothing is refreshed here, because there is no target element to resolve again.
	/// </summary>
	public override void UpdateValue()
	{
	}

	public void SetValue(float value)
	{
		m_fValue = value;
	}
	
	public override void SetValueFloat(float value)
	{
		m_fValue = value;
	}

	public override sysJson Encode()
	{
		sysJson user = base.Encode();
		
		if( user == null )
		{
			user = new sysJson(sysJson.Type.OBJECT);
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
		
		// An absent "fv" decodes as 1 rather than the 0 set by Initialize. A null or empty
		// dictionary returns early and leaves the current value untouched.
		m_fValue = MiniJSONUtil.GetSafeFloat(json,"fv",1.0f);
	}
}

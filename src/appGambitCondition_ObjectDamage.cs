/*
 * Latches the condition to true once Update receives the element whose index equals m_ObjectIndex.
 * When m_ResetTime is positive it asks m_Owner to call Reset after that many seconds, which clears
 * m_Enabled so a later matching Update can latch it again. The reset time is copied, written as
 * "reset" only when positive, and read back with a default of 0.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class appGambitCondition_ObjectDamage : appGambitCondition_Object
{
	/// <summary>
	/// Seconds before the latch is cleared. Zero or less means CallReset is never requested and the
	/// latch stays set until Reset is called.
	/// </summary>
	private float m_ResetTime = 0.0f;
	
	public appGambitCondition_ObjectDamage()
		:base()
	{
	}

	public override string ToString()
	{
		if( m_ObjectElement == GetElement() )
		{
			if( m_ResetTime > 0.0f )
			{
				return "自身がダメージ(" + m_ResetTime + "秒でリセット)";
			}
			return "自身がダメージ";
		}
		else if( m_ObjectElement != null )
		{
			if( m_ResetTime > 0.0f )
			{
				return m_ObjectElement.GetName() + "がダメージ(" + m_ResetTime + "秒でリセット)";
			}
			return m_ObjectElement.GetName() + "がダメージ";
		}
		return "Xがダメージ";
	}

	public override void Initialize(appGambit gambit,appGambitCondition.Type type,appGambitCondition.TableInfo info)
	{
		base.Initialize(gambit,type,info);
	}
	
	public override void Copy(appGambitCondition src)
	{
		base.Copy(src);

		appGambitCondition_ObjectDamage srcclass = src as appGambitCondition_ObjectDamage;
		if( srcclass != null )
		{
			m_ResetTime = srcclass.m_ResetTime;
		}
	}
	
	public override void Reset()
	{
		m_Enabled = false;
	}

	public override void Release()
	{
		base.Release();
	}

	public override bool Update(appObjectElement element)
	{
		if( m_Enabled == false )
		{
			if( element.GetIndex() == m_ObjectIndex )
			{
				m_Enabled = true;

				if( m_ResetTime > 0.0f )
				{
					m_Owner.CallReset(m_ResetTime,this);
				}
			}
		}
		return true;
	}

	public override sysJson Encode()
	{
		sysJson user = base.Encode();
		
		if( user == null )
		{
			user = new sysJson(sysJson.Type.OBJECT);
		}
		
		if( m_ResetTime > 0.0f )
		{
			user.AddField("reset",m_ResetTime);
		}
		return user;
	}
	
	public override void Decode(System.Collections.IDictionary json)
	{
		// Null or empty input returns before the base decode, so both the target and the reset
		// time keep their current values.
		if( json == null || json.Count == 0 )
		{
			return;
		}
		
		//■親クラスのデコード
		base.Decode(json);
		
		m_ResetTime = MiniJSONUtil.GetSafeFloat(json,"reset",0.0f);
	}
}

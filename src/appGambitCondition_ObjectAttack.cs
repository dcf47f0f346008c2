/*
 * Latches the condition to true once Update sees an element whose index equals m_ObjectIndex and,
 * when m_ResetTime is positive, asks m_Owner to reset it after that many seconds. Reset only
 * clears m_Enabled, so the next matching Update can latch it again. Copy, Encode and Decode carry
 * the reset time after the base class has handled the target.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class appGambitCondition_ObjectAttack : appGambitCondition_Object
{
	/// <summary>
	/// Reset delay in seconds. Zero or less schedules no reset and leaves "reset" out of the
	/// encoded JSON.
	/// </summary>
	private float m_ResetTime = 0.0f;

	public appGambitCondition_ObjectAttack()
		:base()
	{
	}

	public override string ToString()
	{
		if( m_ObjectElement == GetElement() )
		{
			if( m_ResetTime > 0.0f )
			{
				return "自身が攻撃(" + m_ResetTime + "秒でリセット)";
			}
			return "自身が攻撃";
		}
		else if( m_ObjectElement != null )
		{
			if( m_ResetTime > 0.0f )
			{
				return m_ObjectElement.GetName() + "が攻撃(" + m_ResetTime + "秒でリセット)";
			}
			return m_ObjectElement.GetName() + "が攻撃";
		}
		return "Xが攻撃";
	}

	public override void Initialize(appGambit gambit,appGambitCondition.Type type,appGambitCondition.TableInfo info)
	{
		base.Initialize(gambit,type,info);
	}
	
	public override void Copy(appGambitCondition src)
	{
		base.Copy(src);

		appGambitCondition_ObjectAttack srcclass = src as appGambitCondition_ObjectAttack;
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
			// A non-matching element leaves the latch untouched, and Update returns true whether
			// or not it latched.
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
		if( json == null || json.Count == 0 )
		{
			return;
		}

		//■親クラスのデコード
		base.Decode(json);
		
		m_ResetTime = MiniJSONUtil.GetSafeFloat(json,"reset",0.0f);
	}
}

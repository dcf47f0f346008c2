/*
 * Base for conditions carrying a single float threshold, m_fValue. On its own it never holds, so
 * subclasses supply the comparison. The value is set through SetValue or SetValueFloat, carried
 * over by Copy, and saved and loaded under the "fv" key.
 */
using System.Collections;

public class appGambitCondition_Float : appGambitCondition
{
	protected float	m_fValue;

	public appGambitCondition_Float()
	{
	}

	public override bool	enabled
	{
		get
		{
			return false;
		}
	}
	public override string ToString()
	{
		return "テンプレート";
	}

	public override void Initialize(appGambit	gambit, appGambitCondition.Type type, appGambitCondition.TableInfo info)
	{
		base.Initialize(gambit, type, info);
		
		// Starts at 0 here, but Decode falls back to 1.0 when "fv" is absent, so a fresh condition
		// and one loaded from data without the key differ.
		m_fValue = 0.0f;
	}
	public override void Copy(appGambitCondition src)
	{
		base.Copy(src);

		// Copying from a condition that is not float-based leaves the current value unchanged.
		appGambitCondition_Float	a = src as appGambitCondition_Float;
		if(a != null){
			m_fValue = a.m_fValue;
		}
	}
	public override void Release()
	{
		base.Release();
	}
	public override  void	UpdateValue()
	{
	}
	public void		SetValue(float value)
	{
		m_fValue = value;
	}
	public override void	SetValueFloat(float value)
	{
		m_fValue = value;
	}

	public override sysJson Encode()
	{
		sysJson	json = base.Encode();
		// Guards against an override of the base Encode returning null, so the "fv" field always
		// has an object to go into.
		if(json == null){
			json = new sysJson(sysJson.Type.OBJECT);
		}

		json.AddField("fv", m_fValue);

		return json;
	}
	public override void Decode(IDictionary json)
	{
		if(json == null || json.Count == 0){
			return;
		}

		base.Decode(json);

		// A missing "fv" key yields 1.0 rather than 0.
		m_fValue   = MiniJSONUtil.GetSafeFloat(json, "fv", 1.0f);
	}
}

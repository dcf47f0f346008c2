/*
 * Condition that always holds. Its enabled property and Update both return true, and it saves only
 * the base type field. CreateCondition also returns it as the fallback when a kind cannot be
 * built.
 */
using System.Collections;

public class appGambitCondition_None : appGambitCondition
{
	public appGambitCondition_None()
	{
	}

	public override bool enabled
	{
		get { return true; }
	}

	public override string ToString()
	{
		return "条件なし";
	}

	public override void Initialize(appGambit	gambit, appGambitCondition.Type	type, appGambitCondition.TableInfo info)
	{
		base.Initialize(gambit, type, info);
	}
	public override void Release()
	{
		base.Release();
	}
	public override bool Update(appObjectElement element)
	{
		return true;
	}

	public override sysJson Encode()
	{
		return base.Encode();
	}
	/// <summary>
	/// Nothing beyond the type is stored, so the base Decode is not needed.
	/// </summary>
	public override void Decode(IDictionary json)
	{
		if(json == null || json.Count == 0){
			return;
		}
	}
}

using System.Collections.Generic;

/// <summary>
/// sysJson の補助.
/// </summary>
public static class sysJsonUtil
{
	//-------------------------------------------------------------
	//	文字列ノードを作る
	public static sysJson CreateString(string text)
	{
		sysJson json = new sysJson(sysJson.Type.STRING);
		json.str = text;
		return json;
	}

	//-------------------------------------------------------------
	//	スレッドでデコード
	//	With a thread manager the text is decoded into json by a job the caller waits on;
	//	otherwise it is decoded at once and null is returned.
	public static sysThreadManager.Job DecodeThread(sysJson json, string text)
	{
		if (sysThreadManager.HasInstance())
		{
			return sysThreadManager.instance.AddJob("json_decode", (sysThreadManager.Job job) => { json.Decode(-1, text); }, null);
		}
		json.Decode(-1, text);
		return null;
	}

	//-------------------------------------------------------------
	//	子要素を順に (番号, 要素) で呼ぶ
	public static void ForEach(sysJson json, System.Action<int, sysJson> action)
	{
		if (json == null || json.dict == null)
		{
			return;
		}
		int index = 0;
		foreach (KeyValuePair<string, sysJson> pair in json.dict)
		{
			action(index++, pair.Value);
		}
	}
}

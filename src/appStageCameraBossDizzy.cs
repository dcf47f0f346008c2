/*
 * Boss camera staging that, after its focus time ends, makes an appCharaBoss target play its dizzy
 * pop.
 */
using UnityEngine;

/// <summary>
/// ボスガチャ演出・平伏に表現.
/// </summary>
public class appStageCameraBossDizzy : appStageCameraBossFocus
{
	public appStageCameraBossDizzy(string name, appObject target, appBossElement.StageCameraBossParam param) : base(name, target, param)
	{
	}

	/// <summary>
	/// 自分型を指定しての演出ポップ.
	/// </summary>
	override protected void SelfPop()
	{
		appCharaBoss ab = m_Target as appCharaBoss;
		if (ab != null)
		{
			ab.CameraPopDizzy();
		}
	}
}

/*
 * Boss camera staging that, after its focus time ends, makes an appCharaBoss target play its anger
 * pop.
 */
using UnityEngine;

/// <summary>
/// ボスガチャ演出・怒りを表現.
/// </summary>
public class appStageCameraBossAnger : appStageCameraBossFocus
{
	public appStageCameraBossAnger(string name, appObject target, appBossElement.StageCameraBossParam param) : base(name, target, param)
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
			ab.CameraPopAnger();
		}
	}
}

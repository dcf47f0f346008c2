using UnityEngine;

/// <summary>
/// 当たり判定：球.
/// Only its class hash is used: sysHitObject.HitCheck(sysHitObject) dispatches on it.
/// </summary>
[System.Serializable]
public class sysHitObjectSphere : sysHitObject
{
	// クラス名
	public static string	CLASSNAME = "SPHERE";
	public static int		CLASSNAME_HASH = CLASSNAME.GetHashCode();
}

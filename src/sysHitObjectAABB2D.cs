using UnityEngine;

/// <summary>
/// 当たり判定：AABB(2D).
/// Only its class hash is used: sysHitObject.HitCheck(sysHitObject) dispatches on it.
/// </summary>
[System.Serializable]
public class sysHitObjectAABB2D : sysHitObject
{
	// クラス名
	public static string	CLASSNAME = "AABB2D";
	public static int		CLASSNAME_HASH = CLASSNAME.GetHashCode();
}

/*
 * Animation names used by gimmick actions for NUT and DEAD.
 */
using UnityEngine;

/// <summary>
/// ギミックのアニメーション名.
/// </summary>
public static class appGimmickAnim
{
	public static string NUT = "wait";
	public static string DEAD = "dead";
}

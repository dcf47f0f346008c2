/*
 * Lists the animation clip names that actions pass to PlayAnim and compare against GetAnim. Code
 * refers to clips through these fields, so the string values must match the clip names.
 */
using UnityEngine;

public static class appCharaAnim {
	/// <summary>
	/// NONE holds null rather than a clip name. The fields are static but not readonly, so they can
	/// be reassigned at runtime.
	/// </summary>
	public static string NONE		= null;
	public static string NUT		= "wait";
	public static string RUN  		= "run";
	public static string DASH		= "dash";
	public static string BACK		= "back";
	public static string ATTACK		= "attack";
	public static string ATTACK_AIR	= "attack_air";
	public static string DAMAGE		= "damage";
	public static string DEAD		= "dead";
	public static string ROAR		= "roar";
	public static string SP1_BEGIN	= "sp1_begin";
	public static string SP1_FIRE	= "sp1_fire";
	public static string SP1_LOOP	= "sp1_loop";
	/// <summary>
	/// The stored strings can differ from the field names, for example BLOW is "bomb" and DEFENCE
	/// is "defense"; the string is what gets matched.
	/// </summary>
	public static string BLOW		= "bomb";
	public static string BLOW_LOOP	= "bomb_loop";
	public static string DEFENCE	= "defense";
	public static string JUMP_ATTACK= "jump_attack";
	public static string JUMP_READY	= "jump_ready";
	public static string JUMP_UP	= "jump_up";
	public static string JUMP_DOWN	= "jump_down";
	public static string JUMP_AIR	= "jump_air";
	public static string DIZZY_START = "dizzy_start";
	public static string DIZZY_LOOP = "dizzy_loop";
	public static string DIZZY_END = "dizzy_end";
}

using UnityEngine;

namespace AnimationOrTween
{
	/// <summary>
	/// Direction in which the tween plays.
	/// </summary>

	public enum Direction
	{
		/// <summary>
		/// Reverse and Forward are -1 and 1 to match DisableAfterReverse and DisableAfterForward in
		/// DisableCondition.
		/// </summary>
		Reverse		= -1,	// the opposite of forward
		Toggle		= 0,	// if the tweening group was playing in reverse then it will play in a forward direction instead, and visa versa
		Forward		= 1,	// assumes new state of 'true' or 'shown'
	}

	/// <summary>
	/// Determines when something should be disabled after the animation completes.
	/// </summary>

	public enum DisableCondition
	{
		// Disable the game object when the animation finishes playing in reverse.
		DisableAfterReverse = -1,

		// Never disable the game object under any circumstances
		DoNotDisable = 0,

		// Disable the game object when the animation finishes playing forward.
		DisableAfterForward = 1,
	}

	/// <summary>
	/// Determines what happens when a tween with a condition is activated
	/// </summary>

	public enum EnableCondition
	{
		/// <summary>
		/// Zero is the enum default, so an unset EnableCondition does nothing.
		/// </summary>
		DoNothing = 0,

		EnableThenPlay = 1,	// Re-enable the game object, then play the animation
	}
}

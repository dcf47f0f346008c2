using UnityEngine;

/// <summary>
/// Keyframe.tangentMode の読み出し.
/// The left tangent's mode sits in bits 1-2 and the right one's in bits 3-4.
/// </summary>
public static class sysKeyFrameUtil
{
	public enum TangentMode
	{
		Smooth = 1,
		Linear = 2,
	}

	//-------------------------------------------------------------
	//	leftRight: 0 が左 (in), 1 が右 (out)
	public static TangentMode GetKeyTangentMode(ref Keyframe key, int leftRight)
	{
		int shift = (leftRight == 0) ? 1 : 3;
		return (TangentMode)((key.tangentMode >> shift) & 0x3);
	}
}

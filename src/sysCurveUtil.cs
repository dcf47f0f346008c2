/*
 * Extension helpers for UnityEngine.AnimationCurve that recompute key tangents from each key's
 * tangent mode, read through sysKeyFrameUtil.GetKeyTangentMode with side 0 for the in-tangent and
 * 1 for the out-tangent. UpdateAllLinearTangents runs every key index through
 * UpdateTangentsFromMode, which writes linear slopes back with MoveKey and passes smooth keys to
 * SmoothTangents.
 */
using UnityEngine;

public static class sysCurveUtil
{
	public static void UpdateAllLinearTangents(this AnimationCurve curve)
	{
		for (int i = 0; i < curve.keys.Length; i++)
		{
			UpdateTangentsFromMode(curve, i);
		}
	}

	/// <summary>
	/// すでにキーがあるか
	/// </summary>
	/// <param name="frame">きー</param>
	public static bool HasKey(this AnimationCurve curve, float frame)
	{
		for (int i = 0; i < curve.keys.Length; i++)
		{
			if (curve.keys[i].time == frame) { return true; }
		}
		return false;
	}

	/// <summary>
	/// タンジェントのモード
	/// </summary>
	public static void UpdateTangentsFromMode(AnimationCurve curve, int index)
	{
		if (index < 0 || index >= curve.length)
			return;

		var key = curve[index];

		// A linear in-tangent is the slope to the previous key, so the first key (index 0) is
		// skipped; likewise the last key gets no linear out-tangent.
		if (sysKeyFrameUtil.GetKeyTangentMode(ref key, 0) == sysKeyFrameUtil.TangentMode.Linear && index >= 1)
		{
			key.inTangent = CalculateLinearTangent(curve, index, index - 1);
			curve.MoveKey(index, key);
		}

		if (sysKeyFrameUtil.GetKeyTangentMode(ref key, 1) == sysKeyFrameUtil.TangentMode.Linear && index + 1 < curve.length)
		{
			key.outTangent = CalculateLinearTangent(curve, index, index + 1);
			curve.MoveKey(index, key);
		}

		if (sysKeyFrameUtil.GetKeyTangentMode(ref key, 0) == sysKeyFrameUtil.TangentMode.Smooth
			|| sysKeyFrameUtil.GetKeyTangentMode(ref key, 1) == sysKeyFrameUtil.TangentMode.Smooth)
		{
			curve.SmoothTangents(index, 0f);
		}
	}

	static float CalculateLinearTangent(AnimationCurve curve, int index, int toIndex)
	{
		// Slope between two keys: values 2 and 0 at times 1 and 0 give (2-0)/(1-0) = 2.
		return (curve[index].value - curve[toIndex].value) / (curve[index].time - curve[toIndex].time);
	}
}

// CodeStage Anti-Cheat Toolkit stand-in: the detector src/ starts; the stand-in values cannot be tampered with, so it never calls back.
using System;
using UnityEngine;

namespace CodeStage.AntiCheat.Detectors
{
	public class ObscuredCheatingDetector
	{
		public static void StartDetection(Action callback)
		{
			Debug.Log("ObscuredCheatingDetector.StartDetection");
		}
	}
}

// MAT (ad attribution) SDK stand-in: MATBinding and MATEvent; what they are given goes to the log.
using UnityEngine;

namespace MATSDK
{
	public class MATEvent
	{
		public string name;

		public MATEvent(string name)
		{
			this.name = name;
		}
	}

	public static class MATBinding
	{
		public static void Init(string advertiserId, string conversionKey)
		{
			Debug.Log("MAT Init: " + advertiserId);
		}

		public static void MeasureSession()
		{
			Debug.Log("MAT MeasureSession");
		}

		public static void MeasureEvent(MATEvent matEvent)
		{
			Debug.Log("MAT MeasureEvent: " + (matEvent == null ? "null" : matEvent.name));
		}
	}
}

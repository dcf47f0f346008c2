// NGUI stand-in: EventDelegate, a callback that NGUI components keep in lists and run.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[System.Serializable]
public class EventDelegate
{
	public delegate void Callback();

	// As in NGUI, a delegate set in a prefab names a component and its method (e.g. a window button's NGUIWindowBase.OnEnter).
	[SerializeField] MonoBehaviour mTarget;
	[SerializeField] string mMethodName;
	Callback mCallback;

	EventDelegate() { }
	public EventDelegate(Callback call) { mCallback = call; }

	internal void Execute()
	{
		if (mCallback != null) mCallback();
		else if (mTarget != null && !string.IsNullOrEmpty(mMethodName))
		{
			MethodInfo m = mTarget.GetType().GetMethod(mMethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, System.Type.EmptyTypes, null);
			if (m != null) m.Invoke(mTarget, null);
		}
	}

	// Runs every delegate of the list; a callback may change the list while it runs.
	internal static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		foreach (EventDelegate d in list.ToArray()) if (d != null) d.Execute();
	}
}

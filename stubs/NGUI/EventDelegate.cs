// NGUI stand-in: EventDelegate, a callback that NGUI components keep in lists and run.
using System.Collections.Generic;

public class EventDelegate
{
	public delegate void Callback();

	Callback mCallback;

	public EventDelegate(Callback call) { mCallback = call; }

	internal void Execute() { if (mCallback != null) mCallback(); }

	// Runs every delegate of the list; a callback may change the list while it runs.
	internal static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		foreach (EventDelegate d in list.ToArray()) if (d != null) d.Execute();
	}
}

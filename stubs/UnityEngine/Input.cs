// The engine stand-in: Input, Touch and TouchPhase, fed by the host through EngineHost.SetTouch and
// EngineHost.SetAcceleration; no mouse is held and the device lies still unless the host shakes it.
// Input.location stands in for a device whose location service is on, at one position, the same for every
// player.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId { get; set; }
		public TouchPhase phase { get; set; }
		public Vector2 position { get; set; }
	}

	public enum LocationServiceStatus { Stopped, Initializing, Running, Failed }

	public struct LocationInfo
	{
		public float latitude { get; internal set; }
		public float longitude { get; internal set; }
	}

	public class LocationService
	{
		public bool isEnabledByUser { get { return true; } }
		public LocationServiceStatus status { get; private set; }
		public LocationInfo lastData { get { return new LocationInfo { latitude = 35.6812f, longitude = 139.7671f }; } }
		public void Start() { status = LocationServiceStatus.Running; }
		public void Stop() { status = LocationServiceStatus.Stopped; }
	}

	public static class Input
	{
		public static readonly LocationService location = new LocationService();
		internal static readonly List<Touch> s_Touches = new List<Touch>();
		internal static Vector2 s_MousePosition;
		internal static bool s_Down, s_WasDown, s_Up;
		internal static Vector3 s_Acceleration = new Vector3(0f, 0f, -1f);

		public static int touchCount { get { return s_Touches.Count; } }
		public static Touch GetTouch(int index) { return s_Touches[index]; }
		public static Vector3 mousePosition { get { return s_MousePosition; } }
		public static bool GetMouseButton(int button) { return button == 0 && s_Down; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && s_Up; }
		// The device lying flat, face up, unless the host says otherwise.
		public static Vector3 acceleration { get { return s_Acceleration; } }
		// No axes are fed.
		public static float GetAxis(string axisName) { return 0f; }

		internal static void BeginFrame()
		{
			s_Up = s_WasDown && !s_Down;
			s_WasDown = s_Down;
		}

		internal static void EndFrame()
		{
			s_Touches.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
			for (int i = 0; i < s_Touches.Count; i++)
			{
				Touch t = s_Touches[i];
				t.phase = TouchPhase.Stationary;
				s_Touches[i] = t;
			}
		}
	}
}

// The engine stand-in: Application, Time, Debug (to standard output), PlayerPrefs (a file under the data path),
// Screen, SystemInfo, Social and the small enums and settings beside them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class Application
	{
		internal static readonly List<string> s_Levels = new List<string>();

		public static string persistentDataPath { get { return Folder("persistentData"); } }
		public static string streamingAssetsPath { get { return Path.Combine(Path.GetDirectoryName(EngineHost.resourcesPath.TrimEnd('/', '\\')), "StreamingAssets"); } }
		public static string bundleIdentifier { get { return "local.standin.player"; } }
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
		// The game never sets it and counts frames with it; 60 as on its devices.
		public static int targetFrameRate { get; set; } = 60;
		// The player is always a running game, never the editor.
		public static bool isPlaying { get { return true; } }

		// The level loads at the end of the current frame (EngineHost.loadLevel builds it).
		public static void LoadLevel(string name) { EngineHost.s_PendingLevel = name; }
		internal static string loadedLevelName = "";
		// The index of the loaded level: levels are numbered from 1 in the order they are first loaded.
		public static int loadedLevel { get { int i = s_Levels.IndexOf(loadedLevelName); if (i < 0) { s_Levels.Add(loadedLevelName); i = s_Levels.Count - 1; } return i + 1; } }

		// The invitation link (server/invitation/CODE) the player opened in the device's browser (the player's `open URL`):
		// the redirect page opened after it sends the app its URL scheme with the code, which the device hands the app
		// as PlayerPrefs inviteProc 1 and invitation before it resumes.
		public static string openedLink;

		public static void OpenURL(string url)
		{
			Debug.Log("Application.OpenURL: " + url);
			if (openedLink != null && url.Contains("/redirect/")) { PlayerPrefs.SetInt("inviteProc", 1); PlayerPrefs.SetString("invitation", openedLink.Substring(openedLink.LastIndexOf('/') + 1)); }
			EngineHost.s_PendingPause = true;
		}

		// Sends OnApplicationQuit, saves PlayerPrefs and sets EngineHost.quitRequested; the host stops.
		public static void Quit()
		{
			Debug.Log("Application.Quit");
			EngineHost.SendAll(m => m.OnApplicationQuit);
			PlayerPrefs.Save();
			EngineHost.quitRequested = true;
		}

		internal static string Folder(string name)
		{
			string p = Path.Combine(EngineHost.dataPath, name);
			Directory.CreateDirectory(p);
			return p.Replace('\\', '/');
		}
	}

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	// Frame time as EngineHost.Frame gives it; realtimeSinceStartup is the sum of the unscaled frame times.
	public static class Time
	{
		internal static float s_Time, s_RealTime, s_DeltaTime;
		public static float deltaTime { get { return s_DeltaTime; } }
		public static float time { get { return s_Time; } }
		public static float realtimeSinceStartup { get { return s_RealTime; } }
		public static int frameCount { get { return EngineHost.s_Frame; } }
		public static float timeScale { get; set; } = 1f;

		internal static void Advance(float dt)
		{
			s_DeltaTime = dt * timeScale;
			s_Time += s_DeltaTime;
			s_RealTime += dt;
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
		internal static void LogException(Exception e) { Console.WriteLine("Exception: " + e); }
	}

	// Kept in <EngineHost.dataPath>/PlayerPrefs.txt, a line per key: kind (i, f, s), key and value, tab separated
	// and escaped; written by Save and Application.Quit.
	public static class PlayerPrefs
	{
		internal static Dictionary<string, object> s_Prefs;

		static string FilePath { get { return Path.Combine(EngineHost.dataPath, "PlayerPrefs.txt"); } }

		static Dictionary<string, object> Prefs
		{
			get
			{
				if (s_Prefs != null) return s_Prefs;
				s_Prefs = new Dictionary<string, object>();
				if (File.Exists(FilePath))
					foreach (string line in File.ReadAllLines(FilePath, Encoding.UTF8))
					{
						string[] p = line.Split('\t');
						if (p.Length != 3) continue;
						string v = Uri.UnescapeDataString(p[2]);
						s_Prefs[Uri.UnescapeDataString(p[1])] = p[0] == "i" ? int.Parse(v) : p[0] == "f" ? float.Parse(v, System.Globalization.CultureInfo.InvariantCulture) : (object)v;
					}
				return s_Prefs;
			}
		}

		public static void SetInt(string key, int value) { Prefs[key] = value; }
		public static void SetFloat(string key, float value) { Prefs[key] = value; }
		public static void SetString(string key, string value) { Prefs[key] = value ?? ""; }
		public static int GetInt(string key, int defaultValue = 0) { object v; return Prefs.TryGetValue(key, out v) && v is int ? (int)v : defaultValue; }
		public static float GetFloat(string key, float defaultValue = 0f) { object v; return Prefs.TryGetValue(key, out v) && v is float ? (float)v : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { object v; return Prefs.TryGetValue(key, out v) && v is string ? (string)v : defaultValue; }
		public static bool HasKey(string key) { return Prefs.ContainsKey(key); }
		public static void DeleteKey(string key) { Prefs.Remove(key); }

		public static void Save()
		{
			StringBuilder b = new StringBuilder();
			List<string> keys = new List<string>(Prefs.Keys);
			keys.Sort(StringComparer.Ordinal);
			foreach (string k in keys)
			{
				object v = s_Prefs[k];
				string kind = v is int ? "i" : v is float ? "f" : "s";
				string text = v is float ? ((float)v).ToString("R", System.Globalization.CultureInfo.InvariantCulture) : v.ToString();
				b.Append(kind).Append('\t').Append(Uri.EscapeDataString(k)).Append('\t').Append(Uri.EscapeDataString(text)).Append('\n');
			}
			Directory.CreateDirectory(EngineHost.dataPath);
			File.WriteAllText(FilePath, b.ToString(), new UTF8Encoding(false));
		}
	}


	public static class Screen
	{
		public static int width { get { return 1136; } }
		public static int height { get { return 640; } }
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier { get { return "standin-" + Environment.MachineName.ToLowerInvariant(); } }
		public static int systemMemorySize { get { return 2048; } }
	}

	public enum SystemLanguage { English = 10, Japanese = 22 }

	public static class TouchScreenKeyboard
	{
		public static bool visible { get { return false; } }
	}

	// No social platform here: authentication fails.
	public static class Social
	{
		sealed class LocalUser : SocialPlatforms.ILocalUser
		{
			public void Authenticate(Action<bool> callback) { if (callback != null) callback(false); }
		}

		static readonly LocalUser s_User = new LocalUser();
		public static SocialPlatforms.ILocalUser localUser { get { return s_User; } }
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		void Authenticate(Action<bool> callback);
	}
}

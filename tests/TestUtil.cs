// Test helpers: the server stand-ins as child processes on a free loopback port, frames run until a condition holds,
// and one game request sent through the game's appNetwork queue.
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

static class TestUtil
{
	public static int FreePort()
	{
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		return port;
	}

	/// <summary>A fresh engine: no objects, PlayerPrefs and persistent data in a new temp folder; the game's copy of its
	/// saved data (uuid, unit locks, purchases) dropped as its own data deletion does, and the views' event groups.</summary>
	public static void ResetEngine()
	{
		// A table load the last test's end cut off must not outlive its engine: the download tips decoded on a worker (so
		// valid) with the coroutine that marks them loaded gone, every later scene's load (appScene.Load) waits for them.
		SpinWait.SpinUntil(() => !sysThreadManager.HasInstance() || sysThreadManager.instance.ToActiveJobArray().Length == 0, 30000);
		if (!appTipsParam.isDownloadLoaded) appTipsParam.InitializeDownload();
		EngineHost.Reset();
		appPlayerPrefs.DeleteSystem();
		appPlayerPrefs.LoadPlayerFromJson(new sysJson(sysJson.Type.OBJECT));
		appPlayerPrefs.SetBuddyFriend(null);   // the friends a last test's game fetched
		sysEventController.ClearGroup();   // the last test's views are gone with its engine, their event keys too
		string dir = Path.Combine(Path.GetTempPath(), "tests-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		EngineHost.dataPath = dir;
	}

	/// <summary>Runs frames 33 ms apart (the game decodes on worker threads) until done() holds; false once both the time
	/// and as many frames of game time have passed (a busy machine runs fewer frames in the time).</summary>
	public static bool Frames(Func<bool> done, double seconds = 10)
	{
		Stopwatch watch = Stopwatch.StartNew();
		for (int frame = 0; !done(); frame++)
		{
			if (watch.Elapsed.TotalSeconds > seconds && frame > seconds * 30) return false;
			EngineHost.Frame(1f / 30f);
			Thread.Sleep(33);
		}
		return true;
	}

	/// <summary>Builds the scene of that name as the player does and runs frames until it is set up.</summary>
	public static sysScene LoadScene(string name)
	{
		Player.LoadScene(name);
		sysScene scene = null;
		Assert.True(Frames(() => (scene = sysSceneManager.instance != null ? sysSceneManager.instance.current : null) != null && scene.isInitialized),
			"scene " + name + " not set up");
		return scene;
	}

	/// <summary>Queues the request on appNetwork as the game does and returns its reply once it succeeded.</summary>
	public static T Call<T>(appNetworkElement api)
	{
		appNetwork.instance.RequestAdd(api);
		Assert.True(Frames(() => api.IsSuccess || api.IsError), "no reply to " + api.GetType().Name);
		Assert.True(api.IsSuccess, api.GetType().Name + ": " + api.ResultError);
		return api.GetResponse<T>();
	}

	/// <summary>A fresh engine on the empty scene against the server, with two new users: Buddy has asked Me to be friends
	/// (/friend/apply), and Me is logged in.</summary>
	public static sysScene FriendRequest(ServerProcess server, out appNetworkElement.DataUser me, out appNetworkElement.DataUser buddy)
	{
		ResetEngine();
		appNetwork.ChangeHostApi(server.Url);
		sysScene scene = LoadScene("empty");
		string myUuid = NetworkTests.Signup("Me"), buddyUuid = NetworkTests.Signup("Buddy");
		me = NetworkTests.Login(myUuid);
		buddy = NetworkTests.Login(buddyUuid);
		Call<object>(new appNetElm_FriendApply(new appNetElm_FriendApply.Request { target_user_id = me.id }));
		NetworkTests.Login(myUuid);
		return scene;
	}

	/// <summary>The repository's root (the folder holding stubs/).</summary>
	public static string Root
	{
		get
		{
			DirectoryInfo d = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
			while (d != null && !Directory.Exists(Path.Combine(d.FullName, "stubs"))) d = d.Parent;
			return d.FullName;
		}
	}
}

/// <summary>A server stand-in (stubs/NAME) run with mono on a free loopback port; killed on Dispose.</summary>
sealed class ServerProcess : IDisposable
{
	readonly Process m_Process;
	public readonly int Port = TestUtil.FreePort();

	/// <param name="args">the arguments, "{0}" standing for the port</param>
	public ServerProcess(string name, string args)
	{
		string exe = Directory.GetFiles(Path.Combine(TestUtil.Root, "stubs", name, "bin"), name + ".exe", SearchOption.AllDirectories)[0];
		ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + exe + "\" " + string.Format(args, Port))
		{
			UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true,
		};
		m_Process = Process.Start(info);
		ManualResetEvent listening = new ManualResetEvent(false);
		m_Process.OutputDataReceived += (s, e) => { if (e.Data != null && e.Data.Contains("listening")) listening.Set(); };
		m_Process.ErrorDataReceived += (s, e) => { };
		m_Process.BeginOutputReadLine();
		m_Process.BeginErrorReadLine();
		if (!listening.WaitOne(15000)) { Dispose(); throw new Exception(name + " did not start"); }
	}

	public string Url { get { return "http://127.0.0.1:" + Port; } }

	public void Dispose()
	{
		try { if (!m_Process.HasExited) m_Process.Kill(); m_Process.WaitForExit(5000); } catch (InvalidOperationException) { }
		m_Process.Dispose();
	}
}

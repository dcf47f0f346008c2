// The game's network code against the game server stand-in: sign-up and login through the appNetwork queue, then one
// quest prepared, started and finished with the stamina and coins the stage's tables name; and an error reply that carries the server's own message.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using UnityEngine;
using Newtonsoft.Json.Linq;
using Xunit;

public class NetworkTests
{
	/// <summary>Signs up a new user (a new uuid) as the title's login view does; returns the uuid.</summary>
	internal static string Signup(string name)
	{
		string uuid = Guid.NewGuid().ToString();
		appNetElm_UserSignup.Response signup = TestUtil.Call<appNetElm_UserSignup.Response>(
			new appNetElm_UserSignup(new appNetElm_UserSignup.Request { uuid = uuid, name = name }));
		Assert.Equal(name, signup.user.name);
		return uuid;
	}

	/// <summary>Logs the uuid's user in as the title's login view does; the session goes to appNetwork.</summary>
	internal static appNetworkElement.DataUser Login(string uuid)
	{
		appNetElm_UserLogin.Response login = TestUtil.Call<appNetElm_UserLogin.Response>(
			new appNetElm_UserLogin(new appNetElm_UserLogin.Request { uuid = uuid, device_token = "test" }));
		Assert.False(string.IsNullOrEmpty(login.session_id));
		appNetwork.instance.SetSessionId(login.session_id);
		appPlayerPrefs.playerData = login.user;
		appPlayerPrefs.nextDayAtTime = login.next_day_at;
		return login.user;
	}

	[Fact]
	public void QuestRunTakesStaminaAndGivesCoins()
	{
		string data = Path.Combine(TestUtil.Root, "stubs", "GameServer", "data");
		JObject quest = (JObject)JArray.Parse(File.ReadAllText(Path.Combine(data, "masters", "stages.json")))[0]["quests"][0];
		int recoverSec = (int)JObject.Parse(File.ReadAllText(Path.Combine(data, "server.json")))["stamina_recover_sec"];
		uint questId = (uint)quest["quest_id"];

		using (ServerProcess server = new ServerProcess("GameServer", "--port {0}"))
		{
			TestUtil.ResetEngine();
			appNetwork.ChangeHostApi(server.Url);
			appNetworkElement.DataUser user = Login(Signup("Runner"));

			long runId = TestUtil.Call<appNetElm_QuestPrepare.Response>(
				new appNetElm_QuestPrepare(new appNetElm_QuestPrepare.Request { quest_id = questId })).user_quest_id;
			Assert.True(runId > 0);

			appNetElm_QuestStart.Response start = TestUtil.Call<appNetElm_QuestStart.Response>(new appNetElm_QuestStart(new appNetElm_QuestStart.Request
			{
				user_quest_id = runId, quest_id = questId, is_host = true, weather_type = appCommonParam.INVALID_WEATHER_ID,
				parties = new[] { new appNetworkElement.DataSendParty(user.id) },
			}));
			Assert.Equal((int)quest["maps"][0]["map_id"], start.map_id);
			appPlayerPrefs.playerData = start.user;
			long stamina = (int)quest["stmn"] * recoverSec;
			// The client's clock is the login reply's whole-second server time plus what has passed since, up to a second behind.
			Assert.InRange(appPlayerPrefs.GetStaminaRecoverTimeSec(), stamina - 2, stamina + 1);

			sysMonoSingleton<sysSecurityLog>.instance.Initialize();   // as the game scene does; the finish carries its log
			appNetElm_QuestFinish.Response finish = TestUtil.Call<appNetElm_QuestFinish.Response>(new appNetElm_QuestFinish(new appNetElm_QuestFinish.Request
			{
				user_quest_id = runId, status = appNetElm_QuestFinish.Request.FinishStatus.CLEAR, clear_time = 30f,
				finish_users = new[] { new appNetworkElement.DataSendFinishUser(user.id, 0) }, contribute_rank = 1,
			}));
			Assert.Equal(user.coin + (long)quest["coin"], finish.user.coin);
			Assert.Equal((int)quest["exp"], finish.experience);
			Assert.Equal(1L, finish.user_quest_group.clear_flags & 1);
		}
	}

	[Fact]
	public void ExpiredSessionWithTheServersMessageStillReturnsToTheTitle()
	{
		// A server that answers every call with session expired (10003) and a message of its own.
		string url = "http://127.0.0.1:" + TestUtil.FreePort();
		HttpListener http = new HttpListener();
		http.Prefixes.Add(url + "/");
		http.Start();
		new Thread(() =>
		{
			try
			{
				while (true)
				{
					HttpListenerContext ctx = http.GetContext();
					byte[] body = Encoding.UTF8.GetBytes("{\"result\":10003,\"time\":" + DateTimeOffset.UtcNow.ToUnixTimeSeconds()
						+ ",\"maintenance_count\":0,\"next_maintenance_time\":0,\"notifies\":[],\"message\":\"Your session has expired.\"}");
					ctx.Response.ContentType = "application/json; charset=utf-8";
					ctx.Response.OutputStream.Write(body, 0, body.Length);
					ctx.Response.Close();
				}
			}
			catch (Exception) { }   // the listener stopped
		}) { IsBackground = true }.Start();
		try
		{
			TestUtil.ResetEngine();
			appNetwork.ChangeHostApi(url);
			TestUtil.LoadScene("empty");
			EngineHost.loadLevel = Player.LoadScene;   // the return to the title builds the title scene as the player does
			appNetwork.instance.RequestAdd(new appNetElm_UserLogin(new appNetElm_UserLogin.Request { uuid = "u", device_token = "test" }));
			GameObject ok = null;
			Assert.True(TestUtil.Frames(() => (ok = Player.Find("OkButton")) != null), Player.Screen());
			TestUtil.Frames(() => false, 1.5);   // until the window takes input
			UICamera.Tap(ok);
			Assert.True(TestUtil.Frames(() => sysSceneManager.instance.current is appTitleScene), Player.Screen());
		}
		finally { http.Stop(); EngineHost.loadLevel = null; }
	}
}

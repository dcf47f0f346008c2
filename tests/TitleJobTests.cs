// The title's jobs from the player's start: a server in maintenance, the terms' page, the name's length, and the map a
// broken-off battle resumes on.
using System;
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class TitleJobTests
{
	/// <summary>
	/// False if the object doesn't appear within the limit of 30.
	/// </summary>
	static bool Tap(string name)
	{
		GameObject go = null;
		if (!TestUtil.Frames(() => (go = Player.Find(name)) != null, 30)) return false;
		TestUtil.Frames(() => false, 1.5);   // until its view takes input
		UICamera.Tap(go);
		return true;
	}

	[Fact]
	public void ServerInMaintenanceShowsTheMaintenanceView()
	{
		// The data is copied to a fresh temp folder so that the maintenance flag never reaches the
		// shared data other tests start the server with.
		string data = Path.Combine(TestUtil.Root, "stubs", "GameServer", "data");
		string dir = Path.Combine(Path.GetTempPath(), "maintenance-" + Guid.NewGuid().ToString("N"));
		foreach (string f in Directory.GetFiles(data, "*", SearchOption.AllDirectories))
		{
			// The rest after data.Length keeps its leading separator, e.g. data ".../data" and f
			// ".../data/masters/stages.json" give dir + "/masters/stages.json".
			Directory.CreateDirectory(Path.GetDirectoryName(dir + f.Substring(data.Length)));
			File.Copy(f, dir + f.Substring(data.Length));
		}
		JObject rules = JObject.Parse(File.ReadAllText(Path.Combine(data, "server.json")));
		rules["maintenance"] = true;
		File.WriteAllText(Path.Combine(dir, "server.json"), rules.ToString());
		using (ServerProcess server = new ServerProcess("GameServer", "--port {0} --data \"" + dir + "\""))
		{
			TestUtil.ResetEngine();
			appNetwork.ChangeHostApi(server.Url);
			Player.Start();
			Assert.True(Tap("OkButton"), "no maintenance notice");   // the version check's answer 10007 sends the player to the title
			bool shown = TestUtil.Frames(() => Player.Find("Panel_Maintenance(Clone)") != null, 20);
			// Reset before the assert so a failure still leaves the flag cleared.
			appPlayerPrefs.isMaintenance = false;   // kept by the game until the maintenance ends; the next test starts open
			Assert.True(shown, Player.Screen());
		}
		Directory.Delete(dir, true);
	}

	[Fact]
	public void TermsReadOpensTheWebViewOnTheTablesPage()
	{
		using (ServerProcess server = new ServerProcess("GameServer", "--port {0}"))
		{
			TestUtil.ResetEngine();
			appNetwork.ChangeHostApi(server.Url);
			TextWriter console = Console.Out;
			StringWriter log = new StringWriter();
			// Console.Out is restored in finally so later tests write to the real console.
			Console.SetOut(log);   // the web view stand-in writes the page it is given to the log
			try
			{
				Player.Start();
				Assert.True(Tap("Read"), Player.Screen());
				string url = appLocalMessageParam.GetString(appLocalMessageParam.Category.COMMON, "URL", "base", "legal");
				Assert.True(TestUtil.Frames(() => Player.Find("Panel_WebView(Clone)") != null
					&& log.ToString().Contains("WebViewObject LoadURL: " + url + Environment.NewLine)), Player.Screen());
			}
			finally { Console.SetOut(console); }
		}
	}

	[Fact]
	public void NameIsCutToTheInputsLimitAndAnEmptyOneCannotBeDecided()
	{
		using (ServerProcess server = new ServerProcess("GameServer", "--port {0}"))
		{
			TestUtil.ResetEngine();
			appNetwork.ChangeHostApi(server.Url);
			Player.Start();
			// Tap("TapLabel") is only tried once "Agree" was found and tapped.
			Assert.True(Tap("Agree") && Tap("TapLabel"), Player.Screen());
			GameObject decide = null;
			Assert.True(TestUtil.Frames(() => (decide = Player.Find("btn_Decide")) != null, 30), Player.Screen());
			TestUtil.Frames(() => false, 1);
			// Decide stays disabled while the name is empty.
			Assert.False(decide.GetComponent<UIButton>().isEnabled);
			UIInputExt input = Player.Find("Input").GetComponent<UIInputExt>();
			input.value = "Abcdefghijklmnop";   // as the player's "type" does
			// The 16 letters are cut to the input's limit of 10.
			Assert.Equal("Abcdefghij", input.value);
			Assert.True(TestUtil.Frames(() => decide.GetComponent<UIButton>().isEnabled, 2));
		}
	}

	[Fact]
	public void SoloRunResumesOnTheMapItStartedOn()
	{
		string data = Path.Combine(TestUtil.Root, "stubs", "GameServer", "data");
		// The second quest of the first stage in the master data.
		JObject quest = (JObject)JArray.Parse(File.ReadAllText(Path.Combine(data, "masters", "stages.json")))[0]["quests"][1];
		uint questId = (uint)quest["quest_id"];
		using (ServerProcess server = new ServerProcess("GameServer", "--port {0}"))
		{
			TestUtil.ResetEngine();
			appNetwork.ChangeHostApi(server.Url);
			appNetworkElement.DataUser user = NetworkTests.Login(NetworkTests.Signup("Runner"));
			long runId = TestUtil.Call<appNetElm_QuestPrepare.Response>(
				new appNetElm_QuestPrepare(new appNetElm_QuestPrepare.Request { quest_id = questId })).user_quest_id;
			// A solo run names itself as its host, as appGameMainView's prepare does.
			appNetElm_QuestStart.Response start = TestUtil.Call<appNetElm_QuestStart.Response>(new appNetElm_QuestStart(new appNetElm_QuestStart.Request
			{
				user_quest_id = runId, host_user_quest_id = runId, quest_id = questId, is_host = true, weather_type = appCommonParam.INVALID_WEATHER_ID,
				parties = new[] { new appNetworkElement.DataSendParty(user.id) },
			}));
			// A fresh start lands on the quest's first map.
			Assert.Equal((int)quest["maps"][0]["map_id"], start.map_id);
			appNetElm_QuestResume.Response resume = TestUtil.Call<appNetElm_QuestResume.Response>(
				new appNetElm_QuestResume(new appNetElm_QuestResume.Request { user_quest_id = runId }));
			Assert.Equal((uint)start.map_id, resume.resume.map_id);
			Assert.Equal(questId, resume.resume.quest_id);
		}
	}
}

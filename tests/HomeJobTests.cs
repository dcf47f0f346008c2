// The home scene's server-backed jobs through the game's own request classes and the appNetwork queue against the game
// server stand-in, each asserting what the job promises as the game reads the reply back.
using System;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;
using Xunit;
using static appNetworkElement;

/// <summary>One server for the class on a copy of its data whose new user also holds a unit at its last level, a low unit
/// and three evolution items; its Photon setting names a port of its own.</summary>
public sealed class GameServerFixture : IDisposable
{
	public static readonly string Data = Path.Combine(TestUtil.Root, "stubs", "GameServer", "data");
	public readonly int PhotonPort = TestUtil.FreePort();
	public readonly JObject Rules = JObject.Parse(File.ReadAllText(Path.Combine(Data, "server.json")));
	readonly ServerProcess m_Server;
	readonly string m_Dir = Path.Combine(Path.GetTempPath(), "gameserver-" + Guid.NewGuid().ToString("N"));

	public GameServerFixture()
	{
		foreach (string f in Directory.GetFiles(Data, "*", SearchOption.AllDirectories))
		{
			Directory.CreateDirectory(Path.GetDirectoryName(m_Dir + f.Substring(Data.Length)));
			File.Copy(f, m_Dir + f.Substring(Data.Length));
		}
		foreach (string c in new[] { "{char_id: 10100101, level: 15}", "{char_id: 11102101, level: 1}" }) ((JArray)Rules["new_user"]["chars"]).Add(JObject.Parse(c));
		((JArray)Rules["new_user"]["items"]).Add(JObject.Parse("{item_type: 6, item_id: 60000001, cnt: 3}"));
		File.WriteAllText(Path.Combine(m_Dir, "server.json"), Rules.ToString());
		m_Server = new ServerProcess("GameServer", "--port {0} --photon-port " + PhotonPort + " --data \"" + m_Dir + "\"");
	}

	public string Url { get { return m_Server.Url; } }
	public void Dispose() { m_Server.Dispose(); Directory.Delete(m_Dir, true); }
}

public class HomeJobTests : IClassFixture<GameServerFixture>
{
	readonly GameServerFixture m_Server;

	public HomeJobTests(GameServerFixture server) { m_Server = server; }

	/// <summary>A fresh engine on this server, with no chara table loaded (an earlier test's table, without its downloads,
	/// would have the game read every unit back as its default character).</summary>
	void Fresh() { TestUtil.ResetEngine(); appCharaParam.Clear(); appNetwork.ChangeHostApi(m_Server.Url); }
	DataUser NewUser() { Fresh(); return NetworkTests.Login(NetworkTests.Signup("Player")); }

	static T Call<T>(appNetworkElement api) { return TestUtil.Call<T>(api); }
	static DataChara[] Units() { return Call<appNetElm_CharList.Response>(new appNetElm_CharList()).user_chars; }
	static JArray Master(string name) { return JArray.Parse(File.ReadAllText(Path.Combine(GameServerFixture.Data, "masters", name + ".json"))); }

	[Fact]
	public void ReceivedMailHandsOverItsPresent()
	{
		NewUser();
		DataMail mail = Assert.Single(Call<appNetElm_MailList.Response>(new appNetElm_MailList()).user_mails);
		Assert.True(mail.has_reward);
		int had = Units().Length;
		appNetElm_MailSet_Statuses.Response res = Call<appNetElm_MailSet_Statuses.Response>(new appNetElm_MailSet_Statuses(new appNetElm_MailSet_Statuses.Request
		{
			user_mail_ids = new[] { mail.id }, status = DataMail.Status.RECEIVED,
		}));
		Assert.Equal(DataMail.Status.RECEIVED, res.user_mails.Single(x => x.id == mail.id).status);
		DataChara[] units = Units();
		Assert.Equal(had + 1, units.Length);
		Assert.Contains(units, c => c.char_id == (int)m_Server.Rules["new_user"]["mails"][0]["reward"]["item_id"]);
	}

	/// <summary>Starts the first quest as the quest list does, which takes its stamina.</summary>
	internal static void SpendStamina()
	{
		uint quest = (uint)Master("stages")[0]["quests"][0]["quest_id"];
		long run = Call<appNetElm_QuestPrepare.Response>(new appNetElm_QuestPrepare(new appNetElm_QuestPrepare.Request { quest_id = quest })).user_quest_id;
		appPlayerPrefs.playerData = Call<appNetElm_QuestStart.Response>(new appNetElm_QuestStart(new appNetElm_QuestStart.Request
		{
			user_quest_id = run, quest_id = quest, is_host = true, weather_type = appCommonParam.INVALID_WEATHER_ID,
			parties = new[] { new DataSendParty(appPlayerPrefs.playerData.id) },
		})).user;
	}

	/// <summary>The "latest quest" banner's stage once the first stage is cleared, whose only next stage is the hard one:
	/// the walk stays on the cleared stage (it skips hard stages), with the clear graph the title builds.</summary>
	[Fact]
	public void LatestQuestStopsAtTheClearedStageBeforeAHardOne()
	{
		DataUser user = NewUser();
		Assert.True(appStageParam.Decode(StageTests.Table("masters", "stages.json")));
		sysMonoSingleton<sysSecurityLog>.instance.Initialize();   // as the game scene does; the finish carries its log
		JToken stage = Master("stages")[0];
		foreach (JToken q in stage["quests"])
		{
			uint quest = (uint)q["quest_id"];
			long run = Call<appNetElm_QuestPrepare.Response>(new appNetElm_QuestPrepare(new appNetElm_QuestPrepare.Request { quest_id = quest })).user_quest_id;
			Call<object>(new appNetElm_QuestStart(new appNetElm_QuestStart.Request
			{
				user_quest_id = run, quest_id = quest, is_host = true, weather_type = appCommonParam.INVALID_WEATHER_ID,
				parties = new[] { new DataSendParty(user.id) },
			}));
			Call<object>(new appNetElm_QuestFinish(new appNetElm_QuestFinish.Request
			{
				user_quest_id = run, status = appNetElm_QuestFinish.Request.FinishStatus.CLEAR, clear_time = 30f,
				finish_users = new[] { new DataSendFinishUser(user.id, 0) }, contribute_rank = 1,
			}));
		}
		appEventParam.CreateStageClearGraph(Call<appNetElm_UserQuestStatuses.Response>(new appNetElm_UserQuestStatuses()).user_quest_groups);
		long latest = -1;
		System.Threading.Thread walk = new System.Threading.Thread(() => latest = appEventParam.GetLatestQuestId()) { IsBackground = true };
		walk.Start();
		Assert.True(walk.Join(5000), "the walk never ends");
		Assert.Equal((long)stage["id"], latest);
	}

	[Fact]
	public void InvitationJoinNamesTheInviter()
	{
		Fresh();
		string guest = NetworkTests.Signup("Guest");
		DataUser inviter = NetworkTests.Login(NetworkTests.Signup("Inviter"));
		appNetElm_InvitationGenerate.Response invite = Call<appNetElm_InvitationGenerate.Response>(new appNetElm_InvitationGenerate(new appNetElm_InvitationGenerate.Request
		{
			send_type = appNetElm_InvitationGenerate.Request.SenderType.eMail,
		}));
		Assert.Contains(inviter.friend_code.ToString(), invite.invitation_url);
		Assert.Contains(invite.invitation_url, invite.invitation_message);
		NetworkTests.Login(guest);
		DataUserSummary joined = Call<appNetElm_InvitationJoin.Response>(new appNetElm_InvitationJoin(new appNetElm_InvitationJoin.Request { friend_code = inviter.friend_code })).invite_user;
		Assert.Equal(inviter.id, joined.id);
	}

	static DataMachingObject[] Rooms()
	{
		return Call<appNetElm_MatchingLists.Response>(new appNetElm_MatchingLists(new appNetElm_MatchingLists.Request { passcode = "2468" })).matching_hosts;
	}

	[Fact]
	public void CoopLobbyListsARegisteredRoomUntilItCloses()
	{
		Fresh();
		string hostUuid = NetworkTests.Signup("Host"), guestUuid = NetworkTests.Signup("Guest");
		DataUser host = NetworkTests.Login(hostUuid);
		DataHost photon = Call<appNetElm_MatchingHosts.Response>(new appNetElm_MatchingHosts()).host;
		Assert.Equal("127.0.0.1", photon.hostname);
		Assert.Equal(m_Server.PhotonPort, photon.tcp_port);
		Call<object>(new appNetElm_MatchingRegisters(new appNetElm_MatchingRegisters.Request
		{
			hostname = photon.hostname, room_id = "room-1", passcode = "2468", quest_id = 61000101,
			user_char_id = host.leader_user_char_id, team_luck_user_char_id = host.leader_user_char_id,
		}));
		NetworkTests.Login(guestUuid);
		DataMachingObject room = Assert.Single(Rooms());
		Assert.Equal(host.id, room.host_user.id);
		Assert.Equal("room-1", room.room_id);
		Assert.Equal(host.leader_user_char_id, room.user_char.id);

		NetworkTests.Login(hostUuid);
		Call<object>(new appNetElm_MatchingClose());
		NetworkTests.Login(guestUuid);
		Assert.Null(Rooms());
	}

	[Fact]
	public void RestoreMovesTheBackedUpUserToTheNewUuid()
	{
		Fresh();
		string oldUuid = NetworkTests.Signup("Saved"), newUuid = appPlayerPrefs.MakeUuid();
		string hash = sysHelper.CalcSHA256("player@example.com", Encoding.UTF8);   // as the backup hashes the account's mail address
		DataUser user = NetworkTests.Login(oldUuid);
		Call<object>(new appNetElm_UserBackup(new appNetElm_UserBackup.Request { account_hash = hash }));
		Call<object>(new appNetElm_UserPreRestore(new appNetElm_UserPreRestore.Request { old_uuid = oldUuid, new_uuid = newUuid, account_hash = hash, friend_code = user.friend_code }));
		Call<object>(new appNetElm_UserRestore(new appNetElm_UserRestore.Request { old_uuid = oldUuid, new_uuid = newUuid }));
		DataUser moved = NetworkTests.Login(newUuid);
		Assert.Equal(user.id, moved.id);
		Assert.Equal(user.friend_code, moved.friend_code);
	}

	/// <summary>The restore then loads the backed-up saved data over the device's: a team saved with one member holds
	/// only that member, not the device team's later ones.</summary>
	[Fact]
	public void RestoredTeamHoldsOnlyTheBackedUpMembers()
	{
		Fresh();
		appPlayerPrefs.isInit = false;
		appPlayerPrefs.ownDecks = null;
		appPlayerPrefs.Initialize();
		appPlayerPrefs.UserDeckParam team = appPlayerPrefs.ownDecks[0];
		team.Add(0, 11, true);
		appPlayerPrefs.SavePlayer();
		sysJson backup = new sysJson(sysSecurityPlayerPrefs.GetEncrypt(appPlayerPrefs.PLAYER_KEY, string.Empty));
		team.Add(1, 12);
		team.Add(2, 13);
		appPlayerPrefs.LoadPlayerFromJson(backup);
		Assert.Equal(1, appPlayerPrefs.ownDecks[0].GetValidMemberCount());
		Assert.Equal(11, appPlayerPrefs.ownDecks[0].GetParam(0).id);
	}
}

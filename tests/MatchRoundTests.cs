using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Hashtable = ExitGames.Client.Photon.Hashtable;
using static LoginTests;
using static MatchTests;

/// <summary>The end of a match: the goal or the timer ends it, the round-over screen shows the scores and the map vote,
/// and the voted map is loaded next (a guest's second game ends at the login).</summary>
public class MatchRoundTests : GameTest
{
	static string Text(string name) { return Get<Text>(name).text; }

	/// <summary>Joins, through the lobby's list, a match whose master is another player, who has instantiated its body and
	/// the Match Manager.</summary>
	internal static PlayerScript JoinOthersMatch(string user, string mode)
	{
		PhotonNetwork.AddRoom("Theirs", new Hashtable { { "roomName", "Theirs" }, { "mapName", "Ruins" }, { "modeName", mode },
			{ "password", "" }, { "hardcore", false }, { "roundStarted", true }, { "maxPing", (short)300 }, { "timeScale", 1f },
			{ "dedicated", false }, { "host", "Player1" } }, 8, 1);
		EnterLobby(user);
		Program.Run("tap:MatchButton(Clone)");
		Program.Run("tap:JoinButton");
		Program.Run("1.5");
		PhotonPlayer master = PhotonNetwork.masterClient;
		PhotonNetwork.RemoteInstantiateSceneObject(master, "Match Manager", Vector3.zero, Quaternion.identity);
		return PhotonNetwork.RemoteInstantiate(master, "PlayerBody", Vector3.zero, Quaternion.identity).GetComponent<PlayerScript>();
	}

	[Fact]
	public void TheGoalEndsTheMatchWithTheScoreboardThenTheVoteAndTheVotedMapLoads()
	{
		PlayerPrefs.SetInt("killstowin", 1);
		CreateMatch("Pam", TeamDeathmatch);
		Assert.Equal("10:00", Text("Timer"));
		Program.Run("tap:DeployButton");
		PlayerScript bob = Join("Bob");
		AsksForTeam(bob);
		Deploys(bob);
		PlayerScript carl = Join("Carl");
		AsksForTeam(carl);
		Program.Run("1.5");
		Kills(Me, bob);
		Assert.True(GameManager.Instance.matchOver);
		Assert.Equal("YOU WIN", Text("RoundResult"));
		Assert.False(GameManager.Instance.overheadCanvas.gameObject.activeSelf);
		Assert.Equal(new[] { "[HOST] Pam", "Carl" }, Named("ScoreboardTeam").GetComponentsInChildren<TabListItem>().Select(i => i.mUsernameText.text).OrderBy(n => n.Length).Reverse());
		Assert.Equal("Bob", Named("ScoreboardEnemies").GetComponentInChildren<TabListItem>().mUsernameText.text);
		Assert.True(Named("ScoreboardEnemies").GetComponentInChildren<TabListItem>().mKillsText.enabled);
		string one = Text("MapOneName"), two = Text("MapTwoName");
		Assert.NotEqual(one, two);
		Assert.DoesNotContain("Urban", new[] { one, two });
		Assert.Contains(PhotonNetwork.SentRPCs, r => r.method == "MatchOver" && (string)r.args[2] == one && (string)r.args[3] == two);

		// After the scores, the vote: a player votes once (a second tap is not counted); the others vote by RPC.
		Assert.False(Named("VoteForMap").activeSelf);
		Program.Run("4");
		Assert.True(Named("VoteForMap").activeSelf);
		Program.Run("tap:VoteMapOne");
		Program.Run("tap:VoteMapOne");
		Sends(bob, bob, "MapVotedFor", two);
		Sends(carl, carl, "MapVotedFor", two);
		Assert.Equal(("•", "••"), (Text("MapOneVotes"), Text("MapTwoVotes")));

		// The master loads the most voted map for everyone, and the match starts over there.
		Program.Run("5");
		Assert.Equal(two, PlayerPrefs.GetString("nextmap"));
		Assert.Equal(two, (string)PhotonNetwork.room.customProperties["mapName"]);
		Assert.Equal(two, GameManager.Instance.nextMPMapToLoad);
		Program.Run("6.5");
		Assert.Equal(two, Scene);
		Program.Run("1");
		Assert.True(Me.isMine);
		Assert.False(GameManager.Instance.matchOver);
		Assert.True(MatchManager.singleton.photonView.isMine);

		// A guest's second finished game ends at the login instead.
		Headless.Engine.Reset();
		ObscuredPrefs.SetString("username", "");
		ObscuredPrefs.SetInt("GamesPlayedAsGuest", 1);
		Load("Intro");
		Load("Login");
		Program.Run("tap:GuestButton");
		Program.Run("2");
		Program.Run("tap:CreateMatchButton");
		Program.Run("set:Mode=" + FreeForAll);
		Program.Run("tap:CreateButton");
		Program.Run("1.5");
		PlayerScript dee = Join("Dee");
		Deploys(dee);
		Streams(dee, kills: 1);
		Program.Run("9.5");
		Assert.Equal("Login", Scene);
		Assert.Equal(2, ObscuredPrefs.GetInt("GamesPlayedAsGuest"));
	}

	[Fact]
	public void ThePointsDecideWhenTheTimeRunsOutAndANewMasterKeepsTheMastersClock()
	{
		PlayerScript host = JoinOthersMatch("Quin", "Team Deathmatch");
		MatchManager match = MatchManager.singleton;
		Assert.False(PhotonNetwork.isMasterClient);
		PhotonNetwork.RemoteRPC(host.mPhotonPlayer, match.photonView.viewID, "SetTimeLeft", 4f);
		PhotonNetwork.RemoteRPC(host.mPhotonPlayer, match.photonView.viewID, "SetPointsForTeam", 0, 3);
		PhotonNetwork.player.SetCustomProperties(new Hashtable { { "teamNumber", (byte)0 } });
		Program.Run("1.1");
		Assert.Equal("0:03", Text("Timer"));
		Assert.Equal(0, Me.teamNumber);
		Assert.Equal("3", Text("USPoints"));

		// The master leaves: this client takes over the room and the clock, and ends the match when it runs out.
		PhotonNetwork.LeaveRemotePlayer(host.mPhotonPlayer);
		Program.Run("0.5");
		Assert.True(PhotonNetwork.isMasterClient);
		Assert.Equal("[HOST] Quin", PhotonNetwork.playerName);
		Assert.Equal("Quin", PhotonNetwork.room.customProperties["host"]);
		Assert.False(GameManager.Instance.matchOver);
		Program.Run("3");
		Assert.True(GameManager.Instance.matchOver);
		Assert.Equal("YOU WIN", Text("RoundResult"));
		Assert.Equal("0:00", Text("Timer"));
	}
}

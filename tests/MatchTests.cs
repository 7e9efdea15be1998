using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Hashtable = ExitGames.Client.Photon.Hashtable;
using static LoginTests;

/// <summary>The multiplayer match, reached as a player reaches it: the lobby's create-match menu, then the map. Other
/// players are played through the Photon stand-in: they join, instantiate their bodies, send their RPCs and streams.</summary>
public class MatchTests : GameTest
{
	// The lobby's dropdowns: modes Conquest, Team Deathmatch, Free For All, Elimination, Gun Game; maps Urban, Prison, Office...
	internal const int Conquest = 0, TeamDeathmatch = 1, FreeForAll = 2, Elimination = 3, GunGame = 4;

	internal static PlayerScript Me { get { return GameManager.playerScript; } }

	/// <summary>Logs in, creates a match of that mode on that map and runs until the player's body is on it.</summary>
	internal static void CreateMatch(string user, int mode, int map = 0, string password = "pass")
	{
		EnterLobby(user, password);
		Program.Run("tap:CreateMatchButton");
		Program.Run("set:Map=" + map);
		Program.Run("set:Mode=" + mode);
		Program.Run("tap:CreateButton");
		Program.Run("1.5");
	}

	/// <summary>Another player joins the room and instantiates its body (with the properties its game publishes).</summary>
	internal static PlayerScript Join(string name)
	{
		PhotonPlayer player = PhotonNetwork.JoinRemotePlayer(name);
		player.SetCustomProperties(new Hashtable { { "teamNumber", (byte)10 }, { "rank", (byte)3 }, { "killstreak", (byte)0 }, { "overpowered", false } });
		return PhotonNetwork.RemoteInstantiate(player, "PlayerBody", Vector3.zero, Quaternion.identity).GetComponent<PlayerScript>();
	}

	/// <summary>What another player's game sends: an RPC on one of its views or another's.</summary>
	internal static void Sends(PlayerScript from, PlayerScript on, string method, params object[] args)
	{
		PhotonNetwork.RemoteRPC(from.mPhotonPlayer, on.mPhotonView.viewID, method, args);
	}

	/// <summary>Another player asks the master for a team, as its getTeamNumber does.</summary>
	internal static void AsksForTeam(PlayerScript other) { Sends(other, Me, "CmdGetTeamNumber", other.mPhotonPlayer.ID); }

	/// <summary>Another player deploys: asks the master for a spawn point, then tells everyone its health.</summary>
	internal static void Deploys(PlayerScript other, int flag = -1)
	{
		Sends(other, other, "GetBestSpawnPointForPlayer", flag);
		Sends(other, other, "HealthUpdated", 100f);
	}

	/// <summary>Another player's stream, as its OnPhotonSerializeView writes it (its aim's yaw in tenths of a degree).</summary>
	internal static void Streams(PlayerScript other, short kills, short deaths = 0, short ping = 60, float health = 100f, short gunGameScore = 0, short aimY = 0)
	{
		PhotonNetwork.Serialize(other.mPhotonView, (short)0, aimY, 0f, (short)0, Vector3.zero, false, false, false, kills, deaths,
			(byte)0, (byte)0, (byte)0, ping, false, health, 999, (byte)0, (short)0, (short)0, (short)0, gunGameScore);
	}

	/// <summary>A hit that kills: the request the shooter's game sends the master once its bullets hit.</summary>
	internal static void Kills(PlayerScript shooter, PlayerScript victim)
	{
		if (shooter.isMine) victim.mPhotonView.RPC("PlayerHitPlayer", PhotonTargets.MasterClient, shooter.mPhotonPlayer.ID, 150f, Vector3.zero, (byte)PlayerScript.WeaponType.M4A1);
		else Sends(shooter, victim, "PlayerHitPlayer", shooter.mPhotonPlayer.ID, 150f, Vector3.zero, (byte)PlayerScript.WeaponType.M4A1);
	}

	static Hashtable Properties { get { return PhotonNetwork.player.customProperties; } }

	[Fact]
	public void ACreatedMatchSpawnsTheHostsBodyWithItsPropertiesItsLoadoutAndTheMatchManager()
	{
		Load("Intro");
		PlayerPrefs.SetString("0PrimaryGun", "AK-12");
		CreateMatch("Oppy", Conquest, 2, "oppass");
		Assert.Equal("Office", Scene);
		Assert.True(Me.isMine);
		Assert.Equal(MatchManager.MultiplayerMode.Conquest, MatchManager.singleton.mpMode);
		Assert.True(MatchManager.singleton.photonView.isMine);
		Assert.Null(MatchManager.singleton.photonView.owner);
		Assert.Equal("[HOST] Oppy", PhotonNetwork.playerName);
		Assert.True((bool)Properties["overpowered"]);
		Assert.Equal((byte)1, Properties["rank"]);
		Assert.Equal((byte)KillstreakManager.Killstreak.None, Properties["killstreak"]);
		Assert.Equal(8, Properties.Keys.Count(k => ((string)k).StartsWith("perk")));
		Assert.Equal(PlayerScript.WeaponType.AK12, Me.currentWeaponType());
		Assert.True(RespawnScreen.singleton.isVisible);
		Assert.Single(Object.FindObjectsOfType<PlayerScript>());

		// A moderator's tag comes before the host's.
		Headless.Engine.Reset();
		CreateMatch("Moddy", TeamDeathmatch, 0, "modpass");
		Assert.Equal("Urban", Scene);
		Assert.Equal("[MOD] Moddy", PhotonNetwork.playerName);
		Assert.False((bool)Properties["overpowered"]);

		// A map loaded with no room behind it sends the player back to the lobby.
		PhotonNetwork.LeaveRoom();
		Frames(3);
		Assert.Equal("MultiplayerScene", Scene);
		Headless.Engine.LoadScene("Woods");
		Frames(1);
		Assert.Equal("MultiplayerScene", Scene);
	}

	[Fact]
	public void JoiningAnotherPlayersMatchSpawnsNoMatchManagerOfItsOwn()
	{
		PhotonNetwork.AddRoom("Theirs", new Hashtable { { "roomName", "Theirs" }, { "mapName", "Park" }, { "modeName", "Free For All" },
			{ "password", "" }, { "hardcore", false }, { "roundStarted", true }, { "maxPing", (short)300 }, { "timeScale", 1f },
			{ "dedicated", false }, { "host", "Player1" } }, 8, 1);
		EnterLobby("Jay");
		Program.Run("tap:MatchButton(Clone)");
		Program.Run("tap:JoinButton");
		Program.Run("1.5");
		Assert.Equal("Park", Scene);
		Assert.False(PhotonNetwork.isMasterClient);
		Assert.Equal("Jay", PhotonNetwork.playerName);
		Assert.True(MatchManager.singleton == null);
		Assert.True(Me.isMine);
	}

	[Fact]
	public void TheMasterGivesTeamsToThoseWhoAskAndBalancesThemWhenOneOutnumbersTheOther()
	{
		CreateMatch("Hank", TeamDeathmatch);
		Assert.Equal(0, Me.teamNumber);
		Assert.Equal((byte)0, Properties["teamNumber"]);

		PlayerScript bob = Join("Bob");
		AsksForTeam(bob);
		Assert.Equal(1, bob.teamNumber);
		Assert.Equal((byte)1, bob.mPhotonPlayer.customProperties["teamNumber"]);
		PlayerScript carl = Join("Carl");
		AsksForTeam(carl);
		Assert.Equal(0, carl.teamNumber);

		// Asked for a player who is not in the room: nobody's team changes.
		Sends(carl, Me, "CmdGetTeamNumber", 99);
		Assert.Equal(new byte[] { 0, 1, 0 }, new[] { Me.teamNumber, bob.teamNumber, carl.teamNumber });

		// Bob leaves: two against none, so the master moves one player over.
		PhotonNetwork.LeaveRemotePlayer(bob.mPhotonPlayer);
		Program.Run("10");
		Assert.Equal(1, GameManager.players.Values.Count(p => p.teamNumber == 0));
		Assert.Equal(1, GameManager.players.Values.Count(p => p.teamNumber == 1));
	}

	[Fact]
	public void TheRespawnScreenPicksALoadoutAndDeploysToTheSpawnTheMasterGives()
	{
		CreateMatch("Ivy", TeamDeathmatch);
		Assert.True(Named("Loadouts").activeInHierarchy);
		Program.Run("tap:LoadoutBravo");
		Assert.Equal(1, Me.activeLoadout);
		Assert.Equal(new Color(200f / 255f, 100f / 255f, 0f, 0.9f), RespawnScreen.singleton.backgrounds[1].color);
		Program.Run("tap:DeployButton");
		Program.Run("0.5");
		Assert.False(RespawnScreen.singleton.isVisible);
		Assert.True(Me.health > 0f);
		Assert.InRange(Me.transform.position.z, -44f, -36f);

		// Killed by another player: the camera turns to the killer (no fade to black), then the respawn screen comes back.
		PlayerScript bob = Join("Bob");
		AsksForTeam(bob);
		Deploys(bob);
		Program.Run("2");
		Kills(bob, Me);
		Program.Run("0.5");
		Assert.Equal(0f, Me.health);
		Assert.Equal("Bob", Get<Text>("Username").text);
		Assert.True(GlobalVehicleCamera.Instance.inUse);
		Assert.False(Get<Image>("BlackFade").enabled);
		Program.Run("3.5");
		Assert.True(RespawnScreen.singleton.isVisible);
		Program.Run("tap:DeployButton");
		Program.Run("0.5");
		Assert.True(Me.health > 0f);
		Assert.False(RespawnScreen.singleton.isVisible);

		// The master sends a deploying enemy to a spawn out of its enemies' view, each looking its own way: a teammate
		// who looks along the enemy's spawns to the one on the left has it sent to the one on the right
		PlayerScript carl = Join("Carl");
		AsksForTeam(carl);
		Deploys(carl);
		Program.Run("0.5");
		Streams(carl, kills: 0, aimY: 2700);
		carl.transform.position = new Vector3(0f, 1f, 70f);
		Me.cameraTransform.localEulerAngles = new Vector3(0f, 180f, 0f);
		int sent = PhotonNetwork.SentRPCs.Count;
		Deploys(bob);
		Assert.True(((Vector3)PhotonNetwork.SentRPCs.Skip(sent).First(r => r.method == "SetSpawnPoint").args[0]).x > 0f);
	}

	[Fact]
	public void InConquestTheRespawnScreenShowsTheMapOfFlagsAndDeploysOnlyOnAChosenOne()
	{
		CreateMatch("Jo", Conquest, 1);
		Assert.True(Named("Conquest").activeInHierarchy);
		Assert.False(Named("Loadouts").activeInHierarchy);
		Assert.True(Get<Camera>("TopCamera").enabled);
		Assert.Equal(3, TopCamera.singleton.flagButtons.Count);
		Assert.True(Named("FlagB").activeInHierarchy);
		Assert.Equal(GameManager.blueColor, TopCamera.singleton.teamZeroButton.image.color);
		Assert.True(TopCamera.singleton.flagButtons[1].circle.enabled);

		// No flag chosen yet: deploy does nothing.
		Program.Run("tap:ConquestDeployButton");
		Program.Run("0.5");
		Assert.True(RespawnScreen.singleton.isVisible);

		Program.Run("tap:ChangeLoadoutButton");
		Assert.True(Named("LoadoutDoneButton").activeInHierarchy);
		Assert.False(Named("DeployButton").activeInHierarchy);
		Program.Run("tap:LoadoutCharlie");
		Program.Run("tap:LoadoutDoneButton");
		Assert.Equal("LOADOUT CHARLIE", Get<Text>("CurrentLoadout").text);

		// A neutral flag cannot be chosen; the team's own HQ can.
		Program.Run("tap:FlagB");
		Assert.Equal(-1, (int)RespawnScreen.singleton.flagIDToSpawnOn);
		Program.Run("tap:HQZero");
		Assert.Equal(-100, (int)RespawnScreen.singleton.flagIDToSpawnOn);
		Assert.True(TopCamera.singleton.teamZeroButton.highlight.gameObject.activeSelf);
		Program.Run("tap:ConquestDeployButton");
		Program.Run("0.5");
		Assert.False(RespawnScreen.singleton.isVisible);
		Assert.False(Get<Camera>("TopCamera").enabled);
		Assert.InRange(Me.transform.position.z, -49f, -41f);
	}

	[Fact]
	public void TheOlderNetworkingComponentSetsOthersCopiesApartAndSyncsWithTheirStreams()
	{
		CreateMatch("Uma", FreeForAll);
		PlayerSetup mine = Me.GetComponent<PlayerSetup>();
		Assert.True(mine.isLocalPlayer);
		Assert.Equal(LayerMask.NameToLayer("Player"), Me.gameObject.layer);

		PlayerScript bob = Join("Bob");
		Program.Run("0.5");
		Assert.False(bob.GetComponent<PlayerSetup>().isLocalPlayer);
		Assert.Equal(LayerMask.NameToLayer("EnemyPlayer"), bob.gameObject.layer);
		Assert.All(bob.GetComponent<PlayerSetup>().componentsToDisable, c => Assert.False(c.enabled));

		// Both ways of the stream: the local copy writes, the other's copy reads.
		Streams(bob, kills: 1);
		Program.Run("0.5");
		Assert.True(PhotonNetwork.SerializedViews.ContainsKey(Me.mPhotonView.viewID));
		Assert.Equal(1, bob.multiplayerNumberOfKills);
	}
}

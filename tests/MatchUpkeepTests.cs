using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Hashtable = ExitGames.Client.Photon.Hashtable;
using static MatchTests;
using static MatchRoundTests;

/// <summary>A match's upkeep: the tab list, pings and the kick over the room's limit, players and the master leaving,
/// spectating, leaving the room.</summary>
public class MatchUpkeepTests : GameTest
{
	static TabListItem Row(PlayerScript player)
	{
		return Object.FindObjectsOfType<TabListItem>().Single(i => i.player == player);
	}

	[Fact]
	public void TheTabListShowsEachSidesKillsDeathsAndPingsAndLeaversGoWithTheirKillstreaks()
	{
		// The start's join step needs a match to join.
		Program.Run("join:Bob");
		Assert.False(PhotonNetwork.inRoom);
		CreateMatch("Rae", TeamDeathmatch);
		Program.Run("tap:DeployButton");
		Program.Run("join:Bob");
		PlayerScript bob = GameManager.players.Values.Single(p => p.mPhotonPlayer.name == "Bob");
		Program.Run("3");
		Assert.Equal(1, bob.teamNumber);
		Assert.True(bob.mpHealth > 0f);
		Streams(bob, kills: 2, deaths: 1, ping: 80);
		Assert.Same(Named("EnemyRows").transform, Row(bob).transform.parent);
		Assert.Same(Named("TeamRows").transform, Row(Me).transform.parent);
		Assert.Equal(("Bob", "2", "1", "80"), (Row(bob).mUsernameText.text, Row(bob).mKillsText.text, Row(bob).mDeathsText.text, Row(bob).pingText.text));
		Assert.InRange(int.Parse(Row(Me).pingText.text), 30, 54);

		// The list shows while the button is held.
		Assert.False(Row(bob).mUsernameText.enabled);
		Program.Run("hold:TabListButton");
		Program.Run("0.2");
		Assert.True(Row(bob).mUsernameText.enabled);
		Program.Run("0.2");
		Assert.False(Row(bob).mUsernameText.enabled);

		// Bob sets off an EMP, then leaves: the HUD comes back, his body and his row go.
		Hashtable properties = bob.mPhotonPlayer.customProperties;
		properties["killstreak"] = (byte)KillstreakManager.Killstreak.EMP;
		bob.mPhotonPlayer.SetCustomProperties(properties);
		Program.Run("1.1");
		Assert.False(GameManager.Instance.empHUDItemsParent.activeSelf);
		PhotonNetwork.LeaveRemotePlayer(bob.mPhotonPlayer);
		Program.Run("0.1");
		Assert.True(GameManager.Instance.empHUDItemsParent.activeSelf);
		Assert.True(bob == null);
		Assert.Single(Object.FindObjectsOfType<TabListItem>());
		// One who leaves before publishing anything ends no killstreak.
		PhotonNetwork.LeaveRemotePlayer(PhotonNetwork.JoinRemotePlayer("Carl"));
		Program.Run("0.1");
		Assert.True(GameManager.Instance.empHUDItemsParent.activeSelf);

		// A ping that stays over the room's limit gets the player kicked, with the reason shown back in the lobby.
		PhotonNetwork.SimulatedPing = 900;
		Program.Run("8");
		Assert.Contains(PhotonNetwork.SentRPCs, r => r.method == "PlayerKickedForPing");
		Program.Run("2.5");
		Assert.Equal("MultiplayerScene", Scene);
		Assert.True(Named("KickedForReason").activeInHierarchy);
		Assert.StartsWith("Your ping was over the limit.\nPing: ", Get<Text>("KickReason").text);
		Assert.EndsWith(" Max ping: 300", Get<Text>("KickReason").text);
	}

	[Fact]
	public void APlayerMaySpectateAndComeBackAndLeaveTheRoomForTheLobby()
	{
		CreateMatch("Sam", FreeForAll);
		Program.Run("tap:DeployButton");
		Program.Run("2");
		// On a computer the spectator flies with the keys.
		Application.platform = RuntimePlatform.WindowsPlayer;
		Program.Run("tap:PauseButton");
		Program.Run("tap:RespawnAsSpectatorButton");
		Assert.True(Spectator.singleton != null);
		Assert.Equal("STOP SPECTATING", Get<Text>("RespawnAsSpectatorText").text);
		Assert.Equal(0f, Me.health);
		Assert.False(GameManager.paused);
		Vector3 from = Spectator.singleton.transform.position;
		Program.Run("key:w");
		Program.Run("1");
		Assert.True((Spectator.singleton.transform.position - from).magnitude > 3f);

		Program.Run("tap:PauseButton");
		Program.Run("tap:RespawnAsSpectatorButton");
		Program.Run("1");
		Assert.True(Spectator.singleton == null);
		Assert.Equal("SPECTATE", Get<Text>("RespawnAsSpectatorText").text);
		Assert.True(Me.health > 0f);

		Program.Run("2");
		Program.Run("tap:PauseButton");
		Program.Run("tap:MainMenuButton");
		Program.Run("0.5");
		Assert.Equal("MultiplayerScene", Scene);
		Assert.False(PhotonNetwork.inRoom);
	}

	[Fact]
	public void WhenTheMastersPingGoesStaleTheLowestPingPlayerTakesOver()
	{
		PlayerScript host = JoinOthersMatch("Tess", "Free For All");
		Assert.False(PhotonNetwork.isMasterClient);
		Program.Run("4");
		Assert.False(PhotonNetwork.isMasterClient);
		Program.Run("2");
		Assert.True(PhotonNetwork.isMasterClient);
		Assert.Equal("[HOST] Tess", PhotonNetwork.playerName);
		Assert.Equal("Tess", PhotonNetwork.room.customProperties["host"]);
	}
}

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CodeStage.AntiCheat.Detectors;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Hashtable = ExitGames.Client.Photon.Hashtable;
using static LoginTests;

public class LobbyTests : GameTest
{
	static bool Shown(string name) { return Named(name).activeInHierarchy; }

	/// <summary>Another player's match on the server, with the properties a created match has.</summary>
	static Room OthersMatch(string name, string map, string mode, string password, byte max, int players, bool hardcore = false)
	{
		return PhotonNetwork.AddRoom(name, new Hashtable { { "roomName", name }, { "mapName", map }, { "modeName", mode }, { "password", password },
			{ "hardcore", hardcore }, { "roundStarted", false }, { "dedicated", false }, { "host", "Player1" } }, max, players);
	}

	/// <summary>Taps the listed match of that name (its JoinMatchButton), then the join button.</summary>
	static void Join(string match, bool tap = true)
	{
		Named("Content").GetComponentsInChildren<JoinMatchButton>().First(b => b.GetComponent<JoinMatchReferences>().matchNameText.text.StartsWith(match + " "))
			.OnPointerUp(new PointerEventData(null));
		if (tap) Program.Run("tap:JoinButton");
		else CustomMatchMakerUI.Instance.JoinMatch();
	}

	/// <summary>A moderator's chat command, as PlayerScript posts it to the account server.</summary>
	static void ChatCommand(string command, string username)
	{
		GameManager.players = new Dictionary<int, PlayerScript>();
		var post = (IEnumerator)typeof(PlayerScript).GetMethod(command, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(IdlePlayer(), new object[] { username });
		CustomMatchMakerUI.Instance.StartCoroutine(post);
		Frames(2);
	}

	[Fact]
	public void TheLobbyConnectsWithTheSavedRegionReconnectsAndJoinsTheLobbyRoom()
	{
		ObscuredPrefs.SetString("username", "Erin");
		Load("MultiplayerScene");
		Assert.True(PhotonNetwork.insideLobby);
		Assert.Equal("LOADING", Get<Text>("Loading").text);
		Assert.False(Shown("Loading"));
		Assert.True(Shown("MenuMain"));
		Assert.Equal(CloudRegionCode.us, PhotonNetwork.PhotonServerSettings.PreferredRegion);
		Assert.Equal("America", PlayerPrefs.GetString("region"));
		Assert.Equal(15, PhotonNetwork.sendRate);

		Program.Run("tap:Japan");
		Frames(2);
		Assert.Equal("JP", Get<Text>("Region").text);
		Assert.Equal(CloudRegionCode.jp, PhotonNetwork.PhotonServerSettings.PreferredRegion);
		Assert.True(PhotonNetwork.insideLobby);
		CustomMatchMakerUI.Instance.SelectRegion("Mars");
		Frames(2);
		Assert.Equal("US", Get<Text>("Region").text);
		Assert.Equal(CloudRegionCode.jp, PhotonNetwork.PhotonServerSettings.PreferredRegion);

		PhotonNetwork.Disconnect();
		Frames(2);
		Assert.True(PhotonNetwork.insideLobby);

		Program.Run("tap:LobbyChatButton");
		Frames(1);
		Assert.Equal("mplobby", PhotonNetwork.room.name);
		Assert.False(PhotonNetwork.room.visible);
		Assert.True(LobbyPlayer.singleton.photonView.isMine);
		Assert.True(Shown("Chat"));

		PNetworkManager first = PNetworkManager.singleton;
		Load("MultiplayerScene");
		Assert.True(first == null);
		Assert.Single(UnityEngine.Object.FindObjectsOfType<PNetworkManager>());
	}

	[Fact]
	public void ACreatedMatchCarriesItsSettingsAndLoadsItsMapFromTheLobbyOrItsChatRoom()
	{
		EnterLobby("Frank");
		Program.Run("tap:CreateMatchButton");
		Program.Run("set:MatchName=Frank's match");
		Program.Run("set:Map=1");
		Program.Run("set:Mode=1");
		Program.Run("set:TimeLimit=20");
		Program.Run("set:MaxPing=500");
		Program.Run("set:MaxPlayers=4");
		Assert.True(Shown("NoXPEarned"));
		Program.Run("set:MaxPlayers=10");
		Assert.False(Shown("NoXPEarned"));
		Program.Run("set:MatchPassword=pw");
		Assert.True(Shown("NoXPEarned"));
		Program.Run("tap:Hardcore");
		Program.Run("set:Username=Frankie");
		Program.Run("tap:CreateButton");
		Frames(1);
		Hashtable room = PhotonNetwork.room.customProperties;
		Assert.Equal(("Frank's match", "Prison", "Team Deathmatch", "pw", true, (short)500, "Frankie"),
			((string)room["roomName"], (string)room["mapName"], (string)room["modeName"], (string)room["password"], (bool)room["hardcore"], (short)room["maxPing"], (string)room["host"]));
		Assert.Equal(10, PhotonNetwork.room.maxPlayers);
		Assert.Equal(20, PlayerPrefs.GetInt("timelimit"));
		Assert.Equal("Team Deathmatch", PlayerPrefs.GetString("MultiplayerMode"));
		Assert.Equal("Prison", Get<Text>("MapName").text);
		Assert.True(Shown("LoadingScreen"));
		Frames(13);
		Assert.Equal("Prison", Scene);

		PhotonNetwork.LeaveRoom();
		Frames(3);
		Assert.Equal("MultiplayerScene", Scene);
		Program.Run("tap:LobbyChatButton");
		Frames(1);
		Assert.Equal("mplobby", PhotonNetwork.room.name);
		Program.Run("tap:CreateMatchButton");
		Program.Run("tap:CreateButton");
		Frames(3);
		Assert.Equal("DefaultMatch", PhotonNetwork.room.customProperties["roomName"]);
		Assert.Equal("Urban", PhotonNetwork.room.customProperties["mapName"]);
		Assert.Equal(8, PhotonNetwork.room.maxPlayers);
	}

	[Fact]
	public void TheListShowsTheServersMatchesAndJoinsOnlyWhatItMay()
	{
		OthersMatch("Open", "Office", "Conquest", "", 8, 3);
		OthersMatch("Locked", "Urban", "Free For All", "pw", 8, 1, hardcore: true);
		OthersMatch("Full", "Park", "Conquest", "", 2, 2);
		Room gone = OthersMatch("Gone", "Woods", "Conquest", "", 8, 1);
		EnterLobby("Gina");
		Frames(1);
		var entries = Named("Content").GetComponentsInChildren<JoinMatchReferences>();
		Assert.Equal(new[] { "Open  (3/8)", "Locked  (1/8)", "Full  (2/2)", "Gone  (1/8)" }, entries.Select(e => e.matchNameText.text));
		Assert.Equal(("Urban", "Free For All", "Yes", true), (entries[1].mapNameText.text, entries[1].modeText.text, entries[1].hardcoreText.text, entries[1].lockSymbol.activeSelf));
		Assert.False(entries[0].lockSymbol.activeSelf);
		Assert.Equal("(7 players online)", Get<Text>("PlayersOnline").text);

		Program.Run("tap:JoinButton");
		Assert.True(Shown("Matches"));
		Join("Locked");
		Assert.True(Shown("PasswordPrompt"));
		Assert.False(Shown("ScrollView"));
		Program.Run("set:TypedPassword=guess");
		Program.Run("tap:TryPasswordButton");
		Assert.True(Shown("IncorrectPassword"));
		Program.Run("set:TypedPassword=pw");
		Program.Run("tap:TryPasswordButton");
		Frames(1);
		Assert.Equal("Locked", PhotonNetwork.room.name);
		Assert.Equal("Free For All", PlayerPrefs.GetString("MultiplayerMode"));
		Frames(13);
		Assert.Equal("Urban", Scene);
		PhotonNetwork.LeaveRoom();
		Frames(3);

		CustomMatchMakerUI lobby = CustomMatchMakerUI.Instance;
		Join("Full");
		Frames(2);
		Assert.False(PhotonNetwork.inRoom);
		Assert.True(lobby == null);
		Assert.Equal("MultiplayerScene", Scene);

		Frames(2);
		foreach (PhotonPlayer player in PhotonNetwork.RemotePlayers(gone)) PhotonNetwork.LeaveRemotePlayer(player);
		Join("Gone");
		Frames(2);
		Assert.True(PhotonNetwork.insideLobby);
		Assert.True(Shown("Matches"));

		Join("Open", tap: false);
		PhotonNetwork.Disconnect();
		Frames(2);
		Assert.True(PhotonNetwork.insideLobby);
		lobby = CustomMatchMakerUI.Instance;
		Program.Run("9.5");
		Assert.True(lobby != null);
		Program.Run("0.6");
		Assert.True(lobby == null);
		Assert.True(Shown("MenuMain"));
	}
}

/*
 * Drives the multiplayer lobby scene with taps, typed fields and stepped frames against Photon and
 * account servers that the tests seed with rooms and remote players. The tests cover region
 * changes and reconnects, creating and joining matches, account flags and bans, chat sent by RPC,
 * kicks, and the anti-cheat detectors. The static helpers here seed another player's room, pick a
 * listed match, read chat lines, start over as a fresh device and run a moderator command. Each
 * test reaches the lobby through LoginTests' EnterLobby, imported statically. Most checks wait
 * some frames first, because connecting, joining and loading a scene finish only after frames have
 * run.
 */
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
	/// <summary>
	/// Uses activeInHierarchy, so an object counts as hidden when any of its parents is inactive,
	/// not only when it is inactive itself.
	/// </summary>
	static bool Shown(string name) { return Named(name).activeInHierarchy; }

	/// <summary>Another player's match on the server, with the properties a created match has (its password hashed).</summary>
	internal static Room OthersMatch(string name, string map, string mode, string password, byte max, int players, bool hardcore = false)
	{
		// An empty password stays empty and any other is stored hashed, which is why the "Open"
		// match shows no lock symbol. maxPing is a short and timeScale a float, and the create
		// test reads maxPing back with a (short) cast.
		return PhotonNetwork.AddRoom(name, new Hashtable { { "roomName", name }, { "mapName", map }, { "modeName", mode }, { "password", password == "" ? "" : AS_Methods.Hash(password) },
			{ "hardcore", hardcore }, { "roundStarted", false }, { "dedicated", false }, { "host", "Player1" },
			{ "maxPing", (short)300 }, { "timeScale", 1f } }, max, players);
	}

	/// <summary>Taps the listed match of that name (its JoinMatchButton), then the join button (or calls its handler at once).</summary>
	static void Join(string match, bool tap = true)
	{
		// Matches on the name plus a space, because entries read like "Open  (3/8)". First throws
		// if nothing matches. A pointer-up with no event system is enough to select the entry.
		Named("Content").GetComponentsInChildren<JoinMatchButton>().First(b => b.GetComponent<JoinMatchReferences>().matchNameText.text.StartsWith(match + " "))
			.OnPointerUp(new PointerEventData(null));
		// With tap false, JoinMatch is called directly, so a test can start a join and then
		// disconnect before any frame runs.
		if (tap) Program.Run("tap:JoinButton");
		else CustomMatchMakerUI.Instance.JoinMatch();
	}

	/// <summary>The chat box's line that many lines back from the newest.</summary>
	static string Chatline(int back)
	{
		ChatboxItem[] lines = Named("Chat").GetComponentsInChildren<ChatboxItem>();
		// back 0 is the newest line, the last child. A back at or beyond the line count throws.
		return lines[lines.Length - 1 - back].getTextString();
	}

	/// <summary>The same account server from another device: a fresh engine and Photon client, the device's saved ban.</summary>
	static void AnotherDevice(int banned)
	{
		Headless.Engine.Reset();
		// The ban flag is written after the reset, so it is what the next EnterLobby finds saved
		// on this device.
		ObscuredPrefs.SetInt("banned", banned);
	}

	/// <summary>A moderator's chat command, as PlayerScript posts it to the account server.</summary>
	static void ChatCommand(string command, string username)
	{
		GameManager.players = new Dictionary<int, PlayerScript>();
		// The command methods are non-public instance methods reached by reflection. Invoke only
		// returns the IEnumerator, and nothing is posted until it is started as a coroutine on the
		// lobby UI.
		var post = (IEnumerator)typeof(PlayerScript).GetMethod(command, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(IdlePlayer(), new object[] { username });
		CustomMatchMakerUI.Instance.StartCoroutine(post);
		// Two frames let the post and its reply reach the chat before a line is read.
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
		// An unknown region name sets the label to US but leaves the preferred region at jp.
		CustomMatchMakerUI.Instance.SelectRegion("Mars");
		Frames(2);
		Assert.Equal("US", Get<Text>("Region").text);
		Assert.Equal(CloudRegionCode.jp, PhotonNetwork.PhotonServerSettings.PreferredRegion);

		PhotonNetwork.Disconnect();
		Frames(2);
		// Two frames after a disconnect the lobby is connected and inside the lobby again without
		// any tap.
		Assert.True(PhotonNetwork.insideLobby);

		Program.Run("tap:LobbyChatButton");
		Frames(1);
		Assert.Equal("mplobby", PhotonNetwork.room.name);
		Assert.False(PhotonNetwork.room.visible);
		Assert.True(LobbyPlayer.singleton.photonView.isMine);
		Assert.True(Shown("Chat"));

		PNetworkManager first = PNetworkManager.singleton;
		Load("MultiplayerScene");
		// Reloading the scene destroys the first manager, and a destroyed Unity object compares
		// equal to null. Exactly one manager is left afterwards.
		Assert.True(first == null);
		Assert.Single(UnityEngine.Object.FindObjectsOfType<PNetworkManager>());
	}

	[Fact]
	public void ACreatedMatchCarriesItsSettingsAndLoadsItsMapFromTheLobbyOrItsChatRoom()
	{
		// A locked match's password, its prompt cancelled, is not this player's own match's
		OthersMatch("Locked", "Urban", "Free For All", "pw", 8, 1);
		EnterLobby("Frank");
		Frames(1);
		Join("Locked");
		Program.Run("tap:CancelPasswordButton");
		Program.Run("tap:CreateMatchButton");
		Program.Run("set:MatchName=Frank's match");
		// Index 1 picks Prison and Team Deathmatch, as the room properties asserted below show.
		Program.Run("set:Map=1");
		Program.Run("set:Mode=1");
		Program.Run("set:TimeLimit=20");
		Program.Run("set:MaxPing=500");
		Program.Run("set:MaxPlayers=4");
		// NoXPEarned shows for 4 players, hides for 10, and shows again once a password is set.
		Assert.True(Shown("NoXPEarned"));
		Program.Run("set:MaxPlayers=10");
		Assert.False(Shown("NoXPEarned"));
		Program.Run("set:MatchPassword=pw");
		Assert.True(Shown("NoXPEarned"));
		Program.Run("tap:Hardcore");
		// The name typed here, not the login name, becomes the room's host property.
		Program.Run("set:Username=Frankie");
		Program.Run("tap:CreateButton");
		Frames(1);
		Hashtable room = PhotonNetwork.room.customProperties;
		// Comparing one tuple reports every field at once if any differs. The password arrives
		// hashed.
		Assert.Equal(("Frank's match", "Prison", "Team Deathmatch", AS_Methods.Hash("pw"), true, (short)500, "Frankie"),
			((string)room["roomName"], (string)room["mapName"], (string)room["modeName"], (string)room["password"], (bool)room["hardcore"], (short)room["maxPing"], (string)room["host"]));
		Assert.Equal(10, PhotonNetwork.room.maxPlayers);
		Assert.Equal(20, PlayerPrefs.GetInt("timelimit"));
		Assert.Equal("Team Deathmatch", PlayerPrefs.GetString("MultiplayerMode"));
		Assert.Equal("Prison", Get<LoadingMap>("LoadingMap").mapNameText.text);
		Assert.Same(Get<LoadingMap>("LoadingMap").prison, Get<Image>("MapImage").sprite);
		Assert.True(Shown("LoadingScreen"));
		// Thirteen frames let the loading screen give way to the map scene.
		Frames(13);
		Assert.Equal("Prison", Scene);

		PhotonNetwork.LeaveRoom();
		Frames(3);
		Assert.Equal("MultiplayerScene", Scene);
		Program.Run("tap:LobbyChatButton");
		Frames(1);
		Assert.Equal("mplobby", PhotonNetwork.room.name);
		// Without any settings, a match created from inside the mplobby room gets DefaultMatch,
		// Urban and 8 players. Nothing from the earlier match carries over the reload.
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
		// Entries keep the server's order. The count of 7 online is 3 + 1 + 2 + 1, the players in
		// the four rooms.
		Assert.Equal(new[] { "Open  (3/8)", "Locked  (1/8)", "Full  (2/2)", "Gone  (1/8)" }, entries.Select(e => e.matchNameText.text));
		Assert.Equal(("Urban", "Free For All", "Yes", true), (entries[1].mapNameText.text, entries[1].modeText.text, entries[1].hardcoreText.text, entries[1].lockSymbol.activeSelf));
		Assert.False(entries[0].lockSymbol.activeSelf);
		Assert.Equal("(7 players online)", Get<Text>("PlayersOnline").text);

		// Tapping Join with nothing selected leaves the match list showing.
		Program.Run("tap:JoinButton");
		Assert.True(Shown("Matches"));
		Join("Locked");
		Assert.True(Shown("PasswordPrompt"));
		Assert.False(Shown("ScrollView"));
		Program.Run("set:TypedPassword=guess");
		Program.Run("tap:TryPasswordButton");
		// A wrong guess shows IncorrectPassword and joins nothing. The right one joins on the next
		// frame.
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

		// The instance is held before the join so that its destruction can be checked. Joining a
		// full match enters no room and reloads the lobby scene.
		CustomMatchMakerUI lobby = CustomMatchMakerUI.Instance;
		Join("Full");
		Frames(2);
		Assert.False(PhotonNetwork.inRoom);
		Assert.True(lobby == null);
		Assert.Equal("MultiplayerScene", Scene);

		Frames(2);
		// Removing every remote player empties Gone. Joining it then fails, and the player is left
		// in the lobby with the list still shown.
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
		// After the join started just before the disconnect, the lobby survives 9.5 seconds and is
		// gone 0.6 seconds later, back at the main menu. Its timeout therefore falls between 9.5
		// and 10.1 seconds.
		Program.Run("9.5");
		Assert.True(lobby != null);
		Program.Run("0.6");
		Assert.True(lobby == null);
		Assert.True(Shown("MenuMain"));
	}

	[Fact]
	public void TheLobbyKeepsTheAccountsFlagsAndWithoutTheServerGoesBackToTheMenu()
	{
		// The moderator and overpowered flags come from the logged-in account, and each login
		// replaces both.
		EnterLobby("Moddy", "modpass");
		Assert.True(ObscuredPrefs.GetBool("moderator"));
		Assert.False(ObscuredPrefs.GetBool("overpowered"));
		EnterLobby("Oppy", "oppass");
		Assert.False(ObscuredPrefs.GetBool("moderator"));
		Assert.True(ObscuredPrefs.GetBool("overpowered"));

		// Port 9 on localhost leaves the account scripts with nothing answering. The finally puts
		// the shared URL back, so the tests after this one reach the server again.
		Environment.SetEnvironmentVariable("AS_PHP_SCRIPTS_LOCATION", "http://127.0.0.1:9");
		try
		{
			Load("MultiplayerScene");
			Frames(2);
		}
		finally { Environment.SetEnvironmentVariable("AS_PHP_SCRIPTS_LOCATION", AccountServer.Url); }
		Assert.True(Shown("NoInternet"));
		Assert.False(Shown("MenuMain"));
		// With no server, creating a match enters no room, and five seconds later the scene falls
		// back to MainMenu.
		CustomMatchMakerUI.Instance.CreateMatch();
		Frames(2);
		Assert.False(PhotonNetwork.inRoom);
		Program.Run("5");
		Assert.Equal("MainMenu", Scene);
	}

	[Fact]
	public void ABannedAccountCannotPlayUntilAModeratorUnbansIt()
	{
		EnterLobby("Banny", "banpass");
		// The ban reuses the NoInternet text and is saved on the device as banned = 1.
		Assert.Equal("YOU ARE BANNED", Get<Text>("NoInternet").text);
		Assert.False(Shown("MenuMain"));
		Assert.Equal(1, ObscuredPrefs.GetInt("banned"));
		CustomMatchMakerUI.Instance.CreateMatch();
		Frames(2);
		Assert.False(PhotonNetwork.inRoom);
		Program.Run("5");
		Assert.Equal("MainMenu", Scene);

		EnterLobby("Hal");
		Assert.False(Shown("NoInternet"));
		// Hal logs in clean on the same device, yet 2.5 seconds later the banned text is shown.
		Program.Run("2.5");
		Assert.Equal("YOU ARE BANNED", Get<Text>("NoInternet").text);

		AnotherDevice(banned: 0); // the moderator's
		EnterLobby("Moddy", "modpass");
		Program.Run("tap:LobbyChatButton");
		// Banning an unknown name answers "Player not found."
		ChatCommand("BanPlayer", "nobody");
		Assert.Equal("Player not found.", Chatline(0));
		ChatCommand("UnbanPlayer", "banny");
		Assert.Equal("Successfully unbanned player banny", Chatline(0));

		AnotherDevice(banned: 1); // back to the banned player's
		// The device still carries banned = 1, but this login picks up the unban and clears the
		// flag to 0. Three seconds later the menu shows.
		EnterLobby("Banny", "banpass");
		Frames(2);
		Assert.Equal(0, ObscuredPrefs.GetInt("banned"));
		Program.Run("3");
		Assert.True(Shown("MenuMain"));
		Program.Run("tap:LobbyChatButton");
		// A plain account's command gets the permission reply.
		ChatCommand("BanPlayer", "moddy");
		Assert.Equal("You do not have permission.", Chatline(0));
	}

	[Fact]
	public void LobbyChatReachesEveryPlayersChatBoxByRPC()
	{
		EnterLobby("Hank");
		Program.Run("tap:LobbyChatButton");
		Assert.True(Shown("Chat"));
		PhotonPlayer ivy = PhotonNetwork.JoinRemotePlayer("Ivy");
		// Ivy gets her own LobbyPlayer, distinct from the local singleton.
		LobbyPlayer ivys = PhotonNetwork.RemoteInstantiate(ivy, "LobbyPlayer", Vector3.zero, Quaternion.identity).GetComponent<LobbyPlayer>();
		Assert.NotSame(ivys, LobbyPlayer.singleton);
		Program.Run("0.5");
		// After half a second the count shows the one other player and leaves out the local one.
		Assert.Equal("1 OTHER PLAYERS IN THE CHAT", Get<Text>("PlayersInLobby").text);

		Program.Run("tap:TypeMessageButton");
		Assert.True(Get<InputField>("ChatField").isFocused);
		// Setting the field submits it. The line shows locally, the field empties, and one RPC
		// goes to All through the local player's view, carrying the name, the text and the color
		// as three shorts.
		Program.Run("set:ChatField=hello all");
		Assert.Equal("Hank: hello all", Chatline(0));
		Assert.Equal("", Get<InputField>("ChatField").text);
		PhotonNetwork.SentRPC sent = PhotonNetwork.SentRPCs.Last();
		Assert.Equal(("RpcSendChatMessage", PhotonTargets.All, LobbyPlayer.singleton.photonView.viewID), (sent.method, sent.target.Value, sent.viewID));
		Assert.Equal(new object[] { "Hank", "hello all", (short)255, (short)255, (short)255 }, sent.args);

		// An incoming message colored 255, 0, 0 becomes the newest line and shows red.
		PhotonNetwork.RemoteRPC(ivy, ivys.photonView.viewID, "RpcSendChatMessage", "Ivy", "hi Hank", (short)255, (short)0, (short)0);
		Assert.Equal(("Ivy: hi Hank", "Hank: hello all"), (Chatline(0), Chatline(1)));
		Assert.Equal(Color.red, Named("Chat").GetComponentsInChildren<ChatboxItem>().Last().GetTextColor());

		int count = PhotonNetwork.SentRPCs.Count;
		Program.Run("set:ChatField=");
		// An empty message sends no RPC.
		Assert.Equal(count, PhotonNetwork.SentRPCs.Count);
		Program.Run("60");
		// Sixty seconds on, Ivy's line is still the newest in the chat.
		Assert.Equal("Ivy: hi Hank", Chatline(0));
	}

	[Fact]
	public void TheLobbyShowsAKickAndLeadsToTheLoadoutTheLeaderboardsAndTheMenu()
	{
		// The kick and ad flags are saved before entering. The lobby shows the reason and resets
		// kicked to 0, so the reload at the end shows no kick.
		PlayerPrefs.SetInt("kicked", 1);
		PlayerPrefs.SetString("kickReason", "Your ping was over the limit.\nPing: 420 Max ping: 300");
		PlayerPrefs.SetInt("adShowing", 1);
		ObscuredPrefs.SetInt("TotalKills", 31);
		EnterLobby("Jill");
		Assert.True(Shown("KickedForReason"));
		Assert.Equal("Your ping was over the limit.\nPing: 420 Max ping: 300", Get<Text>("KickReason").text);
		Assert.Equal(0, PlayerPrefs.GetInt("kicked"));
		Program.Run("tap:CloseKickedButton");
		Assert.False(Shown("KickedForReason"));

		AudioSource music = Named("AudioManager").GetComponent<AudioSource>();
		// With adShowing set, the music starts at volume 0. The resume button brings it to full
		// volume.
		Assert.Equal(0f, music.volume);
		Program.Run("tap:ResumeMusicButton");
		Assert.Equal(1f, music.volume);

		Program.Run("tap:LeaderboardsButton");
		KTGameCenter center = KTGameCenter.SharedCenter();
		// The leaderboards open with no board id. The saved TotalKills of 31 is reported to
		// grp.topkills.
		Assert.Equal((1, null), (center.leaderboardsShown, center.lastLeaderboardId));
		Assert.Equal((31, "grp.topkills"), (center.scores.Last().score, center.scores.Last().leaderboardId));

		int id = ObscuredPrefs.GetInt("loginID");
		Program.Run("tap:LoadoutButton");
		Assert.Equal("Loadout", Scene);
		Assert.True(id > 0);
		// The login id survives going to Loadout, while the main menu resets it to -1.
		Assert.Equal(id, ObscuredPrefs.GetInt("loginID"));

		Load("MultiplayerScene");
		Assert.False(Shown("KickedForReason"));
		Program.Run("tap:MainMenuButton");
		Assert.Equal("MainMenu", Scene);
	}

	[Fact]
	public void TheDetectorsStartOnceAndAWallHackLeavesTheRoom()
	{
		Load(0);
		Frames(2);
		Assert.Equal("MainMenu", Scene);
		// Load(0) starts at MainMenu, where the wall-hack detector is already running.
		Assert.True(WallHackDetector.isRunning);
		Program.Run("tap:MultiplayerButton");
		TypeAndLogIn("Kim", "pass");
		Frames(2);
		Load("MultiplayerScene");
		// Passing through login into the lobby still leaves exactly one Detectors object.
		Assert.Single(UnityEngine.Object.FindObjectsOfType<Detectors>());

		// A detection in the lobby leaves it in the lobby. One inside the chat room leaves the
		// room at once, and two frames later the player is back in the lobby.
		WallHackDetector.RaiseDetection();
		Frames(2);
		Assert.True(PhotonNetwork.insideLobby);
		Program.Run("tap:LobbyChatButton");
		Assert.True(PhotonNetwork.inRoom);
		WallHackDetector.RaiseDetection();
		Assert.False(PhotonNetwork.inRoom);
		Frames(2);
		Assert.True(PhotonNetwork.insideLobby);
	}
}

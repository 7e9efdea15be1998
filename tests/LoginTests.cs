/*
 * Logs in by typing into the Login scene and checks account creation, password checks, guest play
 * and an unreachable server. TypeAndLogIn and EnterLobby are shared with LobbyTests.
 */
using System;
using System.IO;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LoginTests : GameTest
{
	/// <summary>Types the name and password into the Login scene's canvas and taps its login button.</summary>
	internal static void TypeAndLogIn(string username, string password)
	{
		Program.Run("set:Username=" + username);
		Program.Run("set:Password=" + password);
		Program.Run("tap:LoginButton");
		// One frame lets the login reply land before the caller checks the scene or message.
		Frames(1);
	}

	/// <summary>Logs in from the Login scene and waits in the lobby until it has connected.</summary>
	internal static void EnterLobby(string username, string password = "pass")
	{
		Load("Intro"); // the loadout defaults a player has by the time a map loads
		Load("Login");
		TypeAndLogIn(username, password);
		// Three more frames let the lobby scene load before its name is asserted.
		Frames(3);
		Assert.Equal("MultiplayerScene", Scene);
	}

	[Fact]
	public void TheFirstLoginMakesTheAccountALaterOneNeedsItsPasswordAndBothOpenTheLobby()
	{
		Load("MainMenu");
		Program.Run("tap:MultiplayerButton");
		Assert.Equal("Login", Scene);
		TypeAndLogIn("Carol", "");
		// An empty password is rejected before any account is made.
		Assert.Equal("ENTER A USERNAME AND A PASSWORD", Get<Text>("LoginMessage").text);

		TypeAndLogIn("Carol", "secret");
		Assert.Equal("MultiplayerScene", Scene);
		int id = ObscuredPrefs.GetInt("loginID");
		Assert.Equal("Carol", ObscuredPrefs.GetString("username"));
		Assert.Equal("secret", ObscuredPrefs.GetString("password"));
		// The accounts file holds the name, hashed password and id, then five zero fields,
		// separated by tabs.
		Assert.Contains("Carol\t" + AS_Methods.Hash("secret") + "\t" + id + "\t0\t0\t0\t0\t0", File.ReadAllLines(AccountServer.AccountsFile));
		Frames(2);
		Assert.Equal("WELCOME Carol", Get<Text>("Welcome").text);

		Load("Login");
		// "carol" finds Carol's account, so names match regardless of case. A wrong password stays
		// on Login.
		TypeAndLogIn("carol", "guess");
		Assert.Equal("Login", Scene);
		Assert.Equal("WRONG PASSWORD", Get<Text>("LoginMessage").text);
		TypeAndLogIn("carol", "secret");
		Assert.Equal("MultiplayerScene", Scene);
		Assert.Equal(id, ObscuredPrefs.GetInt("loginID"));

		Load("Login");
		Environment.SetEnvironmentVariable("AS_PHP_SCRIPTS_LOCATION", "http://127.0.0.1:9");
		try { TypeAndLogIn("carol", "secret"); }
		finally { Environment.SetEnvironmentVariable("AS_PHP_SCRIPTS_LOCATION", AccountServer.Url); }
		Assert.Equal("CANNOT REACH THE SERVER", Get<Text>("LoginMessage").text);
	}

	[Fact]
	public void AGuestGetsANumberedNameForTwoGamesAndTheLobbySendsANamelessPlayerToLogin()
	{
		Load("MultiplayerScene");
		Frames(1);
		Assert.Equal("Login", Scene);
		Assert.False(Named("GuestExpired").activeSelf);
		Program.Run("tap:GuestButton");
		Assert.Equal("MultiplayerScene", Scene);
		string guest = ObscuredPrefs.GetString("username");
		// Guest names are Guest followed by 3 to 5 digits, numbered from 200 to 99999.
		Assert.Matches("^Guest[0-9]{3,5}$", guest);
		Assert.InRange(int.Parse(guest.Substring(5)), 200, 99999);

		ObscuredPrefs.SetInt("GamesPlayedAsGuest", 1);
		Load("Login");
		Assert.True(Named("GuestButton").activeSelf);
		// Two games played as a guest use up the guest option. Calling LoginAsGuest anyway stays
		// on Login.
		ObscuredPrefs.SetInt("GamesPlayedAsGuest", 2);
		Load("Login");
		Assert.False(Named("GuestButton").activeSelf);
		Assert.True(Named("GuestExpired").activeSelf);
		Get<GuestLogin>("GuestButton").LoginAsGuest();
		Frames(1);
		Assert.Equal("Login", Scene);

		// A saved username hides both the guest button and the expired note.
		ObscuredPrefs.SetString("username", "Dave");
		Load("Login");
		Assert.False(Named("GuestButton").activeSelf);
		Assert.False(Named("GuestExpired").activeSelf);
	}
}

/*
 * Starts the game at scene 0 and checks the main menu. It covers the login reset, the rank, money
 * and next-map labels, each entry's scene, the graphics panel, difficulty buttons, demo limits and
 * leaving a match. Launch waits two frames for the menu to set itself up. Press fires a
 * GoToSingleplayer button's pointer-up and waits one frame for the scene change.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using Headless;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class MainMenuTests : GameTest
{
	/// <summary>
	/// One event with no event system is shared by every pointer-up in these tests.
	/// </summary>
	static readonly PointerEventData tap = new PointerEventData(null);

	static void Launch()
	{
		Load(0);
		Frames(2);
	}

	static void Press(string button)
	{
		Get<GoToSingleplayer>(button).OnPointerUp(tap);
		Frames(1);
	}

	[Fact]
	public void TheMenuClearsTheLoginAndShowsRankMoneyAndNextMap()
	{
		ObscuredPrefs.SetInt("loginID", 12);
		Launch();
		Assert.Equal("MainMenu", Scene);
		// The menu resets loginID to -1. With no saved level it stores 7, which the next-map label
		// shows as Urban.
		Assert.Equal(-1, ObscuredPrefs.GetInt("loginID"));
		Assert.Equal(0, PlayerPrefs.GetInt("demo"));
		Assert.Equal("RANK: 1", Get<Text>("Rank").text);
		Assert.Equal("MONEY: $2000", Get<Text>("Money").text);
		Assert.Equal("NEXT MAP: Urban", Get<Text>("NextMap").text);
		Assert.Equal(7, PlayerPrefs.GetInt("level"));
	}

	[Fact]
	public void EachMenuEntryLoadsItsScene()
	{
		Launch();
		PlayerPrefs.SetInt("level", 8);
		IntroScript.Instance.LoadCampaign();
		Frames(1);
		Assert.Equal("Prison", Scene);
		// Level 8 loads Prison through the campaign entry and sets skirmish to 0.
		Assert.Equal(0, PlayerPrefs.GetInt("skirmish"));

		foreach (var (entry, scene) in new (System.Action, string)[] {
			(() => IntroScript.Instance.LoadSkirmish(), "Skirmish"), (() => IntroScript.Instance.LoadLoadout(), "Loadout"),
			(() => IntroScript.Instance.LoadMultiplayer(), "Login") })
		{
			// Each entry starts from a freshly loaded MainMenu. The Skirmish entry's skirmish = 1
			// is checked after the loop.
			Load("MainMenu");
			entry();
			Frames(1);
			Assert.Equal(scene, Scene);
		}
		Assert.Equal(1, PlayerPrefs.GetInt("skirmish"));
	}

	[Fact]
	public void TheGraphicsSettingsPanelTakesTheMenuOverAndGivesItBack()
	{
		Launch();
		IntroScript.Instance.SetDifficulty(2);
		Assert.Equal(2, PlayerPrefs.GetInt("mode"));
		IntroScript.Instance.ToggleGraphicsSettings();
		// Opening the panel hides the difficulty buttons. Closing it brings them back but keeps
		// the credits hidden.
		Assert.True(Named("GraphicsSettings").activeSelf);
		Assert.True(Named("GraphicsSettingsButton").activeSelf);
		Assert.False(Named("Easy").activeSelf);
		IntroScript.Instance.ToggleGraphicsSettings();
		Assert.False(Named("GraphicsSettings").activeSelf);
		Assert.True(Named("Hard").activeSelf);
		Assert.False(Named("CreditsText").activeSelf);
	}

	[Fact]
	public void ADifficultyButtonSavesTheModeAndLoadsTheSavedLevelOrSkirmish()
	{
		Launch();
		PlayerPrefs.SetInt("level", 8);
		Get<GoToSingleplayer>("Hard").OnPointerUp(tap);
		// The tapped button fades to alpha 0 and the others hide before the scene changes a frame
		// later.
		Assert.Equal(0f, Get<Image>("Hard").color.a);
		Assert.False(Named("Easy").activeSelf);
		Frames(1);
		Assert.Equal("Prison", Scene);
		Assert.Equal((int)GoToSingleplayer.ModeType.Hard, PlayerPrefs.GetInt("mode"));

		Load("MainMenu");
		Press("Skirmish");
		Assert.Equal("Skirmish", Scene);
		Assert.Equal(1, PlayerPrefs.GetInt("skirmish"));
		Assert.Equal(8, PlayerPrefs.GetInt("level"));
	}

	[Fact]
	public void ASkirmishOnlyMenuKeepsItsPlayButtonAfterTheSettings()
	{
		Engine.LoadScene("MainMenu");
		// Setting onlySkirmish before the first frame hides the Skirmish entry. It stays hidden
		// through the settings round trip, while Easy returns and leads to Skirmish.
		IntroScript.Instance.onlySkirmish = true;
		Frames(1);
		Assert.False(Named("Skirmish").activeSelf);
		IntroScript.Instance.ShowGraphicsSettings();
		IntroScript.Instance.HideGraphicsSettings();
		Assert.True(Named("Easy").activeSelf);
		Assert.False(Named("Skirmish").activeSelf);
		Press("Easy");
		Assert.Equal("Skirmish", Scene);
	}

	[Fact]
	public void ASavedLevelOutsideTheCampaignFallsBackToTheFirstLevel()
	{
		Launch();
		// Level 99 is outside the campaign, so Easy loads the first level, Urban, and the saved
		// level becomes 7.
		PlayerPrefs.SetInt("level", 99);
		Press("Easy");
		Assert.Equal("Urban", Scene);
		Assert.Equal(7, PlayerPrefs.GetInt("level"));
	}

	[Fact]
	public void TheMainMenuButtonLeavesAnySceneOrTheMatch()
	{
		Launch();
		IntroScript.Instance.LoadSkirmish();
		Frames(1);
		Get<mainMenuButton>("MainMenuButton").OnPointerUp(tap);
		Frames(1);
		Assert.Equal("MainMenu", Scene);

		ObscuredPrefs.SetString("username", "Erin"); // a player in a match has a name, or the lobby sends them to Login
		Load("Loadout");
		PhotonNetwork.ConnectUsingSettings("1.0");
		Frames(2);
		PhotonNetwork.CreateRoom("match", new RoomOptions(), TypedLobby.Default);
		Frames(2);
		Assert.True(PhotonNetwork.inRoom);
		// In a room, the button returns to MultiplayerScene out of the room and sets InGameMenu to
		// 1.
		Get<mainMenuButton>("MainMenuButton").OnPointerUp(tap);
		Frames(2);
		Assert.Equal("MultiplayerScene", Scene);
		Assert.False(PhotonNetwork.inRoom); // disconnected from the match; the lobby connects again
		Assert.True(PhotonNetwork.insideLobby);
		Assert.Equal(1, PlayerPrefs.GetInt("InGameMenu"));
	}

	[Fact]
	public void TheDemoOffersOnlyEasyAndSendsTheRestToTheStore()
	{
		// demoBuild is set before Launch, since the menu is checked right after loading.
		Scenes.demoBuild = true;
		Launch();
		Assert.Equal(1, PlayerPrefs.GetInt("demo"));
		Assert.False(Named("Normal").activeSelf);
		Assert.False(Named("Hard").activeSelf);
		Assert.Equal("Play Demo", Named("Easy").GetComponentInChildren<Text>().text);

		Press("Skirmish");
		Assert.Equal("MainMenu", Scene);
		// In the demo, Skirmish stays on the menu and opens a URL instead.
		Assert.NotNull(Application.lastOpenedURL);

		Press("Easy");
		Assert.Equal("Urban", Scene);
	}

	[Fact]
	public void PlayFullVersionShowsOnlyToDemoPlayersPastTheFirstLevels()
	{
		PlayerPrefs.SetInt("level", 7);
		Scenes.demoBuild = true;
		Launch();
		Assert.True(Named("PlayFullVersion").activeSelf);
		Get<PlayFullVersion>("PlayFullVersion").OnPointerUp(tap);
		Assert.NotNull(Application.lastOpenedURL);

		Scenes.demoBuild = false;
		Load("MainMenu");
		// The same level outside the demo build hides PlayFullVersion.
		Assert.False(Named("PlayFullVersion").activeSelf);
	}
}

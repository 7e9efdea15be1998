using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class LevelCompleteTests : GameTest
{
	static int Credits { get { return ObscuredPrefs.GetInt(CreditsManager.creditsPrefsKey); } }
	static string Text(string name) { return Get<Text>(name).text; }

	static void Run(float seconds) { Program.Run(seconds.ToString(System.Globalization.CultureInfo.InvariantCulture)); }

	[Fact]
	public void TheTimedChainShowsTheXPRankUpItsMoneyThePerkThenContinues()
	{
		Load(0);
		// 300 XP earned since the last visit, across the first rank's 2500.
		PlayerPrefs.SetInt("PastXP", 2400);
		PlayerPrefs.SetInt("XP", 2700);
		PlayerPrefs.SetInt("level", 8);
		int credits = Credits;
		Load("LevelComplete");
		Assert.Equal("MISSION COMPLETE", Text("MissionCompleteText"));
		Assert.Equal("RANK 1", Text("RankText"));
		Assert.Equal(2700, PlayerPrefs.GetInt("PastXP"));
		Assert.False(Named("ContinueButton").activeSelf);

		// The title scales down, moves up, the rank fades in, then the XP is added: the bar crosses into rank 2, whose
		// money is paid, then the perk it unlocks is shown.
		Run(4.5f);
		Assert.Equal("+ 300 XP", Text("AddedXP"));
		Assert.Equal("RANK 2", Text("RankText"));
		Assert.Equal("+ $320", Text("AddedMoney"));
		Assert.Equal(credits + 320, Credits);
		Assert.False(Named("PerkUnlocked").activeSelf);
		Run(2f);
		Assert.True(Named("PerkUnlocked").activeSelf);
		Assert.Same(PerkManager.singleton.perkSpritesDictionary[PerkManager.Perk.AimFaster], Get<Image>("PerkImage").sprite);
		Run(3f);
		Assert.False(Named("PerkUnlocked").activeSelf);
		Assert.True(Named("ContinueButton").activeSelf);

		Program.Run("tap:ContinueButton");
		Frames(1);
		Assert.Equal("Prison", Scene);
	}

	static void Continue()
	{
		Load("LevelComplete");
		Named("ContinueButton").SetActive(true); // as the chain's end shows it
		Frames(1);
		Program.Run("tap:ContinueButton");
		Frames(1);
	}

	[Fact]
	public void ContinueGoesBackToTheMenuOrLobbyItCameFromOrStartsTheCampaign()
	{
		Load(0); // the intro fills the loadouts a level's player reads
		PlayerPrefs.SetInt("LoadMainMenu", 1);
		Continue();
		Assert.Equal("MainMenu", Scene);
		Assert.Equal(0, PlayerPrefs.GetInt("LoadMainMenu"));

		PlayerPrefs.SetInt("LoadMultiplayer", 1);
		ObscuredPrefs.SetString("username", "Vic"); // a logged-in player: the lobby sends anyone else to the login
		Continue();
		Assert.Equal("MultiplayerScene", Scene);
		Load("MainMenu"); // back from the lobby: its network manager goes

		// No level saved yet: the campaign's first.
		PlayerPrefs.SetInt("level", 0);
		Continue();
		Assert.Equal("Urban", Scene);
		Assert.Equal(7, PlayerPrefs.GetInt("level"));
	}

	[Fact]
	public void AfterPrisonTheCampaignGoesOnToTheNextMapWithItsEnemiesAndTheMenuNamesIt()
	{
		Load(0);
		PlayerPrefs.SetInt("level", 9); // what finishing Prison saves
		Load("MainMenu");
		Assert.Equal("NEXT MAP: Office", Get<Text>("NextMap").text);
		Continue();
		Assert.Equal("Office", Scene);
		Frames(60);
		Assert.Equal(3, GameManager.numEnemiesInLevel);
		Assert.NotEmpty(Object.FindObjectsOfType<EnemyScript>());
	}

	[Fact]
	public void TheDemoEndsAtItsLevelLimitWithReplay()
	{
		Load(0);
		PlayerPrefs.SetInt("level", 8);
		Load("LevelComplete");
		Assert.Equal("MISSION COMPLETE", Text("MissionCompleteText"));
		Assert.False(Named("ReplayButton").activeSelf);

		PlayerPrefs.SetInt("demo", 1);
		PlayerPrefs.SetInt("level", 9);
		Load("LevelComplete");
		Assert.Equal("PLAY THE FULL VERSION AT GAMESTUDIO.EXAMPLE", Text("MissionCompleteText"));
		Named("ContinueButton").SetActive(true);
		Frames(1);
		Assert.False(Named("ContinueButton").activeSelf);
		Program.Run("tap:ReplayButton");
		Frames(1);
		Assert.Equal("Urban", Scene);
		Assert.Equal(7, PlayerPrefs.GetInt("level"));
	}
}

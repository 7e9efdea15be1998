using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static MatchTests;

/// <summary>The match's modes: scoring to the kill goal, Conquest's flags, Elimination's rounds, Gun Game's ladder.</summary>
public class MatchModeTests : GameTest
{
	static string US { get { return Get<Text>("USPoints").text; } }
	static string RU { get { return Get<Text>("RUPoints").text; } }

	/// <summary>Another player on the other team, deployed and past the spawn protection.</summary>
	static PlayerScript Opponent(string name)
	{
		PlayerScript other = Join(name);
		AsksForTeam(other);
		Deploys(other);
		return other;
	}

	[Fact]
	public void TeamDeathmatchScoresEachTeamsKillsToTheGoalAndFreeForAllEndsOnAPlayersKills()
	{
		PlayerPrefs.SetInt("killstowin", 2);
		CreateMatch("Kim", TeamDeathmatch);
		Program.Run("tap:DeployButton");
		PlayerScript bob = Opponent("Bob");
		Program.Run("1.5");
		Assert.Equal(("0", "0"), (US, RU));

		Kills(Me, bob);
		Assert.Equal(1, Me.multiplayerNumberOfKills);
		Assert.Equal(("1", "0"), (US, RU));
		Assert.Contains(PhotonNetwork.SentRPCs, r => r.method == "SetPointsForTeam" && (int)r.args[0] == 0 && (int)r.args[1] == 1);
		Kills(bob, Me);
		Streams(bob, kills: 1);
		Assert.Equal(("1", "1"), (US, RU));

		// A kill by a player the master has given no team yet scores for nobody.
		PlayerScript carl = Join("Carl");
		Streams(carl, kills: 1);
		Assert.Equal(("1", "1"), (US, RU));

		Program.Run("4");
		Program.Run("tap:DeployButton");
		Deploys(bob);
		Program.Run("1.5");
		Assert.False(GameManager.Instance.matchOver);
		Kills(Me, bob);
		Assert.Equal("2", US);
		Assert.True(GameManager.Instance.matchOver);
		Assert.Equal("YOU WIN", GameManager.Instance.winLoseText.text);

		// Free for all: no team scores; the first player to the goal ends the match.
		Headless.Engine.Reset();
		PlayerPrefs.SetInt("killstowin", 1);
		CreateMatch("Kim", FreeForAll);
		Assert.True(Points.singleton == null);
		Assert.Equal(10, Me.teamNumber);
		PlayerScript dee = Join("Dee");
		Deploys(dee);
		Program.Run("tap:DeployButton");
		Program.Run("1.5");
		Kills(dee, Me);
		Assert.False(GameManager.Instance.matchOver);
		Streams(dee, kills: 1);
		Program.Run("0.1");
		Assert.True(GameManager.Instance.matchOver);
		Assert.Equal("YOU LOSE", GameManager.Instance.winLoseText.text);
	}

	[Fact]
	public void InConquestStandingAtAFlagCapturesItForTheTeamWhichScoresAndMaySpawnThere()
	{
		CreateMatch("Lou", Conquest, 3);
		Program.Run("tap:HQZero");
		Program.Run("tap:ConquestDeployButton");
		Program.Run("1");
		Flag a = MatchManager.singleton.flags[0];
		int xp = PlayerPrefs.GetInt("XP");
		Me.transform.position = a.transform.position + new Vector3(2f, 1.6f, 0f);
		Program.Run("3");
		Assert.InRange(a.takenValue, -0.5f, -0.2f);
		Assert.True(Get<Image>("FlagPercent").enabled);
		Assert.Equal(GameManager.blueColor, Get<Image>("FlagPercent").color);
		Assert.Contains(PhotonNetwork.SentRPCs, r => r.method == "SetFlagTakenValue" && (int)r.args[0] == 0);
		Program.Run("6");
		Assert.Equal(-1, a.ownerTeam);
		Assert.Equal(-1f, a.takenValue);
		Assert.Equal(xp + 300, PlayerPrefs.GetInt("XP"));
		Assert.False(Get<Image>("FlagPercent").enabled);
		Program.Run("5");
		Assert.Equal("1", US);

		// Killed, the player picks the captured flag on the map and spawns at it.
		PlayerScript bob = Join("Bob");
		AsksForTeam(bob);
		Deploys(bob, 100);
		Program.Run("2.5");
		Kills(bob, Me);
		Program.Run("8");
		Assert.True(RespawnScreen.singleton.isVisible);
		Assert.Equal(GameManager.blueColor, TopCamera.singleton.flagButtons[0].image.color);
		Assert.False(TopCamera.singleton.flagButtons[0].circle.enabled);
		Program.Run("tap:FlagA");
		Assert.Equal(0, (int)RespawnScreen.singleton.flagIDToSpawnOn);
		Program.Run("tap:ConquestDeployButton");
		Program.Run("0.5");
		Assert.True(Me.health > 0f);
		Assert.InRange((Me.transform.position - a.transform.position).magnitude, 2f, 8f);
	}

	[Fact]
	public void ASecondConquestMatchInOneRunHasItsOwnFlagsOnItsRespawnMap()
	{
		CreateMatch("Lou", Conquest, 3);
		Program.Run("tap:HQZero");
		Program.Run("tap:ConquestDeployButton");
		Program.Run("1");
		Program.Run("tap:PauseButton");
		Program.Run("tap:MainMenuButton");
		Program.Run("0.5");
		Program.Run("tap:CreateMatchButton");
		Program.Run("set:Map=3");
		Program.Run("set:Mode=" + Conquest);
		Program.Run("tap:CreateButton");
		Program.Run("1.5");
		Assert.Equal(new[] { 0, 1, 2 }, MatchManager.singleton.flags.Keys.OrderBy(k => k));
		Assert.Equal(new[] { "A", "B", "C" }, TopCamera.singleton.flagButtons.OrderBy(b => b.Key).Select(b => b.Value.text.text));
	}

	[Fact]
	public void EliminationPlaysRoundsTheDeadSpectateATeammateAndTheLastTeamStandingWins()
	{
		CreateMatch("Max", Elimination);
		Assert.False(MatchManager.singleton.roundStarted);
		Assert.Equal(0f, Me.health);

		// Waiting for a round, the player may pick a loadout; deploy does nothing yet.
		Assert.True(RespawnScreen.singleton.isVisible);
		Program.Run("tap:LoadoutBravo");
		Program.Run("tap:DeployButton");
		Program.Run("0.5");
		Assert.Equal(0f, Me.health);
		Assert.Equal(1, Me.activeLoadout);

		// The master gives the newcomers teams, then starts the round once both teams have players.
		PlayerScript bob = Join("Bob");
		PlayerScript carl = Join("Carl");
		Program.Run("4");
		Assert.Equal((1, 0), (bob.teamNumber, carl.teamNumber));
		Assert.False(MatchManager.singleton.roundStarted);
		Program.Run("5.5");
		Assert.True(MatchManager.singleton.roundStarted);
		Assert.True((bool)PhotonNetwork.room.customProperties["roundStarted"]);
		Assert.Contains(PhotonNetwork.SentRPCs, r => r.method == "StartRound");
		Deploys(bob);
		Deploys(carl);
		Program.Run("1.5");
		Assert.True(Me.health > 0f);
		Assert.False(RespawnScreen.singleton.isVisible);

		// Killed, the screen fades to black, then the player spectates the living teammate; the round goes on.
		Kills(bob, Me);
		Program.Run("0.75");
		Assert.True(Get<Image>("BlackFade").enabled);
		Assert.InRange(Get<Image>("BlackFade").color.a, 0.4f, 0.6f);
		Program.Run("1.75");
		Assert.False(Get<Image>("BlackFade").enabled);
		Assert.True(GlobalVehicleCamera.Instance.inUse);
		Assert.Same(carl.transform, GlobalVehicleCamera.Instance.target);
		Assert.True(BottomText.singleton.gameObject.activeSelf);
		Assert.Equal("SPECTATING Carl", BottomText.singleton.GetComponentInChildren<Text>(true).text);
		Assert.True(MatchManager.singleton.roundStarted);

		// Carl takes Bob down: team one is out, team zero wins the round; the next starts after a pause.
		Kills(carl, bob);
		Program.Run("0.2");
		Assert.False(MatchManager.singleton.roundStarted);
		Assert.Equal("ROUND WON", GameManager.Instance.winLoseText.text);
		Assert.Equal(("1", "0"), (Get<Text>("USPoints").text, Get<Text>("RUPoints").text));
		Program.Run("5.5");
		Assert.True(MatchManager.singleton.roundStarted);
		Assert.Equal("", GameManager.Instance.winLoseText.text);
	}

	[Fact]
	public void GunGameClimbsTheWeaponLadderWithKillsAndEndsWhenAPlayerFinishesIt()
	{
		CreateMatch("Ned", GunGame);
		Assert.True(Named("GunGame").activeInHierarchy);
		Assert.Equal("G18", Get<Text>("GunGameGunName").text);
		Assert.Equal(PlayerScript.WeaponType.G18, Me.currentWeaponType());
		Program.Run("tap:GunGameDeployButton");
		PlayerScript bob = Join("Bob");
		AsksForTeam(bob);
		Deploys(bob);
		Program.Run("1.5");
		Kills(Me, bob);
		Program.Run("0.1");
		Assert.Equal(PlayerScript.WeaponType.G18, Me.currentWeaponType());
		Deploys(bob);
		Program.Run("1.5");
		Kills(Me, bob);
		Program.Run("1");
		Assert.Equal(2, Me.gunGameScore);
		Assert.Equal(PlayerScript.WeaponType.AK12, Me.currentWeaponType());
		Assert.Equal("2", Get<Text>("USPoints").text);

		// Bob finishes the ladder (a kill with its last weapon): the match is his.
		Streams(bob, kills: 16, gunGameScore: 32);
		Program.Run("0.1");
		Assert.True(GameManager.Instance.matchOver);
		Assert.Equal("YOU LOSE", GameManager.Instance.winLoseText.text);
	}
}

/*
 * Skirmish matches are set up through the main menu's sliders and map list, then played. The
 * Skirmish helper taps the menu's Skirmish button, sets each slider and the map, and taps Play;
 * the tests then fight with SingleplayerTest's FightUntil and read the score line, Enemies and
 * Credits. Together they check that the menu writes the match settings, that the map fills both
 * teams at cover points, that kills respawn enemies and count towards the goal, and that allies
 * follow the player and are replaced when killed.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class SkirmishTests : SingleplayerTest
{
	// The main menu's Skirmish button, the menu's sliders and map list, then Play.
	static void Skirmish(int allies, int enemies, int kills, int map = 1)
	{
		// Play also stores level 7; skirmish leaves that level unused, since Map picks the scene
		// (1 gives Urban, 2 gives Prison).
		Play("Skirmish");
		Program.Run("set:Allies=" + allies);
		Program.Run("set:Enemies=" + enemies);
		Program.Run("set:KillsToWin=" + kills);
		Program.Run("set:Map=" + map);
		Program.Run("tap:PlayButton");
		Frames(1);
	}

	static bool AtACoverPoint(Transform soldier)
	{
		// A soldier counts as placed when it stands within 0.5 m of any cover point; one that has
		// already moved off fails.
		return GameManager.coverPoints.Any(c => (c.transform.position - soldier.position).magnitude < 0.5f);
	}

	[Fact]
	public void TheMenuSetsTheMatchAndTheMapFillsBothTeamsAtCoverPoints()
	{
		Play("Skirmish");
		Assert.Equal("Skirmish", Scene);
		Assert.Equal("50 KILLS", Text("KillsText"));
		Assert.Equal("6 ENEMIES", Text("EnemiesText"));
		Assert.Equal("3 ALLIES", Text("AlliesText"));
		Program.Run("set:Allies=1");
		Assert.Equal("1 ALLY", Text("AlliesText"));
		Program.Run("set:Allies=2");
		Program.Run("set:Enemies=3");
		Program.Run("set:KillsToWin=7");
		Program.Run("set:Map=2");
		// The kills slider writes its goal to PlayerPrefs as soon as it is set, before Play is
		// tapped.
		Assert.Equal(7, PlayerPrefs.GetInt("killstowin"));
		Program.Run("tap:PlayButton");
		Frames(2);

		Assert.Equal("Prison", Scene);
		Assert.True(GameManager.isSkirmish);
		Assert.Empty(Object.FindObjectsOfType<EnemyToBeSpawned>());
		Assert.Equal(2, GameManager.allies.Count);
		Assert.All(GameManager.allies, a => Assert.True(AtACoverPoint(a.transform)));
		Assert.Equal(3, Enemies.Length);
		Assert.All(Enemies, e => Assert.True(AtACoverPoint(e.transform)));
		Assert.Equal("7 KILLS TO WIN", Text("KillsToWin"));
		Assert.Equal("YOUR TEAM: 0 ENEMY TEAM: 0", Text("TeamScores"));
		// Half the difficulty's health in skirmish.
		Assert.Equal(550f, Player.health);

		// A goal never set counts as 50.
		PlayerPrefs.SetInt("killstowin", 0);
		// With the stored goal zeroed, reloading the map straight away shows the default of 50.
		Load("Prison");
		Frames(2);
		Assert.Equal("50 KILLS TO WIN", Text("KillsToWin"));
	}

	[Fact]
	public void KilledEnemiesRespawnUntilTheGoalWinsAndLevelCompleteLeadsBackToTheMenu()
	{
		// No allies, one enemy and a goal of two kills, so the second kill ends the match on
		// Urban.
		Skirmish(0, 1, 2);
		Assert.Equal("Urban", Scene);
		Run(0.5f);
		FightUntil(() => GameManager.numEnemiesKilled == 1);
		Assert.Equal("YOUR TEAM: 1 ENEMY TEAM: 0", Text("TeamScores"));
		// Skirmish kills pay nothing.
		Assert.Equal(2000, Credits);
		Assert.Empty(Enemies);
		// Five seconds is long enough for the killed enemy's replacement to spawn.
		Run(5f);
		Assert.Single(Enemies);

		FightUntil(() => GameManager.numEnemiesKilled == 2);
		Assert.Equal("YOU WIN!\nReturning to main menu...", Text("WinLose"));
		Run(5.5f);
		Assert.Equal("LevelComplete", Scene);
		Run(8f);
		Program.Run("tap:ContinueButton");
		Frames(1);
		Assert.Equal("MainMenu", Scene);
	}

	[Fact]
	public void ThePlayerRespawnsWithHalfHealthAndTheEnemiesGoalLoses()
	{
		Skirmish(0, 1, 2);
		Run(2f);
		EnemyScript enemy = Enemies[0];
		// The enemy's hits, as its bullets deal them.
		Player.damagePlayer(1000f, enemy.transform, Player.transform.position);
		Assert.Equal(0f, Player.health);
		// 2.5 s covers the delay before the player respawns on the same map.
		Run(2.5f);
		Assert.Equal("Urban", Scene);
		Assert.Equal(550f, Player.health);
		Assert.Equal("YOUR TEAM: 0 ENEMY TEAM: 1", Text("TeamScores"));
		// A freshly spawned player ignores hits for a moment, so the second killing hit waits two
		// seconds.
		Run(2f);
		Player.damagePlayer(1000f, enemy.transform, Player.transform.position);
		Run(2.5f);
		Assert.Equal("YOU LOSE.\nReturning to main menu...", Text("WinLose"));
	}

	[Fact]
	public void AlliesFollowThePlayerAttackItsTargetAndAreReplacedWhenKilled()
	{
		Skirmish(2, 1, 50);
		Run(0.5f);
		Assert.Equal(2, GameManager.allies.Count);

		// With the enemy down, the allies keep with the player as it moves up the street.
		FightUntil(() => GameManager.numEnemiesKilled == 1);
		// Distance is measured to the player's position dropped to y = 0.
		float Away(AllyScript ally) { Vector3 p = Player.transform.position; return (ally.transform.position - new Vector3(p.x, 0f, p.z)).magnitude; }
		float[] before = GameManager.allies.Select(Away).ToArray();
		Program.Run("axis:Vertical=1");
		Run(3f);
		// An ally passes when it ends within 6 m of the player, or when it has closed more than 8
		// m of its earlier distance.
		for (int i = 0; i < 2; i++) Assert.True(Away(GameManager.allies[i]) < 6f || Away(GameManager.allies[i]) < before[i] - 8f);

		// The enemy sent in its place: the allies go after it as the player's target, and kill it.
		Run(2f);
		EnemyScript enemy = Assert.Single(Enemies);
		foreach (AllyScript ally in GameManager.allies) ally.goToEnemy(enemy);
		for (int i = 0; i < 30 && enemy.canHurt(); i++) Run(1f);
		Assert.False(enemy.canHurt());
		Assert.Equal(2, GameManager.numEnemiesKilled);
		Assert.Equal(2000, Credits);

		// A dead ally is replaced at once in skirmish; a dead enemy is no target.
		AllyScript first = GameManager.allies[0];
		first.goToEnemy(enemy);
		// The killing hit returns true; a further hit on the dead ally returns false.
		Assert.True(first.damagePerson(1000f, first.transform.position + Vector3.up, Vector3.forward, 0f, true));
		Assert.False(first.damagePerson(10f, first.transform.position + Vector3.up, Vector3.forward, 0f, true));
		Assert.Equal(2, GameManager.allies.Count);
		Assert.DoesNotContain(first, GameManager.allies);
		// The score now shows the player team's two kills and the enemy team's one, from the dead
		// ally.
		Assert.StartsWith("YOUR TEAM: 2 ENEMY TEAM: 1", Text("TeamScores"));
	}
}

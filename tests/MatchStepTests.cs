/*
 * Drives a match with space-separated command steps: one test holds a movement axis and checks the
 * player walks over a metre, then stays put; the other logs in from the first scene, creates a
 * match, lets Bob join, drags the aim onto him and fires until the kill log names both players.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The start's steps in a match, as the command line gives them.</summary>
public class MatchStepTests : CombatTest
{
	/// <summary>
	/// Splits on single spaces, so no step may contain a space; steps run in order.
	/// </summary>
	static void Steps(string steps) { foreach (string step in steps.Split(' ')) Program.Run(step); }

	[Fact]
	public void TheStartsHeldAxisWalksAMatchsPlayerAndLettingGoStopsIt()
	{
		Match();
		Vector3 start = Me.transform.position;
		Program.Run("axis:Vertical=1");
		Program.Run("1");
		Vector3 walked = Me.transform.position;
		Assert.True(Vector3.Distance(start, walked) > 1f);
		// After this pause, the next full second must move the player under 0.1.
		Program.Run("0.5");
		walked = Me.transform.position;
		Program.Run("1");
		Assert.True(Vector3.Distance(walked, Me.transform.position) < 0.1f, "still moving: " + Vector3.Distance(walked, Me.transform.position));
	}

	[Fact]
	public void ADraggedFingerTurnsThePlayerOntoAJoinedEnemyStandingAtItsSpawnWhoIsShotToAKill()
	{
		Headless.Engine.LoadScene(0);
		Steps("2 tap:MultiplayerButton 1 set:Username=Dana set:Password=pw tap:LoginButton 2 tap:CreateMatchButton set:Mode=2 tap:CreateButton 2 tap:DeployButton 2 join:Bob 10");
		PlayerScript bob = GameManager.players.Values.Single(p => !p.isMine);
		// Bob's spawn is the last SetSpawnPoint RPC sent for his owner; his body should stand 1.55
		// above it.
		Vector3 spawn = (Vector3)PhotonNetwork.SentRPCs.Last(r => r.method == "SetSpawnPoint" && r.player == bob.photonView.owner).args[0];
		Assert.Equal(spawn + new Vector3(0f, 1.55f, 0f), bob.transform.position);
		// The angle in degrees between the camera's forward and a point 0.3 below Bob's position.
		float Off() { return Vector3.Angle(Eyes.forward, bob.transform.position + Vector3.down * 0.3f - Eyes.position); }
		Assert.True(Off() > 4f);
		Steps("drag:1500,500=8,-1 1");
		Assert.True(Off() < 0.5f, "off by " + Off());
		Steps("tap:ADSButton 0.5 hold:ShootButton 2");
		Assert.Equal(new[] { "Killer: [HOST] Dana", "Killed: Bob" }, Shown("KillLog"));
	}
}

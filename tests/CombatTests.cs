using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class CombatTests : CombatTest
{
	[Fact]
	public void ShootingAnotherPlayerHurtsKillsAndPaysAsTheMasterDecides()
	{
		Match();
		PlayerScript enemy = Join("Enemy"), ally = Join("Ally", 3f, 3f);
		Assert.Equal((0, 1, 0), (Me.teamNumber, enemy.teamNumber, ally.teamNumber));

		// A body shot on an overpowered enemy: the shooter adds a fifth, the master (this client) takes off two fifths,
		// and tells the victim its new health; it lives
		enemy.photonView.owner.SetCustomProperties(new Hashtable { { "teamNumber", (byte)1 }, { "overpowered", true } });
		int sent = PhotonNetwork.SentRPCs.Count;
		Fire(0.04f);
		Assert.Contains("localHurt(1, 17.640001, ", string.Join(" ", Sent(sent)));
		Assert.Equal(82.36f, (float)enemy.mpHealth, 3);
		Assert.DoesNotContain(Sent(sent), r => r.StartsWith("RpcDie"));

		// A teammate's hit does nothing; the enemy's kills this player: the death goes to all, the killer's stats show
		From(ally, Me, "PlayerHitPlayer", ally.photonView.owner.ID, 50f, Vector3.zero, (byte)PlayerScript.WeaponType.M4A1);
		Frames(2);
		Assert.Equal(100f, (float)Me.health);
		sent = PhotonNetwork.SentRPCs.Count;
		From(enemy, Me, "PlayerHitPlayer", enemy.photonView.owner.ID, 150f, Vector3.zero, (byte)PlayerScript.WeaponType.AK12);
		Frames(30);
		Assert.Contains("RpcDie(1, 2, 83, 1)", Sent(sent));
		Assert.Equal(new[] { "Username: Enemy", "TopUsername: Enemy", "Health: 83", "Gun: AK-12", "Rank: 3" }, Shown("KillerStats"));
		Assert.Equal(new[] { "Killer: Enemy", "Killed: [HOST] Frank" }, Shown("KillLog"));
		Assert.Equal(1, (int)Me.multiplayerNumberOfDeaths);

		// Back in, the spawn protection holds off a hit; then, the teammate having hurt the enemy, a headshot kills it
		Frames(240);
		Program.Run("tap:DeployButton");
		Frames(20);
		From(enemy, Me, "PlayerHitPlayer", enemy.photonView.owner.ID, 50f, Vector3.zero, (byte)PlayerScript.WeaponType.AK12);
		Frames(100);
		Assert.Equal(100f, (float)Me.health);
		From(ally, enemy, "PlayerHitPlayer", ally.photonView.owner.ID, 30f, Vector3.zero, (byte)PlayerScript.WeaponType.M4A1);
		enemy.transform.position = Ahead(5f, -0.17f);
		sent = PhotonNetwork.SentRPCs.Count;
		int credits = Credits;
		Fire(0.34f);
		Assert.Contains("localHurt(1, 37.573204, ", string.Join(" ", Sent(sent)));
		Assert.Contains("RpcDie(2, 1, 100, 14)", Sent(sent));
		Assert.Contains("GotKillAssist(18, 2)", Sent(sent));
		Assert.Equal(new[] { "Text: PAYBACK", "Points: 50", "Text: HEADSHOT BONUS", "Points: 15", "Text: ENEMY KILLED", "Points: 100" }, Shown("Popups"));
		Assert.Equal(new[] { "Killer: Enemy", "Killed: [HOST] Frank", "Killer: [HOST] Frank", "Killed: Enemy" }, Shown("KillLog"));
		Assert.Equal((165, 115, 1, "1"), (Credits - credits, PlayerPrefs.GetInt("XP"), (int)Me.multiplayerNumberOfKills, Get<Text>("USPoints").text));
	}
}

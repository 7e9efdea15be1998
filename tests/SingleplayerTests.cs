using System;
using System.Globalization;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>A campaign level or skirmish map, reached from the main menu and played as a player would.</summary>
public abstract class SingleplayerTest : GameTest
{
	/// <summary>The intro, the main menu, then a tap on one of its singleplayer buttons.</summary>
	protected static void Play(string button, int level = 7)
	{
		Load(0);
		Frames(2);
		PlayerPrefs.SetInt("level", level);
		Program.Run("tap:" + button);
		Frames(1);
	}

	protected static void Run(float seconds) { Program.Run(seconds.ToString(CultureInfo.InvariantCulture)); }

	protected static PlayerScript Player { get { return GameManager.playerScript; } }
	protected static EnemyScript[] Enemies { get { return Object.FindObjectsOfType<EnemyScript>().Where(e => e.canHurt()).OrderBy(e => e.transform.position.z).ToArray(); } }
	protected static int Credits { get { return ObscuredPrefs.GetInt(CreditsManager.creditsPrefsKey); } }
	protected static string Text(string name) { return Get<Text>(name).text; }

	/// <summary>Aims down the sights (the aim snaps onto the enemy in view) and holds the fire button, until done.</summary>
	protected static void FightUntil(Func<bool> done, int seconds = 15)
	{
		for (int i = 0; i < seconds && !done(); i++)
		{
			if (!GameManager.adsButtonActive) Program.Run("tap:ADSButton");
			Program.Run("hold:ShootButton");
			Run(1f);
		}
		Assert.True(done());
	}
}

public class SingleplayerTests : SingleplayerTest
{
	[Fact]
	public void ACampaignMissionIsFoughtWithTheFireButtonUpToLevelComplete()
	{
		Play("Easy");
		Assert.Equal("Urban", Scene);
		Assert.Equal(1100f, Player.health);
		Assert.False(GameManager.Instance.hardcoreMode);
		Assert.Equal(105, GameManager.bullets.Length);
		Assert.Equal(3, GameManager.numEnemiesInLevel);
		Run(1f);
		Assert.Equal(2, Enemies.Length);

		// Aiming down the sights snaps the aim onto the enemy in view.
		Program.Run("tap:ADSButton");
		Run(0.5f);
		Transform eye = Player.cameraTransform;
		Assert.Contains(Enemies, e => Vector3.Angle(eye.forward, e.transform.position + Vector3.up - eye.position) < 3f);

		FightUntil(() => GameManager.numEnemiesKilled > 0);
		int kills = GameManager.numEnemiesKilled;
		Assert.True(Credits >= 2000 + 20 * kills);
		Assert.True(PlayerPrefs.GetInt("XP") >= 20 * kills);
		Assert.Equal((3 - kills).ToString(), GameManager.Instance.enemiesRemainingText.text);
		Assert.Contains(Object.FindObjectsOfType<PopupMenuItem>(), p => p.gameObject.activeInHierarchy);

		// Past the checkpoint up the street one more comes out; the last kill ends the mission.
		FightUntil(() => GameManager.numEnemiesKilled == 2);
		Program.Run("axis:Vertical=1");
		Run(3f);
		Assert.Single(Enemies);
		FightUntil(() => Scene == "LevelComplete");
		Assert.Equal(8, PlayerPrefs.GetInt("level"));
		Assert.True(PlayerPrefs.HasKey("ammo"));
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void TheGunsCameraBoneTurnsTheCameraByItsSmallTurnAcrossZero()
	{
		Play("Easy");
		GunCustomizeScript gun = Player.GetComponentsInChildren<GunCustomizeScript>().First(g => g.gameObject.activeInHierarchy);
		gun.cameraBone = new GameObject("CameraBone").transform;
		gun.cameraBone.SetParent(gun.transform, false);
		gun.originalCameraBoneEulerAngles = gun.cameraBone.localEulerAngles;
		gun.cameraBone.localEulerAngles = new Vector3(-1f, 0f, 0f);
		Assert.Equal(1f, Mathf.Abs(gun.GetCameraDelta().x), 3);
	}

	[Fact]
	public void HardIsHardcoreAndDyingReloadsTheLevel()
	{
		Play("Hard");
		Assert.Equal(400f, Player.health);
		Assert.True(GameManager.Instance.hardcoreMode);
		Run(1f);
		EnemyScript enemy = Enemies[0];
		// An enemy's hit, as its bullet deals it: ignored in the first moments after spawning.
		Player.damagePlayer(300f, enemy.transform, Player.transform.position);
		Assert.Equal(400f, Player.health);
		Run(1f);
		Player.damagePlayer(300f, enemy.transform, Player.transform.position);
		Assert.InRange(Player.health, 1f, 100f);
		Player.damagePlayer(300f, enemy.transform, Player.transform.position);
		Assert.Equal(0f, Player.health);
		GameManager before = GameManager.Instance;
		Run(2.5f);
		Assert.Equal("Urban", Scene);
		Assert.NotSame(before, GameManager.Instance);
		Assert.Equal(400f, Player.health);
	}

	// A player's (or that owner's) bullet from GameManager's pool (the first free one, or that one), fired at a point as
	// the fire button's shot is.
	static int Shoot(Vector3 at, RaycastBulletScript.BulletOwnerType owner = RaycastBulletScript.BulletOwnerType.Player, int index = -1)
	{
		if (index == -1) index = GameManager.Instance.GetAvailableBullet();
		GameManager.bullets[index].inUse = true;
		RaycastBulletScript bullet = GameManager.bullets[index].bulletScript;
		bullet.owner = Player.gameObject;
		bullet.gameObject.SetActive(true);
		bullet.Fire(Player.cameraTransform.position, (at - Player.cameraTransform.position).normalized, (byte)owner, (byte)PlayerScript.WeaponType.M4A1);
		Run(0.1f);
		return index;
	}

	[Fact]
	public void APooledBulletThatPassedThroughAnEnemyHurtsHimWhenFiredAgain()
	{
		Play("Easy", 8);
		Run(0.7f);
		EnemyScript guard = Enemies[0];
		HumanReferences body = guard.GetComponentInChildren<HumanReferences>();
		// An ally's bullet carries on through him; back in the pool, the same bullet fired by an ally again hurts him again.
		int index = Shoot(body.tMiddleSpine.position, RaycastBulletScript.BulletOwnerType.Ally);
		float health = guard.health;
		Assert.True(health < 100f);
		for (int i = 0; i < 50 && GameManager.bullets[index].inUse; i++) Run(0.1f);
		Shoot(body.tMiddleSpine.position, RaycastBulletScript.BulletOwnerType.Ally, index);
		Assert.True(guard.health < health);
	}

	[Fact]
	public void ADismemberedRagdollPutBackByDieComesOutOfThePoolWhole()
	{
		Play("Easy");
		Run(1f);
		GameObjectPoolManager.PoolObjectType type = GameObjectPoolManager.PoolObjectType.RussianInfantryRagdoll;
		GameObject ragdoll = GameObjectPoolManager.current.CreateLimitedObject(type, PrefabManager.Instance.enemyRagdoll, Vector3.zero, Quaternion.identity);
		HumanReferences body = ragdoll.GetComponent<HumanReferences>();
		ragdoll.GetComponent<EnemyRagdollScript>().DismemberPart(body.tLeftKnee, type, body);
		Assert.False(body.tLeftKnee.gameObject.activeSelf);
		ragdoll.GetComponent<EnemyRagdollScript>().die();
		GameObject again = null;
		for (int i = 0; i < 4; i++) again = GameObjectPoolManager.current.CreateLimitedObject(type, PrefabManager.Instance.enemyRagdoll, Vector3.zero, Quaternion.identity);
		Assert.Same(ragdoll, again);
		Assert.True(body.tLeftKnee.gameObject.activeSelf);
		Assert.Equal(Vector3.one, body.tLeftKnee.localScale);
		Assert.DoesNotContain(ragdoll.GetComponentsInChildren<DismemberedBloodEffects>(), blood => blood.gameObject.activeSelf);
	}

	[Fact]
	public void EnemiesTakeDamageByBodyPartAndHeadshotsPayABonus()
	{
		Play("Easy", 8);
		Assert.Equal("Prison", Scene);
		Run(0.7f);
		// The guards just ahead, their backs turned.
		EnemyScript guard = Enemies[0], warden = Enemies[1];
		HumanReferences body = guard.GetComponentInChildren<HumanReferences>();
		Shoot(body.tMiddleSpine.position);
		Assert.Equal(100f - 24.5f, guard.health);
		// A bullet carries on through an enemy into the one behind him.
		Assert.True(warden.health < 100f);
		Shoot(body.tLeftKnee.position);
		Assert.Equal(100f - 24.5f - 12.25f, guard.health);
		int credits = Credits;
		Vector3 fell = guard.transform.position;
		Shoot(body.tHead.position);
		Assert.False(guard.canHurt());
		Assert.True(guard.headshotted);
		Assert.True(Credits >= credits + 20 + 5);
		Assert.True(PlayerPrefs.GetInt("XP") >= 25);
		// He fell into a ragdoll in his pose.
		Run(0.1f);
		Assert.Contains(Object.FindObjectsOfType<EnemyRagdollScript>(), r => r.gameObject.activeInHierarchy && (r.transform.position - fell).magnitude < 0.5f);
	}

	[Fact]
	public void PauseStopsTimeAndSwapsTheHudForTheMenu()
	{
		Play("Normal");
		Assert.Equal(800f, Player.health);
		Run(1f);
		Program.Run("tap:PauseButton");
		Assert.True(GameManager.paused);
		Assert.Equal(0f, Time.timeScale);
		Assert.False(Named("Game").activeSelf);
		Assert.True(Named("PauseMenu").activeInHierarchy);
		float time = Time.time;
		Vector3 enemy = Enemies[0].transform.position;
		Run(1f);
		Assert.Equal(time, Time.time);
		Assert.Equal(enemy, Enemies[0].transform.position);

		Program.Run("tap:ResumeButton");
		Assert.False(GameManager.paused);
		Assert.Equal(1f, Time.timeScale);
		Assert.True(Named("Game").activeSelf);
		Assert.True(Named("PauseButton").activeInHierarchy);
		// Resume while playing changes nothing.
		PauseScript.Instance.Resume();
		Assert.False(GameManager.paused);
		Assert.True(Named("PauseButton").activeInHierarchy);
	}

	[Fact]
	public void TheKnifeTakesTheGuardWhosePickedUpRifleIsReloadedAndRefilled()
	{
		Play("Easy", 8);
		Run(0.7f);
		EnemyScript guard = Enemies[0], warden = Enemies[1];
		// The knife button shows with an enemy close in front.
		Assert.True(Get<GraphicColorExtra>("KnifeButton").enabled);
		Program.Run("tap:KnifeButton");
		Run(0.5f);
		Assert.False(guard.canHurt());
		Assert.True(guard.knifed);
		Assert.Equal(2020, Credits);
		// His revolver is the player's own secondary: its rounds are taken, nothing is offered.
		Run(0.3f);
		Assert.DoesNotContain(PickUpWeapon.Instance.gunScripts, g => g.currentWeaponType == PlayerScript.WeaponType.MP412REX);
		Assert.False(Get<GraphicColorExtra>("PickUpWeapon").enabled);
		// The warden behind is past the button's reach, not the knife's.
		Assert.False(Get<GraphicColorExtra>("KnifeButton").enabled);
		// The guards' shots shake the aim: the knife is tried again until it lands.
		for (int i = 0; i < 4 && warden.canHurt(); i++)
		{
			Program.Run("tap:KnifeButton");
			Run(0.5f);
		}
		Assert.False(warden.canHurt());

		// His dropped rifle is offered; taking it drops the player's own primary in its place.
		Assert.True(Get<GraphicColorExtra>("PickUpWeapon").enabled);
		Assert.Equal("AK-12", Get<GraphicColorExtra>("PickUpText").text);
		Program.Run("tap:PickUpWeapon");
		Run(1f);
		Assert.Equal(PlayerScript.WeaponType.AK12, Player.currentWeaponType());
		Assert.Contains(PickUpWeapon.Instance.gunScripts, g => g.currentWeaponType == PlayerScript.WeaponType.M4A1);
		Assert.Equal("30/90", GameManager.Instance.ammoText.text);

		// A short burst, then the reload button fills the magazine from the reserve.
		Program.Run("hold:ShootButton");
		Run(0.3f);
		Assert.NotEqual("30/90", GameManager.Instance.ammoText.text);
		Program.Run("tap:ReloadButton");
		Run(3f);
		Assert.StartsWith("30/", GameManager.Instance.ammoText.text);
		int reserve = int.Parse(GameManager.Instance.ammoText.text.Substring(3));

		// Up the corridor lies a box of the same rounds.
		Program.Run("axis:Vertical=1");
		Run(1.5f);
		Assert.Empty(Object.FindObjectsOfType<AmmoPickup>());
		Assert.Equal("30/" + (reserve + 60), GameManager.Instance.ammoText.text);
	}

	[Fact]
	public void GrenadesAndThrowingKnivesHurtEnemies()
	{
		Play("Easy", 8);
		Run(1.5f);
		Assert.Equal("2", Text("GrenadesLeftText"));
		Program.Run("tap:GrenadeButton");
		Assert.Equal("1", Text("GrenadesLeftText"));
		Run(5f);
		// The frag lands up the corridor among the guards in cover: one is blown apart, the heavy one hurt.
		Assert.True(GameManager.numEnemiesKilled >= 1 || Enemies.Any(e => e.health < 100f));
		Assert.Contains(Object.FindObjectsOfType<EnemyScript>(), e => e.health < 200f && e.ragdollType == GameObjectPoolManager.PoolObjectType.HeavyEnemyRagdoll);

		// With throwing knives in the loadout, the same button throws one into the guard.
		Load(0);
		Frames(2);
		PlayerPrefs.SetInt("level", 8);
		PlayerPrefs.SetString("0Throwable", "THROWING KNIFE");
		Program.Run("tap:Easy");
		Frames(1);
		Run(0.7f);
		EnemyScript guard = Enemies[0];
		Program.Run("tap:GrenadeButton");
		Run(0.5f);
		Assert.False(guard.canHurt());
		Assert.True(guard.knifed);
		Assert.Equal("1", Text("GrenadesLeftText"));
	}
}

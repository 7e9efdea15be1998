using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The tank, the MRAP and the helicopter of Urban's square, reached as a player does: the joystick's axes, the
/// E key, the get-in and fire buttons, a finger on the screen.</summary>
public class VehicleTests : GameTest
{
	static PlayerScript Player { get { return GameManager.playerScript; } }

	/// <summary>Walks sideways with the joystick, in ever shorter pushes, until the player stands within 0.2 m of x.</summary>
	internal static void WalkTo(float x)
	{
		for (int i = 0; i < 100; i++)
		{
			float away = x - Player.transform.position.x;
			if (Mathf.Abs(away) < 0.2f) return;
			Program.Run("axis:Horizontal=" + Mathf.Sign(away));
			Program.Run(Mathf.Abs(away) > 1.5f ? "0.2" : "0.02");
			Program.Run("0.2");
		}
	}

	[Fact]
	public void TheTankIsDrivenFiredAndLeftOrGoesDownWithThePlayer()
	{
		Load(0);
		Frames(2);
		Program.Run("tap:Easy");
		Program.Run("1");
		Assert.Equal("Urban", Scene);
		Assert.Null(Object.FindObjectOfType<DrivableMRAP>()); // a skirmish vehicle: gone in the campaign
		DrivableTank tank = Object.FindObjectOfType<DrivableTank>();
		Assert.Equal(new[] { tank.gameObject }, GameManager.vehicles);
		Assert.False(Get<Image>("GetIntoVehicleImage").enabled); // the prompt stays hidden on a phone

		// Out of reach, E does nothing; walked within 8 m, E gets the player in behind the vehicle camera.
		Program.Run("key:e");
		Program.Run("0.1");
		Assert.False(tank.isPlayerUsing);
		WalkTo(3f);
		Program.Run("key:e");
		Program.Run("0.5");
		Assert.True(tank.isPlayerUsing);
		Assert.True(GlobalVehicleCamera.Instance.inUse);
		Assert.Equal(tank.transform.GetChild(0), GlobalVehicleCamera.Instance.target);
		Assert.False(Player.mCamera.enabled);
		Assert.Equal(tank.transform.position, Player.transform.position);

		// The joystick drives it (6 m/s), the A and D keys turn it (40 degrees a second), the W key alone does not move it.
		Vector3 start = tank.transform.position;
		Program.Run("key:w");
		Program.Run("1");
		Assert.Equal(start, tank.transform.position);
		Program.Run("axis:Vertical=1");
		Program.Run("1");
		Assert.InRange(tank.transform.position.z - start.z, 5.5f, 6.5f);
		Assert.Equal(tank.transform.position, Player.transform.position);
		Program.Run("key:a");
		Program.Run("1");
		Assert.InRange(tank.transform.eulerAngles.y, 315f, 325f);
		Program.Run("key:d");
		Program.Run("1");
		Assert.InRange(Mathf.DeltaAngle(0f, tank.transform.eulerAngles.y), -2f, 2f);

		// Held fire: a shell every 1.5 s; three bring the helicopter down and break the props around it.
		EnemyVehicle helicopter = Object.FindObjectOfType<EnemyVehicle>();
		for (int shot = 1; shot <= 3; shot++)
		{
			Program.Run("hold:ShootButton");
			Program.Run("0.1");
			Program.Run("2");
			Assert.Equal(300f - 100f * shot, helicopter.health);
			Assert.True(Get<ParticleSystem>("Smoke").isPlaying);
		}
		Assert.Equal("Untagged", helicopter.tag);
		Assert.False(helicopter.GetComponent<Rigidbody>().isKinematic);
		Assert.True(Named("SquareBarrel").GetComponent<MetalBarrel>().crushedModel.activeSelf);
		Assert.DoesNotContain(Object.FindObjectsOfType<destruction>(), crate => crate.name == "SquareCrate");
		Assert.True(Named("BrokenCrate(Clone)").activeInHierarchy);
		Assert.False(Get<DeskLamp>("GuardPostLamp").lampLight.enabled);
		Assert.True(Get<FracturedChunk>("Kiosk").impactCount > 0);

		// E again: out on top of it, the player's own camera back.
		Program.Run("key:e");
		Program.Run("0.5");
		Assert.False(tank.isPlayerUsing);
		Assert.False(GlobalVehicleCamera.Instance.inUse);
		Assert.True(Player.mCamera.enabled);
		Assert.True(Player.transform.position.y > tank.transform.position.y);

		// Back in by the HUD's get-in button. A blast takes three a metre inside its radius, and it smokes under 65;
		// blasts beside it wreck it, and the player inside with it.
		Program.Run("tap:GetIntoVehicleButton");
		Program.Run("0.5");
		Assert.True(tank.isPlayerUsing);
		ParticleSystem smoke = tank.transform.GetChild(2).GetComponent<ParticleSystem>();
		GameManager.Instance.createExplosion(tank.transform.position + new Vector3(0f, 0f, 2f), 5.7f, 999, PlayerScript.WeaponType.RPG7);
		Assert.Equal(100f - 3.7f * 3f, tank.health, 2);
		Assert.False(smoke.isPlaying);
		for (int blast = 0; blast < 6; blast++) GameManager.Instance.createExplosion(tank.transform.position, 5.7f, 999, PlayerScript.WeaponType.RPG7);
		Assert.True(smoke.isPlaying);
		Program.Run("0.5");
		Assert.Equal(0f, tank.health);
		Assert.Equal("DestroyedTank", tank.tag);
		Assert.Empty(GameManager.vehicles);
		Assert.False(tank.isPlayerUsing);
		Assert.Equal(0f, Player.health);
		// The player that comes back collides with the tanks again.
		Assert.False(Physics.GetIgnoreLayerCollision(LayerMask.NameToLayer("Tank"), LayerMask.NameToLayer("Player")));
	}

	[Fact]
	public void OnePressGetsIntoOrOutOfOneOfTwoTanksInReach()
	{
		Load(0);
		Frames(2);
		Program.Run("tap:Easy");
		Program.Run("1");
		DrivableTank tank = Object.FindObjectOfType<DrivableTank>();
		WalkTo(3f);
		Object.Instantiate(tank.gameObject, tank.transform.position + new Vector3(-12f, 0f, 0f), tank.transform.rotation);
		Frames(2);
		DrivableTank[] tanks = Object.FindObjectsOfType<DrivableTank>();
		Assert.Equal(2, tanks.Length);
		Assert.All(tanks, t => Assert.InRange(Vector3.Distance(Player.transform.position, t.transform.position), 0f, 8f));

		// E gets the player into one of them; E again gets the player out, into neither.
		Program.Run("key:e");
		Program.Run("0.5");
		Assert.Single(tanks, t => t.isPlayerUsing);
		Program.Run("key:e");
		Program.Run("0.5");
		Assert.DoesNotContain(tanks, t => t.isPlayerUsing);
		Assert.True(Player.mCamera.enabled);
	}

	[Fact]
	public void OnAComputerThePromptShowsWithinReachOfTheTank()
	{
		Application.platform = RuntimePlatform.WindowsPlayer;
		Load(0);
		Frames(2);
		Program.Run("tap:Easy");
		Program.Run("1");
		Assert.Equal("Urban", Scene);
		Assert.False(Get<Image>("GetIntoVehicleImage").enabled);
		WalkTo(3f);
		Program.Run("0.5");
		Assert.True(Get<Image>("GetIntoVehicleImage").enabled);
	}

	[Fact]
	public void ABlastThatHurtsTheTankLeavesItStandingWhereItWas()
	{
		Load(0);
		Frames(2);
		Program.Run("tap:Easy");
		Program.Run("1");
		DrivableTank tank = Object.FindObjectOfType<DrivableTank>();
		Vector3 before = tank.transform.position;
		GameManager.Instance.createExplosion(before + new Vector3(0f, 0f, 3f), 5.7f, 999, PlayerScript.WeaponType.RPG7);
		Program.Run("3");
		Assert.True(tank.health > 0f);
		Assert.InRange((tank.transform.position - before).magnitude, 0f, 0.5f);
	}

	[Fact]
	public void TheMRAPComesInSkirmishOnlyAndItsTurretFollowsTheFinger()
	{
		Load(0);
		Frames(2);
		Program.Run("tap:Skirmish");
		Program.Run("set:Enemies=1");
		Program.Run("set:Map=1");
		Program.Run("tap:PlayButton");
		Program.Run("1");
		Assert.Equal("Urban", Scene);
		DrivableMRAP mrap = Object.FindObjectOfType<DrivableMRAP>();
		Assert.Equal(2, GameManager.vehicles.Count);

		// Walked within reach (and far from the tank), the get-in button gets the player in.
		WalkTo(-6f);
		Program.Run("tap:GetIntoVehicleButton");
		Program.Run("0.5");
		Assert.True(mrap.isPlayerUsing);
		Assert.False(Object.FindObjectOfType<DrivableTank>().isPlayerUsing);

		// The joystick drives it forward, the player with it.
		Vector3 start = mrap.transform.position;
		Program.Run("axis:Vertical=1");
		Program.Run("1");
		Assert.InRange(mrap.transform.position.z - start.z, 5.5f, 6.5f);
		Assert.True(mrap.GetComponent<AudioSource>().isPlaying);
		Assert.Equal(mrap.transform.position, Player.transform.position);

		// A finger put down on the right half and dragged right turns the turret; one on the left half does not.
		Transform turret = mrap.transform.GetChild(0);
		Drag(new Vector2(Screen.width * 0.25f, 300f));
		Assert.Equal(180f, turret.localEulerAngles.y, 1);
		Drag(new Vector2(Screen.width * 0.75f, 300f));
		Assert.InRange(turret.localEulerAngles.y, 200f, 250f);

		// Held fire: the turret's gun fires, its flash showing for a moment.
		GameObject flash = mrap.muzzlePoint.GetChild(0).GetChild(1).gameObject;
		Program.Run("hold:ShootButton");
		Program.Run("0.05");
		Assert.True(turret.GetComponent<AudioSource>().isPlaying);
		Assert.True(flash.activeSelf);
		Program.Run("0.5");
		Assert.False(flash.activeSelf);

		// A blast beside it takes six a metre inside its radius. Out, the player stands on it again.
		float health = mrap.health;
		GameManager.Instance.createExplosion(mrap.transform.position + new Vector3(0f, 0f, 2f), 5.7f, 999, PlayerScript.WeaponType.RPG7);
		Assert.Equal(health - 3.7f * 6f, mrap.health, 2);
		Program.Run("key:e");
		Program.Run("0.5");
		Assert.False(mrap.isPlayerUsing);
		Assert.True(Player.mCamera.enabled);
	}

	static void Drag(Vector2 at)
	{
		Input.SetTouches(new Touch { fingerId = 3, position = at, phase = TouchPhase.Began });
		Program.Run("0.05");
		for (int i = 0; i < 30; i++)
		{
			Input.SetTouches(new Touch { fingerId = 3, position = at, deltaPosition = new Vector2(10f, 0f), phase = TouchPhase.Moved });
			Program.Run("0.02");
		}
		Input.SetTouches(new Touch { fingerId = 3, position = at, phase = TouchPhase.Ended });
		Program.Run("0.02");
		Input.SetTouches();
		Program.Run("1");
	}

	[Fact]
	public void AMultiplayerMapHasNoVehicles()
	{
		Load(0);
		PlayerPrefs.SetInt("multiplayer", 1);
		Load("Urban");
		Assert.Null(Object.FindObjectOfType<DrivableTank>());
		Assert.Empty(GameManager.vehicles);
	}
}

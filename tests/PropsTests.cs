using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The yard's breakable props shot by the player, the bullet holes' pool, and the record button.</summary>
public class PropsTests : GameTest
{
	// Fires single rounds until the change looked for (a round may miss while the enemies' hits shake the aim).
	static void ShootUntil(Func<bool> changed)
	{
		for (int i = 0; i < 10 && !changed(); i++)
		{
			Program.Run("hold:ShootButton");
			Program.Run("0.05");
			Program.Run("0.5");
		}
	}

	// The pool's bullet holes and blood splatters, active or not.
	static GameObject[] Decals()
	{
		return SceneManager.GetActiveScene().GetRootGameObjects().Where(g => g.name == "BloodSplatter(Clone)").ToArray();
	}

	static void Campaign()
	{
		Load(0);
		Frames(2);
		Program.Run("tap:Easy");
		Program.Run("1");
	}

	[Fact]
	public void PooledGrenadesAndShotsThatBreakThePropsAndLeaveTheOldestBulletHole()
	{
		Campaign();
		int decals = Decals().Length;

		// A grenade comes from GameObjectPoolManager's list; once it has gone off, the next throw reuses it.
		Program.Run("tap:GrenadeButton");
		Program.Run("1");
		GameObject grenade = Object.FindObjectOfType<GrenadeScript>().gameObject;
		Program.Run("5");
		Assert.False(grenade.activeSelf);
		Program.Run("tap:GrenadeButton");
		Program.Run("1");
		Assert.True(grenade.activeSelf);
		Assert.Single(GameObjectPoolManager.current.ObjectList, g => g.name == "Grenade(Clone)");

		// The crate takes 34 a hit and breaks on the third, its broken version in its place.
		VehicleTests.WalkTo(-4f);
		destruction crate = Get<destruction>("Crate");
		ShootUntil(() => crate.health < 100f);
		Assert.Equal(66f, crate.health);
		ShootUntil(() => crate.health < 66f);
		Assert.Equal(32f, crate.health);
		ShootUntil(() => crate == null);
		Assert.True(crate == null);
		Assert.Contains(Object.FindObjectsOfType<MeshRenderer>(), r => r.name == "BrokenCrate(Clone)" && r.transform.position == new Vector3(-4f, 1.5f, 8f));

		// Past it the wall takes a bullet hole: the pool's oldest one moved there, none made.
		Func<bool> holeInTheWall = () => Decals().Any(hole => hole.activeSelf && Mathf.Abs(hole.transform.position.z - 11.75f) < 0.01f);
		ShootUntil(holeInTheWall);
		Assert.True(holeInTheWall());
		Assert.Equal(decals, Decals().Length);

		// The barrel is crushed by the third hit, the crushed model for the whole one; hit again, it stays crushed.
		VehicleTests.WalkTo(-6.5f);
		MetalBarrel barrel = Get<MetalBarrel>("Barrel");
		ShootUntil(() => barrel.health < 66f);
		Assert.True(barrel.wholeModel.activeSelf);
		ShootUntil(() => barrel.health < 32f);
		Assert.False(barrel.wholeModel.activeSelf);
		Assert.True(barrel.crushedModel.activeSelf);
		ShootUntil(() => barrel.health < 0f);
		Assert.True(barrel.crushedModel.activeSelf);

		// A lamp's lights go out at the first hit.
		VehicleTests.WalkTo(-9f);
		CorridorLamp corridor = Get<CorridorLamp>("CorridorLamp");
		ShootUntil(() => corridor.bulb.sharedMaterial.name == "BulbBroken");
		Assert.All(corridor.GetComponentsInChildren<Light>(), light => Assert.False(light.enabled));
		VehicleTests.WalkTo(-11.5f);
		DeskLamp desk = Get<DeskLamp>("DeskLamp");
		Assert.True(desk.lampLight.enabled);
		ShootUntil(() => !desk.lampLight.enabled);
		Assert.False(desk.lampLight.enabled);
	}

	[Fact]
	public void TheRecordButtonRecordsOnAnIPhone()
	{
		Campaign();
		UnityReplayKit replayKit = UnityReplayKit.Instance;
		Program.Run("tap:RecordButton");
		Assert.False(replayKit.IsRecording); // not on Android

		Application.platform = RuntimePlatform.IPhonePlayer;
		Program.Run("tap:RecordButton");
		Assert.True(replayKit.IsRecording);
		Assert.Equal("StopRecording", GameManager.Instance.recordButton.sprite.name);
		Program.Run("tap:RecordButton");
		Assert.False(replayKit.IsRecording);
		Assert.Equal(1, replayKit.previewsShown);
		Assert.Equal("Record", GameManager.Instance.recordButton.sprite.name);

		// Without the plugin the button does nothing.
		Object.Destroy(replayKit.gameObject);
		Frames(1);
		Program.Run("tap:RecordButton");
		Assert.Equal("Record", GameManager.Instance.recordButton.sprite.name);
	}
}

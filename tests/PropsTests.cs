using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The yard's breakable props shot by the player, the bullet holes' pool, and the record button.</summary>
public class PropsTests : GameTest
{
	static void Shoot()
	{
		Program.Run("hold:ShootButton");
		Program.Run("0.05");
		Program.Run("0.5");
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
	public void ShotsBreakThePropsAndTheWallBehindTakesTheOldestBulletHole()
	{
		Campaign();
		int decals = Decals().Length;

		// The crate takes 34 a shot and breaks on the third, its broken version in its place.
		VehicleTests.WalkTo(-4f);
		destruction crate = Get<destruction>("Crate");
		Shoot();
		Assert.Equal(66f, crate.health);
		Shoot();
		Shoot();
		Assert.True(crate == null);
		Assert.Equal(new Vector3(-4f, 1.5f, 8f), Named("BrokenCrate(Clone)").transform.position);

		// Past it the wall takes a bullet hole: the pool's oldest one moved there, none made.
		Shoot();
		Assert.Equal(decals, Decals().Length);
		Assert.Contains(Decals(), hole => hole.activeSelf && Mathf.Abs(hole.transform.position.z - 11.75f) < 0.01f);

		// The barrel is crushed on the third shot, the crushed model for the whole one; shot again, it stays crushed.
		VehicleTests.WalkTo(-6.5f);
		MetalBarrel barrel = Get<MetalBarrel>("Barrel");
		Shoot();
		Shoot();
		Assert.True(barrel.wholeModel.activeSelf);
		Shoot();
		Assert.False(barrel.wholeModel.activeSelf);
		Assert.True(barrel.crushedModel.activeSelf);
		Shoot();
		Assert.True(barrel.crushedModel.activeSelf);

		// A lamp's lights go out at the first shot.
		VehicleTests.WalkTo(-9f);
		Shoot();
		CorridorLamp corridor = Get<CorridorLamp>("CorridorLamp");
		Assert.All(corridor.GetComponentsInChildren<Light>(), light => Assert.False(light.enabled));
		Assert.Equal("BulbBroken", corridor.bulb.sharedMaterial.name);
		VehicleTests.WalkTo(-11.5f);
		Assert.True(Get<DeskLamp>("DeskLamp").lampLight.enabled);
		Shoot();
		Assert.False(Get<DeskLamp>("DeskLamp").lampLight.enabled);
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

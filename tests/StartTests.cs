/*
 * Runs the program's entry point with step lists, as a command line would, with PlayerPrefs kept
 * in a temporary file for each test. Number steps advance time, while tap, set and key steps act
 * on the named controls.
 */
using System;
using System.IO;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
	/// <summary>Runs the start with these steps, its preferences in a file of the test's own.</summary>
	static void Start(string file, params string[] steps)
	{
		// The variable is cleared even when Main fails, so it never carries over to another test.
		Environment.SetEnvironmentVariable("GAME_PLAYERPREFS", file);
		try { Assert.Equal(0, Program.Main(steps)); }
		finally { Environment.SetEnvironmentVariable("GAME_PLAYERPREFS", null); }
	}

	[Fact]
	public void TheStartRunsTheIntroIntoTheMenuAndKeepsThePrefsForTheNextRun()
	{
		string file = Path.Combine(Path.GetTempPath(), "start-test-" + Guid.NewGuid() + ".playerprefs");
		try
		{
			Start(file, "1");
			Assert.Equal("MainMenu", Scene);
			ObscuredPrefs.SetInt(CreditsManager.creditsPrefsKey, 75);
			PlayerPrefs.SetString("0PrimaryGun", "AK-12");
			PlayerPrefs.Save();

			// Resetting the engine between the two starts shows that the credits and the gun
			// survive only through the saved file.
			Headless.Engine.Reset();
			Start(file, "1");
			Assert.Equal(75, ObscuredPrefs.GetInt(CreditsManager.creditsPrefsKey));
			Assert.Equal("AK-12", PlayerPrefs.GetString("0PrimaryGun"));
		}
		finally
		{
			PlayerPrefs.FilePath = null;
			File.Delete(file);
		}
	}

	[Fact]
	public void TheStepsTapSetAndHoldAsAPlayerDoesAndPassOverWhatIsNotThere()
	{
		string file = Path.Combine(Path.GetTempPath(), "start-test-" + Guid.NewGuid() + ".playerprefs");
		try
		{
			// An unknown button and a non-numeric value are passed over: the aiming sensitivity
			// keeps its default of 1 and the later steps still run.
			Start(file, "2", "tap:GraphicsSettingsButton", "set:Graphics=4", "tap:30FPS", "set:Sensitivity=0.5",
				"tap:Nobody", "set:AimingSensitivity=lots", "set:Language=2", "tap:GraphicsSettingsButton", "tap:LoadoutButton", "1");
			Assert.Equal("Ultra", PlayerPrefs.GetString("graphics"));
			Assert.Equal(1, PlayerPrefs.GetInt("30FPSMode"));
			Assert.Equal(0.5f, PlayerPrefs.GetFloat("sensitivityMultiplier"));
			Assert.Equal(1f, PlayerPrefs.GetFloat("aimingSensitivityMultiplier"));
			Assert.Equal("spanish", PlayerPrefs.GetString("language"));
			Assert.Equal("Loadout", Scene);
		}
		finally
		{
			PlayerPrefs.FilePath = null;
			File.Delete(file);
		}

		Camera cam = null;
		Bench(() =>
		{
			AdsTest ads = Scenes.Add<AdsTest>("Gun");
			ads.cam = cam = Scenes.Add<Camera>("Camera");
			ads.gunTransform = ads.transform;
			ads.aimGunPos = new Vector3(0f, 0f, 1f);
		});
		cam.fov = 60f;
		// The "mouse 1" key step zooms the view from 60 to 5 within half a second; another half
		// second brings it back to 60.
		Program.Run("key:mouse 1");
		Program.Run("0.5");
		Assert.Equal(5f, cam.fov, 2);
		Program.Run("0.5");
		Assert.Equal(60f, cam.fov, 2);
	}
}

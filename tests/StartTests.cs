using System;
using System.IO;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
	[Fact]
	public void TheStartRunsTheIntroIntoTheMenuAndKeepsThePrefsForTheNextRun()
	{
		string file = Path.Combine(Path.GetTempPath(), "start-test-" + Guid.NewGuid() + ".playerprefs");
		Environment.SetEnvironmentVariable("GAME_PLAYERPREFS", file);
		try
		{
			Assert.Equal(0, Program.Main(new[] { "1" }));
			Assert.Equal("MainMenu", Scene);
			ObscuredPrefs.SetInt(CreditsManager.creditsPrefsKey, 75);
			PlayerPrefs.SetString("0PrimaryGun", "AK-12");
			PlayerPrefs.Save();

			Headless.Engine.Reset();
			Assert.Equal(0, Program.Main(new[] { "1" }));
			Assert.Equal(75, ObscuredPrefs.GetInt(CreditsManager.creditsPrefsKey));
			Assert.Equal("AK-12", PlayerPrefs.GetString("0PrimaryGun"));
		}
		finally
		{
			Environment.SetEnvironmentVariable("GAME_PLAYERPREFS", null);
			PlayerPrefs.FilePath = null;
			File.Delete(file);
		}
	}
}

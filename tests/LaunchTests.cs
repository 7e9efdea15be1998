/*
 * Runs the intro scene (build index 0) against empty or pre-seeded prefs and checks what it saves.
 * That is three loadout slots whose keys carry the slot number as a prefix, the starting credits
 * and the existingUser flag in ObscuredPrefs, and a switch to MainMenu one frame later.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

public class LaunchTests : GameTest
{
	[Fact]
	public void FirstLaunchFillsTheLoadoutsGivesStartingCreditsAndOpensTheMenu()
	{
		// The intro is expected to clear this flag.
		PlayerPrefs.SetInt("LoadMultiplayer", 1);
		Load(0);
		Assert.Equal(0, PlayerPrefs.GetInt("LoadMultiplayer"));
		// Keys put the slot index before the field name, as in "0killstreak0" or "2PrimaryGun".
		for (int slot = 0; slot < 3; slot++)
		{
			Assert.Equal((int)KillstreakManager.Killstreak.UAV, PlayerPrefs.GetInt(slot + "killstreak0"));
			Assert.Equal((int)KillstreakManager.Killstreak.CounterUAV, PlayerPrefs.GetInt(slot + "killstreak1"));
			Assert.Equal((int)KillstreakManager.Killstreak.SuperSoldier, PlayerPrefs.GetInt(slot + "killstreak2"));
			Assert.Equal("M4A1", PlayerPrefs.GetString(slot + "PrimaryGun"));
			Assert.Equal("MP412 REX", PlayerPrefs.GetString(slot + "SecondaryGun"));
			Assert.Equal("M67 FRAG", PlayerPrefs.GetString(slot + "Throwable"));
			Assert.Equal(2, PlayerPrefs.GetInt(slot + "M40A5_SIGHT"));
		}
		// The sniper's selected sight is owned where the loadout's ownership check reads it.
		Assert.Equal(1, PlayerPrefs.GetInt("M40A5_SIGHT_2"));
		Assert.Equal(1, PlayerPrefs.GetInt("SRR-61_SIGHT_2"));
		Assert.Equal(2000, ObscuredPrefs.GetInt(CreditsManager.creditsPrefsKey));
		Assert.True(ObscuredPrefs.GetBool("existingUser"));
		// The scene change lands at the end of the next frame.
		Frames(1);
		Assert.Equal("MainMenu", Scene);
	}

	[Fact]
	public void ASecondLaunchKeepsSavedChoicesAndCreditsAndMendsWrongOnes()
	{
		// An existing user keeps its 350 credits instead of getting the starting 2000.
		ObscuredPrefs.SetBool("existingUser", true);
		ObscuredPrefs.SetInt(CreditsManager.creditsPrefsKey, 350);
		// Slot 1 keeps its CounterUAV in the first place, and its two unset places come out as UAV
		// and CounterUAV.
		PlayerPrefs.SetInt("1killstreak0", (int)KillstreakManager.Killstreak.CounterUAV);
		// AK-12 is kept as a primary but not accepted as a secondary, which becomes MP412 REX.
		PlayerPrefs.SetString("1PrimaryGun", "AK-12");
		PlayerPrefs.SetString("1SecondaryGun", "AK-12");
		// In slot 2 a pistol as primary becomes M4A1, and an unknown secondary becomes MP412 REX.
		PlayerPrefs.SetString("2PrimaryGun", "MP412 REX");
		PlayerPrefs.SetString("2SecondaryGun", "no such gun");
		// The owned M40A5 keeps its saved sight 1, while the SRR-61 sight gets 2.
		PlayerPrefs.SetInt("UNLOCKED_M40A5", 1);
		PlayerPrefs.SetInt("0M40A5_SIGHT", 1);
		Load(0);
		Assert.Equal(350, ObscuredPrefs.GetInt(CreditsManager.creditsPrefsKey));
		Assert.Equal((int)KillstreakManager.Killstreak.CounterUAV, PlayerPrefs.GetInt("1killstreak0"));
		Assert.Equal((int)KillstreakManager.Killstreak.UAV, PlayerPrefs.GetInt("1killstreak1"));
		Assert.Equal((int)KillstreakManager.Killstreak.CounterUAV, PlayerPrefs.GetInt("1killstreak2"));
		Assert.Equal("AK-12", PlayerPrefs.GetString("1PrimaryGun"));
		Assert.Equal("MP412 REX", PlayerPrefs.GetString("1SecondaryGun"));
		Assert.Equal("M4A1", PlayerPrefs.GetString("2PrimaryGun"));
		Assert.Equal("MP412 REX", PlayerPrefs.GetString("2SecondaryGun"));
		Assert.Equal(1, PlayerPrefs.GetInt("0M40A5_SIGHT"));
		Assert.Equal(2, PlayerPrefs.GetInt("0SRR-61_SIGHT"));
	}
}

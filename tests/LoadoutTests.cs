/*
 * Drives the Loadout scene as a logged-out player through taps and checks what it saves per slot:
 * weapons, attachments, camos, killstreaks and perks. LoadoutTest holds the shared steps.
 * OpenLoadout walks from the intro through the main menu, Tap hands a "tap:" command to
 * Program.Run, and Credits and Preview read the ObscuredPrefs balance and the gun model on show. A
 * first launch leaves 2,000 credits, and the prices below are traced from that amount.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>What the Loadout tests share: the player's taps, and what they read from the scene.</summary>
public abstract class LoadoutTest : GameTest
{
	/// <summary>
	/// Each call starts again from the intro, so a test can reopen the scene after changing prefs.
	/// </summary>
	protected static void OpenLoadout()
	{
		Load(0);
		// One frame lets the intro move on to the main menu, which has the loadout button.
		Frames(1);
		Tap("LoadoutButton");
		Frames(1);
		Assert.Equal("Loadout", Scene);
	}

	protected static void Tap(string name) { Program.Run("tap:" + name); }
	protected static string Text(string name) { return Get<Text>(name).text; }
	protected static int Credits { get { return ObscuredPrefs.GetInt(CreditsManager.creditsPrefsKey); } }
	/// <summary>
	/// Finds the first GunCustomizeScript on or under GunRotationPoint, looked up again on each
	/// use.
	/// </summary>
	protected static GunCustomizeScript Preview { get { return Named("GunRotationPoint").GetComponentInChildren<GunCustomizeScript>(); } }
}

/// <summary>The Loadout scene reached logged out, from the intro and the main menu's loadout button.</summary>
public class LoadoutTests : LoadoutTest
{

	[Fact]
	public void SlotsArrowsAndLoadoutsSaveOnlyOwnedWeapons()
	{
		// Unlocked beforehand so that AK-12 counts as owned.
		PlayerPrefs.SetInt("UNLOCKED_AK-12", 1);
		OpenLoadout();
		Assert.Equal("M4A1", Text("GunName"));
		Assert.Equal("750 RPM", Text("WeaponStatsRateOfFire"));
		// CreditsText holds a newline, which is replaced so the text compares on one line.
		Assert.Equal("2,000  / CREDITS", Text("CreditsText").Replace("\n", " / "));
		Assert.Equal("0\nGOLD", Text("GoldText"));

		Tap("NextGun"); // FAMAS, not owned: shown with its price, not equipped
		Assert.Equal("FAMAS", Text("GunName"));
		Assert.Equal("PURCHASE\n(5,500 CREDITS)", Text("PurchaseButton"));
		Assert.False(Named("CamoList").activeSelf);
		Assert.Equal("M4A1", PlayerPrefs.GetString("0PrimaryGun"));
		Tap("NextGun");
		// The owned AK-12 is equipped as soon as the arrows reach it.
		Assert.Equal("AK-12", PlayerPrefs.GetString("0PrimaryGun"));
		Assert.Equal("AK-12", Text("PrimaryButtonLabel"));
		Assert.False(Named("PurchaseButton").activeSelf);
		Tap("PreviousGun");
		Tap("PreviousGun");
		Tap("PreviousGun"); // the owned M4A1 on the way is equipped, then round from the first to the dearest
		// The list wraps from its first weapon round to its last.
		Assert.Equal("RPG-7V2", Text("GunName"));
		Assert.Equal("M4A1", PlayerPrefs.GetString("0PrimaryGun"));

		Tap("SecondaryButton");
		Assert.Equal("MP412 REX", Text("GunName"));
		Tap("PreviousGun");
		// Previous from MP412 REX wraps to BUTTERFLY KNIFE, which shows no weapon stats.
		Assert.Equal("BUTTERFLY KNIFE", Text("GunName"));
		Assert.False(Named("WeaponStats").activeSelf);
		Tap("ThrowableButton");
		Assert.Equal("M67 FRAG", Text("GunName"));
		Tap("NextGun");
		// Throwables hide the attachments button, and moving to the unowned next one leaves M67
		// FRAG saved.
		Assert.Equal("PURCHASE\n(9,000 CREDITS)", Text("PurchaseButton"));
		Assert.False(Named("AttachmentsButton").activeSelf);
		Assert.Equal("M67 FRAG", PlayerPrefs.GetString("0Throwable"));

		// Loadout2 writes keys prefixed with 1 and keeps the throwable list open.
		Tap("Loadout2");
		Assert.Equal("M67 FRAG", Text("GunName"));
		Tap("PrimaryButton");
		Tap("NextGun");
		// From M4A1 the first NextGun stops on the unowned FAMAS and the second equips AK-12.
		Tap("NextGun");
		Assert.Equal("AK-12", PlayerPrefs.GetString("1PrimaryGun"));
		Tap("Loadout1");
		Assert.Equal("M4A1", Text("GunName"));
		// Going back shows slot 0's primary and marks its button with the active color.
		Assert.Equal(LoadoutManager.activeColor, Get<Text>("Loadout1Label").color);
	}

	[Fact]
	public void ThePreviewBouncesTurnsWithAFingerAndTheCameraSways()
	{
		OpenLoadout();
		Transform point = Named("GunRotationPoint").transform, cam = Named("Main Camera").transform;
		Vector3 rest = point.position;
		float yaw = cam.localEulerAngles.y;
		// Over 30 frames the gun bobs off its rest point, never in depth and by at most 0.06 up or
		// down, while the camera's yaw sways.
		Frames(30);
		Assert.NotEqual(rest, point.position);
		Assert.Equal(rest.z, point.position.z);
		Assert.True(Mathf.Abs(rest.y - point.position.y) <= 0.06f);
		Assert.NotEqual(yaw, cam.localEulerAngles.y);

		// A touch that begins and then drags 20 pixels sideways turns the gun, and the bouncing is
		// switched off during the drag.
		var finger = new Touch { fingerId = 3, position = new Vector2(960f, 540f), phase = TouchPhase.Began };
		Input.SetTouches(finger);
		Frames(1);
		finger.phase = TouchPhase.Moved;
		finger.deltaPosition = new Vector2(20f, 0f);
		Input.SetTouches(finger);
		Frames(1);
		Assert.False(point.GetComponent<BouncingTurningScript>().enabled);
		Quaternion turned = point.localRotation;
		finger.phase = TouchPhase.Ended;
		Input.SetTouches(finger);
		Frames(5);
		Assert.NotEqual(turned, point.localRotation); // it keeps spinning down after the finger lifts
		// Clears the touch list.
		Input.SetTouches();
	}

	[Fact]
	public void AWeaponIsBoughtWhenTheCreditsCoverIt()
	{
		OpenLoadout();
		// FAMAS costs 5,500, more than the starting 2,000, so the prompt for more credits opens
		// and nothing is bought.
		Tap("NextGun");
		Tap("PurchaseButton");
		Assert.True(Named("GetMoreCredits").activeSelf);
		Assert.Equal(0, PlayerPrefs.GetInt("UNLOCKED_FAMAS"));
		Assert.Equal(2000, Credits);

		Tap("GetCreditsButton"); // logged out, the credits shop sends the player to log in
		Frames(1);
		Assert.Equal("Login", Scene);

		// With 6,000 the purchase leaves 500, and the bought gun is equipped and shows its camos.
		ObscuredPrefs.SetInt(CreditsManager.creditsPrefsKey, 6000);
		OpenLoadout();
		Tap("NextGun");
		Tap("PurchaseButton");
		Assert.Equal(1, PlayerPrefs.GetInt("UNLOCKED_FAMAS"));
		Assert.Equal(500, Credits);
		Assert.Equal("500 \nCREDITS", Text("CreditsText"));
		Assert.Equal("FAMAS", PlayerPrefs.GetString("0PrimaryGun"));
		Assert.False(Named("PurchaseButton").activeSelf);
		Assert.True(Named("CamoList").activeSelf);
	}

	[Fact]
	public void AttachmentsPreviewBuyAndRevertWhenEditingStops()
	{
		OpenLoadout();
		Tap("SightsTab");
		Frames(1);
		Assert.True(Named("SightsList").activeSelf);
		Assert.False(Named("RifleScope").activeSelf); // the M4A1 takes no rifle scope
		// Tapping a sight only previews it, and the slot still saves 0.
		Tap("HOLO");
		Assert.Equal("HOLOSight(Clone)", Preview.currentSightObject.name);
		Assert.Equal(0, PlayerPrefs.GetInt("0M4A1_SIGHT"));
		// HOLO costs 1,000, taking 2,000 down to 1,000. Ownership is saved for the gun under
		// M4A1_SIGHT_1, apart from the slot's choice.
		Tap("BuyHOLO");
		Assert.Equal(1000, Credits);
		Assert.Equal(1, PlayerPrefs.GetInt("M4A1_SIGHT_1"));
		Assert.Equal((int)AttachmentManager.SightType.HOLO, PlayerPrefs.GetInt("0M4A1_SIGHT"));
		Assert.False(Named("BuyHOLO").activeSelf);
		Assert.Equal(LoadoutManager.limeColor, Get<Text>("HOLOLabel").color);

		Tap("Coyote");
		Assert.Equal("CoyoteSight(Clone)", Preview.currentSightObject.name);
		Tap("BuyCoyote"); // 1,700 credits
		Assert.True(Named("GetMoreCredits").activeSelf);
		Tap("CloseGetMoreCredits");
		// Accessories and barrels are previewed here without being bought.
		Tap("AccessoriesTab");
		Frames(1);
		Assert.False(Named("SightsList").activeSelf);
		Tap("GreenLaserSight");
		Assert.Equal(AttachmentManager.AccessoryType.GreenLaserSight, Preview.currentAccessoryType);
		Tap("BarrelsTab");
		Frames(1);
		Tap("Suppressor");
		Assert.Equal(AttachmentManager.BarrelType.Suppressor, Preview.currentBarrelType);

		Tap("CamoTab"); // editing stops: the unowned previews go, the bought sight stays
		Assert.Equal("HOLOSight(Clone)", Preview.currentSightObject.name);
		Assert.Equal(AttachmentManager.AccessoryType.None, Preview.currentAccessoryType);
		Assert.Equal(AttachmentManager.BarrelType.None, Preview.currentBarrelType);
		Assert.False(LoadoutManager.Instance.IsEditingAttachments);

		Tap("SightsTab");
		// NoSight saves 0 and brings the iron sights back.
		Tap("NoSight");
		Assert.Equal(0, PlayerPrefs.GetInt("0M4A1_SIGHT"));
		Assert.True(Preview.IronSights.activeSelf);
	}

	[Fact]
	public void CamosPreviewBuyAndEquip()
	{
		OpenLoadout();
		Frames(1);
		Material body = Preview.gunRenderers[0].materials[0];
		// The second Tiger color is the one the camo writes to _CamoRedTint.
		Color[] tiger = CamoManager.Instance.GetCamoColors(CamoManager.CamoType.Tiger);
		Tap("Tiger");
		Assert.Equal(tiger[1], body.GetColor("_CamoRedTint"));
		Assert.Equal(0, PlayerPrefs.GetInt("0M4A1_CAMO"));
		Assert.NotEqual(LoadoutManager.limeColor, Get<Text>("TigerLabel").color); // selected, but locked
		// Tiger costs 1,000 here, and the owned flag is kept in ObscuredPrefs for each gun and
		// camo number.
		Tap("BuyTiger");
		Assert.Equal(1000, Credits);
		Assert.Equal(1, ObscuredPrefs.GetInt("M4A1_HASCAMO_1"));
		Assert.Equal((int)CamoManager.CamoType.Tiger, PlayerPrefs.GetInt("0M4A1_CAMO"));
		Assert.Equal(LoadoutManager.limeColor, Get<Text>("TigerLabel").color);
		Tap("BuyGold"); // 21,000 credits
		Assert.True(Named("GetMoreCredits").activeSelf);
		Assert.Equal(0, ObscuredPrefs.GetInt("M4A1_HASCAMO_" + (int)CamoManager.CamoType.Gold));

		Tap("NextGun"); // another gun has its own camos
		Tap("PreviousGun");
		// Back on M4A1 the equipped Tiger is put on again.
		Assert.Equal(tiger[1], Preview.gunRenderers[0].materials[0].GetColor("_CamoRedTint"));
		Tap("NoCamo");
		Assert.Equal(0, PlayerPrefs.GetInt("0M4A1_CAMO"));
	}

	[Fact]
	public void AMovingCamoScrollsEveryMaterialOfTheGunAlike()
	{
		OpenLoadout();
		Frames(1);
		// The iron sights' renderer is added so that the check covers two materials.
		Preview.gunRenderers = new[] { Preview.gunRenderers[0], Preview.IronSights.GetComponent<Renderer>() };
		Tap("Chameleon");
		Frames(60); // one second
		// Material keeps texture offsets in a private offsets dictionary, which is read here by
		// reflection.
		FieldInfo offsets = typeof(Material).GetField("offsets", BindingFlags.Instance | BindingFlags.NonPublic);
		float speed = CamoManager.Instance.GetCamoStatsFromType(CamoManager.CamoType.Chameleon).textureMovementSpeed;
		// After one second each x offset should equal the camo's speed times one, to two decimals;
		// for example, a speed of 0.5 gives 0.5.
		Assert.All(Preview.gunRenderers, r => Assert.Equal(speed, ((Dictionary<string, Vector2>)offsets.GetValue(r.materials[0]))["_CamoPatternMap"].x, 2));
	}

	[Fact]
	public void KillstreaksAreShownSetInASlotAndStoppedUsing()
	{
		OpenLoadout();
		Tap("KillstreaksButton");
		Frames(1);
		Assert.False(Named("WeaponView").activeSelf);
		Assert.Equal("UAV", Get<Image>("KillstreakIcon1").sprite.name);
		Tap("Nuke");
		Assert.Equal("NUKE", Text("KillstreakName"));
		Assert.Equal("REQUIRES 25 KILLS", Text("KillstreakPrice"));
		// Nuke replaces CounterUAV at index 1, leaving UAV, Nuke, SuperSoldier; it needs the most
		// kills, so its icon comes third.
		Tap("SetInSecondSlot");
		Assert.Equal((int)KillstreakManager.Killstreak.Nuke, PlayerPrefs.GetInt("0killstreak1"));
		Assert.False(Named("SetInFirstSlot").activeSelf);
		Assert.Equal("Nuke", Get<Image>("KillstreakIcon3").sprite.name); // the icons go by kills

		Tap("UAV");
		KillstreakMenuManager.singleton.SetInSlot(2); // already in the loadout: nothing changes
		Assert.Equal((int)KillstreakManager.Killstreak.SuperSoldier, PlayerPrefs.GetInt("0killstreak2"));
		// Stopping UAV shifts the rest down, so UAV, Nuke, SuperSoldier becomes Nuke,
		// SuperSoldier, None.
		Tap("StopUsingKillstreak");
		Assert.Equal(new[] { KillstreakManager.Killstreak.Nuke, KillstreakManager.Killstreak.SuperSoldier, KillstreakManager.Killstreak.None },
			Enumerable.Range(0, 3).Select(i => (KillstreakManager.Killstreak)PlayerPrefs.GetInt("0killstreak" + i)));
		Assert.True(Named("SetInThirdSlot").activeSelf);
		// The empty slot shows no sprite, and UAV can go back into it.
		Assert.Null(Get<Image>("KillstreakSlot3").sprite);
		Tap("SetInThirdSlot");
		Assert.Equal((int)KillstreakManager.Killstreak.UAV, PlayerPrefs.GetInt("0killstreak2"));
	}

	[Fact]
	public void PerksFitThePointsAndTheRank()
	{
		PlayerPrefs.SetInt("XP", 10000); // rank 5
		OpenLoadout();
		Tap("PerksButton");
		Frames(1);
		Tap("DontShowOnMiniMap");
		Assert.Equal("REQUIRES 5 POINTS", Text("PerkPrice"));
		// Rank 5 gives 8 points. DontShowOnMiniMap takes 5 and DecreaseExplosiveHurtDamage the
		// other 3, so AimFaster's 1 does not fit.
		Tap("UsePerk");
		Tap("DecreaseExplosiveHurtDamage");
		Tap("UsePerk");
		Assert.True(Named("StopUsingPerk").activeSelf);
		Tap("AimFaster");
		Assert.Equal("REQUIRES 1 POINT", Text("PerkPrice"));
		Tap("UsePerk"); // a ninth point is one too many
		Assert.Equal(new[] { PerkManager.Perk.DontShowOnMiniMap, PerkManager.Perk.DecreaseExplosiveHurtDamage, PerkManager.Perk.None },
			Enumerable.Range(0, 3).Select(i => (PerkManager.Perk)PlayerPrefs.GetInt("0perk" + i)));
		Assert.Equal("DontShowOnMiniMap", Get<Image>("PerkIcon1").sprite.name);
		Assert.False(Named("PerkIcon3").activeSelf);

		Tap("ExtraMags");
		// ExtraMags is locked until rank 6, so no use button is offered.
		Assert.True(Named("PerkLocked").activeSelf);
		Assert.Equal("UNLOCKS AT RANK 6", Text("PerkLockedText"));
		Assert.False(Named("UsePerk").activeSelf);

		Tap("DontShowOnMiniMap");
		// Stopping the first perk frees 5 points and moves DecreaseExplosiveHurtDamage to index 0,
		// so AimFaster now fits at index 1, using 3 + 1 = 4 points.
		Tap("StopUsingPerk");
		Tap("AimFaster");
		Tap("UsePerk");
		Assert.Equal(new[] { PerkManager.Perk.DecreaseExplosiveHurtDamage, PerkManager.Perk.AimFaster },
			Enumerable.Range(0, 2).Select(i => (PerkManager.Perk)PlayerPrefs.GetInt("0perk" + i)));
	}

	[Fact]
	public void LoggedOutTheCasesCreditsAndGoldSendThePlayerToLogIn()
	{
		// Each tab leaves the scene, so the Loadout is opened anew for every one.
		foreach (string tab in new[] { "CasesTab", "CreditsTab", "GoldTab" })
		{
			OpenLoadout();
			Tap(tab);
			Frames(1);
			Assert.Equal("Login", Scene);
		}
	}
}

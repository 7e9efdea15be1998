/*
 * Builds a table of tuning values for each weapon and a gun game ladder of levels when the
 * component wakes, and publishes the instance through a static field so other scripts can reach
 * both. Awake fills the stats dictionary by calling GetGunStats once for each listed weapon type
 * under a numeric byte key, then builds sixteen gun game levels in ascending kill order.
 * GetGunGameLevelIndex reads those levels to turn a kill count into a level index.
 * IsWeaponAPrimaryWeapon chains WeaponNameToWeaponType into the stats dictionary, so it needs
 * Awake to have run and needs the display names to match the weaponName strings written by
 * GetGunStats.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// If several instances wake, the static singleton ends up pointing at whichever ran Awake last,
/// while each instance keeps its own stats dictionary and level list.
/// </summary>
public class GunStats : MonoBehaviour
{
	/// <summary>
	/// Runs once per instance when Unity initialises it. Dictionary.Add throws ArgumentException on
	/// a repeated key, so every key in this list must stay unique. The 19 keys used here are all
	/// distinct, although they are not added in ascending order.
	/// </summary>
	private void Awake()
	{
		GunStats.singleton = this;
		// Keys 0 and 1 both hold AK12 stats. The integer literals convert to byte implicitly
		// because each is a constant in the 0 to 255 range.
		this.stats.Add(0, this.GetGunStats(PlayerScript.WeaponType.AK12));
		this.stats.Add(1, this.GetGunStats(PlayerScript.WeaponType.AK12));
		this.stats.Add(2, this.GetGunStats(PlayerScript.WeaponType.RPG7));
		this.stats.Add(3, this.GetGunStats(PlayerScript.WeaponType.Saiga12K));
		this.stats.Add(4, this.GetGunStats(PlayerScript.WeaponType.M40A5));
		// Insertion order does not affect lookup. A key such as 19 only has to equal the byte
		// value that callers like IsWeaponAPrimaryWeapon derive from the weapon type.
		this.stats.Add(19, this.GetGunStats(PlayerScript.WeaponType.SRR61));
		this.stats.Add(5, this.GetGunStats(PlayerScript.WeaponType.MP412REX));
		this.stats.Add(6, this.GetGunStats(PlayerScript.WeaponType.FAMAS));
		this.stats.Add(7, this.GetGunStats(PlayerScript.WeaponType.SCARH));
		this.stats.Add(20, this.GetGunStats(PlayerScript.WeaponType.ASVAL));
		this.stats.Add(8, this.GetGunStats(PlayerScript.WeaponType.MPX));
		this.stats.Add(14, this.GetGunStats(PlayerScript.WeaponType.M4A1));
		this.stats.Add(15, this.GetGunStats(PlayerScript.WeaponType.MG4));
		this.stats.Add(16, this.GetGunStats(PlayerScript.WeaponType.Compact45));
		this.stats.Add(21, this.GetGunStats(PlayerScript.WeaponType.G18));
		this.stats.Add(18, this.GetGunStats(PlayerScript.WeaponType.ButterflyKnife));
		this.stats.Add(22, this.GetGunStats(PlayerScript.WeaponType.M320HE));
		this.stats.Add(23, this.GetGunStats(PlayerScript.WeaponType.M320DART));
		this.stats.Add(24, this.GetGunStats(PlayerScript.WeaponType.MCS870));
		// The levels refer only to weapon and attachment enums and never read the stats
		// dictionary, so this step does not depend on the entries added above.
		this.InitializeGunGameLevels();
	}

	/// <summary>
	/// Appends sixteen levels whose kill thresholds rise by two, from 0 to 30. GetGunGameLevelIndex
	/// assumes this strictly ascending order, so a new level must be inserted at the position that
	/// matches its threshold. The first level should keep a threshold of 0 so that every
	/// non-negative kill count maps to some level.
	/// </summary>
	private void InitializeGunGameLevels()
    {
		var level1 = new GunGameLevel();
		// Threshold 0 makes this the starting level. Any kill count from zero up to one stays
		// here, since the next threshold is 2.
		level1.kills = 0;
		level1.weaponType = PlayerScript.WeaponType.G18;
		// Every level assigns all three attachment slots explicitly, and None leaves a slot empty,
		// rather than relying on the struct defaults.
		level1.sightType = AttachmentManager.SightType.None;
		level1.accessoryType = AttachmentManager.AccessoryType.None;
		level1.barrelType = AttachmentManager.BarrelType.None;
		gunGameLevels.Add(level1);

		var level2 = new GunGameLevel();
		level2.kills = 2;
		level2.weaponType = PlayerScript.WeaponType.AK12;
		level2.sightType = AttachmentManager.SightType.Coyote;
		level2.accessoryType = AttachmentManager.AccessoryType.GreenLaserSight;
		level2.barrelType = AttachmentManager.BarrelType.None;
		gunGameLevels.Add(level2);

		var level3 = new GunGameLevel();
		level3.kills = 4;
		level3.weaponType = PlayerScript.WeaponType.ASVAL;
		level3.sightType = AttachmentManager.SightType.Kobra;
		level3.accessoryType = AttachmentManager.AccessoryType.None;
		level3.barrelType = AttachmentManager.BarrelType.None;
		gunGameLevels.Add(level3);

		var level4 = new GunGameLevel();
		level4.kills = 6;
		level4.weaponType = PlayerScript.WeaponType.SCARH;
		level4.sightType = AttachmentManager.SightType.HOLO;
		level4.accessoryType = AttachmentManager.AccessoryType.None;
		// One of three levels, along with the M40A5 level and the MPX level, that carry a
		// Suppressor barrel.
		level4.barrelType = AttachmentManager.BarrelType.Suppressor;
		gunGameLevels.Add(level4);

		var level5 = new GunGameLevel();
		level5.kills = 8;
		level5.weaponType = PlayerScript.WeaponType.FAMAS;
		level5.sightType = AttachmentManager.SightType.ACOG;
		level5.accessoryType = AttachmentManager.AccessoryType.RedLaserSight;
		level5.barrelType = AttachmentManager.BarrelType.None;
		gunGameLevels.Add(level5);

		var level6 = new GunGameLevel();
		level6.kills = 10;
		level6.weaponType = PlayerScript.WeaponType.Compact45;
		level6.sightType = AttachmentManager.SightType.None;
		level6.accessoryType = AttachmentManager.AccessoryType.None;
		level6.barrelType = AttachmentManager.BarrelType.None;
		gunGameLevels.Add(level6);

		var level7 = new GunGameLevel();
		level7.kills = 12;
		level7.weaponType = PlayerScript.WeaponType.M40A5;
		level7.sightType = AttachmentManager.SightType.RifleScope;
		level7.accessoryType = AttachmentManager.AccessoryType.None;
		level7.barrelType = AttachmentManager.BarrelType.Suppressor;
		gunGameLevels.Add(level7);

		var level8 = new GunGameLevel();
		level8.kills = 14;
		level8.weaponType = PlayerScript.WeaponType.MG4;
		level8.sightType = AttachmentManager.SightType.None;
		level8.accessoryType = AttachmentManager.AccessoryType.None;
		level8.barrelType = AttachmentManager.BarrelType.None;
		gunGameLevels.Add(level8);

		var level9 = new GunGameLevel();
		level9.kills = 16;
		// Kills 16 and 17 map to this RPG7 level. At 18 the Saiga12K level takes over, because 18
		// is no longer below the next threshold.
		level9.weaponType = PlayerScript.WeaponType.RPG7;
		level9.sightType = AttachmentManager.SightType.None;
		level9.accessoryType = AttachmentManager.AccessoryType.None;
		level9.barrelType = AttachmentManager.BarrelType.None;
		gunGameLevels.Add(level9);

		var level10 = new GunGameLevel();
		level10.kills = 18;
		level10.weaponType = PlayerScript.WeaponType.Saiga12K;
		level10.sightType = AttachmentManager.SightType.RDS;
		level10.accessoryType = AttachmentManager.AccessoryType.None;
		level10.barrelType = AttachmentManager.BarrelType.None;
		gunGameLevels.Add(level10);

		var level11 = new GunGameLevel();
		level11.kills = 20;
		level11.weaponType = PlayerScript.WeaponType.MP412REX;
		level11.sightType = AttachmentManager.SightType.MiniRDS;
		level11.accessoryType = AttachmentManager.AccessoryType.None;
		level11.barrelType = AttachmentManager.BarrelType.None;
		gunGameLevels.Add(level11);

		var level12 = new GunGameLevel();
		level12.kills = 22;
		level12.weaponType = PlayerScript.WeaponType.SRR61;
		level12.sightType = AttachmentManager.SightType.Kobra;
		level12.accessoryType = AttachmentManager.AccessoryType.GreenLaserSight;
		level12.barrelType = AttachmentManager.BarrelType.None;
		gunGameLevels.Add(level12);

		var level13 = new GunGameLevel();
		level13.kills = 24;
		level13.weaponType = PlayerScript.WeaponType.M320HE;
		level13.sightType = AttachmentManager.SightType.None;
		level13.accessoryType = AttachmentManager.AccessoryType.None;
		level13.barrelType = AttachmentManager.BarrelType.None;
		gunGameLevels.Add(level13);

		var level14 = new GunGameLevel();
		level14.kills = 26;
		level14.weaponType = PlayerScript.WeaponType.MCS870;
		level14.sightType = AttachmentManager.SightType.Coyote;
		level14.accessoryType = AttachmentManager.AccessoryType.RedLaserSight;
		level14.barrelType = AttachmentManager.BarrelType.None;
		gunGameLevels.Add(level14);

		var level15 = new GunGameLevel();
		level15.kills = 28;
		level15.weaponType = PlayerScript.WeaponType.MPX;
		level15.sightType = AttachmentManager.SightType.None;
		level15.accessoryType = AttachmentManager.AccessoryType.None;
		level15.barrelType = AttachmentManager.BarrelType.Suppressor;
		gunGameLevels.Add(level15);

		var level16 = new GunGameLevel();
		// Threshold 30 is the last one. From 30 kills upward, GetGunGameLevelIndex keeps returning
		// index 15, this knife level, because there is no later entry to compare against.
		level16.kills = 30;
		level16.weaponType = PlayerScript.WeaponType.ButterflyKnife;
		level16.sightType = AttachmentManager.SightType.None;
		level16.accessoryType = AttachmentManager.AccessoryType.None;
		level16.barrelType = AttachmentManager.BarrelType.None;
		gunGameLevels.Add(level16);
	}

	/// <summary>
	/// Returns the list index of the highest level whose kills threshold the count has reached.
	/// Example with thresholds 0, 2, …, 30 and kills 5: index 0 fails because 5 is not below 2, and
	/// index 1 fails because 5 is not below 4. Index 2 passes, since 5 &gt;= 4 and 5 &lt; 6, so the
	/// method returns 2, the ASVAL level.
	/// </summary>
	public int GetGunGameLevelIndex(int kills)
    {
		// A linear scan in stored order. It depends on ascending thresholds, because it returns at
		// the first index whose own threshold is reached while the threshold of the next index is
		// not.
		for (int i = 0; i < gunGameLevels.Count; i++)
        {
			if(kills >= gunGameLevels[i].kills)
            {
				// True for every index except the last. The last level has no upper bound, so any
				// count at or above its threshold returns it.
				if(i + 1 <= gunGameLevels.Count - 1)
                {
					if(kills < gunGameLevels[i + 1].kills)
                    {
						return i;
                    }
                }
                else
                {
					return i;
                }
            }
        }

		// Reached only when no level matches. With the current thresholds that means a negative
		// kill count or an empty list, and both give index 0.
		return 0;
    }

	/// <summary>
	/// Maps a display name to a weapon type, casts that type's underlying value to byte, uses it as
	/// the stats key and returns that entry's isPrimary flag. If the resulting byte is not among
	/// the keys Awake added, the dictionary indexer throws KeyNotFoundException instead of
	/// returning false.
	/// </summary>
	public bool IsWeaponAPrimaryWeapon(string weaponName)
	{
		return stats[(byte)WeaponNameToWeaponType(weaponName)].isPrimary;
	}

	/// <summary>
	/// Converts the exact display strings that GetGunStats stores in weaponName back into enum
	/// values. It also accepts four throwable names that GetGunStats never produces. The ==
	/// operator compares strings case-sensitively and ordinally, so "ak-12" or a name with a
	/// trailing space matches nothing. A name added here must be identical to the weaponName
	/// assigned in GetGunStats.
	/// </summary>
	public PlayerScript.WeaponType WeaponNameToWeaponType(string weaponName)
	{
		if(weaponName == "AK-12")
        {
			return PlayerScript.WeaponType.AK12;
        }
		else if(weaponName == "RPG-7V2")
        {
			return PlayerScript.WeaponType.RPG7;
        }
		else if(weaponName == "SAIGA 12K")
        {
			return PlayerScript.WeaponType.Saiga12K;
        }
		else if (weaponName == "870 MCS")
		{
			return PlayerScript.WeaponType.MCS870;
		}
		else if (weaponName == "M40A5")
		{
			return PlayerScript.WeaponType.M40A5;
		}
		else if (weaponName == "SRR-61")
		{
			return PlayerScript.WeaponType.SRR61;
		}
		else if (weaponName == "MP412 REX")
		{
			return PlayerScript.WeaponType.MP412REX;
		}
		else if (weaponName == "FAMAS")
		{
			return PlayerScript.WeaponType.FAMAS;
		}
		else if (weaponName == "SCAR-H")
		{
			return PlayerScript.WeaponType.SCARH;
		}
		else if (weaponName == "MPX")
		{
			return PlayerScript.WeaponType.MPX;
		}
		else if (weaponName == "M4A1")
		{
			return PlayerScript.WeaponType.M4A1;
		}
		else if (weaponName == "MG4")
		{
			return PlayerScript.WeaponType.MG4;
		}
		else if (weaponName == "G18")
		{
			return PlayerScript.WeaponType.G18;
		}
		else if (weaponName == "COMPACT .45")
		{
			return PlayerScript.WeaponType.Compact45;
		}
		else if (weaponName == "BUTTERFLY KNIFE")
		{
			return PlayerScript.WeaponType.ButterflyKnife;
		}
		else if (weaponName == "M67 FRAG")
		{
			return PlayerScript.WeaponType.M67FRAG;
		}
		else if (weaponName == "M84 FLASHBANG")
		{
			return PlayerScript.WeaponType.M84FLASHBANG;
		}
		else if (weaponName == "M18 SMOKE GRENADE")
		{
			return PlayerScript.WeaponType.M18SMOKEGRENADE;
		}
		else if (weaponName == "THROWING KNIFE")
		{
			return PlayerScript.WeaponType.THROWINGKNIFE;
		}
		else if (weaponName == "AS VAL")
		{
			return PlayerScript.WeaponType.ASVAL;
		}
		else if (weaponName == "M320 HE")
		{
			return PlayerScript.WeaponType.M320HE;
		}
		else if (weaponName == "M320 DART")
		{
			return PlayerScript.WeaponType.M320DART;
		}

		// Any name not listed above, including null, falls through to None.
		return PlayerScript.WeaponType.None;
	}

	/// <summary>
	/// Builds one weapon's full tuning record by starting from default values and assigning fields
	/// case by case. A type with no case, such as the four throwables, gets back the default
	/// record, with numeric fields zero, flags false and weaponName unset. Fields that a case
	/// leaves unassigned also keep their defaults. For example, explosionRadius is set only for the
	/// RPG7 and M320HE, and the aim assist fields only for the knife.
	/// </summary>
	public PlayerScript.gunStats GetGunStats(PlayerScript.WeaponType type)
	{
		PlayerScript.gunStats result = default(PlayerScript.gunStats);
		// Only the two M320 cases replace this zero rotation with their own angles.
		result.ironSightADSEulerAngles = Vector3.zero;
		switch (type)
		{
		case PlayerScript.WeaponType.AK12:
			result.weaponType = PlayerScript.WeaponType.AK12;
			result.muzzleVelocity = 600f; //starting speed of the bullet
			result.projectilesPerShot = 1;
			result.maxVelocity = 600f; //the maximum speed of the bullets
			result.chanceToDismemberEnemy = 10f;
			// At 650 rounds per minute, 60 / 650 gives about 0.092 s between shots.
			result.RPM = 650f; //rounds per minute

			//Recoil
			result.adsRecoilMult = 0.5f;
			result.gunUpKick = 5f;
			result.gravity = -9.8f;
			result.acceleration = 0f;
			result.spreadIncrease = 0.054f;
			result.recoilTime = 0.06f;

			//Accuracy
			result.adsMinSpread = 0.2f;
			result.adsMaxSpread = 1.7f;
			result.adsMinSpreadMoving = 0.4f;
			result.hipMinSpread = 0.5f;
			result.hipMaxSpread = 7f;

			//Recoil on the gun visually
			result.gunBackKick = 0.05f;
			result.cameraUpShake = 1.3f;
			result.maxGunBackKick = 0.14f;
			result.recoilStability = 1f;

			// The 24.5 maximum and 18 minimum damage pair is shared with the FAMAS, M4A1 and MG4
			// cases.
			result.maxDamage = 24.5f;
			result.minDamage = 18f;
			result.dropoffStartMeters = 12.5f; //max damage happens until this range, at which point damage starts dropping off
			result.dropOffEndMeters = 60f; //min damage happens after this range
			result.cameraShake = 2f;
			result.muzzleClimb = 0.1f;
			result.magSize = 30;
			result.reloadAnimationTime = 3f;
			result.cameraBackKick = 0.05f;
			result.firstShotRecoilMultiplier = 2.1f;

			result.adsLocalGunPosition = new Vector3(0.04f, -0.26f, 0.07f);

			result.isExplosive = false;
			result.hasFireAnimation = true;

			result.sprintRotationChange = new Vector2(10f, -40f);
			result.sprintPositionChange = new Vector3(0f, -0.1f, 0f);

			result.smokeSystemsPerShot = 1;
			// This string is what WeaponNameToWeaponType matches, so renaming it here without
			// renaming it there breaks name-to-type lookups for this weapon.
			result.weaponName = "AK-12";
			result.shellType = PlayerScript.ShellType.Normal;
			result.semiAuto = false;
			result.totalMags = 4;
			result.bulletCollateralVelocityMultiplier = 0.4f;
			result.isPrimary = true;
			result.price = 10000;
			break;
		// The only case whose muzzleVelocity is below its maxVelocity and whose acceleration is
		// nonzero. It starts at 40, and its maxVelocity of 100 caps the speed that acceleration
		// can add. Its gravity of -3.5 is also the weakest in this method.
		case PlayerScript.WeaponType.RPG7:
			result.weaponType = PlayerScript.WeaponType.RPG7;
			result.muzzleVelocity = 40f;
			result.projectilesPerShot = 1;
			result.maxVelocity = 100f; //this includes the acceleration
			result.chanceToDismemberEnemy = 0f;
			result.RPM = 350f;
			result.adsRecoilMult = 1f;
			result.gunUpKick = 20f;
			result.gravity = -3.5f;
			result.acceleration = 40f;
			result.spreadIncrease = 0.084f;
			result.adsMinSpread = 0.2f;
			result.adsMinSpreadMoving = 0.4f;
			result.adsMaxSpread = 1.7f;
			result.hipMinSpread = 0.7f;
			result.hipMaxSpread = 7f;
			result.gunBackKick = 0.9f;
			result.cameraUpShake = 2f;
			result.maxGunBackKick = 0.3f;
			result.explosionRadius = 5f;
			result.splashRangeDamageDropoff = 0.65f;
			result.recoilStability = 1f;
			result.maxDamage = 230f;
			result.minDamage = 70f;
			// Dropoff distances of 1000 and 10000 metres, shared with the M320HE, put the range
			// where damage starts falling far beyond the other cases, whose dropoff starts at 40
			// metres or less.
			result.dropoffStartMeters = 1000f;
			result.dropOffEndMeters = 10000f;
			result.cameraShake = 10.5f;
			result.muzzleClimb = 2f;
			result.magSize = 1;
			result.reloadAnimationTime = 3.3f;
			result.cameraBackKick = 0.4f;
			result.firstShotRecoilMultiplier = 1f;

			result.adsLocalGunPosition = new Vector3(0.15f, -0.52f, 0.2f);

			result.isExplosive = true;
			result.hasFireAnimation = false;
			result.sprintRotationChange = new Vector2(10f, -40f);
			result.sprintPositionChange = new Vector3(0f, -0.1f, 0f);
			result.smokeSystemsPerShot = 1;
			result.recoilTime = 0.1f;
			result.weaponName = "RPG-7V2";
			result.shellType = PlayerScript.ShellType.None;
			result.semiAuto = true;
			result.totalMags = 3;
			result.bulletCollateralVelocityMultiplier = 0.95f;
			result.isPrimary = true;
			result.price = 80000;
			break;
		// Every spread field is zero here, unlike the RPG7. Because isPrimary is false,
		// IsWeaponAPrimaryWeapon reports this launcher as not primary.
		case PlayerScript.WeaponType.M320HE:
			result.weaponType = PlayerScript.WeaponType.M320HE;
			result.muzzleVelocity = 76f;
			result.projectilesPerShot = 1;
			result.maxVelocity = 76f;
			result.chanceToDismemberEnemy = 0f;
			result.RPM = 350f;
			result.adsRecoilMult = 1f;
			result.gunUpKick = 15f;
			result.gravity = -9.8f;
			result.acceleration = 0f;
			result.spreadIncrease = 0.084f;
			result.adsMinSpread = 0f;
			result.adsMinSpreadMoving = 0f;
			result.adsMaxSpread = 0f;
			result.hipMinSpread = 0f;
			result.hipMaxSpread = 0f;
			result.gunBackKick = 0.4f;
			result.cameraUpShake = 2f;
			result.maxGunBackKick = 0.3f;
			result.explosionRadius = 5.7f;
			result.splashRangeDamageDropoff = 0.6f;
			result.recoilStability = 1f;
			result.maxDamage = 135f;
			result.minDamage = 40f;
			result.dropoffStartMeters = 1000f;
			result.dropOffEndMeters = 10000f;
			result.cameraShake = 10.5f;
			result.muzzleClimb = 2f;
			result.magSize = 1;
			result.reloadAnimationTime = 2.5f;
			result.cameraBackKick = 0.4f;
			result.firstShotRecoilMultiplier = 1f;
			result.adsLocalGunPosition = new Vector3(0.15f, -0.52f, 0.2f);
			result.isExplosive = true;
			result.hasFireAnimation = false;
			result.sprintRotationChange = new Vector2(10f, -40f);
			result.sprintPositionChange = new Vector3(0f, -0.1f, 0f);
			// An x angle of 348 degrees is the same orientation as -12 degrees. The M320DART case
			// uses the identical rotation.
			result.ironSightADSEulerAngles = new Vector3(348f, -1.88f, 0f);
			result.smokeSystemsPerShot = 1;
			result.recoilTime = 0.1f;
			result.weaponName = "M320 HE";
			result.shellType = PlayerScript.ShellType.None;
			result.semiAuto = true;
			result.totalMags = 4;
			result.bulletCollateralVelocityMultiplier = 0.95f;
			result.isPrimary = false;
			result.price = 50000;
			break;
		// Fires 15 projectiles per shot and sets isShotgun, which it shares with the Saiga12K and
		// MCS870. It keeps launcher values such as magSize 1, shellType None and the same
		// adsLocalGunPosition as the M320HE and RPG7.
		case PlayerScript.WeaponType.M320DART:
			result.weaponType = PlayerScript.WeaponType.M320DART;
			result.muzzleVelocity = 300f;
			result.projectilesPerShot = 15;
			result.maxVelocity = 300f;
			result.chanceToDismemberEnemy = 45f;
			result.RPM = 200f;
			result.adsRecoilMult = 0.5f;
			result.gunUpKick = 15f;
			result.gravity = -9.8f;
			result.acceleration = 0f;
			result.spreadIncrease = 0.23f;
			result.adsMinSpread = 0.2f;
			result.adsMinSpreadMoving = 0.3f;
			result.adsMaxSpread = 4f;
			result.hipMinSpread = 0.75f;
			result.hipMaxSpread = 3f;
			result.gunBackKick = 0.3f;
			result.cameraUpShake = 1f;
			result.maxGunBackKick = 0.3f;
			result.recoilStability = 1.5f;
			result.maxDamage = 23f;
			result.minDamage = 13f;
			result.dropoffStartMeters = 15f;
			result.dropOffEndMeters = 40f;
			result.cameraShake = 5f;
			result.muzzleClimb = 0.7f;
			result.magSize = 1;
			result.reloadAnimationTime = 2.5f;
			result.cameraBackKick = 0.5f;
			result.firstShotRecoilMultiplier = 2.1f;

			result.adsLocalGunPosition = new Vector3(0.15f, -0.52f, 0.2f);

			result.isExplosive = false;
			result.hasFireAnimation = false;
			result.sprintRotationChange = new Vector2(10f, -40f);
			result.sprintPositionChange = new Vector3(0f, -0.1f, 0f);
			result.ironSightADSEulerAngles = new Vector3(348f, -1.88f, 0f);
			result.smokeSystemsPerShot = 1;
			result.recoilTime = 0.1f;
			result.weaponName = "M320 DART";
			result.shellType = PlayerScript.ShellType.None;
			result.semiAuto = true;
			result.totalMags = 4;
			result.bulletCollateralVelocityMultiplier = 0.6f;
			result.isShotgun = true;
			result.isPrimary = false;
			result.price = 52000;
			break;
		case PlayerScript.WeaponType.Saiga12K:
			result.weaponType = PlayerScript.WeaponType.Saiga12K;
			result.muzzleVelocity = 300f;
			result.projectilesPerShot = 13; //pellets fired by shotgun
			result.maxVelocity = 300f;
			result.chanceToDismemberEnemy = 45f;
			result.RPM = 200f;
			result.adsRecoilMult = 0.5f;
			result.gunUpKick = 6f;
			result.gravity = -9.8f;
			result.acceleration = 0f;
			result.spreadIncrease = 0.23f;
			result.adsMinSpread = 0.35f;
			result.adsMinSpreadMoving = 0.65f;
			result.adsMaxSpread = 6f;
			result.hipMinSpread = 1.75f;
			result.hipMaxSpread = 12f;
			result.gunBackKick = 0.12f;
			result.cameraUpShake = 1f;
			result.maxGunBackKick = 0.16f;
			result.recoilStability = 1.5f;
			result.maxDamage = 11.2f;
			result.minDamage = 3f;
			result.dropoffStartMeters = 10f;
			result.dropOffEndMeters = 32f;
			result.cameraShake = 5f;
			result.muzzleClimb = 0.7f;
			result.magSize = 12;
			result.reloadAnimationTime = 3.5f;
			result.cameraBackKick = 0.5f;
			result.firstShotRecoilMultiplier = 2.1f;

			result.adsLocalGunPosition = new Vector3(-0.147f, -0.325f, -0.91f);

			result.isExplosive = false;
			result.hasFireAnimation = false;
			// sprintPositionChange is never assigned in this case, so it keeps its default value.
			// The MCS870, FAMAS, ASVAL, MPX and MG4 cases also leave it unset.
			result.sprintRotationChange = new Vector2(10f, -40f);
			result.smokeSystemsPerShot = 1;
			result.recoilTime = 0.1f;
			result.weaponName = "SAIGA 12K";
			result.shellType = PlayerScript.ShellType.Shotgun;
			result.semiAuto = true;
			result.totalMags = 3;
			result.bulletCollateralVelocityMultiplier = 0.1f;
			result.isShotgun = true;
			result.isPrimary = true;
			result.price = 45000;
			break;
		// The only case that sets hasShellReloading. It also sets requiresClearChamber with a
		// chamberTime of 0.1, against 1.1 and 1.66 for the M40A5 and SRR61, the only other cases
		// that set requiresClearChamber.
		case PlayerScript.WeaponType.MCS870:
			result.weaponType = PlayerScript.WeaponType.MCS870;
			result.muzzleVelocity = 300f;
			result.projectilesPerShot = 19;
			result.maxVelocity = 300f;
			result.chanceToDismemberEnemy = 45f;
			// 92 rounds per minute is about 0.65 s between shots, against about 0.3 s at the 200
			// used by the Saiga12K and M320DART.
			result.RPM = 92f;
			result.adsRecoilMult = 1f;
			result.gunUpKick = 9.5f;
			result.gravity = -9.8f;
			result.acceleration = 0f;
			result.spreadIncrease = 0.23f;
			result.adsMinSpread = 0.1f;
			result.adsMinSpreadMoving = 0.4f;
			result.adsMaxSpread = 6f;
			result.hipMinSpread = 1.75f;
			result.hipMaxSpread = 12f;
			result.gunBackKick = 0.25f;
			result.cameraUpShake = 1.5f;
			result.maxGunBackKick = 0.25f;
			result.recoilStability = 1.5f;
			result.maxDamage = 11.2f;
			result.minDamage = 4f;
			result.dropoffStartMeters = 14f;
			result.dropOffEndMeters = 30f;
			result.cameraShake = 6f;
			result.muzzleClimb = 0.7f;
			result.magSize = 8;
			result.reloadAnimationTime = 3.5f;
			result.cameraBackKick = 0.5f;
			result.firstShotRecoilMultiplier = 2.1f;

			result.adsLocalGunPosition = new Vector3(-0.147f, -0.325f, -0.91f);

			result.isExplosive = false;
			result.hasFireAnimation = false;
			result.sprintRotationChange = new Vector2(10f, -40f);
			result.smokeSystemsPerShot = 1;
			result.recoilTime = 0.1f;
			result.weaponName = "870 MCS";
			result.shellType = PlayerScript.ShellType.Shotgun;
			result.semiAuto = true;
			result.totalMags = 4;

			result.hasShellReloading = true;
			result.requiresClearChamber = true;
			result.chamberTime = 0.1f;

			result.bulletCollateralVelocityMultiplier = 0.1f;
			result.isShotgun = true;
			result.isPrimary = true;
			result.price = 65000;
			break;
		case PlayerScript.WeaponType.M40A5:
			result.weaponType = PlayerScript.WeaponType.M40A5;
			result.muzzleVelocity = 320f;
			result.projectilesPerShot = 1;
			result.maxVelocity = 320f;
			result.chanceToDismemberEnemy = 60f;
			// 110 rounds per minute gives about 0.55 s between shots. chanceToDismemberEnemy of 60
			// here and 65 on the SRR61 are the highest values in this method.
			result.RPM = 110f;
			result.adsRecoilMult = 1f;
			result.gunUpKick = 7f;
			result.gravity = -14.5f;
			result.acceleration = 0f;
			result.spreadIncrease = 0f;
			result.adsMinSpread = 0f;
			result.adsMinSpreadMoving = 0.5f;
			result.adsMaxSpread = 1f;
			result.hipMinSpread = 2.5f;
			result.hipMaxSpread = 5f;
			result.gunBackKick = 0.15f;
			result.cameraUpShake = 1.1f;
			result.maxGunBackKick = 0.15f;
			result.recoilStability = 1f;
			result.maxDamage = 105f;
			result.minDamage = 75f;
			result.dropoffStartMeters = 30f;
			result.dropOffEndMeters = 125f;
			result.cameraShake = 7f;
			result.muzzleClimb = 0.05f;
			result.magSize = 8;
			result.reloadAnimationTime = 3.3f;
			result.cameraBackKick = 0.45f;
			result.firstShotRecoilMultiplier = 2.1f;

			result.adsLocalGunPosition = new Vector3(-0.18f, -0.23f, -0.19f);

			result.isExplosive = false;
			result.hasFireAnimation = false;
			result.sprintRotationChange = new Vector2(10f, -40f);
			result.sprintPositionChange = new Vector3(0f, -0.1f, 0f);
			result.smokeSystemsPerShot = 1;
			result.recoilTime = 0.065f;
			result.weaponName = "M40A5";
			result.shellType = PlayerScript.ShellType.Normal;
			result.requiresClearChamber = true;
			result.semiAuto = true;
			result.totalMags = 3;
			result.chamberTime = 1.1f;
			result.bulletCollateralVelocityMultiplier = 0.7f;
			result.isPrimary = true;
			result.price = 30000;
			break;
		case PlayerScript.WeaponType.SRR61:
			result.weaponType = PlayerScript.WeaponType.SRR61;
			// 640 is the highest muzzleVelocity of any case, and maxVelocity matches it, so there
			// is no acceleration headroom.
			result.muzzleVelocity = 640f;
			result.projectilesPerShot = 1;
			result.maxVelocity = 640f;
			result.chanceToDismemberEnemy = 65f;
			// 50 rounds per minute is 1.2 s between shots, the slowest rate of any firearm case
			// here.
			result.RPM = 50f;
			result.adsRecoilMult = 1f;
			result.gunUpKick = 11f;
			result.gravity = -6f;
			result.acceleration = 0f;
			result.spreadIncrease = 0f;
			result.adsMinSpread = 0f;
			result.adsMinSpreadMoving = 0.6f;
			result.adsMaxSpread = 1f;
			result.hipMinSpread = 6f;
			result.hipMaxSpread = 5f;
			result.gunBackKick = 0.45f;
			result.cameraUpShake = 1.1f;
			result.maxGunBackKick = 0.45f;
			result.recoilStability = 1f;
			result.maxDamage = 125f;
			result.minDamage = 95f;
			result.dropoffStartMeters = 40f;
			result.dropOffEndMeters = 150f;
			result.cameraShake = 7f;
			result.muzzleClimb = 0.05f;
			result.magSize = 8;
			result.reloadAnimationTime = 3.3f;
			result.cameraBackKick = 0.45f;
			result.firstShotRecoilMultiplier = 2.1f;

			result.adsLocalGunPosition = new Vector3(-0.18f, -0.23f, -0.19f);

			result.isExplosive = false;
			result.hasFireAnimation = false;
			result.sprintRotationChange = new Vector2(10f, -40f);
			result.sprintPositionChange = new Vector3(0f, -0.1f, 0f);
			result.smokeSystemsPerShot = 1;
			result.recoilTime = 0.085f;
			result.weaponName = "SRR-61";
			result.shellType = PlayerScript.ShellType.Normal;
			result.requiresClearChamber = true;
			result.semiAuto = true;
			result.totalMags = 3;
			result.chamberTime = 1.66f;
			result.bulletCollateralVelocityMultiplier = 0.9f;
			result.isPrimary = true;
			result.price = 70000;
			break;
		// The only case with smokeSystemsPerShot above 1. Its price of 0 is shared only with the
		// M4A1, and isPrimary is false.
		case PlayerScript.WeaponType.MP412REX:
			result.weaponType = PlayerScript.WeaponType.MP412REX;
			result.muzzleVelocity = 400f;
			result.projectilesPerShot = 1;
			result.maxVelocity = 400f;
			result.chanceToDismemberEnemy = 15f;
			result.RPM = 180f;
			result.adsRecoilMult = 0.35f;
			result.gunUpKick = 20f;
			result.gravity = -9.8f;
			result.acceleration = 0f;
			result.spreadIncrease = 0.084f;
			result.adsMinSpread = 0.1f;
			result.adsMinSpreadMoving = 0.3f;
			result.adsMaxSpread = 0.1f;
			result.hipMinSpread = 0.5f;
			result.hipMaxSpread = 1f;
			result.gunBackKick = 0.35f;
			result.cameraUpShake = 2.5f;
			result.maxGunBackKick = 0.35f;
			result.recoilStability = 1f;
			result.maxDamage = 56f;
			result.minDamage = 28f;
			result.dropoffStartMeters = 15f;
			result.dropOffEndMeters = 37f;
			result.cameraShake = 10f;
			result.muzzleClimb = 0.1f;
			result.magSize = 6;
			result.reloadAnimationTime = 3.3f;
			result.cameraBackKick = 0.05f;
			result.firstShotRecoilMultiplier = 2.1f;

			result.adsLocalGunPosition = new Vector3(-0.06f, -0.225f, -0.28f);

			result.isExplosive = false;
			result.hasFireAnimation = false;
			// The (-70, 0) sprint rotation is shared with the Compact45 and G18. The rifle cases
			// use (10, -40) or (10, -55) instead.
			result.sprintPositionChange = new Vector3(0f, -0.6f, -0.2f);
			result.sprintRotationChange = new Vector2(-70f, 0f);
			result.smokeSystemsPerShot = 2;
			result.recoilTime = 0.09f;
			result.weaponName = "MP412 REX";
			result.shellType = PlayerScript.ShellType.None;
			result.semiAuto = true;
			result.totalMags = 4;
			result.bulletCollateralVelocityMultiplier = 0.5f;
			result.isPrimary = false;
			result.price = 0;
			break;
		case PlayerScript.WeaponType.FAMAS:
			result.weaponType = PlayerScript.WeaponType.FAMAS;
			result.muzzleVelocity = 600f;
			result.projectilesPerShot = 1;
			result.maxVelocity = 600f;
			result.chanceToDismemberEnemy = 20f;
			// 1000 rounds per minute, 0.06 s between shots, is the highest rate in this method,
			// ahead of the 900 of the ASVAL and G18.
			result.RPM = 1000f;
			result.adsRecoilMult = 0.5f;
			result.gunUpKick = 4f;
			result.gravity = -9.8f;
			result.acceleration = 0f;
			result.spreadIncrease = 0.07f;
			result.adsMinSpread = 0.25f;
			result.adsMinSpreadMoving = 0.4f;
			result.adsMaxSpread = 1.7f;
			result.hipMinSpread = 0.9f;
			result.hipMaxSpread = 7f;
			result.gunBackKick = 0.07f;
			result.cameraUpShake = 1.5f;
			result.maxGunBackKick = 0.1f;
			result.recoilStability = 1.5f;
			result.maxDamage = 24.5f;
			result.minDamage = 18f;
			result.dropoffStartMeters = 12.5f;
			result.dropOffEndMeters = 60f;
			result.cameraShake = 1f;
			result.muzzleClimb = 0.25f;
			result.magSize = 25;
			result.reloadAnimationTime = 3f;
			result.cameraBackKick = 0.05f;
			result.firstShotRecoilMultiplier = 2.1f;

			result.adsLocalGunPosition = new Vector3(-0.207f, -0.24f, -0.37f);

			result.isExplosive = false;
			result.hasFireAnimation = false;
			result.sprintRotationChange = new Vector2(10f, -55f);
			result.smokeSystemsPerShot = 1;
			result.recoilTime = 0.04f;
			result.weaponName = "FAMAS";
			result.shellType = PlayerScript.ShellType.Normal;
			result.semiAuto = false;
			result.totalMags = 4;
			result.bulletCollateralVelocityMultiplier = 0.5f;
			result.isPrimary = true;
			result.price = 5500;
			break;
		case PlayerScript.WeaponType.SCARH:
			result.weaponType = PlayerScript.WeaponType.SCARH;
			result.muzzleVelocity = 500f;
			result.projectilesPerShot = 1;
			result.maxVelocity = 500f;
			result.chanceToDismemberEnemy = 20f;
			result.RPM = 620f;
			result.adsRecoilMult = 0.4f;
			result.gunUpKick = 4f;
			// -15 is the strongest gravity used in this method. It is shared by the SCARH, ASVAL,
			// MPX, M4A1, MG4 and G18 cases.
			result.gravity = -15f;
			result.acceleration = 0f;
			result.spreadIncrease = 0.09f;
			result.adsMinSpread = 0.2f;
			result.adsMinSpreadMoving = 0.5f;
			result.adsMaxSpread = 1.7f;
			result.hipMinSpread = 1f;
			result.hipMaxSpread = 7f;
			result.gunBackKick = 0.06f;
			result.cameraUpShake = 1.5f;
			result.maxGunBackKick = 0.15f;
			result.recoilStability = 1f;
			// 33 is the highest maxDamage among the automatic cases, those with semiAuto false.
			result.maxDamage = 33f;
			result.minDamage = 21.6f;
			result.dropoffStartMeters = 8f;
			result.dropOffEndMeters = 60f;
			result.cameraShake = 2f;
			result.muzzleClimb = 0.3f;
			result.magSize = 20;
			result.reloadAnimationTime = 2.3f;
			result.cameraBackKick = 0.05f;
			result.firstShotRecoilMultiplier = 2.1f;

			result.adsLocalGunPosition = new Vector3(0.07f, -0.485f, -0.01f);

			result.isExplosive = false;
			result.hasFireAnimation = true;
			result.sprintRotationChange = new Vector2(10f, -55f);
			result.sprintPositionChange = new Vector3(0f, -0.1f, 0f);
			result.smokeSystemsPerShot = 1;
			result.recoilTime = 0.065f;
			result.weaponName = "SCAR-H";
			result.shellType = PlayerScript.ShellType.Normal;
			result.semiAuto = false;
			result.totalMags = 4;
			result.bulletCollateralVelocityMultiplier = 0.65f;
			result.isPrimary = true;
			result.price = 55000;
			break;
		case PlayerScript.WeaponType.ASVAL:
			result.weaponType = PlayerScript.WeaponType.ASVAL;
			result.muzzleVelocity = 300f;
			result.projectilesPerShot = 1;
			result.maxVelocity = 300f;
			result.chanceToDismemberEnemy = 20f;
			result.RPM = 900f;
			result.adsRecoilMult = 0.5f;
			result.gunUpKick = 5.5f;
			result.gravity = -15f;
			result.acceleration = 0f;
			result.spreadIncrease = 0.117f;
			result.adsMinSpread = 0.4f;
			result.adsMinSpreadMoving = 0.6f;
			result.adsMaxSpread = 1.3f;
			result.hipMinSpread = 1f;
			result.hipMaxSpread = 7f;
			result.gunBackKick = 0.07f;
			result.cameraUpShake = 1f;
			result.maxGunBackKick = 0.15f;
			result.recoilStability = 1f;
			result.maxDamage = 27f;
			result.minDamage = 15.4f;
			result.dropoffStartMeters = 5f;
			result.dropOffEndMeters = 43.67f;
			result.cameraShake = 1.4f;
			result.muzzleClimb = 0.33f;
			result.magSize = 21;
			result.reloadAnimationTime = 2.7f;
			result.cameraBackKick = 0.05f;
			// 2.55 is the highest firstShotRecoilMultiplier of any case. The ASVAL and MPX share
			// the same adsLocalGunPosition.
			result.firstShotRecoilMultiplier = 2.55f;

			result.adsLocalGunPosition = new Vector3(-0.1f, -0.15f, -0.33f);

			result.isExplosive = false;
			result.hasFireAnimation = false;
			result.sprintRotationChange = new Vector2(10f, -55f);
			result.smokeSystemsPerShot = 1;
			result.recoilTime = 0.065f;
			result.weaponName = "AS VAL";
			result.shellType = PlayerScript.ShellType.Normal;
			result.semiAuto = false;
			result.totalMags = 4;
			result.bulletCollateralVelocityMultiplier = 0.35f;
			result.isPrimary = true;
			result.price = 55000;
			break;
		case PlayerScript.WeaponType.MPX:
			result.weaponType = PlayerScript.WeaponType.MPX;
			result.muzzleVelocity = 340f;
			result.projectilesPerShot = 1;
			result.maxVelocity = 340f;
			result.chanceToDismemberEnemy = 20f;
			result.RPM = 850f;
			// An adsRecoilMult of 0.25, shared with the MG4, is the lowest value in this method.
			result.adsRecoilMult = 0.25f;
			result.gunUpKick = 4f;
			result.gravity = -15f;
			result.acceleration = 0f;
			result.spreadIncrease = 0.085f;
			result.adsMinSpread = 0.35f;
			result.adsMinSpreadMoving = 0.4f;
			result.adsMaxSpread = 1.7f;
			result.hipMinSpread = 0.65f;
			result.hipMaxSpread = 4f;
			result.gunBackKick = 0.05f;
			result.cameraUpShake = 1f;
			result.maxGunBackKick = 0.12f;
			result.recoilStability = 1f;
			result.maxDamage = 24.5f;
			result.minDamage = 13.5f;
			result.dropoffStartMeters = 13.34f;
			result.dropOffEndMeters = 50f;
			result.cameraShake = 1.6f;
			result.muzzleClimb = 0.1f;
			// The MPX and M4A1 both use a 31-round magazine.
			result.magSize = 31;
			result.reloadAnimationTime = 2.2f;
			result.cameraBackKick = 0.05f;
			result.firstShotRecoilMultiplier = 2.4f;

			result.adsLocalGunPosition = new Vector3(-0.1f, -0.15f, -0.33f);

			result.isExplosive = false;
			result.hasFireAnimation = false;
			result.sprintRotationChange = new Vector2(10f, -55f);
			result.smokeSystemsPerShot = 1;
			result.recoilTime = 0.065f;
			result.weaponName = "MPX";
			result.shellType = PlayerScript.ShellType.Normal;
			result.semiAuto = false;
			result.totalMags = 4;
			result.bulletCollateralVelocityMultiplier = 0.35f;
			result.isPrimary = true;
			result.price = 45000;
			break;
		case PlayerScript.WeaponType.M4A1:
			result.weaponType = PlayerScript.WeaponType.M4A1;
			result.muzzleVelocity = 500f;
			result.projectilesPerShot = 1;
			result.maxVelocity = 500f;
			result.chanceToDismemberEnemy = 5f;
			result.RPM = 750f;
			result.adsRecoilMult = 0.5f;
			result.gunUpKick = 4f;
			result.gravity = -15f;
			result.acceleration = 0f;
			result.spreadIncrease = 0.08f;
			result.adsMinSpread = 0.2f;
			result.adsMinSpreadMoving = 0.6f;
			result.adsMaxSpread = 1.7f;
			result.hipMinSpread = 0.9f;
			result.hipMaxSpread = 4f;
			result.gunBackKick = 0.04f;
			result.cameraUpShake = 1.1f;
			result.maxGunBackKick = 0.13f;
			result.recoilStability = 1f;
			result.maxDamage = 24.5f;
			result.minDamage = 18f;
			result.dropoffStartMeters = 12.5f;
			result.dropOffEndMeters = 60f;
			result.cameraShake = 1.95f;
			result.muzzleClimb = 0.2f;
			result.magSize = 31;
			result.reloadAnimationTime = 2.2f;
			result.cameraBackKick = 0.05f;
			result.firstShotRecoilMultiplier = 2.2f;

			result.adsLocalGunPosition = new Vector3(-0.232f, -0.26f, -0.2f);

			result.isExplosive = false;
			result.hasFireAnimation = false;
			result.sprintRotationChange = new Vector2(10f, -55f);
			result.sprintPositionChange = new Vector3(0f, -0.1f, 0f);
			result.smokeSystemsPerShot = 1;
			result.recoilTime = 0.065f;
			result.weaponName = "M4A1";
			result.shellType = PlayerScript.ShellType.Normal;
			result.semiAuto = false;
			result.totalMags = 4;
			result.bulletCollateralVelocityMultiplier = 0.45f;
			result.isPrimary = true;
			// A price of 0, like the MP412REX, although this one is a primary weapon.
			result.price = 0;
			break;
		case PlayerScript.WeaponType.MG4:
			result.weaponType = PlayerScript.WeaponType.MG4;
			result.muzzleVelocity = 550f;
			result.projectilesPerShot = 1;
			result.maxVelocity = 550f;
			result.chanceToDismemberEnemy = 20f;
			result.RPM = 800f;
			result.adsRecoilMult = 0.25f;
			result.gunUpKick = 5f;
			result.gravity = -15f;
			result.acceleration = 0f;
			result.spreadIncrease = 0.08f;
			result.adsMinSpread = 0.2f;
			result.adsMinSpreadMoving = 0.45f;
			result.adsMaxSpread = 2.2f;
			result.hipMinSpread = 3f;
			result.hipMaxSpread = 7f;
			result.gunBackKick = 0.09f;
			result.cameraUpShake = 1.5f;
			result.maxGunBackKick = 0.21f;
			result.recoilStability = 1.3f;
			result.maxDamage = 24.5f;
			result.minDamage = 18f;
			result.dropoffStartMeters = 8f;
			result.dropOffEndMeters = 65f;
			result.cameraShake = 2f;
			result.muzzleClimb = 0.2f;
			// The largest magazine in this method, paired with only two magazines and the longest
			// reloadAnimationTime, 5 s. The MG4 shares its adsLocalGunPosition with the SCARH.
			result.magSize = 200;
			result.reloadAnimationTime = 5f;
			result.cameraBackKick = 0.05f;
			result.firstShotRecoilMultiplier = 1.85f;

			result.adsLocalGunPosition = new Vector3(0.07f, -0.485f, -0.01f);

			result.isExplosive = false;
			result.hasFireAnimation = true;
			result.sprintRotationChange = new Vector2(10f, -55f);
			result.smokeSystemsPerShot = 1;
			result.recoilTime = 0.05f;
			result.weaponName = "MG4";
			result.shellType = PlayerScript.ShellType.Normal;
			result.semiAuto = false;
			result.totalMags = 2;
			result.bulletCollateralVelocityMultiplier = 0.55f;
			result.isPrimary = true;
			result.price = 60000;
			break;
		case PlayerScript.WeaponType.Compact45:
			result.weaponType = PlayerScript.WeaponType.Compact45;
			result.muzzleVelocity = 270f;
			result.projectilesPerShot = 1;
			result.maxVelocity = 270f;
			result.chanceToDismemberEnemy = 5f;
			result.RPM = 320f;
			result.adsRecoilMult = 0.7f;
			// A gunUpKick of 40 is the highest in this method and is shared with the
			// ButterflyKnife case, which copies most of this case's ranged values.
			result.gunUpKick = 40f;
			result.gravity = -9.8f;
			result.acceleration = 0f;
			result.spreadIncrease = 0.2f;
			result.adsMinSpread = 0.4f;
			result.adsMinSpreadMoving = 0.45f;
			result.adsMaxSpread = 1.5f;
			result.hipMinSpread = 1f;
			result.hipMaxSpread = 7f;
			result.gunBackKick = 0.08f;
			result.cameraUpShake = 1f;
			result.maxGunBackKick = 0.04f;
			result.recoilStability = 1f;
			result.maxDamage = 36.6f;
			result.minDamage = 15.4f;
			result.dropoffStartMeters = 8f;
			result.dropOffEndMeters = 40f;
			result.cameraShake = 2f;
			result.muzzleClimb = 0.1f;
			result.magSize = 11;
			result.reloadAnimationTime = 2.75f;
			result.cameraBackKick = 0.05f;
			result.firstShotRecoilMultiplier = 1f;

			result.adsLocalGunPosition = new Vector3(-0.06f, -0.225f, -0.28f);

			result.isExplosive = false;
			result.hasFireAnimation = true;
			result.sprintPositionChange = new Vector3(0f, -0.3f, 0f);
			result.sprintRotationChange = new Vector2(-70f, 0f);
			result.smokeSystemsPerShot = 1;
			result.recoilTime = 0.065f;
			result.weaponName = "COMPACT .45";
			result.shellType = PlayerScript.ShellType.Normal;
			result.semiAuto = true;
			result.totalMags = 4;
			result.bulletCollateralVelocityMultiplier = 0.2f;
			result.isPrimary = false;
			result.price = 9000;
			break;
		case PlayerScript.WeaponType.G18:
			result.weaponType = PlayerScript.WeaponType.G18;
			result.muzzleVelocity = 270f;
			result.projectilesPerShot = 1;
			result.maxVelocity = 270f;
			result.chanceToDismemberEnemy = 5f;
			// Fully automatic at 900 rounds per minute, about 0.067 s between shots, unlike the
			// semi-automatic Compact45. This is the weapon of the first gun game level.
			result.RPM = 900f;
			result.adsRecoilMult = 0.7f;
			result.gunUpKick = 15f;
			result.gravity = -15f;
			result.acceleration = 0f;
			result.spreadIncrease = 0.3f;
			result.adsMinSpread = 0.5f;
			result.adsMinSpreadMoving = 0.45f;
			result.adsMaxSpread = 1.5f;
			result.hipMinSpread = 1f;
			result.hipMaxSpread = 7f;
			result.gunBackKick = 0.05f;
			result.cameraUpShake = 0.2f;
			result.maxGunBackKick = 0.11f;
			result.recoilStability = 1f;
			result.maxDamage = 22f;
			result.minDamage = 12.1f;
			result.dropoffStartMeters = 8f;
			result.dropOffEndMeters = 55f;
			result.cameraShake = 0.5f;
			result.muzzleClimb = 0.56f;
			result.magSize = 18;
			result.reloadAnimationTime = 2.25f;
			result.cameraBackKick = 0.01f;
			result.firstShotRecoilMultiplier = 1f;

			result.adsLocalGunPosition = new Vector3(-0.06f, -0.225f, -0.28f);

			result.isExplosive = false;
			result.hasFireAnimation = true;
			result.sprintPositionChange = new Vector3(0f, -0.3f, -0.13f);
			result.sprintRotationChange = new Vector2(-70f, 0f);
			result.smokeSystemsPerShot = 1;
			result.recoilTime = 0.065f;
			result.weaponName = "G18";
			result.shellType = PlayerScript.ShellType.Normal;
			result.semiAuto = false;
			result.totalMags = 4;
			result.bulletCollateralVelocityMultiplier = 0.2f;
			result.isPrimary = false;
			result.price = 50000;
			break;
		// Most ranged values match the Compact45 case, including the 36.6 and 15.4 damage pair and
		// the 8 to 40 metre dropoff. It differs in its rate of 42 per minute, about 1.43 s between
		// uses, a single one-round magazine, zero sprint offsets and the three aim assist fields,
		// which no other case assigns.
		case PlayerScript.WeaponType.ButterflyKnife:
			result.weaponType = PlayerScript.WeaponType.ButterflyKnife;
			result.muzzleVelocity = 270f;
			result.projectilesPerShot = 1;
			result.maxVelocity = 270f;
			result.chanceToDismemberEnemy = 5f;
			result.RPM = 42f;
			result.adsRecoilMult = 0.7f;
			result.gunUpKick = 40f;
			result.gravity = -9.8f;
			result.acceleration = 0f;
			result.spreadIncrease = 0.2f;
			result.adsMinSpread = 0.4f;
			result.adsMinSpreadMoving = 0.45f;
			result.adsMaxSpread = 1.5f;
			result.hipMinSpread = 1f;
			result.hipMaxSpread = 7f;
			result.gunBackKick = 0.08f;
			result.cameraUpShake = 1f;
			result.maxGunBackKick = 0.04f;
			result.recoilStability = 1f;
			result.maxDamage = 36.6f;
			result.minDamage = 15.4f;
			result.dropoffStartMeters = 8f;
			result.dropOffEndMeters = 40f;
			result.cameraShake = 2f;
			result.muzzleClimb = 0.1f;
			result.magSize = 1;
			result.reloadAnimationTime = 2.75f;
			result.cameraBackKick = 0.05f;
			result.firstShotRecoilMultiplier = 1f;

			result.adsLocalGunPosition = new Vector3(-0.06f, -0.225f, -0.28f);

			result.isExplosive = false;
			result.hasFireAnimation = true;
			result.sprintPositionChange = new Vector3(0, 0, 0);
			result.sprintRotationChange = new Vector2(0, 0);
			result.smokeSystemsPerShot = 1;
			result.recoilTime = 0.065f;
			result.weaponName = "BUTTERFLY KNIFE";
			result.shellType = PlayerScript.ShellType.None;
			result.semiAuto = true;
			result.totalMags = 1;
			result.bulletCollateralVelocityMultiplier = 0.2f;
			result.aimAssistDistance = 4.5f;
			result.aimAssistAngle = 40f;
			result.aimAssistStrength = 3.7f;
			result.isPrimary = false;
			result.price = 120000;
			break;
		}
		// Returned whether or not a case matched. An unhandled type can only be told apart from a
		// configured one by inspecting fields such as weaponName, which only the matched cases
		// set.
		return result;
	}
	/// <summary>
	/// Filled in Awake and keyed by byte rather than by WeaponType, so IsWeaponAPrimaryWeapon casts
	/// the enum to byte before the lookup. The field is public, so other scripts can read or
	/// replace entries after Awake.
	/// </summary>
	public Dictionary<byte, PlayerScript.gunStats> stats = new Dictionary<byte, PlayerScript.gunStats>();
	/// <summary>
	/// Null until an instance's Awake has run. Unity does not order Awake calls across separate
	/// objects unless script execution order is configured, so reading this from another Awake may
	/// see null.
	/// </summary>
	public static GunStats singleton;

	/// <summary>
	/// Holds levels in ascending kills order, which GetGunGameLevelIndex relies on.
	/// InitializeGunGameLevels appends to the list rather than replacing it.
	/// </summary>
	public List<GunGameLevel> gunGameLevels = new List<GunGameLevel>();

	/// <summary>
	/// One rung of the gun game ladder: its kill threshold plus the weapon and attachment choices
	/// stored for it. Because this is a struct, gunGameLevels[i] yields a copy, so changing a field
	/// on that copy leaves the list entry unchanged unless the whole value is written back.
	/// </summary>
	public struct GunGameLevel
	{
		/// <summary>
		/// Inclusive lower bound read by GetGunGameLevelIndex. The following level's value acts as
		/// the exclusive upper bound.
		/// </summary>
		public int kills;
		public PlayerScript.WeaponType weaponType;
		public AttachmentManager.SightType sightType;
		public AttachmentManager.BarrelType barrelType;
		public AttachmentManager.AccessoryType accessoryType;
	}
}

/*
 * Acts as a scene-wide catalogue of weapon attachments (sights, accessories, barrels): it maps
 * each enum value to a price, an inspector-assigned prefab, a display name and, for sights, aiming
 * settings. Purchases are recorded only as PlayerPrefs flags keyed by weapon name, category and
 * the enum's integer value. Other scripts reach it through the static Instance set in Awake, so
 * lookups made before that Awake runs see null. The random pickers choose uniformly among the
 * allowed values plus None.
 */
using UnityEngine;

public class AttachmentManager : MonoBehaviour 
{
	public enum AttachmentType
	{
		None,
		Sight,
		Accessory,
		Barrel
	}

	public enum SightType
	{
		None,
		HOLO,
		RifleScope,
		RDS,
		MiniRDS,
		ACOG,
		Kobra,
		Coyote
	}

	public enum AccessoryType
	{
		None,
		RedLaserSight,
		GreenLaserSight,
	}

	public enum BarrelType
	{
		None,
		Suppressor
	}

	public GameObject HOLOSight;
	public GameObject RifleScope;
	public GameObject RDSSight;
	public GameObject MiniRDSSight;
	public GameObject ACOGSight;
	public GameObject CoyoteSight;
	public GameObject KobraSight;

	public GameObject laserSight;
	public GameObject lowpolyLaserSight;

	public GameObject greenLaserSight;
	public GameObject lowpolyGreenLaserSight;

	public GameObject lowpolySuppressor;

	public GameObject suppressor;

	/// <summary>
	/// Holds whichever instance ran Awake last; with several managers in a scene, only the last one
	/// is used.
	/// </summary>
	public static AttachmentManager Instance;

	void Awake()
	{
		Instance = this;
	}

	public Material HOLOScopeMat;
	public Material RDSScopeMat;
	public Material RifleScopeMat;
	public Material ACOGScopeMat;
	public Material KobraScopeMat;

	/// <summary>
	/// Aiming settings for one sight; GetSightStats builds a new copy on every call.
	/// </summary>
	public struct SightStats
	{
		public bool useScopeTexture;
		public bool showWeaponWhenAiming;
		public float scopeTextureScale;
		public Material scopeMaterial;
		public float aimingFOV;
	}

	/// <summary>
	/// None and unlisted values return the same no-texture, 55-FOV settings. Coyote and MiniRDS
	/// reuse RDSScopeMat. RifleScope is the only sight that hides the weapon while aiming, and it
	/// narrows the FOV furthest (10, against ACOG's 18).
	/// </summary>
	public SightStats GetSightStats(SightType t)
	{
		switch(t)
		{
		case SightType.None:
			return new SightStats()
			{
				useScopeTexture = false,
				showWeaponWhenAiming = true,
				scopeTextureScale = 1,
				scopeMaterial = null,
				aimingFOV = 55,
			};

		case SightType.HOLO:
			return new SightStats()
			{
				useScopeTexture = true,
				showWeaponWhenAiming = true,
				scopeTextureScale = 0.1f,
				scopeMaterial = HOLOScopeMat,
				aimingFOV = 55,
			};

		case SightType.RifleScope:
			return new SightStats()
			{
				useScopeTexture = true,
				showWeaponWhenAiming = false,
				scopeTextureScale = 0.275f,
				scopeMaterial = RifleScopeMat,
				aimingFOV = 10,
			};

		case SightType.RDS:
			return new SightStats()
			{
				useScopeTexture = true,
				showWeaponWhenAiming = true,
				scopeTextureScale = 0.08f,
				scopeMaterial = RDSScopeMat,
				aimingFOV = 55,
			};

		case SightType.Coyote:
			return new SightStats()
			{
				useScopeTexture = true,
				showWeaponWhenAiming = true,
				scopeTextureScale = 0.08f,
				scopeMaterial = RDSScopeMat,
				aimingFOV = 55,
			};
		case SightType.Kobra:
			return new SightStats()
			{
				useScopeTexture = true,
				showWeaponWhenAiming = true,
				scopeTextureScale = 0.08f,
				scopeMaterial = KobraScopeMat,
				aimingFOV = 55,
			};

		case SightType.MiniRDS:
			return new SightStats()
			{
				useScopeTexture = true,
				showWeaponWhenAiming = true,
				scopeTextureScale = 0.08f,
				scopeMaterial = RDSScopeMat,
				aimingFOV = 55,
			};

		case SightType.ACOG:
			return new SightStats()
			{
				useScopeTexture = true,
				showWeaponWhenAiming = true,
				scopeTextureScale = 0.035f,
				scopeMaterial = ACOGScopeMat,
				aimingFOV = 18
			};




		default:
			return new SightStats()
			{
				useScopeTexture = false,
				showWeaponWhenAiming = true,
				scopeTextureScale = 1,
				scopeMaterial = null,
				aimingFOV = 55,
			};
		}
	}

	/// <summary>
	/// Suppressor costs 2100; any other value, None included, falls through to 1000.
	/// </summary>
	public int GetBarrelPrice(BarrelType t)
	{
		switch (t) 
		{
		case BarrelType.Suppressor:
			return 2000+100;
		default:
			return 1000;
		}
	}

	/// <summary>
	/// The lowPoly flag only chooses between the two prefab fields; None returns null in both
	/// modes, so callers must handle null.
	/// </summary>
	public GameObject GetBarrelPrefab(BarrelType t, bool lowPoly = false)
	{
		if(lowPoly)
		{
			switch (t) 
			{
			case BarrelType.Suppressor:
				return lowpolySuppressor;
			default:
				return null;
			}
		}
		else
		{
			switch (t) 
			{
			case BarrelType.Suppressor:
				return suppressor;
			default:
				return null;
			}
		}
	}

	/// <summary>
	/// Sets a flag such as "Rifle1_BARREL_1" for a Suppressor. Because the key uses the enum's
	/// integer, reordering BarrelType would point saved purchases at other barrels.
	/// </summary>
	public void BuyBarrel(string weaponName, BarrelType t)
	{
		PlayerPrefs.SetInt(weaponName + "_BARREL_" + (int)t, 1);
	}

	/// <summary>
	/// Matching is exact and case-sensitive, so "Suppressor" returns None; this is the inverse of
	/// GetBarrelNameFromType.
	/// </summary>
	public BarrelType GetBarrelTypeFromName(string barrelName)
	{
		switch (barrelName)
		{
		case "SUPPRESSOR":
			return BarrelType.Suppressor;
		default:
			return BarrelType.None;
		}
	}

	public string GetBarrelNameFromType(BarrelType t)
	{
		switch (t) 
		{
		case BarrelType.Suppressor:
			return "SUPPRESSOR";
		default:
			return "None";
		}
	}

	/// <summary>
	/// Both lasers cost 1200; None and any other value cost 1000.
	/// </summary>
	public int GetAccessoryPrice(AccessoryType t)
	{
		switch (t) 
		{
		case AccessoryType.RedLaserSight:
			return 1100+100;
		case AccessoryType.GreenLaserSight:
			return 1100+100;
		
		default:
			return 1000;
		}
	}

	/// <summary>
	/// Red and green lasers each have their own full and low-poly prefab fields; None returns null.
	/// </summary>
	public GameObject GetAccessoryPrefab(AccessoryType t, bool lowPoly = false)
	{
		if(lowPoly)
		{
			switch (t) 
			{
			case AccessoryType.RedLaserSight:
				return lowpolyLaserSight;
			case AccessoryType.GreenLaserSight:
				return lowpolyGreenLaserSight;

			default:
				return null;
			}
		}
		else
		{
			switch (t) 
			{
			case AccessoryType.RedLaserSight:
				return laserSight;
			case AccessoryType.GreenLaserSight:
				return greenLaserSight;

			default:
				return null;
			}
		}
	}

	/// <summary>
	/// Same key scheme as BuyBarrel, e.g. GreenLaserSight on "Rifle1" writes "Rifle1_ACCESSORY_2".
	/// </summary>
	public void BuyAccessory(string weaponName, AccessoryType t)
	{
		PlayerPrefs.SetInt(weaponName + "_ACCESSORY_" + (int)t, 1);
	}

	/// <summary>
	/// The red laser goes by the plain name "LASER SIGHT"; these strings must stay identical to
	/// those in GetAccessoryNameFromType for the round trip to hold.
	/// </summary>
	public AccessoryType GetAccessoryTypeFromName(string accessoryName)
	{
		switch (accessoryName)
		{
		case "LASER SIGHT":
			return AccessoryType.RedLaserSight;

		case "GREEN LASER SIGHT":
			return AccessoryType.GreenLaserSight;

		default:
			return AccessoryType.None;
		}
	}

	public string GetAccessoryNameFromType(AccessoryType t)
	{
		switch (t) 
		{
		case AccessoryType.RedLaserSight:
			return "LASER SIGHT";

		case AccessoryType.GreenLaserSight:
			return "GREEN LASER SIGHT";

		default:
			return "None";
		}
	}

	/// <summary>
	/// The RifleScope is the cheapest sight at 200, while Kobra is the most expensive at 1750. None
	/// falls to the default of 1000.
	/// </summary>
	public int GetSightPrice(SightType t)
	{
		switch (t) 
		{
		case SightType.HOLO:
			return 1000;
		case SightType.RifleScope:
			return 200;


		case SightType.RDS:
			return 650;

		case SightType.MiniRDS:
			return 1100;

		case SightType.ACOG:
			return 1300;

		case SightType.Coyote:
			return 1700;

		case SightType.Kobra:
			return 1750;

		default:
			return 1000;
		}
	}

	/// <summary>
	/// There is no low-poly variant for sights, and None returns null.
	/// </summary>
	public GameObject GetSightPrefab(SightType t)
	{
		switch (t) 
		{
		case SightType.HOLO:
			return HOLOSight;
		case SightType.RifleScope:
			return RifleScope;

		case SightType.RDS:
			return RDSSight;

		case SightType.MiniRDS:
			return MiniRDSSight;

		case SightType.ACOG:
			return ACOGSight;

		case SightType.Coyote:
			return CoyoteSight;

		case SightType.Kobra:
			return KobraSight;
		
		default:
			return null;
		}
	}

	/// <summary>
	/// For example, ACOG has integer value 5, so buying it for "Rifle1" stores "Rifle1_SIGHT_5" =
	/// 1.
	/// </summary>
	public void BuySight(string weaponName, SightType t)
	{
		PlayerPrefs.SetInt(weaponName + "_SIGHT_" + (int)t, 1);
	}

	/// <summary>
	/// Names mix casing ("Rifle Scope", "COYOTE"); any string not matched exactly, including
	/// "None", yields SightType.None.
	/// </summary>
	public SightType GetSightTypeFromName(string sightName)
	{
		switch (sightName)
		{
		case "HOLO":
			return SightType.HOLO;
		case "Rifle Scope":
			return SightType.RifleScope;

		case "RDS":
			return SightType.RDS;

		case "Mini RDS":
			return SightType.MiniRDS;

		case "ACOG":
			return SightType.ACOG;

		case "COYOTE":
			return SightType.Coyote;

		case "KOBRA":
			return SightType.Kobra;
		
		default:
			return SightType.None;
		}
	}

	public string GetSightNameFromType(SightType t)
	{
		switch (t) 
		{
		case SightType.HOLO:
			return "HOLO";
		case SightType.RifleScope:
			return "Rifle Scope";

		case SightType.RDS:
			return "RDS";

		case SightType.MiniRDS:
			return "Mini RDS";

		case SightType.ACOG:
			return "ACOG";

		case SightType.Coyote:
			return "COYOTE";

		case SightType.Kobra:
			return "KOBRA";

		default:
			return "None";
		}
	}

	/// <summary>
	/// Walks the enum rather than the input, so each type appears at most once and None is always a
	/// candidate. For example, with possibleSights {ACOG, ACOG}, allSights is {None, ACOG}.
	/// Random.Range(0, 2) then returns 0 or 1, giving each a one-in-two chance. Because None is
	/// always included, the list is never empty and the index stays in range.
	/// </summary>
	public SightType GetRandomSight(System.Collections.Generic.List<AttachmentManager.SightType> possibleSights)
	{
		System.Collections.Generic.List<SightType> allSights = new System.Collections.Generic.List<SightType>();
		
		foreach (SightType t in System.Enum.GetValues(typeof(SightType))) 
		{
			if(possibleSights.Contains(t) || t == SightType.None)
			{
				allSights.Add(t);
			}
		}
		
		return allSights[Random.Range(0, allSights.Count)];
	}

	/// <summary>
	/// Uses the same scheme as GetRandomSight: None plus each allowed accessory, picked uniformly.
	/// </summary>
	public AccessoryType GetRandomAccessory(System.Collections.Generic.List<AccessoryType> possibleAccessories)
	{
		System.Collections.Generic.List<AccessoryType> all = new System.Collections.Generic.List<AccessoryType>();
		
		foreach (AccessoryType t in System.Enum.GetValues(typeof(AccessoryType))) 
		{
			if(possibleAccessories.Contains(t) || t == AccessoryType.None)
			{
				all.Add(t);
			}
		}
		
		return all[Random.Range(0, all.Count)];
	}

	/// <summary>
	/// BarrelType has only two values, so the result is None or, if it is allowed, Suppressor, each
	/// at one-in-two.
	/// </summary>
	public BarrelType GetRandomBarrel(System.Collections.Generic.List<BarrelType> possibleBarrels)
	{
		System.Collections.Generic.List<BarrelType> all = new System.Collections.Generic.List<BarrelType>();
		
		foreach (BarrelType t in System.Enum.GetValues(typeof(BarrelType))) 
		{
			if(possibleBarrels.Contains(t) || t == BarrelType.None)
			{
				all.Add(t);
			}
		}
		
		return all[Random.Range(0, all.Count)];
	}

	void Start () {
	}
}

/*
 * Declares the data types nested in PlayerScript: the weapon identifier enum, the gunStats record,
 * and small records for damage assists, player pings, spawn points, aim-assist candidates and
 * pending damage. gunStats gathers one weapon's tuning numbers, sounds, model references,
 * attachment choices and loadout data in one value. These types hold fields only and have no
 * methods. The public ones can be used outside PlayerScript, while the private records are
 * reachable only inside it.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.SceneManagement;
using AmplifyColor;
using UnityEngine.UI;
using ExitGames.Client.Photon;
using System.Runtime.CompilerServices;

public partial class PlayerScript : Photon.MonoBehaviour
{
    /// <summary>
    /// Members are numbered from zero in declaration order, so None is 0 and is the value of any
    /// unset field of this type. Inserting a member anywhere but the end renumbers every member
    /// after it. PrefabManager.getPlayerGunPrefab maps some of these to gun models and returns null
    /// for the rest.
    /// </summary>
    public enum WeaponType
    {
        None,
        AK12,
        RPG7,
        Saiga12K,
        M40A5,
        MP412REX,
        FAMAS,
        SCARH,
        MPX,
        M67FRAG,
        KNIFE,
        M84FLASHBANG,
        THROWINGKNIFE,
        M18SMOKEGRENADE,
        M4A1,
        MG4,
        Compact45,
        Nuke,
        ButterflyKnife,
        SRR61,
        ASVAL,
        G18,
        M320HE,
        M320DART,
        MCS870
    }

    /// <summary>
    /// Because this is a struct, assigning a gunStats or copying one out of an array into a local
    /// copies every field, so edits to the copy do not reach the original. Reference-type fields
    /// such as gunObject, the audio clips and the renderer arrays still point to the same Unity
    /// objects in both copies.
    /// </summary>
    public struct gunStats
    {
        public WeaponType weaponType;
        public float muzzleVelocity;
        public Vector3 ironSightADSEulerAngles;
        public float RPM;
        public float gunUpKick;
        public float gravity;
        public float acceleration;
        public float maxVelocity;
        public float hipMinSpread;
        public float hipMaxSpread;
        public float spreadIncrease;
        public float adsMinSpread;
        public float adsMaxSpread;
        public float adsMinSpreadMoving;
        public float gunBackKick;
        public float maxGunBackKick;
        public float explosionRadius;
        public float cameraShake;
        /// <summary>
        /// The two ammo counters use ObscuredInt from the anti-cheat library, unlike the plain int
        /// magSize and totalMags.
        /// </summary>
        public ObscuredInt ammoInMagazine;
        public ObscuredInt totalAmmo;
        public float maxDamage;
        public float minDamage;
        public float bulletCollateralVelocityMultiplier;
        public float dropoffStartMeters; //The distance where bullet damage starts to dropoff
        public float dropOffEndMeters; //The distance where the minimum damage value is.
        public float cameraUpShake;
        public float splashRangeDamageDropoff;
        public float aimAssistDistance;
        public float aimAssistAngle;
        public float aimAssistStrength;
        public Vector3 adsLocalGunPosition;
        public Vector3 ironSightGunPosition;
        public int magSize;
        public int totalMags;
        public float muzzleClimb;

        public AudioClip shootSound;
        public AudioClip reloadSound;

        //Gun model stuff
        public GameObject gunObject;
        public Transform gunTransform;
        public Light muzzleFlashLight;
        public Vector3 originalGunPosition;
        public Transform muzzleFlash;
        public Renderer[] muzzleFlashRenderers;
        public Vector3 originalMuzzleFlashScale;
        public Renderer detachableObject;
        public Animation gunAnimation;
        public Animator gunAnimator;
        public bool hasShellReloading;
        public float firstShotRecoilMultiplier;
        public float cameraBackKick;
        public Vector3 originalGunEulerAngles;
        public int projectilesPerShot;
        public float chanceToDismemberEnemy;
        public float reloadAnimationTime;
        public bool semiAuto;
        public float adsFOV;
        public bool hasFireAnimation;
        public bool isExplosive;
        public Vector2 sprintRotationChange;
        public Vector3 sprintPositionChange;

        public int smokeSystemsPerShot;
        public Transform ejectionPoint;
        public ShellType shellType;
        public float recoilTime;
        public Transform muzzlePoint;
        public bool available;
        public string weaponName;

        public float adsRecoilMult;
        public bool isShotgun;
        public float chamberTime;

        public bool useScopeTexture;
        public bool showGunWithScopeTexture;
        public float scopeTextureScale;
        public Material scopeMaterial;
        public AudioClip clearChamberSound;
        public bool requiresClearChamber;
        public GunCustomizeScript gunCustomizeScript;
        public CamoManager.CamoType camoType;
        public AttachmentManager.SightType sightType;
        public AttachmentManager.AccessoryType accessoryType;
        public AttachmentManager.BarrelType barrelType;
        public float recoilStability;
        public bool isPrimary;
        public int price;
    }

    /// <summary>
    /// Records a player who dealt damage, the accumulated amount, and the time the last hit landed.
    /// </summary>
    public struct killAssistDamager
    {
        public PlayerScript damager;
        public float damageAmount;
        public float timeLastDamaged;
    }

   private struct pingPlayer
    {
        public PlayerScript player;
        public PhotonPlayer photonPlayer;
        /// <summary>
        /// The ping is stored as a 16-bit short, so it cannot exceed 32767.
        /// </summary>
        public short ping;
    }

    private struct teamSpawnPoint
    {
        public int index;
        public int numPlayersLookingAt;
    }

    private struct aimAssistTarget
    {
        public PlayerScript player;
        public float distanceTo;
        public float angleTo;
        public float weight;
    }

    /// <summary>
    /// weaponHurtWith reuses WeaponType, so a record whose weapon was never set reads as None.
    /// </summary>
    private struct damageToPlayer
    {
        public float damage;
        public PlayerScript damager;
        public Vector3 localHitPoint;
        public WeaponType weaponHurtWith;
    }
}

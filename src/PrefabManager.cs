/*
 * Holds prefab and material references set on the component and publishes itself through the
 * static Instance in Awake. Other scripts can then spawn ragdolls, effects, UI items and gun
 * models without holding their own references. Two lookups turn a weapon enum into a gun model
 * prefab, one for EnemyScript types and one for PlayerScript types, and both return null for any
 * type that has no case.
 */
using UnityEngine;

public class PrefabManager : MonoBehaviour {

    /// <summary>
    /// Instance is set in Awake, so another object reading it in its own Awake may see null, and a
    /// second PrefabManager would replace the first.
    /// </summary>
    public static PrefabManager Instance;
    public GameObject enemyRagdoll;
    public GameObject headlessEnemyRagdoll;
    public GameObject leglessEnemyRagdoll;
    public GameObject blownUpEnemyRagdoll;
    public GameObject heavyEnemyRagdoll;
    public GameObject russianInfantryRagdoll;
    public GameObject enemyHead;
    public GameObject enemyLowerLeg;
    public GameObject enemyLowerArm;
    public GameObject bloodEffect;
    public GameObject bigBloodEffect;
    public GameObject smokeShootParticles;
    public GameObject teammateSkin;
    public GameObject ruInfantrySkin;
    public GameObject enemySkin;
    public GameObject heavyEnemySkin;
    public GameObject allyRagdoll;
    public GameObject enemy;
    public GameObject heavyEnemy;
    public GameObject ally;
    public GameObject gibs;
    public GameObject animatedMuzzleFlash;
    public GameObject muzzleFlashParticles;
    public GameObject thirdPersonWeapon;

    public GameObject ak47Gun;
    public GameObject m16Gun;
    public GameObject Spas12Gun;
    public GameObject saiga12KGun;
    public GameObject srr61Gun;
    public GameObject sniperRifleGun;
    public GameObject ump45Gun;
    public GameObject rpg7Gun;
    public GameObject mpxGun;
    public GameObject famasGun;
    public GameObject m4a1Gun;
    public GameObject compact45Gun;
    public GameObject ak12Gun;
    public GameObject m40a5Gun;
    public GameObject scarhGun;
    public GameObject mp412rexGun;
    public GameObject mg4Gun;
    public GameObject asvalGun;
    public GameObject lowpolyButterflyKnife;

    public GameObject minimapItem;
    public GameObject tabListItem;
    public GameObject shell;
    public GameObject roundOverStats;
    public GameObject magazine;
    public GameObject flagUI;
    public GameObject flashbangExplosion;
    public GameObject m84Flashbang;
    public GameObject m18SmokeGrenade;
    public GameObject smokeGrenadeExplosion;
    public GameObject thrownKnife;

    public Material[] bloodSplatterMaterials;
    public GameObject loadingMapPrefab;

    /// <summary>
    /// SniperRifle maps to m40a5Gun. RPG7, FAMAS, MP412REX, SCARH and MPX return the same prefabs
    /// as their PlayerScript counterparts.
    /// </summary>
    public GameObject getGunPrefab(EnemyScript.WeaponType type)
    {
        switch(type)
        {
            case EnemyScript.WeaponType.AK47:
                return ak47Gun;
            case EnemyScript.WeaponType.M16:
                return m16Gun;
            case EnemyScript.WeaponType.SPAS12:
                return Spas12Gun;
            case EnemyScript.WeaponType.SniperRifle:
                return m40a5Gun;
            case EnemyScript.WeaponType.UMP45:
                return ump45Gun;
            case EnemyScript.WeaponType.RPG7:
                return rpg7Gun;
            case EnemyScript.WeaponType.FAMAS:
                return famasGun;
            case EnemyScript.WeaponType.MP412REX:
                return mp412rexGun;
            case EnemyScript.WeaponType.SCARH:
                return scarhGun;
            case EnemyScript.WeaponType.MPX:
                return mpxGun;
        }
        return null;
    }
    /// <summary>
    /// Has cases for 14 player types. None, M67FRAG, KNIFE, M84FLASHBANG, THROWINGKNIFE,
    /// M18SMOKEGRENADE, Nuke, G18, M320HE, M320DART and MCS870 all return null, so callers must
    /// handle null for these.
    /// </summary>
    public GameObject getPlayerGunPrefab(PlayerScript.WeaponType type)
    {
        switch (type)
        {
            case PlayerScript.WeaponType.AK12:
                return ak12Gun;
            case PlayerScript.WeaponType.FAMAS:
                return famasGun;
            case PlayerScript.WeaponType.M40A5:
                return m40a5Gun;
            case PlayerScript.WeaponType.SRR61:
                return srr61Gun;
            case PlayerScript.WeaponType.Saiga12K:
                return saiga12KGun;
            case PlayerScript.WeaponType.MP412REX:
                return mp412rexGun;
            case PlayerScript.WeaponType.SCARH:
                return scarhGun;
            case PlayerScript.WeaponType.RPG7:
                return rpg7Gun;
            case PlayerScript.WeaponType.MPX:
                return mpxGun;
            case PlayerScript.WeaponType.M4A1:
                return m4a1Gun;
            case PlayerScript.WeaponType.MG4:
                return mg4Gun;
            case PlayerScript.WeaponType.ASVAL:
                return asvalGun;
            case PlayerScript.WeaponType.Compact45:
                return compact45Gun;
            case PlayerScript.WeaponType.ButterflyKnife:
                return lowpolyButterflyKnife;
        }
        return null;
    }

    void Awake()
    {
        Instance = this;
    }
}

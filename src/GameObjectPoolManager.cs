/*
 * Keeps two pools of scene objects. The first is a set of per-type limited pools: Start
 * pre-instantiates each PoolObjectType up to its cap, and CreateLimitedObject then recycles the
 * oldest entry of that type's list in first-in, first-out order, moving it and restarting its own
 * scripts. The second is a name-matched pool in ObjectList, used through CreateObject and
 * DestroyObject, which reuses any inactive instance of a prefab and grows without a cap while
 * WillGrow is true. Awake publishes the instance in the static current, and the prefill reads
 * prefabs from several other singletons, which must already be assigned when Start runs.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameObjectPoolManager : MonoBehaviour
{
    /// <summary>
    /// Each value needs a case in GetObjectPrefab, GetMaxCountForType and the list switch of
    /// CreateLimitedObject, because FillLimitedLists walks every value of this enum at Start.
    /// </summary>
    public enum PoolObjectType {
        BulletHole,
        BloodSplatter,
        Shell,
        SmokeShotParticles,
        BloodParticleSystem,
        Magazine,
        MuzzleFlashParticles,
        KillLogItem,
        LowPolyGreenLaserSight,
        LowPolyRedLaserSight,
        LowPolySuppressor,
        BigBloodParticleSystem,
        AnimatedMuzzleFlash,
        PopupMenuItem,
        HeavyEnemyRagdoll,
        RussianInfantryRagdoll,
        TeammateRagdoll,
        ThirdPersonWeapon,
        Gibs
    }

    #region max_count
    /// <summary>
    /// Each cap is both how many objects Start pre-creates for its type and the most that type's
    /// list ever holds, so the prefill alone creates 40 bullet holes, 160 blood splatters and so
    /// on.
    /// </summary>
    private const int maxBulletHoles = 40;
    private const int maxBloodSplatters = 160;
    private const int maxShells = 12;
    private const int maxSmokeShotParticles = 25;
    private const int maxBloodParticleSystems = 20;
    private const int maxBigBloodParticleSystems = 10;
    private const int maxMagazines = 10;
    private const int maxMuzzleFlashParticles = 25;
    private const int maxKillLogItems = 15;
    private const int maxLowPolyGreenLaserSights = 20;
    private const int maxLowPolyRedLaserSights = 20;
    private const int maxLowPolySuppressors = 20;
    private const int maxAnimatedMuzzleFlashes = 5;
    private const int maxPopupMenuItems = 15;
    private const int maxHeavyEnemyRagdolls = 4;
    private const int maxRussianInfantryRagdolls = 4;
    private const int maxTeammateRagdolls = 5;
    private const int maxThirdPersonWeapons = 20;
    private const int maxGibs = 10;
    #endregion

    /// <summary>
    /// Static handle assigned in Awake; if several managers exist, the last one to wake replaces
    /// the earlier ones.
    /// </summary>
    public static GameObjectPoolManager current;

    /// <summary>
    /// Pool for CreateObject only; the limited lists below are separate and never searched by it.
    /// Destroyed entries are pruned lazily during CreateObject's scan.
    /// </summary>
    public List<GameObject> ObjectList = new List<GameObject>();

    /// <summary>
    /// Per-type FIFO lists for CreateLimitedObject: index 0 is the next object to recycle, and the
    /// end holds the most recently placed one.
    /// </summary>
    private List<GameObject> bulletHoles = new List<GameObject>(), bloodSplatters = new List<GameObject>(), shells = new List<GameObject>();
    private List<GameObject> smokeShotParticles = new List<GameObject>();
    private List<GameObject> bloodParticleSystems = new List<GameObject>(), bigBloodParticleSystems = new List<GameObject>();
    private List<GameObject> magazines = new List<GameObject>();
    private List<GameObject> muzzleFlashParticles = new List<GameObject>();
    private List<GameObject> killLogItems = new List<GameObject>();
    private List<GameObject> lowPolyGreenLaserSights = new List<GameObject>();
    private List<GameObject> lowPolyRedLaserSights = new List<GameObject>();
    private List<GameObject> lowPolySuppressors = new List<GameObject>();
    private List<GameObject> animatedMuzzleFlashes = new List<GameObject>();
    private List<GameObject> popupMenuItems = new List<GameObject>();
    private List<GameObject> heavyEnemyRagdolls = new List<GameObject>();
    private List<GameObject> russianInfantryRagdolls = new List<GameObject>();
    private List<GameObject> teammateRagdolls = new List<GameObject>();
    private List<GameObject> thirdPersonWeapons = new List<GameObject>();
    private List<GameObject> gibs = new List<GameObject>();

    /// <summary>
    /// When false, CreateObject returns null instead of instantiating once no inactive match
    /// exists.
    /// </summary>
    public bool WillGrow = true;

    public void Awake() {
        current = this;
    }

    /// <summary>
    /// Runs after the Awake of every scene object, so Instance fields set in other components'
    /// Awake are available to GetObjectPrefab here.
    /// </summary>
    private void Start() {
        FillLimitedLists();
    }

    #region pooling functions
    /// <summary>
    /// Reads the other managers' Instance fields on every call, so it fails if one of them is not
    /// set yet. Only FillList uses it; the reuse path ignores the prefab.
    /// </summary>
    private GameObject GetObjectPrefab(PoolObjectType type) {
        switch(type) {
            case PoolObjectType.BulletHole: return GameManager.Instance.bulletHole;
            case PoolObjectType.BloodSplatter: return GameManager.Instance.bloodSplatterPrefab;
            case PoolObjectType.Shell: return PrefabManager.Instance.shell;
            case PoolObjectType.SmokeShotParticles: return PrefabManager.Instance.smokeShootParticles;
            case PoolObjectType.BloodParticleSystem: return PrefabManager.Instance.bloodEffect;
            case PoolObjectType.BigBloodParticleSystem: return PrefabManager.Instance.bigBloodEffect;
            case PoolObjectType.Magazine: return PrefabManager.Instance.magazine;
            case PoolObjectType.MuzzleFlashParticles: return PrefabManager.Instance.muzzleFlashParticles;
            case PoolObjectType.KillLogItem: return KillLogScript.Instance.itemPrefab;
            case PoolObjectType.LowPolyGreenLaserSight: return AttachmentManager.Instance.GetAccessoryPrefab(AttachmentManager.AccessoryType.GreenLaserSight, true);
            case PoolObjectType.LowPolyRedLaserSight: return AttachmentManager.Instance.GetAccessoryPrefab(AttachmentManager.AccessoryType.RedLaserSight, true);
            case PoolObjectType.LowPolySuppressor: return AttachmentManager.Instance.GetBarrelPrefab(AttachmentManager.BarrelType.Suppressor, true);
            case PoolObjectType.AnimatedMuzzleFlash: return PrefabManager.Instance.animatedMuzzleFlash;
            case PoolObjectType.PopupMenuItem: return PopupMenuScript.Instance.popupMenuItemPrefab;
            case PoolObjectType.HeavyEnemyRagdoll: return PrefabManager.Instance.heavyEnemyRagdoll;
            case PoolObjectType.RussianInfantryRagdoll: return PrefabManager.Instance.russianInfantryRagdoll;
            case PoolObjectType.TeammateRagdoll: return PrefabManager.Instance.allyRagdoll;
            case PoolObjectType.ThirdPersonWeapon: return PrefabManager.Instance.thirdPersonWeapon;
            case PoolObjectType.Gibs: return PrefabManager.Instance.gibs;
            default: return null;
        }
    }

    /// <summary>
    /// Returns the type's cap, or 0 for a value without a case.
    /// </summary>
    private int GetMaxCountForType(PoolObjectType type) {
        int maxCount = 0;
        switch (type) {
            case PoolObjectType.BulletHole: maxCount = maxBulletHoles; break;
            case PoolObjectType.BloodSplatter: maxCount = maxBloodSplatters; break;
            case PoolObjectType.Shell: maxCount = maxShells; break;
            case PoolObjectType.SmokeShotParticles: maxCount = maxSmokeShotParticles; break;
            case PoolObjectType.BloodParticleSystem: maxCount = maxBloodParticleSystems; break;
            case PoolObjectType.BigBloodParticleSystem: maxCount = maxBigBloodParticleSystems; break;
            case PoolObjectType.Magazine: maxCount = maxMagazines; break;
            case PoolObjectType.MuzzleFlashParticles: maxCount = maxMuzzleFlashParticles; break;
            case PoolObjectType.KillLogItem: maxCount = maxKillLogItems; break;
            case PoolObjectType.LowPolyGreenLaserSight: maxCount = maxLowPolyGreenLaserSights; break;
            case PoolObjectType.LowPolyRedLaserSight: maxCount = maxLowPolyRedLaserSights; break;
            case PoolObjectType.LowPolySuppressor: maxCount = maxLowPolySuppressors; break;
            case PoolObjectType.AnimatedMuzzleFlash: maxCount = maxAnimatedMuzzleFlashes; break;
            case PoolObjectType.PopupMenuItem: maxCount = maxPopupMenuItems; break;
            case PoolObjectType.HeavyEnemyRagdoll: maxCount = maxHeavyEnemyRagdolls; break;
            case PoolObjectType.RussianInfantryRagdoll: maxCount = maxRussianInfantryRagdolls; break;
            case PoolObjectType.TeammateRagdoll: maxCount = maxTeammateRagdolls; break;
            case PoolObjectType.ThirdPersonWeapon: maxCount = maxThirdPersonWeapons; break;
            case PoolObjectType.Gibs: maxCount = maxGibs; break;
            default: maxCount = 0; break;
        }

        return maxCount;
    }

    /// <summary>
    /// Pre-creates the type's full quota at the origin through CreateLimitedObject, so the list is
    /// full when this returns and later requests for the type recycle rather than instantiate,
    /// until a destroyed entry frees a slot.
    /// </summary>
    private void FillList(PoolObjectType type) {
        int maxCount = GetMaxCountForType(type);
        for (int i = 0; i < maxCount; i++) {
            GameObject newGO = CreateLimitedObject(type, GetObjectPrefab(type), Vector3.zero, Quaternion.identity);

            // Blood, big blood and muzzle-flash particle systems stay active after prefill; the
            // reuse branch restarts the two blood systems with only a
            // ParticleSystemDecayScript.OnEnable call and never activates them.
            if(type != PoolObjectType.BloodParticleSystem && type != PoolObjectType.BigBloodParticleSystem && type != PoolObjectType.MuzzleFlashParticles) {
                newGO.SetActive(false);
            }

            // Kill-log and popup-menu items go under their panel's content transform; the reuse
            // branch never reparents these two types, so they stay there.
            if (type == PoolObjectType.KillLogItem)
                newGO.transform.SetParent(KillLogScript.Instance.content);
            else if (type == PoolObjectType.PopupMenuItem)
                newGO.transform.SetParent(PopupMenuScript.Instance.content);
        }
    }

    private void FillLimitedLists() {
        // Enum.GetValues yields every declared value, so each type is filled in declaration order.
        foreach (PoolObjectType type in System.Enum.GetValues(typeof(PoolObjectType))) {
            FillList(type);
        }
    }

    /// <summary>
    /// Returns a new instance while the type's list is below its limit; after that prefab is ignored
    /// and the oldest object is moved to position and rotation and restarted. Example: the 41st
    /// bullet hole reuses the first one. An unmapped type returns null.
    /// </summary>
    public GameObject CreateLimitedObject(PoolObjectType type, GameObject prefab, Vector3 position, Quaternion rotation) {
        // These list fields are changed only inside this method.
        List<GameObject> list = null;
        int maxCount = GetMaxCountForType(type);

        switch(type) {
            case PoolObjectType.BulletHole: list = bulletHoles; break;
            case PoolObjectType.BloodSplatter: list = bloodSplatters; break;
            case PoolObjectType.Shell: list = shells; break;
            case PoolObjectType.SmokeShotParticles: list = smokeShotParticles; break;
            case PoolObjectType.BloodParticleSystem: list = bloodParticleSystems; break;
            case PoolObjectType.BigBloodParticleSystem: list = bigBloodParticleSystems; break;
            case PoolObjectType.Magazine: list = magazines; break;
            case PoolObjectType.MuzzleFlashParticles: list = muzzleFlashParticles; break;
            case PoolObjectType.KillLogItem: list = killLogItems; break;
            case PoolObjectType.LowPolyGreenLaserSight: list = lowPolyGreenLaserSights; break;
            case PoolObjectType.LowPolyRedLaserSight: list = lowPolyRedLaserSights; break;
            case PoolObjectType.LowPolySuppressor: list = lowPolySuppressors; break;
            case PoolObjectType.AnimatedMuzzleFlash: list = animatedMuzzleFlashes; break;
            case PoolObjectType.PopupMenuItem: list = popupMenuItems; break;
            case PoolObjectType.HeavyEnemyRagdoll: list = heavyEnemyRagdolls; break;
            case PoolObjectType.RussianInfantryRagdoll: list = russianInfantryRagdolls; break;
            case PoolObjectType.TeammateRagdoll: list = teammateRagdolls; break;
            case PoolObjectType.ThirdPersonWeapon: list = thirdPersonWeapons; break;
            case PoolObjectType.Gibs: list = gibs; break;
            default: 
                return null;
        }

        // Fresh instances use the caller's prefab; with the lists prefilled in Start, this branch
        // runs during play only after destroyed entries have been dropped.
        if (list.Count < maxCount) {
            GameObject newGO = Instantiate(prefab, position, rotation);
            list.Add(newGO);
            return newGO;
        } else {
            // A destroyed GameObject compares equal to null in Unity. Dropping it lowers Count
            // below the cap, so the recursive call instantiates a replacement from prefab. Only
            // the head is checked; destroyed entries further back are dropped when they reach
            // index 0.
            if (list[0] == null) {
                list.RemoveAt(0);
                return CreateLimitedObject(type, prefab, position, rotation);
            } else {
                Transform transform = null;

                // This local hides the inherited Component.transform, which is why the parent
                // assignment below writes this.transform to mean the manager.
                transform = list[0].transform;
                transform.position = position;
                transform.rotation = rotation;

                // assign parent for game objects (excluding ui)
                if (type != PoolObjectType.KillLogItem && type != PoolObjectType.PopupMenuItem) {
                    // World objects are moved under the manager's own parent, becoming its
                    // siblings.
                    transform.SetParent(this.transform.parent);
                }

                // move the reused object to the end of this object list
                list.RemoveAt(0);
                // Example with shells: the list holds s1..s12; a request moves s1 to the given
                // pose and the list becomes s2..s12, s1, so the next request takes s2.
                list.Add(transform.gameObject);

                // extras
                switch (type) {
                    // Unity calls OnEnable only on the inactive-to-active transition, so types
                    // whose objects may still be active call their script's OnEnable directly to
                    // restart decay or ragdoll state.
                    case PoolObjectType.BulletHole: transform.gameObject.SetActive(true); break; // Just re-enable object
                    case PoolObjectType.KillLogItem: transform.gameObject.SetActive(true); break; // Just re-enable object
                    case PoolObjectType.BloodSplatter: 
                        transform.gameObject.SetActive(true);
                        transform.GetComponent<DecayScript>().OnEnable(); 
                        break;
                    case PoolObjectType.Shell:
                        if (!transform.gameObject.activeSelf)
                            transform.gameObject.SetActive(true);
                        transform.GetComponent<DecayScript>().OnEnable();
                        break;
                    case PoolObjectType.LowPolyGreenLaserSight: transform.gameObject.SetActive(true); break; // Just re-enable object
                    case PoolObjectType.LowPolyRedLaserSight: transform.gameObject.SetActive(true); break; // Just re-enable object
                    case PoolObjectType.LowPolySuppressor: transform.gameObject.SetActive(true); break; // Just re-enable object
                    case PoolObjectType.SmokeShotParticles:
                        transform.gameObject.SetActive(true);
                        transform.GetComponent<ParticleSystemDecayScript>().OnEnable(); 
                        break;
                    // No SetActive here, since these systems are left active at prefill; only the
                    // decay script is restarted.
                    case PoolObjectType.BloodParticleSystem: transform.GetComponent<ParticleSystemDecayScript>().OnEnable(); break;
                    case PoolObjectType.BigBloodParticleSystem: transform.GetComponent<ParticleSystemDecayScript>().OnEnable(); break;
                    case PoolObjectType.Magazine:
                        transform.gameObject.SetActive(true);
                        transform.GetComponent<DecayScript>().OnEnable(); 
                        break;
                    case PoolObjectType.MuzzleFlashParticles:
                        if (!transform.gameObject.activeSelf)
                            transform.gameObject.SetActive(true);
                        transform.GetComponent<ParticleSystemDecayScript>().OnEnable();
                        break;
                    case PoolObjectType.AnimatedMuzzleFlash:
                        // Turning the object off and on makes Unity run OnDisable and OnEnable on
                        // its components even if the flash was still showing, restarting it.
                        transform.gameObject.SetActive(false);
                        transform.gameObject.SetActive(true);
                        break;
                    case PoolObjectType.PopupMenuItem: transform.gameObject.SetActive(true); break;
                    // Exactly one OnEnable runs: Unity's on activation, or otherwise the explicit
                    // call on the already-active object. The other two ragdoll types and
                    // third-person weapons follow the same pattern.
                    case PoolObjectType.HeavyEnemyRagdoll:
                        if (!transform.gameObject.activeSelf) {
                            transform.gameObject.SetActive(true);
                        } else
                            transform.GetComponent<EnemyRagdollScript>().OnEnable();
                        break;
                    case PoolObjectType.RussianInfantryRagdoll:
                        if (!transform.gameObject.activeSelf) {
                            transform.gameObject.SetActive(true);
                        } else
                            transform.GetComponent<EnemyRagdollScript>().OnEnable();
                        break;
                    case PoolObjectType.TeammateRagdoll:
                        if (!transform.gameObject.activeSelf) {
                            transform.gameObject.SetActive(true);
                        } else
                            transform.GetComponent<EnemyRagdollScript>().OnEnable();
                        break;
                    case PoolObjectType.ThirdPersonWeapon:
                        if (!transform.gameObject.activeSelf) {
                            transform.gameObject.SetActive(true);
                        } else
                            transform.GetComponent<GunScript>().OnEnable();
                        break;
                    case PoolObjectType.Gibs:
                        if (!transform.gameObject.activeSelf) {
                            transform.gameObject.SetActive(true);
                        }
                        // Reset runs whether or not the object was just activated; it rescatters
                        // the pieces and restarts the 5 s hide timer.
                        transform.GetComponent<Gibs>().Reset();
                        break;
                    default: break;
                }

                return transform.gameObject;
            }
        }
    }
    #endregion

    /// <summary>
    /// Reuses an inactive object whose name equals the prefab's name or that name plus "(Clone)", the
    /// suffix Instantiate adds. justCreate skips the search and only grows, if WillGrow allows it.
    /// </summary>
    public GameObject CreateObject(GameObject prefab, Vector3 position, Quaternion rotation, bool justCreate = false) {
        // Linear scan for the first inactive object whose name matches the prefab.
        if (!justCreate) {
            for (int i = 0; i < ObjectList.Count; i++) {
                // Destroyed entries test false; removing one and stepping i back keeps the
                // following entry from being skipped.
                if (!ObjectList[i]) {
                    ObjectList.RemoveAt(i);
                    i--;
                } else {
                    string objectName = ObjectList[i].name;
                    string prefabName = prefab.name;
                    // Example: a prefab named Crate matches Crate and Crate(Clone), but not
                    // Crate(Clone)(Clone) or Crate 1.
                    if (string.CompareOrdinal(objectName, prefabName) == 0 || string.CompareOrdinal(objectName, prefabName + "(Clone)") == 0) {
                        // Active matches are in use and are passed over; a free match is activated
                        // before it is moved and reparented under the manager's parent.
                        if (ObjectList[i].activeSelf == false) {
                            ObjectList[i].SetActive(true);
                            ObjectList[i].transform.position = position;
                            ObjectList[i].transform.rotation = rotation;
                            ObjectList[i].transform.SetParent(this.transform.parent);
                            return ObjectList[i];
                        }
                    }
                }
            }
        }

        // Reached when there is no reusable match or when justCreate is set; new instances are
        // tracked, so later calls can reuse them once DestroyObject deactivates them.
        if (WillGrow == true) {
            GameObject newObject = Instantiate(prefab, position, rotation);
            ObjectList.Add(newObject);
            return newObject;
        }

        // Callers get null when nothing is free and growth is off.
        return null;
    }

    /// <summary>
    /// Only deactivates; the object stays in whichever list holds it, so CreateObject can hand it
    /// out again.
    /// </summary>
    public void DestroyObject(GameObject pooledObject) {
        pooledObject.SetActive(false);
    }
}

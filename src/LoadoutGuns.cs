/*
 * Maps a weapon's display name to its loadout prefab through a static singleton that Awake sets.
 * GetGunPrefabWithName is an instance method but reads every prefab from singleton. It therefore
 * returns the same result whichever instance it is called on, and throws a NullReferenceException
 * if called before any instance has woken.
 */
using UnityEngine;

public class LoadoutGuns : MonoBehaviour {
    public static LoadoutGuns singleton;

    public GameObject loadoutM4A1;
    public GameObject loadoutAK12;
    public GameObject loadoutFAMAS;
    public GameObject loadoutM40A5;
    public GameObject loadoutSRR61;
    public GameObject loadoutSaiga12K;
    public GameObject loadoutMP412Rex;
    public GameObject loadoutSCARH;
    public GameObject loadoutMPX;
    public GameObject loadoutCompact45;
    public GameObject loadoutRPG7;
    public GameObject loadoutMG4;
    public GameObject loadoutASVAL;
    public GameObject loadoutButterflyKnife;
    public GameObject loadoutM67Frag;
    public GameObject loadoutM84Flashbang;
    public GameObject loadoutM18SmokeGrenade;
    public GameObject loadoutThrowingKnife;
    public GameObject loadoutG18;
    public GameObject loadoutM320HE;
    public GameObject loadout870MCS;

    public GameObject GetGunPrefabWithName(string gunName)
    {
        // Names must match exactly, including upper case, spaces and hyphens. Anything else, null
        // included, falls to the default and returns the AK-12 prefab.
        switch (gunName)
        {
            case "M4A1":
                return singleton.loadoutM4A1;
            case "AK-12":
                return singleton.loadoutAK12;
            case "FAMAS":
                return singleton.loadoutFAMAS;
            case "M40A5":
                return singleton.loadoutM40A5;
            case "SRR-61":
                return singleton.loadoutSRR61;
            case "SAIGA 12K":
                return singleton.loadoutSaiga12K;
            case "MP412 REX":
                return singleton.loadoutMP412Rex;
            case "SCAR-H":
                return singleton.loadoutSCARH;
            case "870 MCS":
                return singleton.loadout870MCS;
            case "RPG-7V2":
                return singleton.loadoutRPG7;
            case "M320 HE":
                return singleton.loadoutM320HE;
            // Both M320 variants share the HE prefab, so the two names return the same object.
            case "M320 DART":
                return singleton.loadoutM320HE;
            case "MPX":
                return singleton.loadoutMPX;
            case "COMPACT .45":
                return singleton.loadoutCompact45;
            case "MG4":
                return singleton.loadoutMG4;
            case "G18":
                return singleton.loadoutG18;
            case "AS VAL":
                return singleton.loadoutASVAL;
            case "BUTTERFLY KNIFE":
                return singleton.loadoutButterflyKnife;
            case "M67 FRAG":
                return singleton.loadoutM67Frag;
            case "M84 FLASHBANG":
                return singleton.loadoutM84Flashbang;
            case "M18 SMOKE GRENADE":
                return singleton.loadoutM18SmokeGrenade;
            case "THROWING KNIFE":
                return singleton.loadoutThrowingKnife;
            default:
                return singleton.loadoutAK12;
        }
    }

    void Awake()
    {
        // With several instances the last one to wake wins, and its fields are the ones every
        // lookup returns.
        singleton = this;
    }
}

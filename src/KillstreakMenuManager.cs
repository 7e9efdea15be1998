/*
 * Drives the killstreak selection menu: it builds one clickable item per killstreak type, loads
 * the equipped killstreaks of the active loadout from PlayerPrefs, and keeps the slot images, item
 * highlights and description panel in step with them. Selecting an item calls
 * ShowKillstreakDescription, which records it as activeKillstreak, and SetInSlot and
 * StopUsingKillstreak then change currentKillstreaks, save it and redraw. Awake must run before
 * any KillstreakUIItem registers itself, since it creates the dictionary those items add to.
 */
#pragma warning disable 618, 108
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class KillstreakMenuManager : MonoBehaviour {
  public static KillstreakMenuManager singleton;

  public GameObject useKillstreak;
  public Text killstreakName;
  public Text killstreakDescription;
  public Text killstreakPrice;

  public Transform killstreakUIItemsParent;
  public GameObject killstreakUIItemPrefab;

  /// <summary>
  /// Slot images, read at indexes 0 to 2 by RefreshKillstreakSlots, so at least three entries are
  /// needed.
  /// </summary>
  public Image[] killstreaks;

  public GameObject setInFirstSlot;
  public GameObject setInSecondSlot;
  public GameObject setInThirdSlot;

  /// <summary>
  /// Equipped killstreaks of the active loadout in slot order; entries read as None are dropped
  /// when loading.
  /// </summary>
  List<KillstreakManager.Killstreak> currentKillstreaks;

  public Dictionary<KillstreakManager.Killstreak, KillstreakUIItem> killstreakUIItems;

  int activeLoadout;

  /// <summary>
  /// The killstreak last shown in the description panel, which is the one SetInSlot and
  /// StopUsingKillstreak act on.
  /// </summary>
  KillstreakManager.Killstreak activeKillstreak;

  void Awake() {
    singleton = this;

    killstreakUIItems = new Dictionary<KillstreakManager.Killstreak, KillstreakUIItem>();
    currentKillstreaks = new List<KillstreakManager.Killstreak>();
  }

  void Start() {
    killstreakName.text = string.Empty;
    killstreakDescription.text = string.Empty;
    killstreakPrice.text = string.Empty;
    setInFirstSlot.SetActive(false);
    setInSecondSlot.SetActive(false);
    setInThirdSlot.SetActive(false);

    PopulateKillstreakUIItems();
    LoadKillstreaks();
    RefreshKillstreakSlots();
    RefreshKillstreakUIItemColors();
    // Selects the first child of the items parent so the panel starts filled rather than blank.
    ShowKillstreakDescription(killstreakUIItemsParent.GetChild(0).GetComponent<KillstreakUIItem>().killstreakType);
    RefreshKillstreakSlots();
    // Reloads for the loadout chosen in LoadoutManager; the earlier calls ran with activeLoadout
    // still at its default of 0.
    SetActiveLoadout(LoadoutManager.Instance.activeLoadout);
  }

  public void SetActiveLoadout(int loadout) {
    activeLoadout = loadout;
    // A fresh list, so LoadKillstreaks appends to an empty one instead of mixing two loadouts.
    currentKillstreaks = new List<KillstreakManager.Killstreak>();
    killstreakName.text = string.Empty;
    killstreakDescription.text = string.Empty;
    killstreakPrice.text = string.Empty;
    setInFirstSlot.SetActive(false);
    setInSecondSlot.SetActive(false);
    setInThirdSlot.SetActive(false);
    LoadKillstreaks();
    RefreshKillstreakSlots();
    RefreshKillstreakUIItemColors();
    ShowKillstreakDescription(killstreakUIItemsParent.GetChild(0).GetComponent<KillstreakUIItem>().killstreakType);
    RefreshKillstreakSlots();
  }

  void PopulateKillstreakUIItems() {
    foreach (KillstreakManager.Killstreak killstreak in System.Enum.GetValues(typeof(KillstreakManager.Killstreak))) {
      if (killstreak == KillstreakManager.Killstreak.None)  continue;
      GameObject killstreakUIItemGameObject = Instantiate(killstreakUIItemPrefab);
      killstreakUIItemGameObject.transform.SetParent(killstreakUIItemsParent);
      killstreakUIItemGameObject.GetComponent<KillstreakUIItem>().SetKillstreakType(killstreak);
      // SetParent keeps world-space placement by default, so local scale and position are reset
      // here.
      killstreakUIItemGameObject.GetComponent<RectTransform>().localScale = Vector3.one;
      killstreakUIItemGameObject.GetComponent<RectTransform>().localPosition = Vector3.zero;
    }
  }

  void LoadKillstreaks() {
    for (int i = 0; i < 3; ++i) {
      // Keys combine loadout and slot, so loadout 1 slot 2 reads "1killstreak2"; a key never
      // written yields 0.
      KillstreakManager.Killstreak killstreak = (KillstreakManager.Killstreak)PlayerPrefs.GetInt(activeLoadout + "killstreak" + i);
      if (killstreak != KillstreakManager.Killstreak.None) {
        currentKillstreaks.Add(killstreak);
      }
    }
  }

  void SaveAllKillstreaks() {
    // Clears eight slot keys for this loadout, more than the three LoadKillstreaks reads, before
    // writing the list back.
    for (int i = 0; i < 8; ++i) {
      PlayerPrefs.SetInt(activeLoadout + "killstreak" + i, 0);
    }
    // Keys follow list index, so after a removal the later killstreaks are stored one slot lower.
    for (int i = 0; i < currentKillstreaks.Count; ++i) {
      KillstreakManager.Killstreak killstreak = (KillstreakManager.Killstreak)PlayerPrefs.GetInt(activeLoadout + "killstreak" + i);
      if (killstreak == KillstreakManager.Killstreak.None){
        PlayerPrefs.SetInt(activeLoadout + "killstreak" + i, (int)currentKillstreaks[i]);
      }
    }
  }
    
  public void SetInSlot(int slotNumber) {
    // A killstreak is never placed twice. slotNumber overwrites an existing entry; past the last
    // entry (after a StopUsingKillstreak) it fills the next free slot.
    if (!currentKillstreaks.Contains(activeKillstreak)) {
      if (slotNumber < currentKillstreaks.Count) currentKillstreaks[slotNumber] = activeKillstreak;
      else currentKillstreaks.Add(activeKillstreak);
      SaveAllKillstreaks();
    }
    RefreshKillstreakSlots();
    RefreshKillstreakUIItemColors();
    ShowKillstreakDescription(activeKillstreak);
    // Lets LoadoutManager redraw its own killstreak display after the change.
    LoadoutManager.Instance.RefreshKillstreaks();
  }

  public void StopUsingKillstreak() {
    if (currentKillstreaks.Contains(activeKillstreak)) {
      currentKillstreaks.Remove(activeKillstreak);
      SaveAllKillstreaks();
    }
    RefreshKillstreakSlots();
    RefreshKillstreakUIItemColors();
    ShowKillstreakDescription(activeKillstreak);
  }

  /// <summary>
  /// Draws slots 0 to 2 from the first three list entries, looking up each sprite by killstreak
  /// type.
  /// </summary>
  void RefreshKillstreakSlots() {
    for (int x = 0; x < 3; ++x) {
      // One sprite per slot image; a slot left empty by StopUsingKillstreak shows none.
      killstreaks[x].sprite = x < currentKillstreaks.Count ? KillstreakManager.singleton.killstreakSpritesDictionary[currentKillstreaks[x]] : null;
    }
  }

  void RefreshKillstreakUIItemColors() {
    // Every item is reset first, so a killstreak just removed from the list loses its lime tint
    // and a previously selected item loses its outline.
    foreach (var killstreakUIItem in killstreakUIItems) {
      killstreakUIItem.Value.img.color = Color.white;
      killstreakUIItem.Value.outline.enabled = false;
    }

    for (int i = 0; i < currentKillstreaks.Count; ++i) {
      killstreakUIItems[currentKillstreaks[i]].img.color = LoadoutManager.limeColor;
    }

    if (activeKillstreak != KillstreakManager.Killstreak.None) {
      killstreakUIItems[activeKillstreak].outline.enabled = true;
    }
  }

  public void ShowKillstreakDescription(KillstreakManager.Killstreak killstreak) {
    activeKillstreak = killstreak;
    KillstreakManager.KillstreakStats killstreakStats = KillstreakManager.singleton.GetKillstreakStats(killstreak);
    killstreakName.text = killstreakStats.name.ToUpper();
    killstreakDescription.text = killstreakStats.description;
    // For example, stats with kills set to 5 give "REQUIRES 5 KILLS".
    killstreakPrice.text = "REQUIRES " + killstreakStats.kills + " KILLS";

    // The three slot buttons show only for a killstreak not yet equipped, matching the
    // no-duplicate rule in SetInSlot.
    if (currentKillstreaks.Contains(killstreak)) {
      setInFirstSlot.SetActive(false);
      setInSecondSlot.SetActive(false);
      setInThirdSlot.SetActive(false);
    } else {
      setInFirstSlot.SetActive(true);
      setInSecondSlot.SetActive(true);
      setInThirdSlot.SetActive(true);
    }
    RefreshKillstreakUIItemColors();
  }
}

/*
 * One clickable killstreak entry in the menu: Awake caches its image and its first child's outline
 * image, SetKillstreakType registers it with KillstreakMenuManager and sets its sprite, and
 * ShowKillstreakDescription forwards its type to the menu.
 */
#pragma warning disable 618, 108
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class KillstreakUIItem : MonoBehaviour {
  public KillstreakManager.Killstreak killstreakType;

  [HideInInspector] public Image img;
  [HideInInspector] public Image outline;

  void Awake() {
    img = GetComponent<Image>();
    outline = transform.GetChild(0).GetComponent<Image>();
    outline.enabled = false;
  }

  public void SetKillstreakType(KillstreakManager.Killstreak killstreak) {
    killstreakType = killstreak;
    // Dictionary.Add throws if this type is already registered, so each type can have only one
    // item.
    KillstreakMenuManager.singleton.killstreakUIItems.Add(killstreakType, this);
    KillstreakManager.KillstreakStats killstreakStats = KillstreakManager.singleton.GetKillstreakStats(killstreakType);
    img.sprite = KillstreakManager.singleton.killstreakSpritesDictionary[killstreak];
  }

  public void ShowKillstreakDescription() {
    KillstreakMenuManager.singleton.ShowKillstreakDescription(killstreakType);
  }
}

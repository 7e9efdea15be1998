/*
 * Drives one attachment entry in the loadout menu for a sight, accessory or barrel slot. Ownership
 * is read from PlayerPrefs under a key built from the weapon name, slot label and enum value, and
 * counts as owned when the stored value is 1. The button registers with LoadoutManager on its
 * first frame. SelectButton, DeselectButton and RefreshButton recolor it against the current gun,
 * and RefreshButton also shows a buy button with the price for unowned items. Entries whose enum
 * is None count as always available.
 */
using UnityEngine;
using UnityEngine.UI;

public class AttachmentButton : MonoBehaviour {
  public AttachmentManager.AttachmentType attachmentType = AttachmentManager.AttachmentType.Sight;
  public AttachmentManager.SightType sightType;
  public AttachmentManager.AccessoryType accessoryType;
  public AttachmentManager.BarrelType barrelType;
  public GameObject buyButton;

  Text mText;
  Text priceText;
  /// <summary>
  /// Captured in Awake so RefreshButton can restore the label and new colors can keep the original
  /// alpha.
  /// </summary>
  string originalText;
  Image mImage;
  Color originalTextColor;
  bool firstUpdate;


  void Awake () {
    firstUpdate = false;
    mText = transform.GetChild(0).GetComponent<Text>();
    if (buyButton) {
      priceText = buyButton.transform.GetChild(0).GetComponent<Text>();
    }
    mImage = GetComponent<Image>();
    originalText = mText.text;
    originalTextColor = mText.color;
  }

  void Start () {
    // A None option is tinted light green, keeping the text's original alpha.
    if ((sightType == AttachmentManager.SightType.None && attachmentType == AttachmentManager.AttachmentType.Sight) ||
        (accessoryType == AttachmentManager.AccessoryType.None && attachmentType == AttachmentManager.AttachmentType.Accessory) ||
        (barrelType == AttachmentManager.BarrelType.None && attachmentType == AttachmentManager.AttachmentType.Barrel)) {
      mText.color = new Color(0.6f, 1f, 0.6f, originalTextColor.a);
    }
  }

  void Update () {
    // Registration waits until the first Update rather than Awake or Start, and firstUpdate makes
    // it happen only once.
    if (!firstUpdate) {
      firstUpdate = true;
      LoadoutManager.Instance.RegisterAttachmentButton(this);
    }
  }

  public void DeselectButton () {
    if (HasAttachment(LoadoutManager.Instance.currentGun) || IsNone()) {
      mText.color = LoadoutManager.activeColor;
    } else {
      mText.color = LoadoutManager.inactiveColor;
    }
  }

  bool HasAttachment (string weaponName) {
    int hasAttachment = 0;
    switch (attachmentType) {
      case AttachmentManager.AttachmentType.Sight:
        // For a gun named Rifle with sightType value 2 the key is Rifle_SIGHT_2; an absent key
        // reads as 0, meaning not owned.
        hasAttachment = PlayerPrefs.GetInt(weaponName + "_SIGHT_" + (int)sightType);
        break;
      case AttachmentManager.AttachmentType.Accessory:
        hasAttachment = PlayerPrefs.GetInt(weaponName + "_ACCESSORY_" + (int)accessoryType);
        break;
      case AttachmentManager.AttachmentType.Barrel:
        hasAttachment = PlayerPrefs.GetInt(weaponName + "_BARREL_" + (int)barrelType);
        break;
      default:
        break;
    }
    return hasAttachment == 1 ? true : false;
  }

  public void SelectButton () {
    string weaponName = LoadoutManager.Instance.currentGun;
    // All buttons are reset first so only this one shows the selection color: lime when usable on
    // the current gun, orange-red when it still has to be bought.
    LoadoutManager.Instance.ResetAttachmentButtonColors();
    if (HasAttachment(weaponName) ||
        (sightType == AttachmentManager.SightType.None && attachmentType == AttachmentManager.AttachmentType.Sight) ||
        (accessoryType == AttachmentManager.AccessoryType.None && attachmentType == AttachmentManager.AttachmentType.Accessory) ||
        (barrelType == AttachmentManager.BarrelType.None && attachmentType == AttachmentManager.AttachmentType.Barrel)) {
      mText.color = LoadoutManager.limeColor;
    } else {
      mText.color = new Color(1f, 0.22745098f, 0f, originalTextColor.a);
    }
  }

  public bool IsNone () {
    if ((sightType == AttachmentManager.SightType.None && attachmentType == AttachmentManager.AttachmentType.Sight) ||
        (accessoryType == AttachmentManager.AccessoryType.None && attachmentType == AttachmentManager.AttachmentType.Accessory) ||
        (barrelType == AttachmentManager.BarrelType.None && attachmentType == AttachmentManager.AttachmentType.Barrel)) {
      return true;
    }
    return false;
  }

  public void RefreshButton (string weaponName) {
    // None entries are left as they are, keeping the tint set in Start.
    if (IsNone()) {
      return;
    }

    int hasAttachment = 0;
    switch (attachmentType) {
      case AttachmentManager.AttachmentType.Sight:
        hasAttachment = PlayerPrefs.GetInt(weaponName + "_SIGHT_" + (int)sightType);
        break;
      case AttachmentManager.AttachmentType.Accessory:
        hasAttachment = PlayerPrefs.GetInt(weaponName + "_ACCESSORY_" + (int)accessoryType);
        break;
      case AttachmentManager.AttachmentType.Barrel:
        hasAttachment = PlayerPrefs.GetInt(weaponName + "_BARREL_" + (int)barrelType);
        break;
      default:
        break;
    }
    // Owned items hide the buy button and restore the label; otherwise the buy button appears with
    // the price formatted by n0, so 1500 shows as 1,500 under an English culture.
    if (hasAttachment == 1) {
      buyButton.SetActive(false);
      mText.text = originalText;
      mText.color = LoadoutManager.activeColor;
    } else {
      buyButton.SetActive(true);
      mText.color = LoadoutManager.inactiveColor;
      switch (attachmentType) {
        case AttachmentManager.AttachmentType.Sight:
          priceText.text = string.Format("{0:n0}", AttachmentManager.Instance.GetSightPrice(sightType));
          break;
        case AttachmentManager.AttachmentType.Accessory:
          priceText.text = string.Format("{0:n0}", AttachmentManager.Instance.GetAccessoryPrice(accessoryType));
          break;
        case AttachmentManager.AttachmentType.Barrel:
          priceText.text = string.Format("{0:n0}", AttachmentManager.Instance.GetBarrelPrice(barrelType));
          break;
        default:
          break;
      }
    }
  }
}

/*
 * Runs a weapon loadout screen. It keeps a primary, secondary and throwable choice for each
 * numbered loadout in PlayerPrefs, shows the weapon being browsed as a large model the user can
 * spin, and shows the equipped ones as smaller models. Picking a tab calls SetSlotType, which
 * fills the browse list and calls SetCurrentGun; that rebuilds the preview, equips the weapon if
 * it is unlocked and applies its saved camo and attachments, and RefreshLoadout then rebuilds all
 * three slot models. Saved keys start with activeLoadout and most also contain currentGun, as in
 * "0PrimaryGun" or "1M4A1_SIGHT", so both fields must hold the intended values before any save
 * runs. Credits are read and written through ObscuredPrefs on every purchase, and camo and
 * attachment buttons register themselves so that each change of weapon can refresh them.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using static PlayerScript;

public class LoadoutManager : MonoBehaviour
{
	/// <summary>
	/// Converts UI anchor positions into world points, so the 3D models appear over chosen parts of
	/// the canvas.
	/// </summary>
	public Camera cam;
	/// <summary>
	/// Parent of the large preview model. Start places it, Update spins it about Y, and the arrow
	/// buttons reset its rotation.
	/// </summary>
	public Transform gunRotationPoint;
	public Text gunNameText;
	/// <summary>
	/// Every label in this array gets the same formatted credit total whenever credits change.
	/// </summary>
	public Text[] moneyTexts;
	public Text primaryGunText;
	public Text secondaryGunText;
	public Text throwableText;
	public Text loadoutText;
	public Text[] goldTexts;
	/// <summary>
	/// UI anchor for the preview. Start projects it to a point 70 units in front of the camera.
	/// </summary>
	public RectTransform gunScreenPosition;

	public GameObject attachmentsButton;				// Gun attachments button
	public GameObject camoList;							// Gun camo list panel
	public GameObject sightsList;						// Gun sights list panel
	public GameObject accessoriesList;					// Gun accessories list panel
	public GameObject barrelsList;						// Gun barrels list panel
	/// <summary>
	/// Shown only while the browsed weapon is locked. It then carries that weapon's price.
	/// </summary>
	public Text purchaseButtonText;

	/// <summary>
	/// A second stats panel. SetCurrentGun feeds it the same five values as
	/// WeaponStatsUI.singleton.
	/// </summary>
	public WeaponStatsUI weaponStatsCustomizeGun;

	public GameObject sidebar;
	/// <summary>
	/// Turned on whenever a weapon, camo or attachment purchase fails for lack of credits.
	/// </summary>
	public GameObject getMoreCredits;

	/// <summary>
	/// UI anchors for the three slot models. They are projected to depths 18, 13 and 11 in
	/// SetGunAsPrimary, SetGunAsSecondary and SetAsThrowable.
	/// </summary>
	public RectTransform primaryGunPosition;
	public RectTransform secondaryGunPosition;
	public RectTransform throwablePosition;

	/// <summary>
	/// Tab graphics that SetSlotType tints with activeColor or inactiveColor to mark the selected
	/// tab.
	/// </summary>
	public Graphic[] primaryButtonColorables;
	public Graphic[] secondaryButtonColorables;
	public Graphic[] throwableButtonColorables;
	public Graphic[] killstreakButtonColorables;
	public Graphic[] perksButtonColorables;
	/// <summary>
	/// RefreshKillstreaks writes indices 0 to 2, so at least three images must be assigned.
	/// </summary>
	public Image[] killstreakImages;
	/// <summary>
	/// Filled from index 0 upward by RefreshPerks, one image per saved perk that is not None.
	/// </summary>
	public Image[] perkImages;

	/// <summary>
	/// Slot models. Each is destroyed and rebuilt whenever its slot is set again.
	/// </summary>
	GameObject primaryGunObject;
	GameObject secondaryGunObject;
	GameObject throwableObject;
	public Text camoButtonText, sightButtonText, barrelButtonText, accessoryButtonText;
	/// <summary>
	/// RefreshLoadout tints indices 0 to 2, one text per loadout.
	/// </summary>
	public Text[] loadoutButtonTexts;

	/// <summary>
	/// Its values 0 to 2 are the same integers that SetSlotType receives from the tab buttons.
	/// </summary>
	public enum SlotType
	{
		Primary,
		Secondary,
		Throwable
	}

	/// <summary>
	/// Assigned in Awake, so it holds the most recently awakened instance.
	/// </summary>
	public static LoadoutManager Instance;
	/// <summary>
	/// Name of the weapon being browsed. Every per-gun PlayerPrefs key is built from it, and
	/// RefreshLoadout briefly points it at each slot's weapon while rebuilding the slot models.
	/// </summary>
	public string currentGun;
    /// <summary>
    /// Only SetGold writes this, and the value is kept in memory only.
    /// </summary>
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt goldAmount;

    /// <summary>
    /// The large preview model, a child of gunRotationPoint, scaled up 15 times on creation.
    /// </summary>
    GameObject currentGunObject;
	/// <summary>
	/// Position in guns used by the arrow buttons. SetCurrentGun moves it to match a name chosen
	/// any other way.
	/// </summary>
	int currentGunIndex = 0;
	/// <summary>
	/// Copies of the last names put into each slot; PlayerPrefs holds the saved values.
	/// </summary>
	string primaryGun, secondaryGun, throwable;
	/// <summary>
	/// Decides which slot SetCurrentGun equips an unlocked weapon into.
	/// </summary>
	SlotType currentSlotType;
	public static Color activeColor = Color.white;
	/// <summary>
	/// A mid grey: each channel is 119/255, about 0.47.
	/// </summary>
	public static Color inactiveColor= new Color (119f/255f, 119f/255f, 119f/255f);
	public static Color limeColor = new Color (171f/255f, 200f/255f, 44f/255f);

	/// <summary>
	/// Prefix of every per-loadout key. RefreshLoadout's tinting loop treats it as 0, 1 or 2.
	/// </summary>
	[HideInInspector]
	public int activeLoadout;

	/// <summary>
	/// Customization component of the preview. SetCurrentGun reassigns it only for names outside
	/// its throwable and launcher list; for those names it keeps its previous value.
	/// </summary>
	GunCustomizeScript gunCustomizeScript;

	/// <summary>
	/// Created in Start and filled by RegisterButton; refreshed each time the browsed weapon or its
	/// camo changes.
	/// </summary>
	List<CamoButton> camoButtons;

	List<AttachmentButton> attachmentButtons;

	/// <summary>
	/// Browse order for the current tab. Primary and secondary tabs rebuild it from GunStats sorted
	/// by price; the throwable tab uses four fixed names.
	/// </summary>
	List<string> guns = new List<string> ();

	/// <summary>
	/// Idle animation component on gunRotationPoint. Update turns it off once the user spins the
	/// model, and PreviousGun and NextGun turn it back on.
	/// </summary>
	BouncingTurningScript bounceTurnGun;

	/// <summary>
	/// Spin speed taken from the last non-zero horizontal drag. Update multiplies it by 0.9 each
	/// frame.
	/// </summary>
	float gunRotateVelocity;

	/// <summary>
	/// Setting Instance here, before any Start runs, lets other components reach this manager from
	/// their own Start.
	/// </summary>
	void Awake ()
	{
		Instance = this;
	}

	/// <summary>
	/// Chooses touch input over mouse input in Update.
	/// </summary>
	bool mobile;

	// Use this for initialization
	void Start ()
	{
		camoButtons = new List<CamoButton> ();
		attachmentButtons = new List<AttachmentButton> ();

		// Only Android and iPhone builds count as mobile. Every other platform, including the
		// editor, uses the mouse path.
		mobile = (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer);

		bounceTurnGun = gunRotationPoint.GetComponent<BouncingTurningScript> ();

		IsEditingAttachments = false;

		// These three names are marked unlocked on every launch, and they match the defaults
		// written below, so a fresh loadout always starts with owned weapons.
		PlayerPrefs.SetInt ("UNLOCKED_M4A1", 1);
		PlayerPrefs.SetInt ("UNLOCKED_MP412 REX", 1);
		PlayerPrefs.SetInt ("UNLOCKED_M67 FRAG", 1);

		// The n0 format adds group separators for the current culture, so 12500 shows as "12,500
		// \nCREDITS" under English settings.
		for (int i = 0; i < moneyTexts.Length; i++)
		    moneyTexts [i].text = string.Format("{0:n0}",CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt (CreditsManager.creditsPrefsKey)) + " \nCREDITS";
		
		// A missing key reads as an empty string. In that case the default name is written back so
		// later reads of the same key find a weapon.
		string savedPrimaryGun = PlayerPrefs.GetString (activeLoadout + "PrimaryGun");

		if (savedPrimaryGun == string.Empty) {
			PlayerPrefs.SetString (activeLoadout + "PrimaryGun", "M4A1");
			savedPrimaryGun = "M4A1";
		}

		string savedSecondaryGun = PlayerPrefs.GetString (activeLoadout + "SecondaryGun");

		if (savedSecondaryGun == string.Empty) {
			PlayerPrefs.SetString (activeLoadout + "SecondaryGun", "MP412 REX");
			savedSecondaryGun = "MP412 REX";
		}

		string savedThrowable = PlayerPrefs.GetString (activeLoadout + "Throwable");

		if (savedThrowable == string.Empty) {
			PlayerPrefs.SetString (activeLoadout + "Throwable", "M67 FRAG");
			savedThrowable = "M67 FRAG";
		}

		// Builds the primary browse list, shows the saved primary weapon and rebuilds all three
		// slot models through RefreshLoadout.
		SetSlotType ((int)SlotType.Primary);

		QualitySettings.anisotropicFiltering = AnisotropicFiltering.ForceEnable;

		// WorldToScreenPoint gives the anchor's pixel position. Replacing z with 70 makes
		// ScreenToWorldPoint return the point 70 units in front of the camera under that pixel.
		RectTransform gunScreenRect = gunScreenPosition;

		Vector3 screenPosition = cam.WorldToScreenPoint (gunScreenRect.position);
		screenPosition.z = 70f;

		Vector3 worldPosition = cam.ScreenToWorldPoint (screenPosition);

		gunRotationPoint.position = worldPosition;

		bounceTurnGun.SetOriginalPosition (worldPosition);

		// A stored id of -1 shows zero gold. Any other id is passed to the canvas login handler
		// with false as its second argument.
		if (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt ("loginID") == -1) {
			for (int i = 0; i < goldTexts.Length; i++) {
				goldTexts [i].text = "0\nGOLD";
			}
		} else {
			AS_CanvasUI.singleton.OnSuccessfulLogin (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt ("loginID"), false);
		}

	}

	/// <summary>
	/// Display only, and nothing is persisted: 2500 shows as "2,500\nGOLD".
	/// </summary>
	public void SetGold (int amt) {
		goldAmount = amt;
        for (int i = 0; i < goldTexts.Length; i++) {
		    goldTexts [i].text = string.Format ("{0:n0}", goldAmount) + "\nGOLD";
		}
	}

	/// <summary>
	/// Read, add, write back, then redraw. For example, 1,000 stored plus 250 saves and shows
	/// 1,250; a negative amount subtracts.
	/// </summary>
	public void AddMoney (int amount) {
	    int creditsToShow = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt (CreditsManager.creditsPrefsKey);
		creditsToShow += amount;
		CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt (CreditsManager.creditsPrefsKey, creditsToShow);
		for (int i = 0; i < moneyTexts.Length; i++) {
			moneyTexts [i].text = string.Format ("{0:n0}", creditsToShow) + " \nCREDITS";
		}
	}

	/// <summary>
	/// The Save call flushes pending PlayerPrefs changes, including loadout edits, before the scene
	/// is replaced.
	/// </summary>
	public void LoadMultiplayerScene () {

        // This flag is set before the explicit Save call below, so it is kept on disk.
        PlayerPrefs.SetInt("autologin", 1);

		PlayerPrefs.Save ();

		SceneManager.LoadScene ("Login");
	}

	/// <summary>
	/// Unity performs Destroy at the end of the frame; after that the destroyed references test
	/// false in the checks used elsewhere.
	/// </summary>
	public void DestroyAll3DObjects () {

		if (primaryGunObject) {
			Destroy (primaryGunObject);
		}

		if (secondaryGunObject) {
			Destroy (secondaryGunObject);
		}

		if (throwableObject) {
			Destroy (throwableObject);
		}

		if (currentGunObject) {
			Destroy (currentGunObject);
		}
	}

	/// <summary>
	/// Does nothing when no preview model exists.
	/// </summary>
	public void ShowCurrentGunObject (bool show) {
		if (currentGunObject) {
			currentGunObject.SetActive (show);
		}
	}

	/// <summary>
	/// Hides or shows the three slot models together.
	/// </summary>
	public void ShowBottomGuns (bool show) {
		if (primaryGunObject) {
			primaryGunObject.SetActive (show);
		}

		if (secondaryGunObject) {
			secondaryGunObject.SetActive (show);
		}

		if (throwableObject) {
			throwableObject.SetActive (show);
		}
	}

	/// <summary>
	/// Rebuilds the screen for activeLoadout. Missing slot values become the defaults first. The
	/// browsed slot's weapon then goes into the preview, and currentGun is pointed at each saved
	/// name in turn before its SetGunAs… call, because those methods read currentGun for both the
	/// slot value and the customization keys. Last, currentGun is set back to the browsed slot's
	/// name, so later camo and attachment edits go to that weapon.
	/// </summary>
	void RefreshLoadout ()
	{
		string savedPrimaryGun = PlayerPrefs.GetString (activeLoadout + "PrimaryGun");

		if (savedPrimaryGun == string.Empty) {
			PlayerPrefs.SetString (activeLoadout + "PrimaryGun", "M4A1");
			savedPrimaryGun = "M4A1";
		}

		string savedSecondaryGun = PlayerPrefs.GetString (activeLoadout + "SecondaryGun");

		if (savedSecondaryGun == string.Empty) {
			PlayerPrefs.SetString (activeLoadout + "SecondaryGun", "MP412 REX");
			savedSecondaryGun = "MP412 REX";
		}

		string savedThrowable = PlayerPrefs.GetString (activeLoadout + "Throwable");

		if (savedThrowable == string.Empty) {
			PlayerPrefs.SetString (activeLoadout + "Throwable", "M67 FRAG");
			savedThrowable = "M67 FRAG";
		}

		// Highlights the button of the active loadout; this loop reads exactly three texts.
		for (int i = 0; i < 3; i++) {
			if (activeLoadout == i)
				loadoutButtonTexts [i].color = activeColor;
			else
				loadoutButtonTexts [i].color = inactiveColor;
		}

		// Setting currentGun directly, rather than through SetCurrentGun, leaves the preview model
		// untouched while the other slots are rebuilt.
		if (currentSlotType == SlotType.Primary) {
			SetCurrentGun (savedPrimaryGun);

			SetGunAsPrimary (false);

			currentGun = savedSecondaryGun;

			SetGunAsSecondary (false);

			currentGun = savedThrowable;

			SetAsThrowable (false);

			currentGun = savedPrimaryGun;
		} else if (currentSlotType == SlotType.Secondary) {
			SetCurrentGun (savedSecondaryGun);

			SetGunAsSecondary (false);

			currentGun = savedPrimaryGun;

			SetGunAsPrimary (false);

			currentGun = savedThrowable;

			SetAsThrowable (false);

			currentGun = savedSecondaryGun;
		} else if (currentSlotType == SlotType.Throwable) {
			SetCurrentGun (savedThrowable);

			SetAsThrowable (false);

			currentGun = savedPrimaryGun;

			SetGunAsPrimary (false);

			currentGun = savedSecondaryGun;

			SetGunAsSecondary (false);

			currentGun = savedThrowable;
		} else {
			SetCurrentGun (savedPrimaryGun);

			SetGunAsPrimary (false);

			currentGun = savedSecondaryGun;

			SetGunAsSecondary (false);

			currentGun = savedThrowable;

			SetAsThrowable (false);

			currentGun = savedPrimaryGun;

			ShowCurrentGunObject(false);
		}

		// Killstreak and perk icons are redrawn on every refresh, so changing the loadout updates
		// them as well.
		RefreshKillstreaks ();
		RefreshPerks ();
	}

	/// <summary>
	/// Passes the new loadout to the killstreak and perk managers when they exist, then rebuilds
	/// this screen under the new key prefix.
	/// </summary>
	public void SetActiveLoadout (int loadout) {
		activeLoadout = loadout;

		if (KillstreakMenuManager.singleton) {
			KillstreakMenuManager.singleton.SetActiveLoadout (loadout);
		}

		if (PerkManager.singleton) {
			PerkManager.singleton.SetActiveLoadout (loadout);
		}

		RefreshLoadout ();
	}

	/// <summary>
	/// Collects every stats entry except WeaponType.None whose isPrimary flag matches, then keeps
	/// only their names. The sort is ascending by price: entries priced 0, 5000 and 2000 end up as
	/// 0, 2000, 5000. List.Sort does not keep the order of equal prices.
	/// </summary>
	void FillGunsList (bool isPrimary)
	{
		List<gunStats> gunStats = new List<gunStats>();

		foreach (KeyValuePair<byte, PlayerScript.gunStats> entry in GunStats.singleton.stats) {
			
			if (entry.Key != (byte)PlayerScript.WeaponType.None) {
				
				if (entry.Value.isPrimary == isPrimary) {
					gunStats.Add (entry.Value);
				}

			}
		}

		gunStats.Sort (delegate(gunStats y, gunStats x) {
			return y.price.CompareTo(x.price);
		});

		// Cleared only after sorting, so guns is never empty while the new list is being built.
		guns.Clear ();

		for (int i = 0; i < gunStats.Count; i++) {
			guns.Add (gunStats [i].weaponName);
		}
	}

	/// <summary>
	/// slotType is 0-2 for a weapon slot, 3 for killstreaks and 4 for perks. Values 3 and 4 only recolour
	/// the tabs: the switch below matches none of them, and RefreshLoadout then hides the preview.
	/// </summary>
	public void SetSlotType (int slotType)
	{
		// The killstreak and perk tabs only retint the tab graphics here. Their values still go
		// through the switch below, match no case, and so leave guns as it was.
		if (slotType == 3 || slotType == 4) {
			for (int i = 0; i < primaryButtonColorables.Length; i++) {
				primaryButtonColorables [i].color = inactiveColor;
			}
			for (int i = 0; i < secondaryButtonColorables.Length; i++) {
				secondaryButtonColorables [i].color = inactiveColor;
			}
			for (int i = 0; i < throwableButtonColorables.Length; i++) {
				throwableButtonColorables [i].color = inactiveColor;
			}

			for (int i = 0; i < killstreakButtonColorables.Length; i++) {
				killstreakButtonColorables [i].color = (slotType == 3) ? activeColor : inactiveColor;
			}

			for (int i = 0; i < perksButtonColorables.Length; i++) {
				perksButtonColorables [i].color = (slotType == 4) ? activeColor : inactiveColor;
			}
		} 

		// Values 3 and 4 are stored as well, and this is how RefreshLoadout and SetCurrentGun
		// later tell that no weapon slot is selected.
		currentSlotType = (SlotType)slotType;

		// Reset to the first entry. The SetCurrentGun call below moves it to the saved weapon's
		// position if the name is in guns.
		currentGunIndex = 0;

		switch (currentSlotType) {

		case SlotType.Primary:
			FillGunsList (true);

			SetCurrentGun (PlayerPrefs.GetString (activeLoadout + "PrimaryGun"));

			for (int i = 0; i < primaryButtonColorables.Length; i++) {
				primaryButtonColorables [i].color = activeColor;
			}

			for (int i = 0; i < secondaryButtonColorables.Length; i++) {
				secondaryButtonColorables [i].color = inactiveColor;
			}

			for (int i = 0; i < throwableButtonColorables.Length; i++) {
				throwableButtonColorables [i].color = inactiveColor;
			}

			for (int i = 0; i < killstreakButtonColorables.Length; i++) {
				killstreakButtonColorables [i].color = inactiveColor;
			}

			for (int i = 0; i < perksButtonColorables.Length; i++) {
				perksButtonColorables [i].color = inactiveColor;
			}
			break;

		case SlotType.Secondary:
			FillGunsList (false);

			SetCurrentGun (PlayerPrefs.GetString (activeLoadout + "SecondaryGun"));

			for (int i = 0; i < primaryButtonColorables.Length; i++) {
				primaryButtonColorables [i].color = inactiveColor;
			}

			for (int i = 0; i < secondaryButtonColorables.Length; i++) {
				secondaryButtonColorables [i].color = activeColor;
			}

			for (int i = 0; i < throwableButtonColorables.Length; i++) {
				throwableButtonColorables [i].color = inactiveColor;
			}

			for (int i = 0; i < killstreakButtonColorables.Length; i++) {
				killstreakButtonColorables [i].color = inactiveColor;
			}

			for (int i = 0; i < perksButtonColorables.Length; i++) {
				perksButtonColorables [i].color = inactiveColor;
			}
			break;

		// A fixed list, in this browse order; GetCostOfGun prices these names from its own table.
		case SlotType.Throwable:

			guns.Clear ();

			guns.Add("M67 FRAG");

			guns.Add("M84 FLASHBANG");
			guns.Add("M18 SMOKE GRENADE");
			guns.Add("THROWING KNIFE");

			SetCurrentGun (PlayerPrefs.GetString (activeLoadout + "Throwable"));

			for (int i = 0; i < primaryButtonColorables.Length; i++) {
				primaryButtonColorables [i].color = inactiveColor;
			}

			for (int i = 0; i < secondaryButtonColorables.Length; i++) {
				secondaryButtonColorables [i].color = inactiveColor;
			}

			for (int i = 0; i < throwableButtonColorables.Length; i++) {
				throwableButtonColorables [i].color = activeColor;
			}

			for (int i = 0; i < killstreakButtonColorables.Length; i++) {
				killstreakButtonColorables [i].color = inactiveColor;
			}

			for (int i = 0; i < perksButtonColorables.Length; i++) {
				perksButtonColorables [i].color = inactiveColor;
			}
			break;
		}

		// Runs after the tab switch so all three slot models match the saved loadout.
		RefreshLoadout ();
	}

	/// <summary>
	/// Hides the sight and barrel panels and shows the one passed in. The camo panel is left as it
	/// is.
	/// </summary>
	public void ShowAccessoriesList (GameObject go)
	{
		sightsList.SetActive (false);
		barrelsList.SetActive (false);

		go.SetActive (true);

		LoadAccessory ();

		camoButtonText.color = inactiveColor;
		sightButtonText.color = inactiveColor;
		barrelButtonText.color = inactiveColor;
		accessoryButtonText.color = activeColor;
	}

	/// <summary>
	/// Applies the saved accessory for currentGun in this loadout. A missing key reads 0 and goes
	/// through GetAccessoryNameFromType like any other value. The button pass then runs.
	/// </summary>
	public void LoadAccessory ()
	{
		int accessoryType = PlayerPrefs.GetInt (activeLoadout + "" + currentGun + "_ACCESSORY");

		string accessoryName = AttachmentManager.Instance.GetAccessoryNameFromType ((AttachmentManager.AccessoryType)accessoryType);

		SetGunAccessory (accessoryName);

		// Each button is refreshed for currentGun. Buttons with an accessory type are shown only
		// if this gun lists that type in possibleAccessories. Visible accessory buttons whose type
		// equals the saved value are selected.
		for (int i = 0; i < attachmentButtons.Count; i++) {
			attachmentButtons [i].RefreshButton (currentGun);

			// Buttons whose accessoryType is None keep their current visibility.
			if (attachmentButtons [i].accessoryType != AttachmentManager.AccessoryType.None) {
				attachmentButtons [i].gameObject.SetActive (gunCustomizeScript.possibleAccessories.Contains (attachmentButtons [i].accessoryType));
			}

			if (attachmentButtons [i].gameObject.activeSelf && attachmentButtons [i].attachmentType == AttachmentManager.AttachmentType.Accessory) {
				if ((int)attachmentButtons [i].accessoryType == accessoryType) {
					attachmentButtons [i].SelectButton ();
				}
			}
		}
	}

	/// <summary>
	/// Hides the sight and accessory panels, shows the given panel and loads the saved barrel.
	/// </summary>
	public void ShowBarrelsList (GameObject go)
	{
		sightsList.SetActive (false);
		accessoriesList.SetActive (false);

		go.SetActive (true);

		LoadBarrel ();

		camoButtonText.color = inactiveColor;
		sightButtonText.color = inactiveColor;
		barrelButtonText.color = activeColor;
		accessoryButtonText.color = inactiveColor;
	}

	/// <summary>
	/// Same pattern as LoadAccessory, using the "_BARREL" key, possibleBarrels and the barrel
	/// buttons.
	/// </summary>
	public void LoadBarrel ()
	{
		int barrelType = PlayerPrefs.GetInt (activeLoadout + "" + currentGun + "_BARREL");

		string barrelName = AttachmentManager.Instance.GetBarrelNameFromType ((AttachmentManager.BarrelType)barrelType);

		SetGunBarrel (barrelName);

		for (int i = 0; i < attachmentButtons.Count; i++) {
			attachmentButtons [i].RefreshButton (currentGun);

			if (attachmentButtons [i].barrelType != AttachmentManager.BarrelType.None) {
				attachmentButtons [i].gameObject.SetActive (gunCustomizeScript.possibleBarrels.Contains (attachmentButtons [i].barrelType));
			}

			if (attachmentButtons [i].gameObject.activeSelf && attachmentButtons [i].attachmentType == AttachmentManager.AttachmentType.Barrel) {
				if ((int)attachmentButtons [i].barrelType == barrelType) {
					attachmentButtons [i].SelectButton ();
				}
			}
		}
	}

	/// <summary>
	/// Hides the accessory and barrel panels, shows the given panel and applies the saved sight
	/// after retinting the tabs.
	/// </summary>
	public void ShowSightsList (GameObject go)
	{
		accessoriesList.SetActive (false);
		barrelsList.SetActive (false);

		go.SetActive (true);

		camoButtonText.color = inactiveColor;
		sightButtonText.color = activeColor;
		barrelButtonText.color = inactiveColor;
		accessoryButtonText.color = inactiveColor;

		LoadSight ();
	}

	/// <summary>
	/// Only retints the four tab labels.
	/// </summary>
	public void ShowCamosList (GameObject go)
	{
		camoButtonText.color = activeColor;
		sightButtonText.color = inactiveColor;
		barrelButtonText.color = inactiveColor;
		accessoryButtonText.color = inactiveColor;
	}

	/// <summary>
	/// Same pattern as LoadAccessory, using the "_SIGHT" key, possibleSights and the sight buttons.
	/// </summary>
	public void LoadSight ()
	{
		int sightType = PlayerPrefs.GetInt (activeLoadout + "" + currentGun + "_SIGHT");

		string sightName = AttachmentManager.Instance.GetSightNameFromType ((AttachmentManager.SightType)sightType);

		SetGunSight (sightName);

		for (int i = 0; i < attachmentButtons.Count; i++) {
			attachmentButtons [i].RefreshButton (currentGun);

			if (attachmentButtons [i].sightType != AttachmentManager.SightType.None) {
				attachmentButtons [i].gameObject.SetActive (gunCustomizeScript.possibleSights.Contains (attachmentButtons [i].sightType));
			}

			if (attachmentButtons [i].gameObject.activeSelf && attachmentButtons [i].attachmentType == AttachmentManager.AttachmentType.Sight) {
				if ((int)attachmentButtons [i].sightType == sightType) {
					attachmentButtons [i].SelectButton ();
				}
			}
		}
	}
    
    /// <summary>
    /// Turns input into a horizontal spin of the preview. Touch devices track a single aiming
    /// finger. Other platforms read the mouse while the left button is held.
    /// </summary>
    void Update ()
    {
	    Vector2 aimMove = Vector2.zero;

	    if (mobile) 
	    {
		    // check if finger to aim with exists
		    bool existsFingerForAiming = true;

		    // The flag ends true when no current touch carries the tracked id. In that case
		    // tracking is cleared, so a lifted finger is let go even if its Ended phase was
		    // missed.
		    foreach (Touch touch in Input.touches)
		    {
			    if (touch.fingerId == aimingFingerID)
			    {
				    existsFingerForAiming = false;
			    }
		    }

		    if (existsFingerForAiming)
		    {
			    aimingFingerID = -1;
		    }

		    if (Input.touchCount > 0)
		    {
			    // With no finger tracked, any touch that begins inside the central band is
			    // adopted. If several qualify in one frame, the last one wins.
			    if (aimingFingerID == -1)
			    {
				    // find finger
				    foreach (Touch touch in Input.touches)
				    {
					    if (touch.phase == TouchPhase.Began)
					    {
						    // The band is 20% to 80% of the width and above the lowest 20% of the
						    // height, since screen y starts at the bottom. On a 1920×1080 screen
						    // that is x from 384 to 1536 and y above 216.
						    if (touch.position.x < Screen.width * 0.8f)
						    {
							    if (touch.position.x > Screen.width * 0.2f)
							    {
								    if (touch.position.y > Screen.height * 0.2f)
								    {
									    aimingFingerID = touch.fingerId;
								    }
							    }
						    }
					    }
				    }
			    }
			    else
			    {
				    // get finger with id
				    Touch touch = Input.GetTouch (0);
				    // GetTouch(0) only gives touch a value; it is replaced if the tracked finger
				    // is found in the loop.
				    bool gotRecordingFinger = false;

				    foreach (Touch t in Input.touches)
				    {
					    if (t.fingerId == aimingFingerID)
					    {
						    touch = t;
						    gotRecordingFinger = true;
					    }
				    }

				    if (gotRecordingFinger)
				    {
					    // An ended or cancelled finger stops tracking and adds no movement this
					    // frame.
					    if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
					    {
						    aimingFingerID = -1;
					    }
					    else
					    {
						    // The delta is scaled by screen size, so a drag of the same fraction
						    // of the screen spins equally on any resolution: 19.2 px on a
						    // 1920-wide screen gives 17.
						    aimMove = new Vector2 (touch.deltaPosition.x / Screen.width * 1700, touch.deltaPosition.y / Screen.height * 1700);

						    // Android multiplies the result by four, so that 17 becomes 68.
						    if (Application.platform == RuntimePlatform.Android)
							    aimMove *= 4;
					    }
				    }
				    else
				    {
					    aimingFingerID = -1;
				    }
			    }
		    }
	    }
	    else
	    {
		    // The mouse axis is scaled by 50 only while the left button is held, so plain hovering
		    // never spins the model.
		    if (Input.GetMouseButton (0))
			    aimMove = new Vector2 (Input.GetAxis ("Mouse X") * 50f, Input.GetAxis ("Mouse Y") * 50f);
	    }

	    // Only horizontal movement is used. The velocity is replaced only by a non-zero drag, so
	    // after release the model keeps turning and slows down.
	    if (aimMove.x != 0f)
		    gunRotateVelocity = aimMove.x;

	    // Spinning turns off the idle animation so both do not drive the same transform. It stays
	    // off until an arrow button turns it back on.
	    if (gunRotateVelocity != 0f)
	    {
		    if (bounceTurnGun.enabled)
		    {
			    bounceTurnGun.enabled = false;
		    }
	    }

	    // Vector3.Lerp clamps t to 1. At 60 fps t is about 0.17, so a velocity of 30 turns the
	    // model about 5 degrees that frame. At 10 fps or lower the full step is applied. The minus
	    // sign makes a rightward drag turn the model clockwise seen from above.
	    gunRotationPoint.localEulerAngles = Vector3.Lerp (gunRotationPoint.localEulerAngles, gunRotationPoint.localEulerAngles + new Vector3 (0f, -gunRotateVelocity, 0f), Time.deltaTime * 10f);
		
	    // The decay is per frame, not per second: after 10 frames 0.9^10 leaves about 35% of the
	    // speed, so the glide is shorter at higher frame rates.
	    gunRotateVelocity *= 0.9f;
    }

    /// <summary>
    /// Only raises the flag; a repeated call changes nothing.
    /// </summary>
    public void StartEditingAttachments () {
	    if (IsEditingAttachments)
		    return;

	    IsEditingAttachments = true;
    }

    /// <summary>
    /// The SetGun… methods show any attachment picked during editing but save it only if owned.
    /// Reloading the three saved values here drops any unowned choice from the preview.
    /// </summary>
    public void StopEditingAttachments () {
	    if (!IsEditingAttachments) return;

	    IsEditingAttachments = false;

	    // Reset current weapon to it's previous state after the edit ends

	    LoadSight ();
	    LoadAccessory ();
	    LoadBarrel ();
    }

    /// <summary>
    /// Each registration clears all camo selections, applies the saved camo and refreshes the list
    /// again. With N buttons this runs N times, and the last pass leaves the right button selected.
    /// </summary>
    public void RegisterButton (CamoButton button)
    {
		camoButtons.Add (button);

		ResetButtonColors ();

		int camoType = PlayerPrefs.GetInt (activeLoadout + "" + currentGun + "_CAMO");

		string camoName = CamoManager.Instance.GetCamoNameFromType ((CamoManager.CamoType)camoType);

		// SetGunCamo also plays the select sound when the saved camo is not "None".
		SetGunCamo (camoName);

		RefreshCamosList ();
    }

	/// <summary>
	/// Selects every camo button whose type equals the value saved for currentGun in this loadout.
	/// Buttons that don't match are only refreshed.
	/// </summary>
	public void RefreshCamosList () {
		int camoType = PlayerPrefs.GetInt (activeLoadout + "" + currentGun + "_CAMO");

		for (int i = 0; i < camoButtons.Count; i++) {
			camoButtons [i].RefreshButton (currentGun);

			if ((int)camoButtons [i].camoType == camoType) {
				camoButtons [i].SelectButton ();
			}
		}
	}
    
    /// <summary>
    /// Applies the saved value of the new button's category and reruns that category's visibility
    /// and selection pass over every registered button. Unlike LoadSight and its siblings, this
    /// selection step does not check whether the button is active.
    /// </summary>
    public void RegisterAttachmentButton (AttachmentButton button)
    {
		attachmentButtons.Add (button);

		ResetAttachmentButtonColors ();

		if (button.attachmentType == AttachmentManager.AttachmentType.Sight) {
			int sightType = PlayerPrefs.GetInt (activeLoadout + "" + currentGun + "_SIGHT");

			string sightName = AttachmentManager.Instance.GetSightNameFromType ((AttachmentManager.SightType)sightType);

			SetGunSight (sightName);

			for (int i = 0; i < attachmentButtons.Count; i++) {
				attachmentButtons [i].RefreshButton (currentGun);

				if (attachmentButtons [i].sightType != AttachmentManager.SightType.None) {
					attachmentButtons [i].gameObject.SetActive (gunCustomizeScript.possibleSights.Contains (attachmentButtons [i].sightType));
				}

				// Only buttons of the new button's category can be selected here, so registering a
				// sight button leaves accessory and barrel selections alone.
				if (attachmentButtons [i].attachmentType == button.attachmentType) {
					if ((int)attachmentButtons [i].sightType == sightType) {
						attachmentButtons [i].SelectButton ();
					}
				}
			}
		} else if (button.attachmentType == AttachmentManager.AttachmentType.Accessory) {
			int accessoryType = PlayerPrefs.GetInt (activeLoadout + "" + currentGun + "_ACCESSORY");

			string accessoryName = AttachmentManager.Instance.GetAccessoryNameFromType ((AttachmentManager.AccessoryType)accessoryType);

			SetGunAccessory (accessoryName);

			for (int i = 0; i < attachmentButtons.Count; i++) {
				attachmentButtons [i].RefreshButton (currentGun);

				if (attachmentButtons [i].accessoryType != AttachmentManager.AccessoryType.None) {
					attachmentButtons [i].gameObject.SetActive (gunCustomizeScript.possibleAccessories.Contains (attachmentButtons [i].accessoryType));
				}

				if (attachmentButtons [i].attachmentType == button.attachmentType) {
					if ((int)attachmentButtons [i].accessoryType == accessoryType) {
						attachmentButtons [i].SelectButton ();
					}
				}
			}
		} else if (button.attachmentType == AttachmentManager.AttachmentType.Barrel) {
			int barrelType = PlayerPrefs.GetInt (activeLoadout + "" + currentGun + "_BARREL");

			string barrelName = AttachmentManager.Instance.GetBarrelNameFromType ((AttachmentManager.BarrelType)barrelType);

			SetGunBarrel (barrelName);

			for (int i = 0; i < attachmentButtons.Count; i++) {
				attachmentButtons [i].RefreshButton (currentGun);

				if (attachmentButtons [i].barrelType != AttachmentManager.BarrelType.None) {
					attachmentButtons [i].gameObject.SetActive (gunCustomizeScript.possibleBarrels.Contains (attachmentButtons [i].barrelType));
				}

				if (attachmentButtons [i].attachmentType == button.attachmentType) {
					if ((int)attachmentButtons [i].barrelType == barrelType) {
						attachmentButtons [i].SelectButton ();
					}
				}
			}
		}
	}

	/// <summary>
	/// Raised by StartEditingAttachments and cleared by StopEditingAttachments.
	/// </summary>
	[HideInInspector]
	public bool IsEditingAttachments;

	/// <summary>
	/// -1 means no finger is being tracked. Update sets it back to -1 whenever the tracked finger
	/// is gone.
	/// </summary>
	private int aimingFingerID = -1;

	/// <summary>
	/// Weapons with a stats entry use its price. Names that map to None or have no entry use the
	/// fixed table, so "THROWING KNIFE" costs 19,000 and an unlisted name costs 1,000.
	/// </summary>
	int GetCostOfGun (string gunName) {
		WeaponType weaponType = GunStats.singleton.WeaponNameToWeaponType (gunName);

		if (weaponType == WeaponType.None || !GunStats.singleton.stats.ContainsKey ((byte)weaponType)) {
			switch (gunName) {

			case "M67 FRAG":
				return 0;
			case "M84 FLASHBANG":
				return 9000;
			
			case "M18 SMOKE GRENADE":
				return 10000;
			case "THROWING KNIFE":
				return 19000; 

			default:
				return 1000;
			}
		} else {
			return GunStats.singleton.stats [(byte)weaponType].price;
		}
	}

	/// <summary>
	/// Buys currentGun with credits. A balance equal to the price is enough. For example, 12,000
	/// credits and a 9,000 price leaves 3,000.
	/// </summary>
	public void PurchaseGun ()
	{
	    int currentCredits = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt (CreditsManager.creditsPrefsKey);

		if (currentCredits >= GetCostOfGun (currentGun)) {
			
            currentCredits -= GetCostOfGun (currentGun);

			// Weapon unlocks are stored in plain PlayerPrefs, while the credit balance goes
			// through ObscuredPrefs.
			PlayerPrefs.SetInt ("UNLOCKED_" + currentGun, 1);

			for (int i = 0; i < moneyTexts.Length; i++) {
				moneyTexts [i].text = string.Format ("{0:n0}", currentCredits) + " \nCREDITS";
			}

            CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt (CreditsManager.creditsPrefsKey, currentCredits);

			// Calls SetCurrentGun again with the same name, so the model is kept. This time the
			// weapon counts as unlocked: it is equipped and the purchase button is hidden.
			SetCurrentGun (currentGun);

			UIAudioManager.Instance.PlayClip (UIAudioManager.Instance.PurchaseSound);

		} else {
			UIAudioManager.Instance.PlayClip (UIAudioManager.Instance.UnavailableSound);

			getMoreCredits.SetActive (true);

		}
	}

	/// <summary>
	/// "None" costs nothing, so the method returns before any credit check.
	/// </summary>
	public void BuyGunAccessory (string accessoryName) {
		if (accessoryName == "None")
			return;

		AttachmentManager.AccessoryType accessoryType = AttachmentManager.Instance.GetAccessoryTypeFromName (accessoryName);

	    int currentCredits = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt (CreditsManager.creditsPrefsKey);

	    if (currentCredits >= AttachmentManager.Instance.GetAccessoryPrice (accessoryType))
		{
			UIAudioManager.Instance.PlayClip (UIAudioManager.Instance.PurchaseSound);

			currentCredits -= AttachmentManager.Instance.GetAccessoryPrice (accessoryType);

			for (int i = 0; i < moneyTexts.Length; i++) {
				moneyTexts [i].text = string.Format ("{0:n0}", currentCredits) + " \nCREDITS";
			}

            CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt (CreditsManager.creditsPrefsKey, currentCredits);

			// Buttons are refreshed right after BuyAccessory and again after SetGunAccessory, so
			// ownership and selection both show the new state.
			AttachmentManager.Instance.BuyAccessory (currentGun, accessoryType);

			for (int i = 0; i < attachmentButtons.Count; i++) 
			{
				attachmentButtons [i].RefreshButton (currentGun);
			}

			// SetGunAccessory saves the choice only if the ownership key for this gun and type
			// reads 1.
			SetGunAccessory (accessoryName);

			for (int i = 0; i < attachmentButtons.Count; i++) 
			{
				attachmentButtons [i].RefreshButton (currentGun);

				if (attachmentButtons [i].attachmentType == AttachmentManager.AttachmentType.Accessory) 
				{
					if (attachmentButtons [i].accessoryType == accessoryType) 
					{
						attachmentButtons [i].SelectButton ();
					}
				}
			}

		}
		else
		{
			UIAudioManager.Instance.PlayClip (UIAudioManager.Instance.UnavailableSound);

			getMoreCredits.SetActive (true);
		}
	}

	/// <summary>
	/// Same flow as BuyGunAccessory, using barrel prices, BuyBarrel and the barrel buttons.
	/// </summary>
	public void BuyGunBarrel (string barrelName) {
		if (barrelName == "None")
			return;

		AttachmentManager.BarrelType barrelType = AttachmentManager.Instance.GetBarrelTypeFromName (barrelName);

	    int currentCredits = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt (CreditsManager.creditsPrefsKey);

	    if (currentCredits >= AttachmentManager.Instance.GetBarrelPrice (barrelType))
		{
			UIAudioManager.Instance.PlayClip (UIAudioManager.Instance.PurchaseSound);

			currentCredits -= AttachmentManager.Instance.GetBarrelPrice (barrelType);

			for (int i = 0; i < moneyTexts.Length; i++) {
				moneyTexts [i].text = string.Format ("{0:n0}", currentCredits) + " \nCREDITS";
			}

            CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt (CreditsManager.creditsPrefsKey, currentCredits);

			AttachmentManager.Instance.BuyBarrel (currentGun, barrelType);

			for (int i = 0; i < attachmentButtons.Count; i++) 
			{
				attachmentButtons [i].RefreshButton (currentGun);
			}

			SetGunBarrel (barrelName);

			for (int i = 0; i < attachmentButtons.Count; i++) 
			{
				attachmentButtons [i].RefreshButton (currentGun);

				if (attachmentButtons [i].attachmentType == AttachmentManager.AttachmentType.Barrel) 
				{
					if (attachmentButtons [i].barrelType == barrelType) 
					{
						attachmentButtons [i].SelectButton ();
					}
				}
			}

		}
		else
		{
			UIAudioManager.Instance.PlayClip (UIAudioManager.Instance.UnavailableSound);

			getMoreCredits.SetActive (true);
		}
	}

	/// <summary>
	/// Same flow as BuyGunAccessory, using sight prices, BuySight and the sight buttons.
	/// </summary>
	public void BuyGunSight (string sightName) {
		if (sightName == "None")
			return;

		AttachmentManager.SightType sightType = AttachmentManager.Instance.GetSightTypeFromName (sightName);

	    int currentCredits = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt (CreditsManager.creditsPrefsKey);

	    if (currentCredits >= AttachmentManager.Instance.GetSightPrice (sightType))
		{
			UIAudioManager.Instance.PlayClip (UIAudioManager.Instance.PurchaseSound);

			currentCredits -= AttachmentManager.Instance.GetSightPrice (sightType);

			for (int i = 0; i < moneyTexts.Length; i++) {
				moneyTexts [i].text = string.Format ("{0:n0}", currentCredits) + " \nCREDITS";
			}

            CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt (CreditsManager.creditsPrefsKey, currentCredits);

			AttachmentManager.Instance.BuySight (currentGun, sightType);

			for (int i = 0; i < attachmentButtons.Count; i++) 
			{
				attachmentButtons [i].RefreshButton (currentGun);
			}

			SetGunSight (sightName);

			for (int i = 0; i < attachmentButtons.Count; i++) 
			{
				attachmentButtons [i].RefreshButton (currentGun);

				if (attachmentButtons [i].attachmentType == AttachmentManager.AttachmentType.Sight) 
				{
					if (attachmentButtons [i].sightType == sightType) 
					{
						attachmentButtons [i].SelectButton ();
					}
				}
			}

		}
		else
		{
			UIAudioManager.Instance.PlayClip (UIAudioManager.Instance.UnavailableSound);

			getMoreCredits.SetActive (true);
		}
	}

	/// <summary>
	/// Same flow as the attachment purchases, but with camo prices and camo buttons. Button
	/// selection is left to SetGunCamo.
	/// </summary>
	public void BuyGunCamo (string camoName) {
		if (camoName == "None")
			return;

		CamoManager.CamoType camoType = CamoManager.Instance.GetCamoTypeFromName (camoName);

	    int currentCredits = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt (CreditsManager.creditsPrefsKey);

	    if (currentCredits >= CamoManager.Instance.GetCamoPrice (camoType))
		{
			UIAudioManager.Instance.PlayClip (UIAudioManager.Instance.PurchaseSound);

			currentCredits -= CamoManager.Instance.GetCamoPrice (camoType);

			for (int i = 0; i < moneyTexts.Length; i++) {
				moneyTexts [i].text = string.Format ("{0:n0}", currentCredits) + " \nCREDITS";
			}
			
            CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt (CreditsManager.creditsPrefsKey, currentCredits);

			CamoManager.Instance.BuyCamo (currentGun, camoType);

			for (int i = 0; i < camoButtons.Count; i++) 
			{
				camoButtons [i].RefreshButton (currentGun);
			}

			SetGunCamo (camoName);

		}
		else
		{
			UIAudioManager.Instance.PlayClip (UIAudioManager.Instance.UnavailableSound);

			getMoreCredits.SetActive (true);
		}
	}

	/// <summary>
	/// Puts currentGun into the primary slot: it saves the name, replaces the slot model at the
	/// projected anchor and dresses it with the camo and attachments saved for that name in this
	/// loadout. The caller must set currentGun first.
	/// </summary>
	public void SetGunAsPrimary (bool playSound = true) {
		primaryGun = currentGun;
		primaryGunText.text = primaryGun;
		PlayerPrefs.SetString (activeLoadout + "PrimaryGun", currentGun);

		if (playSound)
			UIAudioManager.Instance.PlayClip (UIAudioManager.Instance.EquipGunSound);

		if (primaryGunObject != null)
			Destroy (primaryGunObject);

		RectTransform rect = primaryGunPosition;
		Vector3 screenPosition = cam.WorldToScreenPoint (rect.position);
		// Depth 18 places the primary model further from the camera than the secondary (13) and
		// the throwable (11).
		screenPosition.z = 18f;
		Vector3 worldPosition = cam.ScreenToWorldPoint (screenPosition);

		primaryGunObject = Instantiate (LoadoutGuns.singleton.GetGunPrefabWithName(primaryGun), worldPosition, Quaternion.identity);

		GunCustomizeScript primaryGunCustomizeScript = primaryGunObject.GetComponent<GunCustomizeScript> ();

		// Read with currentGun as the key, which here is the same name as primaryGun.
		CamoManager.CamoType camoType = (CamoManager.CamoType)PlayerPrefs.GetInt (activeLoadout + "" + currentGun + "_CAMO");
		
		primaryGunCustomizeScript.AddCamo (camoType);
        primaryGunCustomizeScript.SetGunCamo (CamoManager.Instance.GetCamoColors(camoType));

		primaryGunCustomizeScript.SetSights ((AttachmentManager.SightType)PlayerPrefs.GetInt (activeLoadout + "" + currentGun + "_SIGHT"));
		primaryGunCustomizeScript.SetAccessory ((AttachmentManager.AccessoryType)PlayerPrefs.GetInt (activeLoadout + "" + currentGun + "_ACCESSORY"), false);
		primaryGunCustomizeScript.SetBarrel ((AttachmentManager.BarrelType)PlayerPrefs.GetInt (activeLoadout + "" + currentGun + "_BARREL"), false);

		// The slot model's renderers go on the "HighDepth" layer, while the preview's renderers
		// use "Default".
		Renderer[] renderers = primaryGunCustomizeScript.transform.GetComponentsInChildren<Renderer> ();
		for (int i = 0; i < renderers.Length; i++) {
			renderers [i].gameObject.layer = LayerMask.NameToLayer ("HighDepth");
		}
	}

	/// <summary>
	/// Like SetGunAsPrimary, but the model is placed at depth 11 and gets no camo or attachments.
	/// </summary>
	public void SetAsThrowable (bool playSound = true) {
		throwable = currentGun;
		throwableText.text = throwable;
		PlayerPrefs.SetString (activeLoadout + "Throwable", throwable);

		if (playSound)
			UIAudioManager.Instance.PlayClip (UIAudioManager.Instance.EquipGunSound);

		if (throwableObject != null)
			Destroy (throwableObject);

		RectTransform rect = throwablePosition;
		Vector3 screenPosition = cam.WorldToScreenPoint (rect.position);
		screenPosition.z = 11f;
		Vector3 worldPosition = cam.ScreenToWorldPoint (screenPosition);

		throwableObject = Instantiate (LoadoutGuns.singleton.GetGunPrefabWithName(throwable), worldPosition, Quaternion.identity);
	}
	
	/// <summary>
	/// Always shows the chosen accessory on the preview, but saves it only if owned. For example,
	/// "1M4A1_ACCESSORY" is written only when "M4A1_ACCESSORY_" followed by that type's number
	/// reads 1.
	/// </summary>
	public void SetGunAccessory (string accessoryName) {
		// "None" clears the accessory and saves 0 without an ownership check, then returns before
		// the sound and the layer pass.
		if (accessoryName == "None") {

			gunCustomizeScript.SetAccessory (AttachmentManager.AccessoryType.None, false);
			PlayerPrefs.SetInt (activeLoadout + "" + currentGun + "_ACCESSORY", 0);
			return;

		} else {

			gunCustomizeScript.SetAccessory (AttachmentManager.Instance.GetAccessoryTypeFromName (accessoryName), false);

			if (PlayerPrefs.GetInt (currentGun + "_ACCESSORY_" + (int)AttachmentManager.Instance.GetAccessoryTypeFromName (accessoryName)) == 1)
				PlayerPrefs.SetInt (activeLoadout + "" + currentGun + "_ACCESSORY", (int)AttachmentManager.Instance.GetAccessoryTypeFromName (accessoryName));

			UIAudioManager.Instance.PlayClip (UIAudioManager.Instance.SelectSound);
		}

		// Puts every renderer under the preview on "Default", including renderers that came with
		// the new attachment.
		Renderer[] renderers = currentGunObject.transform.GetComponentsInChildren<Renderer> ();
		for (int i = 0; i < renderers.Length; i++) {
			renderers [i].gameObject.layer = LayerMask.NameToLayer ("Default");
		}
	}

	/// <summary>
	/// Same rules as SetGunAccessory, using the "_BARREL" keys.
	/// </summary>
	public void SetGunBarrel (string barrelName) {
		if (barrelName == "None") {

			gunCustomizeScript.SetBarrel (AttachmentManager.BarrelType.None, false);
			PlayerPrefs.SetInt (activeLoadout + "" + currentGun + "_BARREL", 0);
			return;

		} else {

			gunCustomizeScript.SetBarrel (AttachmentManager.Instance.GetBarrelTypeFromName (barrelName), false);

			if (PlayerPrefs.GetInt (currentGun + "_BARREL_" + (int)AttachmentManager.Instance.GetBarrelTypeFromName (barrelName)) == 1)
				PlayerPrefs.SetInt (activeLoadout + "" + currentGun + "_BARREL", (int)AttachmentManager.Instance.GetBarrelTypeFromName (barrelName));

			UIAudioManager.Instance.PlayClip (UIAudioManager.Instance.SelectSound);
		}

		Renderer[] renderers = currentGunObject.transform.GetComponentsInChildren<Renderer> ();
		for (int i = 0; i < renderers.Length; i++) {
			renderers [i].gameObject.layer = LayerMask.NameToLayer ("Default");
		}
	}

	/// <summary>
	/// Same rules as SetGunAccessory, using the "_SIGHT" keys.
	/// </summary>
	public void SetGunSight (string sightName) {
		if (sightName == "None") {

			gunCustomizeScript.SetSights (AttachmentManager.SightType.None);
			PlayerPrefs.SetInt (activeLoadout + "" + currentGun + "_SIGHT", 0);
			return;

		} else {

			gunCustomizeScript.SetSights (AttachmentManager.Instance.GetSightTypeFromName (sightName));

			if (PlayerPrefs.GetInt (currentGun + "_SIGHT_" + (int)AttachmentManager.Instance.GetSightTypeFromName (sightName)) == 1)
				PlayerPrefs.SetInt (activeLoadout + "" + currentGun + "_SIGHT", (int)AttachmentManager.Instance.GetSightTypeFromName (sightName));

			UIAudioManager.Instance.PlayClip (UIAudioManager.Instance.SelectSound);
		}

		Renderer[] renderers = currentGunObject.transform.GetComponentsInChildren<Renderer> ();
		for (int i = 0; i < renderers.Length; i++) {
			renderers [i].gameObject.layer = LayerMask.NameToLayer ("Default");
		}
	}

	/// <summary>
	/// Selects the matching camo button, then shows the camo on the preview. Camo ownership is read
	/// from ObscuredPrefs under "_HASCAMO_", unlike attachment ownership, which is read from
	/// PlayerPrefs.
	/// </summary>
	public void SetGunCamo (string camoName) {
		// Selecting before applying means a camo that can't be saved is still shown as selected.
		for (int i = 0; i < camoButtons.Count; i++) {
			camoButtons [i].RefreshButton (currentGun);

			if (camoButtons [i].camoType == CamoManager.Instance.GetCamoTypeFromName (camoName))
				camoButtons [i].SelectButton ();
		}
			
		// "None" removes the camo and saves 0 at once. Any other name is shown, but saved only if
		// owned.
		if (camoName == "None") {
			gunCustomizeScript.RemoveCamo ();
			PlayerPrefs.SetInt (activeLoadout + "" + currentGun + "_CAMO", 0);
		} else {

			gunCustomizeScript.AddCamo (CamoManager.Instance.GetCamoTypeFromName (camoName));
            Color[] colors = CamoManager.Instance.GetCamoColors(CamoManager.Instance.GetCamoTypeFromName(camoName));
			gunCustomizeScript.SetGunCamo (colors);

			if (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt (currentGun + "_HASCAMO_" + (int)CamoManager.Instance.GetCamoTypeFromName (camoName)) == 1)
				PlayerPrefs.SetInt (activeLoadout + "" + currentGun + "_CAMO", (int)CamoManager.Instance.GetCamoTypeFromName (camoName));

			UIAudioManager.Instance.PlayClip (UIAudioManager.Instance.SelectSound);
		}
				
	}

	/// <summary>
	/// Deselects every registered camo button; RegisterButton calls it before the saved camo is
	/// selected again.
	/// </summary>
	public void ResetButtonColors ()
	{
		for (int i = 0; i < camoButtons.Count; i++) 
		{
			camoButtons[i].DeselectButton();
		}
	}

	/// <summary>
	/// Takes up to three sprites from KillstreakManager; an image without one is cleared. Needs at least three images.
	/// </summary>
	public void RefreshKillstreaks () {
		Sprite[] killstreakSprites = KillstreakManager.singleton.GetKillstreakSpritesFromLoadout (activeLoadout);

		for (int i = 0; i < 3; i++) {
			killstreakImages [i].sprite = i < killstreakSprites.Length ? killstreakSprites [i] : null;
		}
	}

	/// <summary>
	/// Hides every perk image, then shows one per saved perk that is not None, packed from the
	/// start. Perks saved in slots 1 and 5 fill images 0 and 1. Needs at least as many images as
	/// there are saved perks.
	/// </summary>
	public void RefreshPerks () {
		
		int imageNumber = 0;

		for (int i = 0; i < perkImages.Length; i++) {
			perkImages [i].gameObject.SetActive (false);
		}

		List<PerkManager.Perk> perks = new List<PerkManager.Perk> ();

		// Reads keys like "0perk0" to "0perk7"; a missing key reads as 0.
		for (int i = 0; i < 8; i++) {
			
			PerkManager.Perk savedPerk = (PerkManager.Perk)PlayerPrefs.GetInt (activeLoadout + "perk" + i);

			if (savedPerk != PerkManager.Perk.None) {
				perks.Add (savedPerk);

				perkImages [imageNumber].gameObject.SetActive (true);

				perkImages [imageNumber].sprite = PerkManager.singleton.perkSpritesDictionary [savedPerk];

				imageNumber++;
			}
		}
	}

	/// <summary>
	/// Deselects every registered attachment button of every category.
	/// </summary>
	public void ResetAttachmentButtonColors ()
	{
		for (int i = 0; i < attachmentButtons.Count; i++) 
		{
			attachmentButtons[i].DeselectButton();
		}
	}

	/// <summary>
	/// Like SetGunAsPrimary, but for the secondary slot: the name is saved under "SecondaryGun" and
	/// the model is placed at depth 13.
	/// </summary>
	public void SetGunAsSecondary (bool playSound = true) {
		secondaryGun = currentGun;
		secondaryGunText.text = secondaryGun;
		PlayerPrefs.SetString (activeLoadout + "SecondaryGun", currentGun);

		if (playSound)
			UIAudioManager.Instance.PlayClip (UIAudioManager.Instance.EquipGunSound);

		if (secondaryGunObject != null)
			Destroy (secondaryGunObject);

		RectTransform rect = secondaryGunPosition;
		Vector3 screenPosition = cam.WorldToScreenPoint (rect.position);
		screenPosition.z = 13f;
		Vector3 worldPosition = cam.ScreenToWorldPoint (screenPosition);
		
		secondaryGunObject = Instantiate (LoadoutGuns.singleton.GetGunPrefabWithName(secondaryGun), worldPosition, Quaternion.identity);

		GunCustomizeScript secondaryGunCustomizeScript = secondaryGunObject.GetComponent<GunCustomizeScript> ();

		// Read with currentGun as the key, which here is the same name as secondaryGun.
		CamoManager.CamoType camoType = (CamoManager.CamoType)PlayerPrefs.GetInt (activeLoadout + "" + currentGun + "_CAMO");
		secondaryGunCustomizeScript.AddCamo (camoType);
        secondaryGunCustomizeScript.SetGunCamo (CamoManager.Instance.GetCamoColors(camoType));

		secondaryGunCustomizeScript.SetSights ((AttachmentManager.SightType)PlayerPrefs.GetInt (activeLoadout + "" + currentGun + "_SIGHT"));
		secondaryGunCustomizeScript.SetAccessory ((AttachmentManager.AccessoryType)PlayerPrefs.GetInt (activeLoadout + "" + currentGun + "_ACCESSORY"), false);
		secondaryGunCustomizeScript.SetBarrel ((AttachmentManager.BarrelType)PlayerPrefs.GetInt (activeLoadout + "" + currentGun + "_BARREL"), false);

		Renderer[] renderers = secondaryGunCustomizeScript.transform.GetComponentsInChildren<Renderer> ();
		for (int i = 0; i < renderers.Length; i++) {
			renderers [i].gameObject.layer = LayerMask.NameToLayer ("HighDepth");
		}
	}

	/// <summary>
	/// Resets the spin and the idle animation, then steps back through guns with wrap-around. With
	/// four guns, index 0 goes to 3. Expects a non-empty list.
	/// </summary>
	public void PreviousGun ()
	{
		gunRotationPoint.localRotation = Quaternion.identity;

		bounceTurnGun.enabled = true;

		currentGunIndex--;

		if (currentGunIndex < 0) {
			currentGunIndex = guns.Count - 1;
		}

		SetCurrentGun (guns [currentGunIndex]);
		
		UIAudioManager.Instance.PlayClip (UIAudioManager.Instance.SelectSound);
	}

	/// <summary>
	/// Steps forward with wrap-around: with four guns, index 3 goes to 0.
	/// </summary>
	public void NextGun ()
	{
		gunRotationPoint.localRotation = Quaternion.identity;

		bounceTurnGun.enabled = true;

		currentGunIndex++;

		if (currentGunIndex >= guns.Count) {
			currentGunIndex = 0;
		}

		SetCurrentGun (guns [currentGunIndex]);

		UIAudioManager.Instance.PlayClip (UIAudioManager.Instance.SelectSound);
	}

	/// <summary>
	/// Reapplies the saved camo and rebuilds the loadout, then restores the slot models'
	/// visibility. The primary model's state before the rebuild decides whether all three are
	/// shown.
	/// </summary>
	public void RefreshCurrentWeaponCustomization () {
		bool show = false;

		if (primaryGunObject) {
			show = primaryGunObject.activeSelf;
		}

		int camoType = PlayerPrefs.GetInt (activeLoadout + "" + currentGun + "_CAMO");
		string camoName = CamoManager.Instance.GetCamoNameFromType ((CamoManager.CamoType)camoType);

		SetGunCamo (camoName);

		// RefreshLoadout destroys and rebuilds the slot models, so their visibility must be set
		// again after it.
		RefreshLoadout ();

		ShowBottomGuns (show);
	}

	/// <summary>
	/// Shows weapon gunName in the large preview. If it is owned, it is also equipped into the current
	/// slot. If not, the price is shown. Its saved camo and attachments are then applied. The model
	/// is rebuilt only when the name changes.
	/// </summary>
	public void SetCurrentGun (string gunName)
	{
		// Rebuilding only when the name changes keeps the current model, and its rotation, when
		// the same weapon is shown again, as after a purchase.
		if (currentGun != gunName) {

			if (currentGunObject) {
				Destroy (currentGunObject);
			}
				
			currentGunObject = Instantiate (LoadoutGuns.singleton.GetGunPrefabWithName (gunName));

			currentGunObject.transform.SetParent (gunRotationPoint);

			currentGunObject.transform.localPosition = Vector3.zero;
			currentGunObject.transform.localRotation = Quaternion.identity;
			// The scale is multiplied rather than set, so the prefab's own scale is kept in
			// proportion.
			currentGunObject.transform.localScale = currentGunObject.transform.localScale * 15f;
		}

		// The condition's branch is empty, so these throwable and launcher names skip the
		// component lookup and camo removal. Every other weapon gets its component fetched and its
		// camo stripped, and the saved camo is applied again further down.
		if (gunName == "M67 FRAG" || gunName == "RPG-7V2" || gunName == "M84 FLASHBANG" 
			|| gunName == "THROWING KNIFE" || gunName == "M18 SMOKE GRENADE" || gunName == "M320 HE") ; else {
			gunCustomizeScript = currentGunObject.GetComponent<GunCustomizeScript> ();
			gunCustomizeScript.RemoveCamo ();
		}

		gunNameText.text = gunName;

		// Assigned before equipping because SetGunAsPrimary and the others read currentGun for the
		// slot value and the customization keys.
		currentGun = gunName;

		// Keeps the arrow position in step when gunName was picked by name rather than by the arrows. A
		// name missing from the list leaves the index as it was.
		for (int i = 0; i < guns.Count; i++) {
			if (guns [i] == gunName) {
				currentGunIndex = i;
			}
		}

		// An unlocked weapon goes straight into the selected slot. Slot types 3 and 4 match no
		// case, so nothing is equipped.
		if (PlayerPrefs.GetInt ("UNLOCKED_" + gunName) == 1) {
			switch (currentSlotType) {
			case SlotType.Primary:
				SetGunAsPrimary (false);
				break;

			case SlotType.Secondary:
				SetGunAsSecondary (false);
				break;

			case SlotType.Throwable:
				SetAsThrowable (false);
				break;
			}

			// Owned weapons hide the purchase button. The names in this list also hide the camo
			// list and attachments button, since they take no customization.
			purchaseButtonText.gameObject.SetActive (false);

			if (gunName == "M67 FRAG" || gunName == "RPG-7V2" || gunName == "M84 FLASHBANG" 
				|| gunName == "THROWING KNIFE" || gunName == "M18 SMOKE GRENADE" || gunName == "M320 HE") 
			{
				camoList.SetActive (false);
				attachmentsButton.SetActive (false);
			}
			else
			{
				camoList.SetActive (true);
				attachmentsButton.SetActive (true);
			}

		} else {
			// A locked weapon can't be customized. The button shows its price, for example
			// "PURCHASE\n(9,000 CREDITS)".
			purchaseButtonText.gameObject.SetActive (true);

			camoList.SetActive (false);
			attachmentsButton.SetActive (false);

			purchaseButtonText.text = "PURCHASE\n(" + string.Format ("{0:n0}", GetCostOfGun (gunName)) + " CREDITS)";
		}
			
		// Applies the saved camo, sight, accessory and barrel in turn. Each saved number goes to a
		// name and back to a type before being applied, and is written back only if the ownership
		// key reads 1.
		if (gunName == "M67 FRAG" || gunName == "RPG-7V2" || gunName == "M84 FLASHBANG" 
			|| gunName == "THROWING KNIFE" || gunName == "M18 SMOKE GRENADE" || gunName == "M320 HE") ; else {

			int camoType = PlayerPrefs.GetInt (activeLoadout + "" + currentGun + "_CAMO");
			string camoName = CamoManager.Instance.GetCamoNameFromType ((CamoManager.CamoType)camoType);

			SetGunCamo (camoName);

			int sightType = PlayerPrefs.GetInt (activeLoadout + "" + currentGun + "_SIGHT");
			string sightName = AttachmentManager.Instance.GetSightNameFromType ((AttachmentManager.SightType)sightType);

			gunCustomizeScript.SetSights (AttachmentManager.Instance.GetSightTypeFromName (sightName));

			if (PlayerPrefs.GetInt (currentGun + "_SIGHT_" + (int)AttachmentManager.Instance.GetSightTypeFromName (sightName)) == 1)
				PlayerPrefs.SetInt (activeLoadout + "" + currentGun + "_SIGHT", (int)AttachmentManager.Instance.GetSightTypeFromName (sightName));

			int accessoryType = PlayerPrefs.GetInt (activeLoadout + "" + currentGun + "_ACCESSORY");
			string accessoryName = AttachmentManager.Instance.GetAccessoryNameFromType ((AttachmentManager.AccessoryType)accessoryType);

			gunCustomizeScript.SetAccessory (AttachmentManager.Instance.GetAccessoryTypeFromName (accessoryName), false);

			if (PlayerPrefs.GetInt (currentGun + "_ACCESSORY_" + (int)AttachmentManager.Instance.GetAccessoryTypeFromName (accessoryName)) == 1)
				PlayerPrefs.SetInt (activeLoadout + "" + currentGun + "_ACCESSORY", (int)AttachmentManager.Instance.GetAccessoryTypeFromName (accessoryName));

			int barrelType = PlayerPrefs.GetInt (activeLoadout + "" + currentGun + "_BARREL");
			string barrelName = AttachmentManager.Instance.GetBarrelNameFromType ((AttachmentManager.BarrelType)barrelType);

			gunCustomizeScript.SetBarrel (AttachmentManager.Instance.GetBarrelTypeFromName (barrelName), false);

			if (PlayerPrefs.GetInt (currentGun + "_BARREL_" + (int)AttachmentManager.Instance.GetBarrelTypeFromName (barrelName)) == 1)
				PlayerPrefs.SetInt (activeLoadout + "" + currentGun + "_BARREL", (int)AttachmentManager.Instance.GetBarrelTypeFromName (barrelName));
		}

		// This list also contains "BUTTERFLY KNIFE", which the earlier name checks don't include,
		// so that weapon gets customization but no stats panel.
		if (gunName == "M67 FRAG" ||  gunName == "M84 FLASHBANG" 
			|| gunName == "THROWING KNIFE" || gunName == "M18 SMOKE GRENADE" 
			|| gunName == "BUTTERFLY KNIFE" || gunName == "M320 HE" || gunName == "RPG-7V2")
		{
			WeaponStatsUI.singleton.gameObject.SetActive (false);
		}
		else
		{
			WeaponStatsUI.singleton.gameObject.SetActive (true);

			gunStats stats = GunStats.singleton.GetGunStats (GunStats.singleton.WeaponNameToWeaponType (gunName));

			// Damage is per shot across all projectiles: a maximum damage of 20 with 8 projectiles
			// shows as 160.
			WeaponStatsUI.singleton.SetDamage (stats.maxDamage * stats.projectilesPerShot);
			WeaponStatsUI.singleton.SetAccuracy (stats.adsMinSpread, stats.spreadIncrease);
			WeaponStatsUI.singleton.SetRange (stats.muzzleVelocity);
			WeaponStatsUI.singleton.SetRateOfFire ((int)stats.RPM);
			WeaponStatsUI.singleton.SetHipFire (stats.hipMinSpread, stats.spreadIncrease);

			weaponStatsCustomizeGun.SetDamage (stats.maxDamage * stats.projectilesPerShot);
			weaponStatsCustomizeGun.SetAccuracy (stats.adsMinSpread, stats.spreadIncrease);
			weaponStatsCustomizeGun.SetRange (stats.muzzleVelocity);
			weaponStatsCustomizeGun.SetRateOfFire ((int)stats.RPM);
			weaponStatsCustomizeGun.SetHipFire (stats.hipMinSpread, stats.spreadIncrease);
		}

		// Puts every renderer under the preview on "Default", since the same model may have just
		// received new attachments.
		Renderer[] renderers = currentGunObject.transform.GetComponentsInChildren<Renderer> ();
		for (int i = 0; i < renderers.Length; i++) {
			renderers [i].gameObject.layer = LayerMask.NameToLayer ("Default");
		}
	}
}

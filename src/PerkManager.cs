using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

//This script manages perks
public class PerkManager : MonoBehaviour
{
	//Singleton
	public static PerkManager singleton;

	//The perk that we are checking out
	private Perk activePerk;
	//What loadout we are modifying perks in
	private int activeLoadout;

	//The used perks in the lobby menu
	private List<Perk> currentPerks;

	//The 3 GameObjects we can use
	public GameObject usePerk;
	public GameObject stopUsingPerk;
	public GameObject perkLocked;

	//The 'Loadout' text
	public Text loadoutText;
	//Why the perk is locked
	public Text perkLockedText;

	//The parent used for the points we use
	public Transform pointsUsedParent;

	//Perks name
	public Text perkName;

	//Perk description
	public Text perkDescription;

	//How much the perk will cost
	public Text perkPrice;

	//The parent used for all perk items
	public Transform perkUIItemsParent;

	//The perk item prefab used to display each perk the player can use
	public GameObject perkUIItemPrefab;

	//The sprites for each perk in order. So this would be [FastSwitching, Overpack, FastRegen, Loaded etc...]
	public Sprite[] perkSpritesInOrder;

	//The perk glyph sprite for each perk
	public Dictionary<Perk, Sprite> perkSpritesDictionary;
	/// <summary>
	/// Filled by PerkUIItem.SetPerkType. Each perk may register only once, because Dictionary.Add
	/// throws on a duplicate key.
	/// </summary>
	public Dictionary<Perk, PerkUIItem> perkUIItems;

	//Are we currently in the lobby menu or not?
	public bool inLoadoutMenu = true;

	//The perk types
	public enum Perk {
		/// <summary>
		/// Saved loadouts store these as ints and sprites follow this order, so reordering or
		/// inserting values changes saved perks. None (0) means an empty slot.
		/// </summary>
		None,
		FastSwitching, //Faster switching weapons (harder to click on the right one)
		ExtraThrowable, //1 extra extra throwable
		FastRegen, //Faster health regen
		ExtraMags, //1 extra magazine for secondary and primary
		DontShowOnMiniMap, //Don't show up on the minimap
		FasterSprinting, //Faster sprinting and faster sprint enter and exit
		FasterReload, //Faster reloading
		MoveFasterWhileAiming, //Faster speed while aiming
		AimFaster, //Faster aiming in and out
		SprintWhileReloading, //Sprint while reloading
		IncreaseExplosiveDamage, //(20% more damage to explosive damage on enemies)
		DecreaseExplosiveHurtDamage, //(8x less damage done by your own explosions)
		ShowOnMiniMapForLessTime, //(show on minimap for 3 seconds each time you kill someone (show on minimap for 8 seconds every 4 kills in KOTH))
		SilentFootsteps,
		TriggerFinger,
		ExtendedMagazines,
		KillStreakRequiresOneLessKill,
		HeadshotsGiveMoreXP,
		HearFootstepsLouder,
		InvisibleNametag,
		FasterKnife,
		FMJ
	}

	//All of the stats for a single perk
	public struct PerkStats {
		/// <summary>
		/// UsePerk caps the total at 8 points per loadout.
		/// </summary>
		public int points; //How much points this perk is worth (each start of the game you get 8 perk points)
		public string name; //The name of the perk
		public string description; //Perk description
	}
		
	void Awake(){
		singleton = this;
		perkUIItems = new Dictionary<Perk, PerkUIItem> ();
		perkSpritesDictionary = new Dictionary<Perk, Sprite> ();
		currentPerks = new List<Perk> ();
		// The sprite map is built in Awake so the SetPerkType calls made from Start can read it.
		PopulatePerkSpriteDictionary ();
	}

	void Start(){
		//Only run if we are in the lobby menu. We don't run this if we are in the game scene since we won't be able to use this script, but instead the GameLoadoutManager.cs script
		if (inLoadoutMenu == true) {
			perkName.text = string.Empty;
			perkDescription.text = string.Empty;
			perkPrice.text = string.Empty;
			usePerk.SetActive (false);
			stopUsingPerk.SetActive (false);
			PopulatePerkUIItems ();
			LoadPerks ();
			RefreshPointsUsed ();
			RefreshPerkUIItemColors ();

			// Needs at least one perk item. This also sets activePerk to the first perk.
			ShowPerkDescription (perkUIItemsParent.GetChild (0).GetComponent<PerkUIItem> ().perkType);

			//Get active loadout from the loadout menu in the lobby meny
			if (LoadoutManager.Instance) {
				SetActiveLoadout (LoadoutManager.Instance.activeLoadout);
			}
		}
	}

	//Reload the perks available and set the loadout we are editing
	//This function is called from LoadoutManager.cs
	public void SetActiveLoadout(int loadout){
		activeLoadout = loadout;

		perkName.text = string.Empty;
		perkDescription.text = string.Empty;
		perkPrice.text = string.Empty;
		usePerk.SetActive (false);
		stopUsingPerk.SetActive (false);
		// A fresh list is needed because LoadPerks only appends.
		currentPerks = new List<Perk> ();
		LoadPerks ();
		RefreshPointsUsed ();
		RefreshPerkUIItemColors ();

		ShowPerkDescription (perkUIItemsParent.GetChild (0).GetComponent<PerkUIItem> ().perkType);
	}

	//Store the perk sprite for each perk
	private void PopulatePerkSpriteDictionary(){
		//Each perk other than None takes the next sprite in perkSpritesInOrder
		int i = 0;
		//Go through each enum in 'Perk' enum
		foreach (Perk perk in System.Enum.GetValues(typeof(Perk))){
			// Enum.GetValues returns values in ascending order, so sprite i goes to the perk with
			// value i+1. perkSpritesInOrder needs one sprite for each of the 22 non-None perks.
			if (perk != Perk.None) {
				perkSpritesDictionary.Add (perk, perkSpritesInOrder [i]);
				i++;
			}
		}
	}

	//Makes the perk items
	private void PopulatePerkUIItems(){
		//Go through every perk type
		//NOTE: No code was written for the None perk type currently
		foreach (Perk perk in System.Enum.GetValues(typeof(Perk))){
			if (perk != Perk.None) {
				GameObject perkUIItem = Instantiate (perkUIItemPrefab);
				perkUIItem.transform.SetParent (perkUIItemsParent);
				perkUIItem.GetComponent<PerkUIItem> ().SetPerkType (perk);
				perkUIItem.GetComponent<RectTransform> ().localScale = Vector3.one; //So for a weird fucking reason the scale of the gameobject would sometimes be changed, these two lines fix that issue
				perkUIItem.GetComponent<RectTransform> ().localPosition = Vector3.zero;
			}
		}
	}

	//Get every perk currently being used
	private void LoadPerks(){
		// Keys look like "0perk3" (loadout 0, slot 3). Eight slots suffice because no perk costs
		// less than 1 of the 8 points. A missing key reads as 0 and is skipped.
		for (int i = 0; i < 8; i++) {
			//If we find a perk that we have unlocked, make the class show us having that perk
			Perk p = (Perk)PlayerPrefs.GetInt (activeLoadout + "perk" + i);
			if (p != Perk.None) {
				currentPerks.Add (p);
			}
		}
	}

	//Save the current perks we have used to PlayerPrefs so next time the user can use those same perks
	private void SaveAllPerks(){
		//First empty all perks
		for (int i = 0; i < 8; i++) {
			// All 8 slots are cleared first, so removed perks do not linger in higher slots.
			PlayerPrefs.SetInt (activeLoadout + "perk" + i, 0);
		}

		//Then add the current perks back to Player Prefs
		for (int i = 0; i < currentPerks.Count; i++) {
			// Slots were just cleared, so this always holds; perks end up packed into slots 0 to
			// Count-1.
			Perk p = (Perk)PlayerPrefs.GetInt (activeLoadout + "perk" + i);
			if (p == Perk.None) {
				PlayerPrefs.SetInt (activeLoadout + "perk" + i, (int)currentPerks [i]);
			}
		}
	}

	//Buttons
	//----------
	//Uses a perk if we have not reached 8 points already
	public void UsePerk(){
		// A duplicate or over-budget perk is ignored silently, e.g. 5 points used plus
		// Undetectable's 5 makes 10, which is over 8. The UI is refreshed either way.
		if (currentPerks.Contains (activePerk) == false) {
			if (GetPointsUsed () + GetPerkStats (activePerk).points <= 8) {
				currentPerks.Add (activePerk);
				SaveAllPerks ();
			}
		}

		RefreshPointsUsed ();
		RefreshPerkUIItemColors ();
		ShowPerkDescription(activePerk);

		if (LoadoutManager.Instance) {
			LoadoutManager.Instance.RefreshPerks ();
		}
	}

	//Stops using a perk
	public void StopUsingPerk(){
		if (currentPerks.Contains (activePerk) == true) {
			currentPerks.Remove (activePerk);
			SaveAllPerks ();
		}

		RefreshPointsUsed ();
		RefreshPerkUIItemColors ();
		ShowPerkDescription(activePerk);

		if (LoadoutManager.Instance) {
			LoadoutManager.Instance.RefreshPerks ();
		}
	}

	//Return the amount of perk points we have used in the current loadout
	private int GetPointsUsed(){
		int points = 0;
		for (int i = 0; i < currentPerks.Count; i++) {
			points += GetPerkStats (currentPerks [i]).points;
		}
		return points;
	}

	//Resets the color of each points the player has used, and changes the color of points that are supposed to be orange
	private void RefreshPointsUsed(){
		//First get the amount of points the player has used
		int points = 0;
		for (int i = 0; i < currentPerks.Count; i++) {
			points += GetPerkStats (currentPerks [i]).points;
		}

		//Then check each point and if they are under the amount of points already setted, then turn them orange, otherwise, make them black
		for (int i = 0; i < pointsUsedParent.childCount; i++) {
			// One child per point. With 5 points used, children 0 to 4 turn orange and the rest
			// black.
			if (i < points) {
				pointsUsedParent.GetChild (i).GetComponent<Image> ().color = new Color (232f / 255f, 79f / 255f, 0f, 200f / 255f);
			} else {
				pointsUsedParent.GetChild (i).GetComponent<Image> ().color = new Color (0f, 0f, 0f, 200f / 255f);
			}
		}
	}

	//Return the perk stats of a perk using a perk enum
	public PerkStats GetPerkStats(Perk p){
		// Perk.None falls through the switch, returning 0 points and a null name and description.
		PerkStats stats = new PerkStats ();

		switch (p) {
		//Fast Switching
		case Perk.FastSwitching:
			stats.name = "Swift Hands";
			stats.points = 1;
			stats.description = "Switch weapons faster.";
			break;
		//Extra Throwable
		case Perk.ExtraThrowable:
			stats.name = "Overpack";
			stats.points = 2;
			stats.description = "Start off with one extra throwable.";
			break;
		//Fast Healing
		case Perk.FastRegen:
			stats.name = "Rapid Heal";
			stats.points = 2;
			stats.description = "Regenerate health faster.";
			break;
		//Extra Magazines
		case Perk.ExtraMags:
			stats.name = "Loaded";
			stats.points = 3;
			stats.description = "Start off with more ammunition.";
			break;
		//Undetectable
		case Perk.DontShowOnMiniMap:
			stats.name = "Undetectable";
			stats.points = 5;
			stats.description = "Never show up on the minimap.";
			break;
		//Faster Sprinting
		case Perk.FasterSprinting:
			stats.name = "Enhanced";
			stats.points = 3;
			stats.description = "Increase sprinting speed.";
			break;
		//Faster Reloading
		case Perk.FasterReload:
			stats.name = "Optimize";
			stats.points = 3;
			stats.description = "Increase gun reloading speed.";
			break;
		//Move Faster While Aiming
		case Perk.MoveFasterWhileAiming:
			stats.name = "Super Strafe";
			stats.points = 2;
			stats.description = "Move faster while aiming.";
			break;
		//Aim Faster
		case Perk.AimFaster:
			stats.name = "Rapid Draw";
			stats.points = 1;
			stats.description = "Aim down sights faster.";
			break;
		//Sprint While Reloading
		case Perk.SprintWhileReloading:
			stats.name = "Multitask";
			stats.points = 1;
			stats.description = "Sprint while reloading.";
			break;
		//Increased Explosive Damage
		case Perk.IncreaseExplosiveDamage:
			stats.name = "Shockwave";
			stats.points = 3;
			stats.description = "Increase explosive damage from throwables.";
			break;
		//Decrease Explosive Self Damage
		case Perk.DecreaseExplosiveHurtDamage:
			stats.name = "Shield";
			stats.points = 3;
			stats.description = "Explosives do less damage to you.";
			break;
		//Stealth
		case Perk.ShowOnMiniMapForLessTime:
			stats.name = "Stealth";
			stats.points = 4;
			stats.description = "Show up on the minimap for less time.";
			break;
		//Silent Footsteps
		case Perk.SilentFootsteps:
			stats.name = "Sneak";
			stats.points = 2;
			stats.description = "Make your footsteps silent to other players.";
			break;
		//Trigger Finger
		case Perk.TriggerFinger:
			stats.name = "Trigger Finger";
			stats.points = 1;
			stats.description = "Hold down the shoot button to fire semi auto weapons instead of tapping the shoot button.";
			break;
		case Perk.ExtendedMagazines:
			stats.name = "Extended";
			stats.points = 2;
			stats.description = "Increase magazine size.";
			break;
		case Perk.KillStreakRequiresOneLessKill:
			stats.name = "Accelerate";
			stats.points = 1;
			stats.description = "Kill streaks require one less kill.";
			break;
		case Perk.HeadshotsGiveMoreXP:
			stats.name = "Headhunter";
			stats.points = 1;
			stats.description = "Headshots give more XP.";
			break;
		case Perk.HearFootstepsLouder:
			stats.name = "Distinguisher";
			stats.points = 2;
			stats.description = "Hear other player's footsteps louder.";
			break;
		case Perk.InvisibleNametag:
			stats.name = "Phantom";
			stats.points = 5;
			stats.description = "Your nametag is hidden to other players.";
			break;
		case Perk.FasterKnife:
			stats.name = "Quick Blade";
			stats.points = 1;
			stats.description = "Knife faster.";
			break;
		case Perk.FMJ:
			stats.name = "FMJ";
			stats.points = 2;
			stats.description = "Bullets don't slow down as much when going through other players. The amount of collaterals you can get with one bullet is increased.";
			break;
		}

		return stats;
	}

	//Refresh the color of each perk UI item
	private void RefreshPerkUIItemColors(){
		//Go through each perk UI item and check if the player has that unlocked or not in their equipment. If they do, then make the perk uiitem color be green.
		//If the player does not have it unlocked, then lock it and stop them from using it
		foreach (KeyValuePair<Perk, PerkUIItem> item in perkUIItems) {
			item.Value.img.color = Color.white;
			// A perk above the player's rank is also removed from the loadout and the change is
			// saved, so locked perks never stay equipped.
			if (XPManager.singleton.GetRank (XPManager.singleton.GetXP ()) < XPManager.singleton.perkUnlocksPerRank [item.Key]) {
				//Can't use this perk yet, stop using it
				if (currentPerks.Contains (item.Key)) {
					currentPerks.Remove (item.Key);
					SaveAllPerks ();
				}
				item.Value.img.color = new Color (0.5f, 0.5f, 0.5f, 1);
			}
		}

		// Colour precedence: locked is grey, then equipped turns green, then the selected perk
		// turns yellow over both.
		for (int i = 0; i < currentPerks.Count; i++) {
			perkUIItems [currentPerks [i]].img.color = new Color (100f/255f, 1f, 100f/255f, 1);
		}

		if (activePerk != Perk.None) {
			// Every perk other than None must have a UI item here, or the lookup throws.
			perkUIItems[activePerk].img.color = new Color(232f/255f, 200f/255f, 100f/255f, 1);
		}
	}

	//Show the information about a certain perk
	//NOTE: This doesn't work with the Perk.None since they don't have any information
	public void ShowPerkDescription(Perk p){
		activePerk = p;
		PerkStats stats = GetPerkStats (p);

		//Fill in the informaition with the current perk
		perkName.text = stats.name;
		perkDescription.text = stats.description;

		string point = " POINTS";
		// Singular only for exactly 1 point.
		if (stats.points == 1) {
			point = " POINT";
		}

		perkPrice.text = "REQUIRES " + stats.points + point;

		//Show if the perk is locked or not
		if (XPManager.singleton.GetRank (XPManager.singleton.GetXP ()) >= XPManager.singleton.perkUnlocksPerRank [p]) {
			perkLocked.SetActive (false);
			//Show if the player has this perk already or not
			if (currentPerks.Contains (p)) {
				usePerk.SetActive (false);
				stopUsingPerk.SetActive (true);
			} else {
				usePerk.SetActive (true);
				stopUsingPerk.SetActive (false);
			}
		} else {
			//Not unlocked, lock it
			usePerk.SetActive (false);
			stopUsingPerk.SetActive (false);
			perkLocked.SetActive (true);
			perkLockedText.text = "UNLOCKS AT RANK " + XPManager.singleton.perkUnlocksPerRank [p];
		}

		RefreshPerkUIItemColors ();
	}
}

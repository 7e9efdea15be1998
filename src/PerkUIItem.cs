using UnityEngine;
using UnityEngine.UI;

//This is the object that manages a single perk they perk they will see in their loadout
public class PerkUIItem : MonoBehaviour
{
	//This UI item ihas a Perk of a certain type
	public PerkManager.Perk perkType;

	[HideInInspector]
	public Image img;

	void Awake(){
		// Awake runs during Instantiate, so img is ready when PerkManager calls SetPerkType right
		// after.
		img = GetComponent<Image> ();
	}

	//Set the perk tpe for this UI item
	public void SetPerkType(PerkManager.Perk perk){
		perkType = perk;
		// Registering the same perk twice throws on the duplicate key.
		PerkManager.singleton.perkUIItems.Add (perkType, this);
		// Needs PerkManager's sprite map, which it builds in Awake.
		img.sprite = PerkManager.singleton.perkSpritesDictionary [perk];
	}

	//Show information about this perk 
	public void ShowPerkDescription(){
		PerkManager.singleton.ShowPerkDescription (perkType);
	}
}

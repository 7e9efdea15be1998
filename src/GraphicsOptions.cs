using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class GraphicsOptions : MonoBehaviour {
	/// <summary>
	/// Dropdown on the same GameObject; its option order must match the indices 0 to 4 used by both
	/// switches below.
	/// </summary>
	UnityEngine.UI.Dropdown dropdownList; 

	void Awake() {
		dropdownList = GetComponent<UnityEngine.UI.Dropdown>();

		string graphics = PlayerPrefs.GetString("graphics");
		// PlayerPrefs.GetString returns an empty string for an unset key, so the first launch
		// stores and shows "Medium".
		if (graphics == string.Empty) {
			graphics = "Medium";
			PlayerPrefs.SetString("graphics", graphics);
		}

		int idx = 0;
		switch (graphics) {
		case "Very Low": idx = 0;	break;
		case "Low": 	 idx = 1;	break;
		case "Medium": 	 idx = 2;	break;
		case "High": 	 idx = 3;	break;
		case "Ultra": 	 idx = 4;	break;
		// A saved name that matches no case falls back to index 2, "Medium".
		default: 		 idx = 2;	break;
		}
		dropdownList.value = idx;
	}

	/// <summary>
	/// Saves the name for a dropdown index, so 3 becomes "High"; an out-of-range index saves
	/// "Medium".
	/// </summary>
	public void SetValue(int index) {
		string graphics = "Medium";
		switch (index) {
		case 0: graphics = "Very Low";	break;
		case 1: graphics = "Low";		break;
		case 2: graphics = "Medium";	break;
		case 3: graphics = "High";		break;
		case 4: graphics = "Ultra";		break;
		default: graphics = "Medium";	break;
		}
		PlayerPrefs.SetString("graphics", graphics);
	}

	/// <summary>
	/// Holds the same name-to-index pairs as the switches above.
	/// </summary>
	static Dictionary<string, int> qualityLevels = new Dictionary<string, int> { 
		{ "Very Low",  0 },
		{ "Low",  	   1 },
		{ "Medium",    2 },
		{ "High", 	   3 },
		{ "Ultra", 	   4 }
	};
}

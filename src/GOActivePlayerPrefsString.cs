/*
 * Hides its GameObject at Start unless the stored string equals value, ignoring letter case.
 */
using UnityEngine;

public class GOActivePlayerPrefsString : MonoBehaviour {

	public string key;
	public string value;
	// Use this for initialization
	void Start () {
	
		if (PlayerPrefs.GetString(key).ToLower() != value.ToLower()) {
			gameObject.SetActive(false);
		}
	}
	

}

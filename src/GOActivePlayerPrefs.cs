/*
 * Hides its GameObject at Start when the named PlayerPrefs integer is 0 or unset.
 */
using UnityEngine;

public class GOActivePlayerPrefs : MonoBehaviour {

	public string playerprefsInt;
	// Use this for initialization
	void Start () {
	
		if (PlayerPrefs.GetInt(playerprefsInt) == 0) {
			gameObject.SetActive(false);
		}
	}
	

}

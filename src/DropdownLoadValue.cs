/*
 * Restores a UI Dropdown's selection at start from the integer PlayerPrefs key named by
 * playerprefsName.
 */
using UnityEngine;
using UnityEngine.UI;

public class DropdownLoadValue : MonoBehaviour {

    public string playerprefsName;
    
    // Use this for initialization
    void Start () {
        GetComponent<Dropdown>().value = PlayerPrefs.GetInt(playerprefsName);
	}
}

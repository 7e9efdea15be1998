/*
 * Restores a saved frame-rate choice at Start and applies it through SetEnabled. SetEnabled swaps
 * two indicator objects, syncs the Toggle, sets a 30 or 60 target frame rate and saves the choice.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ThirtyFPSMode : MonoBehaviour {
    Toggle toggle;
    public GameObject enabledGO;
    public GameObject disabledGO;

    // Use this for initialization
    void Start () {
        // Must run before SetEnabled, which writes toggle.isOn.
        toggle = GetComponent<Toggle>();
        // A missing key returns 0, so the default is 60 fps.
        int mode = PlayerPrefs.GetInt("30FPSMode");
        if(mode == 1) {
            SetEnabled(true);
        }
        else {
            SetEnabled(false);
        }
    }
	public void SetEnabled(bool e) {
        enabledGO.SetActive(e);
        disabledGO.SetActive(!e);
        toggle.isOn = e;
        if(e) {
            Application.targetFrameRate = 30;
        }
        else {
            Application.targetFrameRate = 60;
        }
        PlayerPrefs.SetInt("30FPSMode", e ? 1 : 0);
        Application.targetFrameRate = e ? 30 : 60;
	}
}

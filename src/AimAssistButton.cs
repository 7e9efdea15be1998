/*
 * Keeps the aim assist toggle and its PlayerPrefs key in step, exposes the state through a static
 * singleton, and hides its own object once Awake has loaded the setting.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class AimAssistButton: MonoBehaviour
{
    public static AimAssistButton singleton;
    [HideInInspector]
    public bool isAimAssistEnabled = false;

    private Toggle toggle;

    void Awake()
    {
        singleton = this;

        toggle = GetComponent<Toggle> ();

        // An unset key reads 0 and is stored as 2, so aim assist defaults to on; afterwards 1
        // means off and 2 means on.
        if (PlayerPrefs.GetInt ("aimassist") == 0)
        {
            PlayerPrefs.SetInt ("aimassist",2);
        }

        //reversed to accomodate old settings
        int setting = PlayerPrefs.GetInt ("aimassist");
        if (setting == 1)
            isAimAssistEnabled = false;
        else
            isAimAssistEnabled = true;

        toggle.isOn = isAimAssistEnabled;
        gameObject.SetActive (false);
    }

    public void ToggleChanged(bool value)
    {
        this.isAimAssistEnabled = value;
        if (value)
        {
            PlayerPrefs.SetInt ("aimassist", 2);
        }
        else
        {
            PlayerPrefs.SetInt ("aimassist", 1);
        }
    }
}

/*
 * Drives the settings toggle for the sprint button and saves the choice under the PlayerPrefs key
 * SprintButton. A value of 0 means never set, 1 means disabled and 2 means enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class SprintButtonToggle : MonoBehaviour
{
    public static SprintButtonToggle singleton;

    [HideInInspector]
    public bool isEnabled;

    private Toggle toggle;

    public GameObject enabledGO;
    public GameObject disabledGO;


    void Awake()
    {
        singleton = this;
        toggle = this.GetComponent<Toggle>();
    }
    void Start()
    {
        // A missing key reads as 0 and is written as 1, so a fresh install starts with the button
        // disabled.
        if (PlayerPrefs.GetInt("SprintButton") == 0) //never been set before
        {
            PlayerPrefs.SetInt("SprintButton", 1); //disabled
        }
        int sprintToggle = PlayerPrefs.GetInt("SprintButton");
        SetEnabled(sprintToggle == 1 ? false : true);
        toggle.isOn = isEnabled;
    }

    /// <summary>
    /// Swaps which indicator object is shown, saves 2 or 1, and passes the state to the live
    /// SprintButton if one exists.
    /// </summary>
    void SetEnabled(bool e)
    {
        enabledGO.SetActive(e);
        disabledGO.SetActive(!e);
        isEnabled = e;
        if (e)
        {
            PlayerPrefs.SetInt("SprintButton", 2);
        }
        else
        {
            PlayerPrefs.SetInt("SprintButton", 1);
        }
        if (SprintButton.singleton)
        {
            SprintButton.singleton.ChangeToggleState(e);
        }

        toggle.isOn = e;
    }

    public void ToggleChanged(bool value)
    {
        SetEnabled(value);
    }
}

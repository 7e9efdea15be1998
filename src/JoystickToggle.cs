using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;

/// <summary>
/// Persists the static-joystick choice in the StaticJoystick pref, where 0 means unset and becomes
/// 2, 1 means disabled and anything else enabled. SetEnabled swaps the two indicator objects,
/// writes the pref back and tells ActualJoystick when it exists; the Toggle forwards changes
/// through ToggleChanged.
/// </summary>
public class JoystickToggle : MonoBehaviour
{
	public static JoystickToggle singleton;

	[HideInInspector]
	public bool isEnabled;

	private Toggle toggle;

	public GameObject enabledGO;
	public GameObject disabledGO;

	void Awake() {
		singleton = this;
		toggle = GetComponent<Toggle> ();
	}

	void Start() {
		if (PlayerPrefs.GetInt ("StaticJoystick") == 0) {
			PlayerPrefs.SetInt ("StaticJoystick", 2);
		}

		int setting = PlayerPrefs.GetInt ("StaticJoystick");
		// A value of 1 disables it; 2 or any other value enables it.
		SetEnabled (setting == 1 ? false : true);

		// The Toggle is synced after the state is applied so it shows the stored choice.
		toggle.isOn = isEnabled;
	}

	void SetEnabled(bool e) {
		enabledGO.SetActive (e);
		disabledGO.SetActive (!e);

		isEnabled = e;

		if (e) {
			PlayerPrefs.SetInt ("StaticJoystick", 2);
		} else {
			PlayerPrefs.SetInt ("StaticJoystick", 1);
		}

		if (ActualJoystick.singleton) {
			ActualJoystick.singleton.SwitchJoystickType (e);
		}
	}

	public void ToggleChanged(bool value) {
		SetEnabled (value);
	}
}

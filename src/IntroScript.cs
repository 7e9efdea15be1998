/*
 * Drives the main menu: at Awake it registers itself as Instance, unlocks the cursor, resets the
 * login id and stores the demo flag; at Start it sets vsync, reads the saved difficulty and sets
 * up notifications. Button handlers set the skirmish and multiplayer flags and load scenes, first
 * freeing memory where shown, and swap the menu's children for the graphics settings panel and
 * back.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.Collections.Generic;


public class IntroScript : MonoBehaviour
{
	public GameObject graphicsSettingsButton;
	public GameObject graphicsSettings;

	private bool isGraphicsSettingsShown;

	public bool isDemo;

	public bool onlySingleplayer;
	public bool onlySkirmish;
	public bool onlyMultiplayer;

	public static IntroScript Instance;

	private bool mobile;


	private int difficulty;


	void Awake() {
		Debug.Log ("MAIN MENU LOADED AWAKE!!!");
		Time.timeScale = 1f;

		Instance = this;

		PlayerPrefs.SetInt ("demo", isDemo ? 1 : 0);

		Cursor.visible = true;
		Cursor.lockState = CursorLockMode.None;

		CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt ("loginID", -1);

		// Set to true on every platform; Start's Linux branch requires it to be false.
		mobile = true;
	}

	public void LoadCampaign() {
		PlayerPrefs.SetInt("skirmish", 0);
		PlayerPrefs.SetInt("multiplayer", 0);

		Application.LoadLevel (PlayerPrefs.GetInt ("level"));
	}

	public void LoadSkirmish() {
		PlayerPrefs.SetInt("skirmish", 1);
		PlayerPrefs.SetInt("multiplayer", 0);

		SceneManager.LoadScene ("Skirmish");
	}

	void Start()
	{
		QualitySettings.vSyncCount = 1;


		if (Application.platform == RuntimePlatform.WebGLPlayer && Application.absoluteURL.Substring (7, 19).IndexOf ("portal.example") <= -1) {
			Application.OpenURL ("http://www.portal.example/links/game.php?game");
		}



		KTGameCenter.SharedCenter().Authenticate();

		// Difficulty persists under the "mode" key, which SetDifficulty also writes.
		difficulty = PlayerPrefs.GetInt ("mode");


		OneSignal.Init ("YOUR_ONESIGNAL_APP_ID", null, HandleNotification);

		// Headless Linux goes straight to the login scene.
		if (Application.platform == RuntimePlatform.LinuxPlayer && !mobile) {
			LoadMultiplayer ();
			return;
		}
	}

	public void ShowLeaderboards() {
	}

	public void SetDifficulty(int value) {
		difficulty = value;
		PlayerPrefs.SetInt ("mode", difficulty);
	}

	/// <summary>
	/// Notification callback; it ignores all its arguments.
	/// </summary>
	private static void HandleNotification(string message, Dictionary<string, object> additionalData, bool isActive)
	{
	}

	public void ToggleGraphicsSettings() {
		if (isGraphicsSettingsShown) {
			HideGraphicsSettings ();
		} else {
			ShowGraphicsSettings ();
		}
	}

	public void ShowGraphicsSettings() {
		isGraphicsSettingsShown = true;

		// Hides every child first, then turns back on only the button and the settings panel.
		for (int i = 0; i < transform.childCount; i++) {
			transform.GetChild (i).gameObject.SetActive (false);
		}

		graphicsSettingsButton.SetActive (true);
		graphicsSettings.SetActive (true);
	}

	public void HideGraphicsSettings() {
		isGraphicsSettingsShown = false;

		for (int i = 0; i < transform.childCount; i++) {
			// Every child is reactivated except those whose names contain CreditsText.
			if (!transform.GetChild (i).gameObject.name.Contains ("CreditsText")) {
				transform.GetChild (i).gameObject.SetActive (true);
			}
			if (transform.GetChild (i).GetComponent<GoToSingleplayer> ()) {
				// Children with GoToSingleplayer are activated above, then RefreshActiveState may
				// set their state again.
				transform.GetChild (i).GetComponent<GoToSingleplayer> ().RefreshActiveState ();
				continue;
			}
		}

		graphicsSettings.SetActive (false);
	}

	public void LoadLoadout() {
		UIAudioManager.Instance.PlayClip (UIAudioManager.Instance.SelectSound);

		//cleanup
		System.GC.Collect ();
		// Memory is freed before the next scene loads.
		Resources.UnloadUnusedAssets ();
		
		//load scene
		Application.LoadLevel ("Loadout");
	}

	public void LoadMultiplayer() {
		UIAudioManager.Instance.PlayClip (UIAudioManager.Instance.SelectSound);

		//cleanup
		System.GC.Collect ();
		Resources.UnloadUnusedAssets ();

		//load scene
		Application.LoadLevel ("Login");
	}
}

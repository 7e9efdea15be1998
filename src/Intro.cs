/*
 * Runs once at startup: flags Linux builds as headless, resets per-session prefs, fills missing
 * loadout defaults, grants starting credits on first launch, then moves on. A headless build names
 * itself HOST and loads the multiplayer scene, WebGL waits for Update to show an image and load
 * the main menu four seconds later, and other non-Linux platforms load the main menu at once.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Intro : MonoBehaviour
{
	private bool isHeadless;

	public Image dorvaRixImage;
	public enum WebsiteType { Singleplayer, Skirmish, Multiplayer };
	public WebsiteType websiteRedirectType;
	public Image[] images;
	public float[] imageTimes;
	public float fadeTime;
    private int mActiveImageIndex;

	private bool mPirated;

	private float mCurrentImageTime;

	private bool mobile;

	void Awake() {
		Debug.Log ("AWAKE!");

		// Any Linux player is treated as a headless server.
		if (Application.platform == RuntimePlatform.LinuxPlayer) {
			isHeadless = true;
		}

		mobile = Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer;

		// Restores normal time flow in case timeScale was left at another value.
		Time.timeScale = 1f;
	}

	void LoadMainMenu() {
		Debug.Log ("SHOULD BE LOADING MAIN MENU!!! LOADMAINMEnu() CALLED!");
		// Scene index 1 in the build settings is used as the main menu.
		SceneManager.LoadScene (1);
	}

	/// <summary>
	/// Mobile and Linux builds store one script location, every other platform another.
	/// </summary>
	void SetDefaults() {
		if (Application.platform == RuntimePlatform.Android || 
			Application.platform == RuntimePlatform.IPhonePlayer || 
			Application.platform == RuntimePlatform.LinuxPlayer) {
			PlayerPrefs.SetString ("AS_PhpScriptsLocation", "http://203.0.113.10/html/OnlineAccountSystem/");
		} else {
			PlayerPrefs.SetString ("AS_PhpScriptsLocation", "http://203.0.113.11/OnlineAccountSystem/");
		}

		// LOADOUT //
		for (int i = 0; i < 3; i++) {

			KillstreakManager.Killstreak nextKillstreak = KillstreakManager.Killstreak.UAV;

			for (int j = 0; j < 3; j++) {
				// A stored 0 means unset; each unset killstreak slot gets the next default in
				// order UAV, CounterUAV, then SuperSoldier. With all three unset they get UAV,
				// CounterUAV, SuperSoldier; if only slot 0 is set, slots 1 and 2 get UAV and
				// CounterUAV.
				if (PlayerPrefs.GetInt (i + "killstreak" + j) == 0) {
					PlayerPrefs.SetInt (i + "killstreak" + j, (int)nextKillstreak);
					if (nextKillstreak == KillstreakManager.Killstreak.UAV) {
						nextKillstreak = KillstreakManager.Killstreak.CounterUAV;
					}	else {
						nextKillstreak = KillstreakManager.Killstreak.SuperSoldier;
					}
				}
			}

			string primaryGun = PlayerPrefs.GetString (i + "PrimaryGun");
			// A stored primary that GunStats does not call a primary weapon is replaced too, so
			// stale names are reset.
			if (primaryGun == string.Empty || !GunStats.singleton.IsWeaponAPrimaryWeapon(primaryGun)) {
				PlayerPrefs.SetString (i + "PrimaryGun", "M4A1");
				primaryGun = "M4A1";
			}

			string secondaryGun = PlayerPrefs.GetString (i + "SecondaryGun");
			// The secondary is reset when empty or when it names a primary weapon.
			if (secondaryGun == string.Empty || GunStats.singleton.IsWeaponAPrimaryWeapon(secondaryGun)) {
				PlayerPrefs.SetString (i + "SecondaryGun", "MP412 REX");
				secondaryGun = "MP412 REX";
			}

			// While the rifle is locked, sight 2 is marked as owned (ownership keys have no loadout prefix) and selected in each slot.
			if (PlayerPrefs.GetInt ("UNLOCKED_M40A5") == 0) {
				PlayerPrefs.SetInt ("M40A5_SIGHT_" + (int)AttachmentManager.SightType.RifleScope, 1);
				PlayerPrefs.SetInt (i + "M40A5_SIGHT", (int)AttachmentManager.SightType.RifleScope);
			}

			if (PlayerPrefs.GetInt ("UNLOCKED_SRR-61") == 0) {
				PlayerPrefs.SetInt ("SRR-61_SIGHT_" + (int)AttachmentManager.SightType.RifleScope, 1);
				PlayerPrefs.SetInt (i + "SRR-61_SIGHT", (int)AttachmentManager.SightType.RifleScope);
			}

			string throwable = PlayerPrefs.GetString (i + "Throwable");
			if (throwable == string.Empty) {
				PlayerPrefs.SetString (i + "Throwable", "M67 FRAG");
				throwable = "M67 FRAG";
			}
		}
	}

	void Start() {
		// Stored so later scenes can read whether this run is headless.
		PlayerPrefs.SetInt ("headless", isHeadless ? 1 : 0);

		PlayerPrefs.SetInt ("LoadMultiplayer", 0);
		PlayerPrefs.SetInt ("ShowRankScene", 0);
		PlayerPrefs.SetInt ("mapsSinceStart", 0);

		// Pending gold is cleared on every launch.
		CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt ("goldtoadd", 0);

		SetDefaults ();

		// Starting credits are granted only while existingUser is unset, which the next line sets,
		// so only the first launch gets them.
		if (!CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetBool ("existingUser")) {
			CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt (CreditsManager.creditsPrefsKey, 2000);
		}

		CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool ("existingUser", true);

		if (Application.platform != RuntimePlatform.WebGLPlayer) {
			Application.targetFrameRate = 60;
		}

		// Must be false for the WebGL branch in Update to run once.
		firstUpdate = false;



		// Headless server path: runs a collection and unloads unused assets before switching
		// scenes.
		if (isHeadless && !mobile) {
			CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetString ("username", "HOST");

			//cleanup
			System.GC.Collect ();
			Resources.UnloadUnusedAssets ();

			//load scene
			Application.LoadLevel ("MultiplayerScene");
			return;
		}


		Debug.Log ("START!");

		if (Application.platform == RuntimePlatform.WebGLPlayer) {
			firstUpdate = false;
		} else {
			if (Application.platform != RuntimePlatform.LinuxPlayer) {
				Debug.Log ("INVOKE LOAD MAIN MENU!!!");
				LoadMainMenu ();
			} else {
				if (isHeadless && !mobile) {
					//cleanup
					System.GC.Collect ();
					Resources.UnloadUnusedAssets ();

					//load scene
					Application.LoadLevel ("MultiplayerScene");
				}
			}
			return;
		}
	}

	bool firstUpdate;

	void Update() {
		// Only on WebGL, and only on the first frame, since firstUpdate is set at once.
		if (!firstUpdate && Application.platform== RuntimePlatform.WebGLPlayer) {
			firstUpdate = true;

			dorvaRixImage.enabled = true;
			dorvaRixImage.gameObject.SetActive (true);
			// The method is called by name, so renaming LoadMainMenu needs this string changed
			// too.
			Invoke ("LoadMainMenu", 4f);
			return;
		}
	}
}

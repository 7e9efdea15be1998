using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

//This script manages the pause menu
public class PauseScript : MonoBehaviour, IPointerUpHandler
{
	//Check if the game is paused
	public static bool isGamePaused = false;
	//Singleton
	public static PauseScript Instance;
	//The pause menu and the HUD customization menu
	public GameObject pauseMenuContainer, customizeHUDContainer;

	void Awake(){
		Instance = this;
		// Static fields survive scene loads, so the paused flag is reset for each new scene.
		isGamePaused = false;
	}

	void Start(){
		// The first call pauses and sets isGamePaused, so the check below always calls again and
		// resumes. Both branches run once, leaving the game unpaused with the cursor locked.
		togglePause (true); //Set the pause menu to the enabled state
		if (isGamePaused == true) {
			togglePause (true);
		}
	}

	//Pause or resume a singleplayer game
	public void togglePause(bool forcePause = false){
		//If the game is currently not paused, then pause it
		if (isGamePaused == false){
			//Let the player move the mouse so they can manage their settings, then after leaving the pause menu we will call Cursor.lock again in PlayerScript.cs
			Cursor.visible = true;
			// The cursor is freed even when the respawn screen blocks the pause below.
			Cursor.lockState = CursorLockMode.None;

			if (RespawnScreen.singleton.isVisible == true && forcePause == false) {
				//Do nothing, don't pause the game
				return;
			}
				
			// Forces a full collection while gameplay is stopped, where a stall is less
			// noticeable.
			System.GC.Collect ();
			isGamePaused = true;
			GameManager.paused = true;

			//If singleplayer, set the game to be paused
			if (GameManager.multiplayer == false) {
				// In multiplayer time keeps running; only the paused flags change.
				Time.timeScale = 0f;
			}

			//Go through the parent of 'Canvas - Game (ScaleWithScreenSize)' and disable all the children objects
			//We don't do this by looping through 'Canvas - Game (ScaleWithScreenSize)' since we would disable the pause menu too, and we don't do his by looping through the pause menu's children since we want to disable all objects
			for (int i = 0; i < transform.parent.parent.childCount; i++) {
				transform.parent.parent.GetChild (i).gameObject.SetActive(false);
			}

			//But enable the parent of the pause menu since the pause menu is a child of the parent we just disabled
			transform.parent.gameObject.SetActive(true);
			if (GameManager.playerScript) {
				GameManager.playerScript.isSprintButtonPressed = false;
			}

			pauseMenuContainer.SetActive(true);
			customizeHUDContainer.SetActive(false);
		} else {
			pauseMenuContainer.SetActive(false);
			customizeHUDContainer.SetActive(false);
			// CustomizeHUDScript.Instance must exist when resuming.
			CustomizeHUDScript.Instance.stopEditing();

			isGamePaused = false;
			GameManager.paused = false;

			//Set the game to be resumed if singleplayer
			if (GameManager.multiplayer == false) {
				Time.timeScale = 1f;
			}

			//Go through the parent of 'Canvas - Game (ScaleWithScreenSize)' and enable all the children objects
			for (int i = 0; i < transform.parent.parent.childCount; i++) {
				transform.parent.parent.GetChild (i).gameObject.SetActive(true);
			}

			transform.parent.gameObject.SetActive(true);

			//Mouse not visible and is locked in the center of the screen
			Cursor.visible = false;
			Cursor.lockState = CursorLockMode.Locked;
			BottomText.singleton.SetVisible(false);
			Minimap.Instance.EnableMinimap();

			// After resuming, the minimap stays disabled while any enemy (not a teammate) has
			// CounterUAV active.
			if (PhotonNetwork.inRoom) {
				foreach (KeyValuePair<int, PlayerScript> p in GameManager.players) {
					if (p.Value && p.Value.currentKillstreak == KillstreakManager.Killstreak.CounterUAV && GameManager.playerScript && !GameManager.playerScript.IsPlayerOnTeam(GameManager.playerScript, p.Value)) {
						Minimap.Instance.DisableMinimap ();
						break;
					}
				}
			}
		}

		CustomizeHUDScript.Instance.sizeSlider.gameObject.SetActive (false);

		//Activate this script so that it will disable Canvas - Game (ScaleWithScreenSize), just running that if statement in this code won't disable Canvas - Game (ScaleWithScreenSize) since we have this script disabled by default
		if (RespawnScreen.singleton.isVisible == true) {
			RespawnScreen.singleton.Show ();
		} else {
			RespawnScreen.singleton.Hide ();
		}

		// This object is active only while unpaused. Other code still reaches it through Instance
		// while it is inactive.
		gameObject.SetActive (!isGamePaused);
	}

	//Buttons
	//----------
	//The player presses the resume button on the pause menu. This will also be the exact same thing as if the player pressed the back button in the pause menu
	public void Resume(){
		//We check if the game is paused, since if you are at the rank up menu or any other menu while opneing the pause menu then the isGamePaused will be true because the pause menu is opened
		//But GameManager.GamePaused may be false
		if (GameManager.paused == true) {
			// Acts only while paused, so a repeated resume cannot toggle back into the pause menu.
			togglePause (false);
		}
	}

	public void OnPointerUp(PointerEventData data){
		if (CustomizeHUDScript.Instance.isEditing) {
			// While the HUD is being edited, pointer-up goes to positioning instead of resuming.
			GetComponent<UIPositionScript> ().OnPointerUp (data);
		} else {
			togglePause (false);
		}
	}
}

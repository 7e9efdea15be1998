/*
 * Loads a scene when the pointer is released on this object. Start reads and clears the one-shot
 * LoadMultiplayer and LoadMainMenu flags from PlayerPrefs. OnPointerUp gives those flags priority
 * over a level number, which is either the saved level or the forced one.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ContinueButton : MonoBehaviour, IPointerUpHandler {
    public bool forceLevel;
    public bool randomLevel;
    public int level;
    private bool loadMultiplayerMenu;
    private bool loadMainMenu;

    void Start () {
        if (PlayerPrefs.GetInt("LoadMultiplayer") == 1) {
            loadMultiplayerMenu = true;
            // The flag is reset so it only affects this one entry into the scene.
            PlayerPrefs.SetInt("LoadMultiplayer", 0);
        }

        if (PlayerPrefs.GetInt("LoadMainMenu") == 1) {
            loadMainMenu = true;
            PlayerPrefs.SetInt("LoadMainMenu", 0);
        }

        System.GC.Collect();
        Resources.UnloadUnusedAssets();

        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.None;
        if (randomLevel && forceLevel && !loadMultiplayerMenu) {
            // Random.Range with ints excludes the maximum, so this picks a build index from 7 up
            // to the last scene.
            level = Random.Range(7, Application.levelCount);
        }
        if (!forceLevel) {
            // When no level is forced, a saved level of 9 or more together with the demo flag
            // hides the button.
            if (PlayerPrefs.GetInt("level") >= 9) {
                if (PlayerPrefs.GetInt("demo") == 1) {
                    gameObject.SetActive(false);
                }
            }
        }
    }

    public void OnPointerUp (PointerEventData data) {
        // A saved level of 0 is turned into 7 before loading.
        if (PlayerPrefs.GetInt("level") == 0 && !forceLevel) {
            PlayerPrefs.SetInt("level", 7);
        }
        System.GC.Collect();
        Resources.UnloadUnusedAssets();
        int levelToLoad = PlayerPrefs.GetInt("level");
        if (forceLevel) {
            levelToLoad = level;
        }
        // The one-shot flags win over levelToLoad, and the main menu is used only when the
        // multiplayer flag is not set.
        if (loadMultiplayerMenu) {
            Application.LoadLevel("MultiplayerScene");
        } else if (loadMainMenu) {
            Application.LoadLevel("MainMenu");
        } else {
            Application.LoadLevel(levelToLoad);
        }
        
    }
}

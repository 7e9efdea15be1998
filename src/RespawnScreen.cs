/*
 * Drives the respawn screen: a loadout picker, a gun-game panel showing the player's current gun,
 * and, in Conquest, a top-down map where the player picks a flag to spawn on. Show opens it and
 * remembers the HUD state; Hide, which Update calls once a player who has spawned before is alive
 * again, closes it and restores the cursor, cameras and chat visibility. Deploy, reached by a
 * button or by Space or Return, respawns the player. In Conquest it does so only after SelectFlag
 * has stored a flag that IsFlagValidToSpawnOn still accepts. Other scripts reach the screen
 * through the static singleton set in Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;

public class RespawnScreen : MonoBehaviour
{
    public static RespawnScreen singleton;
    /// <summary>
    /// True between Show and Hide; Update uses it to close the screen once the player is alive, and
    /// Show uses it to capture the HUD state only on the first call.
    /// </summary>
    [HideInInspector]
    public bool isVisible;

    public GameObject container;
    public GameObject gunGameContainer;
    public GameObject conquestContainer;
    public GameObject loadoutDeployButton;
    public GameObject loadoutDoneButton;

    public Text currentLoadoutText;

    public Image gunGameGunImage;
    public Text gunGameGunText;

    /// <summary>
    /// One background per loadout, indexed by loadout number; SetActiveLoadout lights one and dims
    /// the rest.
    /// </summary>
    public Image[] backgrounds;
    /// <summary>
    /// LoadImagesAndTexts indexes the gun and throwable arrays by loadout 0 to 2 and the killstreak
    /// arrays by slot 0 to 2, so each needs at least three entries.
    /// </summary>
    public Image[] primaryGunImages;
    public Text[] primaryGunTexts;
    public Image[] secondaryGunImages;
    public Text[] secondaryGunTexts;
    public Image[] throwableImages;
    public Text[] throwableTexts;
    public Image[] alphaKillstreaks;
    public Image[] bravoKillstreaks;
    public Image[] charlieKillstreaks;

    /// <summary>
    /// Set by SelectFlag: -1 means nothing chosen, -100 is the HQ choice for team 0 and 100 for the
    /// other team, and any other value is a key into TopCamera's flag buttons.
    /// </summary>
    public ObscuredInt flagIDToSpawnOn = -1;

    /// <summary>
    /// Captured in Show only while the screen is hidden, so a repeated Show does not overwrite it
    /// with the HUD-off state that Conquest sets.
    /// </summary>
    private bool originalHUDEnabledState = true;

    void Awake()
    {
        singleton = this;
        isVisible = false;
    }

    /// <summary>
    /// Fills the three loadout rows from PlayerPrefs keys formed as the loadout number plus a
    /// suffix, e.g. "0PrimaryGun", "1SecondaryGun", "2Throwable". Each saved name is turned into a
    /// weapon type and then a sprite. Every image is sized to its sprite's pixel size, and
    /// throwables to 80% of it. Called only from Start.
    /// </summary>
    void LoadImagesAndTexts()
    {
        for (int i = 0; i < 3; i++)
        {
            string primaryGunName = PlayerPrefs.GetString(i + "PrimaryGun");
            PlayerScript.WeaponType primaryWeaponType = GunStats.singleton.WeaponNameToWeaponType(primaryGunName);
            primaryGunImages[i].sprite = SwitchWeapon.Instance.GetWeaponSprite(primaryWeaponType);
            primaryGunImages[i].rectTransform.sizeDelta = primaryGunImages[i].sprite.rect.size;
            primaryGunTexts[i].text = primaryGunName;

            string secondaryGunName = PlayerPrefs.GetString(i + "SecondaryGun");
            PlayerScript.WeaponType secondaryWeaponType = GunStats.singleton.WeaponNameToWeaponType(secondaryGunName);
            secondaryGunImages[i].sprite = SwitchWeapon.Instance.GetWeaponSprite(secondaryWeaponType);
            secondaryGunImages[i].rectTransform.sizeDelta = secondaryGunImages[i].sprite.rect.size;
            secondaryGunTexts[i].text = secondaryGunName;

            string throwableGunName = PlayerPrefs.GetString(i + "Throwable");
            PlayerScript.WeaponType throwableWeaponType = GunStats.singleton.WeaponNameToWeaponType(throwableGunName);
            throwableImages[i].sprite = SwitchWeapon.Instance.GetWeaponSprite(throwableWeaponType);
            throwableImages[i].rectTransform.sizeDelta = throwableImages[i].sprite.rect.size * 0.8f;
            throwableTexts[i].text = throwableGunName;

            // Expects at least three sprites back, one per killstreak slot of loadout i.
            Sprite[] killstreakSprites = KillstreakManager.singleton.GetKillstreakSpritesFromLoadout(i);

            for (int j = 0; j < 3; j++)
            {
                // Loadout 0 fills the alpha row, 1 the bravo row and 2 the charlie row.
                switch (i)
                {
                    case 0:
                        alphaKillstreaks[j].sprite = killstreakSprites[j];
                        break;
                    case 1:
                        bravoKillstreaks[j].sprite = killstreakSprites[j];
                        break;
                    case 2:
                        charlieKillstreaks[j].sprite = killstreakSprites[j];
                        break;
                    default:
                        break;
                }
            }

        }
    }

    /// <summary>
    /// Can be called again while visible: the saved HUD state is kept and the panels are chosen
    /// again for the current mode.
    /// </summary>
    public void Show()
    {
        FlagStatusUI.singleton.SetTakenValue(0);

        if (!isVisible)
        {
            originalHUDEnabledState = GameManager.Instance.hudEnabled;
        }

        gunGameContainer.SetActive(false);

        // Clears any blood overlay colour left over from dying.
        GameManager.Instance.bloodScreenOverlay.color = Color.clear;

        isVisible = true;
        // Frees and shows the cursor so menu buttons can be clicked; Hide locks it again unless
        // the game is paused.
        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.None;
        container.SetActive(true);
        GameManager.Instance.respawnCamera.SetActive(true);
        BlackFadeScript.Instance.Clear();
        GlobalVehicleCamera.Instance.disableCam();
        KillerStatsScript.singleton.Hide();

        //make sure we don't do anything if we havent loaded in a map (because some loadouts are invalid)
        if (GameManager.playerScript)
        {
            // Re-applies the player's current loadout so its background is the highlighted one.
            SetActiveLoadout(GameManager.playerScript.activeLoadout);
            GameManager.playerScript.DisableAllCameraFunctions();

            RefreshConquestCurrentLoadoutText();
        }

        TopCamera.singleton.ShowFlags(false);

        // Conquest replaces the loadout panel with the top-down map: the general container and
        // respawn camera are switched off again, the top camera shows the flag buttons, the
        // gameplay HUD is turned off and chatbox graphics are forced visible.
        if (MatchManager.singleton && MatchManager.singleton.mpMode == MatchManager.MultiplayerMode.Conquest)
        {
            //hide gameplay hud
            if (GameManager.Instance.hudEnabled)
            {
                // Called only while the HUD is on, so it ends up off; Hide brings it back.
                GameManager.Instance.ToggleHUDEnabled(false);
            }
            container.SetActive(false);
            GameManager.Instance.respawnCamera.SetActive(false);
            TopCamera.singleton.Show(true);
            conquestContainer.SetActive(true);
            TopCamera.singleton.ShowFlags(true);

            //show chatbox
            var chatboxGraphics = Chatbox.Instance.transform.GetComponentsInChildren<GraphicColorExtra>(true);
            for (int i = 0; i < chatboxGraphics.Length; i++)
            {
                chatboxGraphics[i].visible = true;
            }
        }
        else
        {
            TopCamera.singleton.ShowFlags(false);

            // Gun game shows only the player's current gun, looked up from their gun-game score,
            // instead of the loadouts.
            if (MatchManager.singleton && MatchManager.singleton.mpMode == MatchManager.MultiplayerMode.GunGame)
            {
                container.SetActive(false);
                gunGameContainer.SetActive(true);

                if (GameManager.playerScript)
                {
                    int gunGameIndex = GunStats.singleton.GetGunGameLevelIndex(GameManager.playerScript.gunGameScore);

                    PlayerScript.WeaponType weaponType = GunStats.singleton.gunGameLevels[gunGameIndex].weaponType;

                    gunGameGunImage.sprite = SwitchWeapon.Instance.GetWeaponSprite(weaponType);
                    // Drawn at twice the sprite's pixel size.
                    gunGameGunImage.rectTransform.sizeDelta = gunGameGunImage.sprite.rect.size * 2f;
                    // stats is indexed by the weapon type's byte value.
                    gunGameGunText.text = GunStats.singleton.stats[(byte)weaponType].weaponName;
                }
            }
        }
    }

    /// <summary>
    /// Labels and colours the active loadout: 0 is yellow, 1 is light blue and 2 is green. Any
    /// other value leaves the text as it was.
    /// </summary>
    void RefreshConquestCurrentLoadoutText()
    {
        switch (GameManager.playerScript.activeLoadout)
        {
            case 0:
                currentLoadoutText.text = "LOADOUT ALPHA";
                currentLoadoutText.color = new Color(1f, 220f / 255f, 0f, 1f);
                break;
            case 1:
                currentLoadoutText.text = "LOADOUT BRAVO";
                currentLoadoutText.color = new Color(0f, 220f / 255f, 1f, 1f);
                break;
            case 2:
                currentLoadoutText.text = "LOADOUT CHARLIE";
                currentLoadoutText.color = new Color(100f / 255f, 1f, 50f / 255f, 1f);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Conquest loadout editor: swaps the map for the loadout panel and shows the Done button in
    /// place of Deploy; ShowTopCamera switches back.
    /// </summary>
    public void ShowLoadouts()
    {
        conquestContainer.SetActive(false);
        container.SetActive(true);
        loadoutDeployButton.SetActive(false);
        loadoutDoneButton.SetActive(true);
        TopCamera.singleton.ShowFlags(false);
    }

    /// <summary>
    /// Returns from the loadout panel to the Conquest map and refreshes the label, since a
    /// different loadout may have been picked.
    /// </summary>
    public void ShowTopCamera()
    {
        conquestContainer.SetActive(true);
        container.SetActive(false);
        RefreshConquestCurrentLoadoutText();
        TopCamera.singleton.ShowFlags(true);
    }

    /// <summary>
    /// Closes the screen and gives the cameras back to the player; GameManager.playerScript must be
    /// set.
    /// </summary>
    public void Hide()
    {
        isVisible = false;
        container.gameObject.SetActive(false);
        gunGameContainer.SetActive(false);
        GameManager.Instance.respawnCamera.SetActive(false);
        GameManager.playerScript.EnableAllCameraFunctions();
        // While paused, the cursor is left visible and unlocked.
        if (!GameManager.paused)
        {
            Cursor.visible = false;
            Cursor.lockState = CursorLockMode.Locked;
        }

        if (MatchManager.singleton && MatchManager.singleton.mpMode == MatchManager.MultiplayerMode.Conquest)
        {
            // Runs only when the two flags disagree, so the HUD ends up matching uiSetHUDEnabled;
            // when they already match it is left alone.
            if (GameManager.Instance.hudEnabled != GameManager.Instance.uiSetHUDEnabled)
                GameManager.Instance.ToggleHUDEnabled(false);//do the opposite of what it was, since we want it to be the same as what it originally was
        }

        TopCamera.singleton.Show(false);
        conquestContainer.SetActive(false);

        // Chat graphics, inactive ones included, follow the HUD setting again after Conquest
        // forced them on.
        var chatboxGraphics = Chatbox.Instance.transform.GetComponentsInChildren<GraphicColorExtra>(true);
        for (int i = 0; i < chatboxGraphics.Length; i++)
        {
            chatboxGraphics[i].visible = GameManager.Instance.hudEnabled;
        }

        TopCamera.singleton.ShowFlags(false);
    }

    /// <summary>
    /// Stores the loadout on the player and highlights its background, dimming every other one to
    /// translucent black. loadout must be a valid index into backgrounds. Nothing happens before a
    /// player exists.
    /// </summary>
    public void SetActiveLoadout(int loadout)
    {
        if (GameManager.playerScript)
        {
            GameManager.playerScript.activeLoadout = loadout;

            //reset
            for (int i = 0; i < backgrounds.Length; i++)
            {
                backgrounds[i].color = new Color(0f, 0f, 0f, 200f / 255f);
            }

            backgrounds[loadout].color = new Color(200f / 255f, 100f / 255f, 0f, 0.9f);
        }

    }

    void Start()
    {
        LoadImagesAndTexts();
    }

    /// <summary>
    /// Respawns only when a player exists, can deploy, a match manager exists and the match is not
    /// over; Conquest also needs a valid flag. A player who has spawned before gets NormalRespawn.
    /// Otherwise Respawn is called, and only if respawnPressed is not already set.
    /// </summary>
    public void Deploy()
    {
        if (GameManager.playerScript && GameManager.playerScript.canDeploy && MatchManager.singleton && !GameManager.Instance.matchOver)
        {
            bool isConquest = false;
            if (MatchManager.singleton && MatchManager.singleton.mpMode == MatchManager.MultiplayerMode.Conquest)
            {
                isConquest = true;
            }

            if (isConquest)
            {
                // A flag picked earlier may have changed hands since, so the choice is checked
                // again at deploy time.
                if (flagIDToSpawnOn == -1 || !IsFlagValidToSpawnOn(flagIDToSpawnOn))
                    return;
            }

            if (GameManager.playerScript.hasSpawnedForFirstTime)
            {
                GameManager.playerScript.NormalRespawn();
            }
            else if (!GameManager.playerScript.respawnPressed)
            {
                GameManager.playerScript.Respawn();
            }

            GameManager.playerScript.respawnScreenShown = true;
        }
    }

    /// <summary>
    /// Takes a flag button's label. "US" or "RU" picks the player's own HQ whichever of the two is
    /// passed: -100 for team 0, 100 otherwise. Any other label picks the matching flag that the
    /// player's team currently holds. A player on team number 10 returns without choosing.
    /// </summary>
    public void SelectFlag(string flagText)
    {
        if (!GameManager.playerScript || GameManager.playerScript.teamNumber == 10)
            return;
        int flagID = -1;
        float teamSign = 0f;
        // Team 0 matches flags with negative values, and every other team matches positive ones.
        if (GameManager.playerScript.teamNumber == 0)
        {
            teamSign = -1f;
        }
        else
        {
            teamSign = 1f;
        }

        if (flagText == "US" || flagText == "RU")
        {
            if (GameManager.playerScript.teamNumber == 0)
            {
                flagID = -100;
            }
            else
            {
                flagID = 100;
            }
        }
        foreach (var flag in TopCamera.singleton.flagButtons)
        {
            // A flag counts as held by the player's team when it has an owner, its ownerTeam and
            // takenValue share a sign, and that sign matches teamSign. E.g. team 0 with ownerTeam
            // -1 and takenValue -0.4 qualifies, but takenValue 0.2 does not.
            if (flag.Value && MatchManager.singleton.flags[flag.Key].ownerTeam != 0 && Mathf.Sign(MatchManager.singleton.flags[flag.Key].ownerTeam) == Mathf.Sign(MatchManager.singleton.flags[flag.Key].takenValue) && Mathf.Sign(teamSign) == Mathf.Sign(MatchManager.singleton.flags[flag.Key].takenValue) && flag.Value.text.text == flagText)
            {
                flagID = flag.Key;
            }
        }


        // A label that matched nothing leaves the previous choice and its highlight untouched.
        if (flagID != -1)
        {
            // Clears every highlight, HQ buttons included, so only the new choice stays lit.
            foreach (var flag in TopCamera.singleton.flagButtons)
            {
                flag.Value.highlight.gameObject.SetActive(false);
            }
            TopCamera.singleton.teamZeroButton.highlight.gameObject.SetActive(false);
            TopCamera.singleton.teamOneButton.highlight.gameObject.SetActive(false);

            if (flagID == -100) //HQ flags
            {
                TopCamera.singleton.teamZeroButton.highlight.gameObject.SetActive(true);
            }
            else if (flagID == 100)
            {
                TopCamera.singleton.teamOneButton.highlight.gameObject.SetActive(true);
            }
            else
            {
                TopCamera.singleton.flagButtons[flagID].highlight.gameObject.SetActive(true);
            }

            flagIDToSpawnOn = flagID;
        }

    }

    /// <summary>
    /// Uses the same held-flag test as SelectFlag but matches by ID. The player's own HQ ID is
    /// always valid. Any other ID is valid only if it is a flag button key whose flag the player's
    /// team holds.
    /// </summary>
    public bool IsFlagValidToSpawnOn(int flagID)
    {
        if (!GameManager.playerScript || GameManager.playerScript.teamNumber == 10)
            return false;

        if(GameManager.playerScript.teamNumber == 0) { //blue
            if (flagID == -100) //blue HQ flag
                return true;
        }
        else if(flagID == 100) //red HQ flag
        {
            return true;
        }

        foreach (var flag in TopCamera.singleton.flagButtons)
        {
            float teamSign = 0f;
            if (GameManager.playerScript.teamNumber == 0)
            {
                teamSign = -1f;
            }
            else
            {
                teamSign = 1f;
            }
            if (flag.Value && MatchManager.singleton.flags[flag.Key].ownerTeam != 0 && Mathf.Sign(MatchManager.singleton.flags[flag.Key].ownerTeam) == Mathf.Sign(MatchManager.singleton.flags[flag.Key].takenValue) && Mathf.Sign(teamSign) == Mathf.Sign(MatchManager.singleton.flags[flag.Key].takenValue) && flag.Key == flagID)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Each frame it first closes the screen once a player who has spawned before has health again.
    /// Then, on desktop and while chat is not being typed in, Space or Return deploys if a deploy
    /// panel is open.
    /// </summary>
    void Update()
    {
        if (GameManager.playerScript && GameManager.playerScript.hasSpawnedForFirstTime)
        {
            if (GameManager.playerScript.health > 0 && isVisible)
            {
                Hide();
            }
        }

        bool isConquest = false;
        if (MatchManager.singleton && MatchManager.singleton.mpMode == MatchManager.MultiplayerMode.Conquest)
        {
            isConquest = true;
        }

        //respawn button
        if (!Chatbox.Instance.isTyping)
        {
            // && binds tighter than ||, so the loadout container counts only outside Conquest,
            // where in Conquest it is the editor with Done in place of Deploy. The Conquest map
            // and gun-game panels always count.
            if ((container.activeSelf && !isConquest || (conquestContainer.activeSelf || gunGameContainer.activeSelf)))
            {
                if (!GameManager.mobile)
                {
                    if (Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.Return))
                    {
                        Deploy();
                    }
                }
            }
        }
    }
}

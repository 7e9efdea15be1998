/*
 * Sets up the player's cameras, weapons, body skins and team over Photon. A timed slow-motion
 * focus view swaps the main cameras and audio listeners for an effect camera until stopFocusing
 * puts them back. For the local player, Start builds currentGunStats with one setGunStats call per
 * weapon slot, reading each gun's attachments from PlayerPrefs, and then turns on only the current
 * weapon. Remote players get a spawned enemy or teammate skin, with the networked gun moved into
 * its right hand. Team numbers follow a request chain: getTeamNumber asks the master through
 * CmdGetTeamNumber, which balances the teams, writes the player property and calls
 * UpdateTeamNumber, and that re-skins remote players through UpdateSkin.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Photon;
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine.SceneManagement;

public partial class PlayerScript : Photon.MonoBehaviour
{


    /// <summary>
    /// Runs only when no focus is active, health is above 20% of maxHealth and the vehicle camera
    /// is idle. The effect camera copies the main camera's pose so the view does not jump, and the
    /// two audio listeners swap so exactly one is on.
    /// </summary>
    public void focusOnObject(Transform target, float time, float timeScale = 0.2F, float movementSpeed = 6.5F, float yDistance = 0.9F)
    {
        if (!focusingOnObject && _health > maxHealth * 0.2F && !GlobalVehicleCamera.Instance.inUse)
        {
            focusingOnObject = true;
            effectCamera.transform.position = cameraTransform.position;
            effectCamera.transform.rotation = cameraTransform.rotation;
            effectCamera.enabled = true;
            mCamera.enabled = false;
            highDepthCamera.enabled = false;
            focusTransform = target;
            defaultAudioListener.enabled = false;
            focusAudioListener.enabled = true;
            mFocusTimeScale = timeScale;
            focusMovementSpeed = movementSpeed;
            focusYDistance = yDistance;
            // Invoke counts scaled time, so the delay is multiplied by the time scale to last
            // `time` real seconds: time 2 and scale 0.2 give 0.4 scaled seconds, which is 2 real
            // seconds.
            Invoke("stopFocusing", time * mFocusTimeScale);
            Time.timeScale = mFocusTimeScale;
            // Scales the physics step with the time scale so physics stays in step with slow
            // motion: 0.2 × 0.04 = 0.008 s per fixed update. resetFixedDeltaTime restores the 0.04
            // base.
            Time.fixedDeltaTime = mFocusTimeScale * 0.04F;
        }
    }

    /// <summary>
    /// Restores the fixed step that focusOnObject scales down. Start and stopFocusing both call it.
    /// </summary>
    private void resetFixedDeltaTime()
    {
        Time.fixedDeltaTime = 0.04F;
        if (webGL)
        {
            Time.fixedDeltaTime = 0.04F;
        }
    }

    public void stopFocusing()
    {
        // Cancels the pending timed call, so a manual stop does not leave a second stopFocusing
        // waiting to run later.
        CancelInvoke("stopFocusing");
        // Time.timeScale is reset only if it still holds the focus value; if other code changed it
        // during the focus, that value stays. fixedDeltaTime is reset in every case.
        if (Time.timeScale == mFocusTimeScale)
        {
            Time.timeScale = 1;
        }
        resetFixedDeltaTime();
        focusingOnObject = false;
        effectCamera.enabled = false;
        mCamera.enabled = true;
        highDepthCamera.enabled = true;
        defaultAudioListener.enabled = true;
        focusAudioListener.enabled = false;
    }

    /// <summary>
    /// Unity's overloaded bool check treats a destroyed camera as missing, so the method does
    /// nothing in that case.
    /// </summary>
    public void enableCamera()
    {
        if (!mCamera)
        {
            return;
        }

        // Turns off the head camera and its listener before the main ones come back, so only one
        // AudioListener stays active.
        if (currentHeadCam)
        {
            currentHeadCam.enabled = false;
            currentHeadCam.GetComponent<AudioListener>().enabled = false;
        }

        mCamera.enabled = true;
        highDepthCamera.enabled = true;
        defaultAudioListener.enabled = true;
    }

    public void disableCamera()
    {
        // Leaves everything as it is if any of the three references is missing.
        if(mCamera == null || highDepthCamera == null || defaultAudioListener == null)
        {
            return;
        }
        mCamera.enabled = false;
        highDepthCamera.enabled = false;
        defaultAudioListener.enabled = false;
    }

    /// <summary>
    /// Goes further than disableCamera by also turning off the camera's own AudioListener, GUILayer
    /// and FlareLayer, plus the head camera and its listener.
    /// </summary>
    public void DisableAllCameraFunctions()
    {
        disableCamera();
        mCamera.GetComponent<AudioListener>().enabled = false;
        mCamera.GetComponent<GUILayer>().enabled = false;
        mCamera.GetComponent<FlareLayer>().enabled = false;
        if (currentHeadCam)
        {
            currentHeadCam.enabled = false;
            currentHeadCam.GetComponent<AudioListener>().enabled = false;
        }
    }

    /// <summary>
    /// Reverses DisableAllCameraFunctions for the main camera. The head camera stays off, because
    /// enableCamera disables it.
    /// </summary>
    public void EnableAllCameraFunctions()
    {
        enableCamera();
        mCamera.GetComponent<AudioListener>().enabled = true;
        mCamera.GetComponent<GUILayer>().enabled = true;
        mCamera.GetComponent<FlareLayer>().enabled = true;
    }

    /// <summary>
    /// Fills slot `index` of currentGunStats from gunObjects[gunObjectIndex]. The default of -1
    /// means the same index, so a slot can reuse another slot's model. For example, Start maps slot
    /// 16 (M320DART) to gunObjects[15], the object slot 15 (M320HE) also uses.
    /// </summary>
    private void setGunStats(WeaponType type, int index, int gunObjectIndex = -1)
    {
        if (gunObjectIndex == -1)
        {
            gunObjectIndex = index;
        }
        currentGunStats[index] = GunStats.singleton.GetGunStats(type);
        // Extended magazines scale the capacity by 1.5 and truncate: 30 becomes 45 and 5 becomes
        // 7.
        if (HasPerk(PerkManager.Perk.ExtendedMagazines) && currentGunStats[index].magSize > 1)
        {
            currentGunStats[index].magSize = (int)(currentGunStats[index].magSize * 1.5F);
        }
        currentGunStats[index].gunObject = gunObjects[gunObjectIndex];
        currentGunStats[index].gunTransform = currentGunStats[index].gunObject.transform;
        // The object is switched on while its parts are looked up, because GetComponentInChildren
        // without includeInactive skips inactive objects. It is switched off again at the end of
        // the method.
        currentGunStats[index].gunObject.SetActive(true);
        // Expects child 0 of every gun to hold the muzzle flash light, which starts off.
        currentGunStats[index].muzzleFlashLight = currentGunStats[index].gunTransform.GetChild(0).gameObject.GetComponent<Light>();
        currentGunStats[index].muzzleFlashLight.enabled = false;
        currentGunStats[index].originalGunPosition = currentGunStats[index].gunTransform.localPosition;
        currentGunStats[index].gunAnimator = currentGunStats[index].gunObject.GetComponentInChildren<Animator>();
        currentGunStats[index].originalGunEulerAngles = currentGunStats[index].gunTransform.localEulerAngles;
        currentGunStats[index].gunCustomizeScript = currentGunStats[index].gunObject.GetComponent<GunCustomizeScript>();

        // The RPG7 uses its own transform as both muzzle and ejection point, and a renderer two
        // levels deep as its detachable part. It has no muzzle flash renderers.
        if (type == WeaponType.RPG7)
        {
            currentGunStats[index].shootSound = AudioManager.Instance.RPGShoot;
            currentGunStats[index].detachableObject = currentGunStats[index].gunTransform.GetChild(1).GetChild(3).GetComponent<Renderer>();
            currentGunStats[index].reloadSound = AudioManager.Instance.ak12Reload;
            currentGunStats[index].muzzlePoint = currentGunStats[index].gunTransform;
            currentGunStats[index].ejectionPoint = currentGunStats[index].gunTransform;
        }
        else if (type == WeaponType.ButterflyKnife)
        {
            currentGunStats[index].shootSound = currentGunStats[index].gunCustomizeScript.shootSound;
            currentGunStats[index].reloadSound = currentGunStats[index].gunCustomizeScript.reloadSound;
        }
        else
        {
            currentGunStats[index].shootSound = currentGunStats[index].gunCustomizeScript.shootSound;
            // Regular guns must have the child layout: 1 is the flash, 2 is the muzzle point, 3 is
            // the ejection point. The flash renderers start hidden and are shown only when firing.
            currentGunStats[index].muzzleFlash = currentGunStats[index].gunTransform.GetChild(1);
            currentGunStats[index].muzzleFlashRenderers = currentGunStats[index].muzzleFlash.GetComponentsInChildren<Renderer>();
            for (int i = 0; i < currentGunStats[index].muzzleFlashRenderers.Length; i++)
            {
                currentGunStats[index].muzzleFlashRenderers[i].enabled = false;
            }
            currentGunStats[index].originalMuzzleFlashScale = currentGunStats[index].muzzleFlash.transform.localScale;
            currentGunStats[index].reloadSound = currentGunStats[index].gunCustomizeScript.reloadSound;
            currentGunStats[index].muzzlePoint = currentGunStats[index].gunTransform.GetChild(2);
            currentGunStats[index].ejectionPoint = currentGunStats[index].gunTransform.GetChild(3);
            currentGunStats[index].clearChamberSound = currentGunStats[index].gunCustomizeScript.chamber;
        }

        // Saves the base ADS position before the sight overrides adsLocalGunPosition below, so the
        // iron-sight position is kept.
        currentGunStats[index].ironSightGunPosition = currentGunStats[index].adsLocalGunPosition;
        // Each attachment is read from PlayerPrefs under the active loadout plus the weapon name
        // and a suffix. GetInt returns 0 for a missing key, so an unsaved attachment becomes the
        // enum member with value 0.
        GunCustomizeScript gcs = currentGunStats[index].gunObject.GetComponent<GunCustomizeScript>();
        if (gcs)
        {
            //Sight attachment
            currentGunStats[index].sightType = (AttachmentManager.SightType)PlayerPrefs.GetInt(
                    this.activeLoadout + currentGunStats[index].weaponName + "_SIGHT");
            gcs.SetSights(currentGunStats[index].sightType);
            currentGunStats[index].adsLocalGunPosition = gcs.GetADSPosition(
                    currentGunStats[index].sightType);
            // The aiming FOV and scope overlay settings come from the chosen sight's stats, not
            // from the gun.
            AttachmentManager.SightStats sightStats = AttachmentManager.Instance.
                    GetSightStats(currentGunStats[index].sightType);
            currentGunStats[index].adsFOV = sightStats.aimingFOV;
            currentGunStats[index].useScopeTexture = sightStats.useScopeTexture;
            currentGunStats[index].showGunWithScopeTexture = sightStats.showWeaponWhenAiming;
            currentGunStats[index].scopeTextureScale = sightStats.scopeTextureScale;
            currentGunStats[index].scopeMaterial = sightStats.scopeMaterial;
            //Accessory attachment
            currentGunStats[index].accessoryType = (AttachmentManager.AccessoryType)
                    PlayerPrefs.GetInt(this.activeLoadout + currentGunStats[index].weaponName +
                    "_ACCESSORY");
            gcs.SetAccessory(currentGunStats[index].accessoryType, false);
            //Barrel attachment
            currentGunStats[index].barrelType = (AttachmentManager.BarrelType)
                    PlayerPrefs.GetInt(this.activeLoadout + currentGunStats[index].weaponName +
                    "_BARREL");
            gcs.SetBarrel(currentGunStats[index].barrelType, false);
        }

        // Leaves every weapon hidden; Start then turns on only the current one.
        currentGunStats[index].gunObject.SetActive(false);
    }

    /// <summary>
    /// Repeats the attachment part of setGunStats for an existing slot, using the cached
    /// GunCustomizeScript. Because the keys include activeLoadout, calling it after a loadout
    /// change applies that loadout's saved attachments. It does not touch ironSightGunPosition or
    /// the object's active state.
    /// </summary>
    private void ReloadSavedWeaponAttachments(int index)
    {
        //Makes sure every gun has the saved versions.
        GunCustomizeScript gcs = currentGunStats[index].gunCustomizeScript;
        if (gcs)
        {
            //Sight attachment
            currentGunStats[index].sightType = (AttachmentManager.SightType)PlayerPrefs.GetInt(
                    this.activeLoadout + currentGunStats[index].weaponName + "_SIGHT");
            gcs.SetSights(currentGunStats[index].sightType);
            currentGunStats[index].adsLocalGunPosition = gcs.GetADSPosition(
                    currentGunStats[index].sightType);
            AttachmentManager.SightStats sightStats = AttachmentManager.Instance.
                    GetSightStats(currentGunStats[index].sightType);
            currentGunStats[index].adsFOV = sightStats.aimingFOV;
            currentGunStats[index].useScopeTexture = sightStats.useScopeTexture;
            currentGunStats[index].showGunWithScopeTexture = sightStats.showWeaponWhenAiming;
            currentGunStats[index].scopeTextureScale = sightStats.scopeTextureScale;
            currentGunStats[index].scopeMaterial = sightStats.scopeMaterial;
            //Accessory attachment
            currentGunStats[index].accessoryType = (AttachmentManager.AccessoryType)
                    PlayerPrefs.GetInt(this.activeLoadout + currentGunStats[index].weaponName +
                    "_ACCESSORY");
            gcs.SetAccessory(currentGunStats[index].accessoryType, false);
            //Barrel attachment
            currentGunStats[index].barrelType = (AttachmentManager.BarrelType)
                    PlayerPrefs.GetInt(this.activeLoadout + currentGunStats[index].weaponName +
                    "_BARREL");
            gcs.SetBarrel(currentGunStats[index].barrelType, false);
        }
    }

    /// <summary>
    /// Throwables and the nuke get fixed names because they have no currentGunStats slot. Every
    /// other type is looked up by slot.
    /// </summary>
    public string getWeaponName(WeaponType t)
    {
        // Only the local player's Start builds currentGunStats, so on other instances this fixed
        // name is returned.
        if (currentGunStats == null)
        {
            return "AK-12";
        }
        if (t == WeaponType.M67FRAG)
        {
            return "M67 FRAG";
        }
        else if (t == WeaponType.KNIFE)
        {
            return "KNIFE";
        }
        else if (t == WeaponType.THROWINGKNIFE)
        {
            return "THROWING KNIFE";
        }
        else if (t == WeaponType.Nuke)
        {
            return "NUKE";
        }
        return currentGunStats[findWeaponWithType(t)].weaponName;
    }

    private void playFootStepSound()
    {
    }

    public void Headshotted()
    {
        wasHeadshotted = true;
    }

    /// <summary>
    /// Clears the headshot flag, so after a knife hit only wasKnifed stays set.
    /// </summary>
    public void Knifed()
    {
        wasKnifed = true;
        wasHeadshotted = false;
    }

    /// <summary>
    /// Changes only remote players that have a networked gun. It replaces the body model with a
    /// teammate or enemy skin and moves the gun into the new right hand.
    /// </summary>
    public void UpdateSkin(bool teammateSkin)
    {
        if (localPlayer() || !mpGunScript)
        {
            return;
        }

        isTeammateSkin = teammateSkin;
        // The map marker is shown for a living teammate. The block below also colours it blue
        // (teammate) or orange (enemy) in team modes.
        if (isTeammateSkin && mpHealth > 0.0F)
        {
            mapItem.show(true);
        }

        if (teamsMode)
        {
            if (isTeammateSkin || localPlayer())
            {
                if (mapItem)
                {
                    mapItem.color = GameManager.blueColor;
                    mapItem.updateColor();
                    mapItem.SetAsTriangle(true);
                }
                if (mpNameTag)
                {
                    mpNameTag.SetColor(GameManager.blueColor);
                    mpNameTag.ShowTriangle(-1F);
                }
            }
            else
            {
                if (mapItem)
                {
                    mapItem.color = GameManager.orangeColor;
                    mapItem.updateColor();
                    mapItem.SetAsTriangle(false);
                }
                if (mpNameTag)
                {
                    mpNameTag.SetColor(GameManager.orangeColor);
                }
            }
        }

        // The gun sits under the old skin's right hand, so it is moved out first; otherwise
        // destroying the old mesh would destroy the gun with it.
        mpGunScript.transform.SetParent(transform.parent);
        isHumanMeshVisible = true;
        Destroy(humanMesh.gameObject);
        GameObject skinObject = null;
        if (teammateSkin)
        {
            if (tabItem)
            {
                tabItem.UpdateIsOnTeam(true);
            }

            // Teammates go to the "Player" layer. Enemy skins keep the object's current layer, and
            // Highlight later switches their renderers between "Enemy" and "Highlight".
            gameObject.layer = LayerMask.NameToLayer("Player");
            skinObject = Instantiate(PrefabManager.Instance.teammateSkin);
        }
        else
        {
            if (tabItem)
            {
                tabItem.UpdateIsOnTeam(false);
            }

            currentSkin = SkinType.RUInfantryEnemy;
            // Random.Range with int bounds excludes the upper bound, so it returns 0 or 1, giving
            // each enemy skin an even chance. The choice is made locally, with no network call
            // here.
            if (UnityEngine.Random.Range(0, 2) == 1)
            {
                currentSkin = SkinType.HeavyEnemy;
            }
            switch (currentSkin)
            {
                case SkinType.HeavyEnemy:
                    skinObject = Instantiate(PrefabManager.Instance.heavyEnemySkin);
                    break;
                case SkinType.RUInfantryEnemy:
                    skinObject = Instantiate(PrefabManager.Instance.ruInfantrySkin);
                    break;
                default:
                    break;
            }
        }

        // Includes inactive renderers so Highlight can restyle every part of the skin.
        smRenderers = skinObject.transform.GetComponentsInChildren<SkinnedMeshRenderer>(true);
        humanMesh = skinObject.transform;
        humanMeshAnimator = humanMesh.GetComponent<Animator>();
        humanMeshReferences = humanMesh.GetComponent<HumanReferences>();
        mpHumanAudioSource = humanMesh.GetComponent<AudioSource>();
        animatorCallbacks = humanMesh.GetComponent<AnimatorCallbacks>();
        // The new skin's components are pointed back at this script, because the old skin that
        // held those links was destroyed.
        animatorCallbacks.playerScript = this;

        skinObject.transform.SetParent(humanMeshParent);
        skinObject.transform.localPosition = humanMeshReferences.skinPosition;
        skinObject.transform.localEulerAngles = humanMeshReferences.skinRotation;

        //Readd PlayerScript references to the enemy skin
        PlayerscriptReference[] playerReferences = skinObject.transform.GetComponentsInChildren<PlayerscriptReference>();
        for (int i = 0; i < playerReferences.Length; i++)
        {
            playerReferences[i].playerScript = this;
        }

        // Rifles use the main animation layer. Pistols and the butterfly knife switch to the
        // pistol sync layer, chosen from the weapon type held when the skin is created.
        humanMeshAnimator.SetLayerWeight(GameManager.MAIN_ANIMATION_LAYER, 1F);

        //Change the animator to pistol animator if using pistol
        if (mpCurrentWeaponType == WeaponType.MP412REX ||
            mpCurrentWeaponType == WeaponType.G18 ||
            mpCurrentWeaponType == WeaponType.Compact45 ||
            mpCurrentWeaponType == WeaponType.ButterflyKnife)
        {
            humanMeshAnimator.SetLayerWeight(GameManager.MAIN_ANIMATION_LAYER, 0);
            humanMeshAnimator.SetLayerWeight(GameManager.PISTOL_SYNC_LAYER, 1);
        }
        // A fixed pose for the gun relative to the hand bone. It is applied after SetParent so it
        // counts as local to the new hand.
        Vector3 pos = new Vector3(-0.01879997F, -0.009700116F, -0.007699937F);
        Quaternion rot = Quaternion.Euler(61.23152F, 25.09197F, 217.2956F);

        mpGunScript.transform.SetParent(humanMeshReferences.rightHand);

        mpGunScript.transform.localPosition = pos;
        mpGunScript.transform.localRotation = rot;
    }

    /// <summary>
    /// Swaps the skin and the networked gun between a highlight look and their normal look. It does
    /// nothing until UpdateSkin has built smRenderers.
    /// </summary>
    public void Highlight(bool highlight)
    {
        if (smRenderers == null)
        {
            return;
        }

        for (int i = 0; i < smRenderers.Length; i++)
        {
            // Light probes are turned off while highlighted so scene lighting does not tint the
            // flat highlight.
            smRenderers[i].useLightProbes = !highlight;
            smRenderers[i].material = highlight ? humanMeshReferences.orangeColorMaterial :
                humanMeshReferences.defaultMaterial;
            //Because ImproveTransparency shader wont work with the unlit material. We have to 
            //change the color and grayscale factor manually
            smRenderers[i].material.color = highlight ? new Color(1F, 0.43529412F, 0F, 1F) :
                humanMeshReferences.originalColor;
            smRenderers[i].material.SetFloat("_GrayFactor", highlight ? 0.5F : 0F);
            smRenderers[i].material.SetFloat("_Contrast", highlight ? 0.7F : 1F);

            // Only enemies switch layers between "Highlight" and "Enemy"; teammates keep "Player".
            if (!isTeammateSkin)
            {
                smRenderers[i].gameObject.layer = highlight ? LayerMask.NameToLayer("Highlight") :
                    LayerMask.NameToLayer("Enemy");
            }
        }

        //Highlight gun
        MeshRenderer[] renderers = mpGunScript.GetComponentsInChildren<MeshRenderer>(true);
        for (int i = 0; i < renderers.Length; i++)
        {
            // Only gun materials with a _GrayFactor property get the colour and shader values.
            // Un-highlighting sets them to white at 0.25 alpha rather than restoring a saved
            // colour.
            if (renderers[i].material.HasProperty("_GrayFactor"))
            {
                renderers[i].material.color = highlight ? 
                    new Color(1F, 0.43529412F, 0F, 1F) :
                    new Color(1F, 1F, 1F, 0.25f);
                renderers[i].material.SetFloat("_GrayFactor", highlight ? 0.5F : 0F);
                renderers[i].material.SetFloat("_Contrast", highlight ? 0.7F : 1F);
            }
            renderers[i].useLightProbes = !highlight;

            if (!isTeammateSkin)
            {
                renderers[i].gameObject.layer = highlight ? LayerMask.NameToLayer("Highlight") :
                    LayerMask.NameToLayer("Enemy");
            }
        }
    }

    // Use this for initialization
    void Start()
    {
        // In single player, maxHealth depends on the game mode: 0 gives 1100, 1 gives 800, 2 gives
        // 400, and other modes keep the current value. Skirmish halves it, so mode 1 in skirmish
        // gives 400.
        updatesSinceInit = 0;
        if (!MULTIPLAYER)
        {
            switch (GameManager.mode)
            {
                case 0:
                    maxHealth = 1100F;
                    break;
                case 1:
                    maxHealth = 800F;
                    break;
                case 2:
                    maxHealth = 400F;
                    break;
                default: break;
            }
            if (GameManager.isSkirmish)
            {
                maxHealth = maxHealth * 0.5F;
            }
            _health = maxHealth;
        }

        else
        {
            // In multiplayer, health is not set here; only the master client's ID is recorded.
            masterClientID = PhotonNetwork.masterClient.ID;
        }

        mpDeathAnimationPlayed = true;
        spawnCheckRPCSent = false;
        spawnPointReceived = false;
        // -1 marks that no spawn point has been used yet for either team.
        lastSpawnedSpawnPointIndexTeamOne = -1;
        lastSpawnedSpawnPointIndexTeamZero = -1;

        if (localPlayer())
        {
            animatorCallbacks = fullLocalHumanMesh.GetComponent<AnimatorCallbacks>();

            CustomizeHUDScript.Instance.SetButtonsVisible(true);
            // The throwable is stored under the loadout as a display name. An unrecognised or
            // missing string leaves the grenade type as it was.
            string currentThrowable = PlayerPrefs.GetString(this.activeLoadout + "Throwable");
            switch (currentThrowable)
            {
                case "M67 FRAG":
                    GrenadesLeft.Instance.SetType(WeaponType.M67FRAG);
                    break;
                case "M84 FLASHBANG":
                    GrenadesLeft.Instance.SetType(WeaponType.M84FLASHBANG);
                    break;
                case "M18 SMOKE GRENADE":
                    GrenadesLeft.Instance.SetType(WeaponType.M18SMOKEGRENADE);
                    break;
                case "THROWING KNIFE":
                    GrenadesLeft.Instance.SetType(WeaponType.THROWINGKNIFE);
                    break;
            }
            CrosshairScript.Instance.setTargetDistance(20);
            GameManager.Instance.resetPlayerBody(transform);
            timeSinceStart = 0;
            grenadeThrowModel.SetActive(false);
            knifeArmsModel.SetActive(false);
            GrenadesLeft.Instance.setGrenadesLeft(GrenadesLeft.Instance.GetMaxGrenades());
            grenadeAnimator = grenadeThrowModel.transform.GetChild(0).
                            GetComponent<Animator>();
            grenadeThrowScript = grenadeThrowModel.
                    GetComponent<GunCustomizeScript>();
            knifeArmsAnimator = knifeArmsModel.transform.GetChild(1).
                            GetComponent<Animator>();
            knifeScript = knifeArmsModel.GetComponent<GunCustomizeScript>();
            knifeAnimator = knifeArmsModel.transform.GetChild(0).
                            GetComponent<Animator>();

            //Initialize all guns
            currentGunStats = new gunStats[gunObjects.Length + 1];
            setGunStats(WeaponType.AK12, 0);
            setGunStats(WeaponType.RPG7, 1);
            setGunStats(WeaponType.MP412REX, 2);
            setGunStats(WeaponType.FAMAS, 3);
            setGunStats(WeaponType.Saiga12K, 4);
            setGunStats(WeaponType.M40A5, 5);
            setGunStats(WeaponType.SCARH, 6);
            setGunStats(WeaponType.MPX, 7);
            setGunStats(WeaponType.M4A1, 8);
            setGunStats(WeaponType.MG4, 9);
            setGunStats(WeaponType.Compact45, 10);
            setGunStats(WeaponType.ButterflyKnife, 11);
            setGunStats(WeaponType.SRR61, 12);
            setGunStats(WeaponType.ASVAL, 13);
            setGunStats(WeaponType.G18, 14);
            setGunStats(WeaponType.M320HE, 15);
            setGunStats(WeaponType.M320DART, 16, 15);
            setGunStats(WeaponType.MCS870, 17, 16);
            LoadCorrectWeapons();
            
            // setGunStats left every gun hidden, so only the selected weapon is shown here.
            currentGunStats[mCurrentWeaponIndex].gunObject.SetActive(true);
            // Slot 1 is the RPG7, which starts with 10 rounds in reserve before its magazine is
            // loaded.
            currentGunStats[1].totalAmmo = 10;
            reloadRoundsInMagazineWithIndex(1);
            targetGunPosition = currentGunStats[mCurrentWeaponIndex].originalGunPosition;

            reloadRoundsInMagazine();
            // Shows the HUD ammo as magazine/reserve, for example "30/120".
            GameManager.Instance.ammoText.text = String.Empty +
                currentGunStats[mCurrentWeaponIndex].ammoInMagazine + "/" +
                currentGunStats[mCurrentWeaponIndex].totalAmmo;
            SwitchWeapon.Instance.refreshSprite();
            gunTargetEulerAngles = currentGunStats[mCurrentWeaponIndex].gunTransform.localEulerAngles;
        }

        // A remote player first gets an enemy skin. UpdateTeamNumber later swaps it for the
        // teammate skin if needed.
        if (MULTIPLAYER && !isMine)
        {
            UpdateSkin(false);
        }

        if (MULTIPLAYER)
        {
            // When a remote player appears on the master, the master sends that player the health,
            // weapon and camo of every other player through targeted RPCs, so a late joiner starts
            // with current state.
            if (PhotonNetwork.isMasterClient && !isMine)
            {
                if (MatchManager.singleton)
                {
                    MatchManager.singleton.SendNewInfoToPlayer(mPhotonPlayer);
                }
                foreach (KeyValuePair<int, PlayerScript> pair in GameManager.players)
                {
                    if (pair.Value && pair.Value != this)
                    {
                        pair.Value.mPhotonView.RPC("HealthUpdated", mPhotonPlayer,
                            (float)pair.Value.mpHealth);
                        pair.Value.mPhotonView.RPC("WeaponTypeChanged", mPhotonPlayer,
                            (byte)pair.Value.mpCurrentWeaponType);
                        pair.Value.mPhotonView.RPC("WeaponCamoChanged", mPhotonPlayer,
                            (byte)pair.Value.mpCurrentCamoType);
                    }
                }
            }

            //Make master client check
            else if (!PhotonNetwork.isMasterClient && isMine &&
                Application.platform == RuntimePlatform.WebGLPlayer)
            {
                PhotonNetwork.SetMasterClient(mPhotonPlayer);
            }
        }

        else
        {
            // In single player, the third-person body is hidden.
            humanMesh.parent.gameObject.SetActive(false);
        }
        isHumanMeshVisible = true;
        gameObject.SetActive(true);
        if (localPlayer())
        {

            originalMinSpread = 1F;
            originalSpreadIncrease = 0.1F;
            maxSpread = 1F;

            spread = 0F;
            minSpread = originalMinSpread;
            spreadIncrease = originalSpreadIncrease;

            originalSensitivityX = 5.0F;
            originalSensitivityY = 3.0F;
            originalSensitivityXBeforeMod = 5.0F;
            originalSensitivityYBeforeMod = 3.0F;
            // PlayerPrefs returns 0 for a missing float, so 0 is treated as unset and stored as 1.
            // A multiplier of 1.5 gives X = 7.5 and Y = 4.5.
            float sensitivityMultiplier = PlayerPrefs.GetFloat("sensitivityMultiplier");
            if (sensitivityMultiplier == 0)
            {
                PlayerPrefs.SetFloat("sensitivityMultiplier", 1);
                sensitivityMultiplier = 1F;
            }
            originalSensitivityX = originalSensitivityXBeforeMod * sensitivityMultiplier;
            originalSensitivityY = originalSensitivityYBeforeMod * sensitivityMultiplier;
            // The base aiming sensitivity is 30% of the unmodified X value (5 × 0.3 = 1.5), and
            // its own multiplier is applied next.
            originalAimingSensitivityBeforeMod = originalSensitivityXBeforeMod * 0.3F;

            //Aiming sensitivity is now equal to the multiplier defined by the
            //PlayerPrefs and the original aiming sensitivity defined above
            //(just in case the value may change in an update)
            float aimingSensitivityMultiplier = PlayerPrefs.
                    GetFloat("aimingSensitivityMultiplier");
            if (aimingSensitivityMultiplier == 0)
            {
                PlayerPrefs.SetFloat("aimingSensitivityMultiplier", 1);
                aimingSensitivityMultiplier = 1F;
            }
            originalAimingSensitivity = originalAimingSensitivityBeforeMod *
                    aimingSensitivityMultiplier;
            mainAudioSource = cameraTransform.GetComponent<AudioSource>();

            resetFixedDeltaTime();
            // The cursor is locked only while the respawn screen is hidden, so it stays usable on
            // that screen.
            if (localPlayer() && !RespawnScreen.singleton.isVisible)
            {
                Cursor.visible = false;
                Cursor.lockState = CursorLockMode.Locked;
            }
            desiredCameraRotation = cameraTransform.localEulerAngles;
            normalRotationX = desiredCameraRotation.y;
            KillerStatsScript.singleton.Hide();
            GameManager.Instance.hurtMarker.color = Color.clear;

            // In Elimination, a joining player starts dead: the flag is cleared, the last damager
            // is set to 999, and 1000 health is removed through the health property.
            if (MULTIPLAYER && (string) PhotonNetwork.room.customProperties["modeName"] ==
                "Elimination")
            {
                shouldBeAlive = false;
                setLastDamagerID(999);
                health -= 1000F;
            }

            if (RespawnScreen.singleton.isVisible)
            {
                RespawnScreen.singleton.Show();
            }
        }

        // Reads perks from the owner's Photon custom properties when in a room.
        if (PhotonNetwork.inRoom && mPhotonPlayer.customProperties != null)
        {
            RefreshMPPerks(mPhotonPlayer.customProperties);
        }
        // Registers UpdateFast with MethodManager, which drives its per-update calls.
        MethodManager.singleton.AddMethod(UpdateFast);
    }

    public void SendNewInfo()
    {
        // Waits 2 seconds of scaled time before broadcasting the weapon type and camo.
        Invoke("SendNewPlayerInfo", 2F);
    }

    private void SendNewPlayerInfo()
    {
        // Only the owning instance broadcasts, so each player's state is sent once, by its owner.
        if (!isMine)
        {
            return;
        }
        mPhotonView.RPC("WeaponTypeChanged", PhotonTargets.Others,
            (byte)mpCurrentWeaponType);
        mPhotonView.RPC("WeaponCamoChanged", PhotonTargets.Others,
            (byte)mpCurrentCamoType);
    }

    void CheckTeamNumber()
    {
        // Retries the request only while no valid team (0 or 1) has arrived.
        if (teamNumber != 0 && teamNumber != 1)
        {
            getTeamNumber();
        }
    }

    /// <summary>
    /// The owner asks the master for a team through the master's PlayerScript view. If the master's
    /// PlayerScript is not registered yet, it retries in 5 seconds. The counter also grows on
    /// successful sends.
    /// </summary>
    public void getTeamNumber()
    {
        if (isMine)
        {
            numberOfCheckTeamNumberInvokes++;
            PlayerScript ps;
            if (GameManager.players.TryGetValue(PhotonNetwork.masterClient.ID, out ps))
            {
                ps.mPhotonView.RPC("CmdGetTeamNumber", PhotonTargets.MasterClient,
                    PhotonNetwork.player.ID);
            }
            else
            {
                CancelInvoke("CheckTeamNumber");
                Invoke("CheckTeamNumber", 5F);
                // The retry is already scheduled when this runs. The sixth call that cannot find
                // the master (counter at 6) disconnects and reloads the multiplayer scene.
                if (numberOfCheckTeamNumberInvokes > 5)
                {
                    PhotonNetwork.Disconnect();
                    SceneManager.LoadScene("MultiplayerScene");
                }
            }
        }
    }

    /// <summary>
    /// Stores the network-sent rank and refreshes the scoreboard entry if one exists.
    /// </summary>
    [PunRPC]
    void SetRank(byte r)
    {
        mpRank = r;
        if (tabItem)
        {
            tabItem.UpdateRank(r);
        }
    }

    /// <summary>
    /// RPC called when a new player joins the game (only called by master)
    /// </summary>
    [PunRPC]
    void CmdGetTeamNumber(int playerID)
    {
        // Counts each team without the requesting player, so a player asking again does not count
        // against their own team.
        int teamOneCount = 0, teamZeroCount = 0;
        foreach (KeyValuePair<int, PlayerScript> pair in GameManager.players)
        {
            if (pair.Value && pair.Value.mPhotonPlayer.ID != playerID)
            {
                if (pair.Value.teamNumber == 0)
                {
                    teamZeroCount++;
                }
                else if (pair.Value.teamNumber == 1)
                {
                    teamOneCount++;
                }
            }
        }
        byte team = 0;
        // Team 1 is chosen only when team 0 is strictly larger, and ties go to team 0: counts 3
        // and 2 give team 1, counts 2 and 2 give team 0.
        if (teamZeroCount > teamOneCount)
        {
            team = 1;
        }
        else
        {
            team = 0;
        } 

        for (int i = 0; i < PhotonNetwork.playerList.Length; i++)
        {
            if (PhotonNetwork.playerList[i].ID == playerID)
            {
                // Writing the player's custom property shares the team through Photon, not only on
                // the master.
                ExitGames.Client.Photon.Hashtable properties = PhotonNetwork.playerList[i].customProperties;
                properties["teamNumber"] = team;
                PhotonNetwork.playerList[i].SetCustomProperties(properties);
            }
        }

        PlayerScript ps;
        // Calls UpdateTeamNumber directly on the master's own copy of that player rather than as
        // an RPC.
        if (GameManager.players.TryGetValue(playerID, out ps))
        {
            ps.UpdateTeamNumber(team);
        }
    }

    [PunRPC]
    public void UpdateTeamNumber(byte value)
    {
        // The map marker is shown only when this player is on the local player's team and still
        // alive.
        teamNumber = value;
        if (mapItem && GameManager.playerScript != null && IsPlayerOnTeam(
            GameManager.playerScript, this) && mpHealth > 0F)
        {
            mapItem.show(true);
        }
        if (isMine)
        {
            ActualUpdateTeamNumber();
        }
        else if (GameManager.playerScript)
        {
            // Re-skins only when the teammate status relative to the local player no longer
            // matches the current skin, so an unchanged team does not destroy and rebuild the
            // model.
            if (IsPlayerOnTeam(this, GameManager.playerScript) && !isTeammateSkin)
            {
                UpdateSkin(true);
            }
            else if (isTeammateSkin && !IsPlayerOnTeam(GameManager.playerScript, this))
            {
                UpdateSkin(false);
            }
        }
    }
}

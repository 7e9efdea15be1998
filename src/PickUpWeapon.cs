/*
 * Drives the on-screen pick-up prompt for weapons lying near the player. The gunScripts list is
 * filled and emptied through AddGunScript and RemoveGunScript, and UpdateFast, run through
 * MethodManager, rescans it every 0.2 seconds for the nearest gun. A nearby weapon the player
 * lacks shows the prompt. A key release on desktop or a pointer release on mobile calls PickUpGun,
 * and the gun is then removed from the world. A weapon already owned, or one that can't be picked
 * up, is turned into ammo instead. Short frame counters hide the prompt and clear the press flag
 * unless something refreshes them.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PickUpWeapon : MonoBehaviour, IPointerUpHandler
{
    /// <summary>
    /// Set in Awake to the most recently awakened instance.
    /// </summary>
    public static PickUpWeapon Instance = null;

    /// <summary>
    /// Raised by a successful pick-up, or by setWeaponType when the weapon is already owned;
    /// UpdateFast reads it as the sign that the shown weapon was acquired.
    /// </summary>
    public bool isPressed;
    GraphicColorExtra mText, mImage;
    string prefixString;
    public PlayerScript.WeaponType currentWeaponType;
    /// <summary>
    /// Frame counters reset to 0 on a press or a show; once either exceeds 2, UpdateFast clears
    /// isPressed or hides the prompt.
    /// </summary>
    int updatesSincePressed, updatesSinceShown;

    [HideInInspector]
    public System.Collections.Generic.List<GunScript> gunScripts;
    GunScript closestGunScript;
    float timeSinceLastClosestGunCheck;
    /// <summary>
    /// Cached by the last closest-gun scan, so the ownership lookup runs only once per 0.2 second
    /// interval.
    /// </summary>
    bool isCurrentWeaponAvailable;
    /// <summary>
    /// Starts at 0, so PickUpGun refuses until more than 0.5 seconds of UpdateFast time have
    /// passed, both at startup and after each successful pick-up.
    /// </summary>
    float timeSinceLastWeaponPickUp;


    // Use this for initialization
    void Awake () {
        Instance = this;
        mImage = GetComponent<GraphicColorExtra>();
        mText = transform.GetChild(0).GetComponent<GraphicColorExtra>();
        prefixString = "Press F to pick up";
        currentWeaponType = PlayerScript.WeaponType.None;
        gunScripts = new System.Collections.Generic.List<GunScript>();
    }

    public void AddGunScript(GunScript gunScript)
    {
        gunScripts.Add(gunScript);
    }

    public void RemoveGunScript(GunScript gunScript)
    {
        gunScripts.Remove(gunScript);
    }

	// Use this for initialization
	void Start () {
        // UpdateFast is driven by MethodManager rather than Unity's Update; OnDestroy unregisters
        // it.
        MethodManager.singleton.AddMethod(UpdateFast);
        if (GameManager.mobile)
        {
            prefixString = "Tap to pick up";
        }
        show(false);
    }

    /// <summary>
    /// Only a change of type touches the label. If the player already owns that weapon, isPressed
    /// is raised so UpdateFast treats it as acquired without any press.
    /// </summary>
    public void setWeaponType(PlayerScript.WeaponType weaponType)
    {
        if (currentWeaponType != weaponType)
        {
            currentWeaponType = weaponType;
            mText.text = GameManager.playerScript.getWeaponName(weaponType);
            if (GameManager.playerScript.isWeaponAvailable(weaponType))
            { // no need to show the "Pick up" button
                isPressed = true;
                updatesSincePressed = 0;
            }
        }
    }

    /// <summary>
    /// Showing needs HUD edit mode, or a living player with a gun in range, and resets
    /// updatesSinceShown so the prompt survives the next checks; hiding is unconditional.
    /// Components are toggled only when their state differs.
    /// </summary>
    public void show(bool shouldShow)
    {
        if (shouldShow)
        {
            if(CustomizeHUDScript.Instance.isEditing || ((GameManager.playerScript && GameManager.playerScript.health > 0f) && closestGunScript))
            {
                updatesSinceShown = 0;
                if (!mImage.enabled)
                {
                    mImage.enabled = true;
                }
                if (!mText.enabled)
                {
                    mText.enabled = true;
                }
            }
                
        }
        else
        {
            if (mImage.enabled)
            {
                mImage.enabled = false;
            }
            if (mText.enabled)
            {
                mText.enabled = false;
            }
        }
    }

    /// <summary>
    /// Needs a living player, more than 0.5 s since the last pick-up and a nearby gun that allows
    /// pick-up. Raising isPressed lets UpdateFast remove the ground gun. Camo, accessory, barrel
    /// and sight are copied only when setWeaponAvailable returns a customize script; a camo of None
    /// keeps the player's current camo.
    /// </summary>
    void PickUpGun()
    {
        if (GameManager.playerScript && GameManager.playerScript.health > 0f && timeSinceLastWeaponPickUp > 0.5f && closestGunScript && closestGunScript.canPickUp)
        {
            isPressed = true;
            updatesSincePressed = 0;
            currentWeaponType = closestGunScript.currentWeaponType;
            bool previouslyUnavailable = !GameManager.playerScript.isWeaponAvailable(currentWeaponType);
            GunCustomizeScript gunCustomizeScript = GameManager.playerScript.setWeaponAvailable(currentWeaponType);
            if(gunCustomizeScript && closestGunScript.currentWeaponType != PlayerScript.WeaponType.None)
            {
                timeSinceLastWeaponPickUp = 0f;
                if(closestGunScript.camo != CamoManager.CamoType.None)
                {
                    GameManager.playerScript.SetGunCamo(currentWeaponType, closestGunScript.camo);
                }
                
                GameManager.playerScript.SetGunAccessory(currentWeaponType, closestGunScript.accessory);
                GameManager.playerScript.SetGunBarrel(currentWeaponType, closestGunScript.barrel);
                GameManager.playerScript.SetGunSight(currentWeaponType, closestGunScript.sight);
            }
        }
    }

    /// <summary>
    /// Mobile path: releasing the pointer over the visible prompt picks up the gun, while isPressed
    /// blocks a repeat during a press still being processed.
    /// </summary>
    public void OnPointerUp(PointerEventData data)
    {
        if (GameManager.mobile && !isPressed && mImage.enabled)
        {
            PickUpGun();
        }
    }

    public void StopPressing()
    {
        // Pushes the counter past the threshold of 2 used in UpdateFast.
        updatesSincePressed = 2 + 8;
        isPressed = false;
    }

    /// <summary>
    /// Compares squared distances, so the start value of 16 means a range of 4 units: a gun at
    /// squared distance 9 (3 units) beats one at 12. With no player collider the cached gun is left
    /// unchanged; with no gun in range isCurrentWeaponAvailable stays true.
    /// </summary>
    void FindClosestGunScript()
    {
        if (!GameManager.playerColliderGlobal) { return; }
        float distToClosestGunScript = 16f;
        GunScript currentClosestGunScript = null;
        isCurrentWeaponAvailable = true;
        for (int i = 0; i < gunScripts.Count; i++)
        {
            float sqrMag = (GameManager.playerColliderGlobal.transform.position - gunScripts[i].transform.position).sqrMagnitude;
            if (sqrMag < distToClosestGunScript)
            {
                distToClosestGunScript = sqrMag;
                currentClosestGunScript = gunScripts[i];
            }
        }
        closestGunScript = currentClosestGunScript;
        if (closestGunScript)
        {
            isCurrentWeaponAvailable = GameManager.playerScript.isWeaponAvailable(closestGunScript.currentWeaponType);
        }
    }

    void OnDestroy()
    {
        // Guarded so destruction after MethodManager is gone, or without a registration, doesn't
        // fail.
        if (MethodManager.singleton && MethodManager.singleton.methods.Contains(UpdateFast))
        {
            MethodManager.singleton.RemoveMethod(UpdateFast);
        }
    }

    void UpdateFast()
    {
        // In HUD edit mode the prompt stays visible, and timers and pick-up logic are skipped.
        if(CustomizeHUDScript.Instance.isEditing)
        {
            show(true);
            return;
        }
            
        timeSinceLastClosestGunCheck += Time.deltaTime;
        timeSinceLastWeaponPickUp += Time.deltaTime;
        if (timeSinceLastClosestGunCheck >= 0.2f)
        {
            FindClosestGunScript();
            timeSinceLastClosestGunCheck = 0f;
        }

        if (closestGunScript)
        {
            // Pick-ups happen offline or in rooms whose mode isn't GunGame; in a room without a
            // MatchManager nothing happens.
            if (!PhotonNetwork.inRoom || (MatchManager.singleton && MatchManager.singleton.mpMode != MatchManager.MultiplayerMode.GunGame))
            {
                // Can pick up
                if (closestGunScript.canPickUp)
                {
                    if (!isCurrentWeaponAvailable)
                    {
                        setWeaponType(closestGunScript.currentWeaponType);
                        show(true);
                        // isPressed with a matching type means the weapon was acquired, so the
                        // ground gun is unregistered and hidden.
                        if (isPressed && closestGunScript.currentWeaponType == currentWeaponType)
                        {
                            StopPressing();
                            // Weapon acquired
                            RemoveGunScript(closestGunScript);
                            closestGunScript.gameObject.SetActive(false);
                            closestGunScript = null;
                        }
                    }
                    else // Already have weapon - ammo only
                    {
                        // An owned weapon yields two magazines, e.g. magSize 30 adds 60 rounds;
                        // the gun is removed only when addAmmo reports success.
                        if (GameManager.playerScript.addAmmo(GunStats.singleton.GetGunStats(closestGunScript.currentWeaponType).magSize * 2, closestGunScript.currentWeaponType))
                        {
                            // If keep going above - player could take same ammo multiple times because JUST enabled code would get executed again
                            RemoveGunScript(closestGunScript);
                            closestGunScript.gameObject.SetActive(false);
                            closestGunScript = null;
                        }
                    }
                }
                else // Can't pick up, but closestGunScript != null => Ammo only
                {
                    if (GameManager.playerScript.addAmmo(GunStats.singleton.GetGunStats(closestGunScript.currentWeaponType).magSize * 2, closestGunScript.currentWeaponType))
                    {
                        // If keep going above - player could take same ammo multiple times because JUST enabled code would get executed again
                        RemoveGunScript(closestGunScript);
                        closestGunScript.gameObject.SetActive(false);
                        closestGunScript = null;
                    }
                }
            }
        }

        // Desktop only, and ignored while the chat box is being typed into.
        if (!GameManager.mobile && !Chatbox.Instance.isTyping) // Have to do it in Update as Unity UI is not reliable with keyboard input
        {
            if (Input.GetKeyUp("e")) // Has to go before the Update of the button
            {
                if (isPressed == false && mImage.enabled) // No need to check whether weapon has been stolen - will be checked on click
                {
                    PickUpGun();
                }
            }
        }

        updatesSincePressed++;
        // A press sets the counter to 0 and the same run raises it to 1, so isPressed is cleared
        // on the second run after that (counter 3).
        if (updatesSincePressed > 2 && isPressed == true) // Wait for stuff behind to be executed first
        {
            isPressed = false;
        }

        updatesSinceShown++;
        // Without show(true) in the next runs the prompt hides, and the type is reset so a later
        // setWeaponType rewrites the label.
        if (updatesSinceShown > 2 && mImage.enabled)
        {
            show(false);

            // Hide it once leaving the shot gun room
            currentWeaponType = PlayerScript.WeaponType.None;
        }

        // To avoid the case when the player jumps without the button disappearing
        if (GameManager.playerScript && GameManager.playerScript.health <= 0f)
        {
            show(false);
        }
    }
}

/*
 * Runs the local player's knife and grenade throws, turns mouse, keyboard and touch input into aim
 * and actions, drives the damage-direction marker and per-frame timers, and keeps remote copies of
 * a player in step over Photon. A throw sets the knifing/throwingKnife or throwingGrenade flags,
 * hides the gun, plays arm animations and schedules timed callbacks that spawn the projectile,
 * send an RPC and later restore the gun. OnPhotonSerializeView writes a fixed sequence of values
 * on the owning client and reads them back in the same order on the others, where UpdateServerVars
 * and PhysicsLerpServerVariables turn them into animator parameters and body rotation. Most
 * methods share the weapon state held in currentGunStats[mCurrentWeaponIndex].
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Responsible for syncing player data across server, local animations, etc...
/// </summary>
public partial class PlayerScript : Photon.MonoBehaviour
{
    /// <summary>
    /// Invoked 0.63 s after ThrowKnife to end the throw: the gun's renderers are enabled here
    /// directly and isGunVisible is set to true, so a later disableGunRenderers(false) is not
    /// skipped by its early return.
    /// </summary>
    private void disableKnifeArms()
	{
		Renderer[] gunRenderers = this.currentGunStats[this.mCurrentWeaponIndex].gunTransform.GetComponentsInChildren<Renderer>();
		for (int i = 0; i < gunRenderers.Length; i++)
		{
			gunRenderers[i].enabled = true;
		}
		this.isGunVisible = true;
		// The gun is put back 0.4 units below and pitched 25 degrees away from its stored original
		// pose, not at that pose itself.
		this.currentGunStats[this.mCurrentWeaponIndex].gunTransform.localPosition = this.currentGunStats[this.mCurrentWeaponIndex].originalGunPosition + new Vector3(0f, -0.4f, 0f);
		this.currentGunStats[this.mCurrentWeaponIndex].gunTransform.localEulerAngles = this.currentGunStats[this.mCurrentWeaponIndex].originalGunEulerAngles + new Vector3(25f, 0f, 0f);
		// Clearing knifing here also makes any later SpawnThrowingKnife call return without
		// spawning, until the next ThrowKnife.
		this.knifing = false;
		this.throwingKnife = false;
		this.knifeArmsModel.SetActive(false);
		this.disableMuzzleFlashLight();
	}

	/// <summary>
	/// Spawns the knife at the given transform's pose only while a knife throw is active, gives it
	/// a speed of 80 along the camera's forward axis, and in multiplayer mirrors it to the other
	/// clients.
	/// </summary>
	public void SpawnThrowingKnife(Transform knifeAnimTransform)
	{
		if (!this.knifing)
		{
			return;
		}
		// The knife object comes from the pool manager, and the ThrownKnife component is taken
		// from its first child, so the prefab must keep that child first.
		GameObject knifeObject = GameObjectPoolManager.current.CreateObject(PrefabManager.Instance.thrownKnife, knifeAnimTransform.position, knifeAnimTransform.rotation, false);
		ThrownKnife thrownKnife = knifeObject.transform.GetChild(0).GetComponent<ThrownKnife>();
		// 999 is the thrower ID used outside multiplayer; in multiplayer the Photon player ID
		// replaces it.
		int throwerID = 999;
		if (MULTIPLAYER)
		{
			throwerID = this.mPhotonPlayer.ID;
		}
		Vector3 velocity = this.cameraTransform.forward * 80f;
		thrownKnife.Throw(knifeAnimTransform.position, velocity, throwerID);
		if (MULTIPLAYER)
		{
			// Only position and velocity are sent; receivers take the thrower's ID from the
			// message sender instead of from the payload.
			this.mPhotonView.RPC("localSpawnThrowingKnife", PhotonTargets.Others, new object[]
			{
				knifeAnimTransform.position,
				velocity
			});
		}
	}

	/// <summary>
	/// Receiving side of SpawnThrowingKnife: rebuilds the knife from the sent position and velocity
	/// with an identity rotation and credits it to the sending player.
	/// </summary>
	[PunRPC]
	public void localSpawnThrowingKnife(Vector3 position, Vector3 velocity, PhotonMessageInfo info)
	{
		if (this.localPlayer())
		{
			return;
		}
		GameObject knifeObject = GameObjectPoolManager.current.CreateObject(PrefabManager.Instance.thrownKnife, position, Quaternion.identity, false);
		ThrownKnife thrownKnife = knifeObject.transform.GetChild(0).GetComponent<ThrownKnife>();
		thrownKnife.Throw(position, velocity, info.sender.ID);
	}

	/// <summary>
	/// Starts a knife throw unless a knife or grenade throw is already running, the vehicle camera
	/// is in use, health is zero or below, or the match is over.
	/// </summary>
	public void ThrowKnife()
	{
		if (this.knifing || this.throwingKnife || this.throwingGrenade || GlobalVehicleCamera.Instance.inUse || this._health <= 0f || GameManager.Instance.matchOver)
		{
			return;
		}
		this.knifing = true;
		this.throwingKnife = true;
		this.knifeArmsModel.SetActive(true);
		this.disableGunRenderers(false);
		this.knifeArmsAnimator.SetTrigger("Throw");
		this.knifeAnimator.SetTrigger("Throw");
		// The throw lasts 0.63 s; disableKnifeArms then clears both knife flags and shows the gun
		// again.
		base.Invoke("disableKnifeArms", 0.63f);
	}

	/// <summary>
	/// Starts the throw for the loadout's saved throwable, which is read from PlayerPrefs under
	/// activeLoadout + "Throwable"; Gun Game mode, an empty grenade count or any of ThrowKnife's
	/// blocking states stop it.
	/// </summary>
	public void throwGrenade()
	{
		if (this.knifing || this.multiplayerMode == "Gun Game" || this.throwingGrenade || GrenadesLeft.Instance.getGrenadesLeft() < 1 || GlobalVehicleCamera.Instance.inUse || this._health <= 0f || GameManager.Instance.matchOver)
		{
			return;
		}
		// The count drops by one before the throwable is checked, so a throwing-knife loadout also
		// spends one per throw.
		GrenadesLeft.Instance.setGrenadesLeft(GrenadesLeft.Instance.getGrenadesLeft() - 1);
		string throwable = PlayerPrefs.GetString(this.activeLoadout + "Throwable");
		// Exactly one of the three grenade models is shown. A string that matches none of them
		// leaves the models as they were, and the throw still goes ahead; createGrenade then
		// defaults to an M67 with a 3.5 s fuse.
		if (throwable == "M67 FRAG")
		{
			this.m67FragRenderer.enabled = true;
			this.m67FragRenderer.gameObject.SetActive(true);
			this.flashGrenadeRenderer.enabled = false;
			this.flashGrenadeRenderer.gameObject.SetActive(false);
			this.m18SmokeGrenadeRenderer.enabled = false;
			this.m18SmokeGrenadeRenderer.gameObject.SetActive(false);
		}
		else if (throwable == "M84 FLASHBANG")
		{
			this.m67FragRenderer.enabled = false;
			this.m67FragRenderer.gameObject.SetActive(false);
			this.m18SmokeGrenadeRenderer.enabled = false;
			this.m18SmokeGrenadeRenderer.gameObject.SetActive(false);
			this.flashGrenadeRenderer.enabled = true;
			this.flashGrenadeRenderer.gameObject.SetActive(true);
		}
		else if (throwable == "M18 SMOKE GRENADE")
		{
			this.m67FragRenderer.enabled = false;
			this.m67FragRenderer.gameObject.SetActive(false);
			this.flashGrenadeRenderer.enabled = false;
			this.flashGrenadeRenderer.gameObject.SetActive(false);
			this.m18SmokeGrenadeRenderer.enabled = true;
			this.m18SmokeGrenadeRenderer.gameObject.SetActive(true);
		}
		else if (throwable == "THROWING KNIFE")
		{
			// A knife loadout hands off to ThrowKnife and returns, skipping the grenade flag and
			// both scheduled callbacks below.
			this.ThrowKnife();
			return;
		}
		this.throwingGrenade = true;
		this.grenadeThrowModel.SetActive(true);
		this.disableGunRenderers(false);
		this.grenadeAnimator.SetTrigger("Throw");
		// The grenade is released at 0.8 s, and the arms are hidden and the gun shown again at 1.3
		// s, so the projectile appears while the throw animation is still playing.
		base.Invoke("disableGrenadeArms", 1.3f);
		base.Invoke("createGrenade", 0.8f);
	}

	/// <summary>
	/// Invoked 0.8 s into a grenade throw; reads the loadout's throwable again to choose the weapon
	/// type and fuse time, then spawns the grenade through GameManager.
	/// </summary>
	private void createGrenade()
	{
		PlayerScript.WeaponType weaponType = PlayerScript.WeaponType.M67FRAG;
		// Fuse times: 3.5 s for the M67 and for unmatched strings, 1.5 s for the flashbang and the
		// smoke grenade.
		float grenTimer = 3.5f;
		string throwable = PlayerPrefs.GetString(this.activeLoadout + "Throwable");
		if (throwable == "M67 FRAG")
		{
			weaponType = PlayerScript.WeaponType.M67FRAG;
			grenTimer = 3.5f;
		}
		else if (throwable == "M84 FLASHBANG")
		{
			weaponType = PlayerScript.WeaponType.M84FLASHBANG;
			grenTimer = 1.5f;
		}
		else if (throwable == "M18 SMOKE GRENADE")
		{
			weaponType = PlayerScript.WeaponType.M18SMOKEGRENADE;
			grenTimer = 1.5f;
		}
		Vector3 spawnPosition = this.cameraTransform.position + this.cameraTransform.forward * 0.5f;
		// The throw is tilted upward by adding 0.15 of the camera's up vector to its forward
		// vector, and the sum is scaled by 25; looking straight ahead gives a speed of about 25.3
		// (25 times the square root of 1.0225).
		Vector3 velocity = (this.cameraTransform.forward + this.cameraTransform.up * 0.15f) * 25f;
		// 1000 is the owner ID used outside multiplayer.
		int grenadeOwnerID = 1000;
		if (MULTIPLAYER)
		{
			grenadeOwnerID = this.mPhotonPlayer.ID;
		}
		else
		{
			grenadeOwnerID = 1000;
		}
		GameManager.Instance.throwGrenade(spawnPosition, grenTimer, velocity, grenadeOwnerID, weaponType);
		if (MULTIPLAYER)
		{
			// PhotonTargets.All also reaches the sender. The localPlayer check in
			// localCreateGrenade is what prevents a second grenade on the instance that has
			// already spawned one above.
			this.mPhotonView.RPC("localCreateGrenade", PhotonTargets.All, new object[]
			{
				spawnPosition,
				velocity,
				(byte)weaponType
			});
		}
	}

	/// <summary>
	/// Rebuilds another player's grenade from the position, velocity and weapon-type byte, and
	/// sometimes plays a throw voice line first.
	/// </summary>
	[PunRPC]
	public void localCreateGrenade(Vector3 position, Vector3 velocity, byte grenadeWeaponType, PhotonMessageInfo info)
	{
		if (this.localPlayer())
		{
			return;
		}
		// The fuse time is worked out again from the type byte, because the RPC does not carry it.
		// Any byte that matches none of the three types keeps 3.5 s.
		float grenTimer = 3.5f;
		if (grenadeWeaponType == (byte)PlayerScript.WeaponType.M67FRAG)
		{
			grenTimer = 3.5f;
			// Random.Range with int arguments excludes the upper bound, so this picks from 0 to 5
			// and the voice plays on about one throw in six.
			if (UnityEngine.Random.Range(0, 6) == 1)
			{
				// isTeammateSkin chooses which of the two voice arrays the line comes from.
				if (this.isTeammateSkin)
				{
					this.mpPlayVoiceFromArray(AudioManager.Instance.mpThrowingFrag);
				}
				else
				{
					this.mpPlayVoiceFromArray(AudioManager.Instance.russianMPThrowingFrag);
				}
			}
		}
		else if (grenadeWeaponType == (byte)PlayerScript.WeaponType.M84FLASHBANG)
		{
			grenTimer = 1.5f;
			if (UnityEngine.Random.Range(0, 6) == 1)
			{
				if (this.isTeammateSkin)
				{
					this.mpPlayVoiceFromArray(AudioManager.Instance.mpThrowingFlash);
				}
				else
				{
					this.mpPlayVoiceFromArray(AudioManager.Instance.russianMPThrowingFlash);
				}
			}
		}
		else if (grenadeWeaponType == (byte)PlayerScript.WeaponType.M18SMOKEGRENADE)
		{
			grenTimer = 1.5f;
			if (UnityEngine.Random.Range(0, 6) == 1)
			{
				if (this.isTeammateSkin)
				{
					this.mpPlayVoiceFromArray(AudioManager.Instance.mpThrowingSmoke);
				}
				else
				{
					this.mpPlayVoiceFromArray(AudioManager.Instance.russianMPThrowingSmoke);
				}
			}
		}
		GameManager.Instance.throwGrenade(position, grenTimer, velocity, info.sender.ID, (PlayerScript.WeaponType)grenadeWeaponType);
	}

	/// <summary>
	/// Plays an upper-body animation by state name on a remote player's model, and schedules
	/// mpFinishReload after the given time.
	/// </summary>
	private void ShowUpperBodyAnimationWithNameAndLayer(string animationName, int layer, float time)
	{
		if (this.localPlayer())
		{
			return;
		}
		this.mpTargetUpperBodyWeight = 1f;
		if (this.mpReloading)
		{
			// When an upper-body animation is already running, it is cross-faded over 0.1 s
			// instead of cut; otherwise Play starts the state immediately.
			this.humanMeshAnimator.CrossFadeInFixedTime(animationName, 0.1f, layer);
		}
		else
		{
			this.humanMeshAnimator.Play(animationName, layer);
		}
		// Cancelling first means that only the newest timer calls mpFinishReload, so a second
		// animation started early is not cut short by the first one's timer.
		base.CancelInvoke("mpFinishReload");
		base.Invoke("mpFinishReload", time);
		this.mpReloading = true;
	}

	/// <summary>
	/// Trigger-based variant of the method above, with the same restart of the mpFinishReload
	/// timer.
	/// </summary>
	private void ShowUpperBodyAnimation(string triggerName, float time)
	{
		if (this.localPlayer())
		{
			return;
		}
		this.mpTargetUpperBodyWeight = 1f;
		base.CancelInvoke("mpFinishReload");
		base.Invoke("mpFinishReload", time);
		this.mpReloading = true;
		this.humanMeshAnimator.SetTrigger(triggerName);
	}

	/// <summary>
	/// Called from OnPhotonSerializeView when a remote player's throwing flag turns on. It zeroes
	/// the aiming additive layer, raises the upper-body weight and keeps the throw pose for 2.2 s.
	/// </summary>
	[PunRPC]
	public void mpThrowGrenadeAnimation()
	{
		if (this.localPlayer())
		{
			return;
		}
		this.humanMeshAnimator.SetLayerWeight(GameManager.AIMING_ADDITIVE_LAYER, 0f);
		this.mpTargetUpperBodyWeight = 1f;
		base.CancelInvoke("mpFinishReload");
		base.Invoke("mpFinishReload", 2.2f);
		this.mpReloading = true;
		this.humanMeshAnimator.SetTrigger("ThrowGrenade");
	}

	/// <summary>
	/// Remote-only melee pose: sets both the Reload and Melee triggers and releases the upper body
	/// after 1.5 s.
	/// </summary>
	[PunRPC]
	public void mpMeleeAnimation()
	{
		if (this.localPlayer())
		{
			return;
		}
		this.humanMeshAnimator.SetLayerWeight(GameManager.AIMING_ADDITIVE_LAYER, 0f);
		this.mpTargetUpperBodyWeight = 1f;
		this.humanMeshAnimator.SetTrigger("Reload");
		base.CancelInvoke("mpFinishReload");
		base.Invoke("mpFinishReload", 1.5f);
		this.mpReloading = true;
		this.humanMeshAnimator.SetTrigger("Melee");
	}

	/// <summary>
	/// Invoked 1.3 s after a grenade throw starts; shows the gun in the same lowered, tilted pose
	/// as disableKnifeArms, and clears throwingGrenade.
	/// </summary>
	private void disableGrenadeArms()
	{
		Renderer[] gunRenderers = this.currentGunStats[this.mCurrentWeaponIndex].gunTransform.GetComponentsInChildren<Renderer>();
		for (int i = 0; i < gunRenderers.Length; i++)
		{
			gunRenderers[i].enabled = true;
		}
		this.isGunVisible = true;
		this.currentGunStats[this.mCurrentWeaponIndex].gunTransform.localPosition = this.currentGunStats[this.mCurrentWeaponIndex].originalGunPosition + new Vector3(0f, -0.4f, 0f);
		this.currentGunStats[this.mCurrentWeaponIndex].gunTransform.localEulerAngles = this.currentGunStats[this.mCurrentWeaponIndex].originalGunEulerAngles + new Vector3(25f, 0f, 0f);
		this.throwingGrenade = false;
		this.grenadeThrowModel.SetActive(false);
		// A gun with an empty magazine that is not reloading keeps its detachable object hidden,
		// even though its other renderers were just turned back on.
		if (this.currentGunStats[this.mCurrentWeaponIndex].ammoInMagazine == 0 && !this.gunReloading && this.currentGunStats[this.mCurrentWeaponIndex].detachableObject)
		{
			this.currentGunStats[this.mCurrentWeaponIndex].detachableObject.enabled = false;
		}
		this.disableMuzzleFlashLight();
	}

	/// <summary>
	/// Fires each frame while the trigger is held. On mobile it fires only full-auto guns, or any
	/// gun with TriggerFinger; semi-auto mobile shots come through semiAutoShotQueued in
	/// handleMouseMovement.
	/// </summary>
	private void HandleShootingCheck()
	{
		if (this.mobile)
		{
			if (GameManager.isShooting && (!this.currentGunStats[this.mCurrentWeaponIndex].semiAuto || this.HasPerk(PerkManager.Perk.TriggerFinger)))
			{
				this.Shoot();
				return;
			}
		}
		else if (Input.GetMouseButton(0) && Time.timeScale > 0f && !Chatbox.Instance.isTyping && !RoundOverStats.singleton && !RespawnScreen.singleton.isVisible)
		{
			Cursor.visible = false;
			Cursor.lockState = CursorLockMode.Locked;
			GameManager.isShooting = true;
			// On desktop a semi-auto gun fires only on the frame the button goes down, unless
			// TriggerFinger lets holding the button keep firing.
			if (!this.currentGunStats[this.mCurrentWeaponIndex].semiAuto || (this.currentGunStats[this.mCurrentWeaponIndex].semiAuto && Input.GetMouseButtonDown(0)) || this.HasPerk(PerkManager.Perk.TriggerFinger))
			{
				this.Shoot();
			}
		}
	}

	/// <summary>
	/// Sets every renderer under the current gun to shouldShowInstead (false hides, true shows).
	/// The call does nothing when isGunVisible already matches.
	/// </summary>
	private void disableGunRenderers(bool shouldShowInstead = false)
	{
		if (this.isGunVisible == shouldShowInstead)
		{
			return;
		}
		this.isGunVisible = shouldShowInstead;
		Renderer[] gunRenderers = this.currentGunStats[this.mCurrentWeaponIndex].gunTransform.GetComponentsInChildren<Renderer>();
		for (int i = 0; i < gunRenderers.Length; i++)
		{
			gunRenderers[i].enabled = shouldShowInstead;
		}
		// An empty magazine outside a reload keeps the detachable object off whichever way
		// visibility went.
		if (this.currentGunStats[this.mCurrentWeaponIndex].ammoInMagazine == 0 && !this.gunReloading && this.currentGunStats[this.mCurrentWeaponIndex].detachableObject)
		{
			this.currentGunStats[this.mCurrentWeaponIndex].detachableObject.enabled = false;
		}
		if (shouldShowInstead)
		{
			this.disableMuzzleFlashLight();
		}
	}

	/// <summary>
	/// Per-frame input for the local, unpaused player: fires pending shots, then turns touch or
	/// mouse input into mouseDelta and, on desktop, into ADS, weapon, crouch, throw, knife, jump,
	/// sprint, target and reload actions.
	/// </summary>
	private void handleMouseMovement()
	{
		if (!this.localPlayer() || GameManager.paused)
		{
			return;
		}
		if (this.shouldShootAfterSprint)
		{
			this.Shoot();
		}
		// A queued semi-auto shot fires once a full shot interval of 60 / RPM seconds has passed
		// (0.1 s at 600 RPM), or at once if the chamber is clear and the gun needs a clear
		// chamber.
		if (this.semiAutoShotQueued && this.currentGunStats[this.mCurrentWeaponIndex].semiAuto && !this.HasPerk(PerkManager.Perk.TriggerFinger) && (Time.time - this.timeShotLastBullet >= 60f / this.currentGunStats[this.mCurrentWeaponIndex].RPM || (this.isChamberClear && this.currentGunStats[this.mCurrentWeaponIndex].requiresClearChamber)))
		{
			this.Shoot();
		}
		this.HandleShootingCheck();
		// Sensitivity scales with the tangent of the camera's field of view against that of a
		// fixed angle, multiplied by 2.7 and capped at 1. A tangent ratio of 0.2 gives 0.54, and
		// any ratio of about 0.37 or more gives full sensitivity.
		float fovScale = Mathf.Min(Mathf.Tan(this.mCamera.fieldOfView * Mathf.Deg2Rad) / Mathf.Tan(0.9599311f) * 2.7f, 1f);
		if (this.mobile)
		{
			// Touch look runs only while no aiming finger is assigned. The method returns after
			// the loop, and mouseDelta accumulates here, whereas the desktop branch overwrites it.
			if (Input.touchCount > 0 && this.aimingFingerID == -1)
			{
				foreach (Touch touch in Input.touches)
				{
					// Each touch scales from the field of view's factor, not from the last touch's.
					float touchFovScale = fovScale;
					if (touch.phase == TouchPhase.Began)
					{
						bool applicable = false;
						// A newly touching finger counts as look input only if its ID was already
						// in the blocked list. Distinct removes duplicates first, because
						// List.Remove drops only the first match.
						if (this.nonApplicableFingerIDs.Contains(touch.fingerId))
						{
							this.nonApplicableFingerIDs = this.nonApplicableFingerIDs.Distinct<int>().ToList<int>();
							this.nonApplicableFingerIDs.Remove(touch.fingerId);
							applicable = true;
						}
						// Touches that start on the joystick or the weapon-switch button are
						// blocked for as long as that finger stays down, so dragging them does not
						// turn the camera.
						if (UnityStandardAssets.CrossPlatformInput.ActualJoystick.singleton.IsPointInRange(touch.position) || SwitchWeapon.Instance.IsPointInside(touch.position))
						{
							this.nonApplicableFingerIDs.Add(touch.fingerId);
							applicable = false;
						}
						if (applicable)
						{
							if (Application.platform == RuntimePlatform.Android)
							{
								touchFovScale *= 4f;
							}
							// Movement is converted to a share of the screen times 60: a 108-pixel
							// horizontal swipe on a 1080-pixel-wide screen adds 6 × sensitivityX ×
							// scale, and four times that on Android.
							this.mouseDelta += new Vector2(touch.deltaPosition.x / Screen.width * 60f * this.sensitivityX * touchFovScale, touch.deltaPosition.y / Screen.height * 60f * this.sensitivityY * touchFovScale);
						}
					}
					else if (touch.phase == TouchPhase.Moved && !this.nonApplicableFingerIDs.Contains(touch.fingerId))
					{
						if (Application.platform == RuntimePlatform.Android)
						{
							touchFovScale *= 4f;
						}
						this.mouseDelta += new Vector2(touch.deltaPosition.x / Screen.width * 60f * this.sensitivityX * touchFovScale, touch.deltaPosition.y / Screen.height * 60f * this.sensitivityY * touchFovScale);
					}
				}
				return;
			}
		}
		else
		{
			if (this.axes == PlayerScript.RotationAxes.MouseXAndY && !Chatbox.Instance.isTyping)
			{
				this.mouseDelta = new Vector2(Input.GetAxis("Mouse X") * this.sensitivityX * fovScale, Input.GetAxis("Mouse Y") * this.sensitivityY * fovScale);
			}
			if (Input.GetMouseButton(1) && Time.timeScale > 0f && !Chatbox.Instance.isTyping && !RoundOverStats.singleton)
			{
				Cursor.visible = false;
				Cursor.lockState = CursorLockMode.Locked;
				GameManager.adsButtonActive = true;
			}
			else
			{
				GameManager.adsButtonActive = false;
			}
			// The scroll wheel cycles weapons only when its axis value goes beyond ±1.5; key "2"
			// cycles on release.
			if (Input.GetKeyUp("2") || Mathf.Abs(Input.GetAxis("Mouse ScrollWheel")) > 1.5f)
			{
				if (!Chatbox.Instance.isTyping)
				{
					this.cycleWeapon();
				}
			}
			if (Input.GetKeyUp("c") && !Chatbox.Instance.isTyping)
			{
				this.toggleCrouch(false);
			}
			if (Input.GetKeyUp("g") && !Chatbox.Instance.isTyping)
			{
				this.throwGrenade();
			}
			if (Input.GetKeyUp("f") && !Chatbox.Instance.isTyping)
			{
				this.Knife();
			}
			if (Input.GetKeyDown(KeyCode.Space) && !Chatbox.Instance.isTyping)
			{
				this.Jump();
			}
			if (Input.GetKey(KeyCode.LeftShift) && Input.GetKey("w") && !Chatbox.Instance.isTyping)
			{
				// A sprint may start only after the longer of 0.25 s and 72 / RPM seconds since
				// the last shot (0.36 s at 200 RPM, 0.25 s at 600), and not while aiming down
				// sights or with a post-sprint shot pending.
				if (this.walking && this.timeSinceLastShot >= Mathf.Max(0.25f, 72f / this.currentGunStats[this.mCurrentWeaponIndex].RPM) && !this.aimingDownSights && !this.shouldShootAfterSprint)
				{
					bool canSprint = true;
					if (this.gunReloading && !this.HasPerk(PerkManager.Perk.SprintWhileReloading))
					{
						canSprint = false;
					}
					if (canSprint && !this.actuallySprinting)
					{
						this.StartSprinting();
					}
				}
				else if (this.actuallySprinting)
				{
					this.StopSprinting();
				}
				// sprinting records that the sprint keys are held, even when actual sprinting is
				// blocked; actuallySprinting follows StartSprinting and StopSprinting.
				this.sprinting = true;
			}
			else
			{
				this.sprinting = false;
				if (this.actuallySprinting)
				{
					this.StopSprinting();
				}
			}
			if (Input.GetKey("q") && !Chatbox.Instance.isTyping)
			{
				this.setEnemyTarget();
			}
			if (Input.GetKey("r") && !Chatbox.Instance.isTyping && !this.gunReloading)
			{
				this.reloadWeapon();
			}
		}
	}

	/// <summary>
	/// Fades and rotates the local player's damage-direction marker according to how long ago
	/// damage was taken and where it came from.
	/// </summary>
	private void handleHurtMarker()
	{
		if (!this.localPlayer())
		{
			return;
		}
		if (this.timeSinceDamaged > 0.05f)
		{
			// Alpha is 1.4 − 1.5 × time, clamped to between 0 and 1: it is full until about 0.27
			// s, 0.5 at 0.6 s and zero from about 0.93 s on.
			GameManager.Instance.hurtMarker.color = new Color(1f, 1f, 1f, Mathf.Clamp(1.4f - this.timeSinceDamaged * 1.5f, 0f, 1f));
		}
		if (this.timeSinceDamaged < 2f)
		{
			// For two seconds the marker tracks the damage source. Camera yaw becomes a (cos, sin)
			// facing vector and the direction to the damager is read as (z, x), so GetAngle
			// compares both in the same ground-plane layout.
			Vector3 toDamager = this.lastDamagerPosition - this.cameraTransform.position;
			float yawRadians = Mathf.Deg2Rad * this.desiredCameraRotation.y;
			Vector2 facing = new Vector2(Mathf.Cos(yawRadians), Mathf.Sin(yawRadians));
			float markerAngle = -GetAngle(facing, new Vector2(toDamager.z, toDamager.x).normalized);
			GameManager.Instance.hurtMarker.rectTransform.localRotation = Quaternion.Euler(0f, 0f, markerAngle);
		}
		// The Image is switched off once it is fully transparent and back on once alpha rises
		// again, so it is not drawn while invisible.
		if (GameManager.Instance.hurtMarker.color.a == 0f && GameManager.Instance.hurtMarker.enabled)
		{
			GameManager.Instance.hurtMarker.enabled = false;
			return;
		}
		if (GameManager.Instance.hurtMarker.color.a != 0f && !GameManager.Instance.hurtMarker.enabled)
		{
			GameManager.Instance.hurtMarker.enabled = true;
		}
	}

	/// <summary>
	/// Advances every per-frame timer by the frame time and stores this frame's controller
	/// velocity.
	/// </summary>
	private void handleIncrements()
	{
		this.lastControllerVelocity = this.controller.velocity;
		this.timeSinceLastShot += Time.deltaTime;
		this.timeSinceLastFootstepSound += Time.deltaTime;
		this.mTimeLiving += Time.deltaTime;
		this.timeSinceSnapCheck += Time.deltaTime;
		this.timeSinceLastServerUpdate += Time.deltaTime;
		this.timeSinceLastWeaponSwitch += Time.deltaTime;
		this.timeSinceLastActualWeaponSwitch += Time.deltaTime;
		this.timeSinceJumped += Time.deltaTime;
		this.timeSinceCrouchSwitch += Time.deltaTime;
		this.timeSinceLastPositionUpdate += Time.deltaTime;
		this.timeSinceLastMPKill += Time.deltaTime;
		this.timeSinceAimingDownSights += Time.deltaTime;
		if (!this.actuallySprinting)
		{
			// This timer advances only while not actually sprinting, so it measures how long ago
			// the last sprint ended.
			this.timeSinceStoppedSprinting += Time.deltaTime;
		}
	}

	/// <summary>
	/// Type 0 tests for a relative change of more than 5%, so 100 to 106 counts and 100 to 104 does
	/// not; any other type tests for an absolute change of more than 2. With a previous value of 0,
	/// any change gives an infinite ratio and counts, while 0 to 0 gives NaN and does not.
	/// </summary>
	private bool DidValueChangeEnough(float previous, float now, byte type = 0)
	{
		bool result = false;
		if (type == 0)
		{
			result = (Mathf.Abs(previous - now) / previous > 0.05f);
		}
		else
		{
			result = (Mathf.Abs(previous - now) > 2f);
		}
		return result;
	}

	/// <summary>
	/// The owner writes 22 values per update and other clients read them back in exactly the same
	/// order and types. Adding, removing or reordering one field on either side shifts every later
	/// cast.
	/// </summary>
	private void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
		if (stream.isWriting)
		{
			if (MULTIPLAYER && this.isMine)
			{
				this.timeSinceLastServerUpdate = 0f;
				// Casting to short drops the fraction, and the value is then sent in tenths: a
				// pitch of 37.8 becomes 37, is sent as 370 and arrives as 37.0.
				this.sentAimingX = (short)this.cameraTransform.localEulerAngles.x;
				this.sentAimingY = (short)this.cameraTransform.localEulerAngles.y;
				this.sentVelocity = this.CalculateHorizontalVelocityMagnitude();
				// The movement heading is atan2(x, z) in degrees (57.29578 per radian). Its
				// difference from camera yaw is sent in tenths, and the receiver normalizes it:
				// facing 90 while moving along +x gives 0, meaning forward.
				float movementAngle = Mathf.Atan2(this.controller.velocity.x, this.controller.velocity.z) * 57.29578f;
				float relativeMoveAngle = (this.cameraTransform.eulerAngles.y - movementAngle) * 10f;
				short aimX = (short)(this.sentAimingX * 10f);
				short aimY = (short)(this.sentAimingY * 10f);
				float horizontalSpeed = this.sentVelocity;
				short moveAngle = (short)relativeMoveAngle;
				Vector3 controllerVelocity = this.controller.velocity;
				bool isCrouching = this.crouching;
				bool isShooting = false;
				short kills = (short)this.multiplayerNumberOfKills;
				short deaths = (short)this.multiplayerNumberOfDeaths;
				byte accessoryType = (byte)this.mpCurrentAccessoryType;
				byte barrelType = (byte)this.mpCurrentBarrelType;
				byte sightType = (byte)this.mpCurrentSightType;
				short mpCurrentPing = this.mpCurrentPing;
				if (this.mobile)
				{
					if (this.currentGunStats == null || (this.currentGunStats[this.mCurrentWeaponIndex].semiAuto && !this.HasPerk(PerkManager.Perk.TriggerFinger)))
					{
						// A semi-auto gun without TriggerFinger is reported as shooting for the
						// first 60% of its shot interval after a shot, or while a shot is queued.
						// At 300 RPM that is 0.12 s after each shot.
						if (this.currentGunStats != null && this.currentGunStats[this.mCurrentWeaponIndex].semiAuto && (this.timeSinceLastShot < 60f / this.currentGunStats[this.mCurrentWeaponIndex].RPM * 0.6f || this.semiAutoShotQueued))
						{
							isShooting = true;
						}
					}
					else if (GameManager.isShooting && this.CanShoot(false))
					{
						isShooting = true;
					}
				}
				else if (this.currentGunStats == null || (this.currentGunStats[this.mCurrentWeaponIndex].semiAuto && !this.HasPerk(PerkManager.Perk.TriggerFinger)))
				{
					if (this.currentGunStats != null && this.currentGunStats[this.mCurrentWeaponIndex].semiAuto && (this.timeSinceLastShot < 60f / this.currentGunStats[this.mCurrentWeaponIndex].RPM * 0.6f || this.semiAutoShotQueued))
					{
						isShooting = true;
					}
				}
				else if (Input.GetMouseButton(0) && Time.timeScale > 0f && !Chatbox.Instance.isTyping && !RoundOverStats.singleton && (!this.currentGunStats[this.mCurrentWeaponIndex].semiAuto || (this.currentGunStats[this.mCurrentWeaponIndex].semiAuto && Input.GetMouseButtonDown(0)) || this.HasPerk(PerkManager.Perk.TriggerFinger)) && this.CanShoot(false))
				{
					isShooting = true;
				}
				float health = (float)this.mpHealth;
				int damagerID = this.lastDamagerID;
				byte damageWeapon = (byte)this.weaponLastDamagedFrom;
				short hitX = this.lastLocalHitX;
				short hitY = this.lastLocalHitY;
				short hitZ = this.lastLocalHitZ;
				stream.SendNext(aimX);
				stream.SendNext(aimY);
				stream.SendNext(horizontalSpeed);
				stream.SendNext(moveAngle);
				stream.SendNext(controllerVelocity);
				stream.SendNext(isCrouching);
				stream.SendNext(isShooting);
				stream.SendNext(this.gunReloading);
				stream.SendNext(kills);
				stream.SendNext(deaths);
				stream.SendNext(accessoryType);
				stream.SendNext(barrelType);
				stream.SendNext(sightType);
				stream.SendNext(mpCurrentPing);
				// The throwing flag covers both grenades and knives; receivers play their
				// grenade-throw animation for either.
				stream.SendNext(this.throwingGrenade || this.throwingKnife);
				stream.SendNext(health);
				stream.SendNext(damagerID);
				stream.SendNext(damageWeapon);
				stream.SendNext(hitX);
				stream.SendNext(hitY);
				stream.SendNext(hitZ);
				stream.SendNext((short)this.gunGameScore);
				return;
			}
		}
		else if (stream.isReading)
		{
			// These defaults never reach use, because every value is replaced by the reads below.
			short receivedAimX = 0;
			short receivedAimY = 0;
			float receivedVelocity = 0f;
			short receivedMoveAngle = 0;
			Vector3 receivedMovingVector = Vector3.zero;
			bool receivedCrouching = false;
			bool receivedShooting = false;
			bool receivedReloading = false;
			short newMultiplayerNumberOfKills = 0;
			short newMultiplayerNumberOfDeaths = 0;
			byte receivedAccessory = 0;
			byte receivedBarrel = 0;
			byte receivedSight = 0;
			short ping = 1000;
			bool receivedThrowing = false;
			float receivedHealth = 100f;
			int playerID = 999;
			byte receivedWeapon = 0;
			short receivedHitX = 0;
			short receivedHitY = 0;
			short receivedHitZ = 0;
			short receivedGunGameScore = 0;
			receivedAimX = (short)stream.ReceiveNext();
			receivedAimY = (short)stream.ReceiveNext();
			receivedVelocity = (float)stream.ReceiveNext();
			receivedMoveAngle = (short)stream.ReceiveNext();
			receivedMovingVector = (Vector3)stream.ReceiveNext();
			receivedCrouching = (bool)stream.ReceiveNext();
			receivedShooting = (bool)stream.ReceiveNext();
			receivedReloading = (bool)stream.ReceiveNext();
			newMultiplayerNumberOfKills = (short)stream.ReceiveNext();
			newMultiplayerNumberOfDeaths = (short)stream.ReceiveNext();
			receivedAccessory = (byte)stream.ReceiveNext();
			receivedBarrel = (byte)stream.ReceiveNext();
			receivedSight = (byte)stream.ReceiveNext();
			ping = (short)stream.ReceiveNext();
			receivedThrowing = (bool)stream.ReceiveNext();
			receivedHealth = (float)stream.ReceiveNext();
			playerID = (int)stream.ReceiveNext();
			receivedWeapon = (byte)stream.ReceiveNext();
			receivedHitX = (short)stream.ReceiveNext();
			receivedHitY = (short)stream.ReceiveNext();
			receivedHitZ = (short)stream.ReceiveNext();
			receivedGunGameScore = (short)stream.ReceiveNext();
			// The remote copy's aim, speed and move angle are handed to UpdateServerVars, with the
			// tenths encoding undone.
			this.mpShooting = receivedShooting;
			this.UpdateServerVars(new Vector2(receivedAimX / 10f, receivedAimY / 10f), receivedVelocity, receivedMoveAngle / 10f, receivedMovingVector);
			if (this.mpCrouching != receivedCrouching)
			{
				this.ChangeCrouchState(receivedCrouching);
			}
			// A reload animation starts only when the flag changes from false to true, not on
			// every packet that reports reloading.
			if (receivedReloading != this.mpActuallyReloading && receivedReloading)
			{
				this.localReload();
			}
			this.mpActuallyReloading = receivedReloading;
			if (newMultiplayerNumberOfKills != (short)this.multiplayerNumberOfKills)
			{
				this.UpdateMPKills(newMultiplayerNumberOfKills);
			}
			if (newMultiplayerNumberOfDeaths != (short)this.multiplayerNumberOfDeaths)
			{
				this.UpdateMPDeaths(newMultiplayerNumberOfDeaths);
			}
			if (receivedAccessory != (byte)this.mpCurrentAccessoryType)
			{
				this.mpUpdateAccessory((AttachmentManager.AccessoryType)receivedAccessory);
			}
			if (receivedBarrel != (byte)this.mpCurrentBarrelType)
			{
				this.mpUpdateBarrel((AttachmentManager.BarrelType)receivedBarrel);
			}
			if (receivedSight != (byte)this.mpCurrentSightType)
			{
				this.mpUpdateSight((AttachmentManager.SightType)receivedSight);
			}
			if (ping != this.mpCurrentPing)
			{
				this.SetPing(ping);
			}
			// Same rising-edge check: the throw animation plays once, when a throw begins.
			if (receivedThrowing != this.mpThrowingObject && receivedThrowing)
			{
				this.mpThrowGrenadeAnimation();
			}
			this.gunGameScore = receivedGunGameScore;
			this.mpThrowingObject = receivedThrowing;
			float currentHealth = (float)this.mpHealth;
			// Non-master clients act on health changes only when both the old and the new value
			// are nonzero. A drop is played as a hit at the received position (sent in tenths); a
			// rise only updates the health.
			if (receivedHealth != currentHealth && !PhotonNetwork.isMasterClient && currentHealth != 0f && receivedHealth != 0f)
			{
				if (receivedHealth < currentHealth)
				{
					this.localHurt(playerID, 0f, new Vector3(receivedHitX * 0.1f, receivedHitY * 0.1f, receivedHitZ * 0.1f), receivedWeapon, receivedHealth);
				}
				else
				{
					this.HealthUpdated(receivedHealth);
				}
			}
			this.lastDamagerID = playerID;
		}
	}

	/// <summary>
	/// Ignores vertical motion, so a velocity of (3, −9, 4) gives 5.
	/// </summary>
	private float CalculateHorizontalVelocityMagnitude()
	{
		return new Vector2(this.controller.velocity.x, this.controller.velocity.z).magnitude;
	}

	/// <summary>
	/// C#'s % keeps the sign of its left operand, so negative results are shifted by 360: −30
	/// becomes 330, and 725 becomes 5.
	/// </summary>
	private float normalizeAngle(float angle)
	{
		angle %= 360f;
		if (angle < 0f)
		{
			angle += 360f;
		}
		return angle;
	}

	/// <summary>
	/// Applies received movement to a remote player's animator; the owner and models without an
	/// animator are skipped.
	/// </summary>
	public void UpdateServerVars(Vector2 aimXY, float moveVelocity, float moveAngle, Vector3 vel)
	{
		if (this.isMine || !this.humanMeshAnimator)
		{
			return;
		}
		this.sLatestAimXY = aimXY;
		// Below 3.2 units per second the remote model uses its aiming pose.
		if (moveVelocity < 3.2f)
		{
			this.humanMeshAnimator.SetBool("Aiming", true);
		}
		else
		{
			this.humanMeshAnimator.SetBool("Aiming", false);
		}
		moveAngle = this.normalizeAngle(moveAngle);
		// The move angle drives two blend values: LeftRight is −sin and the forward component is
		// cos. At 90 degrees LeftRight is −1.
		float leftRight = -Mathf.Sin(moveAngle * Mathf.Deg2Rad);
		if (moveVelocity > 0.1f)
		{
			this.lastMoveAngle = moveAngle;
		}
		this.humanMeshAnimator.SetFloat("LeftRight", leftRight);
		float speed = moveVelocity;
		this.lastMoveVelocity = moveVelocity;
		this.lastMovingVector = vel;
		if (speed < 0.1f)
		{
			speed = 0f;
		}
		float forward = Mathf.Cos(moveAngle * Mathf.Deg2Rad);
		if (forward < 0f)
		{
			// Backward movement is capped at speed 3. WalkingBackward is used only within 30
			// degrees of straight back, where |sin| ≤ 0.5 (angles from 150 to 210); beyond that
			// the sideways blend takes over.
			speed = Mathf.Clamp(speed, 0f, 3f);
			if (Mathf.Abs(leftRight) <= 0.5f)
			{
				this.humanMeshAnimator.SetBool("WalkingBackward", true);
			}
			else
			{
				this.humanMeshAnimator.SetBool("WalkingBackward", false);
			}
		}
		else
		{
			this.humanMeshAnimator.SetBool("WalkingBackward", false);
		}
		this.humanMeshAnimator.SetFloat("Speed", speed);
	}

	/// <summary>
	/// Turns a remote player's body toward its movement direction when faster than 3.4, and
	/// otherwise toward its aim yaw plus 12 degrees. It eases there by deltaTime × 8 per frame,
	/// about 13% of the gap at 60 frames per second.
	/// </summary>
	private void PhysicsLerpServerVariables()
	{
		float yawOffset = 12f;
		Quaternion rotation = Quaternion.identity;
		float targetYaw = this.sLatestAimXY.y + yawOffset;
		if (this.lastMoveVelocity > 3.4f)
		{
			rotation = Quaternion.LookRotation(this.lastMovingVector);
		}
		else
		{
			rotation = Quaternion.Euler(0f, targetYaw, 0f);
		}
		// Only the yaw of the target is kept, so a movement vector that points up or down does not
		// tip the body.
		rotation = Quaternion.Euler(0f, rotation.eulerAngles.y, 0f);
		this.humanMeshParent.localRotation = Quaternion.Lerp(this.humanMeshParent.localRotation, rotation, Time.deltaTime * 8f);
	}
}

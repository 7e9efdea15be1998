/*
 * Handles much of a networked shooter player's per-player state: team-based skins and scoreboard
 * rows, kill and death counts and weapon choices received over Photon RPCs, reloads and weapon
 * tricks, bullet spawning, respawn and death, and cleanup when the object is destroyed. Reloading
 * is driven by timers. reloadWeapon starts the animation and schedules reloadRoundsInMagazine and
 * finishReloadingGun, and cancelReload must cancel both of those by name. FireBullet takes bullets
 * from the shared GameManager.bullets pool and marks each one in use. Remote players are described
 * by mp* fields set by the RPCs, while the local player reads currentGunStats at
 * mCurrentWeaponIndex, so most methods branch on localPlayer() or isMine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Text;
using System.Linq;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using CodeStage.AntiCheat.ObscuredTypes;

public partial class PlayerScript : Photon.MonoBehaviour {


	#region Player Info

	/// <summary>
	/// Called from the local player's side to refresh every other player against the local player's
	/// team. Teammates get their map icon shown and the teammate skin swapped in, and a player who
	/// has left the team gets the normal skin back. The isTeammateSkin checks keep UpdateSkin from
	/// running again when nothing has changed.
	/// </summary>
	private void ActualUpdateTeamNumber () {
		foreach (var pair in GameManager.players) {
			if (pair.Value && pair.Value != GameManager.playerScript) {

				if (pair.Value.mapItem && IsPlayerOnTeam (GameManager.playerScript, pair.Value)) {
					pair.Value.mapItem.show(true);
				}

				if (IsPlayerOnTeam (GameManager.playerScript, pair.Value) && !pair.Value.isTeammateSkin) {
					pair.Value.UpdateSkin (true);
				} else if (pair.Value.isTeammateSkin && !IsPlayerOnTeam (GameManager.playerScript, pair.Value)) {
					pair.Value.UpdateSkin (false);
				}

				pair.Value.UpdateTabItemColorForHealth (pair.Value.mpHealth);

			}
		}
	}

	/// <summary>
	/// The local player reads the camo from its own equipped gun stats, while a remote copy returns
	/// the value last received through WeaponCamoChanged.
	/// </summary>
	public int GetIntCamoType () {
		CamoManager.CamoType camoType = CamoManager.CamoType.None;

		if (localPlayer ()) {
			camoType = currentGunStats [mCurrentWeaponIndex].camoType;
		} else {
			camoType = mpCurrentCamoType;
		}

		return (int) camoType;
	}

	/// <summary>
	/// Works the same way as GetIntCamoType. The byte cast assumes WeaponType values fit in 0–255,
	/// which is also what WeaponTypeChanged expects when decoding.
	/// </summary>
	public byte GetWeaponByte () {
		WeaponType weaponType = WeaponType.AK12;
		if (localPlayer ()) {
			weaponType = currentGunStats [mCurrentWeaponIndex].weaponType;
		} else {
			weaponType = mpCurrentWeaponType;
		}
		return (byte) weaponType;
	}

	/// <summary>
	/// Always scales from the stored pre-modifier values, so repeated calls do not compound. For
	/// example, a base of 2 with sMult 0.5 gives 1 each time.
	/// </summary>
	public void updateSensitivity (float sMult) {
		originalSensitivityX = originalSensitivityXBeforeMod * sMult;
		originalSensitivityY = originalSensitivityYBeforeMod * sMult;
	}

	public void updateAimingSensitivity (float sMult) {
		originalAimingSensitivity = originalAimingSensitivityBeforeMod * sMult;
	}

	void updateUsername (string name) {
		if (!isMine)
			return;
	}

	#endregion

	#region Multiplayer RPCs

	/// <summary>
	/// Receives the absolute kill count, not an increment. Gun Game score moves by the difference,
	/// so going from 3 to 5 kills adds 2.
	/// </summary>
	[PunRPC] void UpdateMPKills (int value) {
		int differenceInKills = value - multiplayerNumberOfKills;

		gunGameScore += differenceInKills;

		multiplayerNumberOfKills = value;

		if (!tabItem) {
			AddTabListItem ();
		}

		tabItem.updateNumberOfKills (multiplayerNumberOfKills);

		TabList.Instance.resortData ();

		if (MatchManager.singleton && localPlayer () && MatchManager.singleton.mpMode == MatchManager.MultiplayerMode.GunGame) {
			SetCorrectGunGameGun (false);
		}

		// Only the master client awards team points, so the points are counted once per match.
		// Team Deathmatch and Gun Game add a single point for any positive jump in kills. Conquest
		// adds one only when the jump is exactly 1.
		if ((multiplayerMode == "Team Deathmatch" || multiplayerMode == "Gun Game") && PhotonNetwork.isMasterClient && differenceInKills > 0) {

			if (Points.singleton && MatchManager.singleton) {
				MatchManager.singleton.UpdatePointsForTeam (teamNumber, MatchManager.singleton.GetPointsForTeam (teamNumber) + 1);
			}

		} else if (multiplayerMode == "Conquest" && PhotonNetwork.isMasterClient && differenceInKills == 1) {

			MatchManager.singleton.UpdatePointsForTeam (teamNumber, MatchManager.singleton.GetPointsForTeam (teamNumber) + 1);

		}
	}

	[PunRPC] void UpdateMPDeaths (int value) {
		multiplayerNumberOfDeaths = value;

		if (!tabItem) {
			AddTabListItem ();
		}

		tabItem.updateNumberOfDeaths (multiplayerNumberOfDeaths);

	}

	/// <summary>
	/// The join message appears only when the name actually changes, the player is remote, the
	/// local player has been running for more than 1 s, and this player has existed for less than 4
	/// s. This skips players who were already present when the local player loaded in.
	/// </summary>
	[PunRPC] void UsernameChanged (string value) {

		if (username != value && GameManager.playerScript && !isMine && GameManager.playerScript.timeSinceStart > 1f && timeSinceStart < 4f) {
			Chatbox.Instance.RawShowMessage (value + " has joined the game.", new Color (0.6f, 0.6f, 1f));
		}

		username = value;

		if (!tabItem)
			AddTabListItem ();

		tabItem.updateUsername (username);

		if (!isMine)
			mpNameTag.SetName (username);
	}

	/// <summary>
	/// The old weapon type is captured before it is overwritten so that localSwitchGun can tell
	/// what the remote model is switching away from.
	/// </summary>
	[PunRPC] void WeaponTypeChanged (byte value) {
		WeaponType oldWeaponType = mpCurrentWeaponType;
		mpCurrentWeaponType = (WeaponType) value;

		localSwitchGun (mpCurrentWeaponType, mpCurrentCamoType, oldWeaponType, false);
	}

	[PunRPC] void WeaponCamoChanged (byte value) {
		mpCurrentCamoType = (CamoManager.CamoType) value;

		mpUpdateCamo (mpCurrentCamoType);
	}

	/// <summary>
	/// Creates this player's scoreboard row lazily. The RPC handlers call it whenever tabItem is
	/// still missing, so the data that arrives first builds the row. Health colouring uses _health
	/// for the local player and the synced mpHealth for everyone else.
	/// </summary>
	void AddTabListItem () {
		if (TabList.Instance) {
			tabItem = TabList.Instance.addItem (username, multiplayerNumberOfKills, multiplayerNumberOfDeaths, this);
			TabList.Instance.resortData ();

			if (isMine)
				tabItem.isLocalPlayer = true;

			tabItem.UpdateRank (mpRank);

			if (IsPlayerOnTeam (this, GameManager.playerScript) || isMine) {
				tabItem.UpdateIsOnTeam (true);
			} else {
				tabItem.UpdateIsOnTeam (false);
			}

			if (MULTIPLAYER) {
				float hp = _health;
				if (!localPlayer ())
					hp = mpHealth;

				UpdateTabItemColorForHealth (hp);
			}
		}
	}

	public void mpShowMuzzleFlash () {
		if (isMine)
			return;

		mpGunScript.ShowMuzzleFlash ();
	}

	#endregion

	#region Multiplayer Spawning Methods

	/// <summary>
	/// Only flags the request, and only while shouldBeAlive is set; the actual respawn is left to
	/// whatever reads respawnPressed.
	/// </summary>
	public void NormalRespawn () {
		if (shouldBeAlive)
			respawnPressed = true;
	} 

	/// <summary>
	/// Forces a clean respawn state: health is zeroed and respawnPressed is raised. The vehicle or
	/// airstrike camera and the killer stats panel are closed first, so that control returns to the
	/// player camera.
	/// </summary>
	public void Respawn () {
		spawnCheckRPCSent = false;
		GameManager.adsButtonActive = false;
		shouldBeAlive = true;
		timeDead = 100;
		respawnPressed = true;
		_health = 0;
		mpHealth = 0;

		//Disable airstrike cam and killer stats
		if (GlobalVehicleCamera.Instance.inUse) {
			GlobalVehicleCamera.Instance.disableCam ();
			KillerStatsScript.singleton.Hide ();
		}

		disableCamera ();
		mCamera.enabled = true;
	}

	/// <summary>
	/// Unregisters this player from every shared registry. If the global camera was following this
	/// player, the local player is respawned so the view is not left on a destroyed object.
	/// </summary>
	void OnDestroy () {

		if (gameObject == null) {
			return;
		}

		if (PhotonNetwork.SendMonoMessageTargets != null && PhotonNetwork.SendMonoMessageTargets.Contains (gameObject)) {
			PhotonNetwork.SendMonoMessageTargets.Remove (gameObject);
		}

		//Disable the global camera if it was attached to this player.
		if (GlobalVehicleCamera.Instance && GlobalVehicleCamera.Instance.inUse && GlobalVehicleCamera.Instance.target == transform && GameManager.playerScript) {
			GameManager.playerScript.Respawn ();
		}

		//Remove player from TabList
		if (tabItem && TabList.Instance) {
			TabList.Instance.removeItem (tabItem);
		}

		//Finally, remove player from the GameManager list.
		if (!isSingleplayerPlayer && mPhotonPlayer != null && GameManager.players != null && GameManager.players.ContainsKey (mPhotonPlayer.ID))
			GameManager.players.Remove (mPhotonPlayer.ID);


		// UpdateFast must be removed from MethodManager here, or it would go on being called after
		// this object is gone.
		if (MethodManager.singleton && MethodManager.singleton.methods != null && MethodManager.singleton.methods.Contains (UpdateFast)) {
			MethodManager.singleton.RemoveMethod (UpdateFast);
		}

	}

	#endregion

	#region Shooting

	/// <summary>
	/// Scheduled by reloadWeapon to run after the rounds have been added. It does nothing if the
	/// player died mid-reload.
	/// </summary>
	void finishReloadingGun () {
		if (_health <= 0)
			return;

		currentGunStats [mCurrentWeaponIndex].gunAnimator.speed = 1f;

		if (currentGunStats [mCurrentWeaponIndex].gunCustomizeScript && currentGunStats [mCurrentWeaponIndex].gunCustomizeScript.handRig)
			currentGunStats [mCurrentWeaponIndex].gunCustomizeScript.handRig.speed = 1f;

		GameManager.adsButtonActive = false;

		RaycastHit hit;
		// Drops a spent magazine prop only when the gun uses normal shells and ground within 6
		// units below is on the Default, Terrain or Destructible layer. It is placed 0.2 above the
		// hit point with a random rotation.
		if (currentGunStats [mCurrentWeaponIndex].shellType == ShellType.Normal && Physics.Raycast (transform.position, Vector3.down, out hit, 6, aimMask)) {
			if (hit.collider.gameObject.layer == LayerMask.NameToLayer ("Default") || hit.collider.gameObject.layer == LayerMask.NameToLayer ("Terrain") || hit.collider.gameObject.layer == LayerMask.NameToLayer ("Destructible")) {
				GameObjectPoolManager.current.CreateLimitedObject (GameObjectPoolManager.PoolObjectType.Magazine, PrefabManager.Instance.magazine, hit.point + new Vector3 (0, 0.2f, 0), Quaternion.Euler (UnityEngine.Random.Range (0f, 360f), UnityEngine.Random.Range (0f, 360f), UnityEngine.Random.Range (0f, 360f)));
			}
		}

		gunReloading = false;

		//Update gun sounds
		if (currentGunStats [mCurrentWeaponIndex].barrelType == AttachmentManager.BarrelType.Suppressor) {
			gunSounds1.clip = currentGunStats [mCurrentWeaponIndex].gunCustomizeScript.suppressedShootSound;
			gunSounds2.clip = currentGunStats [mCurrentWeaponIndex].gunCustomizeScript.suppressedShootSound;
		} else {
			gunSounds1.clip = currentGunStats [mCurrentWeaponIndex].shootSound;
			gunSounds2.clip = currentGunStats [mCurrentWeaponIndex].shootSound;
		}

		isChamberClear = true;
	}

	/// <summary>
	/// Scales the current size, so every call grows the text again. For example, 20 becomes 36.
	/// </summary>
	public void enlargeAmmoText () {
		currentAmmoTextFontSize = GameManager.Instance.ammoText.fontSize * 1.8f;
		GameManager.Instance.ammoText.fontSize = (int) currentAmmoTextFontSize;
	}

	public void refreshAmmoText () {
		GameManager.Instance.ammoText.text = string.Empty + currentGunStats [mCurrentWeaponIndex].ammoInMagazine + "/" + currentGunStats [mCurrentWeaponIndex].totalAmmo;
	}

	void reloadRoundsInMagazine () {
		reloadRoundsInMagazineWithIndex ();
	}

	/// <summary>
	/// Passing -1 means the equipped weapon. Nothing happens when there is no reserve ammo or the
	/// magazine is already full.
	/// </summary>
	void reloadRoundsInMagazineWithIndex (int index = -1) {
		if (index == -1)
			index = mCurrentWeaponIndex;

		if (currentGunStats [index].totalAmmo == 0 || currentGunStats [index].ammoInMagazine == currentGunStats [index].magSize)
			return;

		if (currentGunStats [mCurrentWeaponIndex].detachableObject != null)
			currentGunStats [mCurrentWeaponIndex].detachableObject.enabled = true;

		if (!gunReloading)
			gunReloading = false;

		// Moves as many rounds as fit without exceeding the reserve. Example: magSize 30, 12 in
		// the magazine and 50 in reserve gives Clamp(50, 0, 18) = 18, leaving 30/32. With 10 in
		// reserve it adds 10.
		int amountToAdd = (int) Mathf.Min ((Mathf.Clamp (currentGunStats [index].totalAmmo, 0, currentGunStats [index].magSize - currentGunStats [index].ammoInMagazine)), currentGunStats [index].totalAmmo);

		if (currentGunStats [index].ammoInMagazine == 0 && currentGunStats [index].totalAmmo <= currentGunStats [index].magSize) {
			amountToAdd = currentGunStats [index].totalAmmo;
		}

		currentGunStats [index].ammoInMagazine += amountToAdd;
		currentGunStats [index].totalAmmo -= amountToAdd;

		GameManager.Instance.ammoText.text = string.Empty + currentGunStats [mCurrentWeaponIndex].ammoInMagazine + "/" + currentGunStats [mCurrentWeaponIndex].totalAmmo;
	}

	/// <summary>
	/// Falls back to AK12 when no stats are loaded or the index is past the end of the array.
	/// </summary>
	public WeaponType currentWeaponType () {

		if (currentGunStats != null && currentGunStats.Length >= mCurrentWeaponIndex + 1)
			return (currentGunStats [mCurrentWeaponIndex].weaponType);
		else
			return WeaponType.AK12;
	}

	/// <summary>
	/// The butterfly knife's "reload" plays a trick animation instead. It is refused while busy or
	/// until one shot interval (60/RPM, so 0.1 s at 600 RPM) has passed since the last shot.
	/// gunReloading is reused as the busy flag and cleared after 2.37 s.
	/// </summary>
	void WeaponDoTrick () {

		if (gunReloading || Time.time - timeShotLastBullet < 60f / (currentGunStats [mCurrentWeaponIndex].RPM))
			return;

		currentGunStats [mCurrentWeaponIndex].gunAnimator.speed = 1f;
		currentGunStats [mCurrentWeaponIndex].gunAnimator.SetTrigger ("Trick1");
		gunReloading = true;
		timeLastDidTrick = Time.time;

		Invoke ("FinishWeaponTrick", 2.37f);
	}

	void FinishWeaponTrick () {
		gunReloading = false;
	}

	/// <summary>
	/// Refuses to start while already reloading, while switching weapons, when the reserve is empty
	/// or when the magazine is full.
	/// </summary>
	public void reloadWeapon () {

		if (currentGunStats [mCurrentWeaponIndex].weaponType == WeaponType.ButterflyKnife) {
			WeaponDoTrick ();
			return;
		}

		if (gunReloading || switchingWeapon || currentGunStats [mCurrentWeaponIndex].totalAmmo <= 0 || currentGunStats [mCurrentWeaponIndex].ammoInMagazine == currentGunStats [mCurrentWeaponIndex].magSize)
			return;

		if (actuallySprinting && !HasPerk (PerkManager.Perk.SprintWhileReloading))
			StopSprinting ();

		GameManager.adsButtonActive = false;
		gunReloading = true;

		targetGunPosition = currentGunStats [mCurrentWeaponIndex].originalGunPosition;

		if (weapon == WeaponType.RPG7)
			currentGunStats [mCurrentWeaponIndex].detachableObject.enabled = true;

		// Perk and killstreak multipliers stack. FasterReload with Haste gives 1.2 × 1.3 = 1.56,
		// and the hand rig is synced to the same speed.
		float reloadSpeed = HasPerk (PerkManager.Perk.FasterReload) ? 1.2f : 1f;
		if (currentKillstreak == KillstreakManager.Killstreak.Haste)
			reloadSpeed *= 1.3f;

		currentGunStats [mCurrentWeaponIndex].gunAnimator.speed = reloadSpeed;

		if (currentGunStats [mCurrentWeaponIndex].gunCustomizeScript && currentGunStats [mCurrentWeaponIndex].gunCustomizeScript.handRig)
			currentGunStats [mCurrentWeaponIndex].gunCustomizeScript.handRig.speed = currentGunStats [mCurrentWeaponIndex].gunAnimator.speed;

		currentGunStats [mCurrentWeaponIndex].gunAnimator.SetTrigger ("Reload");

		if (currentGunStats [mCurrentWeaponIndex].gunCustomizeScript && currentGunStats [mCurrentWeaponIndex].gunCustomizeScript.handRig)
			currentGunStats [mCurrentWeaponIndex].gunCustomizeScript.handRig.SetTrigger ("Reload");

		// Guns with per-shell reloading neither play the single reload clip nor schedule the
		// timers below.
		if (!currentGunStats [mCurrentWeaponIndex].hasShellReloading) {
			if (playFirstAudioSource) {
				gunSounds1.pitch = 1f;
				gunSounds1.volume = 1f;
				gunSounds1.clip = currentGunStats [mCurrentWeaponIndex].reloadSound;
				gunSounds1.Play ();
			} else {
				gunSounds2.pitch = 1f;
				gunSounds2.volume = 1f;
				gunSounds2.clip = currentGunStats [mCurrentWeaponIndex].reloadSound;
				gunSounds2.Play ();
			}
		}

		if (MULTIPLAYER && isMine) {
			mpReload ();
		}

		// The animation duration is divided by the speed. A 2.5 s animation at 1.56 takes about
		// 1.60 s, so rounds are added at about 1.50 s and the reload finishes at about 1.60 s.
		// Adding the rounds before finishing means ammo is already in place when gunReloading
		// clears.
		float reloadTime = (currentGunStats [mCurrentWeaponIndex].reloadAnimationTime) / (currentGunStats [mCurrentWeaponIndex].gunAnimator.speed);

		if (!currentGunStats [mCurrentWeaponIndex].hasShellReloading) {
			Invoke ("reloadRoundsInMagazine", reloadTime - 0.1f);
			Invoke ("finishReloadingGun", reloadTime);
		}

	}

	/// <summary>
	/// Cancelling the two pending invokes keeps ammo from being added after an interrupted reload.
	/// The animators, gun pose and shot clips are then restored directly.
	/// </summary>
	void cancelReload () {

		if (weapon == WeaponType.RPG7)
			currentGunStats [mCurrentWeaponIndex].detachableObject.enabled = false;

		if (currentGunStats [mCurrentWeaponIndex].weaponType == WeaponType.ButterflyKnife)
			FinishWeaponTrick ();

		gunReloading = false;
		CancelInvoke ("finishReloadingGun");
		CancelInvoke ("reloadRoundsInMagazine");

		currentGunStats [mCurrentWeaponIndex].gunAnimator.Play ("Default");
		if (currentGunStats [mCurrentWeaponIndex].gunCustomizeScript && currentGunStats [mCurrentWeaponIndex].gunCustomizeScript.handRig)
			currentGunStats [mCurrentWeaponIndex].gunCustomizeScript.handRig.Play ("Default");

		currentGunStats [mCurrentWeaponIndex].gunAnimator.speed = 1f;

		if (currentGunStats [mCurrentWeaponIndex].gunCustomizeScript && currentGunStats [mCurrentWeaponIndex].gunCustomizeScript.handRig)
			currentGunStats [mCurrentWeaponIndex].gunCustomizeScript.handRig.speed = 1f;

		currentGunStats [mCurrentWeaponIndex].gunTransform.localPosition = targetGunPosition;
		currentGunStats [mCurrentWeaponIndex].gunTransform.localEulerAngles = gunTargetEulerAngles;

		//Update gun sounds
		if (currentGunStats [mCurrentWeaponIndex].barrelType == AttachmentManager.BarrelType.Suppressor) {
			gunSounds1.clip = currentGunStats [mCurrentWeaponIndex].gunCustomizeScript.suppressedShootSound;
			gunSounds2.clip = currentGunStats [mCurrentWeaponIndex].gunCustomizeScript.suppressedShootSound;
		} else {
			gunSounds1.clip = currentGunStats [mCurrentWeaponIndex].shootSound;
			gunSounds2.clip = currentGunStats [mCurrentWeaponIndex].shootSound;
		}

		gunSounds1.Stop ();
		gunSounds2.Stop ();
	}

	/// <summary>
	/// Returns 0 when no slot matches, so a missing type looks the same as slot 0.
	/// </summary>
	int getWeaponIndexOfType (WeaponType type) {
		for (int i = 0; i < currentGunStats.Length; i++) {
			if (currentGunStats [i].weaponType == type) {
				return i;
			}
		}
		return 0;
	}

	public float TimeLeftInKillstreak () {
		if (currentKillstreak == KillstreakManager.Killstreak.None)
			return 0;

		return KillstreakManager.singleton.TimeLeftInKillstreak ();
	}

	/// <summary>
	/// Returns false when the shot is rejected. The local player must pass locallyShot, so its own
	/// echoed network shots are ignored, and shots are refused while throwing, knifing or switching
	/// weapons.
	/// </summary>
	public bool FireBullet (int bulletIndex, float damage, Vector3 position, Vector3 direction, bool locallyShot) {

		if (bulletIndex == -1 || (isMine && !locallyShot) || throwingGrenade || knifing || switchingWeapon)
			return false;

		//Show on mini map if playing multiplayer
		if (MULTIPLAYER && !isMine && mpCurrentBarrelType != AttachmentManager.BarrelType.Suppressor && mpCurrentWeaponType != WeaponType.ASVAL) {

			float time = 3f;

			if (GameManager.Instance.hardcoreMode)
				time = 1.5f;
			else if (IsPlayerOnTeam (this, GameManager.playerScript) == false && HasPerk (PerkManager.Perk.InvisibleNametag)) {
				mpNameTag.HideAll ();
			} else {
				mpNameTag.ShowTriangle (15f);
			}

			if (HasPerk (PerkManager.Perk.ShowOnMiniMapForLessTime))
				time *= 0.45f;

			//Show on mini-map
			if (GameManager.playerScript && mpHealth > 0 && !IsPlayerOnTeam (GameManager.playerScript, this) && !HasPerk (PerkManager.Perk.DontShowOnMiniMap) && GameManager.playerScript.currentKillstreak != KillstreakManager.Killstreak.UAV && GameManager.playerScript.currentKillstreak != KillstreakManager.Killstreak.AdvancedUAV) {
				mapItem.Flash (time);
			}
		}

		//Show red dot zoomed texture
		if (localPlayer () && currentGunStats [mCurrentWeaponIndex].useScopeTexture && !currentGunStats [mCurrentWeaponIndex].showGunWithScopeTexture) {

			float kickAmount = 0.035f;
			float scaleBuff = 1.3f;

			if (currentGunStats [mCurrentWeaponIndex].weaponType == WeaponType.M40A5 || currentGunStats [mCurrentWeaponIndex].weaponType == WeaponType.SRR61) {
				kickAmount = 0.13f;
				scaleBuff = 1.5f;
			}

			targetScopeTexturePosition = new Vector3 (0, kickAmount, originalScopeTexturePosition.z);
			CancelInvoke ("ResetScopeTextureTransform");
			Invoke ("ResetScopeTextureTransform", 0.05f);
			scopeTextureTransform.localScale = originalScopeTextureScale * scaleBuff;
		}

		bool shouldLoop = true;

		int originalBulletIndex = bulletIndex;

		int numberOfProjectiles = 1;

		if (localPlayer ()) {
			numberOfProjectiles = currentGunStats [mCurrentWeaponIndex].projectilesPerShot;
		}

		// The first pass uses the bullet index and direction supplied by the caller. Later passes,
		// which happen only for a local multi-projectile weapon, take a fresh pooled bullet each
		// time and scatter it.
		for (int i = 0; i < numberOfProjectiles; i++) {

			if (shouldLoop) {
				shouldLoop = false;
				if (bulletIndex == -1) {
					return false;
				}
			} else {
				bulletIndex = GameManager.Instance.GetAvailableBullet ();

				float spreadAngleRad = spread * Mathf.Deg2Rad;

				// Random x and y offsets up to sin(spread) around a forward z of 1. For 2° that is
				// about ±0.035, and the result is rotated into camera space.
				Vector3 spreadVector = new Vector3 (UnityEngine.Random.Range (-Mathf.Sin (spreadAngleRad), Mathf.Sin (spreadAngleRad)), UnityEngine.Random.Range (-Mathf.Sin (spreadAngleRad), Mathf.Sin (spreadAngleRad)), 1);
				direction = cameraTransform.rotation * spreadVector;
			}

			int index = bulletIndex;

			// Skips a projectile when the pool returns -1 or the slot is already in use, rather
			// than overwriting a live bullet.
			if (bulletIndex != -1 && !GameManager.bullets [index].inUse) {

				GameManager.bulletObject localBullet = GameManager.bullets [index];
				GameManager.bullets [index].inUse = true;
				localBullet.bulletScript.owner = gameObject;

				localBullet.gObject.transform.localScale = Vector3.one;
				localBullet.gObject.SetActive (true);

				GameManager.bullets [index].lifetime = 0;
				GameManager.bullets [index].trail.Clear ();
				localBullet.trail.enabled = true;

				float bulletDamage = damage;
				float velocity = 400;
				float gravity = -9.8f;
				float accelerationRate = 0;
				float maxVelocity = velocity;
				bool isExplosive = false;
				float chanceToDismemberEnemy = 5;

				WeaponType bulletWeaponType = WeaponType.AK12;
				RaycastBulletScript.BulletOwnerType bulletOwnerType = RaycastBulletScript.BulletOwnerType.Enemy;

				if (localPlayer ()) {
					bulletDamage = currentGunStats [mCurrentWeaponIndex].maxDamage;
					velocity = currentGunStats [mCurrentWeaponIndex].muzzleVelocity;

					// A suppressor cuts muzzle velocity to 55%, both for the local gun and for the
					// synced remote barrel.
					if (currentGunStats [mCurrentWeaponIndex].barrelType == AttachmentManager.BarrelType.Suppressor) {
						velocity *= 0.55f;
					}

					gravity = currentGunStats [mCurrentWeaponIndex].gravity;
					accelerationRate = currentGunStats [mCurrentWeaponIndex].acceleration;
					maxVelocity = currentGunStats [mCurrentWeaponIndex].maxVelocity;
					isExplosive = currentGunStats [mCurrentWeaponIndex].isExplosive;
					chanceToDismemberEnemy = currentGunStats [mCurrentWeaponIndex].chanceToDismemberEnemy;
					bulletOwnerType = RaycastBulletScript.BulletOwnerType.Player;
					bulletWeaponType = currentGunStats [mCurrentWeaponIndex].weaponType;

					suppresor = (!!currentGunStats [mCurrentWeaponIndex].gunCustomizeScript && currentGunStats [mCurrentWeaponIndex].barrelType == AttachmentManager.BarrelType.Suppressor);

				} else {

					bulletWeaponType = mpCurrentWeaponType;

					velocity = GunStats.singleton.stats [(byte) mpCurrentWeaponType].muzzleVelocity;
					if (mpCurrentBarrelType == AttachmentManager.BarrelType.Suppressor) {
						velocity *= 0.55f;
					}

					suppresor = (mpCurrentBarrelType == AttachmentManager.BarrelType.Suppressor);

					if (GameManager.playerScript && IsPlayerOnTeam (this, GameManager.playerScript)) {
						bulletOwnerType = RaycastBulletScript.BulletOwnerType.Ally;
					}

				}

				// Remote RPG rockets get fixed slow, accelerating flight values in place of gun
				// stats.
				if (!locallyShot && mpCurrentWeaponType == WeaponType.RPG7) {
					accelerationRate = 40;
					velocity = 40;
					maxVelocity = 100;
					gravity = -3.5f;
				}

				if (currentKillstreak == KillstreakManager.Killstreak.SuperSoldier) {
					bulletDamage = bulletDamage * 2;
				}

				localBullet.bulletScript.Fire (position, direction, (byte) bulletOwnerType, (byte) bulletWeaponType, suppresor);

				if (currentKillstreak == KillstreakManager.Killstreak.SuperSoldier) {
					localBullet.bulletScript.SetBlueColor ();
				}
			}

		}

		return true;

	}

	/// <summary>
	/// Saves the equipped gun's reserve and magazine counts so the next scene can restore them.
	/// Past the last build index it wraps to a fixed level number.
	/// </summary>
	void goToNextLevel () {
		PlayerPrefs.SetInt ("ammo", currentGunStats [mCurrentWeaponIndex].totalAmmo);
		PlayerPrefs.SetInt ("roundsInMagazine", currentGunStats [mCurrentWeaponIndex].ammoInMagazine);

		GC.Collect ();
		Resources.UnloadUnusedAssets ();
		int nextLevel = Application.loadedLevel + 1;
		if (nextLevel >= Application.levelCount)
			nextLevel = 7;

		PlayerPrefs.SetInt ("level", nextLevel);

		Time.timeScale = 1;
		SceneManager.LoadScene ("LevelComplete");
	}

	/// <summary>
	/// The butterfly knife has no muzzle flash to hide. For the RPG only the light is turned off
	/// and its renderers are left alone.
	/// </summary>
	void disableMuzzleFlashLight () {
		if (currentGunStats [mCurrentWeaponIndex].weaponType == WeaponType.ButterflyKnife)
			return;

		currentGunStats [mCurrentWeaponIndex].muzzleFlashLight.enabled = false;

		if (weapon != WeaponType.RPG7 && currentGunStats [mCurrentWeaponIndex].muzzleFlashRenderers != null) {
			int count = currentGunStats [mCurrentWeaponIndex].muzzleFlashRenderers.Length;
			for (int i = 0; i < count; i++) {
				currentGunStats [mCurrentWeaponIndex].muzzleFlashRenderers [i].enabled = false;
			}
		}

	}

	#endregion

	#region Multiplayer Death

	/// <summary>
	/// Runs only on the owning client. It resets the view sensitivities, ragdolls the player and
	/// places the dropped gun at a fixed offset in front of the camera.
	/// </summary>
	void die () {

		if (!isMine)
			return;

		timeDead = 0f;
		sensitivityX = originalSensitivityX;
		sensitivityY = originalSensitivityY;

		if (MULTIPLAYER) {
			localTurnIntoRagdoll ();

			GunScript gun = LocalDropGun (mCurrentWeaponIndex);

			if (gun) {
				gun.transform.position = cameraTransform.TransformPoint (new Vector3 (0.28f, -0.8f, -0.2f));
				gun.transform.rotation = Quaternion.Euler (cameraTransform.localEulerAngles + new Vector3 (0, 90f, 0));
			}

			byte killerHealth = 100;
			byte killerWeapon = 0;

			PlayerScript player = null;
			// Looks up the last damager for its weapon and health. Thrown, melee and nuke kills
			// report the damage source instead of the killer's held gun.
			if (GameManager.players.TryGetValue (lastDamagerID, out player)) {
				killerWeapon = (byte) player.mpCurrentWeaponType;
				killerHealth = (byte) player.mpHealth;
			}

			if (weaponLastDamagedFrom == WeaponType.M67FRAG || weaponLastDamagedFrom == WeaponType.KNIFE || weaponLastDamagedFrom == WeaponType.THROWINGKNIFE || weaponLastDamagedFrom == WeaponType.Nuke) {
				killerWeapon = (byte) weaponLastDamagedFrom;
			}

		}
	}

	/// <summary>
	/// Runs on every client. The victim's stats, death handling and announcement are applied
	/// through its own PlayerScript. The blood burst is shown only for victims other than the local
	/// player.
	/// </summary>
	[PunRPC] void RpcDie (int victimID, int killerID, byte killerHealth, byte killerWeapon) {
		WeaponType weapon = (WeaponType) killerWeapon;
		HealthUpdated (0);

		PlayerScript player;
		if (GameManager.players.TryGetValue (victimID, out player)) {
			// The killer's health is turned into a percentage of the mode's maximum. For example,
			// 45 in hardcore (max 60) gives 75%.
			float maxHealth = 100f;
			if (GameManager.Instance.hardcoreMode)
				maxHealth = 60f;

			player.mpWeaponKilledWith = (WeaponType) killerWeapon;
			player.UpdateKillerStats (killerHealth / maxHealth * 100f, (WeaponType) killerWeapon);

			player.localDie ((WeaponType) killerWeapon);
			player.playerKilledAnnounce (killerID, (WeaponType) killerWeapon);

			if (!player.isMine) {
				GameManager.Instance.spawnBigBloodEffect (player.transform.TransformPoint (player.lastHitPoint));
			}
		}

		PlayerScript killer;
		if (GameManager.players.TryGetValue (killerID, out killer)) {
			killer.playerKilled (victimID, (WeaponType) killerWeapon);

			if (killer.isMine) {
				// Only the killer's own client shows the hit marker, and only for grenades or
				// weapons whose stats are marked explosive.
				if (weapon == WeaponType.M67FRAG || GunStats.singleton.stats.ContainsKey (killerWeapon) && GunStats.singleton.stats [killerWeapon].isExplosive) {
					GameManager.Instance.showHitMarker (Vector3.zero, Color.white, 1.6f);
				}
			}

		}

	}

	public void UpdateKillerStats (float killerHealthPercent, WeaponType killerWeaponType) {
		mpKillerHealthPercent = killerHealthPercent;
		mpKillerWeaponType = killerWeaponType;
	}

	/// <summary>
	/// Coroutine that posts the target name together with the stored moderator name and hashed
	/// password, then reports the outcome in chat. Transport errors and any reply containing
	/// "error" are only logged.
	/// </summary>
	IEnumerator UnbanPlayer (string username) {

		string hostUrl = AS_Credentials.phpScriptsLocation;

		string url = hostUrl + "/unbanplayer.php?";
		// Appends a random number to the query string so each request URL is different.
		url += "&requiredForMobile=" + UnityEngine.Random.Range (0, int.MaxValue).ToString ();

		// Post the URL to the site and create a download object to get the result.
		WWWForm form = new WWWForm ();
		form.AddField ("username", username);
		form.AddField ("modname", ObscuredPrefs.GetString ("username"));
		string hashedPassword = AS_Methods.Hash (ObscuredPrefs.GetString ("password"));
		form.AddField ("password", hashedPassword);

		WWW www = new WWW (url, form);
		yield return www;
		if (www.error != null) {
			Debug.Log ("WWW Error:\n" + www.error);
			yield break;
		}

		if (www.text.ToLower ().Contains ("error")) {
			Debug.Log ("PHP/MySQL Error:\n" + www.text);
			yield break;
		}

		if (www.text == "nopermission") {
			Chatbox.Instance.RawShowMessage ("You do not have permission.", Color.red);
			yield break;
		}

		if (www.text == "playernotfound") {
			Chatbox.Instance.RawShowMessage ("Player not found.", Color.red);
			yield break;
		} else if (www.text == "playerunbanned") {
			Chatbox.Instance.RawShowMessage ("Successfully unbanned player " + username, new Color (0.1f, 0.8f, 0.1f));
			yield break;
		}

	}

	#endregion

}

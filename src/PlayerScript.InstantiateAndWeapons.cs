/*
 * Sets up a networked player when Photon spawns it, and handles this PlayerScript's weapon
 * inventory, attachments, killstreak state and weapon switching. OnPhotonInstantiate splits the
 * object into one of two forms: a local first-person player with cameras, perks, a name and custom
 * properties, or a remote third-person body with its own gun model and minimap item, whose
 * local-only objects are destroyed. Weapon state lives in the currentGunStats array, indexed by
 * mCurrentWeaponIndex, primaryWeaponIndex and secondaryWeaponIndex, and most weapon methods look
 * up a slot by WeaponType and then edit that entry. Switching happens in two phases: switchWeapon
 * plays the unequip animation and schedules ActualSwitchWeapon with Invoke, which swaps the active
 * gun object and, for the owner in multiplayer, broadcasts the new weapon and its attachments. The
 * active killstreak is copied into the Photon player's "killstreak" custom property so other
 * clients can read it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using ExitGames.Client.Photon;
using CodeStage.AntiCheat.ObscuredTypes;

public partial class PlayerScript : Photon.MonoBehaviour
{

	/// <summary>
	/// Runs on each client when Photon creates this player's object. isMine is set first because
	/// every later branch depends on ownership, and nothing happens outside MULTIPLAYER.
	/// </summary>
	void OnPhotonInstantiate(PhotonMessageInfo info)
	{
		isMine = mPhotonView.isMine;

		if (MULTIPLAYER)
		{
			// Only the master client's own player spawns the scene-owned match manager, so one is
			// created per room rather than one per joining player.
			if (PhotonNetwork.isMasterClient && isMine)
			{
				PhotonNetwork.InstantiateSceneObject("Match Manager", Vector3.zero, Quaternion.identity, 0, null);
			}

			// Starting health is 100, or 60 in hardcore mode, and mpHealth and
			// mpKillerHealthPercent start from the same value.
			_health = 100;
			if (GameManager.Instance.hardcoreMode) {
				_health = 60;
			}
			mpHealth = _health;
			mpKillerHealthPercent = (float)_health;

			mPhotonPlayer = mPhotonView.owner;

			// When a remote player owned by the master client appears and the local player's team
			// is neither 0 nor 1, the local player asks for its team number again.
			if (!isMine && PhotonNetwork.masterClient.ID == mPhotonPlayer.ID && GameManager.playerScript && GameManager.playerScript.teamNumber != 0 && GameManager.playerScript.teamNumber != 1) {
				GameManager.playerScript.getTeamNumber();
			}

		
			if (!isSingleplayerPlayer)
			{
				if (!isSingleplayerPlayer)
				{
					PlayerScript remotePlayer = null;
					// GameManager.players is keyed by Photon player ID. An existing entry for the
					// same ID has its object destroyed and is removed first, so Add never meets a
					// duplicate key.
					if (GameManager.players.TryGetValue(mPhotonPlayer.ID, out remotePlayer))
					{
						Destroy(GameManager.players[mPhotonPlayer.ID].gameObject);
						GameManager.players.Remove(mPhotonPlayer.ID);
					}
					GameManager.players.Add(mPhotonPlayer.ID, this);
				}
				maxHealth = 100;
				if (GameManager.Instance.hardcoreMode) {
					maxHealth = 60;
				}
				_health = maxHealth;

				// Remote copies remove what only the owner needs (character controller,
				// first-person meshes, camera object, collider, grenade and knife arms) and show
				// the third-person body instead.
				if (!isMine)
				{

					controller.enabled = false;
					timeSinceStart = 0;
					Destroy(localHumanMeshParent.gameObject);
					localHumanMesh = null;
					Destroy(fullLocalHumanMeshParent.gameObject);
					Destroy(cameraTransform.gameObject);
					Destroy(playerCollider.gameObject);
					fullLocalHumanMesh = null;

					grenadeThrowModel.SetActive(false);
					knifeArmsModel.SetActive(false);
					humanMesh.parent.gameObject.SetActive(true);

					humanMeshAnimator = humanMesh.GetComponent<Animator>();

					humanMeshReferences = humanMesh.GetComponent<HumanReferences>();

					mpHumanAudioSource = humanMesh.GetComponent<AudioSource>();

					// The camera and its AudioListener, GUILayer and FlareLayer are turned off, so
					// a remote player's camera neither renders nor listens on this client.
					mCamera.enabled = false;
					highDepthCamera.enabled = false;
					mCamera.GetComponent<AudioListener>().enabled = false;
					mCamera.GetComponent<GUILayer>().enabled = false;
					mCamera.GetComponent<FlareLayer>().enabled = false;

					// Fixed local offset and rotation that place the third-person gun in the
					// right-hand transform.
					Vector3 posOffset = new Vector3(-0.01879997f, -0.009700116f, -0.007699937f);
					Quaternion rotOffset = Quaternion.Euler(61.23152f, 25f, 217.3f);

					mpNameTag = humanMesh.parent.GetChild(1).GetComponent<NameTagScript>();
					mpNameTag.HideAll();
					mpNameTag.SetColor(new Color(0.89411765f, 0.4509804f, 0.16078432f));

					// Remote players hold a separate third-person gun instance parented to the
					// hand, and mpDropGun later reads its pose through mpGunScript.
					GameObject gunObj = Instantiate(PrefabManager.Instance.thirdPersonWeapon);
					mpGunScript = gunObj.GetComponent<GunScript>();

					gunObj.transform.SetParent(humanMeshReferences.rightHand);
					gunObj.transform.localPosition = posOffset;
					gunObj.transform.localRotation = rotOffset;


					// Sets the remote model's gun to AK12 with no camo through localSwitchGun,
					// then hides every first-person gun object, since only the third-person gun is
					// shown.
					localSwitchGun(WeaponType.AK12, CamoManager.CamoType.None, WeaponType.AK12, true);

					for (int i = 0; i < gunObjects.Length; i++)
					{
						gunObjects[i].SetActive(false);
					}

					mapItem = GameManager.Instance.createMinimapItem(transform, Color.red, humanMeshParent);

					// If the local player holds the AdvancedUAV killstreak when this remote player
					// appears, its marker is drawn as a triangle straight away.
					if (GameManager.playerScript && GameManager.playerScript.currentKillstreak == KillstreakManager.Killstreak.AdvancedUAV) {
						mapItem.SetAsTriangle(true);
					}

					// The minimap item starts hidden.
					mapItem.show(false);

					humanMeshAnimator.SetBool("Aiming", true);

					// Applies the starting mpHealth to the remote representation.
					HealthUpdated(mpHealth);

				}
			}


			// The owner's branch enables the first-person view, moves the object to the Player
			// layer and loads perks before any spawn position is chosen.
			if (isMine)
			{
				mCamera.enabled = true;
				highDepthCamera.enabled = true;
				grenadeThrowModel.SetActive(true);
				knifeArmsModel.SetActive(true);
				humanMesh.parent.gameObject.SetActive(false);

				mCamera.GetComponent<AudioListener>().enabled = true;
				mCamera.GetComponent<GUILayer>().enabled = true;
				mCamera.GetComponent<FlareLayer>().enabled = true;

				gameObject.layer = LayerMask.NameToLayer("Player");

				nuke.SetAsSingleton();

				// CheckTeamNumber is scheduled 10 seconds out, with its invoke counter reset to 0.
				numberOfCheckTeamNumberInvokes = 0;
				Invoke("CheckTeamNumber", 10);

				LoadPerks();

				if (MULTIPLAYER)
				{
					mpHealth = _health;
				}

				// Parks the player far below the map until it deploys.
				transform.position = new Vector3(0, -200, 0);
				canDeploy = true;


				// Outside Elimination the player starts on the respawn screen and counts as not
				// yet spawned. In Elimination it is placed 2 units above a random cover point at
				// once, with its renderers disabled.
				if (multiplayerMode != "Elimination") {
					hasSpawnedForFirstTime = false;
					RespawnScreen.singleton.Show();
				} else {
					hasSpawnedForFirstTime = true;
					transform.position = GameManager.coverPoints [UnityEngine.Random.Range (0, GameManager.coverPoints.Length)].transform.position + new Vector3 (0, 2.0f, 0);
					DisableAllRenderers ();
				}


				// With no stored username the Login scene is loaded, and the rest of setup (name,
				// team, custom properties, stat reset) is skipped.
				if (ObscuredPrefs.GetString("username") == string.Empty) {
					SceneManager.LoadScene("Login");
					return;
				}
				string pName = ObscuredPrefs.GetString("username");

				// On a Linux player build the name is replaced by HOST.
				if (Application.platform == RuntimePlatform.LinuxPlayer) {
					pName = "HOST";
				}

				bool moderator = ObscuredPrefs.GetBool("moderator");

				overpowered = ObscuredPrefs.GetBool("overpowered");

				// A moderator always gets the [MOD] prefix, even as master client. Otherwise the
				// master client gets [HOST]; for example, username Player1 as a non-moderator
				// master client becomes "[HOST] Player1".
				if (mPhotonPlayer.isMasterClient && !moderator) {
					pName = "[HOST] " + pName;
				} else if (moderator) {
					pName = "[MOD] " + pName;
				}

				PhotonNetwork.playerName = pName;

				// The team lookup runs half a second later instead of immediately.
				if (teamsMode) {
					Invoke ("getTeamNumber", 0.5f);
				}

				// Publishes per-player state: team, rank as a byte, killstreak reset to None, the
				// overpowered flag, and one byte per perk keyed perk0, perk1 and so on in the
				// order of perks. teamNumber here is the value held now, before the delayed
				// getTeamNumber runs.
				ExitGames.Client.Photon.Hashtable hash = new ExitGames.Client.Photon.Hashtable ();

				hash.Add ("teamNumber", teamNumber);
				hash.Add ("rank", (byte)XPManager.singleton.GetRank (XPManager.singleton.GetXP ()));
				hash.Add ("killstreak", (byte)KillstreakManager.Killstreak.None);
				hash.Add ("overpowered", ObscuredPrefs.GetBool("overpowered"));

				byte index = 0;
				foreach (byte p in perks) {
					hash.Add ("perk" + index, p);
					index++;
				}

				mPhotonPlayer.SetCustomProperties (hash);

				// Kill, death and gun game counters start at zero for this spawn.
				multiplayerNumberOfKills = 0;
				multiplayerNumberOfDeaths = 0;

				gunGameScore = 0;
			}
			else // ISNT MINE
			{
				// Remote players never use the first-person grenade arms, knife arms or gun
				// objects, so they are destroyed rather than just hidden.
				Destroy(grenadeThrowModel);
				Destroy(knifeArmsModel);

				for (int i = 0; i < gunObjects.Length; i++)
				{
					Destroy(gunObjects[i]);
				}
			}
		}
	}

	/// <summary>
	/// Records the active killstreak locally. In multiplayer it also writes the killstreak as a
	/// byte into the owner's existing custom properties, where OnPhotonPlayerDisconnected on other
	/// clients reads it.
	/// </summary>
	public void UseKillstreak (KillstreakManager.Killstreak k)
	{
		currentKillstreak = k;

		if(MULTIPLAYER)
		{
			var hash = mPhotonPlayer.customProperties;
			hash["killstreak"] = (byte)k;

			mPhotonPlayer.SetCustomProperties (hash);
		}
	}

	/// <summary>
	/// Ends the active killstreak by undoing its effect, then clears it both locally and in the
	/// custom properties. Killstreaks without a case in the switch only get the reset.
	/// </summary>
	public void DisableKillstreak ()
	{
		switch (currentKillstreak) {
		case KillstreakManager.Killstreak.AdvancedUAV:

			// Turns enemy minimap markers back from triangles, skipping the local player's own
			// view and teammates.
			foreach (KeyValuePair<int, PlayerScript> p in GameManager.players)
			{
				if (p.Value && !p.Value.mPhotonView.isMine && p.Value.mapItem && !GameManager.playerScript.IsPlayerOnTeam(p.Value, GameManager.playerScript))
				{
					p.Value.mapItem.SetAsTriangle(false);
				}
			}

			break;
		case KillstreakManager.Killstreak.Haste:
			CustomizeHUDScript.Instance.FixImageColors ();
			// Haste ends by restoring HUD colors and a field of view of 60.
			SetOriginalFOV (60);
			break;
		case KillstreakManager.Killstreak.Nuke:
			// Nuke first sprays blood on every registered player in one pass, then deals 1000
			// damage to each in a second pass, with the local player's transform as the source.
			foreach (KeyValuePair<int, PlayerScript> pl in GameManager.players) {
				if (pl.Value) {
					pl.Value.SprayBloodEverywhere ();
				}
			}

			foreach (KeyValuePair<int, PlayerScript> pl in GameManager.players) {
				if (pl.Value) {
					pl.Value.hurt (1000, GameManager.playerScript.transform, Vector3.zero, false, WeaponType.Nuke);
				}
			}

			// The local player also takes 1000 nuke damage, and its last damager ID is set to 999.
			damagePlayer (1000, transform, Vector3.zero, false, WeaponType.Nuke);

			setLastDamagerID (999);

			AudioManager.Instance.StopKillstreakSound ();
			AudioManager.Instance.PlayNukeExplosion ();

			break;
		}

		currentKillstreak = KillstreakManager.Killstreak.None;

		if (MULTIPLAYER) {
			var hash = mPhotonPlayer.customProperties;

			hash ["killstreak"] = (byte)KillstreakManager.Killstreak.None;

			mPhotonPlayer.SetCustomProperties (hash);
		}
	}

	/// <summary>
	/// When a departing player's custom properties show a killstreak other than None, the local
	/// player is told that killstreak finished, with false passed.
	/// </summary>
	void OnPhotonPlayerDisconnected (PhotonPlayer player) {
		if (GameManager.playerScript && player != null && player.customProperties != null && player.customProperties.ContainsKey ("killstreak") && (byte)player.customProperties ["killstreak"] != (byte)KillstreakManager.Killstreak.None) {
			GameManager.playerScript.KillstreakFinished ((KillstreakManager.Killstreak)(byte)player.customProperties ["killstreak"], false);
		}
	}

	/// <summary>
	/// Requests within 0.2 seconds of the last cycle, or while a switch is pending, return the
	/// current weapon type and change nothing.
	/// </summary>
	public WeaponType cycleWeapon ()
	{
		if (timeSinceLastWeaponSwitch < 0.2f || switchingWeapon) {
			return currentGunStats [mCurrentWeaponIndex].weaponType;
		}
		timeSinceLastWeaponSwitch = 0f;

		return switchWeapon (findNextAvailableWeapon (mCurrentWeaponIndex));
	}

	/// <summary>
	/// Searches forward from the current index, then wraps to the start, for the first other
	/// available slot, and returns the current index if none is found. Example: with 4 slots,
	/// current 2 and only slot 0 available, the first loop finds nothing and the second returns 0.
	/// </summary>
	int findNextAvailableWeapon (int currentWeaponIndex) {
		for (int i = currentWeaponIndex; i < currentGunStats.Length; i++) {
			if (i != currentWeaponIndex && currentGunStats [i].available) {
				return i;
			}
		}

		for (int i = 0; i < currentGunStats.Length; i++) {
			if (i != currentWeaponIndex && currentGunStats [i].available) {
				return i;
			}
		}

		return currentWeaponIndex;
	}

	/// <summary>
	/// findWeaponWithType returns 0 when no slot matches, so for an unknown type the ammo goes to
	/// slot 0 and the call returns true.
	/// </summary>
	public bool addAmmo (int amount, WeaponType type)
	{
		int index = -1;
		index = findWeaponWithType (type);

		currentGunStats [index].totalAmmo += amount;

		if (index == mCurrentWeaponIndex) {
			refreshAmmoText ();
		}

		if (index == -1) {
			return false;
		}

		return true;
	}

	/// <summary>
	/// Moves amount rounds from reserve into the magazine only when the magazine isn't full and the
	/// reserve holds at least amount. Single-round calls end a shell reload once the magazine is
	/// full or the reserve is empty; for example, mag 5/6 with 3 in reserve gives 6/6 and 2, which
	/// finishes the reload.
	/// </summary>
	public bool addAmmoToClip (int amount, WeaponType type)
	{
		int index = -1;
		index = findWeaponWithType (type);

		if (currentGunStats [index].ammoInMagazine < currentGunStats [index].magSize && currentGunStats [index].totalAmmo - amount >= 0) {
			currentGunStats [index].ammoInMagazine += amount;
			currentGunStats [index].totalAmmo -= amount;
		}

		if (amount == 1) {
			if (currentGunStats [index].ammoInMagazine >= currentGunStats [index].magSize || currentGunStats [index].totalAmmo <= 0) {
				if (currentGunStats [mCurrentWeaponIndex].hasShellReloading) {
					finishReloadingGun ();
				}
			}
		}

		if (index == mCurrentWeaponIndex) {
			refreshAmmoText ();
		}

		if (index == -1) {
			return false;
		}

		return true;
	}

	/// <summary>
	/// Returns the first slot with a matching type, or 0 when nothing matches or the array is null.
	/// </summary>
	int findWeaponWithType (WeaponType t)
	{
		if (currentGunStats == null) {
			return 0;
		}
		for (int i = 0; i < currentGunStats.Length; i++) {
			if (currentGunStats [i].weaponType == t) {
				return i;
			}
		}
		return 0;
	}

	public AttachmentManager.SightType GetRandomSightForGun (WeaponType t)
	{
		return AttachmentManager.Instance.GetRandomSight (currentGunStats [getWeaponIndexOfType (t)].gunCustomizeScript.possibleSights);
	}

	/// <summary>
	/// Gives the gun at index a random sight, accessory and barrel from its allowed lists, and
	/// copies the sight's aiming data (ADS position, FOV, scope texture settings) into the slot.
	/// Does nothing if the gun object has no GunCustomizeScript.
	/// </summary>
	void SetRandomGunAttachments (int index)
	{
		GunCustomizeScript gunCustomize = currentGunStats [index].gunObject.GetComponent<GunCustomizeScript> ();

		if (gunCustomize) {
			currentGunStats [index].sightType = AttachmentManager.Instance.GetRandomSight (gunCustomize.possibleSights);
			gunCustomize.SetSights (currentGunStats [index].sightType);
			currentGunStats [index].adsLocalGunPosition = gunCustomize.GetADSPosition (currentGunStats [index].sightType);

			AttachmentManager.SightStats sightStats = AttachmentManager.Instance.GetSightStats (currentGunStats [index].sightType);
			currentGunStats [index].adsFOV = sightStats.aimingFOV;
			currentGunStats [index].useScopeTexture = sightStats.useScopeTexture;
			currentGunStats [index].showGunWithScopeTexture = sightStats.showWeaponWhenAiming;

			currentGunStats [index].scopeTextureScale = sightStats.scopeTextureScale;
			currentGunStats [index].scopeMaterial = sightStats.scopeMaterial;

			currentGunStats [index].accessoryType = AttachmentManager.Instance.GetRandomAccessory (gunCustomize.possibleAccessories);
			gunCustomize.SetAccessory (currentGunStats [index].accessoryType, false);

			currentGunStats [index].barrelType = AttachmentManager.Instance.GetRandomBarrel (gunCustomize.possibleBarrels);
			gunCustomize.SetBarrel (currentGunStats [index].barrelType, false);
		}
	}

	/// <summary>
	/// Only the local player changes accessories. The multiplayer update sends the held weapon's
	/// accessory, which is the new one only when weapon is in hand.
	/// </summary>
	public void SetGunAccessory (WeaponType weapon, AttachmentManager.AccessoryType t)
	{
		if (!localPlayer ()) {
			return;
		}

		currentGunStats [getWeaponIndexOfType (weapon)].accessoryType = t;
		currentGunStats [getWeaponIndexOfType (weapon)].gunCustomizeScript.SetAccessory (t, false);

		if (MULTIPLAYER) {
			mpUpdateAccessory (currentGunStats [mCurrentWeaponIndex].accessoryType);
		}
	}

	/// <summary>
	/// There is no local-player check here. Camo is added to the gun, its colors applied and the
	/// type stored, and the RPC is sent only when the changed weapon is the one in hand.
	/// </summary>
	public void SetGunCamo (WeaponType weapon, CamoManager.CamoType t)
	{
		currentGunStats [getWeaponIndexOfType (weapon)].gunCustomizeScript.AddCamo (t);

		currentGunStats [getWeaponIndexOfType (weapon)].gunCustomizeScript.SetGunCamo (CamoManager.Instance.GetCamoColors(t));

		currentGunStats [getWeaponIndexOfType (weapon)].camoType = t;

		if (MULTIPLAYER && mCurrentWeaponIndex == getWeaponIndexOfType (weapon)) {
			mPhotonView.RPC ("WeaponCamoChanged", PhotonTargets.All, new object[]{ (byte)currentGunStats [mCurrentWeaponIndex].camoType });
		}
	}

	public void SetGunBarrel (WeaponType weapon, AttachmentManager.BarrelType t)
	{
		if (!localPlayer ()) {
			return;
		}
		currentGunStats [getWeaponIndexOfType (weapon)].barrelType = t;
		currentGunStats [getWeaponIndexOfType (weapon)].gunCustomizeScript.SetBarrel (t, false);

		if (MULTIPLAYER) {
			mpUpdateBarrel (currentGunStats [mCurrentWeaponIndex].barrelType);
		}
	}

	/// <summary>
	/// Same steps as the sight part of SetRandomGunAttachments, but with a chosen sight instead of
	/// a random one.
	/// </summary>
	public void SetGunSight (WeaponType weapon, AttachmentManager.SightType t)
	{
		if (!localPlayer ()) {
			return;
		}
		int i = getWeaponIndexOfType (weapon);

		currentGunStats [i].sightType = t;
		currentGunStats [i].gunCustomizeScript.SetSights (t);
		currentGunStats [i].adsLocalGunPosition = currentGunStats [i].gunCustomizeScript.GetADSPosition (currentGunStats [i].sightType);
		AttachmentManager.SightStats sightStats = AttachmentManager.Instance.GetSightStats (currentGunStats [i].sightType);
		currentGunStats [i].adsFOV = sightStats.aimingFOV;
		currentGunStats [i].useScopeTexture = sightStats.useScopeTexture;
		currentGunStats [i].showGunWithScopeTexture = sightStats.showWeaponWhenAiming;

		currentGunStats [i].scopeTextureScale = sightStats.scopeTextureScale;
		currentGunStats [i].scopeMaterial = sightStats.scopeMaterial;

		if (MULTIPLAYER) {
			mpUpdateSight (currentGunStats [mCurrentWeaponIndex].sightType);
		}

	}

	/// <summary>
	/// On first pickup of a type, the primary or secondary slot matching its category is made
	/// unavailable and dropped as a world gun. The new weapon then gets random attachments and no
	/// camo and is switched to with animation. Returns its GunCustomizeScript only on that first
	/// pickup when one exists; otherwise returns null.
	/// </summary>
	public GunCustomizeScript setWeaponAvailable (WeaponType t)
	{
		int index = findWeaponWithType (t);

		bool wasAlreadyAvailable = currentGunStats [index].available;

		currentGunStats [index].available = true;

		if (!wasAlreadyAvailable) {
			if (GunStats.singleton.IsWeaponAPrimaryWeapon (currentGunStats [index].weaponName)) {
				currentGunStats [primaryWeaponIndex].available = false;
				LocalDropGun (primaryWeaponIndex);
			} else {
				currentGunStats [secondaryWeaponIndex].available = false;
				LocalDropGun (secondaryWeaponIndex);
			}
			SetRandomGunAttachments (index);
			switchWeapon (index, false);

			if (currentGunStats [index].gunCustomizeScript) {
				currentGunStats [index].gunCustomizeScript.RemoveCamo ();
				currentGunStats [index].camoType = CamoManager.CamoType.None;

				return currentGunStats [index].gunCustomizeScript;
			}

		}

		return null;
	}

	/// <summary>
	/// Drops a remote player's third-person gun: a pooled copy is placed at the held gun's pose,
	/// given the last synced type, camo and attachments, marked dead and given physics. Returns
	/// early when there is no gun script.
	/// </summary>
	void mpDropGun ()
	{
		if (!mpGunScript) {
			return;
		}

		Vector3 position = mpGunScript.transform.position;

		// Dissable gun's lens flare
		LensFlare[] flares = mpGunScript.GetComponentsInChildren<LensFlare> ();
		if (flares.Length >= 1) {
			for (int i = 0; i < flares.Length; i++) {
				flares [i].enabled = false;
			}
		}

		// CreateLimitedObject draws the copy from the pool for third-person weapons.
		GameObject droppedGun = GameObjectPoolManager.current.CreateLimitedObject(GameObjectPoolManager.PoolObjectType.ThirdPersonWeapon, PrefabManager.Instance.thirdPersonWeapon, position , mpGunScript.transform.rotation);

		// Set dropped gun's collider to enable
		droppedGun.GetComponent<BoxCollider> ().enabled = true;

		GunScript thirdPersonWeaponScript = droppedGun.GetComponent<GunScript> ();
		thirdPersonWeaponScript.SetType (mpCurrentWeaponType);
		thirdPersonWeaponScript.dead = true;
		thirdPersonWeaponScript.SetCamo (mpCurrentCamoType);
		thirdPersonWeaponScript.SetAccessory (mpCurrentAccessoryType);
		thirdPersonWeaponScript.SetBarrel (mpCurrentBarrelType);
		thirdPersonWeaponScript.SetSight (mpCurrentSightType);

		// Parented to the player's parent, so the dropped gun neither follows nor is destroyed
		// with this player.
		droppedGun.transform.SetParent (transform.parent);

		thirdPersonWeaponScript.EnablePhysics ();

		if (droppedGun.GetComponentsInChildren<LensFlare> ().Length >= 1) {
			droppedGun.GetComponentsInChildren<LensFlare> () [0].enabled = false;
		}

		// Position is set again after reparenting and enabling physics.
		droppedGun.transform.position = position;

		// Child 2 of the weapon prefab is hidden on the dropped copy.
		droppedGun.transform.GetChild (2).gameObject.SetActive (false);
	}

	/// <summary>
	/// Local counterpart used on pickup. It spawns the gun from slot index half a unit below the
	/// player with zero velocity and returns its GunScript.
	/// </summary>
	GunScript LocalDropGun (int index)
	{
		GameObject droppedGun = GameObjectPoolManager.current.CreateLimitedObject(GameObjectPoolManager.PoolObjectType.ThirdPersonWeapon, PrefabManager.Instance.thirdPersonWeapon, transform.position - new Vector3 (0.0f, 0.5f, 0.0f), Quaternion.identity);

		// Set dropped gun's collider to enable
		droppedGun.GetComponent<BoxCollider> ().enabled = true;

		GunScript thirdPersonWeaponScript = droppedGun.GetComponent<GunScript> ();
		thirdPersonWeaponScript.SetType (currentGunStats [index].weaponType);
		thirdPersonWeaponScript.dead = true;
		thirdPersonWeaponScript.SetCamo (currentGunStats [index].camoType);
		thirdPersonWeaponScript.SetAccessory (currentGunStats [index].accessoryType);
		thirdPersonWeaponScript.SetBarrel (currentGunStats [index].barrelType);
		thirdPersonWeaponScript.SetSight (currentGunStats [index].sightType);

		droppedGun.transform.SetParent (transform.parent);

		thirdPersonWeaponScript.EnablePhysics ();

		if (droppedGun.GetComponentsInChildren<LensFlare> ().Length >= 1) {
			droppedGun.GetComponentsInChildren<LensFlare> () [0].enabled = false;
		}

		droppedGun.transform.GetChild (2).gameObject.SetActive (false);

		droppedGun.GetComponent<Rigidbody> ().velocity = Vector3.zero;

		return thirdPersonWeaponScript;
	}

	/// <summary>
	/// Unknown types read slot 0 through findWeaponWithType.
	/// </summary>
	public bool isWeaponAvailable (WeaponType t)
	{
		return currentGunStats [findWeaponWithType (t)].available;
	}

	public Transform GetGunTransform ()
	{
		return currentGunStats [mCurrentWeaponIndex].gunTransform;
	}


	/// <summary>
	/// Second phase of a switch, called by Invoke from switchWeapon. It hides the old gun, makes
	/// weaponIndexToSwitchTo current, records it as primary or secondary, resets aim targets, scope
	/// and animators, and plays the equip animation.
	/// </summary>
	void ActualSwitchWeapon ()
	{
		timeSinceLastActualWeaponSwitch = 0f;
		switchingWeapon = false;

		disableGunRenderers (true);

		currentGunStats [mCurrentWeaponIndex].gunObject.SetActive (false);
		mCurrentWeaponIndex = weaponIndexToSwitchTo;
		if (GunStats.singleton.IsWeaponAPrimaryWeapon (currentGunStats [mCurrentWeaponIndex].weaponName)) {
			primaryWeaponIndex = mCurrentWeaponIndex;
		} else {
			secondaryWeaponIndex = mCurrentWeaponIndex;
		}

		currentGunStats [mCurrentWeaponIndex].gunObject.SetActive (true);
		weapon = currentGunStats [mCurrentWeaponIndex].weaponType;
		targetGunPosition = currentGunStats [mCurrentWeaponIndex].originalGunPosition;
		gunTargetEulerAngles = currentGunStats [mCurrentWeaponIndex].originalGunEulerAngles;
		refreshAmmoText ();

		SetScopeBlacknessTextureEnabled(false);

		bool wasClearingChamber = clearingChamber;
		stopClearingChamber (); // if player switches weapon while clearing chamber cancel chamber clear

		if (wasClearingChamber) { // if cancel was because of canceling chamber clear on weapon switch, set isChamberClear to false
			isChamberClear = false;
		}

		SwitchWeapon.Instance.refreshSprite ();

		if (currentGunStats [mCurrentWeaponIndex].useScopeTexture) {
			// The scope texture is scaled uniformly on all three axes from the slot's single
			// value, and that scale is kept as the original.
			originalScopeTextureScale = new Vector3 (currentGunStats [mCurrentWeaponIndex].scopeTextureScale, currentGunStats [mCurrentWeaponIndex].scopeTextureScale, currentGunStats [mCurrentWeaponIndex].scopeTextureScale);
			scopeTextureTransform.localScale = originalScopeTextureScale;
			scopeTexture.material = currentGunStats [mCurrentWeaponIndex].scopeMaterial;
		}
			
		// An RPG7 with an empty magazine hides its detachable object.
		if (weapon == WeaponType.RPG7 && currentGunStats [mCurrentWeaponIndex].ammoInMagazine <= 0) {
			currentGunStats [mCurrentWeaponIndex].detachableObject.enabled = false;
		}


		currentGunStats [mCurrentWeaponIndex].gunAnimator.speed = 1f;

		if (currentGunStats [mCurrentWeaponIndex].gunCustomizeScript && currentGunStats [mCurrentWeaponIndex].gunCustomizeScript.handRig) {
			currentGunStats [mCurrentWeaponIndex].gunCustomizeScript.handRig.speed = 1f;
		}

		currentGunStats [mCurrentWeaponIndex].gunAnimator.Play ("Default");

		if (currentGunStats [mCurrentWeaponIndex].gunCustomizeScript && currentGunStats [mCurrentWeaponIndex].gunCustomizeScript.handRig) {
			currentGunStats [mCurrentWeaponIndex].gunCustomizeScript.handRig.Play ("Default");
		}

		ResetScopeTextureTransform ();
		GameManager.adsButtonActive = false;
		// Both sniper types hide the crosshair when equipped.
		if (currentGunStats [mCurrentWeaponIndex].weaponType == WeaponType.M40A5 || currentGunStats [mCurrentWeaponIndex].weaponType == WeaponType.SRR61) {
			CrosshairScript.Instance.show (false);
		}

		// The butterfly knife also plays its reloadSound clip with slight pitch variation on
		// equip, and only the other branch triggers the hand rig.
		if (currentGunStats [mCurrentWeaponIndex].weaponType == WeaponType.ButterflyKnife) {
			gunSounds1.pitch = Random.Range (0.98f, 1.02f);
			gunSounds1.volume = 1f;
			gunSounds1.clip = currentGunStats [mCurrentWeaponIndex].reloadSound;
			gunSounds1.Play ();

			currentGunStats [mCurrentWeaponIndex].gunAnimator.speed = 1f;
			currentGunStats [mCurrentWeaponIndex].gunAnimator.SetTrigger ("Equip");
		} else {
			currentGunStats [mCurrentWeaponIndex].gunAnimator.speed = 1f;
			currentGunStats [mCurrentWeaponIndex].gunAnimator.SetTrigger ("Equip");

			if (currentGunStats [mCurrentWeaponIndex].gunCustomizeScript && currentGunStats [mCurrentWeaponIndex].gunCustomizeScript.handRig) {
				currentGunStats [mCurrentWeaponIndex].gunCustomizeScript.handRig.SetTrigger ("Equip");
			}
		}


		// Only the owner broadcasts the new weapon type and camo to all clients and sends the
		// attachment updates.
		if (MULTIPLAYER && isMine) {
			mPhotonView.RPC ("WeaponTypeChanged", PhotonTargets.All, new object[]{ (byte)currentGunStats [mCurrentWeaponIndex].weaponType });
			mPhotonView.RPC ("WeaponCamoChanged", PhotonTargets.All, new object[]{ (byte)currentGunStats [mCurrentWeaponIndex].camoType });
			mpUpdateAccessory (currentGunStats [mCurrentWeaponIndex].accessoryType);
			mpUpdateBarrel (currentGunStats [mCurrentWeaponIndex].barrelType);
			mpUpdateSight (currentGunStats [mCurrentWeaponIndex].sightType);
		}

		disableMuzzleFlashLight ();

	}


	/// <summary>
	/// First phase of a switch. It does nothing when dead or not local, cancels reload, grenade and
	/// knife actions, plays unequip and schedules ActualSwitchWeapon. It returns the weapon still
	/// in hand, because the change lands later.
	/// </summary>
	WeaponType switchWeapon (int weaponIndex, bool instant = false)
	{
		if (_health <= 0 || !localPlayer ()) {
			return currentGunStats [mCurrentWeaponIndex].weaponType;
		}

		if (gunReloading) {
			cancelReload ();
		}

		if (throwingGrenade) {
			disableGrenadeArms ();
			CancelInvoke ("createGrenade");
		}

		if (knifing) {
			disableKnifeArms ();
		}

		semiAutoShotQueued = false;

		isGunVisible = false;

		weaponIndexToSwitchTo = weaponIndex;

		float switchAnimSpeed = 1f;

		// A pending switch is cancelled so only the latest target applies; weaponIndexToSwitchTo
		// has already been overwritten.
		CancelInvoke ("ActualSwitchWeapon");

		float waitTime = .25f;

		// The FastSwitching perk or the Haste killstreak speeds the animation by 1.3.
		if (HasPerk (PerkManager.Perk.FastSwitching) || currentKillstreak == KillstreakManager.Killstreak.Haste) {
			switchAnimSpeed = 1.3f;
		}

		// The delay depends on the weapon being put away: 1.2 seconds for the butterfly knife,
		// otherwise 0.4 seconds.
		if (weapon == WeaponType.ButterflyKnife) {
			waitTime = 1.2f;
		} else {
			waitTime = 0.4f;
		}

		switchingWeapon = true;

		if (currentGunStats [mCurrentWeaponIndex].detachableObject) {
			currentGunStats [mCurrentWeaponIndex].detachableObject.enabled = false;
		}

		if (!instant) {
			currentGunStats [mCurrentWeaponIndex].gunAnimator.speed = switchAnimSpeed;
			currentGunStats [mCurrentWeaponIndex].gunAnimator.SetTrigger ("Unequip");

			if (currentGunStats [mCurrentWeaponIndex].gunCustomizeScript && currentGunStats [mCurrentWeaponIndex].gunCustomizeScript.handRig) {
				currentGunStats [mCurrentWeaponIndex].gunCustomizeScript.handRig.speed = switchAnimSpeed;
				currentGunStats [mCurrentWeaponIndex].gunCustomizeScript.handRig.SetTrigger ("Unequip");
			}

			if (currentGunStats [mCurrentWeaponIndex].weaponType == WeaponType.ButterflyKnife) {
				gunSounds1.pitch = Random.Range (0.98f, 1.02f);
				gunSounds1.volume = 1f;
				gunSounds1.clip = currentGunStats [mCurrentWeaponIndex].reloadSound;
				gunSounds1.Play ();
			}

		}

		if (instant) {
			waitTime = 0f;
		}

		// Example: leaving a rifle with Haste waits 0.4 / 1.3, about 0.31 seconds, and instant
		// switches wait 0.
		waitTime /= switchAnimSpeed;

		Invoke ("ActualSwitchWeapon", waitTime);

		return weapon;
	}
}

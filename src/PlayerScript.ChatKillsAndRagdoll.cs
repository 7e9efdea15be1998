/*
 * Handles a networked player's chat commands, kill rewards and kill feed, and what remote avatars
 * do on death, respawn, reload, weapon switch and being hurt. Chat text goes out over RPCs, and
 * commands starting with "/" are handled locally. playerKilled and playerKilledAnnounce share
 * per-player timers: the remote branch sets them on one instance, and the local branch later reads
 * them on the killed player to award Avenger and Payback bonuses. On death, localDie plays a
 * random animation, then Ragdoll and mpTurnIntoRagdoll swap the mesh for a pooled ragdoll.
 * resetHumanMeshAnimation undoes this on respawn, and localSwitchGun and SetCurrentGunObject
 * sequence the unequip, equip and attachment steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AnimationBehavior;
using CodeStage.AntiCheat.ObscuredTypes;
using ExitGames.Client.Photon;
using UnityEngine;
using UnityStandardAssets.Characters.FirstPerson;

// Main body of player script
// Contains MULTIPLAYER functions too

public partial class PlayerScript : Photon.MonoBehaviour {
	/// <summary>
	/// Only the owning instance acts. Messages starting with "/" are handled as commands and never
	/// broadcast, including unrecognised ones. Plain text is sent to everyone with the colour
	/// packed as 0–255 shorts.
	/// </summary>
	public void SendChatMessage(string message, Color color) {
		if (isMine) {
			// Kick and the moderator-only "/ms" need master client status or the "moderator" pref.
			// A moderator who is not host can use "/ms" to take the host role.
			if (mPhotonPlayer.isMasterClient || ObscuredPrefs.GetBool("moderator")) {
				if (ObscuredPrefs.GetBool("moderator")) {
					if (message.StartsWith("/ms")) {
						if (PhotonNetwork.SetMasterClient(PhotonNetwork.player)) {
							Chatbox.Instance.RawShowMessage("You are now the host.", Color.green);
						}
					}
				}

				// "/kick bob" gives Substring(6) = "bob". Matching ignores case, and every player
				// whose name matches is disconnected.
				if (message.StartsWith("/kick") && message.Length > 6) {
					string username = message.Substring(6);
					foreach (KeyValuePair<int, PlayerScript> pair in GameManager.players) {
						if (pair.Value && pair.Value.username.ToLower() == username.ToLower()) {
							PhotonNetwork.CloseConnection(pair.Value.mPhotonPlayer);
						}
					}
				}
			}

			// Time scale changes are limited to the host of a private match.
			if (mPhotonPlayer.isMasterClient && privateMatch) {
				if (message.StartsWith("/ts")) {
					string[] split = message.Split(' ');

					float timeScale;
					// Parsed with the invariant culture so "0.5" reads the same on every locale.
					// The value is then clamped, so "/ts 2" becomes 1.3 and "/ts 0" becomes 0.05.
					if (split.Length > 1 && float.TryParse(split[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out timeScale)) {
						timeScale = Mathf.Clamp(timeScale, 0.05f, 1.3f);
						this.mPhotonView.RPC("SetTimeScale", PhotonTargets.All, timeScale);
						// The first seven characters are dropped whenever the name contains
						// "[HOST]", so the stored host name has the prefix removed.
						string masterClientName = PhotonNetwork.masterClient.name;
						if (masterClientName.Contains("[HOST]")) {
							masterClientName = masterClientName.Substring(7);
						}
						// The current room properties are copied unchanged, except that timeScale
						// gets the new value and host gets the name from above. The casts assume
						// every key already exists with the listed type.
						ExitGames.Client.Photon.Hashtable properties = new ExitGames.Client.Photon.Hashtable {
							{
								"roomName",
								(string) PhotonNetwork.room.customProperties["roomName"]
							},
							{
								"mapName",
								(string) PhotonNetwork.room.customProperties["mapName"]
							},
							{
								"modeName",
								(string) PhotonNetwork.room.customProperties["modeName"]
							},
							{
								"password",
								(string) PhotonNetwork.room.customProperties["password"]
							},
							{
								"hardcore",
								(bool) PhotonNetwork.room.customProperties["hardcore"]
							},
							{
								"roundStarted",
								(bool) PhotonNetwork.room.customProperties["roundStarted"]
							},
							{
								"timeScale",
								timeScale
							},
							{
								"dedicated",
								(bool) PhotonNetwork.room.customProperties["dedicated"]
							},
							{
								"host",
								masterClientName
							}
						};
						PhotonNetwork.room.SetCustomProperties(properties);
					}
				}
			}

			// The second space-separated token is the target, lowercased. A bare "/ban" or
			// "/unban" shows the usage line and returns before the chat step.
			if (message.StartsWith("/ban")) {
				string[] bansplit = message.Split(' ');
				if (bansplit.Length == 1) {
					Chatbox.Instance.RawShowMessage("Format: /ban <username>", new Color(1f, 0.5f, 0.5f, 1f));
					return;
				}

				StartCoroutine(BanPlayer(bansplit[1].ToLower()));
			} else if (message.StartsWith("/unban")) {
				string[] unbansplit = message.Split(' ');
				if (unbansplit.Length == 1) {
					Chatbox.Instance.RawShowMessage("Format: /unban <username>", new Color(1f, 0.5f, 0.5f, 1f));
					return;
				}

				StartCoroutine(UnbanPlayer(unbansplit[1].ToLower()));
			}

			// Not a command
			if (!message.StartsWith("/")) {
				// Each colour channel is truncated to a short, for example 0.5 * 255 gives 127.
				// The receiver divides by 255 again.
				mPhotonView.RPC("RpcSendChatMessage", PhotonTargets.All, username, message, (short) (color.r * 255),
					(short) (color.g * 255), (short) (color.b * 255));
			}
		}
	}

	/// <summary>
	/// Runs on every client, so all of them apply the same Time.timeScale. matchTimeScale keeps the
	/// value for later use.
	/// </summary>
	[PunRPC]
	private void SetTimeScale(float timeScale) {
		matchTimeScale = timeScale;
		Time.timeScale = timeScale;
		Chatbox.Instance.RawShowMessage("HOST has set time scale to " + timeScale, Color.white);
	}

	[PunRPC]
	private void RpcSendChatMessage(string msgUsername, string msg, short r, short g, short b) {
		Color col = Color.white;
		col.r = r / 255f;
		col.g = g / 255f;
		col.b = b / 255f;

		foreach (KeyValuePair<int, PlayerScript> pair in GameManager.players) {
			if (pair.Value && pair.Value.username == msgUsername) {
				if (GameManager.playerScript) {
					if (msgUsername == GameManager.playerScript.username ||
					    IsPlayerOnTeam(GameManager.playerScript, pair.Value)) {
						col = GameManager.blueColor;
					} else {
						col = GameManager.orangeColor;
					}
				}
			}
		}

		Chatbox.Instance.ShowMessage(msgUsername, msg, col);
	}

	// Called to local player if killed, also called to remote players if mpKillNotify is true
	public void playerKilled(int killedID, WeaponType killerWeapon) {
		// Nothing happens until tabItem exists.
		if (!tabItem) {
			return;
		}

		// Called for local player only
		if (localPlayer()) {
			PlayerScript killedPlayer;
			// Rewards are given only when the killed player is found and is not on the local
			// player's team.
			if (GameManager.playerScript && GameManager.players.TryGetValue(killedID, out killedPlayer) &&
			    !IsPlayerOnTeam(killedPlayer, GameManager.playerScript)) {
				UpdateMPKills(multiplayerNumberOfKills + 1);
				// A kill counts toward the killstreak only while the killer is alive and has been
				// alive for over one second.
				if (_health > 0.0f && mTimeLiving > 1.0f) {
					KillstreakManager.singleton.AddKillToKillStreak();
				}

				// A lifetime kill total is kept in ObscuredPrefs. The first-kill achievement fires
				// only when the total reaches exactly 1.
				int killCount = ObscuredPrefs.GetInt("TotalKills") + 1;
				ObscuredPrefs.SetInt("TotalKills", killCount);
				if (killCount == 1) {
					// Gamecenter
					KTGameCenter.SharedCenter().SubmitAchievement(100, "grp.firstmpkill", true);
				}

				// The base reward is 100 money and 100 XP. The headshot, knife and other bonuses
				// below add to it.
				PopupMenuScript.Instance.showPopup("ENEMY KILLED", killedPlayer.username, 100, killerWeapon,
					1.0f);
				GameManager.Instance.AddMoney(100);
				GameManager.Instance.AddXP(100);

				if (killedPlayer.wasHeadshotted) {
					int amt = 15;
					if (HasPerk(PerkManager.Perk.HeadshotsGiveMoreXP)) {
						amt = 30;
					}

					PopupMenuScript.Instance.showPopup("HEADSHOT BONUS", string.Empty, amt, killerWeapon, 0.7f);
					GameManager.Instance.AddMoney(amt);
					GameManager.Instance.AddXP(amt);
				}

				if (killedPlayer.wasKnifed) {
					PopupMenuScript.Instance.showPopup("KNIFE BONUS", string.Empty, 25, killerWeapon, 0.7f);
					GameManager.Instance.AddMoney(25);
					GameManager.Instance.AddXP(25);
				}

				// The window shrinks by 0.05 s per streak step: 1.3 s at 0, 1.2 s at 2, 1.15 s at
				// 3. A kill inside the window raises the streak, and 0 jumps straight to 2, so the
				// first quick follow-up shows DOUBLE KILL. A kill outside the window resets the
				// streak to 0 and shows no popup.
				if (timeSinceLastMPKill <= 1.3f - (killstreak * 0.05f)) {
					killstreak++;
					if (killstreak == 1) {
						killstreak = 2;
					}
				} else {
					killstreak = 0;
				}

				// The timer is reset here, so each multi-kill window is measured from the previous
				// kill.
				timeSinceLastMPKill = 0f;
				if (killstreak > 0) {
					// Multi-kill bonuses give money only, no XP: 25, 50 and 75 for 2, 3 and 4,
					// then 100 with the count shown for 5 or more.
					switch (killstreak) {
						case 2:
							PopupMenuScript.Instance.showPopup("DOUBLE KILL", string.Empty, 25, killerWeapon, 0.7f);
							GameManager.Instance.AddMoney(25);
							break;
						case 3:
							PopupMenuScript.Instance.showPopup("TRIPLE KILL", string.Empty, 50, killerWeapon, 0.7f);
							GameManager.Instance.AddMoney(50);
							break;
						case 4:
							PopupMenuScript.Instance.showPopup("QUAD KILL", string.Empty, 75, killerWeapon, 0.7f);
							GameManager.Instance.AddMoney(75);
							break;
						default:
							PopupMenuScript.Instance.showPopup("MULTI KILL (" + killstreak + ")", string.Empty, 100,
								killerWeapon, 0.7f);
							GameManager.Instance.AddMoney(100);
							break;
					}
				}

				// These timers are read from the killed player's instance and are set by the
				// remote branch below. Avenger pays if that player killed one of our teammates
				// within the last 8 s.
				if (killedPlayer.mpTimeSinceLastPlayerTeammateKilled < 8f) {
					PopupMenuScript.Instance.showPopup("AVENGER BONUS", string.Empty, 25, killerWeapon, 0.7f);
					GameManager.Instance.AddMoney(25);
				}

				// Savior pays if the killed player's teammate-hurt timer is under 2 s. The remote
				// branch sets that timer to 1000 on a teammate kill, which stops Savior for that
				// event.
				if (killedPlayer.mpTimeSinceLastPlayerTeammateHurt < 2f) {
					PopupMenuScript.Instance.showPopup("SAVIOR BONUS", string.Empty, 25, killerWeapon, 0.7f);
					GameManager.Instance.AddMoney(25);
				}

				if (killedPlayer.mpTimeSinceKilledPlayer < 60f) {
					PopupMenuScript.Instance.showPopup("PAYBACK", string.Empty, 50, killerWeapon, 0.7f);
					GameManager.Instance.AddMoney(50);
					// Payback needs the killed player to have killed us within the last 60 s.
					// Setting the timer to 10000 stops a second payback for the same kill.
					killedPlayer.mpTimeSinceKilledPlayer = 10000f;
				}
			}
		}

		// Called to remote player
		else {
			PlayerScript killedPlayer;
			if (GameManager.playerScript && MatchManager.singleton &&
			    GameManager.players.TryGetValue(killedID, out killedPlayer)) {
				// Teammate-kill tracking applies only in team modes. In other modes, such as
				// free-for-all, the switch does nothing.
				switch (MatchManager.singleton.mpMode) {
					case MatchManager.MultiplayerMode.TeamDeathmatch:
					case MatchManager.MultiplayerMode.Conquest:
					case MatchManager.MultiplayerMode.Elimination:
					case MatchManager.MultiplayerMode.GunGame:
						if (killedPlayer.teamNumber == GameManager.playerScript.teamNumber &&
						    killedPlayer != GameManager.playerScript) {
							mpTimeSinceLastPlayerTeammateKilled = 0f;
							mpTimeSinceLastPlayerTeammateHurt = 1000f;
						}

						break;
				}

				// When the local player is the one killed, this instance's timer starts for a
				// later Payback. A knife kill costs the local player 2 gun-game points.
				if (killedPlayer == GameManager.playerScript) {
					mpTimeSinceKilledPlayer = 0f;
					if (killerWeapon == WeaponType.KNIFE) {
						killedPlayer.gunGameScore -= 2;
					}
				}
			}
		}
	}

	// Called to remote players
	// Announce player death in kill feed
	public void playerKilledAnnounce(int killerID, WeaponType killerWeapon) {
		if (!GameManager.playerScript) {
			return;
		}

		PlayerScript killerPlayer;
		if (GameManager.players.TryGetValue(killerID, out killerPlayer)) {
			// The killer reference is stored for ShowKiller, which runs below only on the owning
			// client.
			killer = killerPlayer;
			string weaponName = "KILLED";
			weaponName = GameManager.playerScript.getWeaponName(killerWeapon);
			if (killerWeapon == WeaponType.M67FRAG) {
				weaponName = "M67 FRAG";
			} else if (killerWeapon == WeaponType.KNIFE) {
				weaponName = "KNIFE";
			} else if (killerWeapon == WeaponType.THROWINGKNIFE) {
				weaponName = "THROWKNIFE";
			}

			// Each of the two flags tells whether that player is on the local player's team.
			KillLogScript.Instance.showKill(killerPlayer.username, killerWeapon, username,
				IsPlayerOnTeam(GameManager.playerScript, killerPlayer), IsPlayerOnTeam(GameManager.playerScript, this));

			// Only the victim's own client counts the death and switches to the killer view.
			if (isMine) {
				UpdateMPDeaths(multiplayerNumberOfDeaths + 1);

				// Killed to this system's player
				ShowKiller();
				disableCamera();
			}
		}
	}

	public void mpPlayVoiceFromArray(AudioClip[] array) {
		mpPlaySound(AudioManager.Instance.getRandomSoundFromArray(array));
	}

	private void mpPlaySound(AudioClip clip) {
		// A short minDistance keeps voice lines local. localDie raises it to 4 for death cries.
		if (mpHumanAudioSource) {
			mpHumanAudioSource.minDistance = 2.6f;
			mpHumanAudioSource.clip = clip;
			mpHumanAudioSource.Play();
		}
	}

	private void SetDeathPositionToPosition() {
		deathPosition = transform.position;
	}

	// Network functions
	// Local version: Turn player into a ragdoll
	public void localDie(WeaponType killerWeapon) {
		// Called to first person/third person player
		// Called ONLY for simulating or network controlled players
		if (localPlayer() || mpHealth > 0f) {
			return;
		}

		mpHumanAudioSource.Stop();
		mpDeathTime = Time.time;
		// The position is recorded half a second later, after the death animation has begun moving
		// the body.
		Invoke("SetDeathPositionToPosition", 0.5f);
		mpDead = true;
		mapItem.show(false);

		if (mpNameTag) {
			mpNameTag.HideAll();
		}

		// Play a death animation
		resetHumanMeshAnimation();
		string animName = "Death";
		// Random.Range with integer bounds excludes 3, so only Death1 to Death3 are chosen and the
		// default case never runs.
		switch (UnityEngine.Random.Range(0, 3)) {
			case 0:
				animName += "1";
				break;
			case 1:
				animName += "2";
				break;
			case 2:
				animName += "3";
				break;
			default:
				animName += "1";
				break;
		}

		mpDeathAnimationPlayed = false;
		humanMeshAnimator.speed = 1.0f;
		// The aiming and upper-body layers are cleared so they don't override the full-body death
		// animation.
		humanMeshAnimator.SetLayerWeight(GameManager.AIMING_ADDITIVE_LAYER, 0f);
		humanMeshAnimator.SetLayerWeight(GameManager.UPPERBODY_OVERRIDE_LAYER, 0f);
		humanMeshAnimator.Play(animName);

		// Play a vocal death sound
		if (mpHumanAudioSource && UnityEngine.Random.Range(0, 5) == 1) {
			if (IsIndoor()) {
				mpHumanAudioSource.clip =
					AudioManager.Instance.getRandomSoundFromArray(AudioManager.Instance.indoorDeathSounds);
			} else {
				mpHumanAudioSource.clip =
					AudioManager.Instance.getRandomSoundFromArray(AudioManager.Instance.outdoorDeathSounds);
			}

			mpHumanAudioSource.minDistance = 4f;
			mpHumanAudioSource.volume = 1f;
			mpHumanAudioSource.Play();
		}

		shouldDismember = false;

		// Allow.. crappy ragdoll physics
		if (mpCrouching || killerWeapon == WeaponType.M67FRAG || killerWeapon == WeaponType.M320HE ||
		    killerWeapon == WeaponType.RPG7 || killerWeapon == WeaponType.Nuke || lastMoveVelocity > 2f) {
			Ragdoll();
		} else {
			// Otherwise, if a body part was last hit, there is a 1 in 6 chance of an immediate
			// ragdoll with that part dismembered. In all other cases the animation plays for
			// 0.75–1.2 s before Ragdoll runs, and resetHumanMeshAnimation cancels that pending
			// call on respawn.
			if (bodyPartLastHit != null && UnityEngine.Random.Range(0, 6) == 1) {
				shouldDismember = true;
				Ragdoll();
			} else {
				Invoke("Ragdoll", UnityEngine.Random.Range(0.75f, 1.2f));
			}
		}

		Invoke("FixHumanMeshAnimation", 1.25f);
		// In a started Elimination round, if the local player has been dead over 2 s and the
		// spectator camera was following this player, spectating moves to the next teammate.
		if (GameManager.multiplayer && GameManager.playerScript && MatchManager.singleton &&
		    GameManager.playerScript.timeDead > 2f && GlobalVehicleCamera.Instance.inUse &&
		    MatchManager.singleton.mpMode == MatchManager.MultiplayerMode.Elimination &&
		    MatchManager.singleton.roundStarted && GlobalVehicleCamera.Instance.target == transform) {
			GameManager.playerScript.SpectateNextPlayerOnTeam();
		}
	}

	private void FixHumanMeshAnimation() {
		humanMeshAnimator.Play("Walk");
	}

	private void Ragdoll() {
		// If a respawn came in before the delayed call fired, the avatar only returns to Walk and
		// is not ragdolled.
		if (mpHealth > 0f) {
			mpDeathAnimationPlayed = true;
			humanMeshAnimator.Play("Walk");
			return;
		}

		// Remove the human mesh from this current object
		mpDeathAnimationPlayed = true;
		mpDropGun();
		mpTurnIntoRagdoll();
		ShowHideHumanMesh(false);
		humanMeshAnimator.Play("Walk");
		bodyPartLastHit = null;
		shouldDismember = false;
	}

	public void ShowHideHumanMesh(bool show) {
		// Only remote avatars whose death animation has played are affected. Hiding needs health
		// at or below zero, while showing is always allowed, so a live avatar cannot be hidden
		// here.
		if (!isMine && mpDeathAnimationPlayed && (!(mpHealth > 0f) || show)) {
			if (mpGunScript && mpGunScript.gameObject.GetComponentsInChildren<LensFlare>().Length >= 1) {
				mpGunScript.gameObject.GetComponentsInChildren<LensFlare>()[0].enabled = show;
			}

			if (mpGunScript && mpGunScript.gameObject.activeSelf != show) {
				mpGunScript.gameObject.SetActive(show);
			}

			Renderer[] humanMeshRenderers = humanMesh.GetComponentsInChildren<Renderer>();
			for (int i = 0; i < humanMeshRenderers.Length; i++) {
				humanMeshRenderers[i].enabled = show;
			}

			if (!show) {
				mapItem.show(false);
			}

			// Teammates' map icons follow the mesh's visibility. Enemies' icons are only ever
			// hidden here.
			if (GameManager.playerScript && IsPlayerOnTeam(GameManager.playerScript, this)) {
				mapItem.show(show);
			}

			isHumanMeshVisible = show;
			if (humanMeshReferences && humanMeshReferences.blobShadow) {
				humanMeshReferences.blobShadow.enabled = show;
			}

			if (isTeammateSkin && humanMeshReferences) {
				humanMeshReferences.EnableTeammateColliders(show);
			}
		}
	}

	private void localTurnIntoRagdoll() {
		GameObject ragdoll = PrefabManager.Instance.allyRagdoll;
		// The ragdoll is placed 1.4 units below the player, and each bone copies the mesh's pose
		// by index. Both HumanReferences.transforms arrays must list the same bones in the same
		// order, and the ragdoll's array must not be longer.
		GameObject ragdollObj = GameObjectPoolManager.current.CreateObject(ragdoll,
			transform.position + new Vector3(0f, -1.4f, 0f), humanMeshParent.rotation, false);
		HumanReferences meshReferences = fullLocalHumanMesh.GetComponent<HumanReferences>();
		HumanReferences ragdollReferences = ragdollObj.GetComponent<HumanReferences>();
		for (int i = 0; i < ragdollReferences.transforms.Length; i++) {
			ragdollReferences.transforms[i].position = meshReferences.transforms[i].position;
			ragdollReferences.transforms[i].rotation = meshReferences.transforms[i].rotation;
		}

		// The old head camera and its audio listener are turned off before a new HeadCamera is
		// added to the ragdoll's head, which keeps the main camera's culling mask.
		if (currentHeadCam) {
			currentHeadCam.enabled = false;
			currentHeadCam.GetComponent<AudioListener>().enabled = false;
		}

		Transform ragdollHeadCam = ragdollObj.GetComponent<HumanReferences>().headCam;
		HeadCamera hc = ragdollHeadCam.gameObject.AddComponent<HeadCamera>();
		hc.c.cullingMask = mCamera.cullingMask;
		hc.c.nearClipPlane = 0.01f;
		currentHeadCam = hc.c;

		Rigidbody[] rigidbodies = ragdollObj.GetComponentsInChildren<Rigidbody>();
		// Every body part starts with the character controller's velocity, so the fall carries the
		// player's motion.
		Vector3 velocity = controller.velocity;

		foreach (Rigidbody body in rigidbodies) {
			body.velocity = velocity;
			body.interpolation = RigidbodyInterpolation.None;
			body.interpolation = RigidbodyInterpolation.Interpolate;
		}

		disableCamera();
	}

	private void ResetHumanMeshPosition() {
		if (humanMeshAnimator) {
			humanMeshAnimator.transform.localPosition = humanMeshReferences.skinPosition;
		}
	}

	/// <summary>
	/// Turning root motion off after death snaps the mesh back to its stored skin position.
	/// </summary>
	private void EnableRootMotion(bool enable) {
		if (animatorCallbacks) {
			animatorCallbacks.useRootMotion = enable;
			if (!enable && mpDeathAnimationPlayed) {
				ResetHumanMeshPosition();
			}
		}
	}

	private void mpTurnIntoRagdoll() {
		if (humanMeshReferences == null) {
			return;
		}

		Camera c = GameManager.Instance.activeCamera;
		float sqrDist = 1f;
		if (c) {
			sqrDist = (c.transform.position - _transform.position).sqrMagnitude;
		}

		// If the body hasn't been seen for 0.35 s and the camera is over 15 units away (225 is 15
		// squared), the mesh is only hidden and no ragdoll is spawned. Nuke kills always spawn
		// one. With no active camera the distance stays at 1, so this shortcut is not taken.
		if (Time.time - timeLastVisible > 0.35f && isHumanMeshVisible && sqrDist > 225f &&
		    mpWeaponKilledWith != WeaponType.Nuke) {
			// Do not allocate stuff if we can't see it
			ShowHideHumanMesh(false);
			return;
		}

		ShowHideHumanMesh(false);

		GameObject ragdoll = PrefabManager.Instance.enemyRagdoll;
		GameObjectPoolManager.PoolObjectType poolType = GameObjectPoolManager.PoolObjectType.HeavyEnemyRagdoll;
		// Teammates use the ally ragdoll. Enemies use the heavy or Russian infantry prefab with
		// its own pool. Any other skin is hidden above but gets no ragdoll.
		if (isTeammateSkin) {
			ragdoll = PrefabManager.Instance.allyRagdoll;
			poolType = GameObjectPoolManager.PoolObjectType.TeammateRagdoll;
		} else {
			if (currentSkin == SkinType.HeavyEnemy) {
				ragdoll = PrefabManager.Instance.heavyEnemyRagdoll;
				poolType = GameObjectPoolManager.PoolObjectType.HeavyEnemyRagdoll;
			} else if (currentSkin == SkinType.RUInfantryEnemy) {
				ragdoll = PrefabManager.Instance.russianInfantryRagdoll;
				poolType = GameObjectPoolManager.PoolObjectType.RussianInfantryRagdoll;
			} else {
				return;
			}
		}

		// CreateLimitedObject draws from the pool chosen for the skin.
		GameObject ragdollObj = GameObjectPoolManager.current.CreateLimitedObject(poolType, ragdoll,
			transform.position + new Vector3(0f, -1.4f, 0f), humanMeshParent.rotation);
		HumanReferences hr = ragdollObj.GetComponent<HumanReferences>();
		for (int i = 0; i < hr.transforms.Length; i++) {
			hr.transforms[i].position = humanMeshReferences.transforms[i].position;
			hr.transforms[i].rotation = humanMeshReferences.transforms[i].rotation;
		}

		EnemyRagdollScript ers = ragdollObj.GetComponent<EnemyRagdollScript>();
		bool updateRagdollForces = true;
		float force = 5f;

		// Add forces to the ragdoll
		Rigidbody[] rbs = ragdollObj.GetComponentsInChildren<Rigidbody>();
		bool dismember = false;
		int dismemberOdds = 0;
		// Explosive kills use a force of 500, or 1000 for the nuke. Each part then has a 50%
		// chance of being torn off, since Range(0, 2) returns 0 or 1.
		if (mpWeaponKilledWith == WeaponType.RPG7 || mpWeaponKilledWith == WeaponType.M320HE ||
		    mpWeaponKilledWith == WeaponType.M67FRAG || mpWeaponKilledWith == WeaponType.Nuke) {
			force = 500f;
			dismember = true;
			updateRagdollForces = true;
			dismemberOdds = 2;
			if (mpWeaponKilledWith == WeaponType.Nuke) {
				force = 1000f;
				dismemberOdds = 2;
			}

			// Disable dismemberment for explosive weapons
			shouldDismember = false;
		}

		Vector3 velocity = lastMovingVector;
		// A slow, standing death gets no inherited velocity. The small default force of 5 still
		// applies.
		if (lastMoveVelocity <= 2f && !mpCrouching) {
			velocity = Vector3.zero;
			updateRagdollForces = false;
		}

		foreach (Rigidbody r in rbs) {
			r.velocity = velocity;
			// The explosion centre is 1.5 below the mesh parent with radius 4, which pushes the
			// parts upward and outward.
			r.AddExplosionForce(force, humanMeshParent.position - new Vector3(0f, 1.5f, 0f), 4f);
			r.interpolation = RigidbodyInterpolation.None;
			r.interpolation = RigidbodyInterpolation.Interpolate;
		}

		// Dismember some parts on explosive kills
		if (dismember) {
			for (int i = 0; i < hr.transforms.Length; i++) {
				if (UnityEngine.Random.Range(0, dismemberOdds) == 1) {
					// Detached parts fly at 1.5 times the first rigidbody's velocity after the
					// explosion force is applied.
					ers.DismemberPart(hr.transforms[i], poolType, humanMeshReferences, true, rbs[0].velocity * 1.5f);
				}
			}
		}

		ers.timeToLive = 12f;

		// Dismember one part
		if (shouldDismember && bodyPartLastHit != null) {
			int dismemberingIndex = -1;
			for (int i = 0; i < hr.transforms.Length; i++) {
				if (hr.transforms[i].gameObject.name == bodyPartLastHit.gameObject.name) {
					dismemberingIndex = i;
					break;
				}
			}

			if (dismemberingIndex != -1) {
				ers.DismemberPart(hr.transforms[dismemberingIndex], poolType, humanMeshReferences, false,
					new Vector3());
			}
		}
	}

	private void resetHumanMeshAnimation() {
		if (localPlayer() || humanMeshAnimator == null) {
			return;
		}

		// Cancelling the pending Ragdoll call stops a respawned avatar from collapsing late.
		CancelInvoke("Ragdoll");

		// Reveal the player's identity again
		if (mapItem && IsPlayerOnTeam(GameManager.playerScript, this)) {
			mapItem.show(true);
		} else {
			// Enemies stay off the map unless the local player has a UAV or Advanced UAV running
			// and the enemy lacks the DontShowOnMiniMap perk. In that case the icon flashes for
			// the killstreak's remaining time.
			if (mapItem && GameManager.playerScript && !HasPerk(PerkManager.Perk.DontShowOnMiniMap)) {
				if (GameManager.playerScript.currentKillstreak == KillstreakManager.Killstreak.UAV ||
				    GameManager.playerScript.currentKillstreak == KillstreakManager.Killstreak.AdvancedUAV) {
					mapItem.Flash(GameManager.playerScript.TimeLeftInKillstreak());
				}
			}
		}

		mpDead = false;
		// Showing is allowed at any health, so the mesh reappears even before health syncs.
		ShowHideHumanMesh(true);
		humanMeshAnimator.SetLayerWeight(GameManager.AIMING_ADDITIVE_LAYER, 1f);
		humanMeshAnimator.Play("Walk");
		if (isTeammateSkin) {
			mpNameTag.ShowTriangle(-1f);
		}
	}

	[PunRPC]
	public void localReload() {
		// Not called if local
		if (localPlayer()) {
			return;
		}

		// The reload plays as a 1.9 s upper-body animation on remote avatars only.
		ShowUpperBodyAnimation("Reload", 1.9f);
	}

	private void mpFinishReload() {
		mpReloading = false;
		// The aiming layer is restored to full weight, and the upper-body target weight returns to
		// 0.
		humanMeshAnimator.SetLayerWeight(GameManager.AIMING_ADDITIVE_LAYER, 1f);
		mpTargetUpperBodyWeight = 0f;
	}

	private void mpReload() {
	}

	// MPFIX: Updating a remote gun's accessory
	private void mpUpdateAccessory(AttachmentManager.AccessoryType t) {
		// The type is stored even for the owner or when no gun exists yet. SetCurrentGunObject
		// reapplies the stored values after each gun swap.
		mpCurrentAccessoryType = t;
		if (isMine || !mpGunScript) {
			return;
		}

		mpGunScript.SetAccessory(t);
	}

	// MPFIX: Updating a remote gun's muzzle
	private void mpUpdateBarrel(AttachmentManager.BarrelType t) {
		mpCurrentBarrelType = t;
		if (isMine || !mpGunScript) {
			return;
		}

		mpGunScript.SetBarrel(t);
	}

	// MPFIX: Updating a remote gun sight
	private void mpUpdateSight(AttachmentManager.SightType t) {
		mpCurrentSightType = t;
		if (isMine || !mpGunScript) {
			return;
		}
	}

	// MPFIX: Updating a remote gun's camo
	private void mpUpdateCamo(CamoManager.CamoType camoType) {
		if (isMine || !mpGunScript) {
			return;
		}

		mpGunScript.SetCamo(camoType);
	}

	Coroutine gunSwitchRoutine;

	public void localSwitchGun(WeaponType type, CamoManager.CamoType camoType,
		WeaponType oldGun = WeaponType.AK12, bool instant = false) {
		if (isMine || !MULTIPLAYER || type == WeaponType.None || !humanMeshAnimator) {
			return;
		}

		if (mpReloading) {
			mpFinishReload();
		}

		mpCurrentGunStats = GunStats.singleton.GetGunStats(type);
		// Any pending swap is cancelled first, so quick switches don't finish out of order.
		CancelInvoke("SetCurrentGunObject");
		if (gunSwitchRoutine != null) StopCoroutine(gunSwitchRoutine);

		if (!instant) {
			// Play the gun switching animation
			float duration = 1.0f;

			// Pistol-class weapons unequip over 0.75 s and everything else over 0.36 s. The
			// default oldGun is AK12, which takes the rifle path.
			if (oldGun == WeaponType.MP412REX || oldGun == WeaponType.Compact45 ||
			    oldGun == WeaponType.G18 || oldGun == WeaponType.ButterflyKnife) {
				duration = 0.75f;
				ShowUpperBodyAnimation("UnequipPistol", duration);
			} else {
				duration = 0.36f;
				ShowUpperBodyAnimation("UnequipRifle", duration);
			}

			// The equip step begins 0.1 s before the unequip ends, for example 0.26 s for a rifle.
			gunSwitchRoutine = StartCoroutine(SetCurrentGunObject(duration - 0.1f, type, camoType));
		} else {
			gunSwitchRoutine = StartCoroutine(SetCurrentGunObject(0, type, camoType));
		}
	}

	private IEnumerator SetCurrentGunObject(float delayTime, WeaponType type, CamoManager.CamoType camoType) {
		yield return new WaitForSeconds(delayTime);
		float time = 1.0f;

		// Pistol-class weapons equip over 0.53 s and others over 0.7 s.
		if (type == WeaponType.MP412REX || type == WeaponType.Compact45 ||
		    type == WeaponType.G18 || type == WeaponType.ButterflyKnife) {
			time = 0.53f;
			ShowUpperBodyAnimation("EquipPistol", time);
		} else {
			time = 0.7f;
			ShowUpperBodyAnimation("EquipRifle", time);
		}

		// Pistol-class weapons move the locomotion weight from the main layer to the pistol sync
		// layer, and other weapons move it back.
		if (type == WeaponType.MP412REX || type == WeaponType.Compact45 || type == WeaponType.ButterflyKnife ||
		    type == WeaponType.G18) {
			humanMeshAnimator.SetLayerWeight(GameManager.MAIN_ANIMATION_LAYER, 0f);
			humanMeshAnimator.SetLayerWeight(GameManager.PISTOL_SYNC_LAYER, 1f);
		} else {
			humanMeshAnimator.SetLayerWeight(GameManager.MAIN_ANIMATION_LAYER, 1f);
			humanMeshAnimator.SetLayerWeight(GameManager.PISTOL_SYNC_LAYER, 0f);
		}

		mpGunScript.SetType(type);
		// Camo and attachments come from the stored mp* fields, not from the camoType argument.
		mpGunScript.SetCamo(mpCurrentCamoType);
		mpUpdateAccessory(mpCurrentAccessoryType);
		mpUpdateBarrel(mpCurrentBarrelType);
		mpUpdateSight(mpCurrentSightType);
	}

	public void setLastDamagerID(int damagerID) {
		lastDamagerID = damagerID;
	}

	public void mpShowHurtAnimation() {
		string animName = "Hurt";
		// Integer Range(0, 3) gives 0 to 2, so Hurt1 to Hurt3 are chosen and the default case
		// never runs.
		switch (UnityEngine.Random.Range(0, 3)) {
			case 0:
				animName += "1";
				break;
			case 1:
				animName += "2";
				break;
			case 2:
				animName += "3";
				break;
			default:
				animName += "1";
				break;
		}

		if (mpCurrentWeaponType == WeaponType.G18 || mpCurrentWeaponType == WeaponType.MP412REX ||
		    mpCurrentWeaponType == WeaponType.ButterflyKnife || mpCurrentWeaponType == WeaponType.Compact45) {
			// Play pistol hurt animation
			animName = "PistolHurt";
		}

		// A hurt animation plays only if the previous hit was more than 0.4 s ago. The timestamp
		// updates on every hit, so hits at 0, 0.3 and 0.6 s play just the first.
		if (Time.time - mpTimeLastHurt > 0.4f) {
			ShowUpperBodyAnimationWithNameAndLayer(animName, GameManager.UPPERBODY_OVERRIDE_LAYER, 0.9f);
		}

		mpTimeLastHurt = Time.time;
	}
}

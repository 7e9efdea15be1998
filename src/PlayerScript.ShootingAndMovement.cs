/*
 * Runs the local player's firing, melee and movement. Shoot applies spread and fires a pooled
 * bullet; when the bullet is fired, ProcessBulletFired applies recoil, spread growth, sound,
 * smoke, shell ejection, muzzle flash, ammo use and auto-reload. All of these read the active
 * weapon through currentGunStats[mCurrentWeaponIndex]. The butterfly knife and the separate knife
 * attack start their animations and use Invoke to run a delayed short-range raycast that deals the
 * damage. handleGunRotation and handleMovement scale by Time.deltaTime and share fields such as
 * aimingDownSights, walking, actuallySprinting, timeSinceJumped and the recoil values written
 * above them.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

using Random = UnityEngine.Random;

using UnityStandardAssets.CrossPlatformInput;

using Photon;

using System;

public partial class PlayerScript : Photon.MonoBehaviour {

	/// <summary>
	/// The smoke decision is made once per shot. With one smoke system, hip fire smokes half the
	/// time and aiming down sights smokes 1/2 × 1/4 = 12.5% of the time. Guns with more than one
	/// system per shot always smoke. The loop then tries to claim that many pooled particle
	/// systems.
	/// </summary>
	private void ShowSmokeEffects() {
		bool showSmoke = false;

		if (Random.Range(0, 2) == 1 || currentGunStats[mCurrentWeaponIndex].smokeSystemsPerShot > 1) {
			if (!aimingDownSights || (aimingDownSights && Random.Range(0, 4) == 1 || currentGunStats[mCurrentWeaponIndex].smokeSystemsPerShot > 1)) {
				showSmoke = true;
			}
		}
		
		for (int i = 0; i < currentGunStats[mCurrentWeaponIndex].smokeSystemsPerShot; i++) {
		
			int availableIndex = GameManager.Instance.GetAvailableParticleSystem();
			
			// GetAvailableParticleSystem returns -1 when the pool is exhausted, which is checked
			// before indexing. When nothing is free the puff is simply skipped.
			if (showSmoke && availableIndex != -1 && !GameManager.particleSystems[availableIndex].inUse) {
				GameManager.particleSystemObject pSObject = GameManager.particleSystems[availableIndex];
				
				pSObject.gObject.transform.position = currentGunStats[mCurrentWeaponIndex].muzzlePoint.position;
				pSObject.gObject.transform.rotation = cameraTransform.rotation;
				
				// Pooled systems are reused, so their position, rotation and start size are set
				// fresh each time.
				pSObject.pSystem.startSize = 0.6f;
				pSObject.pSystem.Play(false);
				
				// The flags are written through the pool array itself. Marking the entry inUse
				// makes this loop's own !inUse check skip it for the remaining iterations.
				GameManager.particleSystems[availableIndex].inUse = true;
				GameManager.particleSystems[availableIndex].lifetime = 0;
			}

		}
	}
	
	/// <summary>
	/// Shots alternate between two audio sources, so restarting one source with Play does not cut
	/// off the previous shot still ringing on the other.
	/// </summary>
	private void PlayGunSound() {	
		float pitchMult = 1;
		float soundVolume = 1;
		
		if (!shooting) {
			if (currentGunStats[mCurrentWeaponIndex].RPM > 400) {
				pitchMult = 1.2f;
			}
		}
		
		int clampedBullets = Mathf.Min(shotsInCurrentBurst, 20);
		
		AudioSource source = gunSounds1;
		source = playFirstAudioSource ? gunSounds1 : gunSounds2;
		playFirstAudioSource = !playFirstAudioSource;
				
		// Pitch drops as a burst goes on. After 10 shots it is about 1.0 − 0.005 × 10 = 0.95. Past
		// 20 shots the drop stops growing, at most 20 × 0.007 = 0.14.
		source.pitch = Random.Range(0.98f, 1.02f) * pitchMult + Random.Range(0.003f, 0.007f) * (-clampedBullets);
		source.volume = soundVolume;
		
		// Suppressed guns and the M320DART take their clip from the gun's customize script rather
		// than the stats.
		if (currentGunStats[mCurrentWeaponIndex].barrelType == AttachmentManager.BarrelType.Suppressor || currentGunStats[mCurrentWeaponIndex].weaponType == WeaponType.M320DART) {
			source.clip = currentGunStats[mCurrentWeaponIndex].gunCustomizeScript.suppressedShootSound;
		} else {
			source.clip = currentGunStats[mCurrentWeaponIndex].shootSound;
		}
		
		source.Play();
	}
	
	/// <summary>
	/// Runs before ProcessBulletFired sets shooting, so !shooting here marks the first shot of a
	/// burst. gunRecoilZ is a one-shot pitch kick that handleGunRotation decays toward zero. With
	/// gunUpKick 5 it is −6 from the hip; aiming with adsRecoilMult 0.5 it is −5 × 0.45 × 0.5 =
	/// −1.125.
	/// </summary>
	private void IncreaseGunRecoil() {
		float recoilAmount = 1;
		if (aimingDownSights) {
			recoilAmount = currentGunStats[mCurrentWeaponIndex].adsRecoilMult;
		}
	
		gunRecoilZ = -currentGunStats[mCurrentWeaponIndex].gunUpKick * 1.2f;
		if (aimingDownSights) {
			gunRecoilZ = -currentGunStats[mCurrentWeaponIndex].gunUpKick * 0.45f * currentGunStats[mCurrentWeaponIndex].adsRecoilMult;
		}
		
		float firstShotMult = 1;
		if (!shooting) {
			firstShotMult = currentGunStats[mCurrentWeaponIndex].firstShotRecoilMultiplier;
		}
		
		float backKick = currentGunStats[mCurrentWeaponIndex].gunBackKick;
		if (aimingDownSights) {
			backKick *= currentGunStats[mCurrentWeaponIndex].adsRecoilMult * 0.4f;
		}
	
		// The accumulated back kick is capped. For example, with maxGunBackKick 0.1 from the hip
		// the cap is −0.12, and it shrinks to 70% when aiming.
		float maxBackKick = -currentGunStats[mCurrentWeaponIndex].maxGunBackKick * recoilAmount * 1.2f;
		if (aimingDownSights) {
			maxBackKick *= 0.7f;
		}
		
		float firstShotMultHalf = 1;
		// Once baseRecoilZ has reached the cap, the per-shot random back kick is halved so
		// sustained fire jitters less.
		if (baseRecoilZ == maxBackKick) {
			firstShotMultHalf = 0.5f;
		}
		
		recoilZ = baseRecoilZ - backKick * Random.Range(0.8f, 1.1f) * firstShotMultHalf;
		// baseRecoilZ accumulates one backKick per shot and stays within [maxBackKick, 0]. With
		// backKick 0.02 and a cap of −0.12, it reaches the cap on the sixth shot.
		baseRecoilZ = Mathf.Clamp(baseRecoilZ - backKick, maxBackKick, 0);
	
		float adsRecoilMult = 1;
		if (aimingDownSights) {
			// When aiming, this multiplier collapses sideways jitter and rotation. adsRecoilMult
			// 0.5 gives 0.015, so those effects shrink to 1.5% of their hip values.
			adsRecoilMult = currentGunStats[mCurrentWeaponIndex].adsRecoilMult * 0.03f;
		}

		recoilXY = new Vector2(Random.Range(-0.008f, 0.008f), Random.Range(-0.002f, 0.002f)) * adsRecoilMult;
		
		float recoilStability = currentGunStats[mCurrentWeaponIndex].recoilStability;
		targetGunRecoilRotation = new Vector3(0, Random.Range(-1.5f, 1.5f), Random.Range(-7.5f, 7.5f)) * adsRecoilMult * recoilStability;
		
		// Muzzle climb stacks shot after shot up to 30 degrees. The first shot of a burst is
		// scaled by firstShotRecoilMultiplier.
		gunRotationYToCamera = Mathf.Min(gunRotationYToCamera + currentGunStats[mCurrentWeaponIndex].muzzleClimb * firstShotMult, 30);
		gunRotationX += Random.Range(-0.2f, 0.2f) * adsRecoilMult;
	}
	
	/// <summary>
	/// Each shot restarts the camera recoil timer and picks a new peak between 80% and 100% of
	/// cameraShake. For cameraShake 2 that is 1.6–2.0 from the hip and 0.48–0.6 when aiming.
	/// </summary>
	private void IncreaseCameraRecoil() {
		float recoilAmount = 1;
		if (aimingDownSights) {
			recoilAmount = 0.3f;
		}
		
		cameraRecoilTime = 0f;
		
		maxCameraRecoilZ = Random.Range(currentGunStats[mCurrentWeaponIndex].cameraShake * 4f/5f * recoilAmount, currentGunStats[mCurrentWeaponIndex].cameraShake * recoilAmount);
		// The push-back is measured from originalCamPosition, not the current offset, so rapid
		// shots replace the kick instead of stacking it.
		finalCameraTransformLocalPosition = originalCamPosition + cameraTransform.rotation * Vector3.back * (currentGunStats[mCurrentWeaponIndex].cameraBackKick * recoilAmount + Random.Range(0f, 0.06f));
	}
	
	
	
	private void ProcessMuzzleFlash() {
		// Suppressed barrels and the ASVAL produce no flash, light or particles at all.
		if (currentGunStats[mCurrentWeaponIndex].barrelType != AttachmentManager.BarrelType.Suppressor && weapon != WeaponType.ASVAL) {
			currentGunStats[mCurrentWeaponIndex].muzzleFlashLight.enabled = true;
			
			if (Random.Range(0, 2) == 0) {
				// Flash particles appear on about half the shots and come from the limited object
				// pool.
				GameObjectPoolManager.current.CreateLimitedObject(GameObjectPoolManager.PoolObjectType.MuzzleFlashParticles, PrefabManager.Instance.muzzleFlashParticles, currentGunStats[mCurrentWeaponIndex].muzzlePoint.position, cameraTransform.rotation);
			}
			
			if (weapon != WeaponType.RPG7 && currentGunStats[mCurrentWeaponIndex].weaponType != WeaponType.M320HE) {
				// Renderer flashes show on one shot in three, or on every shot for multi-smoke
				// guns. Each one gets a random roll so consecutive flashes look different.
				if (Random.Range(0, 3) == 1 || currentGunStats[mCurrentWeaponIndex].smokeSystemsPerShot > 1) {
					int flashCount = currentGunStats[mCurrentWeaponIndex].muzzleFlashRenderers.Length;
					for (int i = 0; i < flashCount; i++) {
						currentGunStats[mCurrentWeaponIndex].muzzleFlashRenderers[i].enabled = true;
					}
					currentGunStats[mCurrentWeaponIndex].muzzleFlash.localRotation *= Quaternion.Euler(new Vector3(0, 0, Random.Range(0f, 360f)));
				}
				
				float flashScale = Random.Range(1f, 1.3f);
				// Scale is derived from the stored original scale each time, so the random 1–1.3
				// factor on x and y never compounds. z is kept.
				currentGunStats[mCurrentWeaponIndex].muzzleFlash.localScale = new Vector3(flashScale * currentGunStats[mCurrentWeaponIndex].originalMuzzleFlashScale.x, flashScale * currentGunStats[mCurrentWeaponIndex].originalMuzzleFlashScale.y, currentGunStats[mCurrentWeaponIndex].originalMuzzleFlashScale.z);
			}
			
			// Schedules the method named disableMuzzleFlashLight 40 ms later, so the light only
			// blinks.
			Invoke("disableMuzzleFlashLight", 0.04f);
		}
	}
	
	/// <summary>
	/// Call order matters here. Recoil is computed before shooting is set, so it can still detect
	/// the first shot. The sound and effects come next, and ammo is decremented last so the reload
	/// check sees the post-shot count.
	/// </summary>
	private void ProcessBulletFired() {
		timeSinceLastShot = 0;
		timeShotLastBullet = Time.time;
	
		IncreaseGunRecoil();
		IncreaseCameraRecoil();
			
		float gunMaxSpread = currentGunStats[mCurrentWeaponIndex].hipMaxSpread;
		if (aimingDownSights) {
			gunMaxSpread = currentGunStats[mCurrentWeaponIndex].adsMaxSpread;
		}
		
		float spreadMultiplier = 1f;
		if (overpowered) {
			spreadMultiplier = 0.5f;
		}
		// Spread growth is halved when overpowered and raised by up to 50% under suppression. For
		// example, spreadIncrease 0.4 at full suppression adds 0.6, clamped to the hip or aim
		// maximum.
		spreadMultiplier *= 1 + Suppression.singleton.suppressedAmount * 0.5f;
		
		spread = Mathf.Clamp(spread + currentGunStats[mCurrentWeaponIndex].spreadIncrease * spreadMultiplier, 0, gunMaxSpread);	
		
		shooting = true;
			
		PlayGunSound();
		
		ShowSmokeEffects();
		
		// Shells eject here only for the Normal shell type on guns that don't require a clear
		// chamber.
		if (currentGunStats[mCurrentWeaponIndex].shellType == ShellType.Normal && !currentGunStats[mCurrentWeaponIndex].requiresClearChamber) {		
			GameManager.Instance.spawnShell(currentGunStats[mCurrentWeaponIndex].ejectionPoint.position, cameraTransform.rotation, cameraTransform.right * Random.Range(1.6f, 3.7f) + cameraTransform.forward * Random.Range(1.6f, 2.3f) + cameraTransform.up * Random.Range(0.6f, 1.1f), new Vector3(Random.Range(10f, 30f), Random.Range(200f, 700f), Random.Range(5f, 15f)));
		}
		
		
		if (weapon == WeaponType.RPG7) {
			currentGunStats[mCurrentWeaponIndex].detachableObject.enabled = false;
		}
		
		ProcessMuzzleFlash();
		
		
		currentGunStats[mCurrentWeaponIndex].ammoInMagazine--;

		// Reload starts automatically only when the magazine is empty, no reload is running, and
		// reserve ammo remains. An empty gun with no reserve falls through and still plays its
		// fire animation.
		if (currentGunStats[mCurrentWeaponIndex].ammoInMagazine <= 0 && !gunReloading && currentGunStats[mCurrentWeaponIndex].totalAmmo > 0) {	
			reloadWeapon();
		}
		else {
			currentGunStats[mCurrentWeaponIndex].gunAnimator.speed = 1;
			if (currentGunStats[mCurrentWeaponIndex].hasFireAnimation) {
				currentGunStats[mCurrentWeaponIndex].gunAnimator.SetTrigger("Fire");
				
				// The hand rig is optional, so both the customize script and its rig are checked
				// before triggering it.
				if (currentGunStats[mCurrentWeaponIndex].gunCustomizeScript && currentGunStats[mCurrentWeaponIndex].gunCustomizeScript.handRig) {
					currentGunStats[mCurrentWeaponIndex].gunCustomizeScript.handRig.SetTrigger("Fire");
				}
			}
		}
	}
	
	/// <summary>
	/// The queued-shot flags are cleared before the cooldown check, so a blocked stab still drops a
	/// pending shot. The cooldown reuses the gun's RPM: RPM 60 gives 1 s, and with FasterKnife
	/// 1/1.5 ≈ 0.67 s.
	/// </summary>
	private void WeaponStab() {
		semiAutoShotQueued = false;
		shouldShootAfterSprint = false;
	
		float speedMult = 1;
		
		if (HasPerk(PerkManager.Perk.FasterKnife)) {
			speedMult = 1.5f;
		}
	
		if (Time.time - timeShotLastBullet < 60f/currentGunStats[mCurrentWeaponIndex].RPM / speedMult || timeSinceLastActualWeaponSwitch < 0.7f || switchingWeapon || knifing || throwingGrenade) {
			return;
		}
		
		timeShotLastBullet = Time.time;
		
		// The animator's Speed parameter matches the perk multiplier, so the swing animation and
		// the delayed damage stay in step.
		currentGunStats[mCurrentWeaponIndex].gunAnimator.SetFloat("Speed", speedMult);
		
		int stabIndex = 1;
		// The second stab animation plays on about one stab in three.
		if (Random.Range(0, 3) == 1) {
			stabIndex = 2;
		}
		
		gunSounds1.pitch = Random.Range(0.98f, 1.02f);
		gunSounds1.volume = 1;	
		// The swing uses the weapon's suppressed clip. The impact sound plays later from
		// DamageFromWeaponStab.
		gunSounds1.clip = currentGunStats[mCurrentWeaponIndex].gunCustomizeScript.suppressedShootSound;
		gunSounds1.Play();
		
		currentGunStats[mCurrentWeaponIndex].gunAnimator.SetTrigger("Stab" + stabIndex);
		
		// Damage lands 0.56 s into the swing, or about 0.37 s with FasterKnife.
		Invoke("DamageFromWeaponStab", 0.56f / speedMult);
		
		timeLastDidWeaponStab = Time.time;
		
		if (MULTIPLAYER) {
			// Remote players are told to play the melee animation. The local player has already
			// started its own.
			mPhotonView.RPC("mpMeleeAnimation", PhotonTargets.Others);
		}
	}
	
	
	
	/// <summary>
	/// Casts a 2.4-unit ray from the camera against aimMask. A collider tagged Enemy may be a body
	/// part pointing to its owner, or the enemy itself. knifed is set before damagePerson, and the
	/// hit marker only appears when damagePerson returns true. Players take 200 damage credited to
	/// the ButterflyKnife, and only in multiplayer.
	/// </summary>
	private void DamageFromWeaponStab() {
		gunSounds1.pitch = Random.Range(0.98f, 1.02f);
		gunSounds1.volume = 1;	
		gunSounds1.clip = currentGunStats[mCurrentWeaponIndex].shootSound;
		gunSounds1.Play();
	
		RaycastHit hit;
		Vector3 origin = cameraTransform.position;
		Vector3 direction = cameraTransform.forward;

		if (Physics.Raycast(origin, direction, out hit, 2.4f, (int) aimMask)) { 
			if (hit.collider.gameObject.CompareTag("Enemy")) {
				EnemyBodyPartScript bodyPart = hit.collider.gameObject.GetComponent<EnemyBodyPartScript>();
				EnemyScript enemy = null;
				if (bodyPart) {
					enemy = bodyPart.enemyScript;
				}
				else {
					enemy = hit.collider.gameObject.GetComponent<EnemyScript>();
				}
				
				if (enemy) {
					enemy.knifed = true;
					
					if (enemy.damagePerson(200, hit.point, direction, 0, true, gameObject)) {
						GameManager.Instance.showHitMarker(hit.point, new Color(), 1);
					}
				}
			}
			else if (hit.collider.gameObject.CompareTag("Player")) {
				PlayerscriptReference playerScriptReference = hit.collider.GetComponent<PlayerscriptReference>();
				
				if (GameManager.multiplayer && playerScriptReference && playerScriptReference) {
					playerScriptReference.playerScript.Knifed();
					playerScriptReference.playerScript.hurt(200, transform, hit.point, false, WeaponType.ButterflyKnife);
				}
			}
		}
	}

	private void Shoot() {
		// The butterfly knife bypasses CanShoot and ammo handling completely and uses the stab
		// path instead.
		if (currentGunStats[mCurrentWeaponIndex].weaponType == WeaponType.ButterflyKnife) {
			WeaponStab();
			return;
		}
	
		if (!CanShoot(true)) {
			return;
		}
		
		semiAutoShotQueued = false;
		shouldShootAfterSprint = false;
		
		// shotsInCurrentBurst drives the falling pitch in PlayGunSound.
		shotsInCurrentBurst++;
	
		float trueSpread = spread * Mathf.Deg2Rad;
		// Spread in degrees becomes a random x and y offset within ±sin(spread) on a forward unit
		// z. At 2° that is ±0.035, roughly ±2° on each axis.
		Vector3 directionInaccuracy = new Vector3(Random.Range(-Mathf.Sin(trueSpread),Mathf.Sin(trueSpread)), Random.Range(-Mathf.Sin(trueSpread), Mathf.Sin(trueSpread)), 1);

        // Bullets start 0.3 units in front of the camera.
        Vector3 bulletStartPos = cameraTransform.position + cameraTransform.rotation * Vector3.forward * 0.3f;
        
		Vector3 bulletDir = cameraTransform.rotation * directionInaccuracy;
		bool didFire = FireBullet(GameManager.Instance.GetAvailableBullet(), currentGunStats[mCurrentWeaponIndex].maxDamage, bulletStartPos, bulletDir, true);
		
		// Recoil, effects and ammo use apply only when FireBullet reports that a bullet actually
		// went out. isChamberClear below is cleared either way.
		if (didFire) {
			ProcessBulletFired();
		}
	
		// Chamber has been rounded
		isChamberClear = false;
		
		if (!currentGunStats[mCurrentWeaponIndex].semiAuto) {
			// Automatic weapons schedule the next fire check one RPM interval later, plus 1 ms.
			Invoke("HandleShootingCheck", 60/currentGunStats[mCurrentWeaponIndex].RPM + 0.001f);
		}
		
		if (MULTIPLAYER) {
			// For shotguns, or when several shots fall inside one network tick, the recorded
			// direction becomes plain camera forward. The spread is sent alongside it.
			if (currentGunStats[mCurrentWeaponIndex].projectilesPerShot > 1 || bulletsShotSinceLastTick > 0) {
				bulletDir = cameraTransform.forward;
			}
			
			// bulletsShotSinceLastTick accumulates every projectile until the network sync
			// consumes it.
			bulletsShotSinceLastTick += currentGunStats[mCurrentWeaponIndex].projectilesPerShot;
			lastBulletShotDirection = bulletDir;
			lastBulletShotPosition = bulletStartPos;
			lastBulletShotSpread = spread;
		}
	}	
	
	private void StartSprinting() {
		actuallySprinting = true;
			
		fullSprint = false;
		// Cancelling first prevents an earlier pending FullSprint from promoting a new sprint
		// before its own 0.3 s ramp is over.
		CancelInvoke("FullSprint");
		Invoke("FullSprint", 0.3f);
	}
	
	private void FullSprint() {
		fullSprint = true;
	}
	
	public void StopSprinting() {
		fullSprint = false;
		sprinting = false;
		actuallySprinting = false;
		// timeSinceStoppedSprinting restarts at zero so code that measures the time since the
		// sprint ended starts counting from now.
		timeSinceStoppedSprinting = 0;
	}
	
	/// <summary>
	/// The gun's local rotation chases a target built from mouse sway, movement sway, jump and
	/// landing dips, recoil and bob. It is never set directly, so every change is smoothed.
	/// </summary>
	private void handleGunRotation() {
		if (!localPlayer()) return;
		
		// Values that affect how the gun will bob.
		float bobbingAmount = 0.01f; 
		float bobbingSpeed = 6f;
		
		// Recoil pitch decays toward zero at rate 13 per second.
		gunRecoilZ = Mathf.Lerp(gunRecoilZ, 0, Time.deltaTime * 13);

		float gunSwayPitch = mouseDelta.y * gunSwayAmount * 1.5f;
		float gunSwayRoll = 0;

		float gunSwayYaw = mouseDelta.x * gunSwayAmount * -3f;
		// Horizontal speed only; the vertical velocity is left out.
		float horizontalSpeed = CalculateHorizontalVelocityMagnitude();
		
		float aimingMult = 1;
		if (aimingDownSights) {
			aimingMult = 0.3f;
		}
		
		if (horizontalSpeed > 0.1f) {
			gunSwayYaw += currentGunLeftRightMovementSway;
			// Sway follows the sine of the angle between the camera yaw and the movement heading.
			// Pure strafing at 3.75 units per second gives ±3.75 (×0.3 when aiming), and moving
			// straight forward gives 0. The previous frame's value is added to yaw before this
			// update.
			currentGunLeftRightMovementSway = Mathf.Lerp(currentGunLeftRightMovementSway, Mathf.Sin((cameraTransform.eulerAngles - Quaternion.LookRotation(controller.velocity).eulerAngles).y * Mathf.Deg2Rad) * horizontalSpeed * aimingMult, Time.deltaTime * 20);
		} else {
			currentGunLeftRightMovementSway = Mathf.Lerp(currentGunLeftRightMovementSway, 0, Time.deltaTime * 20);
		}
		
		gunSwayPitch = Mathf.Clamp(gunSwayPitch, -maxGunSwayAmount * 2f, maxGunSwayAmount * 2f);
		gunSwayRoll = Mathf.Clamp(gunSwayRoll, -maxGunSwayAmount, maxGunSwayAmount);
		gunSwayYaw = Mathf.Clamp(gunSwayYaw, -maxGunSwayAmount * 1.1f, maxGunSwayAmount * 1.1f);
		
		if (aimingDownSights) {
			gunSwayPitch *= 0.25f;
			gunSwayRoll *= 0.25f;
			gunSwayYaw *= 0.25f;
		}
		
		if (timeSinceJumped <= 0.2f) {
			// Jump dip runs from +20 at takeoff through 15 at 0.1 s to 0 at 0.2 s, falling
			// quadratically.
			gunSwayPitch += 20 - (timeSinceJumped * timeSinceJumped) / 0.04f * 20;
		}
		
		// A landing is detected when the last vertical velocity was below −0.9 and the controller
		// has almost stopped vertically within 1.5 s of a jump. It adds a 40-degree dip.
		if (lastControllerVelocity.y < -0.9f) {
			if (Mathf.Abs(controller.velocity.y) < 0.25f && timeSinceJumped < 1.5f) {
				gunSwayPitch += 40;
			}
		}
		
		// Roll is derived from the already clamped and scaled yaw, so it stays within ±0.55 ×
		// maxGunSwayAmount.
		gunSwayRoll = gunSwayYaw * -0.5f;
		
		gunSway = Vector3.Lerp(gunSway, new Vector3(gunSwayPitch, gunSwayRoll, gunSwayYaw), Time.deltaTime * 20);
			
		
		bobbingAmount = 0.4f;
		bobbingSpeed = 3f;
		
		if (walking) {
			bobbingAmount = 0.4f;
			bobbingSpeed = 9f;
		}
		
		// Aiming down sights takes precedence over sprinting, so sprint bob never applies while
		// aiming.
		if (aimingDownSights) {
			bobbingAmount = 0.05f;
			bobbingSpeed = 4f;
		} else if (actuallySprinting) {
			bobbingAmount = 6;
			bobbingSpeed = 10;
		}
		
		float gunSwayLerpMult = 15;
		// Weapon switching uses a slower follow rate of 9, raised to 13 by FastSwitching or Haste,
		// so the incoming gun eases into place.
		if (switchingWeapon || timeSinceLastActualWeaponSwitch < 0.25f) {
			gunSwayLerpMult = 9;
			
			if (HasPerk(PerkManager.Perk.FastSwitching) || currentKillstreak == KillstreakManager.Killstreak.Haste) {
				gunSwayLerpMult = 13;
			}
		}
		
		float gunBob = Mathf.Sin(Time.time * bobbingSpeed) * bobbingAmount;
		
		// Recoil kick and the bob are added after the lerped sway, so they are not smoothed a second
		// time by the sway lerp.
		Quaternion newRotation = Quaternion.Euler(gunTargetEulerAngles.x + gunSway.x + gunRecoilZ, gunTargetEulerAngles.y + gunSway.y + gunBob, gunTargetEulerAngles.z + gunSway.z);
		
		gunRotationBeforeCam = Quaternion.Euler(currentGunStats[mCurrentWeaponIndex].gunTransform.localRotation.eulerAngles);
		
		// smoothDeltaTime keeps the follow rate from jerking on uneven frames.
		currentGunStats[mCurrentWeaponIndex].gunTransform.localRotation = Quaternion.Lerp(gunRotationBeforeCam, newRotation, Time.smoothDeltaTime * gunSwayLerpMult);
		}
	
	private void handleMovement() {
		if (!localPlayer()) return;
		
		// Step spacing shortens with speed: speed 4 gives 0.85/2 = 0.425 s. At zero speed the
		// float division gives infinity, so the footstep check never passes.
		float footstepDelay = 0.85f / Mathf.Sqrt(CalculateHorizontalVelocityMagnitude());
		
		// The local moveDirection is the world-space velocity. The field this.moveDirection only
		// records which input directions are held, as local unit axes.
		Vector3 moveDirection = Vector3.zero;
		Vector3 extraEffectsVelocity = Vector3.zero;
		
		this.moveDirection = Vector3.zero;
		
		float localSpeedMult = 0.75f;
		if (MULTIPLAYER) {
			localSpeedMult = 0.75f;
			if (overpowered) {
				localSpeedMult = 0.85f;
			}
		}
		
		bool grounded = IsGrounded();
		if (timeSinceJumped > 0.5f) {
			// Jump penalty recovers at 0.5 per second once 0.5 s have passed since the jump. From
			// 0.6 it takes 0.8 s to return to 1.
			jumpMovementMult = Mathf.Min(jumpMovementMult + Time.deltaTime * 0.5f, 1);
		}
		
		// In a vehicle the controller isn't moved at all. Typing or a finished match only blocks
		// input, so gravity still applies.
		if (!GlobalVehicleCamera.Instance.inUse) {
			if (!Chatbox.Instance.isTyping && !GameManager.Instance.matchOver) {				
				float maxSpeed = 5f * localSpeedMult;

				if (Input.GetKey("w") || (mobile && CrossPlatformInputManager.GetAxis("Vertical") > 0.1f)) {
					// A held mobile sprint button suppresses ordinary forward input, because the
					// sprint block below adds the forward motion itself.
					if (!SprintButtonToggle.singleton.isEnabled || (SprintButtonToggle.singleton.isEnabled && !isSprintButtonPressed)) {
						float headingRadians = Mathf.Deg2Rad * desiredCameraRotation.y;
						float horizontalMovementMult = 1;
						
						if (mobile) {
							horizontalMovementMult = Mathf.Abs(CrossPlatformInputManager.GetAxis("Vertical"));
						}
					
						// Forward speed is 5 × 0.75 = 3.75, and the sin/cos of the camera yaw give
						// the x and z of the heading. Backward uses 4 and strafing 4.5, each
						// scaled the same way.
						moveDirection += new Vector3(Mathf.Sin(headingRadians) * 5f * horizontalMovementMult * localSpeedMult, 0, Mathf.Cos(headingRadians) * 5f * horizontalMovementMult * localSpeedMult);
						this.moveDirection += Vector3.forward;
					}
				} else if (Input.GetKey("s") || (mobile && CrossPlatformInputManager.GetAxis("Vertical") < -0.1f)) {
					if (!SprintButtonToggle.singleton.isEnabled || (SprintButtonToggle.singleton.isEnabled && !isSprintButtonPressed)) {
						float headingRadians = Mathf.Deg2Rad * (desiredCameraRotation.y + 180);
						float horizontalMovementMult = 1;
						
						if (mobile) {
							horizontalMovementMult = Mathf.Abs(CrossPlatformInputManager.GetAxis("Vertical"));
						}
						
						moveDirection += new Vector3(Mathf.Sin(headingRadians) * 4f * horizontalMovementMult * localSpeedMult, 0, Mathf.Cos(headingRadians) * 4f * horizontalMovementMult * localSpeedMult);
						this.moveDirection += Vector3.back;
					}
				}
				
				if (Input.GetKey("a") || (mobile && CrossPlatformInputManager.GetAxis("Horizontal") < -0.1f)) {
					float headingRadians = Mathf.Deg2Rad * (desiredCameraRotation.y - 90);
					float horizontalMovementMult = 1;
					
					if (mobile) {
						// Mobile strafing reaches full speed at about 72% stick deflection because
						// of the 1.4 factor and clamp.
						horizontalMovementMult = Mathf.Clamp(Mathf.Abs(CrossPlatformInputManager.GetAxis("Horizontal")) * 1.4f, 0, 1);
					}
					
					moveDirection += new Vector3(Mathf.Sin(headingRadians) * 4.5f * horizontalMovementMult * localSpeedMult, 0, Mathf.Cos(headingRadians) * 4.5f * horizontalMovementMult * localSpeedMult);
					this.moveDirection += Vector3.left;
				} else if (Input.GetKey("d") || (mobile && CrossPlatformInputManager.GetAxis("Horizontal") > 0.1f)) {
					float headingRadians = Mathf.Deg2Rad * (desiredCameraRotation.y + 90);
					float horizontalMovementMult = 1;
					
					if (mobile) {
						horizontalMovementMult = Mathf.Clamp(Mathf.Abs(CrossPlatformInputManager.GetAxis("Horizontal")) * 1.4f, 0, 1);
					}
					
					moveDirection += new Vector3(Mathf.Sin(headingRadians) * 4.5f * horizontalMovementMult * localSpeedMult, 0, Mathf.Cos(headingRadians) * 4.5f * horizontalMovementMult * localSpeedMult);
					this.moveDirection += Vector3.right;
				}
		        if (mobile) {
		            // Mobile sprint is requested by pushing the stick past 0.8 without the toggle,
		            // or by holding the sprint button with it.
		            if ((!SprintButtonToggle.singleton.isEnabled && CrossPlatformInputManager.GetAxis("Vertical") > 0.8f) || (SprintButtonToggle.singleton.isEnabled && isSprintButtonPressed)) {
						if (SprintButtonToggle.singleton.isEnabled && isSprintButtonPressed) {
							float headingRadians = Mathf.Deg2Rad * desiredCameraRotation.y;
							float horizontalMovementMult = 1;

							moveDirection += new Vector3(Mathf.Sin(headingRadians) * 5f * horizontalMovementMult * localSpeedMult, 0, Mathf.Cos(headingRadians) * 5f * horizontalMovementMult * localSpeedMult);
							this.moveDirection += Vector3.forward;
						}
	
						// Sprint also needs walking from the previous frame, no aiming, no pending
						// shot, and enough time since the last shot. That time is max(0.25,
						// 72/RPM): RPM 600 gives 0.25 s and RPM 200 gives 0.36 s.
						if (walking && timeSinceLastShot >= Mathf.Max(0.25f, 72f/currentGunStats[mCurrentWeaponIndex].RPM) && !aimingDownSights && !shouldShootAfterSprint) {
							bool allowSprint = true;
							// On the frame the toggle button is first pressed, an ongoing reload
							// is cancelled unless the perk allows sprint reloading. Later frames
							// instead just refuse to sprint while reloading.
							if (SprintButtonToggle.singleton.isEnabled && !sprintButtonPressedBefore) {
								if (gunReloading && !HasPerk(PerkManager.Perk.SprintWhileReloading)) {
									cancelReload();
								}
							} else {
								if (gunReloading && !HasPerk(PerkManager.Perk.SprintWhileReloading)) {
									allowSprint = false;
								}
							}
							
							if (allowSprint && !actuallySprinting) {
								StartSprinting();
							}
						}else if (actuallySprinting) {
							StopSprinting();
						}
					
						// sprinting stays true whenever sprint is requested, even when
						// actuallySprinting is held off.
						sprinting = true;
						
					} else {
						sprinting = false;
		
						if (actuallySprinting) {
							StopSprinting();
						}
					}
		        }
				
				if (timeSinceJumped > 0.2f) {
					moveDirection *= jumpMovementMult;
				}
				
				// Combined keys can exceed the walk speed, e.g. forward 3.75 plus strafe 3.375
				// gives about 5.04; rebuilding the vector from its angle with magnitude capped at
				// maxSpeed (3.75 here) keeps diagonal movement no faster than straight movement.
				float angle = Mathf.Atan2(moveDirection.z, moveDirection.x);
				float cappedMagnitude = Mathf.Min(moveDirection.magnitude, maxSpeed);
				
				moveDirection = new Vector3(Mathf.Cos(angle) * cappedMagnitude, 0, Mathf.Sin(angle) * cappedMagnitude);
			}
			
			// These are stored for edge detection on the next call, such as the first-press check
			// for the sprint button.
			verticalJoystickAxisBefore = CrossPlatformInputManager.GetAxis("Vertical");
			sprintButtonPressedBefore = isSprintButtonPressed;
			
			if (controller.isGrounded) {
				timeSinceGrounded = 0;
				
				// A small downward speed while grounded keeps the controller pressed onto the
				// ground. In the air, gravity adds −20 units per second squared.
				ySpeed = -0.1f;
				
			} else {
				timeSinceGrounded += Time.deltaTime;
				
				ySpeed += -20f * Time.deltaTime;
			}
			
			if (jumped) {
				timeSinceJumped = 0;
				jumped = false;
				
				// Jump speed is 5.8, or 7 with Haste. Unless overpowered, jumping also cuts air
				// control to 60%.
				ySpeed = 5.8f;
				
				if (currentKillstreak == KillstreakManager.Killstreak.Haste) {
					ySpeed = 7f;
				}
				
				extraEffectsVelocity.x = moveDirection.x;
				extraEffectsVelocity.z = moveDirection.z;
				
				if (!overpowered) {
					jumpMovementMult *= 0.6f;
				}
			}
				
			// From here moveDirection is a per-frame displacement. Its y holds the per-second
			// ySpeed, while the actual move below uses ySpeed × deltaTime.
			moveDirection *= Time.deltaTime;

			moveDirection *= movementSpeedMultiplier;

			moveDirection.y = ySpeed;
			// Movement starts from the controller's last velocity and blends toward the input. It
			// follows at rate 40 while keys are held and at 7.5 when none are, so stopping slides.
			// Between 0.2 and 0.5 s after a jump the blend is skipped and momentum carries.
			extraEffectsVelocity = controller.velocity * Time.deltaTime;
			
			
			float lerpModifierToMoveDirection = 40;
			if (moveDirection.x == 0 && moveDirection.z == 0) {
				lerpModifierToMoveDirection = 7.5f;
			}

			// Steepness is estimated as asin(1 − normal.y). With normal.y 0.2 that is about 53°.
			// Beyond slopeLimit, the player is pushed outward along the surface and downward.
			if (Mathf.Asin(1f - lastControllerSlopeNormal.y) * Mathf.Rad2Deg > controller.slopeLimit) {
				moveDirection += new Vector3(lastControllerSlopeNormal.x, -lastControllerSlopeNormal.y, lastControllerSlopeNormal.z) * Time.deltaTime;
			}
			
			if (timeSinceJumped > 0.5f || timeSinceJumped < 0.2f) {
				extraEffectsVelocity.x = Mathf.Lerp(extraEffectsVelocity.x, moveDirection.x, Time.deltaTime * lerpModifierToMoveDirection);
				extraEffectsVelocity.z = Mathf.Lerp(extraEffectsVelocity.z, moveDirection.z, Time.deltaTime * lerpModifierToMoveDirection);
			}

			extraEffectsVelocity.y = ySpeed * Time.deltaTime;
			
			controller.Move(extraEffectsVelocity);
		}
		
		float effectsMagnitude = 0;
		float range = 0;
		// No horizontal input stops footsteps and clears walking, which handleGunRotation and the
		// sprint check read.
		if (moveDirection.x == 0 && moveDirection.z == 0) {
			timer = 0;
			walking = false;
			effectsMagnitude = 0;
			
			if (mainAudioSource.isPlaying) {
				mainAudioSource.Stop(); // Just stop
			}
		} else {
			if (timeSinceLastFootstepSound >= footstepDelay && controller.isGrounded) {
				timeSinceLastFootstepSound = 0;
				mainAudioSource.clip = AudioManager.Instance.getRandomSoundFromArray(AudioManager.Instance.grassFootsteps);
				mainAudioSource.volume = 0.5f;
				mainAudioSource.Play();
				mainAudioSource.loop = false;
			}
			
			walking = true;
			
			effectsMagnitude = Mathf.Sin(Time.time * bobbingSpeed); // Calculate the effectsMagnitude of the effects. Goes from -1 to 1
		}
		
		float cameraTransformLerpSpeed = 10f;
		
		if (effectsMagnitude != 0) {
			// Bob height scales with this frame's displacement clamped to 1. At 3.75 units per
			// second and 60 fps that is about 0.0625, so bob stays small.
			range = effectsMagnitude * bobbingAmount; // How far it will move, from the original camPosition
			float clampedMagnitude = extraEffectsVelocity.magnitude;
			clampedMagnitude = Mathf.Clamp(clampedMagnitude, 0, 1);
			range = clampedMagnitude * range;
			
			cameraTransformLerpSpeed = 10;
			if (timeSinceCrouchSwitch < 0.3f) {
				cameraTransformLerpSpeed = 5.5f;
			}
			
			// Only y is eased, toward the original height plus the bob. x and z keep any recoil
			// kick. A recent crouch switch slows the follow to 5.5.
			finalCameraTransformLocalPosition = Vector3.Lerp(finalCameraTransformLocalPosition, new Vector3(finalCameraTransformLocalPosition.x, originalCamPosition.y + range, finalCameraTransformLocalPosition.z), Time.deltaTime * cameraTransformLerpSpeed);
		} else {
			cameraTransformLerpSpeed = 5;
			if (timeSinceCrouchSwitch < 0.3f) {
				cameraTransformLerpSpeed = 5.5f;
			}
			
			finalCameraTransformLocalPosition = Vector3.Lerp(finalCameraTransformLocalPosition, new Vector3(finalCameraTransformLocalPosition.x, originalCamPosition.y, finalCameraTransformLocalPosition.z), Time.deltaTime * cameraTransformLerpSpeed);
		}
	}
	
	
	public void Flash(float time) {
		FlashScript.singleton.Flash(time);
	}

	/// <summary>
	/// A knife attack is refused while already knifing, throwing a grenade, in a vehicle or dead.
	/// Random.Range(1, 4) on ints picks one of three attack triggers, shared by the arms and the
	/// knife animators.
	/// </summary>
	public void Knife() {
		if (knifing || throwingGrenade || GlobalVehicleCamera.Instance.inUse || _health <= 0) {
			return;
		}
		
		knifing = true;
		
		knifeArmsModel.SetActive(true);
		disableGunRenderers(false);
		
		string attackAnimationName = "Knife" + string.Empty + Random.Range(1, 4);
		
		knifeArmsAnimator.SetTrigger(attackAnimationName);
		knifeAnimator.SetTrigger(attackAnimationName);
		 
		float speedMult = 1;
		
		if (HasPerk(PerkManager.Perk.FasterKnife)) {
			speedMult = 1.5f;
		}
		
		knifeAnimator.speed = speedMult;
		knifeArmsAnimator.speed = speedMult;
		
		// With FasterKnife the arms hide after 0.5 s and damage lands after about 0.21 s.
		Invoke("disableKnifeArms", 0.75f / speedMult);
		
		Invoke("DamageWithKnife", 0.32f / speedMult);
		
		if (MULTIPLAYER) {
			// Unlike the butterfly stab, this melee RPC also targets the sender.
			mPhotonView.RPC("mpMeleeAnimation", PhotonTargets.All);
		}
	}
	
	
	/// <summary>
	/// Shares its hit handling with DamageFromWeaponStab. This version reaches 2.65 units instead
	/// of 2.4, credits WeaponType.KNIFE, and plays no sound, so changes to either should be
	/// mirrored.
	/// </summary>
	private void DamageWithKnife() {
		RaycastHit hit;
		Vector3 origin = cameraTransform.position;
		Vector3 direction = cameraTransform.forward;

		if (Physics.Raycast(origin, direction, out hit, 2.65f, (int) aimMask)) { 
			if (hit.collider.gameObject.CompareTag("Enemy")) {
				EnemyBodyPartScript bodyPart = hit.collider.gameObject.GetComponent<EnemyBodyPartScript>();
				EnemyScript enemy = null;
				if (bodyPart) {
					enemy = bodyPart.enemyScript;
				}
				else {
					enemy = hit.collider.gameObject.GetComponent<EnemyScript>();
				}
				
				if (enemy) {
					enemy.knifed = true;
					
					if (enemy.damagePerson(200, hit.point, direction, 0, true, gameObject)) {
						GameManager.Instance.showHitMarker(hit.point, new Color(), 1);
					}
				}
			}
			else if (hit.collider.gameObject.CompareTag("Player")) {
				PlayerscriptReference playerScriptReference = hit.collider.GetComponent<PlayerscriptReference>();
				
				if (GameManager.multiplayer && playerScriptReference && playerScriptReference) {
					playerScriptReference.playerScript.Knifed();
					playerScriptReference.playerScript.hurt(200, transform, hit.point, false, WeaponType.KNIFE);
				}
			}
		}
	}
}

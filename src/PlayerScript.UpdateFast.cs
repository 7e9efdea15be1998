/*
 * Runs one frame of a player's per-frame logic and, separately, sends a ban request to a web
 * script. UpdateFast first does bookkeeping shared by every player: timers, velocity, health regen
 * and the client tick. In multiplayer it then syncs names and handles master-client failover, and
 * for remote players it drives interpolation, name tags, skins and death visuals. For a living
 * local player it computes camera shake, gun sway, recoil, spread, scope display and movement
 * speed, then writes the final positions. For a dead player it counts time dead, asks the master
 * client for a spawn point, and respawns or reloads the scene. BanPlayer is a coroutine that posts
 * a ban request, reports the reply in chat and closes the connections of matching players.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using CodeStage.AntiCheat.ObscuredTypes;
using Photon;

public partial class PlayerScript : Photon.MonoBehaviour
{
  /// <summary>
  /// Per-frame driver for this player. Later steps read values that earlier steps set in the same
  /// call, such as actualCameraRecoilAdd, currentCameraUpShake and spread, so the order of the
  /// sections matters.
  /// </summary>
  private void UpdateFast()
  {
    // Runs before any timers advance, so first-frame setup sees the initial values.
    this.ProcessFirstUpdate();
    if (this.localPlayer())
      this.FixSwitchWeaponScreenGlitch();
    // Counts every call, including calls made while dead or paused.
    ++this.updatesSinceInit;
    // A negative timeSinceStart acts as a hold: the timer only advances once it has been set to
    // zero or above.
    if (this.timeSinceStart >= 0f)
      this.timeSinceStart += Time.deltaTime;
    this.CalculateMovingVelocity();
    if (this.localPlayer())
      this.handleHurtMarker();
    // Advanced before HandleHealthRegen so regen sees this frame's time since damage.
    this.timeSinceDamaged += Time.deltaTime;
    this.HandleHealthRegen();
    this.ClientTick();
    if (this.MULTIPLAYER)
    {
      this.HandleCustomPropertiesCheck();
      if (PhotonNetwork.isMasterClient && this.isMine)
        this.ProcessMPTeamBalancing();
      // Checks for a renamed Photon player at most every 0.5 seconds instead of every frame.
      if ((double) Time.time - (double) this.timeNameChangeChecked >= 0.5)
      {
        this.timeNameChangeChecked = Time.time;
        if (this.mPhotonPlayer.name != this.username)
          this.UsernameChanged(this.mPhotonPlayer.name);
      }
      // Grows every frame here; the master-client check below compares it against 5 seconds.
      this.timeSinceUpdatedPing += Time.deltaTime;
      if (this.isMine)
      {
        this.HandleMultiplayerErrorChecks();
      }
      else
      {
        // When the remote player who is master client has gone more than 5 seconds without a ping
        // update, a new master client is looked for.
        if (this.mPhotonPlayer.isMasterClient && this.timeSinceUpdatedPing > 5f)
          this.FindNewMasterClient();
        this.mpHandleHurt();
        this.HandleUpperBodyWeight();
        // For a dead remote player, the mesh is hidden only after the death animation has played,
        // and the position can be pinned to forcedPosition.
        if (this.mpHealth <= 0f)
        {
          if (this.isHumanMeshVisible && this.mpDeathAnimationPlayed)
            this.ShowHideHumanMesh(false);
          if (this.forcePosition)
            this.transform.position = this.forcedPosition;
          this.mpNameTag.HideAll();
        }
        else
        {
          // The respawn wait ends once the player has moved away from deathPosition, or 2 seconds
          // after mpRespawnTime, whichever comes first. The animation is then reset.
          if (this.waitingForNewRespawnPosition && (this.transform.position != this.deathPosition || (double) Time.time - (double) this.mpRespawnTime > 2.0))
          {
            this.resetHumanMeshAnimation();
            this.waitingForNewRespawnPosition = false;
          }
          this.LerpServerVariables();
          this.HandleNameTagShowing();
          if (!this.isHumanMeshVisible)
            this.resetHumanMeshAnimation();
          this.ProcessNonLocalMPShootingEffects();
          // Swaps the skin only when this player's team relation to the local player has changed
          // since the last skin update.
          if ((UnityEngine.Object) GameManager.playerScript && this.isTeammateSkin != this.IsPlayerOnTeam(GameManager.playerScript, this))
            this.UpdateSkin(this.IsPlayerOnTeam(GameManager.playerScript, this));
        }
        // Runs for every remote player, alive or dead.
        this.IncrementNonLocalMPPlayerVariables();
      }
    }
    if (this._health > 0f)
    {
      // In single player a pause freezes this whole block; in multiplayer it keeps running.
      if (!GameManager.paused || this.MULTIPLAYER)
      {
        if (this.localPlayer())
        {
          float magnitude = this.CalculateHorizontalVelocityMagnitude();
          // Converts the controller velocity to a heading in degrees (57.29578 is 180/π). The
          // animator's MoveAngle is the camera yaw minus this heading, so the legs animate
          // relative to where the player looks.
          float moveHeading = Mathf.Atan2(this.controller.velocity.x, this.controller.velocity.z) * 57.29578f;
          float animAngle = this.normalizeAngle(this.cameraTransform.eulerAngles.y - moveHeading);
          this.localHumanMeshParent.localEulerAngles = new Vector3(0.0f, this.cameraTransform.localEulerAngles.y, 0.0f);
          this.localHumanMesh.SetFloat("Speed", magnitude);
          this.localHumanMesh.SetFloat("MoveAngle", animAngle);
          this.fullLocalHumanMeshParent.localEulerAngles = new Vector3(0.0f, this.cameraTransform.localEulerAngles.y, 0.0f);
          this.fullLocalHumanMesh.SetFloat("Speed", magnitude);
          this.fullLocalHumanMesh.SetFloat("MoveAngle", animAngle);
          // Forces health down by 1000 when the local player is still alive but multiplayer state
          // says it should not be. Damager ID 999 is recorded first.
          if (this.MULTIPLAYER && !this.shouldBeAlive && this._health > 0f)
          {
            this.setLastDamagerID(999);
            this.health -= 1000f;
          }
          // Plays the knife's idle flourish only when no trick has run for 5 s, no stab for 2 s
          // and no flourish for 10 s. It then passes a 1-in-50 random roll each frame.
          if (this.weapon == PlayerScript.WeaponType.ButterflyKnife && (double) Time.time - (double) this.timeLastDidTrick > 5.0 && ((double) Time.time - (double) this.timeLastDidWeaponStab > 2.0 && (double) Time.time - (double) this.timeLastDidIdleInBetween > 10.0) && UnityEngine.Random.Range(0, 50) == 2)
          {
            this.timeLastDidIdleInBetween = Time.time;
            this.currentGunStats[this.mCurrentWeaponIndex].gunAnimator.SetTrigger("IdleInBetween");
          }
          // Takes the camera delta from whichever arm model is active: grenade first, then knife,
          // then the gun's customize script. It then adds last frame's recoil offset.
          if (this.grenadeThrowModel.activeSelf)
            this.finalActualCameraLocalEulerAngles = this.grenadeThrowScript.GetCameraDelta();
          else if (this.knifeArmsModel.activeSelf)
            this.finalActualCameraLocalEulerAngles = this.knifeScript.GetCameraDelta();
          else if (this.currentGunStats[this.mCurrentWeaponIndex].gunCustomizeScript)
            this.finalActualCameraLocalEulerAngles = this.currentGunStats[this.mCurrentWeaponIndex].gunCustomizeScript.GetCameraDelta();
          this.finalActualCameraLocalEulerAngles += this.actualCameraRecoilAdd;
          // Undoes the up-shake added at the end of the previous call, so the rotation lerp below
          // starts from the unshaken rotation.
          if (this.currentCameraUpShake != 0f)
            this.cameraTransform.localEulerAngles = this.cameraTransform.localEulerAngles + new Vector3(-this.currentCameraUpShake, 0.0f, 0.0f);
          if (!GlobalVehicleCamera.Instance.inUse && this.shouldBeAlive)
          {
            // Alpha is 1 − 1.5 × health/maxHealth, clamped at 0. Example: 50/100 gives 0.25, and
            // anything above two-thirds health gives 0. The overlay component is toggled only when
            // the alpha crosses zero.
            GameManager.Instance.bloodScreenOverlay.color = new Color(1f, 1f, 1f, Mathf.Max(0.0f, (float) (1.0 - (double) (float) this._health / (double) (float) this.maxHealth * 1.5)));
            if (GameManager.Instance.bloodScreenOverlay.color.a == 0f && GameManager.Instance.bloodScreenOverlay.enabled)
              GameManager.Instance.bloodScreenOverlay.enabled = false;
            else if (GameManager.Instance.bloodScreenOverlay.color.a != 0f && !GameManager.Instance.bloodScreenOverlay.enabled)
              GameManager.Instance.bloodScreenOverlay.enabled = true;
          }
          this.handleMovement();
          // Once 0.2 s have passed since the last shot, a gun that needs its chamber cleared
          // starts clearing it, unless it is already clear or clearing.
          if ((double) this.timeSinceLastShot > 0.200000002980232 && this.currentGunStats[this.mCurrentWeaponIndex].requiresClearChamber && (!this.isChamberClear && !this.clearingChamber))
            this.ClearChamber();
          // The scope texture eases toward its rest scale, position and rotation every frame,
          // whether or not the player is aiming.
          if (this.currentGunStats[this.mCurrentWeaponIndex].useScopeTexture)
          {
            this.scopeTextureTransform.localScale = Vector3.Lerp(this.scopeTextureTransform.localScale, this.originalScopeTextureScale, Time.deltaTime * 10f);
            this.scopeTextureTransform.localPosition = Vector3.Lerp(this.scopeTextureTransform.localPosition, this.targetScopeTexturePosition, Time.deltaTime * 6f);
            this.scopeTextureTransform.localRotation = Quaternion.Lerp(this.scopeTextureTransform.localRotation, this.targetScopeTextureRotation, Time.deltaTime * 6f);
            if (this.actuallyAimingDownSights && !this.gunReloading && !this.throwingGrenade && !this.knifing)
            {
              // The scope overlay and the gun-hiding wait until aiming has lasted more than 0.15
              // s, so they don't flash in during the raise.
              if ((double) this.timeSinceAimingDownSights > 0.150000005960464)
              {
                if (!this.currentGunStats[this.mCurrentWeaponIndex].showGunWithScopeTexture)
                  this.disableGunRenderers(false);
                if (this.isScopeTextureInsideScope)
                {
                  if (!this.scopeTexture.enabled)
                    this.scopeTexture.enabled = true;
                }
                else if (this.scopeTexture.enabled)
                  this.scopeTexture.enabled = false;
                if (this.currentGunStats[this.mCurrentWeaponIndex].sightType == AttachmentManager.SightType.RifleScope)
                  this.SetScopeBlacknessTextureEnabled(true);
              }
            }
            else
            {
              // Gun renderers are left alone while throwing, knifing or using the vehicle camera,
              // since those states manage visibility elsewhere.
              if (!this.throwingGrenade && !GlobalVehicleCamera.Instance.inUse && !this.knifing)
                this.disableGunRenderers(true);
              this.timeSinceAimingDownSights = 0.0f;
              if (this.scopeTexture.enabled)
                this.scopeTexture.enabled = false;
              this.SetScopeBlacknessTextureEnabled(false);
            }
          }
          else
          {
            if (!this.throwingGrenade && !GlobalVehicleCamera.Instance.inUse && !this.knifing)
              this.disableGunRenderers(true);
            if (this.scopeTexture.enabled)
              this.scopeTexture.enabled = false;
            this.SetScopeBlacknessTextureEnabled(false);
          }
          // Head bob uses sin(time × bobSpeed × 2) × 0.5. Walking at speed 9 gives a 18 rad/s
          // oscillation, and aiming slows it to 8 rad/s.
          if (this.walking)
          {
            float bobSpeed = 9f;
            if (this.aimingDownSights)
            {
              bobSpeed = 4f;
            }
            this.cameraZ = Mathf.Sin(Time.time * bobSpeed * 2f) * 0.5f;
          }
          else
            this.cameraZ = 0.0f;
          // The recoil phase advances by max(1.5 − 15 × timeSinceLastShot, 0.3) per call. Right
          // after a shot it moves 1.5 per call, so it reaches π (clamped) on the third call.
          // Reaching π resets both the phase and maxCameraRecoilZ to zero.
          this.cameraRecoilTime += Mathf.Max((float) (1.5 - (double) this.timeSinceLastShot * 15.0), 0.3f);
          float recoilPhase = Mathf.Clamp(this.cameraRecoilTime, 0.0f, Mathf.PI);
          this.cameraRecoilZ = this.maxCameraRecoilZ * Mathf.Sin(recoilPhase);
          if (recoilPhase == Mathf.PI)
          {
            this.maxCameraRecoilZ = 0.0f;
            this.cameraRecoilTime = 0.0f;
          }
          // The sine-shaped recoil value feeds the camera offset that the next call adds to
          // finalActualCameraLocalEulerAngles.
          this.actualCameraRecoilAdd.y = this.cameraRecoilZ * 0.45f;
          this.actualCameraRecoilAdd.z = this.cameraRecoilZ * 0.45f;
          float swayAmount = 0.005f;
          float swaySpeed = 6f;
          if (this.walking)
          {
            swayAmount = 0.02f;
            swaySpeed = 15f;
          }
          // Aiming overrides walking sway, and suppression then enlarges and slows it. Example:
          // suppressedAmount 0.5 gives amount 0.0005 × 6 = 0.003 and speed 8 × 0.85 = 6.8.
          if (this.aimingDownSights)
          {
            swayAmount = 0.0005f;
            swaySpeed = 8f;
            swayAmount *= 1f + Suppression.singleton.suppressedAmount * 10f;
            swaySpeed *= 1f - Suppression.singleton.suppressedAmount * 0.3f;
          }
          else if (this.actuallySprinting)
          {
            swayAmount = 0.04f;
            swaySpeed = 18f;
          }
          else
            swayAmount *= 1f + Suppression.singleton.suppressedAmount * 1.5f;
          float swayOffset = Mathf.Sin(Time.time * swaySpeed) * swayAmount;
          float gunLerpSpeed = 10f;
          float movementSwayScale = -0.035f;
          // After the gun's recoilTime, recoilZ climbs back toward 0 at 2 units per second and
          // never goes above 0. recoilXY decays toward zero. While still inside recoilTime, the
          // gun tracks its target at speed 50.
          if (this.timeSinceLastShot > this.currentGunStats[this.mCurrentWeaponIndex].recoilTime)
          {
            gunLerpSpeed = this.recoilZ >= 0f ? 18f : 30f;
            this.recoilZ = Mathf.Min(this.recoilZ + Time.deltaTime * 2f, 0.0f);
            this.recoilXY = Vector2.Lerp(this.recoilXY, Vector2.zero, Time.deltaTime * 7f);
          }
          else
            gunLerpSpeed = 50f;
          // Base recoil decays only after one full shot interval plus 0.02 s. At 600 RPM that is
          // 0.1 + 0.02 = 0.12 s. The decay rate grows with time since the shot and with RPM.
          if ((double) this.timeSinceLastShot > 60.0 / (double) this.currentGunStats[this.mCurrentWeaponIndex].RPM + 0.0199999995529652)
            this.baseRecoilZ = Mathf.Lerp(this.baseRecoilZ, 0.0f, Time.deltaTime * 35f * this.timeSinceLastShot * this.currentGunStats[this.mCurrentWeaponIndex].RPM / 600f);
          // Overrides the recoil-based lerp speed during the first 0.1 s of aiming. The
          // weapon-switch check after it overrides again, so switching takes priority.
          if (this.aimingDownSights && this.timeSinceAimingDownSights < 0.1f)
            gunLerpSpeed = this.HasPerk(PerkManager.Perk.AimFaster) || this.currentKillstreak == KillstreakManager.Killstreak.Haste ? 38f : 25f;
          if (this.timeSinceLastActualWeaponSwitch < 0.25f)
            gunLerpSpeed = this.HasPerk(PerkManager.Perk.FastSwitching) || this.currentKillstreak == KillstreakManager.Killstreak.Haste ? 14f : 9f;
          // Movement sway is turned off while aiming or reloading.
          if (this.aimingDownSights || this.gunReloading)
            movementSwayScale = 0.0f;
          this.moveDirection *= 2f;
          this.currentMovementGunSway = Vector3.Lerp(this.currentMovementGunSway, this.moveDirection, Time.deltaTime * 10f);
          this.targetGunRecoilRotation = Vector3.Lerp(this.targetGunRecoilRotation, Vector3.zero, Time.deltaTime * 20f * this.timeSinceLastShot * this.currentGunStats[this.mCurrentWeaponIndex].RPM / 600f);
          this.gunRecoilRotation = Vector3.Lerp(this.gunRecoilRotation, this.targetGunRecoilRotation, Time.deltaTime * 55f * this.timeSinceLastShot * this.currentGunStats[this.mCurrentWeaponIndex].RPM / 600f);
          // The lerp factor is clamped to [0, 1] so a long frame snaps the gun to its target
          // instead of overshooting.
          this.currentGunStats[this.mCurrentWeaponIndex].gunTransform.localPosition = Vector3.Lerp(this.currentGunStats[this.mCurrentWeaponIndex].gunTransform.localPosition, new Vector3(this.targetGunPosition.x + this.recoilXY.x, this.targetGunPosition.y + swayOffset + this.recoilXY.y, this.targetGunPosition.z + this.recoilZ) + this.currentMovementGunSway * movementSwayScale, Mathf.Clamp(Time.smoothDeltaTime * gunLerpSpeed, 0.0f, 1f));
          float cameraPositionLerpSpeed = 25f;
          // For 0.3 s after a crouch change, the camera eases to its position at 5.5 instead of
          // 25, which smooths the height change.
          if ((double) this.timeSinceCrouchSwitch < 0.300000011920929)
            cameraPositionLerpSpeed = 5.5f;
          this.finalCameraTransformLocalPosition = Vector3.Lerp(this.finalCameraTransformLocalPosition, this.originalCamPosition, Time.smoothDeltaTime * cameraPositionLerpSpeed);
          // Sprint posture starts only 0.4 s after a real weapon switch. It also needs no switch
          // in progress.
          if (this.actuallySprinting && !this.switchingWeapon && (double) this.timeSinceLastActualWeaponSwitch > 0.400000005960464)
          {
            // Sprinting tries to stand up from a crouch; if toggleCrouch refuses, sprinting is
            // cancelled.
            if (this.crouching && !this.toggleCrouch(true))
              this.StopSprinting();
            Vector3 sprintOffset = this.currentGunStats[this.mCurrentWeaponIndex].sprintPositionChange;
            if (this.gunReloading)
              sprintOffset = Vector3.zero;
            // The gun target sways sideways with sin(time × 10) × 0.1 and adds the sprint offset.
            // While reloading the offset is dropped so the gun stays reachable.
            this.targetGunPosition = Vector3.Lerp(this.targetGunPosition, this.currentGunStats[this.mCurrentWeaponIndex].originalGunPosition + new Vector3(Mathf.Sin(Time.time * 10f) * 0.1f, -0.0f, 0.0f) + sprintOffset, Time.deltaTime * 25f);
            if (!this.gunReloading)
            {
              float targetYaw = this.currentGunStats[this.mCurrentWeaponIndex].originalGunEulerAngles.y;
              float rotationLerpSpeed = 6f;
              // Full sprint takes the sprint yaw and turns faster. Partial sprint keeps the
              // original yaw and takes only the sprint pitch.
              if (this.fullSprint)
              {
                rotationLerpSpeed = 10f;
                targetYaw = this.currentGunStats[this.mCurrentWeaponIndex].sprintRotationChange.y;
              }
              this.gunTargetEulerAngles = Quaternion.Lerp(Quaternion.Euler(this.gunTargetEulerAngles), Quaternion.Euler(this.currentGunStats[this.mCurrentWeaponIndex].sprintRotationChange.x, targetYaw, 0.0f), Time.deltaTime * rotationLerpSpeed).eulerAngles;
            }
            else
              this.gunTargetEulerAngles = Quaternion.Lerp(Quaternion.Euler(this.gunTargetEulerAngles), Quaternion.Euler(this.currentGunStats[this.mCurrentWeaponIndex].originalGunEulerAngles), Time.deltaTime * 20f).eulerAngles;
          }
          else
          {
            Quaternion targetRotation = Quaternion.Euler(this.currentGunStats[this.mCurrentWeaponIndex].originalGunEulerAngles);
            if (this.actuallyAimingDownSights)
              targetRotation = Quaternion.Euler(this.currentGunStats[this.mCurrentWeaponIndex].ironSightADSEulerAngles);
            this.gunTargetEulerAngles = Quaternion.Lerp(Quaternion.Euler(this.gunTargetEulerAngles), targetRotation, Time.deltaTime * 20f).eulerAngles;
          }
          // Once 1.5 shot intervals pass without firing, the burst ends and spread resets to its
          // minimum. At 600 RPM that is 60/600 × 1.5 = 0.15 s. Other recoil state is cleared at
          // the same time.
          if (this.localPlayer() && (double) Time.time - (double) this.timeShotLastBullet > 60.0 / (double) this.currentGunStats[this.mCurrentWeaponIndex].RPM * 1.5)
          {
            this.shotsInCurrentBurst = 0;
            if (this.actuallyAimingDownSights)
            {
              // When aiming, spread uses the moving minimum above a horizontal speed of 0.5. The
              // overpowered flag scales it by 0.6.
              this.spread = this.CalculateHorizontalVelocityMagnitude() <= 0.5f ? this.currentGunStats[this.mCurrentWeaponIndex].adsMinSpread : this.currentGunStats[this.mCurrentWeaponIndex].adsMinSpreadMoving;
              if (this.overpowered)
                this.spread *= 0.6f;
            }
            else
            {
              float spreadMultiplier = 1f;
              if (this.crouching)
                spreadMultiplier = 0.75f;
              if (this.overpowered)
                spreadMultiplier *= 0.6f;
              // Hip spread grows 20% per unit of horizontal speed. Example: speed 5 while crouched
              // gives hipMinSpread × 2 × 0.75. Spread doubles for 0.45 s after a jump.
              this.spread = this.currentGunStats[this.mCurrentWeaponIndex].hipMinSpread * (1f + this.CalculateHorizontalVelocityMagnitude() * 0.2f) * spreadMultiplier;
              if (this.timeSinceJumped < 0.45f)
                this.spread *= 2f;
            }
            this.gunRotationYToCamera = 0.0f;
            this.gunRotationX = Mathf.Lerp(this.gunRotationX, 0.0f, Time.deltaTime * 10f);
            this.shooting = false;
            this.gunRecoilZ = 0.0f;
            this.baseRecoilZ = 0.0f;
          }
          // The mouse delta is cleared before handleMouseMovement, so gun rotation and aim assist
          // only see this frame's input.
          this.mouseDelta = Vector2.zero;
          this.handleMouseMovement();
          this.handleGunRotation();
          this.handleAimAssisting();
          this.cameraLerpSpeed = !this.shooting ? 10f : 50f;
          this.cameraYToGunRotation = Mathf.Lerp(this.cameraYToGunRotation, this.gunRotationYToCamera, Time.deltaTime * this.cameraLerpSpeed);
          if (GlobalVehicleCamera.Instance.inUse || GameManager.Instance.hardcoreMode)
            CrosshairScript.Instance.show(false);
          // The checks run in priority order: recent firing, aiming, sprinting, then crouch or
          // walk. Example: full sprint with FasterSprinting and Haste gives 1.45 × 1.35 ≈ 1.96.
          if (this.timeSinceLastShot < 0.15f)
            this.movementSpeedMultiplier = 0.6f;
          else if (this.aimingDownSights)
          {
            this.movementSpeedMultiplier = this.HasPerk(PerkManager.Perk.MoveFasterWhileAiming) ? 0.8f : 0.6f;
          }
          else if (this.actuallySprinting)
          {
            if (this.fullSprint)
            {
              this.movementSpeedMultiplier = 1.4f;
              if (this.HasPerk(PerkManager.Perk.FasterSprinting))
                this.movementSpeedMultiplier = 1.45f;
              if (this.currentKillstreak == KillstreakManager.Killstreak.Haste)
                this.movementSpeedMultiplier *= 1.35f;
            }
            else
              this.movementSpeedMultiplier = 1f;
          }
          else
            this.movementSpeedMultiplier = !this.crouching ? 0.8f : 0.5f;
          // The crosshair gap is spread × 30, so it widens and shrinks with the spread computed
          // above.
          CrosshairScript.Instance.setTargetDistance(this.spread * 30f);
          if (!GameManager.paused)
            this.handleDesiredCameraRotation();
          this.cameraTransform.localRotation = Quaternion.Lerp(this.cameraTransform.localRotation, Quaternion.Euler(this.desiredCameraRotation), Time.smoothDeltaTime * 35f);
          // Up-shake applies only for the first 0.04 s after a shot, at 40% strength while aiming.
          // It is added here and removed again at the start of the next call's camera step.
          if (this.timeSinceLastShot < 0.04f)
          {
            float upShakeScale = 1f;
            if (this.aimingDownSights)
              upShakeScale = 0.4f;
            this.currentCameraUpShake = -this.currentGunStats[this.mCurrentWeaponIndex].cameraUpShake * upShakeScale;
          }
          else
            this.currentCameraUpShake = 0.0f;
          this.cameraTransform.localEulerAngles = this.cameraTransform.localEulerAngles + new Vector3(this.currentCameraUpShake, 0.0f, 0.0f);
          if (this.focusingOnObject)
          {
            // The focus camera moves toward a point 3.5 × focusYDistance above the target and
            // focusYDistance behind along its own facing. It turns to look at the target.
            this.effectCamera.transform.position = Vector3.Lerp(this.effectCamera.transform.position, this.focusTransform.position + new Vector3(0.0f, this.focusYDistance * 3.5f, 0.0f) + this.effectCamera.transform.rotation * Vector3.back * this.focusYDistance, Time.deltaTime * this.focusMovementSpeed);
            this.effectCamera.transform.rotation = Quaternion.Lerp(this.effectCamera.transform.rotation, Quaternion.LookRotation((this.focusTransform.position - this.effectCamera.transform.position).normalized), Time.deltaTime * 15f);
          }
        }
        // Increments run for local and remote living players alike, unless single player is
        // paused.
        this.handleIncrements();
      }
    }
    else
    {
      if (!GameManager.paused || this.MULTIPLAYER)
      {
        this.timeDead += Time.deltaTime;
        if (this.MULTIPLAYER && this.isMine)
        {
          // The respawn screen appears 3.5 s after death, or 7.5 s in Conquest. respawnScreenShown
          // keeps it from being shown again each frame.
          float respawnScreenDelay = 3.5f;
          if (MatchManager.singleton && MatchManager.singleton.mpMode == MatchManager.MultiplayerMode.Conquest)
            respawnScreenDelay = 7.5f;
          if (this.timeDead >= respawnScreenDelay && this.shouldBeAlive && (!this.respawnScreenShown && !Spectator.singleton))
          {
            this.respawnScreenShown = true;
            this.canDeploy = true;
            KillerStatsScript.singleton.ShowRespawnScreen();
            this.DisableAllHighlights();
          }
          if (!this.mobile && Input.GetKeyDown(KeyCode.Space) && (!Chatbox.Instance.isTyping && GameManager.multiplayer && (MatchManager.singleton && GameManager.playerScript.timeDead > 2f) && GlobalVehicleCamera.Instance.inUse && (MatchManager.singleton.mpMode == MatchManager.MultiplayerMode.Elimination && MatchManager.singleton.roundStarted)))
            this.SpectateNextPlayerOnTeam();
          // Players who should stay dead in a running Elimination round are moved to spectating a
          // teammate after 2 s.
          if (!this.shouldBeAlive && this.timeDead > 2f && (!GlobalVehicleCamera.Instance.inUse && MatchManager.singleton && (MatchManager.singleton.mpMode == MatchManager.MultiplayerMode.Elimination && MatchManager.singleton.roundStarted)))
          {
            this.SpectateNextPlayerOnTeam();
            this.SpectateNextPlayerOnTeam();
          }
          // Asks the master client for a spawn point once per respawn press. spawnCheckRPCSent
          // blocks repeats, and spawnPointReceived is cleared so a stale reply isn't used.
          if (this.isMine && this.respawnPressed && !this.spawnCheckRPCSent)
          {
            this.spawnCheckRPCSent = true;
            this.spawnPointReceived = false;
            this.mPhotonView.RPC("GetBestSpawnPointForPlayer", PhotonTargets.MasterClient, (int) RespawnScreen.singleton.flagIDToSpawnOn);
          }
        }
        // Multiplayer respawns need the press, a sent request and a received spawn point, and no
        // Spectator. Single player respawns 2 s after death. Neither happens while the level is
        // restarting.
        if (this.localPlayer() && (this.respawnPressed && this.MULTIPLAYER && (this.spawnPointReceived && this.spawnCheckRPCSent) && !Spectator.singleton || this.timeDead >= 2f && !this.MULTIPLAYER) && !this.restartingLevel)
        {
          // Skirmish and owned multiplayer players respawn in place. Any other local player
          // instead reloads the scene below.
          if (GameManager.isSkirmish || this.MULTIPLAYER && this.isMine)
          {
            this.respawnScreenShown = false;
            if (!CustomizeHUDScript.Instance.isEditing)
            {
              ChatButton.singleton.gameObject.SetActive(false);
              ShootScript.singleton.gameObject.SetActive(false);
              PauseScript.Instance.gameObject.SetActive(false);
              CustomizeHUDScript.Instance.SetButtonsVisible(true);
            }
            ShootScript.singleton.gameObject.SetActive(true);
            RespawnScreen.singleton.Hide();
            this.canDeploy = false;
            PauseScript.Instance.gameObject.SetActive(true);
            BottomText.singleton.SetVisible(false);
            // The spawn handshake flags are cleared so the next death starts a fresh request.
            this.respawnPressed = false;
            this.spawnCheckRPCSent = false;
            this.spawnPointReceived = false;
            GameManager.playerLiving = true;
            this.ResetStats();
            SprintButton.singleton.StopSprinting();
            this.enableCamera();
            if (this.MULTIPLAYER)
            {
              this.DisableAllHighlights();
              // Pushes the restored health to all clients so remote copies leave their dead state.
              this.mpHealth = this._health;
              this.mPhotonView.RPC("HealthUpdated", PhotonTargets.All, (float) this.mpHealth);
              // If any living enemy has the EMP killstreak, the HUD items are hidden and HUD
              // images are recolored clear on respawn.
              foreach (KeyValuePair<int, PlayerScript> keyValuePair in GameManager.players)
              {
                if (!((UnityEngine.Object) keyValuePair.Value == (UnityEngine.Object) null) && !this.IsPlayerOnTeam(this, keyValuePair.Value) && keyValuePair.Value.currentKillstreak == KillstreakManager.Killstreak.EMP)
                {
                  GameManager.Instance.empHUDItemsParent.SetActive(false);
                  CustomizeHUDScript.Instance.RecolorImages(Color.clear);
                }
              }
            }
            this.timeDead = 0.0f;
            if (!this.MULTIPLAYER)
              this.spawnPoint = GameManager.Instance.getBestSpawnPoint();
            // Single player picks the best spawn point here; multiplayer uses the stored
            // spawnPoint. The player is placed 2 units above it.
            this.transform.position = this.spawnPoint + new Vector3(0.0f, 2f, 0.0f);
            if (this.localPlayer())
            {
              Minimap.Instance.EnableMinimap();
              if (PhotonNetwork.inRoom)
              {
                // The minimap stays disabled when any opposing player has Counter-UAV; the loop
                // stops at the first one found.
                foreach (KeyValuePair<int, PlayerScript> keyValuePair in GameManager.players)
                {
                  if (!((UnityEngine.Object) keyValuePair.Value == (UnityEngine.Object) null) && keyValuePair.Value.currentKillstreak == KillstreakManager.Killstreak.CounterUAV && (!((UnityEngine.Object) GameManager.playerScript == (UnityEngine.Object) null) && !GameManager.playerScript.IsPlayerOnTeam(GameManager.playerScript, keyValuePair.Value)))
                  {
                    Minimap.Instance.DisableMinimap();
                    break;
                  }
                }
              }
              if (GlobalVehicleCamera.Instance.inUse)
              {
                GlobalVehicleCamera.Instance.disableCam();
                KillerStatsScript.singleton.Hide();
              }
              KillstreakManager.singleton.ReloadKillstreaks();
              // Perks are reloaded and pushed to player properties only when the active loadout
              // differs from the last one sent.
              if (this.lastSentLoadout != this.activeLoadout)
              {
                this.lastSentLoadout = this.activeLoadout;
                this.LoadPerks();
                this.PushPerksToPlayerProperties();
              }
              // The throwable comes from the PlayerPrefs key made of the loadout name plus
              // "Throwable". An unrecognised value leaves the grenade type unchanged.
              string throwable = PlayerPrefs.GetString(this.activeLoadout + "Throwable");
              if (throwable == "M67 FRAG")
                GrenadesLeft.Instance.SetType(PlayerScript.WeaponType.M67FRAG);
              else if (throwable == "M84 FLASHBANG")
                GrenadesLeft.Instance.SetType(PlayerScript.WeaponType.M84FLASHBANG);
              else if (throwable == "M18 SMOKE GRENADE")
                GrenadesLeft.Instance.SetType(PlayerScript.WeaponType.M18SMOKEGRENADE);
              else if (throwable == "THROWING KNIFE")
                GrenadesLeft.Instance.SetType(PlayerScript.WeaponType.THROWINGKNIFE);
              this.LoadCorrectWeapons();
              GrenadesLeft.Instance.setGrenadesLeft(GrenadesLeft.Instance.GetMaxGrenades());
              this.reloadRoundsInMagazine();
              if (this.crouching)
                this.toggleCrouch(true);
              this.cameraTransform.localPosition = this.originalCamPosition;
              this.finalCameraTransformLocalPosition = this.originalCamPosition;
              this.cameraTransform.localEulerAngles = Vector3.zero;
              NumEnemiesLeftSkirmish.Instance.allyKilled();
              this.getOutOfVehicle();
              // Passing false restores collisions between the Tank and Player layers.
              Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Tank"), LayerMask.NameToLayer("Player"), false);
              BlackFadeScript.Instance.Clear();
              this.mTimeLiving = 0.0f;
              this.transform.localEulerAngles = Vector3.zero;
              GameManager.adsButtonActive = false;
              this.disableMuzzleFlashLight();
            }
          }
          else if (this.localPlayer())
          {
            // restartingLevel is set before the reload so this branch and the level-complete
            // branch do not fire again.
            this.restartingLevel = true;
            GC.Collect();
            Resources.UnloadUnusedAssets();
            SceneManager.LoadScene(SceneManager.GetActiveScene().name);
          }
        }
      }
    }
    // Clearing every enemy in a non-skirmish single-player level slows time to 0.2. Invoke uses
    // scaled time, so the 1 s delay before goToNextLevel lasts about 5 real seconds.
    if (!this.MULTIPLAYER && GameManager.numEnemiesKilled >= GameManager.numEnemiesInLevel && (GameManager.numEnemiesInLevel > 0 && !GameManager.isSkirmish))
    {
      Time.timeScale = 0.2f;
      // Only the first call schedules goToNextLevel; restartingLevel blocks repeats on later
      // frames.
      if (!this.restartingLevel)
      {
        Time.fixedDeltaTime = 0.01f;
        this.Invoke("goToNextLevel", 1f);
      }
      this.restartingLevel = true;
    }
    if (this.localPlayer())
      this.ApplyFinalPositions();
    // Recorded last, after all movement, so the next call can compare against this frame's final
    // position.
    this.lastPosition = this._transform.position;
  }
  /// <summary>
  /// Coroutine that sends a ban request for username, signed with the stored moderator name and a
  /// hash of the stored password. It yields until the web request finishes.
  /// </summary>
  IEnumerator BanPlayer(string username)
  {
    string url = AS_Credentials.phpScriptsLocation + "/banplayer.php?";
    // Appends a random number so each request URL differs.
    url = url + "&requiredForMobile=" + UnityEngine.Random.Range(0, int.MaxValue).ToString();
    WWWForm form = new WWWForm();
    form.AddField("username", username);
    form.AddField("modname", ObscuredPrefs.GetString("username"));
    string securityHash = AS_Methods.Hash(ObscuredPrefs.GetString("password"));
    form.AddField("password", securityHash);
    WWW www = new WWW(url, form);
    yield return www;
    if (www.error != null)
    {
      UnityEngine.Debug.Log("WWW Error:\n" + www.error);
    }
    else
    {
      // Any reply containing "error", in any letter case, is logged and treated as a failure
      // before the known status words are checked.
      if (www.text.ToLower().Contains("error"))
      {
        UnityEngine.Debug.Log("PHP/MySQL Error:\n" + www.text);
      }
      else
      {
        if (www.text == "nopermission")
          Chatbox.Instance.RawShowMessage("You do not have permission.", Color.red);
        else
        {
          if (www.text == "playernotfound")
          {
            Chatbox.Instance.RawShowMessage("Player not found.", Color.red);
          }
          else
          {
            Chatbox.Instance.RawShowMessage("Successfully banned player " + username, new Color(0.1f, 0.8f, 0.1f, 1f));
          }
          // Runs after a "playernotfound" reply as well as after success. It closes the Photon
          // connection of each listed player whose lower-cased name equals the username argument.
          using (Dictionary<int, PlayerScript>.Enumerator enumerator = GameManager.players.GetEnumerator())
          {
            while (enumerator.MoveNext())
            {
              KeyValuePair<int, PlayerScript> current = enumerator.Current;
              if (!((UnityEngine.Object) current.Value == (UnityEngine.Object) null) && current.Value.username.ToLower() == username)
                PhotonNetwork.CloseConnection(current.Value.mPhotonPlayer);
            }
          }
        }
      }
    }
  }

  /// <summary>
  /// Explicit integer values fix each skin type's number.
  /// </summary>
  public enum SkinType : int
  {
    NormalEnemy = 0,
    HeavyEnemy = 1,
    RUInfantryEnemy = 2,
    Teammate = 3,
  }

  /// <summary>
  /// Explicit integer values fix each shell type's number, with None as 0.
  /// </summary>
  public enum ShellType : int
  {
    None = 0,
    Normal = 1,
    Shotgun = 2,
  }

}

/*
 * Runs the local player's per-frame aiming and firing rules: crouch toggling with a headroom
 * check, ground checks for jumping, and a fire gate that combines fire rate, reload, sprint and
 * chamber state. Two aim-assist paths feed handleDesiredCameraRotation, which blends them into
 * desiredCameraRotation. Single-player snap aiming goes through findAimingTarget and
 * aimToEnemyWithLookRotation. Multiplayer assist goes through CheckForMPAimAssist. Chamber
 * clearing is a timed sequence of Invoke calls that ends in stopClearingChamber. A death camera,
 * teammate spectating and Photon shot replication through RpcShoot round out the file.
 */
using UnityEngine;
using System.Linq;
using UnityEngine.UI;
using System.Collections.Generic;
using AmplifyColor;
using System;

public partial class PlayerScript : Photon.MonoBehaviour
{
    /// <summary>
    /// Switches between standing and crouched controller, collider and camera settings, and returns
    /// whether the switch happened. forceToggle skips the sprint and recent-jump refusals so Jump
    /// can force a stand, but the headroom check still applies.
    /// </summary>
    public bool toggleCrouch(bool forceToggle = false)
    {
        if (sprinting && !forceToggle)
        {
            return false;
        }
        // Within 0.4 s of a jump, a voluntary crouch toggle is refused.
        if (!forceToggle && timeSinceJumped < 0.4f)
        {
            return false;
        }

        if (crouching)
        {
            RaycastHit rch;
            // Standing up first casts a ray upward from 0.545 below the pivot for 0.68 units, so
            // it reaches 0.135 above the pivot. Any geometry hit means there is no headroom, so
            // the player stays crouched and false is returned.
            if (Physics.Raycast(transform.position + new Vector3(0, -0.545f, 0), Vector3.up, out rch, 0.68f, GameManager.Instance.geometryLayerMask))
            {
                return false;
            }
            crouching = false;
            controller.height = 1.7f;
            originalCamPosition = standCamPosition;
            // Standing uses height 1.7 centred at -0.7, which spans -1.55 to 0.15 around the
            // pivot. Crouching uses height 1 centred at -1.05, which spans -1.55 to -0.55. The
            // feet stay put and only the top of the capsule moves.
            controller.center = new Vector3(0, -0.7f, 0);
            // Only the box collider's height changes; its width and depth are kept, and the height
            // matches the controller's.
            playerCollider.size = new Vector3(playerCollider.size.x, 1.7f, playerCollider.size.z);
        }
        else
        {
            crouching = true;
            controller.height = 1f;
            originalCamPosition = new Vector3(0, -0.35f, 0);
            controller.center = new Vector3(0, -1.05f, 0);
            playerCollider.size = new Vector3(playerCollider.size.x, 1f, playerCollider.size.z);
        }

        timeSinceCrouchSwitch = 0f;

        // Both human meshes receive the same animator bool so the two views show the same pose.
        localHumanMesh.SetBool("Crouching", crouching);
        fullLocalHumanMesh.SetBool("Crouching", crouching);
        if (MULTIPLAYER)
        {
            mpCrouching = crouching;
        }
        return true;
    }

    /// <summary>
    /// A player always counts as on their own team, which is why aim assist never picks yourself.
    /// Otherwise both players need the same team number, which must be 0 or 1, and Elimination mode
    /// makes every other player an opponent. A null on either side gives false.
    /// </summary>
    public bool IsPlayerOnTeam(PlayerScript a, PlayerScript b)
    {
        if (a == null || b == null)
        {
            return false;
        }

        return a == b || ((GameManager.Instance.mpMode != MatchManager.MultiplayerMode.Elimination) && a.teamNumber == b.teamNumber && (a.teamNumber == 0 || a.teamNumber == 1));
    }

    /// <summary>
    /// Single-player snap aiming: it finds the closest enemy, then sets rayCastHitSnap only if a
    /// clear line of sight reaches it. In multiplayer it returns at once and leaves the previous
    /// target fields untouched.
    /// </summary>
    void findAimingTarget()
    {
        if (MULTIPLAYER)
        {
            return;
        }

        // Asks GameManager for the closest enemy within 50 units around the camera's forward
        // direction, passing 10 as the final limit.
        EnemyScript closestScriptInRange = GameManager.Instance.findClosestEnemyInRange(transform.position, 50f, cameraTransform.rotation * Vector3.forward, 10f);

        if (closestScriptInRange != null)
        {
            aimingTarget = closestScriptInRange.gameObject.transform;
            aimingTargetEnemyScript = closestScriptInRange;
        }
        else
        {
            aimingTarget = null;
            aimingTargetEnemyScript = null;
        }
        // Cleared on every search, so a snap never survives once the target is lost or hidden.
        rayCastHitSnap = false;
        if (aimingTarget)
        {
            float aimHeightOffset = 1f;
            Vector3 targetLead = Vector3.zero;

            if (MULTIPLAYER)
            {
                aimHeightOffset = -0.5f;
            }
            else
            {
                // Lead is the navmesh velocity times deltaTime times 6, roughly six frames ahead.
                // For example, 3 units/s at 60 fps gives 3 × (1/60) × 6 = 0.3 units.
                targetLead = aimingTargetEnemyScript.navmeshAgent().velocity * Time.deltaTime * 6f;
            }

            Quaternion lookRot = Quaternion.LookRotation(aimingTarget.position + new Vector3(0, aimHeightOffset, 0) + targetLead - cameraTransform.position);

            RaycastHit rch;
            // A line-of-sight ray of up to 150 units against aimMask. Assist starts only when the
            // first collider hit is tagged Enemy or Player, so walls in between block the snap.
            if (Physics.Raycast(cameraTransform.position, lookRot * Vector3.forward, out rch, 150f, aimMask))
            {
                if (rch.collider.gameObject.CompareTag("Enemy") || rch.collider.gameObject.CompareTag("Player"))
                {
                    rayCastHitSnap = true;
                    aimToEnemyWithLookRotation(lookRot);
                }
            }
        }
    }

    /// <summary>
    /// Only records the target rotation and turns assist on; handleDesiredCameraRotation does the
    /// actual blending toward assistingAimTarget each frame.
    /// </summary>
    void aimToEnemyWithLookRotation(Quaternion lookRot)
    {
        assistingAim = true;
        float pitch = lookRot.eulerAngles.x;
        if (pitch > 180)
        {
            pitch -= 360;
        }
        float yaw = lookRot.eulerAngles.y;

        assistingAimTarget = lookRot;
    }

    /// <summary>
    /// Maps Unity's 0..360 Euler output to a signed angle for values above 180, e.g. 350 becomes
    /// -10, so clamps against negative limits behave. Values at or below 180 are returned
    /// unchanged.
    /// </summary>
    float fixAngle(float angle)
    {
        if (angle > 180)
        {
            angle -= 360;
        }
        return angle;
    }

    /// <summary>
    /// Builds the camera rotation for this frame. It applies mouse input, then snap assist, then
    /// the pitch clamp and multiplayer assist. Finally it writes desiredCameraRotation with gun
    /// offset, flinch and roll added.
    /// </summary>
    void handleDesiredCameraRotation()
    {
        // Mouse y is negated because a positive Euler x pitches the view downward in Unity.
        rotation = Quaternion.Euler(rotation.eulerAngles + new Vector3(-mouseDelta.y, mouseDelta.x, 0));

        currentAssistingAimAngles = rotation;
        // Eases from the freshly mouse-driven rotation toward the snap target by deltaTime × 20,
        // so at 60 fps it closes one third of the gap per frame.
        currentAssistingAimAngles = Quaternion.Lerp(currentAssistingAimAngles, assistingAimTarget, Time.deltaTime * 20f);
        // Mouse movement faster than 15 per second (delta magnitude divided by deltaTime) cancels
        // snap assist and drops the target, so the player can pull away.
        if (assistingAim && mouseDelta.magnitude / Time.deltaTime > 15f)
        {
            aimingTarget = null;
            assistingAim = false;
        }

        if (assistingAim)
        {
            rotation = currentAssistingAimAngles;
        }

        // Pitch is made signed with fixAngle before clamping to minimumY..maximumY. Both axes
        // receive currentMPAimAssistRotationAdd, and roll is zeroed.
        rotation = Quaternion.Euler(Mathf.Clamp(fixAngle(rotation.eulerAngles.x + currentMPAimAssistRotationAdd.x), minimumY, maximumY), rotation.eulerAngles.y + currentMPAimAssistRotationAdd.y, 0);

        if (MULTIPLAYER && aimAssistMPTarget)
        {
            // Aims 0.5 units below the target's head transform.
            Vector3 aimPoint = aimAssistMPTarget.humanMeshReferences.head.position + new Vector3(0, -0.5f, 0);
            Quaternion lookRot = Quaternion.LookRotation((aimPoint - cameraTransform.position).normalized);
            float distance = Vector3.Distance(aimPoint, cameraTransform.position);



            // When the pitch gap is under 7.5/distance degrees, the player's pitch is kept and
            // only yaw is pulled. At 10 units that threshold is 0.75 degrees.
            if (Mathf.Abs(Mathf.DeltaAngle(rotation.eulerAngles.x, lookRot.eulerAngles.x)) < 15f / distance * 0.5f)
            {
                lookRot = Quaternion.Euler(rotation.eulerAngles.x, lookRot.eulerAngles.y, 0f);
            }

            // Yaw uses a tenth of the pitch threshold: 0.75/distance degrees, which is 0.075 at 10
            // units.
            if (Mathf.Abs(Mathf.DeltaAngle(rotation.eulerAngles.y, lookRot.eulerAngles.y)) < 1.5f / distance * 0.5f)
            {
                lookRot = Quaternion.Euler(lookRot.eulerAngles.x, rotation.eulerAngles.y, 0f);
            }

            // Assist strength comes from the current weapon's stats. It doubles while truly aiming
            // down sights, except with the butterfly knife.
            float aimStrength = currentGunStats[mCurrentWeaponIndex].aimAssistStrength;

            if (actuallyAimingDownSights && weapon != WeaponType.ButterflyKnife)
            {
                aimStrength *= 2f;
            }

            // The lerp factor is deltaTime × strength; strength 5 at 60 fps moves one twelfth of
            // the remaining gap each frame.
            rotation = Quaternion.Lerp(rotation, lookRot, Time.deltaTime * aimStrength);
        }

        float cameraYToGun = -cameraYToGunRotation;
        // The gun pitch offset is dropped when adding it would push the view below minimumY.
        if (fixAngle(rotation.eulerAngles.x + cameraYToGun) < minimumY)
        {
            cameraYToGun = 0;
        }
        // The flinch's y component is added to pitch and its x component to yaw, so the axes are
        // swapped relative to the Vector2. gunRotationX goes onto yaw and cameraZ onto roll.
        desiredCameraRotation = rotation.eulerAngles + new Vector3(cameraYToGun + aimFlinchAdd.y, gunRotationX + aimFlinchAdd.x, cameraZ);
        // Flinch decays toward zero by deltaTime × 20 per frame.
        aimFlinchAdd = Vector2.Lerp(aimFlinchAdd, Vector2.zero, Time.deltaTime * 20f);
    }

    /// <summary>
    /// Marks the enemy under the crosshair as the shared target and sends every ally to it. A miss,
    /// or a hit on a collider without an EnemyBodyPartScript and enemy script, leaves the previous
    /// target unchanged.
    /// </summary>
    void setEnemyTarget()
    {
        Quaternion rot = cameraTransform.rotation;

        RaycastHit rch;
        if (Physics.Raycast(cameraTransform.position, rot * Vector3.forward, out rch, 150f, aimMask))
        {
            if (rch.collider.gameObject.CompareTag("Enemy"))
            {
                EnemyBodyPartScript ebps = rch.collider.GetComponent<EnemyBodyPartScript>();

                if (ebps)
                {
                    EnemyScript es = ebps.enemyScript;

                    if (es)
                    {
                        GameManager.Instance.enemyTarget = es;
                        for (int i = 0; i < GameManager.allies.Count; i++)
                        {
                            GameManager.allies[i].goToEnemy(es);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// True in single-player, or in multiplayer when this instance is the owned player.
    /// </summary>
    bool localPlayer()
    {
        return !MULTIPLAYER || (MULTIPLAYER && isMine);
    }

    /// <summary>
    /// Starts a chamber-clearing cycle. It does nothing if a cycle is already running, the chamber
    /// is already clear, or the magazine is empty.
    /// </summary>
    void ClearChamber()
    {
        if (clearingChamber || isChamberClear || currentGunStats[mCurrentWeaponIndex].ammoInMagazine <= 0)
        {
            return;
        }

        clearingChamber = true;

        // Animator speeds are set to 1 before triggering, so the ClearChamber clip plays at normal
        // rate on both the gun and the hand rig, if one exists.
        currentGunStats[mCurrentWeaponIndex].gunAnimator.speed = 1f;
        if (currentGunStats[mCurrentWeaponIndex].gunCustomizeScript && currentGunStats[mCurrentWeaponIndex].gunCustomizeScript.handRig)
        {
            currentGunStats[mCurrentWeaponIndex].gunCustomizeScript.handRig.speed = 1f;
        }

        currentGunStats[mCurrentWeaponIndex].gunAnimator.SetTrigger("ClearChamber");
        if (currentGunStats[mCurrentWeaponIndex].gunCustomizeScript && currentGunStats[mCurrentWeaponIndex].gunCustomizeScript.handRig)
        {
            currentGunStats[mCurrentWeaponIndex].gunCustomizeScript.handRig.SetTrigger("ClearChamber");
        }

        // Picks one of the two gun audio sources by playFirstAudioSource; this method reads the
        // flag but never flips it.
        if (playFirstAudioSource)
        {
            gunSounds1.pitch = 1f;
            gunSounds1.volume = 1f;
            gunSounds1.clip = currentGunStats[mCurrentWeaponIndex].clearChamberSound;
            gunSounds1.Play();
        }
        else
        {
            gunSounds2.pitch = 1f;
            gunSounds2.volume = 1f;
            gunSounds2.clip = currentGunStats[mCurrentWeaponIndex].clearChamberSound;
            gunSounds2.Play();
        }

        // Timeline: the scope texture step at 0.2 s, the shell at 0.5 s, and completion after
        // chamberTime. Invoke finds these methods by name string, so renaming them breaks the
        // sequence without a compile error.
        Invoke("ChamberScopeTexture", 0.2f);
        Invoke("spawnShell", 0.5f);
        Invoke("stopClearingChamber", currentGunStats[mCurrentWeaponIndex].chamberTime);
    }

    /// <summary>
    /// Invoked by name during chamber clearing. It reads the current weapon index when it runs, not
    /// when it was scheduled. Only Normal shells spawn, with random camera-relative velocity: right
    /// 1.6–3.7, forward 1.6–2.3, up 0.6–1.1. A random spin vector is passed as well.
    /// </summary>
    void spawnShell()
    {
        if (currentGunStats[mCurrentWeaponIndex].shellType == ShellType.Normal)
        {
            GameObject shell = GameManager.Instance.spawnShell(currentGunStats[mCurrentWeaponIndex].ejectionPoint.position, cameraTransform.rotation, cameraTransform.right * UnityEngine.Random.Range(1.6f, 3.7f) + cameraTransform.forward * UnityEngine.Random.Range(1.6f, 2.3f) + cameraTransform.up * UnityEngine.Random.Range(0.6f, 1.1f), new Vector3(UnityEngine.Random.Range(10f, 30f), UnityEngine.Random.Range(200f, 700f), UnityEngine.Random.Range(5f, 15f)));
        }
    }

    /// <summary>
    /// Death camera for the owning player when killed by someone else. It is skipped entirely in
    /// Elimination mode or while a Spectator exists.
    /// </summary>
    void ShowKiller()
    {
        if (MatchManager.singleton.mpMode == MatchManager.MultiplayerMode.Elimination || Spectator.singleton != null)
        {
            return;
        }

        // The hurt marker is cleared even when this instance is not the owned player.
        GameManager.Instance.hurtMarker.color = Color.clear;



        if (isMine)
        {
            if (_health <= 0 && killer != this)
            {
                CustomizeHUDScript.Instance.SetButtonsVisible(false);
                ChatButton.singleton.gameObject.SetActive(true);
                PauseScript.Instance.gameObject.SetActive(true);

                // Shows the killer's name, health percent, rank and the weapon that last did
                // damage.
                KillerStatsScript.singleton.Show(killer.username, mpKillerHealthPercent, killer.mpRank, weaponLastDamagedFrom);

                BlackFadeScript.Instance.Clear();
                GameManager.Instance.bloodScreenOverlay.color = Color.clear;

                GlobalVehicleCamera.Instance.enableCam();
                GlobalVehicleCamera.Instance.setTarget(killer.transform, -4.5f, 0.2f, 0.1f, -1f);
                // The vehicle camera is placed 3.5 units behind the dead player's head facing,
                // aimed at a point 1 unit below the player's pivot, and follows the killer.
                GlobalVehicleCamera.Instance.transform.position = transform.position + fullLocalHumanMesh.GetComponent<HumanReferences>().head.forward * -3.5f;
                GlobalVehicleCamera.Instance.transform.rotation = Quaternion.LookRotation(transform.position + new Vector3(0f, -1f, 0f) - GlobalVehicleCamera.Instance.transform.position);

                // Local camera functions are turned off so the vehicle camera alone drives the
                // view.
                DisableAllCameraFunctions();

                killer.Highlight(true);
            }
        }
    }

    /// <summary>
    /// Cycles the spectator camera through living teammates other than the owned player. If there
    /// are none, it falls back to following the owned player with the label hidden.
    /// </summary>
    public void SpectateNextPlayerOnTeam()
    {
        BlackFadeScript.Instance.Clear();
        GameManager.Instance.bloodScreenOverlay.color = Color.clear;
        GameManager.Instance.hurtMarker.color = Color.clear;
        Transform target = GameManager.playerScript.transform;

        List<Transform> validTargets = new List<Transform>();
        int currentTargetIndex = 0;
        // Keeps players that are non-null, not owned locally, have mpHealth above 0 and share the
        // owned player's team number. Their order follows the dictionary's enumeration.
        foreach (KeyValuePair<int, PlayerScript> kvp in GameManager.players)
        {
            if (kvp.Value != null && !kvp.Value.isMine && kvp.Value.mpHealth > 0 && kvp.Value.teamNumber == GameManager.playerScript.teamNumber)
            {
                validTargets.Add(kvp.Value.transform);
            }
        }

        bool foundOne = false;
        // If a teammate is already being watched, the camera advances by one and wraps around.
        // With 3 targets, index 2 goes back to 0. Otherwise it starts at the first one.
        if (GlobalVehicleCamera.Instance.inUse && validTargets.Contains(GlobalVehicleCamera.Instance.target))
        {
            currentTargetIndex = validTargets.IndexOf(GlobalVehicleCamera.Instance.target);

            int newTargetIndex = currentTargetIndex + 1;

            if (newTargetIndex >= validTargets.Count)
            {
                newTargetIndex = 0;
            }

            target = validTargets[newTargetIndex];
            foundOne = true;
        }
        else if (validTargets.Count > 0)
        {
            target = validTargets[0];
            foundOne = true;
        }

        if (foundOne)
        {
            BottomText.singleton.SetVisible(true);
            BottomText.singleton.SetText("SPECTATING " + target.GetComponent<PlayerScript>().username);
        }
        else
        {
            BottomText.singleton.SetVisible(false);
        }

        // Disabling and then enabling restarts the camera before it is retargeted.
        GlobalVehicleCamera.Instance.disableCam();
        GlobalVehicleCamera.Instance.enableCam();
        GlobalVehicleCamera.Instance.setTarget(target, -4.5f, 0.2f, 0.1f, -1f);


        CustomizeHUDScript.Instance.SetButtonsVisible(false);
        ChatButton.singleton.gameObject.SetActive(true);
        PauseScript.Instance.gameObject.SetActive(true);
        // In Elimination mode the shoot control is shown again while spectating.
        if (MatchManager.singleton.mpMode == MatchManager.MultiplayerMode.Elimination)
        {
            ShootScript.singleton.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Runs through Invoke after chamberTime. It ends the cycle and marks the chamber clear, which
    /// CanShoot requires for weapons with requiresClearChamber.
    /// </summary>
    void stopClearingChamber()
    {
        clearingChamber = false;
        isChamberClear = true;
    }

    void OnControllerColliderHit(ControllerColliderHit hit)
    {
        // The contact point is stored in local space so it moves with the player. CanJump and
        // IsGrounded turn it back into world space before casting.
        lastLocalControllerHitPoint = transform.InverseTransformPoint(hit.point);
        lastControllerSlopeNormal = hit.normal;
    }

    /// <summary>
    /// Casts down 1.95 units from 0.1 above the last contact point. A hit with normal.y below 0.55,
    /// steeper than about 56.6 degrees, refuses the jump whatever its layer. A hit on one of the
    /// listed layers allows it. Anything else falls back to controller.isGrounded.
    /// </summary>
    bool CanJump()
    {
        RaycastHit rch;
        if (Physics.Raycast(transform.TransformPoint(lastLocalControllerHitPoint) + new Vector3(0, 0.1f, 0), Vector3.down, out rch, 1.95f, aimMask))
        {
            if (rch.normal.y < 0.55f)
            {
                return false;
            }

            int layer = rch.collider.gameObject.layer;

            if (layer == LayerMask.NameToLayer("Default")
            || layer == LayerMask.NameToLayer("Terrain")
            || layer == LayerMask.NameToLayer("Destructible")
            || layer == LayerMask.NameToLayer("World Border")
            || layer == LayerMask.NameToLayer("EnvironmentLightup"))
            {
                return true;
            }
        }
        return controller.isGrounded;
    }

    /// <summary>
    /// Same ray and layer list as CanJump, but without the slope limit.
    /// </summary>
    bool IsGrounded()
    {
        RaycastHit rch;
        if (Physics.Raycast(transform.TransformPoint(lastLocalControllerHitPoint) + new Vector3(0, 0.1f, 0), Vector3.down, out rch, 1.95f, aimMask))
        {
            int layer = rch.collider.gameObject.layer;

            if (layer == LayerMask.NameToLayer("Default")
            || layer == LayerMask.NameToLayer("Terrain")
            || layer == LayerMask.NameToLayer("Destructible")
            || layer == LayerMask.NameToLayer("World Border")
            || layer == LayerMask.NameToLayer("EnvironmentLightup"))
            {
                return true;
            }
        }
        return controller.isGrounded;
    }

    public void Jump()
    {
        // Needs more than 0.6 s since the last jump and a valid ground. When crouched, the player
        // is forced to stand first, and the jump flag is withdrawn if there is no headroom.
        if (timeSinceJumped > 0.6f && CanJump())
        {
            jumped = true;

            if (crouching)
            {
                if (!toggleCrouch(true))
                {
                    jumped = false;
                }
            }
        }
    }

    /// <summary>
    /// Chooses aimAssistMPTarget from visible opponents by lowest weight. It is rescanned every 0.3
    /// s from handleAimAssisting. Aiming down sights, except with the butterfly knife, widens the
    /// angle ×1.5 and range ×2.5, e.g. 10° and 20 units become 15° and 50.
    /// </summary>
    void CheckForMPAimAssist()
    {
        timeLastMPAimAssistChecked = Time.time;
        List<aimAssistTarget> targets = new List<aimAssistTarget>();

        float aimAssistAngle = currentGunStats[mCurrentWeaponIndex].aimAssistAngle;
        if (actuallyAimingDownSights && weapon != WeaponType.ButterflyKnife)
        {
            aimAssistAngle *= 1.5f;
        }
        float aimAssistDistance = currentGunStats[mCurrentWeaponIndex].aimAssistDistance;
        if (actuallyAimingDownSights && weapon != WeaponType.ButterflyKnife)
        {
            aimAssistDistance *= 2.5f;
        }

        foreach (KeyValuePair<int, PlayerScript> kvp in GameManager.players)
        {
            // Skips null players, players without a head reference, teammates (including yourself)
            // and dead players.
            if (kvp.Value == null || kvp.Value.humanMeshReferences == null || kvp.Value.humanMeshReferences.head == null || IsPlayerOnTeam(kvp.Value, this) || kvp.Value.mpHealth <= 0)
            {
                continue;
            }

            Vector3 delta = kvp.Value.humanMeshReferences.head.position - cameraTransform.position;
            // Compares squared lengths, so no square root is needed for the range test.
            if (delta.sqrMagnitude > aimAssistDistance * aimAssistDistance)
            {
                continue;
            }

            if (Vector3.Angle(cameraTransform.forward, delta.normalized) < aimAssistAngle)
            {
                RaycastHit rch;
                Vector3 cameraPosition = cameraTransform.position;
                // The ray is limited to the head distance. The player actually hit is what gets
                // added, which can differ from the one being tested; the loop below prevents
                // duplicates.
                if (Physics.Raycast(cameraPosition, delta, out rch, delta.magnitude, aimMask))
                {
                    if (rch.collider.gameObject.CompareTag("Player"))
                    {
                        PlayerscriptReference psr = rch.collider.GetComponent<PlayerscriptReference>();
                        if (GameManager.multiplayer && psr != null && psr)
                        {
                            PlayerScript tempPlayerScript = psr.playerScript;
                            if (tempPlayerScript && !IsPlayerOnTeam(tempPlayerScript, this))
                            {
                                aimAssistTarget aat = new aimAssistTarget();

                                aat.angleTo = Vector3.Angle(cameraTransform.forward, (rch.point - cameraPosition).normalized) * 1f;
                                aat.distanceTo = rch.distance * 1f;

                                // Weight is 0.5 × angle + 3 × distance, so distance dominates. At
                                // 4° and 10 units the weight is 32; at 20° and 5 units it is 25,
                                // so the nearer player wins.
                                aat.weight = aat.angleTo * 0.5f + aat.distanceTo * 3f;

                                aat.player = tempPlayerScript;

                                bool shouldAdd = true;

                                for (int i = 0; i < targets.Count; i++)
                                {
                                    if (targets[i].player == tempPlayerScript)
                                    {
                                        shouldAdd = false;
                                        break;
                                    }
                                }

                                if (shouldAdd)
                                {
                                    targets.Add(aat);
                                }
                            }
                        }
                    }
                }
            }
        }

        if (targets.Count > 0)
        {
            // Ascending sort puts the smallest weight first. With no candidates the target becomes
            // null, which turns off the multiplayer pull in handleDesiredCameraRotation.
            targets.Sort(delegate (aimAssistTarget a, aimAssistTarget b)
            {
                return a.weight.CompareTo(b.weight);
            });
            aimAssistMPTarget = targets[0].player;
        }
        else
        {
            aimAssistMPTarget = null;
        }
    }

    /// <summary>
    /// Per-frame aim-down-sights state for the local player. It sets sensitivity, gun position,
    /// spread, FOV, crosshair and snap assist from the ADS button.
    /// </summary>
    void handleAimAssisting()
    {
        if (!localPlayer())
        {
            return;
        }

        if (Time.time - timeLastMPAimAssistChecked > 0.3f)
        {
            CheckForMPAimAssist();
        }

        bool hasReset = false;
        // hasReset marks a change in the ADS button. On release, spread drops to the hip minimum,
        // or 65% of it with a laser sight.
        if (aimingDownSights != GameManager.adsButtonActive)
        {
            hasReset = true;
            if (!GameManager.adsButtonActive)
            {
                spread = currentGunStats[mCurrentWeaponIndex].hipMinSpread;
                if (currentGunStats[mCurrentWeaponIndex].accessoryType == AttachmentManager.AccessoryType.RedLaserSight || currentGunStats[mCurrentWeaponIndex].accessoryType == AttachmentManager.AccessoryType.GreenLaserSight)
                {
                    spread *= 0.65f;
                }
            }
        }
        aimingDownSights = GameManager.adsButtonActive;
        // Reloading blocks aiming down sights for this frame but leaves the button state as it is.
        if (gunReloading)
        {
            aimingDownSights = false;
        }
        // With toggle-sprint on and sprint pressed, the ADS button is cleared. This takes effect
        // next frame, because aimingDownSights was already copied above.
        if (SprintButtonToggle.singleton.isEnabled && isSprintButtonPressed && GameManager.adsButtonActive)
        {
            GameManager.adsButtonActive = false;
        }


        // True aiming down sights also needs no grenade throw, no knifing, a weapon other than the
        // butterfly knife and at least 0.3 s since a jump.
        if (aimingDownSights && !gunReloading && !throwingGrenade && !knifing && weapon != WeaponType.ButterflyKnife && timeSinceJumped >= 0.3f)
        {
            if (!actuallyAimingDownSights)
            {
                hasReset = true;
            }

            actuallyAimingDownSights = true;
            sensitivityX = originalAimingSensitivity;
            sensitivityY = originalAimingSensitivity;
            targetGunPosition = currentGunStats[mCurrentWeaponIndex].adsLocalGunPosition;
            movementSpeedMultiplier = 0.3f;
            minSpread = currentGunStats[mCurrentWeaponIndex].adsMinSpread;
            spreadIncrease = 0.05f;


            CrosshairScript.Instance.show(false);

            // FOV eases toward adsFOV at deltaTime × 12, and the high-depth camera copies it so
            // both cameras match.
            mCamera.fieldOfView = Mathf.Lerp(mCamera.fieldOfView, currentGunStats[mCurrentWeaponIndex].adsFOV, Time.deltaTime * 12f);
            highDepthCamera.fieldOfView = mCamera.fieldOfView;

            if (currentGunStats[mCurrentWeaponIndex].useScopeTexture)
            {
                // Sights other than the rifle scope test a 2-unit ray against sightAreaMask to
                // decide whether the view is inside the sight. Rifle scopes always count as
                // inside.
                if (currentGunStats[mCurrentWeaponIndex].sightType != AttachmentManager.SightType.RifleScope)
                {
                    RaycastHit rch;
                    if (Physics.Raycast(cameraTransform.position, actualCameraTransform.forward, out rch, 2f, sightAreaMask))
                    {
                        isScopeTextureInsideScope = true;
                    }
                    else
                    {
                        isScopeTextureInsideScope = false;
                    }
                }
                else
                {
                    isScopeTextureInsideScope = true;
                }
            }

            // Snap assist is skipped when GameManager.mode is 2.
            if (GameManager.mode != 2)
            {
                // The target search runs at most every 0.3 s. The look rotation below is rebuilt
                // every frame, so the snap keeps tracking a moving target.
                if (timeSinceSnapCheck >= 0.3f)
                {
                    timeSinceSnapCheck = 0f;
                    findAimingTarget();
                }
                if (aimingTarget && rayCastHitSnap)
                {
                    float aimHeightOffset = 1f;
                    Vector3 targetLead = Vector3.zero;

                    if (MULTIPLAYER)
                    {
                        aimHeightOffset = -0.5f;
                    }
                    else
                    {
                        targetLead = aimingTargetEnemyScript.navmeshAgent().velocity * Time.deltaTime * 6f;
                    }

                    Quaternion lookRot = Quaternion.LookRotation(aimingTarget.position + new Vector3(0, aimHeightOffset, 0) + targetLead - cameraTransform.position);
                    aimToEnemyWithLookRotation(lookRot);
                }
                else
                {
                    assistingAim = false;
                }

                // Entering aiming down sights searches at once instead of waiting for the next 0.3
                // s check.
                if (hasReset)
                {
                    timeSinceAimingDownSights = 0f;
                    findAimingTarget();
                }
            }
        }
        else
        {
            actuallyAimingDownSights = false;
            assistingAim = false;

            sensitivityX = originalSensitivityX;
            sensitivityY = originalSensitivityY;
            // While sprinting, the gun keeps whatever target position sprinting set.
            if (!actuallySprinting)
            {
                targetGunPosition = currentGunStats[mCurrentWeaponIndex].originalGunPosition;
            }
            movementSpeedMultiplier = 1f;
            minSpread = currentGunStats[mCurrentWeaponIndex].hipMinSpread;
            if (currentGunStats[mCurrentWeaponIndex].accessoryType == AttachmentManager.AccessoryType.RedLaserSight || currentGunStats[mCurrentWeaponIndex].accessoryType == AttachmentManager.AccessoryType.GreenLaserSight)
            {
                minSpread *= 0.65f;
            }
            spreadIncrease = originalSpreadIncrease;

            // The crosshair is only shown outside hardcore mode and for weapons other than the
            // M40A5 and SRR61; this branch never hides it.
            if (!GameManager.Instance.hardcoreMode && currentGunStats[mCurrentWeaponIndex].weaponType != WeaponType.M40A5 && currentGunStats[mCurrentWeaponIndex].weaponType != WeaponType.SRR61)
            {
                CrosshairScript.Instance.show(true);
            }

            PlayerScript aimingAt = GetPlayerAimingAt();
            // The crosshair turns blue over a living teammate and is white otherwise.
            if (aimingAt && aimingAt.mpHealth > 0)
            {
                if (IsPlayerOnTeam(this, aimingAt))
                {
                    CrosshairScript.Instance.SetColor(Color.blue);
                }
                else
                {
                    CrosshairScript.Instance.SetColor(Color.white);
                }
            }
            else
            {
                CrosshairScript.Instance.SetColor(Color.white);
            }

            mCamera.fieldOfView = Mathf.Lerp(mCamera.fieldOfView, originalFOV, Time.deltaTime * 12f);
            highDepthCamera.fieldOfView = mCamera.fieldOfView;

            float spreadMultiplier = 1f;
            if (crouching)
            {
                spreadMultiplier = 0.75f;
            }
            if (overpowered)
            {
                spreadMultiplier *= 0.6f;
            }
            // Hip spread is hipMinSpread × (1 + 0.2 × horizontal speed) × multiplier. The
            // multiplier is 0.75 when crouched and a further ×0.6 when overpowered. For example, 2
            // × (1 + 0.2 × 5) × 0.75 = 3.
            spread = currentGunStats[mCurrentWeaponIndex].hipMinSpread * (1f + CalculateHorizontalVelocityMagnitude() * 0.2f) * spreadMultiplier;

            // Within 0.45 s of a jump, spread is doubled.
            if (timeSinceJumped < 0.45f)
            {
                spread *= 2;
            }
        }
    }

    public void SetOriginalFOV(float fov)
    {
        originalFOV = fov;
    }

    public Vector3 getGunAngles()
    {
        return currentGunStats[mCurrentWeaponIndex].gunTransform.localEulerAngles;
    }

    /// <summary>
    /// Plays a player's shot effects and replays the shot by calling RpcShoot directly on this
    /// instance. The muzzle flash only shows when visible, and the sound only plays for non-local
    /// players. RPG7 and M320HE shots are not replayed.
    /// </summary>
    public void ShowShootingEffects()
    {
        if (IsVisible())
        {
            mpShowMuzzleFlash();
        }
        mpPlayShootSound();

        if (mpGunScript != null && mPhotonPlayer != null && mpCurrentWeaponType != WeaponType.RPG7 && mpCurrentWeaponType != WeaponType.M320HE)
        {
            byte weaponIndex = (byte)mpCurrentWeaponType;

            Quaternion rot = Quaternion.Euler(sLatestAimXY.x, sLatestAimXY.y, 0);
            Vector3 shotDirection = Vector3.one;

            float spread = GunStats.singleton.stats[weaponIndex].hipMinSpread;

            // Multi-projectile weapons send the exact aim direction and let RpcShoot scatter each
            // pellet. Single shots get x and y offsets within ±sin(spread) at z = 1; 2° gives
            // roughly ±0.035.
            if (GunStats.singleton.stats[weaponIndex].projectilesPerShot > 1)
            {
                shotDirection = rot * Vector3.forward;
            }
            else
            {
                float spreadAngleRad = spread * Mathf.Deg2Rad;
                Vector3 spreadVector = new Vector3(UnityEngine.Random.Range(-Mathf.Sin(spreadAngleRad), Mathf.Sin(spreadAngleRad)), UnityEngine.Random.Range(-Mathf.Sin(spreadAngleRad), Mathf.Sin(spreadAngleRad)), 1);
                shotDirection = rot * spreadVector;
            }

            // Spread is sent as tenths of a degree in a byte: 2.5° becomes 25, and RpcShoot
            // divides by 10 to get it back.
            RpcShoot(mPhotonPlayer.ID, GunStats.singleton.stats[weaponIndex].maxDamage, mpGunScript.GetMuzzlePosition(), shotDirection, (byte)GunStats.singleton.stats[weaponIndex].projectilesPerShot, (byte)(spread * 10f));
        }
    }

    [PunRPC]
    void RpcShoot(int playerID, float damage, Vector3 position, Vector3 direction, byte numberOfBullets, byte spread)
    {
        PlayerScript player;
        if (GameManager.players.TryGetValue(playerID, out player))
        {
            if (player.isMine)
            {
                return;
            }

            player.mpTimeSinceLastActualShot = 0f;

            player.FireBullet(GameManager.Instance.GetAvailableBullet(), damage, position, direction, false);

            if (numberOfBullets > 1)
            {
                for (int i = 0; i < numberOfBullets - 1; i++)
                {
                    float spreadAngleRad = spread / 10f * Mathf.Deg2Rad;
                    Vector3 spreadVector = new Vector3(UnityEngine.Random.Range(-Mathf.Sin(spreadAngleRad), Mathf.Sin(spreadAngleRad)), UnityEngine.Random.Range(-Mathf.Sin(spreadAngleRad), Mathf.Sin(spreadAngleRad)), 1);
                    Vector3 shotDirection = Quaternion.LookRotation(direction) * spreadVector;

                    player.FireBullet(GameManager.Instance.GetAvailableBullet(), damage, position, shotDirection, false);
                }
            }
        }
    }

    /// <summary>
    /// Plays the gun's shoot sound only for players that are not local.
    /// </summary>
    public void mpPlayShootSound()
    {
        if (localPlayer())
        {
            return;
        }

        mpGunScript.PlayShootSound();
    }

    /// <summary>
    /// Fires only for semi-automatic guns and only when the TriggerFinger perk is absent; otherwise
    /// it does nothing.
    /// </summary>
    public void SemiAutoShoot()
    {
        if (currentGunStats[mCurrentWeaponIndex].semiAuto && !HasPerk(PerkManager.Perk.TriggerFinger))
            Shoot();
    }

    /// <summary>
    /// Gate for firing. With checkRPM false, the fire-rate wait, the shot queuing and the sprint
    /// stop are skipped. Starting a reload on an empty magazine and ending a shell reload still
    /// happen.
    /// </summary>
    bool CanShoot(bool checkRPM = true)
    {
        float haste = 1f;
        // Haste shortens the weapon-switch lockout from 0.52 s to 0.52/1.3 = 0.4 s.
        if (HasPerk(PerkManager.Perk.FastSwitching) || currentKillstreak == KillstreakManager.Killstreak.Haste)
        {
            haste = 1.3f;
        }

        if ((_health <= 0) || (gunReloading && !currentGunStats[mCurrentWeaponIndex].hasShellReloading) || ((timeSinceLastActualWeaponSwitch < 0.52f / haste)) || RespawnScreen.singleton.isVisible || timeSinceJumped < 0.3f || GameManager.Instance.matchOver || GlobalVehicleCamera.Instance.inUse || (currentGunStats[mCurrentWeaponIndex].requiresClearChamber && !isChamberClear))
        {
            return false;
        }

        // An empty magazine with reserve ammo starts a reload and refuses this shot.
        if (currentGunStats[mCurrentWeaponIndex].ammoInMagazine <= 0 && currentGunStats[mCurrentWeaponIndex].totalAmmo > 0)
        {
            reloadWeapon();

            return false;
        }

        // The shot interval is 60/RPM, so 600 RPM gives 0.1 s.
        if ((Time.time - timeShotLastBullet < (60f / currentGunStats[mCurrentWeaponIndex].RPM) && checkRPM) || currentGunStats[mCurrentWeaponIndex].ammoInMagazine <= 0 || (clearingChamber && currentGunStats[mCurrentWeaponIndex].requiresClearChamber))
        {
            // A press in the second half of the interval, between 0.05 and 0.1 s at 600 RPM, or
            // during a chamber clear, sets semiAutoShotQueued instead of being lost.
            if (Time.time - timeShotLastBullet > (60f / currentGunStats[mCurrentWeaponIndex].RPM) * 0.5f)
            {
                if (Time.time - timeShotLastBullet < (60f / currentGunStats[mCurrentWeaponIndex].RPM) || (clearingChamber && currentGunStats[mCurrentWeaponIndex].requiresClearChamber))
                {
                    if (checkRPM)
                    {
                        semiAutoShotQueued = true;
                    }
                }
            }
            return false;
        }

        // The first shot attempt while sprinting stops the sprint, sets shouldShootAfterSprint and
        // refuses. Once that flag is set, the attempt continues to the 0.17 s check.
        if (actuallySprinting)
        {
            if (actuallySprinting && checkRPM)
            {
                StopSprinting();
            }
            if (!shouldShootAfterSprint)
            {
                if (checkRPM)
                {
                    shouldShootAfterSprint = true;
                }
                return false;
            }
        }

        if (timeSinceStoppedSprinting < 0.17f)
        {
            return false;
        }

        // For shell-by-shell reloads, firing mid-reload ends the reload and refuses this shot.
        // Another 0.9 s must pass after a reload finishes.
        if (currentGunStats[mCurrentWeaponIndex].hasShellReloading)
        {
            if (gunReloading)
            {
                finishReloadingGun();
                return false;
            }
            if (Time.time - timeLastReloadFinished < 0.9f)
            {
                return false;
            }
        }

        return true;
    }
}

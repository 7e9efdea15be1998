/*
 * Keeps a networked player in step with the match each frame: it smooths and throttles how remote
 * players are animated, tracks ping and hands off the master client, applies synced custom
 * properties (team, rank, killstreak, perks), balances teams, flips spawns, regenerates health and
 * loads weapons. Photon callbacks and RPCs (OnPhotonPlayerPropertiesChanged,
 * OnMasterClientSwitched, SetPing) write shared state such as teamNumber, perks, currentKillstreak
 * and mpCurrentPing. The per-frame helpers then read that state. Killstreak and team changes are
 * raised on this player's script but shown to the user through the local player's script in
 * GameManager.playerScript. Many fields here are plain timers advanced by Time.deltaTime, with -1
 * used as a parked value for the team balance timer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine.UI;
using AmplifyColor;
using UnityEngine.Networking;
using CodeStage.AntiCheat.ObscuredTypes;

using UnityEngine.SceneManagement;


public partial class PlayerScript : Photon.MonoBehaviour {
    /// <summary>
    /// Runs only for remote players in multiplayer. It eases the animator's aim and move-angle
    /// values toward the latest synced values every call, but runs the heavier
    /// PhysicsLerpServerVariables only every updateRate-th update, picked from how large and where
    /// the player sits on screen.
    /// </summary>
    private void LerpServerVariables()
    {
        if (MULTIPLAYER)
        {
            if (!isMine)
            {
                // Euler x comes in as 0..360, so values over 180 are turned negative. For example,
                // 315 becomes -45, and -45 / 90 * -1000 gives an AimDirY of 500; ±90 degrees maps
                // to ∓1000.
                float aimPitch = sLatestAimXY.x;
                if (aimPitch > 180)
                {
                    aimPitch -= 360f;
                }
                float targetHumanMeshAimY = (aimPitch / 90f) * -1000f;
                // Above 3.4 units per second the aim offset is dropped to 0, so a fast-moving
                // remote player animates with level aim.
                if (lastMoveVelocity > 1f * 3.4f)
                {
                    targetHumanMeshAimY = 0;
                }

                currentHumanMeshAimY = Mathf.Lerp(currentHumanMeshAimY, targetHumanMeshAimY, Time.deltaTime * 10f);

                // Lerping through quaternions takes the short way around the circle: going from
                // 350 to 10 passes through 0 instead of sweeping back through 180.
                Quaternion q1 = Quaternion.Euler(0, currentMoveAngle, 0);
                Quaternion q2 = Quaternion.Euler(0, lastMoveAngle, 0);

                currentMoveAngle = Quaternion.Lerp(q1, q2, Time.deltaTime * 11f).eulerAngles.y;

                humanMeshAnimator.SetFloat("MoveAngle", currentMoveAngle);
                humanMeshAnimator.SetFloat("AimDirY", currentHumanMeshAimY);

                int updateRate = 1;
                if (IsVisible())
                {
                    if (GameManager.playerScript && GameManager.Instance.activeCamera)
                    {
                        Camera cam = GameManager.Instance.activeCamera;

                        // Squared distance scaled by tan(fov/2) / 0.57. At a 60° field of view the
                        // scale is about 1.01, so the thresholds 16, 225, 900 and 2500 sit near 4,
                        // 15, 30 and 50 units away.
                        float playerScreenSpace = ((cam.transform.position - _transform.position).sqrMagnitude * Mathf.Tan(cam.fieldOfView * 0.5f * Mathf.Deg2Rad)) / 0.57f;

                        if (playerScreenSpace < 16)
                        {
                            updateRate = 1;
                        }
                        else if (playerScreenSpace < 15 * 15 * 1f)
                        {
                            updateRate = 2;
                        }
                        else if (playerScreenSpace < 30 * 30 * 1f)
                        {
                            updateRate = 3;
                        }
                        else if (playerScreenSpace < 50 * 50 * 1f)
                        {
                            updateRate = 4;
                        }
                        else
                        {
                            updateRate = 5;
                        }

                        //if facing away from player, update less often
                        if (Vector3.Dot(cam.transform.forward, _transform.position - cam.transform.position) < 0)
                        {
                            updateRate = 6;
                        }

                    }
                }
                else
                {
                    // A player with no visible renderer is refreshed every fourth update.
                    updateRate = 4;
                }

                // For example, with updateRate 3 the physics lerp runs when updatesSinceInit is 0,
                // 3, 6 and so on. A rate of 1 runs it every call.
                if (updatesSinceInit % updateRate == 0)
                {
                    PhysicsLerpServerVariables();
                }
            }
        }
    }


    /// <summary>
    /// Only rifle scopes react. The scope texture target is nudged and tilted 5 degrees, then
    /// ResetScopeTextureTransform is scheduled 0.55 s before the gun's chamberTime ends. For
    /// example, a chamberTime of 1.2 s gives a 0.65 s delay.
    /// </summary>
    private void ChamberScopeTexture()
    {
        if (currentGunStats[mCurrentWeaponIndex].sightType == AttachmentManager.SightType.RifleScope)
        {
            targetScopeTexturePosition = new Vector3(-0.01f, -0.005f, originalScopeTexturePosition.z);
            targetScopeTextureRotation = Quaternion.Euler(0, 0, 5f);
            Invoke("ResetScopeTextureTransform", currentGunStats[mCurrentWeaponIndex].chamberTime - 0.2f - 0.35f);
        }       
    }

    /// <summary>
    /// Only sets targets; the scope texture moves toward them wherever those targets are consumed.
    /// </summary>
    private void ResetScopeTextureTransform()
    {
        targetScopeTexturePosition = originalScopeTexturePosition;
        targetScopeTextureRotation = Quaternion.identity;
    }

    /// <summary>
    /// Counts live players per team, treating any teamNumber other than 0 as team 1. If one side
    /// leads by at least two, it moves half the gap, rounded down, to the smaller side. For
    /// example, 7 against 3 moves floor(4 / 2) = 2 players and leaves 5 against 5, while 5 against
    /// 4 is left alone. The players moved are whichever come first in the dictionary's enumeration.
    /// </summary>
    private void BalanceTeams()
    {
        int team0 = 0;
        int team1 = 0;

        //count number of players on each team
        foreach (KeyValuePair<int, PlayerScript> pair in GameManager.players)
        {
            if (pair.Value)
            {
                if (pair.Value.teamNumber == 0) team0++; else team1++;
            }

        }

        //move players over from the larger team to the smaller team
        byte correctTeamNumber = 0;

        if (team0 > team1 + 1)
        {
            int difference = (int)Mathf.Floor((team0 - team1) / 2f);

            correctTeamNumber = 1;

            foreach (KeyValuePair<int, PlayerScript> pair in GameManager.players)
            {
                if (pair.Value && pair.Value.teamNumber == 0 && difference > 0)
                {
                    // The team is written both to the Photon custom properties, so other clients
                    // receive it, and locally through UpdateTeamNumber.
                    ExitGames.Client.Photon.Hashtable properties = pair.Value.mPhotonPlayer.customProperties;
                    properties["teamNumber"] = correctTeamNumber;
                    pair.Value.mPhotonPlayer.SetCustomProperties(properties);
                    pair.Value.UpdateTeamNumber(correctTeamNumber);
                    difference--;
                }
            }
        }
        else if (team1 > team0 + 1)
        {
            int difference = (int)Mathf.Floor((team1 - team0) / 2f);

            correctTeamNumber = 0;

            foreach (KeyValuePair<int, PlayerScript> pair in GameManager.players)
            {
                if (pair.Value && pair.Value.teamNumber == 1 && difference > 0)
                {
                    ExitGames.Client.Photon.Hashtable properties = pair.Value.mPhotonPlayer.customProperties;
                    properties["teamNumber"] = correctTeamNumber;
                    pair.Value.mPhotonPlayer.SetCustomProperties(properties);
                    pair.Value.UpdateTeamNumber(correctTeamNumber);
                    difference--;
                }
            }
        }
    }

    /// <summary>
    /// Linear scan of the perks array, comparing each entry against the perk's byte value. An empty
    /// array returns false.
    /// </summary>
    public bool HasPerk(PerkManager.Perk p)
    {
        int perkCount = perks.Length;

        for (int i = 0; i < perkCount; i++)
        {
            if (perks[i] == (byte)p)
            {
                return true;
            }
        }


        return false;
    }

    /// <summary>
    /// Photon callback fired when the master client changes. masterClientID still holds the
    /// previous master's ID when the first check runs, and it is only updated near the end.
    /// </summary>
    private void OnMasterClientSwitched(PhotonPlayer newMaster)
    {
        // If this client was the previous master, its name is reset to the stored username, which
        // drops the "[HOST] " prefix added below when it became host.
        if (PhotonNetwork.player.ID == masterClientID)
        {
            PhotonNetwork.player.name = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("username");
        }

        timeMasterClientSwitched = Time.time;


        // Only the script owned by the new master updates its name and the room properties. Every
        // room key listed must already exist with the cast type, or the casts throw. The values
        // are copied through unchanged except "host".
        if (isMine && newMaster.ID == mPhotonPlayer.ID)
        {
            newMaster.name = "[HOST] " + newMaster.name;
            string tempName = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("username");
            PhotonNetwork.room.SetCustomProperties(new ExitGames.Client.Photon.Hashtable
        {
            {"roomName", (string)PhotonNetwork.room.customProperties["roomName"]},
            {"mapName", (string)PhotonNetwork.room.customProperties["mapName"]},
            {"modeName", (string)PhotonNetwork.room.customProperties["modeName"]},
            {"password", (string)PhotonNetwork.room.customProperties["password"]},
            {"hardcore", (bool)PhotonNetwork.room.customProperties["hardcore"]},
            {"roundStarted", (bool)PhotonNetwork.room.customProperties["roundStarted"]},
            {"timeScale", (float)PhotonNetwork.room.customProperties["timeScale"]},
            {"dedicated", (bool)PhotonNetwork.room.customProperties["dedicated"]},
            {"host", tempName}
        });
        }

        masterClientID = newMaster.ID;

        // Clearing spawnCheckRPCSent lets the local player send its spawn check again to the new
        // master.
        if (GameManager.playerScript)
        {
            GameManager.playerScript.spawnCheckRPCSent = false;
        }
    }
    /// <summary>
    /// Toggles every gun object, the knife and grenade models, all muzzle-flash lights and the two
    /// gun audio sources together. Turning them on also fires the grenade "Throw" trigger and
    /// starts both sounds.
    /// </summary>
    private void SetAllGunsVisibility(bool visible)
    {
        for (int i = 0; i < gunObjects.Length; i++)
        {
            gunObjects[i].SetActive(visible);
        }

		knifeArmsModel.SetActive(visible);
		grenadeThrowModel.SetActive(visible);

        for (int i = 0; i < currentGunStats.Length; i++)
        {
            if (currentGunStats[i].muzzleFlashLight)
            {
                currentGunStats[i].muzzleFlashLight.enabled = visible;
            }
        }

        if (visible)
        {
            grenadeAnimator.SetTrigger("Throw");
            gunSounds1.Play();
            gunSounds2.Play();
        }
        else
        {
            gunSounds1.Stop();
            gunSounds2.Stop();
        }
    }

    private void DisconnectFromMultiplayer()
    {
        PhotonNetwork.Disconnect();
    }

    /// <summary>
    /// The firstUpdate flag makes the first block run once per script. The second block runs once,
    /// the first time this owned player is seen as master client, which can happen later after a
    /// master switch. Both blocks make the room visible.
    /// </summary>
    private void ProcessFirstUpdate()
    {
        if (!firstUpdate)
        {
            firstUpdate = true;

            if (MULTIPLAYER && isMine && PhotonNetwork.isMasterClient)
            {
                if (PhotonNetwork.room != null)
                {
                    PhotonNetwork.room.visible = true;
                }
            }

            if (PhotonNetwork.inRoom && mPhotonView.isMine)
            {
                // Resumes Photon's message queue once this client's own view exists in a room, so
                // queued network messages start being dispatched.
                PhotonNetwork.isMessageQueueRunning = true;
            }
        }

        if (MULTIPLAYER && isMine && PhotonNetwork.isMasterClient && firstUpdateAsMaster == false)
        {
            firstUpdateAsMaster = true;

            if (isMine)
            {
                if (PhotonNetwork.room != null)
                {
                    PhotonNetwork.room.visible = true;
                }
            }
        }
    }

    /// <summary>
    /// Returns true as soon as any skinned renderer is visible and records that moment in
    /// timeLastVisible. A null or empty renderer array counts as not visible.
    /// </summary>
    public bool IsVisible()
    {
        if (smRenderers == null) return false;

        for (int i = 0; i < smRenderers.Length; i++)
        {
            if (smRenderers[i].isVisible)
            {
                timeLastVisible = Time.time;
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Derives velocity from the position change since lastPosition. Any result faster than 6 units
    /// per second (squared magnitude over 36) is zeroed.
    /// </summary>
    private void CalculateMovingVelocity()
    {
        movingVelocity = (_transform.position - lastPosition) / Time.deltaTime;

        if (movingVelocity.sqrMagnitude > 6 * 6)
        {
            movingVelocity = Vector3.zero;
        }

        // For a visible remote player, SpeedMult scales the animation so root-motion speed matches
        // the synced speed. Root-motion speed is first divided by the current state's
        // speedMultiplier. For example, a synced speed of 3 against a normalized root motion of 2
        // gives 1.5.
        if (!isMine && humanMeshAnimator && IsVisible() && animatorCallbacks)
        {
            float enemySpeedMult = 1;
            // These pistols and the butterfly knife animate on the pistol sync layer, so its
            // state's multiplier is read instead of the main layer's.
            if (mpCurrentWeaponType == WeaponType.MP412REX || mpCurrentWeaponType == WeaponType.G18 || mpCurrentWeaponType == WeaponType.Compact45 || mpCurrentWeaponType == WeaponType.ButterflyKnife)
            {
                enemySpeedMult = humanMeshAnimator.GetCurrentAnimatorStateInfo(GameManager.PISTOL_SYNC_LAYER).speedMultiplier;
            }
            else
            {
                enemySpeedMult = humanMeshAnimator.GetCurrentAnimatorStateInfo(GameManager.MAIN_ANIMATION_LAYER).speedMultiplier;
            }

            float otherMagnitude = animatorCallbacks.rootMotionVelocity.magnitude / enemySpeedMult;
            float myMagnitude = lastMoveVelocity;

            float tempSpeedMult = 1f;

            if (myMagnitude > 0.1f && otherMagnitude > 0.5f)
            {
                tempSpeedMult = myMagnitude / otherMagnitude;
            }

            // Ratios under 0.2 are treated as noise and reset to 1, as are cases where either
            // speed is too low to compare.
            if (tempSpeedMult < 0.2f) tempSpeedMult = 1f;
            humanMeshAnimator.SetFloat("SpeedMult", tempSpeedMult);
        }
        else if (isMine && localHumanMesh)
        {
            // The local branch also records controller acceleration and drives both local meshes
            // with one shared SpeedMult from the horizontal controller speed.
            controllerAcceleration = (controller.velocity - lastControllerVelocity) / Time.deltaTime;

            float speedMult = fullLocalHumanMesh.GetCurrentAnimatorStateInfo(GameManager.MAIN_ANIMATION_LAYER).speedMultiplier;
            float otherMagnitude = (animatorCallbacks.rootMotionVelocity.magnitude) / speedMult;
            float myMagnitude = CalculateHorizontalVelocityMagnitude();

            float tempSpeedMult = 1f;

            if (myMagnitude > 0.1f && otherMagnitude > 0.5f)
            {
                tempSpeedMult = myMagnitude / otherMagnitude;
            }

            if (tempSpeedMult < 0.2f) tempSpeedMult = 1f;
            fullLocalHumanMesh.SetFloat("SpeedMult", tempSpeedMult);
            localHumanMesh.SetFloat("SpeedMult", tempSpeedMult);
        }
    }



    /// <summary>
    /// On the first update every gun and effect is switched on, so each gun object is active for
    /// one frame. On the second update everything is switched off and only the current weapon's
    /// object is turned back on.
    /// </summary>
    private void FixSwitchWeaponScreenGlitch()
    {
        if (updatesSinceInit == 0)
        {
            SetAllGunsVisibility(true);
        }
        else if (updatesSinceInit == 1)
        {
            SetAllGunsVisibility(false);
            currentGunStats[mCurrentWeaponIndex].gunObject.SetActive(true);
        }
    }

    /// <summary>
    /// Reads keys containing "perk" whose values are bytes, using the key's last character as the
    /// slot. For example, "perk2" writes slot 2. Only digits 0 to 9 can be parsed, and slots
    /// outside the perks array are skipped.
    /// </summary>
    private void RefreshMPPerks(ExitGames.Client.Photon.Hashtable props)
    {
        foreach (DictionaryEntry entry in props)
        {
            string key = entry.Key as string;
            if (key != null && key.Contains("perk") && entry.Value is byte)
            {
                byte perkValue = (byte)entry.Value;
                PerkManager.Perk perkToSet = (PerkManager.Perk)perkValue;

                int perkIndex;
                if (!int.TryParse(key[key.Length - 1].ToString(), out perkIndex) || perkIndex < 0 || perkIndex >= perks.Length)
                {
                    continue;
                }

                perks[perkIndex] = (byte)perkToSet;
            }
        }
    }

    /// <summary>
    /// Photon passes the changed player and the changed properties together. Changes for another
    /// player are ignored. A null on either side still lets the properties through.
    /// </summary>
    private void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps)
    {
        PhotonPlayer changedPlayer = playerAndUpdatedProps[0] as PhotonPlayer;
        if (changedPlayer != null && mPhotonPlayer != null && changedPlayer.ID != mPhotonPlayer.ID)
        {
            return;
        }
        ExitGames.Client.Photon.Hashtable playerAndSentProps = playerAndUpdatedProps[1] as ExitGames.Client.Photon.Hashtable;

        ProcessMPPlayerCustomProperties(playerAndSentProps);

        RefreshMPPerks(playerAndSentProps);
    }


    /// <summary>
    /// Called on the local player's script. Warnings and the CounterUAV and EMP effects apply only
    /// to enemy streaks. The nuke siren plays for either side, and the overlay check runs 6 s
    /// later.
    /// </summary>
    public void AnnounceKillstreak(KillstreakManager.Killstreak k, bool isUserOnTeam)
    {
        if (!isUserOnTeam)
        {
            KillstreakManager.singleton.ShowWarning(k);
        }

        if (k == KillstreakManager.Killstreak.CounterUAV && !isUserOnTeam)
        {
            Minimap.Instance.DisableMinimap();
        }
        else if (k == KillstreakManager.Killstreak.Nuke)
        {
            AudioManager.Instance.PlayNukeSiren();
            Invoke("ShowNukeOverlay", 6f);
        }
        else if (k == KillstreakManager.Killstreak.EMP && !isUserOnTeam)
        {
            GameManager.Instance.empHUDItemsParent.SetActive(false);
            CustomizeHUDScript.Instance.RecolorImages(Color.clear);
        }
    }

    /// <summary>
    /// Shows the overlay only if some player still holds a Nuke at that moment, so a nuke that
    /// ended during the 6 s delay shows nothing.
    /// </summary>
    private void ShowNukeOverlay()
    {
        foreach (KeyValuePair<int, PlayerScript> pair in GameManager.players)
        {
            if (pair.Value && pair.Value.currentKillstreak == KillstreakManager.Killstreak.Nuke)
            {
                NukeOverlay.singleton.ShowNuke();
                break;
            }
        }
    }

    /// <summary>
    /// Undoes what AnnounceKillstreak applied: the enemy CounterUAV and EMP effects are reverted,
    /// and any nuke's overlay is hidden with its sound replaced by the explosion.
    /// </summary>
    public void KillstreakFinished(KillstreakManager.Killstreak k, bool isOnTeam)
    {
        if (!isOnTeam)
        {
            if (k == KillstreakManager.Killstreak.CounterUAV)
            {
                Minimap.Instance.EnableMinimap();
            }
            else if (k == KillstreakManager.Killstreak.EMP)
            {
                GameManager.Instance.empHUDItemsParent.SetActive(true);
                CustomizeHUDScript.Instance.FixImageColors();
				Chatbox.Instance.deactivateInput();
            }
        }

        if (k == KillstreakManager.Killstreak.Nuke)
        {
            NukeOverlay.singleton.HideNuke();
            AudioManager.Instance.StopKillstreakSound();
            AudioManager.Instance.PlayNukeExplosion();
        }
    }

    /// <summary>
    /// The finish call must come before currentKillstreak is overwritten, because it reports the
    /// old streak. Announcements are skipped for the local player's own streaks and during the
    /// local player's first 2 seconds.
    /// </summary>
    private void Updatekillstreak(KillstreakManager.Killstreak k)
    {
        //player had killstreak, now doesnt
        if (currentKillstreak != KillstreakManager.Killstreak.None && GameManager.playerScript && k == KillstreakManager.Killstreak.None)
        {
            GameManager.playerScript.KillstreakFinished(currentKillstreak, IsPlayerOnTeam(this, GameManager.playerScript));
        }

        currentKillstreak = k;

        if (currentKillstreak != KillstreakManager.Killstreak.None && GameManager.playerScript && GameManager.playerScript.timeSinceStart > 2f && !isMine)
        {
            GameManager.playerScript.AnnounceKillstreak(k, IsPlayerOnTeam(this, GameManager.playerScript));
        }
    }

    /// <summary>
    /// Only acts on sets that carry "teamNumber". Each value is type-checked and applied only when
    /// it differs. The team is updated before the killstreak, so the on-team test in
    /// Updatekillstreak sees the new team.
    /// </summary>
    private void ProcessMPPlayerCustomProperties(ExitGames.Client.Photon.Hashtable props)
    {
        if (props != null && props.ContainsKey("teamNumber"))
        {
            if (props["overpowered"] is bool && overpowered != (bool)props["overpowered"])
            {
                overpowered = (bool)props["overpowered"];
            }

            if (props["rank"] is byte && mpRank != (byte)props["rank"])
            {
                SetRank((byte)props["rank"]);
            }

            if (props["teamNumber"] is byte && teamNumber != (byte)props["teamNumber"])
            {
                UpdateTeamNumber((byte)props["teamNumber"]);
            }

            if (props.ContainsKey("killstreak") && props["killstreak"] is byte && (byte)currentKillstreak != (byte)props["killstreak"])
            {
                Updatekillstreak((KillstreakManager.Killstreak)((byte)props["killstreak"]));
            }

        }
    }

    /// <summary>
    /// Cumulative average in which every sample counts equally. For example, pings of 100 then 200
    /// give 100, then 100 + (200 - 100) / 2 = 150.
    /// </summary>
    private float UpdateCumulativeMovingAveragePing(float newPing)
    {
        numberOfPingsCounted++;
        currentAvgPing = currentAvgPing + ((newPing - currentAvgPing) / numberOfPingsCounted);
        return currentAvgPing;
    }

    /// <summary>
    /// Skipped on dedicated rooms. Candidates are non-master players whose ping was refreshed
    /// within the last 3.5 s, sorted by ping. Only when the lowest is this client's own player does
    /// it call SetMasterClient on itself; otherwise nothing happens.
    /// </summary>
    public void FindNewMasterClient()
    {
        if (dedicated) return;

        List<pingPlayer> nonMasterClients = new List<pingPlayer>();

        foreach (KeyValuePair<int, PlayerScript> pair in GameManager.players)
        {
            if (pair.Value && !pair.Value.mPhotonPlayer.isMasterClient && pair.Value.timeSinceUpdatedPing < 3.5f)
            {
                pingPlayer p = new pingPlayer();
                p.photonPlayer = pair.Value.mPhotonPlayer;
                p.player = pair.Value;
                p.ping = pair.Value.mpCurrentPing;
                nonMasterClients.Add(p);
            }
        }

        if (nonMasterClients.Count == 0) return;

        nonMasterClients.Sort(delegate (pingPlayer x, pingPlayer y)
        {
            return x.ping.CompareTo(y.ping);
        });

        if (nonMasterClients[0].player.isMine) PhotonNetwork.SetMasterClient(PhotonNetwork.player);
    }

    /// <summary>
    /// Resets the staleness timer that FindNewMasterClient checks. A master reporting over 250 ms
    /// starts a search for a replacement.
    /// </summary>
    [PunRPC]
    private void SetPing(short p)
    {
        timeSinceUpdatedPing = 0f;
        mpCurrentPing = p;
        if (tabItem)
        {
            tabItem.UpdatePing(mpCurrentPing);
        }

        if (p > 250 && mPhotonPlayer.isMasterClient)
        {
            FindNewMasterClient();
        }
    }

    /// <summary>
    /// Every 2.5 s it samples Photon's ping, which feeds the running average. The reported value
    /// adds a random offset of -10 to 14 ms. The kick decision uses the average, not the reported
    /// value.
    /// </summary>
    private void ProcessLocalPing()
    {
        timeSinceLastPingCheck += Time.deltaTime;

        if (timeSinceLastPingCheck > 2.5f)
        {
            timeSinceLastPingCheck = 0f;
            short currentPing = (short)PhotonNetwork.GetPing();
            short averageping = (short)UpdateCumulativeMovingAveragePing(currentPing);
            SetPing((short)(currentPing + (short)UnityEngine.Random.Range(-10, 15)));

            // The room must hold "maxPing" as a short, or this cast throws.
            short maxPing = (short)PhotonNetwork.room.customProperties["maxPing"];
            // pingKickedStarted makes the kick happen once. Two specific usernames, compared in
            // lowercase, are exempt.
            if (!pingKickedStarted && averageping > maxPing && username.ToLower() != "[mod] sampleadmin" && username.ToLower() != "[host] sampleadmin")
            {
                pingKickedStarted = true;
                mPhotonView.RPC("PlayerKickedForPing", PhotonTargets.All, averageping);
                StartCoroutine(GetPingKicked(2f, averageping, maxPing));
            }
        }
    }

    /// <summary>
    /// Runs on every client and posts the kick notice in chat.
    /// </summary>
    [PunRPC]
    private void PlayerKickedForPing(short ping)
    {
        Chatbox.Instance.RawShowMessage("PLAYER " + username + " KICKED FOR PING (" + ping + "ms)", new Color(1f, 1f, 1f, 1f));
    }
    /// <summary>
    /// The delay leaves time for the kick RPC to go out before disconnecting. The stored "kicked"
    /// flag and reason are left in PlayerPrefs for the multiplayer scene to read after reload.
    /// </summary>
    IEnumerator GetPingKicked(float delayTime, short ping, short maxPing)
    {
        yield return new WaitForSeconds(delayTime);

        PlayerPrefs.SetInt("kicked", 1);
        PlayerPrefs.SetString("kickReason", "Your ping was over the limit.\nPing: " + ping + " Max ping: " + maxPing);
        PhotonNetwork.Disconnect();
        SceneManager.LoadScene("MultiplayerScene");
    }

    /// <summary>
    /// Timers for a remote player, advanced each frame and reset to zero elsewhere when the
    /// matching event arrives.
    /// </summary>
    private void IncrementNonLocalMPPlayerVariables()
    {
        mpTimeSinceLastActualShot += Time.deltaTime;
        mpTimeSinceLastAnimatedShot += Time.deltaTime;
        mpTimeSinceLastPlayerTeammateKilled += Time.deltaTime;
        mpTimeSinceLastPlayerTeammateHurt += Time.deltaTime;
        mpTimeSinceKilledPlayer += Time.deltaTime;
    }

    /// <summary>
    /// At 600 RPM one shot lasts 0.1 s. Shooting counts as ongoing while mpShooting is set or the
    /// last real shot is under 0.05 s old, and a shot animation with effects plays at most once per
    /// 0.1 s.
    /// </summary>
    private void ProcessNonLocalMPShootingEffects()
    {
        float endShootingTimeMult = 0.9f;

        if (mpCurrentGunStats.RPM > 400f)
        {
            endShootingTimeMult = 1.5f;
        }

        if (mpShooting || mpTimeSinceLastActualShot < ((60f / mpCurrentGunStats.RPM) * 0.5f))
        {
            if (mpTimeSinceLastAnimatedShot >= 60f / mpCurrentGunStats.RPM)
            {
                // Pistols use a separate trigger; the other weapons use ShootOnce.
                if (mpCurrentWeaponType == WeaponType.G18 || mpCurrentWeaponType == WeaponType.MP412REX || mpCurrentWeaponType == WeaponType.Compact45)
                {
                    humanMeshAnimator.SetTrigger("ShootPistol");
                }
                else
                {
                    humanMeshAnimator.SetTrigger("ShootOnce");
                }

                mpTimeSinceLastAnimatedShot = 0f;
                ShowShootingEffects();
            }
        }
        else
        {
            humanMeshAnimator.SetBool("Shooting", false);
        }
    }


    /// <summary>
    /// The timer counts up from 0. After a check it is parked at -1, where it no longer advances
    /// here. Elimination checks after 5 s and asks for a team for anyone whose synced team is
    /// neither 0 nor 1; other modes balance teams after 10 s.
    /// </summary>
    private void ProcessMPTeamBalancing()
    {
        if (timeSinceLastTeamBalanceCheck >= 0f)
        {
            timeSinceLastTeamBalanceCheck += Time.deltaTime;
        }

        if (MatchManager.singleton && MatchManager.singleton.mpMode == MatchManager.MultiplayerMode.Elimination)
        {
            if (timeSinceLastTeamBalanceCheck > 5f)
            {
                timeSinceLastTeamBalanceCheck = -1f;
                foreach (KeyValuePair<int, PlayerScript> pair in GameManager.players)
                {
                    // Each player's "teamNumber" custom property must be present as a byte for
                    // these casts.
                    if (pair.Value && (byte)pair.Value.mPhotonPlayer.customProperties["teamNumber"] != 0 && (byte)pair.Value.mPhotonPlayer.customProperties["teamNumber"] != 1)
                    {
                        CmdGetTeamNumber(pair.Value.mPhotonPlayer.ID);
                    }
                }
            }
        }
        else
        {
            if (timeSinceLastTeamBalanceCheck > 10f)
            {
                timeSinceLastTeamBalanceCheck = -1f;
                BalanceTeams();
            }
        }
    }
    /// <summary>
    /// Linear falloff: maxDistance at zero distance, reaching 0 at maxDistance. For example, with
    /// 35, a player 10 units away weighs 25, and one 40 units away weighs 0.
    /// </summary>
    private float GetWeightNearPosition(Vector3 position, Vector3 playerPosition, float maxDistance)
    {
        float distance = (position - playerPosition).magnitude;

        float weightScale = 1;
        float minimumDistance = 9.5f;

        distance = Mathf.Max(distance, 0f);
        return Mathf.Clamp(maxDistance - distance, 0f, maxDistance) * weightScale;
    }

    /// <summary>
    /// Decides whether the teams' spawn sides should swap, based on where living players stand. It
    /// is skipped in Elimination. Each side's spawn points are averaged into one position per side.
    /// </summary>
    private void CheckIfSpawnsShouldFlip()
    {
        if (MatchManager.singleton && MatchManager.singleton.mpMode == MatchManager.MultiplayerMode.Elimination) return;

        GameObject[] spawnPointsTeamZero = GameObject.FindGameObjectsWithTag("TeamZeroSpawn");
        Vector3 avgTeamZeroSpawn = Vector3.zero;
        //average team 0 spawn position
        for (int i = 0; i < spawnPointsTeamZero.Length; i++)
        {
            avgTeamZeroSpawn += spawnPointsTeamZero[i].transform.position;
        }
        avgTeamZeroSpawn = avgTeamZeroSpawn / spawnPointsTeamZero.Length;

        GameObject[] spawnPointsTeamOne = GameObject.FindGameObjectsWithTag("TeamOneSpawn");
        Vector3 avgTeamOneSpawn = Vector3.zero;
        for (int i = 0; i < spawnPointsTeamOne.Length; i++)
        {
            avgTeamOneSpawn += spawnPointsTeamOne[i].transform.position;
        }
        avgTeamOneSpawn = avgTeamOneSpawn / spawnPointsTeamOne.Length;

        // When already flipped, the averages are swapped so each team is measured against the
        // spawn it currently uses.
        if (spawnPointsFlipped)
        {
            Vector3 temp = avgTeamZeroSpawn;

            avgTeamZeroSpawn = avgTeamOneSpawn;
            avgTeamOneSpawn = temp;
        }

        float team0NearTeamZeroSpawn = 0f;
        float team0NearTeamOneSpawn = 0f;

        float team1NearTeamZeroSpawn = 0f;
        float team1NearTeamOneSpawn = 0f;
        int players0 = 0;
        int players1 = 0;

        foreach (KeyValuePair<int, PlayerScript> pair in GameManager.players)
        {
            if (pair.Value)
            {

                // A player counts if synced health is above 0, or if it is pinned to a forced
                // position while marked alive, or if it is the local player with health above 0.
                // For forced players the forced position is used.
                if (pair.Value.mpHealth > 0 || (pair.Value.forcePosition && pair.Value.forcedAlive) || pair.Value.isMine && pair.Value.health > 0)
                {
                    Vector3 forcedPos = pair.Value.transform.position;
                    if (pair.Value.forcePosition)
                    {
                        forcedPos = pair.Value.forcedPosition;
                    }

                    if (pair.Value.teamNumber == 1)
                    {
                        players1++;
                        team1NearTeamZeroSpawn += GetWeightNearPosition(avgTeamZeroSpawn, forcedPos, 35f);
                        team1NearTeamOneSpawn += GetWeightNearPosition(avgTeamOneSpawn, forcedPos, 35f);
                    }
                    else if (pair.Value.teamNumber == 0)
                    {
                        players0++;
                        team0NearTeamZeroSpawn += GetWeightNearPosition(avgTeamZeroSpawn, forcedPos, 35f);
                        team0NearTeamOneSpawn += GetWeightNearPosition(avgTeamOneSpawn, forcedPos, 35f);
                    }
                }
            }
        }

        // Each sum becomes a per-player average, so team size doesn't tip the comparison.
        team0NearTeamZeroSpawn = team0NearTeamZeroSpawn / players0;
        team0NearTeamOneSpawn = team0NearTeamOneSpawn / players0;

        team1NearTeamZeroSpawn = team1NearTeamZeroSpawn / players1;
        team1NearTeamOneSpawn = team1NearTeamOneSpawn / players1;

        // Flips when either team on average stands nearer the other team's spawn than its own. For
        // example, team 0 averaging 20 near team one's spawn and 5 near its own triggers a flip.
        if (team0NearTeamOneSpawn > team0NearTeamZeroSpawn || team1NearTeamZeroSpawn > team1NearTeamOneSpawn)
        {
            spawnPointsFlipped = !spawnPointsFlipped;
        }
    }

    /// <summary>
    /// Looks up the gun game level for gunGameScore. If the held weapon isn't that level's type, or
    /// instant is set, it hides the current gun, applies the level's camo, sight, barrel and
    /// accessory, and switches. It returns the level weapon's index either way.
    /// </summary>
    private int SetCorrectGunGameGun(bool instant = false)
    {
        int correctLevelIndex = GunStats.singleton.GetGunGameLevelIndex(gunGameScore);

        WeaponType wt = GunStats.singleton.gunGameLevels[correctLevelIndex].weaponType;

        int correctWeaponIndex = getWeaponIndexOfType(wt);

        if (currentGunStats[mCurrentWeaponIndex].weaponType != wt || instant)
        {
            currentGunStats[mCurrentWeaponIndex].available = false;

            SetGunCamo(wt, CamoManager.CamoType.None);
            SetGunSight(wt, GunStats.singleton.gunGameLevels[correctLevelIndex].sightType);
            SetGunBarrel(wt, GunStats.singleton.gunGameLevels[correctLevelIndex].barrelType);
            SetGunAccessory(wt, GunStats.singleton.gunGameLevels[correctLevelIndex].accessoryType);

            currentGunStats[correctWeaponIndex].available = true;

            switchWeapon(correctWeaponIndex, instant);
        }

        return correctWeaponIndex;
    }

    /// <summary>
    /// The loadout prefix picks which saved primary and secondary names to use. Every gun's
    /// magazine is rebuilt from base stats each time, so the perk bonus never compounds.
    /// </summary>
    private void LoadCorrectWeapons()
    {
        string primaryGun = PlayerPrefs.GetString(activeLoadout + "PrimaryGun");
        string secondaryGun = PlayerPrefs.GetString(activeLoadout + "SecondaryGun");

        int primaryWeaponIndex = 0;
        int secondaryWeaponIndex = 0;

        for (int i = 0; i < currentGunStats.Length; i++)
        {
            if (HasPerk(PerkManager.Perk.ExtendedMagazines) && currentGunStats[i].magSize > 1)
            {
                // Extended magazines give 1.5 times the base, truncated: 30 becomes 45 and 7
                // becomes 10. Single-round guns keep their size.
                currentGunStats[i].magSize = (int)(GunStats.singleton.GetGunStats(currentGunStats[i].weaponType).magSize * 1.5f);
            }
            else
            {
                currentGunStats[i].magSize = GunStats.singleton.GetGunStats(currentGunStats[i].weaponType).magSize;
            }


            // A name matching neither slot leaves that index at 0. If both names are the same,
            // only the primary index is set.
            if (primaryGun == currentGunStats[i].weaponName || secondaryGun == currentGunStats[i].weaponName)
            {
                currentGunStats[i].available = true;
                if (primaryGun == currentGunStats[i].weaponName)
                {
                    primaryWeaponIndex = i;
                }
                else if (secondaryGun == currentGunStats[i].weaponName)
                {
                    secondaryWeaponIndex = i;
                }
            }
            else
            {
                currentGunStats[i].available = false;
            }

            if (currentGunStats[i].gunCustomizeScript)
            {
                int tempCamo = PlayerPrefs.GetInt(activeLoadout + currentGunStats[i].weaponName + "_CAMO");
                CamoManager.CamoType loadCamo = (CamoManager.CamoType)tempCamo;
                currentGunStats[i].camoType = loadCamo;
                if (loadCamo != CamoManager.CamoType.None)
                {
                    currentGunStats[i].gunCustomizeScript.AddCamo(loadCamo);
                    currentGunStats[i].gunCustomizeScript.SetGunCamo(CamoManager.Instance.GetCamoColors(loadCamo));
                }
                else
                {
                    currentGunStats[i].gunCustomizeScript.RemoveCamo();
                }
            }
        }

        this.primaryWeaponIndex = primaryWeaponIndex;
        this.secondaryWeaponIndex = secondaryWeaponIndex;

        switchWeapon(primaryWeaponIndex, true);

        ReloadAllRounds();

        ReloadSavedWeaponAttachments(primaryWeaponIndex);
        ReloadSavedWeaponAttachments(secondaryWeaponIndex);

        //fix for multiplayer games where there is a gun specific mode enabled
        if (multiplayerMode == "Gun Game")
        {
            for (int i = 0; i < currentGunStats.Length; i++)
            {
                currentGunStats[i].available = false;
            }
            this.primaryWeaponIndex = SetCorrectGunGameGun(true);
        }
    }

    /// <summary>
    /// Does nothing while dead. Single player regenerates 100 per second after 2 s. Multiplayer
    /// regenerates 40 per second after 10 s, or 6 s with FastRegen, and never in Elimination.
    /// FastRegen multiplies either rate by 1.5, for example 40 to 60.
    /// </summary>
    private void HandleHealthRegen()
    {
        float currentHealth = mpHealth;

        if (currentHealth <= 0)
        {
            return;
        }

        bool hasFastRegen = HasPerk(PerkManager.Perk.FastRegen);

        float delayTime = 10f;

        if (hasFastRegen)
        {
            delayTime = 6f;
        }

        if ((timeSinceDamaged >= 2f && !MULTIPLAYER) || ((MULTIPLAYER && (timeSinceDamaged >= delayTime) && MatchManager.singleton && MatchManager.singleton.mpMode != MatchManager.MultiplayerMode.Elimination)))
        {
            float regenSpeed = 100f;

            if (MULTIPLAYER)
            {
                regenSpeed = 40f;
            }

            if (hasFastRegen)
            {
                regenSpeed = regenSpeed * 1.5f;
            }

            _health = (ObscuredFloat)Mathf.Clamp((float)_health + (regenSpeed) * Time.deltaTime, 0, maxHealth);

            // currentHealth was read before the increase, so the update is sent only when regen
            // started below maxHealth.
            if (currentHealth != maxHealth)
            {
                HealthUpdated((float)_health);
            }
        }
    }

    /// <summary>
    /// Casts against aimMask and returns the hit's PlayerScript only in multiplayer, when the
    /// collider is tagged "Player" and carries a PlayerscriptReference. Otherwise it returns null.
    /// </summary>
    private PlayerScript RaycastHitPlayer(Vector3 startPosition, Vector3 direction, float maxDistance = 20f)
    {
        RaycastHit rHit;
        if (Physics.Raycast(startPosition, direction, out rHit, maxDistance, aimMask) && rHit.collider.gameObject.CompareTag("Player"))
        {
            PlayerscriptReference pr = rHit.collider.GetComponent<PlayerscriptReference>();
            if (GameManager.multiplayer && pr)
            {
                return pr.playerScript;
            }
        }

        return null;
    }

    /// <summary>
    /// Uses the local player's camera, reaching 40 units.
    /// </summary>
    private PlayerScript GetPlayerAimingAt()
    {
        return RaycastHitPlayer(GameManager.playerScript.cameraTransform.position, GameManager.playerScript.cameraTransform.forward, 40f);
    }

    /// <summary>
    /// Teammates always count as seen. An enemy counts only if its head lies within 10 degrees of
    /// the local camera's forward and a ray toward the head, up to 20 units, hits that same player.
    /// An enemy with no head reference counts as not seen.
    /// </summary>
    private bool IsLookingAtPlayer(PlayerScript player)
    {
        if (IsPlayerOnTeam(GameManager.playerScript, player))
        {
            return true;
        }

        if (player.humanMeshReferences.head)
        {
            Vector3 vectorToPlayer = player.humanMeshReferences.head.position - GameManager.playerScript.cameraTransform.position;
            float pAngle = Vector3.Angle(vectorToPlayer, GameManager.playerScript.cameraTransform.forward);

            if (pAngle < 10f)
            {
                PlayerScript newAimPlayerScript = RaycastHitPlayer(GameManager.playerScript.cameraTransform.position, vectorToPlayer, 20f);
                if (newAimPlayerScript && newAimPlayerScript == player)
                {
                    return true;
                }
            }
        }

        return false;
    }
    /// <summary>
    /// Writes the camera offsets and angles computed earlier in the frame onto the two camera
    /// transforms in one place.
    /// </summary>
    private void ApplyFinalPositions()
    {
        cameraTransform.localPosition = finalCameraTransformLocalPosition;
        actualCameraTransform.localEulerAngles = finalActualCameraLocalEulerAngles;
    }
}

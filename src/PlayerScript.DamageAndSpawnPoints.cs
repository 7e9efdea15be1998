/*
 * Moves hit damage between networked players, runs the local player's death sequence and picks
 * spawn points for players who ask for one. On the shooter's client, hurt queues a damageToPlayer
 * entry. On the master client, the PlayerHitPlayer RPC checks the hit, works out the new health,
 * sends localHurt to the victim's owner and tracks assist damage. On death it broadcasts RpcDie
 * and sends GotKillAssist to each qualifying helper. The owner applies damage through the health
 * setter, while other clients only play hurt effects. GetBestSpawnPointForPlayer scores candidate
 * points by enemy distance and line of sight, forces the requester there and replies with
 * SetSpawnPoint.
 */
using UnityEngine;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using GF;
using UnityEngine.SocialPlatforms;
using System;
using UnityEngine.UI;

public partial class PlayerScript : Photon.MonoBehaviour
{
    /// <summary>
    /// Sent by PlayerHitPlayer on the master to the victim's owner, and also called directly on the
    /// master when the master does not own the victim. HealthUpdated runs first, so mpHealth and
    /// the tab entry hold newHealth before any branch below.
    /// </summary>
    [PunRPC]
    public void localHurt(int damagerID, float damage, Vector3 localPosition, byte damagerWeapon, float newHealth)
    {
        HealthUpdated(newHealth);
        
        // Each axis is kept in tenths of a unit as a short, so x = 1.27 is stored as 12.
        lastLocalHitX = (short)(localPosition.x * 10.0f);
        lastLocalHitY = (short)(localPosition.y * 10.0f);
        lastLocalHitZ = (short)(localPosition.z * 10.0f);

        // With no local player, nothing further runs, including the timeSinceDamaged reset at the
        // end.
        if (!GameManager.playerScript || GameManager.playerScript.mPhotonPlayer == null)
        {
            return;
        }
       

        // Owner branch. The damager must still be in GameManager.players, because damagePlayer
        // needs its transform; if the damager has left, local health is not changed here.
        if (isMine)
        {
            PlayerScript damagerPlayerScript;
            if (GameManager.players.TryGetValue(damagerID, out damagerPlayerScript))
            {
                lastDamagerID = damagerID;
                damagePlayer(damage, damagerPlayerScript.transform, localPosition, false, (WeaponType)damagerWeapon);
                // damagePlayer has already subtracted damage through the setter; this assignment
                // then puts the master's value in place. The setter plays hurt effects only when
                // the value drops, so an equal value does not replay them.
                health = newHealth;
            }
        }
        else
        {
            // Observer branch: this client neither owns the victim nor changes its health, so it
            // only plays effects and voice lines.
            WeaponType weaponType = (WeaponType)damagerWeapon;
            // A frag grenade always counts as explosive; other weapons count only when GunStats
            // flags them. The ContainsKey guard keeps a weapon missing from the table from
            // throwing.
            bool damagerUsedExplosive = weaponType == WeaponType.M67FRAG || (GunStats.singleton.stats.ContainsKey(damagerWeapon) && (GunStats.singleton.stats[damagerWeapon].isExplosive));
            // The local shooter already saw the marker and hurt animation in hurt(), so they play
            // here only for hits made by others, or for the local player's explosive hits.
            if ((GameManager.playerScript.mPhotonPlayer.ID != damagerID) || (damagerUsedExplosive))
            {
                if (IsVisible())
                {
                    mpShowHurtAnimation();
                    GameManager.Instance.spawnBloodEffect(base.transform.TransformPoint(localPosition));
                }

                if (damagerUsedExplosive && GameManager.playerScript.mPhotonPlayer.ID == damagerID)
                {
                    // Explosive hits by the local player get a white hit marker at a zero position
                    // with scale 1.6.
                    GameManager.Instance.showHitMarker(Vector3.zero, Color.white, 1.6f);
                }
            }

            PlayerScript damagerScript;
            if (GameManager.players.TryGetValue(damagerID, out damagerScript))
            {
                if (MatchManager.singleton && GameManager.playerScript)
                {
                    // The voice set depends on whether the damager is on the local player's team.
                    if (IsPlayerOnTeam(damagerScript, GameManager.playerScript))
                    {
                        // Range(0, 18) on ints excludes 18, so this fires in 1 of 18 hits (about
                        // 5.6%).
                        if (UnityEngine.Random.Range(0, 18) == 1)
                        {
                            damagerScript.mpPlayVoiceFromArray(AudioManager.Instance.mpSuppressingThem);
                        }
                    }
                    else
                    {
                        if (UnityEngine.Random.Range(0, 18) == 1)
                        {
                            damagerScript.mpPlayVoiceFromArray(AudioManager.Instance.russianMPSuppressingThem);
                        }
                    }
                }
                if (MatchManager.singleton)
                {
                    // In these team modes, a hit on a teammate of the local player resets the
                    // damager's mpTimeSinceLastPlayerTeammateHurt to zero.
                    if (MatchManager.singleton.mpMode == MatchManager.MultiplayerMode.TeamDeathmatch
                        || MatchManager.singleton.mpMode == MatchManager.MultiplayerMode.Conquest
                        || MatchManager.singleton.mpMode == MatchManager.MultiplayerMode.Elimination
                        || MatchManager.singleton.mpMode == MatchManager.MultiplayerMode.GunGame)
                    {
                        if (teamNumber == GameManager.playerScript.teamNumber)
                        {
                            damagerScript.mpTimeSinceLastPlayerTeammateHurt = 0f;
                        }
                    }
                    
                }
            }

            // The victim's own voice line, again with a 1 in 18 chance, chosen by the victim's
            // team relative to the local player.
            if (GameManager.playerScript)
            {
                if (IsPlayerOnTeam(this, GameManager.playerScript))
                {
                    if (UnityEngine.Random.Range(0, 18) == 1)
                    {
                        mpPlayVoiceFromArray(AudioManager.Instance.mpBeingSuppressed);
                    }
                }
                else
                {
                    if (UnityEngine.Random.Range(0, 18) == 1)
                    {
                        mpPlayVoiceFromArray(AudioManager.Instance.russianMPBeingSuppressed);
                    }
                }
            }
            // Stored in the victim's local space, the same space hurt() uses.
            lastHitPoint = localPosition;
        }

        // Every client that got past the early return restarts this timer, owner and observers
        // alike.
        timeSinceDamaged = 0.0f;

        
    }

    /// <summary>
    /// Splatters blood on geometry around a remote, living player. The ray budget shrinks as more
    /// remote players are alive.
    /// </summary>
    public void SprayBloodEverywhere()
    {
        if (mpHealth <= 0.0f || localPlayer())
        {
            return;
        }
        // Offline, one player is assumed, so the full budget is used.
        int numPlayersToScatterFor = 1;

        if (PhotonNetwork.inRoom)
        {
            numPlayersToScatterFor = 0;
            foreach (KeyValuePair<int, PlayerScript> kvp in GameManager.players)
            {
                if (kvp.Value.mpHealth > 0.0f && kvp.Value.isMine == false)
                {
                    numPlayersToScatterFor++;
                }
            }
            // Guards the division below when no remote player is alive.
            if (numPlayersToScatterFor == 0)
            {
                numPlayersToScatterFor = 1;
            }
        }
        // The budget is 200 divided by the player count, capped at 40. Three players give 66,
        // capped to 40; eight give 25.
        int numPointsToTry = Mathf.Min((int)(200.0f / numPlayersToScatterFor), 40);
        for (int i = 0; i < numPointsToTry; i++)
        {
            float maxRayDistance = 12f;
            Vector3 randomAngles = new Vector3(UnityEngine.Random.Range(0f, 360f), UnityEngine.Random.Range(0f, 360f), UnityEngine.Random.Range(0f, 360f));
            Quaternion rot = Quaternion.Euler(randomAngles);
            Vector3 dir = rot * Vector3.forward;
            RaycastHit hit;
            // Each ray reaches at most 12 units in a random direction and tests only the geometry
            // layer. Only hits produce a splatter, each with a random material.
            if (Physics.Raycast(transform.position, dir, out hit, maxRayDistance, (int)(GameManager.Instance.geometryLayerMask)))
            {
                GameManager.Instance.createSplatter(hit.point, hit.normal, false, null, 2.1f).material = PrefabManager.Instance.bloodSplatterMaterials[UnityEngine.Random.Range(0, PrefabManager.Instance.bloodSplatterMaterials.Length)];
            }
            
        }
    }

    /// <summary>
    /// Runs on the shooter's client, on the victim's script. It only shows feedback and queues
    /// damage; health changes come from the master.
    /// </summary>
    public void hurt(float damage, Transform damager, Vector3 bulletHitPoint, bool headshot = false, WeaponType damagerWeapon = WeaponType.AK12)
    {
        PlayerScript damagerScript = damager.GetComponent<PlayerScript>();
        // Only hits by the local player on a living remote player are handled here.
        if (!localPlayer() && damagerScript && damagerScript == GameManager.playerScript && mpHealth > 0.0f)
        {
            // Teammates are skipped unless the weapon is Nuke. Nothing happens while the local
            // player's teamNumber is 10.
            if (IsPlayerOnTeam(this, GameManager.playerScript) == false || damagerWeapon == WeaponType.Nuke)
            {
                if (GameManager.playerScript.teamNumber != 10)
                {
                    Color color = Color.white;
                    float scale = 1f;
                    if (headshot)
                    {
                        color = new Color(0.89411765f, 0.4509804f, 0.16078432f);
                        scale = 1.5f;
                    }
                    // Damage divided by 20 is clamped to 0.75–1.5 and scales the marker. A
                    // 40-damage headshot gives 1.5 × 1.5 = 2.25, and a 10-damage body hit gives
                    // 0.75.
                    scale *= Mathf.Clamp(damage / 20f, 0.75f, 1.5f);

                    // Within 1.2 s of the victim spawning, the marker and hurt animation are
                    // suppressed. This matches the master's default spawn protection, which
                    // ignores such hits.
                    if (Time.time - timeLastSpawned > 1.2f)
                    {
                        
                        GameManager.Instance.showHitMarker(bulletHitPoint, color, scale);
                        mpShowHurtAnimation();
                    }
                    GameManager.Instance.spawnBloodEffect(bulletHitPoint);

                    Vector3 hitpoint = (transform.InverseTransformPoint(bulletHitPoint));
                
                    // The flag raises the damage by 1.2 here, and PlayerHitPlayer scales by 0.6
                    // when the flag is set on the master. If both apply, the result is 0.72 of the
                    // original.
                    if (overpowered)
                    {
                        damage *= 1.2f;
                    }
                    lastHitPoint = hitpoint;
                    damageToPlayer pdamage;
                    pdamage.damage = damage;
                    pdamage.localHitPoint = hitpoint;
                    pdamage.damager = damagerScript;
                    pdamage.weaponHurtWith = damagerWeapon;
                    // Queued in the victim's local space instead of sent right away, so several
                    // hits in one tick travel together.
                    damageToPlayersSinceLastTick.Add(pdamage);
                }
            }
        }
        
    }

    /// <summary>
    /// Runs only on the master client and acts as the authority for hits. Dead victims and negative
    /// damage are ignored.
    /// </summary>
    [PunRPC]
    public void PlayerHitPlayer(int damagerID, float damage, Vector3 localPosition, byte damagerWeapon)
    {
        if (!PhotonNetwork.isMasterClient || mpHealth <= 0.0f || damage < 0f)
        {
            return;
        }
        PlayerScript damagerPlayer;
        if (GameManager.players.TryGetValue(damagerID, out damagerPlayer))
        {
            // Spawn protection lasts 1.2 s, or 2.2 s when the victim last spawned on flag -100 or
            // 100, the conquest base spawns chosen in GetBestSpawnPointForPlayer.
            float timeSinceSpawnBlock = 1.2f;

            if (lastSpawnFlag == -100 || lastSpawnFlag == 100)
            {
                timeSinceSpawnBlock = 2.2f;
            }
            // Self-damage skips spawn protection. Otherwise a hit is dropped if either the victim
            // or the damager spawned within the window.
            if (damagerID != mPhotonPlayer.ID)
            {
                if (Time.time - timeLastSpawned < timeSinceSpawnBlock || Time.time - damagerPlayer.timeLastSpawned < timeSinceSpawnBlock)
                {
                    return;
                }
            }

            // Frag grenades skip this check, so they still count after the thrower dies and they
            // can hurt teammates. Other weapons need a living damager who is not on the victim's
            // team, self-hits aside.
            if (damagerWeapon != (byte)WeaponType.M67FRAG)
            {
                if (damagerPlayer.mpHealth <= 0.0f || (IsPlayerOnTeam(damagerPlayer, this) && damagerID != mPhotonPlayer.ID))
                {
                    return;
                }
            }

            if (overpowered)
            {
                damage *= 0.6f;
            }

            float newHealth = mpHealth - damage;
            // The owner gets authoritative health through the RPC. When the master is not the
            // owner, it also runs localHurt itself, so its own copy of the victim shows the hit.
            mPhotonView.RPC("localHurt", mPhotonPlayer, damagerID, damage, localPosition, damagerWeapon, newHealth);
            if (!isMine)
            {
                localHurt(damagerID, damage, localPosition, damagerWeapon, newHealth);
            }
            // damagers holds one entry per damager ID, with the total damage and the time of the
            // last hit, and is cleared on each death.
            bool foundDamager = false;
            for (int i = 0; i < damagers.Count; i++)
            {
                if (damagers[i].damager.mPhotonPlayer.ID == damagerID)
                {
                    foundDamager = true;
                    // List indexing returns a copy of the struct, so it is changed and written
                    // back.
                    killAssistDamager damagerStruct = damagers[i];
                    damagerStruct.damageAmount += damage;
                    damagerStruct.timeLastDamaged = Time.time;
                    damagers[i] = damagerStruct;
                    break;
                }
            }
            if (!foundDamager)
            {
                killAssistDamager k;
                k.damager = damagerPlayer;
                k.damageAmount = damage;
                k.timeLastDamaged = Time.time;
                damagers.Add(k);
            }

            if (newHealth <= 0f)
            {
                lastDamagerID = damagerID;

                // The killer's remaining health is rounded up to a byte for RpcDie, so 37.2
                // becomes 38.
                byte howMuchHealthDamagerHad = (byte)Mathf.Ceil(damagerPlayer.mpHealth);
                mPhotonView.RPC("RpcDie", PhotonTargets.All, mPhotonPlayer.ID, lastDamagerID, howMuchHealthDamagerHad, damagerWeapon);

                // An assist goes to each damager who is neither the killer nor the victim, did
                // positive damage and last hit within 12 s. Each gets its total damage for this
                // life.
                for (int i = 0; i < damagers.Count; i++)
                {
                    if (damagers[i].damager)
                    {
                        if (damagers[i].damager.mPhotonPlayer.ID != damagerID)
                        {
                            if (damagers[i].damager.mPhotonPlayer.ID != mPhotonPlayer.ID)
                            {
                                if (damagers[i].damageAmount > 0)
                                {
                                    if (Time.time - damagers[i].timeLastDamaged < 12f)
                                    {
                                        damagers[i].damager.mPhotonView.RPC("GotKillAssist", damagers[i].damager.mPhotonPlayer, damagers[i].damageAmount, mPhotonPlayer.ID);
                                    }
                                }
                            }
                        }
                    }
                }
                // Clearing the list means the next life starts with no assist history.
                damagers.Clear();
                
            }
        }
    }

    /// <summary>
    /// Runs on the assisting player's owner. Money and XP both equal the damage truncated to an
    /// int.
    /// </summary>
    [PunRPC]
    void GotKillAssist(float amount, int killedID)
    {
        // Below 75 damage it is a plain assist. At 75 or more, for example 80.6, it gives 80
        // money, 80 XP and one extra kill.
        if (amount < 75f)
        {
            PopupMenuScript.Instance.showPopup("KILL ASSIST", string.Empty, (int)amount, WeaponType.AK12, 0.85f);
            GameManager.Instance.AddMoney((int)amount);
            GameManager.Instance.AddXP((int)amount);
        }
        else
        {
            PopupMenuScript.Instance.showPopup("ASSIST COUNTS AS KILL", string.Empty, (int)amount, WeaponType.AK12, 0.9f);
            GameManager.Instance.AddMoney((int)amount);
            GameManager.Instance.AddXP((int)amount);
            UpdateMPKills(multiplayerNumberOfKills + 1);
            // The killstreak grows only while the assister is alive and has lived more than 1 s.
            if (_health > 0.0f && mTimeLiving > 1f)
            {
                KillstreakManager.singleton.AddKillToKillStreak();
            }
        }
    }

    /// <summary>
    /// Fades the upper-body override layer on remote players after a hit. It is left alone while
    /// reloading or dead.
    /// </summary>
    void mpHandleHurt()
    {
        if (localPlayer() || mpReloading || mpHealth <= 0f)
        {
            return;
        }
        float hurtStop = 1.2f;

        // mpTimeSinceHurt rises each frame and is clamped at 1.2. Once it reaches 1.2, the else
        // branch sets the weight to 0.
        if (mpTimeSinceHurt < hurtStop)
        {
            mpTimeSinceHurt = Mathf.Clamp(mpTimeSinceHurt + Time.deltaTime, 0f, hurtStop);

            // The weight is full for the first 0.3 s, then follows 1.2 − 1.3t. At t = 0.3 it is
            // 0.81, at 0.6 it is 0.42, and it reaches 0 near t = 0.92.
            if (mpTimeSinceHurt >= 0.3f)
            {
                float hurtDecayTime = 1.3f;
                humanMeshAnimator.SetLayerWeight(GameManager.UPPERBODY_OVERRIDE_LAYER, Mathf.Clamp(-mpTimeSinceHurt * hurtDecayTime + hurtStop, 0f, 1f));
            }
            else
            {
                humanMeshAnimator.SetLayerWeight(GameManager.UPPERBODY_OVERRIDE_LAYER, 1f);
            }
        }
        else if (!mpReloading)
        {
            humanMeshAnimator.SetLayerWeight(GameManager.UPPERBODY_OVERRIDE_LAYER, 0f);
        }

    }
    /// <summary>
    /// Records the weapon and the damager's position, then subtracts through the health setter. All
    /// the setter's rules apply, so on non-local players the health is not changed.
    /// </summary>
    public void damagePlayer(float damage, Transform damager, Vector3 bulletHitPoint, bool locallyHurt = true, WeaponType damagerWeapon = WeaponType.AK12)
    {
        weaponLastDamagedFrom = damagerWeapon;
        lastDamagerPosition = damager.position;
        
        health -= damage;
        
    }

    /// <summary>
    /// Turns off collisions on both the rigidbody and the CharacterController and hides the guns.
    /// getOutOfVehicle reverses all three. playerCollider must have an attached rigidbody.
    /// </summary>
    public void getInsideVehicle()
    {
        playerCollider.attachedRigidbody.detectCollisions = false;
        controller.detectCollisions = false;
        disableGunRenderers(false);
    }

    public void getOutOfVehicle()
    {
        playerCollider.attachedRigidbody.detectCollisions = true;
        controller.detectCollisions = true;
        disableGunRenderers(true);
    }

    /// <summary>
    /// Re-enables every renderer, including those on inactive children, undoing DisableAllRenderers
    /// from the death sequence. Health is reset through the field, so the setter's hurt and death
    /// logic and the mpHealth sync do not run.
    /// </summary>
    public void ResetStats()
    {
        Renderer[] renderers = this.GetComponentsInChildren<Renderer>(true);
        for (int i = 0; i < renderers.Length; i++)
        {
            renderers[i].enabled = true;
        }
        disableMuzzleFlashLight();
        _health = maxHealth;
    }

    void ReloadAllRounds()
    {
        // Total ammo is magSize × totalMags, times 1.5 with ExtraMags and then truncated. A
        // 30-round mag with 4 mags gives 180, and 7 × 3 × 1.5 = 31.5 gives 31.
        float perkMultiplier = HasPerk(PerkManager.Perk.ExtraMags) ? 1.5f : 1.0f;

        for (int i = 0; i < currentGunStats.Length; i++)
        {
            currentGunStats[i].totalAmmo = (int)(currentGunStats[i].magSize * currentGunStats[i].totalMags * perkMultiplier);
            // In Gun Game, matched by this exact string, every gun gets 1000 rounds.
            if (multiplayerMode == "Gun Game")
            {
                currentGunStats[i].totalAmmo = 1000;
            }
            reloadRoundsInMagazineWithIndex(i);
        }
    }
    

    /// <summary>
    /// Only the local player drives the gun animator. Shell-reloading guns get the Reloading bool,
    /// and ending a reload stamps timeLastReloadFinished. mCurrentWeaponIndex must be inside
    /// currentGunStats.
    /// </summary>
    public bool gunReloading
    {
        get
        {
            return _gunReloading;
        }
        set
        {
            _gunReloading = value;
            if (localPlayer())
            {
                if (currentGunStats != null && currentGunStats[mCurrentWeaponIndex].hasShellReloading)
                {
                    currentGunStats[mCurrentWeaponIndex].gunAnimator.SetBool("Reloading", value);
                }
                if (!value)
                {
                    timeLastReloadFinished = Time.time;
                }
            }
        }
    }
    /// <summary>
    /// Only the local player's setter changes health. Other copies get their value through
    /// HealthUpdated.
    /// </summary>
    public float health
    {
        get
        {
            return _health;
        }
        set
        {
            if (!localPlayer())
            {
                return;
            }
            
            // Damage is ignored while the vehicle camera is in use, and during the first 1.5 s of
            // life outside multiplayer.
            if (GlobalVehicleCamera.Instance.inUse || (mTimeLiving < 1.5f && !MULTIPLAYER))
            {
                return;
            }

            if (MULTIPLAYER)
            {
                UpdateTabItemColorForHealth(value);
            }
            
            // A drop in health while shouldBeAlive restarts timeSinceDamaged, flashes the hurt
            // marker and adds aim flinch. The flinch is ±8 on each axis, or ±3 when aiming down
            // sights.
            if (value < _health && shouldBeAlive)
            {
                
                timeSinceDamaged = 0f;
                
                GameManager.Instance.hurtMarker.color = new Color(1.0f, 1.0f, 1.0f, 1f);
                AudioManager.Instance.playGetHitSound();

                float weaponJitter = 8f;
                if (actuallyAimingDownSights)
                {
                    weaponJitter = 3f;
                }
                aimFlinchAdd = new Vector2(UnityEngine.Random.Range(-weaponJitter, weaponJitter), UnityEngine.Random.Range(-weaponJitter, weaponJitter));
            }

            _health = value;
            // Health is clamped at zero and mirrored into mpHealth.
            if (_health < 0f)
            {
                _health = 0f;
            }

            mpHealth = _health;
            // The low-health sound starts only on the hit that leaves health at or below 30%,
            // which is why it checks timeSinceDamaged == 0 set above. With a max of 100, a hit to
            // 25 plays it.
            if (_health > 0 && (mpHealth / maxHealth) <= 0.3f && timeSinceDamaged == 0f)
            {
                AudioManager.Instance.playHealthLowSound();
            }
            else if (_health <= 0f || (mpHealth > 0 && (mpHealth / maxHealth) > 0.3f))
            {
                AudioManager.Instance.FadeOutHealthLowSound();
            }

            // GameManager.playerLiving gates the death sequence, and SetPlayerLiving(false) below
            // clears it, so the sequence runs once per life.
            if (_health <= 0f && GameManager.playerLiving)
            {
                KillstreakManager.singleton.ResetCurrentKillStreak();
                grenadeAnimator.StopPlayback();
                if (focusingOnObject)
                {
                    stopFocusing();
                }

                if (!Spectator.singleton)
                {
                    BlackFadeScript.Instance.Fade();
                }

                // Death with shouldBeAlive already false, as after an Elimination death, sets the
                // fade color to black.
                if (!shouldBeAlive)
                {
                    BlackFadeScript.Instance.SetColor(Color.black);
                }


                GameManager.Instance.SetPlayerLiving(false);
                disableKnifeArms();
                disableGrenadeArms();

                DisableAllRenderers();

                if (shouldBeAlive)
                {
                    // CancelInvoke stops every pending Invoke on this component, so timed actions
                    // queued during life do not fire after death.
                    CancelInvoke();
                    if (PhotonNetwork.inRoom && teamNumber == 10)
                    {
                        CheckTeamNumber();
                    }
                }
                if (focusingOnObject)
                {
                    stopFocusing();
                }
                if (scopeTexture.enabled)
                {
                    scopeTexture.enabled = false;
                }

                SetScopeBlacknessTextureEnabled(false);
                throwingGrenade = false;
                knifing = false;
                CrosshairScript.Instance.show(false);
                switchingWeapon = false;
                disableMuzzleFlashLight();
                die();

                AudioManager.Instance.StopHealthLowSound();
                // A death sound plays about one time in three, with the indoor check passed in.
                if (UnityEngine.Random.Range(0, 3) == 1)
                {
                    AudioManager.Instance.PlayDeathSound(IsIndoor());
                }

                // In Elimination, shouldBeAlive is cleared, so further drops skip hurt effects and
                // the black fade branch applies.
                if (MatchManager.singleton && MatchManager.singleton.mpMode == MatchManager.MultiplayerMode.Elimination)
                {
                    shouldBeAlive = false;
                }
            }
        }

    }

    /// <summary>
    /// Showing turns the object on and re-enables its child renderers. This is needed because
    /// DisableAllRenderers also disables renderers under inactive objects.
    /// </summary>
    private void SetScopeBlacknessTextureEnabled(bool shouldShow)
    {
        if (shouldShow)
        {
            if (!scopeTextureBlackness.activeSelf)
            {
                scopeTextureBlackness.SetActive(true);
                Renderer[] rs = scopeTextureBlackness.transform.GetComponentsInChildren<Renderer>();
                for (int i = 0; i < rs.Length; i++)
                {
                    rs[i].enabled = true;
                }
            }
        }
        else
        {
            if (scopeTextureBlackness.activeSelf)
            {
                scopeTextureBlackness.SetActive(false);
            }
        }
    }

    private void DisableAllRenderers()
    {
        // Passing true includes inactive children, so hidden parts stay disabled if they are
        // activated later.
        Renderer[] renderers = this.GetComponentsInChildren<Renderer>(true);
        for (int i = 0; i < renderers.Length; i++)
        {
            renderers[i].enabled = false;
        }
    }

    /// <summary>
    /// Returns the angle between the vectors with the sign of their 2D cross product. (1,0) to
    /// (0,1) gives +90 and the reverse gives −90. Mathf.Sign returns 1 for zero, so opposite
    /// vectors give +180.
    /// </summary>
    private static float GetAngle(Vector2 v1, Vector2 v2)
    {
        //cross product
        float sign = Mathf.Sign(v1.x * v2.y - v1.y * v2.x);
        return Vector2.Angle(v1, v2) * sign;
    }
    /// <summary>
    /// Looks up ShakeCamera on each call, so the camera transform must carry one.
    /// </summary>
    public void shakeCamera(float intensity)
    {
        cameraTransform.GetComponent<ShakeCamera>().DoShake(intensity);
    }

    /// <summary>
    /// Multiplayer only, and only when the animated mesh exists. Remote copies update the animator
    /// and move their name tag to the crouch height or back.
    /// </summary>
    [PunRPC]
    public void ChangeCrouchState(bool value)
    {
        if (!MULTIPLAYER || !humanMeshAnimator)
        {
            return;
        }
        
        mpCrouching = value;
        crouching = value;

        //multiplayer
        if (!localPlayer())
        {
            humanMeshAnimator.SetBool("Crouching", crouching);
            if (mpNameTag)
            {
                if (mpCrouching)
                {
                    mpNameTag.SetToCrouchHeight();
                }
                else
                {
                    mpNameTag.ResetHeight();
                }
            }
        }
    }

    /// <summary>
    /// Refreshes the tab entry's team flag every time and marks the player living when value is
    /// above zero.
    /// </summary>
    void UpdateTabItemColorForHealth(float value)
    {
        if (value > 0f)
        {
            if (tabItem)
            {
                tabItem.UpdateIsOnTeam(IsPlayerOnTeam(this, GameManager.playerScript));
                tabItem.UpdateLivingStatus(true);
            }
        }
        else
        {
            if (tabItem)
            {
                tabItem.UpdateIsOnTeam(IsPlayerOnTeam(this, GameManager.playerScript));
                tabItem.UpdateLivingStatus(false);
            }
        }
    }

    /// <summary>
    /// Counts the player as indoors when geometry lies within 15 units straight above.
    /// </summary>
    public bool IsIndoor()
    {
        RaycastHit hit;
        if (Physics.Raycast(transform.position, Vector3.up, out hit, 15f, (int)GameManager.Instance.geometryLayerMask))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Runs on the owner through localHurt and on every client as an RPC. mpHealth is written only
    /// at the end, so the checks above still see the previous value.
    /// </summary>
    [PunRPC]
    void HealthUpdated(float value)
    {
        // A value of exactly 100 or 60 is taken as a spawn. These are the normal and hardcore
        // maxima used below, and the stamp feeds spawn protection in hurt and PlayerHitPlayer.
        if ((value == 100f) || (value == 60f))
        {
            timeLastSpawned = Time.time;
        }
        UpdateTabItemColorForHealth(value);
        
        
        if (!isMine)
        {
            _health = value;
            
            // A rise from zero or below to above zero means a remote player has respawned. If it
            // has not moved from its death position yet, the animation reset waits for the new
            // position.
            if (mpHealth <= 0f && value > 0f)
            {
                isHumanMeshVisible = true;
                mpRespawnTime = Time.time;
                if (transform.position != deathPosition)
                {
                    resetHumanMeshAnimation();
                }
                else
                {
                    waitingForNewRespawnPosition = true;
                }
                wasHeadshotted = false;
                wasKnifed = false;

                
                forcePosition = false;
            }
            else if (value <= 0f && mpDeathAnimationPlayed)
            {
                ShowHideHumanMesh(false);
            }
            if (value > 0f)
            {
                mpDeathAnimationPlayed = true;
            }

            // Name-tag health is shown against 100, or 60 in hardcore. A value of 45 shows 0.45,
            // or 0.75 in hardcore.
            float maxHp = 100f;
            if (GameManager.Instance.hardcoreMode)
            {
                maxHp = 60f;
            }
            if (mpNameTag)
            {
                mpNameTag.SetHealthNormalized(value / maxHp);
            }
            
        }
        
        mpHealth = value;
    }

    /// <summary>
    /// Only dead players (mpHealth ≤ 0) are moved. A living player just has forcePosition cleared.
    /// The spawn scoring reads forcedPosition as the player's location, and with forcedAlive it
    /// counts a player not yet alive again.
    /// </summary>
    public void ForcePosition(Vector3 pos, bool beForcedAlive = true)
    {
        if (mpHealth > 0f)
        {
            forcePosition = false;
            return;
        }
        
        
        transform.position = pos;
        
        
        
        forcePosition = true;
        forcedPosition = pos;
        forcedAlive = beForcedAlive;
    }

    [PunRPC]
    public void GetBestSpawnPointForPlayer(int flagIDToSpawnOn, PhotonMessageInfo info)
    {
        // A request that lands on a view this client does not own is handed to the local player's
        // script, so the work always runs on this client's own player object.
        if (!isMine && GameManager.playerScript)
        {
            GameManager.playerScript.GetBestSpawnPointForPlayer(flagIDToSpawnOn, info);
            return;
        }
        
        
        // The four team modes use team spawn points in the else branch. Every other mode scores
        // GameManager.coverPoints, which must not be empty.
        if (MatchManager.singleton && MatchManager.singleton.mpMode != MatchManager.MultiplayerMode.Elimination && MatchManager.singleton.mpMode != MatchManager.MultiplayerMode.TeamDeathmatch && MatchManager.singleton.mpMode != MatchManager.MultiplayerMode.Conquest && MatchManager.singleton.mpMode != MatchManager.MultiplayerMode.GunGame)
        {
            int bestFlagIndexForSpawningOn = 0;
            float lowestResult = 999999f;
            
            PlayerScript ps;
            if (GameManager.players.TryGetValue(info.sender.ID, out ps))
            {
                for (int i = 0; i < GameManager.coverPoints.Length; i++)
                {
                    float playerScore = 0f;
                    if (MULTIPLAYER)
                    {
                        foreach (KeyValuePair<int, PlayerScript> kvp in GameManager.players)
                        {
                            if (kvp.Value && kvp.Value.mPhotonPlayer.ID != (info.photonView.owner.ID))
                            {
                                // A player is counted if alive by mpHealth, forced alive at a
                                // spawn, or the local player with health left. The requester is
                                // excluded.
                                if (kvp.Value.mpHealth > 0f || kvp.Value.forcePosition && kvp.Value.forcedAlive || kvp.Value.isMine && kvp.Value.health > 0f)
                                {
                                    Vector3 playerPos = kvp.Value.transform.position;
                                    if (kvp.Value.forcePosition)
                                    {
                                        playerPos = kvp.Value.forcedPosition;
                                    }
                                    float distanceToPV = (GameManager.coverPoints[i].transform.position - playerPos).magnitude;
                                    float closeOverFlow = 45f;
                                    float closeMul = 1f;

                                    float flagPlayerBlockDistance = 9.5f;
                                    // Beyond 9.5 units a player adds max(45 − (d − 9.5), 0): 20
                                    // units gives 34.5, and 60 gives 0. Within 9.5 the player adds
                                    // 45 × max(9.5 / (d + 0.01), 2): 5 units gives 90, and 1 unit
                                    // about 423.
                                    if (distanceToPV < flagPlayerBlockDistance)
                                    {
                                        closeMul = Mathf.Max(flagPlayerBlockDistance / (distanceToPV + 0.01f), 2f);
                                        distanceToPV = 0f;
                                    }
                                    else
                                    {
                                        distanceToPV = Mathf.Max((distanceToPV - flagPlayerBlockDistance), 0f);
                                    }

                                    playerScore += Mathf.Clamp(closeOverFlow - distanceToPV, 0f, closeOverFlow) * closeMul;
                                }
                            }
                        }
                    }
                    // The lowest total wins; on a tie the earlier index is kept.
                    if (playerScore < lowestResult)
                    {
                        bestFlagIndexForSpawningOn = i;
                        lowestResult = playerScore;
                    }
                }
                
                // The requester is placed 2 units above the cover point and gets the point through
                // SetSpawnPoint.
                ps.ForcePosition(GameManager.coverPoints[bestFlagIndexForSpawningOn].transform.position + new Vector3(0f, 2f, 0f));
                info.photonView.RPC("SetSpawnPoint", info.sender, GameManager.coverPoints[bestFlagIndexForSpawningOn].transform.position);
            }
        }
        else
        {
            // When spawns are flipped, teams 0 and 1 swap spawn tags. Any team number other than 0
            // after the swap uses TeamOneSpawn.
            CheckIfSpawnsShouldFlip();

            PlayerScript ps;
            if (MatchManager.singleton && GameManager.players.TryGetValue(info.sender.ID, out ps))
            {
                bool isConquest = (MatchManager.singleton.mpMode == MatchManager.MultiplayerMode.Conquest);
                
                string tagToGet = "TeamZeroSpawn";
                int psTeamNum = ps.teamNumber;

                if (spawnPointsFlipped)
                {
                    if (psTeamNum == 1)
                    {
                        psTeamNum = 0;
                    }
                    else
                    {
                        psTeamNum = 1;
                    }
                }
                
                if (psTeamNum == 0)
                {
                    tagToGet = "TeamZeroSpawn";
                }
                else
                {
                    tagToGet = "TeamOneSpawn";
                }
                
                GameObject[] spawnPoints = GameObject.FindGameObjectsWithTag(tagToGet);

                // In Conquest, a known flag ID uses that flag's spawns, while -100 and 100 use the
                // base spawn tags. Any other ID returns with no reply.
                if (isConquest)
                {
                    if (MatchManager.singleton.flags.ContainsKey(flagIDToSpawnOn))
                    {
                        spawnPoints = new GameObject[MatchManager.singleton.flags[flagIDToSpawnOn].spawns.Count];
                        for (int i = 0; i < spawnPoints.Length; i++)
                        {
                            spawnPoints[i] = MatchManager.singleton.flags[flagIDToSpawnOn].spawns[i].gameObject;
                        }
                    }
                    else
                    {
                        if (flagIDToSpawnOn == -100)
                        {
                            spawnPoints = GameObject.FindGameObjectsWithTag("ConquestZeroSpawn");
                        }
                        else if (flagIDToSpawnOn == 100)
                        {
                            spawnPoints = GameObject.FindGameObjectsWithTag("ConquestOneSpawn");
                        }
                        else
                        {
                            return;
                        }
                    }
                }


                // One counter per spawn point records how many enemies can see it. The chosen list
                // must not be empty, or the indexing below throws.
                List<teamSpawnPoint> numPlayersLookingAtSpawnPoints = new List<teamSpawnPoint>();
                for (int i = 0; i < spawnPoints.Length; i++)
                {
                    teamSpawnPoint sp;
                    sp.index = i;
                    sp.numPlayersLookingAt = 0;
                    numPlayersLookingAtSpawnPoints.Add(sp);
                }
                foreach (KeyValuePair<int, PlayerScript> kvp in GameManager.players)
                {
                    if (kvp.Value && kvp.Value.mPhotonPlayer.ID != (info.photonView.owner.ID) && (IsPlayerOnTeam(kvp.Value, ps) == false))
                    {
                        if (kvp.Value.mpHealth > 0f || kvp.Value.forcePosition && kvp.Value.forcedAlive || kvp.Value.isMine && kvp.Value.health > 0f)
                        {
                            Vector3 lookDir = Vector3.zero;

                            // The local player's view comes from its camera angles, and remote
                            // players from their synced aim. Either is turned into a forward
                            // vector.
                            if (kvp.Value.isMine)
                            {
                                lookDir = kvp.Value.cameraTransform.localEulerAngles;
                            }
                            else
                            {
                                lookDir = new Vector3(kvp.Value.sLatestAimXY.x, kvp.Value.sLatestAimXY.y, 0f);
                            }
                            Vector3 playerLookingDirection = Quaternion.Euler(lookDir) * Vector3.forward;
                            for (int i = 0; i < spawnPoints.Length; i++)
                            {
                                Vector3 spawnPointToRay = (spawnPoints[i].transform.position + new Vector3(0f, 2f, 0f));
                                Vector3 lookDirection = ((spawnPointToRay) - kvp.Value.transform.position);
                                // A point counts as seen when its spot 2 units up lies within 90°
                                // of the view and no geometry blocks the ray to it.
                                if (Vector3.Angle(playerLookingDirection, lookDirection.normalized) < 90f)
                                {
                                    RaycastHit obstacleHit;
                                    if (Physics.Raycast(kvp.Value.transform.position, lookDirection.normalized, out obstacleHit, lookDirection.magnitude, (int)GameManager.Instance.geometryLayerMask))
                                    {
                                        continue;
                                    }
                                    teamSpawnPoint k = numPlayersLookingAtSpawnPoints[i];
                                    k.numPlayersLookingAt++;
                                    numPlayersLookingAtSpawnPoints[i] = k;
                                }
                                
                            }
                        }
                    }
                }

                // After sorting by count, every point tied at the lowest count goes on to a
                // distance check.
                numPlayersLookingAtSpawnPoints.Sort((a, b) => a.numPlayersLookingAt.CompareTo(b.numPlayersLookingAt));

                int lowestNumberFound = numPlayersLookingAtSpawnPoints[0].numPlayersLookingAt;
                List<teamSpawnPoint> spawnPointsWithSameNumberOfPlayersAsBestSpawnPoint = new List<teamSpawnPoint>();
                for (int i = 0; i < numPlayersLookingAtSpawnPoints.Count; i++)
                {
                    if (numPlayersLookingAtSpawnPoints[i].numPlayersLookingAt == lowestNumberFound)
                    {
                        spawnPointsWithSameNumberOfPlayersAsBestSpawnPoint.Add(numPlayersLookingAtSpawnPoints[i]);
                    }
                }

                Transform newSpawnPoint = null;
                if (spawnPointsWithSameNumberOfPlayersAsBestSpawnPoint.Count == 0)
                {
                    newSpawnPoint = spawnPoints[numPlayersLookingAtSpawnPoints[0].index].transform;
                }
                else
                {
                    int bestSpawnPointIndex = 0;
                    float bestSpawnPointScore = 999999f;
                    
                    for (int i = 0; i < spawnPointsWithSameNumberOfPlayersAsBestSpawnPoint.Count; i++)
                    {
                        float playerScore = 0f;
                        if (MULTIPLAYER)
                        {
                            foreach (KeyValuePair<int, PlayerScript> kvp in GameManager.players)
                            {
                                if (kvp.Value && kvp.Value.mPhotonPlayer.ID != (info.photonView.owner.ID) && (IsPlayerOnTeam(kvp.Value, ps) == false))
                                {
                                    if (kvp.Value.mpHealth > 0f || kvp.Value.forcePosition && kvp.Value.forcedAlive || kvp.Value.isMine && kvp.Value.health > 0f)
                                    {
                                        Vector3 playerPos = kvp.Value.transform.position;
                                        if (kvp.Value.forcePosition)
                                        {
                                            playerPos = kvp.Value.forcedPosition;
                                        }
                                        float distanceToPV = (spawnPoints[spawnPointsWithSameNumberOfPlayersAsBestSpawnPoint[i].index].transform.position - playerPos).magnitude;
                                        float closeOverFlow = 45f;
                                        float closeMul = 1f;

                                        distanceToPV = Mathf.Max((distanceToPV), 0f);
                                        
                                        // Among tied points, each enemy adds max(45 − d, 0), with
                                        // no 9.5-unit zone here, and the lowest total wins.
                                        playerScore += Mathf.Clamp(closeOverFlow - distanceToPV, 0f, closeOverFlow) * closeMul;
                                    }
                                }
                            }
                        }
                        if (playerScore < bestSpawnPointScore)
                        {
                            bestSpawnPointIndex = i;
                            bestSpawnPointScore = playerScore;
                        }
                    }
                    newSpawnPoint = spawnPoints[spawnPointsWithSameNumberOfPlayersAsBestSpawnPoint[bestSpawnPointIndex].index].transform;
                }

                // Elimination discards the scoring and picks a random point from the list.
                if (MatchManager.singleton && MatchManager.singleton.mpMode == MatchManager.MultiplayerMode.Elimination)
                {
                    newSpawnPoint = spawnPoints[UnityEngine.Random.Range(0, spawnPoints.Length)].transform;
                }
                
                
                // The offset radius is half of the first child's x scale, times a random 0.1–0.85.
                // With a scale of 10 and a factor of 0.5, the point moves 2.5 units at a random
                // angle in the XZ plane. Each point needs at least one child.
                float dispFromScaleX = (newSpawnPoint.GetChild(0).localScale.x * 0.5f) * UnityEngine.Random.Range(0.1f, 0.85f);
                float angleOfDisplacement = UnityEngine.Random.Range(0f, 2f * Mathf.PI);
                Vector3 displacedNSP = newSpawnPoint.position + new Vector3(Mathf.Cos(angleOfDisplacement) * dispFromScaleX, 0f, Mathf.Sin(angleOfDisplacement) * dispFromScaleX);

                // The forced position sits 2 units above the offset point, while the reply carries
                // the ground-level point. The spawn time and flag set here feed the spawn
                // protection in PlayerHitPlayer.
                ps.ForcePosition(displacedNSP + new Vector3(0f, 2f, 0f));
                ps.timeLastSpawned = Time.time;
                ps.lastSpawnFlag = flagIDToSpawnOn;
                info.photonView.RPC("SetSpawnPoint", info.sender, displacedNSP);
            }
        }
    }

    /// <summary>
    /// Stores the point chosen by GetBestSpawnPointForPlayer and marks it received.
    /// hasSpawnedForFirstTime only ever turns true.
    /// </summary>
    [PunRPC]
    void SetSpawnPoint(Vector3 position)
    {
        spawnPoint = position;
        spawnPointReceived = true;
        if (!hasSpawnedForFirstTime)
        {
            hasSpawnedForFirstTime = true;
        }
    }

    [PunRPC]
    void MapVotedFor(string mapName)
    {
        if (RoundOverStats.singleton)
        {
            RoundOverStats.singleton.ShowMapVotedFor(mapName);
        }
    }

    /// <summary>
    /// Goes to every client, the voter included, and each shows the vote when a round-over screen
    /// exists.
    /// </summary>
    public void VoteForMap(string mapName)
    {
        mPhotonView.RPC("MapVotedFor", PhotonTargets.All, mapName);
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using AmplifyColor;
using CodeStage.AntiCheat.ObscuredTypes;
using ExitGames.Client.Photon;
using Photon;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;
using Random = System.Random;

public partial class PlayerScript : Photon.MonoBehaviour
{
    private void ClientTick()
    {
        timeSinceLastTick += Time.deltaTime;
        // Runs the body at most 15 times a second; resetting to zero rather than subtracting drops
        // any leftover time, so a long frame still yields one tick.
        if (timeSinceLastTick >= 1.0f/15)
        {
            timeSinceLastTick = 0;

            if (localPlayer())
            {
                // Only rewrites the ammo text when either count changed since the last tick,
                // avoiding a string rebuild every tick.
                if (ammoInMagLastTick != (int)currentGunStats[mCurrentWeaponIndex].ammoInMagazine || totalAmmoLastTick != (int)currentGunStats[mCurrentWeaponIndex].totalAmmo)
                {
                    GameManager.Instance.ammoText.text = currentGunStats[mCurrentWeaponIndex].ammoInMagazine + "/" +
                                                         currentGunStats[mCurrentWeaponIndex].totalAmmo;

                    ammoInMagLastTick = (int)currentGunStats[mCurrentWeaponIndex].ammoInMagazine;
                    totalAmmoLastTick = (int)currentGunStats[mCurrentWeaponIndex].totalAmmo;
                }
            }

            if (MULTIPLAYER)
            {
                //REMOTE CLIENT EXPLOSIVE WEAPON INFO SEND
                if (bulletsShotSinceLastTick > 0 && localPlayer() &&
                    currentGunStats[mCurrentWeaponIndex].isExplosive)
                {
                    // Spread is sent scaled by ten in a byte, so 2.5 becomes 25; spread above 25.5
                    // or more than 255 shots per tick overflows the byte.
                    mPhotonView.RPC("RpcShoot", PhotonTargets.All, PhotonNetwork.player.ID, currentGunStats[mCurrentWeaponIndex].maxDamage,
                        lastBulletShotPosition, lastBulletShotDirection, (byte) bulletsShotSinceLastTick,
                        (byte)(lastBulletShotSpread * 10f));
                }

                // Cleared every tick even for non-explosive weapons or remote players, so the
                // count never carries into the next tick.
                bulletsShotSinceLastTick = 0;

                //CLIENT SEND REQUESTS FOR DAMAGE TO PLAYER
                if (damageToPlayersSinceLastTick.Count > 0)
                {
                    // Hit point, damager and weapon come from the newest entry only; earlier
                    // entries contribute just their damage to the total.
                    Vector3 localHitPoint = damageToPlayersSinceLastTick[damageToPlayersSinceLastTick.Count - 1].localHitPoint;
                    PlayerScript damager = damageToPlayersSinceLastTick[damageToPlayersSinceLastTick.Count - 1].damager;
                    WeaponType weaponHurtWith = damageToPlayersSinceLastTick[damageToPlayersSinceLastTick.Count - 1].weaponHurtWith;

                    float totalDamage = 0;
                    for (int i=0;i< damageToPlayersSinceLastTick.Count;i++)
                    {
                        totalDamage += damageToPlayersSinceLastTick[i].damage;
                    }

                    // One request per tick goes to the master client with the summed damage, e.g.
                    // hits of 20, 20 and 15 arrive as 55.
                    mPhotonView.RPC("PlayerHitPlayer", PhotonTargets.MasterClient, damager.mPhotonPlayer.ID,
                        totalDamage, localHitPoint,
                        (byte) weaponHurtWith);

                    // Cleared after sending so the same damage is never requested twice.
                    damageToPlayersSinceLastTick.Clear();
                }

            }
        }
    }

    private void HandleCustomPropertiesCheck()
    {
        timeSinceCustomPropertiesChecked += Time.deltaTime;
        if (timeSinceCustomPropertiesChecked > 1)
        {
            timeSinceCustomPropertiesChecked = 0;

            // Properties are only read while rank or team still hold 255 or 10, values this check
            // treats as not yet set.
            if (mpRank == 255 || teamNumber == 10)
            {
                //MASTER SENDS OUT UPDATE TO PROPERTIES, SEE IF IT NEEDS TO BE UPDATED
                if (mPhotonPlayer.customProperties != null &&
                    mPhotonPlayer.customProperties.ContainsKey("teamNumber"))
                {
                    RefreshMPPerks(mPhotonPlayer.customProperties);

                    // The casts assume the master wrote "overpowered" and "rank" alongside
                    // "teamNumber"; only "killstreak" is checked for presence.
                    if (overpowered != (bool)mPhotonPlayer.customProperties["overpowered"])
                    {
                        overpowered = (bool)mPhotonPlayer.customProperties["overpowered"];
                    }                    
                    
                    if (mpRank != (byte)mPhotonPlayer.customProperties["rank"])
                    {
                        SetRank((byte)mPhotonPlayer.customProperties["rank"]);
                    }
                    
                    if (teamNumber != (byte)mPhotonPlayer.customProperties["teamNumber"])
                    {
                        UpdateTeamNumber((byte)mPhotonPlayer.customProperties["teamNumber"]);
                    }

                    // Killstreak is optional in the properties, so its key is tested before the
                    // cast.
                    if (mPhotonPlayer.customProperties.ContainsKey("killstreak") && (byte)currentKillstreak != (byte)mPhotonPlayer.customProperties["killstreak"])
                    {
                        Updatekillstreak((KillstreakManager.Killstreak)(byte)mPhotonPlayer.customProperties["killstreak"]);
                    }
                }
            }
        }
    }

    private void HandleMultiplayerErrorChecks()
    {
        // Until the first spawn the player is parked 200 below the first cover point.
        if (!hasSpawnedForFirstTime)
        {
            //FIX FOR PEOPLE WHO SPAWN AFTER THEY FALL OUT OF THE MAP
            transform.position = new Vector3(0, GameManager.coverPoints[0].transform.position.y - 200, 0);
        }

        //MAKE SURE VELOCITY IS UP TO DATE
        photonTransformView.SetSynchronizedValues(controller.velocity, 0);

        //LOCAL PING
        ProcessLocalPing();

        timeSinceGettingSpawn += Time.deltaTime;

        // After five seconds of play, the master client creates the match manager as a scene
        // object if none exists, so it outlives the player who made it.
        if (timeSinceStart > 5)
        {
            if (PhotonNetwork.isMasterClient && !MatchManager.singleton)
            {
                Debug.Log("MAKE IT!!");
                PhotonNetwork.InstantiateSceneObject("Match Manager", Vector3.zero, Quaternion.identity, 0, null);
            }
        }

        //MAKE SURE MAP IS RIGHT
        if (timeSinceStart > 5 && Time.time - timeMapChecked > 5)
        {
            timeMapChecked = Time.time;
            // If the room's map differs from the loaded scene, the player leaves and returns to
            // the multiplayer scene; checked at most every five seconds.
            if ((string)PhotonNetwork.room.customProperties["mapName"] != SceneManager.GetActiveScene().name)
            {
                PhotonNetwork.Disconnect();
                SceneManager.LoadScene("MultiplayerScene");
            }
        }

        // A player more than 300 below the first cover point, still falling faster than 10 and at
        // least 0.8 seconds past the last respawn, is killed and respawned; the timer stops this
        // firing every frame.
        if (transform.position.y < GameManager.coverPoints[0].transform.position.y - 300)
        {
            //SOMETIMES YOU CAN KIND OF FALL THROUGH THE MAP AND DIE, MAKE SURE YOU CAN'T
            if (controller.velocity.y<-10 && timeSinceGettingSpawn>0.8f)
            {
                timeSinceGettingSpawn = 0;
                // 999 marks a death with no player damager.
                setLastDamagerID(999);
                health = 0;

                GetBestSpawnPoint();

                // The master client also leaves in this case, except within three seconds of
                // becoming master or on a dedicated host.
                if (PhotonNetwork.isMasterClient && Time.time-timeMasterClientSwitched>3 && !dedicated)
                {
                    //SOMETIMES IF YOU'RE THE MASTER CLIENT AND GUNS FAIL TO SYNC XI, SO IF YOU'RE THE MASTER CLIENT AND
                    //YOU FALL THROUGH THE MAP, YOU LEAVE
                    PhotonNetwork.Disconnect();
                    SceneManager.LoadScene("MultiplayerScene");
                }
            }
        }
    }

    private void HandleNameTagShowing()
    {
        if(!GameManager.playerScript)
            return;

        bool otherPlayerIsOnMyTeam = IsPlayerOnTeam(this, GameManager.playerScript);
        float localPlayerDotOtherPlayer = Vector3.Dot(GameManager.playerScript.cameraTransform.forward, (_transform.position - GameManager.playerScript.cameraTransform.position).normalized);

        // Enemies show within 20 units, teammates within 50, and teammates almost straight ahead
        // (dot above 0.97, about 14 degrees) at any distance.
        float nameTagShowDist = 20;
        if (otherPlayerIsOnMyTeam)
        {
            nameTagShowDist = 50;
            if (localPlayerDotOtherPlayer > 0.97f)
                nameTagShowDist = 10000;
        }

        //LOCAL PLAYER MUST BE CLOSE OR PRETTY CLOSE, PLUS THEY NEED BE ON SCREEN SOMEWHERE
        bool inShowingRadius = (GameManager.playerScript.cameraTransform.position - transform.position).sqrMagnitude <
                               nameTagShowDist * nameTagShowDist;

        // The map counts as open only if the map item exists and its image is enabled.
        bool mapOpen = (bool)mapItem && mapItem.activeImage.enabled;

        bool showNameTag = false;
        //REQUIREMENTS FOR SHOWING A NAMETAG

        if ((float)mpHealth > 0 && inShowingRadius)
        {
            if (otherPlayerIsOnMyTeam)
            {
                if(localPlayerDotOtherPlayer>0)
                    showNameTag = true;
            }
            else
            {
                //IF THEY DON'T HAVE A PERK TO MAKE THEM INVISIBLE
                if (!HasPerk(PerkManager.Perk.InvisibleNametag) &&
                    //AND LOCAL PLAYER ISN'T IN A MODE WITHOUT ENEMY NAMETAGS
                    !GameManager.Instance.hardcoreMode &&
                    //AND THIS PLAYER'S MAP ICON IS SHOWING
                    mapOpen &&
                    //AND THE LOCAL PLAYER IS LOOKING IN THIS PLAYER'S DIRECTION
                    IsLookingAtPlayer(this))
                {
                    showNameTag = true;
                }
            }

        }

        if (showNameTag)
            mpNameTag.Show();
        else
            mpNameTag.HideAll();
    }

    private void HandleUpperBodyWeight()
    {
        //SEE IF WE NEED A OVERRIDE LAYER
        //IF OVERRIDE LAYER IS ON, SET IT TO 1, OTHERWISE, SET IT TO 0
        //GO BETWEEN
        float currUpperBodyOverrideWeight = humanMeshAnimator.GetLayerWeight(GameManager.UPPERBODY_OVERRIDE_LAYER);

        // Moves a fraction of the way toward the target weight each frame, giving a
        // frame-rate-dependent ease rather than a snap.
        float finalWeight =
            Mathf.Lerp(currUpperBodyOverrideWeight, mpTargetUpperBodyWeight, Time.deltaTime * 5);

        humanMeshAnimator.SetLayerWeight(GameManager.UPPERBODY_OVERRIDE_LAYER, finalWeight);
    }

    public void DisableAllHighlights()
    {
        foreach (KeyValuePair<int, PlayerScript> pair in GameManager.players)
        {
            if (pair.Value)
                pair.Value.Highlight(false);
        }
    }
}

/*
 * Simulates one thrown grenade, from a hidden, kinematic object to a timed explosion, and shows a
 * blinking warning icon on the overhead canvas while the grenade is near the local player. Awake
 * makes the object inert and creates the icon. launchGrenade calls pullPin, which starts the fuse,
 * and it sets the type, thrower and velocity. UpdateFast, handed to MethodManager in Start, counts
 * the fuse down and then calls explode, removeGrenade and, 1.5 seconds later, disableSelf, which
 * removes the object from GameManager.grenades and deactivates it. explode depends on the type: a
 * frag creates an explosion through GameManager, a flashbang blinds enemies and the local player
 * in range, and smoke spawns a pooled effect.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;

public class GrenadeScript : MonoBehaviour {
    /// <summary>
    /// Remaining fuse in seconds; UpdateFast lowers it each call and clamps it at 0.
    /// </summary>
    public float explosionDelay;
    public GameObject warningIconPrefab;
    public Sprite flashGrenadeWarningIcon;
    public Sprite m18SmokeGrenadeWarningIcon;
    public Sprite m67FragWarningIcon;

    /// <summary>
    /// True from pullPin until the explosion, so explode runs once per throw even though the fuse
    /// stays at 0.
    /// </summary>
    private bool pinPulled = false;

    private MeshRenderer mRenderer;
    private Rigidbody mRigidBody;
    private AudioSource mAudioSource;
    private ParticleSystem mParticleSystem;
    private RectTransform mWarningIconRectTransform;
    private Image mWarningIconImage;
    /// <summary>
    /// Seconds since the warning icon last toggled between white and clear.
    /// </summary>
    private float mTimeSinceIconFlash = 0;
    private RectTransform mCanvasRect;

    public int throwerNetID;

    PlayerScript.WeaponType grenadeType;

    /// <summary>
    /// When true, UpdateFast never shows the warning icon for this grenade.
    /// </summary>
    private bool isTeammateGrenade = false;

    /// <summary>
    /// pullPin runs before the velocity is set because it turns off isKinematic, and a kinematic
    /// body does not move by its velocity.
    /// </summary>
    public void launchGrenade(float delay, Vector3 velocity, int netID = 999, PlayerScript.WeaponType grenadeWeaponType = PlayerScript.WeaponType.M67FRAG)
    {
        isTeammateGrenade = false;
        PlayerScript sender;
        // Marked as a teammate's grenade only in a room, when the thrower is known, the local
        // player exists, both are on one team and the thrower is not the local player.
        if (PhotonNetwork.inRoom && GameManager.players.TryGetValue(netID, out sender) && GameManager.playerScript && GameManager.playerScript.IsPlayerOnTeam(GameManager.playerScript, sender) && !sender.isMine)
        {
            isTeammateGrenade = true;
        }

        grenadeType = grenadeWeaponType;
        throwerNetID = netID;
        pullPin(delay);
        mRigidBody.velocity = velocity;

        //sets the warning icon for the grenade type
        if (grenadeWeaponType == PlayerScript.WeaponType.M67FRAG)
        {
            mWarningIconImage.sprite = m67FragWarningIcon;
        }
        else if (grenadeWeaponType == PlayerScript.WeaponType.M84FLASHBANG)
        {
            mWarningIconImage.sprite = flashGrenadeWarningIcon;
        }
        else if (grenadeWeaponType == PlayerScript.WeaponType.M18SMOKEGRENADE)
        {
            mWarningIconImage.sprite = m18SmokeGrenadeWarningIcon;
        }
    }

    /// <summary>
    /// The warning-icon sprite is set only for frag, flashbang and smoke; for any other type the
    /// icon keeps whatever sprite it had.
    /// </summary>
    public void pullPin(float delay)
    {
        transform.rotation = Quaternion.identity;
        mParticleSystem.Play();
        mAudioSource.clip = AudioManager.Instance.grenadeClang;
        mAudioSource.minDistance = 8f;
        mRenderer.enabled = true;
        explosionDelay = delay;
        pinPulled = true;
        mRigidBody.isKinematic = false;
        mRigidBody.useGravity = true;
        // Integer Random.Range excludes its upper bound, so each axis gets a whole value from 0 to
        // 359.
        mRigidBody.angularVelocity = new Vector3(Random.Range(0, 360), Random.Range(0, 360), Random.Range(0, 360));

        mRigidBody.interpolation = RigidbodyInterpolation.None;
        mRigidBody.interpolation = RigidbodyInterpolation.Interpolate;

        // Random.Range(0, 10) gives 0 to 9, so this is a one-in-ten chance; with a 3 second fuse
        // the check runs after 1.2 seconds.
        if (GameManager.multiplayer && Random.Range(0, 10) == 1)
        {
            Invoke("CheckForPlayersNearby", delay * 0.4f);
        }
    }

    void Awake()
    {
        mRenderer = GetComponent<MeshRenderer>();
        mRenderer.enabled = false;
        mRigidBody = GetComponent<Rigidbody>();
        mRigidBody.isKinematic = true;
        mRigidBody.useGravity = false;
        mAudioSource = GetComponent<AudioSource>();
        mParticleSystem = GetComponent<ParticleSystem>();
        mParticleSystem.Stop();
        mParticleSystem.Clear();

        // Each grenade makes its own icon under the overhead canvas, so
        // GameManager.overheadCanvasGlobal must exist before Awake.
        GameObject warningIconObject = Instantiate(warningIconPrefab);
        warningIconObject.transform.SetParent(GameManager.overheadCanvasGlobal.transform);
        mWarningIconRectTransform = warningIconObject.GetComponent<RectTransform>();
        mWarningIconImage = warningIconObject.GetComponent<Image>();

        mCanvasRect = GameManager.overheadCanvasGlobal.GetComponent<RectTransform>();
    }

    void Start()
    {
        MethodManager.singleton.AddMethod(UpdateFast);
    }

    /// <summary>
    /// Every collision replays the current clip and halves the speed, so a bouncing grenade slows
    /// quickly.
    /// </summary>
    void OnCollisionEnter(Collision col)
    {
        mAudioSource.Play();
        mRigidBody.velocity = mRigidBody.velocity * 0.5f;
    }

    private void CheckForPlayersNearby()
    {
        //if in multiplayer, play a warning sound effect if the throw has thrown this close to an enemy
        if(GameManager.multiplayer && GameManager.playerScript && GameManager.players.ContainsKey(throwerNetID))
        {
            //create a list of all nearby enemies
            List<PlayerScript> nearbyEnemies = new List<PlayerScript>();
            foreach (KeyValuePair<int, PlayerScript> item in GameManager.players)
            {
                // Counts players who are alive, not on the thrower's team, not the thrower, not
                // controlled locally and within 10 units of the grenade.
                if (item.Value && item.Value.mpHealth > 0 && !GameManager.playerScript.IsPlayerOnTeam(item.Value, GameManager.players[throwerNetID]) && item.Value.mPhotonPlayer.ID != throwerNetID && !item.Value.mPhotonView.isMine && Vector3.Distance(item.Value.transform.position, transform.position) < 10)
                {
                    nearbyEnemies.Add(item.Value);
                }
            }

            //if there is at least 1 enemy nearby, play the warning sound on a random enemy
            if (nearbyEnemies.Count > 0)
            {
                // The upper bound is excluded, so the index is always inside the list.
                PlayerScript randomNearbyEnemy = nearbyEnemies[Random.Range(0, nearbyEnemies.Count)];

                // The voice set depends on whether the chosen player is on the local player's
                // team.
                if(GameManager.playerScript.IsPlayerOnTeam(randomNearbyEnemy, GameManager.playerScript))
                {
                    randomNearbyEnemy.mpPlayVoiceFromArray(AudioManager.Instance.mpWarningExplosiveGeneral);
                }
                else
                {
                    randomNearbyEnemy.mpPlayVoiceFromArray(AudioManager.Instance.russianMPWarningExplosiveGeneral);
                }
            }
        }
    }

    void explode()
    {
        if (grenadeType == PlayerScript.WeaponType.M67FRAG)
        {
            mAudioSource.minDistance = 15f;
            mAudioSource.clip = AudioManager.Instance.getRandomExplosionClip();
            mAudioSource.Play();
            //add radial force to nearby objects
            float radius = 8;

            // In multiplayer the frag radius drops from 8 to 7.
            if (GameManager.multiplayer)
            {
                radius = 7;
            }

            GameManager.Instance.createExplosion(transform.position, radius, throwerNetID, PlayerScript.WeaponType.M67FRAG);

            if (GameManager.playerScript)
            {
                float distFromPlayerToExplosion = Vector3.Distance(transform.position, GameManager.playerColliderGlobal.transform.position);
                // The shake falls off linearly with distance: at 5 units it is (20 - 5) × 0.03 =
                // 0.45, and at 20 units or more there is none.
                if (distFromPlayerToExplosion < 20)
                {
                    GameManager.playerScript.shakeCamera(Mathf.Clamp(20 - distFromPlayerToExplosion, 0, 100) * 0.03f);
                }
            }
        }
        else if (grenadeType == PlayerScript.WeaponType.M84FLASHBANG)
        {
            float radius = 13;
            float flashDuration = 5;
            if (GameManager.playerScript)
            {
                float distFromExplosion = Vector3.Distance(transform.position, GameManager.playerColliderGlobal.transform.position);
                // The shake reaches out to 1.5 × 13 = 19.5 units; at 9.5 units it is (19.5 - 9.5)
                // × 0.04 = 0.4.
                if (distFromExplosion < radius * 1.5f)
                {
                    GameManager.playerScript.shakeCamera(Mathf.Clamp(radius * 1.5f - distFromExplosion, 0, 100) * 0.04f);
                }
            }

            GameObjectPoolManager.current.CreateObject(PrefabManager.Instance.flashbangExplosion, transform.position, Quaternion.identity, false);

            //get an array of all the nearby colliders
            bool playerInRange = false;
            var nearbyColliders = Physics.OverlapSphere(transform.position, radius);
            foreach (var hitCollider in nearbyColliders)
            {
                //if the nearby collider is an enemy, blind them
                if (hitCollider.gameObject.CompareTag("Enemy"))
                {
                    EnemyScript enemyScript = hitCollider.gameObject.GetComponent<EnemyScript>();
                    if (enemyScript)
                    {
                        enemyScript.Flash();
                    }
                }
                else if (hitCollider.gameObject.CompareTag("Player"))
                {
                    // playerInRange stops the local player being flashed again when several of its
                    // colliders fall inside the sphere, and no one is flashed while the vehicle
                    // camera is in use.
                    if (playerInRange == false && !GlobalVehicleCamera.Instance.inUse && GameManager.playerScript)
                    {
                        //decide whether the player would get affected by the flashbang
                        bool flashPlayer = true;
                        PlayerScript thrower;
                        if (GameManager.multiplayer && GameManager.players.TryGetValue(throwerNetID, out thrower) && !thrower.isMine && GameManager.playerScript.teamNumber == thrower.teamNumber && MatchManager.singleton)
                        {
                            //if there is a thrower, the thrower is on your team and isn't you, the current gamemode involves teams and its friendly fire doesn't affect the player
                            if (MatchManager.singleton.mpMode == MatchManager.MultiplayerMode.TeamDeathmatch || MatchManager.singleton.mpMode == MatchManager.MultiplayerMode.Conquest || MatchManager.singleton.mpMode == MatchManager.MultiplayerMode.Elimination || MatchManager.singleton.mpMode == MatchManager.MultiplayerMode.GunGame)
                            {
                                flashPlayer = false;
                            }
                        }

                        if (flashPlayer)
                        {
                            if (hitCollider.transform == GameManager.playerScript.transform || hitCollider.transform.IsChildOf(GameManager.playerScript.transform))
                            {
                                playerInRange = true;
                                // The flash lasts longer nearer the centre: at 6.5 units it is (13
                                // - 6.5) / 13 × 5 = 2.5 seconds, clamped to the range 0 to 5.
                                float newDuration = Mathf.Clamp((radius - (GameManager.Instance.playerCollider.transform.position - transform.position).magnitude) / radius * flashDuration, 0, flashDuration);
                                GameManager.playerScript.Flash(newDuration);
                            }
                        }
                    }
                }
            }
        }
        else if (grenadeType == PlayerScript.WeaponType.M18SMOKEGRENADE)
        {
            // A smoke grenade only spawns its effect and affects no one directly.
            GameObjectPoolManager.current.CreateObject(PrefabManager.Instance.smokeGrenadeExplosion, transform.position, Quaternion.identity, false);
        }
    }

    /// <summary>
    /// The object stays active so that the pending Invoke of disableSelf still runs; hiding the
    /// renderer also stops UpdateFast from showing the icon again.
    /// </summary>
    void removeGrenade()
    {
        mRenderer.enabled = false;
        mRigidBody.isKinematic = true;
        mRigidBody.useGravity = false;
        mParticleSystem.Stop();
        mParticleSystem.Clear();
        mWarningIconImage.enabled = false;
    }

    void disableSelf()
    {
        mWarningIconImage.enabled = false;
        GameManager.Instance.grenades.Remove(gameObject);
        gameObject.SetActive(false);
    }

    void OnDestroy()
    {
        if (MethodManager.singleton && MethodManager.singleton.methods.Contains(UpdateFast))
        {
            MethodManager.singleton.RemoveMethod(UpdateFast);
        }
    }

    void UpdateFast()
    {
        mTimeSinceIconFlash += Time.deltaTime;

        // Clamping keeps the fuse from going negative, so the == 0 test holds on the first call
        // after it runs out.
        explosionDelay = Mathf.Clamp(explosionDelay - Time.deltaTime, 0, 1000);
        if (explosionDelay == 0 && pinPulled)
        {
            pinPulled = false;
            explode();
            removeGrenade();
            Invoke("disableSelf", 1.5f);
        }

        // The icon is shown only while the grenade is visible, within 15 units of the local player
        // and not thrown by a teammate.
        if (!isTeammateGrenade && GameManager.playerScript && mRenderer.enabled && Vector3.Distance(GameManager.playerColliderGlobal.transform.position, transform.position) < 15)
        {
            if (!mWarningIconImage.enabled)
            {
                mWarningIconImage.enabled = true;
            }

            Camera activeCamera = GameManager.Instance.activeCamera;
            Vector3 objectHeading = transform.position - activeCamera.transform.position;

            // A positive dot product means the grenade is in front of the camera; a point behind
            // the camera would still project to a screen position, so the icon is hidden instead.
            if (Vector3.Dot(activeCamera.transform.forward, objectHeading) > 0)
            {
                mWarningIconRectTransform.position = activeCamera.WorldToScreenPoint(transform.position);
                if (!mWarningIconImage.enabled)
                {
                    mWarningIconImage.enabled = true;
                }
            }
            else
            {
                if (mWarningIconImage.enabled)
                {
                    mWarningIconImage.enabled = false;
                }
            }

            // Toggles between white and clear every 0.3 seconds to make the icon blink.
            if (mTimeSinceIconFlash > 0.3f)
            {
                mTimeSinceIconFlash = 0;
                if (mWarningIconImage.color == Color.clear)
                {
                    mWarningIconImage.color = Color.white;
                }
                else
                {
                    mWarningIconImage.color = Color.clear;
                }
            }
        }
        else
        {
            if (mWarningIconImage.enabled)
            {
                mWarningIconImage.enabled = false;
            }
        }
    }
}

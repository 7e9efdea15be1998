/*
 * Drives an armored vehicle with a rotating turret gun that a player can get into, and only
 * outside multiplayer. Update handles the enter/exit input. While a living player is inside,
 * Update also counts time since entry, aims and fires the turret, keeps the player's collider on
 * the vehicle and fades the muzzle light. FixedUpdate moves the body along its heading and eases
 * large pitch or roll back into range. The health setter plays damage effects and runs the
 * one-time destruction, after which driving, aiming and getting in stop. FireBullet takes pooled
 * bullets and particle systems from GameManager and is limited by a rate of fire.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

public class DrivableMRAP : MonoBehaviour
{
    public LayerMask groundMask;
    public Transform cameraTarget;
    public bool isPlayerUsing;
    public Transform muzzlePoint;
    public bool onlyInSkirmish;

    private CharacterController mController;
    private Rigidbody mRigidbody;
    private bool mMobile;
    private Transform mTurretTransform;
    private Transform mTransform;
    private Vector3 desiredTurretEulerAngles;
    private float mTimeShotLastBullet;
    private Vector2 mMouseDelta = Vector2.zero;
    /// <summary>
    /// Shots per minute. FireBullet fires only once 60 / mRPM seconds have passed since the last
    /// shot, so 500 allows one shot every 0.12 s.
    /// </summary>
    private float mRPM = 500f;
    private Transform mMuzzleEffects;
    private Light mMuzzleFlashLight;
    private Transform mMuzzleFlash;
    /// <summary>
    /// Seconds since the player got in. Driving and moving the player's collider wait until this
    /// passes 0.25 s. Until then Update zeroes the rigidbody's velocities.
    /// </summary>
    private float mTimeSinceEnteredVehicle;
    private AudioSource mAudioSource;
    private AudioSource mTurretAudioSource;
    private ParticleSystem mDamageSmoke;
    private float steerAngle;
    private float mDesiredSteerAngle;
    private float mHealth;
    private float mTorque;

    /// <summary>
    /// fingerId of the touch that aims the turret, or -1 while no finger is aiming.
    /// </summary>
    private int aimingFingerID = -1;

    private void Awake()
    {
        // In multiplayer the vehicle destroys itself before any component lookup.
        if (PlayerPrefs.GetInt("multiplayer") == 1)
        {
            Destroy(this.gameObject);
            return;
        }
        mHealth = 100f;
        mRigidbody = GetComponent<Rigidbody>();
        mAudioSource = GetComponent<AudioSource>();
        // These lookups depend on child order. muzzlePoint's first child holds the light (its
        // child 0) and the flash object (its child 1). The vehicle's child 0 is the turret, and
        // its child 2 carries the damage smoke.
        mMuzzleEffects = muzzlePoint.GetChild(0);
        mMuzzleFlashLight = mMuzzleEffects.GetChild(0).GetComponent<Light>();
        mMuzzleFlash = mMuzzleEffects.GetChild(1);
        // Muzzle effects start hidden. FireBullet shows them, and Update fades the light.
        mMuzzleFlashLight.intensity = 0f;
        mMuzzleFlash.gameObject.SetActive(false);
        mTransform = transform;
        mTurretTransform = transform.GetChild(0);
        mTurretAudioSource = mTurretTransform.GetComponent<AudioSource>();
        mDamageSmoke = mTransform.GetChild(2).GetComponent<ParticleSystem>();
        // Because this is set, FixedUpdate and handleTurretMovement read the virtual axes and
        // touches alongside the keyboard and mouse checks.
        mMobile = true;
        isPlayerUsing = false;
        // The turret's aim target starts from its current local rotation. handleTurretMovement
        // adds input to it each frame.
        desiredTurretEulerAngles = mTurretTransform.localEulerAngles;
        // In any mode other than skirmish, a skirmish-only vehicle removes itself, after its
        // lookups have run.
        if (onlyInSkirmish && !GameManager.isSkirmish)
        {
            Destroy(this.gameObject);
            return;
        }
    }

    private void Start()
    {
        // Registers in GameManager's vehicle list. The health setter removes the entry on
        // destruction.
        GameManager.vehicles.Add(this.gameObject);
    }

    public float health
    {
        set
        {
            // Any drop in health shakes the vehicle camera in proportion to the loss. For example,
            // going from 100 to 70 shakes by 0.3.
            if (value < mHealth)
            {
                GlobalVehicleCamera.Instance.shake((mHealth - value) * 0.01f);
            }
            // Destruction runs only on the set that takes health from above zero to zero or below.
            // Afterwards mHealth is clamped to 0, so this block is skipped. The turret gets a
            // convex collider and a 5000-mass rigidbody so it falls free. Two explosions play up
            // to 1 unit off centre on each axis. A player inside is killed 0.1 s later.
            if (value <= 0 && mHealth > 0)
            {
                GameManager.vehicles.Remove(this.gameObject);
                mAudioSource.Stop();
                this.gameObject.tag = "DestroyedTank";
                mTurretTransform.gameObject.AddComponent<MeshCollider>().convex = true;
                mTurretTransform.gameObject.AddComponent<Rigidbody>().mass = 5000f;
                GameManager.Instance.playExplosionAtPoint(mTransform.position + new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f)));
                GameManager.Instance.playExplosionAtPoint(mTransform.position + new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f)));
                if (isPlayerUsing)
                {
                    Invoke("killPlayer", 0.1f);
                }
            }
            mHealth = value;
            // Below 65 the smoke gets darker, denser and larger as health falls. At 50 the shade
            // is 0.35, the rate 5 and the size 3. At 0 the shade is 0, the rate 10 and the size 6.
            if (mHealth < 65f)
            {
                if (!mDamageSmoke.isPlaying)
                    mDamageSmoke.Play();
                // Clamping stores zero as the floor, which keeps the smoke values at their end
                // points.
                if (mHealth < 0)
                    mHealth = 0f;
                float shade = (mHealth * 0.7f / 100f);
                mDamageSmoke.startColor = new Color(shade, shade, shade);
                mDamageSmoke.emissionRate = 10 - (mHealth * 0.1f);
                mDamageSmoke.startSize = 6 - (mHealth * 0.06f);
            }
        }

        get
        {
            return mHealth;
        }
    }

    /// <summary>
    /// Invoked 0.1 s after destruction. It checks isPlayerUsing again because the player may have
    /// got out in between. It restores Tank/Player collisions, releases the camera and sets the
    /// player's health to zero.
    /// </summary>
    private void killPlayer()
    {
        if (isPlayerUsing)
        {
            Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Tank"), LayerMask.NameToLayer("Player"), false);
            isPlayerUsing = false;
            GlobalVehicleCamera.Instance.disableCam();
            GameManager.playerScript.health = 0f;
        }
    }

    private void FixedUpdate()
    {
        // Nothing moves unless a player is inside and the vehicle is alive.
        if (!isPlayerUsing || mHealth <= 0)
            return;

        // Drive input is ignored for the first 0.25 s after getting in. The tilt guard below still
        // runs.
        if (mTimeSinceEnteredVehicle > 0.25f)
        {
            Vector3 velocity = Vector3.zero;

            bool driving = false;
            float accel = 0;

            // Forward is checked before reverse. speedFactor is the absolute vertical axis while
            // mMobile is set, and 1 otherwise. Velocity follows the yaw: at yaw 90 and factor 0.5
            // it is (3, 0, 0).
            if (Input.GetKey("w") || (mMobile && CrossPlatformInputManager.GetAxis("Vertical") > 0.1f))
            {
                float heading = Mathf.Deg2Rad * mTransform.eulerAngles.y;
                float speedFactor = 1;
                if (mMobile)
                {
                    speedFactor = Mathf.Abs(CrossPlatformInputManager.GetAxis("Vertical"));
                }
                velocity += new Vector3(Mathf.Sin(heading) * 6f * speedFactor, 0, Mathf.Cos(heading) * 6f * speedFactor);
                mTorque = 400f;
                driving = true;
            }
            else if (Input.GetKey("s") || (mMobile && CrossPlatformInputManager.GetAxis("Vertical") < -0.1f))
            {
                // Reverse heads along yaw plus 180 at 4.5 units per second times the same factor.
                float heading = Mathf.Deg2Rad * (mTransform.eulerAngles.y + 180f);
                float speedFactor = 1;
                if (mMobile)
                {
                    speedFactor = Mathf.Abs(CrossPlatformInputManager.GetAxis("Vertical"));
                }
                velocity += new Vector3(Mathf.Sin(heading) * 4.5f * speedFactor, 0, Mathf.Cos(heading) * 4.5f * speedFactor);
                mTorque = -400;
                driving = true;
            }
            else
            {
                mTorque = 0;
            }

            // The engine sound plays only while forward or reverse input is held.
            if (driving)
            {
                if (!mAudioSource.isPlaying)
                {
                    mAudioSource.Play();
                }
            }
            else if (mAudioSource.isPlaying)
            {
                mAudioSource.Stop();
            }

            // Moves the body with MovePosition by velocity times deltaTime. The velocity has no
            // vertical part, so this step keeps the current height.
            mRigidbody.MovePosition(mRigidbody.position + (velocity * Time.deltaTime));
        }

        // When pitch goes past ±50° or roll past ±20°, the rotation eases toward the clamped
        // angles at 5 × deltaTime and keeps yaw. For example, roll 30 aims back at 20.
        Vector3 rotation = mRigidbody.rotation.eulerAngles;
        
        float pitch = normalizeAngle(rotation.x);
        float roll = normalizeAngle(rotation.z);
        if (pitch > 50 || pitch < -50 || roll < -20 || roll > 20)
        {
            mRigidbody.rotation = Quaternion.Lerp(mRigidbody.rotation, Quaternion.Euler(
                    Mathf.Clamp(pitch, -50, 50),
                    mRigidbody.rotation.eulerAngles.y,
                    Mathf.Clamp(roll, -20, 20)), Time.deltaTime * 5);
        }
    }

    /// <summary>
    /// Maps any angle into (-180, 180]. 350 gives -10. -370 becomes -10, then 350, then -10. 180
    /// stays 180.
    /// </summary>
    private float normalizeAngle(float angle)
    {
        angle %= 360;
        angle = (angle + 360) % 360;
        if (angle > 180)
            angle -= 360;
        return angle;
    }

    private void toggleUse()
    {
        // Does nothing while the player is dead or this vehicle is destroyed.
        if (!GameManager.playerLiving || mHealth <= 0)
            return;
        if (!isPlayerUsing)
        {
            // Only a player in no other vehicle gets in: getting in turns the player's collisions off,
            // and getting out turns them on again 0.1 s later, so one press toggles one vehicle.
            if (GameManager.playerScript.controller.detectCollisions && Vector3.Distance(GameManager.playerColliderGlobal.transform.position, mTransform.position) < 8f)
            {
                // Tank and Player layers ignore each other while the player is inside. The
                // player's collider is then moved onto the vehicle each frame.
                Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Tank"), LayerMask.NameToLayer("Player"), true);
                isPlayerUsing = true;
                GlobalVehicleCamera.Instance.enableCam();
                GameManager.playerScript.getInsideVehicle();
                mTimeSinceEnteredVehicle = 0;
                GlobalVehicleCamera.Instance.setTarget(mTurretTransform, -1, 0.3f, 0.1f, -1);
            }
        }
        else
        {
            // Getting out restores those collisions and releases the camera. It places the
            // player's collider 4 units above the vehicle and calls playerGetOutOfVehicle after
            // 0.1 s.
            Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Tank"), LayerMask.NameToLayer("Player"), false);
            isPlayerUsing = false;
            GlobalVehicleCamera.Instance.disableCam();
            GameManager.playerColliderGlobal.transform.position = mTransform.position + new Vector3(0, 4, 0);
            Invoke("playerGetOutOfVehicle", 0.1f);
            mAudioSource.Stop();
        }
    }

    private void playerGetOutOfVehicle()
    {
        // Skipped if the player got back in during the 0.1 s delay.
        if (!isPlayerUsing)
        {
            GameManager.playerScript.getOutOfVehicle();
        }
    }

    /// <summary>
    /// Called from Update each frame while the vehicle is occupied and alive. It builds mMouseDelta
    /// in degrees, then turns the turret toward the accumulated target.
    /// </summary>
    private void handleTurretMovement()
    {
        mMouseDelta = Vector2.zero;
        if (mMobile)
        {
            // On touch, firing follows GameManager.isShooting. FireBullet's cooldown limits the
            // rate.
            if (GameManager.isShooting)
            {
                FireBullet(GameManager.Instance.GetAvailableBullet());
            }
            bool reset = true;
            // Drops the aiming finger once its fingerId is no longer among the current touches.
            foreach (var touch in Input.touches)
            {
                if (touch.fingerId == aimingFingerID)
                {
                    reset = false;
                }
            }
            if (reset)
            {
                aimingFingerID = -1;
            }
            if (Input.touchCount > 0)
            {
                // A touch that begins on the right half of the screen claims aiming. If several
                // begin in one frame, the last in the list wins.
                if (aimingFingerID == -1)
                {
                    foreach (Touch touch in Input.touches)
                    {
                        if (touch.phase == TouchPhase.Began)
                        {
                            if (touch.position.x > Screen.width / 2f)
                            {
                                aimingFingerID = touch.fingerId;
                            }
                        }
                    }
                }
                else
                {
                    // Touch 0 is only a default. It is replaced when the aiming finger is found,
                    // and otherwise aiming resets.
                    Touch touch = Input.GetTouch(0);
                    bool found = false;
                    foreach (Touch touchLoop in Input.touches)
                    {
                        if (touchLoop.fingerId == aimingFingerID)
                        {
                            touch = touchLoop;
                            found = true;
                        }
                    }
                    if (found)
                    {
                        if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
                        {
                            aimingFingerID = -1;
                        }
                        else
                        {
                            // Swipe distance is scaled by screen size: width gives 300° and height
                            // gives 180°. A swipe across 10% of the width turns the turret 30°.
                            mMouseDelta = new Vector2(touch.deltaPosition.x / Screen.width * 60 * 5, touch.deltaPosition.y / Screen.height * 60 * 3);
                        }
                    }
                    else
                    {
                        aimingFingerID = -1;
                    }
                }
            }
        }
        else
        {
            // With a mouse, horizontal movement is scaled by 3 and vertical by 2. Holding the left
            // button locks and hides the cursor and tries to fire every frame.
            mMouseDelta = new Vector2(Input.GetAxis("Mouse X") * 3, Input.GetAxis("Mouse Y") * 2);
            if (Input.GetMouseButton(0))
            {
                Cursor.visible = false;
                Cursor.lockState = CursorLockMode.Locked;
                FireBullet(GameManager.Instance.GetAvailableBullet());
            }
        }


        // Vertical input is subtracted from the pitch target, which is clamped to ±10°. Yaw is
        // unbounded. The turret eases toward the target at 15 × deltaTime.
        desiredTurretEulerAngles = new Vector3(
                Mathf.Clamp(desiredTurretEulerAngles.x - mMouseDelta.y, -10, 10),
                desiredTurretEulerAngles.y + mMouseDelta.x,
                desiredTurretEulerAngles.z);
        mTurretTransform.localRotation = Quaternion.Lerp(mTurretTransform.localRotation,
            Quaternion.Euler(desiredTurretEulerAngles), Time.deltaTime * 15);

    }

    public void FireBullet(int bulletIndex)
    {
        // Returns when the pool has no bullet (-1) or the cooldown has not passed.
        if (bulletIndex == -1 || Time.time - mTimeShotLastBullet < (60f / mRPM))
            return;

        var first = true;

        int originalBulletIndex = bulletIndex;

        // The loop body runs once, using the index that was passed in.
        for (int k = 0; k < 1; k++)
        {
            if (first)
            {
                first = false;
                if (bulletIndex == -1)
                {
                    return;
                }
            }
            else
            {
                bulletIndex = GameManager.Instance.GetAvailableBullet();
            }

            // Claims the pooled bullet only if it is not already in use. It sets the owner to this
            // vehicle and resets its scale, lifetime and trail before firing.
            if (bulletIndex != -1 && !GameManager.bullets[bulletIndex].inUse)
            {
                GameManager.bulletObject bullet = GameManager.bullets[bulletIndex];
                GameManager.bullets[bulletIndex].inUse = true;
                bullet.bulletScript.owner = gameObject;

                bullet.gObject.transform.localScale = Vector3.one;

                bullet.gObject.SetActive(true);
                GameManager.bullets[bulletIndex].lifetime = 0;
                bullet.trail.enabled = true;
                bullet.trail.Clear();

                float variance = 1f;
                float spreadRadians = (variance * Mathf.PI / 180);

                // The random x and y lie within ±sin(1°) ≈ ±0.0175 against a z of 1, so the shot
                // deviates by up to about 1° on each axis.
                Vector3 randomLocal = new Vector3(Random.Range(-Mathf.Sin(spreadRadians), Mathf.Sin(spreadRadians)), Random.Range(-Mathf.Sin(spreadRadians), Mathf.Sin(spreadRadians)), 1);

                // Spawns 0.3 units ahead of the muzzle along the turret's forward, aimed along the
                // turret-rotated random direction.
                bullet.bulletScript.Fire(muzzlePoint.position + (mTurretTransform.rotation * Vector3.forward) * 0.3f, mTurretTransform.rotation * randomLocal, 1, 1, false);
            }
        }

        // The cooldown and the effects below apply even when the bullet slot was already in use.
        mTimeShotLastBullet = Time.time;

        int pSystemIndex = GameManager.Instance.GetAvailableParticleSystem();
        // Borrows a pooled particle system at the muzzle with size 2. It is marked in use with
        // lifetime 0.
        if (pSystemIndex != -1 && !GameManager.particleSystems[pSystemIndex].inUse)
        {
            GameManager.particleSystemObject pSystem = GameManager.particleSystems[pSystemIndex];
            pSystem.gObject.transform.position = muzzlePoint.position;
            pSystem.gObject.transform.rotation = mTurretTransform.rotation;
            pSystem.pSystem.startSize = 2;
            pSystem.pSystem.Play();
            GameManager.particleSystems[pSystemIndex].inUse = true;
            GameManager.particleSystems[pSystemIndex].lifetime = 0;
        }
        // The light jumps to 8 and fades in Update. The flash object is hidden after 0.07 s.
        mMuzzleFlashLight.enabled = true;
        mMuzzleFlashLight.intensity = 8f;
        mMuzzleFlash.gameObject.SetActive(true);
        Invoke("disableMuzzleFlash", 0.07f);
        mTurretAudioSource.Play();
        GlobalVehicleCamera.Instance.shake(0.05f);
    }

    void disableMuzzleFlash()
    {
        mMuzzleFlash.gameObject.SetActive(false);
    }

    void Update()
    {
        // Every vehicle's Update reacts to this input. toggleUse's distance and collision checks
        // decide which one takes the player.
        if (Input.GetKeyDown("e") || GameManager.pressingGetIntoVehicleButton)
        {
            toggleUse();
        }
        if (mHealth > 0)
        {
            if (!isPlayerUsing)
            {
                mTorque = 0;
            }

            // While alive, the steer angle eases toward its target at 5 × deltaTime.
            steerAngle = Mathf.Lerp(steerAngle, mDesiredSteerAngle, Time.deltaTime * 5);
        }

        if (isPlayerUsing && mHealth > 0)
        {
            mTimeSinceEnteredVehicle += Time.deltaTime;

            handleTurretMovement();

            // After 0.25 s the player's collider follows the vehicle. Before that the rigidbody is
            // held still.
            if (mTimeSinceEnteredVehicle > 0.25f)
            {
                GameManager.playerColliderGlobal.transform.position = mTransform.position;
            }
            else
            {
                mRigidbody.velocity = Vector3.zero;
                mRigidbody.angularVelocity = Vector3.zero;
            }
            // The light loses 5 × deltaTime of itself each frame. From 8 it drops under 0.1 after
            // about 0.9 s, then it is switched off.
            mMuzzleFlashLight.intensity += (-mMuzzleFlashLight.intensity * 5 * Time.deltaTime);
            if (mMuzzleFlashLight.intensity <= 0.1f && mMuzzleFlashLight.enabled)
            {
                mMuzzleFlashLight.enabled = false;
            }
        }
    }
}

/*
 * A pooled bullet that moves by stepping a raycast along its own simulated velocity instead of
 * using a physics body. Fire resets every per-shot value from the GunStats entry for the weapon
 * index and picks a layer mask from the owner type. UpdateFast, registered with MethodManager in
 * Start, applies damage falloff, gravity and acceleration, casts each step and lerps the visible
 * transform toward targetPosition. A hit goes to OnHit, which applies damage and effects and then
 * either lets the bullet continue slower or schedules resetBullet through Invoke. resetBullet
 * hands the slot back to GameManager's pool and disables the component.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class RaycastBulletScript : MonoBehaviour
{
    /// <summary>
    /// Overwritten by Fire with the weapon's muzzle velocity; UpdateFast uses it only to accumulate
    /// metersTravelled, so the falloff distance ignores gravity, acceleration and pass-through
    /// slowdown.
    /// </summary>
    public float mVelocity = 300;

    public LayerMask playerBulletMask;
    public LayerMask enemyBulletMask;
    public LayerMask allyBulletMask;
    public LayerMask decalMask;

	/// <summary>
	/// Index into GameManager.bullets that resetBullet uses to mark this slot free again.
	/// </summary>
	public int indexInPool;
	/// <summary>
	/// Used as the damage source for enemies and players, and in explode to find the shooter's
	/// PlayerScript in multiplayer; the Player-tag branch of OnHit does nothing unless it is set.
	/// </summary>
	public GameObject owner;

	public float acceleration;

	/// <summary>
	/// True from Fire until resetBullet; Fire returns at once while it is true, so a bullet in
	/// flight cannot be fired again.
	/// </summary>
	public bool alive;

    /// <summary>
    /// Shared by the prediction in Fire, the step raycast in UpdateFast and the splatter raycasts,
    /// each of which overwrites it; OnHit gets its own copy because RaycastHit is a struct.
    /// </summary>
    private RaycastHit mHit = new RaycastHit();
    private Transform mTrans;
    private AudioSource mAudioSource;
    private ParticleSystem mParticleSystem;
    
    /// <summary>
    /// Simulated velocity in metres per second; gravity and acceleration are added once per raycast
    /// step and it is scaled down on each pass-through.
    /// </summary>
    Vector3 mCurrentVelocity;

    float weaponDamage = 34;

    bool isPlayerBullet = false;

    LayerMask maskToUse;
    public MeshRenderer mRenderer;

    bool firstRaycast = true;

    /// <summary>
    /// -1 means no delay; player shots set it to 0.1 so the capsule renderer appears 0.1 s after
    /// firing instead of at the muzzle.
    /// </summary>
    float fireTimer = -1;
    Vector3 mDirection;

    bool bigBullet = false;

    Vector3 mGravity;
    float mMaxVelocity;
    float mCurrentSpeed;

    /// <summary>
    /// Raycasts run at this interval rather than every frame, and each covers all the travel since
    /// the last one.
    /// </summary>
    float timeBetweenRaycasts = 0.1f;
    float timeLastRaycast;

    /// <summary>
    /// Start and displacement of the latest step, kept for the FracturedChunk raycast in the
    /// Destructible branch of OnHit.
    /// </summary>
    Vector3 mPreviousRaycastPosition;
    Vector3 mPreviousRaycastDirection;
    float mPreviousRaycastLength;

    bool mExplosiveRound=false;

    float timeSuppressedCheck = -1f;

    Vector3 lastPosition;
    Vector3 startPosition;
    float timeShot;

    Transform mCapsule;
    Vector3 mOriginalCapsuleScale;
    float mChanceToDismember;

    Vector3 mInitialPosition;
    Vector3 mInitialDirection;

    /// <summary>
    /// Set by Fire when a player shot is predicted to kill; it switches UpdateFast to a raycast
    /// every frame, snaps the transform without smoothing and keeps the camera focused on the
    /// bullet.
    /// </summary>
    bool mPredictedHit = false;

    /// <summary>
    /// While true UpdateFast does nothing; Awake sets it so an idle pooled bullet stays inert, Fire
    /// clears it and KillBullet or a predicted hit sets it again while waiting for resetBullet.
    /// </summary>
    bool mResetInvoked = false;

    GameObject bulletModel;
    Transform mCameraTarget;

    /// <summary>
    /// The simulated position; the transform only follows it through a lerp.
    /// </summary>
    Vector3 targetPosition;

    ParticleSystem mSmokeTrail;

    TrailRenderer mTrailRenderer;

    float metersTravelled = 0;
    float maxDamage;
    float minDamage;
    float dropoffStartMeters;
    float dropoffEndMeters;

    float bulletCollateralVelocityMultiplier = 0.5f;

    /// <summary>
    /// Colliders already passed through on this shot; OnHit skips all effects for them.
    /// </summary>
    List<Collider> collidersToIgnore = new List<Collider>();
    /// <summary>
    /// Each player is hurt at most once per shot in multiplayer.
    /// </summary>
    List<PlayerScript> playersToIgnore = new List<PlayerScript>();
    byte mOwnerType;

	/// <summary>
	/// Keeps CheckForSuppression from suppressing the player more than once per shot.
	/// </summary>
	bool suppressedFromBullet = false;

	PlayerScript.WeaponType mWeaponShotType;

	bool blueColor = false;

	Material trailMaterial;
	Color defaultTrailColor;

	/// <summary>
	/// Cast to byte for the ownerType argument, so Enemy is 0, Player is 1 and Ally is 2.
	/// </summary>
	public enum BulletOwnerType
	{
		Enemy,
		Player,
		Ally
	}

    /// <summary>
    /// Relies on child order: 0 holds the capsule MeshRenderer, 1 the bullet model, 2 the camera
    /// target and 3 the smoke trail. Everything starts hidden and disabled, and reading
    /// TrailRenderer.material gives this renderer its own material instance, so tint changes affect
    /// only this bullet.
    /// </summary>
    void Awake()
    {
        mTrans = transform;
		mAudioSource=GetComponent<AudioSource>();
        mParticleSystem = GetComponent<ParticleSystem>();

        mTrailRenderer = GetComponent<TrailRenderer>();

        mRenderer = mTrans.GetChild(0).GetComponent<MeshRenderer>();
        mRenderer.enabled = false;
        mCapsule = mRenderer.gameObject.transform;
        mOriginalCapsuleScale = mCapsule.transform.localScale;

        mCameraTarget = mTrans.GetChild(2);

        this.enabled = false;
        alive = false;

        bulletModel = mTrans.GetChild(1).gameObject;
        bulletModel.SetActive(false);

        mSmokeTrail = mTrans.GetChild(3).GetComponent<ParticleSystem>();
        mSmokeTrail.gameObject.SetActive(false);

        mResetInvoked = true;

		trailMaterial = mTrailRenderer.material;
		defaultTrailColor = trailMaterial.GetColor("_TintColor");
    }

    /// <summary>
    /// UpdateFast is driven by MethodManager rather than Update; OnDestroy removes it again.
    /// </summary>
    void Start()
    {
        MethodManager.singleton.AddMethod(UpdateFast);
    }

	/// <summary>
	/// weaponShotType indexes GunStats.singleton.stats and is also cast to PlayerScript.WeaponType,
	/// so both must agree for every index used.
	/// </summary>
	public void Fire(Vector3 position,Vector3 direction,byte ownerType,byte weaponShotType = 1,bool suppressor = false)
    {
        if (alive)
        {
            return;
        }

		byte shotIndex = weaponShotType;
	
		timeShot = Time.time;
	
    	// Ignore lists are reset for every shot, whoever fires the pooled bullet.
    	collidersToIgnore.Clear();
    	playersToIgnore.Clear();

    	timeBetweenRaycasts = 0.1f;
    	// Backdating by 1.1 intervals makes the first UpdateFast raycast immediately; fired in the
    	// same frame, that step covers 0.11 s, which is 33 m at 300 m/s.
    	timeLastRaycast = Time.time - timeBetweenRaycasts * 1.1f;
		mWeaponShotType = (PlayerScript.WeaponType)weaponShotType;

    	mInitialPosition = position;
    	mInitialDirection = direction;

		mExplosiveRound = GunStats.singleton.stats[shotIndex].isExplosive;

    	mTrailRenderer.startWidth = 0.015f;
        mTrailRenderer.time = 0.05f;
        mTrailRenderer.endWidth = 0.02f;

    	// The capsule scale is set from the original on every shot, so enlargements from
    	// SetBlueColor or earlier shots never carry over.
    	if (mExplosiveRound)
    	{
			mCapsule.localScale = mOriginalCapsuleScale * 2;

			if (GunStats.singleton.stats[shotIndex].maxDamage > 10000)
    		{
		        mTrailRenderer.startWidth = 0.2f;
		        mTrailRenderer.endWidth = 0.17f;

    			mCapsule.localScale = mOriginalCapsuleScale * 5;
    		}
    	}
    	else
    	{
    		mCapsule.localScale = mOriginalCapsuleScale * 1.2f;
    	}

		dropoffStartMeters = GunStats.singleton.stats[shotIndex].dropoffStartMeters;
		dropoffEndMeters = GunStats.singleton.stats[shotIndex].dropOffEndMeters;
		minDamage = GunStats.singleton.stats[shotIndex].minDamage;

    	bulletCollateralVelocityMultiplier = GunStats.singleton.stats[shotIndex].bulletCollateralVelocityMultiplier;

    	if (ownerType == (byte)BulletOwnerType.Player)
    	{
    		if (GameManager.playerScript && GameManager.playerScript.HasPerk(PerkManager.Perk.FMJ))
    		{
    			// The cap keeps the multiplier below 1 so a pass-through always slows the bullet;
    			// 0.5 doubles to 1.0 and is held at 0.99.
    			bulletCollateralVelocityMultiplier = Mathf.Min(bulletCollateralVelocityMultiplier * 2,0.99f);
    		}
    	}

    	// A suppressor shortens the damage falloff and lowers its floor; start and end of 50 and
    	// 150 m become 15 and 75 m.
    	if (suppressor)
    	{
    		dropoffStartMeters *= 0.3f;
    		dropoffEndMeters *= 0.5f;
    		minDamage *= 0.7f;
    	}

    	metersTravelled = 0;

        mAudioSource.Stop();

		mVelocity = GunStats.singleton.stats[shotIndex].muzzleVelocity;
        mDirection = direction;

        firstRaycast = true;

        mTrans.position = position;
        targetPosition = position;

        lastPosition = position;
        startPosition = position;

        suppressedFromBullet = false;

        // Speed equals mVelocity only when direction has unit length.
        mCurrentVelocity = direction * mVelocity;
        weaponDamage = GunStats.singleton.stats[shotIndex].maxDamage;

        maxDamage = weaponDamage;

        fireTimer = -1;

        if (ownerType == (byte)BulletOwnerType.Player)
        {
            maskToUse = playerBulletMask;

            fireTimer = 0.1f;
        }
        else if (ownerType == (byte)BulletOwnerType.Ally)
        {
            maskToUse = allyBulletMask;
        }
        else
        {
            maskToUse = enemyBulletMask;
        }

        acceleration = GunStats.singleton.stats[shotIndex].acceleration;
        mGravity = new Vector3(0, GunStats.singleton.stats[shotIndex].gravity, 0);

        mMaxVelocity = GunStats.singleton.stats[shotIndex].maxVelocity;
        mCurrentSpeed = GunStats.singleton.stats[shotIndex].muzzleVelocity;

        mChanceToDismember = GunStats.singleton.stats[shotIndex].chanceToDismemberEnemy;

        this.enabled = true;

        alive = true;

        // The prediction ray looks up to 200 m ahead; Physics.Raycast normalizes the direction, so
        // only the velocity's heading matters.
        Vector3 velocityToUseForRaycast = mCurrentVelocity;

        float raycastLength = 200;

        mPredictedHit = false;

        mResetInvoked = false;

        mRenderer.enabled = false;
        mSmokeTrail.gameObject.SetActive(false);

        mTrans.localScale = Vector3.one;

        bigBullet = false;

        //Set trail

        if (weaponDamage >= 80 )
        {
            mSmokeTrail.gameObject.SetActive(true);
            mSmokeTrail.Clear();
            mSmokeTrail.Play();
            mSmokeTrail.startColor = new Color(0.5f, 0.5f, 0.5f, 0.2f);
            ParticleSystem.EmissionModule em = mSmokeTrail.emission;
            em.rate = new ParticleSystem.MinMaxCurve(350);

            if (mWeaponShotType == PlayerScript.WeaponType.M40A5 || mWeaponShotType == PlayerScript.WeaponType.SRR61)
            {
                bigBullet = true;
            }

        }

        // Range(0, 6) returns 0 to 5, so one shot in six shows the tracer; big and explosive
        // rounds always do.
        if (UnityEngine.Random.Range(0, 6) == 1 || bigBullet || mExplosiveRound)
        {
            mTrailRenderer.enabled = true;
        }
        else
        {
            mTrailRenderer.enabled = false;
        }

        mOwnerType = ownerType;

        // One player shot in twelve that deals over 19 damage and is not explosive gets the kill
        // prediction.
        if (ownerType == (byte)BulletOwnerType.Player && weaponDamage > 19 && UnityEngine.Random.Range(0, 12) == 3 && !mExplosiveRound)
        {
            if (Physics.Raycast(mTrans.position, velocityToUseForRaycast, out mHit, raycastLength, maskToUse))
            {
                // Targets within 10 m of the muzzle are ignored so the camera focus has some
                // flight to show.
                if (mHit.collider.gameObject.tag == "Enemy" && Vector3.Distance(mHit.point, mInitialPosition) > 10)
                {
                    float damageToUse = weaponDamage;

                    // Only the leg multiplier from OnHit is applied here; a head collider is
                    // judged on body damage, so the prediction can miss a kill the headshot bonus
                    // would give.
                    if (mHit.collider.gameObject.name.Contains("Thigh") || mHit.collider.gameObject.name.Contains("Knee"))
                    {
                        damageToUse *= 0.5f;
                    }

                    EnemyBodyPartScript enemyBodyPartScript = mHit.collider.gameObject.GetComponent<EnemyBodyPartScript>();

                    EnemyScript enemyScript = null;

                    if (enemyBodyPartScript)
                    {
                        enemyScript = enemyBodyPartScript.enemyScript;
                    }
                    else
                    {
                        enemyScript = mHit.collider.gameObject.GetComponent<EnemyScript>();
                    }

                    // When the shot would kill, the camera follows the bullet, the solid model
                    // replaces the capsule and an opaque smoke trail replaces the tracer.
                    if (enemyScript && enemyScript.canHurt() && (enemyScript.health - damageToUse) <= 0) 
                    {
                        GameManager.playerScript.focusOnObject(mCameraTarget, 6, 0.05f, 150, 0.05f);
                        mPredictedHit = true;

                        mRenderer.enabled = false;
                        bulletModel.SetActive(true);

                        mSmokeTrail.gameObject.SetActive(true);
                        mSmokeTrail.Clear();
                        mSmokeTrail.Play();
                        mSmokeTrail.startColor = new Color(0.5f, 0.5f, 0.5f, 1);
                        ParticleSystem.EmissionModule em = mSmokeTrail.emission;
                        em.rate = new ParticleSystem.MinMaxCurve(350);

                        mTrailRenderer.enabled = false;
                    }
                }
            }
        }

        if (!mPredictedHit)
        {
            bulletModel.SetActive(false);
        }

        // Runs last so any blue tracer from the previous shot is reverted.
        SetDefaultTrailColor();
    }

	/// <summary>
	/// Acts only if the tracer is blue; it restores the saved tint, start width and lifetime but
	/// leaves the enabled state and capsule scale as they are.
	/// </summary>
	public void SetDefaultTrailColor()
	{
		if (blueColor)
		{
			trailMaterial.SetColor("_TintColor",defaultTrailColor);
			
			mTrailRenderer.startWidth = 0.015f;
			mTrailRenderer.time = 0.05f;

			blueColor = false;
		}
	}

	/// <summary>
	/// Turns the tracer blue, forces it on, widens and lengthens it and enlarges the capsule; the
	/// flag makes repeat calls do nothing. Because Fire ends with SetDefaultTrailColor, this must
	/// be called after Fire to last for the shot.
	/// </summary>
	public void SetBlueColor()
    {
		if (!blueColor)
		{
			blueColor = true;

			trailMaterial.SetColor("_TintColor",new Color(30.0f / 255.0f, 78.0f / 255.0f, 1,0.5f));
		    mTrailRenderer.enabled = true;
		    mTrailRenderer.startWidth = 0.12f;
		    mTrailRenderer.time = 0.3f;
		    mCapsule.localScale = mOriginalCapsuleScale * 1.7f;
		}
    }

    void OnDestroy()
    {
        if (MethodManager.singleton && MethodManager.singleton.methods.Contains(UpdateFast))
        {
            MethodManager.singleton.RemoveMethod(UpdateFast);
        }
    }

    /// <summary>
    /// Returns the squared distance from point to the infinite line through the two ends, which is
    /// the squared length of the part of startToPoint orthogonal to the line. Line (0,0,0)-(10,0,0)
    /// and point (5,1,0) give a projection of (5,0,0) and a result of 1. Equal ends divide by zero,
    /// giving NaN, and the comparison in CheckForSuppression is then false.
    /// </summary>
    float GetSquareDistanceFromPointToLine(Vector3 point,Vector3 lineStart,Vector3 lineEnd)
    {
        Vector3 lineDirection = lineEnd - lineStart;
        Vector3 startToPoint = point - lineStart;
        Vector3 perpendicular = startToPoint - (lineDirection * Vector3.Dot(startToPoint, lineDirection) * (1 / lineDirection.sqrMagnitude));
        Vector3 closestPoint = point - perpendicular;

        return (closestPoint - point).sqrMagnitude;
    }

    /// <summary>
    /// Called only when a step hits something, with the transform already moved to the hit point;
    /// an enemy bullet whose path passed within 1.5 m of the player suppresses them once.
    /// </summary>
    void CheckForSuppression()
    {
    	if (GameManager.playerScript && mOwnerType == (byte)BulletOwnerType.Enemy)
    	{
    		Vector3 lineStart = startPosition;
    		Vector3 lineEnd = mTrans.position;
    		Vector3 point = GameManager.playerScript.transform.position;	

    		if (!suppressedFromBullet)
    		{
	    		if (GetSquareDistanceFromPointToLine(point,lineStart,lineEnd) < (1.5f * 1.5f))
	    		{
					Suppression.singleton.Suppress();

					suppressedFromBullet = true;
	    		}
	    	}
    	}
    }

    /// <summary>
    /// Runs every frame through MethodManager while the bullet is live.
    /// </summary>
    void UpdateFast()
    {
        if (mResetInvoked)
        {
            return;
        }

        metersTravelled += Time.deltaTime * mVelocity;

        // Damage falls linearly between the two distances; max 40, min 20, start 50 and end 150 m
        // give 30 at 100 m.
        if (metersTravelled <= dropoffStartMeters)
        {
            weaponDamage = maxDamage;
        }
        else if (metersTravelled > dropoffStartMeters && metersTravelled <= dropoffEndMeters)
        {
            weaponDamage = (minDamage - maxDamage) / (dropoffEndMeters - dropoffStartMeters) * (metersTravelled - dropoffStartMeters) + maxDamage;
        }
        else if (metersTravelled > dropoffEndMeters)
        {
            weaponDamage = minDamage;
        }

        // A predicted kill raycasts every frame, covering one deltaTime of travel each time.
        if (Time.time - timeLastRaycast >= timeBetweenRaycasts || mPredictedHit)
        {
            float timeBetweenLastRaycast = Time.time - timeLastRaycast;

            if (mPredictedHit)
            {
                timeBetweenLastRaycast = Time.deltaTime;
            }

            timeLastRaycast = Time.time;

            mPreviousRaycastPosition = targetPosition;


            // Recorded from the velocity before this step's gravity and acceleration are added.
            mPreviousRaycastDirection = mCurrentVelocity * timeBetweenLastRaycast;
            mPreviousRaycastLength = mPreviousRaycastDirection.magnitude;

            // The first step flies straight, with no gravity.
            if (!firstRaycast)
            {
              mCurrentVelocity += mGravity * timeBetweenLastRaycast;
            }

            firstRaycast = false;

            // Acceleration pushes along the initial direction while the tracked scalar speed is
            // under the maximum; that scalar is not the velocity's magnitude and may pass the
            // maximum by one step.
            if (acceleration != 0)
            {
                if (mCurrentSpeed < mMaxVelocity)
                {
                    mCurrentVelocity += mDirection * acceleration * timeBetweenLastRaycast;
                    mCurrentSpeed += acceleration * timeBetweenLastRaycast;
                }
            }

            Vector3 raycastHelperVelocity = mCurrentVelocity * timeBetweenLastRaycast;
            float raycastHelperLength = raycastHelperVelocity.magnitude;
            
            // Only player bullets are turned to face their velocity, and only when no component is
            // zero.
            if (mOwnerType == (byte)BulletOwnerType.Player && mCurrentVelocity.x != 0 && mCurrentVelocity.y != 0 && mCurrentVelocity.z != 0)
            {
            	mTrans.rotation = Quaternion.LookRotation(mCurrentVelocity);
            }

            // A hit snaps both the transform and targetPosition to the hit point before OnHit
            // runs.
            if (Physics.Raycast(targetPosition, raycastHelperVelocity, out mHit, raycastHelperLength, maskToUse))
            {
                mTrans.position=mHit.point;
                targetPosition = mHit.point;

                CheckForSuppression();

                OnHit(mHit, raycastHelperVelocity.normalized);
            }
            else
            {
                targetPosition += raycastHelperVelocity;
            }
        }

        if (bigBullet)
        {
            // Grows by 5 units per second on each axis while big rounds fly.
            mTrans.localScale = mTrans.localScale + Vector3.one * Time.deltaTime * 5;
        }
        
        //This is the bullet smoothing implementation
        if (!mResetInvoked)
        {
            mTrans.position = Vector3.Lerp(mTrans.position,targetPosition,Time.deltaTime * 20);
            lastPosition = mTrans.position;
        }

        // Predicted kills skip smoothing so the focused camera tracks the exact position.
        if (mPredictedHit && !mResetInvoked)
        {
            mTrans.position = targetPosition;
        }

        if (fireTimer > 0 && !mPredictedHit && !mResetInvoked)
        {
            fireTimer = Mathf.Max(fireTimer - Time.deltaTime, 0);

            if (fireTimer == 0)
            {
                mRenderer.enabled = true;
            }
        }
    }

    /// <summary>
    /// Does nothing unless GameManager, the local player and AudioManager all exist. The explosion
    /// is tagged 999, 1000 for player shots, or the owner's Photon player ID in multiplayer.
    /// </summary>
    void explode(Vector3 point,float radius)
    {
		if (!GameManager.Instance || !GameManager.playerScript || !AudioManager.Instance)
		{
			return;
		}

		mAudioSource.minDistance = 15;
		playAudioClip(AudioManager.Instance.getRandomExplosionClip(),30);

		int id = 999;

		if (mOwnerType == (byte)BulletOwnerType.Player)
		{
			id = 1000;
		}

		if (GameManager.multiplayer)
		{
			PlayerScript playerScript = owner.GetComponent<PlayerScript>();

			if (playerScript && playerScript.mPhotonPlayer != null)
			{
				id = playerScript.mPhotonPlayer.ID;
			}
		}

        GameManager.Instance.createExplosion(point, radius,id,mWeaponShotType);

		if (GameManager.playerScript)
		{
            float sqrDistance = (point - GameManager.playerScript.transform.position).sqrMagnitude;

            if (sqrDistance < (30 * 30))
            {
                // The shake uses the squared distance minus 30, so only blasts within about 5.5 m
                // shake; 3 m away gives 30 - 9 = 21 and a shake of 0.42.
                float multiplier = Mathf.Clamp(30 - sqrDistance, 0, 100.0f);

                GameManager.playerScript.shakeCamera(multiplier * 0.02f);
            }
		}
    }
	
    /// <summary>
    /// Plays the clip only when an active camera is within maxDistance of the bullet; with no
    /// active camera nothing plays.
    /// </summary>
    void playAudioClip(AudioClip clip,float maxDistance)
    {
		if (GameManager.Instance.activeCamera)
		{
			Vector3 activeCameraPosition = GameManager.Instance.activeCamera.transform.position;
			Vector3 currentPosition = mTrans.position;
	
			float sqrDistance = (activeCameraPosition - currentPosition).sqrMagnitude;
	
			if (sqrDistance < maxDistance * maxDistance)
			{
				mAudioSource.clip = clip;
				mAudioSource.Play();
			}
		}
    }

    /// <summary>
    /// Reached through Invoke from KillBullet or a predicted hit. mResetInvoked stays true
    /// afterwards, so UpdateFast idles until the next Fire.
    /// </summary>
    void resetBullet()
    {
        if (mPredictedHit)
		{
			GameManager.playerScript.stopFocusing();
		}

    	if (mSmokeTrail.gameObject.activeSelf)
    	{
    		mSmokeTrail.Stop();
    		mSmokeTrail.Clear();
    		mSmokeTrail.gameObject.SetActive(false);
    	}

    	GameManager.bullets[indexInPool].inUse = false;

    	GameManager.Instance.resetBullet(indexInPool);
		mRenderer.enabled = false;
		fireTimer = -1;
		alive = false;
		enabled = false;
    }

	/// <summary>
	/// Casts 4.5 m onward from the hit point against the decal mask to put a random blood splatter
	/// on the surface behind the target; it overwrites mHit.
	/// </summary>
	void RaycastBloodSplatter(RaycastHit hit)
	{
		Vector3 velocity = mCurrentVelocity * Time.deltaTime;
		float length = 4.5f;

		if (Physics.Raycast(hit.point, velocity, out mHit, length, decalMask))
		{
			GameManager.Instance.createSplatter(mHit.point, mHit.normal,false,null,1.1f).material = PrefabManager.Instance.bloodSplatterMaterials[UnityEngine.Random.Range(0, PrefabManager.Instance.bloodSplatterMaterials.Length)];
		}
	}

    /// <summary>
    /// A collider already in collidersToIgnore skips every effect and leaves passThrough false, so
    /// the bullet ends as on a solid hit.
    /// </summary>
    void OnHit(RaycastHit hit, Vector3 direction)
    {
		bool passThrough = false;

		if (!collidersToIgnore.Contains(hit.collider))
		{
            // Explosive rounds explode on any hit before the tag checks run.
            if (mExplosiveRound)
            {
                float radius = GunStats.singleton.stats[(byte)mWeaponShotType].explosionRadius;
                explode(hit.point, radius);
            }

            // Enemies and allies are damaged only in single player; enemies let the bullet pass
            // through, allies stop it.
            if (!GameManager.multiplayer)
			{
				if (hit.collider.gameObject.CompareTag("Enemy"))
				{
					passThrough = true;

					float damageToUse = weaponDamage;
					bool headshot = false;

					// Head colliders take 4.5 times the damage and thighs or knees half, chosen by
					// name; 40 becomes 180 or 20.
					if (hit.collider.gameObject.name.Contains("Head"))
					{
						damageToUse *= 4.5f;
						headshot = true;
					}
					else if (hit.collider.gameObject.name.Contains("Thigh") || hit.collider.gameObject.name.Contains("Knee"))
					{
						damageToUse *= 0.5f;
					}
					
					bool playAudio = true;

					// A predicted kill plays the entry sound up to 100 m away and stops
					// damagePerson from playing its own.
					if (mPredictedHit)
					{
						mAudioSource.minDistance = 7;
						playAudioClip(AudioManager.Instance.bulletEnterSound,100);
						playAudio = false;
					}

					EnemyBodyPartScript enemyBodyPartScript = hit.collider.gameObject.GetComponent<EnemyBodyPartScript>();

					EnemyScript enemyScript = null;

					if (enemyBodyPartScript)
					{
						enemyScript = enemyBodyPartScript.enemyScript;
					}
					else
					{
						enemyScript = hit.collider.gameObject.GetComponent<EnemyScript>();
					}

					if (enemyScript)
					{
						// Marked as headshotted only when this shot takes the enemy's health to
						// zero or below.
						if (headshot && ((enemyScript.health - damageToUse) <= 0))
						{
							enemyScript.headshotted = true;
						}

						bool damagedAlive = enemyScript.damagePerson(damageToUse, hit.point, direction, mChanceToDismember, playAudio,owner);

                        // The hit marker appears only for player shots that were not predicted,
                        // while the vehicle camera is not in use.
                        if (damagedAlive && !mPredictedHit && mOwnerType == (byte)BulletOwnerType.Player && !GlobalVehicleCamera.Instance.inUse)
						{
							GameManager.Instance.showHitMarker(hit.point, new Color(0, 0, 0, 0), 1.0f);
						}

						if (mOwnerType == (byte)BulletOwnerType.Ally && owner && enemyScript)
						{
							enemyScript.damagedFromAlly(owner.GetComponent<AllyScript>());
						}

						RaycastBloodSplatter(hit);
					}
				}
				else if (hit.collider.gameObject.CompareTag("Ally") )
				{
					float damageToUse = weaponDamage;

					if (hit.collider.gameObject.name.Contains("Head"))
					{
						damageToUse *= 4.5f;
					}
					else if (hit.collider.gameObject.name.Contains("Thigh") || hit.collider.gameObject.name.Contains("Knee"))
					{
						damageToUse *= 0.5f;
					}
					
					bool playAudio = true;

					AllyBodyPartScript allyBodyPartScript = hit.collider.gameObject.GetComponent<AllyBodyPartScript>();

					AllyScript allyScript = null;

					if (allyBodyPartScript)
					{
						allyScript = allyBodyPartScript.allyScript;
					}
					else
					{
						allyScript = hit.collider.gameObject.GetComponent<AllyScript>();
					}

					if (allyScript && allyScript.health > 0 && allyScript.animator() != null)
					{
						allyScript.damagePerson(damageToUse, hit.point, direction, mChanceToDismember, playAudio);

						Vector3 velocity = mCurrentVelocity * Time.deltaTime;
						float length = 3.5f;

						if (Physics.Raycast(hit.point, velocity, out mHit, length, decalMask))
						{
							GameManager.Instance.createSplatter(mHit.point, mHit.normal,false,null,0);
						}
					}
				}
			}

			// Needs a living local player and an owner. In multiplayer only player-fired bullets
			// act here; a single-player hit always damages the local player.
			if (hit.collider.gameObject.CompareTag("Player") && GameManager.playerScript && GameManager.playerScript.health > 0&&owner&&owner.transform)
			{
				float damageToUse = weaponDamage;
	
	            PlayerscriptReference playerscriptReference = hit.collider.GetComponent<PlayerscriptReference>();

				if (GameManager.multiplayer && playerscriptReference && mOwnerType == (byte)BulletOwnerType.Player)
				{
					passThrough = true;
					
					  // Headshot and leg multipliers apply only when the local player fired;
					  // shotgun heads get no bonus. 30 damage becomes 63.9 to the head or 27.9 to
					  // the legs.
					  if (!playerscriptReference.teammate)
					  {
					  
							bool headshotted = false;

							if (owner == GameManager.playerScript.gameObject)
							{
								if (playerscriptReference.damageType == PlayerscriptReference.BodyPartDamageType.Head)
								{
                                    if (!GunStats.singleton.stats[(byte)mWeaponShotType].isShotgun)
                                    {
                                        headshotted = true;
                                        damageToUse *= 2.13f;
                                    }
								}
                                else if (playerscriptReference.damageType == PlayerscriptReference.BodyPartDamageType.Leg)
                                {
                                    damageToUse *= 0.93f;
                                }
							}
							
							if (playerscriptReference && playerscriptReference.playerScript && !playersToIgnore.Contains(playerscriptReference.playerScript))
							{
								if (playerscriptReference.playerScript.mpHealth > 0)
								{
									if (headshotted)
									{
										AudioManager.Instance.PlayHeadshotSound();
									}

									RaycastBloodSplatter(hit);
	
								}

								if (headshotted)
								{
									playerscriptReference.playerScript.Headshotted();
								}

								playersToIgnore.Add(playerscriptReference.playerScript);

								// The weapon type passed is the local player's current weapon, not
								// the type this bullet was fired with.
								playerscriptReference.playerScript.hurt(damageToUse, owner.transform, hit.point, headshotted, GameManager.playerScript.currentWeaponType());

								playerscriptReference.playerScript.bodyPartLastHit = hit.collider.transform;
							}
					  }
					  else
					  {
						  // Teammates get only a hurt animation and a blood effect.
						  if (playerscriptReference.playerScript)
						  {
							  playerscriptReference.playerScript.mpShowHurtAnimation();
							  GameManager.Instance.spawnBloodEffect(hit.point);
						  }
					  }
				}
				else if (!GameManager.multiplayer)
				{
					GameManager.playerScript.damagePlayer(damageToUse, owner.transform, hit.point, true,PlayerScript.WeaponType.AK12);
				}
	
			}
			else if (hit.collider.gameObject.CompareTag("PlaySoundWhenShot"))
			{
                    hit.collider.GetComponent<PlaySoundWhenShot>().GetHit();
			}
			else
			{
				if (!mExplosiveRound)
				{	
					if (!mPredictedHit)
					{	
						mAudioSource.minDistance = 3.3f;
						playAudioClip(AudioManager.Instance.getRandomBulletHitClip(), 8);
					}
				}

				if (!hit.collider.gameObject.CompareTag("Enemy"))
				{
					Color hitColor = new Color(0.5f, 0.5f, 0.5f);
	
					if (GameManager.Instance.activeCamera)
						{
							// Player shots always show the particle; others only within 15 m of
							// the active camera.
							if (mOwnerType == (byte)BulletOwnerType.Player || (GameManager.Instance.activeCamera.transform.position - hit.point).sqrMagnitude < (15 * 15))
							{
								GameManager.Instance.playHitParticle(hit.point, hit.normal,hitColor);
							}
						}
					}

                // Bullet holes appear only on the three named layers, within 15 m of the camera,
                // and never from explosive rounds.
                if (!mExplosiveRound && (hit.collider.gameObject.layer == LayerMask.NameToLayer("Default") || hit.collider.gameObject.layer == LayerMask.NameToLayer("Terrain") || hit.collider.gameObject.layer == LayerMask.NameToLayer("EnvironmentLightup")))
                {
                    if (GameManager.Instance.activeCamera)
                    {
                        if ((GameManager.Instance.activeCamera.transform.position - hit.point).sqrMagnitude < (15 * 15))
                        {
                            GameManager.Instance.addBulletHole(hit.point, hit.normal);
                        }
                    }
                }
                else if (hit.collider.gameObject.CompareTag("Pickup"))
			    {
					if (hit.collider.attachedRigidbody)
					{
						hit.collider.attachedRigidbody.AddForce(direction * 130);
					}

					destruction destructionScript = hit.collider.gameObject.GetComponent<destruction>();

					if (destructionScript)
					{
						destructionScript.damage(34);
					}
					else
					{
						MetalBarrel barrel = hit.collider.gameObject.GetComponent<MetalBarrel>();

						if (barrel)
						{
							barrel.damage(34);
						}
					}
                }
                else if (hit.collider.gameObject.CompareTag("Lamp"))
                {
                    if (hit.collider.attachedRigidbody)
                    {
                        hit.collider.attachedRigidbody.AddForce(direction * 130);
                    }

                    CorridorLamp corridorLamp = hit.collider.gameObject.GetComponent<CorridorLamp>();

                    if (corridorLamp)
                    {
                        corridorLamp.BreakLamp();
                    }
                    else
                    {
                        DeskLamp deskLamp = hit.collider.gameObject.GetComponent<DeskLamp>();

                        if (deskLamp)
                        {
                            deskLamp.BreakLamp();
                        }
                    }
                }
			    else if( hit.collider.gameObject.layer == LayerMask.NameToLayer("Destructible") )
			    {
                        // Range(0, 2) returns 0 or 1, so half of normal hits and every explosive
                        // hit break chunks. The force multiplier grows with damage, 0.6 at 24 and
                        // 1.2 at 48.
                        if (UnityEngine.Random.Range(0, 2) == 0 || mExplosiveRound)
                        {
                            RaycastHit helperHit;

                            FracturedChunk chunk = FracturedChunk.ChunkRaycast(mPreviousRaycastPosition, mPreviousRaycastDirection, out helperHit);

                            if (chunk)
                            {
                                float forceMax = 150.0f;
                                float forceMultiplier = 0.6f * weaponDamage / 24.0f;

                                if (mExplosiveRound)
                                {
                                    forceMultiplier = 2.2f;
                                    forceMax = 90.0f;
                                }
                                
                                chunk.Impact(helperHit.point, forceMax, forceMultiplier, true);
                            }
                        }
			    }
			}
		}

		mRenderer.enabled = false;

		// A predicted kill resets after 0.05 s, or 1 s for explosive rounds; pausing the smoke
		// keeps the trail visible until then.
		if (mPredictedHit)
		{
			float timeToResetBullet = 0.05f;

            if (mExplosiveRound)
            {
                timeToResetBullet = 1;
            }

			bulletModel.SetActive(false);
			Invoke("resetBullet", timeToResetBullet);
			mResetInvoked = true;
			mSmokeTrail.Pause();
		}
		else if (passThrough == false)
		{
			KillBullet();
		}
		else if ( passThrough == true )
		{
			// The hit collider is ignored from now on and the next frame raycasts at once from 0.1
			// m past the hit point.
			collidersToIgnore.Add(hit.collider);

            timeLastRaycast = Time.time - timeBetweenRaycasts * 1.1f;

			targetPosition = targetPosition + (mCurrentVelocity.normalized) * 0.1f;

            mCurrentVelocity *= bulletCollateralVelocityMultiplier;

			// Below 50 m/s the bullet stops; 300 m/s with a 0.5 multiplier becomes 150, 75 and
			// then 37.5, ending after the third pass-through.
			if (mCurrentVelocity.sqrMagnitude < 2500)
			{
				KillBullet();
			}
		}
    }

    /// <summary>
    /// Delays the reset by 0.2 s, or 1 s for explosive or high-damage rounds, so trails can fade;
    /// the smoke stops emitting without being cleared, and mResetInvoked freezes the bullet where
    /// it is.
    /// </summary>
    private void KillBullet()
    {
        float resetTimeToUse = 0.2f;

        if (mExplosiveRound || weaponDamage > 90)
        {
            resetTimeToUse = 1;
        }
        else if (mOwnerType == (byte)BulletOwnerType.Player)
        {
            resetTimeToUse = 0.2f;
        }

        if (mSmokeTrail.gameObject.activeSelf)
        {
            mSmokeTrail.Stop();
        }


        Invoke("resetBullet", resetTimeToUse);
        mResetInvoked = true;
    }
}

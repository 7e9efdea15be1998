using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// A campaign or skirmish enemy soldier. It guards its post, or walks its waypoints, until it hears a shot or sees the
/// player or an ally; then it takes the closest free cover point it may use, and fights the closest of them with its
/// gun through GameManager's bullets. Its body parts take the hits; it dies into a ragdoll and tells GameManager.
/// </summary>
public class EnemyScript : MonoBehaviour
{
	public enum WeaponType { AK47, M16, SPAS12, SniperRifle, UMP45, RPG7, FAMAS, MP412REX, SCARH, MPX }
	public enum AIMoveAction { Guarding }

	public float health = 100f;
	// Set while a spawner instantiates this enemy: the spawner has counted it already.
	public bool unnaturallySpawned;
	public float ragdollLifetime = 50f;
	public Transform waypointParent;
	public Transform[] availableCoverPoints;
	[HideInInspector]
	public bool knifed;
	[HideInInspector]
	public bool headshotted;
	public AIMoveAction currentMoveAction;
	// A following enemy hunts its target down once alerted; otherwise it keeps to its post and cover.
	public bool followPlayer = true;
	public bool useAI = true;
	public WeaponType weaponEquipped;
	public GameObjectPoolManager.PoolObjectType ragdollType = GameObjectPoolManager.PoolObjectType.RussianInfantryRagdoll;

	const float sightRange = 60f;
	const float hearingRange = 40f;
	const float fightingDistance = 15f;

	NavMeshAgent agent;
	HumanReferences body;
	AudioSource mAudioSource;
	Transform muzzle;

	PlayerScript.WeaponType bulletType;
	PlayerScript.gunStats gun;
	int ammoInMagazine;
	int shotsLeftInBurst;
	float nextShotTime;
	float seenSince = -1f;
	float lastSeenTime;
	float flashedUntil;
	float timeSinceTargetCheck;

	bool alerted;
	Transform target;
	Vector3 lastKnownTargetPosition;
	bool[] availableCoverIndexes;
	int coverIndex = -1;
	int waypointIndex;
	bool dead;

	/// <summary>The gun whose stats an enemy weapon shoots with (its bullets come from GameManager's pool).</summary>
	public static PlayerScript.WeaponType BulletType(WeaponType type)
	{
		switch (type)
		{
			case WeaponType.M16: return PlayerScript.WeaponType.M4A1;
			case WeaponType.SPAS12: return PlayerScript.WeaponType.Saiga12K;
			case WeaponType.SniperRifle: return PlayerScript.WeaponType.M40A5;
			case WeaponType.UMP45: return PlayerScript.WeaponType.MPX;
			case WeaponType.RPG7: return PlayerScript.WeaponType.RPG7;
			case WeaponType.FAMAS: return PlayerScript.WeaponType.FAMAS;
			case WeaponType.MP412REX: return PlayerScript.WeaponType.MP412REX;
			case WeaponType.SCARH: return PlayerScript.WeaponType.SCARH;
			case WeaponType.MPX: return PlayerScript.WeaponType.MPX;
			default: return PlayerScript.WeaponType.AK12;
		}
	}

	void Awake()
	{
		agent = GetComponent<NavMeshAgent>();
		body = GetComponentInChildren<HumanReferences>();
		mAudioSource = GetComponent<AudioSource>();
	}

	void Start()
	{
		if (!unnaturallySpawned)
		{
			GameManager.numEnemiesInLevel++;
		}
		GameManager.enemiesLiving++;
		GameManager.SetEnemyInPool(gameObject);

		bulletType = BulletType(weaponEquipped);
		gun = GunStats.singleton.GetGunStats(bulletType);
		ammoInMagazine = gun.magSize;
		muzzle = GunInHand(weaponEquipped, body.rightHand);
		availableCoverIndexes = CoverIndexes(availableCoverPoints);

		MethodManager.singleton.AddMethod(UpdateFast);
	}

	void OnDestroy()
	{
		if (MethodManager.singleton && MethodManager.singleton.methods.Contains(UpdateFast))
		{
			MethodManager.singleton.RemoveMethod(UpdateFast);
		}
	}

	public NavMeshAgent navmeshAgent()
	{
		return agent;
	}

	public bool canHurt()
	{
		return !dead && health > 0f;
	}

	/// <summary>
	/// An ally's bullet hit this enemy: it fights that ally.
	/// </summary>
	public void damagedFromAlly(AllyScript ally)
	{
		if (ally && ally.health > 0f && !dead)
		{
			Alert(ally.transform);
		}
	}

	/// <summary>
	/// A flashbang went off nearby: blind for five seconds, it neither moves nor shoots.
	/// </summary>
	public void Flash()
	{
		flashedUntil = Time.time + 5f;
		agent.isStopped = true;
	}

	/// <summary>
	/// Returns true when the hit landed on a living enemy (the shooter shows a hit marker). chanceToDismember is the
	/// percent chance that a lethal hit takes the struck limb or head off.
	/// </summary>
	public bool damagePerson(float damage, Vector3 hitPoint, Vector3 direction, float chanceToDismember, bool playAudio, GameObject damager)
	{
		if (!canHurt())
		{
			return false;
		}
		health -= damage;
		GameManager.Instance.spawnBloodEffect(hitPoint);
		if (playAudio)
		{
			mAudioSource.clip = AudioManager.Instance.getRandomSoundFromArray(AudioManager.Instance.bulletFleshSounds);
			mAudioSource.Play();
		}
		if (damager && damager.transform != transform)
		{
			Alert(damager.transform);
		}
		if (health <= 0f)
		{
			Transform part = null;
			if (Random.Range(0f, 100f) < chanceToDismember)
			{
				part = DismemberablePartAt(hitPoint);
			}
			die(damager, direction * 4f, part, Vector3.zero, 0f, 0f);
		}
		return true;
	}

	/// <summary>
	/// A blast killed this enemy: it is thrown from the blast and loses its legs.
	/// </summary>
	public void explodeEnemy(Vector3 position, float radius, float force, GameObject damager)
	{
		if (!canHurt())
		{
			return;
		}
		health = 0f;
		GameManager.Instance.spawnBigBloodEffect(transform.position + Vector3.up);
		die(damager, Vector3.zero, null, position, radius, force);
	}

	// The head, a forearm or a knee nearest the hit point; the body's trunk does not come off.
	Transform DismemberablePartAt(Vector3 point)
	{
		Transform[] parts = { body.tHead, body.tLeftForeArm, body.tRightForeArm, body.tLeftKnee, body.tRightKnee };
		Transform nearest = null;
		float nearestDistance = 0.5f;
		for (int i = 0; i < parts.Length; i++)
		{
			float distance = Vector3.Distance(parts[i].position, point);
			if (distance < nearestDistance)
			{
				nearest = parts[i];
				nearestDistance = distance;
			}
		}
		return nearest;
	}

	void die(GameObject damager, Vector3 velocity, Transform dismember, Vector3 blastPosition, float blastRadius, float blastForce)
	{
		dead = true;
		LeaveCover();
		GameManager.enemiesLiving--;
		GameManager.numEnemiesKilled++;
		GameManager.mostRecentEnemyKilled = this;
		if (GameManager.Instance.enemyTarget == this)
		{
			GameManager.Instance.enemyTarget = null;
		}

		// The ragdoll takes the body's pose, then falls the way the killing blow went.
		GameObject prefab = ragdollType == GameObjectPoolManager.PoolObjectType.HeavyEnemyRagdoll ? PrefabManager.Instance.heavyEnemyRagdoll : PrefabManager.Instance.russianInfantryRagdoll;
		GameObject ragdoll = GameObjectPoolManager.current.CreateLimitedObject(ragdollType, prefab, transform.position, transform.rotation);
		HumanReferences ragdollBody = ragdoll.GetComponent<HumanReferences>();
		EnemyRagdollScript ragdollScript = PoseRagdoll(ragdoll, body, ragdollLifetime, velocity, blastPosition, blastRadius, blastForce);
		if (blastForce > 0f)
		{
			ragdollScript.DismemberPart(ragdollBody.tLeftKnee, ragdollType, ragdollBody);
			ragdollScript.DismemberPart(ragdollBody.tRightKnee, ragdollType, ragdollBody);
		}
		else if (dismember)
		{
			ragdollScript.DismemberPart(ragdollBody.transforms[System.Array.IndexOf(body.transforms, dismember)], ragdollType, ragdollBody);
		}
		if (headshotted)
		{
			AudioManager.Instance.PlayHeadshotSound();
		}

		// Its gun falls from its hand, for the player to take or to take the rounds from.
		GameObject droppedGun = GameObjectPoolManager.current.CreateLimitedObject(GameObjectPoolManager.PoolObjectType.ThirdPersonWeapon, PrefabManager.Instance.thirdPersonWeapon, muzzle.position, transform.rotation);
		droppedGun.GetComponent<BoxCollider>().enabled = true;
		GunScript gunScript = droppedGun.GetComponent<GunScript>();
		gunScript.SetType(bulletType);
		gunScript.dead = true;
		gunScript.EnablePhysics();

		bool killedByPlayer = damager && GameManager.playerScript && damager == GameManager.playerScript.gameObject;
		GameManager.Instance.enemyDeath(true, killedByPlayer, headshotted, knifed);
		Destroy(gameObject);
	}

	// ---- the soldier's mind ----

	void Alert(Transform newTarget)
	{
		alerted = true;
		target = newTarget;
		lastKnownTargetPosition = newTarget.position;
	}

	// The closest of the player and the living allies.
	Transform ClosestTarget()
	{
		AllyScript ally = GameManager.Instance.getClosestAlly(transform.position);
		if (ally)
		{
			return ally.transform;
		}
		if (GameManager.playerScript && GameManager.playerScript.health > 0f)
		{
			return GameManager.playerScript.transform;
		}
		return null;
	}

	static Vector3 AimPoint(Transform t)
	{
		// The player's transform is at eye height; a soldier's at its feet.
		return t.GetComponent<PlayerScript>() ? t.position + new Vector3(0f, -0.4f, 0f) : t.position + new Vector3(0f, 1.2f, 0f);
	}

	bool CanSee(Transform t)
	{
		if (!t)
		{
			return false;
		}
		Vector3 eye = body.tHead.position;
		Vector3 toTarget = AimPoint(t) - eye;
		if (toTarget.magnitude > sightRange || (!alerted && Vector3.Angle(transform.forward, toTarget) > 75f))
		{
			return false;
		}
		RaycastHit hit;
		return !Physics.Raycast(eye, toTarget.normalized, out hit, toTarget.magnitude, GameManager.Instance.geometryLayerMask);
	}

	bool TargetAlive()
	{
		if (!target)
		{
			return false;
		}
		PlayerScript player = target.GetComponent<PlayerScript>();
		if (player)
		{
			return player.health > 0f;
		}
		AllyScript ally = target.GetComponent<AllyScript>();
		return ally && ally.health > 0f;
	}

	void Listen()
	{
		// The player's gunfire carries; so do the shots the other soldiers report to GameManager.
		if (GameManager.isShooting && GameManager.playerScript && (GameManager.playerScript.transform.position - transform.position).sqrMagnitude < hearingRange * hearingRange)
		{
			Alert(GameManager.playerScript.transform);
			return;
		}
		Vector3 sound = GameManager.Instance.isSoundInRange(transform.position, hearingRange, gameObject);
		if (sound != Vector3.zero)
		{
			alerted = true;
			lastKnownTargetPosition = sound;
		}
	}

	void TakeCover()
	{
		if (coverIndex != -1)
		{
			return;
		}
		coverIndex = GameManager.Instance.getBestCoverPoint(transform.position, availableCoverIndexes);
		if (coverIndex != -1)
		{
			GameManager.coverPoints[coverIndex].inUse = true;
			agent.SetDestination(GameManager.coverPoints[coverIndex].transform.position);
		}
	}

	void LeaveCover()
	{
		if (coverIndex != -1)
		{
			GameManager.coverPoints[coverIndex].inUse = false;
			coverIndex = -1;
		}
	}

	void Patrol()
	{
		if (!waypointParent || waypointParent.childCount == 0)
		{
			return;
		}
		if (!agent.hasPath || agent.remainingDistance < 0.5f)
		{
			waypointIndex = (waypointIndex + 1) % waypointParent.childCount;
			agent.SetDestination(waypointParent.GetChild(waypointIndex).position);
		}
	}

	void UpdateFast()
	{
		if (dead || !useAI || !gameObject.activeInHierarchy)
		{
			return;
		}
		bool flashed = Time.time < flashedUntil;
		agent.isStopped = flashed;
		if (flashed)
		{
			return;
		}

		timeSinceTargetCheck += Time.deltaTime;
		if (timeSinceTargetCheck > 0.5f || !TargetAlive())
		{
			timeSinceTargetCheck = 0f;
			Transform closest = ClosestTarget();
			if (CanSee(closest) || !TargetAlive())
			{
				target = closest;
			}
		}

		bool sees = CanSee(target);
		if (sees)
		{
			if (!alerted)
			{
				Alert(target);
			}
			lastKnownTargetPosition = target.position;
			lastSeenTime = Time.time;
			if (seenSince < 0f)
			{
				seenSince = Time.time;
			}
		}
		else
		{
			seenSince = -1f;
			if (!alerted)
			{
				Listen();
			}
		}

		if (!alerted)
		{
			Patrol();
			return;
		}

		// Alerted: into cover, or after the target when it hides too long (a following enemy closes in).
		TakeCover();
		if (coverIndex == -1 || (followPlayer && Time.time - lastSeenTime > 4f))
		{
			if (followPlayer)
			{
				LeaveCover();
				bool closeEnough = sees && (lastKnownTargetPosition - transform.position).magnitude < fightingDistance;
				agent.SetDestination(closeEnough ? transform.position : lastKnownTargetPosition);
			}
		}

		if (sees)
		{
			Vector3 toTarget = target.position - transform.position;
			toTarget.y = 0f;
			agent.updateRotation = false;
			if (toTarget.sqrMagnitude > 0.01f)
			{
				transform.rotation = Quaternion.LookRotation(toTarget);
			}
			// A moment to take aim after first sighting, then bursts.
			if (Time.time - seenSince > 0.6f && Time.time >= nextShotTime)
			{
				Shoot();
			}
		}
		else
		{
			agent.updateRotation = true;
		}
	}

	void Shoot()
	{
		if (ammoInMagazine <= 0)
		{
			// Reloading.
			ammoInMagazine = gun.magSize;
			nextShotTime = Time.time + 2.5f;
			return;
		}
		if (shotsLeftInBurst <= 0)
		{
			shotsLeftInBurst = gun.semiAuto ? 1 : Random.Range(3, 7);
		}
		Vector3 aim = (AimPoint(target) - muzzle.position).normalized;
		for (int i = 0; i < Mathf.Max(1, gun.projectilesPerShot); i++)
		{
			// A few degrees of inaccuracy on each bullet.
			Vector3 direction = Quaternion.Euler(Random.Range(-1.5f, 1.5f), Random.Range(-1.5f, 1.5f), 0f) * aim;
			FireBullet(gameObject, RaycastBulletScript.BulletOwnerType.Enemy, bulletType, muzzle.position, direction);
		}
		GameManager.Instance.addSound(transform.position, 1f, gameObject);
		ammoInMagazine--;
		shotsLeftInBurst--;
		nextShotTime = Time.time + (shotsLeftInBurst > 0 ? 60f / gun.RPM : Random.Range(0.8f, 1.6f));
	}

	/// <summary>
	/// Fires one of GameManager's pooled bullets from a soldier; false when none is free.
	/// </summary>
	public static bool FireBullet(GameObject owner, RaycastBulletScript.BulletOwnerType ownerType, PlayerScript.WeaponType bulletType, Vector3 position, Vector3 direction)
	{
		int index = GameManager.Instance.GetAvailableBullet();
		if (index == -1)
		{
			return false;
		}
		GameManager.bulletObject bullet = GameManager.bullets[index];
		GameManager.bullets[index].inUse = true;
		GameManager.bullets[index].lifetime = 0f;
		bullet.bulletScript.owner = owner;
		bullet.gObject.SetActive(true);
		bullet.bulletScript.Fire(position, direction, (byte)ownerType, (byte)bulletType);
		return true;
	}

	/// <summary>
	/// The soldier's gun in its right hand; its muzzle is the gun's first child (the hand itself without a gun).
	/// </summary>
	public static Transform GunInHand(WeaponType weapon, Transform hand)
	{
		GameObject gunPrefab = PrefabManager.Instance.getGunPrefab(weapon);
		if (!gunPrefab)
		{
			return hand;
		}
		GameObject gunObject = Instantiate(gunPrefab, hand);
		return gunObject.transform.childCount > 0 ? gunObject.transform.GetChild(0) : gunObject.transform;
	}

	/// <summary>
	/// Which of GameManager's cover points a soldier may take: those it was given, or all of them when it was given none.
	/// </summary>
	public static bool[] CoverIndexes(Transform[] availableCoverPoints)
	{
		bool[] available = new bool[GameManager.coverPoints.Length];
		for (int i = 0; i < available.Length; i++)
		{
			available[i] = availableCoverPoints.Length == 0 || System.Array.IndexOf(availableCoverPoints, GameManager.coverPoints[i].transform) != -1;
		}
		return available;
	}

	/// <summary>
	/// The ragdoll takes the body's pose and lifetime, plays the death sound, then falls the way the killing blow went.
	/// </summary>
	public static EnemyRagdollScript PoseRagdoll(GameObject ragdoll, HumanReferences body, float lifetime, Vector3 velocity, Vector3 blastPosition, float blastRadius, float blastForce)
	{
		HumanReferences ragdollBody = ragdoll.GetComponent<HumanReferences>();
		for (int i = 0; i < ragdollBody.transforms.Length; i++)
		{
			ragdollBody.transforms[i].position = body.transforms[i].position;
			ragdollBody.transforms[i].rotation = body.transforms[i].rotation;
		}
		EnemyRagdollScript ragdollScript = ragdoll.GetComponent<EnemyRagdollScript>();
		ragdollScript.timeToLive = lifetime;
		ragdollScript.playDeathSound();
		Rigidbody[] rigidbodies = ragdoll.GetComponentsInChildren<Rigidbody>();
		for (int i = 0; i < rigidbodies.Length; i++)
		{
			rigidbodies[i].velocity = velocity;
			if (blastForce > 0f)
			{
				rigidbodies[i].AddExplosionForce(blastForce, blastPosition, blastRadius);
			}
		}
		return ragdollScript;
	}
}

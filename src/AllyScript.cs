/*
 * An allied soldier's AI that runs from MethodManager's callback list: Start registers UpdateFast
 * there and OnDestroy removes it. Each tick UpdateFast drops a dead ordered target and picks the
 * closest visible enemy unless an ordered target is set. It then either fights (advancing, taking
 * nearby cover or holding still, turning and firing) or moves toward the ordered target, a heard
 * sound or the player. Damage and blasts end in die, which frees the held cover point, poses a
 * pooled ragdoll through EnemyScript's static helpers, reports to GameManager and destroys the
 * ally.
 */
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// A campaign or skirmish ally soldier. It follows the player, fights the enemies it sees or hears (from cover when a
/// free point is near) and goes after the enemy the player marks; it dies into a ragdoll and tells GameManager.
/// </summary>
public class AllyScript : MonoBehaviour
{
	public enum AIMoveAction { FollowingPlayer }

	public float health = 100f;
	// Set while GameManager spawns this ally: it lists the ally itself.
	public bool unnaturallySpawned;
	public float ragdollLifetime = 10f;
	public Transform waypointParent;
	public Transform[] availableCoverPoints;
	public AIMoveAction currentMoveAction;
	public bool followPlayer = true;
	public bool useAI = true;
	public EnemyScript.WeaponType weaponEquipped;

	/// <summary>
	/// Serves both as the radius of the enemy search in UpdateFast and as the distance limit in
	/// CanSee.
	/// </summary>
	const float sightRange = 60f;
	const float hearingRange = 40f;
	const float fightingDistance = 15f;

	NavMeshAgent agent;
	HumanReferences body;
	Animator mAnimator;
	AudioSource mAudioSource;
	Transform muzzle;

	PlayerScript.WeaponType bulletType;
	PlayerScript.gunStats gun;
	int ammoInMagazine;
	int shotsLeftInBurst;
	float nextShotTime;
	/// <summary>
	/// A negative value means the target is not in sight; otherwise it holds the time of first
	/// sighting, which sets the 0.6 s aim delay.
	/// </summary>
	float seenSince = -1f;
	float timeSinceTargetCheck;

	EnemyScript target;
	EnemyScript orderedTarget;
	bool[] availableCoverIndexes;
	/// <summary>
	/// Index into GameManager.coverPoints, or -1 when no cover is held; the held point stays marked
	/// inUse until LeaveCover runs.
	/// </summary>
	int coverIndex = -1;
	bool dead;

	void Awake()
	{
		agent = GetComponent<NavMeshAgent>();
		body = GetComponentInChildren<HumanReferences>();
		mAnimator = GetComponentInChildren<Animator>();
		mAudioSource = GetComponent<AudioSource>();
	}

	void Start()
	{
		if (!unnaturallySpawned)
		{
			GameManager.allies.Add(this);
		}
		// bulletType must be set first, because the gun stats and the pooled bullets in Shoot are
		// looked up by it.
		bulletType = EnemyScript.BulletType(weaponEquipped);
		gun = GunStats.singleton.GetGunStats(bulletType);
		ammoInMagazine = gun.magSize;
		muzzle = EnemyScript.GunInHand(weaponEquipped, body.rightHand);
		availableCoverIndexes = EnemyScript.CoverIndexes(availableCoverPoints);
		MethodManager.singleton.AddMethod(UpdateFast);
	}

	void OnDestroy()
	{
		// Checks that the manager still exists and still lists this callback before removing it.
		if (MethodManager.singleton && MethodManager.singleton.methods.Contains(UpdateFast))
		{
			MethodManager.singleton.RemoveMethod(UpdateFast);
		}
	}

	public Animator animator()
	{
		return mAnimator;
	}

	/// <summary>
	/// The player marked this enemy: the ally goes after it until it is dead.
	/// </summary>
	public void goToEnemy(EnemyScript enemy)
	{
		// Setting target as well lets the next tick skip the half-second rescan, since an ordered
		// target suppresses it.
		if (enemy && enemy.health > 0f && !dead)
		{
			orderedTarget = enemy;
			target = enemy;
		}
	}

	/// <summary>
	/// Returns true when the hit landed on a living ally.
	/// </summary>
	public bool damagePerson(float damage, Vector3 hitPoint, Vector3 direction, float chanceToDismember, bool playAudio)
	{
		// Returns false on an already dead ally, so a hit is reported only once.
		if (dead || health <= 0f)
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
		if (health <= 0f)
		{
			// The ragdoll gets four times the hit direction, so a unit direction yields 4 m/s.
			die(direction * 4f, Vector3.zero, 0f, 0f);
		}
		return true;
	}

	public void explodeEnemy(Vector3 position, float radius, float force)
	{
		if (dead || health <= 0f)
		{
			return;
		}
		// A blast kills outright at any health, and its position, radius and force go to the
		// ragdoll.
		health = 0f;
		GameManager.Instance.spawnBigBloodEffect(transform.position + Vector3.up);
		die(Vector3.zero, position, radius, force);
	}

	void die(Vector3 velocity, Vector3 blastPosition, float blastRadius, float blastForce)
	{
		// Set first, so damage arriving during teardown returns early.
		dead = true;
		LeaveCover();
		GameObject ragdoll = GameObjectPoolManager.current.CreateLimitedObject(GameObjectPoolManager.PoolObjectType.TeammateRagdoll, PrefabManager.Instance.allyRagdoll, transform.position, transform.rotation);
		EnemyScript.PoseRagdoll(ragdoll, body, ragdollLifetime, velocity, blastPosition, blastRadius, blastForce);
		GameManager.Instance.allyDeath(this);
		Destroy(gameObject);
	}

	// ---- the soldier's mind ----

	bool CanSee(EnemyScript enemy)
	{
		if (!enemy || enemy.health <= 0f)
		{
			return false;
		}
		Vector3 eye = body.tHead.position;
		// Aims 1.2 m above the enemy's feet, and the ray checks only the geometry mask, so other
		// soldiers don't block sight.
		Vector3 toTarget = enemy.transform.position + new Vector3(0f, 1.2f, 0f) - eye;
		if (toTarget.magnitude > sightRange)
		{
			return false;
		}
		RaycastHit hit;
		return !Physics.Raycast(eye, toTarget.normalized, out hit, toTarget.magnitude, GameManager.Instance.geometryLayerMask);
	}

	void TakeCover()
	{
		if (coverIndex != -1)
		{
			return;
		}
		int index = GameManager.Instance.getBestCoverPoint(transform.position, availableCoverIndexes);
		// Only cover close by: an ally stays with the player.
		if (index != -1 && (GameManager.coverPoints[index].transform.position - transform.position).magnitude < 10f)
		{
			coverIndex = index;
			GameManager.coverPoints[coverIndex].inUse = true;
			// Zero lets the agent reach the exact cover spot; FollowPlayer sets it back to 3.
			agent.stoppingDistance = 0f;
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

	void FollowPlayer()
	{
		LeaveCover();
		if (!followPlayer || !GameManager.playerScript)
		{
			return;
		}
		Vector3 player = GameManager.playerScript.transform.position;
		// The 4 m trigger against the 3 m stop leaves a gap. With the player 5 m away the ally
		// walks to 3 m and then stops re-pathing.
		if ((player - transform.position).magnitude > 4f)
		{
			agent.SetDestination(player);
			agent.stoppingDistance = 3f;
		}
	}

	void UpdateFast()
	{
		if (dead || !useAI || !gameObject.activeInHierarchy)
		{
			return;
		}
		if (!orderedTarget || orderedTarget.health <= 0f)
		{
			orderedTarget = null;
		}

		timeSinceTargetCheck += Time.deltaTime;
		// While an ordered target lives, no rescan happens. Otherwise a rescan runs every 0.5 s or
		// when the target is gone, and target becomes null if the closest enemy isn't visible.
		if (!orderedTarget && (timeSinceTargetCheck > 0.5f || !target || target.health <= 0f))
		{
			timeSinceTargetCheck = 0f;
			EnemyScript closest = GameManager.Instance.findClosestEnemyInRange(transform.position, sightRange);
			target = CanSee(closest) ? closest : null;
		}

		bool sees = CanSee(target);
		if (sees)
		{
			if (seenSince < 0f)
			{
				seenSince = Time.time;
			}
			Vector3 toTarget = target.transform.position - transform.position;
			toTarget.y = 0f;
			// Advances only on an ordered target beyond 15 m. Otherwise it heads for cover, or
			// stops by targeting its own position.
			if (orderedTarget && toTarget.magnitude > fightingDistance)
			{
				agent.SetDestination(target.transform.position);
			}
			else
			{
				TakeCover();
				if (coverIndex == -1)
				{
					agent.SetDestination(transform.position);
				}
			}
			// Stops the agent from overriding the manual facing; the flattened vector keeps the
			// turn horizontal, and the 0.01 check avoids a zero look vector.
			agent.updateRotation = false;
			if (toTarget.sqrMagnitude > 0.01f)
			{
				transform.rotation = Quaternion.LookRotation(toTarget);
			}
			if (Time.time - seenSince > 0.6f && Time.time >= nextShotTime)
			{
				Shoot();
			}
			return;
		}

		seenSince = -1f;
		agent.updateRotation = true;
		if (orderedTarget)
		{
			agent.stoppingDistance = 0f;
			agent.SetDestination(orderedTarget.transform.position);
			return;
		}
		// A fight heard nearby turns the ally toward it; otherwise it keeps with the player.
		Vector3 sound = GameManager.Instance.isSoundInRange(transform.position, hearingRange, gameObject);
		// Vector3.zero means no sound was found, and a heard sound is pursued only by an ally not
		// following the player.
		if (sound != Vector3.zero && !followPlayer)
		{
			agent.SetDestination(sound);
			return;
		}
		FollowPlayer();
	}

	void Shoot()
	{
		if (ammoInMagazine <= 0)
		{
			// A reload fills the magazine and skips this shot, with a 2.5 s pause.
			ammoInMagazine = gun.magSize;
			nextShotTime = Time.time + 2.5f;
			return;
		}
		if (shotsLeftInBurst <= 0)
		{
			// The integer Random.Range excludes 7, so an automatic burst is 3 to 6 shots.
			shotsLeftInBurst = gun.semiAuto ? 1 : Random.Range(3, 7);
		}
		Vector3 aim = (target.transform.position + new Vector3(0f, 1.2f, 0f) - muzzle.position).normalized;
		// At least one projectile per shot, each spread up to 1.5° per axis; the loop stops when
		// the bullet pool runs out.
		for (int i = 0; i < Mathf.Max(1, gun.projectilesPerShot); i++)
		{
			Vector3 direction = Quaternion.Euler(Random.Range(-1.5f, 1.5f), Random.Range(-1.5f, 1.5f), 0f) * aim;
			if (!EnemyScript.FireBullet(gameObject, RaycastBulletScript.BulletOwnerType.Ally, bulletType, muzzle.position, direction))
			{
				break;
			}
		}
		GameManager.Instance.addSound(transform.position, 1f, gameObject);
		ammoInMagazine--;
		shotsLeftInBurst--;
		// Within a burst the delay is 60/RPM, e.g. 600 RPM gives 0.1 s; between bursts it is 0.8
		// to 1.6 s.
		nextShotTime = Time.time + (shotsLeftInBurst > 0 ? 60f / gun.RPM : Random.Range(0.8f, 1.6f));
	}
}

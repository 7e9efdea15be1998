/*
 * Places one enemy clone at this object's position, either when EnemySpawnTrigger calls spawnEnemy
 * or when the polled check in UpdateFast passes. MethodManager runs UpdateFast from Start until
 * OnDestroy. The spawned flag makes later calls and checks return at once. In skirmish or a Photon
 * room the spawner destroys itself.
 */
using UnityEngine;

public class EnemyToBeSpawned : MonoBehaviour {

	public GameObject enemyPrefab;
	public EnemyScript.WeaponType weaponEquipped;

	public Transform waypointParent;

	public Transform[] availableCoverPoints;

	public EnemyScript.AIMoveAction currentMoveAction;

	public bool useAI = true;
	public bool followPlayer = true;

	public float spawnDistance = 50;
	public float ragdollLifetime = 50;
	Transform playerTransform;

	public bool useEnemyLivingSpawn;
	public int spawnWhenEnemiesLivingLessThan;
	
	bool spawned;
	
	GameObject spawnedEnemy;
	EnemyScript spawnedEnemyScript;

	float timeSinceLastCheck;
	float nextTimeCheckDuration;
	// Use this for initialization
	void  Start (){

		if (GameManager.isSkirmish || PhotonNetwork.inRoom) {
			Destroy(gameObject);
			return;
		}

		MethodManager.singleton.AddMethod(UpdateFast);

		playerTransform = GameManager.playerColliderGlobal.transform;

		// Counted at Start, before anything spawns, so the level total includes enemies not yet
		// placed.
		GameManager.numEnemiesInLevel ++;

		spawned= false;

		nextTimeCheckDuration = 0.5f;

	}
	
	

	public void spawnEnemy(){

		if (spawned)
			return;
		spawned = true;
		// The prefab's own component is edited before Instantiate so the clone copies these
		// values; afterwards some of them are set back so the prefab does not keep this spawner's
		// cover points, waypoints or ragdoll lifetime.
		spawnedEnemyScript = enemyPrefab.GetComponent<EnemyScript>();

		spawnedEnemyScript.useAI = useAI;
		spawnedEnemyScript.weaponEquipped = weaponEquipped;
		spawnedEnemyScript.followPlayer = followPlayer;
		spawnedEnemyScript.currentMoveAction = currentMoveAction;
		spawnedEnemyScript.unnaturallySpawned = true;

		spawnedEnemyScript.availableCoverPoints = availableCoverPoints;
		spawnedEnemyScript.waypointParent = waypointParent;

		spawnedEnemyScript.ragdollLifetime = ragdollLifetime;

		spawnedEnemy = Instantiate(enemyPrefab, transform.position, transform.rotation);

		spawnedEnemyScript.unnaturallySpawned = false;

		spawnedEnemyScript.availableCoverPoints = new Transform[0];
		spawnedEnemyScript.ragdollLifetime = 50f;
		spawnedEnemyScript.waypointParent = null;

	}
	
	
	void OnDestroy() {

		if (MethodManager.singleton  &&  MethodManager.singleton.methods.Contains(UpdateFast)) 
			MethodManager.singleton.RemoveMethod(UpdateFast);


		}
	
	void UpdateFast() {

		if (spawned)
			return;

		timeSinceLastCheck += Time.deltaTime;

		if (timeSinceLastCheck > nextTimeCheckDuration  &&  !spawned) {

			timeSinceLastCheck = 0;
			
			// Spreads the checks over random 0.3 to 0.7 second gaps rather than checking every
			// frame.
			nextTimeCheckDuration = Random.Range(0.3f,0.7f);
			
			if (useEnemyLivingSpawn) {
			
				if (GameManager.enemiesLiving < spawnWhenEnemiesLivingLessThan) 
					spawnEnemy();



			} 
			else if (!spawned) {
					
				// Squared values skip a square root: with spawnDistance 50 the enemy spawns once
				// sqrMagnitude drops below 2500, meaning within 50 units.
				if ((transform.position - playerTransform.position).sqrMagnitude < spawnDistance*spawnDistance) 
					spawnEnemy();
					
			}

		}
		
		
	}
}

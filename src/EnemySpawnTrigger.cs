/*
 * Spawns each listed enemy once, the first time an object tagged Player enters this trigger; in
 * skirmish, or when the multiplayer pref is 1, it destroys itself instead.
 */
using UnityEngine;

public class EnemySpawnTrigger : MonoBehaviour {

	public EnemyToBeSpawned[] enemiesToBeSpawned;
	bool spawned;
	
	

	// Use this for initialization
	void  Start (){

		if (GameManager.isSkirmish  ||  PlayerPrefs.GetInt("multiplayer") ==1) {

			Destroy(gameObject);

			return;
		}


	
	
	
	}
	
	
	void OnTriggerEnter ( Collider hit  ){
		
		
		
		if (!spawned  &&  hit.gameObject.tag == "Player") {
			spawned = true;
			for (int i=0; i<enemiesToBeSpawned.Length; i++) 
				enemiesToBeSpawned[i].spawnEnemy();
		

		
		}
		
		
		
	}
}

/*
 * Runs one game scene: it holds the static state that other scripts read, builds fixed-size pools
 * in Awake (bullets, particle effects, explosions, hit particles, sounds, cover points), and
 * recycles them in UpdateFast, which Start registers with MethodManager and OnDestroy removes.
 * Callers claim pool slots through the GetAvailable methods or through playExplosionAtPoint and
 * playHitParticle, which only mark a slot and queue playback; UpdateFast starts playback on a
 * later frame and frees each slot once its lifetime passes. It also scores cover points for AI and
 * spawning, applies explosion damage by collider tag, and turns kills into killstreak, XP and
 * credit rewards. In a networked room it drives end-of-round map selection and scene loading
 * through a chain of timed Invoke calls.
 */
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Awake sets Instance and resets most static fields, because statics keep their values across
/// scene loads while this component is recreated with each scene.
/// </summary>
public class GameManager : MonoBehaviour {

	public static int MAIN_ANIMATION_LAYER = 0;
	public static int UPPERBODY_OVERRIDE_LAYER = 2;
	public static int AIMING_ADDITIVE_LAYER = 3;
	public static int PISTOL_SYNC_LAYER = 1;

	public static Color orangeColor = new Color(1f, 0.22745098f, 0, 1);
	public static Color blueColor = new Color(0f, 0.5411765f, 0.9254902f, 1);

	/// <summary>
	/// A sound slot counts as active while timeAlive is above zero. UpdateFast lowers every slot's
	/// timeAlive each frame, and addSound reuses any slot that has reached zero or below.
	/// </summary>
	public struct sound {
		public float timeAlive;
		public Vector3 location;
		public GameObject source;
	}
	public static bool playerLiving = true;

	public static bool multiplayer = false;
	public static bool isSkirmish = false;
	public static bool isDemo = false;

	public static bool pressingGetIntoVehicleButton = false;
	public static bool mobile = false;

	public static bool paused = false;

	public static bool initiallyInMultiplayer = false;

	public List<GameObject> grenades = new List<GameObject>();
	/// <summary>
	/// getBestCoverPoint skips points whose inUse is set; Awake clears the flag for every point.
	/// </summary>
	public struct cover{
		public Transform transform;
		public bool inUse;
	}
	/// <summary>
	/// While inUse is set, UpdateFast adds frame time to lifetime and frees the slot once lifetime
	/// reaches the range-based limit there.
	/// </summary>
	public struct bulletObject {
		public GameObject gObject;
		public TrailRenderer trail;
		public RaycastBulletScript bulletScript;
		public ParticleSystem particleSystem;
		public bool inUse;
		public bool canUse;
		public float lifetime;
	}
	/// <summary>
	/// queuePlay defers Play to UpdateFast: a slot is claimed with lifetime 0, so playback starts
	/// on the first UpdateFast that finds lifetime above zero.
	/// </summary>
	public struct particleSystemObject {
		public GameObject gObject;
		public ParticleSystem pSystem;
		public bool inUse;
		public bool canUse;
		public float lifetime;
		public bool queuePlay;
	}
	/// <summary>
	/// findClosestEnemyInRange reads only slots with canUse set; SetEnemyInPool sets it and Awake
	/// clears it on slots whose object has been destroyed.
	/// </summary>
	public struct enemyObject{
		public GameObject gObject;
		public TrailRenderer trail;
		public Rigidbody rigidBody;
		public Collider collider;
		public EnemyScript script;
		public ParticleSystem particleSystem;
		public bool inUse;
		public bool canUse;
		public float lifetime;
	}
	/// <summary>
	/// A slot whose opacity is zero or below is free for enemyKilled to reuse.
	/// </summary>
	public struct popupTextObject {
		public Text textObject;
		public float opacity;
		public float duration;
		public float lifetime;
	}
	public GameObject spectator;

	public GameObject respawnCamera;
	[HideInInspector]
	public Camera respawnCameraCam;
	public LayerMask geometryLayerMask;

	public GameObject hudEnabledGO;
	public GameObject hudDisabledGO;
	public bool hudEnabled = true;

	public bool uiSetHUDEnabled = true;
	[HideInInspector]
	public Camera activeCamera;

	public Image recordButton;
	public Sprite recordSprite;
	public Sprite stopRecordingSprite;

	static public Transform agentDestinationGlobal;
	public Text toggleHudText;
	public Transform agentDestination;
	public Collider playerCollider;
	public GameObject particlePrefab;
	public Image blackFadeImage;
	public Canvas overheadCanvas;
	public Text timerText;
	public Text winLoseText;
	public GameObject bulletHole;
	public GameObject explosionPrefab;
	public GameObject raycastBulletPrefab;
	public GameObject grenadePrefab;
	public GameObject bloodSplatterPrefab;
	public Text popupTextPrefab;
	public GraphicColorExtra hitMarker;
	public GameObject empHUDItemsParent;
	public GameObject hitParticlePrefab;
	private popupTextObject[] popupTexts;
	public static Canvas overheadCanvasGlobal;
	public float blackFadeAlpha;

	public Text respawnAsSpectatorButtonText;
	/// <summary>
	/// Awake replaces this value from the "maxenemies" pref and uses 6 when that pref reads 0.
	/// </summary>
	private int skirmishMaxEnemyCount = 8;
	private int skirmishMaxAllyCount = 5;
	/// <summary>
	/// These sizes set the length of the bullet and particle arrays in Awake, and the loops over
	/// those arrays count up to them, so each size must match its array.
	/// </summary>
	private int bulletPoolSize = 105;
	private int particleSystemPoolSize = 23;

	public Text enemiesRemainingText;

	public Transform coverPointParent;

	public static EnemyScript mostRecentEnemyKilled;
	public static int enemiesLiving;
	/// <summary>
	/// Used once, when the static enemies array is first created, so changing it later does not
	/// resize that array.
	/// </summary>
	public static int enemyPoolSize = 30;
	private float timeSinceLastEnemyKilledByPlayer;

	public static List<AllyScript> allies;
	public static bool adsButtonActive = false;
	public static List<GameObject> vehicles;

	public EnemyScript enemyTarget;
	public Material outlineMaterial;

	/// <summary>
	/// Counts UpdateFast calls since ButtonPressed. justPressedButton is cleared once the count
	/// passes 2.
	/// </summary>
	private int updatesSinceButtonPressed;
	private int killstreak;

	public static int mode;
	private float timeSinceLastHitMarkerShown;

	public static int numEnemiesInLevel = 0;

	public static int killsToWin;

	public bool justPressedButton;
	private bool teamsMode;
	public Image hurtMarker;
	public Image bloodScreenOverlay;
	bool mFirstUpdate;
	public bool matchOver = false;
	public MatchManager.MultiplayerMode mpMode = MatchManager.MultiplayerMode.FreeForAll;
	[HideInInspector]
	public bool hardcoreMode = false;
	public static Dictionary<int, PlayerScript> players;
	public static Collider playerColliderGlobal;
	public static PlayerScript playerScript;
	public static GameManager Instance;
	public static bool isPlayerTouchingGround = false;

	private bool newMPMapChosen = false;
	[HideInInspector]
	public string nextMPMapToLoad = string.Empty;

	/// <summary>
	/// Created once and not rebuilt per scene; Awake only clears canUse on slots whose enemy no
	/// longer exists.
	/// </summary>
	public static enemyObject[] enemies= new enemyObject[enemyPoolSize];
	public static bool isShooting;

	public Text ammoText;
	public bool multiplayerLocalPlayerSpawned = false;

	private float hitMarkerOpacity;
	public static int numEnemiesKilled = 0;
	private Vector2 hitMarkerDefaultSize;
	public List<GraphicColorExtra> graphicColorExtras;
	bool countBackwards;
	public static bulletObject[] bullets;
	public static particleSystemObject[] particleSystems;
	public static particleSystemObject[] explosions;
	public static particleSystemObject[] hitParticles;
	public static sound[] sounds;
	public static cover[] coverPoints;

	/// <summary>
	/// Takes the first slot that is unregistered or whose object has been destroyed. If all
	/// enemyPoolSize slots hold live enemies, the new enemy is not registered.
	/// </summary>
	public static void SetEnemyInPool(GameObject enemy){
		for(int x=0;x<enemyPoolSize;x++){
			if(!enemies[x].canUse || !enemies[x].gObject){
				enemies[x].canUse = true;
				enemies[x].gObject = enemy;
				enemies[x].script = enemy.GetComponent<EnemyScript>();
				enemies[x].collider = enemy.GetComponent<Collider>();
				return;
			}
		}
	}
	/// <summary>
	/// Without a direction, returns the nearest live registered enemy. With a direction, every live
	/// enemy within range competes on angle instead, and the one with the smallest angle to
	/// direction wins. The cone is angleDiff degrees: with the default of 0, no angle passes the
	/// strict comparison, so a direction needs a positive angleDiff.
	/// </summary>
	public EnemyScript findClosestEnemyInRange(Vector3 location, float range,Vector3 direction = new Vector3(), float angleDiff = 0){
		int index = -1;
		// Squared range plus one. For range 10 the limit is 101, so an enemy about 10.04 units
		// away still counts.
		float distToSqr = range *range+1;
		bool useAngle = false;
		if(direction != Vector3.zero){
			useAngle = true;
		}
		// In angle mode distToSqr stays at its starting value, so range is only a cutoff and
		// smallestDiff alone picks the winner.
		float smallestDiff = angleDiff;

		for(int x=0;x<enemies.Length;x++){
			if(enemies[x].canUse && enemies[x].script.health >0){
				float dist = Vector3.SqrMagnitude(location - enemies[x].gObject.transform.position);
				if(dist < distToSqr){
					if(!useAngle){
						distToSqr = dist;
						index = x;
					} else {
						float diff = Vector3.Angle((enemies[x].gObject.transform.position - location).normalized, direction);
						if(diff < smallestDiff){
							index = x;
							smallestDiff = diff;
						}
					}
				}
			}
		}

		if(index != -1){
			return enemies[index].script;
		}else{return null;}
	}
	/// <summary>
	/// Scores each cover point, where a lower score is better, and returns the lowest. Each living
	/// ally within 50 units adds 50 minus its distance (an ally 20 away adds 30). Each living enemy
	/// adds 15 minus half its distance (10 away adds 10, nothing beyond 30). The player adds 50
	/// minus its distance. Ties keep the earlier point, and index starts at 0, so coverPoints must
	/// not be empty.
	/// </summary>
	public Vector3 getBestEnemyPoint(){
		int index = 0;
		float cost = 999999f;

		for(int x=0;x<coverPoints.Length;x++){
			float pointCost = 0;
			for(int y=0;y<allies.Count;y++){
				if(allies[y] && allies[y].health >0){
					pointCost += Mathf.Clamp(50-Vector3.Distance(coverPoints[x].transform.position, allies[y].transform.position),0, 50);
				}
			}
			for(int y=0;y<enemies.Length;y++){
				if(enemies[y].gObject && enemies[y].script.health > 0){
					pointCost += Mathf.Clamp(15-Vector3.Distance(coverPoints[x].transform.position, enemies[y].gObject.transform.position)*0.5f,0, 15);
				}
			}
			pointCost += Mathf.Clamp(50-Vector3.Distance(coverPoints[x].transform.position, playerScript.transform.position),0, 50);
			if(pointCost < cost){
				index = x;
				cost = pointCost;
			}
		}

		return coverPoints[index].transform.position;
	}
	/// <summary>
	/// Raises justPressedButton; UpdateFast lowers it again after more than two of its calls.
	/// </summary>
	public void ButtonPressed(){
		justPressedButton = true;
		updatesSinceButtonPressed = 0;
	}
	/// <summary>
	/// In free-for-all nobody counts as a teammate, the local player included. Otherwise a player
	/// is a teammate when its teamNumber matches the local player's.
	/// </summary>
	public bool IsPlayerOnTeam(PlayerScript player){
		if(MatchManager.singleton.mpMode == MatchManager.MultiplayerMode.FreeForAll){
			return false;
		}

		return player.teamNumber == playerScript.teamNumber;
	}
	/// <summary>
	/// Adds up straight segments from the start, through each navmesh corner, to the target. If the
	/// corners array is empty, the result is just the straight-line distance.
	/// </summary>
	private float CalculatePathLength(Vector3 originalPosition, Vector3 targetPosition) {
		NavMeshPath path = new NavMeshPath();
		NavMesh.CalculatePath(originalPosition, targetPosition, NavMesh.AllAreas, path );
	
		Vector3[] allWayPoints = new Vector3[path.corners.Length + 2];
		allWayPoints[0] = originalPosition;
		allWayPoints[allWayPoints.Length-1] = targetPosition;

		for (int i = 0; i < path.corners.Length; i++) {
			allWayPoints[i+1] = path.corners[i];
		}

		float pathLength = 0;

		for (int i = 0; i < allWayPoints.Length-1; i++) {
			pathLength += Vector3.Distance(allWayPoints[i], allWayPoints[i+1]);
		}
		return pathLength;
	}
	/// <summary>
	/// Gives each cover point a cost and returns one of the three cheapest at random. Online, each
	/// living opponent whose path length is under 130 adds 130 minus that length (one 100 away adds
	/// 30). A teammate under 30 subtracts 30 minus its path length, which makes points near
	/// teammates cheaper. Offline, each living enemy within 50 units adds 50 minus its distance.
	/// </summary>
	public Vector3 getBestSpawnPoint(){
		int index = 0;
		float cost = 999999f;
		Dictionary<int, float> weightings = new Dictionary<int, float>();
		for(int x=0;x<coverPoints.Length;x++){

			float pointCost = 0;

			if(multiplayer){

				foreach(KeyValuePair<int, PlayerScript> p in players){
					if(p.Value && p.Value != playerScript && p.Value.mpHealth > 0){
						float pathLength = CalculatePathLength(coverPoints[x].transform.position, p.Value.transform.position);
						// Logs once for every player and every cover point on each call.
						Debug.Log("PATH DISTANCE FROM COVER POINT TO PLAYER NAMED: " + p.Value.username + " IS: " + pathLength);
						float range = 130;
						float multiplier = 1;
						if(IsPlayerOnTeam(p.Value)){
							multiplier = -1;
							range = 30;
						}
						pointCost += Mathf.Clamp(range - pathLength, 0, range) * multiplier;
					}
				}
			} else {
				for(int y=0;y<enemies.Length;y++){
					if(enemies[y].gObject && enemies[y].script.health > 0){
						pointCost += Mathf.Clamp(50-Vector3.Distance(coverPoints[x].transform.position, enemies[y].gObject.transform.position),0, 50);
					}
				}
			}

			weightings.Add(x, pointCost);

			if(pointCost < cost){
				index = x;
				cost = pointCost;
			}
		}
		Vector3[] orderedCoverPoints = new Vector3[weightings.Count];
		int k = 0;
		// LINQ orderby is a stable sort, so points with equal cost keep their index order.
		foreach(KeyValuePair<int, float> keyVal in from key in weightings orderby key.Value ascending select key){
			orderedCoverPoints[k] = coverPoints[keyVal.Key].transform.position;
			k++;
		}
		// The integer Random.Range excludes its upper bound, so the pick is index 0, 1 or 2, or
		// fewer choices when there are fewer than three points.
		return orderedCoverPoints[UnityEngine.Random.Range(0, Mathf.Min(3, orderedCoverPoints.Length))];
	}
	/// <summary>
	/// An item added while the HUD is hidden starts hidden so it matches the items already
	/// registered.
	/// </summary>
	public void AddGraphicColorExtraItem(GraphicColorExtra item){
		graphicColorExtras.Add(item);
		if(!hudEnabled){
			item.visible = false;
		}
	}
	/// <summary>
	/// Only a UI-driven toggle records the choice in uiSetHUDEnabled and swaps the two indicator
	/// objects; other callers flip visibility without touching that record. Hiding also hides the
	/// name tags of every other player, and showing does not restore them here.
	/// </summary>
	public void ToggleHUDEnabled(bool usedUI = false){
		hudEnabled = !hudEnabled;
		if(usedUI){
			uiSetHUDEnabled = hudEnabled;
			hudEnabledGO.SetActive(hudEnabled);
			hudDisabledGO.SetActive(!hudEnabled);
		}
		for(int x=0;x<graphicColorExtras.Count;x++){
			graphicColorExtras[x].visible = hudEnabled;
		}

		if(!hudEnabled){
			foreach(KeyValuePair<int, PlayerScript> p in players){
				if(p.Value && p.Value != playerScript && p.Value.mpNameTag){
					p.Value.mpNameTag.HideAll();
				}
			}
		}
	}

	/// <summary>
	/// Toggles between spectating and playing, and only inside a room with a local player. Entering
	/// creates a spectator at the player's camera, kills the local player through the normal damage
	/// path, and tears down the death, pause and vehicle UI. Leaving destroys the spectator and
	/// respawns the player.
	/// </summary>
	public void RespawnAsSpectator() {
		if(!PhotonNetwork.inRoom) {
			return;
		}
			
			// TOGGLE SPECTATE
		if(playerScript && !Spectator.singleton) {
				// SPECTATE	

			Instantiate(spectator, playerScript.mCamera.transform.position, playerScript.mCamera.transform.rotation);
			// Sends the master client a 1000-damage hit on the local player, credited to its own
			// ID with the frag weapon type, so the death goes through the usual networked damage
			// handling.
			playerScript.mPhotonView.RPC("PlayerHitPlayer", PhotonTargets.MasterClient, playerScript.mPhotonPlayer.ID, 1000f, Vector3.zero, (byte)PlayerScript.WeaponType.M67FRAG);
			playerScript.DisableAllCameraFunctions();

			// togglePause is called only while paused, before the view switches.
			if(paused) {
				PauseScript.Instance.togglePause(false);
			}

			BlackFadeScript.Instance.Clear();
			KillerStatsScript.singleton.Hide();
			RespawnScreen.singleton.Hide();
			
			respawnAsSpectatorButtonText.text = "STOP SPECTATING";

			bloodScreenOverlay.color = Color.clear;

			GlobalVehicleCamera.Instance.disableCam();
			playerScript.DisableAllHighlights();
		} else if(playerScript && Spectator.singleton) {
			Destroy(Spectator.singleton.gameObject);
			playerScript.EnableAllCameraFunctions();
			playerScript.Respawn();

			if(paused) {
				PauseScript.Instance.togglePause(false);
			}

			respawnAsSpectatorButtonText.text = "SPECTATE";
	}

}

	/// <summary>
	/// Claims the first slot whose timer has run out and returns true. When all 15 slots are active
	/// the sound is dropped and false is returned.
	/// </summary>
	public bool addSound(Vector3 location, float timeAlive, GameObject source){
		int index = -1;
		for(int x=0;x<sounds.Length;x++){
			if(sounds[x].timeAlive <= 0){
				index = x;
				break;
			}
		}
		if(index != -1){
			sounds[index].timeAlive = timeAlive;
			sounds[index].location = location;
			sounds[index].source = source;
			return true;
		} else {
			return false;
		}
	}
		/// <summary>
		/// Picks the pooled prefab by grenade type; any other weapon type returns without throwing
		/// anything. The pool can hand back an object already in grenades, which is why the list is
		/// checked before adding.
		/// </summary>
		public void throwGrenade(Vector3 position, float delay, Vector3 velocity, int netID = 999, PlayerScript.WeaponType grenadeWeaponType = PlayerScript.WeaponType.M67FRAG){

			GameObject grenade = null;

			if(grenadeWeaponType == PlayerScript.WeaponType.M67FRAG) {
				grenade = GameObjectPoolManager.current.CreateObject(grenadePrefab, position, Quaternion.identity, false);
		

			} else if(grenadeWeaponType == PlayerScript.WeaponType.M84FLASHBANG) {
				grenade = GameObjectPoolManager.current.CreateObject(PrefabManager.Instance.m84Flashbang, position, Quaternion.identity, false);
				
			} else if(grenadeWeaponType == PlayerScript.WeaponType.M18SMOKEGRENADE) {
				grenade = GameObjectPoolManager.current.CreateObject(PrefabManager.Instance.m18SmokeGrenade, position, Quaternion.identity, false);
			}

			if(!grenade) {
				return;
			}

			GrenadeScript script = grenade.GetComponent<GrenadeScript>();

			script.launchGrenade(delay, velocity, netID, grenadeWeaponType);

			if(!grenades.Contains(grenade)){
				grenades.Add(grenade);
			}
		}
		/// <summary>
		/// Default scale is random in 0.9–1.35. With grow set, the splatter starts at 0.1–0.2 and
		/// DecayScript receives a final scale of 1–1.4. A nonzero lScale overrides both, and is
		/// applied after parenting so it is taken as a local scale under the new parent.
		/// </summary>
		public Renderer createSplatter(Vector3 position, Vector3 normal, bool grow = false, Transform parent = null, float lScale = 0f){
			GameObject splatter = GameObjectPoolManager.current.CreateLimitedObject(GameObjectPoolManager.PoolObjectType.BloodSplatter, bloodSplatterPrefab, position, Quaternion.FromToRotation(Vector3.up, normal));

			float scale = UnityEngine.Random.Range(0.9f, 1.35f);
			if(grow){
				splatter.GetComponent<DecayScript>().grow = true;
				splatter.GetComponent<DecayScript>().finalScale = UnityEngine.Random.Range(1f, 1.4f);
				scale = UnityEngine.Random.Range(0.1f, 0.2f);
			}

			splatter.transform.localScale = new Vector3(scale, scale, scale);
			if(parent){
				splatter.transform.SetParent(parent);
			}

			if(lScale != 0){
				splatter.transform.localScale = new Vector3(lScale, lScale, lScale);
			}

			// The prefab must carry the Renderer on its first child.
			return splatter.transform.GetChild(0).GetComponent<Renderer>();
		}
		/// <summary>
		/// Returns the position of the nearest active sound within range that was not made by
		/// ignoreObject. Vector3.zero means none was found, so a sound made exactly at the origin
		/// reads the same as no sound.
		/// </summary>
		public Vector3 isSoundInRange(Vector3 location, float range, GameObject ignoreObject){
			float distToSqr = range *range;
			int closestIndex = -1;
			// Starts at squared range plus one and the check uses <=, so the limit sits slightly
			// beyond range.
			float closestDistanceSqr = distToSqr +1;
			for(int x=0;x<sounds.Length;x++){
				float dist = Vector3.SqrMagnitude(location - sounds[x].location);

				if((sounds[x].timeAlive > 0) && dist <= closestDistanceSqr && sounds[x].source != ignoreObject){
					closestDistanceSqr = dist;
					closestIndex = x;
				}

			}
			if(closestIndex != -1){
				return sounds[closestIndex].location;
			} else {
				return Vector3.zero;
			}
		}
		/// <summary>
		/// Returns the first free index, or -1 when all bulletPoolSize slots are busy. The slot is
		/// not marked here, so two calls in a row return the same index.
		/// </summary>
		public int GetAvailableBullet(){
			for(int x=0;x<bulletPoolSize;x++){
				if(!bullets[x].inUse){
					return x;
				}
			}

			return -1;
		}
		/// <summary>
		/// Skipped only inside a room that has fewer than 6 max players or a nonempty password
		/// (&amp;&amp; binds before ||). Offline play always adds.
		/// </summary>
		public void AddXP(int amount) {
		if(PhotonNetwork.inRoom && PhotonNetwork.room.maxPlayers < 6 || PhotonNetwork.inRoom && (string)PhotonNetwork.room.customProperties["password"] != string.Empty) {
				return;
			}
			
		int currentXP = PlayerPrefs.GetInt("XP");

		currentXP += amount;

		PlayerPrefs.SetInt("XP", currentXP);
		}
		/// <summary>
		/// Same room gate as AddXP; the credit total lives in ObscuredPrefs rather than
		/// PlayerPrefs.
		/// </summary>
		public void AddMoney(int amount) {
			if(PhotonNetwork.inRoom && PhotonNetwork.room.maxPlayers < 6 || PhotonNetwork.inRoom && (string)PhotonNetwork.room.customProperties["password"] != string.Empty){
				return;
			}

			int creditsTotal = ObscuredPrefs.GetInt(CreditsManager.creditsPrefsKey);
			creditsTotal += amount;
			ObscuredPrefs.SetInt(CreditsManager.creditsPrefsKey, creditsTotal);

		}
		/// <summary>
		/// Damages everything whose collider overlaps the blast sphere, choosing the handling by
		/// tag, then pushes every non-player rigidbody and plays a pooled explosion. For enemies
		/// and allies the damage is (radius − distance) × 21, clamped to 0–150; radius 8 at
		/// distance 3 gives 105, and a lethal hit ragdolls the target through explodeEnemy instead.
		/// Player damage is computed only on the master client. The return value reports only
		/// whether an explosion effect slot was free; the damage is applied either way.
		/// </summary>
		public bool createExplosion(Vector3 point, float radius, int netID = 999, PlayerScript.WeaponType weaponType = PlayerScript.WeaponType.M67FRAG){
			Collider[] colliders = Physics.OverlapSphere(point, radius);
		
			bool playerDamaged = false;
			int objectsSleepingChecked = 2;

			List<PlayerScript> damagedPlayers = new List<PlayerScript>();

			for(int x=0;x<colliders.Length;x++){
				if(colliders[x].gameObject.CompareTag("Enemy")){
					EnemyScript enemy = colliders[x].gameObject.GetComponent<EnemyScript>();
					if(enemy){
						Vector3 distance = colliders[x].transform.position - point;
						float dmg = Mathf.Clamp((radius - distance.magnitude) * 21f, 0,150);
						GameObject fromPlayer = null;
						// Only netID 1000 credits enemy damage to the local player.
						if(netID == 1000){
							fromPlayer = playerScript.gameObject;
						}
						if(enemy.health - dmg <= 0){
							enemy.explodeEnemy(point, 9, 1600, fromPlayer);
						} else {
							enemy.damagePerson(dmg, colliders[x].transform.position, Vector3.zero, 0, false, fromPlayer);
						}
					}
				} else if(colliders[x].gameObject.CompareTag("Ally")){
					AllyScript ally = colliders[x].gameObject.GetComponent<AllyScript>();
					if(ally){
						Vector3 distance = colliders[x].transform.position - point;
						float dmg = Mathf.Clamp((radius - distance.magnitude) * 21f, 0,150);
						if(ally.health - dmg <= 0){
							ally.explodeEnemy(point, 9, 1600);
						} else {
							ally.damagePerson(dmg, colliders[x].transform.position, Vector3.zero, 0, true);
						}
					}
				} else if(colliders[x].gameObject.CompareTag("Player") && PhotonNetwork.isMasterClient){
					// IF A GRENADE INFLICTED THE PLAYER'S OWN TEAM DAMAGE, THEN DON'T APPLY IT
					bool inflictPlayerHurtDamage = true;
					PlayerScript playerScriptExplosionWasShotFrom;
					float explosiveDamageModifier = 1.0f;

					// This local variable hides the static playerScript, so inside this branch
					// playerScript is the player that was hit, not the local one.
					PlayerScript playerScript = colliders[x].gameObject.GetComponent<PlayerScript>();

					if(!playerScript) {
						// Players may be hit through a child collider, so the script is looked for
						// on the parent and then through a PlayerscriptReference; if none is found
						// the collider is skipped.
						playerScript = colliders[x].transform.parent.GetComponent<PlayerScript>();

						if(!playerScript) {
							PlayerscriptReference playerscriptReference = colliders[x].GetComponent<PlayerscriptReference>();

							if(playerscriptReference) {
								playerScript = playerscriptReference.playerScript;
							}

							if(!playerScript) {
								continue;
							}
						}
					}

					// damagedPlayers only gets a player once damage is actually applied, so a player with
					// several colliders takes blast damage once, but a collider blocked by
					// geometry does not stop another of the same player's colliders from being
					// hit.
					if(damagedPlayers.Contains(playerScript)){
						continue;
					}

					//GETTING PLAYERSCRIPT FROM NETWORKVIEW WHO SHOT THE EXPLOSIVE
					if(players.TryGetValue(netID, out playerScriptExplosionWasShotFrom)) {
						
						// HANDLES THE PERK
						if(playerScriptExplosionWasShotFrom.HasPerk(PerkManager.Perk.IncreaseExplosiveDamage)) {
							explosiveDamageModifier = 1.4f;
						}

						// Blocks damage to teammates in the four team modes, but self-damage still
						// applies because the attacker is excluded from this check.
						if(playerScript.IsPlayerOnTeam(playerScript, playerScriptExplosionWasShotFrom) && playerScript != playerScriptExplosionWasShotFrom && MatchManager.singleton) {
							if(MatchManager.singleton.mpMode == MatchManager.MultiplayerMode.TeamDeathmatch || MatchManager.singleton.mpMode == MatchManager.MultiplayerMode.Conquest || MatchManager.singleton.mpMode == MatchManager.MultiplayerMode.Elimination || MatchManager.singleton.mpMode == MatchManager.MultiplayerMode.GunGame) {
								inflictPlayerHurtDamage = false;
							}
						}
					}

					if(playerScript.HasPerk(PerkManager.Perk.DecreaseExplosiveHurtDamage)) {
						// Stacks with the attacker's perk: 1.4 × 0.5 gives a 0.7 multiplier.
						explosiveDamageModifier *= 0.5f;
					}

					// CHECK FOR COLLISION BETWEEN OBJECT AND EXPLOSION
					RaycastHit hit;

					// A line from the blast centre to this collider that hits geometry cancels
					// damage for this collider only; another collider of the same player can still
					// take it.
					if(Physics.Raycast(point, (colliders[x].transform.position - point).normalized, out hit, (colliders[x].transform.position - point).magnitude, GameManager.Instance.geometryLayerMask)){
						inflictPlayerHurtDamage = false;
					}

					if(inflictPlayerHurtDamage && playerScript) {
						float maxDmg = 100;

						float splashRangeDropOff = 0.5f;
						
						// Frags use a fixed 215; every other explosive type reads its maximum
						// damage and full-damage radius from GunStats.
						if(weaponType == PlayerScript.WeaponType.M67FRAG) {
							maxDmg = 215;
						} else {
							maxDmg = GunStats.singleton.stats[(byte)weaponType].maxDamage;
							splashRangeDropOff = GunStats.singleton.stats[(byte)weaponType].splashRangeDamageDropoff;
						}

						maxDmg *= explosiveDamageModifier;
						
						damagedPlayers.Add(playerScript);

						// Distance is measured from a point 0.7 units below the player's
						// transform.
						Vector3 distance = (playerScript.transform.position+new Vector3(0,-0.7f,0)) - point;
						// Damage falls off linearly. With radius 10 at distance 4 the share is
						// 0.6, so a frag deals 129; inside splashRangeDropOff the share is 1.
						float dmgPercent = (radius - distance.magnitude) / radius;

						if(distance.magnitude < splashRangeDropOff) {
							dmgPercent = 1;
						}

						// Capped at 300, which a boosted frag reaches: 215 × 1.4 = 301.
						float dmg = Mathf.Clamp((dmgPercent) * maxDmg, 0f, 300);
						playerScript.PlayerHitPlayer(netID, dmg, Vector3.zero, (byte)weaponType);
					}
				} else if(colliders[x].gameObject.CompareTag("Tank")){
					DrivableTank tank = colliders[x].gameObject.GetComponent<DrivableTank>();
					Vector3 distance = colliders[x].transform.position - point;
					// Vehicles take (radius − distance) times 3 for tanks and 6 for MRAPs, while
					// helicopters take a flat 100.
					float dmg = (radius - distance.magnitude) * 3;
					tank.health -= dmg;
				} else if(colliders[x].gameObject.CompareTag("EnemyHelicopter")){
					EnemyVehicle heli = colliders[x].gameObject.GetComponent<EnemyVehicle>();
					float dmg = 100;
					heli.Damage(dmg);
				} else if(colliders[x].gameObject.CompareTag("MRAP")){
					DrivableMRAP mrap = colliders[x].gameObject.GetComponent<DrivableMRAP>();
					Vector3 distance = colliders[x].transform.position - point;
					float dmg = (radius - distance.magnitude) * 6;
					mrap.health -= dmg;
				} else if(objectsSleepingChecked > 0 && colliders[x].gameObject.layer == LayerMask.NameToLayer("Destructible")){
					FracturedChunk chunk = colliders[x].GetComponent<FracturedChunk>();
					if(chunk == null && colliders[x].transform.parent != null){
						chunk = colliders[x].transform.parent.GetComponent<FracturedChunk>();
					}
					if(chunk){
						// The impact strength is the distance left to the blast edge, clamped
						// between 0 and radius.
						chunk.Impact(point, Mathf.Clamp(radius - (colliders[x].transform.position - point).magnitude, 0, radius), 2.2f, true);
					}
				} else if(colliders[x].gameObject.CompareTag("Lamp")){
					CorridorLamp corridorLamp = colliders[x].gameObject.GetComponent<CorridorLamp>();
					if(corridorLamp){
						corridorLamp.BreakLamp();
					} else {
						DeskLamp deskLamp = colliders[x].gameObject.GetComponent<DeskLamp>();
						if(deskLamp){
							deskLamp.BreakLamp();
						}
					}
				} else if(colliders[x].gameObject.CompareTag("Pickup")){
					destruction destruct = colliders[x].gameObject.GetComponent<destruction>();
					if(destruct){
						destruct.damage(1000);
					} else {
						MetalBarrel barrel = colliders[x].gameObject.GetComponent<MetalBarrel>();
						if(barrel){
							barrel.Crushing();
						}
					}
				}

				// Players are excluded so the blast does not push their rigidbodies.
				if(colliders[x].attachedRigidbody && !colliders[x].gameObject.CompareTag("Player")){
					colliders[x].attachedRigidbody.AddExplosionForce(1500, point, radius);
				}
			}
			return playExplosionAtPoint(point);
		}
		/// <summary>
		/// Claims a free explosion slot, resets its particles and moves it to the point. Play is
		/// deferred: the first UpdateFast only advances lifetime from 0, so playback starts on the
		/// second.
		/// </summary>
		public bool playExplosionAtPoint(Vector3 point){
			int avail = GetAvailableExplosion();
			if(avail != -1){
				// The struct is copied, but pSystem and gObject are references, so these calls
				// reach the pooled objects. The flags, though, must be written through the array.
				particleSystemObject explosion = explosions[avail];
				explosion.pSystem.Stop();
				explosion.pSystem.Clear();
				explosion.gObject.transform.position = point;
				explosions[avail].inUse = true;
				explosions[avail].lifetime = 0f;
				explosions[avail].queuePlay = true;
				return true;
			}else{
				return false;
			}
		}
		/// <summary>
		/// Works like playExplosionAtPoint, but also tints the particles and faces them along the
		/// surface normal.
		/// </summary>
		public bool playHitParticle(Vector3 point, Vector3 normal, Color col){
			int avail = GetAvailableHitParticle();
			if(avail != -1){
				particleSystemObject hitParticle = hitParticles[avail];
				hitParticle.pSystem.Clear();
				hitParticle.pSystem.startColor = col;
				hitParticle.gObject.transform.position = point;
				hitParticle.gObject.transform.rotation = Quaternion.LookRotation(normal);
				hitParticles[avail].inUse = true;
				hitParticles[avail].lifetime = 0f;
				hitParticles[avail].queuePlay = true;
				return true;
			}else{
				return false;
			}
		}
		/// <summary>
		/// Each of these pool lookups returns the first index that is not in use, or -1, without
		/// claiming the slot.
		/// </summary>
		public int GetAvailableParticleSystem(){
			for(int x=0;x<particleSystemPoolSize;x++){
				if(!particleSystems[x].inUse){
					return x;
				}
			}

			return -1;
		}
		public int GetAvailableExplosion(){
			for(int x=0;x<explosions.Length;x++){
				if(!explosions[x].inUse){
					return x;
				}
			}
			
			return -1;
		}
		public int GetAvailableHitParticle(){
			for(int x=0;x<hitParticles.Length;x++){
				if(!hitParticles[x].inUse){
					return x;
				}
			}
			
			return -1;
		}
		/// <summary>
		/// Dictionary.Add throws if the ID is already registered.
		/// </summary>
		public void addPlayer(int ID, PlayerScript player){
			players.Add(ID, player);
		}
		/// <summary>
		/// Sets Instance first, resets the statics carried over from the previous scene, reads
		/// settings from prefs and room properties, and builds every pool before any Start runs.
		/// </summary>
		void Awake(){
			Instance = this;

			// A pref value of 1 caps the game at 30 fps and anything else at 60; WebGL builds are
			// left alone.
			int modeValue = PlayerPrefs.GetInt("30FPSMode");
			if(Application.platform != RuntimePlatform.WebGLPlayer) {
				if(modeValue == 1) {
					Application.targetFrameRate = 30;
				} else {
					Application.targetFrameRate = 60;
				}
			}


			 respawnCameraCam = respawnCamera.GetComponent<Camera>();
			respawnCamera.SetActive(false);

			graphicColorExtras = new List<GraphicColorExtra>();
			PhotonNetwork.SendMonoMessageTargets = new HashSet<GameObject>();

			PhotonNetwork.UseRpcMonoBehaviourCache = true;
		
			players = new Dictionary<int, PlayerScript>();

			// The object is pinned to the origin; UpdateFast spawns its opening ragdolls at this
			// transform.
			transform.position = Vector3.zero;
			transform.rotation = Quaternion.identity;
			transform.localScale = Vector3.one;
			playerLiving = true;

			enemiesLiving = 0;

			matchOver = false;

			// Set to true here, so the Escape/P pause check in UpdateFast does not run while this
			// holds.
			mobile = true;

			initiallyInMultiplayer = false;

			if(PhotonNetwork.inRoom) {
				initiallyInMultiplayer = true;

				// A mode name that matches none of these cases leaves mpMode at its inspector
				// value.
				switch((string)PhotonNetwork.room.customProperties["modeName"]) {
					case "Free For All" : mpMode = MatchManager.MultiplayerMode.FreeForAll; break;
					case "Team Deathmatch" : mpMode = MatchManager.MultiplayerMode.TeamDeathmatch; break;
					case "Conquest" : mpMode = MatchManager.MultiplayerMode.Conquest; break;
					case "Elimination" : mpMode = MatchManager.MultiplayerMode.Elimination; break;
					case "Gun Game" : mpMode = MatchManager.MultiplayerMode.GunGame; break;
				}

			} else {
				// Outside a room the spectate button is hidden entirely.
				respawnAsSpectatorButtonText.enabled = false;
				respawnAsSpectatorButtonText.transform.parent.GetComponent<Image>().enabled = false;
				respawnAsSpectatorButtonText.transform.parent.gameObject.SetActive(false);
			}

			numEnemiesInLevel = 0;
			// Loading the scene at build index 2 resets the saved ammo value to 31.
			if(Application.loadedLevel == 2) {
				PlayerPrefs.SetInt("ammo", 31);
			}

			multiplayer = false;
			if(PlayerPrefs.GetInt("multiplayer") == 1){
				multiplayer = true;
			}

			if(PhotonNetwork.inRoom && (bool)PhotonNetwork.room.customProperties["hardcore"]){
				hardcoreMode = true;
			} else {
				hardcoreMode = false;
			}
			if(PlayerPrefs.GetInt("demo") == 1){
				isDemo = true;
			}

			skirmishMaxEnemyCount = PlayerPrefs.GetInt("maxenemies");
			// A stored 0 is treated as unset and replaced with 6; maxallies gets no such default,
			// so 0 means skirmish spawns no allies.
			if(skirmishMaxEnemyCount == 0) {
				PlayerPrefs.SetInt("maxenemies", 6);
				skirmishMaxEnemyCount = 6;
			}


			skirmishMaxAllyCount = PlayerPrefs.GetInt("maxallies");

			// A stored 0 is treated as unset and defaults to 50.
			killsToWin = PlayerPrefs.GetInt("killstowin");
			if(killsToWin == 0) {
				PlayerPrefs.SetInt("killstowin", 50);
				killsToWin = 50;
			}
			allies = new List<AllyScript>();
			enemyTarget = null;

			mode = PlayerPrefs.GetInt("mode");

			// THIS MAKES IT SO THAT YOU CAN'T RESPAWN IN A COMMAND AND CONQUER MAP
			if(mode == 2 && !multiplayer) {
				hardcoreMode = true;
			}
			int skirmish = PlayerPrefs.GetInt("skirmish");
			isSkirmish = false;
			if(skirmish == 1){
				isSkirmish = true;
			}

			vehicles = new List<GameObject>();

			pressingGetIntoVehicleButton = false;

			isShooting = false;

			Time.timeScale = 1f;
			mFirstUpdate = true;

			paused = false;

			playerColliderGlobal = playerCollider;
			agentDestinationGlobal = agentDestination;
			overheadCanvasGlobal = overheadCanvas;


			bullets = new bulletObject[bulletPoolSize];
			sounds = new sound[15];

			// One cover point for each child of coverPointParent, in child order.
			coverPoints = new cover[coverPointParent.childCount];

			adsButtonActive = false;
			numEnemiesKilled = 0;


			blackFadeAlpha = 0;

			for(int x=0;x<coverPoints.Length;x++){
				coverPoints[x].transform = coverPointParent.GetChild(x);
				coverPoints[x].inUse = false;
			}

			for(int x=0;x<bulletPoolSize;x++){
				// Each bullet is instantiated once here and reused; its indexInPool lets the
				// bullet refer back to its slot.
				bullets[x].gObject = Instantiate(raycastBulletPrefab, Vector3.zero, Quaternion.identity);
				bullets[x].trail = bullets[x].gObject.GetComponent<TrailRenderer>();
				bullets[x].particleSystem = bullets[x].gObject.GetComponent<ParticleSystem>();
				bullets[x].bulletScript = bullets[x].gObject.GetComponent<RaycastBulletScript>();
				bullets[x].trail.enabled = false;
				bullets[x].bulletScript.indexInPool = x;
				bullets[x].canUse = true;
				bullets[x].inUse = false;
				bullets[x].lifetime = 0f;
			}

			particleSystems = new particleSystemObject[particleSystemPoolSize];
			for(int x=0;x<particleSystemPoolSize;x++){
				particleSystems[x].gObject = Instantiate(particlePrefab, Vector3.zero, Quaternion.identity);
				particleSystems[x].pSystem = particleSystems[x].gObject.GetComponent<ParticleSystem>();
				particleSystems[x].pSystem.Stop();
				particleSystems[x].pSystem.Clear();
				particleSystems[x].canUse = true;
				particleSystems[x].inUse = false;
				particleSystems[x].lifetime = 0f;
			}

			explosions = new particleSystemObject[10];
			for(int x=0;x<explosions.Length;x++){
				explosions[x].gObject = Instantiate(explosionPrefab, Vector3.zero, Quaternion.identity);
				// The explosion prefab keeps its particle system on its first child.
				explosions[x].pSystem = explosions[x].gObject.transform.GetChild(0).gameObject.GetComponent<ParticleSystem>();
				explosions[x].pSystem.Stop();
				explosions[x].pSystem.Clear();
				explosions[x].canUse = true;
				explosions[x].inUse = false;
				explosions[x].lifetime = 0f;
				explosions[x].queuePlay = false;
			}

			hitParticles = new particleSystemObject[50];
			for(int x=0;x<hitParticles.Length;x++){
				hitParticles[x].gObject = Instantiate(hitParticlePrefab, Vector3.zero, Quaternion.identity);
				hitParticles[x].pSystem = hitParticles[x].gObject.GetComponent<ParticleSystem>();
				hitParticles[x].pSystem.Stop();
				hitParticles[x].pSystem.Clear();
				hitParticles[x].canUse = true;
				hitParticles[x].inUse = false;
				hitParticles[x].lifetime = 0f;
				hitParticles[x].queuePlay = false;
			}

			// Slots whose enemy was destroyed with the previous scene stop counting; slots with
			// surviving objects keep their state.
			for(int x=0;x<enemyPoolSize;x++){
				if(!enemies[x].gObject){
					enemies[x].canUse = false;
				}
			}

			playerScript = playerCollider.GetComponent<PlayerScript>();
		}
		// Use this for initialization
		void Start () {
			hitMarkerDefaultSize = hitMarker.rectTransform.sizeDelta * 0.7f;
			enemyDeath(false);
			MethodManager.singleton.AddMethod(UpdateFast);

			PhotonNetwork.isMessageQueueRunning = true;

			if(multiplayer && !playerScript) {
				RespawnScreen.singleton.Show();
			}
		}
		/// <summary>
		/// Removes destroyed allies in place; x-- rechecks the entry that shifted into the freed
		/// index. Returns the nearest ally, or null when the player is closer than it. The limit of
		/// 99999 on squared distance means about 316 units.
		/// </summary>
		public AllyScript getClosestAlly(Vector3 position){
			float closestDistSqr = 99999;
			AllyScript target = null;
			for(int x=0;x<allies.Count;x++){
				if(!allies[x]){
					allies.Remove(allies[x]);
					x--;
					continue;
				} else {
					float dist = Vector3.SqrMagnitude(allies[x].transform.position - position);
					if(dist < closestDistSqr){
						closestDistSqr = dist;
						target = allies[x];
					}
				}
			}
			if(Vector3.SqrMagnitude(playerColliderGlobal.transform.position - position) < closestDistSqr){
				target = null;
			}
			return target;
		}
		/// <summary>
		/// Does nothing in hardcore mode. The color is used only when scale is not 1; otherwise the
		/// marker is white. It pops to 2.5 × scale of its default size, then UpdateFast shrinks it
		/// back, holds full opacity for 0.2 s and fades at 9 per second, about 0.11 s.
		/// </summary>
		public void showHitMarker(Vector3 position, Color color = new Color(), float scale = 1f){
			if(hardcoreMode){
				return;
			}
			timeSinceLastHitMarkerShown = 0f;
			 hitMarker.color = new Color(1,1,1,1);
			if(scale != 1){
				hitMarker.color = new Color(color.r,color.g,color.b, 1);
			}
			hitMarkerOpacity = 1f;
			hitMarker.transform.position = new Vector2(Screen.width / 2f, Screen.height/2f);
			hitMarker.rectTransform.sizeDelta = hitMarkerDefaultSize * 2.5f * scale;
		}
		/// <summary>
		/// Returns the nearest cover point that is allowed by availableCoverIndexes (which must be
		/// at least as long as coverPoints) and not in use, or -1 when none lies within about 316
		/// units.
		/// </summary>
		public int getBestCoverPoint(Vector3 position, bool[] availableCoverIndexes){
			float shortestDist = 99999;
			int bestIndex = -1;
			for(int x=0;x<coverPoints.Length;x++){
				float dist = (coverPoints[x].transform.position - position).sqrMagnitude;
				if(availableCoverIndexes[x] && !coverPoints[x].inUse && dist < shortestDist){
					shortestDist = dist;
					bestIndex = x;
				}
			}
			return bestIndex;
		}

		/// <summary>
		/// Moves every popup down by its own height, then reuses the first faded slot at 30% of
		/// screen height. If none has faded, slot 0 is overwritten.
		/// </summary>
		public void enemyKilled() {
			int availableTextIndex = 0;
			bool indexFound = false;
			for(int x=0;x<popupTexts.Length;x++){
				if(!indexFound && popupTexts[x].opacity <= 0){
					availableTextIndex = x;
					indexFound = true;
				}
				popupTexts[x].textObject.transform.position = new Vector3(popupTexts[x].textObject.transform.position.x, popupTexts[x].textObject.transform.position.y - popupTexts[x].textObject.rectTransform.sizeDelta.y);
			}
			popupTexts[availableTextIndex].textObject.transform.position = new Vector3(Screen.width /2f, Screen.height*0.3f,0);
			popupTexts[availableTextIndex].textObject.text = "ENEMY KILLED  100";
			popupTexts[availableTextIndex].opacity = 1;
			popupTexts[availableTextIndex].duration = 2;
			popupTexts[availableTextIndex].lifetime = 0;
			popupTexts[availableTextIndex].textObject.transform.localScale = Vector3.one *2;
		}
		/// <summary>
		/// LoadNextLevel starts 9 s after this call.
		/// </summary>
		public void InvokeLoadNextLevel() {
			Invoke("LoadNextLevel", 9f);
		} 
		/// <summary>
		/// A guest session counts the games it has played and sends the player to the Login scene
		/// from the second one on. Otherwise the local player object is removed and a chain of
		/// Invokes runs, timed from this call. The master picks the most voted map, republishes the
		/// room properties with roundStarted false, destroys the match manager at 4 s and loads at
		/// 6 s. Other clients stop the message queue at 1.1 s, destroy at 5 s and load at 8 s. Both
		/// show the loading screen at 7.5 s.
		/// </summary>
		void LoadNextLevel() {

			if(ObscuredPrefs.GetString("username") != null) {
				string username = ObscuredPrefs.GetString("username");

				if(username.StartsWith("Guest")) {
					ObscuredPrefs.SetInt("GamesPlayedAsGuest", ObscuredPrefs.GetInt("GamesPlayedAsGuest")+1);

					if(ObscuredPrefs.GetInt("GamesPlayedAsGuest") >= 2) {
						SceneManager.LoadScene("Login");
						return;
					}
				}
			}

			if(playerScript) {
				PhotonNetwork.Destroy(playerScript.gameObject);
			}

			newMPMapChosen = true;

			// MASTERCLIENT SELECTS NEXT MAP
			if(PhotonNetwork.isMasterClient) {
				string nextMap = RoundOverStats.singleton.GetHighestVotedMap();
				PlayerPrefs.SetString("nextmap", nextMap);

				// TELL EVERYONE WHAT MAP WE ARE GOING TO
				PhotonNetwork.room.visible = false;

				RoomOptions roomOptions = new RoomOptions();


				roomOptions.isOpen = true;
				roomOptions.isVisible = false;
				roomOptions.maxPlayers = (byte)PhotonNetwork.room.maxPlayers;

				string hostPlayer = PhotonNetwork.masterClient.name;
				// When the tag is present, the first seven characters are removed, which assumes
				// the tag sits at the start of the name.
				if(hostPlayer.Contains("[HOST]")) {
					hostPlayer = hostPlayer.Substring(7);
				}

				// Every property is copied from the current room except mapName, roundStarted and
				// host, so all the cast keys must exist in the room.
				ExitGames.Client.Photon.Hashtable roomProperties = new ExitGames.Client.Photon.Hashtable() {
					{ "roomName", (string)PhotonNetwork.room.customProperties["roomName"] },
					{ "mapName", nextMap },
					{ "modeName",  (string)PhotonNetwork.room.customProperties["modeName"] },
					{ "password", (string)PhotonNetwork.room.customProperties["password"] },
					{ "hardcore", (bool)PhotonNetwork.room.customProperties["hardcore"] },
					{ "roundStarted", false },
					{ "timeScale", (float)PhotonNetwork.room.customProperties["timeScale"] },
					{ "dedicated", (bool)PhotonNetwork.room.customProperties["dedicated"] },
					{ "host", hostPlayer }
				};

				roomOptions.customRoomProperties = roomProperties;

				PhotonNetwork.room.SetCustomProperties(roomProperties);

				MatchManager.singleton.SetNextMPMap(nextMap);

				Instance.InvokeLoadNewNetworkScene(6f);

				Invoke("DestroyMatchManager", 4f);

			} else {
				Instance.InvokeLoadNewNetworkScene(8f);
				Invoke("DestroyMatchManager", 5f);
				Invoke("DisableMessageQueue", 1.1f);
			}
			Instance.InvokeShowLoadingScreen(7.5f);
		}

		/// <summary>
		/// Photon calls this by name when the master client changes.
		/// </summary>
		void OnMasterClientSwitched(PhotonPlayer newMaster) {
			// IF WE BROKE CONNECTION AFTER THE ROUND TERMINATED, AND BEFORE THEY LOADED THE NEW ROUND, AND THE PERSON RESPONSIBLE FOR THE MAP SELECTION LEFT, THEN THE NEW
			// CLIENT WILL GET THE MESSAGE TO LOAD THE MAP, BUT THE NEXTMPMAP WOULD BE NULL
			if(newMPMapChosen && nextMPMapToLoad == string.Empty && MatchManager.singleton) {
				MatchManager.singleton.SetNextMPMap(RoundOverStats.singleton.GetHighestVotedMap());
			}
		}

	void DisableMessageQueue() {
		// DONT SEND ANYMORE STUFF
		PhotonNetwork.isMessageQueueRunning = false;
	}

	/// <summary>
	/// Removes the match manager's networked object along with every networked object owned by the
	/// local player.
	/// </summary>
	void DestroyMatchManager() {

		// CLEARING THE OLD MATCHMANAGER
		if(MatchManager.singleton && MatchManager.singleton.photonView) {
			PhotonNetwork.Destroy(MatchManager.singleton.photonView);
		}
	
		PhotonNetwork.DestroyPlayerObjects(PhotonNetwork.player);
	}

	public void InvokeShowLoadingScreen(float time) {
		Invoke("ShowLoadingScreen", time);
	}

	/// <summary>
	/// Works only on iPhone with a replay kit instance present; it stops a recording in progress
	/// and starts one otherwise.
	/// </summary>
	public void ToggleRecording() {
		if(Application.platform == RuntimePlatform.IPhonePlayer) {
			if(UnityReplayKit.Instance) {
				if(UnityReplayKit.Instance.IsRecording) {
					StopRecording();
				} else {
					StartRecording();
				}
			}
		}
	}

	public void StartRecording() {
		if(Application.platform == RuntimePlatform.IPhonePlayer) {
			if(UnityReplayKit.Instance) {
				UnityReplayKit.Instance.StartRecording();
				recordButton.sprite = stopRecordingSprite;
			}
		}
	}

	public void StopRecording() {
		if(Application.platform == RuntimePlatform.IPhonePlayer) {
			if(UnityReplayKit.Instance) {
				UnityReplayKit.Instance.StopRecordingAndShowPreview();
				recordButton.sprite = recordSprite;
			}
		}
	}

	/// <summary>
	/// Falls back to the most voted map when no next map was set. The loading screen goes under the
	/// overhead canvas if it is active, otherwise under the first child of the round-over stats.
	/// </summary>
	void ShowLoadingScreen() {
		if(nextMPMapToLoad == string.Empty) {
			nextMPMapToLoad = RoundOverStats.singleton.GetHighestVotedMap();
		}

		GameObject loadingScreen = Instantiate(PrefabManager.Instance.loadingMapPrefab);

		if(overheadCanvas.gameObject.activeSelf) {
			loadingScreen.transform.SetParent(overheadCanvas.transform);
		} else if(RoundOverStats.singleton) {
			loadingScreen.transform.SetParent(RoundOverStats.singleton.transform.GetChild(0));
		}

		if(PhotonNetwork.inRoom) {
			LoadingMap.singleton.ShowLoadingScreen(nextMPMapToLoad);
		}
	}

	public void InvokeLoadNewNetworkScene(float time) {
		Invoke("LoadNewNetworkScene", time);
	}

	/// <summary>
	/// On the master this fires at 6 s, before the 7.5 s ShowLoadingScreen fallback, so
	/// nextMPMapToLoad must already hold the map by then; other clients load at 8 s, after that
	/// fallback.
	/// </summary>
	void LoadNewNetworkScene() {
		string mapName = nextMPMapToLoad;
		Debug.Log("MAP NAME: " + mapName);
		PhotonNetwork.LoadLevel(mapName);
	}
		public void SetPlayerLiving(bool value){
			playerLiving = value;
		}
		/// <summary>
		/// Rotated so the prefab's up axis matches the surface normal; the pool caps how many
		/// bullet holes exist.
		/// </summary>
		public GameObject addBulletHole(Vector3 position, Vector3 normal){
			return GameObjectPoolManager.current.CreateLimitedObject(GameObjectPoolManager.PoolObjectType.BulletHole, bulletHole, position, Quaternion.FromToRotation(Vector3.up, normal));
		}
		/// <summary>
		/// The item is parented under the minimap and its scale reset to one, since reparenting a
		/// UI element can leave another scale.
		/// </summary>
		public MinimapItem createMinimapItem(Transform target, Color color, Transform rotationTarget = null){
			GameObject itemObject = GameObjectPoolManager.current.CreateObject(PrefabManager.Instance.minimapItem, Vector3.zero, Quaternion.identity, false);
			itemObject.transform.SetParent(Minimap.Instance.transform);
			MinimapItem item = itemObject.GetComponent<MinimapItem>();
			item.color = color;
			item.target = target;
			item.rotationTarget = rotationTarget;
			item.updateColor();
			item.rectTransform.localScale = Vector3.one;
			return item;
		}
		public GameObject spawnBloodEffect(Vector3 position){
			return GameObjectPoolManager.current.CreateLimitedObject(GameObjectPoolManager.PoolObjectType.BloodParticleSystem, PrefabManager.Instance.bloodEffect, position, Quaternion.identity);
		}
		public GameObject spawnBigBloodEffect(Vector3 position){
			return GameObjectPoolManager.current.CreateLimitedObject(GameObjectPoolManager.PoolObjectType.BigBloodParticleSystem, PrefabManager.Instance.bigBloodEffect, position, Quaternion.identity);
		}
		public GameObject spawnShell(Vector3 position, Quaternion rotation, Vector3 velocity, Vector3 rotationalVelocity){
			GameObject shell = GameObjectPoolManager.current.CreateLimitedObject(GameObjectPoolManager.PoolObjectType.Shell, PrefabManager.Instance.shell, position, rotation);
			Rigidbody body = shell.GetComponent<Rigidbody>();
			body.velocity = velocity;
			body.angularVelocity = rotationalVelocity;
			return shell;
		}
		/// <summary>
		/// In skirmish a replacement ally is spawned at once while the count is below the maximum.
		/// The skirmish counter is notified in every mode.
		/// </summary>
		public void allyDeath(AllyScript script){
			allies.Remove(script);
			if(isSkirmish && allies.Count < skirmishMaxAllyCount){
				spawnAlly();
			}
			NumEnemiesLeftSkirmish.Instance.allyKilled();
		}
		/// <summary>
		/// Photon callbacks: leaving the room or losing the connection returns to the multiplayer
		/// scene.
		/// </summary>
		void OnLeftRoom() {
			SceneManager.LoadScene("MultiplayerScene");
		}

		void OnDisconnectedFromPhoton() {
			SceneManager.LoadScene("MultiplayerScene");
		}

		
		/// <summary>
		/// Unregisters UpdateFast so MethodManager stops calling into a destroyed manager.
		/// </summary>
		void OnDestroy() {
			if(MethodManager.singleton){
				if(MethodManager.singleton.methods.Contains(UpdateFast)){
					MethodManager.singleton.RemoveMethod(UpdateFast);
				}
			}
		}
		/// <summary>
		/// Writes the settings onto the prefab's own script before Instantiate, so the clone copies
		/// them, then resets some of them afterward. The weapon, AI, follow and move-action fields
		/// stay changed on the prefab. The spawn point is a random cover point, so coverPoints must
		/// not be empty.
		/// </summary>
		void spawnAlly(){
			GameObject ally = PrefabManager.Instance.ally;
			AllyScript allyScript = ally.GetComponent<AllyScript>();
			allyScript.useAI = true;

			EnemyScript.WeaponType[] allyWeapons = {EnemyScript.WeaponType.AK47,EnemyScript.WeaponType.SPAS12, EnemyScript.WeaponType.SniperRifle , EnemyScript.WeaponType.UMP45, EnemyScript.WeaponType.M16, EnemyScript.WeaponType.SCARH};

			allyScript.weaponEquipped = allyWeapons[UnityEngine.Random.Range(0, allyWeapons.Length)];
			allyScript.followPlayer = true;
			allyScript.currentMoveAction = AllyScript.AIMoveAction.FollowingPlayer;
			allyScript.unnaturallySpawned = true;
			allyScript.availableCoverPoints = new Transform[0];
			allyScript.waypointParent = null;
			allyScript.ragdollLifetime = 5f;
			GameObject allyObject = Instantiate(ally, coverPoints[UnityEngine.Random.Range(0, coverPoints.Length)].transform.position, Quaternion.identity);
			allyScript.unnaturallySpawned = false;
			allyScript.availableCoverPoints = new Transform[0];
			allyScript.ragdollLifetime = 10f;
			allyScript.waypointParent = null;
			allies.Add(allyObject.GetComponent<AllyScript>());
		}
		/// <summary>
		/// Refreshes the remaining-enemy counter, refills skirmish enemies, and on a player kill
		/// outside multiplayer grants rewards. A kill earns 20 credits and 20 XP, none in skirmish.
		/// A headshot adds 5, or 10 with the perk, to both. A killstreak bonus of 25, 50, 75 or 100
		/// goes to credits only.
		/// </summary>
		public void enemyDeath(bool actuallyKilled, bool killedByPlayer = false, bool headshotted = false, bool knifed = false){
			// INFANTRY ENEMYS
			string showEnemies = "1";
			// With 12 enemies left the counter shows "10+", with 7 "5+", and with 3 just "3".
			int numEnemies = numEnemiesInLevel - numEnemiesKilled;
			if(!isSkirmish && !multiplayer) {
				if(numEnemies < 5) {
					showEnemies = "" + numEnemies;
				} else if(numEnemies >= 5 && numEnemies < 10) {
					showEnemies = "5+";
				} else if(numEnemies >= 10 && numEnemies < 15) {
					showEnemies = "10+";
				} else if(numEnemies >= 15 && numEnemies < 20) {
					showEnemies = "15+";
				} else if(numEnemies >= 20) {
					showEnemies = "20+";
				}
				enemiesRemainingText.text = showEnemies;
			}

			// numEnemies was computed before this increment; the replacement enemy appears 5 s
			// later.
			if(isSkirmish && numEnemies < skirmishMaxEnemyCount && actuallyKilled){
				numEnemiesInLevel ++;
				Invoke("spawnEnemy",5f);
			}
			if(isSkirmish && actuallyKilled){
				NumEnemiesLeftSkirmish.Instance.enemyKilled();
			}
			if(actuallyKilled && !multiplayer && killedByPlayer){
				// The window shrinks as the streak grows: 0.55 s at 0 and 0.45 s at 2. A quick
				// first follow-up jumps straight from 0 to 2, so it already counts as a double
				// kill. UpdateFast also resets the streak after 0.5 s.
				if(timeSinceLastEnemyKilledByPlayer <= 0.55f-killstreak*0.05f){
					killstreak ++;
					if(killstreak == 1){
						killstreak = 2;
					}
				} else {
					killstreak = 0;
				}
				timeSinceLastEnemyKilledByPlayer = 0;

				int xp = 12+8;
				if(isSkirmish){
					xp = 0;
					PopupMenuScript.Instance.showPopup("ENEMY KILLED", string.Empty, 0, PlayerScript.WeaponType.M4A1, 1.0f);
				} else {
					PopupMenuScript.Instance.showPopup("ENEMY KILLED", string.Empty, xp, PlayerScript.WeaponType.M4A1, 1.0f);
				}


				KillstreakManager.singleton.AddKillToKillStreak();

				AddMoney(xp);
				Instance.AddXP(xp);
				
				if(headshotted){
					if(isSkirmish){
						PopupMenuScript.Instance.showPopup("HEADSHOT BONUS", string.Empty, 0, PlayerScript.WeaponType.M4A1, 0.7f);
					} else {
						int extraMoney = 5;
						if(playerScript && playerScript.HasPerk(PerkManager.Perk.HeadshotsGiveMoreXP)) {
							extraMoney = 10;
						}
						PopupMenuScript.Instance.showPopup("HEADSHOT BONUS", string.Empty, extraMoney, PlayerScript.WeaponType.M4A1, 0.7f);
						AddMoney(extraMoney);
						Instance.AddXP(extraMoney);
					}
				}
				if(killstreak > 0) {
					switch(killstreak){
						case 2 : PopupMenuScript.Instance.showPopup("DOUBLE KILL", string.Empty, 25, PlayerScript.WeaponType.M4A1, 0.7f);AddMoney(25);break;
						case 3 : PopupMenuScript.Instance.showPopup("TRIPLE KILL", string.Empty, 50, PlayerScript.WeaponType.M4A1, 0.7f);AddMoney(50);break;
						case 4 : PopupMenuScript.Instance.showPopup("QUAD KILL", string.Empty, 75, PlayerScript.WeaponType.M4A1, 0.7f);AddMoney(75);break;
						default : PopupMenuScript.Instance.showPopup("MULTI KILL ("+killstreak+")", string.Empty, 100, PlayerScript.WeaponType.M4A1, 0.7f);AddMoney(100);break;
					}
				}
			}
		}


	void OnApplicationQuit () {
		Debug.Log("QUIT!");
	}

		/// <summary>
		/// Heavy and normal enemies are equally likely. FAMAS appears twice in the list, so it is
		/// drawn 2 times in 8. Like spawnAlly, it sets fields on the prefab's script before
		/// Instantiate so the clone inherits them, and the spawn position comes from
		/// getBestEnemyPoint.
		/// </summary>
		void spawnEnemy(){
			GameObject enemy;
			enemy = PrefabManager.Instance.enemy;

			if(UnityEngine.Random.Range(0,2) == 1){
				enemy = PrefabManager.Instance.heavyEnemy;
			}

			EnemyScript enemyScript = enemy.GetComponent<EnemyScript>();
			enemyScript.useAI = true;


			EnemyScript.WeaponType[] enemyWeapons = {EnemyScript.WeaponType.AK47,EnemyScript.WeaponType.SPAS12, EnemyScript.WeaponType.SniperRifle , EnemyScript.WeaponType.RPG7, EnemyScript.WeaponType.FAMAS, EnemyScript.WeaponType.MP412REX, EnemyScript.WeaponType.SCARH, EnemyScript.WeaponType.FAMAS};
			enemyScript.weaponEquipped = enemyWeapons[UnityEngine.Random.Range(0, enemyWeapons.Length)];
			enemyScript.followPlayer = true;
			enemyScript.currentMoveAction = EnemyScript.AIMoveAction.Guarding;
			enemyScript.unnaturallySpawned = true;
			enemyScript.availableCoverPoints = new Transform[0];
			enemyScript.waypointParent = null;
			enemyScript.ragdollLifetime = 5f;
			Instantiate(enemy, getBestEnemyPoint(), Quaternion.identity);
			enemyScript.unnaturallySpawned = false;
			enemyScript.availableCoverPoints = new Transform[0];
			enemyScript.ragdollLifetime = 50f;
			enemyScript.waypointParent = null;
		}
		/// <summary>
		/// Points the collider, the static collider, playerScript and the minimap at a new player
		/// body, for example after a respawn.
		/// </summary>
		public void resetPlayerBody(Transform playerBody){
			playerCollider = playerBody.GetComponent<Collider>();
			playerColliderGlobal = playerCollider;
			playerScript = playerBody.GetComponent<PlayerScript>();
			Minimap.Instance.updatePlayerTransform(playerBody);
		}
		/// <summary>
		/// Returns a bullet slot to the pool at once instead of waiting for UpdateFast to expire
		/// it.
		/// </summary>
		public void resetBullet(int i) {
			bullets[i].trail.enabled = false;
			bullets[i].inUse = false;
			bullets[i].canUse = true;
			bullets[i].lifetime = 0f;
		}
		/// <summary>
		/// Runs once per frame through MethodManager. The active camera is chosen in priority
		/// order: spectator, then respawn screen, then vehicle, then player. The first call fills
		/// skirmish squads and scatters ragdolls; later calls age and free the pool slots and the
		/// sound timers.
		/// </summary>
		void UpdateFast(){

			// SETTING THE ACTIVE CAMERA
			if(!activeCamera && playerScript) {
				activeCamera = playerScript.mCamera;
			}

			if(Spectator.singleton) {
				activeCamera = Spectator.singleton.mCamera;
			} else if(RespawnScreen.singleton.isVisible) {
				activeCamera = Instance.respawnCameraCam;
			} else if(GlobalVehicleCamera.Instance.inUse) {
				activeCamera = GlobalVehicleCamera.Instance.cam;
			} else if(playerScript) {
				activeCamera = playerScript.mCamera;;
			}

			timeSinceLastEnemyKilledByPlayer += Time.deltaTime;

			if(timeSinceLastEnemyKilledByPlayer > 0.5f){
				killstreak = 0;
			}

			// Dropping out of a room after starting online returns to the multiplayer scene and
			// skips the rest of the frame.
			if(!PhotonNetwork.inRoom && initiallyInMultiplayer) {
				SceneManager.LoadScene("MultiplayerScene");
				return;
			}

			updatesSinceButtonPressed++;
			if(updatesSinceButtonPressed > 2 && justPressedButton){
				justPressedButton = false;
				updatesSinceButtonPressed = 0;
			}

			if(mFirstUpdate){

				mFirstUpdate = false;
				if(isSkirmish){
					// spawnAlly adds to allies itself, but spawnEnemy does not change
					// numEnemiesInLevel, so this loop counts it up.
					while(allies.Count < skirmishMaxAllyCount){
						spawnAlly();
					}
					while(numEnemiesInLevel < skirmishMaxEnemyCount){
						numEnemiesInLevel ++;
						spawnEnemy();
					}
				}
				// Ragdolls equal 30% of the level's enemies, truncated: 8 enemies give 2.
				for(int x=0;x<(int)(numEnemiesInLevel*0.3f);x++){
					GameObject ragdoll = GameObjectPoolManager.current.CreateObject(PrefabManager.Instance.enemyRagdoll, transform.position, transform.rotation, true);
					ragdoll.GetComponent<EnemyRagdollScript>().die();
				}

				if(playerScript) {
					playerScript.gameObject.SetActive(true);
				}
			}

			timeSinceLastHitMarkerShown += Time.deltaTime;
			if(hitMarkerOpacity>0){
				if(timeSinceLastHitMarkerShown > 0.2f) {
					hitMarkerOpacity = Mathf.Clamp(hitMarkerOpacity-Time.deltaTime*9, 0, 1);
				}
				hitMarker.color = new Color(hitMarker.color.r, hitMarker.color.g, hitMarker.color.b, hitMarkerOpacity);
				hitMarker.rectTransform.sizeDelta = Vector2.Lerp(hitMarker.rectTransform.sizeDelta, hitMarkerDefaultSize, Time.deltaTime*20);
			}
			for(int x=0;x<bulletPoolSize;x++){
				if(bullets[x].inUse){
					bullets[x].lifetime += Time.deltaTime;
					// A bullet lives 0.9 × 750 / velocity seconds; at a velocity of 500 that is
					// 1.35 s.
					if(bullets[x].lifetime >= 0.9f * (750f/bullets[x].bulletScript.mVelocity)){
						bullets[x].bulletScript.alive = false;
						bullets[x].bulletScript.enabled = false;
						bullets[x].bulletScript.mRenderer.enabled = false;
						bullets[x].trail.enabled = false;
						bullets[x].inUse = false;
						bullets[x].lifetime = 0;
					}
				}
			}
			for(int x=0;x<particleSystemPoolSize;x++){
				if(particleSystems[x].inUse){
					particleSystems[x].lifetime += Time.deltaTime;
					if(particleSystems[x].lifetime >= 2.1f){
						particleSystems[x].inUse = false;
						particleSystems[x].lifetime = 0;
						particleSystems[x].pSystem.Clear(false);
					}
				}
			}
			for(int x=0;x<explosions.Length;x++){
				if(explosions[x].inUse){

					// Checked before lifetime advances, so a freshly claimed slot plays on its
					// second frame.
					if(explosions[x].queuePlay && explosions[x].lifetime > 0){
						explosions[x].queuePlay = false;
						// START PARTICLE SYSTEM
						explosions[x].pSystem.Play();
					}

					explosions[x].lifetime += Time.deltaTime;
					if(explosions[x].lifetime >= 2.1f){
						explosions[x].inUse = false;
						explosions[x].lifetime = 0;
						explosions[x].pSystem.Stop();
						explosions[x].pSystem.Clear();
					}
				}
			}

			for(int x=0;x<hitParticles.Length;x++){
				if(hitParticles[x].inUse){
					
					if(hitParticles[x].queuePlay && hitParticles[x].lifetime > 0){
						hitParticles[x].pSystem.time = 0;
						hitParticles[x].queuePlay = false;
						// Toggling the object off and on restarts the hit effect from a clean
						// state before Play.
						hitParticles[x].pSystem.gameObject.SetActive(false);
						hitParticles[x].pSystem.gameObject.SetActive(true);
						hitParticles[x].pSystem.Play();
					}

					hitParticles[x].lifetime += Time.deltaTime;
					if(hitParticles[x].lifetime >= 2f){
						hitParticles[x].inUse = false;
						hitParticles[x].lifetime = 0;
						hitParticles[x].pSystem.Stop();
						hitParticles[x].pSystem.Clear();
					}
				}
			}
			for(int x=0;x<sounds.Length;x++){
				// Timers keep falling below zero; addSound treats any value at zero or below as
				// free.
				sounds[x].timeAlive -= Time.deltaTime;
			}


			// Keyboard pause is ignored while typing in chat.
			if(!mobile && !Chatbox.Instance.isTyping){
				// Pause the game with ESC or P
				if(Input.GetKeyUp(KeyCode.Escape) || Input.GetKeyUp("p")) {
					PauseScript.Instance.togglePause(false);
				}
			}


		}
	}

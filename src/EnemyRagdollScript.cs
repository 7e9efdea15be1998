/*
 * Runs a pooled ragdoll's lifecycle. Awake records every child's local pose, and early in each
 * life the ragdoll lays up to three blood splatters. After timeToLive, or on die, it restores that
 * pose and deactivates itself for reuse, and OnEnable restarts the per-life counters.
 * DismemberPart hides a limb, shows its matching "Dismember" child with particles and throws gibs.
 * Dismembering the spine also spawns a second ragdoll copying the pose, with both thighs removed.
 */
using UnityEngine;

public class EnemyRagdollScript : MonoBehaviour {

	Collider [] colliders;
	float timeSinceAwake;
	float timeSinceLastBloodSpill;
	bool living = true;
	public float timeToLive = 15.0f;
	int numBloodSpills = 0;
	public LayerMask bloodSplatterRaycastMask;
	AudioSource mAudioSource;
	Vector3[] originalPositions;
	Quaternion[] originalRotations;
	Vector3[] originalScales;
	bool rigidBodiesActive = true;
	Rigidbody [] rigidBodies;
	HumanReferences humanReferences;

	void Awake(){
		colliders = GetComponentsInChildren<Collider>();
		mAudioSource = GetComponent<AudioSource>();

		// Inactive children are included so these arrays line up by index with the array
		// ResetRagdoll builds later; the hierarchy must not change in between.
		Transform [] transforms = GetComponentsInChildren<Transform>(true);
		originalPositions = new Vector3[transforms.Length];
		originalRotations = new Quaternion[transforms.Length];
		originalScales = new Vector3[transforms.Length];

		rigidBodies = GetComponentsInChildren<Rigidbody>();

		for (int i = 0; i < transforms.Length; i++) {
			originalPositions[i] = transforms[i].localPosition;
			originalRotations[i] = transforms[i].localRotation;
			originalScales[i] = transforms[i].localScale;
		}

		humanReferences = GetComponent<HumanReferences>();
	}

	void Start(){
		MethodManager.singleton.AddMethod(UpdateFast);
	}

	/// <summary>
	/// Reactivation by the pool restarts the lifetime timer and the blood-spill limit.
	/// </summary>
	public void OnEnable(){
		living = true;
		numBloodSpills = 0;
		timeSinceAwake = 0.0f;
		rigidBodiesActive = true;
	}

	void OnDestroy(){
		if (MethodManager.singleton && MethodManager.singleton.methods.Contains(UpdateFast)) {
			MethodManager.singleton.RemoveMethod(UpdateFast);
		}
	}

	/// <summary>
	/// minDistance of 6 keeps the clip at full volume within 6 units of the source.
	/// </summary>
	public void playDeathSound(bool indoor = false){
		if (mAudioSource) {
			if (indoor) {
				mAudioSource.clip = AudioManager.Instance.getRandomSoundFromArray(AudioManager.Instance.indoorDeathSounds);
			} else {
				mAudioSource.clip = AudioManager.Instance.getRandomSoundFromArray(AudioManager.Instance.outdoorDeathSounds);
			}
			mAudioSource.volume = 1.0f;
			mAudioSource.minDistance = 6.0f;
			mAudioSource.Play();
		}
	}

	public void die(){
		// Clearing living stops UpdateFast from resetting or deactivating again. As on the
		// timeout path, the saved pose is restored for reuse.
		timeSinceAwake = 1000.0f;
		living = false;
		ResetRagdoll();
		gameObject.SetActive(false);
	}

	void ResetRagdoll(){
		Transform [] transforms = GetComponentsInChildren<Transform>(true);
		for (int i = 0; i < transforms.Length; i++) {
			transforms[i].localPosition = originalPositions [i];
			transforms[i].localRotation = originalRotations[i];
			transforms[i].localScale = originalScales[i];

			// This re-shows limbs hidden by DismemberPart. The root is skipped so the caller
			// controls its own active state.
			if (transforms[i].gameObject != gameObject) transforms[i].gameObject.SetActive(true);
		}

		for (int i = 0; i < transforms.Length; i++) {
			if (transforms[i].gameObject != gameObject) transforms[i].gameObject.SetActive(true);
		}

		// This runs after every child is reactivated, so the lookup, which finds only active
		// objects, catches each dismember blood effect and hides it again.
		DismemberedBloodEffects [] bloodEffects =  GetComponentsInChildren<DismemberedBloodEffects>();
		for (int i = 0; i < bloodEffects.Length; i++) {
			bloodEffects[i].gameObject.SetActive(false);
		}
	}

	public void DismemberPart(Transform part, GameObjectPoolManager.PoolObjectType ragdollPoolType, HumanReferences currentHR, bool overrideVelocity = false, Vector3 velocity = new Vector3()){
		Transform parent = part.parent;
		for (int i = 0; i < parent.childCount; i++) {
			// A sibling is the stump for this part when its name contains "Dismember" and the
			// part's name, e.g. part "Head" matches sibling "HeadDismember".
			if (parent.GetChild(i).name.Contains("Dismember") && parent.GetChild(i).gameObject.name.Contains(part.gameObject.name)) {
				parent.GetChild(i).gameObject.SetActive(true);
				parent.GetChild(i).GetChild(0).GetComponent<ParticleSystem>().Play();
				part.localScale = Vector3.zero;
				part.gameObject.SetActive(false);

				Quaternion rotation = Quaternion.Euler(Random.Range(0.0f, 360.0f), Random.Range(0.0f, 360.0f), Random.Range(0.0f, 360.0f));
					GameObject gibs = GameObjectPoolManager.current.CreateLimitedObject(GameObjectPoolManager.PoolObjectType.Gibs, PrefabManager.Instance.gibs, parent.GetChild(i).position, rotation);
					// Gibs get speed 4.5 along the stump effect's forward axis unless the caller
					// overrides the velocity.
					Vector3 velForward = parent.GetChild(i).GetChild(0).forward * 4.5f;
					if (overrideVelocity) {
						velForward = velocity;
					}
					gibs.GetComponent<Gibs>().SetVelocity(velForward);
					//if spine, spawn new skeleton without torso
					if (parent.GetChild(i).name.Contains("Spine")) {
						GameObject ragdollPrefab = PrefabManager.Instance.russianInfantryRagdoll;
						if (ragdollPoolType == GameObjectPoolManager.PoolObjectType.TeammateRagdoll) {
							ragdollPrefab = PrefabManager.Instance.allyRagdoll;
						}
						else if (ragdollPoolType == GameObjectPoolManager.PoolObjectType.RussianInfantryRagdoll) {
							ragdollPrefab = PrefabManager.Instance.russianInfantryRagdoll;
						}
						else if (ragdollPoolType == GameObjectPoolManager.PoolObjectType.HeavyEnemyRagdoll) {
							ragdollPrefab = PrefabManager.Instance.heavyEnemyRagdoll;
						}
						GameObject extraPart = GameObjectPoolManager.current.CreateLimitedObject(ragdollPoolType, ragdollPrefab, Vector3.zero, Quaternion.identity);
						HumanReferences extraHr = extraPart.GetComponent<HumanReferences>();
						// Copies the pose by index, which relies on both HumanReferences listing
						// their transforms in the same order.
						for (int pos = 0; pos < extraHr.transforms.Length; pos++) {
							extraHr.transforms[pos].position = currentHR.transforms[pos].position;
							extraHr.transforms[pos].rotation = currentHR.transforms[pos].rotation;
						}

						EnemyRagdollScript extraRagdollScript = extraHr.GetComponent<EnemyRagdollScript>();
						// Removes the spawned ragdoll's legs, each throwing its own gibs at the
						// default speed.
						extraRagdollScript.DismemberPart(extraHr.tLeftThigh, ragdollPoolType, currentHR);
						extraRagdollScript.DismemberPart(extraHr.tRightThigh, ragdollPoolType, currentHR);

						Rigidbody [] rigids = extraPart.GetComponentsInChildren<Rigidbody>();
						for (int j = 0; j < rigids.Length; j++) {
							rigids[j].velocity = velForward;
							rigids[j].interpolation = RigidbodyInterpolation.None;
							rigids[j].interpolation = RigidbodyInterpolation.Interpolate;
						}
					}
			}
		}
	}

	void UpdateFast(){
		// The timeout check comes before the timer advances. Clearing living stops a second reset
		// and deactivation.
		if (timeSinceAwake > timeToLive) {
			if (living) {
				ResetRagdoll();
				living = false;
				gameObject.SetActive(false);
			}
		}

		timeSinceAwake += Time.deltaTime;
		timeSinceLastBloodSpill += Time.deltaTime;

		// Example: between 0.5 s and 3 s after enabling, at most one raycast runs per 0.2 s, about
		// twelve tries, and spills stop after three hits.
		if (timeSinceAwake > 0.5f && timeSinceAwake < 3.0f && living && timeSinceLastBloodSpill > 0.2f && numBloodSpills < 3) {
			timeSinceLastBloodSpill = 0.0f;
			RaycastHit hit;
			// Casts 1 unit straight down from a random collider. Only a hit on the mask counts
			// toward the limit.
			if (Physics.Raycast(colliders[Random.Range(0, colliders.Length)].transform.position, Vector3.down, out hit, 1.0f, bloodSplatterRaycastMask.value)) {
				numBloodSpills++;
				Renderer blood = GameManager.Instance.createSplatter(hit.point, hit.normal, true);
				blood.material = PrefabManager.Instance.bloodSplatterMaterials[Random.Range(0, PrefabManager.Instance.bloodSplatterMaterials.Length)];
			}
		}
	}
}

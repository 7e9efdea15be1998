/*
 * Runs a periodic flyby of this vehicle past the player. Start registers UpdateFast with
 * MethodManager, and OnDestroy removes it, so movement runs only through that manager. When the
 * cooldown has elapsed, the vehicle is placed 350 units from the player in a random horizontal
 * direction and 35–65 units up. It is then shown, its audio plays, and it flies level toward and
 * past the player at 20 units per second. After 40 seconds it is hidden, its audio stops and the
 * cooldown restarts.
 */
using UnityEngine;

public class VehicleFlyby : MonoBehaviour {
	
	public float timeBetweenFlybys;
	public Transform blade;
	
	bool mFlying;
	float mTimeSinceLastFlyby;
	Transform mTrans;
	float mTimeInFlyby;
	Vector3 mDirection;
	float mLastDistance;
	Rigidbody mRigidBody;
	AudioSource mAudioSource;
	
	void Awake () {
		mTrans = transform;
		mAudioSource = GetComponent<AudioSource>();
		mRigidBody = GetComponent<Rigidbody>();
		// Starting this high lets the first flyby begin on the first tick, unless
		// timeBetweenFlybys exceeds 9999.
		mTimeSinceLastFlyby = 9999;
	}
	
	void Start () {
		MethodManager.singleton.AddMethod(UpdateFast);
	}
	
	void OnDestroy () {
		if (MethodManager.singleton && MethodManager.singleton.methods.Contains(UpdateFast)) {
			MethodManager.singleton.RemoveMethod(UpdateFast);
		}
	}
	
	void UpdateFast() {
		
		if (mTimeSinceLastFlyby >= timeBetweenFlybys && !mFlying && GameManager.playerColliderGlobal) {
			mFlying = true;
			Vector3 position = GameManager.playerColliderGlobal.transform.position;
			float randDir = Random.Range(0, Mathf.PI * 2);
			// For example, randDir 0 puts the vehicle 350 units along +x from the player, at the
			// same z.
			mTrans.position = new Vector3(position.x + Mathf.Cos(randDir) * 350, position.y + Random.Range(35f, 65f), position.z + Mathf.Sin(randDir) * 350);
			mDirection = (position - mTrans.position).normalized;
			// Zeroing y keeps the flight level, and the vector is not renormalized, so horizontal
			// speed is slightly under 20.
			mDirection.y = 0;
			mTrans.rotation = Quaternion.LookRotation(-mDirection);
			mAudioSource.Play();
			Renderer[] renderers = GetComponentsInChildren<Renderer>();
			for(int i = 0; i < renderers.Length; i++) {
				renderers[i].enabled = true;
			}
		}
		
		if (mFlying && GameManager.playerColliderGlobal) {
			mTimeInFlyby += Time.deltaTime;
			if (blade) {
				// 36000 degrees per second is 100 turns per second.
				blade.localEulerAngles = new Vector3(blade.localEulerAngles.x, blade.localEulerAngles.y + 36000 * Time.deltaTime, blade.localEulerAngles.z);
			}
			Vector3 position = GameManager.playerColliderGlobal.transform.position;
			float distance = (position - mTrans.position).sqrMagnitude;
			// In 40 seconds at 20 units per second the vehicle covers about 800 units, well past
			// the player 350 units away.
			if (mTimeInFlyby > 40 ) {
				mTimeInFlyby = 0;
				mFlying = false;
				mAudioSource.Stop();
				Renderer[] renderers = GetComponentsInChildren<Renderer>();
				for(int i = 0; i < renderers.Length; i++) {
					renderers[i].enabled = false;
				}
				mTimeSinceLastFlyby = 0;
			}
			mRigidBody.MovePosition(mTrans.position + mDirection * 20 * Time.deltaTime);
			mLastDistance = (position - mTrans.position).sqrMagnitude;
		} else {
			// The cooldown grows on every tick without an active flight, and also while no player
			// collider exists.
			mTimeSinceLastFlyby += Time.deltaTime;
		}
	}
}

/*
 * Samples a body part's position and rotation once per frame through MethodManager's shared
 * callback list, giving linear velocity and angular velocity from the change since the last
 * sample.
 */
using UnityEngine;

public class EnemyBodyPartScript : MonoBehaviour {

	public EnemyScript enemyScript;
	public Vector3 velocity;
	Vector3 mPreviousPosition;
	Transform mTrans;
	Quaternion mLastRotation;

	float mMagnitude;
	Vector3 mAxis;

	void Awake(){
		mTrans = transform;
	}

	void Start(){
		MethodManager.singleton.AddMethod(UpdateFast);
	}

	public Vector3 angularVelocity{
		get{
			(mTrans.rotation * Quaternion.Inverse(mLastRotation)).ToAngleAxis(out mMagnitude, out mAxis);
			// ToAngleAxis yields degrees about an axis, so the result is degrees per second.
			return mAxis * mMagnitude / Time.deltaTime;
		}
	}

	void OnDestroy(){
		if (MethodManager.singleton && MethodManager.singleton.methods.Contains(UpdateFast)) {
			MethodManager.singleton.RemoveMethod(UpdateFast);
		}
	}

	void UpdateFast(){
		velocity = (mTrans.position - mPreviousPosition) / Time.deltaTime;
		mPreviousPosition = mTrans.position;
		mLastRotation = mTrans.rotation;
	}

}

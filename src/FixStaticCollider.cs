/*
 * Gives this object a kinematic, gravity-free Rigidbody at Start, with collision detection
 * switched by enableCollisions.
 */
using UnityEngine;

public class FixStaticCollider : MonoBehaviour {

	public bool enableCollisions;

	// Use this for initialization
	void  Start (){

				Rigidbody rb = gameObject.AddComponent<Rigidbody>();
				rb.detectCollisions = enableCollisions;
				rb.isKinematic = true;
				rb.useGravity = false;
	

	
	
	}
	
	

}

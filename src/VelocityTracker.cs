/*
 * Logs this object's z velocity every frame, from its position change, and a running mean of its
 * Animator's z velocity.
 */
using UnityEngine;

public class VelocityTracker : MonoBehaviour {
	
	private Vector3 lastPosition;
	
	// Use this for initialization
	void Start () {
	
		lastPosition = transform.position;
	}
	
	int numberOfVelocitiesCounted = 0;
	float currentAvgVel = 0;
	float UpdateCumulativeMovingAverageVel(float newVelocity) {
		numberOfVelocitiesCounted++;
		// Incremental mean: with an average of 2 and a third sample of 5, the result is 2 + (5 -
		// 2) / 3 = 3.
		currentAvgVel += (newVelocity - currentAvgVel) / numberOfVelocitiesCounted;
		
		return currentAvgVel;
	}
	
	// Update is called once per frame
	void Update () {
	
		Debug.Log("VELOCITY OF: " + gameObject.name + ": " + (transform.position - lastPosition).z / Time.deltaTime);
		Debug.Log("AVERAGE: " + UpdateCumulativeMovingAverageVel(GetComponent<Animator>().velocity.z));
		lastPosition = transform.position;
	}
}

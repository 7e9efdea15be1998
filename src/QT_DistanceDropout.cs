/*
 * Every physics step, hides this object's renderer when it is at least DistanceFromCamera from
 * CustomCamera, or from Camera.main if none is assigned, and shows it when closer.
 */
using UnityEngine;
public class QT_DistanceDropout : MonoBehaviour {
	public Camera CustomCamera;
	public float DistanceFromCamera = 25f;
	void FixedUpdate() {
		if(CustomCamera) {
			if(Vector3.Distance(CustomCamera.transform.position, transform.position) >= DistanceFromCamera) {
				gameObject.GetComponent<Renderer>().enabled = false;
			} else {
				gameObject.GetComponent<Renderer>().enabled = true;
			}
		} else {
			if(Vector3.Distance(Camera.main.transform.position, transform.position) >= DistanceFromCamera) {
				gameObject.GetComponent<Renderer>().enabled = false;
			} else {
				gameObject.GetComponent<Renderer>().enabled = true;
			}
		}
	}
}

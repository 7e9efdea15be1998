/*
 * While the right mouse button is held, slides the gun toward aimGunPos at 15 units per second and
 * narrows the camera to aimFOV; otherwise it returns both to the position captured in Start and to
 * normalFOV.
 */
using UnityEngine;

public class AdsTest : MonoBehaviour {
	
	public Camera cam;
	public Transform gunTransform;
	public Vector3 aimGunPos;
	Vector3 defaultGunPos;
	public float normalFOV = 60;
	public float aimFOV = 5;
	float frustumHeight = 1;
	float magicNumber = 1;
	public float initialDistance = 0.3f;
	public float fovSpeed = 20f;
	// Use this for initialization
	void Start () {
		defaultGunPos = gunTransform.position;
		
		magicNumber = (initialDistance + normalFOV)/2;
	}
	
	// Update is called once per frame
	void Update () {
		float sens = 1.5f;
		
		float speed = 10 * sens;
		
		if(Input.GetMouseButton(1))
		{
			gunTransform.position = Vector3.MoveTowards(gunTransform.position, aimGunPos , Time.deltaTime * speed);
			
			// Mathf.Lerp clamps its factor to 1, and Time.deltaTime * 15 * 20 is 5 at 60 fps, so
			// at that rate the field of view reaches its target in one frame.
			cam.fov = Mathf.Lerp(cam.fov, aimFOV, Time.deltaTime * speed * fovSpeed);
		}
		else
		{
			gunTransform.position = Vector3.MoveTowards(gunTransform.position, defaultGunPos , Time.deltaTime * speed);
			
			cam.fov = Mathf.Lerp(cam.fov, normalFOV, Time.deltaTime * speed * fovSpeed);
		}
		
		
	}
}

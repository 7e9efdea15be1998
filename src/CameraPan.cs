/*
 * Sways the local Y rotation 3° either side of its starting angle in a sine cycle of about 31 s,
 * easing toward the target with Slerp.
 */
using UnityEngine;

public class CameraPan : MonoBehaviour
{

    float cameraYRot;

    float originalCamYRot;

    // Use this for initialization
    void Start ()
    {
        cameraYRot = transform.localEulerAngles.y;
        originalCamYRot = cameraYRot;
    }
	
	// Update is called once per frame
	void Update ()
    {
        cameraYRot = originalCamYRot + Mathf.Sin(Time.time * 0.2f) * 3f;

        transform.localRotation = Quaternion.Slerp(transform.localRotation, Quaternion.Euler(transform.localEulerAngles.x, cameraYRot, transform.localEulerAngles.z), Time.deltaTime * 5f);
    }
}

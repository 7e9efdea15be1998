using UnityEngine;

public class GlobalVehicleCamera : MonoBehaviour {

    public static GlobalVehicleCamera Instance;

    public LayerMask vehicleLayerMask;  // used to set what objects the vehicle camera doesn't collide with
    public Camera cam;                  // camera
    public Transform trans;             // its transform

    public Transform target;            // target that the camera follows
    public bool inUse;                  // is the camera being used right now?

    AudioListener m_Listener;           // audio listener
    ShakeCamera shakeScript;

    Camera highlightCam;                // camera used for colliders outlining

    float distance = 1023;              // Distance of the camera from the vehicle
    float height = 303f;                // Vertical height offset for the camera
    float damping = 3f;                 // Speed of camera following

    bool smoothRotation = true;         // Determine if the camera should rotate smoothly 
    float rotationDamping = 10f;        // Rotation of the camera

    Vector3 targetLookAtOffset = new Vector3(0, 200, 0);    // Offset for the target to zoom

    float mCamMult = -1f;               // 1 is front cam,   -1 is back cam
    float bumperDistanceCheck = 10f;    // Distance to check for obstacles
    float bumperCameraHeight = 1f;      // Height above a potential obstacle the camera should move to
    Vector3 bumperRayOffset;            // Offset for the ray if needed

    float timeTargetSet = 0f;           // the time since the target was set

    /// <summary>
    /// Parents the camera to t so it moves with it, then places it just above t. dist and hgt are
    /// local to t, so t's scale applies. The damping ramp in Update restarts from this call.
    /// </summary>
    public void setTarget(Transform t, float dist = 1023, float hgt = 303f, float lookAtOffset = 200f, float mult = -1f) {
        timeTargetSet = Time.time;
        enabled = true;
        targetLookAtOffset = new Vector3(0, lookAtOffset, 0);
        mCamMult = mult;
        height = hgt;
        distance = dist;
        target = t;
        cam.transform.parent = target;
        transform.position = target.position + new Vector3(0.2f, 4f, 0.2f);
    }

    void Update() {
        if(target) {
            
            Vector3 wantedPosition = target.TransformPoint(0, height, distance);

            RaycastHit hit;
            // mult -1 casts along the target's back, 1 along its front; the ray reaches the
            // absolute value of distance.
            Vector3 carBack = target.TransformDirection(Vector3.back * -mCamMult);
            if (Physics.Raycast(target.TransformPoint(bumperRayOffset), carBack, out hit, Mathf.Abs(distance), vehicleLayerMask)) {
                // Hits on the target itself are ignored; other hits pull the camera to the hit
                // point, bumperCameraHeight above it.
                if (hit.transform != target) {
                    wantedPosition.x = hit.point.x;
                    wantedPosition.z = hit.point.z;
                    wantedPosition.y = Mathf.Lerp(hit.point.y + bumperCameraHeight, wantedPosition.y, Time.deltaTime * damping);
                }
            }
            
            float followDamping = damping;
            float timeNow = Time.time;
            float diffTime = timeNow - timeTargetSet;
            // Follow damping ramps from 0 to full over 3.5 s after setTarget: at 1.75 s it is 1.5
            // of 3.
            followDamping = Mathf.Clamp(damping * diffTime / 3.5f, 0, damping);
            transform.position = Vector3.Lerp(transform.position, wantedPosition, Time.deltaTime * followDamping);
            
            Vector3 lookdownPoint = target.TransformPoint(targetLookAtOffset);

            if (smoothRotation) {
                // Same 3.5 s ramp, up to 10.
                float turnDamping = Mathf.Clamp(rotationDamping * diffTime / 3.5f, 0, rotationDamping);
                Quaternion wantedRotation = Quaternion.LookRotation(lookdownPoint - transform.position, target.up);
                transform.rotation = Quaternion.Slerp(transform.rotation, wantedRotation, Time.deltaTime * turnDamping);
            } else {
                transform.rotation = Quaternion.LookRotation(lookdownPoint - transform.position, target.up);
            }
        }
    }

    public void enableCam() {
        enabled = true;
        cam.enabled = true;
        highlightCam.enabled = true;
        m_Listener.enabled = true;
        inUse = true;
        // inUse also hides the get-into-vehicle prompt in GetIntoVehicleImage.
        GameManager.playerScript.disableCamera();
    }

    public void disableCam() {
        if (!GameManager.Instance) return;

        // Unparenting from the vehicle stops the camera following it and keeps it from being
        // destroyed along with it.
        cam.transform.SetParent(GameManager.Instance.transform);
        cam.enabled = false;
        highlightCam.enabled = false;
        m_Listener.enabled = false;
        inUse = false;

        if (!GameManager.playerScript) return;

        GameManager.playerScript.enableCamera();
    }

    public void shake(float intensity) {
        shakeScript.DoShake(intensity);
    }

    void LateUpdate() {
        GameManager.pressingGetIntoVehicleButton = false;   // always false after the update ends
    }

    void Awake() {
        Instance = this;
        cam = GetComponent<Camera>();
        highlightCam = transform.GetChild(0).GetComponent<Camera>();
        m_Listener = GetComponent<AudioListener>();
        cam.enabled = false;
        trans = transform;
        shakeScript = GetComponent<ShakeCamera>();
    }
}

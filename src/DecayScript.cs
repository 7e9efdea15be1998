/*
 * Handles debris that is deactivated rather than destroyed, so that each OnEnable resets its
 * timing, scale and physics. Unless the object is a shell, OnEnable also schedules remove to
 * deactivate it after lifetime seconds; shells instead draw their child on the HighDepth layer for
 * one second. UpdateFast is registered with MethodManager; it starts shrinking the object two
 * seconds before lifetime ends, can grow it toward finalScale, and can freeze its rigidbody after
 * three seconds.
 */
using UnityEngine;

public class DecayScript : MonoBehaviour {
    public float lifetime = 15;
    public bool isShell;
    public bool grow;
    public float finalScale = 1;
    public bool dontScale;
    public bool turnStatic;
    private float mTimeSinceEnabled;
    private GameObject child;
    private Rigidbody mRigidBody;
    private bool isMoving;

    void Awake() {
        mRigidBody = GetComponent<Rigidbody>();
        child = transform.GetChild(0).gameObject;
    }

    public void OnEnable() {
        // grow is cleared on every enable, so growth only happens if it is set again after
        // activation.
        grow = false;
        mTimeSinceEnabled = 0;
        if (!isShell) {
            // Cancelling first keeps a re-enable from leaving an earlier remove pending.
            if (IsInvoking("remove")) {
                CancelInvoke("remove");
            }
            Invoke("remove", lifetime);
        }
        if (!dontScale) {
            transform.localScale = Vector3.one;
        }
        if (mRigidBody) {
            mRigidBody.useGravity = true;
            mRigidBody.isKinematic = false;
            mRigidBody.detectCollisions = true;
            mRigidBody.interpolation = RigidbodyInterpolation.None;
            mRigidBody.interpolation = RigidbodyInterpolation.Interpolate;
        }
        isMoving = true;
        if (isShell) {
            child.layer = LayerMask.NameToLayer("HighDepth");
            // The child goes back to the Player layer one second later.
            Invoke("ResetLayer", 1f);
        }
    }

    void ResetLayer() {
        child.layer = LayerMask.NameToLayer("Player");
    }

    void Start() {
        MethodManager.singleton.AddMethod(UpdateFast);
    }

    void OnDestroy() {
        if (MethodManager.singleton && MethodManager.singleton.methods.Contains(UpdateFast)) {
            MethodManager.singleton.RemoveMethod(UpdateFast);
        }
    }

    /// <summary>
    /// This reschedules remove for lifetime seconds from now, shells included, while the shrink
    /// check still counts time from the last enable.
    /// </summary>
    public void UpdateLifetime(float newLifetime) {
        lifetime = newLifetime;
        // Only the pending remove is cancelled; a pending ResetLayer still runs.
        CancelInvoke("remove");
        Invoke("remove", lifetime);
    }

    void UpdateFast() {
        // Time only accumulates while the object is active, and OnEnable restarts it from zero.
        if (!gameObject.activeSelf) return;
        mTimeSinceEnabled += Time.deltaTime;
        if (!dontScale) {
            // With a lifetime of 15, after 13 seconds the scale eases toward zero by twice
            // deltaTime of the remaining size per frame, and shrinking takes priority over
            // growing.
            if (mTimeSinceEnabled > lifetime - 2) {
                transform.localScale = Vector3.Lerp(transform.localScale, Vector3.zero, Time.deltaTime * 2);
            } else if (grow) {
                // Growth stops once the x scale is within 0.02 of finalScale, so the lerp does not
                // keep running.
                if (Mathf.Abs(transform.localScale.x - finalScale) > 0.02f) {
                    transform.localScale = Vector3.Lerp(transform.localScale, Vector3.one * finalScale, Time.deltaTime * 2);
                }
            }
        }

        // isMoving limits the freeze to once per enable; after three seconds the body stops,
        // ignores gravity and no longer collides.
        if (mTimeSinceEnabled > 3 && turnStatic && isMoving) {
            if (mRigidBody) {

                isMoving = false;
                mRigidBody.velocity = Vector3.zero;
                mRigidBody.angularVelocity = Vector3.zero;
                mRigidBody.useGravity = false;
                mRigidBody.isKinematic = true;
                mRigidBody.detectCollisions = false;

            }
        }
    }

    void remove() {
        gameObject.SetActive(false);
    }
}

/*
 * Each tick from MethodManager, turns the object to face the same way as GameManager's active
 * camera. It also scales the object by its depth from the camera, so its size on screen stays
 * about the same. Nothing is done while there is no active camera or while the object or component
 * is inactive.
 */
using UnityEngine;

public class CameraFacingBillboard : MonoBehaviour
{
    private Transform m_Camera;

    Vector3 initialScale;

    Transform mTrans;

    void Awake()
    {
        mTrans = transform;
    }

    // Use this for initialization
    void Start ()
    {
        MethodManager.singleton.AddMethod(UpdateFast);
        initialScale = transform.localScale;
    }

    void OnDestroy()
    {
        if (MethodManager.singleton && MethodManager.singleton.methods.Contains(UpdateFast))
            MethodManager.singleton.RemoveMethod(UpdateFast);
    }

    public float objectScale = 1f;

    void UpdateFast ()
    {
        // Linearly scale object
        if (!gameObject.activeInHierarchy || !this.enabled)
            return;

        if(GameManager.Instance.activeCamera)
        {
            m_Camera = GameManager.Instance.activeCamera.transform;
            Plane cameraPlane = new Plane(m_Camera.forward, m_Camera.position);

            // Measures depth along the camera's forward axis, not straight-line distance, so
            // objects at the screen edge scale like those in the centre at the same depth.
            float distance = cameraPlane.GetDistanceToPoint(mTrans.position);

            // For example, initialScale 1, depth 10 and objectScale 0.1 give a scale of 1.
            mTrans.localScale = initialScale * distance * objectScale;

            // Copies the camera's orientation instead of looking at its position, so all
            // billboards stay parallel to the screen.
            mTrans.LookAt(mTrans.position + m_Camera.rotation * Vector3.forward, m_Camera.rotation * Vector3.up);
        }
    }
}

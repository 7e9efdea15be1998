/*
 * Spins the object around its local Y axis and bobs it up and down around a stored base position
 * every frame.
 */
using UnityEngine;

public class BouncingTurningScript : MonoBehaviour
{
    Vector3 mOriginalPosition;
    Transform mTransform;

    public float bouncingHeight = 0.03f;
    public float bouncingSpeed = 10;
    public float spinningSpeed = 0.3f;

    // Use this for initialization
    void Start()
    {
        mOriginalPosition = transform.position;
        mTransform = transform;
    }

    /// <summary>
    /// Update sets position from this base every frame, so moving the transform directly would be
    /// undone; callers move the base here instead.
    /// </summary>
    public void SetOriginalPosition(Vector3 position)
    {
        mOriginalPosition = position;
    }

    // Update is called once per frame
    void Update()
    {
        // spinningSpeed is turns per second: 0.3 gives 108° per second.
        mTransform.localEulerAngles = new Vector3(mTransform.localEulerAngles.x, mTransform.localEulerAngles.y + (360f * Time.deltaTime * spinningSpeed), mTransform.localEulerAngles.z);
        // Sine bob with an amplitude of bouncingHeight; with a speed of 10 one cycle lasts about
        // 0.63 s.
        mTransform.position = mOriginalPosition + new Vector3(0, Mathf.Sin(Time.time * bouncingSpeed) * bouncingHeight, 0);
    }
}

using UnityEngine;

/// <summary>
/// DoShake shakes this transform around where it is for that many seconds.
/// </summary>
public class ShakeCamera : MonoBehaviour
{
	public float amount = 0.05f;

	private float mShakeTimeLeft;
	private Vector3 mOffset;

	public void DoShake(float duration)
	{
		mShakeTimeLeft = Mathf.Max(mShakeTimeLeft, duration);
	}

	void LateUpdate()
	{
		// Takes back the last frame's offset first, so other scripts may move the transform meanwhile.
		transform.localPosition -= mOffset;
		mShakeTimeLeft -= Time.deltaTime;
		mOffset = mShakeTimeLeft > 0f ? Random.insideUnitSphere * amount : Vector3.zero;
		transform.localPosition += mOffset;
	}
}

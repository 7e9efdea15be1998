using UnityEngine;

/// <summary>
/// A desk lamp that a shot or a blast breaks: its light goes out and it is knocked loose, once.
/// </summary>
public class DeskLamp : MonoBehaviour
{
	public Light lampLight;

	bool mBroken;

	public void BreakLamp()
	{
		if (mBroken)
			return;
		mBroken = true;
		lampLight.enabled = false;
		GetComponent<Rigidbody>().isKinematic = false;
		GetComponent<AudioSource>().Play();
	}
}

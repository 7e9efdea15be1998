using UnityEngine;

/// <summary>
/// A corridor lamp that a shot or a blast breaks: its lights go out and the bulb goes dark, once.
/// </summary>
public class CorridorLamp : MonoBehaviour
{
	public Renderer bulb;
	public Material brokenBulbMaterial;

	bool mBroken;

	public void BreakLamp()
	{
		if (mBroken)
			return;
		mBroken = true;
		foreach (Light lampLight in GetComponentsInChildren<Light>())
			lampLight.enabled = false;
		bulb.sharedMaterial = brokenBulbMaterial;
		GetComponent<AudioSource>().Play();
	}
}

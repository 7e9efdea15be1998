/*
 * Adds a Camera and AudioListener to this object, removes both after 2.2 seconds, then itself.
 */
using UnityEngine;

public class HeadCamera : MonoBehaviour
{
	public Camera c;
	public AudioListener a;

	void Awake()
	{
		c = this.gameObject.AddComponent<Camera>();
		a = this.gameObject.AddComponent<AudioListener>();
		Destroy (c, 2.2f);
		Destroy (a, 2.2f);
		Destroy (this, 2.5f);
	}
}

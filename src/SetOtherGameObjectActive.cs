/*
 * Sets another object's active state from a bool, inverted when flipped is set.
 */
using UnityEngine;

public class SetOtherGameObjectActive : MonoBehaviour {
	public GameObject gameObjectToToggle;
	public bool flipped;

	public void SetGameObjectActive(bool active)
	{
		gameObjectToToggle.SetActive (flipped ? !active : active);
	}
}

/*
 * Thin wrappers that write an int or float PlayerPrefs value under a given key.
 */
using UnityEngine;

public class SetPlayerPrefs : MonoBehaviour {
	public void SetIntValue(string key, int value)
	{
		PlayerPrefs.SetInt (key, value);
	}

	public void SetFloatValue(string key, float value)
	{
		PlayerPrefs.SetFloat (key, value);
	}
}

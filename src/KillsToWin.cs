/*
 * Stores the kills-to-win value in PlayerPrefs, resetting it to 50 on each Start; SetValue
 * truncates the float.
 */
using UnityEngine;

public class KillsToWin : MonoBehaviour
{
	private void Start()
	{
		PlayerPrefs.SetInt("killstowin", 50);
	}

	public void SetValue(float value)
	{
		PlayerPrefs.SetInt("killstowin", (int)value);
	}
}

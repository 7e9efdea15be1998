/*
 * Adds one round to the clip of the local player's current weapon, if there is a local player.
 */
using UnityEngine;

public class ReloadAddAmmo : MonoBehaviour 
{
	public void AddOneAmmo()
	{
		if (GameManager.playerScript)
		{
			GameManager.playerScript.addAmmoToClip(1,GameManager.playerScript.currentWeaponType ());
		}
	}
}

/*
 * Passes knifeAnimationTransform to the player script to spawn a throwing knife.
 */
using UnityEngine;
using UnityEngine.UI;


public class KnifeArms : MonoBehaviour {
	public Transform knifeAnimationTransform;

	public void SpawnKnife(){
		GameManager.playerScript.SpawnThrowingKnife(knifeAnimationTransform);
	}
}

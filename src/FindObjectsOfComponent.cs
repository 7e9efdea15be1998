/*
 * At Start, logs the GameObject name of each MonoBehaviour found in the scene, two log lines per
 * component.
 */
using UnityEngine;

public class FindObjectsOfComponent : MonoBehaviour {

	// Use this for initialization
	void  Start (){
	
		
		object[] tempObjects;
		
		tempObjects = GameObject.FindSceneObjectsOfType(typeof(MonoBehaviour));
		
		foreach (MonoBehaviour behaviour in tempObjects) {
			
			Debug.Log("NAME: " + behaviour.gameObject.name);
			Debug.Log("SCRIPT NAME: " + behaviour.name);
		}
	
	
	}
	

}

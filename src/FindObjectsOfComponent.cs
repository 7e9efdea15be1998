using UnityEngine;

public class FindObjectsOfComponent : MonoBehaviour {

	// Use this for initialization
	void  Start (){
	
		
		object[] tempObjects;
		
		// Logs every MonoBehaviour, so an object with several scripts appears several times.
		tempObjects = GameObject.FindSceneObjectsOfType(typeof(MonoBehaviour));
		
		foreach (object b in tempObjects) {
			
			MonoBehaviour a = (MonoBehaviour)b;
			
			Debug.Log("NAME: " + a.gameObject.name);
			Debug.Log("SCRIPT NAME: " + a.name);
		}
	
	
	}
	

}

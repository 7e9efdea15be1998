/*
 * Declares a nested enum of three body parts; the Start and Update bodies are empty.
 */
using UnityEngine;

public class DismemberedBloodEffects : MonoBehaviour {
    public enum DismemberableType {
        Forearm,
        Knee,
        Head
    }

	void Start () {
	
	}
	
	void Update () {
	
	}
}

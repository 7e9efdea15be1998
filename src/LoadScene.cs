using UnityEngine;

public class LoadScene : MonoBehaviour {

	public int sceneIndex;

	// Use this for initialization
	void Start () {
		// Loads the scene by build index as soon as this object starts. sceneIndex must exist in
		// the build settings.
		Application.LoadLevel(sceneIndex);
	}
}

/*
 * Shows this object's camera instead of the player camera for the first five seconds, or only
 * until the first Update when enableCutscene is off. After that it switches to the player camera
 * once.
 */
using UnityEngine;

public class CutsceneCamera : MonoBehaviour {
    public Camera playerCamera;
    public bool enableCutscene = true;
    private float timeSinceBegan;
    private bool ended;

    void Start() {
        timeSinceBegan = 0;
        playerCamera.enabled = false;
    }

    void Update() {
        timeSinceBegan += Time.deltaTime;
        // ended keeps the switch from repeating, while the timer keeps counting afterwards.
        if (!ended) {
            if (timeSinceBegan > 5 || !enableCutscene) {
                ended = true;
                playerCamera.enabled = true;
                GetComponent<Camera>().enabled = false;
            }
        }
    }

}

/*
 * On a camera placed under the player object, enables the listed effect components in Windows and
 * macOS standalone builds only; other platforms keep the components' scene state.
 */
using UnityEngine;

public class PlatformAddCameraEffects : MonoBehaviour {
    public MonoBehaviour[] effectsToEnable;
    

	// Use this for initialization
	void Start () {
        Camera cam = GetComponent<Camera>();
        if (cam != null && GameManager.playerScript != null)
        {
            if (transform.IsChildOf(GameManager.playerScript.transform))
            {
                if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.OSXPlayer)
                {
                    for (int i = 0; i < effectsToEnable.Length; i++)
                    {
                        // Null slots in the array are skipped.
                        if (effectsToEnable[i] != null)
                            effectsToEnable[i].enabled = true;
                    }
                }
            }
        }	
	}
}

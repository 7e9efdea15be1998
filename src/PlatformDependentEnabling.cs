/*
 * At Start, disables the listed images and optionally the whole object when the platform test
 * fails: normally on every platform except platformToEnable, or with invert set only on
 * platformToEnable.
 */
using UnityEngine;

public class PlatformDependentEnabling : MonoBehaviour {

    public RuntimePlatform platformToEnable;
    public bool disableGameObject;
    public bool invert;
    public UnityEngine.UI.Image[] imagesToDisable;

	// Use this for initialization
	void Start () {

		// && binds tighter than ||, so this reads (not target and not invert) or (target and
		// invert).
		if (Application.platform != platformToEnable && !invert || Application.platform == platformToEnable && invert)
        {
            for (int i = 0; i < imagesToDisable.Length; i++)
            {
                imagesToDisable[i].enabled = false;
            }
            if(disableGameObject)
                gameObject.SetActive(false);
        }
	}	
}

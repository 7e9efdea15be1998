/*
 * On Windows and macOS standalone and in the macOS editor, swaps one material slot for the desktop
 * material; the index must be within the renderer's material count.
 */
using UnityEngine;

public class PlatformMaterial : MonoBehaviour {
    public int materialIndexToChange;
    public Material desktopMaterial;
    public Renderer renderer;

	// Use this for initialization
	void Start () {
        if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.OSXPlayer ||
            Application.platform == RuntimePlatform.OSXEditor)
        {
            Material[] mats = renderer.materials;
            mats[materialIndexToChange] = desktopMaterial;
            renderer.materials = mats;
        }
    }	
}

/*
 * Replaces every material slot of the renderer at Start. iOS, Android and WebGL get the mobile
 * material, and other platforms get the desktop one. A "Low" or "Very Low" graphics setting then
 * substitutes the low material when one is assigned.
 */
using UnityEngine;

public class PlatformDependentMaterial : MonoBehaviour {
    public Material mobileMaterial;
    public Material desktopMaterial;
    public Material lowMaterial;

	// Use this for initialization
	void Start () {
        Renderer meshRenderer = GetComponent<Renderer>();
        // The array is edited and assigned back at the end, because changing the returned array
        // alone doesn't update the renderer.
        Material[] mats = meshRenderer.materials;
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android ||
            Application.platform == RuntimePlatform.WebGLPlayer)
        {
            for (int i = 0; i < mats.Length; i++)
            {
                mats[i] = mobileMaterial;
            }
        }
        else
        {
            for (int i = 0; i < meshRenderer.materials.Length; i++)
            {
                mats[i] = desktopMaterial;
            }
        }

        // Low graphics
        string quality = PlayerPrefs.GetString("graphics");        

        if (lowMaterial != null)
        {
            // Low quality overrides the platform choice for every slot.
            if (quality == "Low" || quality == "Very Low")
            {
                for (int i = 0; i < meshRenderer.materials.Length; i++)
                {
                    mats[i] = lowMaterial;
                }
            }
        }
        meshRenderer.materials = mats;
    }
}

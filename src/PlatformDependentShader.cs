/*
 * Sets the shader of the renderer's material at Start: mobile shader on iOS, Android and WebGL,
 * desktop shader elsewhere. The low shader replaces either for "Low" or "Very Low" graphics when
 * one is assigned.
 */
using UnityEngine;

public class PlatformDependentShader : MonoBehaviour {
    public Shader mobileShader;
    public Shader desktopShader;
    public Shader lowShader;

	// Use this for initialization
	void Start () {
        if(Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android ||
            Application.platform == RuntimePlatform.WebGLPlayer)
        {
            GetComponent<Renderer>().material.shader = mobileShader;
        }
        else
        {
            GetComponent<Renderer>().material.shader = desktopShader;
        }

        // Low graphics
        string quality = PlayerPrefs.GetString("graphics");

        if (lowShader != null)
        {
            if (quality == "Low" || quality == "Very Low")
            {
                // Applied last, so it wins over the platform shader.
                GetComponent<Renderer>().material.shader = lowShader;
            }
        }
    }	
}

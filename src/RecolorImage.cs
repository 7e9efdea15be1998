/*
 * Saves a HUD element's starting GraphicColorExtra color in Start so SetColor can tint it and
 * SetOriginalColor can restore it, and registers the element with CustomizeHUDScript.
 */
using UnityEngine;

public class RecolorImage : MonoBehaviour 
{
	Color originalColor;
    GraphicColorExtra ex;

    void Awake()
    {
        ex = GetComponent<GraphicColorExtra>();
    }

    public void SetOriginalColor()
	{
		ex.color = originalColor;
	}

	public void SetColor(Color c)
	{
        ex.color = c;
	}

	// Use this for initialization
	void Start () 
	{
        originalColor = ex.color;
        CustomizeHUDScript.Instance.RegisterRecolorObject(this);
	}
}

using UnityEngine;

public class EventSystemFix : MonoBehaviour {
	
	public Canvas canvas;
	
	// Use this for initialization
	void Start () {

		float normalizedDPI  = 200;
		float defaultThreshold = GetComponent<UnityEngine.EventSystems.EventSystem>().pixelDragThreshold;
		
		// Scales the threshold by DPI relative to 200: e.g. 5 pixels at 400 DPI becomes 10. An
		// unknown DPI (0) keeps the default.
		if (Screen.dpi > 0)
			GetComponent<UnityEngine.EventSystems.EventSystem>().pixelDragThreshold = Mathf.RoundToInt(defaultThreshold * (Screen.dpi/normalizedDPI));
		
		Debug.Log("DPI: " + Screen.dpi);
		                                                                          
	}
	


}

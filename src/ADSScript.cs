/*
 * Reports a pointer press to GameManager and flips the shared ADS button flag, except while the
 * HUD is being edited.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ADSScript : MonoBehaviour, IPointerDownHandler {
	private bool ads = false;
	
	void Start() {
		
	}
	
	public void OnPointerDown(PointerEventData data) {
		if(CustomizeHUDScript.Instance.isEditing)
			return;
		
		GameManager.Instance.ButtonPressed();
		
		GameManager.adsButtonActive = !GameManager.adsButtonActive;
	}
}

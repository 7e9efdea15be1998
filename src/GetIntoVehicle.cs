/*
 * Touch button that sets GameManager.pressingGetIntoVehicleButton, ignored while the HUD is edited
 * or during a drag; it hides itself in multiplayer.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class GetIntoVehicle : MonoBehaviour, IPointerDownHandler {

	void Start () {
        if(GameManager.multiplayer) {
            GetComponent<GraphicColorExtra>().enabled = false;
            gameObject.SetActive(false);
        }
    }

    public void OnPointerDown(PointerEventData data) {
        if (CustomizeHUDScript.Instance.isEditing || data.dragging) return;
        GameManager.Instance.ButtonPressed();
        // GlobalVehicleCamera.LateUpdate clears this every frame.
        GameManager.pressingGetIntoVehicleButton = true;
    }
}

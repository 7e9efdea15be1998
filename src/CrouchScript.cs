/*
 * Toggles the local player's crouch when this UI element is pressed. Presses are ignored while the
 * HUD is being customised or during a drag.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class CrouchScript : MonoBehaviour, IPointerDownHandler {
    void Start() {

    }

    public void OnPointerDown(PointerEventData data) {
        if (CustomizeHUDScript.Instance.isEditing) return;
        if (data.dragging) return;
        GameManager.Instance.ButtonPressed();
        GameManager.playerScript.toggleCrouch(false);

    }
}

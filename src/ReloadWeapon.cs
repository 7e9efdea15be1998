/*
 * Reloads the local player's weapon when the pointer is released, unless the HUD is being edited
 * or the pointer was dragged.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ReloadWeapon : MonoBehaviour, IPointerUpHandler
{
	public void OnPointerUp(PointerEventData data)
    {
		if (CustomizeHUDScript.Instance.isEditing || data.dragging)
		{
			return;
		}

		GameManager.playerScript.reloadWeapon();
	}
}

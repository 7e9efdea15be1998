using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Touch jump button that ignores presses while the HUD is being edited or a drag is in progress.
/// </summary>
public class JumpButton: MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    void Start()
    {
    }
    public void OnPointerDown(PointerEventData data)
    {
		if (CustomizeHUDScript.Instance.isEditing || data.dragging)
			return;

		// A press reports to GameManager and makes the player jump; release only reports.
		GameManager.Instance.ButtonPressed();
		GameManager.playerScript.Jump();
    }

	public void OnPointerUp(PointerEventData data)
	{
		if (CustomizeHUDScript.Instance.isEditing || data.dragging)
			return;

		GameManager.Instance.ButtonPressed();
	}
}

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A HUD control whose place and scale the player can customise.
/// Declared with the members its callers use; its behaviour comes with the HUD customisation job.
/// </summary>
public class UIPositionScript : MonoBehaviour, IPointerUpHandler
{
	public string uiItemName;
	public Graphic targetGraphic;
	[HideInInspector]
	public Color originalColor;
	[HideInInspector]
	public bool isAlreadyActive;
	[HideInInspector]
	public bool wasLastEdited;

	public float GetScale()
	{
		return 1f;
	}

	public void SetScale(float scale)
	{
	}

	public void SetOriginalGraphicColor()
	{
	}

	public void OnPointerUp(PointerEventData data)
	{
	}
}

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

//A HUD control the player can move and scale while customizing the HUD
//Its position and scale are saved under its uiItemName and restored when the HUD loads
public class UIPositionScript : MonoBehaviour, IPointerUpHandler, IDragHandler
{
	public string uiItemName;
	//The graphic that turns green while this control is the one being edited
	public Graphic targetGraphic;
	[HideInInspector]
	public Color originalColor;
	[HideInInspector]
	public bool isAlreadyActive;
	[HideInInspector]
	public bool wasLastEdited;

	private RectTransform rectTransform;
	private SwitchWeapon switchWeapon;

	void Awake(){
		rectTransform = GetComponent<RectTransform>();
		switchWeapon = GetComponent<SwitchWeapon>();
		originalColor = targetGraphic.color;

		//A control that was never scaled has the scale 1 (the switch weapon button sizes itself from this value)
		if (!PlayerPrefs.HasKey (uiItemName + "_UI_Scale")) {
			PlayerPrefs.SetFloat (uiItemName + "_UI_Scale", 1f);
		}

		//Put the control where the player left it
		if (PlayerPrefs.HasKey (uiItemName + "_UI_PosX")) {
			rectTransform.anchoredPosition = new Vector2 (PlayerPrefs.GetFloat (uiItemName + "_UI_PosX"), PlayerPrefs.GetFloat (uiItemName + "_UI_PosY"));
		}
		if (!switchWeapon) {
			transform.localScale = new Vector3 (GetScale (), GetScale (), 1f);
		}
	}

	void Start(){
		CustomizeHUDScript.Instance.registerUIObject (this);
	}

	public float GetScale(){
		return PlayerPrefs.GetFloat (uiItemName + "_UI_Scale", 1f);
	}

	//Called by the size slider while this is the last edited control
	public void SetScale(float scale){
		PlayerPrefs.SetFloat (uiItemName + "_UI_Scale", scale);

		//The switch weapon button resizes its own rect and image from the saved scale
		if (switchWeapon) {
			switchWeapon.UIScaleChanged (scale);
		} else {
			transform.localScale = new Vector3 (scale, scale, 1f);
		}
	}

	public void SetOriginalGraphicColor(){
		targetGraphic.color = originalColor;
	}

	//While editing, the control follows the player's finger
	public void OnDrag(PointerEventData data){
		if (!CustomizeHUDScript.Instance.isEditing)
			return;

		rectTransform.position += new Vector3 (data.delta.x, data.delta.y, 0f);
	}

	//Letting go of the control saves where it is and makes it the one the size slider edits
	public void OnPointerUp(PointerEventData data){
		if (!CustomizeHUDScript.Instance.isEditing)
			return;

		PlayerPrefs.SetFloat (uiItemName + "_UI_PosX", rectTransform.anchoredPosition.x);
		PlayerPrefs.SetFloat (uiItemName + "_UI_PosY", rectTransform.anchoredPosition.y);
		PlayerPrefs.Save ();

		CustomizeHUDScript.Instance.SetLastEditedObject (this);
	}
}

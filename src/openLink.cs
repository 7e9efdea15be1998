/*
 * Opens the URL in link when a pointer is released over this object, but only while its Image is
 * enabled.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class openLink : MonoBehaviour, IPointerUpHandler {
	public string link;
	Image mImage;

	void Awake () {
		mImage = GetComponent<Image>();
	}

	#region Implementation of IPointerUpHandler

	public void OnPointerUp(PointerEventData data){
		if (mImage.enabled) {
			Application.OpenURL(link);
		}
	}

	#endregion
}

/*
 * Holds the text fields of one match list entry and keeps the Image color captured in Awake, so a
 * highlight can be undone by restoring it or by replacing it with a new base color.
 */
using UnityEngine;
using UnityEngine.UI;

public class JoinMatchReferences : MonoBehaviour
{
	public Text matchNameText;
	public Text mapNameText;
	public Text modeText;
	public Text hardcoreText;
	public GameObject lockSymbol;
	private Color originalColor;

	void Awake() {
		originalColor = GetComponent<Image>().color;
	}

	public void ChangeAndSetOriginalColor(Color c) {
		originalColor = c;
		SetOriginalColor ();
	}

	public void SetOriginalColor() {
		GetComponent<Image>().color = originalColor;
	}
}

/*
 * Styles a flag button with one color shared by its image, label and circle, and swaps between
 * showing the image and the circle. When chosen, it passes the text of its first child's Text to
 * RespawnScreen.SelectFlag.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConquestButton : MonoBehaviour {
    public Image image;
    public Text text;
    public RectTransform rectTransform;
    public RectTransform highlight;
    public Image circle;
    
    void Awake() {
        // Any rectTransform set in the inspector is replaced here by the image's own.
        rectTransform = image.rectTransform;
    }

    public void SetColor(Color c) {
        image.color = c;
        text.color = c;
        circle.color = c;
    }

    public void ShowCircle(bool show) {
        image.enabled = !show;
        circle.enabled = show;
    }

    public void SelectFlag() {
        RespawnScreen.singleton.SelectFlag(transform.GetChild(0).GetComponent<Text>().text);
    }
}

/*
 * Scales an optional UI image and text once, on Awake, by screen width divided by 1920 and then
 * multiplied by 2.5, starting from the sizes they had in the editor.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResizeObjects : MonoBehaviour {

	public Image imageToResize;
	public Text textToResize;

	private Vector2 mOriginalImageSize;
	private Vector2 mOriginalTextSize;
	private int mOriginalFontSize;

	void Awake()
	{
		if (imageToResize)
		{
			mOriginalImageSize = imageToResize.rectTransform.sizeDelta;
		}
		if (textToResize)
		{
			mOriginalTextSize = textToResize.rectTransform.sizeDelta;
			mOriginalFontSize = textToResize.fontSize;
		}
		calculateSize ();
	}

	void calculateSize()
	{
		if (imageToResize)
		{
			// On a 1920-pixel-wide screen the factor is 1 × 2.5, so a 100×40 image becomes
			// 250×100.
			imageToResize.rectTransform.sizeDelta = mOriginalImageSize * Screen.width / 1920f * 2.5f;
		}
		if (textToResize)
		{
			textToResize.rectTransform.sizeDelta = mOriginalTextSize * Screen.width / 1920f * 2.5f;
			// The cast truncates: font size 20 at width 1280 gives 20 × 1280 / 1920 × 2.5 = 33.3,
			// stored as 33.
			textToResize.fontSize = (int)(mOriginalFontSize * Screen.width / 1920f * 2.5f);
		}
	}
}

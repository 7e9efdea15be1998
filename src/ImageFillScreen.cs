/*
 * Sizes this RectTransform once at Start to 1920 units wide, with a height keeping the screen's
 * aspect ratio: a 1920x1080 screen gives 1920 by 1080.
 */
using UnityEngine;

public class ImageFillScreen : MonoBehaviour
{
    private RectTransform mRectTrans;

    void Start()
    {
        mRectTrans = GetComponent<RectTransform>();
        calculateSize();
    }

    private void calculateSize()
    {
		mRectTrans.sizeDelta = new Vector2(1920f, 1920f * Screen.height / Screen.width);
    }
}

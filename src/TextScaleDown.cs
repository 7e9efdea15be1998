/*
 * Enlarges a UI Text's font size by textStartScale, then eases it back each frame toward the size
 * read in Awake. When it gets close, the text snaps to that size and finishScalingCallback fires.
 * Play restarts the effect.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class TextScaleDown : MonoBehaviour {
    public float textStartScale = 1.5f;
    public float speed = 5f;
    public UnityEvent finishScalingCallback;
    public bool playOnAwake = true;
    private Text mText;
    private float originalFontSize;
    /// <summary>
    /// Kept as a float so small per-frame steps add up, since Text.fontSize only holds whole
    /// numbers.
    /// </summary>
    private float fontSize;
    private bool finished = true;

    void Awake () {
        mText = GetComponent<Text>();
        originalFontSize = mText.fontSize;
        if(playOnAwake) {
            Play();
        }
    }

    public void Play()
    {
        finished = false;
        fontSize = mText.fontSize * textStartScale;
        // The cast truncates, e.g. 25 * 1.5 = 37.5 becomes 37.
        mText.fontSize = (int)fontSize;
    }
    void Update () {
        if(!finished) {
            // With speed 5 at 60 fps, t is about 0.083, so each frame closes roughly 8% of the
            // remaining gap.
            fontSize = Mathf.Lerp(fontSize, originalFontSize, Time.deltaTime * speed);
            mText.fontSize = (int)fontSize;
            // Ends within 10% of the original size, e.g. below 44 for an original of 40, and the
            // text then takes its original size back.
            if(Mathf.Abs(fontSize - originalFontSize) / originalFontSize < 0.1f) {
                finished = true;
                mText.fontSize = (int)originalFontSize;

                finishScalingCallback.Invoke();
            }
        }
    }
}

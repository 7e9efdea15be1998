/*
 * Animates one popup line: its text is typed in from the last character to the first, then the
 * line fades and deactivates itself so it can be reused. The Set methods either store strings or
 * apply points and size at once. Play resets all state and starts the animation, and UpdateFast,
 * registered with MethodManager, advances it on each call. The text setters must run before Play,
 * because Play reads the length of the first-phase text and the second phase reads the name and
 * the bracketed weapon name. With two phases, the first text is replaced after 0.9 seconds by the
 * name and then the weapon name; with one phase, it stays and fades after 4 seconds.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupMenuItem : MonoBehaviour
{
    public GraphicColorExtra firstPhaseText;
    public GraphicColorExtra secondPhaseName;
    public GraphicColorExtra secondPhaseWeaponName;
    public GraphicColorExtra[] points;
    public RectTransform[] itemsToScale;
    public GraphicColorExtra[] graphicsToFadeFirstPhase;
    public GraphicColorExtra[] graphicsToFadeSecondPhase;
    public GraphicColorExtra[] upArrows;
    public GameObject firstPhase;
    public GameObject secondPhase;

    string sFirstPhaseText;
    string sSecondPhaseNameText;
    string sSecondPhaseWeaponNameText;

    float timeFinishedSliding; //The time the sliding down of text finished

    bool sliding;
    /// <summary>
    /// Index of the next character to prepend, counting down from the last one; below zero means
    /// the current string is fully shown.
    /// </summary>
    int currentSlidingIndex;
    string currentSlidingText;
    bool isCurrentSlidingTextName; //Determines whether the second phase text is the weapon name or kill name.
    /// <summary>
    /// One alpha value shared by whichever phase is fading; Play resets it to 1.
    /// </summary>
    float fadingGraphicsAlphaValue;
    float timePlayed;

    /// <summary>
    /// These originals are cached in Awake so that SetSize always scales from them.
    /// </summary>
    int firstPhaseTextOriginalFontSize;
    int pointsOriginalFontSize;
    float originalMinHeight;
    Vector2 originalUpArrowsSizeDelta;

    int currentPhase; //0 = first phase, 1 = second phase.
    bool playTwoPhases;
    bool playing;

    /// <summary>
    /// Reads element 0 of points and upArrows, so each array needs at least one entry. Those first
    /// entries set the base size for all of them.
    /// </summary>
    void Awake()
    {
        playing = false;
        originalMinHeight = GetComponent<LayoutElement>().minHeight;
        firstPhaseTextOriginalFontSize = firstPhaseText.fontSize;
        pointsOriginalFontSize = points[0].fontSize;
        originalUpArrowsSizeDelta = upArrows[0].rectTransform.sizeDelta;
    }
    void Start()
    {
        // Registering in Start and removing in OnDestroy keeps the item registered even while a
        // pool has it deactivated; UpdateFast then returns early.
        MethodManager.singleton.AddMethod(UpdateFast);
    }

    void OnDestroy()
    {
        // MethodManager may already be gone when this object is destroyed, and the Contains check
        // avoids removing a delegate that was never added.
        if (MethodManager.singleton && MethodManager.singleton.methods.Contains(UpdateFast))
        {
            MethodManager.singleton.RemoveMethod(UpdateFast);
        }
    }

    public void SetPoints(int amount)
    {
        // A pooled item is reused, so the points and arrows are shown again for a nonzero value.
        for (int i = 0; i < upArrows.Length; i++)
        {
            upArrows[i].enabled = amount != 0;
        }
        for (int i = 0; i < points.Length; i++)
        {
            points[i].text = amount.ToString();
            points[i].enabled = amount != 0;
        }
    }
    public void SetFirstPhaseText(string text)
    {
        sFirstPhaseText = text;
    }
    public void SetSecondPhaseName(string text)
    {
        sSecondPhaseNameText = text;
    }
    public void SetSecondPhaseWeaponName(string text)
    {
        // Adding a char to a string concatenates them, so "AK12" becomes "[AK12] ", seven
        // characters for the second phase to type in.
        sSecondPhaseWeaponNameText = '[' + text + "] ";
    }

    /// <summary>
    /// Scales from the cached originals, so repeated calls do not compound. Font sizes are
    /// truncated: scale = 1.5 with size 15 gives 22.
    /// </summary>
    public void SetSize(float scale)
    {
        GetComponent<LayoutElement>().minHeight = originalMinHeight * scale;
        firstPhaseText.fontSize = (int)(scale * firstPhaseTextOriginalFontSize);
        for (int i = 0; i < points.Length; i++)
        {
            points[i].fontSize = (int)(scale * pointsOriginalFontSize);
        }
        for (int i = 0; i < upArrows.Length; i++)
        {
            upArrows[i].rectTransform.sizeDelta = originalUpArrowsSizeDelta * scale;
        }
    }
    /// <summary>
    /// Resets every piece of state a reused item may still carry: scale, the alpha of both fade
    /// lists, the texts and the active phase. Starting currentSlidingIndex at Length - 1 needs a
    /// non-empty first-phase text, because the first step reads that index before any check.
    /// </summary>
    public void Play(bool twoPhases)
    {
        GetComponent<RectTransform>().localScale = Vector3.one;
        currentSlidingText = string.Empty;
        isCurrentSlidingTextName = false;
        playTwoPhases = twoPhases;
        fadingGraphicsAlphaValue = 1.0f;
        timeFinishedSliding = Time.time;
        currentPhase = 0;
        currentSlidingIndex = sFirstPhaseText.Length - 1;
        playing = true;
        sliding = true;

        timePlayed = Time.time;
        for (int i = 0; i < itemsToScale.Length; i++)
        {
            // The scaled items start at double size and ease back toward 1 during the first
            // second.
            itemsToScale[i].localScale = Vector3.one * 2.0f;
        }

        for (int i = 0; i < graphicsToFadeFirstPhase.Length; i++)
        {
            graphicsToFadeFirstPhase[i].color = new Color(graphicsToFadeFirstPhase[i].color.r, graphicsToFadeFirstPhase[i].color.g, graphicsToFadeFirstPhase[i].color.b, 1.0f);
        }
        for (int i = 0; i < graphicsToFadeSecondPhase.Length; i++)
        {
            graphicsToFadeSecondPhase[i].color = new Color(graphicsToFadeSecondPhase[i].color.r, graphicsToFadeSecondPhase[i].color.g, graphicsToFadeSecondPhase[i].color.b, 1.0f);
        }

        //Clear all text
        secondPhaseWeaponName.text = string.Empty;
        secondPhaseName.text = string.Empty;
        firstPhaseText.text = string.Empty;

        firstPhase.gameObject.SetActive(true);
        secondPhase.gameObject.SetActive(false);
    }

    void UpdateFast()
    {
        if (!gameObject.activeSelf)
        {
            return;
        }

        // The body runs twice per call, so text gains two characters per call, and the lerp and
        // fade steps also run twice. For "KILLS", three calls show "LS", then "ILLS", then
        // "KILLS".
        for (int k = 0; k < 2; k++)
        {
            if (playing)
            {
                if (currentPhase == 0)
                {
                    if ((Time.time - timePlayed) < 1.0f)
                    {
                        for (int i = 0; i < itemsToScale.Length; i++)
                        {
                            // Each step closes a fixed share of the remaining gap, so the scale
                            // approaches 1 without overshooting while that share stays below 1.
                            // The easing stops after one second whether or not the scale has
                            // reached 1.
                            itemsToScale[i].localScale = Vector3.Lerp(itemsToScale[i].localScale, Vector3.one, Time.deltaTime * 8);
                        }
                    }
                    if (sliding == true)
                    {
                        currentSlidingText = sFirstPhaseText[currentSlidingIndex] + currentSlidingText;
                        currentSlidingIndex--;
                        firstPhaseText.text = currentSlidingText;
                        if (currentSlidingIndex < 0)
                        {
                            sliding = false;
                            timeFinishedSliding = Time.time;
                        }
                    }
                    // The switch depends only on time, not on whether the first text has finished
                    // typing, so a long first text is cut off when its phase is hidden.
                    if ((Time.time - timePlayed) > 0.9f && playTwoPhases == true)
                    {
                        currentPhase = 1;
                        currentSlidingText = string.Empty;
                        currentSlidingIndex = sSecondPhaseNameText.Length - 1;
                        firstPhase.SetActive(false);
                        secondPhase.SetActive(true);
                        isCurrentSlidingTextName = true;
                        sliding = true;
                    }
                    else if (playTwoPhases == false && (Time.time - timePlayed) >= 4.0f)
                    {
                        // Mathf.Max clamps the alpha to exactly 0, which lets the equality check
                        // below end the fade. If UpdateFast runs once per frame, the two passes
                        // subtract twice the frame time per frame, so fading from 1 takes about
                        // half a second.
                        fadingGraphicsAlphaValue = Mathf.Max(fadingGraphicsAlphaValue - Time.deltaTime, 0);
                        for (int i = 0; i < graphicsToFadeFirstPhase.Length; i++)
                        {
                            graphicsToFadeFirstPhase[i].color = new Color(graphicsToFadeFirstPhase[i].color.r, graphicsToFadeFirstPhase[i].color.g, graphicsToFadeFirstPhase[i].color.b, fadingGraphicsAlphaValue);
                        }
                        if (fadingGraphicsAlphaValue == 0)
                        {
                            // Deactivating instead of destroying leaves the item available for
                            // reuse, and the return skips the second pass.
                            gameObject.SetActive(false);
                            return;
                        }
                    }
                }
                else if (currentPhase == 1)
                {
                    // The name types in first. When it finishes, the index moves to the
                    // weapon-name text without clearing sliding, and only the end of the weapon
                    // name stops sliding and sets timeFinishedSliding.
                    if (sliding == true)
                    {
                        if (isCurrentSlidingTextName == false)
                        {
                            currentSlidingText = sSecondPhaseWeaponNameText[currentSlidingIndex] + currentSlidingText;
                            currentSlidingIndex--;
                            secondPhaseWeaponName.text = currentSlidingText;
                            if (currentSlidingIndex < 0)
                            {
                                sliding = false;
                                timeFinishedSliding = Time.time;
                            }
                        }
                        else
                        {
                            currentSlidingText = sSecondPhaseNameText[currentSlidingIndex] + currentSlidingText;
                            currentSlidingIndex--;
                            secondPhaseName.text = currentSlidingText;
                            if (currentSlidingIndex < 0)
                            {
                                currentSlidingIndex = sSecondPhaseWeaponNameText.Length - 1;
                                isCurrentSlidingTextName = false;
                                currentSlidingText = string.Empty;
                            }
                        }
                    }
                    else if ((Time.time - timeFinishedSliding) > 2.5f)
                    {
                        fadingGraphicsAlphaValue = Mathf.Max(fadingGraphicsAlphaValue - Time.deltaTime, 0);
                        for (int i = 0; i < graphicsToFadeSecondPhase.Length; i++)
                        {
                            graphicsToFadeSecondPhase[i].color = new Color(graphicsToFadeSecondPhase[i].color.r, graphicsToFadeSecondPhase[i].color.g, graphicsToFadeSecondPhase[i].color.b, fadingGraphicsAlphaValue);
                        }
                        if (fadingGraphicsAlphaValue == 0)
                        {
                            gameObject.SetActive(false);
                            return;
                        }
                    }
                }
            }
        }
    }
}

/*
 * Configures a menu button that starts single-player or skirmish play, and loads the chosen scene
 * when the pointer is released over it. Start reads the flags on IntroScript.Instance (demo,
 * skirmish-only, single-player-only, multiplayer-only) to decide what the button does. Depending
 * on those flags it hides the button, relabels it, turns a single-player button into the skirmish
 * entry, or disables it so that a press opens a web page instead. RefreshActiveState applies the
 * same rules again later, starting from the saved mSkirmishButton. On release, OnPointerUp writes
 * mode, skirmish and level to PlayerPrefs, hides the other buttons, shows the loading overlay and
 * loads a level by build index.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Start and OnPointerUp use GetComponent&lt;Image&gt;() without a null check, so the Image must be
/// present on this object.
/// </summary>
[RequireComponent(typeof(Image))]
public class GoToSingleplayer : MonoBehaviour, IPointerUpHandler
{
    /// <summary>
    /// Stored in PlayerPrefs "mode" as its int value: Easy 0, Normal 1, Hard 2.
    /// </summary>
    public enum ModeType
    {
        Easy,
        Normal,
        Hard
    }

    private Image image;
    private Text text;
    public bool isSkirmish;
    public ModeType mode = ModeType.Easy;
    public Image loadingImage;
    public Text loadingText;
    public GameObject[] singleplayerButtons;

    private bool mPirated = false;
    /// <summary>
    /// Set on the first accepted release so that later releases during loading return early instead
    /// of starting a second load.
    /// </summary>
    private bool loadingLevel = false;
    /// <summary>
    /// When false, a release opens a web page and returns before anything is written or loaded.
    /// </summary>
    private bool mButtonEnabled = true;
    // The button's own isSkirmish, before Start turns a single-player button into the skirmish entry.
    private bool mSkirmishButton;

    void Start()
    {
        // The label is expected on the first child; a button without a child Text would throw
        // here.
        text = transform.GetChild(0).GetComponent<Text>();
        image = GetComponent<Image>();

        mPirated = false;
        mButtonEnabled = true;
        // Copied before any branch below can change isSkirmish, so later refreshes can start again
        // from the button's own setting.
        mSkirmishButton = isSkirmish;

        if (IntroScript.Instance.isDemo)
        {
            // The second clause adds nothing, so in effect this is true whenever mode is not Easy:
            // in the demo, every Normal or Hard button is hidden and disabled, skirmish or not.
            if (mode != ModeType.Easy || (isSkirmish && mode != ModeType.Easy))
            {
                gameObject.SetActive(false);
                image.color = new Color(1, 0.5f, 0.5f);
                // Scales the existing font size by screen width relative to 1920; at 1920 wide the
                // factor is 2.5 × 0.7 = 1.75, so a size of 20 becomes 35.
                text.fontSize = (int)(transform.GetChild(0).GetComponent<Text>().fontSize * (Screen.width / (float)1920 * 2.5f) * 0.7f);
                text.text += "\nPlay in full version at DorvaRix";
                mButtonEnabled = false;
            }
            else if (!isSkirmish)
            {
                // The demo's Easy single-player button becomes the demo entry, and under
                // skirmish-only the same button becomes the skirmish demo.
                text.text = "Play Demo";
                if (IntroScript.Instance.onlySkirmish)
                {
                    text.text = "Play Skirmish Demo";
                    isSkirmish = true;
                }
            }
            else
            {
                // The demo's Easy skirmish button stays visible but disabled, so a press on it
                // opens a web page.
                image.color = new Color(0.91f, 0.434f, 0.133f);
                text.text = "Play full version\nat DorvaRix.com";
                mButtonEnabled = false;
            }
        }
        else if (IntroScript.Instance.onlySkirmish)
        {
            // Under skirmish-only the dedicated skirmish button is hidden and the single-player
            // button takes its role, so only one skirmish entry shows.
            if (isSkirmish)
            {
                gameObject.SetActive(false);
            }
            else
            {
                isSkirmish = true;
            }
        }
        else if (IntroScript.Instance.onlySingleplayer)
        {
            if (isSkirmish)
            {
                gameObject.SetActive(false);
            }
        }
        else if (IntroScript.Instance.onlyMultiplayer)
        {
            // Multiplayer-only hides every button of this kind, skirmish or not.
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// This repeats Start's rules from the button's own isSkirmish and needs the image and text that
    /// Start assigns, so it must only be called after Start.
    /// </summary>
    public void RefreshActiveState()
    {
        // Undoes any earlier conversion to skirmish, so each refresh judges the button from its
        // original setting under the current flags.
        isSkirmish = mSkirmishButton;
        if (IntroScript.Instance.isDemo)
        {
            if (mode != ModeType.Easy || (isSkirmish && mode != ModeType.Easy))
            {
                gameObject.SetActive(false);
                image.color = new Color(1, 0.5f, 0.5f);
                text.fontSize = (int)(transform.GetChild(0).GetComponent<Text>().fontSize * (Screen.width / (float)1920 * 2.5f) * 0.7f);
                text.text += "\nPlay in full version at DorvaRix";
                mButtonEnabled = false;
            }
            else if (!isSkirmish)
            {
                text.text = "Play Demo";
                if (IntroScript.Instance.onlySkirmish)
                {
                    text.text = "Play Skirmish Demo";
                    isSkirmish = true;
                }
            }
            else
            {
                image.color = new Color(0.91f, 0.434f, 0.133f);
                text.text = "Play full version\nat DorvaRix.com";
                mButtonEnabled = false;
            }
        }
        else if (IntroScript.Instance.onlySkirmish)
        {
            if (isSkirmish)
            {
                gameObject.SetActive(false);
            }
            else
            {
                isSkirmish = true;
            }
        }
        else if (IntroScript.Instance.onlySingleplayer)
        {
            if (isSkirmish)
            {
                gameObject.SetActive(false);
            }
        }
        else if (IntroScript.Instance.onlyMultiplayer)
        {
            gameObject.SetActive(false);
        }
    }

    public void OnPointerUp(PointerEventData data)
    {
        // The two checks differ only in which page is opened, chosen by onlySkirmish; in both
        // cases a disabled button returns before loading.
        if (!IntroScript.Instance.onlySkirmish)
        {
            if (mPirated || !mButtonEnabled)
            {
                Application.OpenURL("http://www.dorvarix.com/links/bullet-force.php");
                return;
            }
        }
        if (IntroScript.Instance.onlySkirmish)
        {
            if (mPirated || !mButtonEnabled)
            {
                Application.OpenURL("http://www.dorvarix.com/links/bullet-force-skirmish.php?game");
                return;
            }
        }

        if (loadingLevel)
        {
            return;
        }
        // Set before any work so that the guard above catches every later release.
        loadingLevel = true;

        PlayerPrefs.SetInt("mode", (int)mode);
        PlayerPrefs.SetInt("skirmish", isSkirmish ? 1 : 0);
        PlayerPrefs.SetInt("multiplayer", 0);
        // Keeps the saved level at 7 or more and below the scene count: a stored 3, or a value
        // past the last scene, becomes 7.
        if (PlayerPrefs.GetInt("level") < 7 || PlayerPrefs.GetInt("level") >= Application.levelCount)
        {
            PlayerPrefs.SetInt("level", 7);
        }

        // Every entry must be assigned; a null entry would throw before the level loads.
        for (int i = 0; i < singleplayerButtons.Length; i++)
        {
            singleplayerButtons[i].SetActive(false);
        }

        // Shows the opaque black overlay with white text and fades this button's own image and
        // label to zero alpha.
        loadingImage.color = new Color(0, 0, 0, 1);
        loadingText.color = new Color(1, 1, 1, 1);
        text.color = new Color(1, 1, 1, 0);
        image.color = new Color(1, 1, 1, 0);

        // Frees managed memory and unused assets before the next scene is loaded.
        GC.Collect();
        Resources.UnloadUnusedAssets();
        int level = PlayerPrefs.GetInt("level");
        // A skirmish always loads build index 3; the saved level is still clamped and stored but
        // not used for it.
        if (isSkirmish)
        {
            level = 3;
        }
        UIAudioManager.Instance.PlayClip(UIAudioManager.Instance.SelectSound);
        Application.LoadLevel(level);
    }
}

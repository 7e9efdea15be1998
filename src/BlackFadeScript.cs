/*
 * Drives a full-screen Image overlay that goes from clear to black. Fade raises its alpha from 0
 * to 1 over 1.5 s in UpdateFast, which MethodManager calls. After that window the overlay is
 * cleared as soon as the player exists, has health above 0 and has spawned for the first time.
 * SetColor and Clear jump straight to a colour or to hidden.
 */
using UnityEngine;
using UnityEngine.UI;

public class BlackFadeScript : MonoBehaviour
{
    public static BlackFadeScript Instance;

    Image mImage;
    /// <summary>
    /// Starts past the 1.5 s window, so no fade runs until Fade is called.
    /// </summary>
    private float mTimeSinceFadeStart = 5f;

    bool clear = true;

    void Awake ()
    {
        Instance = this;

        mImage = GetComponent<Image>();
        mImage.color = Color.clear;
    }

    // Use this for initialization
    void Start () 
    {
       MethodManager.singleton.AddMethod(UpdateFast);
    }

    public void Fade ()
    {
        clear = false;
        mImage.color = Color.black;
        mTimeSinceFadeStart = 0f;
        mImage.enabled = true;
    }

    public void SetColor (Color c)
    {
        mImage.color = c;
        // Moves past the fade window so UpdateFast leaves the colour alone; it is still cleared on
        // the next tick if the player is alive and has spawned.
        mTimeSinceFadeStart = 1000f;
        clear = false;
        mImage.enabled = true;
    }

    public void Clear()
    {
        // Skips the work when the overlay is already clear.
        if (clear)
            return;

        mImage.color = Color.clear;
        clear = true;
        mImage.enabled = false;
        mTimeSinceFadeStart = 1000f;
    }

    void OnDestroy()
    {
        if (MethodManager.singleton && MethodManager.singleton.methods.Contains(UpdateFast))
            MethodManager.singleton.RemoveMethod(UpdateFast);
    }

    void UpdateFast()
    {
        if (!gameObject.activeSelf)
            return;

        mTimeSinceFadeStart += Time.deltaTime;    
    
        if (mTimeSinceFadeStart < 1.5f)
        {
            // Linear ramp: at 0.75 s the alpha is 0.5, and at 1.5 s it is fully black.
            float alpha = Mathf.Lerp(0.0f, 1f, mTimeSinceFadeStart / 1.5f);
            mImage.color = new Color(0f, 0f, 0f, alpha);
        }
        else if (GameManager.playerScript && GameManager.playerScript.health > 0 && GameManager.playerScript.hasSpawnedForFirstTime)
        {
            Clear();
        }

        if (mImage.enabled)
        {
            // Hides the Image once it is fully transparent, for example the clear colour set in
            // Awake.
            if (mImage.color.a == 0f)
            {
                mImage.enabled = false;
            }
        }
    }
}

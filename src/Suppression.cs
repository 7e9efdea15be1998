/*
 * Shows a full-screen suppression overlay on the living player. Each Suppress call raises its
 * opacity by 0.45, up to 1. After 3 seconds without a new call, UpdateFast fades the alpha, copies
 * it into suppressedAmount and hides the image once it reaches zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class Suppression : MonoBehaviour
{
    public static Suppression singleton;

    [HideInInspector]
    public float suppressedAmount;

    float timeSinceSuppressed;
    private Image mImage;

    void Awake()
    {
        singleton = this;
        mImage = this.GetComponent<Image>();

        suppressedAmount = 0f;

    }
    void Start()
    {
        MethodManager.singleton.AddMethod(UpdateFast);
    }

    public void Suppress()
    {
        // Calls do nothing without a living player.
        if (GameManager.playerScript != null && GameManager.playerScript.health > 0)
        {
            timeSinceSuppressed = 0f;
            mImage.enabled = true;
            // Two hits give 0.9, and a third clamps to 1.
            suppressedAmount = Mathf.Clamp(suppressedAmount + 0.45f, 0f, 1f);
            mImage.color = new Color(0.7f, 0.7f, 0.7f, suppressedAmount);
        }
    }

    void OnDestroy()
    {
        if (MethodManager.singleton != null && MethodManager.singleton.methods.Contains(UpdateFast))
            MethodManager.singleton.RemoveMethod(UpdateFast);
    }

    void UpdateFast()
    {
        timeSinceSuppressed += Time.deltaTime;

        // Each new Suppress call restarts this 3-second hold.
        if (timeSinceSuppressed > 3)
        {
            if (mImage.color.a > 0f)
            {
                // Fading at 1.5 per second takes full opacity to zero in about 0.67 seconds.
                mImage.color = new Color(0.7f, 0.7f, 0.7f, Mathf.Max(mImage.color.a - (Time.deltaTime*1.5f), 0f));
            }
        }

        // The image alpha is the source of truth, so suppressedAmount follows the fade.
        suppressedAmount = mImage.color.a;

        if (suppressedAmount == 0 && mImage.enabled)
        {
            mImage.enabled = false;
        }
    }

}

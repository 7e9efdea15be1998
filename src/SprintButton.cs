/*
 * Provides an on-screen hold-to-sprint button. Pointer events only set or clear heldDown, and
 * UpdateFast, registered with MethodManager, pushes that state into the player script's sprint
 * flag. SprintButtonToggle decides whether the button is interactive: Start reads it once, and
 * ChangeToggleState applies later changes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class SprintButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public static SprintButton singleton;

    private bool heldDown;
    /// <summary>
    /// Counts UpdateFast calls since the last release. UpdateFast clears the flag only after this
    /// count passes 2, while StopSprinting clears it at once.
    /// </summary>
    private int updatesSinceUp;

    void Awake()
    {
        singleton = this;
    }
    void Start()
    {
        MethodManager.singleton.AddMethod(UpdateFast);

        // Relies on SprintButtonToggle.singleton already being assigned when this Start runs.
        if (!SprintButtonToggle.singleton.isEnabled)
        {
            this.GetComponent<Button>().enabled = false;
            this.GetComponent<GraphicColorExtra>().enabled = false;
        }
    }

    void OnDestroy()
    {
        if (MethodManager.singleton != null && MethodManager.singleton.methods.Contains(UpdateFast))
            MethodManager.singleton.RemoveMethod(UpdateFast);
    }

    void UpdateFast()
    {
        updatesSinceUp++;
        if (GameManager.playerScript && heldDown)
        {
            GameManager.playerScript.isSprintButtonPressed = true;
        }
        if (GameManager.playerScript && updatesSinceUp > 2 && !heldDown)
        {
            GameManager.playerScript.isSprintButtonPressed = false;
        }
    }
    public void OnPointerDown(PointerEventData data)
    {
        // Presses are ignored during HUD editing and while dragging, and GameManager is not told
        // about them.
        if (CustomizeHUDScript.Instance.isEditing || data.dragging)
            return;

        GameManager.Instance.ButtonPressed();

        heldDown = true;
    }

    /// <summary>
    /// Ends sprinting now and restarts the release counter.
    /// </summary>
    public void StopSprinting()
    {
        heldDown = false;
        updatesSinceUp = 0;
        if (GameManager.playerScript)
            GameManager.playerScript.isSprintButtonPressed = false;
    }

    public void OnPointerUp(PointerEventData data)
    {
        StopSprinting();
    }

    public void ChangeToggleState(bool state)
    {
        this.GetComponent<Button>().enabled = state;
        this.GetComponent<GraphicColorExtra>().enabled = state;
    }
}

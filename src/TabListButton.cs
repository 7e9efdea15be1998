/*
 * Provides a hold-to-show scoreboard button for mobile. While it is held, UpdateFast keeps TabList
 * shown, and more than two calls after release it hides the list. On other platforms UpdateFast
 * returns at once, so presses have no effect on the list.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TabListButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    private bool heldDown;
    private int updatesSinceUp;

    public static TabListButton singleton;

    void Awake()
    {
        singleton = this;
    }
    void Start()
    {
        MethodManager.singleton.AddMethod(UpdateFast);
    }
    void OnDestroy()
    {
        if (MethodManager.singleton != null && MethodManager.singleton.methods.Contains(UpdateFast))
            MethodManager.singleton.RemoveMethod(UpdateFast);
    }
    void UpdateFast()
    {
        if (!GameManager.mobile)
        {
            return;
        }

        // The counter gives a short delay after release before the list is hidden.
        updatesSinceUp++;
        if (heldDown)
        {
            TabList.Instance.show(true);
        }
        if (updatesSinceUp > 2 && !heldDown)
        {
            TabList.Instance.show(false);
        }
    }
    public void OnPointerDown(PointerEventData data)
    {
        heldDown = true;
        GameManager.Instance.ButtonPressed();
    }
    public void OnPointerUp(PointerEventData data)
    {
        // Releases during HUD editing are ignored. heldDown then stays true, and the list stays
        // shown until a later release.
        if (CustomizeHUDScript.Instance.isEditing)
            return;

        heldDown = false;
        updatesSinceUp = 0;
    }
}

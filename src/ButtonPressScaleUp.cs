/*
 * Grows a UI element toward pressedScale while a pointer holds it down and eases it back to normal
 * size on release. buttonPressed fires only on release.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class ButtonPressScaleUp : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    RectTransform rt;

    Vector3 targetScale = Vector3.one;

    public float pressedScale = 1.2f;

    public UnityEvent buttonPressed;

    void Awake()
    {
        rt = GetComponent<RectTransform>();
    }

    public void OnPointerUp(PointerEventData data)
    {
        targetScale = Vector3.one;

        buttonPressed.Invoke();
    }

    public void OnPointerDown(PointerEventData data)
    {
        targetScale = Vector3.one * pressedScale;
    }

    void Update ()
    {
        // The factor 23 × deltaTime closes about 38% of the gap per frame at 60 fps; frames longer
        // than about 0.043 s push it past 1, and Lerp clamps it, snapping to the target.
        rt.localScale = Vector3.Lerp(rt.localScale, this.targetScale, Time.deltaTime * 23f);
    }
}

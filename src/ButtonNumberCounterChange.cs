/*
 * When a press on this UI element is released, adds increment to the linked NumberCounter; a
 * negative increment lowers it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ButtonNumberCounterChange : MonoBehaviour, IPointerUpHandler
{
    public NumberCounter counter;
    public int increment = 1;

    public void OnPointerUp (PointerEventData data)
    {
        counter.IncreaseBy(increment);
    }
}

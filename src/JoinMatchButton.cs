/*
 * On a click that is not a drag, selects this button's room on the menu, then tints itself green
 * after the menu has reset every button's color.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class JoinMatchButton : MonoBehaviour, IPointerUpHandler
{
    public long matchNetworkID;
    public string matchName;

    public void OnPointerUp(PointerEventData data)
    {
        if (!data.dragging)
        {
            CustomMatchMakerUI.Instance.SetSelectedMatchName(matchName);
            GetComponent<Image>().color = new Color(0.2f, 0.65f, 0.2f, 0.8f);
        }
    }
}

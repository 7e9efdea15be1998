/*
 * Throw button for the local player's grenade: a release calls
 * GameManager.playerScript.throwGrenade unless the HUD is being edited or the pointer was
 * dragging, and in a Gun Game room Start disables its GraphicColorExtra children, inactive ones
 * included.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class GrenadeButton : MonoBehaviour, IPointerUpHandler {

	// Use this for initialization
	void Start () {
        if (PhotonNetwork.inRoom)
        {
            string modeName = (string)PhotonNetwork.room.customProperties["modeName"];
            if (modeName == "Gun Game")
            {
                GraphicColorExtra[] children = GetComponentsInChildren<GraphicColorExtra>(true);
                foreach(var item in children)
                {
                    item.enabled = false;
                }
            }
        }
	}

    public void OnPointerUp(PointerEventData data)
    {
        if (CustomizeHUDScript.Instance.isEditing || data.dragging)
        {
            return;
        }
        GameManager.Instance.ButtonPressed();
        GameManager.playerScript.throwGrenade();
    }
}

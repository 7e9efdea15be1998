/*
 * Opens the chat input from a pointer release, and only in multiplayer games.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ChatButton : MonoBehaviour, IPointerUpHandler
{
    public static ChatButton singleton;

    void Awake()
    {
        singleton = this;
    }

    void Start()
    {
        if (!GameManager.multiplayer)
        {
            // Outside multiplayer, the image is hidden and the Button is disabled.
            gameObject.GetComponent<Image>().enabled = false;
            gameObject.GetComponent<Button>().enabled = false;
        }
    }

    public void OnPointerUp(PointerEventData data)
    {
        // Releases during HUD editing or at the end of a drag do nothing, so moving the button
        // never opens chat.
        if (CustomizeHUDScript.Instance.isEditing || data.dragging)
            return;

        GameManager.Instance.ButtonPressed();
        
        Chatbox.Instance.activateInput ();
    }
}

/*
 * Keeps a fixed stack of chat lines on screen along with the input field used to type new ones.
 * Each new message shifts every line one slot toward the start of the ChatboxItem array and lands
 * in the last slot. The background is then resized to reach the highest line still showing.
 * UpdateFast is registered with MethodManager in Start and removed in OnDestroy; while
 * GameManager.multiplayer is set, it opens the field on T, tracks whether the player is typing and
 * closes the field on Escape. Submitted text goes to the lobby player in the MultiplayerScene and
 * to the local player script elsewhere.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Chatbox : MonoBehaviour {
    /// <summary>
    /// Holds the most recently awoken Chatbox; ChatboxItem calls UpdateBackgroundHeight through it.
    /// </summary>
    public static Chatbox Instance;
    public bool isTyping;
    public bool alwaysShowField;
    public GraphicColorExtra chatboxBackground;
    public Transform content;
    public InputField field;
    private ChatboxItem[] items;

    void Awake() {
        Instance = this;
        // Outside the MultiplayerScene the field starts hidden, though Start shows it again when
        // alwaysShowField is set.
        if (SceneManager.GetActiveScene().name == "MultiplayerScene") {

        } else {
            field.gameObject.SetActive(false);
        }
    }

    void Start() {
        MethodManager.singleton.AddMethod(UpdateFast);
        // Items come back in hierarchy order, and RawShowMessage treats the last one as the newest
        // slot.
        items = transform.GetComponentsInChildren<ChatboxItem>();
        for (int i = 0; i < items.Length; i++) {
            // Clearing each item with an empty string also marks it as not shown, so the
            // UpdateBackgroundHeight call below counts no lines.
            items[i].updateText(string.Empty, Color.white);
        }

        if (alwaysShowField) {
            field.gameObject.SetActive(true);
        }

        UpdateBackgroundHeight();
    }

    public void activateInput() {
        // Re-activation is skipped while the field already has focus.
        if (!field.isFocused) {
            field.gameObject.SetActive(true);
            field.ActivateInputField();
        }
    }

    void OnDestroy() {
        if (MethodManager.singleton && MethodManager.singleton.methods.Contains(UpdateFast)) {
            MethodManager.singleton.RemoveMethod(UpdateFast);
        }
    }

    public void deactivateInput() {
        // With alwaysShowField the field keeps its text and stays open; SelfSubmitMessage still
        // clears isTyping before calling this.
        if (alwaysShowField) return;
        // In the lobby scene the field stays visible and only its text is cleared; in other scenes
        // it is hidden.
        if (SceneManager.GetActiveScene().name == "MultiplayerScene") {
            field.text = string.Empty;
            field.DeactivateInputField();
        } else {

            field.DeactivateInputField();
            field.gameObject.SetActive(false);
        }
    }

    public void SelfSubmitMessage(string msg) {
        // Empty input sends nothing, but it still ends typing and closes the field.
        if (msg.Length > 0) {
            if (SceneManager.GetActiveScene().name == "MultiplayerScene") {

                if (LobbyPlayer.singleton) {
                    LobbyPlayer.singleton.SendChatMessage(msg, Color.white);
                }


            } else {
                GameManager.playerScript.SendChatMessage(msg, Color.white);

            }
        }
        isTyping = false;
        deactivateInput();
    }

    public void RawShowMessage(string text, Color color) {
        // items is filled in Start, so messages arriving before then are dropped.
        if (items == null) {
            return;
        }
        // For example, with 4 items slot 0 takes slot 1's text, color and age, slot 1 takes slot
        // 2's, and slot 2 takes slot 3's, so the old text in slot 0 is lost.
        for (int i = 1; i < items.Length; i++) {
            items[i - 1].updateText(items[i].getTextString(), items[i].GetTextColor());
            items[i - 1].timeSinceTextUpdated = items[i].timeSinceTextUpdated;
        }
        // Passing true resets the newest item's age to zero, which restarts its own fade timer.
        items[items.Length - 1].updateText(text, color, true);
        UpdateBackgroundHeight();
    }

    public void UpdateBackgroundHeight() {
        // The height starts at the background's own world y, so with no visible lines the
        // resulting size becomes zero.
        float height = chatboxBackground.rectTransform.position.y;
        for (int i = 0; i < items.Length; i++) {
            if (items[i].textShown) {
                if (items[i].topPosition.position.y > height) {
                    height = items[i].topPosition.position.y;
                }
            }
        }

        float diff = height - chatboxBackground.rectTransform.position.y;
        // The world-space gap is turned into canvas reference units by dividing it by
        // Screen.height over the CanvasScaler reference height; a gap of 200 on a 1440-high screen
        // with a 720 reference gives a height of 100.
        float sizeDif = diff / (Screen.height / transform.root.GetComponent<CanvasScaler>().referenceResolution.y);

        chatboxBackground.rectTransform.sizeDelta = new Vector2(chatboxBackground.rectTransform.sizeDelta.x, sizeDif);
    }

    public void ShowMessage(string username, string text, Color color) {
        RawShowMessage(username + ": " + text, color);
    }

    void UpdateFast() {
        if (!GameManager.multiplayer) return;
        if (Input.GetKeyUp(KeyCode.T)) {
            activateInput();
        } 

        // While the field is active, isTyping follows the field's focus every frame.
        if (field.gameObject.activeSelf) {
            isTyping = field.isFocused;

            if (isTyping && Input.GetKeyUp(KeyCode.Escape)) {
                deactivateInput();
            }
        } else {
            isTyping = false;
        }
    }
}

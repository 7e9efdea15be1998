/*
 * Holds one chat line: the text graphic on its first child, plus an age timer that hides the line
 * after timeToShow seconds (15 normally, 9999 in the MultiplayerScene). Chatbox reads and writes
 * lines through getTextString, GetTextColor and updateText, and each timed hide calls
 * Chatbox.Instance.UpdateBackgroundHeight.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ChatboxItem : MonoBehaviour {
    private GraphicColorExtra text;
    public float timeSinceTextUpdated;
    public RectTransform topPosition;

    [HideInInspector]
    public bool textShown;

    private Image background;
    private float timeToShow;

    void Awake() {
        // The text is fetched in Awake so it is ready when Chatbox calls updateText from its
        // Start.
        text = transform.GetChild(0).GetComponent<GraphicColorExtra>();
    }

    void Start() {
        GetComponent<RectTransform>().localScale = Vector3.one;
        timeToShow = 15;
        if (SceneManager.GetActiveScene().name == "MultiplayerScene") {
            timeToShow = 9999;
        }
        MethodManager.singleton.AddMethod(UpdateFast);
    }

    public string getTextString() {
        return text.text;
    }

    public Color GetTextColor() {
        return text.color;
    }

    void OnDestroy() {
        if (MethodManager.singleton && MethodManager.singleton.methods.Contains(UpdateFast)) {
            MethodManager.singleton.RemoveMethod(UpdateFast);
        }
    }

    public void updateText(string txt, Color color, bool changed = false) {
        textShown = true;
        // An empty string marks the line hidden; any other text marks it shown.
        if (txt == string.Empty) {
            textShown = false;
        }
        // Only new messages reset the age, while lines shifted by Chatbox keep the age copied from
        // their neighbour.
        if (changed) {
            timeSinceTextUpdated = 0;
        }
        text.text = txt;
        text.color = color;
    }

    void UpdateFast() {
        timeSinceTextUpdated += Time.deltaTime;
        // The textShown check stops the line from being cleared and the background resized again
        // every frame after it has timed out.
        if (timeSinceTextUpdated > timeToShow && textShown) {
            text.text = string.Empty;
            textShown = false;
            Chatbox.Instance.UpdateBackgroundHeight();
        }
    }

}

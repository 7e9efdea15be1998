/*
 * Hides this UI element's graphic, text and button when it should not show.
 */
using UnityEngine;

public class OnlyVisibleOnMobile : MonoBehaviour {

  public bool invert;

  bool mMobile;

  void Start() {
    // mMobile starts true on every platform, so only invert can turn it off, and the macOS editor
    // forces it back on.
    mMobile = true;
    if (invert) {
      mMobile = !mMobile;
    }
    if (Application.platform == RuntimePlatform.OSXEditor) {
      mMobile = true;
    }
    if (!mMobile) {
      GraphicColorExtra img = GetComponent<GraphicColorExtra>();
      if (img) {
        img.enabled = false;
      } else {
        UnityEngine.UI.Image image = GetComponent<UnityEngine.UI.Image>();
        if (image) {
          image.enabled = false;
        }
        UnityEngine.UI.Text text = GetComponent<UnityEngine.UI.Text>();
        if (text) {
          text.enabled = false;
        }
      }
      // The button is disabled whichever graphic was found.
      UnityEngine.UI.Button button = GetComponent<UnityEngine.UI.Button>();
      if (button) {
        button.enabled = false;
      }
    }
  }
}

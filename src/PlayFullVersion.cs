/*
 * Keeps the button only when the saved level is at least 7 and the demo flag is 1, otherwise
 * deactivating it; releasing it opens an external web page.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PlayFullVersion : MonoBehaviour, IPointerUpHandler {
    bool mButtonEnabled;

    void Start()
    {
        if(PlayerPrefs.GetInt("level") >= 7 && PlayerPrefs.GetInt("demo") == 1)
        { // Only available after reaching level 7 in demo
            mButtonEnabled = true;
        }
        if(!mButtonEnabled)
        {
            gameObject.SetActive(false);
        }
    }

    public void OnPointerUp(PointerEventData data)
    {
        if (mButtonEnabled)
        {
            Application.OpenURL("http://www.gameportal.example/links/bullet-force.php");
        }
    }
}

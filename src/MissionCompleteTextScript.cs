/*
 * On start, swaps the label for a full-version message once a demo player has reached level 7.
 */
using UnityEngine;
using UnityEngine.UI;

public class MissionCompleteTextScript : MonoBehaviour {

  Text mText;
  // Use this for initialization
  void Start () {
    mText = GetComponent<Text>();
    if (PlayerPrefs.GetInt("level") >= 7 && PlayerPrefs.GetInt("demo") == 1) {
      mText.text = "PLAY THE FULL VERSION AT GAMESTUDIO.EXAMPLE";
    }
  }
	
}

/*
 * Swaps a UI Text's string for the translation that matches the saved "language" preference, once
 * at Start.
 */
using UnityEngine;
using UnityEngine.UI;


public class ChangeTextForLanguage : MonoBehaviour
{
    public string chinese;
    public string russian;
    public string japanese;
    public string spanish;
    public string hindi;

    void Start () 
    {
		// Needs a Text component on the same object.
		Text text = GetComponent<Text>();
        string language = PlayerPrefs.GetString("language");


        

        // The value is lower-cased first, so "Russian" and "RUSSIAN" both match. "english" or any
        // unknown value leaves the text as set in the scene.
        switch (language.ToLower())
        {
            //English
            case "english": break;
            //Chinese
            case "chinese":
                text.text = chinese;
                break;
            //Russian
            case "russian":
                text.text = russian;
                break;
            //Japanese
            case "japanese":
                text.text = japanese;
                break;
            //Spanish
            case "spanish":
                text.text = spanish;
                break;
            //Hindi
            case "hindi":
                text.text = hindi;
                break;

        }
      
    }

}

/*
 * Keeps a Dropdown and the saved "language" preference in step. On Awake the stored name is read,
 * with "english" saved first if nothing is stored, and is turned into a dropdown index. SetValue
 * turns a chosen index back into a name and saves it. Both methods use the same order, english
 * through japanese at indices 0 to 5.
 */
using UnityEngine;
using UnityEngine.UI;

public class LanguageOptions : MonoBehaviour {

    // list of dropdowns
    Dropdown dropdownList;

    void Awake()
    {
        dropdownList = GetComponent<Dropdown>();
        // set based in what the player has chosen
        string language = PlayerPrefs.GetString("language");
        if (language == string.Empty)
        {
            // default to english if no language preference has been set
            language = "english";
            PlayerPrefs.SetString("language", language);
        }

        int index = 0;
        // Matching is on the lower-cased name, so a saved "English" still selects index 0.
        switch (language.ToLower())
        {
            case "english":
                index = 0;
                break;
            case "chinese":
                index = 1;
                break;
            case "spanish":
                index = 2;
                break;
            case "russian":
                index = 3;
                break;
            case "hindi":
                index = 4;
                break;
            case "japanese":
                index = 5;
                break;
            default:
                index = 2;
                break;
        }
        // Setting value moves the dropdown to that option.
        dropdownList.value = index;
    }

    // set for the selected dropdown
    public void SetValue(int index)
    {
        string language = "";
        // Index 3, for instance, saves "russian", and any index outside 0 to 5 saves "english".
        switch (index)
        {
            case 0:
                language = "english";
                break;
            case 1:
                language = "chinese";
                break;
            case 2:
                language = "spanish";
                break;
            case 3:
                language = "russian";
                break;
            case 4:
                language = "hindi";
                break;
            case 5:
                language = "japanese";
                break;
            default:
                language = "english";
                break;
        }
        // The preference is written on every call, even when the name has not changed.
        PlayerPrefs.SetString("language", language);
    }
}

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Selects the saved language in the dropdown and saves new choices. Dropdown entry order must
/// match the index-to-name mapping in both Awake and SetValue.
/// </summary>
public class LanguageOptions : MonoBehaviour {

    // list of dropdowns
    Dropdown dropdownList;

    void Awake()
    {
        dropdownList = GetComponent<Dropdown>();
        // set based in what the player has chosen
        string language = PlayerPrefs.GetString("language");
        // PlayerPrefs.GetString returns an empty string when the key has never been written.
        if (language == string.Empty)
        {
            // default to english if no language preference has been set
            language = "english";
            // Saving the default right away means later reads of "language" find a stored value.
            PlayerPrefs.SetString("language", language);
        }

        int v = 0;
        // Lowercasing lets a stored name like "English" match too.
        switch (language.ToLower())
        {
            case "english":
                v = 0;
                break;
            case "chinese":
                v = 1;
                break;
            case "spanish":
                v = 2;
                break;
            case "russian":
                v = 3;
                break;
            case "hindi":
                v = 4;
                break;
            case "japanese":
                v = 5;
                break;
            default:
                v = 2;
                break;
        }
        dropdownList.value = v;
    }

    // set for the selected dropdown
    public void SetValue(int v)
    {
        string l = "";
        // Indices 0 to 5 map to the same names Awake reads. Any other index stores "english".
        switch (v)
        {
            case 0:
                l = "english";
                break;
            case 1:
                l = "chinese";
                break;
            case 2:
                l = "spanish";
                break;
            case 3:
                l = "russian";
                break;
            case 4:
                l = "hindi";
                break;
            case 5:
                l = "japanese";
                break;
            default:
                l = "english";
                break;
        }
        PlayerPrefs.SetString("language", l);
    }
}

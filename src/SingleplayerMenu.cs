/*
 * Fills the singleplayer menu with rank, money and next map name, after clamping the saved level
 * to a usable scene index.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;

public class SingleplayerMenu : MonoBehaviour
{

    public UnityEngine.UI.Text rankText;
    public UnityEngine.UI.Text moneyText;
    public UnityEngine.UI.Text nextMapText;

    public List<string> scenesInOrder;

    // Use this for initialization
    void Start()
    {
        rankText.text = "RANK: " + XPManager.singleton.GetRank(XPManager.singleton.GetXP());
        moneyText.text = "MONEY: $" + ObscuredPrefs.GetInt(CreditsManager.creditsPrefsKey);


        // Values below 7 or at least the build scene count reset to 7; the level then indexes
        // scenesInOrder, which must be long enough.
        if (PlayerPrefs.GetInt("level") < 7 || PlayerPrefs.GetInt("level") >= Application.levelCount)
            PlayerPrefs.SetInt("level", 7);

        string nextSceneName = scenesInOrder[PlayerPrefs.GetInt("level")];

        nextMapText.text = "NEXT MAP: " + nextSceneName;
  
    }

}

/*
 * Holds the local player's throwable count for the HUD: setGrenadesLeft stores it in an
 * ObscuredInt and writes it to the label, and SetType picks the icon for a frag, flashbang, smoke
 * grenade or throwing knife and copies it to the throw button.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;

public class GrenadesLeft : MonoBehaviour {

    public static GrenadesLeft Instance;

    public Image grenadeImage;
    public Image grenadeButtonImage;
    ObscuredInt grenadesLeft;
    public Text grenadesLeftText;

    public Sprite m67Frag;
    public Sprite m84Flashbang;
    public Sprite m18SmokeGrenade;
    public Sprite throwingKnifeSprite;

    void Awake()
    {
        Instance = this;
    }

    public void SetType(PlayerScript.WeaponType t)
    {
        if (t == PlayerScript.WeaponType.M67FRAG)
        {
            grenadeImage.sprite = m67Frag;
        }
        else if (t == PlayerScript.WeaponType.M84FLASHBANG)
        {
            grenadeImage.sprite = m84Flashbang;
        }
        else if (t == PlayerScript.WeaponType.M18SMOKEGRENADE)
        {
            grenadeImage.sprite = m18SmokeGrenade;
        }
        else if (t == PlayerScript.WeaponType.THROWINGKNIFE)
        {
            grenadeImage.sprite = throwingKnifeSprite;
        }
        // For a type not listed above, the previous sprite stays and is copied to the button
        // again.
        grenadeButtonImage.sprite = grenadeImage.sprite;
    }

    public int getGrenadesLeft()
    {
        return grenadesLeft;
    }

    /// <summary>
    /// The maximum is 3 with the ExtraThrowable perk and 2 otherwise, including when there is no
    /// local player.
    /// </summary>
    public int GetMaxGrenades()
    {
        if (!GameManager.playerScript)
        {
            return 2;
        }
        else
        {
            if (GameManager.playerScript.HasPerk(PerkManager.Perk.ExtraThrowable))
            {
                return 3;
            }
            else
            {
                return 2;
            }
        }
    }

    public void setGrenadesLeft(int amt)
    {
        grenadesLeft = amt;
        grenadesLeftText.text = amt + string.Empty;
    }
}

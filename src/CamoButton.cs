/*
 * One camo choice in the loadout menu. It registers with LoadoutManager on its first Update.
 * RefreshButton reads a per-gun unlock flag from ObscuredPrefs and sets the text colour and
 * unlocked state. That colour is saved as originalTextColor, which DeselectButton restores.
 * SelectButton first has LoadoutManager reset the button colours, then tints this one lime if
 * unlocked or orange-red if locked. The None camo skips the lookup and stays unlocked.
 */
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;

public class CamoButton : MonoBehaviour
{
    public CamoManager.CamoType camoType;

    Text mText;
    string originalText;
    Image mImage;
    Color originalTextColor;

    bool firstUpdate;

    bool unlocked;

	public CamoButton () {}

    void Awake ()
    {
        firstUpdate = false;
        // Expects the label Text on the first child; with no children GetChild throws.
        mText = transform.GetChild(0).GetComponent<Text>();
        mImage = GetComponent<Image>();

        originalText = mText.text;
        originalTextColor = mText.color;

        unlocked = true;
    }

    void Start()
    {
        // Set default camo button color if needed

        if(camoType == CamoManager.CamoType.None)
        {
            mText.color = Color.white;
            // RefreshButton returns early for the default camo, so DeselectButton restores this.
            originalTextColor = mText.color;
        }
    }

    void Update()
    {
        if (!firstUpdate)
        {
            firstUpdate = true;
            // Registration waits for the first Update, so it happens after Awake and Start have
            // run.
            LoadoutManager.Instance.RegisterButton(this);
        }
    }

    public void DeselectButton ()
    {
        mText.color = originalTextColor;
    }

    public void SelectButton ()
    {
        LoadoutManager.Instance.ResetButtonColors();
        
        if (unlocked)
        {
            mText.color = LoadoutManager.limeColor;
        }
        else
        {
            // Orange-red for a locked camo, keeping the text's alpha.
            mText.color = new Color(255f / 255f, 58f / 255f, 0f, originalTextColor.a);
        }
    }

    public void RefreshButton (string gunName)
    {
        if (camoType == CamoManager.CamoType.None)
            return;

        // The key joins the gun name, "_HASCAMO_" and the camo's enum number, so gunName "X" with
        // camo value 3 reads "X_HASCAMO_3"; only a stored 1 counts as unlocked.
        if (ObscuredPrefs.GetInt(gunName + "_HASCAMO_" + (int)camoType) == 1)
        {
            mText.color = Color.white;
            mText.text = originalText;
            unlocked = true;
        }
        else
        {
            mText.color = LoadoutManager.inactiveColor;
            mText.text = originalText;
            unlocked = false;
        }

        originalTextColor = mText.color;
    }
}

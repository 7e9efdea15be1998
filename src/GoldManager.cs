/*
 * Drives the gold shop screen. It shows a loading panel until the gold amount and prices arrive,
 * starts in-app purchases for three fixed tiers, and fills in the current gold and each tier's
 * localized price. The tiers are keyed by amount (500, 1200, 2500): GetProductIDFromAmount maps an
 * amount to a store product id, and BuyGold maps it to a tier method on IAP.singleton. Start and
 * BuyGold first send the player to the Login scene when the saved login id is -1. SetGold hides
 * the loading panel and redraws the labels, and BoughtGold saves the bought amount before
 * repeating the login call that Start makes.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GoldManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so the most recently awoken instance is the one others reach.
    /// </summary>
    public static GoldManager singleton;
    public GameObject mainContainer;
    public GameObject loading;

    public Text goldAmountText;
    public Text buyTierOneText;
    public Text buyTierTwoText;
    public Text buyTierThreeText;

    /// <summary>
    /// Any amount other than the three tiers gives an empty string.
    /// </summary>
    public static string GetProductIDFromAmount(int amount)
    {
        switch (amount)
        {
            case (500):
                return "com.blayzegames.iosfps.goldtierone";
            case (1200):
                return "com.blayzegames.iosfps.goldtiertwo";
            case (2500):
                return "com.blayzegames.iosfps.goldtierthree";
            default:
                return string.Empty;
        }
    }

    void Awake()
    {
        singleton = this;
        ShowLoading();
    }

    void Start()
    {
        if(ObscuredPrefs.GetInt("loginID") == -1)
        {
            SceneManager.LoadScene("Login");
            return;
        }

        AS_CanvasUI.singleton.OnSuccessfulLogin(ObscuredPrefs.GetInt("loginID"), false);
    }

    void ShowLoading()
    {
        mainContainer.SetActive(false);
        loading.SetActive(true);
    }

    public void BuyGold(int amount)
    {
        if (ObscuredPrefs.GetInt("loginID") == -1)
        {
            SceneManager.LoadScene("Login");
            return;
        }

        // An unknown amount returns at the default case; the loading panel only appears when the
        // IAP call reports that a purchase started.
        bool startedPurchase = false;
        switch (amount)
        {
            case (500):
                startedPurchase = IAP.singleton.BuyGoldTierOne();
                break;
            case (1200):
                startedPurchase = IAP.singleton.BuyGoldTierTwo();
                break;
            case (2500):
                startedPurchase = IAP.singleton.BuyGoldTierThree();
                break;
            default:
                return;
        }

        if(startedPurchase)
        {
            ShowLoading();
        }
    }

    public void SetGold(int amount)
    {
        //Can be stopping here, so update the shop page even if it stopped to ensure we have the right amount
        StopLoading();

        // The "n0" format adds group separators and no decimals, so 12500 shows as "12,500" in
        // cultures that use a comma, followed by a new line and GOLD.
        goldAmountText.text = string.Format("{0:n0}", amount) + "\nGOLD";

        for (int i = 0; i < 3; i++)
        {
            int amountToWorkWith = 500;

            switch (i)
            {
                case (0):
                    amountToWorkWith = 500;
                    break;
                case (1):
                    amountToWorkWith = 1200;
                    break;
                case (2):
                    amountToWorkWith = 2500;
                    break;
                default:
                    amountToWorkWith = 500;
                    break;
            }

            string productID = GetProductIDFromAmount(amountToWorkWith);
            // The result of GetProductWithID is used directly, so IAP must know all three product
            // ids before SetGold runs.
            ProductMetadata metaData = IAP.singleton.GetProductWithID(productID).metadata;

            switch (amountToWorkWith)
            {
                case (500):
                    buyTierOneText.text = "BUY " + amountToWorkWith + " GOLD\n(" + metaData.localizedPriceString + ")";
                    break;
                case (1200):
                    buyTierTwoText.text = "BUY " + amountToWorkWith + " GOLD\n(" + metaData.localizedPriceString + ")";
                    break;
                case (2500):
                    buyTierThreeText.text = "BUY " + amountToWorkWith + " GOLD\n(" + metaData.localizedPriceString + ")";
                    break;
            }
        }
    }

    public void StopLoading()
    {
        loading.SetActive(false);
        mainContainer.SetActive(true);
    }

    public void BoughtGold(int amount)
    {
        // The amount is saved under "goldtoadd" before the same call Start makes is repeated with
        // the saved login id.
        ObscuredPrefs.SetInt("goldtoadd", amount);
        AS_CanvasUI.singleton.OnSuccessfulLogin(ObscuredPrefs.GetInt("loginID"), false);
    }
}

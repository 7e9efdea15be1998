/*
 * Exchanges gold for credits on a store screen. BuyCredits checks the price against
 * LoadoutManager's gold, stores the negative price under goldtoadd in ObscuredPrefs, shows a
 * loading view and calls AS_CanvasUI.OnSuccessfulLogin. FinishedBuyingCredits is then needed to
 * hide the loading view and add the pending amount to the player's money.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine.UI;

public class CreditsManager : MonoBehaviour {
    public static CreditsManager singleton;
    public GameObject mainContainer;
    public GameObject loading;
    public GameObject getMoreGold;

    private ObscuredInt newCreditsPending = 0;

    /// <summary>
    /// Mobile builds read credits from a different prefs key than other platforms.
    /// </summary>
    public static string creditsPrefsKey {
        get {
            if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android) {
                return "betamoney";
            } else {
                return "money";
            }
        }
    }

    public static int GetPriceOfCredits(int amount) {
        // Only 5000, 20000 and 50000 have their own prices; any other amount costs 1000, the same
        // as 50000.
        switch (amount) {
            case 5000:
                return 120;
            case 20000:
                return 450;
            case 50000:
                return 1000;
            default:
                return 1000;
        }
    }

    void Awake() {
        singleton = this;
        // A stored loginID of -1 sends the player to the Login scene.
        if (ObscuredPrefs.GetInt("loginID") == -1) {
            SceneManager.LoadScene("Login");
        }
    }

    void ShowLoading() {
        mainContainer.SetActive(false);
        loading.SetActive(true);
        LoadoutManager.Instance.sidebar.SetActive(false);
    }

    void StopLoading() {
        mainContainer.SetActive(true);
        loading.SetActive(false);
        LoadoutManager.Instance.sidebar.SetActive(true);
    }

    public void BuyCredits(int amount) {
        int price = GetPriceOfCredits(amount);
        // Gold may be spent down to exactly zero; otherwise the get-more-gold prompt is shown and
        // nothing is charged.
        if (LoadoutManager.Instance.goldAmount - price >= 0) {
            ShowLoading();
            ObscuredPrefs.SetInt("goldtoadd", -price);
            AS_CanvasUI.singleton.OnSuccessfulLogin(ObscuredPrefs.GetInt("loginID"), false);
            // The amount is held until FinishedBuyingCredits, and a second purchase before then
            // replaces it.
            newCreditsPending = amount;
        } else {
            getMoreGold.SetActive(true);
        }
    }

    public void FinishedBuyingCredits() {
        StopLoading();
        LoadoutManager.Instance.AddMoney(newCreditsPending);
        // It is zeroed so that a repeated call passes 0 to AddMoney.
        newCreditsPending = 0;
    }
    
}

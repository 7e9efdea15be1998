/*
 * Shows the guest-login button only to players whose saved name is empty or starts with "Guest",
 * and hides it once such a player has at least two recorded guest games.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GuestLogin : MonoBehaviour {

    public GameObject expiredGuestPopup;

    private bool expired = false;

    void Start ()
    {
        if (ObscuredPrefs.GetString("username").StartsWith("Guest") || ObscuredPrefs.GetString("username") == string.Empty)
        {
            int guestPlays = ObscuredPrefs.GetInt("GamesPlayedAsGuest");
            if (guestPlays >= 2)
            {
                expired = true;
                gameObject.SetActive(false);
                // The expiry popup appears only for a name starting with "Guest", not for an empty
                // name.
                if (ObscuredPrefs.GetString("username").StartsWith("Guest"))
                {
                    expiredGuestPopup.SetActive(true);
                }
            }
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    public void LoginAsGuest()
    {
        if (expired)
        {
            return;
        }

        // Integer Random.Range excludes its upper bound, so names run from "Guest200" to
        // "Guest99999".
        ObscuredPrefs.SetString("username", "Guest" + Random.Range(200, 100000));
        SceneManager.LoadScene("MultiplayerScene");
    }
}

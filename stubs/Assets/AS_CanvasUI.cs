// Stand-in for the account system's AS_CanvasUI: the login canvas (asks the account server, keeps the login for the game) whose OnSuccessfulLogin the game calls to sync the account.
using System.Collections;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class AS_CanvasUI : MonoBehaviour
{
	public static AS_CanvasUI singleton;

	/// <summary>The account id of the last login the game reported.</summary>
	public int loginID = -1;

	public InputField usernameField;
	public InputField passwordField;
	/// <summary>Where the canvas tells the player why a login did not go through.</summary>
	public Text messageText;

	void Awake()
	{
		singleton = this;
	}

	/// <summary>The login button: asks the account server (which makes the account on its first login), then keeps the
	/// login in ObscuredPrefs where the game reads it and opens the lobby.</summary>
	public void Login()
	{
		StartCoroutine(LoginRequest(usernameField.text, passwordField.text));
	}

	IEnumerator LoginRequest(string username, string password)
	{
		if (username == string.Empty || password == string.Empty)
		{
			messageText.text = "ENTER A USERNAME AND A PASSWORD";
			yield break;
		}
		messageText.text = "LOGGING IN...";
		WWWForm form = new WWWForm();
		form.AddField("username", username);
		form.AddField("password", AS_Methods.Hash(password));
		WWW www = new WWW(AS_Credentials.phpScriptsLocation + "/login.php", form);
		yield return www;

		int id;
		if (www.error != null)
		{
			messageText.text = "CANNOT REACH THE SERVER";
		}
		else if (!int.TryParse(www.text, out id))
		{
			messageText.text = (www.text.StartsWith("error: ") ? www.text.Substring(7) : www.text).ToUpperInvariant();
		}
		else
		{
			messageText.text = string.Empty;
			ObscuredPrefs.SetInt("loginID", id);
			ObscuredPrefs.SetString("username", username);
			ObscuredPrefs.SetString("password", password);
			SceneManager.LoadScene("MultiplayerScene");
		}
	}

	public void OnSuccessfulLogin(int id, bool firstLogin)
	{
		loginID = id;
	}
}

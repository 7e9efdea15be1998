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
		StartCoroutine(SyncGoldAndCases(id));
	}

	// Sends the pending gold and case changes ("goldtoadd", "casestoadd") to the account server, which makes both or
	// neither; clears them once it answers, and hands the account's gold and cases to what waits for them. A request that
	// fails keeps them pending for the next login sync.
	System.Collections.IEnumerator SyncGoldAndCases(int id)
	{
		int goldToAdd = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("goldtoadd");
		int casesToAdd = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("casestoadd");
		WWWForm form = new WWWForm();
		form.AddField("id", id.ToString());
		form.AddField("username", CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("username"));
		form.AddField("password", AS_Methods.Hash(CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("password")));
		form.AddField("goldtoadd", goldToAdd.ToString());
		form.AddField("casestoadd", casesToAdd.ToString());
		WWW www = new WWW(AS_Credentials.phpScriptsLocation + "/updategoldandcases.php", form);
		yield return www;

		string[] answer = www.error == null ? www.text.Split(' ') : new string[0];
		int gold = 0, cases = 0;
		if (answer.Length != 3 || (answer[0] != "ok" && answer[0] != "notenough") || !int.TryParse(answer[1], out gold) || !int.TryParse(answer[2], out cases))
		{
			Debug.Log("Gold and cases not synced: " + (www.error ?? www.text));
			yield break;
		}
		// A change queued while this one was on its way stays pending.
		if (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("goldtoadd") == goldToAdd) CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("goldtoadd", 0);
		if (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("casestoadd") == casesToAdd) CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("casestoadd", 0);
		bool taken = answer[0] == "ok";
		if (!taken) Debug.Log("Not enough gold or cases: the change was refused");

		if (GoldManager.singleton) GoldManager.singleton.SetGold(gold);
		if (LoadoutManager.Instance) LoadoutManager.Instance.SetGold(gold);
		// Credits bought with gold are granted only once the gold is taken; a case whose opening was refused stays shut.
		if (taken && CreditsManager.singleton) CreditsManager.singleton.FinishedBuyingCredits();
		if ((taken || casesToAdd >= 0) && CamoCaseManager.singleton) CamoCaseManager.singleton.SetCases(cases);
	}
}

// Stand-in for the account system's AS_CanvasUI: the login canvas whose OnSuccessfulLogin the game calls to sync the account.
using UnityEngine;

public class AS_CanvasUI : MonoBehaviour
{
	public static AS_CanvasUI singleton;

	/// <summary>The account id of the last login the game reported.</summary>
	public int loginID = -1;

	void Awake()
	{
		singleton = this;
	}

	public void OnSuccessfulLogin(int id, bool firstLogin)
	{
		loginID = id;
	}
}

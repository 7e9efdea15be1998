// Stand-in for the account system's AS_Credentials: where its web scripts are (the account server stand-in here).
using System;
using UnityEngine;

public static class AS_Credentials
{
	/// <summary>The setting AS_PHP_SCRIPTS_LOCATION first (the README points it at this machine), then the saved address.</summary>
	public static string phpScriptsLocation
	{
		get { return Environment.GetEnvironmentVariable("AS_PHP_SCRIPTS_LOCATION") ?? PlayerPrefs.GetString("AS_PhpScriptsLocation"); }
	}
}

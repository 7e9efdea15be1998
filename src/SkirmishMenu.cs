/*
 * Collects skirmish settings from menu controls and saves each to PlayerPrefs as soon as it
 * changes. LoadMap then marks the session as skirmish and not multiplayer, runs garbage collection
 * and unloads unused assets, and loads the chosen scene by name.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SkirmishMenu : MonoBehaviour {

	public Dropdown mapList;
	public Slider enemySlider;
	public Text killsText;
	public Text enemiesText;
	public Text alliesText;

	/// <summary>
	/// Scene name used by LoadMap. It stays "Woods" unless a dropdown pick replaces it.
	/// </summary>
	private string mapToLoad = "Woods"; 

	void Start () {
		SetKillsToWin(50);
		SetEnemies(6);
		SetAllies(3);
	}

	/// <summary>
	/// Slider callbacks pass floats, and the value is cut to an int for both storage and label, so
	/// 49.9 is stored and shown as 49.
	/// </summary>
	public void SetKillsToWin(float killsToWin) {
		PlayerPrefs.SetInt("killstowin", (int)killsToWin);
		killsText.text = (int)killsToWin + " KILLS";
	}

	public void SetEnemies(float enemies) {
		PlayerPrefs.SetInt("maxenemies", (int)enemies);
		enemiesText.text = (int)enemies + " ENEMIES";
		enemySlider.value = enemies;
	}

	public void SetAllies(float allies) {
		PlayerPrefs.SetInt("maxallies", (int)allies);
		alliesText.text = (int)allies + " ALLIES";
		// Only exactly one ally gets the singular label, so zero reads "0 ALLIES".
		if (allies == 1f) {
			alliesText.text = (int)allies + " ALLY";
		}
	}

	public void SetMapToLoadWithIndex(int i) {
		mapToLoad = mapList.options[i].text;
	}

	public void LoadMap() {
		PlayerPrefs.SetInt ("skirmish", 1);
		PlayerPrefs.SetInt ("multiplayer", 0);
		GC.Collect ();
		Resources.UnloadUnusedAssets ();
		Application.LoadLevel (mapToLoad);
	}
}

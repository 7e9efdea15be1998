/*
 * Sets the attached Text label on start: a kills-to-win count in skirmish, otherwise blank;
 * single-player non-skirmish also swaps GameManager's enemies-remaining label for this object's
 * child label.
 */
using UnityEngine;
using UnityEngine.UI;

public class EnemiesRemainingSkirmish : MonoBehaviour {

	private Text mText;
	void Start () {
		mText = GetComponent<Text>();
		if (GameManager.isSkirmish) {
            mText.text = string.Empty + GameManager.killsToWin + " KILLS TO WIN";
		} else {
			//show enemies remaining in swarm mode
			mText.text = string.Empty;
			if (!GameManager.multiplayer) {
				transform.GetChild(0).gameObject.SetActive(true);
				GameManager.Instance.enemiesRemainingText.enabled = false;
				GameManager.Instance.enemiesRemainingText.gameObject.SetActive(false);
				GameManager.Instance.enemiesRemainingText = transform.GetChild(0).GetChild(0).GetComponent<Text>();	
			}
		}
		// This runs after both branches, so multiplayer always ends with an empty label, even in
		// skirmish.
		if (GameManager.multiplayer) {
			mText.text = string.Empty;
		}
	}
}

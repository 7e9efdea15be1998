using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The overhead view of the map with the conquest flag buttons: the respawn screen shows it in Conquest so the player
/// picks a flag to spawn on. Each flag of the map gets a button made from the HQ button, named by the flag's letter
/// and coloured by its owner team.
/// </summary>
public class TopCamera : MonoBehaviour
{
	public static TopCamera singleton;

	public ConquestButton teamZeroButton;
	public ConquestButton teamOneButton;
	public Dictionary<int, ConquestButton> flagButtons = new Dictionary<int, ConquestButton>();

	Camera cam;
	bool flagsShown;

	void Awake()
	{
		singleton = this;
		cam = GetComponent<Camera>();
		cam.enabled = false;
	}

	public void Show(bool show)
	{
		cam.enabled = show;
	}

	public void ShowFlags(bool show)
	{
		flagsShown = show;

		if (show)
			AddFlagButtons();

		teamZeroButton.gameObject.SetActive(show);
		teamOneButton.gameObject.SetActive(show);
		foreach (KeyValuePair<int, ConquestButton> button in flagButtons)
			button.Value.gameObject.SetActive(show);

		if (show)
			RefreshButtons();
	}

	void Update()
	{
		if (flagsShown) {
			AddFlagButtons();
			RefreshButtons();
		}
	}

	// Flags register with the match manager once the local player is there, so buttons are added as flags appear.
	void AddFlagButtons()
	{
		if (!MatchManager.singleton)
			return;

		foreach (KeyValuePair<int, Flag> flag in MatchManager.singleton.flags) {
			if (!flag.Value || flagButtons.ContainsKey(flag.Key))
				continue;

			GameObject buttonObject = Instantiate(teamZeroButton.gameObject, teamZeroButton.transform.parent);
			buttonObject.name = "Flag" + flag.Value.flagUIText.text;
			ConquestButton button = buttonObject.GetComponent<ConquestButton>();
			button.text.text = flag.Value.flagUIText.text;
			button.highlight.gameObject.SetActive(false);
			buttonObject.SetActive(flagsShown);
			flagButtons.Add(flag.Key, button);
		}
	}

	void RefreshButtons()
	{
		PlayerScript player = GameManager.playerScript;
		if (!player || !MatchManager.singleton)
			return;

		teamZeroButton.SetColor(player.teamNumber == 0 ? GameManager.blueColor : GameManager.orangeColor);
		teamOneButton.SetColor(player.teamNumber == 1 ? GameManager.blueColor : GameManager.orangeColor);

		foreach (KeyValuePair<int, ConquestButton> button in flagButtons) {
			Flag flag;
			if (!MatchManager.singleton.flags.TryGetValue(button.Key, out flag) || !flag) {
				button.Value.gameObject.SetActive(false);
				continue;
			}

			if (cam.enabled)
				button.Value.rectTransform.position = cam.WorldToScreenPoint(flag.transform.position);

			// owner -1 is team 0's flag, 1 is team 1's, 0 is nobody's
			if (flag.ownerTeam == 0) {
				button.Value.SetColor(Color.white);
				button.Value.ShowCircle(true);
			} else {
				bool ours = (flag.ownerTeam == -1 && player.teamNumber == 0) || (flag.ownerTeam == 1 && player.teamNumber == 1);
				button.Value.SetColor(ours ? GameManager.blueColor : GameManager.orangeColor);
				button.Value.ShowCircle(false);
			}
		}
	}
}

/*
 * Shows a progress bar for the flag being captured. SetTakenValue stores the value, sizes and
 * colours the bar, and hides everything at 0, at ±1 or outside Conquest. UpdateFast runs through
 * MethodManager between Start and OnDestroy; it eases the bar toward its target width and pulses
 * the text. The static singleton is set in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class FlagStatusUI : MonoBehaviour {

	public static FlagStatusUI singleton;

	public Image percentImage;
	public Text flagStatusText;

	RectTransform percentRT;
	RectTransform frameRT;

	Image frameImage;

	float takenValue;

	// Use this for initialization
	void Awake () {
	
		singleton = this;

		percentRT = percentImage.GetComponent<RectTransform>();
		frameRT = GetComponent<RectTransform>();

		frameImage = GetComponent<Image>();

		flagStatusText.enabled = false;
		percentImage.enabled = false;
		frameImage.enabled = false;

	}

	void Start() {

		MethodManager.singleton.AddMethod(UpdateFast);

	}

	void OnDestroy() {
		
		if (MethodManager.singleton  &&  MethodManager.singleton.methods.Contains(UpdateFast)) 
			MethodManager.singleton.RemoveMethod(UpdateFast);
		
		
	}

	public void SetTakenValue(float value) {
		
		// Snaps the width instead of easing when the value jumps by more than 0.4, starts from
		// neutral, or the bar was hidden. For example, a 200-wide frame and a value of -0.25 give
		// a width of 50.
		if (Mathf.Abs((value-takenValue)) > 0.4f  ||  takenValue == 0  ||  !frameImage.enabled) {
			
			percentRT.sizeDelta = new Vector2(Mathf.Abs(value)*frameRT.sizeDelta.x, frameRT.sizeDelta.y);

		}
		
		takenValue = value;

		if (Mathf.Abs(takenValue) == 1f  ||  Mathf.Abs(takenValue) == 0  ||  MatchManager.singleton.mpMode != MatchManager.MultiplayerMode.Conquest) {
			
			flagStatusText.enabled = false;
			percentImage.enabled = false;
			frameImage.enabled = false;
			
		} else {
			flagStatusText.enabled = true;
			percentImage.enabled = true;
			frameImage.enabled = true;
			
			// Blue marks progress toward the local player's side: negative values favour team 0
			// and positive values favour team 1.
			if (takenValue < 0) {
				
				// if we are blue team, set percent image to blue
				if (GameManager.playerScript.teamNumber == 0) {
					
					percentImage.color = GameManager.blueColor;
					
				}
				// otherwise set to orange
				else {
					
					percentImage.color = GameManager.orangeColor;
					
				}
			} else if (takenValue > 0) {
				
				// if we are orange team, set percent image to blue
				if (GameManager.playerScript.teamNumber == 1) {
					
					percentImage.color = GameManager.blueColor;
					
				}
				// otherwise set to orange
				else {
					percentImage.color = GameManager.orangeColor;
					
				}
			}
		}
		
	}

	// Update is called once per frame
	void UpdateFast() {

		if (percentImage.enabled  && MatchManager.singleton  &&  MatchManager.singleton.mpMode != MatchManager.MultiplayerMode.Conquest) {


			flagStatusText.enabled = false;
			percentImage.enabled = false;
			frameImage.enabled = false;
			
			// Once the bar has been shown outside Conquest it destroys itself rather than just
			// staying hidden.
			Destroy(gameObject);
			return;
		}

		if (Mathf.Abs(takenValue) != 1f) {
			
			// Covers 3 × deltaTime of the remaining width gap per frame.
			percentRT.sizeDelta = Vector2.Lerp(percentRT.sizeDelta, new Vector2(Mathf.Abs(takenValue)*frameRT.sizeDelta.x, frameRT.sizeDelta.y), Time.deltaTime*3f);


			// Alpha pulses between 0.5 and 1 while the flag is contested.
			flagStatusText.color = new Color(flagStatusText.color.r, flagStatusText.color.g, flagStatusText.color.b, 1f + 0.25f*(Mathf.Sin(Time.time * 4f) - 1f));

		} else 
			flagStatusText.color = new Color(flagStatusText.color.r, flagStatusText.color.g, flagStatusText.color.b, 1f);
	}
}

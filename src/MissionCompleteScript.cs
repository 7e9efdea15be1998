/*
 * Runs a timed mission-complete sequence: after the text finishes, it waits 1 second, raises the
 * text, plays the rank fades 0.5 seconds later, then shows the XP increase 2.3 seconds after that.
 */
using UnityEngine;
using UnityEngine.UI;

public class MissionCompleteScript : MonoBehaviour {

	public static MissionCompleteScript singleton;

	public UnityEngine.UI.Text missionCompleteText;
	public UIFadeInScript[] rankFadedObjects;


	// Use this for initialization
	void Awake () {
		// If more than one instance exists, the last to wake wins.
		singleton = this;
	}

	public void MissionCompleteTextFinished(){
		// Invoke calls methods by their string names, so renaming a step silently breaks the
		// chain.
		Invoke ("MoveMissionCompleteTextUp", 1.0f);
	}

	void MoveMissionCompleteTextUp(){
		missionCompleteText.GetComponent<MoveUIObject>().MoveAnchor(new Vector2(0.5f, 0.85f));

		Invoke ("ShowRankText", 0.5f);
	}

	void ShowRankText(){
		for(int i=0; i<rankFadedObjects.Length; i++){
			rankFadedObjects[i].Play ();
		}

		Invoke ("ShowXPIncrease", 2.3f);
	}

	void ShowXPIncrease(){
		XPManager.singleton.ShowIncrease ();
	}

	void Start () {
		
	}
}

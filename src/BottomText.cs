/*
 * Drives a text panel reached through a static instance: callers set its first child's Text and
 * toggle it, and it stays hidden at start and while the game is paused.
 */
using UnityEngine;
using UnityEngine.UI;

public class BottomText : MonoBehaviour
{
	public static BottomText singleton;
	private Text text;

	void Awake()
	{
		singleton = this;
		// Expects the Text component on the first child object.
		this.text = this.transform.GetChild (0).GetComponent<Text> ();
	}

	public void SetVisible(bool visible)
	{
		this.gameObject.SetActive (visible);
	}

	public void SetText(string txt)
	{
		this.text.text = txt;
	}

	void OnEnable()
	{
		// Enabling it while paused, even through SetVisible(true), deactivates it again at once.
		if (GameManager.paused)
			this.gameObject.SetActive (false);
	}

	// Use this for initialization
	void Start () 
	{
		this.gameObject.SetActive (false);
	}
}

/*
 * Plays a shell-insert or chamber clip through one AudioSource added in Start; each call replaces
 * the clip and restarts playback.
 */
using UnityEngine;

public class GunSounds : MonoBehaviour {

	private AudioSource audio;

	public AudioClip insertShell, chamber;

	private void Start()
	{
		audio = gameObject.AddComponent<AudioSource>();
		audio.playOnAwake = false;
	}

	public void PlayInsertShell()
	{
		audio.clip = insertShell;

		audio.Play();
	}

	public void PlayChamber()
	{
		audio.clip = chamber;

		audio.Play();
	}
}

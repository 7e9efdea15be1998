/*
 * Plays the attached AudioSource each time GetHit is called.
 */
using UnityEngine;

public class PlaySoundWhenShot : MonoBehaviour {
    AudioSource mAudioSource;

	// Use this for initialization
	void Awake () {
        mAudioSource = GetComponent<AudioSource>();
	}
	
	public void GetHit()
    {
        mAudioSource.Play();
    }
}

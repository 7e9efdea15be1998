/*
 * Plays a random gore clip from AudioManager as soon as the object wakes.
 */
using UnityEngine;

public class PlayRandomGoreSound : MonoBehaviour {
    AudioSource mAudioSource;

    void Awake()
    {
        mAudioSource = GetComponent<AudioSource>();
        mAudioSource.clip = AudioManager.Instance.getRandomGoreSound();
        mAudioSource.Play();
    }
}

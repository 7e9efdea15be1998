/*
 * Each time a collision begins, plays a random clip from hitSounds on the AudioSource fetched in
 * Awake; an int Random.Range excludes its upper bound, so any index 0..Length-1 can be chosen.
 */
using UnityEngine;

public class HitSoundScript : MonoBehaviour
{
	public AudioClip[] hitSounds;
	private AudioSource mAudioSource;

	void Awake() {
		mAudioSource = GetComponent<AudioSource>();
	}

	void OnCollisionEnter(Collision collision) {
		mAudioSource.clip = hitSounds[Random.Range(0, hitSounds.Length)];
		mAudioSource.Play();
	}
}

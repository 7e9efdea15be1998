/*
 * Menu sounds play through one AudioSource: Awake publishes this instance as Instance, and
 * PlayClip puts a clip on that source and starts it.
 */
using UnityEngine;

/// <summary>
/// Plays the menus' sounds on its AudioSource.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class UIAudioManager : MonoBehaviour
{
	public static UIAudioManager Instance;

	public AudioClip SelectSound;
	public AudioClip PurchaseSound;
	public AudioClip UnavailableSound;
	public AudioClip EquipGunSound;
	public AudioClip MainMenuSound;

	private AudioSource mAudioSource;

	void Awake()
	{
		Instance = this;
		mAudioSource = GetComponent<AudioSource>();
	}

	public void PlayClip(AudioClip clip)
	{
		// Assigning the clip and then calling Play restarts the source, so a new clip cuts off one
		// still playing instead of overlapping it.
		mAudioSource.clip = clip;
		mAudioSource.Play();
	}
}

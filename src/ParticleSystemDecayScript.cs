using UnityEngine;

//A script used to manage particle systems
//This is currently only used for projectiles so they play trail effects
public class ParticleSystemDecayScript : MonoBehaviour
{
	//Lifetime of this particle effect before being deactivated
	public float lifetime = 15f;
	//Do we want to set this particle effect inactive when it's finished?
	public bool setInactiveWhenFinished = true;
	//Can this particle effect stay alive forever?
	public bool infiniteLifetime = false;
	//Do we want to play a sound when this particle effect is activated?
	public bool playSound = false;
	//The sounds we want to play when the projectile gets activated
	public AudioClip[] sounds;
	//Do we want to disable the parent of the first particle system? Used for hit smoke particle
	public bool disableParent = false;

	//When this was enabled
	private float mTimeSinceEnabled = 0f;

	//The particle systems we are managing
	[HideInInspector]
	public ParticleSystem mParticleSystem;
	/// <summary>
	/// particleSystems must be assigned in the inspector; Start, OnEnable and remove all index into
	/// it.
	/// </summary>
	private AudioSource mAudioSource;
	public ParticleSystem[] particleSystems;

	void Awake(){
		mAudioSource = GetComponent<AudioSource> ();
	}

	void Start(){
		//If we don't want to set this particle effect to be inactivated when it's finished, then stop and clear each particle system so we don't see it when we activate it next
		if (setInactiveWhenFinished == false) {
			for (int i = 0; i < particleSystems.Length; i++) {
				particleSystems [i].Stop (false);
				particleSystems [i].Clear (false);
			}
		}
	}

	public void OnEnable(){
		//Play each particle system
		for (int i = 0; i < particleSystems.Length; i++) {
			particleSystems [i].Clear (false);
			particleSystems [i].Play (false);
		}

		mTimeSinceEnabled = 0f;

		//Remove this particle effect after lifetime variable seconds passed
		if (infiniteLifetime == false)
			Invoke ("remove", lifetime);

		//Reset the scale of this particle effect
		transform.localScale = Vector3.one;

		// Random.Range with ints excludes its upper bound, so the index runs from 0 to Length-1.
		// sounds needs at least one clip when playSound is set.
		if (playSound == true && mAudioSource) {
			//Set the audio source and then play it
			mAudioSource.clip = sounds [Random.Range (0, sounds.Length)];

			//Stop then play so the audio clip doesn't lag
			mAudioSource.Stop ();
			mAudioSource.Play ();
		}
	}

	//Disable particle effect
	private void remove(){
		for (int i = 0; i < particleSystems.Length; i++) {
			particleSystems [i].Stop (false);
			particleSystems [i].Clear (false);
		}
		// With setInactiveWhenFinished off, the particles are stopped and cleared but the object
		// stays active.
		if (setInactiveWhenFinished == false) {
			return;
		}
		
		if (disableParent == true) {
			// disableParent requires a parent. Deactivating it also hides this object.
			transform.parent.gameObject.SetActive (false);
		} else {
			gameObject.SetActive (false);
		}
	}
}

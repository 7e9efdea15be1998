/*
 * Relays animator events for a character: it plays a footstep clip through a spatial audio source
 * and stores the animator's root motion velocity each frame, moving the transform to the root
 * position only when useRootMotion is set.
 */
using UnityEngine;

public class AnimatorCallbacks : MonoBehaviour {
  AudioSource audioSource;

  public PlayerScript playerScript;
  [HideInInspector] public Vector3 rootMotionVelocity;
  [HideInInspector] public bool useRootMotion = false;
  Animator animator;

  void Awake () {
    animator = GetComponent<Animator>();
  }

  void Start () {
    // The audio source is added to the first child, so the object needs at least one child for
    // this to work.
    audioSource = transform.GetChild(0).gameObject.AddComponent<AudioSource>();
    audioSource.playOnAwake = false;
    audioSource.minDistance = 2.5f;
    audioSource.spatialBlend = 1f;
  }

  void playFootStepSound() {
    if (playerScript && !playerScript.HasPerk(PerkManager.Perk.SilentFootsteps)) {
      audioSource.clip = AudioManager.Instance.getRandomSoundFromArray(AudioManager.Instance.grassFootsteps);
      audioSource.volume = 0.7f;
      if (GameManager.playerScript
          && GameManager.playerScript.HasPerk(PerkManager.Perk.HearFootstepsLouder)) {
        audioSource.volume = 1f;
      }
      audioSource.Play();
    }
  }

	/// <summary>
	/// Defining this callback means the script, not the animator, applies root motion, so with
	/// useRootMotion false the velocity is only recorded.
	/// </summary>
	void OnAnimatorMove() {
    rootMotionVelocity = animator.velocity;
    if (useRootMotion) {
      transform.position = animator.rootPosition;
    }
  }
}

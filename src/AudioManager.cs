/*
 * Plays the game's sounds through the AudioSource components on this GameObject, each used by
 * index. Source 0 loops the background clip chosen in Awake from ambientSound. Sources 1–3 take
 * turns playing short sounds such as death, hit, headshot and hit marker. Source 4 carries the
 * low-health bleeding sound and source 5 the nuke siren and explosion, so every method needs at
 * least six AudioSources. Awake sets the static Instance and the sources before anything else uses
 * them. Start registers UpdateFast with MethodManager so the low-health fade can run, and
 * OnDestroy removes it.
 */
using UnityEngine;
using System;

public class AudioManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake; if several AudioManagers exist, the last one to wake replaces the others.
    /// </summary>
    public static AudioManager Instance;

    public enum AmbientSoundType
    {
        None,
        Forest,
        Wind,
        MainMenu,
        Skirmish,
        Loadout,
        Multiplayer,
        Office
    }


    public AmbientSoundType ambientSound;

    /// <summary>
    /// Same object as audioSources[0]; it is set to loop and given the ambient clip in Awake.
    /// </summary>
    AudioSource bgAudioSource;

    public AudioClip step1Clip;
    public AudioClip step2Clip;
    public AudioClip walkLoop1;
    public AudioClip[] grassFootsteps;

    public AudioClip forestAmbientLoop;
    public AudioClip windAmbientLoop;
    public AudioClip battlefieldAmbient;

    public AudioClip bulletForceMainMenuLoop;
    public AudioClip loadoutMenu;
    public AudioClip multiplayerMenu;

    public AudioClip ak12Reload;
    public AudioClip mp412rexReload;
    public AudioClip famasReload;

    public AudioClip explosion1;
    public AudioClip explosion2;

    public AudioClip bulletHit1;
    public AudioClip bulletHit2;

    public AudioClip suppressedAK12;

    public AudioClip RPGShoot;
    public AudioClip rexShoot;

    public AudioClip famasShoot;
    public AudioClip grenadeClang;

    public AudioClip shotgunShoot;
    public AudioClip bulletEnterSound;

    public AudioClip m40a5Shoot;

    public AudioClip nukeSiren;
    public AudioClip nukeExplosion;

    public AudioClip scarhShoot;

    public AudioClip healthLowHurt;

    public AudioClip hitMarkerSound;

    public AudioClip m40a5clearChamberSound;
    public AudioClip m40a5ReloadSound;

    public AudioClip[] indoorDeathSounds;
    public AudioClip[] outdoorDeathSounds;
    public AudioClip[] headshotSounds;

    // Voice
    public AudioClip[] mpThrowingFrag;
    public AudioClip[] mpThrowingSmoke;
    public AudioClip[] mpThrowingFlash;
    public AudioClip[] mpBeingSuppressed;
    public AudioClip[] mpSuppressingThem;
    public AudioClip[] mpReloading;
    public AudioClip[] mpWarningFrag;
    public AudioClip[] mpWarningFlash;
    public AudioClip[] mpWarningExplosiveGeneral;

    public AudioClip[] russianMPThrowingFrag;
    public AudioClip[] russianMPThrowingSmoke;
    public AudioClip[] russianMPThrowingFlash;
    public AudioClip[] russianMPBeingSuppressed;
    public AudioClip[] russianMPSuppressingThem;
    public AudioClip[] russianMPWarningExplosiveGeneral;

    public AudioClip[] getHitSounds;
    public AudioClip[] deathSounds;
    public AudioClip[] goreSounds;
    public AudioClip[] bulletFleshSounds;

    public AudioClip[] voiceGrenade;
    public AudioClip[] voiceGrenadeOut;
    public AudioClip[] voiceReloading;
    public AudioClip[] voiceHurt;
    public AudioClip[] voiceShootingExclamations;
    public AudioClip[] voiceGettingSuppressedExclamations;
    public AudioClip[] voiceSpottedEnemy;

    // Team voices
    public AudioClip[] teamVoiceGrenadeOut;
    public AudioClip[] teamVoiceReloading;

    public AudioClip[] teamVoiceHurt;
    public AudioClip[] teamVoiceShootingExclamations;
    public AudioClip[] teamVoiceGettingSuppressedExclamations;

	//Health low
	public AudioClip[] bleedingOutSounds;

    bool playFirstAudioSource = false;

    /// <summary>
    /// Filled by GetComponents in Awake; the order of the components decides each index's role.
    /// </summary>
    AudioSource[] audioSources;
    /// <summary>
    /// Set to Time.time whenever a headshot or hit-marker sound starts.
    /// </summary>
    float timeHitMarkerSoundPlayed;

    /// <summary>
    /// Next source for short sounds; it cycles 1, 2, 3, 1, … so a fourth sound in quick succession
    /// cuts off the oldest one.
    /// </summary>
    int audioSourceIndexToPlay;

    /// <summary>
    /// The int overload of Random.Range excludes its upper bound, so the index runs from 0 to
    /// Length-1; an empty array gives Range(0,0) = 0 and clips[0] throws.
    /// </summary>
    public AudioClip getRandomSoundFromArray(AudioClip[] clips)
    {
        int index = UnityEngine.Random.Range(0, clips.Length);
        return clips[index];
    }

    public AudioClip getRandomStepClip()
    {
        // Range(0, 2) only yields 0 or 1, so the final return exists only because the language
        // needs one on every path.
        int index = UnityEngine.Random.Range(0, 2);
        switch (index)
        {
            case 0:
                return step1Clip;
            case 1:
                return step2Clip;
        }

        return step1Clip;
    }

    public AudioClip getRandomExplosionClip()
    {
        int index = UnityEngine.Random.Range(0, 2);
        switch (index)
        {
            case 0:
                return explosion1;
            case 1:
                return explosion2;
        }

        return explosion1;
    }

    public AudioClip getRandomDeathSound()
    {
        // Same pick as getRandomSoundFromArray, but always on deathSounds; it throws if the array
        // is empty.
        int index = UnityEngine.Random.Range(0, deathSounds.Length);
        return deathSounds[index];
    }

    public AudioClip getRandomGoreSound()
    {
        int index = UnityEngine.Random.Range(0, goreSounds.Length);
        return goreSounds[index];
    }
   
    public AudioClip getRandomBulletHitClip()
    {
        int index = UnityEngine.Random.Range(0, 2);
        switch (index)
        {
            case 0:
                return bulletHit1;
            case 1:
                return bulletHit2;
        }

        return bulletHit1;
    }

    void Awake()
    {
        Instance = this;

        // Starts at 1 because source 0 is kept for the ambient loop.
        audioSourceIndexToPlay = 1;

        audioSources = this.GetComponents<AudioSource>();

        bgAudioSource = audioSources[0];
        bgAudioSource.loop = true;

        // Skirmish reuses the multiplayer menu clip. Office has no case, so the source keeps the
        // clip already set on the component and is still played below because Office is not None.
        switch (ambientSound)
        {
            case AmbientSoundType.Forest:
                bgAudioSource.clip = forestAmbientLoop;
                break;
            case AmbientSoundType.Wind:
                bgAudioSource.clip = windAmbientLoop;
                break;

            case AmbientSoundType.MainMenu:
                bgAudioSource.clip = bulletForceMainMenuLoop;
                break;
            case AmbientSoundType.Skirmish:
                bgAudioSource.clip = multiplayerMenu;
                break;
            case AmbientSoundType.Loadout:
                bgAudioSource.clip = loadoutMenu;
                break;
            case AmbientSoundType.Multiplayer:
                bgAudioSource.clip = multiplayerMenu;
                break;
        }

        if (ambientSound != AmbientSoundType.None)
            bgAudioSource.Play();
    }

    // Use this for initialization
    void Start ()
    {
        // Without a MethodManager, UpdateFast is never called and FadeOutHealthLowSound has no
        // effect.
        if(MethodManager.singleton)
            MethodManager.singleton.AddMethod(UpdateFast);
    }

    public void SetAmbientSoundVolume(float volume)
    {
        bgAudioSource.volume = volume;
    }

    public void playHealthLowSound ()
    {
        // Returns when a bleeding-out clip is already playing, so repeated calls don't restart it;
        // a stopped source or a different clip gets a new pick.
        if (Array.IndexOf(bleedingOutSounds, audioSources[4].clip) >= 0 && audioSources[4].isPlaying)
        {
            return;
        }

	    // Health Low
        audioSources[4].volume = 0.8f;
        audioSources[4].clip = bleedingOutSounds[UnityEngine.Random.Range(0, bleedingOutSounds.Length)];
        audioSources[4].Play();
    }

    public void PlayNukeSiren ()
    {
        // The siren and the explosion share source 5, so PlayNukeExplosion replaces the looping
        // siren with a clip that plays once.
        audioSources[5].volume = 1f;
        audioSources[5].loop = true;
        audioSources[5].clip = nukeSiren;
        audioSources[5].Play();
    }

    public void PlayNukeExplosion ()
    {
        audioSources[5].volume = 1f;
        audioSources[5].loop = false;
        audioSources[5].clip = nukeExplosion;
        audioSources[5].Play();
    }

    public void StopKillstreakSound ()
    {
        audioSources[5].loop = false;
        audioSources[5].Stop();
    }

    /// <summary>
    /// Set by FadeOutHealthLowSound and cleared by UpdateFast once the volume reaches 0; the source
    /// is turned down, not stopped.
    /// </summary>
    bool fadeOutHealthLowSound = false;
    public void FadeOutHealthLowSound ()
    {
        fadeOutHealthLowSound = true;
    }

    public void StopHealthLowSound()
    {
        audioSources[4].Stop();
    }

    void OnDestroy()
    {
        // Checks Contains first so it only removes UpdateFast when it was registered.
        if (MethodManager.singleton && MethodManager.singleton.methods.Contains(UpdateFast))
            MethodManager.singleton.RemoveMethod(UpdateFast);
    }

    void UpdateFast ()
    {
        if (fadeOutHealthLowSound)
        {
            if (audioSources[4].volume > 0)
            {
                // Volume drops by 1 per second, floored at 0; from 0.8 the fade takes about 0.8 s,
                // and the next call sees 0 and clears the flag.
                audioSources[4].volume = Mathf.Max(audioSources[4].volume - (1f * Time.deltaTime), 0);
            }
            else fadeOutHealthLowSound = false;
        }
    }

    public void PlayDeathSound (bool indoor)
    {
        if (indoor)
        {
            audioSources[audioSourceIndexToPlay].clip = this.getRandomSoundFromArray(indoorDeathSounds);
        }
        else
        {
            audioSources[audioSourceIndexToPlay].clip = this.getRandomSoundFromArray(outdoorDeathSounds);
        }
        
        // Stop before Play makes the chosen source restart from the beginning, even if it was
        // partway through an earlier clip.
        audioSources[audioSourceIndexToPlay].Stop();
        audioSources[audioSourceIndexToPlay].Play();

        audioSourceIndexToPlay++;
        // Wraps after source 3 back to 1, so sources 4 and 5 are never used for these sounds.
        if (audioSourceIndexToPlay >= 4)
        {
            audioSourceIndexToPlay = 1;
        }
    }

    public void playGetHitSound()
    {
        audioSources[audioSourceIndexToPlay].clip = this.getRandomSoundFromArray(getHitSounds);
        audioSources[audioSourceIndexToPlay].Stop();
        audioSources[audioSourceIndexToPlay].Play();

        audioSourceIndexToPlay++;
        if(audioSourceIndexToPlay >= 4)
        {
            audioSourceIndexToPlay = 1;
        }
    }

    public void PlayHeadshotSound ()
    {
        // A headshot also counts as a hit-marker time.
        timeHitMarkerSoundPlayed = Time.time;
        audioSources[audioSourceIndexToPlay].clip = this.getRandomSoundFromArray(headshotSounds);
        audioSources[audioSourceIndexToPlay].Stop();
        audioSources[audioSourceIndexToPlay].Play();

        audioSourceIndexToPlay++;
        if (audioSourceIndexToPlay >= 4)
        {
            audioSourceIndexToPlay = 1;
        }
    }

    public void playHitMarkerSound()
    {
        timeHitMarkerSoundPlayed = Time.time;
        audioSources[audioSourceIndexToPlay].clip = hitMarkerSound;
        audioSources[audioSourceIndexToPlay].Stop();
        audioSources[audioSourceIndexToPlay].Play();

        audioSourceIndexToPlay++;
        if (audioSourceIndexToPlay >= 4)
        {
            audioSourceIndexToPlay = 1;
        }
    }
}

/*
 * Drives a gun object that shows one of many weapon models, each a GunCustomizeScript keyed by
 * weapon type byte in a dictionary built in Awake. SetType clears the current model's attachments
 * and camo, swaps the active model and finds its muzzle transform and flash light by child index.
 * Shot effects alternate between two audio sources and two smoke systems, or play flash particles
 * and a short-lived light. Start registers UpdateFast with MethodManager; once dead is set,
 * UpdateFast registers the gun with PickUpWeapon and schedules deactivation in 20 seconds, which
 * OnEnable cancels and resets.
 */
using UnityEngine;
using System.Collections.Generic;

using System;


#pragma warning disable CS0168

public class GunScript : MonoBehaviour
{
	/// <summary>
	/// Fetched in Awake; the physics methods and OnEnable need this Rigidbody.
	/// </summary>
	private Rigidbody body;

	public bool dead;

	/// <summary>
	/// Makes UpdateFast's dead handling run once per enable; OnEnable clears it.
	/// </summary>
	bool destroyInvoked;

	[HideInInspector]
	public PlayerScript.WeaponType currentWeaponType;
	/// <summary>
	/// Key into weapons. Every setter indexes the dictionary with it, so it must match a key added
	/// in Awake.
	/// </summary>
	[HideInInspector]
	public byte currentWeaponTypeByte;

	[HideInInspector]
	public Transform currentMuzzleFlashTransform;
	/// <summary>
	/// Third child of muzzleFlashParent, given a random roll on each flash.
	/// </summary>
	private Transform muzzleFlashRandomZTransform;

	/// <summary>
	/// Second child of the current model's muzzle transform; replaced whenever SetType changes the
	/// model.
	/// </summary>
	private GameObject currentMuzzleFlashLight;

	public Transform muzzleFlashParent;

	public ParticleSystem[] muzzleFlashParticleSystems;

	public bool canPickUp; // This is set to false if this gun is of the same type as player's current gun

	/// <summary>
	/// One model per weapon; m320he serves two dictionary keys.
	/// </summary>
	public GunCustomizeScript ak12, asval, butterflyknife, compact45, famas, m4a1, m40a5, mg4, mp412rex, mpx, rpg7, saiga12k, scarh, srr61, g18, m320he, mcs870;

	Dictionary<byte, GunCustomizeScript> weapons;

	public Vector3 originalMuzzleFlashScale;

	[HideInInspector]
	public CamoManager.CamoType camo;

	[HideInInspector]
	public AttachmentManager.AccessoryType accessory;

	[HideInInspector]
	public AttachmentManager.BarrelType barrel;

	[HideInInspector]
	public AttachmentManager.SightType sight;

	bool isWeaponAvailable;
	float timeSinceLastWeaponAvailableCheck;

	/// <summary>
	/// Unregisters from PickUpWeapon and deactivates the object instead of destroying it, so
	/// OnEnable can reset it for reuse.
	/// </summary>
	void DestroyGun()
	{
		PickUpWeapon.Instance.RemoveGunScript(this);
		gameObject.SetActive(false);
	}

	public void SetAccessory(AttachmentManager.AccessoryType accessoryType)
	{
		accessory = accessoryType;

		// Always passes lowPoly true, so accessories come from the object pool.
		weapons[currentWeaponTypeByte].SetAccessory(accessoryType, true);
	}

	private AudioSource[] gunSounds;
	/// <summary>
	/// Toggles between 0 and 1, so the object needs at least two AudioSources.
	/// </summary>
	private int gunSoundIndexToPlay = 0;

	public ParticleSystem[] smokeShootParticles;

	private int smokeShootIndexToPlay = 0;

	public void PlayShootSound() {
		// The clip comes from the active model, so a fitted suppressor changes the sound, and
		// pitch varies by up to ±1%.
		gunSounds[gunSoundIndexToPlay].clip = weapons[currentWeaponTypeByte].currentShootingAudioClip;

		gunSounds[gunSoundIndexToPlay].volume = 1f;
		gunSounds[gunSoundIndexToPlay].pitch = UnityEngine.Random.Range(0.99f, 1.01f);
		gunSounds[gunSoundIndexToPlay].Play();

		if (gunSoundIndexToPlay == 0) {
			gunSoundIndexToPlay = 1;
		} else {
			gunSoundIndexToPlay = 0;
		}
	}

	public void ShowMuzzleFlash() {
		// The effect point is 0.6 units along the muzzle's local z axis, and the rotation faces
		// back along that axis.
		Vector3 position = currentMuzzleFlashTransform.TransformPoint(new Vector3(0f, 0f, 0.6f));
		Quaternion rotation = Quaternion.LookRotation(currentMuzzleFlashTransform.forward * -1f);

		// Check if should use smoke effect

		if (weapons[currentWeaponTypeByte].currentBarrelType == AttachmentManager.BarrelType.Suppressor || currentWeaponType == PlayerScript.WeaponType.ASVAL) {

			smokeShootParticles[smokeShootIndexToPlay].transform.position = position;
			smokeShootParticles[smokeShootIndexToPlay].transform.rotation = rotation;

			// Clear before Play restarts the system for each shot. The false argument leaves child
			// systems untouched.
			smokeShootParticles[smokeShootIndexToPlay].Clear(false);
			smokeShootParticles[smokeShootIndexToPlay].Play(false);

			if (smokeShootIndexToPlay == 0) {
				smokeShootIndexToPlay = 1;
			} else {
				smokeShootIndexToPlay = 0;
			}
		}	
		else {
			// A random roll makes consecutive flashes look different.
			muzzleFlashRandomZTransform.localEulerAngles = new Vector3(0f, 0f, UnityEngine.Random.Range (0f, 360f));

			muzzleFlashParent.transform.position = position;
			muzzleFlashParent.transform.rotation = rotation;



			for (int i = 0; i < muzzleFlashParticleSystems.Length; i++) {
				muzzleFlashParticleSystems[i].Clear(false);
				muzzleFlashParticleSystems[i].Play(false);
			}

			currentMuzzleFlashLight.SetActive(true);
			// The light stays on for only 0.05 s before DisableMuzzleFlash turns it off.
			Invoke("DisableMuzzleFlash", 0.05f);

		}
	}

	public Vector3 GetMuzzlePosition()
	{
		return currentMuzzleFlashTransform.TransformPoint(new Vector3(0f, 0f, 0.6f));
	}

	public void EnablePhysics()
	{
		body.useGravity = true;
		body.isKinematic = false;

		body.interpolation = RigidbodyInterpolation.None;
		body.interpolation = RigidbodyInterpolation.Interpolate;
	}

	public void DisablePhysics()
	{
		body.useGravity = false;
		body.isKinematic = true;
	}

	public void SetType(PlayerScript.WeaponType type)
	{
		// None is ignored and leaves the current model in place.
		if (type == PlayerScript.WeaponType.None) {
			return;
		}

		currentMuzzleFlashLight.SetActive(false);
		weapons[currentWeaponTypeByte].gameObject.SetActive(false);

		// These resets act on the old model, so they must run before currentWeaponTypeByte
		// changes.
		SetBarrel(AttachmentManager.BarrelType.None);
		SetSight(AttachmentManager.SightType.None);
		SetCamo(CamoManager.CamoType.None);
		SetAccessory(AttachmentManager.AccessoryType.None);

		currentWeaponType = type;
		// The enum's numeric value is the dictionary key; a type without a key added in Awake
		// throws on the next line.
		currentWeaponTypeByte = (byte)type;

		weapons[currentWeaponTypeByte].gameObject.SetActive(true);

		currentMuzzleFlashTransform = weapons[currentWeaponTypeByte].transform.GetChild(0);
		// Child 0 of the model is its muzzle transform, and that transform's child 1 is the flash
		// light.
		currentMuzzleFlashLight = currentMuzzleFlashTransform.GetChild(1).gameObject;

		// M320HE and M320DART share the m320he model, so the firing sound is chosen here by type:
		// the normal clip for HE and the suppressed clip for DART.
		if (type == PlayerScript.WeaponType.M320HE) {
			weapons[currentWeaponTypeByte].currentShootingAudioClip = weapons[currentWeaponTypeByte].shootSound;
		} else if (type == PlayerScript.WeaponType.M320DART) {
			weapons[currentWeaponTypeByte].currentShootingAudioClip = weapons[currentWeaponTypeByte].suppressedShootSound;
		}
	}

	public void OnEnable()
	{
		// Taking the gun out of PickUpWeapon's list and cancelling a pending DestroyGun lets a
		// reused gun start fresh and kinematic.
		if (PickUpWeapon.Instance.gunScripts.Contains(this)) {
			PickUpWeapon.Instance.RemoveGunScript(this);
		}

		destroyInvoked = false;
		dead = false;

		CancelInvoke("DestroyGun");

		DisablePhysics();
	}

	void Start()
	{
		// Registered once and removed only in OnDestroy, so UpdateFast is still called while the
		// object is inactive, hence its activeSelf check.
		MethodManager.singleton.AddMethod(UpdateFast);
	}

	void OnDestroy()
	{
		if (MethodManager.singleton && MethodManager.singleton.methods.Contains(UpdateFast)) {
			MethodManager.singleton.RemoveMethod(UpdateFast);
		}
	}

	private void DisableMuzzleFlash()
	{
		currentMuzzleFlashLight.SetActive(false);
	}

	void Awake()
	{
		body = GetComponent<Rigidbody>();

		muzzleFlashRandomZTransform = muzzleFlashParent.transform.GetChild(2);

		gunSounds = gameObject.GetComponents<AudioSource>();

		// AK12 is the starting model, so SetType has a valid current entry to hide on its first
		// call.
		currentWeaponType = PlayerScript.WeaponType.AK12;
		currentWeaponTypeByte = (byte)currentWeaponType;

		// Populate weapon dict

		weapons = new Dictionary<byte, GunCustomizeScript>();

		// This is ordered by ID in PlayerScript, not actually cosmetics ID!

		weapons.Add (1, ak12);
		weapons.Add (20, asval);
		weapons.Add (18, butterflyknife);
		weapons.Add (16, compact45);
		weapons.Add (6, famas);
		weapons.Add (14, m4a1);
		weapons.Add (4, m40a5);
		weapons.Add (15, mg4);
		weapons.Add (5, mp412rex);
		weapons.Add (8, mpx);
		weapons.Add (2, rpg7);
		weapons.Add (3, saiga12k);
		weapons.Add (7, scarh);
		weapons.Add (19, srr61);
		weapons.Add (21, g18);
		weapons.Add (22, m320he);
		// Keys 22 and 23 both map to m320he, which SetType tells apart by their firing sounds.
		weapons.Add (23, m320he);
		weapons.Add (24, mcs870);

		// First disable all gun objects

		foreach (KeyValuePair<byte, GunCustomizeScript> kv in weapons) {
			kv.Value.gameObject.SetActive (false);

			// Each model's muzzle flash children 0 and 1 start hidden; child 1 is the light
			// ShowMuzzleFlash turns on.
			kv.Value.transform.GetChild(0).GetChild (0).gameObject.SetActive (false);
			kv.Value.transform.GetChild(0).GetChild (1).gameObject.SetActive (false);
		}

		// Then enable the ones needed

		currentMuzzleFlashTransform = weapons[currentWeaponTypeByte].transform.GetChild(0);
		currentMuzzleFlashLight = currentMuzzleFlashTransform.GetChild(1).gameObject;
	}

	// Barrel

	public void SetBarrel(AttachmentManager.BarrelType barrelType)
	{
		barrel = barrelType;

		weapons[currentWeaponTypeByte].SetBarrel(barrelType, true);
	}

	// Sight

	public void SetSight(AttachmentManager.SightType sightType)
	{
		// Only records the type; the model's sight object is not changed here.
		sight = sightType;
	}

	// Camo

	public void SetCamo(CamoManager.CamoType camoType)
	{
		camo = camoType;

		// If the camo is none, remove camo

		if (camoType != CamoManager.CamoType.None) {
			// AddCamo sets shader and pattern first, then SetGunCamo writes the tint colors from
			// the camo manager.
			weapons[currentWeaponTypeByte].AddCamo(camoType);
			weapons[currentWeaponTypeByte].SetGunCamo(CamoManager.Instance.GetCamoColors(camoType));
		} else {
			weapons[currentWeaponTypeByte].RemoveCamo();
		}
	}

	void UpdateFast()
	{
		if (!gameObject.activeSelf) {
			return;
		}

		// Runs once after the gun is marked dead, until OnEnable resets the flags.
		if (dead && !destroyInvoked) {

			//Add to gun scripts
			PickUpWeapon.Instance.AddGunScript(this);
			destroyInvoked = true;

			if (GameManager.playerScript) {
				// Availability is refreshed only when a player exists; otherwise the previous
				// value stays.
				isWeaponAvailable = GameManager.playerScript.isWeaponAvailable(currentWeaponType);
			}

			// The gun deactivates after 20 seconds unless it is re-enabled first, since OnEnable
			// cancels this call.
			Invoke("DestroyGun", 20f);

			Projector[] projectors = GetComponentsInChildren<Projector>();

			for (int i = 0; i < projectors.Length; i++) {
				projectors[i].enabled = false;
			}
		}
	}
}

/*
 * Holds one gun model's attachments, shooting sounds and camo. The sight, accessory and barrel
 * setters destroy the previous attachment object and build a new one from AttachmentManager
 * prefabs. Low-poly accessories and barrels come from GameObjectPoolManager. Each new object
 * copies the local pose of a target transform under that target's parent. Camo methods swap
 * shaders and set camo properties on every material of gunRenderers, and Update animates tints and
 * texture offset each frame from the stats AddCamo stored. Awake builds the sight-to-ADS-position
 * map and picks the default shooting clip, and Start records the camera bone baseline that
 * GetCameraDelta measures against.
 */
using UnityEngine;
using System.Collections.Generic;

public class GunCustomizeScript : MonoBehaviour
{
	/// <summary>
	/// Every material on these renderers is rewritten by SetGunCamo, RemoveCamo, AddCamo and
	/// Update.
	/// </summary>
	public Renderer[] gunRenderers;
	/// <summary>
	/// Filled in Awake only when IronSights is set; SetSights toggles these renderers together with
	/// the IronSights object.
	/// </summary>
	private Renderer[] ironSightsRenderers;

	public AudioClip reloadSound;
	public AudioClip shootSound;
	/// <summary>
	/// Chosen by SetBarrel when a suppressor is fitted; GunScript also uses it as the M320DART
	/// firing sound.
	/// </summary>
	public AudioClip suppressedShootSound;
	public AudioClip chamber;

	[HideInInspector]
	public GameObject currentSightObject;
	[HideInInspector]
	public GameObject currentAccessoryObject;
	/// <summary>
	/// SetBarrel skips a same-type request only while this is non-null, so a missing object with a
	/// matching type is rebuilt.
	/// </summary>
	public GameObject currentBarrelObject;

	/// <summary>
	/// Its local Euler angles at Start are the baseline GetCameraDelta compares against; without it
	/// the delta is always zero.
	/// </summary>
	public Transform cameraBone;
	[HideInInspector]
	public Vector3 originalCameraBoneEulerAngles;
	/// <summary>
	/// Attachments are parented to this target's parent and copy its local position, rotation and
	/// scale, so the target acts as a placement marker. A missing target makes SetSights do
	/// nothing.
	/// </summary>
	public Transform sightTransformTarget;
	public Transform laserSightTransformTarget;
	public Transform barrelTransformTarget;
	public Animator handRig;
	/// <summary>
	/// Set by AddCamo and read by Update every frame to drive tint switching and texture scrolling.
	/// </summary>
	CamoManager.CamoStats currentCamoStats;

	/// <summary>
	/// Picks the fast diffuse camo shader over the bumped specular one. Inside SetAccessory and
	/// SetBarrel, the parameter of the same name hides this field.
	/// </summary>
	public bool lowPoly;

	CamoManager.CamoType currentCamo;

	[HideInInspector]
	public AttachmentManager.AccessoryType currentAccessoryType;
	[HideInInspector]
	public AttachmentManager.BarrelType currentBarrelType;

	/// <summary>
	/// One ADS position per sight type, mapped into sightPositions by PopulateSightPositions;
	/// IronSightADSPosition is used for SightType.None.
	/// </summary>
	public Vector3 IronSightADSPosition, HoloSightADSPosition, RifleScopeADSPosition, RDSSightADSPosition, MiniRDSSightADSPosition, ACOGSightADSPosition, KobraSightADSPosition, CoyoteSightADSPosition;

	public GameObject IronSights, OpticsRail;

	public List<AttachmentManager.SightType> possibleSights;
	/// <summary>
	/// SetAccessory rejects any type not listed here, except None, which is always accepted.
	/// </summary>
	public List<AttachmentManager.AccessoryType> possibleAccessories;
	public List<AttachmentManager.BarrelType> possibleBarrels;

	/// <summary>
	/// Built in Awake, so GetADSPosition throws KeyNotFoundException before Awake or for a type
	/// outside the eight keys added.
	/// </summary>
	Dictionary<AttachmentManager.SightType, Vector3> sightPositions;

	Quaternion originalCameraBoneRotation;
	Vector3 originalCameraBoneDirection;

	AudioClip originalGunSound;

	[HideInInspector]
	public AudioClip currentShootingAudioClip;

	void Awake()
	{
		// Get iron sight renderers

		if (IronSights) {
			// GetComponentsInChildren skips inactive objects by default, so if IronSights is
			// inactive at Awake this array is empty.
			ironSightsRenderers = IronSights.GetComponentsInChildren<Renderer>();
		}

		currentShootingAudioClip = shootSound;


		// Populate sights list

		PopulateSightPositions();


	}

	void Start()
	{
		if (cameraBone) {
			// Taken in Start, after Awake, so the pose at that point becomes the rest pose for
			// later camera deltas.
			originalCameraBoneEulerAngles = cameraBone.localEulerAngles;

			// The bone's forward direction expressed in this gun's local space.
			originalCameraBoneDirection = transform.InverseTransformDirection (cameraBone.forward);

			originalCameraBoneEulerAngles = cameraBone.localEulerAngles;
		}
	}

	void PopulateSightPositions()
	{
		// A fresh dictionary is made on each call, since Add would throw on a key that is already
		// present.
		sightPositions = new Dictionary<AttachmentManager.SightType, Vector3>();

		sightPositions.Add(AttachmentManager.SightType.None, IronSightADSPosition);
		sightPositions.Add(AttachmentManager.SightType.HOLO, HoloSightADSPosition);
		sightPositions.Add(AttachmentManager.SightType.RifleScope, RifleScopeADSPosition);
		sightPositions.Add(AttachmentManager.SightType.RDS, RDSSightADSPosition);
		sightPositions.Add(AttachmentManager.SightType.MiniRDS, MiniRDSSightADSPosition);
		sightPositions.Add(AttachmentManager.SightType.ACOG, ACOGSightADSPosition);
		sightPositions.Add(AttachmentManager.SightType.Kobra, KobraSightADSPosition);
		sightPositions.Add(AttachmentManager.SightType.Coyote, CoyoteSightADSPosition);
	}

	public Vector3 GetADSPosition(AttachmentManager.SightType t)
	{
		return sightPositions[t];
	}

	public Vector3 GetCameraDelta()
	{
		// The delta is zero when there is no bone, no player, or while the player's scope texture
		// is shown.
		if (cameraBone && GameManager.playerScript && !GameManager.playerScript.scopeTexture.enabled) {
			bool shouldSwap = false;

			// Hardcode for swap cases

			PlayerScript.WeaponType t = GameManager.playerScript.currentWeaponType();

			// For MPX and M4A1 the whole delta is negated before it is returned.
			if (t == PlayerScript.WeaponType.MPX || t == PlayerScript.WeaponType.M4A1) {
				shouldSwap = true;
			}

			float cameraRenderingMultiplier = 1f;

			// Each angle the short way round, so a bone gone from 0 to 359 gives -1, not 359.
			Vector3 delta = new Vector3(Mathf.DeltaAngle(originalCameraBoneEulerAngles.x, cameraBone.localEulerAngles.x),
				Mathf.DeltaAngle(originalCameraBoneEulerAngles.y, cameraBone.localEulerAngles.y),
				Mathf.DeltaAngle(originalCameraBoneEulerAngles.z, cameraBone.localEulerAngles.z));

			// For example, a baseline x of 10 and a current x of 15 give x = 5, which an MPX
			// returns as -5.
			if (!shouldSwap) {
				return delta * cameraRenderingMultiplier;
			} else {
				return -delta * cameraRenderingMultiplier;
			}
		} else {
			return Vector3.zero;
		}
	}

	/// <summary>
	/// camoColors needs at least four entries: index 0 to 3 set the black, red, green and blue tint
	/// properties of every material.
	/// </summary>
	public void SetGunCamo(Color[] camoColors)
	{
		for (int i = 0; i < gunRenderers.Length; i++) {
			for (int j = 0; j < gunRenderers[i].materials.Length; j++) {
				Material m = gunRenderers[i].materials[j];

				m.SetColor("_CamoBlackTint", camoColors[0]);
				m.SetColor("_CamoRedTint", camoColors[1]);
				m.SetColor("_CamoGreenTint", camoColors[2]);
				m.SetColor("_CamoBlueTint", camoColors[3]);
			}
		}
	}

	/// <summary>
	/// Does not check possibleSights and does not store the sight type. It only swaps objects and
	/// toggles iron sights and the optics rail.
	/// </summary>
	public void SetSights(AttachmentManager.SightType t)
	{
		if (!sightTransformTarget) {
			return;
		}

		if (currentSightObject) {
			// The old sight is destroyed on every call, even when the same type is requested
			// again.
			Destroy(currentSightObject);
		}

		// With no sight and iron sights present, the iron sights and their renderers are shown and
		// the optics rail hidden.
		if (t == AttachmentManager.SightType.None && IronSights) {
			IronSights.SetActive(true);

			for (int i = 0; i < ironSightsRenderers.Length; i++) {
				ironSightsRenderers[i].enabled = true;
			}

			if (OpticsRail) {
				OpticsRail.SetActive(false);
			}
		} else if (AttachmentManager.Instance.GetSightPrefab(t)) {
			if (IronSights) {
				IronSights.SetActive(false);

				for (int i = 0; i < ironSightsRenderers.Length; i++) {
					ironSightsRenderers[i].enabled = false;
				}
			}

			if (OpticsRail) {
				OpticsRail.SetActive(true);
			}

			GameObject go = Instantiate(AttachmentManager.Instance.GetSightPrefab(t));
			// Parented beside the target and given its local pose, so the sight lands exactly
			// where the target sits.
			go.transform.SetParent(sightTransformTarget.parent);
			go.transform.localPosition = sightTransformTarget.localPosition;

			go.transform.localRotation = sightTransformTarget.localRotation;
			go.transform.localScale = sightTransformTarget.localScale;

			currentSightObject = go;
		}
	}

	/// <summary>
	/// Steps run in order: target check, allowed-type check, same-type skip, destroy old, store
	/// type, build new. A same-type request returns even if no object exists.
	/// </summary>
	public void SetAccessory(AttachmentManager.AccessoryType t, bool lowPoly = false)
	{
		if (!laserSightTransformTarget) {
			return;
		}

		// Check if swap is valid

		if (!possibleAccessories.Contains (t) && t != AttachmentManager.AccessoryType.None) {
			return;
		}


		if (t == currentAccessoryType) {
			return;
		}


		// If the object is already visible, destroy it

		if (currentAccessoryObject) {
			Destroy(currentAccessoryObject);
		}

		// In any case, set the type

		currentAccessoryType = t;

		if (AttachmentManager.Instance.GetAccessoryPrefab(t, lowPoly)) {
			// Green is the default pool type. Only RedLaserSight changes it, so any other
			// accessory type draws from the green pool entry.
			GameObjectPoolManager.PoolObjectType laserType = GameObjectPoolManager.PoolObjectType.LowPolyGreenLaserSight;

			if (t == AttachmentManager.AccessoryType.GreenLaserSight) {
				laserType = GameObjectPoolManager.PoolObjectType.LowPolyGreenLaserSight;
			} else if (t == AttachmentManager.AccessoryType.RedLaserSight)  {
				laserType = GameObjectPoolManager.PoolObjectType.LowPolyRedLaserSight;
			}

			GameObject go = null;

			if (lowPoly) {
				// Low-poly objects come from the pool, created at the world origin, and are then
				// reparented and posed below.
				go = GameObjectPoolManager.current.CreateLimitedObject(laserType, AttachmentManager.Instance.GetAccessoryPrefab(t, lowPoly), Vector3.zero, Quaternion.identity);
			} else {
				go = Instantiate(AttachmentManager.Instance.GetAccessoryPrefab(t, lowPoly));
			}



			Transform target = laserSightTransformTarget;

			if (t == AttachmentManager.AccessoryType.RedLaserSight || t == AttachmentManager.AccessoryType.GreenLaserSight) {
				target = laserSightTransformTarget;
			}

			go.transform.SetParent(target.parent);
            go.transform.localPosition = target.localPosition;

			go.transform.localRotation = target.localRotation;
			go.transform.localScale = target.localScale;

			currentAccessoryObject = go;
		}
	}

	/// <summary>
	/// Unlike SetAccessory, a same-type request still rebuilds when no barrel object exists.
	/// </summary>
	public void SetBarrel(AttachmentManager.BarrelType t, bool lowPoly = false)
	{
		if (!barrelTransformTarget) {
			return;
		}

		// Check if swap is valid

		if (!possibleBarrels.Contains (t) && t != AttachmentManager.BarrelType.None) {
			return;
		}

		if (t == currentBarrelType && currentBarrelObject) {
			return;
		}

		// Check if it's a suppressor, if it is change gun sound

		if (t == AttachmentManager.BarrelType.Suppressor) {
			currentShootingAudioClip = suppressedShootSound;
		} else {
			currentShootingAudioClip = shootSound;
		}

		if (currentBarrelObject) {
			Destroy(currentBarrelObject);
			// Destroy only takes effect at the end of the frame, so the reference is cleared now
			// to make the same-type check and OnDestroy treat the barrel as gone at once.
			currentBarrelObject = null;
		}

		// In any case, set the type

		currentBarrelType = t;

		if (AttachmentManager.Instance.GetBarrelPrefab(t, lowPoly)) {
			// The pool type is LowPolySuppressor for every barrel type; the switch sets the same
			// value for Suppressor.
			GameObjectPoolManager.PoolObjectType poolType = GameObjectPoolManager.PoolObjectType.LowPolySuppressor;

			switch (t) {

			case AttachmentManager.BarrelType.Suppressor:
				poolType = GameObjectPoolManager.PoolObjectType.LowPolySuppressor;

				break;

			}


			GameObject go = null;

			if (lowPoly) {
				go = GameObjectPoolManager.current.CreateLimitedObject(poolType, AttachmentManager.Instance.GetBarrelPrefab(t, lowPoly), Vector3.zero, Quaternion.identity);
			} else {
				go = Instantiate(AttachmentManager.Instance.GetBarrelPrefab(t, lowPoly));
			}



			Transform target = barrelTransformTarget;

			go.transform.SetParent(target.parent);
			go.transform.localPosition = target.localPosition;

			go.transform.localRotation = target.localRotation;
			go.transform.localScale = target.localScale;

			currentBarrelObject = go;
		}
	}

	// When destroyed, move attached barrel and accessory objects to the Game Manager's parent and hide them

	void OnDestroy()
	{
		// Moves the attachments under the GameManager's parent and deactivates them, so any that
		// sit inside this gun's hierarchy are not destroyed with it. Without a GameManager they
		// stay where they are.
		if (GameManager.Instance) {
			if (currentBarrelObject) {
				currentBarrelObject.transform.SetParent(GameManager.Instance.transform.parent);
				currentBarrelObject.SetActive(false);
			}

			if (currentAccessoryObject) {
				currentAccessoryObject.transform.SetParent(GameManager.Instance.transform.parent);
				currentAccessoryObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Clears the pattern texture and restores the plain camo shader matching lowPoly, on every
	/// material.
	/// </summary>
	public void RemoveCamo()
	{
		for (int i = 0; i < gunRenderers.Length; i++) {
			for (int j = 0; j < gunRenderers[i].materials.Length; j++) {
				Material m = gunRenderers[i].materials[j];

				m.SetTexture("_CamoPatternMap", null);

				if (!lowPoly) {
					m.shader = CamoManager.Instance.camoBumpedSpecularShader;
				} else {
					m.shader = CamoManager.Instance.fastCamoDiffuseShader;
				}
			}
		}
	}

	/// <summary>
	/// Kept in [0, 1] by Update's wrap step.
	/// </summary>
	float currentTextureOffset;

	void Update()
	{
		// Nothing happens unless the stored camo uses tint switching or texture movement.
		if (currentCamoStats.useColorSwitching || currentCamoStats.useTextureMovement) {
			if (currentCamoStats.useTextureMovement) {
				currentTextureOffset += Time.deltaTime * currentCamoStats.textureMovementSpeed;

				// For example, an offset of 0.98 with speed 0.5 and a frame of 0.1 s reaches 1.03
				// and wraps to 0.03.
				if (currentTextureOffset > 1f) {
					currentTextureOffset--;
				}
			}

			for (int i = 0; i < gunRenderers.Length; i++) {
				for (int j = 0; j < gunRenderers[i].materials.Length; j++) {
					Material m = gunRenderers[i].materials[j];

					if (currentCamoStats.useColorSwitching) {
						// The sine is clamped to ±0.8 and rescaled to 0..1, so the tint holds at
						// each end while |sin| > 0.8. For example, sin 0.4 gives 0.2 × 1.25 + 0.5
						// = 0.75, and sin 0.9 gives 1.
						float clampedLerp = (Mathf.Clamp(Mathf.Sin(Time.time * currentCamoStats.colorSwitchSpeed), -0.8f, 0.8f) * 0.5f) * (1f / 0.8f) + 0.5f;

						// colors and colorsTwo each need at least four entries, one per tint
						// channel.
						m.SetColor("_CamoBlackTint", Color.Lerp(currentCamoStats.colors[0], currentCamoStats.colorsTwo[0], clampedLerp));
						m.SetColor("_CamoRedTint", Color.Lerp(currentCamoStats.colors[1], currentCamoStats.colorsTwo[1], clampedLerp));
						m.SetColor("_CamoGreenTint", Color.Lerp(currentCamoStats.colors[2], currentCamoStats.colorsTwo[2], clampedLerp));
						m.SetColor("_CamoBlueTint", Color.Lerp(currentCamoStats.colors[3], currentCamoStats.colorsTwo[3], clampedLerp));
					}

					if (currentCamoStats.useTextureMovement) {
						// The same value on both axes scrolls the pattern diagonally.
						m.SetTextureOffset("_CamoPatternMap", new Vector2(currentTextureOffset, currentTextureOffset));
					}
				}
			}
		}
	}

	/// <summary>
	/// Stores the camo type and stats for Update, then rewrites every material. Invisible camo gets
	/// the invisible shader tinted with colors[0]; other camo gets the lowPoly-matched shader with
	/// pattern, recolor factor and tiling.
	/// </summary>
	public void AddCamo(CamoManager.CamoType t)
	{
		currentCamo = t;

		CamoManager.CamoStats currentStats = CamoManager.Instance.GetCamoStatsFromType(t);

		currentCamoStats = currentStats;

		Texture camoTexture = CamoManager.Instance.GetCamoTexture(t);
		float recolorFactor = CamoManager.Instance.GetCamoStatsFromType(t).recolorFactor;
		Vector2 tiling = CamoManager.Instance.GetCamoStatsFromType(t).tiling;

		for (int i = 0; i < gunRenderers.Length; i++) {
			for (int j = 0; j < gunRenderers[i].materials.Length; j++) {
				Material m = gunRenderers[i].materials[j];

				if (currentStats.usesInvisibleShader) {
					m.shader = CamoManager.Instance.invisibleShader;

					m.color = currentStats.colors[0];
				} else {
					if (!lowPoly) {
						m.shader = CamoManager.Instance.camoBumpedSpecularShader;
					} else {
						m.shader = CamoManager.Instance.fastCamoDiffuseShader;
					}

					m.SetTexture("_CamoPatternMap", camoTexture);

					// The offset is reset so a new pattern starts unscrolled; Update then takes
					// over if the camo scrolls.
					m.SetTextureOffset("_CamoPatternMap", Vector2.zero);
					m.SetFloat("_ShouldRecolor", recolorFactor);
					m.SetTextureScale("_CamoPatternMap", tiling);
				}
			}
		}
	}
}

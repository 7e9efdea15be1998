/*
 * Runs a free-flying spectator camera that takes look input from the mouse or touch and movement
 * from keys or the cross-platform virtual axes. Awake caches the child camera and the
 * CharacterController. Start registers UpdateFast with MethodManager, and OnDestroy removes it.
 * Each UpdateFast first turns look input into a target rotation that the camera eases toward. It
 * then builds a movement vector from the camera's axes and moves the controller at a smoothed
 * speed along the last non-trivial direction.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using UnityStandardAssets.CrossPlatformInput;
using System.Collections.Generic;

public class Spectator : MonoBehaviour {

	public static Spectator singleton;

	[HideInInspector]
	public Camera mCamera;

    /// <summary>
    /// Set once in Awake: Android and iPhone use touch look and the cross-platform axes, and every
    /// other platform uses mouse and keys.
    /// </summary>
    private bool mobile;

	private Vector2 mouseDelta = Vector2.zero;
	/// <summary>
	/// Target orientation built up from look input. The camera eases toward it instead of snapping
	/// to it.
	/// </summary>
	private Quaternion desiredRotation;

	private float maxSpeed = 11;

	private CharacterController controller;

	/// <summary>
	/// Last direction that had real input. It is kept so the controller keeps gliding that way
	/// while currentSpeed eases down to zero.
	/// </summary>
	private Vector3 lastMovementVector;

	private float currentSpeed;

	/// <summary>
	/// Finger IDs whose touch began on the joystick or the weapon-switch button. Their drags are
	/// left out of look input until that ID starts a new touch elsewhere.
	/// </summary>
	private List<int> nonApplicableFingerIDs = new List<int>();

	void Awake() {
        singleton = this;
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            mobile = true;
        }
        else
        {
            mobile = false;
        }
		// Expects the camera on the first child of this object.
		mCamera = transform.GetChild(0).GetComponent<Camera>();
		desiredRotation = Quaternion.identity;
		controller = GetComponent<CharacterController>();
	}

    void Start()
    {
        MethodManager.singleton.AddMethod(UpdateFast);
        BlackFadeScript.Instance.Clear();
    }

    void OnDestroy()
    {
        if (MethodManager.singleton != null && MethodManager.singleton.methods.Contains(UpdateFast))
            MethodManager.singleton.RemoveMethod(UpdateFast);
    }

	void HandleMouseMovement() {
		// Cleared on every call so earlier input never carries over. While the game is paused the
		// method returns before the rotation is touched.
		mouseDelta = Vector2.zero;

		if (GameManager.paused) {
			return;
		}

        if (mobile)
        {
			float multiplier = 1f;

			if (Application.platform == RuntimePlatform.IPhonePlayer) {
                // Touch look on iPhone is four times as sensitive.
                multiplier *= 4;
			}

            if (Input.touchCount > 0)
            {
                foreach (Touch t in Input.touches)
                {
					if (t.phase == TouchPhase.Began) {
						if (nonApplicableFingerIDs.Contains(t.fingerId)) {

							// Duplicates are removed first so that the single Remove call below
							// clears every entry for this ID.
							nonApplicableFingerIDs = nonApplicableFingerIDs.Distinct().ToList();
							nonApplicableFingerIDs.Remove(t.fingerId);
						}
						
						// Touches that begin on the movement joystick or the weapon switch belong
						// to those controls and never turn the camera.
						if (ActualJoystick.singleton.IsPointInRange(t.position) || SwitchWeapon.Instance.IsPointInside(t.position)) {
							nonApplicableFingerIDs.Add(t.fingerId);
						}
					}
					if (t.phase == TouchPhase.Moved && !nonApplicableFingerIDs.Contains(t.fingerId)) {
						// Dividing by screen size makes a swipe resolution-independent: a drag
						// across the full width adds 60 times the sensitivity.
						mouseDelta.x += (((t.deltaPosition.x / Screen.width) * 60) * (GameManager.playerScript.originalSensitivityX) * multiplier); 
						mouseDelta.y += (((t.deltaPosition.y / Screen.height) * 60) * (GameManager.playerScript.originalSensitivityY) * multiplier);
					}
                }
            }
        }
		else
		{
			if (!Chatbox.Instance.isTyping)
			{
				mouseDelta.x = Input.GetAxis("Mouse X") * GameManager.playerScript.originalSensitivityX;
				mouseDelta.y = Input.GetAxis("Mouse Y") * GameManager.playerScript.originalSensitivityY;
			}
		}
			
		// Pitch subtracts the vertical delta so moving up looks up, and roll is held at zero.
		desiredRotation = Quaternion.Euler(desiredRotation.eulerAngles.x - mouseDelta.y, desiredRotation.eulerAngles.y + mouseDelta.x, 0f);
		// The factor 25 * deltaTime at 60 fps covers about 42% of the remaining angle per call.
		mCamera.transform.rotation = Quaternion.Lerp(mCamera.transform.rotation, desiredRotation, Time.deltaTime * 25f);

	}

    void UpdateFast() {
        // Neither look nor movement happens until a player script exists.
        if (!GameManager.playerScript)
            return;

		HandleMouseMovement ();

		Vector3 movementVector = Vector3.zero;

		// Forward wins over back, and left wins over right, when both are held. On mobile an axis
		// must pass 0.1, and its size scales the speed.
		if (Input.GetKey("w") || (mobile && CrossPlatformInputManager.GetAxis("Vertical") > 0.1f)) {
			float multiplier = 1f;
            if (mobile)
                multiplier = Mathf.Abs(CrossPlatformInputManager.GetAxis("Vertical"));
			// Movement follows the camera's full forward vector, so looking up and moving forward
			// flies upward.
			movementVector += mCamera.transform.forward * multiplier * maxSpeed;
		}
        else if (Input.GetKey("s") || (mobile && CrossPlatformInputManager.GetAxis("Vertical") < -0.1f)) {
			float multiplier = 1;
            if (mobile)
                multiplier = Mathf.Abs(CrossPlatformInputManager.GetAxis("Vertical"));
			movementVector -= mCamera.transform.forward * multiplier * maxSpeed;
		}

        if (Input.GetKey("a") || (mobile && CrossPlatformInputManager.GetAxis("Horizontal") < -0.1f))
        {
            float multiplier = 1f;
            if (mobile)
                multiplier = Mathf.Abs(CrossPlatformInputManager.GetAxis("Horizontal"));
            movementVector -= mCamera.transform.right * multiplier * maxSpeed;
        } 
        else if (Input.GetKey("d") || (mobile && CrossPlatformInputManager.GetAxis("Horizontal") > 0.1f))
        {
            float multiplier = 1f;
            if (mobile)
                multiplier = Mathf.Abs(CrossPlatformInputManager.GetAxis("Horizontal"));
            movementVector += mCamera.transform.right * multiplier * maxSpeed;
        }

		// Near-zero vectors are skipped so the stored direction can always be normalized.
		if (movementVector.magnitude > 0.1f) {
			lastMovementVector = movementVector;
		}

		// Speed eases toward the target size. Starting from 0 toward 11 at 60 fps, the first call
		// gives about 0.92.
		currentSpeed = Mathf.Lerp( currentSpeed, movementVector.magnitude, Time.deltaTime * 5f);

		controller.Move(lastMovementVector.normalized * Time.deltaTime * currentSpeed );

    }
}

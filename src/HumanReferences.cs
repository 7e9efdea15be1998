/*
 * Holds Inspector links to a character's bones, colliders and shadow, gathers the bones into an
 * array at Awake, and caches the first skinned mesh material and its color so others can restore
 * them.
 */
using UnityEngine;
using LostPolygon.SwiftShadows;

public class HumanReferences : MonoBehaviour
{
	public Transform rightHand;
	public Transform head;
	public Transform headCam;
	public Vector3 skinPosition;
	public Vector3 skinRotation;

	public Collider mainCollider;
	public Collider headCollider;
	public Transform tHips;
	public Transform tLeftThigh;
	public Transform tLeftKnee;
	public Transform tRightThigh;
	public Transform tRightKnee;
	public Transform tMiddleSpine;
	public Transform tLeftArm;
	public Transform tLeftForeArm;
	public Transform tRightArm;
	public Transform tRightForeArm;
	public Transform tHead;

	[HideInInspector]
	public Material defaultMaterial;
	public Material orangeColorMaterial;
	[HideInInspector]
	public Color originalColor;
	[HideInInspector]
	public Transform[] transforms;

	public SwiftShadow blobShadow;

	void Awake() {
		// The order is fixed: hips, left leg, right leg, spine, left arm, right arm, head, so
		// index 10 is always the head.
		transforms = new Transform[11];
		transforms[0] = tHips;
		transforms[1] = tLeftThigh;
		transforms[2] = tLeftKnee;
		transforms[3] = tRightThigh;
		transforms[4] = tRightKnee;
		transforms[5] = tMiddleSpine;
		transforms[6] = tLeftArm;
		transforms[7] = tLeftForeArm;
		transforms[8] = tRightArm;
		transforms[9] = tRightForeArm;
		transforms[10] = tHead;

		// Takes the first SkinnedMeshRenderer found in this object or its children; with none,
		// indexing the empty array throws.
		defaultMaterial = gameObject.GetComponentsInChildren<SkinnedMeshRenderer>()[0].material;
		// Shaders without _Color leave originalColor at its default value.
		if (defaultMaterial.HasProperty ("_Color")) {
			originalColor = defaultMaterial.color;
		}
	}

	/// <summary>
	/// Each collider is toggled only if assigned, so a missing head collider does not stop the main
	/// one.
	/// </summary>
	public void EnableTeammateColliders(bool enable) {
		if (mainCollider) {
			mainCollider.enabled = enable;
		}
		if (headCollider) {
			headCollider.enabled = enable;
		}
	}
}

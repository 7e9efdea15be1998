// Stand-in for the fracturing plugin's FracturedChunk (a MonoBehaviour, headless): keeps the last impact it is given and breaks nothing.
using UnityEngine;

public class FracturedChunk : MonoBehaviour
{
	public int impactCount { get; private set; }
	public Vector3 lastImpactPosition { get; private set; }
	public float lastImpactForce { get; private set; }
	public float lastImpactRadius { get; private set; }
	public bool lastImpactAlsoFreeChunks { get; private set; }

	public void Impact(Vector3 position, float force, float radius, bool alsoFreeChunks)
	{
		impactCount++;
		lastImpactPosition = position;
		lastImpactForce = force;
		lastImpactRadius = radius;
		lastImpactAlsoFreeChunks = alsoFreeChunks;
	}

	/// <summary>The chunk the ray hits first, if what it hits is one.</summary>
	public static FracturedChunk ChunkRaycast(Vector3 origin, Vector3 direction, out RaycastHit hit)
	{
		return Physics.Raycast(origin, direction, out hit, float.PositiveInfinity, ~0) ? hit.collider.GetComponent<FracturedChunk>() : null;
	}
}

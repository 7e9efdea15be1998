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

	/// <summary>
	/// Finds no chunk: returns null with a default hit. Generic in the hit type only so that this file builds before the
	/// physics stand-in (UnityEngine.RaycastHit) exists; the game's `out RaycastHit` call infers it.
	/// </summary>
	public static FracturedChunk ChunkRaycast<THit>(Vector3 origin, Vector3 direction, out THit hit) where THit : struct
	{
		hit = default(THit);
		return null;
	}
}

/*
 * Caches its ParticleSystem and writes "COLLISION" to the log each time Unity reports a particle
 * collision with another GameObject.
 */
using UnityEngine;

public class BloodSystemScript : MonoBehaviour
{

    ParticleSystem pSystem;
	// Use this for initialization
	void Start () {
        pSystem = GetComponent<ParticleSystem>();
    }

    private void OnParticleCollision(GameObject other)
    {
        Debug.Log("COLLISION");
    }
}

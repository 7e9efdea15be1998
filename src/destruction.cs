using UnityEngine;

/// <summary>
/// A breakable object of the level: shots take 34 a hit, an explosion 1000. When its health runs out
/// the broken version takes its place.
/// </summary>
public class destruction : MonoBehaviour
{
	public float health = 100f;
	public GameObject destroyedVersion;

	public void damage(float amount)
	{
		if (health <= 0f)
			return;
		health -= amount;
		if (health <= 0f)
		{
			Instantiate(destroyedVersion, transform.position, transform.rotation);
			Destroy(gameObject);
		}
	}
}

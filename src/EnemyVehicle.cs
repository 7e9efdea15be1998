using UnityEngine;

/// <summary>
/// An enemy vehicle of the campaign (the helicopter): each explosion that reaches it takes 100. It smokes
/// once hurt and, out of health, explodes and falls out of the sky.
/// </summary>
public class EnemyVehicle : MonoBehaviour
{
	public float health = 300f;
	public ParticleSystem damageSmoke;

	public void Damage(float amount)
	{
		if (health <= 0f)
			return;
		health -= amount;
		if (!damageSmoke.isPlaying)
			damageSmoke.Play();
		if (health <= 0f)
		{
			gameObject.tag = "Untagged";
			GameManager.Instance.playExplosionAtPoint(transform.position);
			Rigidbody body = GetComponent<Rigidbody>();
			body.isKinematic = false;
			body.useGravity = true;
		}
	}
}

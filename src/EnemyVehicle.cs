using UnityEngine;

/// <summary>
/// An enemy vehicle of the campaign.
/// Declared with the members its callers use; its behaviour comes with the jobs that damage it.
/// </summary>
public class EnemyVehicle : MonoBehaviour
{
	public void Damage(float amount)
	{
	}
}

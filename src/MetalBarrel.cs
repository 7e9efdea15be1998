using UnityEngine;

/// <summary>
/// A metal barrel that dents and can be crushed by a vehicle.
/// Declared with the members its callers use; its behaviour comes with the jobs that damage it.
/// </summary>
public class MetalBarrel : MonoBehaviour
{
	public void damage(float amount)
	{
	}

	public void Crushing()
	{
	}
}

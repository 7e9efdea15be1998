using UnityEngine;

/// <summary>
/// A breakable object of the level.
/// Declared with the members its callers use; its behaviour comes with the jobs that damage it.
/// </summary>
public class destruction : MonoBehaviour
{
	public void damage(float amount)
	{
	}
}

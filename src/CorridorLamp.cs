using UnityEngine;

/// <summary>
/// A corridor lamp that a shot breaks.
/// Declared with the members its callers use; its behaviour comes with the jobs that damage it.
/// </summary>
public class CorridorLamp : MonoBehaviour
{
	public void BreakLamp()
	{
	}
}

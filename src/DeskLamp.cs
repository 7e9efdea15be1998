using UnityEngine;

/// <summary>
/// A desk lamp that a shot breaks.
/// Declared with the members its callers use; its behaviour comes with the jobs that damage it.
/// </summary>
public class DeskLamp : MonoBehaviour
{
	public void BreakLamp()
	{
	}
}

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Keeps the colour its graphic had at the start, for scripts that fade it and restore it later.
/// </summary>
public class UIInitialColorScript : MonoBehaviour
{
	[HideInInspector]
	public Color originalColor;

	void Awake()
	{
		originalColor = GetComponent<Graphic>().color;
	}
}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The overhead view of the map with the conquest flag buttons.
/// Declared with the members its callers use; its behaviour comes with the multiplayer jobs.
/// </summary>
public class TopCamera : MonoBehaviour
{
	public static TopCamera singleton;

	public ConquestButton teamZeroButton;
	public ConquestButton teamOneButton;
	public Dictionary<int, ConquestButton> flagButtons = new Dictionary<int, ConquestButton>();

	void Awake()
	{
		singleton = this;
	}

	public void Show(bool show)
	{
	}

	public void ShowFlags(bool show)
	{
	}
}

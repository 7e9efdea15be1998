/*
 * Caches its own Transform in Awake; Update does nothing.
 */
using UnityEngine;

public class KeepCameraPosition : MonoBehaviour
{
	private Transform _trans;

	void Awake()
	{
		_trans = transform;
	}

	void Update()
	{
	}
}

/*
 * Moves the object to one of the stored world positions, chosen by its array index.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ChangeTransformWithEvent : MonoBehaviour
{
	public Vector3[] positions;

	public void SetToPosition(int position)
	{
		transform.position = positions[position];
	}
}

/*
 * Links a body part object to its AllyScript through a public reference.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class AllyBodyPartScript : MonoBehaviour
{
	public AllyScript allyScript;
}

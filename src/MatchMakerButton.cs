/*
 * Empty marker component that the match maker collects with GetComponentsInChildren.
 */
using UnityEngine;

public class MatchMakerButton : MonoBehaviour {
}

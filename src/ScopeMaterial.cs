/*
 * Holds per-weapon scope settings as inspector data, with no behaviour.
 */
using UnityEngine;

public class ScopeMaterial : MonoBehaviour 
{
	public Material scopeMat;
	public bool stillShowWeapon;
	public float scopeTextureScale;
}

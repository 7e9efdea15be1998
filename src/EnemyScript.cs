using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// A campaign or skirmish enemy soldier.
/// Declared with the members its callers use; its behaviour comes with the singleplayer combat jobs.
/// </summary>
public class EnemyScript : MonoBehaviour
{
	public enum WeaponType { AK47, M16, SPAS12, SniperRifle, UMP45, RPG7, FAMAS, MP412REX, SCARH, MPX }
	public enum AIMoveAction { Guarding }

	public float health = 100f;
	public bool unnaturallySpawned;
	public float ragdollLifetime;
	public Transform waypointParent;
	public Transform[] availableCoverPoints;
	public bool knifed;
	public bool headshotted;
	public AIMoveAction currentMoveAction;
	public bool followPlayer;
	public bool useAI;
	public WeaponType weaponEquipped;

	public bool damagePerson(float damage, Vector3 hitPoint, Vector3 direction, float force, bool headshot, GameObject damager)
	{
		return false;
	}

	public NavMeshAgent navmeshAgent()
	{
		return GetComponent<NavMeshAgent>();
	}

	public bool canHurt()
	{
		return false;
	}

	public void damagedFromAlly(AllyScript ally)
	{
	}

	public void explodeEnemy(Vector3 position, float force, float radius, GameObject damager)
	{
	}

	public void Flash()
	{
	}
}

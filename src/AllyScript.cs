using UnityEngine;

/// <summary>
/// A campaign or skirmish ally soldier.
/// Declared with the members its callers use; its behaviour comes with the singleplayer combat jobs.
/// </summary>
public class AllyScript : MonoBehaviour
{
	public enum AIMoveAction { FollowingPlayer }

	public float health = 100f;
	public bool unnaturallySpawned;
	public float ragdollLifetime;
	public Transform waypointParent;
	public Transform[] availableCoverPoints;
	public AIMoveAction currentMoveAction;
	public bool followPlayer;
	public bool useAI;
	public EnemyScript.WeaponType weaponEquipped;

	public bool damagePerson(float damage, Vector3 hitPoint, Vector3 direction, float force, bool headshot)
	{
		return false;
	}

	public Animator animator()
	{
		return GetComponentInChildren<Animator>();
	}

	public void explodeEnemy(Vector3 position, float force, float radius)
	{
	}

	public void goToEnemy(EnemyScript enemy)
	{
	}
}

/*
 * Marks one body-part collider of a player and applies hits from throwing knives to that player,
 * counting head parts as headshots.
 */
using UnityEngine;

public class PlayerscriptReference : MonoBehaviour
{
    public bool teammate;
    public PlayerScript playerScript;
    public BodyPartDamageType damageType;
    Rigidbody rb;

    /// <summary>
    /// Makes the collider a trigger and adds a kinematic, gravity-free Rigidbody, so physics
    /// neither pushes nor drops the part while contacts still report.
    /// </summary>
    void Start()
    {
        GetComponent<Collider>().isTrigger = true;
        rb = gameObject.AddComponent<Rigidbody>();
        rb.isKinematic = true;
        rb.useGravity = false;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.name.Contains("Knife") && other.attachedRigidbody)
        {  
            if (other.attachedRigidbody.velocity.magnitude > 5)
            { 
                ThrownKnife thrownKnife = other.GetComponent<ThrownKnife>();

                // Damage is dealt only in multiplayer, only for a knife thrown by the local
                // player, and only on a non-teammate, so only the thrower's client applies the
                // hit.
                if (GameManager.playerScript && GameManager.multiplayer && thrownKnife.throwerNetID == GameManager.playerScript.mPhotonPlayer.ID && !teammate)
                {
                    bool headshotted = false;
                    if (damageType == BodyPartDamageType.Head)
                    { 
                        headshotted = true;
                    }
                    playerScript.hurt(200, GameManager.playerScript.transform, other.transform.position, headshotted, PlayerScript.WeaponType.THROWINGKNIFE);
                    if (headshotted)
                    { 
                        playerScript.Headshotted();
                    }
                }

                // Every knife moving faster than 5 is halved at each part it enters, whether it
                // dealt damage or not. A knife entering at 12 leaves at 6, can still hit one more
                // part and drops to 3, and after that no part counts it.
                other.attachedRigidbody.velocity = other.attachedRigidbody.velocity * 0.5f;
            }
        }
    }

    public enum BodyPartDamageType
    {
        Normal, Head, Leg
    }
}

/*
 * Holds a bullet's data (pool index, lifetime, damage, owner) and caches its transform,
 * CapsuleCollider, Rigidbody and ParticleSystem once in Awake.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class BulletScript : MonoBehaviour
{

    public int indexInPool;
    public float lifetime;

    public float damage;

    public GameObject owner;

    ContactPoint lastContactPoint;
    Vector3 lastNormal;

    GameObject lastHitGameObject;

    private bool toDestroy;
    bool hurtEnemy;

    ParticleSystem pSystem;
    Transform componentTransform;

    CapsuleCollider capsuleCollider;
    Rigidbody body;

    // Use this for initialization
    void Awake()
    {
        componentTransform = transform;

        capsuleCollider = GetComponent<CapsuleCollider>();
        body = GetComponent<Rigidbody>();
        pSystem = GetComponent<ParticleSystem>();
    }
}

/*
 * Moves a thrown knife as a physics body. Each fixed step it casts a ray along the path moved
 * since the previous step, so a fast knife cannot pass through a target between steps. Hits on
 * players or enemies apply damage, and hits on the Default layer stop the knife. From 1.5 s after
 * a throw, UpdateFast checks whether the local player is close enough to pick the knife up. A
 * pickup raises the GrenadesLeft count and deactivates the parent object, as does a 20 s timer.
 * UpdateFast is registered with MethodManager in Start and removed in OnDestroy.
 */
using UnityEngine;

public class ThrownKnife : MonoBehaviour {

	Rigidbody mRigidBody;
    Vector3 originalPosition;
    public int throwerNetID;
    public LayerMask raycastMask;
    float timeSincePickUpCheck;
    float timeSinceThrown;
    bool dead = false;
    Vector3 lastPosition;
    TrailRenderer mTrail;
    // Use this for initialization
    void Awake () {
        mRigidBody = GetComponent<Rigidbody>();
        originalPosition = transform.localPosition;
        mRigidBody.solverIterationCount = 4;
        mTrail = GetComponent<TrailRenderer>();
	}
    void Start() {
        MethodManager.singleton.AddMethod(UpdateFast);
    }
	public void Throw(Vector3 position, Vector3 velocity, int netID) {
        mRigidBody.isKinematic = false;
        timeSinceThrown = 0;
        dead = false;
        throwerNetID = netID;
        transform.position = position;
        // Both positions are set so the next physics step starts from the throw point.
        mRigidBody.position = position;
        // 6π rad/s is three turns per second around the world z axis.
        mRigidBody.angularVelocity = new Vector3(0, 0, Mathf.PI * 6);
        mRigidBody.velocity = velocity;
        // Without this, the first ray would run from where the knife last stopped.
        lastPosition = position;
        // Stops the trail drawing a line from the old position.
        mTrail.Clear();
        Invoke("DisableSelf", 20);
    }
    void OnCollisionEnter(Collision collision) {
        // Each collision cuts speed to 30%, e.g. 20 to 6 units/s.
        mRigidBody.velocity = mRigidBody.velocity * 0.3f;
        if(dead) {
            return;
        }
    }
    void FixedUpdate() {
        // A squared speed above 25 means faster than 5 units/s; slower knives hit nothing.
        if(mRigidBody.velocity.sqrMagnitude > 25f) {
            var moveDirection = (transform.position - lastPosition).normalized;
            RaycastHit hit;
            // The ray length equals the distance moved since the last step, so it covers exactly
            // that segment.
            if(Physics.Raycast(lastPosition, moveDirection, out hit, Vector3.Magnitude(transform.position - lastPosition), raycastMask)) {
                if(hit.collider.gameObject.CompareTag("Player") && GameManager.playerLiving) { 
                    PlayerscriptReference player = hit.collider.GetComponent<PlayerscriptReference>();
                    // Only the thrower's client applies player damage, and only in multiplayer to
                    // non-teammates.
                    if(GameManager.multiplayer && GameManager.playerScript && player && throwerNetID == GameManager.playerScript.mPhotonPlayer.ID && !player.teammate) {
                        bool headshot = false;
                        if(player.damageType == PlayerscriptReference.BodyPartDamageType.Head) {
                            headshot = true;
                        }
                        
                        if(player) {
                            player.playerScript.hurt(120, GameManager.playerScript.transform, hit.point, headshot, PlayerScript.WeaponType.THROWINGKNIFE);
                            player.playerScript.Knifed();
                            if(headshot) {
                                player.playerScript.Headshotted();
                            }
                        }
                    }
                }
                else if(hit.collider.gameObject.CompareTag("Enemy")) {
                    bool headshot = false;
                    if(hit.collider.gameObject.name.Contains("Head")) {
                        Debug.Log("HEADSHOT!");
                        headshot = true;
                    }
                    bool playAudio = true;
                    var bodyPart = hit.collider.gameObject.GetComponent<EnemyBodyPartScript>();
                    EnemyScript enemyScript = null;
                    if(bodyPart) {
                        enemyScript = bodyPart.enemyScript;
                    }
                    else {
                        enemyScript = hit.collider.gameObject.GetComponent<EnemyScript>();
                    }
                    // dead is reset only in Throw, so an enemy takes knife damage at most once per
                    // throw.
                    if(enemyScript && !dead) { 
                        dead = true;
                        if(headshot) {
                            enemyScript.headshotted = true;
                        }
                        enemyScript.knifed = true;
                        // A hit marker is shown only when damagePerson returns true.
                        if(enemyScript.damagePerson(200, hit.point, hit.normal, 30, playAudio, GameManager.playerScript.gameObject)) {
                            GameManager.Instance.showHitMarker(hit.point, new Color(), 1);
                        }
                    }
                }
                else if(hit.collider.gameObject.layer == LayerMask.NameToLayer("Default")) {
                    mRigidBody.velocity = Vector3.zero;
                    mRigidBody.angularVelocity = Vector3.zero;
                    // Places the knife 0.4 units out along the surface normal so it rests outside
                    // the surface.
                    mRigidBody.position = hit.point + hit.normal * 0.4f;
                }
            }
        }
        // Updated even at low speed so the next ray starts from the current position.
        lastPosition = transform.position;
    }
    void OnDestroy() {
        if(MethodManager.singleton && MethodManager.singleton.methods.Contains(UpdateFast)) {
            MethodManager.singleton.RemoveMethod(UpdateFast);
        }
    }
    void UpdateFast () {
        timeSincePickUpCheck += Time.deltaTime;
        timeSinceThrown += Time.deltaTime;
        if(timeSinceThrown >= 1.5f) {
            if(timeSincePickUpCheck >= 0.4f) {
                // In single player any knife can be picked up; in multiplayer only the thrower's
                // own.
                if(!GameManager.multiplayer || (GameManager.multiplayer && GameManager.playerScript && throwerNetID == GameManager.playerScript.mPhotonPlayer.ID)) {
                    timeSincePickUpCheck = 0f;
                    if(GameManager.playerScript) {
                        // A squared distance below 25 means within 5 units.
                        if((GameManager.playerScript.transform.position - transform.position).sqrMagnitude < 25) {
                            GrenadesLeft.Instance.setGrenadesLeft(Mathf.Min(GrenadesLeft.Instance.getGrenadesLeft() + 1, GrenadesLeft.Instance.GetMaxGrenades()));
                            // Cancels the 20 s timer so DisableSelf does not run a second time.
                            CancelInvoke("DisableSelf");
                            DisableSelf();
                        }
                    }
                }
            }
        }
    }
    void DisableSelf() {
        mRigidBody.velocity = Vector3.zero;
        mRigidBody.angularVelocity = Vector3.zero;
        mRigidBody.isKinematic = true;
        // The parent is deactivated, so the knife needs a parent object.
        transform.parent.gameObject.SetActive(false);
    }
}

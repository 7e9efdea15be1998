/*
 * Pooled gore object whose child rigidbodies, inactive ones included, are gathered in Awake. Reset
 * scatters them near the parent, zeroes their motion and schedules the whole object to hide, and
 * SetVelocity launches them with random spin.
 */
using UnityEngine;

public class Gibs : MonoBehaviour {

    Rigidbody[] rigidbodies;

    AudioSource audio;

    void Awake() {
        rigidbodies = GetComponentsInChildren<Rigidbody>(true);
    }

    void HideGibs() {
        gameObject.SetActive(false);
    }

    public void Reset() {
        for(int i = 0; i < rigidbodies.Length; i++) {
            rigidbodies[i].velocity = Vector3.zero;
            rigidbodies[i].angularVelocity = Vector3.zero;
            rigidbodies[i].transform.localPosition = new Vector3(Random.Range(-0.1f, 0.1f), Random.Range(-0.1f, 0.1f), Random.Range(-0.1f, 0.1f));
            rigidbodies[i].interpolation = RigidbodyInterpolation.None;
            rigidbodies[i].interpolation = RigidbodyInterpolation.Interpolate;
        }

        // Cancelling first stops an earlier timer from hiding a reused gib early; each Reset
        // restarts the full 5 s.
        CancelInvoke("HideGibs");
        Invoke("HideGibs", 5f);
    }

    public void SetVelocity(Vector3 velocity) {
        for(int i = 0; i < rigidbodies.Length; i++) {
            rigidbodies[i].velocity = velocity;
            rigidbodies[i].angularVelocity = new Vector3(Random.Range(-50f, 50f), Random.Range(-50f, 50f), Random.Range(-50f, 50f));
        }
    }
}

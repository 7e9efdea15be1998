using System;
using UnityEngine;

public class AmmoPickup : MonoBehaviour {
  public PlayerScript.WeaponType ammoType;
  public int ammo;
  public bool randomAmount = false;

  void Start() {
    if (randomAmount) {
      // Integer Random.Range excludes the max, so ammo is 20 to 39.
      ammo = UnityEngine.Random.Range(20, 40);
    }
  }

  void Update() {
    // Compares squared distances, so the pickup radius is 2.5 units.
    if ((GameManager.playerColliderGlobal.transform.position - transform.position).sqrMagnitude < 2.5f * 2.5f) {
      // NOTE: This will not work for multiplayer if/when 
      // that is implemented.
      if (GameManager.playerScript.addAmmo(ammo, ammoType)) {
        Destroy(gameObject);
      }
    }
  }
}

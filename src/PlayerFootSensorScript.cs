/*
 * Sets the global ground flag whenever the foot trigger enters any collider, whatever its tag;
 * nothing here clears it.
 */
using UnityEngine;

public class PlayerFootSensorScript : MonoBehaviour {


    void OnTriggerEnter(Collider col)
    {
        GameManager.isPlayerTouchingGround = true;

        if(col.gameObject.tag == "Grass")
        {
            GameManager.isPlayerTouchingGround = true;
        }
    }


}

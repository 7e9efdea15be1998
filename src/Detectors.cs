/*
 * Persists across scene loads and starts the anti-cheat wall hack detector. When a detection is
 * reported while in a room, it disconnects from Photon.
 */
using UnityEngine;
using CodeStage.AntiCheat.Detectors;

public class Detectors : MonoBehaviour {

    void Start() {
        DontDestroyOnLoad (gameObject);
        WallHackDetector.StartDetection(OnWallHackDetected);
    }


    void OnWallHackDetected() {
        if (PhotonNetwork.inRoom) {
            PhotonNetwork.Disconnect();
        }
    }
}

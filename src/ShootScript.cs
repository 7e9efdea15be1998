/*
 * A touch fire button. A press fires once in semi-auto mode and holds GameManager.isShooting true,
 * and UpdateFast, registered with MethodManager, clears the flag shortly after release. During an
 * Elimination round a press can also move the player's spectator view to the next teammate.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ShootScript : MonoBehaviour, IPointerDownHandler, IEventSystemHandler, IPointerUpHandler
{

    public static ShootScript singleton;
    /// <summary>
    /// In Elimination nobody counts as a teammate; in other modes a player does when their team
    /// number matches the local player's.
    /// </summary>
    public bool IsPlayerOnTeam(PlayerScript p) {
        return MatchManager.singleton.mpMode != MatchManager.MultiplayerMode.Elimination && p.teamNumber == GameManager.playerScript.teamNumber;
    }

    bool heldDown;
    /// <summary>
    /// Counts UpdateFast ticks since the last release or enable.
    /// </summary>
    int updatesSinceUp;

    void Awake()
    {
        singleton = this;
        image = GetComponent<UnityEngine.UI.Image>();
    }

    void Start()
    {
        MethodManager.singleton.AddMethod(UpdateFast);
    }

    void UpdateFast()
    {
        updatesSinceUp++;
        if (heldDown)
            GameManager.isShooting = true;
        // The flag lingers briefly after release: counting from 0, it is cleared on the third
        // tick, when the count reaches 3, so even a quick tap registers as shooting.
        if (updatesSinceUp > 2 && !heldDown)
            GameManager.isShooting = false;
        
    }

    void OnDestroy()
    {
        // Removal is attempted only when the manager still exists and UpdateFast is registered
        // with it.
        if (MethodManager.singleton && MethodManager.singleton.methods.Contains(UpdateFast))
            MethodManager.singleton.RemoveMethod(UpdateFast);
    }

    void OnEnable()
    {
        heldDown = false;
        updatesSinceUp = 0;
    }

    void OnDisable()
    {
        heldDown = false;
        updatesSinceUp = 0;
    }

    public void OnPointerDown(PointerEventData data)
    {
        heldDown = true;

        // Switching view needs multiplayer Elimination with the round started, timeDead above two
        // seconds and the vehicle camera in use.
        if (GameManager.multiplayer && MatchManager.singleton && GameManager.playerScript && GameManager.playerScript.timeDead > 2f && GlobalVehicleCamera.Instance.inUse && MatchManager.singleton.mpMode == MatchManager.MultiplayerMode.Elimination && MatchManager.singleton.roundStarted)
        {
            GameManager.playerScript.SpectateNextPlayerOnTeam();
        }

        if (GameManager.playerScript)
        {
            GameManager.playerScript.SemiAutoShoot();
        }
    }

    public void OnPointerUp(PointerEventData data)
    {
        heldDown = false;
        updatesSinceUp = 0;
    }

    public Sprite shootSprite;
    UnityEngine.UI.Image image;

    float timeSinceKnifeCheck;

    public Sprite knifeSprite;
    bool isKnifeButton;
}

/*
 * On-screen knife button for touch play: it is shown only while a living enemy is close and in
 * front of the player's camera, and pressing it makes the player knife. The visibility check is
 * registered with MethodManager as UpdateFast and rescans every 0.2 seconds.
 */
#pragma warning disable 618, 108
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class KnifeButton : MonoBehaviour, IPointerDownHandler {
  GraphicColorExtra mImage;  

  void Awake(){
    mImage = GetComponent<GraphicColorExtra>();

    // On other platforms the component is disabled here, so Start does not run and UpdateFast is
    // not registered unless it is enabled again.
    if (Application.platform != RuntimePlatform.IPhonePlayer
       && Application.platform != RuntimePlatform.Android
       && Application.platform != RuntimePlatform.OSXEditor) 
    {
      mImage.enabled = false;
      enabled = false;
    }
  }

  void Start(){
    MethodManager.singleton.AddMethod(UpdateFast);
  }

  void OnDestroy(){
    if (MethodManager.singleton && MethodManager.singleton.methods.Contains(UpdateFast)) {
      MethodManager.singleton.RemoveMethod(UpdateFast);
    }
  }

  bool isKnifeButton;
  float timeSinceKnifeCheck;

  void UpdateFast(){
    if(CustomizeHUDScript.Instance.isEditing) {
      // While the HUD is being edited the button stays visible regardless of enemies.
      mImage.enabled = true;
      return;
    }

    timeSinceKnifeCheck += Time.deltaTime;
    // Throttles the scan; the timer is reset to zero rather than reduced, so leftover time is
    // dropped.
    if (timeSinceKnifeCheck >= 0.2f) {
      timeSinceKnifeCheck = 0;

      isKnifeButton = false;
      if (GameManager.multiplayer && GameManager.playerScript) {
        //Check for multiplayer knife
        foreach (var player in GameManager.players) {
          if (player.Value && player.Value.mpHealth > 0 && player.Value != GameManager.playerScript && MatchManager.singleton && !GameManager.playerScript.IsPlayerOnTeam(player.Value, GameManager.playerScript)) {
            Vector3 toEnemy = player.Value.transform.position - GameManager.playerScript.transform.position;
            // Squared distances avoid a square root: an enemy 2 units away gives 4, under 4.84,
            // and counts if it also lies within 55 degrees of the camera's forward direction.
            if (toEnemy.sqrMagnitude < 2.2f * 2.2f && Vector3.Angle(GameManager.playerScript.mCamera.transform.forward, toEnemy.normalized) < 55f) {
              isKnifeButton = true;
            }
          }
        }
      }else if (GameManager.playerScript) {
        //Check for singleplayer knife
        for (int i = 0; i < GameManager.enemies.Length; ++i) {
          if (GameManager.enemies[i].gObject && GameManager.enemies[i].script.health > 0) {
            Vector3 toEnemy = GameManager.enemies[i].gObject.transform.position - GameManager.playerScript.transform.position;
            // Single player uses a 2 unit range instead of the multiplayer 2.2.
            if (toEnemy.sqrMagnitude < 2f * 2f && Vector3.Angle(GameManager.playerScript.mCamera.transform.forward, toEnemy.normalized) < 55f) {
              isKnifeButton = true;
            }
          }
        }
      }

      mImage.enabled = isKnifeButton;
    }
  }

  public void OnPointerDown(PointerEventData data){
    if (CustomizeHUDScript.Instance.isEditing)  return;
    GameManager.playerScript.Knife();
  }
}

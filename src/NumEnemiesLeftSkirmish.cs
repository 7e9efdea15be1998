/*
 * Keeps the skirmish score and ends the match. enemyKilled and allyKilled count deaths; the
 * player's team score is the number of dead enemies, and the enemy score is the number of dead
 * allies. The first side to reach GameManager.killsToWin shows a win or lose message and, five
 * seconds later, loads the LevelComplete scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class NumEnemiesLeftSkirmish : MonoBehaviour {

  Text mText;

  public static NumEnemiesLeftSkirmish Instance;
  public Text winLoseSkirmishText;
  bool mGameOver;
  int deadEnemies;
  int deadAllies;
  void Awake() {
    mText = GetComponent<Text>();
    Instance = this;
  }

  void Start() {
    if (GameManager.isSkirmish) {
      mText.text = "YOUR TEAM: 0 ENEMY TEAM: 0";
    }
    if (GameManager.multiplayer) {
      // Multiplayer clears the text even when skirmish has already set it.
      mText.text = string.Empty;
    }
  }

  void updateText() {
    if (GameManager.isSkirmish) {
      mText.text = "YOUR TEAM: " + deadEnemies + " ENEMY TEAM: " + deadAllies;
      if (deadEnemies >= GameManager.killsToWin && !mGameOver) { 
        Invoke("returnToMainMenu",5);
        // mGameOver stops later kills from scheduling the return again.
        mGameOver = true;
        winLoseSkirmishText.enabled = true;
        winLoseSkirmishText.text = "YOU WIN!\nReturning to main menu...";
      } else if (deadAllies >= GameManager.killsToWin && !mGameOver) {
        Invoke("returnToMainMenu",5);
        mGameOver = true;
        winLoseSkirmishText.enabled = true;
        winLoseSkirmishText.text = "YOU LOSE.\nReturning to main menu...";
      }
    }
  }

  void returnToMainMenu() {
    PlayerPrefs.SetInt("LoadMainMenu",1);
    System.GC.Collect();
    Resources.UnloadUnusedAssets();
    Application.LoadLevel("LevelComplete");
  }

  public void enemyKilled() {
    deadEnemies++;
    updateText();

  }

  public void allyKilled(){
    deadAllies++;
    updateText();

  }

}

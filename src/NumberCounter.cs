/*
 * Shows a clamped integer in a text label.
 */
using UnityEngine;
using UnityEngine.UI;

public class NumberCounter : MonoBehaviour {

  int numberValue;

  Text mText;

  public int max = 10;
  public int min = 1;
  public int startingNumber = 1;

  void Awake() {
    mText = GetComponent<Text>();
    numberValue = startingNumber;
    mText.text = string.Empty + numberValue;
  }

  public int getValue() {
    return numberValue;
  }

  public void IncreaseBy(int amount) {
    // E.g. with value 9 and max 10, IncreaseBy(5) gives 10; startingNumber itself is not clamped.
    numberValue = Mathf.Clamp(numberValue + amount, min, max);
    mText.text = string.Empty + numberValue;
  }

}

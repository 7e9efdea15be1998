/*
 * Eases a UI element's point anchor toward the anchor given to MoveAnchor, closing about 5 ×
 * deltaTime of the gap each frame.
 */
using UnityEngine;

public class MoveUIObject : MonoBehaviour {

  RectTransform rt;
  Vector2 newAnchor;

  void Awake() {
    rt = GetComponent<RectTransform>();
    newAnchor = rt.anchorMin;
  }

  public void MoveAnchor(Vector2 anchor) {
    newAnchor = anchor;
  }

  void Update() {
    if (newAnchor != rt.anchorMin) {
      rt.anchorMin = Vector2.Lerp(rt.anchorMin, newAnchor, Time.deltaTime * 5);
      rt.anchorMax = rt.anchorMin;
    }
  }
}

/*
 * Controls a name tag above a character: its renderers, a triangle marker, a health bar and its
 * height. UpdateFast, registered with MethodManager, eases the tag toward the target height set by
 * SetToCrouchHeight or ResetHeight. The first renderer stands for all of them when checking
 * whether the tag is shown.
 */
using UnityEngine;

public class NameTagScript : MonoBehaviour {

  public Renderer[] renderers;
  public TextMesh textMesh;
  public MeshRenderer triangle;
  public Transform healthChangeTransform;

  public void SetColor(Color c) {
    for (int i = 0; i < renderers.Length; i++) {
      renderers[i].material.color = c;
      if (renderers[i].material.HasProperty("_TintColor")) {
        // The tint is half of each channel, alpha included; e.g. white gives (0.5, 0.5, 0.5, 0.5).
        renderers[i].material.SetColor("_TintColor", new Color(c.r / 2, c.g / 2, c.b / 2, c.a / 2));
      }
    }
  }

  Transform mTransform;

  bool flashingTriangle;

  Vector3 originalPosition;
  Vector3 targetPosition;

  void Awake() {
    mTransform = transform;
    originalPosition = transform.localPosition;
    targetPosition = originalPosition;
  }

  void Start() {
    MethodManager.singleton.AddMethod(UpdateFast);
  }

  public void SetToCrouchHeight() {
    targetPosition = new Vector3(0, -0.25f, 0);
  }

  public void ResetHeight() {
    targetPosition = originalPosition;
  }

  public void SetHealthNormalized(float h) {
    // h scales only the bar's width; e.g. 0.5 draws the bar at half its full width.
    healthChangeTransform.localScale = new Vector3(h, healthChangeTransform.localScale.y, healthChangeTransform.localScale.z);  
  }

  void UpdateFast() {
    mTransform.localPosition = Vector3.Lerp(mTransform.localPosition, targetPosition, Time.deltaTime * 5);
  }

  void OnDestroy() {
    if (MethodManager.singleton && MethodManager.singleton.methods.Contains(UpdateFast)) {
      MethodManager.singleton.RemoveMethod(UpdateFast);
    }
  }

  public void Hide() {
    if (!renderers[0].enabled) {
      return;
    }
    for (int i = 0; i < renderers.Length; i++) {
      renderers[i].enabled = false;
    }
    // A triangle started by ShowTriangle stays visible after the tag is hidden.
    if (flashingTriangle) {
      triangle.enabled = true;
    }
  }

  public void HideAll() {
    if (!renderers[0].enabled && !triangle.enabled) {
      return;
    }
    flashingTriangle = false;
    for (int i = 0; i < renderers.Length; i++) {
      renderers[i].enabled = false;
    }
  }

  public void HideTriangle() {
    flashingTriangle = false;
    if (!renderers[0].enabled) {
      // The triangle is switched off only while the main tag is hidden.
      triangle.enabled = false;
    }
  }

  public void ShowTriangle(float time = -1) {
    if (!GameManager.Instance.hudEnabled) {
      return;
    }
    flashingTriangle = true;
    triangle.enabled = true;
    if (IsInvoking("HideTriangle")) {
      CancelInvoke("HideTriangle");
    }
    // A time of zero or less leaves the triangle up until HideTriangle is called; in either case,
    // any earlier timer is cancelled first.
    if (time > 0) {
      Invoke("HideTriangle", time);
    }
  }

  public void Show() {
    if (!GameManager.Instance.hudEnabled) {
      return;
    }
    if (renderers[0].enabled) {
      return;
    }
    for (int i = 0; i < renderers.Length; i++) {
      renderers[i].enabled = true;
    }
  }

  public void SetName(string name) {
    textMesh.text = name;
  }
}

/*
 * Shows a tinted mesh overlay that fades in for the nuke killstreak. ShowNuke resets the tint
 * alpha, and UpdateFast raises it by deltaTime / 8 up to 0.45, which takes about 3.6 seconds. If
 * the cap is reached while the player's killstreak is Nuke, the killstreak ends and the overlay
 * hides.
 */
using UnityEngine;

public class NukeOverlay : MonoBehaviour {

  public static NukeOverlay singleton;

  Material nukeMaterial;
  bool showingNuke;
  float nukeAlpha;

  void Awake() {
    nukeMaterial = GetComponent<MeshRenderer>().material;
    // Awake leaves the object inactive, so Start and its UpdateFast registration wait until the
    // overlay is first activated.
    HideNuke();
  }

  void Start() {
    MethodManager.singleton.AddMethod(UpdateFast);
  }

  /// <summary>
  /// singleton is set only here, not in Awake.
  /// </summary>
  public void SetAsSingleton() {
    singleton = this;
  }

  void OnDestroy() {
    if (MethodManager.singleton && MethodManager.singleton.methods.Contains(UpdateFast)) {
      MethodManager.singleton.RemoveMethod(UpdateFast);
    }
  }

  public void ShowNuke() {
    showingNuke = true;
    nukeAlpha = 0;
    GetComponent<MeshRenderer>().enabled = true;
    nukeMaterial.SetColor("_TintColor", new Color(0.5f, 0.5f, 0.5f, 0));
    gameObject.SetActive(true);
  }

  public void HideNuke() {
    showingNuke = false;
    nukeMaterial.SetColor("_TintColor", new Color(0.5f, 0.5f, 0.5f, 0));
    GetComponent<MeshRenderer>().enabled = false;
    gameObject.SetActive(false);
    nukeAlpha = 0f;
  }

  public void SetColor(Color c) {
    if (c.a == 0 && gameObject.activeSelf) {
      gameObject.SetActive(false);
      return;
    }
    nukeMaterial.SetColor("_TintColor", c);
    gameObject.SetActive(true);
  }

  void UpdateFast() {
    if (!gameObject.activeSelf) {
      return;
    }
    if (showingNuke) {
      nukeAlpha = Mathf.Min(nukeAlpha + Time.deltaTime / 8f, 0.45f);
      nukeMaterial.SetColor("_TintColor", new Color(0.5f, 0.5f, 0.5f, nukeAlpha));
      // Mathf.Min returns exactly 0.45 at the cap, so this equality check holds.
      if (nukeAlpha == 0.45f && GameManager.playerScript && GameManager.playerScript.currentKillstreak == KillstreakManager.Killstreak.Nuke) {
        KillstreakManager.singleton.DisableKillstreak();
        HideNuke();
      }
    }
  }
}

/*
 * Applies the saved graphics quality preset to Unity's quality settings once the player exists.
 * Start finds a soft-shadowed directional light, turns off terrain shadows and spawns an inactive
 * shadow light aligned to it. It then schedules SetGraphics, which polls every second until
 * GameManager.playerScript is set. Once the player exists, SetGraphics sets texture, lighting,
 * shadow, skinning and LOD values and switches the shadow light on or off to match the preset.
 */
using UnityEngine;

public class ApplyGraphicsOptions : MonoBehaviour {
  public enum GraphicsOption { VeryLow, Low, Medium, High, Ultra };

  string graphicsSettings = "Medium";
  public GameObject shadowLightPrefab;
  GameObject shadowLight = null;
  Light sun = null;

  void Start () {
    // On the Linux player nothing here runs: no shadow light is spawned and SetGraphics is never
    // scheduled.
    if (Application.platform == RuntimePlatform.LinuxPlayer) {
      return;
    }
    string qualityString = PlayerPrefs.GetString("graphics");
    Light[] lights = Object.FindObjectsOfType<Light>();
    for (int i = 0; i < lights.Length; i++) {
      Light l = lights[i];
      // The first directional light with soft shadows is taken as the sun; if none exists the
      // shadow light keeps the prefab's rotation.
      if (l.type == LightType.Directional && l.shadows == LightShadows.Soft) {
        sun = l;
        break;
      }
    }
    Terrain[] terrains = Object.FindObjectsOfType<Terrain>();
    for (int i = 0; i < terrains.Length; i++) {
      terrains[i].castShadows = false;
    }
    shadowLight = Instantiate(shadowLightPrefab);
    if (sun) {
      Debug.Log("Sun found!");
      shadowLight.transform.rotation = sun.transform.rotation;
    }
    shadowLight.SetActive(false);

    // This overwrites the Medium default with the stored pref, so a pref that was never saved
    // matches no case in SetGraphics and no settings change.
    graphicsSettings = qualityString;
    Invoke("SetGraphics", 1f);
  }

  void SetGraphics() {
    // Reschedules itself one second later until GameManager.playerScript is set, so the preset is
    // applied only after the player spawns.
    if (!GameManager.playerScript || Application.platform == RuntimePlatform.LinuxPlayer) {
      Invoke("SetGraphics", 1f);
      return;
    }
    // Labels are matched as exact strings, for example "Very Low" with a space; the three lowest
    // presets use zero shadow distance and keep the shadow light off, while High and Ultra turn it
    // on with 50 and 100 unit shadow distances.
    switch(graphicsSettings) {
      case "Very Low":
        QualitySettings.anisotropicFiltering = AnisotropicFiltering.Disable;
        QualitySettings.masterTextureLimit = 1;
        QualitySettings.pixelLightCount = 0;
        QualitySettings.particleRaycastBudget = 8;
        QualitySettings.shadowDistance = 0f;
        QualitySettings.blendWeights = BlendWeights.OneBone;
        QualitySettings.lodBias = 0.5f;
        if (shadowLight) {
          shadowLight.SetActive(false);
        }
        break;
      case "Low":
        QualitySettings.anisotropicFiltering = AnisotropicFiltering.Enable;
        QualitySettings.masterTextureLimit = 0;
        QualitySettings.pixelLightCount = 1;
        QualitySettings.particleRaycastBudget = 16;
        QualitySettings.shadowDistance = 0f;
        QualitySettings.blendWeights = BlendWeights.TwoBones;
        QualitySettings.lodBias = 0.6f;
        if (shadowLight) {
          shadowLight.SetActive(false);
        }
        break;
      case "Medium":
        QualitySettings.anisotropicFiltering = AnisotropicFiltering.Enable;
        QualitySettings.masterTextureLimit = 0;
        QualitySettings.pixelLightCount = 1;
        QualitySettings.particleRaycastBudget = 32;
        QualitySettings.shadowDistance = 0f;
        QualitySettings.blendWeights = BlendWeights.TwoBones;
        QualitySettings.lodBias = 0.7f;
        if (shadowLight) {
          shadowLight.SetActive(false);
        }
        break;
      case "High":
        QualitySettings.anisotropicFiltering = AnisotropicFiltering.Enable;
        QualitySettings.masterTextureLimit = 0;
        QualitySettings.pixelLightCount = 2;
        QualitySettings.particleRaycastBudget = 32;
        QualitySettings.shadowDistance = 50f;
        QualitySettings.blendWeights = BlendWeights.FourBones;
        QualitySettings.lodBias = 1f;
        if (shadowLight) {
          shadowLight.SetActive(true);
        }
        break;
      case "Ultra":
        QualitySettings.anisotropicFiltering = AnisotropicFiltering.ForceEnable;
        QualitySettings.masterTextureLimit = 0;
        QualitySettings.pixelLightCount = 3;
        QualitySettings.particleRaycastBudget = 64;
        QualitySettings.shadowDistance = 100f;
        QualitySettings.blendWeights = BlendWeights.FourBones;
        QualitySettings.lodBias = 1.3f;
        if (shadowLight) {
          shadowLight.SetActive(true);
        }
        break;
      default:
        break;
    }
  }

  void Update () {}
}

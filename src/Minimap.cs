/*
 * Draws a rotating minimap centred on the player. Start renders the level once from an overhead
 * camera into a 1024-square sprite and records the level's corner markers. Each UpdateFast tick,
 * registered with MethodManager, moves the sprite's pivot to the player's (or spectator camera's)
 * place on the map, turns it with their yaw, and scales it to the minimap's current width.
 * Registered MinimapItems are parented under the minimap and placed at their scaled, rotated
 * offsets from the player; any that fall outside the circular edge are hidden. DisableMinimap and
 * EnableMinimap swap between the map and an offline placeholder.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class Minimap : MonoBehaviour {
  public static Minimap Instance;

  /// <summary>
  /// Items are placed each tick; addItem skips duplicates, and items whose target is destroyed stay
  /// in the list but are deactivated.
  /// </summary>
  public List<MinimapItem> items = new List<MinimapItem>();
  Transform mPlayerTransform;
  /// <summary>
  /// Map units per world unit at the original minimap width; UpdateFast scales this in proportion
  /// to the current width.
  /// </summary>
  float mapScale = 6.5f;
  float originalMapScale = 6.5f;
  Vector2 originalSize;
  RectTransform mRT;


  Vector2 currentSize;
  public Image mapSpriteImage;
  public Image minimapOffline;

  float scale;
  /// <summary>
  /// Square of half the minimap width; an item whose scaled offset is farther than this from the
  /// centre is hidden.
  /// </summary>
  float minimapRadiusSquared;

  GraphicColorExtra image;
  RectTransform mapSpriteRT;
  bool minimapEnabled;

  void Awake() { 
    Instance = this;
    image = transform.GetChild(1).GetComponent<GraphicColorExtra>();
    originalSize = GetComponent<Image>().rectTransform.sizeDelta;
    mRT = GetComponent<Graphic>().rectTransform;
    minimapEnabled = true;
  }

  /// <summary>
  /// UpdateFast reads these corners every tick, so CreateMapSprite must have set them first.
  /// </summary>
  Transform bottomLeft;
  Transform topRight;

  Sprite CreateMapSprite() {
    int mapSize = 1024;

    Transform corners = GameObject.FindGameObjectWithTag("MinimapCorners").transform;
    bottomLeft = corners.GetChild(0);
    topRight = corners.GetChild(3);
    Camera minimapCamera = corners.GetChild(4).GetComponent<Camera>();

    minimapCamera.enabled = true;

    // Orthographic size is half the vertical view, so the camera frames exactly the z extent
    // between the corners; e.g. corners 100 apart give size 50.
    float distance = Mathf.Abs(bottomLeft.position.z - topRight.position.z);

    minimapCamera.orthographicSize = distance * 0.5f;

    RenderTexture renderTexture = new RenderTexture(mapSize, mapSize, 24);
    minimapCamera.targetTexture = renderTexture;

    Texture2D texture = new Texture2D(mapSize, mapSize, TextureFormat.RGB24, false);
    minimapCamera.Render();
    // ReadPixels copies from the active render texture, so the texture has to be made active
    // before the read.
    RenderTexture.active = renderTexture;
    texture.ReadPixels(new Rect(0f, 0f, mapSize, mapSize), 0, 0);
    texture.Apply();
    // The capture now lives in the texture, so the render texture is let go.
    RenderTexture.active = null;
    minimapCamera.targetTexture = null;
    Destroy(renderTexture);
    // The camera is switched off so it renders only this one capture.
    minimapCamera.enabled = false;

    return Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(.5f, .5f));
  }

  void Start() {
    MethodManager.singleton.AddMethod(UpdateFast);
    mapSpriteImage.sprite = CreateMapSprite();
    mapSpriteRT = mapSpriteImage.rectTransform;
    // The sprite keeps its pixel size (1024 by 1024), so localScale in UpdateFast alone sets how
    // large the map is drawn.
    mapSpriteRT.sizeDelta = mapSpriteImage.sprite.rect.size;
    if (GameManager.playerScript) {
      mPlayerTransform = GameManager.playerScript.transform.GetChild(0);
    }
    scale = mapScale;
    currentSize = mRT.sizeDelta;
    minimapRadiusSquared = Mathf.Pow(mRT.sizeDelta.x * 0.5f, 2);
  }

  public void addItem(MinimapItem item) {
    if (!items.Contains(item)) {
      items.Add(item);
      // Parenting under the minimap makes the item's anchoredPosition an offset from the minimap,
      // which UpdateFast relies on.
      item.transform.SetParent(transform);
    }
  }

  public void removeItem(MinimapItem item) {
    items.Remove(item);
  }

  public void updatePlayerTransform(Transform t) {
    mPlayerTransform = t.GetChild(0);
  }

  public void DisableMinimap() {
    RectTransform offlineRT = minimapOffline.rectTransform;
    // The placeholder takes the minimap's anchors and position at 1.2 times its size, so it covers
    // the spot the map leaves.
    offlineRT.sizeDelta = mRT.sizeDelta * 1.2f;
    offlineRT.anchorMin = mRT.anchorMin;
    offlineRT.anchorMax = mRT.anchorMax;
    offlineRT.anchoredPosition = mRT.anchoredPosition;
    image.enabled = false;
    minimapOffline.gameObject.SetActive(true);
    minimapOffline.enabled = true;
    gameObject.SetActive(false);
    minimapEnabled = false;
  }

  public void EnableMinimap() {
    gameObject.SetActive(true);
    minimapOffline.enabled = false;
    minimapOffline.gameObject.SetActive(false);
    image.enabled = true;
    minimapEnabled = true;
  }

  /// <summary>
  /// Rotates p anticlockwise by angle radians about (cx, cy); e.g. (1, 0) rotated by 90 degrees
  /// about the origin gives (0, 1).
  /// </summary>
  Vector2 rotatePoint(float cx, float cy, float angle, Vector2 p) {
    float s = Mathf.Sin(angle);
    float c = Mathf.Cos(angle);

    // translate point back to origin:
    p.x -= cx;
    p.y -= cy;

    // rotate point
    float xnew = p.x * c - p.y * s;
    float ynew = p.x * s + p.y * c;

    // translate point back:
    p.x = xnew + cx;
    p.y = ynew + cy;

    return p;
  }

  void OnDestroy() {
    if (MethodManager.singleton && MethodManager.singleton.methods.Contains(UpdateFast)) {
      MethodManager.singleton.RemoveMethod(UpdateFast);
    }
  }

  void UpdateFast() {
    // Outside HUD editing, a disabled minimap that was reactivated is switched off again.
    if (!CustomizeHUDScript.Instance.isEditing && !minimapEnabled && gameObject.activeSelf) {
      gameObject.SetActive(false);
    }
    if (mPlayerTransform) {
      if (currentSize != mRT.sizeDelta) { // if the minimap size has changed
        currentSize = mRT.sizeDelta;
        minimapRadiusSquared = Mathf.Pow(mRT.sizeDelta.x * 0.5f, 2); // change the minimap item visibility zone
      }
      // E.g. a minimap twice its original width gives 6.5 * 2 = 13 map units per world unit.
      mapScale = mRT.sizeDelta.x / originalSize.x * originalMapScale; // get the map scale based on minimap size
      scale = mapScale;

      Vector3 playerPosition = mPlayerTransform.position; // the player's position
      float rotationY = mPlayerTransform.eulerAngles.y  + 180; // the player's orientation

      // When a spectator camera is present, it replaces the player as the map's centre and
      // heading.
      if (Spectator.singleton) {
        rotationY = Spectator.singleton.mCamera.transform.eulerAngles.y + 180;
        playerPosition = Spectator.singleton.mCamera.transform.position;
      }

      Vector2 playerPosition2D = new Vector2(playerPosition.x, playerPosition.z);
      Vector2 bottomLeft2D = new Vector2(bottomLeft.position.x, bottomLeft.position.z);
      Vector2 topRight2D = new Vector2(topRight.position.x, topRight.position.z);

      // The x extent serves both axes, matching the square capture; e.g. corners at x -50 and 50
      // give 100, so a player at x 0 gets percentX 0.5.
      float mapSize = topRight2D.x - bottomLeft2D.x;

      float percentX = (playerPosition2D.x - bottomLeft2D.x) / mapSize;
      float percentY = (playerPosition2D.y - bottomLeft2D.y) / mapSize;

      Vector2 pivot = new Vector2(percentX, percentY);
      // Moving the pivot to the player's spot on the sprite keeps that spot at the minimap centre
      // and makes the rotation turn about it.
      mapSpriteRT.pivot = pivot;
      // rotationY already holds yaw + 180, so adding another 180 makes a full turn and the map
      // turns by the player's yaw.
      mapSpriteRT.eulerAngles = new Vector3(0, 0, rotationY + 180);

      if (mapSpriteRT.localScale.x != scale) {
        // Makes one world unit span scale minimap units; e.g. mapSize 100 on a 1024-wide sprite at
        // scale 6.5 gives about 0.635, drawing the map 650 units wide.
        mapSpriteRT.localScale = Vector3.one * scale * mapSize /  mapSpriteRT.sizeDelta.x;
      }

      for (int i = 0; i < items.Count; i++) {
        if (items[i].target && items[i].gameObject.activeSelf) {
          Vector2 offset = new Vector2(playerPosition.x - items[i].target.position.x, playerPosition.z - items[i].target.position.z);
          // The offset runs from target to player, and the extra 180 in rotationY reverses it, so
          // this gives the target relative to the player, turned by the player's yaw.
          Vector2 newPos = scale * rotatePoint(0, 0, rotationY * Mathf.Deg2Rad, offset);

          if (newPos.sqrMagnitude > minimapRadiusSquared) {
            items[i].container.SetActive(false);
          } else {
            items[i].container.SetActive(true);
            items[i].rectTransform.anchoredPosition = newPos;
            if (items[i].isTriangle) {
              // Since rotationY is yaw + 180, the net angle is the player's yaw minus the item's
              // yaw minus 12, modulo a full turn.
              items[i].rectTransform.localEulerAngles = new Vector3(0, 0, (rotationY - items[i].rotationTarget.localEulerAngles.y) + 180 - 12); // the rotation of the player minus the item - 12
            }
          }
        } else if (!items[i].target) {
          // Items whose target was destroyed are deactivated, so later ticks skip them.
          items[i].gameObject.SetActive(false);
        }
      }
    }
  }
}

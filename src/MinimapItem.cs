/*
 * Shows a marker on the minimap that follows a target transform. Awake finds a dot image, a
 * triangle image and their container among its children. Start registers the marker with
 * Minimap.Instance, which places it each tick. Only one of the two images is active at a time, and
 * Flash shows it briefly.
 */
using UnityEngine;

public class MinimapItem : MonoBehaviour {

  public Transform target;
  public Transform rotationTarget;
  public Color color;

  [HideInInspector]
  public bool isTriangle;
  [HideInInspector]
  public GraphicColorExtra activeImage;

  public RectTransform rectTransform;
  public GraphicColorExtra image;
  public GraphicColorExtra triangleImage;
  public GameObject container;

  float timeFlashed;
  float flashTime;

  void Awake() {
    rectTransform = GetComponent<RectTransform>();
    image = transform.GetChild(0).GetChild(0).GetComponent<GraphicColorExtra>();
    triangleImage = transform.GetChild(0).GetChild(1).GetComponent<GraphicColorExtra>();
    activeImage = image;
    container = transform.GetChild(0).gameObject;
  }

  public void Flash(float time) {
    timeFlashed = Time.time;
    flashTime = time;
    show(true);
    // When Hide runs, it only takes effect once the latest Flash's own time has passed. A Hide
    // left from an older Flash is ignored.
    Invoke("Hide", time);
  }

  /// <summary>
  /// The enabled state carries over to the newly chosen image, so switching shape keeps the
  /// marker's visibility.
  /// </summary>
  public void SetAsTriangle(bool triangle) {
    bool enable = activeImage.enabled;
    activeImage.enabled = false;
    activeImage = triangle ? triangleImage : image;
    activeImage.enabled = enable;
    isTriangle = triangle;
    activeImage.color = color;
  }

  void Hide() {
    if (Time.time >= timeFlashed + flashTime) {
      show(false);
    }
  }
    
  void Start () {
    Minimap.Instance.addItem(this);
  }

  /// <summary>
  /// Any real change of visibility cancels a pending Hide, so an explicit show or hide overrides a
  /// Flash timer.
  /// </summary>
  public void show(bool shouldShow) {
    if (shouldShow && !activeImage.enabled) {
      activeImage.enabled = true;
      CancelInvoke("Hide"); 
    } else if (!shouldShow && activeImage.enabled) {
      activeImage.enabled = false;
      CancelInvoke("Hide");
    }
  }
  public void updateColor() {
    activeImage.color = color;
  }

  void OnEnable() {
    activeImage.color = color;
  }
}

/*
 * Draws a crosshair made of four lines and a circle that spread out with a target distance set
 * through setTargetDistance. show toggles the whole set: it enables only the circle when GunStats
 * marks the local player's current weapon as a shotgun, and only the four lines otherwise.
 * UpdateFast is registered in Start and removed in OnDestroy; it re-runs show when the weapon type
 * no longer matches the parts that are on. It then scales the circle or slides the lines toward
 * the target distance. SetColor tints all five parts together.
 */
using UnityEngine;
using UnityEngine.UI;

public class CrosshairScript : MonoBehaviour {
    public static CrosshairScript Instance;
    public RectTransform topCrosshair;
    public RectTransform bottomCrosshair;
    public RectTransform leftCrosshair;
    public RectTransform rightCrosshair;
    public RectTransform circleCrosshair;

    private bool isShown;
    /// <summary>
    /// Indices 0 to 3 are the top, bottom, left and right lines and 4 is the circle; show and
    /// UpdateFast rely on this order.
    /// </summary>
    private GraphicColorExtra[] images;
    private float targetDistance;

    public void show(bool shouldShow) {
        // The method acts only on a change of state, so calling it twice with the same value does
        // nothing the second time.
        if (shouldShow && !isShown) {
            isShown = true;
            for (int i = 0; i < images.Length; i++) {
                images[i].enabled = true;


            }
            if (GameManager.playerScript) {
                // For a shotgun, every part is switched off again and only the circle is turned
                // back on.
                if (GunStats.singleton.stats[(byte)GameManager.playerScript.currentWeaponType()].isShotgun) {
                    for (int i = 0; i < images.Length; i++) {
                        images[i].enabled = false;


                    }
                    images[4].enabled = true;
                } else {
                    images[4].enabled = false;
                }
            } else {
                // Without a player script, the four lines stay on and the circle is hidden.
                images[4].enabled = false;
            }
        } else if (!shouldShow && isShown) {
            isShown = false;
            for (int i = 0; i < images.Length; i++) {
                images[i].enabled = false;
            }
        }
    }

    public void setTargetDistance(float dist) {
        targetDistance = dist;
    }

    void Awake() {
        Instance = this;
        isShown = false;
        images = new GraphicColorExtra[5];
        images[0] = topCrosshair.GetComponent<GraphicColorExtra>();
        images[1] = bottomCrosshair.GetComponent<GraphicColorExtra>();
        images[2] = leftCrosshair.GetComponent<GraphicColorExtra>();
        images[3] = rightCrosshair.GetComponent<GraphicColorExtra>();
        images[4] = circleCrosshair.GetComponent<GraphicColorExtra>();
    }

    void Start() {
        show(true);
        MethodManager.singleton.AddMethod(UpdateFast);
    }

    void LerpPosition(RectTransform t, Vector2 targetPos) {
        // Each frame the line covers 15 times deltaTime of the remaining gap, so at 60 fps it
        // moves a quarter of the way.
        t.anchoredPosition = Vector2.Lerp(t.anchoredPosition, targetPos, Time.deltaTime * 15f);
    }

    public void SetColor(Color c) {
        // Only the first part's color is compared, since this method gives all five parts the same
        // color.
        if (images[0].color != c) {
            for (int i = 0; i < images.Length; i++) {
                images[i].color = c;
            }
        }
    }

    void OnDestroy() {
        if (MethodManager.singleton && MethodManager.singleton.methods.Contains(UpdateFast)) {
            MethodManager.singleton.RemoveMethod(UpdateFast);
        }
    }

    void UpdateFast() {
        if (GameManager.playerScript) {
            if (GunStats.singleton.stats[(byte)GameManager.playerScript.currentWeaponType()].isShotgun) {
                if (isShown && !images[4].enabled) {
                    // Clearing isShown lets show(true) run again, so the crosshair swaps to the
                    // circle once the weapon has become a shotgun.
                    isShown = false;
                    show(true);
                }
                // The circle's target scale is 5% of the distance, capped at 10; a distance of 60
                // gives 3, and anything from 200 up gives 10.
                float clamped = Mathf.Clamp(targetDistance * 0.05f, 0, 10);
                circleCrosshair.localScale = Vector3.Lerp(circleCrosshair.localScale, new Vector3(clamped, clamped, 1), Time.deltaTime * 15);
            } else {
                // This swaps back to the four lines if the circle is still on for a weapon that is
                // not a shotgun.
                if (isShown && images[4].enabled) {
                    isShown = false;
                    show(true);
                }
                LerpPosition(topCrosshair, new Vector2(0, targetDistance));
                LerpPosition(bottomCrosshair, new Vector2(0, -targetDistance));
                LerpPosition(leftCrosshair, new Vector2(-targetDistance, 0));
                LerpPosition(rightCrosshair, new Vector2(targetDistance, 0));
            }
        } else {
            // The same swap back to the lines applies when there is no player script.
            if (isShown && images[4].enabled) {
                isShown = false;
                show(true);
            }
            LerpPosition(topCrosshair, new Vector2(0, targetDistance));
            LerpPosition(bottomCrosshair, new Vector2(0, -targetDistance));
            LerpPosition(leftCrosshair, new Vector2(-targetDistance, 0));
            LerpPosition(rightCrosshair, new Vector2(targetDistance, 0));
        }
    }
}

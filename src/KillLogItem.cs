/*
 * Shows one kill-feed entry (killer name, weapon icon and victim name) and then fades it out by
 * itself. SetValues fills in the entry and restarts its timer, and the SetIsFriendly methods tint
 * the two names blue or orange. UpdateFast is registered with MethodManager in Start and removed
 * on destroy. It leaves the entry alone for 9 seconds, then fades it over one second and
 * deactivates it.
 */
using UnityEngine;
using UnityEngine.UI;

public class KillLogItem : MonoBehaviour {
    public GraphicColorExtra killerText;
    public GraphicColorExtra weaponImage;
    public GraphicColorExtra killedText;

    /// <summary>
    /// This is the Time.time value from when SetValues last ran, and the fade in UpdateFast is
    /// measured from it.
    /// </summary>
    float timeStarted;
    float opacity;


    void Start () {
        GetComponent<RectTransform>().localScale = Vector3.one;
        MethodManager.singleton.AddMethod(UpdateFast);
    }

    public void SetIsFriendlyKiller(bool friendly) {
        if (friendly)
            killerText.color = GameManager.blueColor;
        else
            killerText.color = GameManager.orangeColor;
    }

    public void SetIsFriendlyKilled(bool friendly) {
        if (friendly)
            killedText.color = GameManager.blueColor;
        else
            killedText.color = GameManager.orangeColor;
    }

    public void SetValues(string killer, PlayerScript.WeaponType weapon, string killed) {
        killerText.text = killer;
        weaponImage.sprite = SwitchWeapon.Instance.GetWeaponSprite(weapon);
        // The icon is drawn at 40% of the sprite's pixel size, so a 200x50 rect becomes 80x20.
        weaponImage.rectTransform.sizeDelta = weaponImage.sprite.rect.size * 0.4f;
        killedText.text = killed;
        timeStarted = Time.time;
        weaponImage.color = Color.white;
        opacity = 1;
    }

    void OnDestroy() {
        if (MethodManager.singleton && MethodManager.singleton.methods.Contains(UpdateFast))
            MethodManager.singleton.RemoveMethod(UpdateFast);
    }

    void UpdateFast() {
        if (!gameObject.activeInHierarchy)
            return;

        if (Time.time - timeStarted > 9) {
            // Alpha falls linearly from 1 to 0 between 9 and 10 seconds; 9.25 seconds gives 0.75.
            // Max clamps the value at 0, so the equality test below is reached.
            opacity = Mathf.Max(10f - (Time.time - timeStarted), 0);
            killerText.color = new Color(
                killerText.color.r,
                killerText.color.g,
                killerText.color.b,
                opacity
            );
            weaponImage.color = new Color(
                weaponImage.color.r,
                weaponImage.color.g,
                weaponImage.color.b,
                opacity
            );
            killedText.color = new Color(
                killedText.color.r,
                killedText.color.g,
                killedText.color.b,
                opacity
            );

            if (opacity == 0) {
                gameObject.SetActive(false);
                return;
            }
        }
    }

    void DestroySelf() {
        gameObject.SetActive(false);;
    }
}

/*
 * Shows the player who killed the local player, with their name, health, rank and weapon icon.
 * Awake stores the instance in the static singleton and hides it at once, so the panel stays
 * hidden until Show fills the fields and activates it. While it is visible, UpdateFast keeps it
 * open only in multiplayer, only while the local player's health is at or below zero, and only if
 * no Spectator singleton exists. Otherwise it hides the panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class KillerStatsScript : MonoBehaviour {
    public static KillerStatsScript singleton;
    public Text usernameText, topUsernameText, healthText, gunText, rankText;
    public Image gunImage;
    public Sprite grenadeSprite, knifeSprite;

    void Awake() {
        singleton = this;
        Hide();
    }

    public void Show(string username, float health, byte rank, PlayerScript.WeaponType weaponType) {
        gameObject.SetActive(true);
        usernameText.text = username;
        topUsernameText.text = username;
        // Health is truncated rather than rounded, so 37.9 shows as 37.
        healthText.text = "" + (int)health;
        rankText.text = "" + rank;
        gunText.text = GameManager.playerScript.getWeaponName(weaponType);
        // The grenade and both knife types get fixed icon sizes and their own labels, which
        // replace the name set above. Every other weapon uses the SwitchWeapon sprite at 1.1 times
        // its size.
        if (weaponType == PlayerScript.WeaponType.M67FRAG) {
            SetWeaponAsGrenade();
        } else if (weaponType == PlayerScript.WeaponType.KNIFE) {
            SetWeaponAsKnife();
        } else if (weaponType == PlayerScript.WeaponType.THROWINGKNIFE) {
            SetWeaponAsThrowingKnife();
        } else {
            gunImage.sprite = SwitchWeapon.Instance.GetWeaponSprite(weaponType);
            gunImage.rectTransform.sizeDelta = gunImage.sprite.rect.size * 1.1f;
        }
    }

    void Start() {
        // Awake deactivates the object, so Unity delays Start until the first activation, and
        // UpdateFast is first registered when Show is called.
        MethodManager.singleton.AddMethod(UpdateFast);
    }

    public void SetWeaponAsGrenade() {
        gunText.text = "M67 FRAG";
        gunImage.sprite = grenadeSprite;
        gunImage.rectTransform.sizeDelta = new Vector2(105, 141);
    }

    public void SetWeaponAsThrowingKnife() {
        gunText.text = "THROWING KNIFE";
        gunImage.sprite = SwitchWeapon.Instance.throwingKnifeSprite;
        gunImage.rectTransform.sizeDelta = new Vector2(59.4f, 177);
    }

    public void SetWeaponAsKnife() {
        gunText.text = "KNIFE";
        gunImage.sprite = knifeSprite;
        gunImage.rectTransform.sizeDelta = new Vector2(59.4f, 177);
    }

    public void ShowRespawnScreen() {
        RespawnScreen.singleton.Show();
    }

    public void Hide() {
        gameObject.SetActive(false);
    }

    void OnDestroy() {
        if (MethodManager.singleton && MethodManager.singleton.methods.Contains(UpdateFast))
            MethodManager.singleton.RemoveMethod(UpdateFast);
    }

    void UpdateFast() {
        if (!gameObject.activeSelf)
            return;

        // While all three conditions hold, the panel is left as it is.
        if (GameManager.multiplayer && GameManager.playerScript.health <= 0f && !Spectator.singleton) {

        } else {
            if (gameObject.activeSelf)
                gameObject.SetActive(false);
        }
    }
}

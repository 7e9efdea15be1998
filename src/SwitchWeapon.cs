/*
 * Runs a mobile HUD button that shows the current weapon's icon, cycles the weapon when a drag
 * begins and reloads on a plain tap. Icons come from a byte-keyed table that is filled the first
 * time one is looked up. It uses the inspector sprites plus the flashbang and smoke grenade
 * sprites read from GrenadesLeft. The button and icon sizes follow a per-item UI scale stored in
 * PlayerPrefs. IsPointInside lets Spectator keep touches that start on this button from turning
 * the camera.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class SwitchWeapon : MonoBehaviour, IPointerUpHandler, IBeginDragHandler 
{
	public static SwitchWeapon Instance;
    private UIPositionScript uiPosition;

	public Sprite ak12Sprite;
	public Sprite rpgSprite;
	public Sprite m320Sprite;
	public Sprite mp412rexSprite;
	public Sprite famasSprite;
    public Sprite saiga12KSprite;
	public Sprite m40a5Sprite;
    public Sprite srr61Sprite;
	public Sprite scarhSprite;
	public Sprite mpxSprite;
	public Sprite m4a1Sprite;
	public Sprite mg4Sprite;
	public Sprite g18Sprite;
	public Sprite asvalSprite;
    public Sprite mcs870Sprite;
    public Sprite compact45Sprite;
	public Sprite m67FragGrenadeSprite;
	public Sprite knifeSprite;
	public Sprite butterflyKnifeSprite;
	public Sprite throwingKnifeSprite;
	public Sprite nukeSprite;

	private Image mImage;

	private RectTransform selfRectTransform;
	/// <summary>
	/// Keys are WeaponType values cast to byte, and M320HE and M320DART share one sprite.
	/// </summary>
	public Dictionary<byte, Sprite> weaponSprites = new Dictionary<byte, Sprite>();

	void Awake() 
    {
		Instance = this;
		selfRectTransform = GetComponent<RectTransform>();
        mImage = this.transform.GetChild(0).GetComponent<Image>();
        uiPosition = GetComponent<UIPositionScript>();
	}

	void PopulateWeaponSprites() {
		weaponSprites.Add ((byte)PlayerScript.WeaponType.AK12, ak12Sprite);
		weaponSprites.Add ((byte)PlayerScript.WeaponType.RPG7, rpgSprite);
		weaponSprites.Add ((byte)PlayerScript.WeaponType.M320HE, m320Sprite);
		weaponSprites.Add ((byte)PlayerScript.WeaponType.M320DART, m320Sprite);
		weaponSprites.Add ((byte)PlayerScript.WeaponType.MP412REX, mp412rexSprite);
		weaponSprites.Add ((byte)PlayerScript.WeaponType.FAMAS, famasSprite);
        weaponSprites.Add((byte)PlayerScript.WeaponType.Saiga12K, saiga12KSprite);
        weaponSprites.Add((byte)PlayerScript.WeaponType.MCS870, mcs870Sprite);
		weaponSprites.Add ((byte)PlayerScript.WeaponType.M40A5, m40a5Sprite);
		weaponSprites.Add ((byte)PlayerScript.WeaponType.SCARH, scarhSprite);
		weaponSprites.Add ((byte)PlayerScript.WeaponType.MPX, mpxSprite);
		weaponSprites.Add ((byte)PlayerScript.WeaponType.M4A1, m4a1Sprite);
		weaponSprites.Add ((byte)PlayerScript.WeaponType.MG4, mg4Sprite);
		weaponSprites.Add ((byte)PlayerScript.WeaponType.G18, g18Sprite);
		weaponSprites.Add ((byte)PlayerScript.WeaponType.ASVAL, asvalSprite);
        weaponSprites.Add((byte)PlayerScript.WeaponType.Compact45, compact45Sprite);
		weaponSprites.Add ((byte)PlayerScript.WeaponType.KNIFE, knifeSprite);
		weaponSprites.Add ((byte)PlayerScript.WeaponType.THROWINGKNIFE, throwingKnifeSprite);
		weaponSprites.Add ((byte)PlayerScript.WeaponType.M67FRAG, m67FragGrenadeSprite);
		weaponSprites.Add ((byte)PlayerScript.WeaponType.Nuke, nukeSprite);
		weaponSprites.Add ((byte)PlayerScript.WeaponType.ButterflyKnife, butterflyKnifeSprite);
		weaponSprites.Add ((byte)PlayerScript.WeaponType.SRR61, srr61Sprite);
		weaponSprites.Add ((byte)PlayerScript.WeaponType.M84FLASHBANG, GrenadesLeft.Instance.m84Flashbang);
		weaponSprites.Add ((byte)PlayerScript.WeaponType.M18SMOKEGRENADE, GrenadesLeft.Instance.m18SmokeGrenade);
	}

	public Sprite GetWeaponSprite(PlayerScript.WeaponType t) {

		// The table is filled on the first lookup, which is also when GrenadesLeft.Instance is
		// first read. A type with no entry makes the indexer throw KeyNotFoundException.
		if (weaponSprites.Count == 0) {
			PopulateWeaponSprites();
		}
			
		return weaponSprites[(byte)t];
	}

	public bool IsPointInside(Vector2 point) {

		// Converts sizes from a 1920-wide reference layout into pixels. Both dimensions scale by
		// Screen.width, so a height of 200 on a 960-wide screen becomes 100 pixels.
		float width = selfRectTransform.sizeDelta.x * Screen.width / 1920f;
		float height = selfRectTransform.sizeDelta.y * Screen.width / 1920f;

		// Bounds are centred on the transform's position.
		Rect bounds = new Rect(selfRectTransform.transform.position.x - width * 0.5f, selfRectTransform.transform.position.y - height * 0.5f,
					width, height);

		return bounds.Contains(point);
	}

	/// <summary>
	/// Does nothing until a player script exists.
	/// </summary>
	public void refreshSprite() {
		if (!GameManager.playerScript)
			return;

		PlayerScript.WeaponType t = GameManager.playerScript.currentWeaponType();

		mImage.sprite = GetWeaponSprite(t);
		SetCorrectSizes();
	}

	void SetCorrectSizes() {
        // The base size of 680x200 is scaled by 0.4 and the stored scale, giving 272x80 at scale
        // 1. An unset key reads 0 and gives a zero size.
        selfRectTransform.sizeDelta = new Vector2(680, 200) * 0.4f * PlayerPrefs.GetFloat(uiPosition.uiItemName + "_UI_Scale");
        // The icon uses the sprite's pixel size times 0.4, the scale and 4/3. A 300x100 sprite at
        // scale 1 becomes 160x53.3.
        mImage.rectTransform.sizeDelta = mImage.sprite.rect.size * 0.4f * PlayerPrefs.GetFloat(uiPosition.uiItemName + "_UI_Scale") * 4f / 3f;
	}

    public void UIScaleChanged(float s)
    {
        SetCorrectSizes();
    }

    public void OnPointerUp(PointerEventData data)
    {
        // A tap reloads. Releases that end a drag are ignored, so cycling the weapon never also
        // reloads.
        if (CustomizeHUDScript.Instance.isEditing || data.dragging)
            return;

		GameManager.playerScript.reloadWeapon();
    }
	public void OnBeginDrag(PointerEventData data)
	{
        if (CustomizeHUDScript.Instance.isEditing)
            return;

		// The start of a drag cycles the weapon and shows the type it returns.
		PlayerScript.WeaponType t = GameManager.playerScript.cycleWeapon();
		mImage.sprite = GetWeaponSprite(t);
		
		SetCorrectSizes();
	}
}

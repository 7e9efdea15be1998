// What the combat and HUD jobs need in a map beyond Map() and PlayerBody(): the guns' clips and laser sights, the skins'
// footing, the HUD controls the player can move and scale (UIPositionScript) and recolour (RecolorImage), the size
// slider's handler, the chat field's and the killstreak buttons' handlers, the HUD toggle in the pause menu, bodies' gore
// and footsteps, a shell's clink, a sign that rings when shot, a match's ammo boxes.
using System.Collections.Generic;
using System.Linq;
using Headless;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	/// <summary>The HUD controls the player can place, by their objects' names (each saves under its own name).</summary>
	public static readonly string[] movableControls = {
		"PauseButton", "ShootButton", "ADSButton", "ReloadButton", "JumpButton", "CrouchButton", "GrenadeButton",
		"KnifeButton", "SprintButton", "SwitchWeapon", "JoystickArea", "ChatButton", "Minimap", "KillstreakButtons" };

	static Transform Child(Transform root, string name)
	{
		return root.GetComponentsInChildren<Transform>(true).First(t => t.name == name);
	}

	/// <summary>Called at the end of Map(): the combat and HUD jobs' additions to every map.</summary>
	static partial void CombatObjects(Transform hud);

	/// <summary>Called at the end of PlayerBody(): the combat jobs' parts of the player's body.</summary>
	static partial void CombatBody(GameObject body);

	// Where the third-person body stands under the player's transform (which is at the eyes): its feet at the controller's bottom.
	static readonly Vector3 skinPosition = new Vector3(0f, -1.55f, 0f);

	static partial void CombatBody(GameObject body)
	{
		body.transform.GetChild(6).GetChild(0).localPosition = skinPosition;
		CombatGuns(body.GetComponent<PlayerScript>().mCamera.transform);
		// What the player's feet step into (the capsule is the sensor); the name tag others see faces their camera
		body.AddComponent<PlayerFootSensorScript>();
		body.GetComponentInChildren<NameTagScript>(true).gameObject.AddComponent<CameraFacingBillboard>();
	}

	// The player's guns: the shotgun loads shell by shell (its reload clip puts a shell in every half second, its pump clip
	// racks the chamber), the rifles and the shotgun take a laser sight under the barrel.
	static void CombatGuns(Transform camera)
	{
		Animator shotgun = Child(camera, "MCS870").GetComponentInChildren<Animator>();
		shotgun.gameObject.AddComponent<ReloadAddAmmo>();
		shotgun.gameObject.AddComponent<GunSounds>();
		for (int shell = 1; shell <= 8; shell++)
		{
			shotgun.AddClipEvent("Reload", 0.5f * shell - 0.1f, "PlayInsertShell");
			shotgun.AddClipEvent("Reload", 0.5f * shell, "AddOneAmmo");
		}
		shotgun.AddClipEvent("ClearChamber", 0.3f, "PlayChamber");
		foreach (string rifle in new[] { "AK12", "M4A1", "SCARH", "FAMAS", "MCS870" })
		{
			GunCustomizeScript gun = Child(camera, rifle).GetComponent<GunCustomizeScript>();
			gun.possibleAccessories = new List<AttachmentManager.AccessoryType> { AttachmentManager.AccessoryType.RedLaserSight, AttachmentManager.AccessoryType.GreenLaserSight };
			gun.laserSightTransformTarget = Obj("LaserMount", gun.transform).transform;
			gun.laserSightTransformTarget.localPosition = new Vector3(0f, -0.05f, 0.4f);
		}
	}

	/// <summary>A laser sight: its line from the start point to what the gun points at, where the hit marker sits.</summary>
	static GameObject Laser(string name, Color color)
	{
		GameObject go = Prefab(name, typeof(LineRenderer));
		Obj("Body", go.transform);
		Add<LensFlare>("Flare", go.transform);
		LaserSight laser = go.AddComponent<LaserSight>();
		laser.laserStartPoint = Obj("Start", go.transform).transform;
		laser.laserHit = Obj("Hit", go.transform).transform;
		Add<MeshRenderer>("Dot", laser.laserHit);
		laser.laserColor = laser.flareColor = color;
		return go;
	}

	static void RegisterCombatPrefabs()
	{
		Engine.RegisterPrefab("LaserSight", () => Laser("LaserSight", Color.red));
		Engine.RegisterPrefab("GreenLaserSight", () => Laser("GreenLaserSight", Color.green));
		Engine.RegisterPrefab("AnimatedMuzzleFlash", () =>
		{
			GameObject go = Prefab("AnimatedMuzzleFlash");
			Add<MeshRenderer>("Flash", go.transform);
			return go;
		});
	}

	static partial void CombatObjects(Transform hud)
	{
		if (Engine.Prefab("LaserSight") == null) RegisterCombatPrefabs();
		PrefabManager prefabs = Object.FindObjectsOfType<PrefabManager>().Last();
		// The skins others' bodies wear stand on their feet under the player's transform; a teammate's parts are a teammate's
		foreach (GameObject skin in new[] { prefabs.teammateSkin, prefabs.ruInfantrySkin, prefabs.heavyEnemySkin })
			skin.GetComponent<HumanReferences>().skinPosition = skinPosition;
		foreach (PlayerscriptReference part in prefabs.teammateSkin.GetComponentsInChildren<PlayerscriptReference>(true)) part.teammate = true;
		// Their walk clip steps every 0.4 s while they run
		foreach (GameObject skin in new[] { prefabs.teammateSkin, prefabs.ruInfantrySkin, prefabs.heavyEnemySkin })
			skin.GetComponent<Animator>().AddLoopEvent("Speed", 0.5f, 0.4f, "playFootStepSound");
		// A ragdoll's stump bleeds onto the ground below and makes a gore sound when its limb comes off
		foreach (GameObject ragdoll in new[] { prefabs.enemyRagdoll, prefabs.heavyEnemyRagdoll, prefabs.russianInfantryRagdoll, prefabs.allyRagdoll })
			foreach (Transform stump in ragdoll.GetComponentsInChildren<Transform>(true))
				if (stump.name.EndsWith("Dismember") && stump.GetComponent<BleedBodyPart>() == null)
				{
					stump.gameObject.AddComponent<BleedBodyPart>().bloodSplatterRaycastMask = GeometryMask;
					stump.gameObject.AddComponent<AudioSource>();
					stump.gameObject.AddComponent<PlayRandomGoreSound>();
					stump.GetChild(0).gameObject.AddComponent<BloodSystemScript>();
				}
		// In a match, a spent shell clinks when it lands
		if (PhotonNetwork.inRoom && prefabs.shell.GetComponent<HitSoundScript>() == null)
		{
			prefabs.shell.AddComponent<AudioSource>();
			Sounds(prefabs.shell.AddComponent<HitSoundScript>());
		}
		// In a match, a box of rifle rounds at each cover point (where a free-for-all player spawns)
		if (PhotonNetwork.inRoom)
			foreach (Transform point in Child(Object.FindObjectsOfType<GameManager>().Last().coverPointParent, "CoverPoints").GetComponentsInChildren<Transform>().Skip(1))
			{
				AmmoPickup ammo = Add<AmmoPickup>("AmmoBox");
				ammo.transform.position = point.position + Vector3.up;
				ammo.ammoType = PlayerScript.WeaponType.M4A1;
				ammo.ammo = 60;
			}
		// A metal sign across the far end of the street rings when shot
		GameObject sign = Box("StreetSign", null, new Vector3(0f, 2f, 100f), new Vector3(40f, 2f, 0.2f), "Default", "PlaySoundWhenShot");
		sign.AddComponent<AudioSource>();
		sign.AddComponent<PlaySoundWhenShot>();
		prefabs.animatedMuzzleFlash = Engine.Prefab("AnimatedMuzzleFlash");
		AttachmentManager attachments = Object.FindObjectsOfType<AttachmentManager>().Last();
		attachments.laserSight = attachments.lowpolyLaserSight = Engine.Prefab("LaserSight");
		attachments.greenLaserSight = attachments.lowpolyGreenLaserSight = Engine.Prefab("GreenLaserSight");

		// The grass the players walk on
		GameObject grass = Box("Grass", null, new Vector3(0f, 0.05f, 0f), new Vector3(200f, 0.1f, 200f), "Ignore Raycast", "Grass");
		grass.GetComponent<BoxCollider>().isTrigger = true;

		foreach (string name in movableControls)
		{
			Transform control = Child(hud, name);
			UIPositionScript position = control.GetComponent<UIPositionScript>() ?? control.gameObject.AddComponent<UIPositionScript>();
			position.uiItemName = name;
			position.targetGraphic = control.GetComponent<Graphic>();
			if (control.GetComponent<GraphicColorExtra>() != null) control.gameObject.AddComponent<RecolorImage>();
		}

		// The chat box's field sends what the player typed
		Chatbox chat = Child(hud, "Chatbox").GetComponent<Chatbox>();
		chat.field.onEndEdit.AddListener(chat.SelfSubmitMessage);

		// A killstreak button, lit once the streak reaches its kills, uses it
		KillstreakManager killstreaks = Child(hud, "Killstreak").GetComponent<KillstreakManager>();
		for (int i = 0; i < killstreaks.killstreakButtons.Length; i++)
		{
			int index = i;
			killstreaks.killstreakButtons[i].gameObject.AddComponent<Button>().onClick.AddListener(() => killstreaks.UseKillstreak(index));
		}

		// The pause menu's HUD button turns the HUD's graphics and the name tags off and on again
		GameManager game = Object.FindObjectsOfType<GameManager>().Last();
		Button toggleHud = Button("ToggleHUDButton", Child(hud, "PauseMenu"), () => game.ToggleHUDEnabled(true));
		game.hudEnabledGO = Obj("HUDOn", toggleHud.transform);
		game.hudDisabledGO = Obj("HUDOff", toggleHud.transform, false);

		CustomizeHUDScript customize = Child(hud, "CustomizeHUD").GetComponent<CustomizeHUDScript>();
		customize.sizeSlider.gameObject.AddComponent<RectTransform>();
		customize.sizeSlider.minValue = 0.5f;
		customize.sizeSlider.maxValue = 2f;
		customize.sizeSlider.onValueChanged.AddListener(customize.ScaleSliderValueChanged);
	}
}

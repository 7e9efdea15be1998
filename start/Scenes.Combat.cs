// What the combat and HUD jobs need in a map beyond Map(): the HUD canvas's scaler, the AudioManager's six sources, the
// HUD controls the player can move and scale (UIPositionScript) and recolour (RecolorImage), the size slider's handler.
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

		// The name tag others see over the body: the name, its background and health bar, and the triangle
		NameTagScript nameTag = body.GetComponentInChildren<NameTagScript>(true);
		nameTag.transform.localPosition = new Vector3(0f, 2.1f, 0f);
		nameTag.textMesh = Add<TextMesh>("Name", nameTag.transform);
		MeshRenderer background = Add<MeshRenderer>("Background", nameTag.transform);
		nameTag.healthChangeTransform = Add<MeshRenderer>("Health", nameTag.transform).transform;
		nameTag.triangle = Add<MeshRenderer>("Triangle", nameTag.transform);
		nameTag.renderers = new Renderer[] { nameTag.textMesh.gameObject.AddComponent<MeshRenderer>(), background,
			nameTag.healthChangeTransform.GetComponent<MeshRenderer>(), nameTag.triangle };
	}

	/// <summary>Called at the end of ThirdPersonWeapon(): a dropped gun lies on the ground as a pickup, its collider on
	/// only once dropped.</summary>
	static partial void CombatWeapon(GameObject gun);

	static partial void CombatWeapon(GameObject gun)
	{
		gun.tag = "Pickup";
		BoxCollider box = gun.AddComponent<BoxCollider>();
		box.size = new Vector3(0.1f, 0.25f, 0.9f);
		box.enabled = false;
	}

	/// <summary>The third-person body a remote player wears: a teammate's (its parts not hit by the local player's bullets)
	/// or an enemy's, each part pointing at the player it belongs to (PlayerScript.UpdateSkin sets which).</summary>
	static GameObject Skin(string name, bool teammate)
	{
		HumanReferences human = Human(null, name, teammate ? "Player" : "EnemyPlayer", "Player");
		human.skinPosition = skinPosition;
		human.gameObject.AddComponent<Animator>();
		human.gameObject.AddComponent<AudioSource>();
		human.gameObject.AddComponent<AnimatorCallbacks>();
		foreach (Collider part in human.GetComponentsInChildren<Collider>())
		{
			PlayerscriptReference reference = part.gameObject.AddComponent<PlayerscriptReference>();
			reference.teammate = teammate;
			reference.damageType = part.transform == human.tHead ? PlayerscriptReference.BodyPartDamageType.Head
				: part.name.Contains("Thigh") || part.name.Contains("Knee") ? PlayerscriptReference.BodyPartDamageType.Leg
				: PlayerscriptReference.BodyPartDamageType.Normal;
		}
		return human.gameObject;
	}

	static void RegisterCombatPrefabs()
	{
		Engine.RegisterPrefab("TeammateSkin", () => Skin("TeammateSkin", true));
		Engine.RegisterPrefab("RUInfantrySkin", () => Skin("RUInfantrySkin", false));
		Engine.RegisterPrefab("HeavyEnemySkin", () => Skin("HeavyEnemySkin", false));
		Engine.RegisterPrefab("MuzzleFlashParticles", () => Particles("MuzzleFlashParticles", 0.5f));
		Engine.RegisterPrefab("SmokeShootParticles", () => Particles("SmokeShootParticles", 2f));
		Engine.RegisterPrefab("AnimatedMuzzleFlash", () =>
		{
			GameObject go = Prefab("AnimatedMuzzleFlash");
			Add<MeshRenderer>("Flash", go.transform);
			return go;
		});
	}

	// A short effect: its particles play when it is handed out and it puts itself away after its lifetime.
	static GameObject Particles(string name, float lifetime)
	{
		GameObject go = Prefab(name, typeof(ParticleSystem));
		ParticleSystemDecayScript decay = go.AddComponent<ParticleSystemDecayScript>();
		decay.particleSystems = new[] { go.GetComponent<ParticleSystem>() };
		decay.lifetime = lifetime;
		return go;
	}

	static partial void CombatObjects(Transform hud)
	{
		if (Engine.Prefab("TeammateSkin") == null) RegisterCombatPrefabs();
		PrefabManager prefabs = Object.FindObjectsOfType<PrefabManager>().Last();
		prefabs.teammateSkin = Engine.Prefab("TeammateSkin");
		prefabs.ruInfantrySkin = prefabs.enemySkin = Engine.Prefab("RUInfantrySkin");
		prefabs.heavyEnemySkin = Engine.Prefab("HeavyEnemySkin");
		prefabs.muzzleFlashParticles = Engine.Prefab("MuzzleFlashParticles");
		prefabs.smokeShootParticles = Engine.Prefab("SmokeShootParticles");
		prefabs.animatedMuzzleFlash = Engine.Prefab("AnimatedMuzzleFlash");

		// The game's canvas scales with the screen: the chat box sizes its background by it
		Transform canvas = hud.root;
		if (canvas.GetComponent<CanvasScaler>() == null) canvas.gameObject.AddComponent<CanvasScaler>().referenceResolution = new Vector2(1280f, 720f);

		// The AudioManager plays its health-low sounds on source 4 and its killstreak sounds on source 5
		AudioManager audio = Object.FindObjectsOfType<AudioManager>().Last();
		while (audio.GetComponents<AudioSource>().Length < 6) audio.gameObject.AddComponent<AudioSource>();

		foreach (string name in movableControls)
		{
			Transform control = Child(hud, name);
			UIPositionScript position = control.GetComponent<UIPositionScript>() ?? control.gameObject.AddComponent<UIPositionScript>();
			position.uiItemName = name;
			position.targetGraphic = control.GetComponent<Graphic>();
			if (control.GetComponent<GraphicColorExtra>() != null) control.gameObject.AddComponent<RecolorImage>();
		}

		// The chat box's lines (the newest last) and its field, which sends what the player typed
		Chatbox chat = Child(hud, "Chatbox").GetComponent<Chatbox>();
		for (int i = 0; i < 6; i++)
		{
			ChatboxItem line = Add<ChatboxItem>("ChatLine" + i, chat.content);
			line.gameObject.AddComponent<RectTransform>();
			Extra<Text>("Message", line.transform, "");
			line.topPosition = Add<RectTransform>("Top", line.transform);
		}
		chat.field.onEndEdit.AddListener(chat.SelfSubmitMessage);

		CustomizeHUDScript customize = Child(hud, "CustomizeHUD").GetComponent<CustomizeHUDScript>();
		customize.sizeSlider.gameObject.AddComponent<RectTransform>();
		customize.sizeSlider.minValue = 0.5f;
		customize.sizeSlider.maxValue = 2f;
		customize.sizeSlider.onValueChanged.AddListener(customize.ScaleSliderValueChanged);
	}
}

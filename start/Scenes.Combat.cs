// What the combat and HUD jobs need in a map beyond Map(): the HUD canvas's scaler, the AudioManager's six sources, the
// HUD controls the player can move and scale (UIPositionScript) and recolour (RecolorImage), the size slider's handler.
using System.Linq;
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

	static partial void CombatObjects(Transform hud)
	{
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

		CustomizeHUDScript customize = Child(hud, "CustomizeHUD").GetComponent<CustomizeHUDScript>();
		customize.sizeSlider.gameObject.AddComponent<RectTransform>();
		customize.sizeSlider.minValue = 0.5f;
		customize.sizeSlider.maxValue = 2f;
		customize.sizeSlider.onValueChanged.AddListener(customize.ScaleSliderValueChanged);
	}
}

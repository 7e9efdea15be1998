// The scene and prefab tables: what the engine would load from the built scenes. Each builder makes only the objects
// and links that its scene's jobs need; the engine gives every other serialized field a blank placeholder.
using System;
using System.Collections.Generic;
using Headless;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class Scenes
{
	/// <summary>The campaign levels from build index 7 on, every map of the build (their names are also the skirmish and
	/// multiplayer maps).</summary>
	public static readonly string[] campaignLevels = { "Urban", "Prison", "Office", "Ruins", "Park", "Woods" };

	/// <summary>Builds the demo edition of the main menu (its IntroScript.isDemo), whose gating the game enforces.</summary>
	public static bool demoBuild;

	/// <summary>
	/// Scenes are registered by build index, starting with placeholder builders; the partial
	/// registrations called last can then swap in full builders for the same indexes.
	/// </summary>
	public static void Register()
	{
		Engine.RegisterScene(0, "Intro", Intro);
		Engine.RegisterScene(1, "MainMenu", MainMenu);
		// Plain is only a placeholder here: RegisterSingleplayer registers indexes 2 and 3 again
		// with the LevelComplete and Skirmish builders.
		Engine.RegisterScene(2, "LevelComplete", Plain);
		Engine.RegisterScene(3, "Skirmish", Plain);
		Engine.RegisterScene(4, "MultiplayerScene", Plain);
		Engine.RegisterScene(5, "Login", Plain);
		Engine.RegisterScene(6, "Loadout", Plain);
		// The campaign levels follow the seven fixed scenes, so Urban gets index 7, Prison 8 and
		// Woods 12. Every level shares the Level builder, which branches on the active scene's
		// name.
		for (int i = 0; i < campaignLevels.Length; i++) Engine.RegisterScene(7 + i, campaignLevels[i], Level);
		// The lambda builds a fresh ShadowLight object each time the prefab is asked for.
		Engine.RegisterPrefab("ShadowLight", () => Add<Light>("ShadowLight").gameObject);
		RegisterLobby();
		RegisterLoadout();
		// This must run after the Plain registrations so that its builders for LevelComplete and
		// Skirmish are the ones kept. It also registers the map prefabs.
		RegisterSingleplayer();
		RegisterMatch();
	}

	// Each part of the game registers its scenes and prefabs in a file of its own (a later registration replaces one above).
	static partial void RegisterLobby();
	static partial void RegisterLoadout();
	static partial void RegisterSingleplayer();
	static partial void RegisterMatch();

	// ---- building blocks ----

	public static GameObject Obj(string name, Transform parent = null, bool active = true)
	{
		var go = new GameObject(name);
		// With worldPositionStays false, the child keeps its local position, rotation and scale
		// under the parent instead of its world ones.
		if (parent != null) go.transform.SetParent(parent, false);
		// The object is deactivated before any component is added, so with active false the Awake
		// of components added later waits until something activates it.
		go.SetActive(active);
		return go;
	}

	public static T Add<T>(string name, Transform parent = null, bool active = true) where T : Component
	{
		// The returned value is the component, not the object; callers reach the object through
		// its gameObject.
		return Obj(name, parent, active).AddComponent<T>();
	}

	public static Text Label(string name, Transform parent, string text)
	{
		Text label = Add<Text>(name, parent);
		label.text = text;
		return label;
	}

	/// <summary>A button whose onClick calls the handler, as the built scene wires it.</summary>
	public static Button Button(string name, Transform parent, UnityEngine.Events.UnityAction onClick, bool active = true)
	{
		Button button = Add<Button>(name, parent, active);
		// The Image gives the button a graphic of its own.
		button.gameObject.AddComponent<Image>();
		button.onClick.AddListener(onClick);
		return button;
	}

	/// <summary>
	/// The handler is picked from the script through a delegate because the script only exists once
	/// it is added to the object. The On and Off children are handed back so that the caller can
	/// link them to the script.
	/// </summary>
	static T Toggle<T>(string name, Transform parent, Func<T, UnityEngine.Events.UnityAction<bool>> onValueChanged,
		out GameObject on, out GameObject off) where T : Component
	{
		GameObject go = Obj(name, parent);
		Toggle toggle = go.AddComponent<Toggle>();
		on = Obj("On", go.transform);
		off = Obj("Off", go.transform);
		T script = go.AddComponent<T>();
		// The listener is bound to the script instance just added to this same object.
		toggle.onValueChanged.AddListener(onValueChanged(script));
		return script;
	}

	static Dropdown Options(GameObject go, params string[] options)
	{
		Dropdown dropdown = go.AddComponent<Dropdown>();
		// Options are appended in the order given, so an option's index in the arguments is the
		// value the dropdown reports for it.
		foreach (string option in options) dropdown.options.Add(new Dropdown.OptionData(option));
		return dropdown;
	}

	/// <summary>What every scene has: the UpdateFast loop, the menu sounds, and a canvas.</summary>
	public static Transform Common()
	{
		// Each scene builder that calls this gets its own manager, audio, event system and canvas
		// objects. Callers parent their UI under the returned canvas transform.
		Add<MethodManager>("MethodManager");
		Add<UIAudioManager>("UIAudioManager");
		Add<EventSystemFix>("EventSystem").gameObject.AddComponent<EventSystem>();
		GameObject canvas = Obj("Canvas");
		canvas.AddComponent<Canvas>();
		canvas.AddComponent<CanvasScript>();
		return canvas.transform;
	}

	// ---- scenes ----

	static void Intro()
	{
		// Intro builds no canvas and does not call Common.
		GameObject intro = Obj("Intro");
		intro.AddComponent<GunStats>();
		intro.AddComponent<Intro>();
	}

	static void MainMenu()
	{
		Transform canvas = Common();
		// Unlike the one in LevelComplete, this XPManager sits outside the canvas and its useUI is
		// not set.
		Add<XPManager>("XPManager");
		Add<Image>("Background", canvas).gameObject.AddComponent<ImageFillScreen>();
		ChangeTextForLanguage title = Label("Title", canvas, "SINGLEPLAYER").gameObject.AddComponent<ChangeTextForLanguage>();
		title.chinese = "单人游戏";
		title.russian = "ОДИНОЧНАЯ ИГРА";
		title.japanese = "シングルプレイ";
		title.spanish = "UN JUGADOR";
		title.hindi = "एकल खिलाड़ी";

		// One loading image and one loading text are shared by all four mode buttons.
		Image loadingImage = Add<Image>("Loading", canvas);
		Text loadingText = Label("LoadingText", canvas, "LOADING...");

		IntroScript menu = Add<IntroScript>("Menu", canvas);
		menu.isDemo = demoBuild;
		var buttons = new List<GameObject>();
		// The Skirmish entry carries the Easy mode but sets isSkirmish, which tells it apart from
		// the Easy campaign button.
		foreach (var (name, mode, skirmish) in new[] {
			("Easy", GoToSingleplayer.ModeType.Easy, false), ("Normal", GoToSingleplayer.ModeType.Normal, false),
			("Hard", GoToSingleplayer.ModeType.Hard, false), ("Skirmish", GoToSingleplayer.ModeType.Easy, true) })
		{
			GameObject button = Obj(name, menu.transform);
			Label("Label", button.transform, name.ToUpperInvariant()).fontSize = 20;
			GoToSingleplayer go = button.AddComponent<GoToSingleplayer>();
			go.mode = mode;
			go.isSkirmish = skirmish;
			go.loadingImage = loadingImage;
			go.loadingText = loadingText;
			buttons.Add(button);
		}
		// This second pass is needed because every button must hold the full list, including
		// buttons made after it. Each button gets its own array of all four.
		foreach (GameObject button in buttons) button.GetComponent<GoToSingleplayer>().singleplayerButtons = buttons.ToArray();

		Label("CreditsText", menu.transform, "CREDITS").gameObject.SetActive(false);
		SingleplayerMenu info = Add<SingleplayerMenu>("SingleplayerInfo", menu.transform);
		info.rankText = Label("Rank", info.transform, "");
		info.moneyText = Label("Money", info.transform, "");
		info.nextMapText = Label("NextMap", info.transform, "");
		// The list mirrors the registration order, so a name's index equals its build index: for
		// example, "Prison" lands at 7 + 1 = 8.
		info.scenesInOrder = new List<string> { "Intro", "MainMenu", "LevelComplete", "Skirmish", "MultiplayerScene", "Login", "Loadout" };
		info.scenesInOrder.AddRange(campaignLevels);
		Add<PlayFullVersion>("PlayFullVersion", menu.transform).gameObject.AddComponent<Image>();

		Button("CampaignButton", menu.transform, menu.LoadCampaign);
		Button("SkirmishButton", menu.transform, menu.LoadSkirmish);
		Button("LoadoutButton", menu.transform, menu.LoadLoadout);
		Button("MultiplayerButton", menu.transform, menu.LoadMultiplayer);
		menu.graphicsSettingsButton = Button("GraphicsSettingsButton", menu.transform, menu.ToggleGraphicsSettings).gameObject;
		Transform settings = Obj("GraphicsSettings", menu.transform, false).transform;
		menu.graphicsSettings = settings.gameObject;

		// The dropdown values run from 0 for Very Low to 4 for Ultra, in the listed order.
		Dropdown graphics = Options(Obj("Graphics", settings), "Very Low", "Low", "Medium", "High", "Ultra");
		graphics.value = 2; // the scene shows Medium, the game's default, until GraphicsOptions reads the saved level
		graphics.onValueChanged.AddListener(graphics.gameObject.AddComponent<GraphicsOptions>().SetValue);
		Dropdown language = Options(Obj("Language", settings), "English", "中文", "Español", "Русский", "हिन्दी", "日本語");
		// The index handed to LanguageOptions follows this list, running from 0 for English to 5
		// for the last entry.
		language.onValueChanged.AddListener(language.gameObject.AddComponent<LanguageOptions>().SetValue);

		// The On and Off children become the script's enabled and disabled objects, which the
		// toggle's handler can show or hide.
		ThirtyFPSMode fps = Toggle<ThirtyFPSMode>("30FPS", settings, s => s.SetEnabled, out GameObject fpsOn, out GameObject fpsOff);
		fps.enabledGO = fpsOn;
		fps.disabledGO = fpsOff;

		GameObject sensitivityObject = Obj("Sensitivity", settings);
		Slider sensitivity = sensitivityObject.AddComponent<Slider>();
		Slider aiming = Add<Slider>("AimingSensitivity", settings);
		// Both sliders share the 0.1 to 3 range. Only the main slider's object carries the
		// SensitivityScript, which holds the aiming slider and receives both sliders' changes.
		sensitivity.minValue = aiming.minValue = 0.1f;
		sensitivity.maxValue = aiming.maxValue = 3f;
		SensitivityScript sensitivityScript = sensitivityObject.AddComponent<SensitivityScript>();
		sensitivityScript.aimingSensitivitySlider = aiming;
		sensitivityScript.sensitivityPercentText = Label("SensitivityPercent", settings, "100%");
		sensitivityScript.aimingSensitivityPercentText = Label("AimingSensitivityPercent", settings, "100%");
		sensitivity.onValueChanged.AddListener(sensitivityScript.setSensitivity);
		aiming.onValueChanged.AddListener(sensitivityScript.setAimingSensitivity);

		// The AimAssist toggle still gets On and Off children, but they are discarded and linked
		// to nothing.
		Toggle<AimAssistButton>("AimAssist", settings, s => s.ToggleChanged, out _, out _);
		SprintButtonToggle sprint = Toggle<SprintButtonToggle>("SprintButton", settings, s => s.ToggleChanged, out GameObject sprintOn, out GameObject sprintOff);
		sprint.enabledGO = sprintOn;
		sprint.disabledGO = sprintOff;
		JoystickToggle joystick = Toggle<JoystickToggle>("Joystick", settings, s => s.ToggleChanged, out GameObject joystickOn, out GameObject joystickOff);
		joystick.enabledGO = joystickOn;
		joystick.disabledGO = joystickOff;
	}

	/// <summary>A scene whose own jobs come with later issues: the common objects and a button back to the menu.</summary>
	static void Plain()
	{
		// The only UI besides the common objects is the button back to the main menu, with an
		// Image for its graphic.
		Transform canvas = Common();
		Add<mainMenuButton>("MainMenuButton", canvas).gameObject.AddComponent<Image>();
	}
}

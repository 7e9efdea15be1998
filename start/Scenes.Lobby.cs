// The Login scene (5), the multiplayer lobby "MultiplayerScene" (4), the prefabs "LobbyPlayer" and "MatchButton", and the
// anti-cheat detectors the intro starts once. GAME_PHOTON_ROOMS puts other players' matches on the Photon server.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Headless;
using UnityEngine;
using UnityEngine.UI;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public static partial class Scenes
{
	// The multiplayer maps and modes, in the create-match dropdowns' order.
	static readonly string[] lobbyMaps = { "Urban", "Prison", "Office", "Ruins", "Park", "Woods" };
	/// <summary>
	/// A dropdown index is the position in these arrays. For example, mode index 2 is "Free For
	/// All" and map index 0 is "Urban".
	/// </summary>
	static readonly string[] lobbyModes = { "Conquest", "Team Deathmatch", "Free For All", "Elimination", "Gun Game" };

	static partial void RegisterLobby()
	{
		// First throws if no scene with build index 0 is registered yet, so the intro must be
		// registered before this runs.
		Engine.SceneEntry intro = Engine.Scenes.First(s => s.buildIndex == 0);
		// The intro's own build is captured before the re-registration. The new entry therefore
		// calls it rather than itself, and adds Detectors after it finishes.
		Action buildIntro = intro.build;
		Engine.RegisterScene(0, intro.name, () => { buildIntro(); Add<Detectors>("Detectors"); });
		Engine.RegisterScene(5, "Login", LoginScene);
		Engine.RegisterScene(4, "MultiplayerScene", LobbyScene);
		// The PhotonView is added first. The LobbyPlayer component sits on the same object.
		Engine.RegisterPrefab("LobbyPlayer", () => Add<PhotonView>("LobbyPlayer").gameObject.AddComponent<LobbyPlayer>().gameObject);
		Engine.RegisterPrefab("MatchButton", LobbyMatchButton);
		// An unset or empty variable adds no rooms.
		LobbyRooms(Environment.GetEnvironmentVariable("GAME_PHOTON_ROOMS"));
	}

	/// <summary>Sets a private serialized field, as the scene file does.</summary>
	static void LobbyField(object target, string name, object value)
	{
		// Only non-public instance fields are searched. A misspelled name makes GetField return
		// null, and SetValue then throws.
		target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
	}

	static Text LobbyCaption(GameObject button, string text)
	{
		// Every caption is a child named "Label".
		return Label("Label", button.transform, text);
	}

	static void LoginScene()
	{
		Transform canvas = Common();
		AS_CanvasUI login = Add<AS_CanvasUI>("LoginCanvas", canvas);
		login.usernameField = Add<InputField>("Username", login.transform);
		login.passwordField = Add<InputField>("Password", login.transform);
		login.messageText = Label("LoginMessage", login.transform, "");
		LobbyCaption(Button("LoginButton", login.transform, login.Login).gameObject, "LOGIN");

		// The guest button is built by hand so GuestLogin sits on the button's own object, and the
		// tap calls that component.
		GameObject guestButton = Obj("GuestButton", canvas);
		GuestLogin guest = guestButton.AddComponent<GuestLogin>();
		guestButton.AddComponent<Image>();
		guestButton.AddComponent<Button>().onClick.AddListener(guest.LoginAsGuest);
		LobbyCaption(guestButton, "PLAY AS GUEST");
		// The expired-guest popup starts hidden.
		guest.expiredGuestPopup = Obj("GuestExpired", canvas, false);
		Label("GuestExpiredText", guest.expiredGuestPopup.transform, "GUEST PLAY HAS ENDED: LOG IN TO KEEP PLAYING");
		Add<mainMenuButton>("MainMenuButton", canvas).gameObject.AddComponent<Image>();
	}

	static void LobbyScene()
	{
		Transform canvas = Common();
		// The lobby UI scales against a 1280x720 reference resolution.
		canvas.gameObject.AddComponent<CanvasScaler>().referenceResolution = new Vector2(1280f, 720f);
		PNetworkManager network = Add<PNetworkManager>("PNetworkManager");
		GameObject audio = Obj("AudioManager");
		// Six AudioSources are added before the AudioManager on the same object.
		for (int i = 0; i < 6; i++) audio.AddComponent<AudioSource>();
		audio.AddComponent<AudioManager>().ambientSound = AudioManager.AmbientSoundType.Multiplayer;

		CustomMatchMakerUI ui = canvas.gameObject.AddComponent<CustomMatchMakerUI>();
		canvas.gameObject.AddComponent<AS_CanvasUI>();
		// The connecting and no-internet labels both start hidden.
		ui.loadingText = Label("Loading", canvas, "CONNECTING").gameObject;
		ui.loadingText.SetActive(false);
		ui.noInternetText = Label("NoInternet", canvas, "NO INTERNET CONNECTION").gameObject;
		ui.noInternetText.SetActive(false);
		ui.kickedForReason = Obj("KickedForReason", canvas, false);
		Label("KickedTitle", ui.kickedForReason.transform, "YOU WERE KICKED");
		ui.kickedReason = Label("KickReason", ui.kickedForReason.transform, "");
		LobbyCaption(Button("CloseKickedButton", ui.kickedForReason.transform, () => ui.kickedForReason.SetActive(false)).gameObject, "OK");

		Transform menu = (ui.menuMain = Obj("MenuMain", canvas)).transform;
		ui.usernameText = Label("Welcome", menu, "");
		// The region label starts as "US" before any region is picked.
		ui.currentRegionText = Label("Region", menu, "US");
		// Each button passes the full region name and shows it in upper case. For example, "Asia"
		// is shown as "ASIA" and calls SelectRegion("Asia").
		foreach (string region in new[] { "America", "Europe", "Asia", "Japan", "Australia" })
			LobbyCaption(Button(region, menu, () => ui.SelectRegion(region)).gameObject, region.ToUpperInvariant());
		LobbyCaption(Button("LoadoutButton", menu, ui.LoadLoadout).gameObject, "LOADOUT");
		LobbyCaption(Button("LeaderboardsButton", menu, ui.ShowLeaderboards).gameObject, "LEADERBOARDS");
		LobbyCaption(Button("ResumeMusicButton", menu, ui.ResumeMusic).gameObject, "MUSIC");
		mainMenuButton back = Add<mainMenuButton>("MainMenuButton", menu);
		back.gameObject.AddComponent<Image>();
		back.doBoth = true;

		// The match list: a scroll view whose content gets a MatchButton for each room.
		GameObject matches = Obj("Matches", menu);
		ui.playersOnlineText = Label("PlayersOnline", matches.transform, "");
		GameObject scrollView = Obj("ScrollView", matches.transform);
		Transform content = Obj("Content", Obj("Viewport", scrollView.transform).transform).transform;
		// content and matchButton are non-public fields, so they are set through LobbyField.
		LobbyField(ui, "content", content);
		LobbyField(ui, "matchButton", Engine.Prefab("MatchButton"));
		ui.noMatches = Label("NoMatches", matches.transform, "NO MATCHES FOUND").gameObject;
		ui.matchesLoadingIcon = Add<Image>("MatchesLoading", matches.transform, false).gameObject;
		LobbyCaption(Button("FindMatchButton", matches.transform, ui.FindMatch).gameObject, "REFRESH");
		LobbyCaption(Button("JoinButton", matches.transform, ui.JoinMatch).gameObject, "JOIN");

		ui.passwordPrompt = Obj("PasswordPrompt", matches.transform, false);
		InputField typed = Add<InputField>("TypedPassword", ui.passwordPrompt.transform);
		typed.onEndEdit.AddListener(ui.SetTypedPassword);
		LobbyCaption(Button("TryPasswordButton", ui.passwordPrompt.transform, ui.TryPassword).gameObject, "ENTER");
		ui.incorrectPassword = Label("IncorrectPassword", ui.passwordPrompt.transform, "INCORRECT PASSWORD").gameObject;
		ui.incorrectPassword.SetActive(false);
		// Cancel has two listeners that run in the order added: first the prompt is hidden, then
		// the scroll view is shown again.
		Button cancel = Button("CancelPasswordButton", ui.passwordPrompt.transform, () => ui.passwordPrompt.SetActive(false));
		cancel.onClick.AddListener(() => scrollView.SetActive(true));

		// The lobby chat: joining the lobby room ("mplobby") takes the place of the match list.
		Button chatTab = Button("LobbyChatButton", menu, () => matches.SetActive(false));
		// The chat tab first hides the match list, then joins the lobby room through the network
		// manager.
		chatTab.onClick.AddListener(network.JoinLobbyRoom);
		LobbyCaption(chatTab.gameObject, "CHAT");
		LobbyCaption(Button("MatchListButton", menu, () => matches.SetActive(true)).gameObject, "MATCHES");
		ui.chatBox = LobbyChatBox(menu);
		ui.playersInLobby = Label("PlayersInLobby", ui.chatBox.transform, "");

		// This must run before the create tab below, because it assigns ui.menuCreateMatch, which
		// the ToggleActivity needs.
		LobbyCreateMenu(ui, menu);
		GameObject createTab = Obj("CreateMatchButton", menu);
		createTab.AddComponent<Image>();
		createTab.AddComponent<ToggleActivity>().gObject = ui.menuCreateMatch;
		LobbyCaption(createTab, "CREATE MATCH");

		// The loading screen has its own root canvas, outside the main canvas. Its screen child
		// starts hidden.
		Transform loadingCanvas = Obj("LoadingCanvas").transform;
		loadingCanvas.gameObject.AddComponent<Canvas>();
		LoadingMap loading = Add<Image>("LoadingMap", loadingCanvas).gameObject.AddComponent<LoadingMap>();
		GameObject screen = Obj("LoadingScreen", loading.transform, false);
		loading.mapNameText = Label("MapName", screen.transform, "");
		loading.mapImage = Add<Image>("MapImage", screen.transform);
	}

	static GameObject LobbyChatBox(Transform parent)
	{
		GameObject chat = Obj("Chat", parent, false);
		Chatbox box = chat.AddComponent<Chatbox>();
		// The chat object is its own content.
		box.content = chat.transform;
		// The chat's GraphicColorExtras are left disabled: enabled, they would join a GameManager's HUD, and the lobby has none.
		Image background = Add<Image>("ChatBackground", chat.transform);
		(box.chatboxBackground = background.gameObject.AddComponent<GraphicColorExtra>()).graphic = background;
		box.chatboxBackground.enabled = false;
		// Six chat lines, each with a Message text and a "Top" RectTransform.
		for (int i = 0; i < 6; i++)
		{
			ChatboxItem item = Add<ChatboxItem>("ChatLine" + i, chat.transform);
			item.gameObject.AddComponent<RectTransform>();
			Text text = Label("Message", item.transform, "");
			GraphicColorExtra line = text.gameObject.AddComponent<GraphicColorExtra>();
			line.graphic = text;
			line.enabled = false;
			item.topPosition = Add<RectTransform>("Top", item.transform);
		}
		box.field = Add<InputField>("ChatField", chat.transform);
		// Ending an edit of the field submits it as the player's own message.
		box.field.onEndEdit.AddListener(box.SelfSubmitMessage);
		LobbyCaption(Button("TypeMessageButton", chat.transform, box.activateInput).gameObject, "SAY");
		return chat;
	}

	static void LobbyCreateMenu(CustomMatchMakerUI ui, Transform parent)
	{
		// The create-match menu starts hidden. The create and close tabs toggle it through
		// ToggleActivity.
		Transform create = (ui.menuCreateMatch = Obj("MenuCreateMatch", parent, false)).transform;
		Add<InputField>("MatchName", create).onEndEdit.AddListener(ui.setMatchName);
		Add<InputField>("MatchPassword", create).onEndEdit.AddListener(ui.SetMatchPassword);
		Add<InputField>("Username", create).onEndEdit.AddListener(ui.SetUsername);
		ui.mapDropdown = Options(Obj("Map", create), lobbyMaps);
		ui.mapDropdown.onValueChanged.AddListener(ui.setMap);
		ui.modeDropdown = Options(Obj("Mode", create), lobbyModes);
		ui.modeDropdown.onValueChanged.AddListener(ui.setMode);
		// The time limit runs from 5 to 30 with a default of 10, matching "10 MIN". Its listener
		// is added after the value is set, so the default never calls SetTimeLimit.
		ui.timeLimitText = Label("TimeLimitText", create, "10 MIN");
		LobbySlider(create, "TimeLimit", 5f, 30f, 10f).onValueChanged.AddListener(ui.SetTimeLimit);
		// Max ping runs from 100 to 1000 with a default of 300, matching "300 MS". This slider is
		// also stored on ui.
		ui.maxPingText = Label("MaxPingText", create, "300 MS");
		(ui.maxPingSlider = LobbySlider(create, "MaxPing", 100f, 1000f, 300f)).onValueChanged.AddListener(ui.SetMaxPing);
		// Max players runs from 2 to 16 with a default of 8, matching "8".
		ui.maxPlayersText = Label("MaxPlayersText", create, "8");
		LobbySlider(create, "MaxPlayers", 2f, 16f, 8f).onValueChanged.AddListener(ui.SetMaxPlayers);
		// The no-XP note starts hidden.
		ui.noXPEarned = Label("NoXPEarned", create, "NO XP IS EARNED IN PRIVATE MATCHES OR MATCHES UNDER 6 PLAYERS").gameObject;
		ui.noXPEarned.SetActive(false);
		Add<Toggle>("Hardcore", create).onValueChanged.AddListener(ui.SetHardcore);
		LobbyCaption(Button("CreateButton", create, ui.CreateMatch).gameObject, "CREATE");
		GameObject close = Obj("CloseCreateMatch", create);
		close.AddComponent<Image>();
		close.AddComponent<ToggleActivity>().gObject = ui.menuCreateMatch;
	}

	static Slider LobbySlider(Transform parent, string name, float min, float max, float value)
	{
		// The value is set last, so the Slider clamps it into the new range rather than the
		// default 0 to 1.
		Slider slider = Add<Slider>(name, parent);
		slider.maxValue = max;
		slider.minValue = min;
		slider.value = value;
		return slider;
	}

	// One entry of the lobby's match list.
	static GameObject LobbyMatchButton()
	{
		GameObject button = Obj("MatchButton");
		button.AddComponent<Image>();
		button.AddComponent<JoinMatchButton>();
		JoinMatchReferences refs = button.AddComponent<JoinMatchReferences>();
		refs.matchNameText = Label("MatchName", button.transform, "");
		refs.mapNameText = Label("MapName", button.transform, "");
		refs.modeText = Label("Mode", button.transform, "");
		refs.hardcoreText = Label("Hardcore", button.transform, "");
		// The lock image starts hidden.
		refs.lockSymbol = Add<Image>("Lock", button.transform, false).gameObject;
		return button;
	}

	/// <summary>Other players' matches on the Photon server, as GAME_PHOTON_ROOMS gives them:
	/// NAME:MAP:MODE:PLAYERS/MAX[:PASSWORD], separated by ';'.</summary>
	static void LobbyRooms(string setting)
	{
		// A null or empty setting adds no rooms.
		if (string.IsNullOrEmpty(setting)) return;
		// RemoveEmptyEntries skips the blanks left by doubled or trailing ';'.
		foreach (string entry in setting.Split(';', StringSplitOptions.RemoveEmptyEntries))
		{
			string[] f = entry.Split(':');
			// PLAYERS/MAX is split only when a fourth field exists.
			string[] count = f.Length >= 4 ? f[3].Split('/') : new string[0];
			// Example: "Alpha:Urban:Conquest:3/8" has 4 fields and gives players 3 and max 8, so
			// it is accepted. "5/4" fails players > max, "0/8" fails players < 1, and a MAX over
			// 255 fails the byte parse. A sixth field is rejected, so a password cannot contain
			// ':'.
			if (f.Length < 4 || f.Length > 5 || count.Length != 2 || !int.TryParse(count[0], out int players) || !byte.TryParse(count[1], out byte max)
				|| players < 1 || players > max)
			{
				Console.WriteLine("GAME_PHOTON_ROOMS: '" + entry + "' is not NAME:MAP:MODE:PLAYERS/MAX[:PASSWORD]");
				continue;
			}
			// A non-empty password is stored hashed, and an empty or missing one as "". The other
			// properties are fixed values for every listed room.
			var properties = new Hashtable {
				{ "roomName", f[0] }, { "mapName", f[1] }, { "modeName", f[2] }, { "password", f.Length > 4 && f[4] != "" ? AS_Methods.Hash(f[4]) : "" }, { "hardcore", false },
				{ "roundStarted", false }, { "maxPing", (short)300 }, { "timeScale", 1f }, { "dedicated", false }, { "host", "Player1" } };
			// The room is added with the parsed MAX as its capacity and PLAYERS as its current
			// count.
			PhotonNetwork.AddRoom(f[0], properties, max, players);
		}
	}
}

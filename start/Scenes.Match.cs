// The multiplayer match (its maps are the campaign's levels, every one built by Map()): the "Match Manager"
// prefab the master client instantiates, the prefabs of the round-over screen, the tab list's rows, the flags' markers,
// the spectator and the loading screen, and the multiplayer-only objects of every map: the respawn screen's controls, the
// conquest map and its buttons, the flags and team spawns, the scores, the tab list.
using System.Linq;
using Headless;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	static partial void RegisterMatch()
	{
		Engine.RegisterPrefab("PlayerBody", MatchPlayerBody);
		Engine.RegisterPrefab("Match Manager", () =>
		{
			GameObject go = Obj("Match Manager");
			go.AddComponent<PhotonView>();
			go.AddComponent<MatchManager>();
			return go;
		});
		Engine.RegisterPrefab("RoundOverStats", RoundOverScreen);
		foreach (string skin in new[] { "TeammateSkin", "HeavyEnemySkin", "RUInfantrySkin" })
			Engine.RegisterPrefab(skin, () => Skin(skin));
		Engine.RegisterPrefab("TabListItem", () =>
		{
			GameObject go = Prefab("TabListItem", typeof(RectTransform));
			TabListItem item = go.AddComponent<TabListItem>();
			item.rankOnScoreboardImage = Add<Image>("Rank", go.transform);
			item.rankOnScoreboardText = Label("RankOnScoreboard", item.rankOnScoreboardImage.transform, "");
			item.rankNumberText = Label("PlayerRank", go.transform, "");
			item.mUsernameText = Label("Username", go.transform, "");
			item.mKillsText = Label("Kills", go.transform, "");
			item.mDeathsText = Label("Deaths", go.transform, "");
			item.pingText = Label("Ping", go.transform, "");
			return go;
		});
		Engine.RegisterPrefab("FlagUI", () =>
		{
			GameObject go = Prefab("FlagUI", typeof(RectTransform), typeof(Image));
			Label("Letter", go.transform, "");
			return go;
		});
		Engine.RegisterPrefab("Spectator", () =>
		{
			GameObject go = Prefab("Spectator", typeof(CharacterController));
			Add<Camera>("Camera", go.transform).gameObject.AddComponent<AudioListener>();
			go.AddComponent<Spectator>();
			return go;
		});
		Engine.RegisterPrefab("LoadingMap", () =>
		{
			GameObject go = Prefab("LoadingMap", typeof(RectTransform), typeof(Image));
			GameObject screen = Obj("LoadingScreen", go.transform, false);
			LoadingMap loading = go.AddComponent<LoadingMap>();
			loading.mapNameText = Label("LoadingMapName", screen.transform, "");
			loading.mapImage = Add<Image>("LoadingMapImage", screen.transform);
			return go;
		});
	}

	/// <summary>Another player joins the local client's match (the start's join:NAME step): its game instantiates its body
	/// with the properties it publishes, asks the master for a team and deploys, and its body goes where the master's
	/// SetSpawnPoint answer sends that client, standing on the ground there, as its transform's stream brings it here.</summary>
	public static void JoinMatch(string name)
	{
		PlayerScript master;
		if (!PhotonNetwork.inRoom || GameManager.players == null || !GameManager.players.TryGetValue(PhotonNetwork.masterClient.ID, out master) || !master)
		{
			System.Console.WriteLine("join: there is no match with its master's player to join");
			return;
		}
		PhotonPlayer other = PhotonNetwork.JoinRemotePlayer(name);
		other.SetCustomProperties(new ExitGames.Client.Photon.Hashtable { { "teamNumber", (byte)10 }, { "rank", (byte)1 }, { "killstreak", (byte)0 }, { "overpowered", false } });
		GameObject body = PhotonNetwork.RemoteInstantiate(other, "PlayerBody", Vector3.zero, Quaternion.identity);
		if (body == null)
		{
			System.Console.WriteLine("join: " + name + "'s body is still on its way (the match's messages are held)");
			return;
		}
		PhotonNetwork.RemoteRPC(other, master.mPhotonView.viewID, "CmdGetTeamNumber", other.ID);
		PhotonNetwork.RemoteRPC(other, body.GetComponent<PhotonView>().viewID, "GetBestSpawnPointForPlayer", -1);
		PhotonNetwork.RemoteRPC(other, body.GetComponent<PhotonView>().viewID, "HealthUpdated", 100f);
		PhotonNetwork.SentRPC answer = PhotonNetwork.SentRPCs.LastOrDefault(r => r.player == other && r.method == "SetSpawnPoint");
		if (answer == null)
		{
			System.Console.WriteLine("join: the master sent " + name + " no spawn point");
			return;
		}
		CharacterController feet = body.GetComponent<CharacterController>();
		body.transform.position = (Vector3)answer.args[0] + Vector3.up * (feet.height * 0.5f - feet.center.y);
	}

	/// <summary>The player's body with what only other players' copies show: the name tag over the head (its plate,
	/// health bar and name, and the triangle a spotted player flashes).</summary>
	static GameObject MatchPlayerBody()
	{
		GameObject body = PlayerBody();
		NameTagScript tag = body.GetComponentInChildren<NameTagScript>(true);
		tag.transform.localPosition = new Vector3(0f, 2.2f, 0f);
		MeshRenderer plate = Add<MeshRenderer>("Plate", tag.transform);
		MeshRenderer health = Add<MeshRenderer>("Health", tag.transform);
		tag.healthChangeTransform = health.transform;
		tag.textMesh = Add<TextMesh>("Name", tag.transform);
		tag.renderers = new Renderer[] { plate, health, tag.textMesh.gameObject.AddComponent<MeshRenderer>() };
		tag.triangle = Add<MeshRenderer>("Triangle", tag.transform);
		// The older networking component, still on the body: on others' copies it keeps the effect camera and its listener off.
		Transform effect = body.transform.GetChild(3);
		body.AddComponent<PlayerSetup>().componentsToDisable = new Behaviour[] { effect.GetComponent<Camera>(), effect.GetComponent<AudioListener>() };
		return body;
	}

	/// <summary>A skin another player's body takes by team: a body whose parts others' bullets hit, each pointing at the
	/// player it is put on.</summary>
	static GameObject Skin(string name)
	{
		HumanReferences human = Human(null, name, "EnemyPlayer", "Player");
		human.gameObject.AddComponent<Animator>();
		human.gameObject.AddComponent<AudioSource>();
		human.gameObject.AddComponent<AnimatorCallbacks>();
		foreach (Collider part in human.GetComponentsInChildren<Collider>())
			part.gameObject.AddComponent<PlayerscriptReference>().damageType = part.transform == human.tHead ? PlayerscriptReference.BodyPartDamageType.Head
				: part.name.Contains("Thigh") || part.name.Contains("Knee") ? PlayerscriptReference.BodyPartDamageType.Leg
				: PlayerscriptReference.BodyPartDamageType.Normal;
		return human.gameObject;
	}

	/// <summary>The round-over screen: the scoreboard (both sides' rows, who won), then the vote between two maps.</summary>
	static GameObject RoundOverScreen()
	{
		GameObject go = Prefab("RoundOverStats", typeof(Canvas));
		Transform container = Obj("Container", go.transform).transform;
		RoundOverStats stats = go.AddComponent<RoundOverStats>();
		stats.scoreboardScreen = Obj("Scoreboard", container);
		stats.winLostText = Label("RoundResult", stats.scoreboardScreen.transform, "");
		stats.leftSideContent = Obj("ScoreboardTeam", stats.scoreboardScreen.transform).transform;
		stats.rightSideContent = Obj("ScoreboardEnemies", stats.scoreboardScreen.transform).transform;
		stats.voteForMapScreen = Obj("VoteForMap", container, false);
		Transform vote = stats.voteForMapScreen.transform;
		stats.mapOneName = Label("MapOneName", vote, "");
		stats.mapTwoName = Label("MapTwoName", vote, "");
		stats.mapOneVotes = Label("MapOneVotes", vote, "");
		stats.mapTwoVotes = Label("MapTwoVotes", vote, "");
		stats.mapOneImage = Add<Image>("MapOneImage", vote);
		stats.mapTwoImage = Add<Image>("MapTwoImage", vote);
		stats.mapOneVotesBG = Add<Image>("MapOneVotesBackground", vote);
		stats.mapTwoVotesBG = Add<Image>("MapTwoVotesBackground", vote);
		// The buttons pass the map's number to the screen that is shown (the instance of this prefab).
		Button("VoteMapOne", vote, () => RoundOverStats.singleton.VoteForMap(1));
		Button("VoteMapTwo", vote, () => RoundOverStats.singleton.VoteForMap(2));
		return go;
	}

	/// <summary>A conquest map button: its image, the flag's name at child 0, the neutral circle and the selection
	/// highlight; a tap selects the flag to spawn on.</summary>
	static ConquestButton FlagButton(string name, Transform parent, string text)
	{
		Button button = Add<Button>(name, parent);
		ConquestButton flag = button.gameObject.AddComponent<ConquestButton>();
		flag.text = Label("Name", button.transform, text);
		flag.image = button.gameObject.AddComponent<Image>();
		flag.circle = Add<Image>("Circle", button.transform);
		flag.circle.enabled = false;
		flag.highlight = Add<RectTransform>("Highlight", button.transform, false);
		button.onClick.AddListener(flag.SelectFlag);
		return flag;
	}

	/// <summary>A spawn point as the spawn code reads it: tagged, its child 0's scale the area players are spread over.</summary>
	static void SpawnPoint(string name, Transform parent, Vector3 position, string tag)
	{
		GameObject go = Obj(name, parent);
		go.tag = tag;
		go.transform.position = position;
		Obj("Area", go.transform).transform.localScale = new Vector3(6f, 1f, 6f);
	}

	static partial void MatchObjects(Transform hud)
	{
		// The player's rank, and the canvas scale the chat box sizes itself by.
		Add<XPManager>("XPManager");
		if (!hud.root.GetComponent<CanvasScaler>()) hud.root.gameObject.AddComponent<CanvasScaler>();
		GameManager game = Object.FindObjectOfType<GameManager>();
		game.spectator = Engine.Prefab("Spectator");
		PrefabManager prefabs = Object.FindObjectOfType<PrefabManager>();
		prefabs.roundOverStats = Engine.Prefab("RoundOverStats");
		prefabs.tabListItem = Engine.Prefab("TabListItem");
		prefabs.flagUI = Engine.Prefab("FlagUI");
		prefabs.loadingMapPrefab = Engine.Prefab("LoadingMap");
		prefabs.teammateSkin = Engine.Prefab("TeammateSkin");
		prefabs.heavyEnemySkin = Engine.Prefab("HeavyEnemySkin");
		prefabs.ruInfantrySkin = Engine.Prefab("RUInfantrySkin");

		// The team spawns, the conquest HQs, and three flags (they remove themselves outside a Conquest room).
		Transform spawns = Obj("TeamSpawns").transform;
		for (int i = 0; i < 2; i++)
		{
			SpawnPoint("TeamZeroSpawn" + i, spawns, new Vector3(-6f + 12f * i, 0f, -40f), "TeamZeroSpawn");
			SpawnPoint("TeamOneSpawn" + i, spawns, new Vector3(-6f + 12f * i, 0f, 70f), "TeamOneSpawn");
		}
		SpawnPoint("ConquestZeroSpawn", spawns, new Vector3(0f, 0f, -45f), "ConquestZeroSpawn");
		SpawnPoint("ConquestOneSpawn", spawns, new Vector3(0f, 0f, 75f), "ConquestOneSpawn");
		Vector3[] flagPositions = { new Vector3(-25f, 0f, 10f), new Vector3(0f, 0f, 15f), new Vector3(25f, 0f, 10f) };
		for (int i = 0; i < flagPositions.Length; i++)
		{
			GameObject pole = Obj("FlagPole" + (char)('A' + i));
			pole.transform.position = flagPositions[i];
			Flag flag = pole.AddComponent<Flag>();
			flag.flagID = i;
			flag.usFlag = Obj("USFlag", pole.transform, false);
			flag.russianFlag = Obj("RussianFlag", pole.transform, false);
			flag.usFlag.transform.localPosition = flag.russianFlag.transform.localPosition = new Vector3(0f, 0f, 4.35f);
			flag.flagUITransform = Obj("MarkerPoint", pole.transform).transform;
			flag.flagUITransform.localPosition = new Vector3(0f, 10f, 0f);
			for (int s = 0; s < 2; s++) SpawnPoint("Spawn" + s, pole.transform, flagPositions[i] + new Vector3(-4f + 8f * s, 0f, -4f), "Untagged");
		}

		// The match chat's lines (joins, kicks and players' messages), the newest last.
		Chatbox chat = Object.FindObjectOfType<Chatbox>();
		for (int i = 0; i < 6; i++)
		{
			ChatboxItem item = Add<ChatboxItem>("ChatLine" + i, chat.transform);
			item.gameObject.AddComponent<RectTransform>();
			Extra<Text>("Message", item.transform, "");
			item.topPosition = Add<RectTransform>("Top", item.transform);
		}

		// The scores, the flag being taken, the tab list and its button.
		Transform play = hud;
		Points points = Add<Points>("Points", play);
		points.usPoints = Label("USPoints", points.transform, "");
		points.ruPoints = Label("RUPoints", points.transform, "");
		GameObject status = Obj("FlagStatus", play);
		status.AddComponent<Image>();
		FlagStatusUI flagStatus = status.AddComponent<FlagStatusUI>();
		flagStatus.percentImage = Add<Image>("FlagPercent", status.transform);
		flagStatus.flagStatusText = Label("FlagStatusText", status.transform, "CAPTURING");
		TabList tabList = Add<TabList>("TabList", hud);
		tabList.gameObject.AddComponent<Image>();
		tabList.leftSideContent = Obj("TeamRows", tabList.transform).transform;
		tabList.rightSideContent = Obj("EnemyRows", tabList.transform).transform;
		Add<TabListButton>("TabListButton", play).gameObject.AddComponent<Image>();

		// The respawn screen's controls: the loadouts and deploy, the gun game's weapon, the conquest map.
		RespawnScreen respawn = Object.FindObjectOfType<RespawnScreen>();
		Transform loadouts = respawn.container.transform;
		string[] loadoutNames = { "Alpha", "Bravo", "Charlie" };
		for (int i = 0; i < 3; i++)
		{
			int loadout = i;
			Button("Loadout" + loadoutNames[i], loadouts, () => respawn.SetActiveLoadout(loadout));
		}
		respawn.loadoutDeployButton = Button("DeployButton", loadouts, respawn.Deploy).gameObject;
		respawn.loadoutDoneButton = Button("LoadoutDoneButton", loadouts, respawn.ShowTopCamera, false).gameObject;
		Transform gunGame = respawn.gunGameContainer.transform;
		respawn.gunGameGunImage = Add<Image>("GunGameGun", gunGame);
		respawn.gunGameGunText = Label("GunGameGunName", gunGame, "");
		Button("GunGameDeployButton", gunGame, respawn.Deploy);
		Transform conquest = respawn.conquestContainer.transform;
		respawn.currentLoadoutText = Label("CurrentLoadout", conquest, "");
		Button("ConquestDeployButton", conquest, respawn.Deploy);
		Button("ChangeLoadoutButton", conquest, respawn.ShowLoadouts);
		TopCamera top = Object.FindObjectOfType<TopCamera>();
		top.transform.position = new Vector3(0f, 120f, 15f);
		top.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
		Transform flagMap = Obj("FlagMap", conquest).transform;
		top.teamZeroButton = FlagButton("HQZero", flagMap, "US");
		top.teamOneButton = FlagButton("HQOne", flagMap, "RU");
	}
}

// The singleplayer scenes: the campaign levels (the map scenes with their enemy spawners), the Skirmish menu and its
// maps, and LevelComplete.
using Headless;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static partial class Scenes
{
	static partial void RegisterSingleplayer()
	{
		RegisterMapPrefabs();
		Engine.RegisterScene(2, "LevelComplete", LevelComplete);
		Engine.RegisterScene(3, "Skirmish", Skirmish);
	}

	// An enemy spawner of the campaign: it spawns its enemy once the player comes within spawnDistance.
	static EnemyToBeSpawned Spawner(string name, Vector3 position, EnemyScript.WeaponType weapon, float spawnDistance, bool heavy = false)
	{
		EnemyToBeSpawned spawner = Add<EnemyToBeSpawned>(name);
		spawner.transform.position = position;
		// Facing back toward the player's start.
		spawner.transform.rotation = Quaternion.LookRotation(new Vector3(-position.x, 0f, -position.z));
		spawner.enemyPrefab = Engine.Prefab(heavy ? "HeavyEnemy" : "Enemy");
		spawner.weaponEquipped = weapon;
		spawner.spawnDistance = spawnDistance;
		return spawner;
	}

	/// <summary>A campaign level: the map, and before it the campaign's enemies (their spawners and spawn triggers remove
	/// themselves in skirmish and multiplayer). Each level has its own.</summary>
	static void Level()
	{
		if (Engine.activeScene.name == "Prison")
		{
			// Two guards dozing with their backs to the cell door, and the cell block's guards up the corridor.
			foreach (var (name, at, weapon) in new[] { ("Guard", 1.2f, EnemyScript.WeaponType.MP412REX), ("Warden", 2.6f, EnemyScript.WeaponType.AK47) })
			{
				EnemyToBeSpawned dozing = Spawner(name, new Vector3(0f, 0f, at), weapon, 50f);
				dozing.transform.rotation = Quaternion.identity;
				dozing.useAI = false;
			}
			Spawner("Spawner1", new Vector3(0f, 0f, 18f), EnemyScript.WeaponType.MP412REX, 50f);
			Spawner("Spawner2", new Vector3(-2f, 0f, 30f), EnemyScript.WeaponType.SPAS12, 50f, true);
		}
		else
		{
			Spawner("Spawner1", new Vector3(0f, 0f, 15f), EnemyScript.WeaponType.AK47, 50f);
			Spawner("Spawner2", new Vector3(3f, 0f, 26f), EnemyScript.WeaponType.FAMAS, 50f);
			// Crossing the checkpoint up the street brings out one more.
			EnemyToBeSpawned ambush = Spawner("Spawner3", new Vector3(0f, 0f, 28f), EnemyScript.WeaponType.SCARH, 0f);
			GameObject checkpoint = Box("Checkpoint", null, new Vector3(0f, 1f, 8f), new Vector3(40f, 2f, 2f), "Ignore Raycast");
			checkpoint.GetComponent<BoxCollider>().isTrigger = true;
			checkpoint.AddComponent<EnemySpawnTrigger>().enemiesToBeSpawned = new[] { ambush };
		}
		Map();
		if (Engine.activeScene.name == "Prison")
		{
			// A box of the guards' rifle rounds up the corridor.
			AmmoPickup ammo = Add<AmmoPickup>("AmmoBox");
			ammo.transform.position = new Vector3(0f, 1f, 6f);
			ammo.ammoType = PlayerScript.WeaponType.AK12;
			ammo.ammo = 60;
		}
	}

	// ---- the Skirmish menu ----

	// A slider showing the menu's default at first.
	static Slider SkirmishSlider(string name, Transform parent, float min, float max, float value, UnityAction<float> onValueChanged)
	{
		Slider slider = Add<Slider>(name, parent);
		slider.minValue = min;
		slider.maxValue = max;
		slider.value = value;
		slider.onValueChanged.AddListener(onValueChanged);
		return slider;
	}

	static void Skirmish()
	{
		Transform canvas = Common();
		Add<mainMenuButton>("MainMenuButton", canvas).gameObject.AddComponent<Image>();
		SkirmishMenu menu = Add<SkirmishMenu>("SkirmishMenu", canvas);
		menu.killsText = Label("KillsText", menu.transform, "");
		menu.enemiesText = Label("EnemiesText", menu.transform, "");
		menu.alliesText = Label("AlliesText", menu.transform, "");
		Slider kills = SkirmishSlider("KillsToWin", menu.transform, 1f, 100f, 50f, menu.SetKillsToWin);
		kills.onValueChanged.AddListener(kills.gameObject.AddComponent<KillsToWin>().SetValue);
		menu.enemySlider = SkirmishSlider("Enemies", menu.transform, 1f, 12f, 6f, menu.SetEnemies);
		SkirmishSlider("Allies", menu.transform, 0f, 5f, 3f, menu.SetAllies);
		// The first entry is the map the menu loads until another is picked.
		menu.mapList = Options(Obj("Map", menu.transform), "Woods", "Urban", "Prison", "Office", "Ruins", "Park");
		menu.mapList.onValueChanged.AddListener(menu.SetMapToLoadWithIndex);
		Button("PlayButton", menu.transform, menu.LoadMap);
	}

	// ---- LevelComplete ----

	static TextScaleDown ScaleDown(Text text, bool playOnAwake, UnityAction finished)
	{
		TextScaleDown scale = text.gameObject.AddComponent<TextScaleDown>();
		scale.playOnAwake = playOnAwake;
		scale.finishScalingCallback = new UnityEvent();
		scale.finishScalingCallback.AddListener(finished);
		return scale;
	}

	static void LevelComplete()
	{
		Transform canvas = Common();
		PerkManager perks = Add<PerkManager>("PerkManager");
		perks.inLoadoutMenu = false;
		perks.perkSpritesInOrder = Sprites(System.Enum.GetValues(typeof(PerkManager.Perk)).Length - 1);
		MissionCompleteScript mission = Add<MissionCompleteScript>("MissionComplete", canvas);
		XPManager xp = Add<XPManager>("XPManager", canvas);
		xp.useUI = true;

		// The title scales down into place, then the chain: it moves up, the rank fades in, the XP is added.
		Text title = Label("MissionCompleteText", mission.transform, "MISSION COMPLETE");
		title.gameObject.AddComponent<MoveUIObject>();
		title.gameObject.AddComponent<MissionCompleteTextScript>();
		ScaleDown(title, true, mission.MissionCompleteTextFinished);
		mission.missionCompleteText = title;

		xp.rankText = Label("RankText", xp.transform, "");
		xp.rankSlider = Add<Slider>("RankBar", xp.transform);
		xp.addedXPText = Label("AddedXP", xp.transform, "");
		xp.addedXPText.gameObject.AddComponent<UIFadeInScript>();
		mission.rankFadedObjects = new[] { xp.rankText.gameObject.AddComponent<UIFadeInScript>(), xp.rankSlider.gameObject.AddComponent<Image>().gameObject.AddComponent<UIFadeInScript>() };
		xp.addedMoneyText = Label("AddedMoney", xp.transform, "");
		xp.addedMoneyText.gameObject.AddComponent<UIInitialColorScript>();
		xp.addedMoneyText.color = Color.clear;
		ScaleDown(xp.addedMoneyText, false, xp.FinishScalingMoneyText);
		xp.perkUnlockedScreen = Obj("PerkUnlocked", xp.transform, false);
		xp.perkUnlockedText = Label("PerkUnlockedText", xp.perkUnlockedScreen.transform, "PERK UNLOCKED");
		ScaleDown(xp.perkUnlockedText, false, xp.FinishShowingUnlockedPerk);
		xp.perkUnlockedImage = Add<Image>("PerkImage", xp.perkUnlockedScreen.transform);

		GameObject continueButton = Obj("ContinueButton", canvas, false);
		continueButton.AddComponent<Image>();
		continueButton.AddComponent<ContinueButton>();
		xp.continueButton = continueButton;
		Add<Replay>("ReplayButton", canvas).gameObject.AddComponent<Image>();
	}
}

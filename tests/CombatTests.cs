using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class CombatTests : CombatTest
{
	[Fact]
	public void ShootingAnotherPlayerHurtsKillsAndPaysAsTheMasterDecides()
	{
		Match();
		PlayerScript enemy = Join("Enemy"), ally = Join("Ally", 3f, 3f);
		Assert.Equal((0, 1, 0), (Me.teamNumber, enemy.teamNumber, ally.teamNumber));

		// A body shot on an overpowered enemy: the shooter adds a fifth, the master (this client) takes off two fifths,
		// and tells the victim its new health; it lives
		enemy.photonView.owner.SetCustomProperties(new Hashtable { { "teamNumber", (byte)1 }, { "overpowered", true } });
		int sent = PhotonNetwork.SentRPCs.Count;
		Fire(0.04f);
		Assert.Contains("localHurt(1, 17.640001, ", string.Join(" ", Sent(sent)));
		Assert.Equal(82.36f, (float)enemy.mpHealth, 3);
		Assert.DoesNotContain(Sent(sent), r => r.StartsWith("RpcDie"));

		// A teammate's hit does nothing; the enemy's kills this player: the death goes to all, the killer's stats show
		From(ally, Me, "PlayerHitPlayer", ally.photonView.owner.ID, 50f, Vector3.zero, (byte)PlayerScript.WeaponType.M4A1);
		Frames(2);
		Assert.Equal(100f, (float)Me.health);
		sent = PhotonNetwork.SentRPCs.Count;
		From(enemy, Me, "PlayerHitPlayer", enemy.photonView.owner.ID, 150f, Vector3.zero, (byte)PlayerScript.WeaponType.AK12);
		Frames(30);
		Assert.Contains("RpcDie(1, 2, 83, 1)", Sent(sent));
		Assert.Equal(new[] { "Username: Enemy", "TopUsername: Enemy", "Health: 83", "Gun: AK-12", "Rank: 3" }, Shown("KillerStats"));
		Assert.Equal(new[] { "Killer: Enemy", "Killed: [HOST] Frank" }, Shown("KillLog"));
		Assert.Equal(1, (int)Me.multiplayerNumberOfDeaths);

		// Back in, the spawn protection holds off a hit; then, the teammate having hurt the enemy and been hurt by it, a
		// headshot kills it
		Frames(240);
		Program.Run("tap:DeployButton");
		Frames(20);
		From(enemy, Me, "PlayerHitPlayer", enemy.photonView.owner.ID, 50f, Vector3.zero, (byte)PlayerScript.WeaponType.AK12);
		Frames(100);
		Assert.Equal(100f, (float)Me.health);
		From(ally, enemy, "PlayerHitPlayer", ally.photonView.owner.ID, 30f, Vector3.zero, (byte)PlayerScript.WeaponType.M4A1);
		From(enemy, ally, "PlayerHitPlayer", enemy.photonView.owner.ID, 10f, Vector3.zero, (byte)PlayerScript.WeaponType.AK12);
		enemy.transform.position = Ahead(5f, -0.17f);
		sent = PhotonNetwork.SentRPCs.Count;
		int credits = Credits;
		Fire(0.34f);
		Assert.Contains("localHurt(1, 37.573204, ", string.Join(" ", Sent(sent)));
		Assert.Contains("RpcDie(2, 1, 100, 14)", Sent(sent));
		Assert.Contains("GotKillAssist(18, 2)", Sent(sent));
		Assert.Equal(new[] { "Text: PAYBACK", "Points: 50", "Text: SAVIOR BONUS", "Points: 25", "Text: HEADSHOT BONUS", "Points: 15", "Text: ENEMY KILLED", "Points: 100" }, Shown("Popups"));
		PopupMenuItem popup = Named("Popups").GetComponentInChildren<PopupMenuItem>(); // a pooled pop-up shown once with no points
		popup.SetPoints(0);
		popup.SetPoints(50);
		Assert.True(popup.points[0].enabled && popup.upArrows[0].enabled);
		Assert.Equal(new[] { "Killer: Enemy", "Killed: [HOST] Frank", "Killer: [HOST] Frank", "Killed: Enemy" }, Shown("KillLog"));
		Assert.Equal((190, 115, 1, "1"), (Credits - credits, PlayerPrefs.GetInt("XP"), (int)Me.multiplayerNumberOfKills, Get<Text>("USPoints").text));
	}

	[Fact]
	public void GrenadesAndExplosiveRoundsHurtEveryoneInReachThroughTheMaster()
	{
		Match();
		PlayerScript enemy = Join("Enemy", 22f);

		// This player's frag flies up the street (the others are told) and goes off by the enemy, who lives
		int sent = PhotonNetwork.SentRPCs.Count;
		Program.Run("tap:GrenadeButton");
		Assert.Equal("1", Get<Text>("GrenadesLeftText").text);
		Program.Run("4.5");
		Assert.Contains(Sent(sent), r => r.StartsWith("localCreateGrenade(") && r.EndsWith(", 9)"));
		Assert.Contains(Sent(sent), r => r.StartsWith("localHurt(1, 50.2"));
		Assert.Equal(49.75f, (float)enemy.mpHealth, 2);

		// The enemy's frag lands a few steps away and hurts this player; then its rocket kills
		From(enemy, enemy, "localCreateGrenade", Me.transform.position + new Vector3(5f, -1.4f, 0f), Vector3.zero, (byte)PlayerScript.WeaponType.M67FRAG);
		Program.Run("4");
		Assert.Equal(40.77f, (float)Me.health, 2);
		From(enemy, enemy, "WeaponTypeChanged", (byte)PlayerScript.WeaponType.RPG7);
		From(enemy, enemy, "RpcShoot", enemy.photonView.owner.ID, 120f, enemy.transform.position, (Me.transform.position - enemy.transform.position).normalized, (byte)1, (byte)0);
		Program.Run("2");
		Assert.Equal(0f, (float)Me.health);
		Assert.Contains("Gun: RPG-7V2", Shown("KillerStats"));

		// Back in, two frags thrown, the button throws no third
		Frames(240);
		Program.Run("tap:DeployButton");
		Frames(60);
		Program.Run("tap:GrenadeButton");
		Program.Run("2");
		Program.Run("tap:GrenadeButton");
		Program.Run("2");
		sent = PhotonNetwork.SentRPCs.Count;
		Program.Run("tap:GrenadeButton");
		Program.Run("2");
		Assert.Equal("0", Get<Text>("GrenadesLeftText").text);
		Assert.DoesNotContain(Sent(sent), r => r.StartsWith("localCreateGrenade"));
	}

	[Fact]
	public void ThrownKnivesAndTheKnifeKillWithTheirBonusAndTheEnemysGunIsPickedUp()
	{
		Load("Intro");
		PlayerPrefs.SetString("0Throwable", "THROWING KNIFE");
		Match();
		PlayerScript enemy = Join("Enemy", 8f);
		Assert.False(Get<GraphicColorExtra>("KnifeButton").enabled);

		// The throwing knife flies from the knife arms' throw (the others are told) into the enemy's chest
		int sent = PhotonNetwork.SentRPCs.Count;
		Program.Run("tap:GrenadeButton");
		Program.Run("1");
		Assert.Contains(Sent(sent), r => r.StartsWith("localSpawnThrowingKnife("));
		Assert.Contains(Sent(sent), r => r.StartsWith("localHurt(1, 120, ") && r.Contains(", 12, "));
		Assert.Contains("RpcDie(2, 1, 100, 12)", Sent(sent));
		Assert.Contains("Text: KNIFE BONUS", Shown("Popups"));

		// The enemy is back, within reach in front: the knife button shows, and the knife kills
		From(enemy, enemy, "HealthUpdated", 100f);
		enemy.transform.position = Ahead(1.5f, 0.25f);
		Program.Run("2");
		Assert.True(Get<GraphicColorExtra>("KnifeButton").enabled);
		sent = PhotonNetwork.SentRPCs.Count;
		Program.Run("tap:KnifeButton");
		Program.Run("1");
		Assert.Contains("mpMeleeAnimation()", Sent(sent));
		Assert.Contains("RpcDie(2, 1, 100, 10)", Sent(sent));

		// It dropped its rifle by this player, who has none: the pick-up button names it, a tap takes it
		Program.Run("1");
		Assert.Equal("AK-12", Get<Text>("PickUpText").text);
		Assert.False(Me.isWeaponAvailable(PlayerScript.WeaponType.AK12));
		Program.Run("tap:PickUpWeapon");
		Program.Run("0.5");
		Assert.True(Me.isWeaponAvailable(PlayerScript.WeaponType.AK12));
	}

	[Fact]
	public void TheShotgunAimsWithItsLaserPumpsReloadsShellByShellAndSwitchesToTheGoldPistol()
	{
		Load("Intro");
		PlayerPrefs.SetString("0PrimaryGun", "870 MCS");
		PlayerPrefs.SetInt("0870 MCS_ACCESSORY", (int)AttachmentManager.AccessoryType.RedLaserSight);
		PlayerPrefs.SetInt("0MP412 REX_CAMO", (int)CamoManager.CamoType.Gold);
		Match();
		PlayerScript enemy = Join("Enemy", 8f);

		// The enemy takes out a gold rocket launcher: its copy here holds one
		From(enemy, enemy, "WeaponTypeChanged", (byte)PlayerScript.WeaponType.RPG7);
		From(enemy, enemy, "WeaponCamoChanged", (byte)CamoManager.CamoType.Gold);
		Program.Run("0.5");
		GunScript held = enemy.GetComponentInChildren<GunScript>();
		Assert.Equal((PlayerScript.WeaponType.RPG7, CamoManager.CamoType.Gold), (held.currentWeaponType, held.camo));

		// Aiming narrows the view and the laser's dot sits on the enemy's chest; one shot kills, then the gun is pumped
		Program.Run("tap:ADSButton");
		Program.Run("1");
		Assert.True(Me.mCamera.fieldOfView < 59f);
		LaserSight laser = UnityEngine.Object.FindObjectsOfType<LaserSight>().Single(l => l.isActiveAndEnabled);
		Assert.Equal(enemy.transform.position.z - 0.125f, laser.laserHit.position.z, 1);
		// A simple sight (its raycast twice a second) shows its dot too
		laser.simple = true;
		Program.Run("0.6");
		Assert.True(laser.laserHit.gameObject.activeSelf);
		laser.simple = false;
		int sent = PhotonNetwork.SentRPCs.Count;
		Program.Run("tap:ShootButton");
		Program.Run("1");
		Assert.Contains(Sent(sent), r => r.StartsWith("RpcDie(2, 1, 100, 24)"));
		AudioSource shotgunSounds = Named("MCS870").GetComponentInChildren<GunSounds>().GetComponents<AudioSource>().Last();
		Assert.Equal("chamber", shotgunSounds.clip.name);
		Assert.Equal("7/32", GameManager.Instance.ammoText.text);

		// A reload puts one shell in and ends with the magazine full; with it full, another does nothing
		Program.Run("tap:ReloadButton");
		Program.Run("1");
		Assert.Equal(("8/31", "insertShell"), (GameManager.Instance.ammoText.text, shotgunSounds.clip.name));
		Program.Run("tap:ReloadButton");
		Program.Run("1");
		Assert.Equal("8/31", GameManager.Instance.ammoText.text);

		// A swipe on the weapon button takes out the pistol, in its gold camo, and tells the others
		sent = PhotonNetwork.SentRPCs.Count;
		Get<SwitchWeapon>("SwitchWeapon").OnBeginDrag(new UnityEngine.EventSystems.PointerEventData(null) { dragging = true });
		Program.Run("1");
		Assert.Equal(new[] { "WeaponTypeChanged(5)", "WeaponCamoChanged(12)" }, Sent(sent).Where(r => r.StartsWith("Weapon")));
		Assert.Equal("6/24", GameManager.Instance.ammoText.text);
	}

	[Fact]
	public void TheOwnRocketLauncherFiresARocketThatTakesARoundAndTellsTheOthers()
	{
		Load("Intro");
		PlayerPrefs.SetString("0PrimaryGun", "RPG-7V2");
		Match();
		Assert.Equal("1/3", GameManager.Instance.ammoText.text);
		int sent = PhotonNetwork.SentRPCs.Count;
		Program.Run("tap:ShootButton");
		Program.Run("0.2");
		Assert.Contains(Sent(sent), r => r.StartsWith("RpcShoot("));
		Assert.Equal("0/3", GameManager.Instance.ammoText.text);
	}

	/// <summary>What the local player's client last wrote in its stream for the others, by the order it writes it.</summary>
	static object Streamed(int index) { return PhotonNetwork.SerializedViews[Me.photonView.viewID][index]; }

	[Fact]
	public void TheJoystickButtonsAndFingersMoveThePlayerTheOthersSeeItAndTheirsShowsHere()
	{
		OpenSettings();
		Program.Run("tap:SprintButton");
		Load("Intro");
		PlayerPrefs.SetString("0SecondaryGun", "BUTTERFLY KNIFE");
		Match();
		PlayerScript enemy = Join("Enemy", 10f);
		Vector3 start = Me.transform.position;

		// The thumb on the joystick walks forward, further with the sprint button held (the setting turned on)
		Thumb(new Vector2(0f, 1f), 1f);
		float walked = Me.transform.position.z - start.z;
		Assert.InRange(walked, 2f, 6f);
		Program.Run("hold:SprintButton");
		Thumb(new Vector2(0f, 1f), 1f);
		Program.Run("0.1");
		Assert.True(Me.transform.position.z - start.z - walked > walked * 1.2f);
		Thumb(new Vector2(1f, 0f), 0.5f);
		Assert.True(Me.transform.position.x > start.x + 1f);

		// Jump: up (off the grass) and down again (the feet sense it); a second tap in the air does nothing. Crouch: the
		// stream says so
		float ground = Me.transform.position.y;
		Program.Run("tap:JumpButton");
		Program.Run("0.2");
		Assert.True(Me.transform.position.y > ground + 0.3f);
		GameManager.isPlayerTouchingGround = false;
		float up = Me.transform.position.y;
		Program.Run("tap:JumpButton");
		Program.Run("1");
		Assert.Equal(ground, Me.transform.position.y, 1);
		Assert.True(GameManager.isPlayerTouchingGround);
		Program.Run("tap:CrouchButton");
		Program.Run("0.5");
		Assert.Equal(true, Streamed(5));

		// A finger on the right half turns the view
		float yaw = Eyes.eulerAngles.y;
		Swipe(new Vector2(4f, 0f), 5);
		float turned = Mathf.DeltaAngle(yaw, Eyes.eulerAngles.y);
		Assert.True(turned > 5f);

		// The enemy's stream: crouched, running, two kills; its copy here crouches and runs, its name tag lowers
		PhotonNetwork.Serialize(enemy.photonView, (short)0, (short)0, 4f, (short)0, new Vector3(0f, 0f, 4f), true, false, false,
			(short)2, (short)0, (byte)0, (byte)0, (byte)0, (short)80, false, 100f, 999, (byte)0, (short)0, (short)0, (short)0, (short)0);
		Program.Run("1");
		Assert.Equal(2, (int)enemy.multiplayerNumberOfKills);
		Assert.Equal(-0.25f, enemy.GetComponentInChildren<NameTagScript>().transform.localPosition.y, 1);

		// With the butterfly knife out, the view is drawn to an enemy close by
		Get<SwitchWeapon>("SwitchWeapon").OnBeginDrag(new UnityEngine.EventSystems.PointerEventData(null) { dragging = true });
		Program.Run("1");
		enemy.transform.position = Ahead(3f, 0.25f) + Eyes.right * 1f;
		yaw = Eyes.eulerAngles.y;
		Program.Run("1");
		Assert.InRange(Mathf.DeltaAngle(yaw, Eyes.eulerAngles.y), 10f, 19f);
	}

	[Fact]
	public void AimAssistIsNotDrawnToATeammateStandingBeforeAnEnemy()
	{
		Load("Intro");
		PlayerPrefs.SetString("0SecondaryGun", "BUTTERFLY KNIFE");
		Match();
		PlayerScript enemy = Join("Enemy", 10f), ally = Join("Ally", 12f, 3f);
		Get<SwitchWeapon>("SwitchWeapon").OnBeginDrag(new UnityEngine.EventSystems.PointerEventData(null) { dragging = true });
		Program.Run("1");
		enemy.transform.position = Ahead(3f, 0.25f) + Eyes.right * 1f;
		ally.transform.position = Ahead(1.5f, 0.25f) + Eyes.right * 0.5f;
		Program.Run("1");
		Assert.NotEqual(ally, Me.aimAssistMPTarget);
	}

	[Fact]
	public void TwoLookingFingersInOneFrameTurnTheViewAsOneMovingAsFar()
	{
		Match();
		float yaw = Eyes.eulerAngles.y;
		Swipe(new Vector2(8f, 0f), 5);
		Frames(30);
		float one = Mathf.DeltaAngle(yaw, Eyes.eulerAngles.y);
		Assert.True(one > 1f);

		yaw = Eyes.eulerAngles.y;
		Vector2 a = new Vector2(Screen.width * 0.6f, Screen.height * 0.5f), b = new Vector2(Screen.width * 0.8f, Screen.height * 0.5f), step = new Vector2(4f, 0f);
		Input.SetTouches(new Touch { fingerId = 2, position = a, phase = TouchPhase.Began }, new Touch { fingerId = 4, position = b, phase = TouchPhase.Began });
		Frames(1);
		for (int i = 0; i < 5; i++)
		{
			a += step;
			b += step;
			Input.SetTouches(new Touch { fingerId = 2, position = a, deltaPosition = step, phase = TouchPhase.Moved }, new Touch { fingerId = 4, position = b, deltaPosition = step, phase = TouchPhase.Moved });
			Frames(1);
		}
		Input.SetTouches();
		Frames(31);
		Assert.InRange(Mathf.DeltaAngle(yaw, Eyes.eulerAngles.y), one * 0.9f, one * 1.1f);
	}

	[Fact]
	public void TheSpawnPointWeighedForAMatchIsOneOfTheThreeFarthestFromAnEnemy()
	{
		Match();
		PlayerScript enemy = Join("Enemy");
		// Off to the side of the street's far end: the farthest points by the way there are near its start
		enemy.transform.position = new Vector3(-80f, 0f, 45f);
		Assert.True(enemy.mpHealth > 0);
		Vector3[] farthest = GameManager.coverPoints.Select(c => c.transform.position).OrderByDescending(p => Vector3.Distance(p, enemy.transform.position)).Take(3).ToArray();
		Assert.Contains(GameManager.Instance.getBestSpawnPoint(), farthest);
	}

	[Fact]
	public void AFlashbangGoesOffAndIsPutAwayAfterThisPlayersBodyIsGone()
	{
		Match();
		PlayerScript enemy = Join("Enemy", 4f);
		// The body taken away as the match's end does before the next map
		Vector3 at = Me.transform.position;
		PhotonNetwork.Destroy(Me.gameObject);
		Frames(1);
		Assert.True(Me == null);
		From(enemy, enemy, "localCreateGrenade", at + new Vector3(1f, -1.4f, 0f), Vector3.zero, (byte)PlayerScript.WeaponType.M84FLASHBANG);
		Program.Run("0.5");
		GameObject grenade = GameManager.Instance.grenades.Single();
		Program.Run("3");
		Assert.False(grenade.activeSelf);
		Assert.Empty(GameManager.Instance.grenades);
	}

	/// <summary>Types a chat line as the player does: the chat button, then the field.</summary>
	static void Say(string line)
	{
		Program.Run("tap:ChatButton");
		Program.Run("set:ChatField=" + line);
		Program.Run("0.5");
	}

	static string LastChatLine { get { return Shown("Chatbox").Last(); } }

	[Fact]
	public void ChatReachesEveryoneAndAModeratorHostsCommandsSetTheTimeBanUnbanAndKick()
	{
		Match(1, "Moddy", "pw", "modpass");
		PlayerScript banny = Join("Banny", 8f, 3f), rookie = Join("Rookie", 8f, 6f);
		Assert.Equal("[MOD] Moddy", PhotonNetwork.playerName);

		int sent = PhotonNetwork.SentRPCs.Count;
		Say("hello all");
		Assert.Contains("RpcSendChatMessage([MOD] Moddy, hello all, 255, 255, 255)", Sent(sent));
		Assert.Equal("Message: [MOD] Moddy: hello all", LastChatLine);

		// In this private match the host sets the time scale for all (and in the room); a scale that is no number is left
		Say("/ts 0.5");
		Assert.Contains("SetTimeScale(0.5)", Sent(sent));
		Assert.Equal((0.5f, 0.5f), (Time.timeScale, (float)PhotonNetwork.room.customProperties["timeScale"]));
		Assert.Equal("Message: HOST has set time scale to 0.5", LastChatLine);
		Say("/ban");
		Assert.Equal("Message: Format: /ban <username>", LastChatLine);

		// The account server bans and unbans on the moderator's word; the banned player is put out of the match, and /kick
		// puts out another
		Say("/unban Banny");
		Assert.Equal("Message: Successfully unbanned player banny", LastChatLine);
		Say("/ban Banny");
		Assert.Equal("Message: Successfully banned player banny", LastChatLine);
		Say("/kick Rookie");
		Assert.Equal(new[] { PhotonNetwork.player }, PhotonNetwork.playerList);
		Assert.False(banny && rookie);
	}

	[Fact]
	public void APlayerWithoutTheRightIsRefusedTheCommands()
	{
		Match();
		Say("/ban Banny");
		Assert.Equal("Message: You do not have permission.", LastChatLine);
		Say("/ts 0.5");
		Assert.Equal(1f, Time.timeScale);

		// Nor is a moderator's name a right: one who is not a moderator, so named, is not made the host of another's match
		PhotonNetwork.LeaveRoom();
		Frames(3);
		LobbyTests.OthersMatch("Theirs", "Park", "Free For All", "", 8, 1);
		LoginTests.EnterLobby("Brirenex");
		Program.Run("tap:MatchButton(Clone)");
		Program.Run("tap:JoinButton");
		Program.Run("1.5");
		Assert.False(PhotonNetwork.isMasterClient);
		Say("/ms");
		Assert.False(PhotonNetwork.isMasterClient);
	}

	static void Streak(PlayerScript player, KillstreakManager.Killstreak k)
	{
		player.photonView.owner.SetCustomProperties(new Hashtable { { "teamNumber", player.teamNumber }, { "killstreak", (byte)k } });
		Program.Run("0.5");
	}

	[Fact]
	public void KillstreaksAreUsedFromTheirButtonsTheOthersAreToldAndTheirsAreFeltHere()
	{
		Load("Intro");
		PlayerPrefs.SetInt("0killstreak0", (int)KillstreakManager.Killstreak.Nuke);
		PlayerPrefs.SetInt("0killstreak1", (int)KillstreakManager.Killstreak.UAV);
		PlayerPrefs.SetInt("0killstreak2", (int)KillstreakManager.Killstreak.Haste);
		Match();
		PlayerScript enemy = Join("Enemy", 8f), ally = Join("Ally", 3f, 3f);

		// A kill counts; so have the match's earlier ones: every button is lit, the streak shows
		Fire(0.5f);
		Assert.Equal(0f, (float)enemy.mpHealth);
		KillstreakManager.singleton.SetCurrentKillStreak(KillstreakManager.singleton.GetKillstreakStats(KillstreakManager.Killstreak.Nuke).kills - 1);
		KillstreakManager.singleton.AddKillToKillStreak();
		Assert.Equal("25 KILLSTREAK", Get<Text>("Killstreak").text);
		Assert.Equal("[ Nuke NOW AVAILABLE ]", Get<Text>("KillstreakAvailable").text);

		// The UAV (the buttons go by kills needed): paid, told to the others by the player's property, the enemy flashes on
		// the map until the UAV ends; it cannot be used twice in one life
		From(enemy, enemy, "HealthUpdated", 100f);
		int credits = Credits;
		Program.Run("tap:KillstreakButton0");
		Assert.Equal((byte)1, PhotonNetwork.player.customProperties["killstreak"]);
		Assert.Equal(250, Credits - credits);
		Assert.True(enemy.mapItem.activeImage.enabled);
		Program.Run("30");
		Assert.Equal((byte)0, PhotonNetwork.player.customProperties["killstreak"]);
		Program.Run("tap:KillstreakButton0");
		Assert.Equal((byte)0, PhotonNetwork.player.customProperties["killstreak"]);

		// The enemy's: a warning, a counter UAV takes the map away, an EMP blanks the HUD until it ends
		Streak(enemy, KillstreakManager.Killstreak.CounterUAV);
		Assert.Equal("[ COUNTER UAV INBOUND ]", Get<Text>("KillstreakWarning").text);
		Assert.False(Named("Minimap").activeSelf);
		Program.Run("tap:PauseButton"); // paused and resumed under it, the map stays away and the game can pause again
		Program.Run("tap:ResumeButton");
		Assert.False(Named("Minimap").activeSelf);
		Assert.True(Named("PauseButton").activeInHierarchy);
		Streak(enemy, KillstreakManager.Killstreak.None);
		Assert.True(Named("Minimap").activeSelf);
		Streak(enemy, KillstreakManager.Killstreak.EMP);
		Assert.False(GameManager.Instance.empHUDItemsParent.activeSelf);
		Assert.Equal(Color.clear, Get<GraphicColorExtra>("GrenadeButton").color);
		Streak(enemy, KillstreakManager.Killstreak.None);
		Assert.True(GameManager.Instance.empHUDItemsParent.activeSelf);
		Streak(ally, KillstreakManager.Killstreak.EMP);
		Assert.True(GameManager.Instance.empHUDItemsParent.activeSelf);
		Streak(ally, KillstreakManager.Killstreak.None);

		// Haste tints the HUD while it lasts
		Program.Run("tap:KillstreakButton1");
		Assert.Equal(new Color(0.86f, 1f, 0f, 0.5f), Get<GraphicColorExtra>("GrenadeButton").color);
		Program.Run("25");
		Assert.Equal(Color.white, Get<GraphicColorExtra>("GrenadeButton").color);

		// The enemy's nuke: the siren, the overlay after six seconds; the enemy ends it with the blast
		Streak(enemy, KillstreakManager.Killstreak.Nuke);
		AudioSource killstreakSound = Named("AudioManager").GetComponents<AudioSource>()[5];
		Assert.Equal("nukeSiren", killstreakSound.clip.name);
		Program.Run("6.5");
		Assert.True(NukeOverlay.singleton.gameObject.activeSelf);
		Streak(enemy, KillstreakManager.Killstreak.None);
		Assert.False(NukeOverlay.singleton.gameObject.activeSelf);
		Assert.Equal("nukeExplosion", killstreakSound.clip.name);

		// This player's nuke: its blast kills this player too
		Program.Run("tap:KillstreakButton2");
		Program.Run("11");
		Assert.Equal(0f, (float)Me.health);
	}

	[Fact]
	public void PausingLeavesTheMatchRunningAndTheHudIsMovedScaledAndKeptForTheNextMap()
	{
		Match();
		Join("Enemy", 8f);

		// The pause menu: in a match time goes on
		Program.Run("tap:PauseButton");
		Assert.True(GameManager.paused);
		Assert.True(Named("PauseMenu").activeInHierarchy);
		Assert.Equal(1f, Time.timeScale);

		// Editing the HUD: a control dragged and let go is the one the size slider scales (tinted); a tap on it does not jump
		Program.Run("tap:CustomizeHUDButton");
		Assert.True(CustomizeHUDScript.Instance.isEditing);
		Assert.True(Named("CustomizeHUDMenu").activeInHierarchy);
		GameObject jump = Named("JumpButton");
		Vector3 at = jump.transform.localPosition;
		float ground = Me.transform.position.y;
		jump.GetComponent<UIPositionScript>().OnDrag(new UnityEngine.EventSystems.PointerEventData(null) { delta = new Vector2(40f, -25f), dragging = true });
		Program.Run("tap:JumpButton");
		Assert.Equal(new Color(0.3f, 1f, 0.3f, 0.6f), jump.GetComponent<Image>().color);
		Program.Run("set:SizeSlider=1.5");
		Assert.Equal((at + new Vector3(40f, -25f, 0f), new Vector3(1.5f, 1.5f, 1f)), (jump.transform.localPosition, jump.transform.localScale));
		Assert.Equal(ground, Me.transform.position.y, 2);

		// The weapon button resizes itself by its own scale
		Program.Run("tap:SwitchWeapon");
		Program.Run("set:SizeSlider=0.5");
		Assert.Equal(new Vector2(136f, 40f), Named("SwitchWeapon").GetComponent<RectTransform>().sizeDelta);
		Assert.Equal(Color.white, jump.GetComponent<Image>().color);

		// Done and resume: back in the match
		Program.Run("tap:DoneButton");
		Assert.False(CustomizeHUDScript.Instance.isEditing);
		Program.Run("tap:ResumeButton");
		Assert.False(GameManager.paused);
		Assert.True(Named("PauseButton").activeInHierarchy);

		// Out to the lobby through the pause menu, and into a new match: the HUD is where it was left
		Program.Run("tap:PauseButton");
		Program.Run("tap:MainMenuButton");
		Program.Run("3");
		Assert.Equal("MultiplayerScene", Scene);
		Program.Run("tap:CreateMatchButton");
		Program.Run("tap:CreateButton");
		Program.Run("1");
		jump = Named("JumpButton");
		Assert.Equal((at + new Vector3(40f, -25f, 0f), new Vector3(1.5f, 1.5f, 1f)), (jump.transform.localPosition, jump.transform.localScale));
	}

	[Fact]
	public void BodiesStepBleedAndFallApartTheirEffectsDecayAndTheDeadLookThroughTheirRagdollsEyes()
	{
		Match();
		PlayerScript enemy = Join("Enemy", 10f);
		enemy.transform.position += Eyes.right * 6f;

		// Running, its walk clip's steps sound; its name tag faces this player's view at a size for its distance
		PhotonNetwork.Serialize(enemy.photonView, (short)0, (short)0, 4f, (short)0, new Vector3(0f, 0f, 4f), false, false, false,
			(short)0, (short)0, (byte)0, (byte)0, (byte)0, (short)80, false, 100f, 999, (byte)0, (short)0, (short)0, (short)0, (short)0);
		Program.Run("1");
		AudioSource steps = enemy.GetComponentInChildren<AnimatorCallbacks>().transform.GetChild(0).GetComponent<AudioSource>();
		Assert.Equal(("grassFootsteps", true), (steps.clip.name, steps.isPlaying));
		Transform nameTag = enemy.GetComponentInChildren<NameTagScript>(true).transform;
		Assert.Equal(Eyes.forward, nameTag.forward);
		Assert.Equal(10f, nameTag.localScale.x, 0);

		// The sign at the end of the street rings when shot
		Fire(0.2f);
		Assert.True(Get<AudioSource>("StreetSign").isPlaying);

		// Its own frag at its feet: its ragdoll falls apart, limbs come off with a gore sound and gibs, a stump bleeds onto
		// the ground, and the blood decays
		From(enemy, enemy, "localCreateGrenade", enemy.transform.position + new Vector3(0f, -1.4f, 0f), Vector3.zero, (byte)PlayerScript.WeaponType.M67FRAG);
		Program.Run("4");
		Assert.Equal(0f, (float)enemy.mpHealth);
		Assert.Contains(UnityEngine.Object.FindObjectsOfType<EnemyRagdollScript>(), r => r.gameObject.activeInHierarchy);
		Assert.NotEmpty(UnityEngine.Object.FindObjectsOfType<Gibs>());
		Assert.All(UnityEngine.Object.FindObjectsOfType<BleedBodyPart>(), stump => Assert.Equal("goreSounds", stump.GetComponent<AudioSource>().clip.name));
		Program.Run("5");
		DecayScript[] blood = UnityEngine.Object.FindObjectsOfType<DecayScript>().Where(d => d.name.StartsWith("BloodSplatter")).ToArray();
		Assert.NotEmpty(blood);
		Program.Run("16");
		Assert.All(blood, b => Assert.False(b.gameObject.activeSelf));

		// Back, it kills this player: the view is its ragdoll's head's, for a while
		From(enemy, enemy, "HealthUpdated", 100f);
		Program.Run("2");
		From(enemy, Me, "PlayerHitPlayer", enemy.photonView.owner.ID, 150f, Vector3.zero, (byte)PlayerScript.WeaponType.AK12);
		Program.Run("0.5");
		HeadCamera head = UnityEngine.Object.FindObjectOfType<HeadCamera>();
		Assert.Equal(head.gameObject, head.c.gameObject);
		Assert.NotNull(head.transform.root.GetComponent<EnemyRagdollScript>());
		Program.Run("3");
		Assert.Null(UnityEngine.Object.FindObjectOfType<HeadCamera>());
	}

	static bool TagShown(PlayerScript player) { return player.GetComponentInChildren<NameTagScript>(true).renderers[0].enabled; }

	[Fact]
	public void TheHudShowsTagsTheMapHitsSuppressionAndFlashesAndCanBeTurnedOff()
	{
		Match();
		PlayerScript enemy = Join("Enemy", 8f), ally = Join("Ally", 12f, 3f);
		ally.transform.position += Eyes.right * 3f;
		Program.Run("1");

		// A teammate ahead shows its name tag; an enemy not spotted on the map does not
		Assert.True(TagShown(ally));
		Assert.Equal("Ally", ally.GetComponentInChildren<TextMesh>().text);
		Assert.False(TagShown(enemy));

		// The enemy fires past this player: it shows on the map (and its tag), and this player is suppressed
		From(enemy, enemy, "RpcShoot", enemy.photonView.owner.ID, 25f, enemy.transform.position, (Me.transform.position + Eyes.right - enemy.transform.position).normalized, (byte)1, (byte)0);
		Program.Run("0.5");
		Assert.True(enemy.mapItem.activeImage.enabled);
		Assert.True(TagShown(enemy));
		Image suppression = Get<Image>("Suppression");
		Assert.Equal((true, 0.45f), (suppression.enabled, suppression.color.a));

		// Moving spreads the crosshair; a hit shows the hit marker
		float top = Get<RectTransform>("Top").anchoredPosition.y;
		Thumb(new Vector2(0f, 1f), 0.3f);
		Assert.True(Get<RectTransform>("Top").anchoredPosition.y > top * 1.5f);
		Program.Run("hold:ShootButton");
		Program.Run("0.3");
		Assert.True(GameManager.Instance.hitMarker.color.a > 0.5f);

		// The enemy's flashbang at this player's feet whites the screen out, for a while
		From(enemy, enemy, "localCreateGrenade", Me.transform.position + new Vector3(1f, -1.4f, 0f), Vector3.zero, (byte)PlayerScript.WeaponType.M84FLASHBANG);
		Program.Run("1.6");
		Image flash = Get<Image>("Flash");
		Assert.Equal((true, Color.white), (flash.enabled, flash.color));
		Program.Run("6");
		Assert.False(flash.enabled);

		// A hit on this player shows the hurt marker and sounds; the spent shells clink on the ground
		From(enemy, Me, "PlayerHitPlayer", enemy.photonView.owner.ID, 20f, Vector3.zero, (byte)PlayerScript.WeaponType.AK12);
		Program.Run("0.1");
		Assert.Equal(80f, (float)Me.health);
		Assert.Equal(1f, GameManager.Instance.hurtMarker.color.a, 1);
		Assert.Contains(Named("AudioManager").GetComponents<AudioSource>(), a => a.isPlaying && a.clip.name == "getHitSounds");
		Assert.Contains(UnityEngine.Object.FindObjectsOfType<HitSoundScript>(), shell => shell.GetComponent<AudioSource>().isPlaying);

		// The pause menu's HUD button hides the HUD's graphics and the name tags, and shows them again
		Program.Run("tap:PauseButton");
		Program.Run("tap:ToggleHUDButton");
		Assert.False(GameManager.Instance.hudEnabled);
		Assert.Equal(Color.clear, Get<Image>("GrenadeButton").color);
		Assert.False(TagShown(ally));
		Program.Run("tap:ToggleHUDButton");
		Program.Run("tap:ResumeButton");
		Program.Run("0.5");
		Assert.True(GameManager.Instance.hudEnabled);
		Assert.True(TagShown(ally));
	}

	[Fact]
	public void InAFreeForAllThePlayerSpawnsOnAnAmmoBoxAndEveryoneIsAnEnemyOnceNumbered()
	{
		Match(2);
		Assert.Equal("31/184", GameManager.Instance.ammoText.text); // 124 reserve rounds and the box's 60
		Assert.Equal(7, UnityEngine.Object.FindObjectsOfType<AmmoPickup>().Length);

		// A hit counts once the player has a number (ten seconds in), though no one is on a team
		PlayerScript other = Join("Other", 6f);
		Fire(0.1f);
		Assert.Equal(100f, (float)other.mpHealth);
		Program.Run("9");
		Assert.False(Me.IsPlayerOnTeam(Me, other));
		Fire(0.1f);
		Assert.True(other.mpHealth < 100f);
	}
}

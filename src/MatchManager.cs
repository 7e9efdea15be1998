using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The multiplayer match: its mode, the round, the team points and the conquest flags.
/// The master client keeps the state and sends it to everyone by RPC; the others show what they receive.
/// </summary>
public class MatchManager : Photon.MonoBehaviour
{
	public enum MultiplayerMode { TeamDeathmatch, FreeForAll, Conquest, GunGame, Elimination }

	public static MatchManager singleton;

	public MultiplayerMode mpMode;
	public bool roundStarted;
	public Dictionary<int, Flag> flags = new Dictionary<int, Flag>();

	// The maps a match can be played on; the vote at the end offers two of them.
	static readonly string[] mapNames = { "Office", "Prison", "Ruins", "Park", "Urban", "Woods" };

	const float TIMER_SEND_INTERVAL = 1f;
	const float FLAG_POINTS_INTERVAL = 5f;
	const float FLAG_CAPTURE_DISTANCE_SQR = 64f;
	const int ELIMINATION_ROUNDS_TO_WIN = 5;
	const float ELIMINATION_ROUND_DELAY = 5f;
	const float VOTE_SCREEN_DELAY = 4f;

	float timeLeft;
	float timeSinceTimerSent;
	float timeSinceFlagPoints;
	float timeUntilRoundStart = ELIMINATION_ROUND_DELAY;
	bool[] teamAliveThisRound = new bool[2];

	void Awake()
	{
		singleton = this;

		// GameManager has read the mode from the room's modeName
		mpMode = GameManager.Instance.mpMode;

		// the room's time limit is the one its creator chose in the lobby, in minutes
		int minutes = PlayerPrefs.GetInt("timelimit");
		if (minutes <= 0)
			minutes = 10;
		timeLeft = minutes * 60f;

		// Elimination is played in rounds that the master starts once both teams have players
		roundStarted = mpMode != MultiplayerMode.Elimination;
	}

	void Start()
	{
		if (PhotonNetwork.isMasterClient && roundStarted)
			SetRoomRoundStarted(true);
		ShowTime();
	}

	void Update()
	{
		if (GameManager.Instance.matchOver)
			return;

		timeLeft = Mathf.Max(0f, timeLeft - Time.deltaTime);
		ShowTime();

		if (mpMode == MultiplayerMode.Conquest)
			ShowFlagStatus();

		if (!PhotonNetwork.isMasterClient)
			return;

		timeSinceTimerSent += Time.deltaTime;
		if (timeSinceTimerSent >= TIMER_SEND_INTERVAL) {
			timeSinceTimerSent = 0f;
			photonView.RPC("SetTimeLeft", PhotonTargets.Others, timeLeft);
		}

		switch (mpMode) {
		case MultiplayerMode.FreeForAll:
			PlayerScript leader = GetLeadingPlayer(p => p.multiplayerNumberOfKills);
			if (leader && leader.multiplayerNumberOfKills >= GameManager.killsToWin) {
				EndMatch(-1, leader.mPhotonPlayer.ID);
				return;
			}
			break;
		case MultiplayerMode.GunGame:
			PlayerScript gunGameWinner = GetLeadingPlayer(p => p.gunGameScore);
			int lastLevel = GunStats.singleton.gunGameLevels.Count - 1;
			// the ladder is finished with a kill on its last weapon, two kills past that level's start
			if (gunGameWinner && gunGameWinner.gunGameScore >= GunStats.singleton.gunGameLevels[lastLevel].kills + 2) {
				EndMatch(-1, gunGameWinner.mPhotonPlayer.ID);
				return;
			}
			break;
		case MultiplayerMode.Conquest:
			timeSinceFlagPoints += Time.deltaTime;
			if (timeSinceFlagPoints >= FLAG_POINTS_INTERVAL) {
				timeSinceFlagPoints = 0f;
				GiveFlagPoints();
				if (GameManager.Instance.matchOver)
					return;
			}
			break;
		case MultiplayerMode.Elimination:
			UpdateEliminationRound();
			if (GameManager.Instance.matchOver)
				return;
			break;
		}

		if (timeLeft <= 0f)
			EndMatchOnTime();
	}

	void ShowTime()
	{
		int seconds = Mathf.CeilToInt(timeLeft);
		GameManager.Instance.timerText.text = (seconds / 60) + ":" + (seconds % 60).ToString("00");
	}

	#region Points

	public int GetPointsForTeam(int team)
	{
		if (!Points.singleton)
			return 0;

		if (team == 0)
			return Points.singleton.GetUSPoints();
		if (team == 1)
			return Points.singleton.GetRUPoints();
		return 0;
	}

	public void UpdatePointsForTeam(int team, int points)
	{
		// only the two teams score; a player still waiting for a team scores nothing
		if (team != 0 && team != 1)
			return;

		photonView.RPC("SetPointsForTeam", PhotonTargets.All, team, points);

		if (PhotonNetwork.isMasterClient && !GameManager.Instance.matchOver && mpMode != MultiplayerMode.Elimination && mpMode != MultiplayerMode.GunGame && points >= GameManager.killsToWin)
			EndMatch(team, 0);
	}

	[PunRPC]
	void SetPointsForTeam(int team, int points)
	{
		if (!Points.singleton)
			return;

		if (team == 0)
			Points.singleton.UpdateUSPoints(points);
		else if (team == 1)
			Points.singleton.UpdateRUPoints(points);
	}

	[PunRPC]
	void SetTimeLeft(float time)
	{
		timeLeft = time;
		ShowTime();
	}

	#endregion

	#region Conquest

	// Every few seconds each owned flag gives its team a point: owner -1 is team 0, owner 1 is team 1.
	void GiveFlagPoints()
	{
		int zero = 0, one = 0;
		foreach (KeyValuePair<int, Flag> flag in flags) {
			if (!flag.Value)
				continue;
			if (flag.Value.ownerTeam == -1)
				zero++;
			else if (flag.Value.ownerTeam == 1)
				one++;
		}

		if (zero > 0)
			UpdatePointsForTeam(0, GetPointsForTeam(0) + zero);
		if (one > 0 && !GameManager.Instance.matchOver)
			UpdatePointsForTeam(1, GetPointsForTeam(1) + one);
	}

	public void UpdateFlagOwnerTeam(int flagID, int team)
	{
		photonView.RPC("SetFlagOwnerTeam", PhotonTargets.All, flagID, team);
	}

	public void UpdateFlagTakenValue(int flagID, float value)
	{
		photonView.RPC("SetFlagTakenValue", PhotonTargets.All, flagID, value);
	}

	[PunRPC]
	void SetFlagOwnerTeam(int flagID, int team)
	{
		Flag flag = GetFlag(flagID);
		if (flag)
			flag.UpdateOwnerTeam(team);
	}

	[PunRPC]
	void SetFlagTakenValue(int flagID, float value)
	{
		Flag flag = GetFlag(flagID);
		if (flag)
			flag.UpdateTakenValue(value);
	}

	// A flag registers itself once the local player exists; until then it is found in the scene.
	Flag GetFlag(int flagID)
	{
		Flag flag;
		if (flags.TryGetValue(flagID, out flag) && flag)
			return flag;

		foreach (Flag f in FindObjectsOfType<Flag>()) {
			if (f.flagID == flagID)
				return f;
		}
		return null;
	}

	// The status bar shows the progress of the flag the local player stands at.
	void ShowFlagStatus()
	{
		if (!FlagStatusUI.singleton)
			return;

		float value = 0f;
		PlayerScript player = GameManager.playerScript;
		if (player && player.health > 0f) {
			foreach (KeyValuePair<int, Flag> flag in flags) {
				if (flag.Value && (player.transform.position - flag.Value.transform.position).sqrMagnitude < FLAG_CAPTURE_DISTANCE_SQR) {
					value = flag.Value.takenValue;
					break;
				}
			}
		}

		FlagStatusUI.singleton.SetTakenValue(value);
	}

	#endregion

	#region Elimination

	void UpdateEliminationRound()
	{
		int[] teamPlayers = new int[2];
		int[] teamAlive = new int[2];
		foreach (KeyValuePair<int, PlayerScript> p in GameManager.players) {
			if (!p.Value || (p.Value.teamNumber != 0 && p.Value.teamNumber != 1))
				continue;
			teamPlayers[p.Value.teamNumber]++;
			if (p.Value.isMine ? p.Value.health > 0f : p.Value.mpHealth > 0f)
				teamAlive[p.Value.teamNumber]++;
		}

		if (!roundStarted) {
			// a round needs someone on each team
			if (teamPlayers[0] == 0 || teamPlayers[1] == 0) {
				timeUntilRoundStart = ELIMINATION_ROUND_DELAY;
				return;
			}
			timeUntilRoundStart -= Time.deltaTime;
			if (timeUntilRoundStart <= 0f) {
				teamAliveThisRound[0] = teamAliveThisRound[1] = false;
				photonView.RPC("StartRound", PhotonTargets.All);
			}
			return;
		}

		for (int t = 0; t < 2; t++) {
			if (teamAlive[t] > 0)
				teamAliveThisRound[t] = true;
		}

		// a team that has been on the field and has nobody left loses the round
		bool zeroOut = teamAliveThisRound[0] && teamAlive[0] == 0;
		bool oneOut = teamAliveThisRound[1] && teamAlive[1] == 0;
		if (!zeroOut && !oneOut)
			return;

		int winner = -1;
		if (zeroOut && !oneOut)
			winner = 1;
		else if (oneOut && !zeroOut)
			winner = 0;

		photonView.RPC("EndRound", PhotonTargets.All, winner);
		timeUntilRoundStart = ELIMINATION_ROUND_DELAY;

		if (winner != -1) {
			int points = GetPointsForTeam(winner) + 1;
			UpdatePointsForTeam(winner, points);
			if (points >= ELIMINATION_ROUNDS_TO_WIN)
				EndMatch(winner, 0);
		}
	}

	[PunRPC]
	void StartRound()
	{
		roundStarted = true;
		GameManager.Instance.winLoseText.text = string.Empty;
		if (PhotonNetwork.isMasterClient)
			SetRoomRoundStarted(true);

		if (GameManager.playerScript && !Spectator.singleton) {
			BottomText.singleton.SetVisible(false);
			GameManager.playerScript.Respawn();
		}
	}

	[PunRPC]
	void EndRound(int winningTeam)
	{
		roundStarted = false;

		string text = "ROUND DRAW";
		if (GameManager.playerScript && winningTeam != -1)
			text = GameManager.playerScript.teamNumber == winningTeam ? "ROUND WON" : "ROUND LOST";
		GameManager.Instance.winLoseText.text = text;
	}

	#endregion

	#region Round end

	// The player first in the list with the highest score (kills, or the gun game ladder's score).
	PlayerScript GetLeadingPlayer(System.Func<PlayerScript, int> score)
	{
		PlayerScript leader = null;
		foreach (KeyValuePair<int, PlayerScript> p in GameManager.players) {
			if (p.Value && (!leader || score(p.Value) > score(leader)))
				leader = p.Value;
		}
		return leader;
	}

	void EndMatchOnTime()
	{
		switch (mpMode) {
		case MultiplayerMode.FreeForAll:
			// the scoreboard ranks the players; it needs someone on each side
			PlayerScript top;
			if (TabList.Instance && TabList.Instance.leftSideContent.childCount > 0 && TabList.Instance.rightSideContent.childCount > 0)
				top = TabList.Instance.GetTopPlayer();
			else
				top = GetLeadingPlayer(p => p.multiplayerNumberOfKills);
			EndMatch(-1, top ? top.mPhotonPlayer.ID : 0);
			break;
		case MultiplayerMode.GunGame:
			PlayerScript leader = GetLeadingPlayer(p => p.gunGameScore);
			EndMatch(-1, leader ? leader.mPhotonPlayer.ID : 0);
			break;
		default:
			int zero = GetPointsForTeam(0), one = GetPointsForTeam(1);
			// equal points go to the team with more kills
			if (zero == one && TabList.Instance) {
				zero = TabList.Instance.GetKillCountForTeam(0);
				one = TabList.Instance.GetKillCountForTeam(1);
			}
			EndMatch(zero > one ? 0 : one > zero ? 1 : -1, 0);
			break;
		}
	}

	// The master ends the match for everyone: a winning team, or a winning player (by Photon ID), or neither for a draw.
	void EndMatch(int winningTeam, int winnerID)
	{
		List<string> maps = new List<string>();
		string currentMap = (string)PhotonNetwork.room.customProperties["mapName"];
		foreach (string m in mapNames) {
			if (m != currentMap)
				maps.Add(m);
		}
		string mapOne = maps[Random.Range(0, maps.Count)];
		maps.Remove(mapOne);
		string mapTwo = maps[Random.Range(0, maps.Count)];

		SetRoomRoundStarted(false);
		photonView.RPC("MatchOver", PhotonTargets.All, winningTeam, winnerID, mapOne, mapTwo);
	}

	[PunRPC]
	void MatchOver(int winningTeam, int winnerID, string mapOne, string mapTwo)
	{
		if (GameManager.Instance.matchOver)
			return;

		GameManager.Instance.matchOver = true;
		roundStarted = false;
		timeLeft = 0f;
		ShowTime();

		string text = "DRAW";
		PlayerScript player = GameManager.playerScript;
		if (winnerID != 0)
			text = player && player.mPhotonPlayer != null && player.mPhotonPlayer.ID == winnerID ? "YOU WIN" : "YOU LOSE";
		else if (winningTeam != -1)
			text = player && player.teamNumber == winningTeam ? "YOU WIN" : "YOU LOSE";
		GameManager.Instance.winLoseText.text = text;

		// the scoreboard takes the tab list's rows, each side as it was, shown
		Instantiate(PrefabManager.Instance.roundOverStats);
		RoundOverStats.singleton.SetWinLoseText(text);
		foreach (TabListItem item in TabList.Instance.leftSideContent.GetComponentsInChildren<TabListItem>(true))
			ShowOnScoreboard(item, RoundOverStats.singleton.leftSideContent);
		foreach (TabListItem item in TabList.Instance.rightSideContent.GetComponentsInChildren<TabListItem>(true))
			ShowOnScoreboard(item, RoundOverStats.singleton.rightSideContent);
		RoundOverStats.singleton.SetMaps(mapOne, mapTwo);

		GameManager.Instance.overheadCanvas.gameObject.SetActive(false);

		Invoke("ShowVoteMapScreen", VOTE_SCREEN_DELAY);
		GameManager.Instance.InvokeLoadNextLevel();
	}

	void ShowOnScoreboard(TabListItem item, Transform side)
	{
		item.transform.SetParent(side);
		foreach (Graphic graphic in item.GetComponentsInChildren<Graphic>(true))
			graphic.enabled = true;
	}

	void ShowVoteMapScreen()
	{
		RoundOverStats.singleton.ShowVoteMapScreen();
	}

	public void SetNextMPMap(string mapName)
	{
		photonView.RPC("NextMPMap", PhotonTargets.All, mapName);
	}

	[PunRPC]
	void NextMPMap(string mapName)
	{
		GameManager.Instance.nextMPMapToLoad = mapName;
	}

	void SetRoomRoundStarted(bool started)
	{
		PhotonNetwork.room.SetCustomProperties(new ExitGames.Client.Photon.Hashtable() { { "roundStarted", started } });
	}

	#endregion

	// Catches up a player who joined late (called on the master once that player's body is there).
	public void SendNewInfoToPlayer(PhotonPlayer player)
	{
		photonView.RPC("SetTimeLeft", player, timeLeft);
		photonView.RPC("SetPointsForTeam", player, 0, GetPointsForTeam(0));
		photonView.RPC("SetPointsForTeam", player, 1, GetPointsForTeam(1));

		if (mpMode == MultiplayerMode.Elimination && roundStarted)
			photonView.RPC("SetRoundStarted", player, true);

		foreach (KeyValuePair<int, Flag> flag in flags) {
			if (!flag.Value)
				continue;
			photonView.RPC("SetFlagTakenValue", player, flag.Key, flag.Value.takenValue);
			photonView.RPC("SetFlagOwnerTeam", player, flag.Key, flag.Value.ownerTeam);
		}
	}

	// A player who joins during an Elimination round waits for the next one, spectating.
	[PunRPC]
	void SetRoundStarted(bool started)
	{
		roundStarted = started;
	}
}

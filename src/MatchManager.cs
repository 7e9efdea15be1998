using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The multiplayer match: its mode, the round, the team points and the conquest flags.
/// Declared with the members its callers use; its behaviour comes with the multiplayer match's jobs.
/// </summary>
public class MatchManager : Photon.MonoBehaviour
{
	public enum MultiplayerMode { TeamDeathmatch, FreeForAll, Conquest, GunGame, Elimination }

	public static MatchManager singleton;

	public MultiplayerMode mpMode;
	public bool roundStarted;
	public Dictionary<int, Flag> flags = new Dictionary<int, Flag>();

	public int GetPointsForTeam(int team)
	{
		return 0;
	}

	public void UpdatePointsForTeam(int team, int points)
	{
	}

	public void SetNextMPMap(string mapName)
	{
	}

	public void SendNewInfoToPlayer(PhotonPlayer player)
	{
	}

	public void UpdateFlagOwnerTeam(int flagID, int team)
	{
	}

	public void UpdateFlagTakenValue(int flagID, float value)
	{
	}
}

using UnityEngine;

/// <summary>
/// The local player's networked object in the multiplayer lobby.
/// Declared with the members its callers use; its behaviour comes with the lobby chat job.
/// </summary>
public class LobbyPlayer : Photon.MonoBehaviour
{
	public static LobbyPlayer singleton;

	public void SendChatMessage(string message, Color color)
	{
	}
}

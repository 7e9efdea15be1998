using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

/// <summary>
/// The networked object each player instantiates in the multiplayer lobby room ("mplobby"). The local
/// player's one is the singleton; its chat messages reach every player's chat box by RPC.
/// </summary>
public class LobbyPlayer : Photon.MonoBehaviour
{
	public static LobbyPlayer singleton;

	void Awake()
	{
		if (photonView.isMine) {
			singleton = this;
		}
	}

	public void SendChatMessage(string message, Color color)
	{
		// A Color can't be sent over the network, so its channels go as shorts, as in the match chat.
		photonView.RPC("RpcSendChatMessage", PhotonTargets.All, ObscuredPrefs.GetString("username"), message, (short) (color.r * 255),
			(short) (color.g * 255), (short) (color.b * 255));
	}

	[PunRPC]
	private void RpcSendChatMessage(string msgUsername, string msg, short r, short g, short b)
	{
		Chatbox.Instance.ShowMessage(msgUsername, msg, new Color(r / 255f, g / 255f, b / 255f));
	}
}

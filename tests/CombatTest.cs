using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>A multiplayer match reached by the start's steps (login, create a match, deploy), with other players joined
/// through the Photon stand-in's own calls: the combat and HUD tests start here.</summary>
public abstract class CombatTest : GameTest
{
	protected static PlayerScript Me { get { return GameManager.playerScript; } }
	protected static Transform Eyes { get { return Me.mCamera.transform; } }

	/// <summary>Logs in, creates a match of that mode (the lobby's Mode index: 0 Conquest, 1 Team Deathmatch, 2 Free For
	/// All, 3 Elimination, 4 Gun Game) and deploys from the respawn screen.</summary>
	protected static void Match(int mode = 1, string user = "Frank", string password = null, string login = "pass")
	{
		LoginTests.EnterLobby(user, login);
		Program.Run("tap:CreateMatchButton");
		Program.Run("set:Mode=" + mode);
		if (password != null) Program.Run("set:MatchPassword=" + password);
		Program.Run("tap:CreateButton");
		Frames(60);
		Program.Run("tap:DeployButton");
		Frames(90);
	}

	/// <summary>Another player joins: its body stands that far ahead of the local player's eyes, raised by up (0.25: its
	/// chest at the eyes, -0.17: its head), and its client asks the master for a team as a spawned player does.</summary>
	protected static PlayerScript Join(string name, float distance = 6f, float up = 0.25f)
	{
		PhotonPlayer player = PhotonNetwork.JoinRemotePlayer(name);
		Frames(1);
		GameObject body = PhotonNetwork.RemoteInstantiate(player, "PlayerBody", Ahead(distance, up), Quaternion.LookRotation(-Eyes.forward));
		player.SetCustomProperties(new Hashtable { { "teamNumber", (byte)10 }, { "rank", (byte)3 }, { "killstreak", (byte)0 }, { "overpowered", false } });
		PhotonNetwork.RemoteRPC(player, Me.photonView.viewID, "CmdGetTeamNumber", player.ID);
		Frames(90);
		return body.GetComponent<PlayerScript>();
	}

	protected static Vector3 Ahead(float distance, float up)
	{
		return Eyes.position + Vector3.ProjectOnPlane(Eyes.forward, Vector3.up).normalized * distance + Vector3.up * up;
	}

	/// <summary>Holds a finger on the fire button for that many seconds (a tap fires a semi-automatic gun once).</summary>
	protected static void Fire(float seconds)
	{
		Program.Run("hold:ShootButton");
		Program.Run(seconds.ToString(System.Globalization.CultureInfo.InvariantCulture));
		Frames(30);
	}

	/// <summary>A thumb put down on the left half of the screen (the joystick) and pushed that far, in the joystick's
	/// reach, for that many seconds; then lifted.</summary>
	protected static void Thumb(Vector2 push, float seconds)
	{
		Vector2 down = new Vector2(Screen.width * 0.2f, Screen.height * 0.3f), at = down + push * (200f * Screen.width / 1920f);
		Input.SetTouches(new Touch { fingerId = 1, position = down, phase = TouchPhase.Began });
		Frames(1);
		for (int i = Mathf.RoundToInt(seconds / Time.step); i > 0; i--)
		{
			Input.SetTouches(new Touch { fingerId = 1, position = at, phase = TouchPhase.Moved });
			Frames(1);
		}
		Input.SetTouches(new Touch { fingerId = 1, position = at, phase = TouchPhase.Ended });
		Frames(1);
		Input.SetTouches();
	}

	/// <summary>A finger on the right half of the screen dragged that many pixels a frame for that many frames (looking).</summary>
	protected static void Swipe(Vector2 step, int frames)
	{
		Vector2 at = new Vector2(Screen.width * 0.7f, Screen.height * 0.5f);
		Input.SetTouches(new Touch { fingerId = 2, position = at, phase = TouchPhase.Began });
		Frames(1);
		for (int i = 0; i < frames; i++)
		{
			at += step;
			Input.SetTouches(new Touch { fingerId = 2, position = at, deltaPosition = step, phase = TouchPhase.Moved });
			Frames(1);
		}
		Input.SetTouches();
		Frames(1);
	}

	/// <summary>An RPC that another player's client sends to this one.</summary>
	protected static void From(PlayerScript sender, PlayerScript on, string method, params object[] args)
	{
		PhotonNetwork.RemoteRPC(sender.photonView.owner, on.photonView.viewID, method, args);
	}

	/// <summary>The RPCs sent to other players from that count on, as "method(args)".</summary>
	protected static string[] Sent(int from)
	{
		return PhotonNetwork.SentRPCs.Skip(from).Select(r => r.method + "(" + string.Join(", ", r.args) + ")").ToArray();
	}

	/// <summary>The texts shown under that object, "name: text".</summary>
	protected static string[] Shown(string under)
	{
		return Named(under).GetComponentsInChildren<Text>().Where(t => t.text != "").Select(t => t.name + ": " + t.text).ToArray();
	}

	protected static int Credits { get { return CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt(CreditsManager.creditsPrefsKey); } }
}

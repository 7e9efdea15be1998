// Stand-in for PUN's players, rooms, options, stream, message info, enums and settings (Photon stand-in, in-process server).
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using UnityEngine;

public enum PhotonTargets { All, Others, MasterClient, AllBuffered, OthersBuffered, AllViaServer, AllBufferedViaServer }

public enum CloudRegionCode { eu = 0, us = 1, asia = 2, jp = 3, none = 4, au = 5 }

public enum DisconnectCause
{
	ExceptionOnConnect, SecurityExceptionOnConnect, DisconnectByClientTimeout, DisconnectByServerTimeout,
	DisconnectByServerLogic, DisconnectByServerUserLimit, InvalidAuthentication, MaxCcuReached, InvalidRegion, Exception
}

/// <summary>The project's Photon settings (AppID, region): kept, not used to reach any server.</summary>
public class ServerSettings
{
	public string AppID = "";
	public CloudRegionCode PreferredRegion = CloudRegionCode.eu;
}

public class TypedLobby
{
	public static readonly TypedLobby Default = new TypedLobby();
	public string name = "";
}

public class RoomOptions
{
	public bool isVisible { get; set; } = true;
	public bool isOpen { get; set; } = true;
	public byte maxPlayers { get; set; }
	public Hashtable customRoomProperties { get; set; }
	public string[] customRoomPropertiesForLobby { get; set; } = new string[0];
}

public class PhotonPlayer
{
	string nameValue;
	internal Room room; // the room this player is in, null outside rooms

	internal PhotonPlayer(bool isLocal, int id, string name)
	{
		this.isLocal = isLocal;
		ID = id;
		nameValue = name ?? "";
		customProperties = new Hashtable();
	}

	public int ID { get; internal set; }
	public bool isLocal { get; private set; }
	public Hashtable customProperties { get; internal set; }
	public bool isMasterClient { get { return room != null && room.masterClientId == ID; } }

	public string name
	{
		get { return nameValue; }
		set
		{
			if (!isLocal) { Debug.Log("Error: Cannot change the name of a remote player!"); return; }
			nameValue = value ?? "";
		}
	}

	/// <summary>Merges the string keys into customProperties (a null value removes the key) and sends
	/// OnPhotonPlayerPropertiesChanged(object[] { player, properties }).</summary>
	public void SetCustomProperties(Hashtable propertiesToSet) { SetCustomProperties(propertiesToSet, null, false); }
	public void SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues, bool webForward)
	{
		if (propertiesToSet == null) return;
		if (expectedValues != null && expectedValues.Any(e => !Equals(customProperties[e.Key], e.Value))) return;
		RoomInfo.Merge(customProperties, propertiesToSet);
		PhotonNetwork.SendMonoMessage("OnPhotonPlayerPropertiesChanged", this, propertiesToSet);
	}

	public override string ToString() { return "#" + ID.ToString("00") + " '" + name + "'"; }
}

public class RoomInfo
{
	protected internal byte maxPlayersField;
	protected internal bool openField = true, visibleField = true;

	internal RoomInfo(string name, Hashtable properties)
	{
		this.name = name;
		customProperties = properties ?? new Hashtable();
	}

	public string name { get; internal set; }
	public Hashtable customProperties { get; internal set; }
	public int playerCount { get; internal set; }
	public byte maxPlayers { get { return maxPlayersField; } }
	public bool open { get { return openField; } }
	public bool visible { get { return visibleField; } }

	internal static void Merge(Hashtable target, Hashtable changes)
	{
		foreach (KeyValuePair<object, object> pair in ((Dictionary<object, object>)changes).ToArray())
		{
			if (!(pair.Key is string)) continue;
			if (pair.Value == null) target.Remove(pair.Key);
			else target[pair.Key] = pair.Value;
		}
	}

	public override string ToString() { return "Room: '" + name + "' " + (visible ? "visible" : "hidden") + "," + (open ? "open" : "closed") + " " + playerCount + "/" + maxPlayers; }
}

/// <summary>A room of the in-process server; PhotonNetwork.room is the one the local client is in.</summary>
public class Room : RoomInfo
{
	internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
	internal int masterClientId;
	internal int nextActorNumber = 1;
	internal string[] propertiesListedInLobby = new string[0];

	internal Room(string name, Hashtable properties) : base(name, properties) { }

	public new int playerCount { get { return players.Count; } }
	public new int maxPlayers
	{
		get { return maxPlayersField; }
		set { maxPlayersField = (byte)Mathf.Clamp(value, 0, 255); }
	}
	public new bool open { get { return openField; } set { openField = value; } }
	public new bool visible { get { return visibleField; } set { visibleField = value; } }

	/// <summary>Merges into the room's properties (a null value removes the key) and sends
	/// OnPhotonCustomRoomPropertiesChanged(properties) to the local client if it is in this room.</summary>
	public void SetCustomProperties(Hashtable propertiesToSet)
	{
		if (propertiesToSet == null) return;
		Merge(customProperties, propertiesToSet);
		if (PhotonNetwork.room == this) PhotonNetwork.SendMonoMessage("OnPhotonCustomRoomPropertiesChanged", propertiesToSet);
	}

	// What a client in the lobby sees of this room: only the properties listed for the lobby.
	internal RoomInfo ListEntry()
	{
		var listed = new Hashtable();
		foreach (string key in propertiesListedInLobby)
			if (customProperties.ContainsKey(key)) listed[key] = customProperties[key];
		return new RoomInfo(name, listed) { playerCount = players.Count, maxPlayersField = maxPlayersField, openField = openField, visibleField = visibleField };
	}
}

public struct PhotonMessageInfo
{
	readonly double time;

	internal PhotonMessageInfo(PhotonPlayer sender, PhotonView view)
	{
		this.sender = sender;
		photonView = view;
		// The timestamp here is the local Time.unscaledTime at the moment the info is built,
		// whereas PUN's PhotonMessageInfo carries the server time at which the message was sent.
		time = Time.unscaledTime;
	}

	public PhotonPlayer sender { get; private set; }
	public PhotonView photonView { get; private set; }
	public double timestamp { get { return time; } }

	public override string ToString() { return "[PhotonMessageInfo: Sender='" + sender + "' Senttime=" + time + "]"; }
}

/// <summary>The values of one OnPhotonSerializeView call: written with SendNext, or read with ReceiveNext.</summary>
public class PhotonStream
{
	readonly Queue<object> values = new Queue<object>();
	internal readonly List<object> written = new List<object>();

	internal PhotonStream(bool write, object[] incoming)
	{
		isWriting = write;
		if (incoming != null) foreach (object value in incoming) values.Enqueue(value);
	}

	public bool isWriting { get; private set; }
	public bool isReading { get { return !isWriting; } }

	public void SendNext(object obj)
	{
		if (!isWriting) { Debug.Log("Error: When isReading, the stream can't receive new data via SendNext()."); return; }
		written.Add(obj);
	}

	public object ReceiveNext()
	{
		if (isWriting) { Debug.Log("Error: When isWriting, the stream can't give out data via ReceiveNext()."); return null; }
		if (values.Count == 0) { Debug.Log("Error: ReceiveNext() called but the stream has no more values."); return null; }
		return values.Dequeue();
	}
}

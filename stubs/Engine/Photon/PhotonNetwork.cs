// Stand-in for PUN's PhotonNetwork (Photon stand-in): an in-process server with rooms and players, callbacks to scripts,
// Instantiate by prefab name, RPCs and OnPhotonSerializeView streams; other players are played through its own calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Hashtable = ExitGames.Client.Photon.Hashtable;
using UnityEngine;
using Object = UnityEngine.Object;

public static class PhotonNetwork
{
	enum State { Disconnected, Connecting, OnMaster, InLobby, Joining, InRoom, Leaving }

	/// <summary>An RPC that went to other players (the stand-in's record of what was sent).</summary>
	public sealed class SentRPC
	{
		public int viewID;
		public string method;
		public PhotonTargets? target;  // set when sent to a group
		public PhotonPlayer player;    // set when sent to one player
		public object[] args;
		public override string ToString() { return method + "(" + string.Join(", ", args) + ") view " + viewID + " to " + (player != null ? player.ToString() : target.ToString()); }
	}

	sealed class Pending { public long seq; public Action action; }
	sealed class Spawned { public GameObject root; public int ownerId; }

	static State state;
	static Room current;
	static bool lobbyBeforeJoin, messageQueueRunning, pausedForLoad;
	static int createdRooms;
	static long nextSeq;
	static float nextSerializeTime;
	static PhotonHandler handler;
	static readonly List<Room> rooms = new List<Room>();
	static readonly List<Pending> inbox = new List<Pending>();
	static readonly List<Spawned> spawned = new List<Spawned>();
	static readonly Dictionary<Type, MethodInfo[]> rpcMethods = new Dictionary<Type, MethodInfo[]>();

	/// <summary>Every RPC sent to other players, in order.</summary>
	public static readonly List<SentRPC> SentRPCs = new List<SentRPC>();
	/// <summary>The last values each view of the local client wrote in OnPhotonSerializeView for the others (by view id).</summary>
	public static readonly Dictionary<int, object[]> SerializedViews = new Dictionary<int, object[]>();
	/// <summary>When set, connecting fails with this cause (OnFailedToConnectToPhoton, then OnDisconnectedFromPhoton).</summary>
	public static DisconnectCause? RefuseConnection;
	/// <summary>What GetPing answers, in milliseconds.</summary>
	public static int SimulatedPing;

	static PhotonNetwork() { ResetServer(); }

	/// <summary>Back to a fresh client and an empty server (called by Headless.Engine.Reset).</summary>
	internal static void ResetServer()
	{
		state = State.Disconnected;
		current = null;
		lobbyBeforeJoin = pausedForLoad = false;
		messageQueueRunning = true;
		createdRooms = 0;
		nextSerializeTime = 0f;
		handler = null;
		rooms.Clear();
		inbox.Clear();
		spawned.Clear();
		SentRPCs.Clear();
		SerializedViews.Clear();
		RefuseConnection = null;
		SimulatedPing = 40;
		player = new PhotonPlayer(true, -1, "");
		PhotonServerSettings = new ServerSettings();
		SendMonoMessageTargets = null;
		autoJoinLobby = true;
		UseRpcMonoBehaviourCache = false;
		sendRate = 20;
		sendRateOnSerialize = 10;
	}

	// ---- settings and state ----

	public static PhotonPlayer player { get; private set; }
	public static ServerSettings PhotonServerSettings { get; private set; }
	public static HashSet<GameObject> SendMonoMessageTargets { get; set; }
	public static bool autoJoinLobby { get; set; }
	public static bool UseRpcMonoBehaviourCache { get; set; }
	public static int sendRate { get; set; }
	public static int sendRateOnSerialize { get; set; }
	public static string playerName { get { return player.name; } set { player.name = value; } }

	public static bool connected { get { return state != State.Disconnected && state != State.Connecting; } }
	public static bool insideLobby { get { return state == State.InLobby; } }
	public static bool inRoom { get { return state == State.InRoom; } }
	public static Room room { get { return current; } }
	public static bool isMasterClient { get { return player.isMasterClient; } }
	public static PhotonPlayer masterClient { get { return current == null ? null : FindPlayer(current.masterClientId); } }
	public static PhotonPlayer[] playerList { get { return current == null ? new PhotonPlayer[0] : current.players.OrderBy(p => p.ID).ToArray(); } }

	/// <summary>While false, nothing that arrives (callbacks, others' RPCs, instantiations, streams) is dispatched; it waits.</summary>
	public static bool isMessageQueueRunning
	{
		get { return messageQueueRunning; }
		set
		{
			messageQueueRunning = value;
			if (value && inbox.Count > 0) EnsureHandler();
		}
	}

	public static int GetPing() { return SimulatedPing; }

	internal static PhotonPlayer FindPlayer(int id) { return current == null ? null : current.players.FirstOrDefault(p => p.ID == id); }

	// ---- connection, lobby, rooms ----

	public static bool ConnectUsingSettings(string gameVersion)
	{
		if (state != State.Disconnected)
		{
			Debug.Log("ConnectUsingSettings() failed. Can only connect while in state 'Disconnected'. Current state: " + state);
			return false;
		}
		state = State.Connecting;
		Post(() =>
		{
			if (state != State.Connecting) return;
			if (RefuseConnection.HasValue)
			{
				state = State.Disconnected;
				SendMonoMessage("OnFailedToConnectToPhoton", RefuseConnection.Value);
				SendMonoMessage("OnDisconnectedFromPhoton");
				return;
			}
			ArriveOnMaster();
		});
		return true;
	}

	static void ArriveOnMaster()
	{
		if (autoJoinLobby)
		{
			state = State.InLobby;
			SendMonoMessage("OnJoinedLobby");
			SendMonoMessage("OnReceivedRoomListUpdate");
		}
		else
		{
			state = State.OnMaster;
			SendMonoMessage("OnConnectedToMaster");
		}
	}

	/// <summary>Leaves the room (OnLeftRoom) if in one, then OnDisconnectedFromPhoton; what had not arrived yet is dropped.</summary>
	public static void Disconnect()
	{
		if (state == State.Disconnected) return;
		inbox.Clear();
		bool wasInRoom = current != null;
		LeaveServerRoom();
		state = State.Disconnected;
		Post(() =>
		{
			if (wasInRoom) SendMonoMessage("OnLeftRoom");
			SendMonoMessage("OnDisconnectedFromPhoton");
		});
	}

	static bool ReadyForMatchmaking(string operation)
	{
		if (state == State.OnMaster || state == State.InLobby)
		{
			lobbyBeforeJoin = state == State.InLobby;
			return true;
		}
		Debug.Log(operation + " failed. Client is not on Master Server or not yet ready to call operations. Wait for callback: OnJoinedLobby or OnConnectedToMaster.");
		return false;
	}

	static void JoinFailed(string callback, short code, string message)
	{
		state = lobbyBeforeJoin ? State.InLobby : State.OnMaster;
		SendMonoMessage(callback, code, message);
	}

	public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
	{
		if (!ReadyForMatchmaking("CreateRoom")) return false;
		state = State.Joining;
		Post(() =>
		{
			if (state != State.Joining) return;
			string name = roomName ?? new Guid(++createdRooms, 0, 0, new byte[8]).ToString();
			if (FindRoom(name) != null) { JoinFailed("OnPhotonCreateRoomFailed", 32766, "A game with the specified id already exist."); return; }
			CreateAndEnter(name, roomOptions);
		});
		return true;
	}

	public static bool JoinRoom(string roomName)
	{
		if (!ReadyForMatchmaking("JoinRoom")) return false;
		if (string.IsNullOrEmpty(roomName)) { Debug.Log("JoinRoom failed. A roomname is required."); return false; }
		state = State.Joining;
		Post(() =>
		{
			if (state != State.Joining) return;
			TryJoin(FindRoom(roomName));
		});
		return true;
	}

	public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
	{
		if (!ReadyForMatchmaking("JoinOrCreateRoom")) return false;
		if (string.IsNullOrEmpty(roomName)) { Debug.Log("JoinOrCreateRoom failed. A roomname is required."); return false; }
		state = State.Joining;
		Post(() =>
		{
			if (state != State.Joining) return;
			Room existing = FindRoom(roomName);
			if (existing == null) CreateAndEnter(roomName, roomOptions);
			else TryJoin(existing);
		});
		return true;
	}

	static void TryJoin(Room r)
	{
		if (r == null) JoinFailed("OnPhotonJoinRoomFailed", 32758, "Game does not exist");
		else if (!r.open) JoinFailed("OnPhotonJoinRoomFailed", 32764, "Game closed");
		else if (r.maxPlayers > 0 && r.players.Count >= r.maxPlayers) JoinFailed("OnPhotonJoinRoomFailed", 32765, "Game full");
		else
		{
			Enter(r);
			SendMonoMessage("OnJoinedRoom");
		}
	}

	static void CreateAndEnter(string name, RoomOptions options)
	{
		options = options ?? new RoomOptions();
		var r = new Room(name, Copy(options.customRoomProperties))
		{
			maxPlayers = options.maxPlayers, open = options.isOpen, visible = options.isVisible,
			propertiesListedInLobby = options.customRoomPropertiesForLobby ?? new string[0]
		};
		rooms.Add(r);
		Enter(r);
		SendMonoMessage("OnCreatedRoom");
		SendMonoMessage("OnJoinedRoom");
	}

	static void Enter(Room r)
	{
		player.ID = r.nextActorNumber++;
		player.room = r;
		r.players.Add(player);
		if (r.players.All(p => p.ID != r.masterClientId)) r.masterClientId = player.ID;
		current = r;
		state = State.InRoom;
	}

	public static bool LeaveRoom()
	{
		if (state != State.InRoom)
		{
			Debug.Log("PhotonNetwork.LeaveRoom() failed. Not in a room. Current state: " + state);
			return false;
		}
		state = State.Leaving;
		Post(() =>
		{
			if (state != State.Leaving) return;
			LeaveServerRoom();
			state = State.OnMaster;
			SendMonoMessage("OnLeftRoom");
			Post(() => { if (state == State.OnMaster) ArriveOnMaster(); });
		});
		return true;
	}

	// The local player leaves its room on the server; everything instantiated in the room is cleaned up locally.
	static void LeaveServerRoom()
	{
		Room r = current;
		if (r == null) return;
		r.players.Remove(player);
		if (r.players.Count == 0) rooms.Remove(r);
		else if (r.masterClientId == player.ID) r.masterClientId = r.players.Min(p => p.ID);
		current = null;
		player.room = null;
		player.ID = -1;
		foreach (Spawned s in spawned) if (s.root != null) Object.Destroy(s.root);
		spawned.Clear();
	}

	static Room FindRoom(string name) { return rooms.FirstOrDefault(r => r.name == name); }

	static Hashtable Copy(Hashtable source)
	{
		var copy = new Hashtable();
		if (source != null) RoomInfo.Merge(copy, source);
		return copy;
	}

	/// <summary>The visible rooms of the server, as a client in the lobby sees them (empty outside the lobby).</summary>
	public static RoomInfo[] GetRoomList()
	{
		if (!insideLobby) return new RoomInfo[0];
		return rooms.Where(r => r.visible).Select(r => r.ListEntry()).ToArray();
	}

	/// <summary>Asks the server to make that player master; OnMasterClientSwitched follows when the answer arrives.</summary>
	public static bool SetMasterClient(PhotonPlayer masterClientPlayer)
	{
		if (!inRoom || masterClientPlayer == null || !current.players.Contains(masterClientPlayer)) return false;
		Room r = current;
		Post(() => { if (current == r && r.players.Contains(masterClientPlayer)) SwitchMaster(r, masterClientPlayer.ID); });
		return true;
	}

	static void SwitchMaster(Room r, int id)
	{
		if (r.masterClientId == id) return;
		r.masterClientId = id;
		if (current == r) SendMonoMessage("OnMasterClientSwitched", FindPlayer(id));
	}

	/// <summary>The master client kicks a player: that player leaves the room when the message has gone round.</summary>
	public static bool CloseConnection(PhotonPlayer kickPlayer)
	{
		if (!connected) return false;
		if (!isMasterClient) { Debug.Log("CloseConnection: Only the masterclient can kick another player."); return false; }
		if (kickPlayer == null) { Debug.Log("CloseConnection: No such player connected!"); return false; }
		if (kickPlayer.isLocal) Post(Disconnect);
		else Post(() => RemoveRemotePlayer(kickPlayer));
		return true;
	}

	public static void LoadLevel(string levelName)
	{
		pausedForLoad = true;
		isMessageQueueRunning = false;
		UnityEngine.SceneManagement.SceneManager.LoadScene(levelName);
	}

	internal static void LevelLoaded()
	{
		if (!pausedForLoad) return;
		pausedForLoad = false;
		isMessageQueueRunning = true;
	}

	// ---- networked objects ----

	public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group)
	{
		return Instantiate(prefabName, position, rotation, group, null);
	}

	public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data)
	{
		if (!inRoom) { Debug.Log("Failed to Instantiate prefab: " + prefabName + ". Client should be in a room. Current state: " + state); return null; }
		return Spawn(prefabName, position, rotation, data, player, player.ID);
	}

	public static GameObject InstantiateSceneObject(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data)
	{
		if (!inRoom) { Debug.Log("Failed to InstantiateSceneObject prefab: " + prefabName + ". Client should be in a room. Current state: " + state); return null; }
		if (!isMasterClient) { Debug.Log("Failed to InstantiateSceneObject prefab: " + prefabName + ". Client is not the MasterClient in this room."); return null; }
		return Spawn(prefabName, position, rotation, data, player, 0);
	}

	// Clones the prefab with view ids in the owner's range (set before the clone wakes up), then sends OnPhotonInstantiate.
	static GameObject Spawn(string prefabName, Vector3 position, Quaternion rotation, object[] data, PhotonPlayer sender, int ownerId)
	{
		GameObject prefab = Headless.Engine.Prefab(prefabName);
		if (prefab == null)
		{
			Debug.Log("Failed to Instantiate prefab: " + prefabName + ". Verify the Prefab is in a Resources folder (and not in a subfolder)");
			return null;
		}
		PhotonView[] views = prefab.GetComponentsInChildren<PhotonView>(true);
		if (views.Length == 0)
		{
			Debug.Log("Failed to Instantiate prefab: " + prefabName + ". Prefab must have a PhotonView component.");
			return null;
		}
		var used = new HashSet<int>(LiveViews().Select(v => v.viewID));
		int next = ownerId * 1000 + 1;
		GameObject go;
		try
		{
			foreach (PhotonView v in views)
			{
				while (used.Contains(next)) next++;
				v.viewID = next++;
				v.ownerId = ownerId;
				v.isRuntimeInstantiated = true;
				v.instantiationDataField = data;
			}
			go = Object.Instantiate(prefab, position, rotation);
		}
		finally
		{
			foreach (PhotonView v in views)
			{
				v.viewID = v.ownerId = 0;
				v.isRuntimeInstantiated = false;
				v.instantiationDataField = null;
			}
		}
		spawned.Add(new Spawned { root = go, ownerId = ownerId });
		// The older networking's components get their first state: written by the owner's copy, read by the others.
		UnityEngine.Networking.NetworkBehaviour.Sync(go, sender.isLocal, true);
		Message(go, "OnPhotonInstantiate", new object[] { new PhotonMessageInfo(sender, go.GetComponentsInChildren<PhotonView>(true).FirstOrDefault()) });
		return go;
	}

	static IEnumerable<PhotonView> LiveViews()
	{
		return Headless.Engine.LiveObjects().SelectMany(g => g.components.OfType<PhotonView>()).Where(v => !v.destroyed).ToArray();
	}

	internal static PhotonView FindView(int viewID) { return LiveViews().FirstOrDefault(v => v.viewID == viewID); }

	public static void Destroy(PhotonView targetView)
	{
		if (targetView == null) { Debug.Log("Can't execute Destroy(PhotonView) with null."); return; }
		Destroy(targetView.gameObject);
	}

	/// <summary>Destroys a networked object (for everyone): only its owner, or the master client for a scene object, may.</summary>
	public static void Destroy(GameObject targetGo)
	{
		if (targetGo == null) return;
		PhotonView view = targetGo.GetComponentsInChildren<PhotonView>(true).FirstOrDefault();
		if (view == null) { Debug.Log("Failed to 'network-remove' GameObject because has no PhotonView components: " + targetGo); return; }
		if (inRoom && !view.isMine)
		{
			Debug.Log("Failed to 'network-remove' GameObject. Client is neither owner nor masterClient taking over for owner who left: " + view);
			return;
		}
		spawned.RemoveAll(s => s.root == targetGo);
		Object.Destroy(targetGo);
	}

	/// <summary>Destroys every object the player instantiated: one's own, or anyone's as master client.</summary>
	public static void DestroyPlayerObjects(PhotonPlayer targetPlayer)
	{
		if (targetPlayer == null) { Debug.Log("DestroyPlayerObjects() failed, cause parameter 'targetPlayer' was null."); return; }
		if (!connected) { Debug.Log("Cannot send messages when not connected. Either connect to Photon OR use offline mode!"); return; }
		if (!targetPlayer.isLocal && !isMasterClient)
		{
			Debug.Log("DestroyPlayerObjects() failed, cause players can only destroy their own GameObjects. A Master Client can destroy anyone's.");
			return;
		}
		DestroyObjectsOf(targetPlayer.ID);
	}

	static void DestroyObjectsOf(int ownerId)
	{
		foreach (Spawned s in spawned.ToArray())
			if (s.ownerId == ownerId)
			{
				if (s.root != null) Object.Destroy(s.root);
				spawned.Remove(s);
			}
	}

	// ---- RPCs ----

	internal static void SendRPC(PhotonView view, string method, PhotonTargets? target, PhotonPlayer targetPlayer, object[] args)
	{
		args = args ?? new object[0];
		if (!inRoom) { Debug.Log("RPCs can only be sent in rooms. Call of \"" + method + "\" gets executed locally only, if at all."); return; }
		if (view.viewID == 0) { Debug.Log("Illegal view ID:0 method: " + method + " GO:" + view.gameObject.name); return; }
		if (target == null && targetPlayer == null) { Debug.Log("RPC can't be sent to target null! View: " + view + " method: " + method); return; }
		bool local, remote, viaServer = false;
		if (targetPlayer != null) remote = !(local = targetPlayer.isLocal);
		else
			switch (target.Value)
			{
				case PhotonTargets.Others:
				case PhotonTargets.OthersBuffered: local = false; remote = true; break;
				case PhotonTargets.MasterClient: local = isMasterClient; remote = !local; break;
				case PhotonTargets.AllViaServer:
				case PhotonTargets.AllBufferedViaServer: local = remote = viaServer = true; break;
				default: local = remote = true; break;
			}
		if (remote)
		{
			foreach (object arg in args)
				if (!Serializable(arg)) Debug.Log("Exception: cannot serialize(): " + arg.GetType() + " (RPC " + method + ")");
			SentRPCs.Add(new SentRPC { viewID = view.viewID, method = method, target = targetPlayer == null ? target : null, player = targetPlayer, args = (object[])args.Clone() });
		}
		if (local && viaServer) Post(() => ExecuteRPC(view, method, args, player));
		else if (local) ExecuteRPC(view, method, args, player);
	}

	static bool Serializable(object o)
	{
		if (o == null || o is byte || o is bool || o is short || o is int || o is long || o is float || o is double || o is string) return true;
		if (o is Vector2 || o is Vector3 || o is Quaternion || o is PhotonPlayer || o is Hashtable) return true;
		return o is Array a && a.Cast<object>().All(Serializable);
	}

	// Runs the [PunRPC] method of that name on each script of the view's object whose parameters fit the arguments
	// (with a PhotonMessageInfo added when the method's last parameter takes one).
	static bool ExecuteRPC(PhotonView view, string method, object[] args, PhotonPlayer sender)
	{
		if (view == null) return false;
		var info = new PhotonMessageInfo(sender, view);
		bool found = false;
		foreach (UnityEngine.MonoBehaviour mb in view.gameObject.GetComponents<UnityEngine.MonoBehaviour>())
			foreach (MethodInfo m in RpcMethods(mb.GetType()))
			{
				if (m.Name != method) continue;
				object[] callArgs = Arguments(m.GetParameters(), args, info);
				if (callArgs == null) continue;
				found = true;
				try
				{
					if (m.Invoke(mb, callArgs) is IEnumerator routine) mb.StartCoroutine(routine);
				}
				catch (TargetInvocationException e) { Headless.Engine.LogException(e.InnerException); }
				break;
			}
		if (!found)
			Debug.Log("PhotonView with ID " + view.viewID + " has no method \"" + method + "\" marked with the [PunRPC](C#) property! Args: "
				+ string.Join(", ", args.Select(a => a == null ? "null" : a.GetType().Name)));
		return found;
	}

	static MethodInfo[] RpcMethods(Type type)
	{
		if (rpcMethods.TryGetValue(type, out MethodInfo[] found)) return found;
		var list = new List<MethodInfo>();
		for (Type t = type; t != null && t != typeof(UnityEngine.MonoBehaviour); t = t.BaseType)
			list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
				.Where(m => m.IsDefined(typeof(PunRPC), false)));
		return rpcMethods[type] = list.ToArray();
	}

	static object[] Arguments(ParameterInfo[] parameters, object[] args, PhotonMessageInfo info)
	{
		int n = args.Length;
		bool withInfo = parameters.Length == n + 1 && parameters[n].ParameterType == typeof(PhotonMessageInfo);
		if (parameters.Length != n && !withInfo) return null;
		var call = new object[parameters.Length];
		for (int i = 0; i < n; i++)
		{
			Type type = parameters[i].ParameterType;
			object arg = args[i];
			if (arg == null) { if (type.IsValueType && Nullable.GetUnderlyingType(type) == null) return null; }
			else if (type.IsEnum && Enum.GetUnderlyingType(type) == arg.GetType()) arg = Enum.ToObject(type, arg);
			else if (!type.IsInstanceOfType(arg)) return null;
			call[i] = arg;
		}
		if (withInfo) call[n] = info;
		return call;
	}

	// ---- streams ----

	// Each frame at sendRateOnSerialize, with other players in the room, the local client's views write their stream.
	internal static void RunViewUpdate()
	{
		if (!inRoom || !messageQueueRunning || current.players.Count < 2 || sendRateOnSerialize <= 0) return;
		if (Time.unscaledTime < nextSerializeTime) return;
		nextSerializeTime = Time.unscaledTime + 1f / sendRateOnSerialize;
		foreach (PhotonView view in LiveViews())
			if (view.viewID != 0 && view.gameObject.activeInHierarchy && view.isMine)
			{
				var stream = new PhotonStream(true, null);
				CallSerialize(view, stream);
				if (stream.written.Count > 0) SerializedViews[view.viewID] = stream.written.ToArray();
			}
	}

	static void CallSerialize(PhotonView view, PhotonStream stream)
	{
		var info = new PhotonMessageInfo(view.owner ?? masterClient, view);
		foreach (UnityEngine.MonoBehaviour mb in view.gameObject.GetComponents<UnityEngine.MonoBehaviour>())
			Headless.Engine.Call(mb, "OnPhotonSerializeView", stream, info);
		UnityEngine.Networking.NetworkBehaviour.Sync(view.gameObject, stream.isWriting, false);
	}

	// ---- callbacks and the incoming queue ----

	/// <summary>Sends a Photon callback as PUN does: to SendMonoMessageTargets if set, else to every active object's scripts;
	/// several values go as one object[]; a method declared without parameters is called too.</summary>
	internal static void SendMonoMessage(string methodName, params object[] parameters)
	{
		object[] args = parameters.Length == 0 ? parameters : parameters.Length == 1 ? new[] { parameters[0] } : new object[] { parameters };
		IEnumerable<GameObject> targets = SendMonoMessageTargets != null ? SendMonoMessageTargets.ToArray() : Headless.Engine.LiveObjects();
		foreach (GameObject go in targets)
			if (go != null && go.activeInHierarchy) Message(go, methodName, args);
	}

	static void Message(GameObject go, string methodName, object[] args)
	{
		foreach (UnityEngine.MonoBehaviour mb in go.GetComponents<UnityEngine.MonoBehaviour>())
			if (!Headless.Engine.Call(mb, methodName, args) && args.Length > 0) Headless.Engine.Call(mb, methodName);
	}

	// What the server answers arrives later: dispatched by the handler's Update from the next frame on, while the queue runs.
	static void Post(Action action)
	{
		inbox.Add(new Pending { seq = nextSeq++, action = action });
		EnsureHandler();
	}

	// What other players send: handled at once when nothing is waiting and the queue runs, else queued behind the rest.
	static bool Deliver(Action action)
	{
		if (messageQueueRunning && inbox.Count == 0) { action(); return true; }
		Post(action);
		return false;
	}

	static void EnsureHandler()
	{
		if (handler != null) return;
		var go = new GameObject("PhotonMono");
		Object.DontDestroyOnLoad(go);
		handler = go.AddComponent<PhotonHandler>();
	}

	internal static void Dispatch()
	{
		long limit = nextSeq;
		while (messageQueueRunning && inbox.Count > 0 && inbox[0].seq < limit)
		{
			Pending next = inbox[0];
			inbox.RemoveAt(0);
			try { next.action(); }
			catch (Exception e) { Headless.Engine.LogException(e); }
		}
	}

	// ---- other players: the tests and the start play them through these ----

	/// <summary>Puts a room on the server with that many other players in it (IDs from 1; the first is master).</summary>
	public static Room AddRoom(string name, Hashtable customProperties, byte maxPlayers = 0, int players = 1, bool visible = true, bool open = true)
	{
		if (FindRoom(name) != null) throw new InvalidOperationException("The server already has a room named " + name);
		var r = new Room(name, Copy(customProperties)) { maxPlayers = maxPlayers, visible = visible, open = open };
		r.propertiesListedInLobby = r.customProperties.Keys.OfType<string>().ToArray();
		for (int i = 0; i < players; i++)
		{
			var p = new PhotonPlayer(false, r.nextActorNumber++, "Player" + r.nextActorNumber) { room = r };
			r.players.Add(p);
		}
		r.masterClientId = r.players.Count > 0 ? r.players[0].ID : 0;
		rooms.Add(r);
		if (insideLobby) Deliver(() => SendMonoMessage("OnReceivedRoomListUpdate"));
		return r;
	}

	/// <summary>The other players in a room of the server (one that AddRoom put there, say), to play them.</summary>
	public static PhotonPlayer[] RemotePlayers(Room r)
	{
		return r.players.Where(p => !p.isLocal).ToArray();
	}

	/// <summary>Another player joins the local client's room (OnPhotonPlayerConnected).</summary>
	public static PhotonPlayer JoinRemotePlayer(string name)
	{
		if (current == null) throw new InvalidOperationException("JoinRemotePlayer: the local client is not in a room.");
		Room r = current;
		var p = new PhotonPlayer(false, r.nextActorNumber++, name) { room = r };
		Deliver(() =>
		{
			r.players.Add(p);
			if (current == r) SendMonoMessage("OnPhotonPlayerConnected", p);
		});
		return p;
	}

	/// <summary>Another player leaves: a new master if it was master (OnMasterClientSwitched), OnPhotonPlayerDisconnected,
	/// and its objects are destroyed.</summary>
	public static void LeaveRemotePlayer(PhotonPlayer remote)
	{
		Deliver(() => RemoveRemotePlayer(remote));
	}

	static void RemoveRemotePlayer(PhotonPlayer remote)
	{
		Room r = remote.room;
		if (remote.isLocal || r == null || !r.players.Remove(remote)) return;
		remote.room = null;
		if (r.players.Count == 0) { rooms.Remove(r); return; }
		if (r.masterClientId == remote.ID) SwitchMaster(r, r.players.Min(p => p.ID));
		if (r != current) return;
		SendMonoMessage("OnPhotonPlayerDisconnected", remote);
		DestroyObjectsOf(remote.ID);
	}

	/// <summary>An RPC from another player runs on the local copy of the view; true if it ran now (not held by the queue).</summary>
	public static bool RemoteRPC(PhotonPlayer sender, int viewID, string method, params object[] args)
	{
		bool ran = false;
		bool now = Deliver(() =>
		{
			PhotonView view = FindView(viewID);
			if (view == null) Debug.Log("Received RPC \"" + method + "\" for viewID " + viewID + " but this PhotonView does not exist!");
			else ran = ExecuteRPC(view, method, args ?? new object[0], sender);
		});
		return now && ran;
	}

	/// <summary>Another player instantiates a prefab: its local copy (null while the queue holds it).</summary>
	public static GameObject RemoteInstantiate(PhotonPlayer owner, string prefabName, Vector3 position, Quaternion rotation, object[] data = null)
	{
		if (current == null || owner == null || owner.room != current) throw new InvalidOperationException("RemoteInstantiate: the owner must be another player in the local client's room.");
		GameObject go = null;
		Deliver(() => go = Spawn(prefabName, position, rotation, data, owner, owner.ID));
		return go;
	}

	/// <summary>The master client (another player) instantiates a scene object: it belongs to the room, not to that
	/// player, so it stays when the player leaves.</summary>
	public static GameObject RemoteInstantiateSceneObject(PhotonPlayer master, string prefabName, Vector3 position, Quaternion rotation, object[] data = null)
	{
		if (current == null || master == null || master.room != current) throw new InvalidOperationException("RemoteInstantiateSceneObject: the master must be another player in the local client's room.");
		GameObject go = null;
		Deliver(() => go = Spawn(prefabName, position, rotation, data, master, 0));
		return go;
	}

	/// <summary>Stream values from the view's owner: OnPhotonSerializeView reads them on the local copy.</summary>
	public static void Serialize(PhotonView view, params object[] values)
	{
		Deliver(() => { if (view != null) CallSerialize(view, new PhotonStream(false, values)); });
	}
}

// PUN's per-client object: dispatches what has arrived and writes the streams each frame.
internal sealed class PhotonHandler : UnityEngine.MonoBehaviour
{
	void Update()
	{
		PhotonNetwork.Dispatch();
		PhotonNetwork.RunViewUpdate();
	}

	void OnLevelWasLoaded(int level) { PhotonNetwork.LevelLoaded(); }
}

using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using ExitGames.Client.Photon;
using CodeStage.AntiCheat.ObscuredTypes;

//The class used to connect to Photon
public class PNetworkManager : Photon.MonoBehaviour
{
	//This is a singleton you can reference from anywhere
	public static PNetworkManager singleton;

	//For creating rooms in the right scene
	private bool createRoom;

	//To find room we want to join
	//Used when we are already connect to a network but want to join another room insteae of disconnecting from the network and re-connecting to it
	//This is still experimental though, and might be deleted later since we have to disconnect from the network anyways when joining a room
	private string roomToJoin = string.Empty;

	//Name of the map we want to load
	private string loadMapName = "Urban";

	//For connecting to servers, Photon will only connect our client to other clients if their build version are the same. So if we change something that might make the game play differently,
	//We want to change the version to make sure players are on the same build
	private string version = "1.39";

	//Room options that get saved before we create a room so we can create the room and set it up when we actually leave the lobby room
	private string c_roomName;
	private string c_mapName;
	private string c_modeName;
	private byte c_maxPlayers;
	private short c_maxPing;
	private string c_password;
	private bool c_hardcore;

	void Awake(){
		//Set the singleton to this 
		if (singleton) {
			// Only the newest copy is kept. Because Start marks this object DontDestroyOnLoad, a
			// second copy in a reloaded scene destroys the older persistent one here.
			Destroy (singleton.gameObject);
		}

		singleton = this;

		//Set the network settings
		PhotonNetwork.sendRate = 15;
		// sendRate is outgoing packets per second (15); sendRateOnSerialize is observed-object
		// serializations per second (10), and should not exceed sendRate.
		PhotonNetwork.sendRateOnSerialize = 10;
	}

	//Disconnect and reconnect cause hackers
	public void Reconnect(){
		// The Disconnect triggers OnDisconnectedFromPhoton, which calls Connect again, so this
		// amounts to a full reconnect.
		PhotonNetwork.SendMonoMessageTargets = null;
		PhotonNetwork.Disconnect ();
	}

	void Start(){
		//Make sure to not destroy this when loading the main menu, and then immediately connect to the Photon network
		DontDestroyOnLoad (gameObject);
		Connect ();
		createRoom = false;
	}

	void OnDisconnectedFromPhoton(){
		// Every disconnect, including one started by Reconnect, reconnects at once, with no delay
		// or retry limit.
		Connect ();
	}

	//This connects us to the Photon network
	public void Connect(){
		string gameVersion = version;
		// Photon only matches clients with the same game version string, so these platforms get
		// "1.39_WebGL" and a separate app ID, and never meet clients outside this list.
		if (Application.platform == RuntimePlatform.WebGLPlayer || Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.LinuxPlayer){
			gameVersion = version + "_WebGL";
			PhotonNetwork.PhotonServerSettings.AppID = "YOUR_PHOTON_APP_ID";
		} else {
			PhotonNetwork.PhotonServerSettings.AppID = "YOUR_OTHER_PHOTON_APP_ID";
		}

		// A missing or empty region defaults to "America" and is saved, so later connects read it
		// back.
		string region = PlayerPrefs.GetString ("region");
		if (region == string.Empty) {
			PlayerPrefs.SetString ("region", "America");
			region = "America";
		}

		// The match ignores case. A value that matches no case leaves PreferredRegion as it
		// already was.
		switch (region.ToLower()) {
		case "america":
			PhotonNetwork.PhotonServerSettings.PreferredRegion = CloudRegionCode.us;
			break;
		case "europe":
			PhotonNetwork.PhotonServerSettings.PreferredRegion = CloudRegionCode.eu;
			break;
		case "asia":
			PhotonNetwork.PhotonServerSettings.PreferredRegion = CloudRegionCode.asia;
			break;
		case "japan":
			PhotonNetwork.PhotonServerSettings.PreferredRegion = CloudRegionCode.jp;
			break;
		case "australia":
			PhotonNetwork.PhotonServerSettings.PreferredRegion = CloudRegionCode.au;
			break;
		}

		Debug.Log ("REGION: " + region + " CODE: " + PhotonNetwork.PhotonServerSettings.PreferredRegion);

		PhotonNetwork.ConnectUsingSettings (gameVersion);
		Debug.Log ("Connect!");
		// Clears any pending create so it is not carried across a fresh connection.
		createRoom = false;
		PhotonNetwork.autoJoinLobby = true;
	}

	//The game starts the player in a lobby room before joining a game
	//This is so the players can get a list of all available games in one room
	public void JoinLobbyRoom(){
		// While a create is pending, the lobby join is skipped so OnJoinedLobby can create the
		// real room instead.
		if (createRoom == true)
			return;

		Debug.Log ("CREATE ROOM FALSE");
		// Shared hidden room for up to 100 players. JoinOrCreate lets the first player create it,
		// and OnJoinedRoom recognises it by the name "mplobby".
		RoomOptions options = new RoomOptions () { isVisible = false, maxPlayers = 100 };
		PhotonNetwork.JoinOrCreateRoom ("mplobby", options, TypedLobby.Default);
	}

	//Get list of available games
	public RoomInfo[] GetRoomList(){
		return PhotonNetwork.GetRoomList ();
	}

	//When we join a game
	public void JoinRoom(string name, string mapName){
		// A false return means no leave request went out, so the join is sent directly. Otherwise
		// roomToJoin stays set for OnJoinedLobby.
		bool leavingRoom = PhotonNetwork.LeaveRoom ();
		loadMapName = mapName;
		roomToJoin = name;
		//When leaving a room, OnJoinedLobby joins roomToJoin once we are back
		if (!leavingRoom) {
			PhotonNetwork.JoinRoom (name);
			roomToJoin = string.Empty;
		}
		createRoom = false;
	}

	//When we create a room on the lobby room we make sure this function is called instead of calling ActualCreateRoom
	//That way when we leave the lobby room, we don't join the lobby room but actually create a room
	public void CreateRoom(string roomName, string mapName, string modeName, byte maxPlayers, string password, bool hardcore, short maxPing){
		// Clearing a pending join makes OnJoinedLobby take the create branch.
		roomToJoin = string.Empty;
		c_roomName = roomName;
		c_mapName = mapName;
		c_modeName = modeName;
		c_maxPlayers = maxPlayers;
		c_password = password;
		c_hardcore = hardcore;
		c_maxPing = maxPing;

		// Inside a room, creation is deferred until OnJoinedLobby runs after the leave. Otherwise
		// the room is created at once.
		if (PhotonNetwork.inRoom) {
			PhotonNetwork.LeaveRoom ();
			createRoom = true;
		} else {
			ActualCreateRoom ();
		}
	}

	//Creates the session that everyone will join
	private void ActualCreateRoom(){
		// Cleared first so a later lobby join does not create a second room.
		createRoom = false;
		loadMapName = c_mapName;

		RoomOptions options = new RoomOptions();

		options.isOpen = true;
		options.isVisible = false;
		options.maxPlayers = c_maxPlayers;

		//Detect if the server is a dedicated client
		bool isDedicated = Application.platform == RuntimePlatform.LinuxPlayer || Application.platform == RuntimePlatform.OSXEditor;

		// An empty password stays empty; any other password is stored hashed. The host comes from
		// the saved username.
		options.customRoomProperties = new ExitGames.Client.Photon.Hashtable () { 
			{ "roomName", c_roomName }, { "mapName", c_mapName }, { "modeName", c_modeName }, { "password", c_password == string.Empty ? string.Empty : AS_Methods.Hash (c_password) }, { "hardcore", c_hardcore }, { "roundStarted", false }, { "maxPing", c_maxPing }, { "timeScale", 1f }, { "dedicated", isDedicated }, { "host", ObscuredPrefs.GetString("username") }
		};

		// Only these keys are visible to clients browsing rooms; roundStarted, maxPing and
		// timeScale are visible only inside the room.
		options.customRoomPropertiesForLobby = new string[] { "roomName", "mapName", "modeName", "password", "hardcore", "dedicated", "host" };

		// A null name lets the server assign a unique one, so a game room is not named "mplobby".
		PhotonNetwork.CreateRoom (null, options, null);
	}

	//When we enter the lobby room we either create a room or join a room directly. This depends on what button we pressed to enter the lobby room.
	//createroom = true: enter lobby room -> create room
	//createroom = false: enter lobby room -> join a room
	private void OnJoinedLobby(){
		Debug.Log ("lobby joined! in PNEtworkmanager");
		// A pending join is followed only from MultiplayerScene; otherwise a pending create is
		// carried out.
		if ((SceneManager.GetActiveScene().name == "MultiplayerScene" && roomToJoin != string.Empty)) {
			PhotonNetwork.JoinRoom (roomToJoin);
			roomToJoin = string.Empty;
		} else if (createRoom == true)
			ActualCreateRoom ();
	}

	//If we failed to connect to the photon network and if the player isn't currently in the game, then go back to the main menu
	private void OnFailedToConnectToPhoton(DisconnectCause cause){
		Debug.Log ("FAILED!: " + cause.ToString ());
		// Outside multiplayer the failure is only logged.
		if (GameManager.multiplayer == false)
			return;

		SceneManager.LoadScene ("MultiplayerScene");
	}

	//If we failed to join a room and if the player isn't in the game, then go back to the main menu
	private void OnPhotonJoinRoomFailed(){
		// This returns early only when a GameManager exists and the game is not multiplayer; with
		// no GameManager it falls through to the menu.
		if (GameManager.Instance && GameManager.multiplayer == false)
			return;

		Debug.Log ("FAILED TO JOIN ROOM!!!");
		SceneManager.LoadScene ("MultiplayerScene");
	}

	private void OnPhotonRandomJoinFailed(){
		Debug.Log ("join failed! creating room...");
	}

	//If we joined a room, then load another scene that will load the map we want
	private void OnJoinedRoom(){
		ObscuredPrefs.SetBool ("downloadupload", true);
		createRoom = false;
		Debug.Log ("CREATE ROOM FALSE");
		if (PhotonNetwork.room.name == "mplobby") {
			//The lobby room has a lobby player prefab, so instantiate it. A lobby player can just look at other players and call them for votes and request them to play the game
			PhotonNetwork.Instantiate ("LobbyPlayer", Vector3.zero, Quaternion.identity, 0);
		} else {
			Debug.Log ("SHOW LOADING SCREEN");
			LoadingMap.singleton.ShowLoadingScreen ((string)PhotonNetwork.room.customProperties ["mapName"]);
			// Incoming network messages are held back so nothing is applied to objects from the
			// scene being unloaded.
			PhotonNetwork.isMessageQueueRunning = false;
			Debug.Log ("LOAD MAP");
			// The short delay lets the loading screen appear before the level load starts.
			StartCoroutine (LoadLevel (0.2f, (string)PhotonNetwork.room.customProperties ["mapName"]));
		}
	}

	private IEnumerator LoadLevel(float delay, string level){
		yield return new WaitForSeconds (delay);
		//Load the level we will play in through Photon. We do this on Photon because then everyone in the room will load the same scene
		PhotonNetwork.LoadLevel (level);
	}

	//If we left the lobby room and are not suppoused to create a room, then just go back to the main menu
	private void OnLeftRoom(){
		// The empty branch is deliberate: with a join pending in MultiplayerScene, we stay and let
		// OnJoinedLobby join. Otherwise, unless a create is pending, we return to
		// MultiplayerScene.
		if (SceneManager.GetActiveScene ().name == "MultiplayerScene" && roomToJoin != string.Empty) {

		} else if (createRoom == false && SceneManager.GetActiveScene().name != "MultiplayerScene") {
			SceneManager.LoadScene ("MultiplayerScene");
		}
	}

	private void OnLevelWasLoaded(int level){
		// A spawn scheduled by an earlier load is dropped, so a quick second load cannot spawn
		// into the wrong scene.
		CancelInvoke ("SpawnPlayer");
		//In the game (For more information on what level this is, look at where we are calling ClickLevel.Instance.Load).
		if (level >= 7 && PhotonNetwork.inRoom) {
			Debug.Log ("ON LEVEL WAS LOADED!! SPAWN PLAYER!! LEVEL IS: " + level);
			//Destroy any old player objects our player might have before we spawn a new one
			PhotonNetwork.DestroyPlayerObjects (PhotonNetwork.player);

			//This is so when loading the game scene, the game is loaded on time and the player wouldn't spawn before the scene has loaded since the player depends on having a lot of components and UI instantiated in the scene, and they will not be instantiated in time if the player spawns right when the level was loaded
			//So instead we call the function SpawnPlayer that will spawn the player over time
			Invoke ("SpawnPlayer", 0.4f);
		} else if (level >= 7 && !PhotonNetwork.inRoom) {
			//If we load up the level and there is no room (ex: Room gets destroyed and our client gets kicked from server), then go back to the main menu
			SceneManager.LoadScene ("MultiplayerScene");
			// The scene load finishes on a later frame, so destroying here still lets the load
			// call go through.
			Destroy (gameObject);
		} else if (level == 1) {
			Destroy (gameObject);
		}
	}

	//Once the player is supposed to spawn, instantiate the player
	private void SpawnPlayer(){
		// This guard keeps it to one PlayerBody per reset of the spawned flag, and only in game
		// scenes.
		if (GameManager.Instance.multiplayerLocalPlayerSpawned == true ||  SceneManager.GetActiveScene ().buildIndex < 7) {
			return;
		}

		PhotonNetwork.Instantiate ("PlayerBody", Vector3.zero, Quaternion.identity, 0);
		GameManager.Instance.multiplayerLocalPlayerSpawned = true;
	}
}

/*
 * Drives the multiplayer lobby menu: it connects to Photon, shows the saved region, lists open
 * rooms as buttons, and joins or creates rooms from the player's choices. On startup it also posts
 * to PHP scripts for ban, moderator and overpowered flags and stores the results in ObscuredPrefs.
 * A transport error from any of those requests hands control to HandleNoInternet, which hides the
 * menu and returns to the main menu. The checkedIfBanned flag gates OnJoinedLobby, so the menu
 * appears only after the stored ban state has been checked. On a Linux player the class runs
 * headless: it picks a random 24/7 mode, then either joins a dedicated room hosted by someone else
 * or creates one itself, while Update polls the connection and refreshes the room list.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class CustomMatchMakerUI : Photon.MonoBehaviour
{
    public GameObject menuMain;
    public GameObject menuCreateMatch;
    public GameObject noMatches;
    public GameObject joinMatchButton;
    public GameObject passwordPrompt;
    public GameObject incorrectPassword;
    public GameObject matchesLoadingIcon;
    public Text usernameText;
    public Dropdown mapDropdown;
    public Dropdown modeDropdown;
    public GameObject chatBox;
    public Text timeLimitText;
    public Text maxPlayersText;
    public Text currentRegionText;
    public GameObject kickedForReason;
    public Text maxPingText;
    public Text kickedReason;
    public Text playersOnlineText;
    public Slider maxPingSlider;
    public Text playersInLobby;
    public GameObject loadingText;
    public GameObject noInternetText;
    public GameObject noXPEarned;

    /// <summary>
    /// Set in Awake so JoinMatchButton can reach the active menu; if several instances exist, the
    /// last Awake to run wins.
    /// </summary>
    public static CustomMatchMakerUI Instance;

    private string matchName = "DefaultMatch";
    private string mapName = "Urban";
    private string modeName = "Conquest";
    /// <summary>
    /// Plain text password for a room this client creates; an empty string means an open room, and
    /// SetMaxPlayers checks for it before hiding the no-XP notice.
    /// </summary>
    private string password = string.Empty;
    private uint maxPlayers = 8;
    private string selectedMatchName = string.Empty;
    /// <summary>
    /// Maximum ping in milliseconds passed to CreateRoom; it is set through SetMaxPing, so slider
    /// values are truncated to a short.
    /// </summary>
    private short maxPing;
    /// <summary>
    /// False until the stored ban flag has been checked; OnJoinedLobby does nothing while it is
    /// false.
    /// </summary>
    private bool checkedIfBanned = false;
    private bool banned = false;
    /// <summary>
    /// Cleared by HandleNoInternet; once false, JoinMatch, CreateMatch (off Linux) and the
    /// reconnect in Update stop acting.
    /// </summary>
    private bool internetWorking = true;
    private Canvas mainCanvas;

    [SerializeField]
    Transform content;

    [SerializeField]
    GameObject matchButton;
    MatchMakerButton[] matchMakerButtons;
    bool createdList;
    bool mobile;
    bool headless;
    /// <summary>
    /// Text the player typed in the password prompt; it is hashed with AS_Methods.Hash before any
    /// comparison.
    /// </summary>
    string typedPassword = string.Empty;
    /// <summary>
    /// Hashed password of the room the player last tried to enter; TryPassword compares the typed
    /// password's hash against it.
    /// </summary>
    string joinPassword = string.Empty;
    string lastTriedMatchName;

    Text selectMapText;
    Text selectModeText;
    private ulong connectedMatchID;
    private bool hardcore = false;
    /// <summary>
    /// Seconds since the chat player count was refreshed; it resets only while in a room, so
    /// outside one the check passes every frame.
    /// </summary>
    private float timeSinceCountsUpdated = 0.0f;

    /// <summary>
    /// Set by OnJoinedRoom; CancelTrying reads it ten seconds after a join attempt to decide
    /// whether to reload the scene.
    /// </summary>
    private bool joinedCallbackCalled = false;

    void Awake()
    {
        PhotonNetwork.SendMonoMessageTargets = null;

        Instance = this;

        mainCanvas = GetComponent<Canvas>();

        mobile = true;

        // Defaults written on every load: a 10 minute time limit, multiplayer on and skirmish off;
        // SetTimeLimit overwrites the time limit later.
        PlayerPrefs.SetInt("timelimit", 10);
        PlayerPrefs.SetInt("multiplayer", 1);
        PlayerPrefs.SetInt("skirmish", 0);

        headless = false;

        // A Linux player is treated as headless: it skips the ban check and the isHost reset, and
        // Start schedules automatic matchmaking for it.
        if (Application.platform == RuntimePlatform.LinuxPlayer)
        {
            headless = true;
        }

        usernameText.text = "WELCOME " + ObscuredPrefs.GetString("username");

        if (Application.platform != RuntimePlatform.LinuxPlayer)
        {
            PlayerPrefs.SetInt("isHost", 0);
        }

        if (Application.platform != RuntimePlatform.LinuxPlayer)
        {
            StartCoroutine(CheckIfBanned());
        }

        // Both checks run on every platform; like CheckIfBanned, each waits for the end of the
        // frame before sending its request.
        StartCoroutine(CheckIfMod());
        StartCoroutine(CheckIfOverpowered());

        loadingText.GetComponent<Text>().text = "CONNECTING";
        maxPing = 300;

        // WebGL and the macOS editor start with a 600 ms limit and move the slider to match; other
        // platforms get 300 ms and the slider is left unchanged.
        if (Application.platform == RuntimePlatform.WebGLPlayer || Application.platform == RuntimePlatform.OSXEditor)
        { 
            SetMaxPing(600);
            maxPingSlider.value = 600;
        }
        else
        {
            SetMaxPing(300);
        }


        string region = PlayerPrefs.GetString("region");

        // An unset region reads back as empty, so it is saved as America and the label defaults to
        // US.
        if (region == string.Empty)
        {
            PlayerPrefs.SetString("region", "America");
            region = "America";
        }

        string regionText = "US";

        // Matching ignores case, and an unknown region keeps the US label: "Europe" gives "EU",
        // but "Africa" gives "US".
        switch (region.ToLower())
        {
            case "america":
                regionText = "US";
                break;
            case "europe":
                regionText = "EU";
                break;
            case "asia":
                regionText = "ASIA";
                break;
            case "japan":
                regionText = "JP";
                break;
            case "australia":
                regionText = "AU";
                break;
            default:
                break;
        }

        currentRegionText.text = regionText;
    }

    /// <summary>
    /// Records the room the player picked and resets every listed button to its original color;
    /// JoinMatchButton tints the clicked button after this call, so only that one stays
    /// highlighted.
    /// </summary>
    public void SetSelectedMatchName(string n)
    {
        selectedMatchName = n;

        for (int i = 0; i < content.childCount; i++)
        {
            content.GetChild(i).GetComponent<JoinMatchReferences>().SetOriginalColor();
        }
    }

    public void ResumeMusic()
    {
        AudioManager.Instance.SetAmbientSoundVolume(1.0f);
    }

    /// <summary>
    /// Photon callback, also called directly by CheckIfAlreadyBanned. It reveals the main menu only
    /// after the ban check, and only once, because the label then changes from CONNECTING to
    /// LOADING.
    /// </summary>
    void OnJoinedLobby()
    {
        if (!checkedIfBanned)
        {
            return;
        }

        Debug.Log("lobby joined!!!!");

        if (loadingText.GetComponent<Text>().text == "CONNECTING")
        {
            loadingText.GetComponent<Text>().text = "LOADING";
            loadingText.SetActive(false);
            menuMain.SetActive(true);
        }
    }

    public void ShowLeaderboards()
    {
        KTGameCenter.SharedCenter().ShowLeaderboard((string)null);
    }

    void OnLeftRoom()
    {
        chatBox.SetActive(false);
    }

    /// <summary>
    /// The chat box is shown only in the shared "mplobby" room, but joining any room sets
    /// joinedCallbackCalled so that CancelTrying does not reload.
    /// </summary>
    void OnJoinedRoom()
    {
        Debug.Log("Room joined! room name: " + PhotonNetwork.room.name);
        joinedCallbackCalled = true;

        if (PhotonNetwork.room.name == "mplobby")
        {
            chatBox.SetActive(true);
        }
    }

    /// <summary>
    /// Starts a connection and shows the loading text; while that text is active, Update does not
    /// call this again on every frame.
    /// </summary>
    void ConnectToPhoton()
    {
        PNetworkManager.singleton.Connect();

        disableMatchMakerButtons();

        loadingText.GetComponent<Text>().text = "CONNECTING";
    }

    /// <summary>
    /// Hides every child of this object, shows the message object and loads the main menu after
    /// five seconds; BanPlayer reuses it with its own text.
    /// </summary>
    private void HandleNoInternet()
    {
        internetWorking = false;

        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(false);
        }

        noInternetText.gameObject.SetActive(true);

        Invoke("ReturnToMainMenu", 5.0f);
    }

    /// <summary>
    /// Saves the region, relabels it with the same mapping as Awake, and reconnects so the new
    /// region takes effect.
    /// </summary>
    public void SelectRegion(string name)
    {
        PlayerPrefs.SetString("region", name);

        string regionText = "US";

        switch (name.ToLower())
        {
            case "america":
                regionText = "US";
                break;
            case "europe":
                regionText = "EU";
                break;
            case "asia":
                regionText = "ASIA";
                break;
            case "japan":
                regionText = "JP";
                break;
            case "australia":
                regionText = "AU";
                break;
            default:
                break;
        }

        currentRegionText.text = regionText;

        PNetworkManager.singleton.Reconnect();
    }

    /// <summary>
    /// Posts the username. A transport error goes to HandleNoInternet; a reply containing "error"
    /// in any case is only logged. Otherwise exactly "op" stores true and any other text stores
    /// false.
    /// </summary>
    IEnumerator CheckIfOverpowered()
    {
        yield return new WaitForEndOfFrame();

        string hostUrl = AS_Credentials.phpScriptsLocation;
        string url = hostUrl + "/checkifoverpowered.php?";
        // A random number is appended so that each request URL differs.
        url += "&requiredForMobile=" + Random.Range(0, int.MaxValue).ToString();
        WWWForm form = new WWWForm();

        form.AddField("username", ObscuredPrefs.GetString("username"));

        WWW www = new WWW(url, form);

        yield return www;

        if (www.error != null)
        {
            HandleNoInternet();

            yield break;
        }

        if (www.text.ToLower().Contains("error"))
        {
            Debug.Log("PHP/MySQL Error:\n" + www.text);

            yield break;
        }

        if (www.text == "op")
        {
            ObscuredPrefs.SetBool("overpowered", true);
        }
        else
        {
            ObscuredPrefs.SetBool("overpowered", false);
        }
    }

    IEnumerator CheckIfMod()
    {
        yield return new WaitForEndOfFrame();

        string hostUrl = AS_Credentials.phpScriptsLocation;
        string url = hostUrl + "/checkifmod.php?";
        url += "&requiredForMobile=" + Random.Range(0, int.MaxValue).ToString();
        WWWForm form = new WWWForm();

        form.AddField("username", ObscuredPrefs.GetString("username"));

        WWW www = new WWW(url, form);

        yield return www;

        if (www.error != null)
        {
            HandleNoInternet();

            yield break;
        }

        if (www.text.ToLower().Contains("error"))
        {
            Debug.Log("PHP/MySQL Error:\n" + www.text);

            yield break;
        }

        // Only the exact replies "mod" and "notmod" change the stored flag; any other text leaves
        // the previous value in place.
        if (www.text == "mod")
        {
            ObscuredPrefs.SetBool("moderator", true);
        }
        else if (www.text == "notmod")
        {
            ObscuredPrefs.SetBool("moderator", false);
        }
    }

    /// <summary>
    /// Posts the username, a device id and the hashed stored password, then acts on the exact reply
    /// text.
    /// </summary>
    IEnumerator CheckIfBanned()
    {
        yield return new WaitForEndOfFrame();

        string hostUrl = AS_Credentials.phpScriptsLocation;

        string url = hostUrl + "/checkifbanned.php?";

        url += "&requiredForMobile=" + Random.Range(0, int.MaxValue).ToString();

        WWWForm form = new WWWForm();

        string deviceID = SystemInfo.deviceUniqueIdentifier;

        // When Unity reports no device identifier, a random pair of numbers is sent instead, so
        // such a device sends a different id with each request.
        if (deviceID == string.Empty || deviceID == null)
        {
            deviceID = Random.Range(-1000, 10000) + "" + Random.Range(-10000, 10000);
        }

        form.AddField("username", ObscuredPrefs.GetString("username"));
        form.AddField("deviceid", deviceID);

        form.AddField("password", AS_Methods.Hash(ObscuredPrefs.GetString("password")));

        WWW www = new WWW(url, form);

        yield return www;

        if (www.error != null)
        {
            HandleNoInternet();

            yield break;
        }

        if (www.text.ToLower().Contains("error"))
        {
            Debug.Log("PHP/MySQL Error:\n" + www.text);

            yield break;
        }

        // "banned" disconnects and leaves the scene; "unbanned" clears the stored flag and reloads
        // the multiplayer scene; any other reply changes nothing.
        if (www.text == "banned")
        {
            Debug.Log("u: " + ObscuredPrefs.GetString("username") + " b");

            BanPlayer();
        }
        else if (www.text == "unbanned")
        {
            Debug.Log("ub");

            UnbanPlayer();
        }
        else if (www.text == "notbanned")
        {
            Debug.Log("NOT BANNED! :D");
        }
    }

    /// <summary>
    /// Persists the ban in ObscuredPrefs, so on the next load Start routes through
    /// CheckIfAlreadyBanned and bans again before any server reply arrives.
    /// </summary>
    void BanPlayer()
    {
        noInternetText.GetComponent<Text>().text = "YOU ARE BANNED";
        banned = true;
        ObscuredPrefs.SetInt("banned", 1);
        PhotonNetwork.Disconnect();
        HandleNoInternet();
    }

    void UnbanPlayer()
    {
        banned = false;
        ObscuredPrefs.SetInt("banned", 0);
        SceneManager.LoadScene("MultiplayerScene");
    }

    /// <summary>
    /// Invoked by name from HandleNoInternet; it frees unused memory and assets before loading the
    /// main menu.
    /// </summary>
    void ReturnToMainMenu()
    {
        System.GC.Collect();
        Resources.UnloadUnusedAssets();
        SceneManager.LoadScene("MainMenu");
    }

    void Start()
    {
        Time.timeScale = 1.0f;

        if (ObscuredPrefs.GetString("username") == string.Empty)
        {
            SceneManager.LoadScene("Login");
        }

        // A stored login is replayed through AS_CanvasUI only when the login id is not -1 and both
        // strings are non-empty; the flag is cleared first, so the replay happens once.
        if (ObscuredPrefs.GetBool("downloadupload"))
        {
            int loginID = ObscuredPrefs.GetInt("loginID");
            string username = ObscuredPrefs.GetString("username");
            string password = ObscuredPrefs.GetString("password");
            
            if (loginID != -1 && username != string.Empty && password != string.Empty)
            {
                ObscuredPrefs.SetBool("downloadupload", false);
                GetComponent<AS_CanvasUI>().OnSuccessfulLogin(loginID, false);
            }
        }

        KTGameCenter.SharedCenter().SubmitScore(ObscuredPrefs.GetInt("TotalKills"), "grp.topkills");

        // Until the client is inside the lobby, the menu stays hidden behind the loading text.
        if (!PhotonNetwork.insideLobby)
        {
            disableMatchMakerButtons();
        }

        maxPlayers = 8;

        // One-shot flag: it is cleared before the LevelComplete scene loads, and Linux players
        // clear it without loading that scene.
        if (PlayerPrefs.GetInt("ShowRankScene") == 1)
        {
            PlayerPrefs.SetInt("ShowRankScene", 0);

            if (Application.platform != RuntimePlatform.LinuxPlayer)
            {

                SceneManager.LoadScene("LevelComplete");
            }
        }

        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.None;

        matchMakerButtons = mainCanvas.GetComponentsInChildren<MatchMakerButton>();

        noMatches.SetActive(false);

        PlayerPrefs.SetInt("mapsSinceStart", PlayerPrefs.GetInt("mapsSinceStart") + 1);

        // Headless setup: the map is Prison, and Random.Range(0, 3) on ints yields 0, 1 or 2,
        // which picks one of three 24/7 modes; FindMatch then runs after 20 seconds.
        if (headless)
        {
            mapName = "Prison";

            switch (Random.Range(0, 3))
            {
                case 0:
                    modeName = "Team Deathmatch";
                    matchName = "24/7 TDM";
                    break;
                case 1:
                    modeName = "Conquest";
                    matchName = "24/7 Conquest";
                    break;
                case 2:
                    modeName = "Gun Game";
                    matchName = "24/7 Gun Game";
                    break;
                default:
                    break;
            }

            Debug.Log("INVOKE FindMatch()");
            Invoke("FindMatch", 20);
        }

        // The kick reason is shown once, because the flag is reset as soon as it is read.
        if (PlayerPrefs.GetInt("kicked") == 1 && Application.platform != RuntimePlatform.LinuxPlayer)
        {
            PlayerPrefs.SetInt("kicked", 0);

            kickedForReason.SetActive(true);
            kickedReason.text = PlayerPrefs.GetString("kickReason");
        }

        // A stored ban keeps the lobby gate closed for 2.5 seconds until CheckIfAlreadyBanned
        // runs; otherwise the gate opens at once.
        checkedIfBanned = false;

        if (ObscuredPrefs.GetInt("banned") == 1 && Application.platform != RuntimePlatform.LinuxPlayer)
        {
            Invoke("CheckIfAlreadyBanned", 2.5f);
        }
        else
        {
            checkedIfBanned = true;
        }

        // Returning from an ad mutes the ambient sound; ResumeMusic sets it back to full volume.
        if (PlayerPrefs.GetInt("adShowing") == 1)
        {
            PlayerPrefs.SetInt("adShowing", 0);
            AudioManager.Instance.SetAmbientSoundVolume(0.0f);
        }
    }

    /// <summary>
    /// Opens the checkedIfBanned gate, then either bans again from the stored flag or calls
    /// OnJoinedLobby itself, because the real lobby callback may already have fired while the gate
    /// was closed.
    /// </summary>
    void CheckIfAlreadyBanned()
    {
        checkedIfBanned = true;

        if (ObscuredPrefs.GetInt("banned") == 1 && Application.platform != RuntimePlatform.LinuxPlayer)
        {
            Debug.Log("ab");

            BanPlayer();
        }
        else
        {
            OnJoinedLobby();
        }
    }

    /// <summary>
    /// Dropdown callback that receives the option index; the option's display text becomes the map
    /// name sent to CreateRoom.
    /// </summary>
    public void setMap(int id)
    {
        string mapText = mapDropdown.options[id].text;

        UIAudioManager.Instance.PlayClip(UIAudioManager.Instance.SelectSound);

        mapName = mapText;
    }

    public void setMode(int id)
    {
        string modeText = modeDropdown.options[id].text;

        UIAudioManager.Instance.PlayClip(UIAudioManager.Instance.SelectSound);

        modeName = modeText;
    }

    /// <summary>
    /// The slider value is truncated: 12.7 shows "12 MIN" and stores 12.
    /// </summary>
    public void SetTimeLimit(float limit)
    {
        timeLimitText.text = ((int)limit) + " MIN";
        PlayerPrefs.SetInt("timelimit", (int)limit);
    }

    public void SetMaxPing(float value)
    {
        maxPing = (short)value;
        maxPingText.text = maxPing.ToString() + " MS";
    }

    /// <summary>
    /// The no-XP notice shows below 6 players and is hidden only with at least 6 players and no
    /// password: 4 shows it, 8 with no password hides it, and 8 with a password leaves it shown.
    /// </summary>
    public void SetMaxPlayers(float players)
    {
        maxPlayersText.text = ((int)players) + "";
        maxPlayers = (uint)players;

        if ((int)players < 6)
        {
            noXPEarned.SetActive(true);
        }
        else if (password == string.Empty)
        {
            noXPEarned.SetActive(false);
        }
    }

    public void setMatchName(string name)
    {
        matchName = name;
    }

    /// <summary>
    /// Mirrors SetMaxPlayers: any password shows the notice, and clearing the password hides it
    /// only when maxPlayers is at least 6.
    /// </summary>
    public void SetMatchPassword(string pass)
    {
        password = pass;

        if (password != string.Empty)
        {
            noXPEarned.SetActive(true);
        }
        else if (maxPlayers >= 6)
        {
            noXPEarned.SetActive(false);
        }
    }

    public void LoadLoadout()
    {
        SceneManager.LoadScene("Loadout");
    }

    /// <summary>
    /// Hides all direct children of this object and shows the loading text, which Update and
    /// OnJoinedLobby read as the connecting state.
    /// </summary>
    private void disableMatchMakerButtons()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(false);
        }

        loadingText.SetActive(true);
    }

    /// <summary>
    /// Joins selectedMatchName. An empty room list triggers a refresh instead, and an invisible
    /// room reloads the scene. Rooms store a hashed password, so the typed text is hashed and
    /// compared; on a mismatch the expected hash is saved and the prompt opens. After JoinRoom,
    /// CancelTrying reloads the scene if no join callback arrives within ten seconds.
    /// </summary>
    public void JoinMatch()
    {
        string roomID = selectedMatchName;

        if (!internetWorking || roomID == string.Empty)
        {
            return;
        }

        RoomInfo[] photonMatchList = PNetworkManager.singleton.GetRoomList();

        if (photonMatchList.Length == 0)
        {
            FindMatch();
            return;
        }

        lastTriedMatchName = roomID;

        // These defaults are used only when no room matches, and in that case the method returns
        // before joining.
        string roomMap = "Prison", roomMode = "Conquest", roomPassword = string.Empty;
        bool roomFoundWithName = false;

        for (int i = 0; i < photonMatchList.Length; i++)
        {
            if (photonMatchList[i].name == roomID)
            {
                if (!photonMatchList[i].visible)
                {
                    SceneManager.LoadScene("MultiplayerScene");
                    return;
                }

                roomFoundWithName = true;

                roomMap = (string)photonMatchList[i].customProperties["mapName"];
                roomMode = (string)photonMatchList[i].customProperties["modeName"];
                roomPassword = (string)photonMatchList[i].customProperties["password"];
                break;
            }
        }

        if (roomPassword != string.Empty)
        {
            if (AS_Methods.Hash(typedPassword) != roomPassword)
            {
                joinPassword = roomPassword;

                PromptPassword();
                return;
            }
        }

        if (!roomFoundWithName)
        {
            return;
        }

        PlayerPrefs.SetString("MultiplayerMode", roomMode);
        PNetworkManager.singleton.JoinRoom(roomID, roomMap);
        Invoke("CancelTrying", 10.0f);
        disableMatchMakerButtons();
    }

    public void SetTypedPassword(string p)
    {
        typedPassword = p;
    }

    /// <summary>
    /// On a match it calls JoinMatch again, which repeats the hash check with the same typed text
    /// and then joins.
    /// </summary>
    public void TryPassword()
    {
        if (joinPassword == AS_Methods.Hash(typedPassword))
        {
            incorrectPassword.SetActive(false);
            JoinMatch();
        }
        else
        {
            incorrectPassword.SetActive(true);
        }
    }

    void PromptPassword()
    {
        // Hides the object two levels above the room list, so the prompt shows in its place.
        content.parent.parent.gameObject.SetActive(false);
        passwordPrompt.SetActive(true);

        incorrectPassword.SetActive(false);
    }

    void CancelTrying()
    {
        if (!joinedCallbackCalled)
        {
            Debug.Log("NOPE!");
            SceneManager.LoadScene("MultiplayerScene");
        }
    }
    
    /// <summary>
    /// Rebuilds the room buttons from PNetworkManager's room list and totals the players online.
    /// </summary>
    public void FindMatch()
    {
        if (matchesLoadingIcon.activeSelf)
        {
            matchesLoadingIcon.SetActive(false);
        }

        noMatches.SetActive(false);

        // While in the "mplobby" chat room with nothing listed, it leaves that room and shows the
        // loading icon; Update keeps calling FindMatch while the icon is active, so this repeats
        // until the client is out of the room.
        if (PhotonNetwork.inRoom && PhotonNetwork.room.name == "mplobby" && content.childCount == 0)
        {
            if (!matchesLoadingIcon.activeSelf)
            {
                matchesLoadingIcon.SetActive(true);
            }

            PhotonNetwork.LeaveRoom();

            return;
        }

        for (int i = 0; i < content.childCount; i++)
        {
            Destroy(content.GetChild(i).gameObject);
        }

        noMatches.SetActive(false);

        createdList = false;

        int onlineCount = 0;

        RoomInfo[] photonMatchList = PNetworkManager.singleton.GetRoomList();

        if (photonMatchList.Length == 0)
        {
            noMatches.SetActive(true);
        }

        for (int i = 0; i < photonMatchList.Length; i++)
        {
            // Sums players across every listed room: rooms with 3 and 5 players show "(8 players
            // online)".
            onlineCount += photonMatchList[i].playerCount;

            GameObject button = Instantiate(matchButton);

            button.transform.SetParent(content);

            int max = photonMatchList[i].maxPlayers;
            int current = photonMatchList[i].playerCount;

            string roomName = (string)photonMatchList[i].customProperties["roomName"];
            string roomMap = (string)photonMatchList[i].customProperties["mapName"];
            string roomMode = (string)photonMatchList[i].customProperties["modeName"];
            // Each cast expects the room's custom properties to hold this key with this type.
            bool dedicatedServer = (bool)photonMatchList[i].customProperties["dedicated"];
            string host = (string)photonMatchList[i].customProperties["host"];

            JoinMatchReferences joinMatchReferencesInButton = button.GetComponent<JoinMatchReferences>();
            joinMatchReferencesInButton.matchNameText.text = roomName + "  (" + current + "/" + max + ")";
            joinMatchReferencesInButton.mapNameText.text = roomMap;
            joinMatchReferencesInButton.modeText.text = roomMode;

            if ((string)photonMatchList[i].customProperties["password"] != string.Empty)
            {
                joinMatchReferencesInButton.lockSymbol.SetActive(true);
            }

            if ((bool)photonMatchList[i].customProperties["hardcore"] == true)
            {
                joinMatchReferencesInButton.hardcoreText.text = "Yes";
            }
            else
            {
                joinMatchReferencesInButton.hardcoreText.text = "No";
            }

            // Dedicated rooms get a blue tint and move to the top of the list.
            if (dedicatedServer)
            {
                Debug.Log("FOUND A DEDICATED SERVER");

                joinMatchReferencesInButton.ChangeAndSetOriginalColor(new Color(0.2509804f, 0.2509804f, 0.6823529f, 0.6666667f));

                button.transform.SetAsFirstSibling();

                // A Linux player joins the first dedicated room whose host is not one of the
                // default host names; a full room schedules another search in 15 seconds, and
                // either way the list stops building here.
                if (Application.platform == RuntimePlatform.LinuxPlayer)
                {
                    Debug.Log("HOST IS: " + host);

                    if (host != "HOST" && host != "[HOST] HOST")
                    {
                        Debug.Log("HOST IS ACTUALLY " + host);

                        if (photonMatchList[i].playerCount == photonMatchList[i].maxPlayers)
                        {
                            Debug.Log("ROOM FULL! D:");

                            Invoke("FindMatch", 15);
                        }
                        else
                        {
                            Debug.Log("JOIN THE ROOM!!!!!! NAME: " + roomName);
                            PNetworkManager.singleton.JoinRoom(photonMatchList[i].name, roomMap);
                        }

                        return;
                    }
                }
            }

            // SetParent keeps the world transform by default, so the local scale is reset to one
            // after reparenting.
            button.GetComponent<RectTransform>().localScale = Vector3.one;

            button.transform.GetComponent<JoinMatchButton>().matchName = photonMatchList[i].name;
        }

        playersOnlineText.text = "(" + onlineCount + " players online)";

        // A Linux player that did not return above creates its own room two seconds later.
        if (Application.platform == RuntimePlatform.LinuxPlayer)
        {
            Debug.Log("COULDNT FIND A ROOM! INVOKE CREATEMATCH NOW");

            Invoke("CreateMatch", 2);
        }
    }

    public void CreateMatch()
    {

        Debug.Log("CREATE MATCH!!");

        if (!internetWorking && Application.platform != RuntimePlatform.LinuxPlayer)
        {
            return;
        }

        UIAudioManager.Instance.PlayClip(UIAudioManager.Instance.SelectSound);

        PlayerPrefs.SetString("MultiplayerMode", modeName);

        uint _maxPlayers = maxPlayers;

        // Headless rooms always use 20 players, no password, no hardcore and a 500 ms ping limit;
        // maxPlayers is cast to a byte for CreateRoom.
        if (Application.platform == RuntimePlatform.LinuxPlayer)
        {
            _maxPlayers = 20;
            password = string.Empty;
            hardcore = false;
            maxPing = 500;
        }

        Debug.Log("CreateRoom in CreateMatch()");

        PNetworkManager.singleton.CreateRoom(matchName, mapName, modeName, (byte)_maxPlayers, password, hardcore, maxPing);
        disableMatchMakerButtons();
    }

    public void SetHardcore(bool value)
    {
        hardcore = value;
    }

    public void SetUsername(string name)
    {
        ObscuredPrefs.SetString("username", name);
    }

    void Update()
    {
        // Reconnects after the connection drops, unless the loading text is already showing, the
        // internet check failed or the player is banned.
        if (!PhotonNetwork.connected && !loadingText.gameObject.activeSelf && internetWorking && !banned)
        {
            Debug.Log("RECONNECT IN UPDATE()");
            ConnectToPhoton();
        }

        timeSinceCountsUpdated += Time.deltaTime;

        if (timeSinceCountsUpdated > 0.5f)
        {
            if (PhotonNetwork.room != null)
            {
                timeSinceCountsUpdated = 0.0f;
                // Excludes the local player: 5 players in the room shows "4 OTHER PLAYERS IN THE
                // CHAT".
                playersInLobby.text = (PhotonNetwork.playerList.Length - 1) + " OTHER PLAYERS IN THE CHAT";
            }
        }

        if (Application.platform != RuntimePlatform.LinuxPlayer)
        {

            // Off Linux, an empty list is rebuilt when Photon reports rooms and the list is
            // visible; otherwise the list is rebuilt every frame while the loading icon shows, or
            // while in a room with the list visible.
            if (PhotonNetwork.insideLobby && content.childCount == 0 && content.childCount < PhotonNetwork.GetRoomList().Length && content.gameObject.activeInHierarchy)
            {
                FindMatch();
            }
            else if (matchesLoadingIcon.activeSelf || (PhotonNetwork.inRoom && content.gameObject.activeInHierarchy))
            {
                FindMatch();
            }
        }
    }
}

/*
 * Holds the state of a first-person player controller used both in singleplayer and in Photon
 * multiplayer rooms, and sets it up in Awake. Awake finds child transforms and components by fixed
 * child index, then reads the room's custom properties to set the multiplayer flag, the
 * private-match time scale, the dedicated flag and whether the mode uses teams. A singleplayer
 * player that wakes inside a room destroys itself. Perks are read from PlayerPrefs under keys
 * built from the active loadout and a slot index, into the local perks array or into the Photon
 * player's custom properties. Spawn selection is requested from the master client by RPC.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using AmplifyColor;
using ExitGames.Client.Photon;
using CodeStage.AntiCheat.ObscuredTypes;
public partial class PlayerScript : Photon.MonoBehaviour 
{

	/// <summary>
	/// Player records kept for kill-assist credit; starts empty.
	/// </summary>
	public List<killAssistDamager> damagers = new List<killAssistDamager>();

	private Vector3 lastLocalControllerHitPoint = Vector3.zero;

	/// <summary>
	/// Starts at Vector3.one rather than a normalized vector.
	/// </summary>
	private Vector3 lastControllerSlopeNormal = Vector3.one;
	public float sensitivityX = 15F;
	public float sensitivityY = 15F;
	public bool canDeploy = true;


	/// <summary>
	/// Base sensitivity values, hidden from the Inspector but still public and serialized.
	/// </summary>
	[HideInInspector]
	public float originalSensitivityX = 15;
	[HideInInspector]
	public float originalSensitivityY = 15;
	/// <summary>
	/// Stays 1 unless Awake finds a private match, where the room's timeScale replaces it and is
	/// also applied to Time.timeScale.
	/// </summary>
	private float matchTimeScale = 1;
	private int lastSpawnFlag = -1;
	private float originalFOV = 60f;

	/// <summary>
	/// ObscuredBool from the anti-cheat library keeps the value encoded in memory. Awake sets it
	/// from the room's "dedicated" property in every room.
	/// </summary>
	private ObscuredBool dedicated = false;

	private int primaryWeaponIndex;
	private int secondaryWeaponIndex;

	private List<damageToPlayer> damageToPlayersSinceLastTick = new List<damageToPlayer>();

	private bool mpDeathAnimationPlayed = true;

	private float jumpMovementMult = 1f;

	private float mpKillerHealthPercent = 100f;

	/// <summary>
	/// Default killer weapon until something else is recorded.
	/// </summary>
	private PlayerScript.WeaponType mpKillerWeaponType = PlayerScript.WeaponType.AK12;
    
	public enum RotationAxes
	{
		MouseXAndY,
		MouseX,
		MouseY
	}
	public PlayerScript.RotationAxes axes;
    
	public Transform muzzlePoint;
    
	public Transform suppressorPoint;
    
	private PlayerScript.WeaponType weapon;
    
	public bool isSingleplayerPlayer;
    
	public bool overpowered;
    
	private float timeSinceStoppedSprinting = 10f;
    
	public GameObject grenadeThrowModel;
    
	public GameObject knifeArmsModel;
    
	private float timeSinceJumped = 10f;
    
	private bool airControl = true;
    
	private float timeSinceCrouchSwitch = 10f;
    
	public LayerMask aimMask;
    
	public LayerMask sightAreaMask;
    
	private PlayerScript.SkinType currentSkin;
    
	public float timeSinceStart = -1f;
    
	private Vector3 currentMPAimAssistRotationAdd = Vector3.zero;

	private Vector2 aimFlinchAdd = Vector2.zero;
    
	[HideInInspector]
	public bool wasHeadshotted;
    
	public bool wasKnifed;
    
	private float mpTargetUpperBodyWeight;
    
	/// <summary>
	/// Awake sets this to 10 again, so an Inspector value does not survive.
	/// </summary>
	public byte teamNumber = 10;
    
	public byte mpRank = 255;
    
	private float originalSensitivityXBeforeMod;
    
	private float originalSensitivityYBeforeMod;
    
	private float originalAimingSensitivity;
    
	private float originalAimingSensitivityBeforeMod;
    
	/// <summary>
	/// Horizontal and vertical look limits; the vertical range defaults to -60..60.
	/// </summary>
	public float minimumX = -360f;
    
	public float maximumX = 360f;
    
	private float timeLastVisible;
    
	private float timeSinceSnapCheck = 5f;
    
	private float timeSinceLastFootstepSound = 5f;
    
	public float minimumY = -60f;
    
	public float maximumY = 60f;
    
	private float timeSinceDamaged = 10f;
    
	private float maxRecoil = 0.3f;
    
	[HideInInspector]
	public bool walking;
    
	private bool playFirstAudioSource = true;
    
	private float minSpread = 0.2f;
    
	private float spreadIncrease = 0.15f;
    
	private float maxSpread = 1.5f;
    
	private float originalMinSpread = 0.3f;
    
	private float originalSpreadIncrease = 0.2f;
    
	/// <summary>
	/// Empty rather than null, so string operations on it do not throw before a name is set.
	/// </summary>
	public string username = string.Empty;
    
	private float cameraLerpSpeed = 50f;
    
	private float gunSwayAmount = 0.3f;
    
	private float maxGunSwayAmount = 5f;
    
	private float bobbingSpeed = 20f;
    
	private float bobbingAmount = 0.25f;
    
	private Quaternion assistingAimTarget = Quaternion.identity;
    
	private Quaternion currentAssistingAimAngles = Quaternion.identity;
    
	private float movementSpeedMultiplier = 1f;
    
	private bool waitingForNewRespawnPosition;
    
	private short lastLocalHitX;
    
	private short lastLocalHitY;
    
	private short lastLocalHitZ;

	[HideInInspector]
	public int gunGameScore;
    
	private int lastSentLoadout;

	public int multiplayerNumberOfKills;
    
	public int multiplayerNumberOfDeaths;
    
	private float timeLastReloadFinished;
    
	private float mpTimeLastHurt;
    
	public float timeLastSpawned;
    
	public Animator localHumanMesh;
    
	public Animator fullLocalHumanMesh;
    
	private float currentMoveAngle;
    
	private bool privateMatch;
    
	private Transform localHumanMeshParent;
    
	private Transform fullLocalHumanMeshParent;
    
	private bool shouldDismember;
    
	private bool mpThrowingObject;

	/// <summary>
	/// Forms the prefix of every perk PlayerPrefs key, so it must hold the intended loadout before
	/// LoadPerks or PushPerksToPlayerProperties runs.
	/// </summary>
	[HideInInspector]
	public int activeLoadout;
    
	private bool teamsMode;
    
	private float timeSinceLastTick;
    
	public bool mpShooting;
    
	private float baseRecoilZ;
    
	[HideInInspector]
	public bool respawnScreenShown;
    
	private float mpTimeSinceLastPlayerTeammateKilled;
    
	private float mpTimeSinceLastPlayerTeammateHurt;
    
	private float mpTimeSinceKilledPlayer;
    
	/// <summary>
	/// Awake replaces this with a new 8-entry array, one byte per perk slot, matching the loop
	/// bounds of both perk methods.
	/// </summary>
	public byte[] perks;

	public Renderer m67FragRenderer;
    
	public Renderer flashGrenadeRenderer;
    
	public Renderer m18SmokeGrenadeRenderer;
    
	private bool firstUpdate;
    
	private bool firstUpdateAsMaster;
    
	private Camera currentHeadCam;

	[HideInInspector]
	public bool actuallyAimingDownSights;
    
	private bool actuallySprinting;
    
	private bool fullSprint;
    
	private float recoilZ;
    
	private float cameraZ;
    
	private int weaponIndexToSwitchTo;
    
	private Quaternion targetScopeTextureRotation;
    
	private float timeSinceUpdatedPing;
    
	private bool semiAutoShotQueued;

	[HideInInspector]
	public bool hasSpawnedForFirstTime;

	[HideInInspector]
	public float mTimeLiving;
    
	private Vector3 targetScopeTexturePosition;
    
	private Transform aimingTarget;
    
	private EnemyScript aimingTargetEnemyScript;
    
	private PhotonTransformView photonTransformView;
    
	private Vector3 finalCameraTransformLocalPosition;
    
	private Vector3 finalActualCameraLocalEulerAngles;
    
	private Transform lastDamagerTransform;
    
	private float timeMasterClientSwitched;
    
	private Quaternion gunRotationBeforeCam;

	[HideInInspector]
	public Transform bodyPartLastHit;

	private int killstreak;
    
	private Camera effectCamera;
    
	private int bulletsShotSinceLastTick;
    
	private Vector3 lastBulletShotPosition;
    
	private Vector3 lastBulletShotDirection;
    
	private float lastBulletShotSpread;
    
	private Vector3 deathPosition;
    
	private Vector3 lastDamagerPosition;

	[HideInInspector]
	public Vector3 lastHitPoint;

	private Vector3 originalScopeTexturePosition;
    
	private AudioSource mainAudioSource;
    
	private bool focusingOnObject;
    
	private Transform focusTransform;
    
	private Transform _transform;

	private float mFocusTimeScale;
    
	private bool rayCastHitSnap;
    
	private float timeSinceAimingDownSights;
    
	public bool suppresor;
    
	private bool pingKickedStarted;
    
	private float currentCameraUpShake;
    
	private float lastMoveAngle;
    
	private int mCurrentWeaponIndex;
    
	private float cameraRecoilZ;
    
	private float maxCameraRecoilZ;
    
	private float focusYDistance;
    
	private float timeLastDidIdleInBetween;
    
	private float timeMapChecked;
    
	private float timeSinceGettingSpawn;
    
	private Vector3 lastMovingVector;
    
	public PlayerScript aimAssistMPTarget;
    
	private float timeSinceLastServerUpdate;
    
	private float focusMovementSpeed;
    
	private Vector3 gunSway;
    
	private AudioLowPassFilter audioLowPassFilter;
    
	private AudioListener defaultAudioListener;
    
	private AudioListener focusAudioListener;
    
	private bool jumped;
    
	private int updatesSinceInit;

	[HideInInspector]
	public PlayerScript.WeaponType weaponLastDamagedFrom;
    
	private float timeSinceLastMPKill;
    
	private float mpTimeSinceHurt;
    
	private Vector2 recoilXY;
    
	private Vector3 gunRecoilRotation;
    
	private Vector3 targetGunRecoilRotation;
    
	private Vector3 lastControllerVelocity;
    
	private Vector3 controllerAcceleration;

	/// <summary>
	/// Awake overwrites this with child 0 of the player, so an Inspector assignment is discarded.
	/// </summary>
	public Transform cameraTransform;

	private AnimatorCallbacks animatorCallbacks;
    
	private Transform actualCameraTransform;
    
	private float timeSinceLastShot;
    
	private float cameraRecoilTime;

	[HideInInspector]
	public float timeDead;
    
	private float mpDeathTime;
    
	private float mpRespawnTime;
    
	private float timeSinceGrounded;
    
	public bool isTeammateSkin;
    
	private Animator grenadeAnimator;
    
	private Animator knifeArmsAnimator;
    
	private Animator knifeAnimator;
    
	private int lastSpawnedSpawnPointIndexTeamZero;
    
	private int lastSpawnedSpawnPointIndexTeamOne;
    
	private int numberOfCheckTeamNumberInvokes;
    
	private int ammoInMagLastTick;
    
	private int totalAmmoLastTick;
    
	private PlayerScript.gunStats mpCurrentGunStats;
    
	private bool isHumanMeshVisible;
    
	private float timeSinceLastPingCheck;

	[HideInInspector]
	public NameTagScript mpNameTag;

	[HideInInspector]
	public short mpCurrentPing;
    
	private float verticalJoystickAxisBefore;
    
	private bool sprintButtonPressedBefore;
    
	private bool mpDead;
    
	private bool mpActuallyReloading;
    
	private bool mpReloading;
    
	private bool isHost;

	[HideInInspector]
	public bool isMine;
    
	private float timeLastDidTrick;
    
	private float timeLastDidWeaponStab;
    
	private Vector3 lastPosition;
    
	public Vector3 movingVelocity;
    
	private short sentAimingX;
    
	private short sentAimingY;
    
	private float sentVelocity;

	[HideInInspector]
	public bool forcePosition;

	[HideInInspector]
	public Vector3 forcedPosition;

	[HideInInspector]
	public bool forcedAlive;

	public bool spawnCheckRPCSent;
    
	private bool spawnPointReceived;
    
	private bool isScopeTextureInsideScope;
    
	private Vector3 actualCameraRecoilAdd;
    
	private Vector2 sLatestAimXY;
    
	private PlayerScript.WeaponType mpWeaponKilledWith;

	[HideInInspector]
	public bool respawnPressed;
    
	private Vector3 spawnPoint;
    
	private bool aimingDownSights;
    
	private float timeSinceLastTeamBalanceCheck;

	[HideInInspector]
	public bool shouldBeAlive;

	[HideInInspector]
	public float mpTimeSinceLastActualShot;
    
	private float timeSinceCustomPropertiesChecked;
    
	private float mpTimeSinceLastAnimatedShot;
    
	private float currentGunLeftRightMovementSway;
    
	private float timeNameChangeChecked;

	[HideInInspector]
	public bool isSprintButtonPressed;

	[HideInInspector]
	public PhotonView mPhotonView;

	private bool spawnPointsFlipped;

	private PlayerScript killer;

	[HideInInspector]
	public PhotonPlayer mPhotonPlayer;

	private Vector3 mpLastMoveVelocity;

	private int masterClientID;

	private bool restartingLevel;

	private float timeLastMPAimAssistChecked;

	private float lastMoveVelocity;
    
	private BoxCollider playerCollider;

	public GameObject[] gunObjects;

	public CharacterController controller;
    
	private AudioSource gunSounds1;
    
	private AudioSource gunSounds2;
    
	private int lastDamagerID;

	/// <summary>
	/// Awake replaces this with the MeshRenderer on child 1 of the camera holder and hides it.
	/// </summary>
	public MeshRenderer scopeTexture;
    
	private Transform scopeTextureTransform;
    
	private Vector3 originalScopeTextureScale;
    
	private Vector3 originalCamPosition;
    
	private Vector3 standCamPosition;
    
	private Vector3 targetGunPosition;
    
	private GunCustomizeScript grenadeThrowScript;
    
	private GunCustomizeScript knifeScript;
    
	private TabListItem tabItem;
    
	private float rotationY;
    
	private Quaternion rotation;
    
	private bool _gunReloading;
    
	float gunRotationYToCamera;
    
	float cameraYToGunRotation;
    
	public bool shooting;
    
	private bool crouching;
    
	private bool mpCrouching;
    
	private float gunRecoilZ;
    
	private float timeSinceLastWeaponSwitch;
    
	private float timeSinceLastActualWeaponSwitch;
    
	private GunScript mpGunScript;
    
	private PlayerScript.WeaponType mpCurrentWeaponType;
    
	private CamoManager.CamoType mpCurrentCamoType;
    
	private AttachmentManager.AccessoryType mpCurrentAccessoryType;
    
	private AttachmentManager.BarrelType mpCurrentBarrelType;
    
	private AttachmentManager.SightType mpCurrentSightType;
    
	private float normalRotationX;
    
	float gunRotationX;
    
	private bool switchingWeapon;

	/// <summary>
	/// Awake overwrites this and highDepthCamera from the hierarchy, so Inspector values do not
	/// survive.
	/// </summary>
	public Camera mCamera;

	[HideInInspector]
	public Transform cameraParent;

	public Camera highDepthCamera;
    
	private string multiplayerMode;
    
	private Vector3 desiredCameraRotation;
    
	private Transform humanMeshParent;
    
	private Rigidbody humanMeshParentRigidbody;
    
	private Vector3 moveDirection;
    
	private float sLatestLeftRight;
    
	private bool mobile;
    
	private int aimingFingerID;
    
	private float timeShotLastBullet;
    
	private SkinnedMeshRenderer[] smRenderers;

	/// <summary>
	/// Health values are kept as ObscuredFloat, which stores them encoded in memory.
	/// </summary>
	private ObscuredFloat _health;

	public ObscuredFloat mpHealth;
    
	private ObscuredFloat maxHealth;
    
	private HumanReferences humanMeshReferences;
    
	private Vector3 currentMovementGunSway;
    
	private float spread;
    
	private int shotsInCurrentBurst;
    
	private bool shouldShootAfterSprint;
    
	private bool throwingGrenade;
    
	private bool throwingKnife;
    
	private bool knifing;
    
	private float currentHumanMeshAimY;

	Vector3 gunTargetEulerAngles;

	private List<int> nonApplicableFingerIDs;
    
	private bool isChamberClear;

	[HideInInspector]
	public bool clearingChamber;
    
	private AudioSource mpHumanAudioSource;
    
	private bool isGunVisible;
    
	private bool Paused;
    
	private Vector2 mouseDelta;
    
	private float timer;
    
	public NukeOverlay nuke;
    
	private bool assistingAim;
    
	private float timeSinceLastPositionUpdate;
    
	private float ySpeed;

	[HideInInspector]
	public MinimapItem mapItem;
    
	private Vector2 originalAmmoTextSizeDelta;
    
	private float originalAmmoTextFontSize;
    
	private float currentAmmoTextFontSize;
    
	private bool sprinting;
    
	private PlayerScript.gunStats[] currentGunStats;
    
	private Transform humanMesh;

	public GameObject scopeTextureBlackness;
    
	private Animator humanMeshAnimator;

	public Transform fakeCamTransform;

	public KillstreakManager.Killstreak currentKillstreak;
    
	/// <summary>
	/// False until Awake finds the client in a Photon room.
	/// </summary>
	private bool MULTIPLAYER;
    
	private bool webGL;
    
	private int numberOfPingsCounted;
    
	private float currentAvgPing;
    
    /// <summary>
    /// Fixes the starting values of the fields, caches components by hierarchy position, and reads
    /// the room settings; the hierarchy lookups throw if the prefab layout changes.
    /// </summary>
    private void Awake()
    {
        restartingLevel = false;
        mobile = true;
        webGL = false;
        weapon = PlayerScript.WeaponType.AK12;
        _transform = base.transform;
        lastDamagerID = 999;
        shouldBeAlive = true;
        mpCurrentPing = 1000;
        isGunVisible = true;
        isChamberClear = true;
        clearingChamber = false;
        mCurrentWeaponIndex = 0;
        // localHumanMesh and fullLocalHumanMesh must be assigned in the Inspector, or this throws
        // before any other setup.
        localHumanMeshParent = localHumanMesh.transform.parent;
        fullLocalHumanMeshParent = fullLocalHumanMesh.transform.parent;
        nonApplicableFingerIDs = new List<int>();
        // Expected layout: player child 0 is the camera holder, whose child 0 carries audio
        // sources, child 1 the scope quad and child 2 the main camera.
        cameraTransform = base.transform.GetChild(0);
        cameraParent = cameraTransform;
        // At least two AudioSources must sit on that object; with fewer, audioSources[1] throws
        // IndexOutOfRangeException.
        UnityEngine.AudioSource[] audioSources = cameraTransform.GetChild(0).gameObject.GetComponents<UnityEngine.AudioSource>();
        scopeTexture = cameraTransform.GetChild(1).gameObject.GetComponent<MeshRenderer>();
        scopeTexture.enabled = false;
        // scopeTextureBlackness is an Inspector reference and must be set, or this line throws.
        scopeTextureBlackness.SetActive(false);
        scopeTextureTransform = scopeTexture.transform;
        // The scope quad's starting scale and position are kept so they can be restored after
        // being changed.
        originalScopeTextureScale = scopeTextureTransform.localScale;
        originalScopeTexturePosition = scopeTextureTransform.localPosition;
        timeMasterClientSwitched = UnityEngine.Time.time;
        gunSounds1 = audioSources[0];
        gunSounds2 = audioSources[1];
        aimingFingerID = -1;
        mPhotonView = GetComponent<PhotonView>();
        photonTransformView = GetComponent<PhotonTransformView>();
        originalCamPosition = cameraTransform.localPosition;
        finalCameraTransformLocalPosition = originalCamPosition;
        // Both the original and the standing camera position start from the same local position.
        standCamPosition = cameraTransform.localPosition;
        controller = GetComponent<CharacterController>();
        // Player child 1 must hold a BoxCollider, child 3 the effect camera and child 6 the human
        // mesh parent with its Rigidbody.
        playerCollider = base.transform.GetChild(1).GetComponent<BoxCollider>();
        mCamera = base.transform.GetChild(0).GetChild(2).GetComponent<Camera>();
        highDepthCamera = mCamera.transform.GetChild(0).GetComponent<Camera>();
        actualCameraTransform = mCamera.transform;
        effectCamera = base.transform.GetChild(3).GetComponent<Camera>();
        effectCamera.enabled = false;
        humanMeshParent = base.transform.GetChild(6);
        humanMeshParentRigidbody = humanMeshParent.GetComponent<Rigidbody>();
        humanMesh = humanMeshParent.GetChild(0);
        defaultAudioListener = mCamera.GetComponent<AudioListener>();
        focusAudioListener = effectCamera.GetComponent<AudioListener>();
        // Only the main camera's listener stays enabled, because Unity warns when more than one
        // AudioListener is active.
        focusAudioListener.enabled = false;
        rotation = cameraTransform.rotation;
        MULTIPLAYER = false;
        audioLowPassFilter = mCamera.GetComponent<AudioLowPassFilter>();
        if (PhotonNetwork.inRoom)
        {
            MULTIPLAYER = true;
            // The match counts as private when the room's "password" property is a non-empty
            // string.
            privateMatch = ((string)PhotonNetwork.room.customProperties["password"]) != string.Empty;
            if (privateMatch)
            {
                // The property is unboxed as float, so it must be stored as a float; a double
                // there throws InvalidCastException. Setting Time.timeScale changes scaled time
                // for the whole game, not just this player.
                matchTimeScale = (float)PhotonNetwork.room.customProperties["timeScale"];
                UnityEngine.Time.timeScale = matchTimeScale;
            }
            dedicated = (bool)PhotonNetwork.room.customProperties["dedicated"];
        }
        // A singleplayer player inside a room removes itself and clears the global reference.
        // Destroy only takes effect at the end of the frame, so the return is what stops the rest
        // of Awake from running.
        if (isSingleplayerPlayer && MULTIPLAYER)
        {
            Destroy(base.gameObject);
            GameManager.playerScript = null;
            return;
        }
        if (MULTIPLAYER)
        {
            // The mode name decides teamsMode: Team Deathmatch, Conquest, Elimination and Gun Game
            // give true, and any other name gives false. For "Gun Game", the first test sets false
            // and the second sets true.
            this.multiplayerMode = (string)PhotonNetwork.room.customProperties["modeName"];
            if ((this.multiplayerMode == "Team Deathmatch") || (this.multiplayerMode == "Conquest"))
            {
                this.teamsMode = true;
            }
            else
            {
                this.teamsMode = false;
            }
            if ((this.multiplayerMode == "Elimination") || (this.multiplayerMode == "Gun Game"))
            {
                this.teamsMode = true;
            }
        }
        // These teammate and kill timers start at 10000 rather than 0.
        this.mpTimeSinceLastPlayerTeammateHurt = 10000f;
        this.mpTimeSinceLastPlayerTeammateKilled = 10000f;
        this.mpTimeSinceKilledPlayer = 10000f;
        // GetInt returns 0 for a missing key, so isHost is true only when "isHost" was stored as
        // exactly 1.
        this.isHost = PlayerPrefs.GetInt("isHost") == 1;
        this.teamNumber = 10;
        // The array is created before LoadPerks fills it; reversing these steps would write into
        // the wrong or a null array.
        this.perks = new byte[8];
        if (this.isSingleplayerPlayer)
        {
            // Only the singleplayer player loads perks here. nuke must be assigned in the
            // Inspector for SetAsSingleton to run.
            this.LoadPerks();
            this.nuke.SetAsSingleton();
        }
        if (PhotonNetwork.inRoom)
        {
            // Adds this object to the set that PUN sends its MonoBehaviour callback messages to,
            // so this player gets room events.
            PhotonNetwork.SendMonoMessageTargets.Add(base.gameObject);
        }
        this.timeSinceLastTeamBalanceCheck = 0f;
    }

    /// <summary>
    /// Copies the eight perk slots of the active loadout from PlayerPrefs into perks. Keys are the
    /// loadout number followed by "perk" and the slot, e.g. loadout 2, slot 3 gives "2perk3". A
    /// missing key reads as 0. The cast to byte keeps only the low 8 bits of the stored int.
    /// </summary>
    private void LoadPerks()
    {
        for (int i = 0; i < 8; i++)
        {
            PerkManager.Perk perk = (PerkManager.Perk) PlayerPrefs.GetInt(this.activeLoadout + "perk" + i);
            this.perks[i] = (byte) perk;
        }
    }

    /// <summary>
    /// Publishes the active loadout's eight perks as Photon player properties "perk0" to "perk7".
    /// It reads the same PlayerPrefs keys as LoadPerks but does not update the local perks array.
    /// mPhotonPlayer must be set before this is called.
    /// </summary>
    private void PushPerksToPlayerProperties()
    {
        // The player's own property table is changed in place and then sent as a whole by
        // SetCustomProperties.
        ExitGames.Client.Photon.Hashtable customProperties = this.mPhotonPlayer.customProperties;
        for (int i = 0; i < 8; i++)
        {
            string name = "perk" + i;
            PerkManager.Perk perk = (PerkManager.Perk) PlayerPrefs.GetInt(this.activeLoadout + "perk" + i);
            // Stored as a byte so every client reads each perk property as a byte.
            customProperties[name] = (byte) perk;
        }
        this.mPhotonPlayer.SetCustomProperties(customProperties, null, false);
    }

    /// <summary>
    /// Asks the master client to choose a spawn point for the flag picked on the respawn screen;
    /// this only sends the request and returns nothing here.
    /// </summary>
    private void GetBestSpawnPoint()
    {
        // The flag ID is cast to int before sending, so the receiving RPC must take an int
        // parameter.
        this.mPhotonView.RPC("GetBestSpawnPointForPlayer", PhotonTargets.MasterClient, new object[] { (int) RespawnScreen.singleton.flagIDToSpawnOn });
    }
}

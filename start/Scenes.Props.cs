// The map scenes' vehicles, breakable props, screen recording, and ambient and helper objects: MapProps adds them to each
// map Map() builds. Every map has the yard of props left of the spawn (each prop in line with the street, so a player who
// steps sideways shoots it), the static colliders and far details; Urban has the tank, the MRAP (a skirmish vehicle) and
// the helicopter on the square up the street with props around it; Prison has its opening cutscene, a plane flying over
// and the developer's test objects.
using System.Collections.Generic;
using Headless;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	/// <summary>The props' layer: a user layer the code never names, in the shot masks, outside the layers shots leave
	/// bullet holes on.</summary>
	public const int PropsLayer = 18;

	static int PropsMask { get { return 1 << PropsLayer; } }

	static partial void MapProps(Transform hud, GameManager game);
	static partial void MapProps(Transform hud, GameManager game)
	{
		Engine.RegisterPrefab("BrokenCrate", () => Add<MeshRenderer>("BrokenCrate").gameObject);
		PlayerScript player = game.playerCollider.GetComponent<PlayerScript>();
		Transform play = hud;
		foreach (Transform child in hud.GetComponentsInChildren<Transform>(true)) if (child.name == "Game") play = child;

		// The HUD: the get-in button and prompt, the record button (its plugin beside it).
		GraphicColorExtra getIn = Extra<Image>("GetIntoVehicleButton", play);
		getIn.gameObject.AddComponent<GetIntoVehicle>();
		getIn.gameObject.AddComponent<ButtonHide>();
		Image prompt = Add<Image>("GetIntoVehicleImage", play);
		Label("GetIntoVehicleText", prompt.transform, "GET IN");
		prompt.gameObject.AddComponent<GetIntoVehicleImage>();
		game.recordButton = Button("RecordButton", play, game.ToggleRecording).GetComponent<Image>();
		game.recordSprite = game.recordButton.sprite = Asset<Sprite>("Record");
		game.stopRecordingSprite = Asset<Sprite>("StopRecording");
		Add<UnityReplayKit>("ReplayKit");
		Add<NetworkManagerExtra>("NetworkManager");

		// The yard: a crate, a barrel, a corridor lamp and a desk lamp at eye height, each in a lane of its own, a wall behind.
		Transform yard = Obj("Yard").transform;
		yard.gameObject.AddComponent<qb_ObjectContainer>();
		Box("YardWall", yard, new Vector3(-8f, 1.5f, 12f), new Vector3(10f, 3f, 0.5f));
		Crate("Crate", yard, new Vector3(-4f, 1.5f, 8f));
		Barrel("Barrel", yard, new Vector3(-6.5f, 1.6f, 8f));
		CorridorLamp("CorridorLamp", yard, new Vector3(-9f, 1.6f, 8f));
		DeskLamp("DeskLamp", yard, new Vector3(-11.5f, 1.5f, 8f));
		foreach (float x in new[] { -4f, -6.5f, -11.5f }) Box("Stand", yard, new Vector3(x, 0.5f, 8f), new Vector3(1f, 1f, 1f));

		// The street's static colliders and details that drop out with distance.
		Box("Fence", null, new Vector3(-14f, 1f, 0f), new Vector3(0.2f, 2f, 30f)).AddComponent<FixStaticCollider>().enableCollisions = true;
		Box("Hedge", null, new Vector3(14f, 0.5f, -10f), new Vector3(1f, 1f, 10f)).AddComponent<FixStaticCollider>();
		// What watches the scene's own player's camera is left out of a multiplayer room, where that player removes itself.
		if (PhotonNetwork.inRoom) return;
		foreach (var (name, z) in new[] { ("Litter", 10f), ("DistantLitter", 60f) })
		{
			MeshRenderer litter = Add<MeshRenderer>(name);
			litter.transform.position = new Vector3(-1f, 0f, z);
			litter.gameObject.AddComponent<QT_DistanceDropout>().CustomCamera = player.mCamera;
		}

		if (Engine.activeScene.name == "Urban") Square();
		if (Engine.activeScene.name == "Prison") PrisonExtras(player, play);
	}

	// ---- the props ----

	static GameObject Prop(string name, Transform parent, Vector3 position, Vector3 size, string tag)
	{
		GameObject go = Box(name, parent, position, size, "Default", tag);
		go.layer = PropsLayer;
		go.AddComponent<AudioSource>();
		return go;
	}

	static destruction Crate(string name, Transform parent, Vector3 position)
	{
		GameObject crate = Prop(name, parent, position, Vector3.one, "Pickup");
		Add<MeshRenderer>("Model", crate.transform);
		destruction breakable = crate.AddComponent<destruction>();
		breakable.destroyedVersion = Engine.Prefab("BrokenCrate");
		return breakable;
	}

	static MetalBarrel Barrel(string name, Transform parent, Vector3 position)
	{
		GameObject barrel = Prop(name, parent, position, new Vector3(0.8f, 1.2f, 0.8f), "Pickup");
		MetalBarrel script = barrel.AddComponent<MetalBarrel>();
		script.wholeModel = Add<MeshRenderer>("Whole", barrel.transform).gameObject;
		script.crushedModel = Add<MeshRenderer>("Crushed", barrel.transform, false).gameObject;
		return script;
	}

	static CorridorLamp CorridorLamp(string name, Transform parent, Vector3 position)
	{
		GameObject lamp = Prop(name, parent, position, new Vector3(1.2f, 0.4f, 0.4f), "Lamp");
		lamp.AddComponent<Rigidbody>().isKinematic = true;
		CorridorLamp script = lamp.AddComponent<CorridorLamp>();
		script.bulb = Add<MeshRenderer>("Bulb", lamp.transform);
		script.bulb.sharedMaterial = new Material(Shader.Find("Lamp")) { name = "BulbLit" };
		script.brokenBulbMaterial = new Material(Shader.Find("Lamp")) { name = "BulbBroken" };
		for (int i = 0; i < 2; i++) Add<Light>("Light" + i, lamp.transform).transform.localPosition = new Vector3(i - 0.5f, -0.3f, 0f);
		return script;
	}

	static DeskLamp DeskLamp(string name, Transform parent, Vector3 position)
	{
		GameObject lamp = Prop(name, parent, position, new Vector3(0.4f, 1f, 0.4f), "Lamp");
		lamp.AddComponent<Rigidbody>().isKinematic = true;
		DeskLamp script = lamp.AddComponent<DeskLamp>();
		script.lampLight = Add<Light>("Light", lamp.transform);
		return script;
	}

	// ---- Urban's square: the vehicles and the helicopter ----

	/// <summary>A drivable vehicle as DrivableTank and DrivableMRAP read it: the turret at child 0 (its muzzle's effects
	/// at the muzzle's child 0: the flash light, then the flash), the hull at 1, the damage smoke at 2. Its place is the
	/// ground under it, where its body of that mass rests.</summary>
	static GameObject Vehicle(string name, string tag, Vector3 position, Vector3 size, float mass, out Transform muzzle)
	{
		GameObject vehicle = Box(name, null, position, size, "Tank", tag);
		vehicle.GetComponent<BoxCollider>().center = new Vector3(0f, size.y * 0.5f, 0f);
		vehicle.AddComponent<Rigidbody>().mass = mass;
		vehicle.AddComponent<AudioSource>();
		GameObject turret = Obj("Turret", vehicle.transform);
		turret.transform.localPosition = new Vector3(0f, size.y, 0f);
		turret.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
		turret.AddComponent<AudioSource>();
		muzzle = Add<ParticleSystem>("MuzzlePoint", turret.transform).transform;
		muzzle.localPosition = new Vector3(0f, 0.3f, -size.z * 0.5f - 0.5f);
		Transform effects = Obj("MuzzleEffects", muzzle).transform;
		Add<Light>("MuzzleFlashLight", effects);
		Add<MeshRenderer>("MuzzleFlash", effects);
		Add<MeshRenderer>("Hull", vehicle.transform);
		Add<ParticleSystem>("DamageSmoke", vehicle.transform);
		return vehicle;
	}

	static void Square()
	{
		int ground = Mask("Default", "Terrain");
		DrivableTank tank = Vehicle("Tank", "Tank", new Vector3(9f, 0f, 2f), new Vector3(3f, 2f, 6f), 40000f, out Transform tankMuzzle).AddComponent<DrivableTank>();
		tank.groundMask = ground;
		tank.muzzlePoint = tankMuzzle;
		DrivableMRAP mrap = Vehicle("MRAP", "MRAP", new Vector3(-12f, 0f, -4f), new Vector3(2.5f, 2.5f, 5.5f), 14000f, out Transform mrapMuzzle).AddComponent<DrivableMRAP>();
		mrap.groundMask = ground;
		mrap.muzzlePoint = mrapMuzzle;
		mrap.onlyInSkirmish = true;

		GameObject helicopter = Box("Helicopter", null, new Vector3(9f, 2f, 36f), new Vector3(3f, 2.5f, 8f), "Default", "EnemyHelicopter");
		Rigidbody airframe = helicopter.AddComponent<Rigidbody>();
		airframe.isKinematic = true;
		airframe.mass = 4000f;
		EnemyVehicle enemy = helicopter.AddComponent<EnemyVehicle>();
		enemy.damageSmoke = Add<ParticleSystem>("Smoke", helicopter.transform);
		Crate("SquareCrate", null, new Vector3(7f, 0.5f, 31f));
		Barrel("SquareBarrel", null, new Vector3(11f, 0.5f, 31f));
		DeskLamp("GuardPostLamp", null, new Vector3(6.5f, 1f, 33f));
		Box("Kiosk", null, new Vector3(12.5f, 1f, 33f), new Vector3(1f, 2f, 1f), "Destructible").AddComponent<FracturedChunk>();
	}

	// ---- Prison: the opening cutscene and the developer's test objects ----

	static void PrisonExtras(PlayerScript player, Transform play)
	{
		// A plane over the prison every half minute.
		VehicleFlyby flyby = Add<VehicleFlyby>("Flyby");
		flyby.gameObject.AddComponent<AudioSource>();
		flyby.gameObject.AddComponent<Rigidbody>().isKinematic = true;
		Add<MeshRenderer>("Fuselage", flyby.transform).enabled = false;
		flyby.blade = Add<MeshRenderer>("Blade", flyby.transform).transform;
		flyby.blade.GetComponent<MeshRenderer>().enabled = false;
		flyby.timeBetweenFlybys = 30f;

		Camera cutscene = Add<Camera>("CutsceneCamera");
		cutscene.transform.position = new Vector3(0f, 6f, -8f);
		cutscene.transform.rotation = Quaternion.Euler(20f, 0f, 0f);
		cutscene.gameObject.AddComponent<CutsceneCamera>().playerCamera = player.mCamera;
		cutscene.gameObject.AddComponent<CameraPan>();

		GameObject warden = Obj("Warden");
		HowManyTris tris = warden.AddComponent<HowManyTris>();
		tris.skinnedMesh = true;
		warden.AddComponent<SkinnedMeshRenderer>().sharedMesh = Quad("WardenMesh", 2);
		GameObject cell = Obj("CellDoor");
		cell.AddComponent<MeshFilter>().mesh = Quad("CellDoorMesh", 6);
		cell.AddComponent<HowManyTris>();

		// A prisoner of two skinned parts, combined into one renderer.
		GameObject prisoner = Obj("Prisoner");
		prisoner.transform.position = new Vector3(4f, 0f, -6f);
		foreach (string part in new[] { "Head", "Body" })
		{
			SkinnedMeshRenderer smr = Add<SkinnedMeshRenderer>(part, prisoner.transform);
			smr.sharedMesh = Quad(part + "Mesh", 2);
			smr.material = new Material(Shader.Find("Skin")) { mainTexture = new Texture2D(64, 64) };
			smr.bones = new[] { Obj(part + "Bone", prisoner.transform).transform };
		}
		prisoner.AddComponent<SkinnedMeshCombiner>();

		GameObject range = Obj("AdsTest");
		range.transform.position = new Vector3(0f, 1.6f, -40f);
		AdsTest ads = range.AddComponent<AdsTest>();
		ads.cam = Add<Camera>("AdsCamera", range.transform);
		ads.gunTransform = Obj("AdsGun", range.transform).transform;
		ads.gunTransform.localPosition = new Vector3(0.3f, -0.3f, 0.5f);
		ads.aimGunPos = range.transform.position + new Vector3(0f, -0.2f, 0.4f);
		Add<FindObjectsOfComponent>("FindObjectsOfComponent");
		Add<PerformanceTest>("PerformanceTest");
		Add<LoadSceneButton>("LoadSceneButton", play).gameObject.AddComponent<Image>();
		Add<MatchMakerButton>("MatchMakerButton", play, false);
	}

	/// <summary>A mesh of that many quads (two triangles each), textured and weighted to bone 0.</summary>
	static Mesh Quad(string name, int quads)
	{
		var vertices = new List<Vector3>();
		var uv = new List<Vector2>();
		var triangles = new List<int>();
		for (int q = 0; q < quads; q++)
		{
			int start = vertices.Count;
			vertices.AddRange(new[] { new Vector3(q, 0f, 0f), new Vector3(q + 1, 0f, 0f), new Vector3(q, 1f, 0f), new Vector3(q + 1, 1f, 0f) });
			uv.AddRange(new[] { new Vector2(0f, 0f), new Vector2(1f, 0f), new Vector2(0f, 1f), new Vector2(1f, 1f) });
			triangles.AddRange(new[] { start, start + 2, start + 1, start + 2, start + 3, start + 1 });
		}
		var mesh = new Mesh { name = name, vertices = vertices.ToArray(), uv = uv.ToArray(), triangles = triangles.ToArray() };
		mesh.boneWeights = new BoneWeight[vertices.Count];
		return mesh;
	}
}

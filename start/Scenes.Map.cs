// The map scenes' common part: a campaign level, a skirmish map and a multiplayer map are the same scenes (the game tells
// them apart by its prefs and by PhotonNetwork.inRoom). Map() builds what every map has: the managers, the pools'
// prefabs, the ground, cover points and spawn, the singleplayer player and the HUD; PlayerBody() is the player's body,
// also the multiplayer prefab "PlayerBody". MatchObjects adds the multiplayer-only objects (Scenes.Match.cs).
using System;
using System.Collections.Generic;
using System.Reflection;
using Headless;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;

public static partial class Scenes
{
	// The layers the game names (LayerMask.NameToLayer), as masks.
	static int Mask(params string[] layers)
	{
		// Each name sets the bit at its layer's index, and OR-ing repeats changes nothing. For
		// example, layers 0 and 8 give 1 | 256 = 257. With no names the mask stays 0, which hits
		// nothing.
		int mask = 0;
		foreach (string layer in layers) mask |= 1 << LayerMask.NameToLayer(layer);
		return mask;
	}

	/// <summary>
	/// Four named layers plus PropsMask together count as level geometry. The three shot masks
	/// below all start from this one and add only the bodies each side may hit.
	/// </summary>
	public static int GeometryMask { get { return Mask("Default", "Terrain", "Destructible", "EnvironmentLightup") | PropsMask; } }

	/// <summary>What the player's bullets and aim rays stop at: geometry, enemies and other players' bodies.</summary>
	public static int PlayerShotMask { get { return GeometryMask | Mask("Enemy", "EnemyPlayer"); } }

	/// <summary>The player's own body and the allies are on the Player layer: enemies' bullets stop at them.</summary>
	public static int EnemyShotMask { get { return GeometryMask | Mask("Player"); } }

	/// <summary>
	/// Allies' bullets stop at geometry and the Enemy layer only. They pass through the Player
	/// layer, so they go through the player and through other allies' bodies.
	/// </summary>
	public static int AllyShotMask { get { return GeometryMask | Mask("Enemy"); } }

	// An asset Unity would load from the project (a clip, a sprite): their constructors are the engine's own.
	static T Asset<T>(string name) where T : UnityEngine.Object
	{
		// The true argument lets Activator use a non-public parameterless constructor as well as a
		// public one. Each call makes a new, empty asset that carries only its name.
		var asset = (T)Activator.CreateInstance(typeof(T), true);
		asset.name = name;
		return asset;
	}

	static Sprite[] Sprites(int count)
	{
		var sprites = new Sprite[count];
		// Sprites are named Sprite0 to Sprite(count - 1). A count of 0 gives an empty array.
		for (int i = 0; i < count; i++) sprites[i] = Asset<Sprite>("Sprite" + i);
		return sprites;
	}

	// The clips a script plays at random from its arrays: each array the scene left empty gets one.
	static void Sounds(Component script)
	{
		// Only public instance fields typed exactly AudioClip[] are looked at. An array the scene
		// already filled is left as it is. A null or empty one gets a single clip named after the
		// field, so every random pick finds something to play.
		foreach (FieldInfo f in script.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
			if (f.FieldType == typeof(AudioClip[]) && (f.GetValue(script) == null || ((AudioClip[])f.GetValue(script)).Length == 0))
				f.SetValue(script, new[] { Asset<AudioClip>(f.Name) });
	}

	/// <summary>A HUD graphic with the GraphicColorExtra the game drives it through.</summary>
	public static GraphicColorExtra Extra<T>(string name, Transform parent, string text = null, bool active = true) where T : Graphic
	{
		// The GraphicColorExtra goes on the same object as the graphic, and its graphic field
		// points at it. Callers reach the graphic, its object and its rectTransform through the
		// returned extra.
		GameObject go = Obj(name, parent, active);
		T graphic = go.AddComponent<T>();
		// The text is only set when T turned out to be Text and a string was passed. For an Image
		// the argument is ignored.
		if (graphic is Text label && text != null) label.text = text;
		GraphicColorExtra extra = go.AddComponent<GraphicColorExtra>();
		extra.graphic = graphic;
		return extra;
	}

	static GameObject Box(string name, Transform parent, Vector3 position, Vector3 size, string layer = "Default", string tag = "Untagged")
	{
		// The position is local to the parent. The collider's size is in the object's own space,
		// with its center at the object's origin.
		GameObject go = Obj(name, parent);
		go.transform.localPosition = position;
		go.AddComponent<BoxCollider>().size = size;
		go.layer = LayerMask.NameToLayer(layer);
		go.tag = tag;
		return go;
	}

	// ---- a human body: the bones HumanReferences lists, with hit colliders named as the bullets read them ----

	/// <summary>A body of the eleven bones HumanReferences lists (hips to head), a skinned mesh and a right hand; each
	/// limb that can come off has a "...Dismember" sibling with its blood. Colliders on the bones when layer is given.</summary>
	public static HumanReferences Human(Transform parent, string name, string layer = null, string tag = "Untagged", bool rigidbodies = false)
	{
		// The bones nest as a chain, so each local offset adds to its parent's. Hips sit at 0.95,
		// the spine at 0.95 + 0.35 = 1.3 and the head at 1.3 + 0.42 = 1.72 above the root. Each
		// knee ends at 0.95 - 0.25 - 0.45 = 0.25.
		GameObject root = Obj(name, parent);
		Add<SkinnedMeshRenderer>("Mesh", root.transform);
		// The local function reads the outer layer, tag and rigidbodies arguments, so every bone
		// of one body gets the same collider layer, tag and Rigidbody choice.
		Transform Bone(string bone, Transform under, Vector3 at, Vector3 size, bool dismember = false)
		{
			GameObject go = Obj(bone, under);
			go.transform.localPosition = at;
			if (layer != null)
			{
				// The head always gets a sphere of radius 0.13, so the size passed for it
				// (Vector3.one) is never used.
				if (bone == "Head") go.AddComponent<SphereCollider>().radius = 0.13f;
				else go.AddComponent<BoxCollider>().size = size;
				go.layer = LayerMask.NameToLayer(layer);
				go.tag = tag;
			}
			if (rigidbodies) go.AddComponent<Rigidbody>();
			if (dismember)
			{
				// The blood object is a sibling of the bone, under the same parent, placed at the
				// same spot, and it starts inactive. Five limbs get one: both knees, both forearms
				// and the head.
				GameObject blood = Obj(bone + "Dismember", under, false);
				blood.transform.localPosition = at;
				Add<ParticleSystem>("Blood", blood.transform);
				blood.AddComponent<DismemberedBloodEffects>();
			}
			return go.transform;
		}
		HumanReferences h = root.AddComponent<HumanReferences>();
		h.tHips = Bone("Hips", root.transform, new Vector3(0f, 0.95f, 0f), new Vector3(0.35f, 0.2f, 0.22f));
		h.tLeftThigh = Bone("LeftThigh", h.tHips, new Vector3(-0.1f, -0.25f, 0f), new Vector3(0.15f, 0.4f, 0.15f));
		h.tLeftKnee = Bone("LeftKnee", h.tLeftThigh, new Vector3(0f, -0.45f, 0f), new Vector3(0.12f, 0.45f, 0.12f), true);
		h.tRightThigh = Bone("RightThigh", h.tHips, new Vector3(0.1f, -0.25f, 0f), new Vector3(0.15f, 0.4f, 0.15f));
		h.tRightKnee = Bone("RightKnee", h.tRightThigh, new Vector3(0f, -0.45f, 0f), new Vector3(0.12f, 0.45f, 0.12f), true);
		h.tMiddleSpine = Bone("Spine", h.tHips, new Vector3(0f, 0.35f, 0f), new Vector3(0.4f, 0.6f, 0.25f));
		h.tLeftArm = Bone("LeftArm", h.tMiddleSpine, new Vector3(-0.28f, 0.15f, 0f), new Vector3(0.1f, 0.3f, 0.1f));
		h.tLeftForeArm = Bone("LeftForeArm", h.tLeftArm, new Vector3(0f, -0.3f, 0f), new Vector3(0.08f, 0.3f, 0.08f), true);
		h.tRightArm = Bone("RightArm", h.tMiddleSpine, new Vector3(0.28f, 0.15f, 0f), new Vector3(0.1f, 0.3f, 0.1f));
		// The right arm holds the gun forward at chest height.
		h.tRightForeArm = Bone("RightForeArm", h.tRightArm, new Vector3(0f, -0.1f, 0.25f), new Vector3(0.08f, 0.08f, 0.3f), true);
		h.tHead = Bone("Head", h.tMiddleSpine, new Vector3(0f, 0.42f, 0f), Vector3.one, true);
		h.head = h.tHead;
		h.headCam = Obj("HeadCam", h.tHead).transform;
		h.rightHand = Obj("RightHand", h.tRightForeArm).transform;
		h.rightHand.localPosition = new Vector3(0f, 0f, 0.2f);
		// With no layer given, no bone gets a collider. Both collider references then find
		// nothing, as for the full local mesh that PlayerBody builds without a layer.
		h.headCollider = h.tHead.GetComponent<Collider>();
		h.mainCollider = h.tMiddleSpine.GetComponent<Collider>();
		return h;
	}

	// ---- the player's body ----

	/// <summary>A first-person gun: the muzzle-flash light at child 0, the flash at 1, the muzzle at 2, the ejection port at 3.</summary>
	static GameObject FirstPersonGun(string name, Transform parent)
	{
		// Children are added in the order the summary's indices state, with the Arms animator
		// after them at child 4. Code elsewhere reads them by index, so inserting a child before
		// these shifts them.
		GameObject gun = Obj(name, parent);
		Add<Light>("MuzzleFlashLight", gun.transform);
		GameObject flash = Obj("MuzzleFlash", gun.transform);
		Add<MeshRenderer>("Flash", flash.transform);
		Obj("MuzzlePoint", gun.transform).transform.localPosition = new Vector3(0f, 0f, 0.6f);
		Obj("EjectionPoint", gun.transform);
		Add<Animator>("Arms", gun.transform);
		GunCustomizeScript customize = gun.AddComponent<GunCustomizeScript>();
		// Only the flash's renderer is listed. It sits one level down, under MuzzleFlash at child
		// 1.
		customize.gunRenderers = new Renderer[] { flash.GetComponentInChildren<MeshRenderer>() };
		return gun;
	}

	// The guns in the order PlayerScript.Start sets them up (M320DART shares the M320's object, so index 16 is the MCS870).
	static readonly string[] playerGuns = {
		"AK12", "RPG7", "MP412REX", "FAMAS", "Saiga12K", "M40A5", "SCARH", "MPX", "M4A1", "MG4", "Compact45",
		"ButterflyKnife", "SRR61", "ASVAL", "G18", "M320", "MCS870" };

	/// <summary>The player's body: camera rig at child 0 (gun sounds, scope, main camera), box collider at 1, local arms at
	/// 2, effect camera at 3, full local mesh at 4, human mesh parent at 6 (third-person mesh and name tag).</summary>
	public static GameObject PlayerBody()
	{
		// The object is built at the scene root, and its child order (0 to 6 in the summary) is
		// what indexed lookups depend on. New children belong after HumanMeshParent.
		GameObject body = Obj("Player");
		body.tag = "Player";
		body.layer = LayerMask.NameToLayer("Player");
		CharacterController controller = body.AddComponent<CharacterController>();
		// The capsule is 1.7 tall, centered 0.7 below the origin, so it spans y -1.55 to 0.15. Map
		// places the body at y 1.6, which puts its bottom at 0.05, just above the ground's top at
		// 0.
		controller.height = 1.7f;
		controller.center = new Vector3(0f, -0.7f, 0f);
		controller.radius = 0.4f;
		body.AddComponent<PhotonView>();
		body.AddComponent<PhotonTransformView>();
		body.AddComponent<AudioSource>();

		// 0: the camera rig
		GameObject rig = Obj("CameraRig", body.transform);
		rig.AddComponent<AudioSource>();
		rig.AddComponent<ShakeCamera>();
		GameObject gunSounds = Obj("GunSounds", rig.transform);
		gunSounds.AddComponent<AudioSource>();
		// GunSounds carries two AudioSources, so two gun sounds can play at once.
		gunSounds.AddComponent<AudioSource>();
		Add<MeshRenderer>("ScopeTexture", rig.transform).transform.localPosition = new Vector3(0f, 0f, 0.3f);
		Camera main = Add<Camera>("MainCamera", rig.transform);
		main.gameObject.AddComponent<AudioListener>();
		main.gameObject.AddComponent<AudioLowPassFilter>();
		main.gameObject.AddComponent<GUILayer>();
		main.gameObject.AddComponent<FlareLayer>();
		Add<Camera>("HighDepthCamera", main.transform);

		// 1: the box collider bullets hit
		GameObject hitBox = Box("PlayerCollider", body.transform, new Vector3(0f, -0.7f, 0f), new Vector3(0.6f, 1.7f, 0.6f), "Player", "Player");
		// The Rigidbody is kinematic with no gravity, so physics never moves the box. It follows
		// the body as the controller moves it.
		Rigidbody hitBody = hitBox.AddComponent<Rigidbody>();
		hitBody.isKinematic = true;
		hitBody.useGravity = false;

		// 2: the local arms' mesh; 3: the effect camera; 4: the full local mesh; 5: the grenade and knife arms
		Animator local = Add<Animator>("LocalHumanMesh", Obj("LocalHumanMeshParent", body.transform).transform);
		Camera effect = Add<Camera>("EffectCamera", body.transform);
		effect.gameObject.AddComponent<AudioListener>();
		HumanReferences full = Human(Obj("FullLocalHumanMeshParent", body.transform).transform, "FullLocalHumanMesh");
		Animator fullAnimator = full.gameObject.AddComponent<Animator>();
		Transform arms = Obj("Arms", body.transform).transform;

		// 6: the third-person mesh others see, with its name tag
		GameObject meshParent = Obj("HumanMeshParent", body.transform);
		// This kinematic Rigidbody on the mesh parent groups the bone colliders below it under one
		// body that physics does not drive.
		Rigidbody meshBody = meshParent.AddComponent<Rigidbody>();
		meshBody.isKinematic = true;
		meshBody.useGravity = false;
		// The third-person mesh's bones are on EnemyPlayer, which PlayerShotMask includes, so
		// other players' shots hit them. They are tagged Player.
		HumanReferences human = Human(meshParent.transform, "HumanMesh", "EnemyPlayer", "Player");
		human.gameObject.AddComponent<Animator>();
		human.gameObject.AddComponent<AudioSource>();
		// Only bones carry colliders; the inactive Dismember blood objects have none. Each bone is
		// given exactly one damage type here.
		foreach (Collider part in human.GetComponentsInChildren<Collider>())
		{
			PlayerscriptReference reference = part.gameObject.AddComponent<PlayerscriptReference>();
			// The head is matched by transform. Legs are matched by name, so LeftThigh,
			// RightThigh, LeftKnee and RightKnee all count as Leg, and the spine, hips and arms
			// fall to Normal.
			reference.damageType = part.transform == human.tHead ? PlayerscriptReference.BodyPartDamageType.Head
				: part.name.Contains("Thigh") || part.name.Contains("Knee") ? PlayerscriptReference.BodyPartDamageType.Leg
				: PlayerscriptReference.BodyPartDamageType.Normal;
		}
		GameObject tag = Obj("NameTag", meshParent.transform);
		NameTagScript nameTag = tag.AddComponent<NameTagScript>();

		PlayerScript player = body.AddComponent<PlayerScript>();
		player.mCamera = main;
		// HighDepthCamera was the first child added under the main camera, and everything added
		// under it later comes after, so index 0 still finds it.
		player.highDepthCamera = main.transform.GetChild(0).GetComponent<Camera>();
		player.localHumanMesh = local;
		player.fullLocalHumanMesh = fullAnimator;
		// Both animated meshes get callbacks pointing at the same PlayerScript, so events from
		// either animator reach one script.
		AnimatorCallbacks callbacks = full.gameObject.AddComponent<AnimatorCallbacks>();
		callbacks.playerScript = player;
		AnimatorCallbacks humanCallbacks = human.gameObject.AddComponent<AnimatorCallbacks>();
		humanCallbacks.playerScript = player;
		// This runs after the loop above has added a PlayerscriptReference to every bone collider,
		// so each hit on a bone leads back to this player.
		foreach (PlayerscriptReference reference in human.GetComponentsInChildren<PlayerscriptReference>()) reference.playerScript = player;
		player.aimMask = PlayerShotMask;
		player.sightAreaMask = Mask("Highlight");
		player.scopeTextureBlackness = Obj("ScopeBlackness", main.transform, false);
		player.nuke = Add<NukeOverlay>("Nuke", main.transform);
		player.nuke.gameObject.AddComponent<MeshRenderer>();
		var guns = new List<GameObject>();
		// The guns become children of the main camera in the order of playerGuns, so gunObjects[i]
		// matches playerGuns[i].
		foreach (string gun in playerGuns) guns.Add(FirstPersonGun(gun, main.transform));
		// The RPG's rocket: the renderer at child 1's child 3.
		Transform launcher = guns[1].transform.GetChild(1);
		for (int i = 0; i < 2; i++) Obj("Part" + i, launcher);
		Add<MeshRenderer>("Rocket", launcher);
		player.gunObjects = guns.ToArray();
		GameObject grenadeArms = Obj("GrenadeArms", arms);
		Add<Animator>("Animator", grenadeArms.transform);
		grenadeArms.AddComponent<GunCustomizeScript>();
		player.grenadeThrowModel = grenadeArms;
		GameObject knifeArms = Obj("KnifeArms", arms);
		Animator knife = Add<Animator>("Knife", knifeArms.transform);
		Animator knifeAnimator = Add<Animator>("Animator", knifeArms.transform);
		knifeArms.AddComponent<GunCustomizeScript>();
		// The throw clip lets the knife go partway through.
		knifeAnimator.gameObject.AddComponent<KnifeArms>().knifeAnimationTransform = knife.transform;
		// Unity sends animation events to scripts on the animator's own object, which is why
		// KnifeArms sits beside this Animator rather than on the Knife.
		knifeAnimator.AddClipEvent("Throw", 0.35f, "SpawnKnife");
		player.knifeArmsModel = knifeArms;
		// guns[0] is AK12, and child 2 of every first-person gun is its MuzzlePoint.
		player.muzzlePoint = guns[0].transform.GetChild(2);
		CombatBody(body);
		return body;
	}

	// ---- the prefabs the map's scripts instantiate ----

	static GameObject Prefab(string name, params Type[] components)
	{
		// Each Type in components is added once per listing, so a type listed twice gets two
		// components, as the two AudioSources of ThirdPersonWeapon do.
		GameObject go = Obj(name);
		foreach (Type t in components) go.AddComponent(t);
		return go;
	}

	static GameObject Decay(string name, bool shell = false)
	{
		// Every decaying prefab has a Model child with a renderer. Only shells also get a
		// Rigidbody, so only they are moved by physics.
		GameObject go = Prefab(name, typeof(DecayScript));
		Add<MeshRenderer>("Model", go.transform);
		go.GetComponent<DecayScript>().isShell = shell;
		if (shell) go.AddComponent<Rigidbody>();
		return go;
	}

	static GameObject Ragdoll(string name)
	{
		// A null parent leaves the ragdoll at the root. Every bone gets a collider on Default,
		// tagged Untagged, plus its own Rigidbody.
		GameObject go = Human(null, name, "Default", "Untagged", true).gameObject;
		go.AddComponent<AudioSource>();
		// Blood splatters from the ragdoll are cast against the same geometry mask that stops
		// bullets.
		go.AddComponent<EnemyRagdollScript>().bloodSplatterRaycastMask = GeometryMask;
		return go;
	}

	/// <summary>The third-person gun others hold and that lies on the ground when dropped: one model per weapon type,
	/// each with its muzzle (flash at the muzzle's child 0, light at child 1).</summary>
	static GameObject ThirdPersonWeapon()
	{
		// Listing AudioSource twice gives the weapon two separate sources.
		GameObject go = Prefab("ThirdPersonWeapon", typeof(Rigidbody), typeof(AudioSource), typeof(AudioSource));
		// The collider it lies on the ground with (off while held).
		BoxCollider box = go.AddComponent<BoxCollider>();
		// The box is 0.8 long along z, the gun's length, and 0.1 by 0.2 across. It stays off until
		// something enables it.
		box.size = new Vector3(0.1f, 0.2f, 0.8f);
		box.enabled = false;
		go.layer = LayerMask.NameToLayer("Ignore Raycast");
		GunScript gun = go.AddComponent<GunScript>();
		gun.canPickUp = true;
		gun.muzzleFlashParent = Obj("MuzzleFlashParent", go.transform).transform;
		for (int i = 0; i < 3; i++) Add<ParticleSystem>("Flash" + i, gun.muzzleFlashParent);
		// All three Flash particle systems are picked up here. MuzzleFlashParent has none of its
		// own, so the array holds exactly Flash0, Flash1 and Flash2.
		gun.muzzleFlashParticleSystems = gun.muzzleFlashParent.GetComponentsInChildren<ParticleSystem>();
		Transform smoke = Obj("Smoke", go.transform).transform;
		gun.smokeShootParticles = new[] { Add<ParticleSystem>("Smoke0", smoke), Add<ParticleSystem>("Smoke1", smoke) };
		// The holding hand, hidden once the gun is dropped.
		Obj("Hand", go.transform);
		// Each public GunScript field typed GunCustomizeScript gets its own child model named
		// after the field. Reflection returns fields in no guaranteed order, so the models'
		// sibling order is not fixed. Inside each model, Flash is child 0 of Muzzle and Light is
		// child 1.
		foreach (FieldInfo f in typeof(GunScript).GetFields())
			if (f.FieldType == typeof(GunCustomizeScript))
			{
				GameObject model = Obj(f.Name, go.transform);
				Transform muzzle = Obj("Muzzle", model.transform).transform;
				Obj("Flash", muzzle);
				Add<Light>("Light", muzzle);
				f.SetValue(gun, model.AddComponent<GunCustomizeScript>());
			}
		return go;
	}

	/// <summary>A soldier of the campaign or skirmish: the body's parts carry the hit colliders (tagged for the bullets,
	/// each pointing at its script), the root a trigger for explosions and the sight of others.</summary>
	static GameObject Soldier(string name, bool ally, float health)
	{
		GameObject go = Obj(name);
		// The tag picks the side: Ally for allies and Enemy for enemies. It is passed on to every
		// bone below.
		go.tag = ally ? "Ally" : "Enemy";
		// Its reach is a trigger, and rays hit triggers: it stays off the shots' layers
		go.layer = LayerMask.NameToLayer("Ignore Raycast");
		// The capsule runs from y 0 to 1.8 at the root. As a trigger it never blocks movement.
		CapsuleCollider reach = go.AddComponent<CapsuleCollider>();
		reach.isTrigger = true;
		reach.height = 1.8f;
		reach.radius = 0.4f;
		reach.center = new Vector3(0f, 0.9f, 0f);
		go.AddComponent<NavMeshAgent>();
		go.AddComponent<AudioSource>();
		// Allies' bones go on the Player layer, which enemy bullets stop at. Enemies' bones go on
		// the Enemy layer, which player and ally bullets stop at.
		HumanReferences body = Human(go.transform, "Body", ally ? "Player" : "Enemy", go.tag);
		body.gameObject.AddComponent<Animator>();
		if (ally)
		{
			AllyScript script = go.AddComponent<AllyScript>();
			script.health = health;
			// Every bone collider gets a body-part script pointing at this soldier's AllyScript,
			// so a hit on any bone reaches its health.
			foreach (Collider part in body.GetComponentsInChildren<Collider>()) part.gameObject.AddComponent<AllyBodyPartScript>().allyScript = script;
		}
		else
		{
			EnemyScript script = go.AddComponent<EnemyScript>();
			script.health = health;
			// The same wiring for enemies: each bone collider leads back to this one EnemyScript.
			foreach (Collider part in body.GetComponentsInChildren<Collider>()) part.gameObject.AddComponent<EnemyBodyPartScript>().enemyScript = script;
		}
		return go;
	}

	static GameObject EnemyGun(string name)
	{
		GameObject go = Obj(name);
		// The muzzle sits 0.6 forward and 0.05 up from the gun's origin.
		Obj("Muzzle", go.transform).transform.localPosition = new Vector3(0f, 0.05f, 0.6f);
		return go;
	}

	/// <summary>The prefabs of the map scenes, built once each as the project holds them.</summary>
	static void RegisterMapPrefabs()
	{
		// Registration passes factories, not objects. PlayerBody is handed over as a method, so
		// each build of the PlayerBody prefab makes a fresh body through the same code Map uses
		// for the scene's own player.
		Engine.RegisterPrefab("PlayerBody", PlayerBody);
		Engine.RegisterPrefab("RaycastBullet", () =>
		{
			GameObject go = Prefab("RaycastBullet", typeof(TrailRenderer), typeof(AudioSource), typeof(ParticleSystem));
			Add<MeshRenderer>("Capsule", go.transform);
			Obj("BulletModel", go.transform);
			Obj("CameraTarget", go.transform);
			Add<ParticleSystem>("SmokeTrail", go.transform);
			RaycastBulletScript bullet = go.AddComponent<RaycastBulletScript>();
			// One bullet prefab carries all three masks. The bullet picks the one for whoever
			// fired it, and decals land only on geometry.
			bullet.playerBulletMask = PlayerShotMask;
			bullet.enemyBulletMask = EnemyShotMask;
			bullet.allyBulletMask = AllyShotMask;
			bullet.decalMask = GeometryMask;
			return go;
		});
		Engine.RegisterPrefab("Particles", () => Prefab("Particles", typeof(ParticleSystem)));
		Engine.RegisterPrefab("Explosion", () =>
		{
			GameObject go = Prefab("Explosion");
			Add<ParticleSystem>("Fire", go.transform);
			return go;
		});
		Engine.RegisterPrefab("BloodSplatter", () => Decay("BloodSplatter"));
		Engine.RegisterPrefab("Shell", () => Decay("Shell", true));
		Engine.RegisterPrefab("Magazine", () => Decay("Magazine"));
		// Since C# 5 each foreach pass has its own effect variable, so each lambda registers and
		// names its own effect rather than the last one. Each effect gets a decay script with a
		// lifetime of 2 over its single particle system.
		foreach (string effect in new[] { "BloodEffect", "MuzzleFlashParticles", "SmokeShootParticles" })
			Engine.RegisterPrefab(effect, () =>
			{
				GameObject go = Prefab(effect, typeof(ParticleSystem), typeof(AudioSource));
				ParticleSystemDecayScript decay = go.AddComponent<ParticleSystemDecayScript>();
				decay.particleSystems = new[] { go.GetComponent<ParticleSystem>() };
				decay.lifetime = 2f;
				return go;
			});
		Engine.RegisterPrefab("Gibs", () =>
		{
			GameObject go = Prefab("Gibs");
			// Gib0 to Gib2 each get their own Rigidbody as children.
			for (int i = 0; i < 3; i++) Add<Rigidbody>("Gib" + i, go.transform);
			go.AddComponent<Gibs>();
			return go;
		});
		Engine.RegisterPrefab("EnemyRagdoll", () => Ragdoll("EnemyRagdoll"));
		Engine.RegisterPrefab("HeavyEnemyRagdoll", () => Ragdoll("HeavyEnemyRagdoll"));
		Engine.RegisterPrefab("AllyRagdoll", () => Ragdoll("AllyRagdoll"));
		Engine.RegisterPrefab("ThirdPersonWeapon", ThirdPersonWeapon);
		Engine.RegisterPrefab("Enemy", () => Soldier("Enemy", false, 100f));
		Engine.RegisterPrefab("HeavyEnemy", () =>
		{
			GameObject heavy = Soldier("HeavyEnemy", false, 200f);
			// A heavy enemy has 200 health against an enemy's 100 and is given its own ragdoll
			// pool type.
			heavy.GetComponent<EnemyScript>().ragdollType = GameObjectPoolManager.PoolObjectType.HeavyEnemyRagdoll;
			return heavy;
		});
		Engine.RegisterPrefab("Ally", () => Soldier("Ally", true, 100f));
		Engine.RegisterPrefab("PopupMenuItem", () =>
		{
			GameObject go = Prefab("PopupMenuItem", typeof(RectTransform), typeof(LayoutElement));
			PopupMenuItem item = go.AddComponent<PopupMenuItem>();
			item.firstPhase = Obj("FirstPhase", go.transform);
			item.secondPhase = Obj("SecondPhase", go.transform);
			item.firstPhaseText = Extra<Text>("Text", item.firstPhase.transform);
			item.secondPhaseName = Extra<Text>("Name", item.secondPhase.transform);
			item.secondPhaseWeaponName = Extra<Text>("WeaponName", item.secondPhase.transform);
			// Both phases have a Points text and an UpArrow. Index 0 of each array belongs to the
			// first phase and index 1 to the second.
			item.points = new[] { Extra<Text>("Points", item.firstPhase.transform), Extra<Text>("Points", item.secondPhase.transform) };
			item.upArrows = new[] { Extra<Image>("UpArrow", item.firstPhase.transform), Extra<Image>("UpArrow", item.secondPhase.transform) };
			// GetComponentsInChildren runs after all the Extra calls above, so each phase's fade
			// list holds every GraphicColorExtra made under it.
			item.graphicsToFadeFirstPhase = item.firstPhase.GetComponentsInChildren<GraphicColorExtra>();
			item.graphicsToFadeSecondPhase = item.secondPhase.GetComponentsInChildren<GraphicColorExtra>();
			item.itemsToScale = new RectTransform[0];
			return go;
		});
		Engine.RegisterPrefab("KillLogItem", () =>
		{
			GameObject go = Prefab("KillLogItem", typeof(RectTransform));
			KillLogItem item = go.AddComponent<KillLogItem>();
			item.killerText = Extra<Text>("Killer", go.transform);
			item.weaponImage = Extra<Image>("Weapon", go.transform);
			item.killedText = Extra<Text>("Killed", go.transform);
			return go;
		});
		Engine.RegisterPrefab("MinimapItem", () =>
		{
			GameObject go = Prefab("MinimapItem", typeof(RectTransform));
			GameObject container = Obj("Container", go.transform);
			Extra<Image>("Dot", container.transform);
			Extra<Image>("Triangle", container.transform);
			go.AddComponent<MinimapItem>();
			return go;
		});
		Engine.RegisterPrefab("Grenade", () => Grenade("Grenade"));
		Engine.RegisterPrefab("M84Flashbang", () => Grenade("M84Flashbang"));
		Engine.RegisterPrefab("M18SmokeGrenade", () => Grenade("M18SmokeGrenade"));
		Engine.RegisterPrefab("ThrownKnife", () =>
		{
			GameObject go = Prefab("ThrownKnifeHolder");
			GameObject knife = Obj("ThrownKnife", go.transform);
			knife.AddComponent<Rigidbody>();
			knife.AddComponent<TrailRenderer>();
			knife.AddComponent<ThrownKnife>().raycastMask = PlayerShotMask;
			return go;
		});
		foreach (string gun in new[] { "AK47", "M16", "SPAS12", "M40A5", "UMP45", "RPG7", "FAMAS", "MP412REX", "SCARH", "MPX" })
		{
			// The name is copied into a local inside the loop, so each lambda builds its own gun,
			// from AK47Gun to MPXGun. Map looks up exactly these ten names.
			string prefab = gun + "Gun";
			Engine.RegisterPrefab(prefab, () => EnemyGun(prefab));
		}
	}

	static GameObject Grenade(string name)
	{
		// The grenade body carries a renderer, physics, sound and particles on its root.
		GameObject go = Prefab(name, typeof(MeshRenderer), typeof(Rigidbody), typeof(AudioSource), typeof(ParticleSystem));
		GrenadeScript grenade = go.AddComponent<GrenadeScript>();
		GameObject icon = Obj("WarningIcon");
		icon.AddComponent<Image>();
		// False keeps the icon's local values as they were, rather than adjusting them to hold its
		// world position under the new parent.
		icon.transform.SetParent(go.transform, false);
		icon.SetActive(false);
		// warningIconPrefab points at this inactive child, not at a separately registered prefab.
		grenade.warningIconPrefab = icon;
		return go;
	}

	// ---- the map ----

	/// <summary>The world every map shares: a floor, walls to hide behind, the cover points and the spawn.</summary>
	static Transform World()
	{
		Transform world = Obj("World").transform;
		// The ground is 200 by 200, centered at y -0.5 with height 1, so its top is at y 0. The
		// minimap corners at plus and minus 100 match its edges.
		Box("Ground", world, new Vector3(0f, -0.5f, 0f), new Vector3(200f, 1f, 200f), "Terrain");
		Transform cover = Obj("CoverPoints", world).transform;
		// A street up from the spawn (at the origin, looking up it along +z): cover behind low walls either side of a lane
		// down the middle, each wall on the spawn's side of its point.
		for (int i = 0; i < 8; i++)
		{
			// For i = 0 to 7, x alternates between -1.5 and 1.5 and z runs from 10 to 45 in steps
			// of 5. For i = 0 the point is (-1.5, 0, 10), and its wall is centered at (-1.5, 0.4,
			// 8.8), 0.8 tall, so it spans y 0 to 0.8.
			Vector3 point = new Vector3(i % 2 == 0 ? -1.5f : 1.5f, 0f, 10f + 5f * i);
			Obj("CoverPoint" + i, cover).transform.position = point;
			Box("Wall" + i, world, point + new Vector3(0f, 0.4f, -1.2f), new Vector3(1.6f, 0.8f, 0.4f));
		}
		GameObject corners = Obj("MinimapCorners", world);
		corners.tag = "MinimapCorners";
		// The four corners are the ground's corners. Only the parent carries the MinimapCorners
		// tag; the corners themselves are all named Corner.
		foreach (Vector3 corner in new[] { new Vector3(-100f, 0f, -100f), new Vector3(-100f, 0f, 100f), new Vector3(100f, 0f, -100f), new Vector3(100f, 0f, 100f) })
			Obj("Corner", corners.transform).transform.position = corner;
		Add<Camera>("MinimapCamera", corners.transform);
		// It returns the CoverPoints parent, not the world, because GameManager reads its cover
		// points from this parent's children.
		return cover;
	}

	public static void Map()
	{
		// Common supplies the canvas that the HUD goes under at the end.
		Transform canvas = Common();
		Add<GunStats>("GunStats");
		Add<AttachmentManager>("AttachmentManager");
		Add<CamoManager>("CamoManager");
		PerkManager perks = Add<PerkManager>("PerkManager");
		perks.inLoadoutMenu = false;
		// The perk sprites number one fewer than PerkManager.Perk has values. An enum of 5 values,
		// for example, gives Sprite0 to Sprite3.
		perks.perkSpritesInOrder = Sprites(Enum.GetValues(typeof(PerkManager.Perk)).Length - 1);
		GameObject audio = Obj("AudioManager");
		// Six AudioSources go on the AudioManager's object before the manager itself. Sounds then
		// fills only the clip arrays it left empty.
		for (int i = 0; i < 6; i++) audio.AddComponent<AudioSource>();
		Sounds(audio.AddComponent<AudioManager>());
		Add<GameObjectPoolManager>("ObjectPool");

		PrefabManager prefabs = Add<PrefabManager>("PrefabManager");
		prefabs.enemy = Engine.Prefab("Enemy");
		prefabs.heavyEnemy = Engine.Prefab("HeavyEnemy");
		prefabs.ally = Engine.Prefab("Ally");
		// The chained assignment gives both fields one and the same prefab, and the blood effects
		// below are shared the same way.
		prefabs.enemyRagdoll = prefabs.russianInfantryRagdoll = Engine.Prefab("EnemyRagdoll");
		prefabs.heavyEnemyRagdoll = Engine.Prefab("HeavyEnemyRagdoll");
		prefabs.allyRagdoll = Engine.Prefab("AllyRagdoll");
		prefabs.gibs = Engine.Prefab("Gibs");
		prefabs.bloodEffect = prefabs.bigBloodEffect = Engine.Prefab("BloodEffect");
		prefabs.muzzleFlashParticles = Engine.Prefab("MuzzleFlashParticles");
		prefabs.smokeShootParticles = Engine.Prefab("SmokeShootParticles");
		prefabs.shell = Engine.Prefab("Shell");
		prefabs.magazine = Engine.Prefab("Magazine");
		prefabs.thirdPersonWeapon = Engine.Prefab("ThirdPersonWeapon");
		prefabs.minimapItem = Engine.Prefab("MinimapItem");
		prefabs.m84Flashbang = Engine.Prefab("M84Flashbang");
		prefabs.m18SmokeGrenade = Engine.Prefab("M18SmokeGrenade");
		prefabs.thrownKnife = Engine.Prefab("ThrownKnife");
		prefabs.ak47Gun = Engine.Prefab("AK47Gun");
		prefabs.m16Gun = Engine.Prefab("M16Gun");
		prefabs.Spas12Gun = Engine.Prefab("SPAS12Gun");
		prefabs.m40a5Gun = Engine.Prefab("M40A5Gun");
		prefabs.ump45Gun = Engine.Prefab("UMP45Gun");
		prefabs.rpg7Gun = Engine.Prefab("RPG7Gun");
		prefabs.famasGun = Engine.Prefab("FAMASGun");
		prefabs.mp412rexGun = Engine.Prefab("MP412REXGun");
		prefabs.scarhGun = Engine.Prefab("SCARHGun");
		prefabs.mpxGun = Engine.Prefab("MPXGun");
		// The single blood material uses the shader found by the name Blood.
		prefabs.bloodSplatterMaterials = new[] { new Material(Shader.Find("Blood")) };

		Light sun = Add<Light>("Sun");
		sun.type = LightType.Directional;
		sun.shadows = LightShadows.Soft;
		// A pitch of 50 points the sun downward and a yaw of -30 turns it off the street's axis.
		sun.transform.rotation = Quaternion.Euler(50f, -30f, 0f);
		Add<ApplyGraphicsOptions>("GraphicsOptions").shadowLightPrefab = Engine.Prefab("ShadowLight");

		// World is built after the managers and the sun. Its cover parent goes to GameManager
		// below.
		Transform cover = World();
		GameObject vehicleCamera = Obj("GlobalVehicleCamera");
		vehicleCamera.AddComponent<Camera>();
		vehicleCamera.AddComponent<AudioListener>();
		vehicleCamera.AddComponent<ShakeCamera>();
		Add<Camera>("HighlightCamera", vehicleCamera.transform);
		vehicleCamera.AddComponent<GlobalVehicleCamera>();
		GameObject topCamera = Obj("TopCamera");
		topCamera.AddComponent<Camera>();
		topCamera.AddComponent<TopCamera>();

		// The scene's own player, for the campaign and skirmish (it removes itself in a multiplayer room).
		GameObject player = PlayerBody();
		// At y 1.6 the controller's bottom rests 0.05 above the ground (see PlayerBody).
		player.transform.position = new Vector3(0f, 1.6f, 0f);
		player.GetComponent<PlayerScript>().isSingleplayerPlayer = true;

		GameManager game = Add<GameManager>("GameManager");
		// GameManager gets the scene player's CharacterController, not its hit box.
		game.playerCollider = player.GetComponent<CharacterController>();
		game.coverPointParent = cover;
		game.geometryLayerMask = GeometryMask;
		game.raycastBulletPrefab = Engine.Prefab("RaycastBullet");
		// The same Particles prefab serves for both general and hit particles, and BloodSplatter
		// serves for both blood splatters and bullet holes.
		game.particlePrefab = Engine.Prefab("Particles");
		game.hitParticlePrefab = Engine.Prefab("Particles");
		game.explosionPrefab = Engine.Prefab("Explosion");
		game.bloodSplatterPrefab = Engine.Prefab("BloodSplatter");
		game.bulletHole = Engine.Prefab("BloodSplatter");
		game.grenadePrefab = Engine.Prefab("Grenade");
		game.respawnCamera = Add<Camera>("RespawnCamera").gameObject;
		game.agentDestination = Obj("AgentDestination").transform;
		game.overheadCanvas = Add<Canvas>("OverheadCanvas");
		game.overheadCanvas.gameObject.AddComponent<CanvasScaler>();

		canvas.gameObject.AddComponent<CanvasScaler>(); // the chat box sizes itself by its canvas's scaler
		Transform hud = Obj("HUD", canvas).transform;
		// Hud fills GameManager's HUD fields first. Then the multiplayer objects, the map's props
		// and the combat objects are built under the same HUD.
		Hud(hud, game);
		MatchObjects(hud);
		MapProps(hud, game);
		CombatObjects(hud);
	}

	/// <summary>The multiplayer-only objects of a map (Scenes.Match.cs).</summary>
	static partial void MatchObjects(Transform hud);

	static void Hud(Transform hud, GameManager game)
	{
		// The HUD splits into two parents: Controls holds the pause and customize menus, and Game
		// holds everything shown during play, which GameManager also uses as its EMP item parent.
		Transform controls = Obj("Controls", hud).transform;
		Transform play = Obj("Game", hud).transform;
		// The bottom line starts (and hides itself) before the pause button's Start hides it from outside.
		GameObject bottom = Obj("BottomText", play);
		Add<Text>("Text", bottom.transform);
		bottom.AddComponent<BottomText>();

		// The pause button and its menu
		GameObject pauseMenu = Obj("PauseMenu", controls, false);
		// Both menus start inactive. The pause button holds the only references to them.
		GameObject customize = Obj("CustomizeHUDMenu", controls, false);
		PauseScript pause = Add<PauseScript>("PauseButton", controls);
		pause.gameObject.AddComponent<Image>();
		pause.pauseMenuContainer = pauseMenu;
		pause.customizeHUDContainer = customize;
		Button("ResumeButton", pauseMenu.transform, pause.Resume);
		Add<mainMenuButton>("MainMenuButton", pauseMenu.transform).gameObject.AddComponent<Image>();
		CustomizeHUDScript customizeHud = Add<CustomizeHUDScript>("CustomizeHUD", controls);
		customizeHud.sizeSlider = Add<Slider>("SizeSlider", customize.transform);
		// Two buttons trigger the same toggle: CustomizeHUDButton in the pause menu starts
		// editing, and DoneButton in the customize menu ends it.
		Button("CustomizeHUDButton", pauseMenu.transform, customizeHud.toggleEditing);
		Button("DoneButton", customize.transform, customizeHud.toggleEditing);
		// The label is made inside the button, and GameManager keeps it so it can change the
		// SPECTATE text later.
		Text spectate = Label("RespawnAsSpectatorText", Button("RespawnAsSpectatorButton", pauseMenu.transform, game.RespawnAsSpectator).transform, "SPECTATE");
		game.respawnAsSpectatorButtonText = spectate;

		// The fire, aim and move controls
		Add<ShootScript>("ShootButton", play).gameObject.AddComponent<Image>();
		Add<ADSScript>("ADSButton", play).gameObject.AddComponent<Image>();
		Add<ReloadWeapon>("ReloadButton", play).gameObject.AddComponent<Image>();
		Add<JumpButton>("JumpButton", play).gameObject.AddComponent<Image>();
		Add<CrouchScript>("CrouchButton", play).gameObject.AddComponent<Image>();
		// The grenade button's Image is also handed to GrenadesLeft further down.
		GraphicColorExtra grenadeButton = Extra<Image>("GrenadeButton", play);
		grenadeButton.gameObject.AddComponent<GrenadeButton>();
		GraphicColorExtra knife = Extra<Image>("KnifeButton", play);
		knife.gameObject.AddComponent<KnifeButton>();
		GraphicColorExtra sprint = Extra<Image>("SprintButton", play);
		sprint.gameObject.AddComponent<Button>();
		sprint.gameObject.AddComponent<SprintButton>();
		// Sprint can be either a button or a toggle; both sit in the Game parent.
		GameObject sprintToggle = Obj("SprintToggle", play);
		sprintToggle.AddComponent<Toggle>();
		sprintToggle.AddComponent<SprintButtonToggle>();
		GameObject switchWeapon = Obj("SwitchWeapon", play);
		Add<Image>("WeaponImage", switchWeapon.transform);
		switchWeapon.AddComponent<Image>();
		// uiItemName names this item for position lookups, and it matches the object's name.
		switchWeapon.AddComponent<UIPositionScript>().uiItemName = "SwitchWeapon";
		switchWeapon.AddComponent<SwitchWeapon>();
		GraphicColorExtra joystickArea = Extra<Image>("JoystickArea", play);
		// The joystick is a child of its area, so it moves within that area's rect.
		Extra<Image>("Joystick", joystickArea.transform).gameObject.AddComponent<ActualJoystick>();

		CrosshairScript crosshair = Add<CrosshairScript>("Crosshair", play);
		// The five crosshair pieces are handed over as RectTransforms.
		crosshair.topCrosshair = Extra<Image>("Top", crosshair.transform).rectTransform;
		crosshair.bottomCrosshair = Extra<Image>("Bottom", crosshair.transform).rectTransform;
		crosshair.leftCrosshair = Extra<Image>("Left", crosshair.transform).rectTransform;
		crosshair.rightCrosshair = Extra<Image>("Right", crosshair.transform).rectTransform;
		crosshair.circleCrosshair = Extra<Image>("Circle", crosshair.transform).rectTransform;
		game.hitMarker = Extra<Image>("HitMarker", play);
		game.hurtMarker = Add<Image>("HurtMarker", play);
		game.bloodScreenOverlay = Add<Image>("BloodOverlay", play);
		game.ammoText = Label("Ammo", play, "");
		game.toggleHudText = Label("ToggleHUDText", play, "");
		game.empHUDItemsParent = play.gameObject;

		// The counters
		game.enemiesRemainingText = Label("EnemiesRemaining", play, "");
		// KillsToWin holds an inactive SwarmCounter with its own EnemiesLeft label under it.
		Text remainingSkirmish = Label("KillsToWin", play, "");
		GameObject swarm = Obj("SwarmCounter", remainingSkirmish.transform, false);
		Label("EnemiesLeft", swarm.transform, "");
		remainingSkirmish.gameObject.AddComponent<EnemiesRemainingSkirmish>();
		NumEnemiesLeftSkirmish teams = Label("TeamScores", play, "").gameObject.AddComponent<NumEnemiesLeftSkirmish>();
		// The win/lose label starts with its Text component disabled, and it belongs to the
		// team-score script.
		teams.winLoseSkirmishText = Label("WinLose", play, "");
		teams.winLoseSkirmishText.enabled = false;
		game.timerText = Label("Timer", play, "");
		game.winLoseText = Label("WinLoseText", play, "");

		// What the game shows over the play
		GrenadesLeft grenades = Add<GrenadesLeft>("GrenadesLeft", play);
		// GrenadesLeft holds its own image and count text, plus the grenade button's image made
		// earlier in this method.
		grenades.grenadeImage = Add<Image>("GrenadeImage", grenades.transform);
		grenades.grenadeButtonImage = grenadeButton.GetComponent<Image>();
		grenades.grenadesLeftText = Label("GrenadesLeftText", grenades.transform, "");
		GameObject minimap = Obj("Minimap", play);
		minimap.AddComponent<Image>();
		Minimap map = minimap.AddComponent<Minimap>();
		map.mapSpriteImage = Add<Image>("MapSprite", minimap.transform);
		Extra<Image>("Frame", minimap.transform);
		GraphicColorExtra pickUp = Extra<Image>("PickUpWeapon", play);
		Extra<Text>("PickUpText", pickUp.transform);
		pickUp.gameObject.AddComponent<PickUpWeapon>();
		PopupMenuScript popups = Add<PopupMenuScript>("Popups", play);
		Obj("Content", popups.transform);
		// Popups and kill-log entries are instantiated from the registered PopupMenuItem and
		// KillLogItem prefabs into each list's Content child.
		popups.popupMenuItemPrefab = Engine.Prefab("PopupMenuItem");
		KillLogScript killLog = Add<KillLogScript>("KillLog", play);
		killLog.content = Obj("Content", killLog.transform).transform;
		killLog.itemPrefab = Engine.Prefab("KillLogItem");
		GraphicColorExtra killstreak = Extra<Text>("Killstreak", play);
		KillstreakManager killstreaks = killstreak.gameObject.AddComponent<KillstreakManager>();
		// The killstreak sprites number one fewer than KillstreakManager.Killstreak has values, as
		// with the perks.
		killstreaks.killstreakSpritesInOrder = Sprites(Enum.GetValues(typeof(KillstreakManager.Killstreak)).Length - 1);
		killstreaks.killstreakButtonParent = Extra<Image>("KillstreakButtons", play);
		var killstreakButtons = new List<GraphicColorExtra>();
		// Exactly three killstreak buttons are made, KillstreakButton0 to KillstreakButton2, under
		// the shared button parent.
		for (int i = 0; i < 3; i++) killstreakButtons.Add(Extra<Image>("KillstreakButton" + i, killstreaks.killstreakButtonParent.transform));
		killstreaks.killstreakButtons = killstreakButtons.ToArray();
		killstreaks.killstreakAvailableText = Extra<Text>("KillstreakAvailable", play);
		killstreaks.killstreakWarningText = Extra<Text>("KillstreakWarning", play);
		Chatbox chat = Add<Chatbox>("Chatbox", play);
		chat.chatboxBackground = Extra<Image>("ChatBackground", chat.transform);
		chat.content = Obj("Content", chat.transform).transform;
		chat.field = Add<InputField>("ChatField", chat.transform);
		GameObject chatButton = Obj("ChatButton", play);
		chatButton.AddComponent<Image>();
		chatButton.AddComponent<Button>();
		chatButton.AddComponent<ChatButton>();
		Add<Image>("BlackFade", play).gameObject.AddComponent<BlackFadeScript>();
		Add<Image>("Suppression", play).gameObject.AddComponent<Suppression>();
		Add<Image>("Flash", play).gameObject.AddComponent<FlashScript>();
		KillerStatsScript killer = Add<KillerStatsScript>("KillerStats", play);
		killer.usernameText = Label("Username", killer.transform, "");
		killer.topUsernameText = Label("TopUsername", killer.transform, "");
		killer.healthText = Label("Health", killer.transform, "");
		killer.gunText = Label("Gun", killer.transform, "");
		killer.rankText = Label("Rank", killer.transform, "");
		killer.gunImage = Add<Image>("GunImage", killer.transform);

		// The respawn screen goes directly under the HUD, beside Controls and Game. Its three
		// containers all start inactive.
		RespawnScreen respawn = Add<RespawnScreen>("RespawnScreen", hud);
		respawn.container = Obj("Loadouts", respawn.transform, false);
		respawn.gunGameContainer = Obj("GunGame", respawn.transform, false);
		respawn.conquestContainer = Obj("Conquest", respawn.transform, false);
		// Each helper makes three children of the loadout container, named with a suffix from 0 to
		// 2, such as Background0 to Background2. Index i of every array below therefore belongs to
		// loadout slot i.
		Image[] Images(string what) { var list = new List<Image>(); for (int i = 0; i < 3; i++) list.Add(Add<Image>(what + i, respawn.container.transform)); return list.ToArray(); }
		Text[] Texts(string what) { var list = new List<Text>(); for (int i = 0; i < 3; i++) list.Add(Label(what + i, respawn.container.transform, "")); return list.ToArray(); }
		respawn.backgrounds = Images("Background");
		respawn.primaryGunImages = Images("PrimaryImage");
		respawn.primaryGunTexts = Texts("Primary");
		respawn.secondaryGunImages = Images("SecondaryImage");
		respawn.secondaryGunTexts = Texts("Secondary");
		respawn.throwableImages = Images("ThrowableImage");
		respawn.throwableTexts = Texts("Throwable");
		respawn.alphaKillstreaks = Images("Alpha");
		respawn.bravoKillstreaks = Images("Bravo");
		respawn.charlieKillstreaks = Images("Charlie");
	}
}

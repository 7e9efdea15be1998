using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The map scenes' ambient and helper scripts, running as their code says.</summary>
public class MapHelperTests : GameTest
{
	[Fact]
	public void PrisonOpensOnItsCutsceneAndRunsTheTestObjects()
	{
		Load(0);
		var log = new StringWriter();
		TextWriter stdout = Console.Out;
		Console.SetOut(log);
		try { Load("Prison"); }
		finally { Console.SetOut(stdout); }
		string output = log.ToString();

		// HowManyTris logs the index count (three a triangle), of the shared skinned mesh or of the filter's own copy.
		Assert.Contains("TRI COUNT FOR Warden: 12", output);
		Assert.Contains("TRI COUNT FOR CellDoor: 36", output);
		// FindObjectsOfComponent logs each script's object; PerformanceTest its two timings.
		Assert.Contains("NAME: GameManager", output);
		Assert.Matches(@"\brotation: \d+", output);
		Assert.Matches(@"localrotation: \d+", output);

		// SkinnedMeshCombiner: the two parts in one renderer on the prisoner, their bones kept, the parts gone.
		Frames(1);
		SkinnedMeshRenderer combined = Get<SkinnedMeshRenderer>("Prisoner");
		Assert.Equal(16, combined.sharedMesh.vertexCount);
		Assert.Equal(new[] { "HeadBone", "BodyBone" }, combined.bones.Select(b => b.name));
		Assert.Equal(new[] { "HeadBone", "BodyBone" }, Enumerable.Range(0, Named("Prisoner").transform.childCount).Select(i => Named("Prisoner").transform.GetChild(i).name));
		Assert.Equal(128, combined.sharedMaterial.mainTexture.width);
		// Its bones in their bind pose put each vertex where the prisoner (away from the origin) shows it unskinned.
		Mesh mesh = combined.sharedMesh;
		for (int v = 0; v < mesh.vertexCount; v++)
		{
			int bone = mesh.boneWeights[v].boneIndex0;
			Vector3 skinned = (combined.bones[bone].localToWorldMatrix * mesh.bindposes[bone]).MultiplyPoint(mesh.vertices[v]);
			Assert.True((skinned - combined.transform.TransformPoint(mesh.vertices[v])).magnitude < 0.001f, "vertex " + v + " at " + skinned);
		}

		// The cutscene camera pans about its yaw for five seconds, then gives the view back to the player.
		Camera cutscene = Get<Camera>("CutsceneCamera");
		Camera playerCamera = GameManager.playerScript.mCamera;
		Assert.False(playerCamera.enabled);
		Program.Run("3");
		Assert.True(cutscene.enabled);
		Assert.InRange(cutscene.transform.localEulerAngles.y, 0.5f, 3f);
		Program.Run("2.5");
		Assert.True(playerCamera.enabled);
		Assert.False(cutscene.enabled);

		// AdsTest: the right mouse button narrows its camera and brings its gun to the aiming point, and back.
		AdsTest ads = Get<AdsTest>("AdsTest");
		Vector3 hip = ads.gunTransform.position;
		Program.Run("key:mouse 1");
		Program.Run("0.5");
		Assert.Equal(5f, ads.cam.fov, 1);
		Assert.Equal(ads.aimGunPos, ads.gunTransform.position);
		Program.Run("0.5");
		Assert.Equal(60f, ads.cam.fov, 1);
		Assert.Equal(hip, ads.gunTransform.position);

		// A detail drops out beyond 25 m of the player's camera; static colliders get kinematic bodies.
		Assert.True(Get<MeshRenderer>("Litter").enabled);
		Assert.False(Get<MeshRenderer>("DistantLitter").enabled);
		Assert.True(Get<Rigidbody>("Fence").isKinematic);
		Assert.True(Get<Rigidbody>("Fence").detectCollisions);
		Assert.False(Get<Rigidbody>("Hedge").detectCollisions);

		// The marker scripts do nothing: a tap on the LoadSceneButton leaves the scene as it is.
		Program.Run("tap:LoadSceneButton");
		Program.Run("0.5");
		Assert.Equal("Prison", Scene);
	}

	[Fact]
	public void ASkinnedPartWithoutATextureKeepsEachPartOnItsOwnPlaceInTheAtlas()
	{
		Load(0);
		Load("Prison");
		GameObject figure = new GameObject("Figure");
		foreach (Texture2D texture in new[] { new Texture2D(64, 64), null })
		{
			GameObject part = new GameObject("Part");
			part.transform.SetParent(figure.transform);
			SkinnedMeshRenderer smr = part.AddComponent<SkinnedMeshRenderer>();
			smr.sharedMesh = new Mesh { vertices = new[] { Vector3.zero, Vector3.right, Vector3.up, Vector3.one }, uv = new[] { new Vector2(0f, 0f), new Vector2(1f, 0f), new Vector2(0f, 1f), new Vector2(1f, 1f) }, triangles = new[] { 0, 2, 1, 2, 3, 1 }, boneWeights = new BoneWeight[4] };
			smr.material = new Material(Shader.Find("Skin")) { mainTexture = texture };
			smr.bones = new[] { new GameObject("Bone").transform };
		}
		figure.AddComponent<SkinnedMeshCombiner>();
		Frames(1);
		// The textured part's corners in its 64 pixels of the atlas, the other's in the 4 of its white rect.
		Vector2[] uv = figure.GetComponent<SkinnedMeshRenderer>().sharedMesh.uv;
		float split = 64f / 68f;
		Assert.Equal(8, uv.Length);
		Assert.All(uv.Take(4), p => Assert.InRange(p.x, 0f, split));
		Assert.All(uv.Skip(4), p => Assert.InRange(p.x, split, 1f));
	}

	[Fact]
	public void APlaneFliesOverThePrisonEveryHalfMinute()
	{
		// A skirmish on the Prison map: one enemy, a goal it will not reach; the player respawns where he falls.
		Load(0);
		Frames(2);
		Program.Run("tap:Skirmish");
		Program.Run("set:Allies=0");
		Program.Run("set:Enemies=1");
		Program.Run("set:KillsToWin=100");
		Program.Run("set:Map=2");
		Program.Run("tap:PlayButton");
		Program.Run("0.5");
		Assert.Equal("Prison", Scene);

		// The first flyby at once: from 350 m out, 35 to 65 m up, shown and heard, flying level toward the player.
		VehicleFlyby flyby = Object.FindObjectOfType<VehicleFlyby>();
		Vector3 from = GameManager.playerColliderGlobal.transform.position;
		Vector3 offset = flyby.transform.position - from;
		Assert.InRange(new Vector2(offset.x, offset.z).magnitude, 330f, 350f);
		Assert.InRange(offset.y, 35f, 65f);
		Assert.True(flyby.GetComponent<AudioSource>().isPlaying);
		Assert.All(flyby.GetComponentsInChildren<Renderer>(), r => Assert.True(r.enabled));
		Program.Run("1");
		Assert.Equal(offset.y, flyby.transform.position.y - from.y, 3);
		Assert.True(new Vector2(flyby.transform.position.x - from.x, flyby.transform.position.z - from.z).magnitude < new Vector2(offset.x, offset.z).magnitude - 15f);

		// Forty seconds on it is hidden and quiet; thirty more and the next one comes.
		Program.Run("40");
		Assert.False(flyby.GetComponent<AudioSource>().isPlaying);
		Assert.All(flyby.GetComponentsInChildren<Renderer>(), r => Assert.False(r.enabled));
		Program.Run("30");
		Assert.True(flyby.GetComponent<AudioSource>().isPlaying);
		Assert.Equal("Prison", Scene);
	}

	[Fact]
	public void OnLinuxAMapSetsUpNoGraphics()
	{
		Application.platform = RuntimePlatform.LinuxPlayer;
		PlayerPrefs.SetString("graphics", "Ultra");
		Load(0);
		Load("Urban");
		Frames(120);
		Assert.DoesNotContain(Object.FindObjectsOfType<Transform>(), t => t.name == "ShadowLight(Clone)");
		Assert.NotEqual(100f, QualitySettings.shadowDistance);
	}
}

using System;
using System.Linq;
using Headless;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts from a cleared engine (an Android device), empty prefs and the start's scene table.</summary>
public abstract class GameTest : IDisposable
{
	protected GameTest()
	{
		Engine.Reset();
		PlayerPrefs.FilePath = null;
		PlayerPrefs.DeleteAll();
		Scenes.demoBuild = false;
		Scenes.Register();
	}

	public virtual void Dispose()
	{
		Assert.Empty(Engine.exceptions);
	}

	/// <summary>Loads a scene as the engine does at a frame's end, then runs the first frame (Start).</summary>
	protected static void Load(string scene)
	{
		Engine.LoadScene(scene);
		Engine.Step();
	}

	protected static void Load(int buildIndex)
	{
		Engine.LoadScene(buildIndex);
		Engine.Step();
	}

	protected static void Frames(int count)
	{
		for (int i = 0; i < count; i++) Engine.Step();
	}

	protected static string Scene { get { return Engine.activeScene.name; } }

	/// <summary>The scene object of that name, active or not.</summary>
	protected static GameObject Named(string name)
	{
		return SceneManager.GetActiveScene().GetRootGameObjects()
			.SelectMany(g => g.GetComponentsInChildren<Transform>(true)).Select(t => t.gameObject).First(g => g.name == name);
	}

	/// <summary>The main menu with its settings panel open.</summary>
	protected static void OpenSettings()
	{
		Load("MainMenu");
		IntroScript.Instance.ShowGraphicsSettings();
		Frames(1);
	}

	/// <summary>Loads a scene of the test's own: the common objects and what build makes.</summary>
	protected static void Bench(Action build)
	{
		Engine.RegisterScene(99, "Bench", () => { Scenes.Common(); build(); });
		Load("Bench");
	}

	/// <summary>A player that is there but not yet spawned: what the scripts that wait for one look for.</summary>
	protected static PlayerScript IdlePlayer()
	{
		var go = new GameObject("Player");
		go.SetActive(false);
		return GameManager.playerScript = go.AddComponent<PlayerScript>();
	}

	protected static T Get<T>(string name) where T : Component { return Named(name).GetComponent<T>(); }
}

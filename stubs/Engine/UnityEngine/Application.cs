// Stand-in for UnityEngine.Application, SceneManager, Scene and Debug: scene loads go through the start's scene table.
using System;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer, WebGLPlayer }

	public static class Application
	{
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
		public static int targetFrameRate { get; set; } = -1;
		public static string bundleIdentifier { get; set; } = "com.example.game";
		public static string absoluteURL { get; set; } = "";
		public static int levelCount { get { return Headless.Engine.Scenes.Count(); } }
		public static int loadedLevel { get { return SceneManager.GetActiveScene().buildIndex; } }
		public static void LoadLevel(int index) { Headless.Engine.RequestLoad(index); }
		public static void LoadLevel(string name) { Headless.Engine.RequestLoad(name); }
		/// <summary>
		/// Opens nothing, unlike Unity, which hands the address to the system.
		/// </summary>
		public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); lastOpenedURL = url; }
		/// <summary>The address OpenURL was last given (the engine stand-in's record of it).</summary>
		public static string lastOpenedURL { get; internal set; }
		public static void ExternalEval(string script) { Console.WriteLine("ExternalEval: " + script); }

		internal static void ResetState()
		{
			platform = RuntimePlatform.Android;
			targetFrameRate = -1;
			lastOpenedURL = null;
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get; internal set; }
		public int buildIndex { get; internal set; }
		public GameObject[] GetRootGameObjects()
		{
			// This ignores which scene it is asked about, where Unity returns only that scene's
			// root objects.
			return Headless.Engine.LiveObjects().Where(g => g.transform.parent == null && g.owner == null).ToArray();
		}
	}

	public static class SceneManager
	{
		public static Scene GetActiveScene()
		{
			var entry = Headless.Engine.activeScene;
			return entry == null ? new Scene { name = "", buildIndex = -1 } : new Scene { name = entry.name, buildIndex = entry.buildIndex };
		}
		public static void LoadScene(int sceneBuildIndex) { Headless.Engine.RequestLoad(sceneBuildIndex); }
		public static void LoadScene(string sceneName) { Headless.Engine.RequestLoad(sceneName); }
	}
}

// Stand-in for UnityEngine.QualitySettings, Screen, Cursor, SystemInfo, Resources and AsyncOperation (engine stand-in, headless): static settings kept as set.
namespace UnityEngine
{
	public enum AnisotropicFiltering { Disable, Enable, ForceEnable }

	public enum BlendWeights { OneBone = 1, TwoBones = 2, FourBones = 4 }

	public enum CursorLockMode { None, Locked, Confined }

	public static class QualitySettings
	{
		public static AnisotropicFiltering anisotropicFiltering { get; set; }
		public static BlendWeights blendWeights { get; set; }
		public static float lodBias { get; set; }
		public static float shadowDistance { get; set; }
		public static int masterTextureLimit { get; set; }
		public static int particleRaycastBudget { get; set; }
		public static int pixelLightCount { get; set; }
		public static int vSyncCount { get; set; }

		internal static void Reset()
		{
			anisotropicFiltering = AnisotropicFiltering.Enable;
			blendWeights = BlendWeights.FourBones;
			lodBias = 1f;
			shadowDistance = 150f;
			masterTextureLimit = 0;
			particleRaycastBudget = 4096;
			pixelLightCount = 4;
			vSyncCount = 1;
		}
		static QualitySettings() { Reset(); }
	}

	/// <summary>A 1920x1080 phone screen at 326 dpi unless a test or the start sets another.</summary>
	public static class Screen
	{
		public static int width { get; set; }
		public static int height { get; set; }
		public static float dpi { get; set; }

		internal static void Reset() { width = 1920; height = 1080; dpi = 326f; }
		static Screen() { Reset(); }
	}

	public static class Cursor
	{
		public static bool visible { get; set; } = true;
		public static CursorLockMode lockState { get; set; }

		internal static void Reset() { visible = true; lockState = CursorLockMode.None; }
	}

	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier { get { return "headless-device-0001"; } }
	}

	/// <summary>An asynchronous engine operation; the stand-in's are done at once (a coroutine yielding one resumes next frame).</summary>
	public class AsyncOperation : YieldInstruction { }

	public static class Resources
	{
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
	}
}

namespace Headless
{
	// Resets the engine stand-in's kept static settings (screen, cursor, quality, render target) for Engine.Reset.
	static class KeptSettings
	{
		internal static void Reset()
		{
			UnityEngine.Screen.Reset();
			UnityEngine.Cursor.Reset();
			UnityEngine.QualitySettings.Reset();
			UnityEngine.RenderTexture.active = null;
		}
	}
}

// Stand-in for CodeStage.AntiCheat.Detectors.WallHackDetector (anti-cheat library, headless): keeps the callback it is given and never fires by itself.
using System;

namespace CodeStage.AntiCheat.Detectors
{
	public static class WallHackDetector
	{
		/// <summary>The callback given to StartDetection (null before); nothing here ever calls it.</summary>
		public static Action detectionCallback { get; private set; }
		public static bool isRunning { get; private set; }

		public static void StartDetection(Action callback)
		{
			detectionCallback = callback;
			isRunning = true;
		}

		/// <summary>A wall hack seen: the running detection's callback is called, as the toolkit does (a test raises it).</summary>
		public static void RaiseDetection()
		{
			if (isRunning && detectionCallback != null) detectionCallback();
		}

		internal static void ResetAll() { detectionCallback = null; isRunning = false; }
	}
}

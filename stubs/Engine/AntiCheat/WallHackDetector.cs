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

		internal static void ResetAll() { detectionCallback = null; isRunning = false; }
	}
}

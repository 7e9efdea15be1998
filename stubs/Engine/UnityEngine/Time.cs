// Stand-in for UnityEngine.Time: a fixed simulated step of 1/60 s, so that runs repeat exactly; timeScale honoured.
namespace UnityEngine
{
	public static class Time
	{
		public const float step = 1f / 60f;
		public static float time { get; internal set; }
		public static float unscaledTime { get; internal set; }
		public static float timeScale { get; set; } = 1f;
		public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : step * timeScale; } }
		internal static bool inFixedStep;
		public static float smoothDeltaTime { get { return deltaTime; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static int frameCount { get; internal set; }
	}
}

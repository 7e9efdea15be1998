// The plugin stand-ins' reset (no Unity counterpart): Engine.Reset calls it so no test carries their static state over.
namespace Headless
{
	static class PluginStandIns
	{
		internal static void ResetAll()
		{
			CodeStage.AntiCheat.Detectors.WallHackDetector.ResetAll();
			StoreStandIn.ResetAll();
			UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.ResetAll();
			KTGameCenter.ResetAll();
			OneSignal.ResetAll();
		}
	}
}

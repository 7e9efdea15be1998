// Stand-in for the OneSignal push plugin (headless): Init keeps the app id and handler it is given; no notification ever arrives by itself.
using System.Collections.Generic;

public static class OneSignal
{
	public delegate void NotificationReceived(string message, Dictionary<string, object> additionalData, bool isActive);

	public static string appId { get; private set; }
	public static string googleProjectNumber { get; private set; }
	/// <summary>The handler given to Init (null before).</summary>
	public static NotificationReceived notificationReceived { get; private set; }

	public static void Init(string appId, string googleProjectNumber, NotificationReceived handler)
	{
		OneSignal.appId = appId;
		OneSignal.googleProjectNumber = googleProjectNumber;
		notificationReceived = handler;
	}

	internal static void ResetAll() { appId = null; googleProjectNumber = null; notificationReceived = null; }
}

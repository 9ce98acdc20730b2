using UnityEngine;

/// <summary>
/// Device and platform values sent to the server and the stats.
/// </summary>
public static class PlatformGlobals
{
	public static int ClientId = 1;

	public static string DeviceId
	{
		get { return SystemInfo.deviceUniqueIdentifier; }
	}

	public static string GetPlatformName()
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer)
			return "ios";
		return Application.platform == RuntimePlatform.Android ? "android" : "web";
	}
}

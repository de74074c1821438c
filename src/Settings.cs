using UnityEngine;

/// <summary>
/// Device and build settings read across the game.
/// </summary>
public static class Settings
{
	public static string Language = "English";
	public static bool Gun2;
	public static float Gun1Range = 2f;
	public static float Gun2Range = 3f;

	/// <summary>
	/// The device's own identifier, so a reinstall on the same device keeps its server records.
	/// </summary>
	public static string DeviceID
	{
		get { return SystemInfo.deviceUniqueIdentifier; }
	}

	public static float DPI
	{
		get { return Screen.dpi; }
	}
}

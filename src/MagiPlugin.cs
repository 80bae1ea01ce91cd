using UnityEngine;

/// <summary>
/// The game's bridge to its own native phone plugin: device id, extra server certificate,
/// vibration.
/// </summary>
public static class MagiPlugin
{
	public static string GetDeviceID()
	{
		return SystemInfo.deviceUniqueIdentifier;
	}

	/// <summary>
	/// Hands a PEM certificate to the native HTTP layer. Without the native side there is no
	/// store to add it to, so nothing happens.
	/// </summary>
	public static void AddCertificate( string certificate )
	{
	}

	/// <summary>
	/// Vibrates for about the given milliseconds; the engine's vibrate has a fixed length.
	/// </summary>
	public static void SetVibration( int milliseconds )
	{
		Handheld.Vibrate();
	}
}

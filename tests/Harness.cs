using System;
using System.IO;
using UnityEngine;

/// <summary>A server stand-in on a free loopback port, and host settings pointed at it with a fresh home folder.</summary>
public sealed class Harness : IDisposable
{
	public readonly GameServer.Server Server;
	public readonly Settings Settings = new Settings();

	public Harness(bool startServer = true)
	{
		Server = new GameServer.Server(GameServer.Server.FreePort(), Settings.Data);
		Settings.Server = "http://127.0.0.1:" + Server.Port;
		Settings.Home = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		if (startServer)
			Server.Start();
	}

	/// <summary>Runs frames until the condition holds or the seconds of game time run out; true if it held.</summary>
	public static bool RunUntil(Func<bool> condition, float seconds)
	{
		for (int i = 0; i < seconds / Engine.FrameStep; i++)
		{
			if (condition())
				return true;
			Engine.Step();
		}
		return condition();
	}

	/// <summary>The lobby has loaded and the loading screen is gone.</summary>
	public static bool LobbyReady()
	{
		return LobbySceneScriptManager.Instance != null && LobbySceneScriptManager.Instance.LoadComplete;
	}

	/// <summary>The object at the path is there and active.</summary>
	public static bool Shown(string path)
	{
		GameObject go = GameObject.Find(path);
		return go != null && go.activeInHierarchy;
	}

	public void Dispose()
	{
		Server.Dispose();
		Engine.Reset();
		if (Directory.Exists(Settings.Home))
			Directory.Delete(Settings.Home, true);
	}
}

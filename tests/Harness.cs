using System;
using System.IO;
using UnityEngine;
using Xunit;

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

	/// <summary>
	/// From the login: types the nickname of a new account, waits for the lobby and skips the
	/// tutorial the account starts in, as a player does (the dialogue's Skip, then OK).
	/// </summary>
	public static void SignIn(Shell shell, string nickName)
	{
		Assert.True(RunUntil(() => Shown("NickNameInput"), 40f));
		Assert.Equal(string.Empty, shell.Execute("type NickNameInput " + nickName));
		Assert.True(RunUntil(LobbyReady, 40f));
		Assert.True(RunUntil(() => Shown("Panel_Tutorial_Dialogue_UI/Dialogue/NextBtn"), 20f));
		Assert.Equal(string.Empty, shell.Execute("tap Panel_Tutorial_Dialogue_UI/Dialogue/SkipBtn"));
		Assert.True(RunUntil(() => Shown("Panel_Tutorial_Confirm_UI/Frame/OkCancel/OkBtn"), 5f));
		Assert.Equal(string.Empty, shell.Execute("tap Panel_Tutorial_Confirm_UI/Frame/OkCancel/OkBtn"));
		Assert.True(RunUntil(() => !TutorialManager.Instance.CheckTutorialProgress, 20f));
	}

	/// <summary>The server's account of the signed-in player.</summary>
	public static GameServer.Account Account(Harness h)
	{
		return h.Server.Accounts.Find(ClientDataManager.Instance.account_ID);
	}

	/// <summary>Taps the object at the path through the host, which must take it, and runs a second of frames.</summary>
	public static void Tap(Shell shell, string path)
	{
		Assert.Equal(string.Empty, shell.Execute("tap " + path));
		Engine.Run(1f);
	}

	/// <summary>The text of the label at the path.</summary>
	public static string Text(string path)
	{
		return GameObject.Find(path).GetComponent<UILabel>().text;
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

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

	/// <summary>The times the server logged the entry.</summary>
	public static int Count(Harness h, string entry)
	{
		lock (h.Server.Log)
			return h.Server.Log.FindAll(l => l == entry).Count;
	}

	/// <summary>A fresh client state and the host started on the harness's settings.</summary>
	public static Shell Start(Harness h)
	{
		ClientDataManager.Instance = new ClientDataManager();
		return Shell.Start(h.Settings);
	}

	/// <summary>Taps that very object: its path and, where several active objects share the path, its number.</summary>
	public static void TapObject(Shell shell, GameObject target)
	{
		string path = Engine.PathOf(target);
		int index = 0, count = 0;
		foreach (GameObject go in Engine.AllObjects())
		{
			if (go.activeInHierarchy && Engine.PathOf(go) == path)
			{
				count++;
				if (go == target)
					index = count;
			}
		}
		Tap(shell, count > 1 ? path + "#" + index : path);
	}

	/// <summary>The game started again on the same home folder, up to the lobby.</summary>
	public static Shell Restart(Harness h)
	{
		ClientDataManager.Instance = new ClientDataManager();
		Shell shell = Shell.Start(h.Settings);
		Assert.True(RunUntil(LobbyReady, 40f));
		return shell;
	}

	/// <summary>The host started on the settings and signed in as a new account of that nickname (null: the account the home folder keeps), up to the lobby.</summary>
	public static Shell EnterLobby(Settings settings, string nickName)
	{
		Shell shell = Shell.Start(settings);
		if (nickName != null)
			SignIn(shell, nickName);
		else
			Assert.True(RunUntil(LobbyReady, 40f));
		return shell;
	}

	/// <summary>A new account of that nickname in the lobby; setup changes its state on the server, and the next start signs into it again.</summary>
	public static Shell Lobby(Harness h, string nickName, Action<GameServer.Account> setup)
	{
		Shell shell = Start(h);
		SignIn(shell, nickName);
		if (setup == null)
			return shell;
		lock (h.Server.Accounts)
			setup(Account(h));
		return Restart(h);
	}

	/// <summary>Runs host commands, each of which must succeed, with a second of frames after each.</summary>
	public static void Steps(Shell shell, params string[] steps)
	{
		foreach (string step in steps)
		{
			Assert.Equal(string.Empty, shell.Execute(step));
			Engine.Run(1f);
		}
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

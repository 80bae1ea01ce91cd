// The host's settings, from the command line (--server URL, --data DIR, --home DIR, --lang NAME,
// --develop) or the environment (GAME_SERVER, GAME_DATA, GAME_HOME, GAME_LANG). Without a server
// address the host runs the server stand-in in its own process, on a free loopback port.
using System;
using System.IO;
using UnityEngine;

public class Settings
{
	/// <summary>The game and patch server's address; null: the host runs the server stand-in itself.</summary>
	public string Server;
	/// <summary>The data folder: the scene-held assets, and every asset on the Develop path.</summary>
	public string Data = GameServer.Server.FindDataPath(AppContext.BaseDirectory);
	/// <summary>Where the game keeps its files (Application.persistentDataPath).</summary>
	public string Home = Path.Combine(Path.GetTempPath(), "game-client");
	/// <summary>The device's language.</summary>
	public SystemLanguage Language = SystemLanguage.English;
	/// <summary>Live downloads the asset bundles from the patch server; Develop reads the data folder.</summary>
	public OptionManager.EPathType PathType = OptionManager.EPathType.Live;

	public static Settings Parse(string[] args)
	{
		Settings s = new Settings();
		s.Server = Environment.GetEnvironmentVariable("GAME_SERVER") ?? s.Server;
		s.Data = Environment.GetEnvironmentVariable("GAME_DATA") ?? s.Data;
		s.Home = Environment.GetEnvironmentVariable("GAME_HOME") ?? s.Home;
		string lang = Environment.GetEnvironmentVariable("GAME_LANG");
		for (int i = 0; i < args.Length; i++)
		{
			switch (args[i])
			{
				case "--server": s.Server = args[++i]; break;
				case "--data": s.Data = args[++i]; break;
				case "--home": s.Home = args[++i]; break;
				case "--lang": lang = args[++i]; break;
				case "--develop": s.PathType = OptionManager.EPathType.Develop; break;
			}
		}
		if (lang != null)
			s.Language = (SystemLanguage)Enum.Parse(typeof(SystemLanguage), lang, true);
		return s;
	}

	/// <summary>The server's address without the scheme, as the patch paths take it.</summary>
	public string DownloadPath
	{
		get { return new Uri(Server).Authority; }
	}
}

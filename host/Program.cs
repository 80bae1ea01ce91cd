// The host's start: registers the scenes, loads the splash, then runs one typed command a line
// from standard input (see Shell) until the input ends or says quit.
using System;

public static class Program
{
	public static int Main(string[] args)
	{
		Settings settings = Settings.Parse(args);
		if (settings.Server == null)
		{
			// In the same process the server shares the engine's clock, so `wait` moves both.
			GameServer.Server server = new GameServer.Server(GameServer.Server.FreePort(), settings.Data);
			server.Start();
			settings.Server = "http://127.0.0.1:" + server.Port;
		}
		Shell shell = Shell.Start(settings);
		string line;
		while (!UnityEngine.Engine.QuitRequested && (line = Console.ReadLine()) != null)
		{
			if (line.Trim() == "quit")
				break;
			Console.Write(shell.Execute(line));
			Console.Out.Flush();
		}
		return 0;
	}
}

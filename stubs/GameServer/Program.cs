// Stand-in for the game server, the patch server and the chat server, as its own console program on
// 127.0.0.1. Usage: GameServer [--port N] [--data DIR] [--version V] [--maintenance START END]
// [--sword-seconds N] (seconds for one sword to come back)
using System;
using System.Globalization;
using System.Threading;

namespace GameServer
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			Server server = new Server(5080, Server.FindDataPath(Environment.CurrentDirectory));
			for (int i = 0; i < args.Length; i++)
			{
				switch (args[i])
				{
					case "--port": server.Port = int.Parse(args[++i]); break;
					case "--data": server.DataPath = args[++i]; break;
					case "--version": server.ClientVersion = args[++i]; break;
					case "--maintenance":
						server.MaintenanceStart = DateTime.Parse(args[++i], CultureInfo.InvariantCulture);
						server.MaintenanceEnd = DateTime.Parse(args[++i], CultureInfo.InvariantCulture);
						break;
					case "--sword-seconds": server.SwordRechargeSeconds = int.Parse(args[++i]); break;
				}
			}
			server.Start();
			Console.WriteLine("serving " + server.DataPath + " on http://127.0.0.1:" + server.Port + "/, chat on port " + (server.Port + 1));
			Thread.Sleep(Timeout.Infinite);
			return 0;
		}
	}
}

// The host's start: registers the scenes, loads the splash, then runs one typed command a line
// from standard input (see Shell) until the input ends or says quit.
using System;

public static class Program
{
	public static int Main(string[] args)
	{
		Shell shell = Shell.Start(Settings.Parse(args));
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

// Stand-in for the Unity engine (UnityEngine.Application, Debug, Handheld).
using System;

namespace UnityEngine
{
	public static class Application
	{
		public static string loadedLevelName { get; internal set; }

		/// <summary>The folder the game keeps its files in (set by the host).</summary>
		public static string persistentDataPath = System.IO.Path.GetTempPath();

		/// <summary>The device's language (set by the host).</summary>
		public static SystemLanguage systemLanguage = SystemLanguage.English;

		public static RuntimePlatform platform
		{
			get { return RuntimePlatform.Android; }
		}

		public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;

		public static void Quit()
		{
			Engine.QuitRequested = true;
			Debug.Log("quit");
		}

		public static void OpenURL(string url)
		{
			Debug.Log("open url: " + url);
		}

		public static void LoadLevel(string name)
		{
			Engine.RequestLoad(name, false, new AsyncOperation());
		}

		public static AsyncOperation LoadLevelAsync(string levelName)
		{
			AsyncOperation op = new AsyncOperation();
			Engine.RequestLoad(levelName, false, op);
			return op;
		}

		/// <summary>The scene registered index-th (0 is the first scene the player starts).</summary>
		public static AsyncOperation LoadLevelAsync(int index)
		{
			return LoadLevelAsync(Engine.SceneName(index));
		}

		public static AsyncOperation LoadLevelAdditiveAsync(string levelName)
		{
			AsyncOperation op = new AsyncOperation();
			Engine.RequestLoad(levelName, true, op);
			return op;
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.Error.WriteLine(message);
		}

		public static void LogWarning(object message)
		{
			Console.Error.WriteLine("warning: " + message);
		}

		public static void LogError(object message)
		{
			Engine.Errors.Add(Convert.ToString(message));
			Console.Error.WriteLine("error: " + message);
		}

		public static void LogException(Exception exception)
		{
			Engine.Errors.Add(exception.ToString());
			Console.Error.WriteLine("exception: " + exception);
		}
	}

	/// <summary>The phone's movie player: there is no screen here, so playing a movie logs its file name.</summary>
	public static class Handheld
	{
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
		{
			Debug.Log("movie: " + path);
			return true;
		}

		public static void Vibrate()
		{
		}
	}

	public static class SystemInfo
	{
		/// <summary>One id per machine and user, stable across starts.</summary>
		public static string deviceUniqueIdentifier
		{
			get { return (System.Environment.MachineName + "-" + System.Environment.UserName).ToLowerInvariant(); }
		}
	}

	public enum FullScreenMovieControlMode
	{
		Full = 0,
		Minimal = 1,
		CancelOnInput = 2,
		Hidden = 3,
	}

	public enum FullScreenMovieScalingMode
	{
		None = 0,
		AspectFit = 1,
		AspectFill = 2,
		Fill = 3,
	}
}

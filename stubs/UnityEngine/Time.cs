// Stand-in for the Unity engine (UnityEngine.Time): virtual time, one fixed step a frame; the
// device's clock (DateTime.Now) follows it.
namespace UnityEngine
{
	public static class Time
	{
		private static double s_Time;
		private static double s_Realtime;

		public static float timeScale = 1f;
		public static float fixedDeltaTime = 0.02f;
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static int frameCount { get; private set; }

		internal static void Advance(float step)
		{
			frameCount++;
			unscaledDeltaTime = step;
			deltaTime = step * timeScale;
			s_Time += (double)step * timeScale;
			s_Realtime += step;
			time = (float)s_Time;
			realtimeSinceStartup = (float)s_Realtime;
		}

		internal static void Reset()
		{
			timeScale = 1f;
			fixedDeltaTime = 0.02f;
			s_Time = s_Realtime = 0.0;
			time = deltaTime = unscaledDeltaTime = realtimeSinceStartup = 0f;
			frameCount = 0;
			DeviceClock.Reset();
		}
	}
}

// Stand-in for the device's clock: DateTime.Now follows the engine's virtual time (the real time at
// Engine.Reset plus Time.realtimeSinceStartup), so the game's clock-based timers run with the frames.
// The clock is handed on to the Lib.Harmony package, which redirects DateTime.Now's getter.
using System;
using System.Reflection;
using HarmonyLib;

namespace UnityEngine
{
	internal static class DeviceClock
	{
		private static DateTime s_Start;
		private static bool s_Patched;

		internal static void Reset()
		{
			s_Start = DateTime.UtcNow.ToLocalTime();
			if (s_Patched)
				return;
			MethodInfo now = typeof(DeviceClock).GetMethod("Now", BindingFlags.NonPublic | BindingFlags.Static);
			new Harmony("unityengine.deviceclock").Patch(AccessTools.PropertyGetter(typeof(DateTime), "Now"), new HarmonyMethod(now));
			s_Patched = true;
		}

		private static bool Now(ref DateTime __result)
		{
			__result = s_Start.AddSeconds(Time.realtimeSinceStartup);
			return false;
		}
	}
}

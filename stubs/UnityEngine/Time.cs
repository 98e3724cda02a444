// Stand-in for UnityEngine.Time: game time advanced by the Host one frame at a time.
using System.Diagnostics;

namespace UnityEngine
{
	public static class Time
	{
		internal static Stopwatch clock = Stopwatch.StartNew();
		internal static float unscaledTime;
		internal static double exactTime;

		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static int frameCount { get; internal set; }
		public static float timeScale = 1f;

		public static float fixedDeltaTime
		{
			get { return Host.FixedStep; }
		}

		// Wall-clock time, never behind the frames already stepped.
		public static float realtimeSinceStartup
		{
			get { return System.Math.Max((float)clock.Elapsed.TotalSeconds, unscaledTime); }
		}
	}
}

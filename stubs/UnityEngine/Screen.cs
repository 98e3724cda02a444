// Stand-in for UnityEngine.Screen, SleepTimeout and SystemInfo: a screen of the size the host sets; this machine's facts.
using System;

namespace UnityEngine
{
	public static class Screen
	{
		public static int width = 640;
		public static int height = 960;
		public static int sleepTimeout = SleepTimeout.SystemSetting;
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class SystemInfo
	{
		static string uniqueId;

		public static string operatingSystem
		{
			get { return Environment.OSVersion.ToString(); }
		}

		public static string deviceModel
		{
			get { return Environment.MachineName; }
		}

		// One id a run unless the host sets one, as a device keeps one.
		public static string deviceUniqueIdentifier
		{
			get { return uniqueId ?? (uniqueId = Guid.NewGuid().ToString("N")); }
			set { uniqueId = value; }
		}
	}
}

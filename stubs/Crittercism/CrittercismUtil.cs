// Stand-in for the Crittercism crash-report service's Unity wrapper: there is no crash-report
// service here, so it only keeps what it is told.
using System.Collections.Generic;

public static class CrittercismUtil
{
	public static string version;
	public static string username;
	public static Dictionary<string, string> metadata = new Dictionary<string, string>();

	public static void Init(string appVersion)
	{
		version = appVersion;
	}

	public static void SetMetadata(string[] keys, string[] values)
	{
		for (int i = 0; i < keys.Length; i++)
		{
			metadata[keys[i]] = values[i];
		}
	}

	public static void SetUsername(string name)
	{
		username = name;
	}
}

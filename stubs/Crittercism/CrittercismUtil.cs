// Stand-in for the Crittercism crash-report service's Unity wrapper: there is no crash-report
// service here, so what it is told goes nowhere.
public static class CrittercismUtil
{
	public static void Init(string appVersion)
	{
	}

	public static void SetMetadata(string[] keys, string[] values)
	{
	}

	public static void SetUsername(string name)
	{
	}
}

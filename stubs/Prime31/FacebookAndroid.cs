// Stand-in for Prime31's Facebook plugin (Android side): Facebook is never connected here, so there is no session or token,
// and every login, reauthorization and dialog fails through FacebookManager's events.
using System.Collections.Generic;

public static class FacebookAndroid
{
	internal const string NotConnected = "Facebook is not available on this machine";

	public static void init(bool printDebug)
	{
	}

	public static bool isSessionValid()
	{
		return false;
	}

	public static string getAccessToken()
	{
		return string.Empty;
	}

	public static void logout()
	{
	}

	public static void loginWithPublishPermissions(string[] permissions)
	{
		FacebookManager.RaiseLoginFailed(NotConnected);
	}

	public static void reauthorizeWithPublishPermissions(string[] permissions, FacebookSessionDefaultAudience defaultAudience)
	{
		FacebookManager.RaiseReauthorizationFailed(NotConnected);
	}

	public static void showDialog(string dialogType, Dictionary<string, string> options)
	{
		FacebookManager.RaiseDialogFailed(NotConnected);
	}
}

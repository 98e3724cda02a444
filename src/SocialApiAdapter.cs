using System.Collections.Generic;

/// <summary>
/// The game's one door to the Facebook plugin: session state, login with publish permissions and dialogs. The plugin
/// answers logins and dialogs through FacebookManager's events, which SocialManager listens to.
/// </summary>
public class SocialApiAdapter
{
	private static SocialApiAdapter _instance;

	public static SocialApiAdapter instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new SocialApiAdapter();
			}
			return _instance;
		}
	}

	/// <summary>
	/// Empty when there is no session.
	/// </summary>
	public string GetFacebookAccessToken()
	{
		return FacebookAndroid.getAccessToken();
	}

	public bool IsFacebookConnected()
	{
		return FacebookAndroid.isSessionValid();
	}

	public void FacebookLogout()
	{
		FacebookAndroid.logout();
	}

	public void LoginWithPublishPermissions(string[] permissions)
	{
		FacebookAndroid.loginWithPublishPermissions(permissions);
	}

	public void ReauthorizeWithPublishPermissions(string[] permissions, FacebookSessionDefaultAudience audience)
	{
		FacebookAndroid.reauthorizeWithPublishPermissions(permissions, audience);
	}

	public void FacebookShowDialog(string dialogType, Dictionary<string, string> parameters)
	{
		FacebookAndroid.showDialog(dialogType, parameters);
	}
}

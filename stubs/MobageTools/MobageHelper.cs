// Stand-in for the social SDK's sign-in helper (namespace MobageTools): sign-in gives a local user on this machine; Facebook sign-in never connects.
namespace MobageTools
{
	public class MobageHelper
	{
		private static MobageHelper _instance;

		public static MobageHelper Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new MobageHelper();
				}
				return _instance;
			}
		}

		private bool _registered;

		public bool LoggedIn { get; private set; }

		public bool IsRegisteredUser()
		{
			return LoggedIn && _registered;
		}

		public void LoginWithMobage()
		{
			LoggedIn = true;
			_registered = true;
		}

		public void LoginAsGuest()
		{
			LoggedIn = true;
			_registered = false;
		}

		public void LogIntoMobageWithFacebook()
		{
		}

		public void UpgradeGuestUserWithFacebook()
		{
		}

		public void BackFromPause()
		{
		}

		public void Logout()
		{
			LoggedIn = false;
			_registered = false;
		}
	}
}

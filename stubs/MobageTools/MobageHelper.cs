// Stand-in for the social SDK's sign-in helper (namespace MobageTools): sign-in gives a local user on this machine, kept
// on the device (the persistent folder) across launches until logout, as the SDK keeps its own; Facebook sign-in never connects.
using System.IO;
using UnityEngine;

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

		// The kept sign-in: "registered" or "guest".
		private static string Kept
		{
			get { return Path.Combine(Application.persistentDataPath, "sdk-sign-in"); }
		}

		public bool LoggedIn
		{
			get { return File.Exists(Kept); }
		}

		public bool IsRegisteredUser()
		{
			return LoggedIn && File.ReadAllText(Kept) == "registered";
		}

		public void LoginWithMobage()
		{
			File.WriteAllText(Kept, "registered");
		}

		public void LoginAsGuest()
		{
			File.WriteAllText(Kept, "guest");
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
			if (LoggedIn)
			{
				File.Delete(Kept);
			}
		}
	}
}

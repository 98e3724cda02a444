// Stand-in for the social/billing SDK's (namespace Ixdalor) push notification setting: kept on the device, in a file
// under the persistent path, as the SDK keeps it between launches; no push service.
using System;
using System.IO;

namespace Ixdalor
{
	public static class RemoteNotification
	{
		private static string Setting
		{
			get { return Path.Combine(UnityEngine.Application.persistentDataPath, "remoteNotifications"); }
		}

		public static void getRemoteNotificationsEnabled(Action<SimpleAPIStatus, Error, bool> onComplete)
		{
			onComplete(SimpleAPIStatus.Success, null, File.Exists(Setting) && bool.Parse(File.ReadAllText(Setting)));
		}

		public static void setRemoteNotificationsEnabled(bool isEnabled, Action<SimpleAPIStatus, Error> onComplete)
		{
			File.WriteAllText(Setting, isEnabled.ToString());
			onComplete(SimpleAPIStatus.Success, null);
		}
	}
}

// Stand-in for the social/billing SDK's (namespace Ixdalor) push notification setting: kept in memory, no push service.
using System;

namespace Ixdalor
{
	public static class RemoteNotification
	{
		private static bool enabled;

		public static void getRemoteNotificationsEnabled(Action<SimpleAPIStatus, Error, bool> onComplete)
		{
			onComplete(SimpleAPIStatus.Success, null, enabled);
		}

		public static void setRemoteNotificationsEnabled(bool isEnabled, Action<SimpleAPIStatus, Error> onComplete)
		{
			enabled = isEnabled;
			onComplete(SimpleAPIStatus.Success, null);
		}
	}
}

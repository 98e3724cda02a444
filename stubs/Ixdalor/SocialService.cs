// Stand-in for the social/billing SDK's (namespace Ixdalor) community UI and coin balance button: there is no SDK UI on this machine, so nothing is drawn.
using System;

namespace Ixdalor
{
	public static class SocialService
	{
		public static void showCommunityUI()
		{
		}

		public static void showBalanceButton(int x, int y, int width, int height, Action<SimpleAPIStatus, Error> onComplete)
		{
			onComplete(SimpleAPIStatus.Success, null);
		}

		public static void hideBalanceButton()
		{
		}
	}
}

// Stand-in for the social/billing SDK's (namespace Ixdalor) coin billing: no payment is ever taken, so every debit answers unpaid.
using System;

namespace Ixdalor
{
	public static class Bank
	{
		private const int PurchaseFail = 40004;

		public static void debit(string itemId, int price, Action<SimpleAPIStatus, Error, string> onComplete)
		{
			onComplete(SimpleAPIStatus.Error, new Error(PurchaseFail, "unpaid: no billing on this machine"), null);
		}
	}
}

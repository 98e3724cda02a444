using System;

/// <summary>
/// Buys shop items. The price must be covered by the profile's balance of the currency, or the not-enough callback runs.
/// Food (the game's own currency) is spent by the game server through the session; Crystals (the SDK's coins) are
/// first debited by the SDK's billing, and only a paid debit goes on to the server, which hands over the item.
/// </summary>
public static class IAPManager
{
	public enum Result
	{
		Success,
		Error
	}

	public static bool HaveEnoughCurrency(int price, PurchaseCurrency currency)
	{
		UserProfile profile = Singleton<UserProfileManager>.instance.UserProfile;
		int balance = currency == PurchaseCurrency.Crystals ? profile.moneyCount : profile.foodCount;
		return balance >= price;
	}

	/// <summary>
	/// The callback gets the result and, for an item that creates a creature (the gacha), its character id and the
	/// new instance id; otherwise both are null.
	/// </summary>
	public static void PurchaseItem(int price, string itemId, int shopId, PurchaseCurrency currency, Action notEnoughCallback, Action<Result, string, string> callback)
	{
		if (!HaveEnoughCurrency(price, currency))
		{
			notEnoughCallback();
			return;
		}

		if (currency == PurchaseCurrency.Crystals)
		{
			Ixdalor.Bank.debit(itemId, price, delegate(Ixdalor.SimpleAPIStatus status, Ixdalor.Error error, string transactionId)
			{
				if (status != Ixdalor.SimpleAPIStatus.Success)
				{
					Log.Warning("IAPManager.PurchaseItem: billing refused {0}: {1}", itemId, error.description);
					callback(Result.Error, null, null);
					return;
				}
				PurchaseFromServer(price, itemId, shopId, currency, callback);
			});
			return;
		}

		PurchaseFromServer(price, itemId, shopId, currency, callback);
	}

	private static void PurchaseFromServer(int price, string itemId, int shopId, PurchaseCurrency currency, Action<Result, string, string> callback)
	{
		Singleton<SessionManager>.instance.PurchaseItem(itemId, shopId, (int)currency, price, delegate(ServerUtilities.PurchaseResponse resp)
		{
			if (resp.error != null)
			{
				callback(Result.Error, null, null);
				return;
			}

			string characterID = null;
			string instanceID = null;
			if (resp.Create != null)
			{
				foreach (ServerUtilities.PurchaseCreateDataModel created in resp.Create.Values)
				{
					characterID = created.characterId;
					instanceID = created.instanceId;
				}
			}
			callback(Result.Success, characterID, instanceID);
		});
	}
}

public class ShopDataModel : BaseLocalizationDataModel
{
	/// <summary>
	/// Values follow GiftDataModel.GiftType and PurchaseCurrency where they name the same thing.
	/// </summary>
	public enum ShopItemType
	{
		None = 0,
		Pvp = 1,
		Stamina = 3,
		Food = 4,
		Crystal = 5,
		Character = 7
	}

	public string itemId;
	public ShopItemType itemType;
	public int price;
	public PurchaseCurrency paymentType;
	public int num;
	public string openedAt;
	public string closedAt;

	public static ShopItemType ConvertFromCurrencyType(PurchaseCurrency currency)
	{
		return (ShopItemType)(int)currency;
	}
}

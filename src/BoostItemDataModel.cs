/// <summary>
/// Boost item row: localised name and description, price, and tradable flag.
/// </summary>
public class BoostItemDataModel : BaseLocalizationDataModel
{
	public bool isTradable;
	public int price;
}

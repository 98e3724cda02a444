/// <summary>
/// PVP item data, localized, with tradable and enabled flags and a price.
/// </summary>
public class PvpItemDataModel : BaseLocalizationDataModel
{
	public bool isTradable;
	public bool isEnabled;
	public int price;
}

/// <summary>
/// A gacha's row: two prices and two counts, its opening and closing times and those of its bonus
/// kept as strings, and its isCountDown, isRetry and isLoop settings kept as ints.
/// </summary>
public class GachaDataModel : BaseLocalizationDataModel
{
	public string keyInfo;
	public string itemId;
	public int paymentType;
	public int price1;
	public int price2;
	public int num1;
	public int num2;
	public string openedAt;
	public string closedAt;
	public int displayOrder;
	public int maxDrawNumber;
	public string showCardRule;
	public string bannerId;
	public string bonusBannerId;
	public string bonusCharacterId;
	public string bonusOpenedAt;
	public string bonusClosedAt;
	public string eventId;
	public int isCountDown;
	public string stepUpId;
	public int stepUpNumber;
	public int isRetry;
	public int isLoop;
}

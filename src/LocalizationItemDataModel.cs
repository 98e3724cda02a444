/// <summary>
/// One localisation key (id) with its English, Spanish and Japanese text.
/// </summary>
public class LocalizationItemDataModel : BaseDataModel
{
	public string englishString;
	public string spanishString;
	public string japaneseString;
}

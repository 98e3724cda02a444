/// <summary>
/// A row whose name and description are localisation keys; name and description give the text in
/// the device's language.
/// </summary>
public class BaseLocalizationDataModel : BaseDataModel
{
	public string keyName;
	public string keyDescription;

	public string name
	{
		get { return LocalizationManager.instance.Get(keyName); }
	}

	public string description
	{
		get { return LocalizationManager.instance.Get(keyDescription); }
	}
}

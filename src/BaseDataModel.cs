/// <summary>
/// A row of the data model, keyed by its id.
/// </summary>
public class BaseDataModel
{
	public string id;
}

/// <summary>
/// A map's row: a bundleId and an eventId besides what BaseLocalizationDataModel holds.
/// </summary>
public class MapDataModel : BaseLocalizationDataModel
{
	public int bundleId;
	public int eventId;
}

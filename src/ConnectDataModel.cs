/// <summary>
/// What connecting to the data model file gives: its hash, version and asset URL (CONFIG table).
/// </summary>
public class ConnectDataModel
{
	public string hash;
	public int version;
	public string assetUrl;
}

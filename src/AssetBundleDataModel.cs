/// <summary>
/// A row of ASSET_BUNDLES: the bundle's id and its hash per platform.
/// </summary>
public class AssetBundleDataModel
{
	public int id;
	public int priority;
	public string iPhoneHash;
	public string androidHash;
}

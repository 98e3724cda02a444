/// <summary>
/// Plain holder for a map id, a level id, two first-unlock flags and a rank.
/// </summary>
public class MapLevelState
{
	public string mapId;
	public string levelId;
	public bool isMapFirstUnlock;
	public bool isLevelFirstUnlock;
	public int rank;
}

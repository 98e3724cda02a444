/// <summary>
/// Holds a zone's data; the start's map building uses mapId to gather that map's levels.
/// </summary>
public class ZoneDataModel : BaseLocalizationDataModel
{
	public string mapId;
	public int gameLevelNum;
	public int startGameLevelId;
	public string releaseZoneId;
	public int releaseMapId;
}

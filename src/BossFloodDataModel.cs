/// <summary>
/// Localised flood boss row for a game level, with its rise, pause and drain settings.
/// </summary>
public class BossFloodDataModel : BaseLocalizationDataModel
{
	public int gameLevelId;
	public float riseRate;
	public float riseRateUpdate;
	public float riseRateIncrease;
	public float pauseMinTime;
	public float pauseMaxTime;
	public float drainPerPiece;
}

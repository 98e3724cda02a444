/// <summary>
/// Localised map boss row for a game level: boss size, speed and movement, direction probability as
/// text, timer, points, food and freeze length.
/// </summary>
public class BossMapDataModel : BaseLocalizationDataModel
{
	public int gameLevelId;
	public int bossSizeX;
	public int bossSizeY;
	public int bossSpeed;
	public int bossMaxHorizontalMove;
	public string directionProbability;
	public int bossTimeReduction;
	public int bossPoints;
	public int bossFood;
	public int bossTimer;
	public int blackPoints;
	public int blackFood;
	public int blackAddSpeed;
	public int freezeLength;
}

/// <summary>
/// Localised word boss row for a game level: its word, and ranges for piece movement and recycling.
/// </summary>
public class BossWordDataModel : BaseLocalizationDataModel
{
	public int gameLevelId;
	public string word;
	public int minMovementsBetweenPieces;
	public int maxMovementsBetweenPieces;
	public float minTimeToRecyclePieces;
	public float maxTimeToRecyclePieces;
}

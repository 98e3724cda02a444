/// <summary>
/// Localised shadow boss row for a game level: starting mode, turn limits, damage, shadow count,
/// move timing in turns and seconds, food conversion, and row probabilities kept as text.
/// </summary>
public class BossShadowDataModel : BaseLocalizationDataModel
{
	public int gameLevelId;
	public string modeToStart;
	public int maxTurns;
	public int rushModeStart;
	public int damagePerHit;
	public int numShadows;
	public int minTurnsToMove;
	public int maxTurnsToMove;
	public float minTimeToMove;
	public float maxTimeToMove;
	public int foodConversion;
	public string rowProbabilityForMove;
	public int maxHorizontalMove;
	public string rowProbabilityForRespawn;
}

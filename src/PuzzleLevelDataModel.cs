/// <summary>
/// Puzzle level settings: two probabilities, a drop pattern id, three score thresholds and a time
/// limit.
/// </summary>
public class PuzzleLevelDataModel : BaseDataModel
{
	public int existingProbability;
	public int nonexistingProbability;
	public int dropPatternId;
	public int scoreThreshold_1;
	public int scoreThreshold_2;
	public int scoreThreshold_3;
	public int timeLimit;
}

/// <summary>
/// One row of a named curve: its value, kept as text, at one level.
/// </summary>
public class CharacterGrowthCurveDataModel : BaseDataModel
{
	public string curve;
	public int level;
	public string val;
}

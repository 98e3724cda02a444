/// <summary>
/// One row of a named curve: the exp value at one level.
/// </summary>
public class CharacterLevelDataModel : BaseDataModel
{
	public string curve;
	public int level;
	public int exp;
}

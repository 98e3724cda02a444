/// <summary>
/// A data row pairing a combo count with its multiplier.
/// </summary>
public class PuzzleComboDataModel : BaseDataModel
{
	public int combo;
	public float multiplier;
}

/// <summary>
/// A data row pairing a chain count with its multiplier.
/// </summary>
public class PuzzleChainDataModel : BaseDataModel
{
	public int chain;
	public float multiplier;
}

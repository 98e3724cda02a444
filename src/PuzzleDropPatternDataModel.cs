using UnityEngine;

/**
 * DataModel for the drop patterns inside the puzzle configuration
 */

public class PuzzleDropPatternDataModel : BaseDataModel 
{
	public string dropPatternId;
	public string puzzlePieceId;
	/// <summary>
	/// Stored as given; nothing here checks its range or that patterns sum up.
	/// </summary>
	public float probability;
}

/// <summary>
/// An offline opponent (enemy_party row): its team, the items it may use and its score range.
/// </summary>
public class BotDataModel : BaseDataModel
{
	public int gameLevel;
	public string characterId1;
	public string characterId2;
	public string characterId3;
	public string characterId4;
	public string characterId5;
	public string characterId6;
	public string itemId1;
	public int itemId1Probability;
	public string itemId2;
	public int itemId2Probability;
	public string itemId3;
	public int itemId3Probability;
	public int itemInterval;
	public int scoreMin;
	public int scoreMax;
}

public class GameLevelDataModel : BaseDataModel
{
	public enum BattleType
	{
		Boss,
		PVP
	}

	/// <summary>
	/// The raw battle_type of a boss level; the values are MatchManager.MatchPuzzleType's.
	/// </summary>
	public enum BossType
	{
		BossNormal = 2,
		BossFlood = 21,
		BossWord = 41
	}

	public string zoneId;
	public int gameLevelNo;
	public BossType bossType;
	public BattleType battleType;
	public int puzzleLevelId;
	public string nextGameLevelId;
	public int pointToComplete;
	public string giftId;
	public int maxCharacterInventory;
	public int bundleId;
	public string KeyPlayerRank;
	public string KeyPlayerTitle;
}

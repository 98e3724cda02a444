/// <summary>
/// The game's tuning values (CONSTANT table).
/// </summary>
public class ConstantsDataModel
{
	/// <summary>
	/// Each kind of asset bundle has its ids in its own range: a table's asset_bundle_id plus the
	/// kind's offset is the bundle id (the default battle background 20001 is background 1).
	/// </summary>
	public class AssetBundleOffsets
	{
		public int CREATURES = 10000;
		public int BATTLE_BACKGROUND = 20000;
		public int MAP = 30000;
	}

	public AssetBundleOffsets assetBundleOffsets = new AssetBundleOffsets();

	public int lastGameLevelId;
	public int pointPerfectWin;
	public int pointWin;
	public int pointLose;
	public int pointPerfectLose;
	public int initialPlayerHp;
	public int levelUpHpIncrease;
	public int maxPlayerLev;
	public float puzzleMatchedPieceToFood;
	public float puzzleChainDuration;
	public float puzzleHintDelay;
	public float puzzleFuryModeDuration;
	public int energyTime;
	public int energyUnits;
	public int recycleBaseReturn;
	public int recycleGrowthPerPower;
	public float coffeeGiftTimeoutHours;
	public string gameCenterPrefixId;
	public int lastMapId;
}

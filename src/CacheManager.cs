/*
 * Static tables shared by the whole game while it runs, each mapping a row's id, as a string, to
 * its data model row. Callers such as AchievementManager and BossResultsPopupController read them
 * with the indexer, which throws KeyNotFoundException for an id not loaded, so a table must be
 * filled before any screen that indexes it opens.
 */
using System.Collections.Generic;

/// <summary>
/// The data model tables the game reads often, held in memory by id. DataModelAccess fills them
/// when the data model is cached; characterDM fills as characters are read.
/// </summary>
public static class CacheManager
{
	/// <summary>
	/// A single row rather than a table; it stays null until it is set.
	/// </summary>
	public static ConstantsDataModel constantsDM;
	/// <summary>
	/// Plain text values by key, not data model rows.
	/// </summary>
	public static Dictionary<string, string> tutorialKeyValueDM = new Dictionary<string, string>();

	public static Dictionary<string, CharacterDataModel> characterDM = new Dictionary<string, CharacterDataModel>();
	public static Dictionary<string, MapDataModel> mapDM = new Dictionary<string, MapDataModel>();
	public static Dictionary<string, ZoneDataModel> zoneDM = new Dictionary<string, ZoneDataModel>();
	public static Dictionary<string, GameLevelDataModel> gameLevelDM = new Dictionary<string, GameLevelDataModel>();
	public static Dictionary<string, PvpItemDataModel> pvpItemDM = new Dictionary<string, PvpItemDataModel>();
	public static Dictionary<string, BoostItemDataModel> boostItemDM = new Dictionary<string, BoostItemDataModel>();
	public static Dictionary<string, PuzzleLevelDataModel> puzzleLevelDM = new Dictionary<string, PuzzleLevelDataModel>();
	public static Dictionary<string, PuzzleComboDataModel> puzzleComboDM = new Dictionary<string, PuzzleComboDataModel>();
	public static Dictionary<string, PuzzleChainDataModel> puzzleChainDM = new Dictionary<string, PuzzleChainDataModel>();
	public static Dictionary<string, BossShadowDataModel> bossShadowDM = new Dictionary<string, BossShadowDataModel>();
	public static Dictionary<string, BossFloodDataModel> bossFloodDM = new Dictionary<string, BossFloodDataModel>();
	public static Dictionary<string, BossMapDataModel> bossMapDM = new Dictionary<string, BossMapDataModel>();
	public static Dictionary<string, BossWordDataModel> bossWordDM = new Dictionary<string, BossWordDataModel>();
	/// <summary>
	/// A Dictionary's enumeration order is not defined, so BuyResourcesPopUpController sorts these
	/// rows by price itself before showing them.
	/// </summary>
	public static Dictionary<string, ShopDataModel> shopDM = new Dictionary<string, ShopDataModel>();
	public static Dictionary<string, SkillDataModel> skillDM = new Dictionary<string, SkillDataModel>();
	public static Dictionary<string, PuzzleDropPatternDataModel> puzzleDropPatternDM = new Dictionary<string, PuzzleDropPatternDataModel>();
	public static Dictionary<string, GachaDataModel> gachaDM = new Dictionary<string, GachaDataModel>();
	public static Dictionary<string, AchievementDataModel> achievementDm = new Dictionary<string, AchievementDataModel>();
	public static Dictionary<string, GiftDataModel> giftDm = new Dictionary<string, GiftDataModel>();
	public static Dictionary<string, WorldMapDataModel> worldDm = new Dictionary<string, WorldMapDataModel>();
	/// <summary>
	/// Keyed by the boss kind's enum number as text: BossResultsPopupController looks up
	/// ((int)typeOfBoss).ToString(), so a kind numbered 3 has the key "3".
	/// </summary>
	public static Dictionary<string, BossShopDataModel> bossShopDm = new Dictionary<string, BossShopDataModel>();
}

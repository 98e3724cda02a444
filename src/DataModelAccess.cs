using System;
using System.Collections.Generic;
using Mono.Data.Sqlite;

public class DataModelAccess : AccessBase
{
	public DataModelAccess ()
	{
		// BOOST_ITEM_SELECT_SQL and PVP_ITEM_SELECT_SQL both name the "item" table. Their public
		// getters supply their own join queries and use these readers only to map columns.
		BOOST_ITEM_SELECT_SQL	=	new DataModelReader<BoostItemDataModel>("item", CreateItemReader);
		BOSS_FLOOD_SELECT_SQL	=	new DataModelReader<BossFloodDataModel>("boss_flood", CreateBossFloodReader);
		BOSS_MAP_SELECT_SQL		=	new DataModelReader<BossMapDataModel>("boss_black", CreateBossMapReader);
		BOSS_SHADOW_SELECT_SQL	=	new DataModelReader<BossShadowDataModel>("boss_shadow", CreateBossShadowReader);
		BOSS_SHOP_SELECT_SQL	=	new DataModelReader<BossShopDataModel>("boss_shop", CreateBossShopReader);
		BOSS_WORD_SELECT_SQL	=	new DataModelReader<BossWordDataModel>("boss_word", CreateBossWordReader);
		BOT_SELECT_SQL			=	new DataModelReader<BotDataModel>("enemy_party", CreateBotReader);
		CHARACTER_SELECT_SQL	=	new DataModelReader<CharacterDataModel>("character", CreateCharacterReader);
		CHARACTER_LEVEL_SELECT_SQL				=	new DataModelReader<CharacterLevelDataModel>("character_level", CreateCharacterLevelReader);
		CHARACTER_GROWTH_CURVE_SELECT_SQL		=	new DataModelReader<CharacterGrowthCurveDataModel>("character_growth_curve", CreateCharacterGrowthCurveReader);
		GACHA_SELECT_SQL		=	new DataModelReader<GachaDataModel>("gacha", CreateGachaReader);
		GAME_LEVEL_SELECT_SQL	=	new DataModelReader<GameLevelDataModel>("game_level", CreateGameLevelReader);
		GIFT_SELECT_SQL			=	new DataModelReader<GiftDataModel>("gift", CreateGiftReader);
		LOCALIZATION_SELECT_SQL	=	new DataModelReader<LocalizationItemDataModel>("localization", CreateLocalizationItemReader);
		NARRATIVE_LOCALIZATION_SELECT_SQL	=	new DataModelReader<LocalizationItemDataModel>("narrative_localization", CreateLocalizationItemReader);
		MAP_SELECT_SQL			=	new DataModelReader<MapDataModel>("map", CreateMapReader);
		// Resolves to the NarrativeDataModel overload of CreateMapReader.
		NARRATIVE_SELECT_SQL	=	new DataModelReader<NarrativeDataModel>("narrative", CreateMapReader);
		PUZZLE_CHAIN_SELECT_SQL	=	new DataModelReader<PuzzleChainDataModel>("puzzle_chain_special",CreatePuzzleChainReader);
		PUZZLE_COMBO_SELECT_SQL	=	new DataModelReader<PuzzleComboDataModel>("puzzle_combo", CreatePuzzleComboReader);
		PUZZLE_DROP_PATTERN_SELECT_SQL	=	new DataModelReader<PuzzleDropPatternDataModel>("puzzle_drop_pattern",CreatePuzzleDropPatternReader);
		PUZZLE_LEVEL_SELECT_SQL	=	new DataModelReader<PuzzleLevelDataModel>("puzzle_level", CreatePuzzleLevelReader);
		PVP_ITEM_SELECT_SQL		=	new DataModelReader<PvpItemDataModel>("item", CreatePvpItemReader);
		SHOP_SELECT_SQL			=	new DataModelReader<ShopDataModel>("shop", CreateShopReader);
		SKILL_SELECT_SQL		=	new DataModelReader<SkillDataModel>("skill", CreateSkillReader);
		// Shares the "map" table with MAP_SELECT_SQL but maps it into a different model.
		WORLDMAP_SELECT_SQL		=	new DataModelReader<WorldMapDataModel>("map", CreateWorldMapReader);
		ZONE_SELECT_SQL			=	new DataModelReader<ZoneDataModel>("zone", CreateZoneReader);
		ACHIEVEMENT_SELECT_SQL	=	new DataModelReader<AchievementDataModel>("achievement", CreateAchievementReader);
	}

	public delegate Error GetAllDelegate<T>(out List<T> list);

	/// <summary>
	/// Shared by every instance. See GetAllLocalizationItems.
	/// </summary>
	static bool firstLocalizationRead = false;
	
	// Each table is setup with a table class and a reader that fills in those
	// aspects of the SQL query it knows about. After some settings, they are
	// ready to go! There are a couple being built just to make things easier
	// for things like proceedural code to choose the right table

	private DataModelReader<AchievementDataModel> ACHIEVEMENT_SELECT_SQL;
	private DataModelReader<BoostItemDataModel> BOOST_ITEM_SELECT_SQL;
	private DataModelReader<BossFloodDataModel> BOSS_FLOOD_SELECT_SQL;
	private DataModelReader<BossMapDataModel> BOSS_MAP_SELECT_SQL;
	private DataModelReader<BossShadowDataModel> BOSS_SHADOW_SELECT_SQL;
	private DataModelReader<BossShopDataModel> BOSS_SHOP_SELECT_SQL;
	private DataModelReader<BossWordDataModel> BOSS_WORD_SELECT_SQL;
	private DataModelReader<BotDataModel> BOT_SELECT_SQL;
	private DataModelReader<CharacterDataModel> CHARACTER_SELECT_SQL;
	private DataModelReader<CharacterLevelDataModel> CHARACTER_LEVEL_SELECT_SQL;
	private DataModelReader<CharacterGrowthCurveDataModel> CHARACTER_GROWTH_CURVE_SELECT_SQL;
	private DataModelReader<GachaDataModel> GACHA_SELECT_SQL;
	private DataModelReader<GameLevelDataModel> GAME_LEVEL_SELECT_SQL;
	private DataModelReader<GiftDataModel> GIFT_SELECT_SQL;
	private DataModelReader<LocalizationItemDataModel> LOCALIZATION_SELECT_SQL;
	private DataModelReader<LocalizationItemDataModel> NARRATIVE_LOCALIZATION_SELECT_SQL;
	private DataModelReader<MapDataModel> MAP_SELECT_SQL;
	private DataModelReader<NarrativeDataModel> NARRATIVE_SELECT_SQL;
	private DataModelReader<PuzzleChainDataModel> PUZZLE_CHAIN_SELECT_SQL;
	private DataModelReader<PuzzleComboDataModel> PUZZLE_COMBO_SELECT_SQL;
	private DataModelReader<PuzzleDropPatternDataModel> PUZZLE_DROP_PATTERN_SELECT_SQL;
	private DataModelReader<PuzzleLevelDataModel> PUZZLE_LEVEL_SELECT_SQL;
	private DataModelReader<PvpItemDataModel> PVP_ITEM_SELECT_SQL;
	private DataModelReader<ShopDataModel> SHOP_SELECT_SQL;
	private DataModelReader<SkillDataModel> SKILL_SELECT_SQL;
	private DataModelReader<WorldMapDataModel> WORLDMAP_SELECT_SQL;
	private DataModelReader<ZoneDataModel> ZONE_SELECT_SQL;

	// Doubles single quotes so a value can sit inside a quoted SQL literal.
	static string EscapeSqlLiteral(string value)
	{
		return value == null ? null : value.Replace("'", "''");
	}

	private static void CreateAchievementReader(DataModelReader<AchievementDataModel> dmReader)
	{
		// The text key, not the numeric id column, becomes the model id, and so it is also the
		// cache dictionary key.
		dmReader.AddItem ("key", delegate{dmReader.model.id = dmReader.ReadOneValue<string>(); }     );
		// The stored Game Center id is the cached prefix followed by the decimal row id, so a
		// prefix "ach_" and id 7 give "ach_7". Constants must be cached before this reader runs.
		dmReader.AddItem ("id", delegate{dmReader.model.gameCenterId = CacheManager.constantsDM.gameCenterPrefixId + dmReader.ReadOneValue<int>().ToString();});
		dmReader.AddItem ("key_name", delegate{dmReader.model.keyName = dmReader.ReadOneValue<string>(); });
		dmReader.AddItem ("key_description", delegate{dmReader.model.keyDescription = dmReader.ReadOneValue<string>(); });
		dmReader.AddItem ("game_stat_key", delegate{dmReader.model.gameStatKey = dmReader.ReadOneValue<string>(); });
		dmReader.AddItem ("fb_points", delegate{dmReader.model.fbPoints = dmReader.ReadOneValue<int>(); });
		dmReader.AddItem ("ios_points", delegate{dmReader.model.iosPoints = dmReader.ReadOneValue<int>(); });
		dmReader.AddItem ("google_points", delegate {dmReader.model.googlePoints = dmReader.ReadOneValue<int>(); } );
		// The text must match an operationType name exactly, or Enum.Parse throws.
		dmReader.AddItem ("operation", delegate{dmReader.model.operation = (ComparationDataModel.operationType)Enum.Parse(typeof(ComparationDataModel.operationType), dmReader.ReadOneValue<string>()); });
		dmReader.AddItem ("comparison", delegate{dmReader.model.comparison = dmReader.ReadOneValue<string>(); } );
		//No space allowed in enum
		dmReader.AddItem ("type",delegate{dmReader.model.type =  (AchievementDataModel.achievementType) Enum.Parse(typeof(AchievementDataModel.achievementType),dmReader.ReadOneValue<string>().Replace(" ", string.Empty)); } );
		dmReader.AddItem ("gift_id",delegate{dmReader.model.giftId =  dmReader.ReadOneValue<int>().ToString(); } );
	}

	public Error GetAllAchievements(out List<AchievementDataModel> achievement)
	{
		// This orders by the numeric id column, while the cache keys by the text key.
		return GetList<AchievementDataModel>(ACHIEVEMENT_SELECT_SQL.sqlRequest + " ORDER BY id",out achievement, ACHIEVEMENT_SELECT_SQL.MakeSqlRequest);
	}

	const string		ASSET_BUNDLE_SELECT_SQL		=	"SELECT id,priority,iphone_hash,android_hash,osxeditor_hash FROM ASSET_BUNDLES ";
	/// <summary>
	/// Columns are read by position, so their order must match ASSET_BUNDLE_SELECT_SQL. GetString
	/// throws on a NULL hash.
	/// </summary>
	AssetBundleDataModel ReadAssetBundleDataModel(SqliteDataReader reader)
	{
		AssetBundleDataModel m = new AssetBundleDataModel();
		int idx	=	0;
		m.id				=	reader.GetInt32(idx++);
		m.priority			=	reader.GetInt32(idx++);
		m.iPhoneHash		=	reader.GetString(idx++);
		m.androidHash		=	reader.GetString(idx++);
		return m;
	}

	public Error	GetSingleAssetBundle(int id, out AssetBundleDataModel m)
	{
		return GetSingle<AssetBundleDataModel>(ASSET_BUNDLE_SELECT_SQL+"WHERE id="+id, out m, ReadAssetBundleDataModel);
	}

	public Error	GetAllAssetBundles(out List<AssetBundleDataModel> assetBundles)
	{
		// Lower priority values come first, and id breaks ties.
		return GetList<AssetBundleDataModel>(ASSET_BUNDLE_SELECT_SQL+"ORDER BY priority,id", out assetBundles, ReadAssetBundleDataModel);
	}

	/// <summary>
	/// Upserts one asset bundle row by id. An existing row gets a single hash column updated, and
	/// the Android hash takes precedence when both are set. A new row is inserted with any missing
	/// hash stored as an empty string. Exceptions are returned as an Error, and null means success.
	/// </summary>
	public Error	InsertAssetBundle(AssetBundleDataModel m) 
	{
		try
		{
			if(!IsConnected())
				return Error.NotConnected();
			else
			{
				// The write runs inside the reader callback, while the select's reader is still
				// open on the same connection.
				OpenReader("select id from ASSET_BUNDLES where id=" + m.id, delegate(SqliteDataReader reader) {
					// if we read, then we are updating, if we fail read, we are inserting
					if(reader.Read())
					{
						// Update the current entry to have either the correct iphone or android hash
						using(var cmd = db.CreateCommand())
						{
							cmd.CommandText = "update asset_bundles set ";
							if(m.androidHash != null)
							{
								cmd.CommandText += "android_hash=?";
								SqliteParameter hashParam = cmd.CreateParameter();
								hashParam.Value = m.androidHash;
								cmd.Parameters.Add(hashParam);
							}
							else if(m.iPhoneHash != null)
							{
								cmd.CommandText += "iphone_hash=?";
								SqliteParameter hashParam = cmd.CreateParameter();
								hashParam.Value = m.iPhoneHash;
								cmd.Parameters.Add(hashParam);
							}
							// id is an int, so concatenating it cannot carry quote characters.
							cmd.CommandText += " where id=" + m.id;
							Log.Info(cmd.CommandText);
							cmd.ExecuteNonQuery();
						}
					}
					else
					{
						// insert, if a hash is missing, then it is empty
						// cant use model reader here, doing it manually
						using(var cmd = db.CreateCommand())
						{
							cmd.CommandText = "INSERT INTO ASSET_BUNDLES(id,priority,iphone_hash,android_hash) VALUES(?,?,?,?)";
							SqliteParameter param;
							param			= cmd.CreateParameter();
							param.Value     = m.id;
							cmd.Parameters.Add(param);
							param			= cmd.CreateParameter();
							param.Value     = m.priority;
							cmd.Parameters.Add(param);
							param			= cmd.CreateParameter();
							if(m.iPhoneHash!=null)
								param.Value = m.iPhoneHash;
							else
								param.Value = string.Empty;
							cmd.Parameters.Add(param);
							param			= cmd.CreateParameter();
							if(m.androidHash!=null)
								param.Value = m.androidHash;
							else
								param.Value = string.Empty;
							cmd.Parameters.Add(param);
							cmd.ExecuteNonQuery();
						}
					}
				});
				return null;
			}
		}
		catch(Exception e)
		{
			return new Error(Error.Code.Exception, e.ToString());
		}
	}

	/// <summary>
	/// Only type 2 items are read, with the price from the shop row where num = 1, so each item
	/// gets a single price.
	/// </summary>
	const string		BOOST_SELECT_SQL			=	"SELECT item.id , item.key_name , item.key_description , item.is_tradable , shop.price "+
														"FROM item, shop WHERE item.id = shop.item_id and shop.num = 1 and item.type = 2 ORDER BY item.id ASC";
	static void CreateItemReader(DataModelReader<BoostItemDataModel> dmReader)
	{
		dmReader.AddItem ("id"				, delegate{dmReader.model.id					= dmReader.ReadOneValue<int>().ToString(); }	);
		dmReader.AddItem ("key_name"		, delegate{dmReader.model.keyName				= dmReader.ReadOneValue<string>(); }			);
		dmReader.AddItem ("key_description"	, delegate{dmReader.model.keyDescription		= dmReader.ReadOneValue<string>(); }			);
		dmReader.AddItem ("is_tradable"		, delegate{dmReader.model.isTradable			= dmReader.ReadOneValue<int>()==1?true:false; }	);
		dmReader.AddItem ("price"			, delegate{dmReader.model.price					= dmReader.ReadOneValue<int>(); }				);
	}

	public Error GetAllBoostItems(out List<BoostItemDataModel> boostItems)
	{
		// The text of BOOST_SELECT_SQL is used instead of the reader's own request. The reader
		// still maps the returned columns by name.
		return GetList<BoostItemDataModel>(BOOST_SELECT_SQL, out boostItems, BOOST_ITEM_SELECT_SQL.MakeSqlRequest);
	}

	static void CreateBossFloodReader(DataModelReader<BossFloodDataModel> dmReader)
	{	
		dmReader.AddItem ("id"					,	delegate{ dmReader.model.id						=	dmReader.ReadOneValue<int>().ToString(); }	);
		dmReader.AddItem ("key_name"			,	delegate{ dmReader.model.keyName				=	dmReader.ReadOneValue<string>(); }			);
		dmReader.AddItem ("game_level_id"		,	delegate{ dmReader.model.gameLevelId			=	dmReader.ReadOneValue<int>();}				);
		dmReader.AddItem ("rise_rate"			,	delegate{ dmReader.model.riseRate				=	dmReader.ReadOneValue<float>(); }			);
		dmReader.AddItem ("rise_rate_update"	,	delegate{ dmReader.model.riseRateUpdate			=	dmReader.ReadOneValue<float>(); }			);
		dmReader.AddItem ("rise_rate_increase"	,	delegate{ dmReader.model.riseRateIncrease		=	dmReader.ReadOneValue<float>(); }			);
		dmReader.AddItem ("pause_min_time"		,	delegate{ dmReader.model.pauseMinTime			=	dmReader.ReadOneValue<float>(); }			);
		dmReader.AddItem ("pause_max_time"		,	delegate{ dmReader.model.pauseMaxTime			=	dmReader.ReadOneValue<float>(); }			);
		dmReader.AddItem ("drain_per_piece"		,	delegate{ dmReader.model.drainPerPiece			=	dmReader.ReadOneValue<float>(); }			);
	}

	public Error GetAllFloodBosses(out List<BossFloodDataModel> floodBosses)
	{
		// Highest id first.
		Error err = GetList<BossFloodDataModel>(	BOSS_FLOOD_SELECT_SQL.sqlRequest + " ORDER BY id DESC",
													out floodBosses,
													BOSS_FLOOD_SELECT_SQL.MakeSqlRequest);	
		return err;
	}

	static void CreateBossMapReader (DataModelReader<BossMapDataModel> dmReader)
	{
		dmReader.AddItem ("id",delegate{dmReader.model.id = dmReader.ReadOneValue<int>().ToString(); });
		dmReader.AddItem ("key_name",delegate{dmReader.model.keyName = dmReader.ReadOneValue<string>(); });
		dmReader.AddItem ("game_level_id", delegate{dmReader.model.gameLevelId = dmReader.ReadOneValue<int>(); });
		dmReader.AddItem ("boss_size_x",delegate{dmReader.model.bossSizeX = dmReader.ReadOneValue<int>(); });
		dmReader.AddItem ("boss_size_y",delegate{dmReader.model.bossSizeY = dmReader.ReadOneValue<int>(); });
		dmReader.AddItem ("boss_speed",delegate{dmReader.model.bossSpeed = dmReader.ReadOneValue<int>(); });
		dmReader.AddItem ("boss_max_horizontal_move",delegate{dmReader.model.bossMaxHorizontalMove = dmReader.ReadOneValue<int>(); });
		dmReader.AddItem ("boss_moving_probability",delegate{dmReader.model.directionProbability = dmReader.ReadOneValue<string>(); });
		dmReader.AddItem ("boss_time_lost_per_hit",delegate{dmReader.model.bossTimeReduction = dmReader.ReadOneValue<int>(); });
		dmReader.AddItem ("boss_point",delegate{dmReader.model.bossPoints = dmReader.ReadOneValue<int>(); });
		dmReader.AddItem ("boss_food",delegate{dmReader.model.bossFood = dmReader.ReadOneValue<int>(); });
		dmReader.AddItem ("boss_reappear",delegate{dmReader.model.bossTimer= dmReader.ReadOneValue<int>(); });
		dmReader.AddItem ("black_point",delegate{dmReader.model.blackPoints = dmReader.ReadOneValue<int>(); });
		dmReader.AddItem ("black_food",delegate{dmReader.model.blackFood = dmReader.ReadOneValue<int>(); });
		dmReader.AddItem ("black_add_speed", delegate{dmReader.model.blackAddSpeed = dmReader.ReadOneValue<int>(); });
		dmReader.AddItem ("black_time_frozen", delegate{dmReader.model.freezeLength = dmReader.ReadOneValue<int>(); } );
	}

	public Error GetAllMapBosses(out List<BossMapDataModel> mapBosses)
	{
		Error err = GetList<BossMapDataModel>(	BOSS_MAP_SELECT_SQL.sqlRequest + " ORDER BY id DESC", 
												out mapBosses, 
												BOSS_MAP_SELECT_SQL.MakeSqlRequest);	
		return err;
	}

	static void CreateBossShadowReader(DataModelReader<BossShadowDataModel> dmReader)
	{
		dmReader.AddItem ("id",delegate{dmReader.model.id = dmReader.ReadOneValue<int>().ToString(); });
		dmReader.AddItem ("key_name",delegate{dmReader.model.keyName = dmReader.ReadOneValue<string>(); });
		dmReader.AddItem ("game_level_id",delegate{dmReader.model.gameLevelId = dmReader.ReadOneValue<int>(); });
		dmReader.AddItem ("key_mode_to_start",delegate{dmReader.model.modeToStart = dmReader.ReadOneValue<string>(); });
		dmReader.AddItem ("max_turns",delegate{dmReader.model.maxTurns = dmReader.ReadOneValue<int>();});
		dmReader.AddItem ("rush_mode_start",delegate{dmReader.model.rushModeStart = dmReader.ReadOneValue<int>(); });
		dmReader.AddItem ("damage_per_hit",delegate{dmReader.model.damagePerHit = dmReader.ReadOneValue<int>(); });
		dmReader.AddItem ("number_of_entity",delegate{dmReader.model.numShadows = dmReader.ReadOneValue<int>(); });
		dmReader.AddItem ("min_turns_to_move",delegate{dmReader.model.minTurnsToMove = dmReader.ReadOneValue<int>(); });
		dmReader.AddItem ("max_turns_to_move",delegate{dmReader.model.maxTurnsToMove = dmReader.ReadOneValue<int>(); });
		dmReader.AddItem ("min_time_to_move",delegate{dmReader.model.minTimeToMove = dmReader.ReadOneValue<float>(); });
		dmReader.AddItem ("max_time_to_move",delegate{dmReader.model.maxTimeToMove = dmReader.ReadOneValue<float>(); });
		dmReader.AddItem ("food_conversion",delegate{dmReader.model.foodConversion = dmReader.ReadOneValue<int>(); });
		dmReader.AddItem ("moving_piece_probability",delegate{dmReader.model.rowProbabilityForMove = dmReader.ReadOneValue<string>(); });
		dmReader.AddItem ("max_horizontal_move",delegate{dmReader.model.maxHorizontalMove = dmReader.ReadOneValue<int>(); });
		dmReader.AddItem ("placement_probability",delegate{dmReader.model.rowProbabilityForRespawn = dmReader.ReadOneValue<string>(); });
	}

	public Error GetAllShadowBosses(out List<BossShadowDataModel> bosses)
	{
		Error err = GetList<BossShadowDataModel>(	BOSS_SHADOW_SELECT_SQL.sqlRequest + " ORDER BY id DESC", 
													out bosses, 
													BOSS_SHADOW_SELECT_SQL.MakeSqlRequest);
		return err;
	}

	static void CreateBossShopReader(DataModelReader<BossShopDataModel> dmReader)
	{
		dmReader.AddItem("id"				, delegate{dmReader.model.id			=	dmReader.ReadOneValue<int>().ToString(); }		);
		dmReader.AddItem("key_name"			, delegate{dmReader.model.keyName			=	dmReader.ReadOneValue<string>(); }				);
		dmReader.AddItem("key_description"	, delegate{dmReader.model.keyDescription	=	dmReader.ReadOneValue<string>(); }				);
		dmReader.AddItem("price_increment"	, delegate{dmReader.model.priceIncrement	=	dmReader.ReadOneValue<int>(); }					);
		dmReader.AddItem("price_base"		, delegate{dmReader.model.priceBase			=	dmReader.ReadOneValue<int>(); }					);
		dmReader.AddItem("payment_type"		, delegate{dmReader.model.paymentType		=	(PurchaseCurrency)dmReader.ReadOneValue<int>(); });
		dmReader.AddItem("arg1"				, delegate{dmReader.model.arg1				=	dmReader.ReadOneValue<int>(); }					);
		dmReader.AddItem("arg2"				, delegate{dmReader.model.arg2				=	dmReader.ReadOneValue<int>(); }					);
		dmReader.AddItem("arg3"				, delegate{dmReader.model.arg3				=	dmReader.ReadOneValue<string>(); }				);
	}

	public Error GetAllBoosShop(out List<BossShopDataModel> bossShops)
	{
		var res =	GetList<BossShopDataModel>(	BOSS_SHOP_SELECT_SQL.sqlRequest + " ORDER BY id",
													out bossShops,
													BOSS_SHOP_SELECT_SQL.MakeSqlRequest);

		return res;
	}

	static void CreateBossWordReader(DataModelReader<BossWordDataModel> dmReader)
	{
		dmReader.AddItem ("id"						,	delegate{ dmReader.model.id							=	dmReader.ReadOneValue<int>().ToString(); }	);
		dmReader.AddItem ("key_name"				,	delegate{ dmReader.model.keyName					=	dmReader.ReadOneValue<string>(); }			);
		dmReader.AddItem ("game_level_id"			,	delegate{ dmReader.model.gameLevelId				=	dmReader.ReadOneValue<int>(); }				);
		dmReader.AddItem ("word"					,	delegate{ dmReader.model.word						=	dmReader.ReadOneValue<string>(); }			);
		dmReader.AddItem ("min_movements_between_pieces",	delegate{ dmReader.model.minMovementsBetweenPieces	=	dmReader.ReadOneValue<int>(); }				);
		dmReader.AddItem ("max_movements_between_pieces",	delegate{ dmReader.model.maxMovementsBetweenPieces	=	dmReader.ReadOneValue<int>(); }				);
		dmReader.AddItem ("min_time_to_recycle_pieces",		delegate{ dmReader.model.minTimeToRecyclePieces		=	dmReader.ReadOneValue<float>(); }			);
		dmReader.AddItem ("max_time_to_recycle_pieces",		delegate{ dmReader.model.maxTimeToRecyclePieces		=	dmReader.ReadOneValue<float>(); }			);
	}

	public Error GetAllWordBosses(out List<BossWordDataModel> bosses)
	{
		Error err = GetList<BossWordDataModel>(	BOSS_WORD_SELECT_SQL.sqlRequest + " ORDER BY id DESC",
												out bosses,
												BOSS_WORD_SELECT_SQL.MakeSqlRequest);
		return err;
	}

	static void CreateBotReader(DataModelReader<BotDataModel> dmReader)
	{
		dmReader.AddItem ("id"					, delegate{dmReader.model.id					=	dmReader.ReadOneValue<int>().ToString(); }  );
		dmReader.AddItem ("game_level"			, delegate{dmReader.model.gameLevel			=	dmReader.ReadOneValue<int>(); }				);
		dmReader.AddItem ("character_id1"		, delegate{dmReader.model.characterId1		=	dmReader.ReadOneValue<int>().ToString(); }  );
		dmReader.AddItem ("character_id2"		, delegate{dmReader.model.characterId2		=	dmReader.ReadOneValue<int>().ToString(); }	);
		dmReader.AddItem ("character_id3"		, delegate{dmReader.model.characterId3		=	dmReader.ReadOneValue<int>().ToString(); }	);
		dmReader.AddItem ("character_id4"		, delegate{dmReader.model.characterId4		=	dmReader.ReadOneValue<int>().ToString(); }	);
		dmReader.AddItem ("character_id5"		, delegate{dmReader.model.characterId5		=	dmReader.ReadOneValue<int>().ToString(); }	);
		dmReader.AddItem ("character_id6"		, delegate{dmReader.model.characterId6		=	dmReader.ReadOneValue<int>().ToString(); }	);
		dmReader.AddItem ("item_id1"			, delegate{dmReader.model.itemId1				=	dmReader.ReadOneValue<int>().ToString(); }  );
		dmReader.AddItem ("item_id1_probability", delegate{dmReader.model.itemId1Probability	=	dmReader.ReadOneValue<int>(); }				);
		dmReader.AddItem ("item_id2"			, delegate{dmReader.model.itemId2				=	dmReader.ReadOneValue<int>().ToString(); }  );
		dmReader.AddItem ("item_id2_probability", delegate{dmReader.model.itemId2Probability	=	dmReader.ReadOneValue<int>(); }				);
		dmReader.AddItem ("item_id3"			, delegate{dmReader.model.itemId3				=	dmReader.ReadOneValue<int>().ToString(); }  );
		dmReader.AddItem ("item_id3_probability", delegate{dmReader.model.itemId3Probability	=	dmReader.ReadOneValue<int>(); }				);
		dmReader.AddItem ("item_interval"		, delegate{dmReader.model.itemInterval		=	dmReader.ReadOneValue<int>(); }				);
		dmReader.AddItem ("score_min"			, delegate{dmReader.model.scoreMin			=	dmReader.ReadOneValue<int>(); }				);
		dmReader.AddItem ("score_max"			, delegate{dmReader.model.scoreMax			=	dmReader.ReadOneValue<int>(); }				);
	}

	public Error GetAllBots(out List<BotDataModel> bots)
	{
		// Unordered, so the row order is whatever SQLite returns.
		Error err = GetList<BotDataModel>(	BOT_SELECT_SQL.sqlRequest,	
											out bots, 
											BOT_SELECT_SQL.MakeSqlRequest);
		return err;
	}

	static void CreateCharacterReader(DataModelReader<CharacterDataModel> dmReader)
	{
		dmReader.AddItem ("id"							, delegate{dmReader.model.id					=	dmReader.ReadOneValue<int>().ToString(); }	);
		dmReader.AddItem ("key_name"					, delegate{dmReader.model.keyName				=	dmReader.ReadOneValue<string>(); }			);
		dmReader.AddItem ("key_description"				, delegate{dmReader.model.keyDescription		=	dmReader.ReadOneValue<string>(); }			);
		dmReader.AddItem ("type"						, delegate{dmReader.model.type					=	(CharacterDataModel.Type)dmReader.ReadOneValue<int>(); }	);
		dmReader.AddItem ("rarity"						, delegate{dmReader.model.rarity				=	(CharacterDataModel.RarityType)dmReader.ReadOneValue<int>(); } );
		dmReader.AddItem ("power"						, delegate{dmReader.model.power					=	dmReader.ReadOneValue<int>(); }				);
		dmReader.AddItem ("max_power"					, delegate{dmReader.model.maxPower				=	dmReader.ReadOneValue<int>(); }				);
		dmReader.AddItem ("max_level"					, delegate{dmReader.model.maxLevel				=	dmReader.ReadOneValue<int>(); }				);
		dmReader.AddItem ("evolution"					, delegate{dmReader.model.evolution				=	dmReader.ReadOneValue<int>(); }				);
		dmReader.AddItem ("max_evolution"				, delegate{dmReader.model.maxEvolution			=	dmReader.ReadOneValue<int>(); }				);
		dmReader.AddItem ("key_growth_curve"			, delegate{dmReader.model.keyGrowthCurve		=	dmReader.ReadOneValue<string>(); }			);
		dmReader.AddItem ("price"						, delegate{dmReader.model.price					=	dmReader.ReadOneValue<int>(); }				);
		dmReader.AddItem ("skill_id1"					, delegate{dmReader.model.skillId1				=	dmReader.ReadOneValue<int>(); }				);
		dmReader.AddItem ("skill_id2"					, delegate{dmReader.model.skillId2				=	dmReader.ReadOneValue<int>(); }				);
		dmReader.AddItem ("skill_id3"					, delegate{dmReader.model.skillId3				=	dmReader.ReadOneValue<int>(); }				);
		dmReader.AddItem ("unlock_player_level"			, delegate{dmReader.model.unlockPlayerLevel		=	dmReader.ReadOneValue<int>(); }				);
		// An asset_bundle_id of -1 is kept as -1, meaning no bundle. Any other id is shifted into
		// the creature range, so an id of 3 with a CREATURES offset of 100 becomes 103. This runs
		// at read time, so constants must already be cached.
		dmReader.AddItem ("asset_bundle_id"				, delegate{dmReader.model.bundleId				=	dmReader.ReadOneValue<int>()==-1 ? -1 : dmReader.ReadOneValue<int>()+CacheManager.constantsDM.assetBundleOffsets.CREATURES; } );
		dmReader.AddItem ("is_tradable"					, delegate{dmReader.model.isTradable			=	dmReader.ReadOneValue<int>()==1; }			);
		dmReader.AddItem ("is_enabled"					, delegate{dmReader.model.isEnabled 			=	dmReader.ReadOneValue<int>()==1; }			);
	}

	private Error GetSingleCharacter(string id, out CharacterDataModel m)
	{
		// The id is escaped because it is placed inside a quoted literal.
		return GetSingle<CharacterDataModel>(CHARACTER_SELECT_SQL.sqlRequest + " WHERE id='"+EscapeSqlLiteral(id)+"'", out m, CHARACTER_SELECT_SQL.MakeSqlRequest);
	}

	public Error GetAllCharacters(out List<CharacterDataModel> characters)
	{
		// Characters are returned by unlock level, low first, so an early unlock wins among
		// duplicate ids in the cache.
		return GetList<CharacterDataModel>(CHARACTER_SELECT_SQL.sqlRequest+" ORDER BY unlock_player_level ASC", out characters, CHARACTER_SELECT_SQL.MakeSqlRequest);
	}

	static void CreateCharacterLevelReader(DataModelReader<CharacterLevelDataModel> dmReader)
	{
		dmReader.AddItem ("id"	, delegate{dmReader.model.id = dmReader.ReadOneValue<int>().ToString(); }	);
		dmReader.AddItem ("curve"							, delegate{dmReader.model.curve					=	dmReader.ReadOneValue<string>(); }			);
		dmReader.AddItem ("level"							, delegate{dmReader.model.level					=	dmReader.ReadOneValue<int>(); }				);
		dmReader.AddItem ("exp"								, delegate{dmReader.model.exp					=	dmReader.ReadOneValue<int>(); }				);
	}

	private Error GetSingleCharacterLevel(string curve, int level, out CharacterLevelDataModel m)
	{
		// level is an int, so only curve needs escaping.
		return GetSingle<CharacterLevelDataModel>(CHARACTER_LEVEL_SELECT_SQL.sqlRequest + " WHERE curve = '" + EscapeSqlLiteral(curve) + "' AND level = "+level.ToString(), out m, CHARACTER_LEVEL_SELECT_SQL.MakeSqlRequest );
	}


	#region CharacterGrowthCurve
	static void CreateCharacterGrowthCurveReader(DataModelReader<CharacterGrowthCurveDataModel> dmReader)
	{
		dmReader.AddItem ("id"							, delegate{dmReader.model.id	=	dmReader.ReadOneValue<int>().ToString(); }	);
		dmReader.AddItem ("curve"						, delegate{dmReader.model.curve	=	dmReader.ReadOneValue<string>(); }			);
		dmReader.AddItem ("level"						, delegate{dmReader.model.level	=	dmReader.ReadOneValue<int>(); }				);
		dmReader.AddItem ("value"						, delegate{dmReader.model.val	=	dmReader.ReadOneValue<string>();}			);
	}
	Error GetSingleCharacterGrowthCurve(string curve, int level, out CharacterGrowthCurveDataModel m)
	{
		return GetSingle<CharacterGrowthCurveDataModel>(CHARACTER_GROWTH_CURVE_SELECT_SQL.sqlRequest + " WHERE curve = '" + EscapeSqlLiteral(curve) +"' AND level = "+level.ToString(), out m, CHARACTER_GROWTH_CURVE_SELECT_SQL.MakeSqlRequest );
	}
	#endregion

	const string		CONSTANTS_SELECT_SQL		=	"SELECT KEY,VALUE FROM CONSTANT";
	/// <summary>
	/// The current row is handled before Read advances, so the reader must already sit on the first
	/// row. Unknown keys are ignored. Numeric values are stored as text and converted, so a key
	/// with non-numeric text throws FormatException.
	/// </summary>
	ConstantsDataModel ReadConstantsDataModel (SqliteDataReader reader)
	{
		ConstantsDataModel m = new ConstantsDataModel();
		do
		{
			String key = reader.GetString(0);
			switch(key)
			{
				case "last_game_level"		:
					m.lastGameLevelId = Convert.ToInt32(reader.GetString(1));
					break;
				case "point_perfect_win"	:
					m.pointPerfectWin=Convert.ToInt32(reader.GetString(1));
					break;
				case "point_win" 			:
					m.pointWin=Convert.ToInt32(reader.GetString(1));
					break;
				case "point_lose"			:
					m.pointLose=Convert.ToInt32(reader.GetString(1));
					break;
				case "point_perfect_lose"	:
					m.pointPerfectLose=Convert.ToInt32(reader.GetString(1));
					break;
				case "initial_player_hp"	:
					m.initialPlayerHp=Convert.ToInt32(reader.GetString(1));
					break;
				case "level_up_hp_increase"	:
					m.levelUpHpIncrease=Convert.ToInt32(reader.GetString(1));
					break;
				case "max_player_level"		:
					m.maxPlayerLev=Convert.ToInt32(reader.GetString(1));
					break;
				case "puzzle_matched_piece_to_food"	:
					m.puzzleMatchedPieceToFood	=	(float)Convert.ToDouble(reader.GetString(1));
					break;
				case "puzzle_chain_duration"	:
					m.puzzleChainDuration		=	(float)Convert.ToDouble(reader.GetString(1));
					break;
				case "puzzle_hint_delay"		:
					m.puzzleHintDelay			=	(float)Convert.ToDouble(reader.GetString(1));
					break;
				case "puzzle_fury_mode_duration":
					m.puzzleFuryModeDuration	=	(float)Convert.ToDouble(reader.GetString(1));
					break;
				case "energy_time"				:
					m.energyTime				=	Convert.ToInt32(reader.GetString(1));
					break;
				case "energy_units"				:
					m.energyUnits				=	Convert.ToInt32(reader.GetString(1));
					break;
				case "recycle_base_return"		:
					m.recycleBaseReturn			=	Convert.ToInt32(reader.GetString(1));
					break;
				case "recycle_growth_per_power"	:
					m.recycleGrowthPerPower		=	Convert.ToInt32(reader.GetString(1));
					break;
				case "coffee_gift_timeout_hours"	:
					m.coffeeGiftTimeoutHours	=	(float)Convert.ToDouble(reader.GetString(1));
					break;
				case "game_center_prefix_id"		:
					m.gameCenterPrefixId		= 	reader.GetString(1);
					break;
				case "last_map"						:
					m.lastMapId					=	Convert.ToInt32(reader.GetString(1));
					break;
			}
		}while(reader.Read());
		return m;
	}

	//Mostly relevant for items/shop keys.
	static string SpacesToCamel(string key)
	{
		bool first=true;
		char char_token = '_';
		String newString = String.Empty;
		key = key.ToLower();
		for(int i=0;i<key.Length;i++)
		{
			// The i+1 bound check keeps a trailing underscore from reading past the end.
			if(key[i] == char_token && (i+1) < key.Length && key[i+1] != char_token)
			{
				if(first)
				{
					newString += key[i+1];
					first=false;
				}
				else
				{
					newString += key[i+1].ToString().ToUpper();
				}
				// Skips the character that was just appended.
				i++;
			}
			else if(key[i] != char_token)
			{
				newString += key[i];
				first=false;
			}
		}
		return newString;
	}

	const string		CONFIG_SELECT_SQL			=	"SELECT KEY, VALUE FROM CONFIG";

	// Initial connection to the database to read the config structure.
	public	Error	Connect(string path, out ConnectDataModel m)
	{
		m = null;
		try
		{
			Error error = Connect(path);
			if(error!=null) return error;

			string version = null, assetUrl = null;
			OpenReader(CONFIG_SELECT_SQL, delegate(SqliteDataReader reader)
			{
				while(reader.Read())
				{
					int		idx	=	0;
					string	key	=	reader.GetString(idx++);
					switch(key)
					{
						case "VERSION" :
							version	=	reader.GetString(idx++);
							break;
						case "ASSET_URL" :
							assetUrl	=	reader.GetString(idx++);
							break;
						default :
							throw new Exception("Unknown key in config table: "+key);
					}
				}	
			});
			if(version==null || assetUrl==null)
			{
				throw new Exception("Could not read required fields out of the config table");
			}
			m = new ConnectDataModel();
			// The hash is taken from the path string, not from the file contents.
			m.hash		= HashUtility.MD5(path);
			m.version	= int.Parse(version);
			m.assetUrl	= assetUrl;

			return null;
		}
		catch(Exception e)
		{
			db.Close();
			db  = null;
			return Error.Exception(e);
		}
	}

	/// <summary>
	/// Fills every CacheManager table in dependency order. Null means all of them loaded.
	/// </summary>
	public Error CacheDataModel() {
		Error error = CacheRequiredTables();
		if (error != null) return error;
		return null;	
	}

	/// <summary>
	/// Builds an id-keyed cache from a list query. When two rows share an id, the first one in list
	/// order wins and later ones are silently dropped. The ORDER BY of each query therefore decides
	/// which duplicate survives; for DESC queries that is the highest row.
	/// </summary>
	Dictionary<string, T> GenerateCacheDictionary<T>(GetAllDelegate<T> getAllCb, out Error error) where T : BaseDataModel
	{
		List<T> cacheList = new List<T>();
		error = getAllCb(out cacheList);
		Dictionary<string, T> cacheDuct = new Dictionary<string, T>();
		foreach (T model in cacheList)
		{
			if (!cacheDuct.ContainsKey(model.id))
				cacheDuct.Add(model.id, model);
		}
		return cacheDuct;
	}

	/// <summary>
	/// Same as GenerateCacheDictionary but keeps every row, duplicates included, in query order.
	/// </summary>
	List<T> GenerateCacheList<T>(GetAllDelegate<T> getAllCb, out Error error) where T : BaseDataModel
	{
		List<T> cacheList = new List<T>();
		error = getAllCb(out cacheList);
		return cacheList;
	}

	/// <summary>
	/// Replaces the cached constants only when the read succeeds.
	/// </summary>
	public Error CacheConstants()
	{
		ConstantsDataModel constantsDM;
		Error error = GetSingle<ConstantsDataModel>(CONSTANTS_SELECT_SQL, out constantsDM, ReadConstantsDataModel);
		if (error != null) return error;
		CacheManager.constantsDM = constantsDM;

		return null;
	}

	public Error CacheTutorialData()
	{
		Error error;
		Dictionary<string, string> tutorialKeyValueDM;		
		error = GetSingle<Dictionary<string,string>>(TUTORIAL_KEY_VALUE_SELECT_SQL, out tutorialKeyValueDM, ReadTutorialKeyValueDataModel);
		if (error != null) return error; 
		CacheManager.tutorialKeyValueDM = tutorialKeyValueDM;
		return null;
	}

	/// <summary>
	/// Order matters here. Constants are cached first because several row readers below read
	/// CacheManager.constantsDM while they run, for the asset bundle offsets and the achievement
	/// prefix. Any table cached before CacheConstants would dereference an unset value. The first
	/// failing step returns its error, and the caches after it stay as they were.
	/// </summary>
	Error CacheRequiredTables()
	{
		Error error;
		Log.Info("Caching Constants Data Model");
		error = CacheConstants();
		if (error != null) return error;

		Log.Info("Caching Tutorial Data");
		error = CacheTutorialData();
		if (error != null) return error;

		Log.Info("Caching Map Data Model");
		CacheManager.mapDM = GenerateCacheDictionary<MapDataModel>(GetAllMaps, out error);
		if (error != null) return error;

		Log.Info("Caching Zone Data Model");
		CacheManager.zoneDM = GenerateCacheDictionary<ZoneDataModel>(GetAllZones, out error);
		if (error != null) return error;

		Log.Info("Caching Game Level Data Model");
		CacheManager.gameLevelDM = GenerateCacheDictionary<GameLevelDataModel>(GetAllGameLevels, out error);
		if (error != null) return error;

		Log.Info("Caching Pvp Item Data Model");
		CacheManager.pvpItemDM = GenerateCacheDictionary<PvpItemDataModel>(GetAllPvpItems, out error);
		if (error != null) return error;

		Log.Info("Caching Boost Item Data Model");
		CacheManager.boostItemDM = GenerateCacheDictionary<BoostItemDataModel>(GetAllBoostItems, out error);
		if (error != null) return error;

		Log.Info("Caching Puzzle Data Model");
		CacheManager.puzzleLevelDM = GenerateCacheDictionary<PuzzleLevelDataModel>(GetAllPuzzleLevels, out error);
		if (error != null) return error;

		Log.Info("Caching Combo Data Model");
		CacheManager.puzzleComboDM = GenerateCacheDictionary<PuzzleComboDataModel>(GetAllPuzzleCombos, out error);
		if (error != null) return error;

		Log.Info("Caching Chain Data Model");
		CacheManager.puzzleChainDM = GenerateCacheDictionary<PuzzleChainDataModel>(GetAllPuzzleChains, out error);
		if (error != null) return error;

		Log.Info("Caching Shadow Boss Data Model");
		CacheManager.bossShadowDM = GenerateCacheDictionary<BossShadowDataModel>(GetAllShadowBosses, out error);
		if (error != null) return error;

		Log.Info("Caching Flood Boss Data Model");
		CacheManager.bossFloodDM = GenerateCacheDictionary<BossFloodDataModel>(GetAllFloodBosses, out error);
		if (error != null) return error;

		Log.Info("Caching Map Boss Data Model");
		CacheManager.bossMapDM = GenerateCacheDictionary<BossMapDataModel>(GetAllMapBosses, out error);
		if (error != null) return error;

		Log.Info("Caching Word Boss Data Model");
		CacheManager.bossWordDM = GenerateCacheDictionary<BossWordDataModel>(GetAllWordBosses, out error);
		if (error != null) return error;

		Log.Info("Caching shop Data Model");
		CacheManager.shopDM = GenerateCacheDictionary<ShopDataModel>(GetAllShops, out error);
		if (error != null) return error;

		Log.Info("Caching skill Data Model");
		CacheManager.skillDM = GenerateCacheDictionary<SkillDataModel>(GetAllSkills, out error);
		if (error != null) return error;

		Log.Info("Caching puzzle drop pattern Data Model");
		CacheManager.puzzleDropPatternDM = GenerateCacheDictionary<PuzzleDropPatternDataModel>(GetAllPuzzleDropPatterns, out error);
		if (error != null) return error;

		Log.Info("Caching gacha Data Model");
		CacheManager.gachaDM = GenerateCacheDictionary<GachaDataModel>(GetAllGachas, out error);
		if (error != null) return error;

		Log.Info("Caching achievement Data Model");
		CacheManager.achievementDm = GenerateCacheDictionary<AchievementDataModel>(GetAllAchievements, out error);
		if (error != null) return error;

		Log.Info("Caching gift Data Model");
		CacheManager.giftDm = GenerateCacheDictionary<GiftDataModel>(GetAllGifts, out error);
		if (error != null) return error;

		Log.Info("Caching worldMap Data Model");
		CacheManager.worldDm = GenerateCacheDictionary<WorldMapDataModel>(GetAllWorldMaps, out error);
		if (error != null) return error;

		Log.Info("Caching boss shop Data Model");
		CacheManager.bossShopDm = GenerateCacheDictionary<BossShopDataModel>(GetAllBoosShop, out error);
		if (error != null) return error;

		return null;
	}
	/// <summary>
	/// Dispatches on T to the level or growth-curve lookup. Any other T returns WrongDataModel with
	/// q null.
	/// </summary>
	public Error GetCharacterCurveValue<T>(string curve, int level, out T q) where T : BaseDataModel {
		Error error = null;
		Type type = typeof(T);
		if (type == typeof(CharacterLevelDataModel))
		{
			CharacterLevelDataModel cq;
			error = GetSingleCharacterLevel(curve, level, out cq);
			q = cq as T;
		}
		else if (type == typeof(CharacterGrowthCurveDataModel))
		{
			CharacterGrowthCurveDataModel gq;
			error = GetSingleCharacterGrowthCurve(curve, level, out gq);
			q = gq as T;
		}
		else
		{
			error = Error.WrongDataModel(type.ToString());
			q = null;
		}
		return error;
	}

	/// <summary>
	/// Only CharacterDataModel is supported. Other types return WrongDataModel and null.
	/// </summary>
	public Error GetSingle<T>(string id, out T q) where T : BaseDataModel {
		Error error = null;
		Type type = typeof(T);
		if (type == typeof(CharacterDataModel))
		{
			CharacterDataModel cq;
			error = GetSingleCharacter(id, out cq);
			q = cq as T;
		}
		else {
			error = Error.WrongDataModel(type.ToString());
			q = null;
		}
		return error;
	}

	/// <summary>
	/// Every type currently returns WrongDataModel and a null list.
	/// </summary>
	public Error GetSome<T>(string[] ids, out List<T> q) where T : BaseDataModel
	{
		Error error = null;
		Type type = typeof(T);
		error = Error.WrongDataModel(type.ToString());
		q = null;
		return error;
	}

	/// <summary>
	/// Maps T to its GetAll method. The "as" casts succeed because each branch builds the list type
	/// that matches T. Unlisted types return WrongDataModel with q null.
	/// </summary>
	public Error GetAll<T>(out List<T> q) where T : BaseDataModel {
		Error error = null;
		Type type = typeof(T);
		if (type == typeof(LocalizationItemDataModel))
		{
			List<LocalizationItemDataModel> x;
			error = GetAllLocalizationItems(out x);
			q = x as List<T>;
		}
		else if (type == typeof(MapDataModel))
		{
			List<MapDataModel> x;
			error = GetAllMaps(out x);
			q = x as List<T>;
		}
		else if (type == typeof(ZoneDataModel))
		{
			List<ZoneDataModel> x;
			error = GetAllZones(out x);
			q = x as List<T>;
		}
		else if (type == typeof(GameLevelDataModel))
		{
			List<GameLevelDataModel> x;
			error = GetAllGameLevels(out x);
			q = x as List<T>;
		}
		else if(type == typeof(PvpItemDataModel))
		{
			List<PvpItemDataModel> x;
			error = GetAllPvpItems(out x);
			q = x as List<T>;
		}
		else if(type == typeof(BoostItemDataModel))
		{
			List<BoostItemDataModel> x;
			error = GetAllBoostItems(out x);
			q = x as List<T>;
		}
		else if(type == typeof(PuzzleLevelDataModel))
		{
			List<PuzzleLevelDataModel> x;
			error = GetAllPuzzleLevels(out x);
			q = x as List<T>;
		}
		else if(type == typeof(PuzzleComboDataModel))
		{
			List<PuzzleComboDataModel> x;
			error = GetAllPuzzleCombos(out x);
			q = x as List<T>;
		}
		else if(type == typeof(PuzzleChainDataModel))
		{
			List<PuzzleChainDataModel> x;
			error = GetAllPuzzleChains(out x);
			q = x as List<T>;
		}
		else if(type == typeof(BossShadowDataModel))
		{
			List<BossShadowDataModel> x;
			error = GetAllShadowBosses(out x);
			q = x as List<T>;
		}
		else if(type == typeof(BossFloodDataModel))
		{
			List<BossFloodDataModel> x;
			error = GetAllFloodBosses(out x);
			q = x as List<T>;
		}
		else if(type == typeof(BossMapDataModel))
		{
			List<BossMapDataModel> x;
			error = GetAllMapBosses(out x);
			q = x as List<T>;
		}
		else if(type == typeof(BossWordDataModel))
		{
			List<BossWordDataModel> x;
			error = GetAllWordBosses(out x);
			q = x as List<T>;
		}
		else if(type == typeof(BotDataModel))
		{
			List<BotDataModel> x;
			error = GetAllBots(out x);
			q = x as List<T>;
		}
		else if(type == typeof(ShopDataModel))
		{
			List<ShopDataModel> x;
			error = GetAllShops(out x);
			q = x as List<T>;
		}
		else if(type == typeof(CharacterDataModel))
		{
			List<CharacterDataModel> x;
			error = GetAllCharacters(out x);
			q = x as List<T>;
		}
		else if(type == typeof(SkillDataModel))
		{
			List<SkillDataModel> x;
			error = GetAllSkills(out x);
			q = x as List<T>;
		}
		else if (type == typeof (PuzzleDropPatternDataModel))
		{
			List<PuzzleDropPatternDataModel> x;
			error = GetAllPuzzleDropPatterns(out x);
			q = x as List<T>;
		}		else if (type == typeof (GachaDataModel))
		{
			List<GachaDataModel> x;
			error = GetAllGachas(out x);
			q = x as List<T>;
		}		else if (type == typeof (AchievementDataModel))
		{
			List<AchievementDataModel> x;
			error = GetAllAchievements(out x);
			q = x as List<T>;
		}
		else if (type == typeof (GiftDataModel))
		{
			List<GiftDataModel> x;
			error = GetAllGifts(out x);
			q = x as List<T>;
		}
		else if (type == typeof (WorldMapDataModel))
		{
			List<WorldMapDataModel> x;
			error = GetAllWorldMaps(out x);
			q = x as List<T>;
		}
		else if (type == typeof(NarrativeDataModel))
		{
			List<NarrativeDataModel> x;
			error = GetAllNarratives(out x);
			q = x as List<T>;
		}
		else {
			error = Error.WrongDataModel(type.ToString());
			q = null;
		}
		return error;
	}

	static void CreateGachaReader(DataModelReader<GachaDataModel> dmReader)
	{
		dmReader.AddItem ("id"							, delegate{dmReader.model.id	=	dmReader.ReadOneValue<int>().ToString(); });
		dmReader.AddItem ("key_name"					, delegate{dmReader.model.keyName	=	dmReader.ReadOneValue<string>(); });
		dmReader.AddItem ("key_description"				, delegate{dmReader.model.keyDescription	=	dmReader.ReadOneValue<string>(); });
		dmReader.AddItem ("key_info"					, delegate{dmReader.model.keyInfo	=	dmReader.ReadOneValue<string>(); });
		dmReader.AddItem ("item_id"						, delegate{dmReader.model.itemId	=	dmReader.ReadOneValue<int>().ToString(); });
		dmReader.AddItem ("payment_type"				, delegate{dmReader.model.paymentType	=	dmReader.ReadOneValue<int>(); });
		dmReader.AddItem ("price1"						, delegate{dmReader.model.price1	=	dmReader.ReadOneValue<int>(); });
		dmReader.AddItem ("price2"						, delegate{dmReader.model.price2	=	dmReader.ReadOneValue<int>(); });
		dmReader.AddItem ("num1"						, delegate{dmReader.model.num1	=	dmReader.ReadOneValue<int>(); });
		dmReader.AddItem ("num2"						, delegate{dmReader.model.num2	=	dmReader.ReadOneValue<int>(); });
		dmReader.AddItem ("opened_at"					, delegate{dmReader.model.openedAt	=	dmReader.ReadOneValue<string>(); });
		dmReader.AddItem ("close_at"					, delegate{dmReader.model.closedAt	=	dmReader.ReadOneValue<string>(); });
		dmReader.AddItem ("display_order"				, delegate{dmReader.model.displayOrder	=	dmReader.ReadOneValue<int>(); });
		dmReader.AddItem ("max_draw_num"				, delegate{dmReader.model.maxDrawNumber	=	dmReader.ReadOneValue<int>(); });
		dmReader.AddItem ("show_card_rule"				, delegate{dmReader.model.showCardRule	=	dmReader.ReadOneValue<string>(); });
		dmReader.AddItem ("banner_id"					, delegate{dmReader.model.bannerId	=	dmReader.ReadOneValue<int>().ToString(); });
		dmReader.AddItem ("sr_bonus_banner_id"			, delegate{dmReader.model.bonusBannerId	=	dmReader.ReadOneValue<int>().ToString(); });
		// Only one integer id is kept from this column.
		dmReader.AddItem ("sr_bonus_character_ids"		, delegate{dmReader.model.bonusCharacterId	=	dmReader.ReadOneValue<int>().ToString(); });
		dmReader.AddItem ("sr_bonus_opened_at"			, delegate{dmReader.model.bonusOpenedAt =	dmReader.ReadOneValue<string>(); });
		dmReader.AddItem ("sr_bonus_closed_at"			, delegate{dmReader.model.bonusClosedAt = dmReader.ReadOneValue<string>(); });
		dmReader.AddItem ("event_id"					, delegate{dmReader.model.eventId = dmReader.ReadOneValue<int>().ToString(); });
		dmReader.AddItem ("is_count_down"				, delegate{dmReader.model.isCountDown = dmReader.ReadOneValue<int>(); });
		dmReader.AddItem ("step_up_id"					, delegate{dmReader.model.stepUpId = dmReader.ReadOneValue<int>().ToString(); });
		dmReader.AddItem ("step_up_num"					, delegate{dmReader.model.stepUpNumber = dmReader.ReadOneValue<int>(); });
		dmReader.AddItem ("is_retry"					, delegate{dmReader.model.isRetry = dmReader.ReadOneValue<int>(); });
		dmReader.AddItem ("is_loop"						, delegate{dmReader.model.isLoop = dmReader.ReadOneValue<int>(); });
	}

	public Error GetAllGachas(out List<GachaDataModel> gacha)
	{
		return GetList<GachaDataModel>(GACHA_SELECT_SQL.sqlRequest, out gacha, GACHA_SELECT_SQL.MakeSqlRequest);
	}

	static void CreateGameLevelReader(DataModelReader<GameLevelDataModel> dmReader)
	{
		dmReader.AddItem ("id"							, delegate{dmReader.model.id	=	dmReader.ReadOneValue<int>().ToString(); });
		dmReader.AddItem ("zone_id"						, delegate{dmReader.model.zoneId	=	dmReader.ReadOneValue<int>().ToString(); });
		dmReader.AddItem ("game_level_no"				, delegate{dmReader.model.gameLevelNo	=	dmReader.ReadOneValue<int>();});
		dmReader.AddItem ("battle_type"					, delegate
		{
			// The raw value is always kept as the boss type. Only 1 means PVP; every other value,
			// including 0, is treated as a boss battle.
			int type =	dmReader.ReadOneValue<int>();
			dmReader.model.bossType		=	(GameLevelDataModel.BossType)type;
			
			if(type == 1)
				dmReader.model.battleType	=	GameLevelDataModel.BattleType.PVP;
			else
				dmReader.model.battleType	=	GameLevelDataModel.BattleType.Boss;
		} );
		dmReader.AddItem ("puzzle_level_id"				, delegate{dmReader.model.puzzleLevelId	=	dmReader.ReadOneValue<int>(); });
		dmReader.AddItem ("next_game_level_id"			, delegate{dmReader.model.nextGameLevelId	=	dmReader.ReadOneValue<string>(); });
		dmReader.AddItem ("point_to_complete"			, delegate{dmReader.model.pointToComplete	=	dmReader.ReadOneValue<int>(); });
		dmReader.AddItem ("gift_character_id"			, delegate{dmReader.model.giftId	=	dmReader.ReadOneValue<int>().ToString(); });
		dmReader.AddItem ("max_character_inventory"		, delegate{dmReader.model.maxCharacterInventory	=	dmReader.ReadOneValue<int>(); });
		// As with characters, -1 stays -1 and other ids get the BATTLE_BACKGROUND offset added.
		// For example, 5 with an offset of 200 gives 205.
		dmReader.AddItem ("asset_bundle_id"				, delegate{dmReader.model.bundleId	=	dmReader.ReadOneValue<int>()==-1 ? -1 : dmReader.ReadOneValue<int>()+CacheManager.constantsDM.assetBundleOffsets.BATTLE_BACKGROUND; });
		dmReader.AddItem ("key_player_rank"				, delegate{dmReader.model.KeyPlayerRank	=	dmReader.ReadOneValue<string>(); });
		dmReader.AddItem ("key_player_title"			, delegate{dmReader.model.KeyPlayerTitle	=	dmReader.ReadOneValue<string>(); });
	}

	public Error GetAllGameLevels(out List<GameLevelDataModel> zones)
	{
		return GetList<GameLevelDataModel>(GAME_LEVEL_SELECT_SQL.sqlRequest + " ORDER BY id DESC", out zones, GAME_LEVEL_SELECT_SQL.MakeSqlRequest);
	}

	static void CreateGiftReader(DataModelReader<GiftDataModel> dmReader)
	{
		dmReader.AddItem ("id"							, delegate{dmReader.model.id	=	dmReader.ReadOneValue<int>().ToString(); });
		dmReader.AddItem ("type"						, delegate{dmReader.model.giftType	=	(GiftDataModel.GiftType)dmReader.ReadOneValue<int>(); });
		dmReader.AddItem ("bundle_id"					, delegate{dmReader.model.bundleId	=	dmReader.ReadOneValue<string>(); });
		dmReader.AddItem ("object_id"					, delegate{dmReader.model.objectId	=	dmReader.ReadOneValue<int>().ToString(); });
		// The value column is read as text and converted. Convert.ToInt32 of a null string gives
		// 0, and non-numeric text throws.
		dmReader.AddItem ("value" 						, delegate{dmReader.model.value = Convert.ToInt32(dmReader.ReadOneValue<string>()); } );
	}

	public Error GetAllGifts(out List<GiftDataModel> gift)
	{
		return GetList<GiftDataModel>(GIFT_SELECT_SQL.sqlRequest, out gift, GIFT_SELECT_SQL.MakeSqlRequest);
	}

	static void CreateLocalizationItemReader(DataModelReader<LocalizationItemDataModel> dmReader)
	{
		dmReader.AddItem ("key"			, delegate{dmReader.model.id					= dmReader.ReadOneValue<string>(); }	);
		dmReader.AddItem ("en"			, delegate{dmReader.model.englishString		= dmReader.ReadOneValue<string>(); }	);
		dmReader.AddItem ("es"			, delegate{dmReader.model.spanishString		= dmReader.ReadOneValue<string>(); }	);
		dmReader.AddItem ("jp"			, delegate{dmReader.model.japaneseString		= dmReader.ReadOneValue<string>(); }	);
	}

	/// <summary>
	/// The first call reads only the main localization table. Every later call also appends the
	/// narrative localization rows. The flag is static, so this holds across all instances, and it
	/// is set even when the query then fails.
	/// </summary>
	public Error GetAllLocalizationItems(out List<LocalizationItemDataModel> localizationItems)
	{
		List<DataModelReader<LocalizationItemDataModel>> toQuery = new List<DataModelReader<LocalizationItemDataModel> > ();
		toQuery.Add (LOCALIZATION_SELECT_SQL);
		// On repeat reads both tables go into one list, and the main table's rows come first.
		if (firstLocalizationRead)
			toQuery.Add (NARRATIVE_LOCALIZATION_SELECT_SQL);
		firstLocalizationRead = true;

		localizationItems = new List<LocalizationItemDataModel> ();
		// The first failing table returns its error. Rows already added stay in the out list.
		foreach (var reader in toQuery) {
			List<LocalizationItemDataModel> q;
			Error e = GetList<LocalizationItemDataModel>(reader.sqlRequest, out q, reader.MakeSqlRequest);
			if (e != null) return e;
			localizationItems.AddRange (q);
		}

		return null;
	}

	static void CreateMapReader(DataModelReader<MapDataModel> dmReader)
	{
		dmReader.AddItem ("id"							, delegate{dmReader.model.id	=	dmReader.ReadOneValue<int>().ToString(); });
		dmReader.AddItem ("key_name"					, delegate{dmReader.model.keyName	=	dmReader.ReadOneValue<string>(); });
		dmReader.AddItem ("key_description"				, delegate{dmReader.model.keyDescription	=	dmReader.ReadOneValue<string>(); });
		// -1 stays -1 and other ids get the MAP offset added. World map rows below keep their raw
		// id without any offset.
		dmReader.AddItem ("asset_bundle_id"				, delegate{dmReader.model.bundleId	=	dmReader.ReadOneValue<int>()==-1 ? -1 : dmReader.ReadOneValue<int>()+CacheManager.constantsDM.assetBundleOffsets.MAP; });
		dmReader.AddItem ("event_id"					, delegate{dmReader.model.eventId = dmReader.ReadOneValue<int>(); });
	}

	public Error GetAllMaps(out List<MapDataModel> maps)
	{
		return GetList<MapDataModel>(MAP_SELECT_SQL.sqlRequest + " ORDER BY id DESC", out maps, MAP_SELECT_SQL.MakeSqlRequest);
	}

	/// <summary>
	/// This overload takes a NarrativeDataModel reader. The constructor's NARRATIVE_SELECT_SQL
	/// picks it over the map version by its parameter type.
	/// </summary>
	static void CreateMapReader (DataModelReader<NarrativeDataModel> dmReader)
	{
		dmReader.AddItem ("id", delegate{dmReader.model.id = dmReader.ReadOneValue<int>().ToString(); });
		dmReader.AddItem ("key_name", delegate{dmReader.model.keyName = dmReader.ReadOneValue<string>(); });
		// Trigger and character names must match their enum names exactly, or Enum.Parse throws
		// for the whole read.
		dmReader.AddItem ("trigger", delegate{dmReader.model.narrativeTriger = (NarrativeDataModel.Trigger ) Enum.Parse(typeof(NarrativeDataModel.Trigger), dmReader.ReadOneValue<string>()); } );
		dmReader.AddItem ("operation", delegate{dmReader.model.operation = (ComparationDataModel.operationType) Enum.Parse(typeof(ComparationDataModel.operationType), dmReader.ReadOneValue<string>()); });
		dmReader.AddItem ("comparison", delegate{ dmReader.model.comparison = dmReader.ReadOneValue<int>().ToString(); } );
		dmReader.AddItem ("dialogue_pos", delegate{dmReader.model.position = (NarrativeDataModel.DialoguePosition)dmReader.ReadOneValue<int>(); } );
		dmReader.AddItem ("character", delegate{dmReader.model.character = (NarrativeDataModel.CharacterType)Enum.Parse(typeof(NarrativeDataModel.CharacterType),dmReader.ReadOneValue<string>()); } );
		dmReader.AddItem ("animation", delegate{dmReader.model.animation = (TutorialState.SecretaryAnimationType)dmReader.ReadOneValue<int>(); } );
	}

	public Error GetAllNarratives (out List<NarrativeDataModel> narratives) {
		// Only enabled narratives are returned, newest id first.
		return GetList<NarrativeDataModel> (NARRATIVE_SELECT_SQL.sqlRequest + " WHERE is_enabled = 1 ORDER BY id DESC", out narratives, NARRATIVE_SELECT_SQL.MakeSqlRequest);
	}

	static void CreatePuzzleChainReader(DataModelReader<PuzzleChainDataModel> dmReader)
	{
		dmReader.AddItem ("id", delegate{dmReader.model.id	=	dmReader.ReadOneValue<int>().ToString(); });
		dmReader.AddItem ("chain"								, delegate{dmReader.model.chain			=	dmReader.ReadOneValue<int>(); }	);
		dmReader.AddItem ("multiplier"							, delegate{dmReader.model.multiplier	=	dmReader.ReadOneValue<float>();}						);
	}

	public Error GetAllPuzzleChains(out List<PuzzleChainDataModel> chains)
	{
		return GetList<PuzzleChainDataModel>(PUZZLE_CHAIN_SELECT_SQL.sqlRequest, out chains, PUZZLE_CHAIN_SELECT_SQL.MakeSqlRequest);
	}

	static void CreatePuzzleComboReader(DataModelReader<PuzzleComboDataModel> dmReader)
	{
		dmReader.AddItem ("id", delegate{dmReader.model.id	=	dmReader.ReadOneValue<int>().ToString(); });
		dmReader.AddItem ("combo"					, delegate{dmReader.model.combo			=	dmReader.ReadOneValue<int>(); }	);
		dmReader.AddItem ("multiplier"				, delegate{dmReader.model.multiplier	=	dmReader.ReadOneValue<float>(); }		);
	}

	public Error GetAllPuzzleCombos(out List<PuzzleComboDataModel> combos)
	{
		return GetList<PuzzleComboDataModel>(PUZZLE_COMBO_SELECT_SQL.sqlRequest, out combos, PUZZLE_COMBO_SELECT_SQL.MakeSqlRequest);
	}

	static void CreatePuzzleDropPatternReader(DataModelReader<PuzzleDropPatternDataModel> dmReader)
	{
		dmReader.AddItem ("id"					, delegate{dmReader.model.id						=	dmReader.ReadOneValue<int>().ToString(); }	);
		dmReader.AddItem ("drop_pattern_id"		, delegate{dmReader.model.dropPatternId				=	dmReader.ReadOneValue<string>(); }			);
		dmReader.AddItem ("puzzle_piece_id"		, delegate{dmReader.model.puzzlePieceId				=	dmReader.ReadOneValue<string>(); }			);
		dmReader.AddItem ("probability"			, delegate{dmReader.model.probability				=	dmReader.ReadOneValue<float>(); }			);
	}

	public Error GetAllPuzzleDropPatterns(out List<PuzzleDropPatternDataModel> puzzleDropPattern)
	{
		return GetList<PuzzleDropPatternDataModel>(	PUZZLE_DROP_PATTERN_SELECT_SQL.sqlRequest + " ORDER BY id DESC",
													out puzzleDropPattern,
													PUZZLE_DROP_PATTERN_SELECT_SQL.MakeSqlRequest);
	}

	static void CreatePuzzleLevelReader(DataModelReader<PuzzleLevelDataModel> dmReader)
	{
		dmReader.AddItem ("id"					, delegate{dmReader.model.id						=	dmReader.ReadOneValue<int>().ToString(); }		);
		dmReader.AddItem ("existing_probability", delegate{dmReader.model.existingProbability		=	dmReader.ReadOneValue<int>(); }					);
		dmReader.AddItem ("nonexisting_probability", delegate{dmReader.model.nonexistingProbability	=	dmReader.ReadOneValue<int>(); }					);
		dmReader.AddItem ("drop_pattern_id"		, delegate{dmReader.model.dropPatternId				=	dmReader.ReadOneValue<int>(); }					);
		dmReader.AddItem ("score_threshold1"	, delegate{dmReader.model.scoreThreshold_1			=	dmReader.ReadOneValue<int>(); }					);
		dmReader.AddItem ("score_threshold2"	, delegate{dmReader.model.scoreThreshold_2			=	dmReader.ReadOneValue<int>(); }					);
		dmReader.AddItem ("score_threshold3"	, delegate{dmReader.model.scoreThreshold_3			=	dmReader.ReadOneValue<int>(); }					);
		dmReader.AddItem ("time_limit"			, delegate{dmReader.model.timeLimit					=	dmReader.ReadOneValue<int>(); }					);
	}

	public Error GetAllPuzzleLevels(out List<PuzzleLevelDataModel> puzzles)
	{
		return GetList<PuzzleLevelDataModel>(PUZZLE_LEVEL_SELECT_SQL.sqlRequest, out puzzles, PUZZLE_LEVEL_SELECT_SQL.MakeSqlRequest);
	}

	/// <summary>
	/// Type 1 items joined to their shop rows. Unlike the boost query there is no shop.num filter,
	/// so an item with several shop rows appears once per row. The cache keeps only the first of
	/// these.
	/// </summary>
	const string		PVP_SELECT_SQL				=	"SELECT item.id , item.key_name , item.key_description , item.is_tradable, item.is_enabled, shop.price "+
														"FROM item, shop WHERE item.id = shop.item_id and item.type = 1 ORDER BY item.id ASC";
	static void CreatePvpItemReader(DataModelReader<PvpItemDataModel> dmReader)
	{
		dmReader.AddItem ("id"						,delegate{dmReader.model.id						=	dmReader.ReadOneValue<int>().ToString(); }	);
		dmReader.AddItem ("key_name"				,delegate{dmReader.model.keyName					=	dmReader.ReadOneValue<string>(); }			);
		dmReader.AddItem ("key_description"			,delegate{dmReader.model.keyDescription			=	dmReader.ReadOneValue<string>(); }			);
		dmReader.AddItem ("is_tradable"				,delegate{dmReader.model.isTradable				=	dmReader.ReadOneValue<int>()==1?true:false; }	);
		dmReader.AddItem ("is_enabled"				,delegate{dmReader.model.isEnabled 				=	dmReader.ReadOneValue<int>()==1?true:false; }	);		
		dmReader.AddItem ("price"					,delegate{dmReader.model.price					=	dmReader.ReadOneValue<int>(); }				);
	}

	public Error GetAllPvpItems(out List<PvpItemDataModel> maps)
	{
		// As with boost items, the fixed join query replaces the reader's default request.
		return GetList<PvpItemDataModel>(PVP_SELECT_SQL,out maps, PVP_ITEM_SELECT_SQL.MakeSqlRequest);
	}

	static void CreateShopReader(DataModelReader<ShopDataModel> dmReader) {
		dmReader.AddItem ("id", delegate{dmReader.model.id	=	dmReader.ReadOneValue<int>().ToString(); });
		dmReader.AddItem ("item_id"						, delegate{dmReader.model.itemId			=	dmReader.ReadOneValue<int>().ToString(); }	);
		dmReader.AddItem ("key_name"					, delegate{dmReader.model.keyName			=	dmReader.ReadOneValue<string>(); }			);
		dmReader.AddItem ("key_description"				, delegate{dmReader.model.keyDescription	=	dmReader.ReadOneValue<string>(); }			);
		dmReader.AddItem ("item_type"					, delegate{dmReader.model.itemType			=	(ShopDataModel.ShopItemType)dmReader.ReadOneValue<int>(); }	);
		dmReader.AddItem ("price"						, delegate{dmReader.model.price				=	dmReader.ReadOneValue<int>(); }				);
		dmReader.AddItem ("payment_type"				, delegate{dmReader.model.paymentType		=	(PurchaseCurrency)dmReader.ReadOneValue<int>(); } );
		dmReader.AddItem ("num"							, delegate{dmReader.model.num				=	dmReader.ReadOneValue<int>(); }				);
		dmReader.AddItem ("opened_at"					, delegate{dmReader.model.openedAt			=	dmReader.ReadOneValue<string>(); }			);
		dmReader.AddItem ("closed_at"					, delegate{dmReader.model.closedAt			=	dmReader.ReadOneValue<string>(); }			);
	}


	public Error GetAllShops(out List<ShopDataModel> shop)
	{
		return GetList<ShopDataModel>(SHOP_SELECT_SQL.sqlRequest, out shop, SHOP_SELECT_SQL.MakeSqlRequest);
	}

	static void CreateSkillReader(DataModelReader<SkillDataModel> dmReader)
	{
		dmReader.AddItem ("id", delegate{dmReader.model.id	=	dmReader.ReadOneValue<int>().ToString(); });
		dmReader.AddItem ("key_name"					, delegate{dmReader.model.keyName			=	dmReader.ReadOneValue<string>(); }			);
		dmReader.AddItem ("key_description"				, delegate{dmReader.model.keyDescription	=	dmReader.ReadOneValue<string>(); }			);
		dmReader.AddItem ("skill_type"					, delegate{dmReader.model.skillType			=	dmReader.ReadOneValue<int>(); }				);
		dmReader.AddItem ("skill_func_arg1"				, delegate{dmReader.model.skillFuncArg1		=	dmReader.ReadOneValue<int>(); }				);
		dmReader.AddItem ("skill_func_arg2"				, delegate{dmReader.model.skillFuncArg2		=	dmReader.ReadOneValue<float>(); }			);
		dmReader.AddItem ("skill_func_arg3"				, delegate{dmReader.model.skillFuncArg3		=	dmReader.ReadOneValue<int>(); }				);
		dmReader.AddItem ("skill_func_arg4"				, delegate{dmReader.model.skillFuncArg4		=	dmReader.ReadOneValue<int>(); }				);
		dmReader.AddItem ("skill_func_arg5"				, delegate{dmReader.model.skillFuncArg5		=	dmReader.ReadOneValue<int>(); }				);
		dmReader.AddItem ("match_to_act"				, delegate{dmReader.model.matchToAct		=	dmReader.ReadOneValue<int>(); }				);
		dmReader.AddItem ("sound_id"					, delegate{dmReader.model.soundId			=	dmReader.ReadOneValue<string>(); }			);
		dmReader.AddItem ("animation_id"				, delegate{dmReader.model.animationId		=	dmReader.ReadOneValue<string>(); }			);
	}

	public Error GetAllSkills(out List<SkillDataModel> skills)
	{
		return GetList<SkillDataModel>(	SKILL_SELECT_SQL.sqlRequest + " ORDER BY id DESC", 
										out skills, 
										SKILL_SELECT_SQL.MakeSqlRequest);	
	}

	const string		TUTORIAL_KEY_VALUE_SELECT_SQL	=	"SELECT key,value FROM TUTORIAL_KEY_VALUE ";
	/// <summary>
	/// Like the constants reader, this expects to be on the first row already. Dictionary.Add
	/// throws if a key appears twice.
	/// </summary>
	Dictionary<string, string> ReadTutorialKeyValueDataModel(SqliteDataReader reader)
	{
		Dictionary<string, string> dm = new Dictionary<string, string>();
		do
		{
			dm.Add(reader.GetString(0), reader.GetString(1));
		}while(reader.Read());
		return dm;
	}

	static void CreateWorldMapReader(DataModelReader<WorldMapDataModel> dmReader)
	{
		dmReader.AddItem ("id"							, delegate{dmReader.model.id	=	dmReader.ReadOneValue<int>().ToString(); });
		dmReader.AddItem ("key_name"					, delegate{dmReader.model.keyName	=	dmReader.ReadOneValue<string>(); });
		dmReader.AddItem ("key_description"				, delegate{dmReader.model.keyDescription	=	dmReader.ReadOneValue<string>(); });
		dmReader.AddItem ("event_id" 					, delegate{dmReader.model.eventId = dmReader.ReadOneValue<int>(); } );
		// Unlike maps, zones' levels and characters, this id is stored without an offset.
		dmReader.AddItem ("asset_bundle_id"				, delegate{dmReader.model.bundleId	=	dmReader.ReadOneValue<int>(); });
	}

	public Error GetAllWorldMaps(out List<WorldMapDataModel> worlds)
	{
		return GetList<WorldMapDataModel>(WORLDMAP_SELECT_SQL.sqlRequest + " ORDER BY id", out worlds, WORLDMAP_SELECT_SQL.MakeSqlRequest);
	}

	static void CreateZoneReader(DataModelReader<ZoneDataModel> dmReader)
	{
		dmReader.AddItem ("id"							, delegate{dmReader.model.id	=	dmReader.ReadOneValue<int>().ToString(); });
		dmReader.AddItem ("key_name"					, delegate{dmReader.model.keyName	=	dmReader.ReadOneValue<string>(); });
		dmReader.AddItem ("key_description"				, delegate{dmReader.model.keyDescription	=	dmReader.ReadOneValue<string>(); });
		dmReader.AddItem ("map_id"						, delegate{dmReader.model.mapId	=	dmReader.ReadOneValue<string>(); });
		dmReader.AddItem ("game_level_num"				, delegate{dmReader.model.gameLevelNum	=	dmReader.ReadOneValue<int>(); });
		dmReader.AddItem ("start_game_level_id"			, delegate{dmReader.model.startGameLevelId	=	dmReader.ReadOneValue<int>(); });
		dmReader.AddItem ("release_zone_id"				, delegate{dmReader.model.releaseZoneId	=	dmReader.ReadOneValue<string>(); });
		dmReader.AddItem ("release_map_id"				, delegate{dmReader.model.releaseMapId	=	dmReader.ReadOneValue<int>(); });
	}

	public Error GetAllZones(out List<ZoneDataModel> zones)
	{
		return GetList<ZoneDataModel>(ZONE_SELECT_SQL.sqlRequest + " ORDER BY id DESC", out zones, ZONE_SELECT_SQL.MakeSqlRequest);
	}
}

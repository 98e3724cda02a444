/*
 * Each test gets a fresh persistent folder under the temp directory, and Application's persistent
 * and streaming paths are pointed at it and at the built databases. The constructor resets Host
 * before setup, and Dispose resets it again, clears the SQLite connection pools and deletes the
 * folder. Lookups through DataModelQueue are answered on the queue's thread and come back through
 * callbacks. Those tests therefore pump Host frames with Frames until the callbacks have set their
 * values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Data.Sqlite;
using UnityEngine;
using Xunit;

// The data layer over the built StreamingAssets databases: the boot's unbundle, connect and
// cache, lookups through DataModelQueue, the key-value store, and the error paths.
public class DataTests : IDisposable
{
	/// <summary>
	/// Resolved once from the test assembly's folder; every asserted value in these tests depends
	/// on the databases found here.
	/// </summary>
	static readonly string built = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
	/// <summary>
	/// A new GUID per instance, and xUnit creates one instance per test, so no two tests share a
	/// persistent folder.
	/// </summary>
	readonly string persistent = Path.Combine(Path.GetTempPath(), "data-tests-" + Guid.NewGuid().ToString("N"));

	public DataTests()
	{
		Host.Reset();
		Directory.CreateDirectory(persistent);
		Application.persistentDataPath = persistent;
		Application.streamingAssetsPath = "file://" + built;
	}

	public void Dispose()
	{
		Host.Reset();
		// Pooled SQLite connections can keep the database files open, so the pools are cleared
		// before the recursive delete of the folder.
		SqliteConnection.ClearAllPools();
		Directory.Delete(persistent, true);
		// The folder is gone: no later test's device (its SDK sign-in) is kept in it.
		Application.persistentDataPath = "";
	}

	// The queue works on its own thread: frames run until its answer is back (or 5 s pass).
	static bool Frames(Func<bool> cond)
	{
		System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
		// The condition is checked before each frame, so one already true costs no frames; the 1
		// ms sleep gives the queue's thread time to post its answer.
		while (!cond() && clock.ElapsedMilliseconds < 5000)
		{
			Host.Step();
			System.Threading.Thread.Sleep(1);
		}
		// Evaluated once more so an answer that lands during the last sleep still counts; false
		// means the 5 s ran out.
		return cond();
	}

	[Fact]
	public void ConnectCachesEveryTable()
	{
		DataModelAccess access = new DataModelAccess();
		ConnectDataModel connect;
		// A null error means success, and the config table's contents come back as the out
		// ConnectDataModel.
		Xunit.Assert.Null(access.Connect(Path.Combine(built, "dataModel.db"), out connect));
		Xunit.Assert.Equal(1, connect.version);

		// Fills CacheManager's static dictionaries keyed by id as a string, e.g. mapDM["1"], with
		// constants as a single object; enum columns arrive converted, so level 10103 reads Boss
		// and 10101 reads PVP.
		Xunit.Assert.Null(access.CacheDataModel());
		Xunit.Assert.Equal(2, CacheManager.constantsDM.lastMapId);
		Xunit.Assert.Equal(20102, CacheManager.constantsDM.lastGameLevelId);
		Xunit.Assert.Equal("{1:5}", CacheManager.tutorialKeyValueDM["INITIAL_CHARACTER_IN_LAB"]);
		Xunit.Assert.Equal(30001, CacheManager.mapDM["1"].bundleId);
		Xunit.Assert.Equal("1", CacheManager.zoneDM["101"].mapId);
		Xunit.Assert.Equal(GameLevelDataModel.BattleType.Boss, CacheManager.gameLevelDM["10103"].battleType);
		Xunit.Assert.Equal(GameLevelDataModel.BattleType.PVP, CacheManager.gameLevelDM["10101"].battleType);
		Xunit.Assert.Equal(4, CacheManager.pvpItemDM.Count);
		Xunit.Assert.Equal(50, CacheManager.boostItemDM["157"].price);
		Xunit.Assert.Equal(60, CacheManager.puzzleLevelDM["1"].timeLimit);
		Xunit.Assert.Equal(2f, CacheManager.puzzleComboDM["3"].multiplier);
		Xunit.Assert.Equal(2f, CacheManager.puzzleChainDM["3"].multiplier);
		Xunit.Assert.Equal(2, CacheManager.bossShadowDM["1"].numShadows);
		Xunit.Assert.Equal(0.5f, CacheManager.bossFloodDM["1"].drainPerPiece);
		Xunit.Assert.Equal(3, CacheManager.bossMapDM["1"].freezeLength);
		Xunit.Assert.Equal("FOOD", CacheManager.bossWordDM["1"].word);
		Xunit.Assert.Equal(PurchaseCurrency.Crystals, CacheManager.shopDM["7"].paymentType);
		Xunit.Assert.Equal(1, CacheManager.skillDM["1"].skillType);
		Xunit.Assert.Equal(5, CacheManager.puzzleDropPatternDM.Count);
		Xunit.Assert.Equal(300, CacheManager.gachaDM["1"].price1);
		Xunit.Assert.Equal("ach_1", CacheManager.achievementDm["first_win"].gameCenterId);
		Xunit.Assert.Equal(GiftDataModel.GiftType.Character, CacheManager.giftDm["1"].giftType);
		Xunit.Assert.Equal(1, CacheManager.worldDm["1"].bundleId);
		Xunit.Assert.Equal(15, CacheManager.bossShopDm["2"].arg1);
	}

	[Fact]
	public void BootUnbundlesConnectsAndLooksUp()
	{
		DataModelFile file = Singleton<DataModelFile>.instance;
		// The folder is new from the constructor, so nothing has been unbundled yet.
		Xunit.Assert.True(file.UnbundleNeeded());
		// A sentinel other than null, because the callback reports success by passing null.
		string error = "not called";
		file.UnbundleDynamic(delegate(string e) { error = e; });
		Xunit.Assert.True(Frames(() => error != "not called"));
		Xunit.Assert.Null(error);
		// Once unbundled, the check turns false, so a second boot would skip the step.
		Xunit.Assert.False(file.UnbundleNeeded());

		DataModelQueue.Response connected = null;
		// Connect is queued like any lookup; its answer comes back as a Response whose dataModel
		// is cast back to ConnectDataModel.
		Singleton<DataModelQueue>.instance.Enqueue(DataModelQueue.Request.Connect(file.GetPath(), r => connected = r));
		Xunit.Assert.True(Frames(() => connected != null));
		Xunit.Assert.Null(connected.error);
		Xunit.Assert.Equal(1, ((ConnectDataModel)connected.dataModel).version);

		CharacterDataModel single = null;
		Dictionary<string, CharacterDataModel> all = null;
		// Both lookups are queued before any frame runs, and one wait covers both callbacks.
		DataModelQueue.GetSingle<CharacterDataModel>("3", c => single = c);
		DataModelQueue.GetAll<CharacterDataModel>(d => all = d);
		Xunit.Assert.True(Frames(() => single != null && all != null));
		Xunit.Assert.Equal(CharacterDataModel.Type.Waterproof, single.type);
		Xunit.Assert.Equal(10001, single.bundleId);
		Xunit.Assert.Equal(11, all.Count);

		CharacterLevelDataModel level = null;
		// Asks for level 2 of the "normal" curve, whose exp is 100.
		DataModelQueue.GetCharacterCurveValue<CharacterLevelDataModel>("normal", 2, l => level = l);
		Xunit.Assert.True(Frames(() => level != null));
		Xunit.Assert.Equal(100, level.exp);
	}

	[Fact]
	public void KeyValueStoreKeepsValuesAcrossReopening()
	{
		// KeyValueStorage works on the copy in the persistent folder, so the built file is put
		// there first.
		File.Copy(Path.Combine(built, "keyValue.db"), Path.Combine(persistent, "keyValue.db"));
		KeyValueStorage.Init();
		KeyValueStorage tutorial = KeyValueStorage.Instance(KeyValueStorage.Storage.TUTORIAL);
		Xunit.Assert.Equal("Register", tutorial.GetValue<string>("CURRENT_STEP"));
		Xunit.Assert.False(KeyValueStorage.Instance(KeyValueStorage.Storage.USER_PROFILE).GetValue<bool>("push_notification"));
		tutorial.SetValue<string>("CURRENT_STEP", "_END");
		KeyValueStorage.Instance(KeyValueStorage.Storage.USER_PROFILE).SetValue<bool>("push_notification", true);
		KeyValueStorage.Instance(KeyValueStorage.Storage.NOTICE_END).SetValue<string>("NoticeId_7", "{\"id\":\"7\"}");

		// A second Init stands for reopening, so the reads below must see what the setters wrote.
		KeyValueStorage.Init();
		Xunit.Assert.Equal("_END", KeyValueStorage.Instance(KeyValueStorage.Storage.TUTORIAL).GetValue<string>("CURRENT_STEP"));
		Xunit.Assert.True(KeyValueStorage.Instance(KeyValueStorage.Storage.USER_PROFILE).GetValue<bool>("push_notification"));
		List<KeyValueModel> notices;
		KeyValueStorage notice = KeyValueStorage.Instance(KeyValueStorage.Storage.NOTICE_END);
		// Keys are stored with the storage's name as prefix: NoticeId_7 in NOTICE_END is found as
		// NOTICE_END_NoticeId_7, which this LIKE prefix matches.
		Xunit.Assert.Null(notice.Db.GetAllWithLike("NOTICE_END_NoticeId_", out notices));
		Xunit.Assert.Equal("{\"id\":\"7\"}", Xunit.Assert.Single(notices).value);
		// Remove takes the unprefixed key like GetValue and SetValue, and a removed key reads back
		// as null.
		notice.Remove("NoticeId_7");
		Xunit.Assert.Null(notice.GetValue<string>("NoticeId_7"));
	}

	[Fact]
	public void ConnectFailsOnAnUnknownConfigKeyOrAMissingFile()
	{
		string copy = Path.Combine(persistent, "dataModel.db");
		File.Copy(Path.Combine(built, "dataModel.db"), copy);
		// Writes go to the copy, so the built database and the other tests keep an untouched
		// config table.
		using (SqliteConnection db = new SqliteConnection("Data Source=" + copy))
		{
			db.Open();
			SqliteCommand cmd = db.CreateCommand();
			// A row with a key Connect does not know, which must make it reject the whole file.
			cmd.CommandText = "INSERT INTO CONFIG VALUES ('OTHER', 'x')";
			cmd.ExecuteNonQuery();
		}
		DataModelAccess access = new DataModelAccess();
		ConnectDataModel connect;
		AccessBase.Error error = access.Connect(copy, out connect);
		Xunit.Assert.Equal(AccessBase.Error.Code.Exception, error.code);
		Xunit.Assert.Contains("Unknown key in config table: OTHER", error.description);
		// A rejected file leaves the access unconnected.
		Xunit.Assert.False(access.IsConnected());

		// A path with no file is reported as NotFound, not Exception, and the out value stays
		// null.
		error = access.Connect(Path.Combine(persistent, "none.db"), out connect);
		Xunit.Assert.Equal(AccessBase.Error.Code.NotFound, error.code);
		Xunit.Assert.Null(connect);
	}
}

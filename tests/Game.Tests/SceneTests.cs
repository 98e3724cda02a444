namespace Game.Tests
{
	using System;
	using System.IO;
	using System.Linq;
	using System.Reflection;
	using MobageTools;
	using UnityEngine;
	using Xunit;

	// The scenes a returning player reaches from the start, booted in this process as the start boots them.
	public class SceneTests : IClassFixture<GameServerProcess>, IDisposable
	{
		readonly GameServerProcess server;

		public SceneTests(GameServerProcess server)
		{
			this.server = server;
		}

		public void Dispose()
		{
			Host.Reset();
			MobageHelper.Instance.Logout();
		}

		static bool Frames(Func<bool> cond)
		{
			return GameServerProcess.Frames(cond);
		}

		static T Find<T>() where T : UnityEngine.Object
		{
			return (T)UnityEngine.Object.FindObjectOfType(typeof(T));
		}

		static bool In(SceneTransitionManager.Scene scene)
		{
			return SceneTransitionManager.CurrentScene == scene && !SceneTransitionManager.transitionActive;
		}

		// The start's boot from the level, the persistent folder prepared first (as a device holds it).
		void Boot(string level, Action<string> device)
		{
			string persistent = Path.Combine(Path.GetTempPath(), "scene-" + Guid.NewGuid().ToString("N"));
			Host.Reset();
			MobageHelper.Instance.Logout();
			Environment.SetEnvironmentVariable(AppConfig.SERVER_SETTING_VARIABLE, server.url);
			Directory.CreateDirectory(persistent);
			Application.persistentDataPath = persistent;
			device(persistent);
			Start.Register();
			Start.Load(persistent, level);
		}

		// Signed in with the login scene's guest button. The server stand-in of this branch sends no map state for a
		// new profile (issue 18 mends it); until then the map's state is the first level of map 1, as a new player's.
		static void SignIn()
		{
			LoginController login = null;
			Assert.True(Frames(() => (login = Find<LoginController>()) != null));
			Host.Step();
			login.gameObject.SendMessage("SkipButton");
			Assert.True(Frames(() => SessionManager.instance.connectedState == SessionManager.ConnectedState.Connected));
			UserProfile profile = UserProfileManager.instance.UserProfile;
			if (profile.mapLevelState == null)
			{
				profile.mapLevelState = new MapLevelState { mapId = "1", levelId = "10101" };
				profile.mapHistory["1"] = new MapHistory("1", new System.Collections.Generic.List<GameLevelHistory> { new GameLevelHistory("10101", 0, false) });
			}
		}

		// A returning player: the device store says the tutorial is done (as TutorialState.FinishTutorial writes it),
		// the server profile too (SessionManager's tutorial-done call); signed in, the router takes them to the map.
		MapController ReturningPlayer()
		{
			string persistent = null;
			Boot(SceneTransitionManager.Scene.TitleScene.ToString(), (folder) =>
			{
				persistent = folder;
				File.Copy(Path.Combine(AppContext.BaseDirectory, "StreamingAssets", "keyValue.db"), Path.Combine(folder, "keyValue.db"));
				KeyValueStorage.Init();
				KeyValueStorage.Instance(KeyValueStorage.Storage.TUTORIAL).SetValue<string>("CURRENT_STEP", "_END");
			});
			SignIn();
			bool told = false;
			SessionManager.instance.TutorialDone((r) => told = true);
			Assert.True(Frames(() => told));
			MobageHelper.Instance.Logout();
			Host.Reset();
			Start.Register();
			Start.Load(persistent, SceneTransitionManager.Scene.TitleScene.ToString());
			SignIn();
			Assert.True(Frames(() => In(SceneTransitionManager.Scene.MapScene)));
			MapController map = Find<MapController>();
			MapLevelInteraction levels = (MapLevelInteraction)typeof(MapController).GetField("_levelInteraction", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(map);
			FieldInfo ready = typeof(MapLevelInteraction).GetField("_initScene", BindingFlags.Instance | BindingFlags.NonPublic);
			Assert.True(Frames(() => (bool)ready.GetValue(levels)));
			return map;
		}

		// What a level node's tap calls: MapLevelInteraction notes the node's level and asks the map.
		static void Choose(MapController map, string level)
		{
			MapLevelInteraction levels = (MapLevelInteraction)typeof(MapController).GetField("_levelInteraction", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(map);
			typeof(MapLevelInteraction).GetField("_selectedLevel", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(levels, level);
			map.CheckLevelSelected();
		}

		[Fact]
		public void ReturningPlayerReachesTheMapOfItsLevelsAndALevelOpensItsBoostPopup()
		{
			MapController map = ReturningPlayer();

			string[] nodes = UnityEngine.Object.FindObjectsOfType(typeof(VisualLevelBehaviour)).Select(o => ((VisualLevelBehaviour)o).GameLevelID).ToArray();
			Assert.Equal(new[] { "10101", "10102", "10103" }, nodes);

			Choose(map, "10101");
			Assert.True(Frames(() => Find<SelectBoostPopupController>() != null));
		}

		[Fact]
		public void PuzzleRoundFromTheMapFillsItsBoard()
		{
			MapController map = ReturningPlayer();
			Choose(map, "10101");
			Assert.True(Frames(() => Find<SelectBoostPopupController>() != null));
			Host.Step();

			// The opponent search ends in ToolManager.OpponentFound; the search itself (the match channel) is the PVP job's.
			typeof(ToolManager).GetMethod("OpponentFound", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Singleton<ToolManager>.instance, null);
			PuzzleManager board = null;
			Assert.True(Frames(() => (board = Find<PuzzleManager>()) != null && board.PiecesMatrix != null));
			Assert.True(Frames(() => board.PiecesMatrix.Cast<PieceBaseBehaviour>().All(p => p != null)));
		}

		[Fact]
		public void EscapeOnTheInventoryGoesBackToTheMap()
		{
			ReturningPlayer();
			SceneTransitionManager.PushToScene(SceneTransitionManager.Scene.InventoryScene);
			Assert.True(Frames(() => In(SceneTransitionManager.Scene.InventoryScene)));
			Host.Step();

			Host.SetKey(KeyCode.Escape, true);
			Host.Step();
			Host.SetKey(KeyCode.Escape, false);
			Assert.True(Frames(() => In(SceneTransitionManager.Scene.MapScene)));
		}

		[Fact]
		public void CreaturesDebugSceneListsTheCreatures()
		{
			Boot("CreaturesDebugScene", (folder) => { });

			Assert.True(Frames(() => SceneTransitionManager.readyToTransitionIn));
			System.Collections.Generic.Dictionary<string, CharacterDataModel> all = null;
			DataModelQueue.GetAll<CharacterDataModel>((d) => all = d);
			Assert.True(Frames(() => all != null));
			Assert.NotEmpty(all);
			Assert.Equal(all.Count, UnityEngine.Object.FindObjectsOfType(typeof(CreatureItemBehaviour)).Length);
		}
	}
}

namespace Game.Tests
{
	using System;
	using System.Linq;
	using System.Reflection;
	using UnityEngine;
	using Xunit;

	// The scenes a returning player reaches from the start, booted in this process as the start boots them.
	public class SceneTests : Played
	{
		public SceneTests(GameServerProcess server) : base(server)
		{
		}

		static T Find<T>() where T : UnityEngine.Object
		{
			return (T)UnityEngine.Object.FindObjectOfType(typeof(T));
		}

		static bool In(SceneTransitionManager.Scene scene)
		{
			return SceneTransitionManager.CurrentScene == scene && !SceneTransitionManager.transitionActive;
		}

		MapController ReturningPlayer()
		{
			Returning();
			return Find<MapController>();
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
			Assert.Equal(CacheManager.gameLevelDM.Values.Where(l => CacheManager.zoneDM[l.zoneId].mapId == "1").Select(l => l.id).OrderBy(id => id), nodes);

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
			Assert.Equal(0, Start(30, "CreaturesDebugScene"));

			System.Collections.Generic.Dictionary<string, CharacterDataModel> all = null;
			DataModelQueue.GetAll<CharacterDataModel>((d) => all = d);
			Assert.True(Frames(() => all != null));
			Assert.NotEmpty(all);
			Assert.Equal(all.Count, UnityEngine.Object.FindObjectsOfType(typeof(CreatureItemBehaviour)).Length);
		}
	}
}

namespace Game.Tests
{
	using System;
	using System.Linq;
	using UnityEngine;
	using Xunit;

	// The scenes a returning player reaches from the start, booted in this process as the start boots them.
	public class SceneTests : Played
	{
		public SceneTests(GameServerProcess server) : base(server)
		{
		}

		[Fact]
		public void ReturningPlayerReachesTheMapOfItsLevelsAndALevelOpensItsBoostPopup()
		{
			Returning();

			string[] nodes = UnityEngine.Object.FindObjectsOfType(typeof(VisualLevelBehaviour)).Select(o => ((VisualLevelBehaviour)o).GameLevelID).ToArray();
			Assert.Equal(CacheManager.gameLevelDM.Values.Where(l => CacheManager.zoneDM[l.zoneId].mapId == "1").Select(l => l.id).OrderBy(id => id), nodes);

			Choose("10101");
			Assert.True(Frames(() => Find<SelectBoostPopupController>() != null));
		}

		[Fact]
		public void EscapeOnTheInventoryGoesBackToTheMap()
		{
			Returning();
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

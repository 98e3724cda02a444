/*
 * Tests a returning player's path into the map, inventory and creature debug scenes, booted in
 * this process and advanced frame by frame through the host. Each test reads private fields by
 * name and asserts waits on conditions that need more frames. The map test compares the level
 * nodes with the data model. The inventory test checks that escape closes a popup before it leaves
 * the scene. The debug test checks the creature list against the data model, then taps a row with
 * simulated touches.
 */
namespace Game.Tests
{
	using System;
	using System.Collections.Generic;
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
			// Map 1's levels are those whose zone belongs to map "1".
			Assert.Equal(CacheManager.gameLevelDM.Values.Where(l => CacheManager.zoneDM[l.zoneId].mapId == "1").Select(l => l.id).OrderBy(id => id), nodes);

			Choose("10101");
			Assert.True(Frames(() => Find<SelectBoostPopupController>() != null));
		}

		// Escape over the island's shop popup closes the popup alone; the next goes back to the map.
		[Fact]
		public void EscapeOnTheInventoryClosesItsPopupThenGoesBackToTheMap()
		{
			Returning();
			SceneTransitionManager.PushToScene(SceneTransitionManager.Scene.InventoryScene);
			Assert.True(Frames(() => In(SceneTransitionManager.Scene.InventoryScene)));
			Host.Step();
			// Sends whatever message the left button is set to send, not a fixed name.
			BasicMenuController.instance.gameObject.SendMessage(Field<UIButton>(BasicMenuController.instance, "_leftButton").messageName);
			Popup<ShopPopUpController>();
			// Escape is pressed only once input is unblocked and no loading popup shows.
			Assert.True(Frames(() => !UIBlocker.IsBlockingInput() && !LoadingPopupManager.Displayed));

			Escape();
			Assert.True(Frames(() => PopupManager.CurrentPopupDM == null));
			// The first escape closes the popup alone and leaves the scene as it was.
			Assert.Equal(SceneTransitionManager.Scene.InventoryScene, SceneTransitionManager.CurrentScene);
			Escape();
			Assert.True(Frames(() => In(SceneTransitionManager.Scene.MapScene)));
		}

		// The list's rows, each a creature of the data model in turn; a touch on the second row shows that creature.
		[Fact]
		public void CreaturesDebugSceneListsTheCreaturesAndARowShowsItsOwn()
		{
			Assert.Equal(0, Start(30, "CreaturesDebugScene"));

			CreaturesDebugController debug = Find<CreaturesDebugController>();
			List<CharacterDataModel> creatures = Field<List<CharacterDataModel>>(debug, "_creaturesList");
			Dictionary<string, CharacterDataModel> all = null;
			// The data model answers through a callback, so the next line waits until it has
			// filled in the dictionary.
			DataModelQueue.GetAll<CharacterDataModel>((d) => all = d);
			Assert.True(Frames(() => all != null));
			Assert.Equal(all.Keys.OrderBy(id => id), creatures.Select(c => c.id).OrderBy(id => id));
			List<Transform> rows = Field<ScrollableList>(debug, "_creaturesScrollableList").GetRowInstances();
			// Each row's id is its index, 0 to the row count minus one.
			Assert.Equal(Enumerable.Range(0, rows.Count).Select(i => i.ToString()), rows.Select(r => r.GetComponent<CreatureItemBehaviour>().Id));

			CreatureItemBehaviour second = rows[1].GetComponent<CreatureItemBehaviour>();
			Vector3 at = second.viewCamera.WorldToScreenPoint(second.transform.position);
			foreach (TouchPhase phase in new[] { TouchPhase.Began, TouchPhase.Ended })
			{
				// A Began and then an Ended touch at the row's screen point, each held for one
				// frame, make a tap.
				Host.SetTouches(new Touch { phase = phase, position = at });
				Host.Step();
			}
			Host.SetTouches();
			// The condition never holds, so this only runs the host until its 0.5 limit.
			Host.RunUntil(() => false, 0.5f);
			Assert.Equal(creatures[1].id, Field<tk2dTextMesh>(debug, "_creatureIdText").text);
		}
	}
}

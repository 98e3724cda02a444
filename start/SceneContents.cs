// The start's table of what a few prefabs and scenes hold that no lookup tells: the scripts that act on their own
// and the references between them, no art and no positions (the engine's stand-in asks it through Host.Contents
// and fills the rest with blanks). Only what a job needs is here; everything else stays a plain blank.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class SceneContents
{
	static readonly Dictionary<string, Action<GameObject>> table = new Dictionary<string, Action<GameObject>>
	{
		// The thingies loading screen: its behaviour sets SceneTransitionManager.readyToTransitionOut, and
		// LoadingPopupController.HideCoroutine waits on it.
		{ "LoadingPopupController._thingiesLoadingPrefab", go => go.AddComponent<ThingiesLoadingBehaviour>() },
		// The puzzle-to-battle loading screen: its behaviour shows the round and then has the BattleController remove it
		// (RemoveLoadingPopup), the battle keeping the scene transition's popup for it.
		{ "LoadingPopupController._puzzleToBattleLoadingPrefab", go => go.AddComponent<PuzzleToBattleLoadingBehaviour>() },
		// A puzzle piece: the piece and its movement, which moves it on its own (its graphic, sprite animator and
		// animations come from the piece's references; PuzzleFeedback's effect prefabs from the lookups on them).
		{ "PuzzleManager._piecePrefab", go => { go.AddComponent<PieceBaseBehaviour>(); go.AddComponent<PieceMovementBehaviour>(); } },
		// The single score effect: its script, whose Start (the chain colours that Play reads) runs while the feedback's
		// pool starts each copy.
		{ "PuzzleFeedback._singleScoreFxPrefab", go => go.AddComponent<SingleScoreFx>() },
		// The basic menu: the buttons whose messageName it sets per scene (ShopButtonFunction, InventoryButton...) send
		// it to the menu itself; its friend list as below.
		{ "BasicMenuController", go => { foreach (string b in new[] { "_topLeftButton", "_topRighttButton", "_leftButton", "_rightButton", "_floatingButton" }) Get<UIButton>(go.GetComponent<BasicMenuController>(), b).targetObject = go; List(go.GetComponent<BasicMenuController>(), "_friendPageableList", 100, Screen.height / 2f); } },
		// The battle scene: each creature's proxy sits on the creature that fights (BattleController.ConfigureMatchData
		// looks it up there), whose proxy is that one.
		{ "BattleController", go => { Root(go); foreach (string side in new[] { "_playerCreaturesAssets", "_enemyCreaturesAssets" }) foreach (Creature2DProxy proxy in Get<Creature2DProxy[]>(go.GetComponent<BattleController>(), side)) Set(proxy.gameObject.AddComponent<BattleCreatureBehaviour>(), "_creature", proxy); } },
		// The friend search's list (and the basic menu's friend list): the list's camera sees in pixels, as the screen's
		// tk2d camera, and its rows stand a row apart (each list starts some rows below its first row, which asks for
		// the first page once seen).
		{ "SearchFriendPopUpController", go => List(go.GetComponent<SearchFriendPopUpController>(), "_searchScrollableList", 100, Screen.height / 2f) },
		// The inventory scene: its list's row size and the height its camera sees, which ScrollableList makes its
		// visible rows from (the list starts scrolled to INVENTORY_LIST_INITIAL_POSITION); in its row each button sits
		// under the part it belongs to, and stops with it (InventoryItemBehaviour.Reset hides both parts).
		{ "InventoryController", go => { Root(go); InventoryRow(List(go.GetComponent<InventoryController>(), "_inventoryScrollableList", 120, 480).rowPrefab.GetComponent<InventoryItemBehaviour>()); } },
		// A team creature of the inventory: its balloon's buttons send their messages to the creature, the fourth its feed
		// (BalloonButtonsBehaviour.ButtonPosition.Feed, the button the tutorial's feed step waits on).
		{ "InventoryController._teamCreaturePrefab", go => Balloon(go.AddComponent<TeamCreatureBehaviour>()) },
		{ "CollectionController", go => { Root(go); List(go.GetComponent<CollectionController>(), "_collectionScrollableList", 200, 480); } },
		// The creatures debug scene: its list as the others; the camera its rows see touches through (_listCamera) is the list's.
		{ "CreaturesDebugController", go => { Root(go); Set(go.GetComponent<CreaturesDebugController>(), "_listCamera", List(go.GetComponent<CreaturesDebugController>(), "_creaturesScrollableList", 100, Screen.height / 2f).camera); } },
		// The puzzle scene: its BackButton, and the round's two skill gauges (PuzzleGameComponent initialises one for each
		// of the round's two characters).
		{ "PuzzleGameController", go => { Root(go); Keep(Get<PuzzleMainContent>(go.GetComponent<PuzzleGameController>(), "_mainContent").SkillCharacter, 2); } },
		// The PVP puzzle: its item buttons' collection hands a button's use to the component (_PVPComponent) and each button
		// is the collection's (_buttonCollection), the cycle the host's fill leaves empty; each button's tk2dButton sends
		// it OnClick.
		{ "PVPComponent", go => { PVPComponent pvp = go.GetComponent<PVPComponent>(); UIPVPItemButtonCollection items = Get<UIPVPItemButtonCollection>(pvp, "_buttonCollection"); Set(items, "_PVPComponent", pvp); foreach (UIPVPItemButton button in Get<List<UIPVPItemButton>>(items, "_buttons")) { Set(button, "_buttonCollection", items); tk2dButton press = Get<tk2dButton>(button, "_button"); press.targetObject = button.gameObject; press.messageName = "OnClick"; } } },
		// A PVP item's projectile: no listeners but those that register (PrankItemsHandler, whose item lands on the board).
		{ "PVPComponent.goPVPFeedback", go => Set(go.AddComponent<PVPFeedback>(), "_listeners", new List<GameObject>()) },
		// The tutorial's puzzle: a hint for each of its steps (TutorialStep1..16 show _tutorialHints[step - 1]).
		{ "TutorialPart1Component", go => Parts(go.GetComponent<PuzzleTutorialComponent>(), "_tutorialHints", 16) },
	};

	// What the host makes under that name holds, or null: a table entry, a map prefab of the asset bundles
	// ("Map_<id>.prefab"), or a scene's root (a SceneController), which holds the BackButton that reads Escape.
	public static Action<GameObject> Of(string what)
	{
		Action<GameObject> build;
		if (table.TryGetValue(what, out build))
			return build;
		if (what.StartsWith("Map_") && what.EndsWith(".prefab"))
			return go => Map(go, what.Substring(4, what.Length - 11));
		Type root = typeof(SceneController).Assembly.GetType(what);
		if (root != null && typeof(SceneController).IsAssignableFrom(root))
			return Root;
		return null;
	}

	static void Root(GameObject go)
	{
		go.AddComponent<BackButton>().alternateTarget = go;
	}

	// The map: a VisualMapBehaviour whose level nodes are the levels of that map in the data model, in order (by
	// zone, then number), the first one where the map starts.
	static void Map(GameObject map, string mapId)
	{
		IEnumerable<GameLevelDataModel> levels = CacheManager.gameLevelDM.Values
			.Where(l => CacheManager.zoneDM.ContainsKey(l.zoneId) && CacheManager.zoneDM[l.zoneId].mapId == mapId)
			.OrderBy(l => int.Parse(l.zoneId)).ThenBy(l => l.gameLevelNo);
		List<VisualLevelBehaviour> nodes = new List<VisualLevelBehaviour>();
		foreach (GameLevelDataModel level in levels)
		{
			GameObject node = new GameObject("Level_" + level.id);
			node.transform.parent = map.transform;
			nodes.Add(node.AddComponent<VisualLevelBehaviour>());
			nodes[nodes.Count - 1].GameLevelID = level.id;
		}
		VisualMapBehaviour visualMap = map.AddComponent<VisualMapBehaviour>();
		Set(visualMap, "_visualLevels", nodes.ToArray());
		Set(visualMap, "FirstLevel", nodes.Count > 0 ? nodes[0].transform : null);
	}

	// The creature's balloon, made here so that it holds its targets and messages before the rest is filled.
	static void Balloon(TeamCreatureBehaviour creature)
	{
		GameObject balloon = new GameObject("_balloonButton");
		balloon.transform.parent = creature.transform;
		BalloonButtonsBehaviour buttons = balloon.AddComponent<BalloonButtonsBehaviour>();
		Set(creature, "_balloonButton", buttons);
		Set(buttons, "_targets", Enumerable.Repeat(creature.gameObject, BalloonButtonsBehaviour.ButtonPosition.Feed + 1).ToArray());
		string[] messages = Enumerable.Repeat("", BalloonButtonsBehaviour.ButtonPosition.Feed + 1).ToArray();
		messages[BalloonButtonsBehaviour.ButtonPosition.Feed] = "BallonButtonFeed";
		Set(buttons, "_messages", messages);
	}

	// The inventory row's select button under its creature's part, its broom closet button under the broom closet's.
	static void InventoryRow(InventoryItemBehaviour row)
	{
		Get<UIButton>(row, "_selectButton").transform.parent = Get<GameObject>(row, "_itemGameObject").transform;
		Get<UIButton>(row, "_broomClosetButton").transform.parent = Get<GameObject>(row, "_broomClosetGameObject").transform;
	}

	// The list cut to the count, the blanks past it gone.
	static void Keep<T>(List<T> list, int count) where T : Component
	{
		foreach (T extra in list.Skip(count))
			UnityEngine.Object.Destroy(extra.gameObject);
		list.RemoveRange(count, list.Count - count);
	}

	static T Get<T>(object target, string field)
	{
		return (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
	}

	// A list's row size and the height its camera sees, which ScrollableList makes its visible rows from; the list.
	static ScrollableList List(object holder, string field, float rowSize, float height)
	{
		ScrollableList list = Get<ScrollableList>(holder, field);
		list.rowSize = rowSize;
		list.camera.orthographicSize = height;
		return list;
	}

	// The script's list of objects grown to the count with plain objects under it.
	static void Parts(Component script, string field, int count)
	{
		List<GameObject> list = Get<List<GameObject>>(script, field);
		while (list.Count < count)
		{
			GameObject part = new GameObject(field);
			part.transform.parent = script.transform;
			list.Add(part);
		}
	}

	static void Set(object target, string field, object value)
	{
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
	}
}

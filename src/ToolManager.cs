using UnityEngine;

/// <summary>
/// The map's level flow: opening a level shows its boost popup (boss or PVP); the PVP "go" searches
/// an opponent and the match then starts in the puzzle scene. Its object also lends StartCoroutine
/// to static code.
/// </summary>
public class ToolManager : Singleton<ToolManager>
{
	public void MapOpenLevel()
	{
		MatchManager match = Singleton<MatchManager>.instance;
		GameLevelDataModel level = CacheManager.gameLevelDM[match.SelectedLevelID];
		if (level.battleType == GameLevelDataModel.BattleType.Boss)
		{
			match.PuzzleType = BossPuzzleType(level.bossType);
			PopupManager.ShowPopup(PopupDataModel.BossBoost(MapDismissPopUpCallback), SceneTransitionManager.Scene.SelectBossBoostPopUpScene);
		}
		else
		{
			match.PuzzleType = MatchManager.MatchPuzzleType.PVP;
			match.MatchVersusType = MatchManager.PVPMatchType.Normal;
			PopupManager.ShowPopup(PopupDataModel.SelectBoost(MapSearchOpponent, MapDismissPopUpCallback), SceneTransitionManager.Scene.SelectBoostPopupScene);
		}
	}

	static MatchManager.MatchPuzzleType BossPuzzleType(GameLevelDataModel.BossType bossType)
	{
		switch (bossType)
		{
		case GameLevelDataModel.BossType.BossFlood:
			return MatchManager.MatchPuzzleType.BossType2;
		case GameLevelDataModel.BossType.BossWord:
			return MatchManager.MatchPuzzleType.WordBoss;
		default:
			return MatchManager.MatchPuzzleType.BossType0;
		}
	}

	public void MapSearchOpponent()
	{
		// A head-to-head comes here from its challenge, not through MapOpenLevel: it is a PVP puzzle too.
		Singleton<MatchManager>.instance.PuzzleType = MatchManager.MatchPuzzleType.PVP;
		PopupManager.ShowPopup(PopupDataModel.SearchingOpponent(OpponentFound), SceneTransitionManager.Scene.SearchingOpponentPopupScene);
	}

	/// <summary>
	/// The match leaves the map without keeping the map on the history of the puzzle scene.
	/// </summary>
	void OpponentFound()
	{
		PopupManager.CloseButtonActualPopUp();
		SceneTransitionManager.PushToScene(SceneTransitionManager.Scene.PuzzleGameScene, null, false);
	}

	/// <summary>
	/// The player left the level's popup: the level choice is dropped.
	/// </summary>
	public void MapDismissPopUpCallback()
	{
		Singleton<MatchManager>.instance.PuzzleType = MatchManager.MatchPuzzleType.None;
	}
}

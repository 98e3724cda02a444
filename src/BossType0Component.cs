/*
 * Runs a timed boss round in which the player has to reach the level's first score threshold
 * before the timer ends. On setup it reads the level's three score thresholds and its time limit
 * from cached level data, and it sets up a stars bar across the score range. While the round runs,
 * each change in the battle score moves the stars bar and changes the boss's mood. At the end, the
 * score decides win or lose, the result goes to the session manager, and the reply's data leads to
 * the next scene. ContinuePlaying restarts the timer with extra time taken from the boss shop data
 * for this puzzle type.
 */
using System.Collections;
using System.Collections.Generic;
using static ServerUtilities;
using UnityEngine;

public class BossType0Component : PuzzleBossComponent
{
	[SerializeField]
	private BossCharacter _boss;

	/// <summary>
	/// This takes the value of the first threshold in PuzzleGameInitUI. A final BattleScore below
	/// it loses and anything equal or higher wins.
	/// </summary>
	private int _minScoreToWin;

	private int _starsScore;

	/// <summary>
	/// This holds the score last sent to the stars bar, so the bar and the boss mood update only
	/// when the score has really changed.
	/// </summary>
	private int _lastBattleScore;

	protected override void PuzzleGameInitUI()
	{
		base.PuzzleGameInitUI();
		// The puzzle level id is found through the selected map and level in the user's history,
		// and the string form is the key into CacheManager.puzzleLevelDM.
		_levelId = Singleton<UserProfileManager>.instance.UserProfile.mapHistory[Singleton<MatchManager>.instance.SelectedMapID].gameLevelHistory[Singleton<MatchManager>.instance.SelectedLevelID].gameLevelDM.puzzleLevelId.ToString();
		_threshold1 = CacheManager.puzzleLevelDM[_levelId].scoreThreshold_1;
		_threshold2 = CacheManager.puzzleLevelDM[_levelId].scoreThreshold_2;
		_threshold3 = CacheManager.puzzleLevelDM[_levelId].scoreThreshold_3;
		MainContent.ScoreManager.SetOnZero();
		MainContent.TimerManager.Init(CacheManager.puzzleLevelDM[_levelId].timeLimit);
		_minScoreToWin = _threshold1;
		InitStarsBar();
		OnLocalize();
	}

	protected override void PuzzleGameInitData()
	{
		base.PuzzleGameInitData();
		_bossInstructionsKey = "ui_boss_time_description";
	}

	private void OnLocalize()
	{
		MainContent.TitleManager.SetupBossDescription(0, Singleton<LocalizationManager>.instance.Get("ui_boss_time_description"));
	}

	protected void InitStarsBar()
	{
		List<int> list = new List<int>();
		list.Add(_threshold1);
		list.Add(_threshold2);
		list.Add(_threshold3);
		// The bar runs from 0 up to the third threshold, with all three thresholds given as its
		// markers.
		MainContent.StarsBar.Init(0, _threshold3, list);
	}

	protected override void StartMatch()
	{
		base.StartMatch();
		MainContent.PuzzleManager.StartPuzzle(GetCharacterFactor(), null);
	}

	protected override void UpdateScore()
	{
		base.UpdateScore();
		// A score that has not changed since the last tick does nothing, so ChangeMood runs once
		// per change.
		if (_lastBattleScore != BattleScore)
		{
			_lastBattleScore = BattleScore;
			MainContent.StarsBar.SetScore(BattleScore);
			_boss.ChangeMood();
		}
	}

	protected override IEnumerator EndGameFlow()
	{
		yield return StartCoroutine(base.EndGameFlow());
		_boss.ForceState = true;
		// Take a first threshold of 500: a score of 499 ends with a happy boss and Lose, while 500
		// ends with an angry boss and Win.
		if (BattleScore < _minScoreToWin)
		{
			_boss.CurrentState = BossCharacter.State.Happy;
			_matchStateAtEnd = BossResultsPopupController.Result.Lose;
		}
		else
		{
			_boss.CurrentState = BossCharacter.State.Angry;
			_matchStateAtEnd = BossResultsPopupController.Result.Win;
		}
		SetScoresOnMatchManager();
		_boss.StopAnimating();
		// The next scene is loaded only from the server reply callback, using its first-time flag,
		// character ids and level-up rewards.
		Singleton<SessionManager>.instance.SendBossScore(Singleton<MatchManager>.instance.SelectedMapID, Singleton<MatchManager>.instance.SelectedLevelID, MainContent.PuzzleManager.Score, FoodScore, BossBonus, CacheManager.puzzleLevelDM[_levelId].timeLimit, 0f, PuzzleBossComponent.BossTasksDone, delegate(BossResponse resp)
		{
			GoToNextScene(resp.isFirstTime, resp.userCharacterId, resp.characterId, resp.LevelUpRewards);
		});
	}

	protected override void ContinuePlaying()
	{
		Log.Warning("ContinuePlaying called!");
		base.ContinuePlaying();
		// The shop entry's key is the numeric value of the puzzle type as a string, and its arg1
		// is the number of seconds the timer restarts with.
		int arg = CacheManager.bossShopDm[((int)Singleton<MatchManager>.instance.PuzzleType).ToString()].arg1;
		_levelId = Singleton<UserProfileManager>.instance.UserProfile.mapHistory[Singleton<MatchManager>.instance.SelectedMapID].gameLevelHistory[Singleton<MatchManager>.instance.SelectedLevelID].gameLevelDM.puzzleLevelId.ToString();
		MainContent.TimerManager.Init(arg);
		MainContent.TimerManager.StartTimer();
		_boss.StartBossAnim();
		MgState = MiniGameState.Playing;
	}
}

/*
 * Supplies the boss-battle behaviour shared on top of the puzzle game. It swaps in boss music,
 * plays the boss title after the base intro and shows the stars bar. At the end of a match it
 * turns the server's boss response into queued reward pop-ups, followed by the results pop-up. The
 * three thresholds, level id, end result and instructions key are fields that a subclass fills
 * during setup and in its end flow. ShowResultPopUp reads them, so they must be set before
 * GoToNextScene runs. Rematch and ContinuePlaying are handed to the results pop-up as its
 * callbacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using UnityEngine;

public class PuzzleBossComponent : PuzzleGameComponent
{
	protected int									_threshold1;
	protected int									_threshold2;
	protected int									_threshold3;

	protected string								_levelId;
	protected SceneTransitionManager.Scene			_sceneName;
	protected BossResultsPopupController.Result		_matchStateAtEnd;
	protected string								_bossInstructionsKey;

	/// <summary>
	/// These are readable names for the tasks-done flag that a subclass reports with the boss
	/// score; they hold fixed values of false and true.
	/// </summary>
	protected static bool BossTasksNotDone			= false;
	protected static bool BossTasksDone				= true;

	protected override void Awake()
	{
		base.Awake();
		_bGMResourcePath	= ResourcesPath.BgmBoss;
	}

	protected override IEnumerator IntroTitleSequence()
	{
		// The base intro runs to completion before the boss title animation starts.
		yield return StartCoroutine( base.IntroTitleSequence() );

		yield return StartCoroutine( MainContent.TitleManager.StartTitleAnimationCoroutine(UIGameLoopTitles.Title.BossBattle) );
	}

	protected override void PuzzleGameInitUI()
	{
		base.PuzzleGameInitUI();
		MainContent.StarsBar.gameObject.SetActive( true );
		MainContent.PlayerStats.ShowTally( false );
	}

	/// <summary>
	/// Records on the profile whether this was a first clear. Only on a first clear, it registers a
	/// level-up pop-up when rewards were granted, then a character pop-up when both character ids
	/// are usable, in that order. The results pop-up is shown last in every case.
	/// </summary>
	protected void GoToNextScene(bool isFirstTime, string characterIntanceId, string characterDefinitionId, List<ServerUtilities.RewardDataModel> lvlUprewards)
	{
		_levelId = Singleton<MatchManager>.instance.SelectedLevelID;
		Singleton<UserProfileManager>.instance.UserProfile.mapLevelState.isLevelFirstUnlock = isFirstTime;

		if( isFirstTime )
		{
			if( lvlUprewards.Count > 0)
			{
				Singleton<RewardsManager>.instance.SetRewardPopUpToShow( delegate( Action cb ) {
					PopupManager.ShowPopup( PopupDataModel.PlayerLevelUp( cb, lvlUprewards), SceneTransitionManager.Scene.PlayerLevelUpPopUpScene, blockInput: true, pushToStack: true );
				});
			}

			// Both ids must be non-null and non-empty; if either fails, only a warning is logged,
			// and a level-up pop-up already registered is unaffected.
			if( characterIntanceId != null && characterIntanceId != string.Empty && characterDefinitionId != null && characterDefinitionId != string.Empty )
			{
				Singleton<RewardsManager>.instance.SetRewardPopUpToShow( delegate( Action cb ) {
					PopupManager.ShowPopup( PopupDataModel.GachaResult( false, characterDefinitionId, characterIntanceId, GachaResultPopUpController.SetByScene.BossBattle, cb, cb, cb, true ), SceneTransitionManager.Scene.GachaResultPopUpScene, true, true );
				});
			}
			else
			{
				Debug.LogWarning( "PuzzleBossComponent : characterId is null or empty" );
			}
		}

		ShowResultPopUp();
	}

	protected void ShowResultPopUp()
	{	
		// The thresholds go in 1-2-3 order, the same order WordBossComponent.InitStarsBar gives
		// the stars bar.
		List<int> thresholdList = new List<int>();
		thresholdList.Add( _threshold1 );
		thresholdList.Add( _threshold2 );
		thresholdList.Add( _threshold3 );

		BossResultsPopupController.Model model = (BossResultsPopupController.Model) PopupDataModel.BossBattleResults( _matchStateAtEnd,
																												  BattleScore,
																												  FoodScore,
																												  Singleton<MatchManager>.instance.PuzzleType,
																												  _levelId,
																												  thresholdList,
																												  _bossInstructionsKey,
																												  Rematch,
																												  ContinuePlaying );

		PopupManager.ShowPopup( (PopupDataModel)model, SceneTransitionManager.Scene.BossResultsPopupScene, blockInput: true, pushToStack: true );
	}

	protected void GoToMap()
	{
		// HOTween.Kill with no arguments stops every running tween, so none keeps animating
		// objects of the scene being left.
		HOTween.Kill();
		SceneTransitionManager.PushToScene( SceneTransitionManager.Scene.MapScene );
	}

	protected void Rematch()
	{
		HOTween.Kill();
		SceneTransitionManager.PushToScene( SceneTransitionManager.Scene.PuzzleGameScene );
	}

	protected override void SetScoresOnMatchManager()
	{
		base.SetScoresOnMatchManager();
		// Adds the boss bonus to what the base class already stores for the match.
		Singleton<MatchManager>.instance.LastBossBonus = BossBonus;
	}

	protected virtual void ContinuePlaying()
	{
		// Counts each continue, so repeated continues in one match keep raising the count.
		Singleton<MatchManager>.instance.BossExtraTimeCount++;
		Log.Warning("Let's Continue Playing!");
	}

	protected override void OnResume()
	{
		// This override does not call the base, so resuming only clears the pause flag and
		// unpauses the timer.
		_isTimePaused = false;
		MainContent.TimerManager.SetPaused(false);
	}

	private void GoBackToMapScene()
	{
		StartCoroutine( GoBackToMapSceneCoroutine() );
	}

	private IEnumerator GoBackToMapSceneCoroutine()
	{
		// Waits one frame at a time while UIBlocker reports input as blocked, then kills tweens
		// and pushes the map scene.
		while( UIBlocker.IsBlockingInput() )
		{
			yield return 0;
		}
		HOTween.Kill();
		SceneTransitionManager.PushToScene( SceneTransitionManager.Scene.MapScene );
	}
}

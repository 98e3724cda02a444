/*
 * Runs a tutorial version of the puzzle round, with no timer, no intro titles and tutorial music.
 * Hints are hidden at start, and board hints are turned off once the match starts. Steps run
 * through coroutines named by step number, gated on TutorialState dialogue flags, and pausing
 * never ends the match.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PuzzleTutorialComponent : PuzzleGameComponent
{
	[SerializeField]
	protected List<GameObject> _tutorialHints;

	[SerializeField]
	protected BlackLayer _blackLayer;

	/// <summary>
	/// The 1-based step of the visible hint, or -1 when no hint has been shown.
	/// </summary>
	protected int _currentStep = -1;

	protected override void Awake()
	{
		base.Awake();
		_bGMResourcePath = ResourcesPath.BgmTutorial;
	}

	protected override void PuzzleGameInitData()
	{
		base.PuzzleGameInitData();
		HasTimer = false;
		SkipIntroTitles = true;
	}

	protected override void PuzzleGameInitUI()
	{
		base.PuzzleGameInitUI();
		for (int i = 0; i < _tutorialHints.Count; i++)
		{
			_tutorialHints[i].gameObject.SetActive(false);
		}
	}

	protected override void StartMatch()
	{
		base.StartMatch();
		// Hints are turned off after base.StartMatch has enabled them.
		MainContent.PuzzleManager.StartPuzzle(GetCharacterFactor(), null);
		MainContent.PuzzleManager.IsHintEnabled = false;
	}

	protected override void OnResume()
	{
	}

	protected void ShowHint(int step)
	{
		HideCurrentHint();
		_currentStep = step;
		// Steps are 1-based: step 1 shows _tutorialHints[0].
		_tutorialHints[_currentStep - 1].SetChildrenActiveRecursively(true);
	}

	protected void HideCurrentHint()
	{
		if (_currentStep != -1)
		{
			_tutorialHints[_currentStep - 1].SetChildrenActiveRecursively(false);
		}
	}

	public void TutorialStep(int step)
	{
		StartCoroutine(TutorialStepSwitch(step));
	}

	private IEnumerator TutorialStepSwitch(int step)
	{
		TutorialState.canHurryUpDialog = false;
		while (!TutorialState.FinishShowDialogue)
		{
			yield return 0;
		}
		// Starts the coroutine named by the step, passing the step as its argument; for example,
		// step 3 runs "TutorialStep3" with 3.
		yield return StartCoroutine("TutorialStep" + step, step);
		TutorialState.FinishStep = true;
		TutorialState.canHurryUpDialog = true;
	}
}

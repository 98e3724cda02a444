/*
 * Runs a scripted tutorial on a fixed board. Setup fills the grid from a hard-coded type matrix,
 * gives a fixed order of types for new pieces, locks every piece and turns skills off. Each
 * numbered step coroutine shows the hint for its step and often puts a black layer behind chosen
 * objects. Many steps wait until the puzzle's turn counter moves, that is until the player has
 * made one move with the pieces passed to LockAllThePieces, and then wait until the board settles.
 * The two play windows run the timer for fifteen seconds each and pause it in between. _pieces and
 * _focusGameObjects are created during setup and cleared and refilled by each step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialPart1Component : PuzzleTutorialComponent
{
	/// <summary>
	/// This holds the pieces that the current step passes to the LockAllThePieces overload, meaning
	/// the ones the hint wants the player to move.
	/// </summary>
	private List<PieceBaseBehaviour> _pieces;

	/// <summary>
	/// This holds the objects the current step lifts above the black layer to highlight them.
	/// </summary>
	private List<GameObject> _focusGameObjects;

	/// <summary>
	/// The timer starts at this many seconds, and it has to cover both play windows of _timeToPlay
	/// seconds.
	/// </summary>
	private int _totalTime = 30;

	private int _timeToPlay = 15;

	protected override void PuzzleGameInitData()
	{
		base.PuzzleGameInitData();
		EnableSkills = false;
	}

	protected override void PuzzleGameInitPuzzleData()
	{
		// New pieces come in the order given by GetTypesForNewPieces, so the cascades in the
		// tutorial are always the same.
		MainContent.PuzzleManager.TutorialPieceSequence = GetTypesForNewPieces();
		ResetInitMatrix();
		MainContent.PuzzleManager.LockAllThePieces();
		_pieces = new List<PieceBaseBehaviour>();
		_focusGameObjects = new List<GameObject>();
	}

	/// <summary>
	/// The matrix is stored by row and the board by column, so board cell [i, j] reads
	/// tutorialMatrix[j][i]. Each value is an index into PieceTypes.
	/// </summary>
	private void ResetInitMatrix()
	{
		int[][] tutorialMatrix = GetTutorialMatrix(MainContent.PuzzleManager);
		for (int i = 0; i < MainContent.PuzzleManager.TotalCol; i++)
		{
			for (int j = 0; j < MainContent.PuzzleManager.TotalRow; j++)
			{
				MainContent.PuzzleManager.PiecesMatrix[i, j].Type = MainContent.PuzzleManager.PieceTypes[tutorialMatrix[j][i]];
			}
		}
	}

	protected override void PuzzleGameInitUI()
	{
		base.PuzzleGameInitUI();
		MainContent.TimerManager.Init(_totalTime);
		MainContent.TitleManager.gameObject.SetActive(true);
		MainContent.GOSkillFeedback.gameObject.SetActive(true);
		MainContent.StarsBar.gameObject.SetActive(false);
		for (int i = 0; i < MainContent.SkillCharacter.Count; i++)
		{
			MainContent.SkillCharacter[i].gameObject.SetActive(false);
		}
	}

	public override void OnApplicationPause(bool pause)
	{
	}

	/// <summary>
	/// This step ends only once the game state has become Playing.
	/// </summary>
	protected IEnumerator TutorialStep1(int step)
	{
		ShowHint(step);
		while (MgState != MiniGameState.Playing)
		{
			yield return 0;
		}
	}

	/// <summary>
	/// Every guided step follows one pattern: show the layer, highlight the objects, let only the
	/// listed pieces move, wait for one turn, then lock everything, hide the layer, wait for the
	/// board to settle and pause for one second.
	/// </summary>
	protected IEnumerator TutorialStep2(int step)
	{
		_blackLayer.RestoreObjects();
		yield return StartCoroutine(_blackLayer.ShowLayerCoroutine());
		ShowHint(step);
		MainContent.PuzzleManager.LockAllThePieces();
		_focusGameObjects.Clear();
		_focusGameObjects.Add(MainContent.PuzzleManager.GetPieceFromMatrix(3, 1).gameObject);
		_focusGameObjects.Add(MainContent.PuzzleManager.GetPieceFromMatrix(3, 2).gameObject);
		_focusGameObjects.Add(MainContent.PuzzleManager.GetPieceFromMatrix(3, 3).gameObject);
		_focusGameObjects.Add(MainContent.PuzzleManager.GetPieceFromMatrix(3, 4).gameObject);
		_blackLayer.AddObjectsOverLayer(_focusGameObjects);
		_pieces.Clear();
		_pieces.Add(MainContent.PuzzleManager.GetPieceFromMatrix(3, 1));
		_pieces.Add(MainContent.PuzzleManager.GetPieceFromMatrix(3, 2));
		MainContent.PuzzleManager.LockAllThePieces(_pieces);
		// The step waits until the turn counter changes, which is when the player makes the move
		// the hint asks for.
		int turn = MainContent.PuzzleManager.Turns;
		while (turn == MainContent.PuzzleManager.Turns)
		{
			yield return 0;
		}
		MainContent.PuzzleManager.LockAllThePieces();
		MainContent.PuzzleManager.UnselectPiece();
		HideCurrentHint();
		yield return StartCoroutine(_blackLayer.HideLayerCoroutine());
		// The cascades have to end before the highlighted objects go back, or pieces still moving
		// would be reset halfway.
		while (!MainContent.PuzzleManager.NothingHappens())
		{
			yield return 0;
		}
		_blackLayer.RestoreObjects();
		yield return new WaitForSeconds(1f);
	}

	/// <summary>
	/// This step is the same as step 2, but it highlights five pieces and lets the player move the
	/// two at (4, 4) and (4, 5).
	/// </summary>
	protected IEnumerator TutorialStep3(int step)
	{
		_blackLayer.RestoreObjects();
		yield return StartCoroutine(_blackLayer.ShowLayerCoroutine());
		ShowHint(step);
		MainContent.PuzzleManager.LockAllThePieces();
		_focusGameObjects.Clear();
		_focusGameObjects.Add(MainContent.PuzzleManager.GetPieceFromMatrix(2, 5).gameObject);
		_focusGameObjects.Add(MainContent.PuzzleManager.GetPieceFromMatrix(3, 5).gameObject);
		_focusGameObjects.Add(MainContent.PuzzleManager.GetPieceFromMatrix(4, 4).gameObject);
		_focusGameObjects.Add(MainContent.PuzzleManager.GetPieceFromMatrix(4, 5).gameObject);
		_focusGameObjects.Add(MainContent.PuzzleManager.GetPieceFromMatrix(5, 5).gameObject);
		_blackLayer.AddObjectsOverLayer(_focusGameObjects);
		_pieces.Clear();
		_pieces.Add(MainContent.PuzzleManager.GetPieceFromMatrix(4, 4));
		_pieces.Add(MainContent.PuzzleManager.GetPieceFromMatrix(4, 5));
		MainContent.PuzzleManager.LockAllThePieces(_pieces);
		int turn = MainContent.PuzzleManager.Turns;
		while (turn == MainContent.PuzzleManager.Turns)
		{
			yield return 0;
		}
		MainContent.PuzzleManager.LockAllThePieces();
		MainContent.PuzzleManager.UnselectPiece();
		HideCurrentHint();
		yield return StartCoroutine(_blackLayer.HideLayerCoroutine());
		while (!MainContent.PuzzleManager.NothingHappens())
		{
			yield return 0;
		}
		_blackLayer.RestoreObjects();
		yield return new WaitForSeconds(1f);
	}

	/// <summary>
	/// Only the one piece at (4, 5) is highlighted, and only that piece is passed for the move.
	/// </summary>
	protected IEnumerator TutorialStep4(int step)
	{
		_blackLayer.RestoreObjects();
		yield return StartCoroutine(_blackLayer.ShowLayerCoroutine());
		ShowHint(step);
		MainContent.PuzzleManager.LockAllThePieces();
		_focusGameObjects.Clear();
		_focusGameObjects.Add(MainContent.PuzzleManager.GetPieceFromMatrix(4, 5).gameObject);
		_blackLayer.AddObjectsOverLayer(_focusGameObjects);
		_pieces.Clear();
		_pieces.Add(MainContent.PuzzleManager.GetPieceFromMatrix(4, 5));
		MainContent.PuzzleManager.LockAllThePieces(_pieces);
		int turn = MainContent.PuzzleManager.Turns;
		while (turn == MainContent.PuzzleManager.Turns)
		{
			yield return 0;
		}
		MainContent.PuzzleManager.LockAllThePieces();
		MainContent.PuzzleManager.UnselectPiece();
		HideCurrentHint();
		yield return StartCoroutine(_blackLayer.HideLayerCoroutine());
		while (!MainContent.PuzzleManager.NothingHappens())
		{
			yield return 0;
		}
		_blackLayer.RestoreObjects();
		yield return new WaitForSeconds(1f);
	}

	protected IEnumerator TutorialStep5(int step)
	{
		ShowHint(step);
		_blackLayer.RestoreObjects();
		yield break;
	}

	/// <summary>
	/// This is the first free-play window. If CurrentTime counts down from 30, the loop ends once
	/// it reaches 15 or less, since 30 - 15 = 15 is not below 15.
	/// </summary>
	protected IEnumerator TutorialStep6(int step)
	{
		ShowHint(step);
		MainContent.TimerManager.StartTimer();
		MainContent.PuzzleManager.UnlockAllThePieces();
		while ((float)_totalTime - MainContent.TimerManager.CurrentTime < (float)_timeToPlay)
		{
			yield return 0;
		}
		// The timer stays paused until step 15. Fury mode is turned off and the board has to
		// settle before the layer comes back.
		MainContent.TimerManager.SetPaused(true);
		MainContent.PuzzleManager.LockAllThePieces();
		MainContent.PuzzleManager.UnselectPiece();
		MainContent.PuzzleManager.TurnOffFuryMode();
		while (!MainContent.PuzzleManager.NothingHappens())
		{
			yield return 0;
		}
		yield return StartCoroutine(_blackLayer.ShowLayerCoroutine());
		yield return 0;
	}

	protected IEnumerator TutorialStep7(int step)
	{
		ShowHint(step);
		yield return 0;
	}

	/// <summary>
	/// The board goes back to the starting layout on the next frame after the hint, so the skill
	/// part of the tutorial begins from known pieces.
	/// </summary>
	protected IEnumerator TutorialStep8(int step)
	{
		ShowHint(step);
		yield return 0;
		ResetInitMatrix();
		yield return 0;
	}

	protected IEnumerator TutorialStep9(int step)
	{
		ShowHint(step);
		yield return 0;
	}

	/// <summary>
	/// The skill characters hidden in PuzzleGameInitUI are shown here with zero points and reloaded
	/// avatars, then lifted above the black layer.
	/// </summary>
	protected IEnumerator TutorialStep10(int step)
	{
		ShowHint(step);
		_focusGameObjects.Clear();
		for (int i = 0; i < MainContent.SkillCharacter.Count; i++)
		{
			MainContent.SkillCharacter[i].gameObject.SetActive(true);
			MainContent.SkillCharacter[i].SetSkillPoints(0);
			MainContent.SkillCharacter[i].ReloadAvatar();
			_focusGameObjects.Add(MainContent.SkillCharacter[i].gameObject);
		}
		MainContent.SkillCharacter[0].SetSkillPoints(0);
		_blackLayer.AddObjectsOverLayer(_focusGameObjects);
		yield return 0;
	}

	/// <summary>
	/// This step uses the same highlighted column and movable pieces as step 2. After the move, the
	/// first character gets 1000 skill points instead of the board settling.
	/// </summary>
	protected IEnumerator TutorialStep11(int step)
	{
		ShowHint(step);
		MainContent.PuzzleManager.LockAllThePieces();
		_focusGameObjects.Clear();
		_focusGameObjects.Add(MainContent.PuzzleManager.GetPieceFromMatrix(3, 1).gameObject);
		_focusGameObjects.Add(MainContent.PuzzleManager.GetPieceFromMatrix(3, 2).gameObject);
		_focusGameObjects.Add(MainContent.PuzzleManager.GetPieceFromMatrix(3, 3).gameObject);
		_focusGameObjects.Add(MainContent.PuzzleManager.GetPieceFromMatrix(3, 4).gameObject);
		_blackLayer.AddObjectsOverLayer(_focusGameObjects);
		_pieces.Clear();
		_pieces.Add(MainContent.PuzzleManager.GetPieceFromMatrix(3, 1));
		_pieces.Add(MainContent.PuzzleManager.GetPieceFromMatrix(3, 2));
		MainContent.PuzzleManager.LockAllThePieces(_pieces);
		int turn = MainContent.PuzzleManager.Turns;
		while (turn == MainContent.PuzzleManager.Turns)
		{
			yield return 0;
		}
		MainContent.PuzzleManager.LockAllThePieces();
		MainContent.PuzzleManager.UnselectPiece();
		MainContent.SkillCharacter[0].SetSkillPoints(1000);
		yield return 0;
	}

	protected IEnumerator TutorialStep12(int step)
	{
		ShowHint(step);
		MainContent.PuzzleManager.LockAllThePieces();
		_blackLayer.RestoreObjects();
		yield return StartCoroutine(_blackLayer.HideLayerCoroutine());
		// The skill is fired through ForceSkill for the first character and its cooldown starts.
		// After half a second, the piece at (3, 3) is highlighted for step 13.
		ForceSkill(0, 213, 3, 3, MainContent.SkillCharacter[0].CharacterPieceType);
		MainContent.SkillCharacter[0].StartCoolDown();
		yield return new WaitForSeconds(0.5f);
		_focusGameObjects.Clear();
		_focusGameObjects.Add(MainContent.PuzzleManager.GetPieceFromMatrix(3, 3).gameObject);
		_blackLayer.AddObjectsOverLayer(_focusGameObjects);
		yield return StartCoroutine(_blackLayer.ShowLayerCoroutine());
	}

	/// <summary>
	/// The player has to move the piece at (3, 3). The step then waits for the board to settle
	/// before it removes the highlight and hides the layer.
	/// </summary>
	protected IEnumerator TutorialStep13(int step)
	{
		ShowHint(step);
		_pieces.Clear();
		_pieces.Add(MainContent.PuzzleManager.GetPieceFromMatrix(3, 3));
		MainContent.PuzzleManager.LockAllThePieces(_pieces);
		int turn = MainContent.PuzzleManager.Turns;
		while (turn == MainContent.PuzzleManager.Turns)
		{
			yield return 0;
		}
		HideCurrentHint();
		MainContent.PuzzleManager.LockAllThePieces();
		MainContent.PuzzleManager.UnselectPiece();
		MainContent.PuzzleManager.TurnOffFuryMode();
		while (!MainContent.PuzzleManager.NothingHappens())
		{
			yield return 0;
		}
		_blackLayer.RestoreObjects();
		yield return StartCoroutine(_blackLayer.HideLayerCoroutine());
		yield return 0;
	}

	protected IEnumerator TutorialStep14(int step)
	{
		// This turns skills back on after PuzzleGameInitData turned them off.
		EnableSkills = true;
		ShowHint(step);
		yield return 0;
	}

	protected IEnumerator TutorialStep15(int step)
	{
		ShowHint(step);
		MainContent.TimerManager.SetPaused(false);
		MainContent.PuzzleManager.UnlockAllThePieces();
		// The second window is measured from the time it starts. If the timer counts down and
		// stood at 15, the loop ends when it reaches 0.
		float currentTime = MainContent.TimerManager.CurrentTime;
		while (currentTime - MainContent.TimerManager.CurrentTime < (float)_timeToPlay)
		{
			yield return 0;
		}
		MainContent.TimerManager.SetPaused(true);
		MainContent.PuzzleManager.LockAllThePieces();
		MainContent.PuzzleManager.UnselectPiece();
		MainContent.PuzzleManager.TurnOffFuryMode();
		while (!MainContent.PuzzleManager.NothingHappens())
		{
			yield return 0;
		}
		yield return StartCoroutine(_blackLayer.ShowLayerCoroutine());
		yield return 0;
	}

	protected IEnumerator TutorialStep16(int step)
	{
		ShowHint(step);
		yield return 0;
	}

	/// <summary>
	/// Rows are filled from index TotalRow - 1 downward, so with seven rows the first row listed
	/// ends up at index 6 and the last at index 0. There are seven rows of seven values, so the
	/// board is taken to be 7 by 7.
	/// </summary>
	private int[][] GetTutorialMatrix(PuzzleManager pz)
	{
		int totalRow = pz.TotalRow;
		int[][] array = new int[totalRow--][];
		int num = totalRow;
		totalRow = num - 1;
		array[num] = new int[7] { 4, 2, 0, 0, 3, 0, 0 };
		num = totalRow;
		totalRow = num - 1;
		array[num] = new int[7] { 2, 3, 1, 2, 4, 1, 2 };
		num = totalRow;
		totalRow = num - 1;
		array[num] = new int[7] { 1, 4, 2, 1, 1, 2, 3 };
		num = totalRow;
		totalRow = num - 1;
		array[num] = new int[7] { 3, 1, 3, 1, 2, 4, 0 };
		num = totalRow;
		totalRow = num - 1;
		array[num] = new int[7] { 2, 3, 0, 4, 3, 1, 2 };
		num = totalRow;
		totalRow = num - 1;
		array[num] = new int[7] { 3, 4, 2, 1, 0, 2, 3 };
		num = totalRow;
		totalRow = num - 1;
		array[num] = new int[7] { 3, 2, 3, 0, 2, 3, 1 };
		return array;
	}

	/// <summary>
	/// These are the types the puzzle manager uses, in order, for each new piece that drops in
	/// during the tutorial.
	/// </summary>
	private List<PieceBaseBehaviour.PieceType> GetTypesForNewPieces()
	{
		return new List<PieceBaseBehaviour.PieceType>
		{
			PieceBaseBehaviour.PieceType.PieceFla,
			PieceBaseBehaviour.PieceType.PieceWat,
			PieceBaseBehaviour.PieceType.PieceTox,
			PieceBaseBehaviour.PieceType.PieceFla,
			PieceBaseBehaviour.PieceType.PieceWat,
			PieceBaseBehaviour.PieceType.PieceBio,
			PieceBaseBehaviour.PieceType.PieceHig,
			PieceBaseBehaviour.PieceType.PieceHig,
			PieceBaseBehaviour.PieceType.PieceBio,
			PieceBaseBehaviour.PieceType.PieceFla,
			PieceBaseBehaviour.PieceType.PieceBio,
			PieceBaseBehaviour.PieceType.PieceHig,
			PieceBaseBehaviour.PieceType.PieceHig
		};
	}
}

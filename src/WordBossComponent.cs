/*
 * Runs a word boss match in which the letters of a configured word ride on puzzle pieces and are
 * collected onto a paper sheet when those pieces are cleared. The match is won only with at least
 * the first score threshold and every letter collected. Setup shuffles the word's letters into a
 * queue of attachment objects. While playing, every few piece-removal events the next queued
 * letter is attached to a random plain piece. A letter is collected when its piece is removed
 * without replacement, and recycled after a random delay when the piece is replaced or reaches row
 * 0. The removal handler is unsubscribed when the match ends and resubscribed on a continue.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WordBossComponent : PuzzleBossComponent
{
	[SerializeField]
	private BossCharacter				_boss;
	[SerializeField]
	private WordBossPaperSheet 			_paperSheetWord;
	[SerializeField]
	private LetterPieceAttachment		_attachmentPrefab;

	/// <summary>
	/// This is copied from the first threshold, and the win check in EndGameFlow compares the
	/// battle score against it.
	/// </summary>
	private int										_minScoreToWin;
	private int										_starsScore;
	/// <summary>
	/// Holds the last score pushed to the stars bar and the boss. It starts at 0, so a score of 0
	/// triggers no update.
	/// </summary>
	private int	  									_lastBattleScore;

	private Queue<LetterPieceAttachment>			_initialAttachmentsQueue;
	private List<LetterPieceAttachment> 			_currentAttachementsList;
	/// <summary>
	/// Counts piece-removal events since the last letter was attached; PlayingLoop compares it with
	/// _movementsBetweenPieces.
	/// </summary>
	private int										_movementCounter;
	private int										_movementsBetweenPieces;
	private int										_minMovementsBetweenPieces;
	private int										_maxMovementsBetweenPieces;
	private float									_timeToRecyclePieces;
	private float									_minTimeToRecyclePieces;
	private float									_maxTimeToRecyclePieces;

	private string									_word;

	protected override void PuzzleGameInitData()
	{
		base.PuzzleGameInitData();

		// The id used for cache lookups is the puzzle level id from the player's history for the
		// selected map and level, not the selected game level id itself.
		_levelId =	Singleton<UserProfileManager>.instance.UserProfile
					.mapHistory					[Singleton<MatchManager>.instance.SelectedMapID]
					.gameLevelHistory			[Singleton<MatchManager>.instance.SelectedLevelID]
					.gameLevelDM.puzzleLevelId
					.ToString();

		_initialAttachmentsQueue = new Queue<LetterPieceAttachment>();
		_currentAttachementsList = new List<LetterPieceAttachment>();

		_bossInstructionsKey = "ui_boss_word_description";
	}

	protected override void PuzzleGameInitUI()
	{
		base.PuzzleGameInitUI();

		//timer
		int timeLimit = CacheManager.puzzleLevelDM[_levelId].timeLimit;

		BossWordDataModel model = GetDataModelFromGameLevelId(Singleton<MatchManager>.instance.SelectedLevelID);

		_threshold1			= CacheManager.puzzleLevelDM[_levelId].scoreThreshold_1;
		_threshold2			= CacheManager.puzzleLevelDM[_levelId].scoreThreshold_2;
		_threshold3			= CacheManager.puzzleLevelDM[_levelId].scoreThreshold_3;
		_minScoreToWin 		= _threshold1;

		_word 								= model.word;
		_minMovementsBetweenPieces			= model.minMovementsBetweenPieces;
		_maxMovementsBetweenPieces			= model.maxMovementsBetweenPieces;
		_minTimeToRecyclePieces				= model.minTimeToRecyclePieces;
		_maxTimeToRecyclePieces				= model.maxTimeToRecyclePieces;

		SetMovementsBetweenPieces();

		MainContent.ScoreManager.SetOnZero();
		MainContent.TimerManager.Init( timeLimit );

		InitStarsBar();
		OnLocalize();

		// Spaces are stripped before both the sheet and the letter queue are built, so each
		// remaining character gets exactly one attachment.
		_word = _word.Replace(" ", string.Empty);
		_paperSheetWord.SetWord(_word);

		List<char> characters = new List<char>(_word.ToCharArray());

		// Draws characters at random without replacement to shuffle the queue. For CAT, the first
		// pick comes from indices 0 to 2, the next from 0 to 1, and the last takes the one left.
		while(characters.Count != 0)
		{
			int indx = UnityEngine.Random.Range(0, characters.Count);
			char character = characters[indx];
			characters.RemoveAt(indx);

			Debug.LogWarning("QUEUE : " + character);

			LetterPieceAttachment attachment = Instantiate(_attachmentPrefab) as LetterPieceAttachment;
			// Each attachment is parented to this component and waits in the queue until
			// AttachNewLetter dequeues it.
			attachment.transform.parent = transform;
			attachment.ModifyLetter(character);

			_initialAttachmentsQueue.Enqueue(attachment);
		}

		//attachment manager
		MainContent.PuzzleManager.RemovePiecesEvent 			+= HandleRemovePiecesEvent;
	}

	private void OnLocalize()
	{
		MainContent.TitleManager.SetupBossDescription( 4,
													   Singleton<LocalizationManager>.instance.Get( "ui_boss_word_description" ) );
	}

	protected void InitStarsBar()
	{
		List<int> thresholdList = new List<int>();
		thresholdList.Add( _threshold1 );
		thresholdList.Add( _threshold2 );
		thresholdList.Add( _threshold3 );
		
		// The bar spans 0 to the third threshold, with a marker at each of the three thresholds.
		MainContent.StarsBar.Init( 0, _threshold3, thresholdList );
	}

	protected BossWordDataModel GetDataModelFromGameLevelId(string gameLevelId)
	{
		Log.Warning("Got gameLevelId " + gameLevelId);

		// Parses the game level id as an integer, and int.Parse throws on non-numeric input. It
		// returns the first cached boss word whose gameLevelId equals that number, scanning in key
		// order. With no match, it logs an error and returns null.
		int puzzleLevelId = int.Parse( gameLevelId );

		foreach( string cachedId in CacheManager.bossWordDM.Keys )
		{
			if( CacheManager.bossWordDM[cachedId].gameLevelId == puzzleLevelId )
			{
				Debug.Log("Found boss word at " + cachedId);
				return CacheManager.bossWordDM[cachedId];
			}
		}

		Debug.LogError("Data Model not found for gameLevel  ID " + gameLevelId);
		return null;
	}

	private void SetMovementsBetweenPieces()
	{
		_movementCounter = 0;
		// The integer Random.Range excludes its maximum, so with min 2 and max 5 the next letter
		// comes after 2, 3 or 4 removal events.
		_movementsBetweenPieces = UnityEngine.Random.Range(_minMovementsBetweenPieces, _maxMovementsBetweenPieces);
	}

	private void SetTimeToRecyclePieces()
	{
		// The float Random.Range includes both ends, so the delay can be any value between the two
		// configured times.
		_timeToRecyclePieces = UnityEngine.Random.Range(_minTimeToRecyclePieces, _maxTimeToRecyclePieces);
	}

	protected override void StartMatch()
	{
		base.StartMatch();

		MainContent.PuzzleManager.StartPuzzle( GetCharacterFactor(), null );
	}

	protected override void UpdateScore()
	{
		base.UpdateScore();
		// The stars bar and the boss mood change only when the battle score differs from the last
		// value seen.
		if( _lastBattleScore != BattleScore )
		{
			_lastBattleScore = BattleScore;
			MainContent.StarsBar.SetScore( BattleScore );

			_boss.ChangeMood();
		}
	}

	protected override IEnumerator EndGameFlow()
	{
		//disable remove pieces event
		MainContent.PuzzleManager.RemovePiecesEvent -= HandleRemovePiecesEvent;

		// Unsubscribing first means that removals during the base end flow neither collect nor
		// recycle letters, and they do not advance the movement counter.
		yield return StartCoroutine( base.EndGameFlow() );

		_boss.ForceState = true;

		bool tasksDone;
		// Either condition alone loses the match: a battle score below the first threshold, or a
		// word with letters still uncollected.
		if( BattleScore < _minScoreToWin
			|| !_paperSheetWord.IsComplete)
		{
			_boss.CurrentState = BossCharacter.State.Happy;
			_matchStateAtEnd = BossResultsPopupController.Result.Lose;

			tasksDone = BossTasksNotDone;
		}
		else
		{
			_boss.CurrentState = BossCharacter.State.Angry;
			_matchStateAtEnd = BossResultsPopupController.Result.Win;

			tasksDone = BossTasksDone;
		}

		SetScoresOnMatchManager();

		_boss.StopAnimating();

		// Reports the boss result; the pop-up chain in GoToNextScene starts only from the server
		// response callback.
		Singleton<SessionManager>.instance.SendBossScore(	Singleton<MatchManager>.instance.SelectedMapID,
														  Singleton<MatchManager>.instance.SelectedLevelID,
														  MainContent.PuzzleManager.Score,
														  FoodScore,
														  0,
														  CacheManager.puzzleLevelDM[_levelId].timeLimit,
														  0f,
														  tasksDone,
														  delegate(ServerUtilities.BossResponse resp) {
															GoToNextScene(resp.isFirstTime, resp.userCharacterId, resp.characterId, resp.LevelUpRewards);
														  } );
	}

	protected override void PlayingLoop()
	{
		base.PlayingLoop();

		UpdateScore();

		// Once enough removal events have passed, a new target is drawn and the counter is reset
		// before attaching, so the next letter waits for a fresh random count.
		if( _movementCounter >= _movementsBetweenPieces )
		{
			SetMovementsBetweenPieces();
			AttachNewLetter();
		}
		// This runs every playing frame, so a carried letter is recycled as soon as its piece is
		// in row 0 and in the Normal state.
		TrackBottomRowPieces();
	}

	protected override void ContinuePlaying()
	{
		Log.Warning("ContinuePlaying called!");

		base.ContinuePlaying();
		// The extra time comes from the boss shop entry keyed by the puzzle type's integer value,
		// written as a string.
		int timeLimit = CacheManager.bossShopDm[((int)Singleton<MatchManager>.instance.PuzzleType).ToString()].arg1;

		_levelId =	Singleton<UserProfileManager>.instance.UserProfile.mapHistory[Singleton<MatchManager>.instance.SelectedMapID].gameLevelHistory[Singleton<MatchManager>.instance.SelectedLevelID].gameLevelDM.puzzleLevelId.ToString();
		MainContent.TimerManager.Init( timeLimit );
		MainContent.TimerManager.StartTimer();

		_boss.StartBossAnim();

		//Resume
		MgState = MiniGameState.Playing;
		// Resubscribing pairs with the unsubscribe at the start of EndGameFlow, so letter
		// collection and recycling resume together with play.
		MainContent.PuzzleManager.RemovePiecesEvent += HandleRemovePiecesEvent;
	}

	private void AttachNewLetter()
	{
		// Does nothing once the queue is empty or the match is ending; recycled letters never go
		// back into the queue.
		if (_initialAttachmentsQueue.Count == 0 || MgState == PuzzleGameComponent.MiniGameState.Ending)
		{
			return;
		}

		// The letter leaves the queue before a piece is found, so until the callback adds it to
		// the current list, only the search coroutine holds it.
		LetterPieceAttachment attachment = _initialAttachmentsQueue.Dequeue();

		StartCoroutine( FindNextPieceToAttach( delegate(PieceBaseBehaviour piece) {
			// The carrying piece is drawn without a face and cannot be removed by fury mode.
			piece.HasFace = false;
			piece.IsRemovableByFuryMode = false;
			attachment.AttachTo(piece);
			_currentAttachementsList.Add(attachment);
		}));
	}

	private IEnumerator FindNextPieceToAttach(Action<PieceBaseBehaviour> callback)
	{
		// Keeps picking a random column in the matrix's last row until it finds a piece that is
		// neither special nor already carrying an attachment, then hands that piece to the
		// callback.
		int i = 0;
		while(true)
		{
			int row = MainContent.PuzzleManager.PiecesMatrix.GetLength(1) - 1;
			int col = UnityEngine.Random.Range(0, MainContent.PuzzleManager.PiecesMatrix.GetLength(0) - 1);
			// The matrix is indexed [col, row] here, so the row comes from GetLength(1).
			PieceBaseBehaviour piece = MainContent.PuzzleManager.PiecesMatrix[col, row]; 

			if(!piece.IsSpecial && !piece.HasAttachments)
			{
				callback(piece);
				yield break;
			}

			if(i % 3 == 0)
			{
				yield return 0;
			}
		}
	}

	private void HandleRemovePiecesEvent(List<PieceBaseBehaviour> piecesList, bool replaced)
	{
		// Walks backwards because DestroyAttachement runs synchronously up to its first yield, so
		// it removes the attachment from this list during the loop.
		for (int i = _currentAttachementsList.Count - 1; i >= 0; --i)
		{
			LetterPieceAttachment attachment = _currentAttachementsList[i];

			if (piecesList.Contains (attachment.Piece))
			{
				// A replaced piece recycles its letter; a piece removed without replacement lets
				// the letter be collected.
				StartCoroutine( DestroyAttachement(attachment, replaced) );
			}
		}
		// Counts one movement per removal event, however many pieces that event removed.
		_movementCounter++;
	}

	private void TrackBottomRowPieces()
	{
		for (int i = _currentAttachementsList.Count - 1; i >= 0; --i)
		{
			LetterPieceAttachment attachment = _currentAttachementsList[i];
			// A letter whose piece has reached row 0 in the Normal state gives the piece its face
			// back and is recycled.
			if(attachment.Piece != null && attachment.Piece.Row == 0 && attachment.Piece.State == PieceBaseBehaviour.PieceState.Normal)
			{
				attachment.Piece.HasFace = true;
				StartCoroutine( DestroyAttachement(attachment, true) );
			}
		}
	}

	private IEnumerator DestroyAttachement(LetterPieceAttachment attachment, bool recycle)
	{
		attachment.Detach();
		// Detaching and removing from the list happen before any yield, so callers that iterate
		// the list see the attachment gone at once.
		_currentAttachementsList.Remove(attachment);

		// Se recicla
		if (recycle)
		{
			SetTimeToRecyclePieces();
			yield return new WaitForSeconds( _timeToRecyclePieces );

			// The letter waits while the match is not playing, so a continue picks it up again.
			while (MgState != PuzzleGameComponent.MiniGameState.Playing)
			{
				yield return null;
			}

			// Re-attaches the same letter object to a newly found piece and adds it to the list
			// again.
			StartCoroutine( FindNextPieceToAttach(delegate(PieceBaseBehaviour piece) {				
				attachment.AttachTo(piece);
				_currentAttachementsList.Add(attachment);
			}));
		}
		else
		{
			// Collecting enables the first matching unchecked letter on the sheet, then destroys
			// the attachment's GameObject.
			_paperSheetWord.EnableCharacter(attachment.Letter);
			Destroy( attachment.gameObject );
		}
	}
}

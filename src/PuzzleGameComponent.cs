/*
 * Drives one timed match-three round on a puzzle board. PuzzleGameInit wires in the shared
 * PuzzleMainContent and camera, StartGameFlow runs the intro and switches to Playing, and Update
 * then acts on MiniGameState each frame. While Playing, it turns touch input into piece
 * selections, reflects fury mode in the board visuals and music pitch, fires character skills once
 * enough pieces of their type are matched, and watches the timer. Timer expiry leads through
 * WaitingForEnd to EndGameFlow, and running out of moves shuffles the board between slide-out and
 * slide-in animations. Scores go to the score UI and MatchManager every frame, and a pause longer
 * than two seconds can end the match with a disconnect popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using UnityEngine;

public class PuzzleGameComponent : MonoBehaviour, IPuzzleGameComponent
{
	/// <summary>
	/// Seconds left on the timer below which PlayingLoop enters hurry mode: the board glows and the
	/// combo end sound is skipped.
	/// </summary>
	protected const int _hurryTime = 5;

	protected const float _puzzleAnimationTime = 1f;

	/// <summary>
	/// World y the puzzle container is parked at before it slides in; _outPosition is where
	/// PuzzleOut sends it.
	/// </summary>
	protected const float _inPosition = 1400f;

	protected const float _outPosition = -1400f;

	/// <summary>
	/// Minimum swipe distance, compared with _distance in TouchDrag, before a drag on the selected
	/// piece counts as a swipe.
	/// </summary>
	protected const float _deltaDistance = 10f;

	protected const float _defaultPitch = 1f;

	/// <summary>
	/// Music pitch while fury mode is on; _defaultPitch restores it.
	/// </summary>
	protected const float _furyPitch = 1.2f;

	/// <summary>
	/// Longest pause, in seconds, that OnResume tolerates before ending the match.
	/// </summary>
	protected const float _pausedMaxTime = 2f;

	[SerializeField]
	private List<tk2dCameraAnchor> _anchors;

	/// <summary>
	/// Recorded on every application pause, in any state, so OnResume can measure how long the
	/// pause lasted.
	/// </summary>
	private DateTime _pausedStartTime;

	private PuzzleMainContent _mainContent;

	private tk2dCamera _camera2D;

	protected MiniGameState _mgState;

	protected UserCharacter[] _characters;

	/// <summary>
	/// Object touched on the previous frame. A touch on a different object is a tap, and a touch on
	/// the same object is a drag; release clears it.
	/// </summary>
	protected GameObject _objectTouched;

	/// <summary>
	/// While true, Update skips PlayingLoop even in Playing, so input, skill and timer checks stop.
	/// </summary>
	protected bool _isTimePaused;

	protected bool _skipIntroTitles;

	protected bool _skipTimeUpTitle;

	protected bool _isBonusEnabled = true;

	protected bool _hasTimer = true;

	protected bool _enableSkills = true;

	/// <summary>
	/// Swipe distance from the latest touch or mouse sample, read by TouchDrag.
	/// </summary>
	protected float _distance;

	protected int _bossBonus;

	/// <summary>
	/// Index of the character whose skill is in flight, or -1 when none is; only one skill can be
	/// pending at a time.
	/// </summary>
	private int _skillCharacterIndex = -1;

	/// <summary>
	/// Per-character count of matched pieces of that character's type at the last cooldown; skill
	/// points are the count above this baseline.
	/// </summary>
	protected int[] _skillLastValues;

	protected string _bGMResourcePath;

	/// <summary>
	/// Board cell chosen for the pending skill piece, set by CheckSkills or ForceSkill and read by
	/// CreateSkillPiece.
	/// </summary>
	private int _skillCol;

	private int _skillRow;

	private int _lastComboChainCount;

	protected int _totalTime = 45;

	/// <summary>
	/// Food earned per processed piece, loaded from constants in PuzzleGameInitData.
	/// </summary>
	private float _foodFactor;

	/// <summary>
	/// Piece type of the character CheckSkills last examined or ForceSkill was given; StartCoolDown
	/// and the fallback in CreateSkillPiece read it.
	/// </summary>
	private PieceBaseBehaviour.PieceType _type;

	protected SkillFeedback _skillf;

	public bool SkipTimeUpTitle
	{
		get
		{
			return _skipTimeUpTitle;
		}
		set
		{
			_skipTimeUpTitle = value;
		}
	}

	public bool SkipIntroTitles
	{
		get
		{
			return _skipIntroTitles;
		}
		set
		{
			_skipIntroTitles = value;
		}
	}

	public string BGMResourcePath
	{
		get
		{
			return _bGMResourcePath;
		}
		set
		{
			_bGMResourcePath = value;
		}
	}

	public bool EnableSkills
	{
		get
		{
			return _enableSkills;
		}
		set
		{
			_enableSkills = value;
		}
	}

	public GameObject GameComponentGameObject
	{
		get
		{
			return base.transform.gameObject;
		}
	}

	public PuzzleMainContent MainContent
	{
		get
		{
			return _mainContent;
		}
	}

	public tk2dCamera Camera2D
	{
		get
		{
			return _camera2D;
		}
	}

	public MiniGameState MgState
	{
		get
		{
			return _mgState;
		}
		set
		{
			_mgState = value;
		}
	}

	public UserCharacter[] Characters
	{
		get
		{
			return _characters;
		}
	}

	public bool IsBonusEnabled
	{
		get
		{
			return _isBonusEnabled;
		}
		set
		{
			_isBonusEnabled = value;
		}
	}

	public int TotalTime
	{
		get
		{
			return _totalTime;
		}
		set
		{
			_totalTime = value;
		}
	}

	public int HurryTime
	{
		get
		{
			return _hurryTime;
		}
	}

	public bool HasTimer
	{
		get
		{
			return _hasTimer;
		}
		set
		{
			_hasTimer = value;
		}
	}

	public int BossBonus
	{
		get
		{
			return _bossBonus;
		}
		set
		{
			_bossBonus = value;
		}
	}

	/// <summary>
	/// The puzzle score times the two characters' summed power, plus the boss bonus. For example, a
	/// score of 1200 with powers 3 and 4 gives 8400, and a BossBonus of 500 makes it 8900.
	/// </summary>
	public int BattleScore
	{
		get
		{
			return _mainContent.PuzzleManager.Score * GetCharacterFactor() + _bossBonus;
		}
	}

	/// <summary>
	/// Processed pieces times _foodFactor, truncated toward zero; for example, 37 pieces at 0.5
	/// gives 18.
	/// </summary>
	public int FoodScore
	{
		get
		{
			return (int)((float)_mainContent.PuzzleManager.PiecesProcessedForScore * _foodFactor);
		}
	}

	protected virtual void Awake()
	{
		_bGMResourcePath = ResourcesPath.BgmPuzzle;
	}

	/// <summary>
	/// Nothing runs here until PuzzleGameInit has supplied MainContent.
	/// </summary>
	protected virtual void Update()
	{
		if (MainContent == null)
		{
			return;
		}
		if (_mgState == MiniGameState.Playing && !_isTimePaused)
		{
			MainContent.PuzzleManager.IsPuzzleRunning = true;
			PlayingLoop();
		}
		else if (_mgState == MiniGameState.WaitingForEnd)
		{
			// EndGame switches the state to Ending, so this branch fires only once.
			EndGame();
		}
		else if (_mgState == MiniGameState.OutOfMoves)
		{
			// The coroutine sets Waiting before its first yield, so it starts only once even
			// though Update runs every frame.
			StartCoroutine(PuzzleOutOfMoves());
		}
		else
		{
			// Any other state halts the puzzle, including Playing while time is paused.
			MainContent.PuzzleManager.IsPuzzleRunning = false;
		}
		// Runs in every state once MainContent is set, so the score display and MatchManager also
		// stay current during the intro and end flows.
		UpdateScore();
		if (MainContent.PuzzleManager.MatchChainCounter != _lastComboChainCount)
		{
			_lastComboChainCount = MainContent.PuzzleManager.MatchChainCounter;
		}
	}

	/// <summary>
	/// The order matters: the anchors need the camera, and PuzzleGameInitData fills _characters,
	/// which PuzzleGameInitUI then indexes.
	/// </summary>
	public void PuzzleGameInit(PuzzleMainContent mainContent, tk2dCamera Camera2D)
	{
		_mainContent = mainContent;
		_camera2D = Camera2D;
		SetAnchors();
		PuzzleGameInitData();
		PuzzleGameInitPuzzleData();
		PuzzleGameInitUI();
	}

	protected virtual void PuzzleGameInitData()
	{
		_lastComboChainCount = 0;
		_mgState = MiniGameState.Initializing;
		_foodFactor = CacheManager.constantsDM.puzzleMatchedPieceToFood;
		// Characters picked for the current match round. Slots 0 and 1 are read directly later, so
		// at least two are needed.
		_characters = Singleton<UserProfileManager>.instance.GetCharacterOfRound(Singleton<MatchManager>.instance.CurrentMatchRound).ToArray();
		MainContent.PlayerStats.SetPlayerName(Singleton<UserProfileManager>.instance.UserProfile.nickname);
		MainContent.PlayerStats.SetWins(Singleton<MatchManager>.instance.playerRoundWin);
		MainContent.PlayerStats.SetPlayerImage(Singleton<UserProfileManager>.instance.UserProfile.thumbnail);
		// Starts loading each character's asset bundle without waiting for it; failures are only
		// logged, both here and in the callback.
		try
		{
			UserCharacter[] array = Singleton<UserProfileManager>.instance.GetCharacterOfRound(Singleton<MatchManager>.instance.CurrentMatchRound).ToArray();
			foreach (UserCharacter userCharacter in array)
			{
				Singleton<AssetBundleManager>.instance.GetAssetBundle(userCharacter.characterDM.bundleId, delegate(string err, AssetBundle ab, AssetBundleDataModel m)
				{
					if (err != null)
					{
						Log.Warning("PVPComponent: {0} ", err);
					}
				});
			}
		}
		catch
		{
			Log.Warning("Problem in preload creatures asset bundles from battle.");
		}
		// Each special-piece trigger shakes the board through ShakeClippingCamera.
		MainContent.PuzzleManager.SpecialTriggered += ShakeClippingCamera;
	}

	protected virtual void PuzzleGameInitPuzzleData()
	{
		MainContent.PuzzleManager.SetupPuzzle();
	}

	protected virtual void PuzzleGameInitUI()
	{
		// Hidden and parked at _inPosition until PuzzleIn slides it onto the board.
		_mainContent.PuzzleContainer.SetActive(false);
		_mainContent.PuzzleContainer.transform.position = new Vector3(_mainContent.PuzzleContainer.transform.position.x, _inPosition, _mainContent.PuzzleContainer.transform.position.z);
		_mainContent.SkillCharacter[0].Init(_characters[0]);
		_mainContent.SkillCharacter[1].Init(_characters[1]);
		// One baseline per character, all starting at zero.
		_skillLastValues = new int[_characters.Length];
	}

	private void SetAnchors()
	{
		for (int i = 0; i < _anchors.Count; i++)
		{
			_anchors[i].AnchorCamera = _camera2D.camera;
		}
	}

	/// <summary>
	/// Waits 2 s, shows the Ready title if titles are not skipped, slides the board in, shows the
	/// Go title if not skipped, then StartMatch sets Playing. With _skipIntroTitles set, only the
	/// wait and the slide-in remain.
	/// </summary>
	public IEnumerator StartGameFlow()
	{
		IsBonusEnabled = true;
		MgState = MiniGameState.Intro;
		yield return new WaitForSeconds(2f);
		if (!_skipIntroTitles)
		{
			yield return StartCoroutine(IntroTitleSequence());
		}
		yield return StartCoroutine(PuzzleIn());
		if (!_skipIntroTitles)
		{
			yield return StartCoroutine(MainContent.TitleManager.StartTitleAnimationCoroutine(UIGameLoopTitles.Title.Go));
		}
		StartMatch();
	}

	protected virtual IEnumerator IntroTitleSequence()
	{
		// This title is not awaited; the fixed one-second wait paces the sequence instead.
		StartCoroutine(MainContent.TitleManager.StartTitleAnimationCoroutine(UIGameLoopTitles.Title.Ready));
		yield return new WaitForSeconds(1f);
	}

	protected virtual void StartMatch()
	{
		if (_hasTimer)
		{
			MainContent.TimerManager.StartTimer();
		}
		MainContent.PuzzleManager.IsFuryEnabled = true;
		MainContent.PuzzleManager.IsHintEnabled = true;
		// The board's fury meter gets as many levels as the combo needed to reach fury.
		_mainContent.PuzzleBoard.TotalLevels = _mainContent.PuzzleManager.FuryMinimumCombo;
		Singleton<MatchManager>.instance.StartNewRound();
		MgState = MiniGameState.Playing;
	}

	/// <summary>
	/// Reached from Update in WaitingForEnd; it clears any selection so no swap starts after time
	/// is up.
	/// </summary>
	protected virtual void EndGame()
	{
		MainContent.PuzzleManager.UnselectPiece();
		MgState = MiniGameState.Ending;
		StartCoroutine(EndGameFlow());
	}

	/// <summary>
	/// Turns fury off and resets its visuals and pitch, shows TimeUp unless skipped, and waits for
	/// the board to settle. It then runs the bonus if it is enabled and special pieces remain. Fury
	/// is re-enabled only after all of that.
	/// </summary>
	protected virtual IEnumerator EndGameFlow()
	{
		_mainContent.PuzzleManager.TurnOffFuryMode();
		_mainContent.PuzzleBoard.FuryLevel(0);
		_mainContent.FuryBG.Show(false);
		_mainContent.PuzzleManager.IsFuryEnabled = false;
		Singleton<AudioManager>.instance.MusicPitch = _defaultPitch;
		MainContent.PuzzleManager.IsHintEnabled = false;
		_mainContent.ScoreManager.IsUsingPartialScore = false;
		if (!_skipTimeUpTitle)
		{
			yield return StartCoroutine(MainContent.TitleManager.StartTitleAnimationCoroutine(UIGameLoopTitles.Title.TimeUp));
		}
		// Cascades that are still resolving must finish before the bonus check reads
		// SpecialPiecesOnGame.
		while (!MainContent.PuzzleManager.NothingHappens())
		{
			yield return 0;
		}
		if (IsBonusEnabled && MainContent.PuzzleManager.SpecialPiecesOnGame.Count > 0)
		{
			yield return StartCoroutine(MainContent.TitleManager.StartTitleAnimationCoroutine(UIGameLoopTitles.Title.CaffeineBuzz));
			yield return StartCoroutine(MainContent.PuzzleManager.Bonus());
			yield return new WaitForSeconds(1f);
		}
		_mainContent.PuzzleManager.IsFuryEnabled = true;
	}

	protected virtual void PlayingLoop()
	{
		TouchHandler();
		CheckFuryBoost();
		if (_enableSkills)
		{
			// Started every frame; _skillCharacterIndex keeps overlapping runs from firing two
			// skills.
			StartCoroutine(CheckSkills());
		}
		// Update picks up OutOfMoves on the next frame.
		if (MainContent.PuzzleManager.IsOutOfMoves)
		{
			_mgState = MiniGameState.OutOfMoves;
		}
		if (_hasTimer)
		{
			// Repeats every frame while the time is below HurryTime, for example from 4.9 s down.
			if (_mainContent.TimerManager != null && _mainContent.TimerManager.CurrentTime < HurryTime)
			{
				MainContent.PuzzleManager.SkipComboEndSound = true;
				MainContent.PuzzleGlow.Play();
			}
			if (_mainContent.TimerManager != null && _mainContent.TimerManager.IsTimeEnd)
			{
				// Sets WaitingForEnd, so Update calls EndGame on the next frame.
				TimerEnd();
				MainContent.PuzzleGlow.Stop();
			}
		}
	}

	/// <summary>
	/// Each frame the board meter follows the fury combo count, and the background and music pitch
	/// follow fury mode.
	/// </summary>
	protected virtual void CheckFuryBoost()
	{
		_mainContent.PuzzleBoard.FuryLevel(MainContent.PuzzleManager.FuryComboCounter);
		_mainContent.FuryBG.Show(MainContent.PuzzleManager.IsFuryMode);
		if (MainContent.PuzzleManager.IsFuryMode)
		{
			Singleton<AudioManager>.instance.MusicPitch = _furyPitch;
		}
		else
		{
			Singleton<AudioManager>.instance.MusicPitch = _defaultPitch;
		}
	}

	/// <summary>
	/// Handles each character whose skillId1 is nonzero. While the skill is on cooldown, the
	/// baseline follows the live count of that character's piece type, so points only build up
	/// after the cooldown. For example, a count of 120 when the cooldown ends and 135 now gives 15
	/// points; if matchToAct is 15 and no skill is pending, the skill fires.
	/// </summary>
	protected virtual IEnumerator CheckSkills()
	{
		int skillPartialCounter = 0;
		for (int i = 0; i < _characters.GetLength(0); i++)
		{
			if (_characters[i].characterDM.skillId1 == 0)
			{
				continue;
			}
			_type = PieceBaseBehaviour.GetTypeById((int)_characters[i].characterDM.type);
			if (_mainContent.SkillCharacter[i].CoolDown)
			{
				_skillLastValues[i] = MainContent.PuzzleManager.PiecesCounter[(int)_type];
			}
			else
			{
				skillPartialCounter = MainContent.PuzzleManager.PiecesCounter[(int)_type] - _skillLastValues[i];
				_mainContent.SkillCharacter[i].SetSkillPoints(skillPartialCounter);
				SkillDataModel skillDM = CacheManager.skillDM[_characters[i].characterDM.skillId1.ToString()];
				if (skillPartialCounter >= skillDM.matchToAct && !_mainContent.SkillCharacter[i].CoolDown && _skillCharacterIndex == -1)
				{
					// Claimed before the search loop yields, so CheckSkills runs started on later
					// frames do not trigger another skill.
					_skillCharacterIndex = i;
					// Picks a random top-row column each frame until the piece there can match and
					// has no attachments; this loop has no other exit.
					while (true)
					{
						_skillCol = UnityEngine.Random.Range(0, MainContent.PuzzleManager.TotalCol);
						_skillRow = _mainContent.PuzzleManager.TotalRow - 1;
						PieceBaseBehaviour piecePuzzle = MainContent.PuzzleManager.GetPieceFromMatrix(_skillCol, _skillRow);
						if (piecePuzzle != null && piecePuzzle.IsMatchAllowed && !piecePuzzle.HasAttachments)
						{
							break;
						}
						yield return 0;
					}
					_skillf = (SkillFeedback)UnityEngine.Object.Instantiate(_mainContent.GOSkillFeedback.GetComponent<SkillFeedback>());
					_skillf.transform.parent = base.transform.parent;
					_skillf.Configure(_mainContent.SkillCharacter[i].gameObject.transform.position, MainContent.PuzzleManager.GetPieceFromMatrix(_skillCol, _skillRow).gameObject.transform.position, 1f, 3000f, 1);
					// When the feedback animation finishes, it calls StartCoolDown and
					// CreateSkillPiece, and CreateSkillPiece frees _skillCharacterIndex.
					_skillf.Play(StartCoolDown, CreateSkillPiece);
					_mainContent.SkillCharacter[i].StartAnimating();
				}
			}
		}
	}

	/// <summary>
	/// Restarts the cooldown and moves the baseline to the current count of _type, so skill points
	/// start again from zero.
	/// </summary>
	public virtual void StartCoolDown()
	{
		_mainContent.SkillCharacter[_skillCharacterIndex].StopAnimating();
		_mainContent.SkillCharacter[_skillCharacterIndex].StartCoolDown();
		_skillLastValues[_skillCharacterIndex] = MainContent.PuzzleManager.PiecesCounter[(int)_type];
	}

	public virtual void CreateSkillPiece()
	{
		// If the skill data lookup yields null, a default skill piece of _type is created instead.
		SkillDataModel skillDataModel = CacheManager.skillDM[_characters[_skillCharacterIndex].characterDM.skillId1.ToString()];
		if (skillDataModel != null)
		{
			StartCoroutine(MainContent.PuzzleManager.PzSkills.CreateSkillPiece(skillDataModel.skillType, skillDataModel.skillFuncArg1, skillDataModel.skillFuncArg2, skillDataModel.skillFuncArg3, skillDataModel.skillFuncArg4, skillDataModel.skillFuncArg5, _mainContent.SkillCharacter[_skillCharacterIndex].CharacterPieceType, _skillCol, _skillRow, false));
		}
		else
		{
			StartCoroutine(_mainContent.PuzzleManager.PzSkills.CreateSkillPiece(0, 0, 0f, 0, 0, 0, _type, _skillCol, _skillRow, true));
		}
		// Frees the slot so CheckSkills can trigger the next skill.
		_skillCharacterIndex = -1;
	}

	/// <summary>
	/// Fires a skill on a given cell and character without the match count, the free-slot check or
	/// the top-row search. It shows 40 skill points and runs the same feedback callbacks.
	/// </summary>
	public virtual void ForceSkill(int i, int skillId, int col, int row, PieceBaseBehaviour.PieceType type)
	{
		_skillCharacterIndex = i;
		_skillCol = col;
		_skillRow = row;
		_type = type;
		_mainContent.SkillCharacter[i].SetSkillPoints(40);
		_skillf = (SkillFeedback)UnityEngine.Object.Instantiate(_mainContent.GOSkillFeedback.GetComponent<SkillFeedback>());
		_skillf.transform.parent = base.transform.parent;
		_skillf.Configure(_mainContent.SkillCharacter[i].gameObject.transform.position, _mainContent.PuzzleManager.GetPieceFromMatrix(_skillCol, _skillRow).gameObject.transform.position, 1f, 3000f, 1);
		_skillf.Play(StartCoolDown, CreateSkillPiece);
	}

	protected virtual void TimerEnd()
	{
		_mgState = MiniGameState.WaitingForEnd;
	}

	protected virtual void UpdateScore()
	{
		MainContent.ScoreManager.UpdateScore(BattleScore, FoodScore, MainContent.PuzzleManager.MatchChainCounter);
		Singleton<MatchManager>.instance.CurrentBattleScore = BattleScore;
		Singleton<MatchManager>.instance.CurrentFoodScore = FoodScore;
	}

	/// <summary>
	/// Copies the final puzzle stats into MatchManager and adds FoodScore to the user's food count,
	/// so each call adds the food again.
	/// </summary>
	protected virtual void SetScoresOnMatchManager()
	{
		Singleton<MatchManager>.instance.LastPuzzleScore = MainContent.PuzzleManager.Score;
		Singleton<MatchManager>.instance.LastFoodScore = FoodScore;
		Singleton<UserProfileManager>.instance.UpdateFoodCount(FoodScore);
		Singleton<MatchManager>.instance.MaxCombo = MainContent.PuzzleManager.MaxMatchChainCounter;
		Singleton<MatchManager>.instance.NumberOfMoves = MainContent.PuzzleManager.Turns;
		Singleton<MatchManager>.instance.NumberOfMatches = MainContent.PuzzleManager.MatchesCounter;
	}

	/// <summary>
	/// Snaps the container to _inPosition, shows it and eases it to the board's y over one second.
	/// The wait matches the tween length, so callers resume when the board lands.
	/// </summary>
	public IEnumerator PuzzleIn()
	{
		_mainContent.PuzzleContainer.transform.position = new Vector3(_mainContent.PuzzleContainer.transform.position.x, _inPosition, _mainContent.PuzzleContainer.transform.position.z);
		_mainContent.PuzzleContainer.SetActive(true);
		Sequence seq = new Sequence();
		Vector3 newPos = new Vector3(_mainContent.PuzzleContainer.transform.position.x, _mainContent.PuzzleBoard.gameObject.transform.position.y, _mainContent.PuzzleContainer.transform.position.z);
		seq.Append(HOTween.To(_mainContent.PuzzleContainer.transform, _puzzleAnimationTime, new TweenParms().Prop("position", newPos).Ease(EaseType.EaseInOutSine)));
		seq.Play();
		yield return new WaitForSeconds(_puzzleAnimationTime);
	}

	/// <summary>
	/// Ends the puzzle, waits 1.5 s, then eases the container to _outPosition over one second.
	/// </summary>
	public IEnumerator PuzzleOut()
	{
		_mainContent.PuzzleManager.End();
		yield return new WaitForSeconds(1.5f);
		Sequence seq = new Sequence();
		Vector3 newPos = new Vector3(_mainContent.PuzzleContainer.transform.position.x, _outPosition, _mainContent.PuzzleContainer.transform.position.z);
		seq.Append(HOTween.To(_mainContent.PuzzleContainer.transform, _puzzleAnimationTime, new TweenParms().Prop("position", newPos).Ease(EaseType.EaseInOutSine)));
		seq.Play();
		yield return new WaitForSeconds(_puzzleAnimationTime);
	}

	protected IEnumerator PuzzleOutOfMoves()
	{
		// Waiting keeps Update from restarting this coroutine or running PlayingLoop during the
		// shuffle; Playing resumes once the board is back.
		_mgState = MiniGameState.Waiting;
		MainContent.TitleManager.StartTitleAnimation(UIGameLoopTitles.Title.OutOfMoves, null);
		yield return StartCoroutine(PuzzleOut());
		MainContent.PuzzleManager.Shuffle();
		yield return StartCoroutine(PuzzleIn());
		_mgState = MiniGameState.Playing;
	}

	/// <summary>
	/// Touching empty space returns without clearing _objectTouched. Only frames with no touch call
	/// TouchRelease, so lifting and touching the same piece again counts as a new tap.
	/// </summary>
	private void TouchHandler()
	{
		if (Singleton<TouchInputManager>.instance.isTouched())
		{
			GameObject touchedObject = Singleton<TouchInputManager>.instance.GetTouchedObject();
			_distance = Singleton<TouchInputManager>.instance.GetSwipeDistance();
			if (!(touchedObject != null))
			{
				return;
			}
			if (touchedObject != _objectTouched)
			{
				_objectTouched = touchedObject;
				TouchTap(touchedObject);
				return;
			}
			TouchDrag(touchedObject);
			return;
		}
		TouchRelease();
	}

	/// <summary>
	/// Raycasts from the 2D camera under the mouse; _distance is the world distance between the hit
	/// object's centre and the pointer.
	/// </summary>
	private void MouseHandler()
	{
		if (Input.GetMouseButton(0))
		{
			Ray ray = _camera2D.camera.ScreenPointToRay(Input.mousePosition);
			RaycastHit hitInfo;
			GameObject gameObject = ((!Physics.Raycast(ray, out hitInfo)) ? null : hitInfo.collider.gameObject);
			if (!(gameObject != null))
			{
				return;
			}
			_distance = Vector2.Distance(gameObject.transform.position, _camera2D.camera.ScreenToWorldPoint(Input.mousePosition));
			if (gameObject != _objectTouched)
			{
				_objectTouched = gameObject;
				TouchTap(gameObject);
				return;
			}
			TouchDrag(gameObject);
		}
		else if (Input.GetMouseButtonUp(0))
		{
			// Clears only on the frame the button is released.
			TouchRelease();
		}
	}

	private void TouchTap(GameObject objectTouched)
	{
		PieceBaseBehaviour pieceBaseBehaviour = (PieceBaseBehaviour)objectTouched.GetComponent("PieceBaseBehaviour");
		if (pieceBaseBehaviour != null)
		{
			MainContent.PuzzleManager.SelectPiece(pieceBaseBehaviour);
		}
	}

	/// <summary>
	/// Dragging onto another piece in the same column selects it directly. Dragging sideways
	/// selects the neighbour one column toward it, in the selected piece's row: a piece selected at
	/// (2,3) dragged to column 5 selects (3,3). Dragging on the selected piece itself is a swipe
	/// once _distance exceeds 10.
	/// </summary>
	private void TouchDrag(GameObject objectTouched)
	{
		PieceBaseBehaviour pieceBaseBehaviour = (PieceBaseBehaviour)objectTouched.GetComponent("PieceBaseBehaviour");
		if (!(pieceBaseBehaviour != null) || MainContent.PuzzleManager.SelectedPiece == null)
		{
			return;
		}
		if (pieceBaseBehaviour != MainContent.PuzzleManager.SelectedPiece)
		{
			if (pieceBaseBehaviour.Col == MainContent.PuzzleManager.SelectedPiece.Col)
			{
				MainContent.PuzzleManager.SelectPiece(pieceBaseBehaviour);
			}
			else if (pieceBaseBehaviour.Col > MainContent.PuzzleManager.SelectedPiece.Col)
			{
				MainContent.PuzzleManager.SelectPiece(MainContent.PuzzleManager.PiecesMatrix[MainContent.PuzzleManager.SelectedPiece.Col + 1, MainContent.PuzzleManager.SelectedPiece.Row]);
			}
			else if (pieceBaseBehaviour.Col < MainContent.PuzzleManager.SelectedPiece.Col)
			{
				MainContent.PuzzleManager.SelectPiece(MainContent.PuzzleManager.PiecesMatrix[MainContent.PuzzleManager.SelectedPiece.Col - 1, MainContent.PuzzleManager.SelectedPiece.Row]);
			}
		}
		else
		{
			if (!(_distance > _deltaDistance))
			{
				return;
			}
			// An angle between 45 and 135 selects row+1, between 225 and 315 row-1, above 315 or
			// below 45 col+1, and between 135 and 225 col-1. An angle of exactly 45, 135, 225 or
			// 315 selects nothing.
			float swipeAngle = Singleton<TouchInputManager>.instance.GetSwipeAngle();
			if (swipeAngle > 45f && swipeAngle < 135f)
			{
				MainContent.PuzzleManager.SelectPiece(MainContent.PuzzleManager.GetPieceFromMatrix(MainContent.PuzzleManager.SelectedPiece.Col, MainContent.PuzzleManager.SelectedPiece.Row + 1));
			}
			else if (swipeAngle > 225f && swipeAngle < 315f)
			{
				MainContent.PuzzleManager.SelectPiece(MainContent.PuzzleManager.GetPieceFromMatrix(MainContent.PuzzleManager.SelectedPiece.Col, MainContent.PuzzleManager.SelectedPiece.Row - 1));
			}
			else if (swipeAngle > 315f || swipeAngle < 45f)
			{
				MainContent.PuzzleManager.SelectPiece(MainContent.PuzzleManager.GetPieceFromMatrix(MainContent.PuzzleManager.SelectedPiece.Col + 1, MainContent.PuzzleManager.SelectedPiece.Row));
			}
			else if (swipeAngle > 135f && swipeAngle < 225f)
			{
				MainContent.PuzzleManager.SelectPiece(MainContent.PuzzleManager.GetPieceFromMatrix(MainContent.PuzzleManager.SelectedPiece.Col - 1, MainContent.PuzzleManager.SelectedPiece.Row));
			}
		}
	}

	private void TouchRelease()
	{
		_objectTouched = null;
	}

	/// <summary>
	/// Stopping the music and recording the pause time happen in every state. The timer pause and
	/// resume are skipped during Initializing and Ending, and before the tutorial is done.
	/// </summary>
	public virtual void OnApplicationPause(bool pause)
	{
		if (pause)
		{
			Singleton<AudioManager>.instance.StopMusic();
			_pausedStartTime = DateTime.Now;
		}
		if (_mgState == MiniGameState.Initializing || _mgState == MiniGameState.Ending || !TutorialState.IsDone)
		{
			return;
		}
		if (pause)
		{
			_isTimePaused = true;
			MainContent.TimerManager.SetPaused(true);
			return;
		}
		_isTimePaused = false;
		OnResume();
	}

	/// <summary>
	/// For example, a 1.5 s pause resumes the timer. A 5 s pause destroys any skill feedback and,
	/// if no popup is open, ends the match with a disconnect popup whose action returns to the map.
	/// If a popup is already open, the timer stays paused.
	/// </summary>
	protected virtual void OnResume()
	{
		DateTime now = DateTime.Now;
		TimeSpan timeSpan = now.Subtract(_pausedStartTime);
		if (timeSpan.TotalSeconds > _pausedMaxTime)
		{
			if (_skillf != null)
			{
				UnityEngine.Object.Destroy(_skillf.gameObject);
			}
			if (PopupManager.PopupCount == 0)
			{
				_mgState = MiniGameState.Ending;
				AudioClip clip = (AudioClip)Resources.Load(ResourcesPath.SfxElectricityLoop, typeof(AudioClip));
				Singleton<AudioManager>.instance.PlaySfx(clip);
				PopupManager.ShowPopup(PopupDataModel.DisconnectedPopup(GoBackToMapScene));
				Singleton<MatchManager>.instance.DeleteH2HChallenger(null);
				Singleton<MatchManager>.instance.ResetGameStatus();
			}
		}
		else
		{
			_isTimePaused = false;
			MainContent.TimerManager.SetPaused(false);
		}
	}

	private void GoBackToMapScene()
	{
		StartCoroutine(GoBackToMapSceneCoroutine());
	}

	/// <summary>
	/// Waits until input is no longer blocked and stops all HOTween tweens before pushing the map
	/// scene.
	/// </summary>
	private IEnumerator GoBackToMapSceneCoroutine()
	{
		while (UIBlocker.IsBlockingInput())
		{
			yield return 0;
		}
		HOTween.Kill();
		SceneTransitionManager.PushToScene(SceneTransitionManager.Scene.MapScene);
	}

	/// <summary>
	/// The summed power of the first two characters, or 1 before characters are loaded; it is the
	/// multiplier in BattleScore.
	/// </summary>
	public int GetCharacterFactor()
	{
		if (_characters == null)
		{
			return 1;
		}
		return _characters[0].power + _characters[1].power;
	}

	/// <summary>
	/// Handles PuzzleManager.SpecialTriggered; its arguments are not used.
	/// </summary>
	public void ShakeClippingCamera(PuzzleManager pm, EventArgs e)
	{
		MainContent.PuzzleShake.DoShake();
	}

	/// <summary>
	/// Update acts on Playing, WaitingForEnd and OutOfMoves; every other state halts the puzzle.
	/// </summary>
	public enum MiniGameState
	{
		Initializing = 0,
		Intro = 1,
		Playing = 2,
		OutOfMoves = 3,
		Bonus = 4,
		Waiting = 5,
		WaitingForEnd = 6,
		Ending = 7
	}
}

using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(Skills))]
[RequireComponent(typeof(PuzzleFeedback))]
public class PuzzleManager : MonoBehaviour
{
	public event SpecialTriggeredHandler SpecialTriggered;
	public delegate void SpecialTriggeredHandler(PuzzleManager pz, EventArgs e);
	
	[SerializeField]
	private int _totalCol = 7;
	[SerializeField]
	private int _totalRow = 7;
	[SerializeField]
	private float _vDistance = 640;
	[SerializeField]
	private float _hDistance = 640;
	
	[SerializeField]
	private GameObject _piecePrefab;

	private const float _markedDuration = 0.07f;

	// Object Pool
	private GameObjectPool _piecesObjectPool;	
	
	// Timers
	private SimpleTimer _chainResetTimer;
	private SimpleTimer _hintTimer;
	private SimpleTimer _furyTimer;
	
	// Boost
	private Boost _boost;

	// Skills
	private Skills _skills;

	// Match feedback
	private PuzzleFeedback _feedback;
	
	// Matrix of Puzzle
	private PieceBaseBehaviour[,] _piecesMatrix;
	private List<PieceBaseBehaviour.PieceType> _puzzleDefaultPieceTypes;
	private List<PieceBaseBehaviour.PieceType> _puzzlePieceTypes;
	private List<PieceBaseBehaviour.PieceType> _puzzleNewPieceTypes;
	
	// Swap list
	private List<PuzzleSwap> _swapList;
	
	// Remove List
	private Queue<List<PuzzleSubset>> _removeQueue;
	
	// Selected Piece
	private PieceBaseBehaviour _selectedPiece;
	
	// Normal Matching
	private PuzzleCore _pzCore;
	
	private bool[] _columnMustFallFlags;
	private bool _isFuryMode;
	private bool _isFuryEnabled = true;
	private bool _puzzleStarted = false;
	private bool _isOutOfMoves = false;
	private int _furyComboCounter = 0;
	private int _matchChainCounter = 0;
	
	private int _turnCount = 0;
	private int _specialPiecesTotal = 0;
	
	private int[] _piecesCounter;
	
	private bool _freezeQueue = false; // Freeze 
	
	private bool _hasChanges;
	private int _updatesAllowed;
	
	public bool IsPuzzleRunning {
		get {
			return _isPuzzleRunning;
		}
		set {
			_isPuzzleRunning = value;
		}
	}
	
	private bool _isPuzzleRunning = true;
	
	private bool[] _isPieceTypeColoured; // Indica que tipos de pieza se deben colorear al momento de crearla
	private bool _isHintEnabled = true;
	private bool _isColored = true;
	
	public bool EnableSpecialPiecesToDrop {
		get {
			return _enableSpecialPiecesToDrop;
		}
		set {
			_enableSpecialPiecesToDrop = value;
		}
	}
	
	public List<PieceBaseBehaviour.PieceType> TutorialPieceSequence {
		get {
			return _tutorialPieceSequence;
		}
		set {
			_tutorialPieceSequence = value;
		}
	}
	
	public int FuryMinimumCombo {
		get {
			return _furyMinimumCombo;
		}
		set {
			_furyMinimumCombo = value;
		}
	}

	private PuzzleManager.cbProcessMatch _cbProcessMatch;

	
	public int Score {
		get {
			return _score;
		}
	}
	
	public float PiecesProcessedForScore {
		get {
			return _piecesProcessedForScore;
		}
	}
	
	public PieceBaseBehaviour[,] PiecesMatrix {
		get {
			return _piecesMatrix;
		}
	}

	public PuzzleCore PzCore{
		get {
			return _pzCore;
		}
	}
	
	public PuzzleFeedback Feedback {
		get {
			return _feedback;
		}
	}

	public PuzzleFeedback PzFeedback {
		get {
			return _feedback;
		}
	}

	public Skills PzSkills {
		get {
			return _skills;
		}
	}
	
	public bool[] IsPieceTypeColoured {
		get {
			return _isPieceTypeColoured;
		}
	}
	
	public bool IsColored {
		get {
			return _isColored;
		}
		// This overwrites the colour flag of every piece type. Pieces already on the board are not
		// updated.
		set {
			_isColored = value;
			
			for(int i = 0; i < _isPieceTypeColoured.Length; i++){
				_isPieceTypeColoured[i] = _isColored;
			}
		}
	}
	
	public int TotalCol {
		get {
			return _totalCol;
		}
	}
	
	public int TotalRow {
		get {
			return _totalRow;
		}
	}
	
	public float PuzzleHeight {
		get {
			return _vDistance;
		}
	}
	
	public float PuzzleWidth {
		get {
			return _hDistance;
		}
	}
	
	public PieceBaseBehaviour SelectedPiece {
		get {
			return _selectedPiece;
		}
	}
	
	public int Turns {
		get {
			return _turnCount;
		}
		set {
			_turnCount = value;
		}
	}
	
	public bool QueueFrozen
	{
		get {
			return _freezeQueue;
		}
		set {
			_freezeQueue = value;
		}
	}
	
	public List<PieceBaseBehaviour.PieceType> DefaultPieceTypes {
		get {
			return _puzzleDefaultPieceTypes;
		}
	}
	
	public List<PieceBaseBehaviour.PieceType> PieceTypes {
		get {
			return _puzzlePieceTypes;
		}
	}
	
	public List<PieceBaseBehaviour.PieceType> NewPieceTypes {
		get {
			return _puzzleNewPieceTypes;
		}
	}
	
	public bool IsOutOfMoves {
		get {
			return _isOutOfMoves;
		}
	}
	
	public bool IsHintEnabled {
		get {
			return _isHintEnabled;
		}
		set {
			_isHintEnabled = value;
		}
	}
	
	public bool IsFuryEnabled {
		get {
			return _isFuryEnabled;
		}
		
		// Turning fury off ends it at once through the timer callback. Turning it on only clears
		// the combo.
		set {
			_isFuryEnabled = value;

			if (_isFuryEnabled == false) {
				FuryTimerCallback();
			} else {
				_furyComboCounter = 0;
			}
		}
	}
	
	public bool IsFuryMode {
		get {
			return _isFuryMode;
		}
		set {
			_isFuryMode = value;
		}
	}
	
	public int FuryComboCounter {
		get {
			return _furyComboCounter;
		}
		set{
			_furyComboCounter = value;
		}
	}
	
	public int MatchChainCounter {
		get {
			return _matchChainCounter;
		}
	}
	
	public int MaxMatchChainCounter {
		get {
			return _maxMatchChainCounter;
		}
	}
	
	public int MatchesCounter {
		get {
			return _matchesCounter;
		}
	}
	
	public int[] PiecesCounter {
		get {
			return _piecesCounter;
		}
	}
	
	public float[] PiecesPointBoost {
		get {
			return _piecesPointBoost;
		}
	}
	
	public List<PieceBaseBehaviour> SpecialPiecesOnGame {
		get{
			return _specialsPiecesOnGame;
		}
	}
	
	public bool SkipComboEndSound {
		set {
			_skipComboEndSound = value;
		}
	}
	
	#region APP
	/// <summary>
	/// Init order matters. Pool creation reads _piecePrefab, the matrix fill needs both the pool
	/// and the core, and the timers read durations loaded in InitPuzzleCore.
	/// </summary>
	void Awake () {
		InitSfx();
		InitPuzzleCore();
		InitDefaultPieces();
		InitObjectPools();
		InitTimers();
		InitPiecesMatrix();
	}

	/// <summary>
	/// Per-frame loop. Swaps and the remove queue are resolved every frame once the puzzle has
	/// started; the fall, match and refill steps then keep running for a grace period after the
	/// board goes quiet.
	/// </summary>
	void Update () {
		if(_puzzleStarted){
			ResolveSwapQueue();
			ResolveRemoveQueue();
			
			// Any change resets the grace counter to one frame per cell, e.g. 49 frames on a 7x7
			// board. The fall, match and refill steps keep running until the counter drops below
			// zero, so a cascade that settles late is still picked up.
			_hasChanges = !NothingHappens();
			if (_hasChanges) {
				_updatesAllowed = _totalCol * _totalRow;
			}
			
			if (_hasChanges || _updatesAllowed >= 0) {
				_updatesAllowed--;
				// Order matters here. Pieces marked WaitingToFall start falling, new matches are
				// then queued, and only then are the flagged columns compacted and refilled.
				ResolveColumnFall();
				AddMatchesToRemoveQueue();
				RefillColumns();
				
				CheckOutOfMoves();
				CheckFuryMode();
			}
		}
	}
	#endregion
	
	#region PUZZLE
	private void InitPuzzleCore() {
		_pzCore = new PuzzleCore();
		_boost = new Boost(this);
		_skills = GetComponent<Skills>();
		_skills.Init(this);
		_feedback = GetComponent<PuzzleFeedback>();

		_piecesPointBoost = new float[Enum.GetNames(typeof(PieceBaseBehaviour.PieceType)).Length];
		_piecesCounter = new int[Enum.GetNames(typeof(PieceBaseBehaviour.PieceType)).Length];
		_isPieceTypeColoured = new bool[Enum.GetNames(typeof(PieceBaseBehaviour.PieceType)).Length];
		_puzzleStarted = false;
		_isPuzzleLocked = false;

		for(int i = 0; i < _isPieceTypeColoured.Length; i++) {
			_isPieceTypeColoured[i] = true; 
		}
		
		_specialsPiecesOnGame = new List<PieceBaseBehaviour>();
		
		_furyMinimumCombo = 14; //Difficultat
		_furyModeDuration = CacheManager.constantsDM.puzzleFuryModeDuration;
		_chainDuration = CacheManager.constantsDM.puzzleChainDuration;
		_hintDelay = CacheManager.constantsDM.puzzleHintDelay;
	}
	
	private void InitDefaultPieces() {
		_puzzleDefaultPieceTypes = new List<PieceBaseBehaviour.PieceType>();
		_puzzleDefaultPieceTypes.Add(PieceBaseBehaviour.PieceType.PieceFla);
		_puzzleDefaultPieceTypes.Add(PieceBaseBehaviour.PieceType.PieceWat);
		_puzzleDefaultPieceTypes.Add(PieceBaseBehaviour.PieceType.PieceBio);
		_puzzleDefaultPieceTypes.Add(PieceBaseBehaviour.PieceType.PieceHig);
		_puzzleDefaultPieceTypes.Add(PieceBaseBehaviour.PieceType.PieceTox);
	}
	
	/// <summary>
	/// The matrix is built only once. Later calls just re-initialise the core and reset the type
	/// lists to the defaults.
	/// </summary>
	private void InitPiecesMatrix() {
		if(_piecesMatrix == null) {
			_piecesMatrix = new PieceBaseBehaviour[_totalCol, _totalRow];
			for(int i = 0; i < _totalCol; i++) {
				for(int j = 0; j < _totalRow; j++) {
					_piecesMatrix[i, j] = _piecesObjectPool.GetGameObject().GetComponent<PieceBaseBehaviour>();
					_piecesMatrix[i, j].transform.parent = gameObject.transform;
					_piecesMatrix[i, j].Init(this, i, j, GetSlot(i, j), true);
				}
			}
		}
		
		_pzCore.Init(_piecesMatrix);
		_puzzlePieceTypes = new List<PieceBaseBehaviour.PieceType>(_puzzleDefaultPieceTypes);
		_puzzleNewPieceTypes = new List<PieceBaseBehaviour.PieceType>(_puzzleDefaultPieceTypes);
	}
	
	public void LockAllThePieces() {
		LockAllThePieces(null);
	}
	
	/// <summary>
	/// Locks every piece first and then unlocks only the listed ones, so the exceptions are the
	/// only pieces left movable.
	/// </summary>
	public void LockAllThePieces(List<PieceBaseBehaviour> exceptionSet) {
		for(int i = 0; i < _totalCol; i++) {
			for(int j = 0; j < _totalRow; j++) {
				if(_piecesMatrix[i, j] != null) {
					_piecesMatrix[i, j].IsLocked = true;
				}
			}
		}
		
		if(exceptionSet != null) {
			for(int i = 0; i < exceptionSet.Count; i++) {
				if(exceptionSet[i] != null) {
					exceptionSet[i].IsLocked = false;
				}
			}
		}

		_isPuzzleLocked = true;
	}

	private bool _isPuzzleLocked = false;
	public void UnlockAllThePieces() {
		for(int i = 0; i < _totalCol; i++) {
			for(int j = 0; j < _totalRow; j++) {
				if(_piecesMatrix[i, j] != null) {
					_piecesMatrix[i, j].IsLocked = false;
				}
			}
		}

		_isPuzzleLocked = false;
	}
	
	public void TurnOffFuryMode() {
		FuryTimerCallback();
	}

  public void SetupPuzzle(){
    // Se aplican los boosts activos
    ApplyBoosts(Singleton<MatchManager>.instance.GetCurrentBoostItems());

    if(_enableSpecialPiecesToDrop){
			Log.Warning("SpecialPiecesToDropCallback is ENABLED");
			
			_specialPiecesToDropQueue = new Queue<PieceBaseBehaviour.PieceType>();
			
			_specialPiecesToDropTimer = gameObject.AddComponent<SimpleTimer>();
			_specialPiecesToDropTimer.SetTimer((int)_specialPiecesToDropDelay, SpecialPiecesToDropCallback, false);
		}
  }

	/// <summary>
	/// Call SetupPuzzle first. The special-drop timer restarted here is created only there.
	/// </summary>
	public void StartPuzzle(
		int characterFactor, 
		PuzzleManager.cbProcessMatch callback = null
	) {
    UnityEngine.Debug.Log("Puzzle started");
    ResetPuzzleLoopInstances();

    _puzzleStarted = true;
		_characterFactor = characterFactor;
		_cbProcessMatch = callback;

		_hintTimer.RestartTimer();

		// The fury combo starts from the level set by SetStartFuryLevel, not from zero.
		_furyComboCounter = _furyStart; // Obtiene el numero desde donde inicia el conteo

		if(_enableSpecialPiecesToDrop){
			_specialPiecesToDropTimer.RestartTimer();
		}
	}
	
	private int _furyStart;
	public void SetStartFuryLevel(int level) { // Para el manejo de dificultad
		_furyStart = level;
	}

	/// <summary>
	/// A first tap selects a piece. A second tap on a direct neighbour (not a diagonal) swaps the
	/// two pieces, and any other second tap moves the selection to the new piece. Locked or busy
	/// pieces are ignored.
	/// </summary>
	public void SelectPiece(PieceBaseBehaviour piece) {
		if(_puzzleStarted && piece != null && piece.State == PieceBaseBehaviour.PieceState.Normal && !piece.IsLocked) {
			if(_selectedPiece == null || _selectedPiece.State != PieceBaseBehaviour.PieceState.Selected){
			
				_selectedPiece = piece;
				_selectedPiece.State = PieceBaseBehaviour.PieceState.Selected;

				if(_selectedPiece.Type == PieceBaseBehaviour.PieceType.SpecialBomb){
					Singleton<AudioManager>.instance.PlaySfx(_audioSpecialBomb);
					// SpecialTriggered is raised with no null check, so at least one subscriber
					// must be attached before any special piece is selected.
					SpecialTriggered(this, null);
				}
				else if(_selectedPiece.Type == PieceBaseBehaviour.PieceType.SpecialCrossBomb ||
					_selectedPiece.Type == PieceBaseBehaviour.PieceType.SpecialHorizontalLineDestroyer ||
					_selectedPiece.Type == PieceBaseBehaviour.PieceType.SpecialVerticalLineDestroyer){
					Singleton<AudioManager>.instance.PlaySfx(_audioSpecialLine);
					SpecialTriggered(this, null);
				}
				else if(_selectedPiece.Type == PieceBaseBehaviour.PieceType.SpecialCycleBlock){
					Singleton<AudioManager>.instance.PlaySfx(_audioSpecialCycleBlock);
					SpecialTriggered(this, null);
				}
				else if(_selectedPiece.Type == PieceBaseBehaviour.PieceType.SpecialSkillBat ||
						_selectedPiece.Type == PieceBaseBehaviour.PieceType.SpecialSkillBio ||
						_selectedPiece.Type == PieceBaseBehaviour.PieceType.SpecialSkillFla ||
						_selectedPiece.Type == PieceBaseBehaviour.PieceType.SpecialSkillHig ||
						_selectedPiece.Type == PieceBaseBehaviour.PieceType.SpecialSkillTox ||
						_selectedPiece.Type == PieceBaseBehaviour.PieceType.SpecialSkillWat){
					Singleton<AudioManager>.instance.PlaySfx(_audioSkillTap);
				}
				else{
					Singleton<AudioManager>.instance.PlaySfx(_audioSelect);
				}
			}
			else {
				if(((_selectedPiece.Row == piece.Row) && (Mathf.Abs(_selectedPiece.Col - piece.Col) == 1)) ||
			       	((_selectedPiece.Col == piece.Col) && (Mathf.Abs(_selectedPiece.Row - piece.Row) == 1))){

          Singleton<AudioManager>.instance.PlaySfx(_audioSwap);

					MakeSwap(_selectedPiece, piece);
					_selectedPiece = null;
				}
				else{
					Singleton<AudioManager>.instance.PlaySfx(_audioSelect);

					_selectedPiece.State = PieceBaseBehaviour.PieceState.Normal;
					_selectedPiece = piece;
					_selectedPiece.State = PieceBaseBehaviour.PieceState.Selected;
				}
			}
			
			//Check if the hint is active to restart it
			_hintTimer.RestartTimer();
		}
	}
	
	//Puzzle values
	public bool NothingHappens() {
		for(int i = 0; i < _totalCol; i ++) {
			for(int j = 0; j < _totalRow; j++) {
				if(_piecesMatrix[i, j] != null && _piecesMatrix[i, j].State != PieceBaseBehaviour.PieceState.Normal
					&& _piecesMatrix[i, j].State != PieceBaseBehaviour.PieceState.Selected) {
					return false;	
				}
			}
		}

		return true;
	}
	
	public void End(){
		for(int i = 0; i < _totalCol; i ++) {
			for(int j = 0; j < _totalRow; j++) {
				if(_piecesMatrix[i, j] != null){
					_piecesMatrix[i, j].State = PieceBaseBehaviour.PieceState.Ending;
				}
			}
		}
	}
	
	public PieceBaseBehaviour GetPieceFromMatrix(int col, int row) {
		if(col < 0 || col >= _totalCol || row < 0 || row >= _totalRow) {
			return null;
		}
		return _piecesMatrix[col, row];
	}
	
	/// <summary>
	/// Changes a piece's type in place and reports it to the remove handlers with replaced set to
	/// true.
	/// </summary>
	public void SetPieceFromMatrix(int col, int row, PieceBaseBehaviour.PieceType type, bool hasFx = false){
		if(col < 0 || col >= _totalCol || row < 0 || row >= _totalRow) {
			return;
		}

		if (_piecesMatrix[col, row] != null ){

			_piecesMatrix[col, row].Type = type;

			if(hasFx){
				Feedback.ShowExplosion(_piecesMatrix[col, row].gameObject.transform.localPosition, ExplosionFx.Fx.Halo);
			}

			List<PieceBaseBehaviour> piecesList = new List<PieceBaseBehaviour>();
			piecesList.Add(_piecesMatrix[col, row]);
			
			// LLAMADA AL METODO PARA ACTUALIZAR
			for(int i = 0; i < _removePiecesHandlers.Count; i++){
				_removePiecesHandlers[i](piecesList, true);
			}
		}
	}
	
	/// <summary>
	/// Coroutine that keeps tapping the first special piece on the board every 0.25 s until no
	/// specials remain and the board has settled.
	/// </summary>
	public IEnumerator Bonus(){
		while( _specialsPiecesOnGame.Count > 0 || !NothingHappens()){
			if(_specialsPiecesOnGame.Count > 0 ){
				SelectPiece(_specialsPiecesOnGame[0]);
			}

			yield return new WaitForSeconds(0.25f);
		}
	}
	
	public void  OverwritePiecesSet(List<PieceBaseBehaviour.PieceType> puzzlePieceTypes, List<PieceBaseBehaviour.PieceType> puzzleNewPieceTypes) {
		_puzzlePieceTypes = puzzlePieceTypes;
		_puzzleNewPieceTypes = puzzleNewPieceTypes;
	}
	
	public void Shuffle(){
		ResetPuzzleLoopInstances();
		
		_boost.ApplyTypesToPuzzle();
	}
	
	/// <summary>
	/// Returns the centre of a cell, with row 0 at the bottom. For example, 640 units over 7
	/// columns gives cells about 91.4 wide, so column 0 is centred about 45.7 units in from the
	/// left edge.
	/// </summary>
	public Vector3 GetSlot(int col, int row) {
		float _pieceHeight = _vDistance/_totalRow;
		float _pieceWidth = _hDistance/_totalCol;
		Vector3 v0 = transform.localPosition + new Vector3(-(_hDistance/2), -(_vDistance/2), 0);
		Vector3 slot = v0 + new Vector3((_pieceWidth/2) + (_pieceWidth*col), (_pieceHeight/2) + (_pieceHeight*row), 0);
		return slot;
	}
	
	public void UnselectPiece() {
		if( _selectedPiece != null && _selectedPiece.State == PieceBaseBehaviour.PieceState.Selected){
			_selectedPiece.State = PieceBaseBehaviour.PieceState.Normal;
			_selectedPiece = null;	
		}
	}
	#endregion
	
	#region POOLS
	private void InitObjectPools() {
		_piecesObjectPool = gameObject.AddComponent<GameObjectPool>();
		_piecesObjectPool.DefaultName = "Piece";
		_piecesObjectPool.Init(_totalCol * _totalRow, _piecePrefab);
	}
	
	private void ResetPuzzleLoopInstances() {
		_swapList = new List<PuzzleSwap>();
		_removeQueue = new Queue<List<PuzzleSubset>>();
		_columnMustFallFlags = new bool[_totalCol];
		_specialPiecesTotal = 0;
		_isOutOfMoves = false;
	}
	
	/// <summary>
	/// A Normal boost is always put first, ahead of any active boosts. The list passed in is
	/// modified in place.
	/// </summary>
	private void ApplyBoosts(List<Boost.BoostType> boostTypes) {
		if(boostTypes == null) {
			boostTypes = new List<Boost.BoostType>();
		}
		
		boostTypes.Insert(0, Boost.BoostType.Normal);
		_boost.ApplyBoost(boostTypes);
	}
	
	private void DestroyPuzzle() {
		if(_piecesMatrix == null) return;

		for(int i = 0; i < _totalCol; i++) {
			for(int j = 0; j < _totalRow; j++) {
				_piecesObjectPool.Release(_piecesMatrix[i, j].gameObject);
			}
		}
	}
	#endregion
	
	#region PIECES
	
	/// <summary>
	/// isNew is true for refill pieces. For those, tutorial sequence entries are used first, in
	/// order. Next come queued special drops, and after that a random type from
	/// _puzzleNewPieceTypes. Initial board pieces draw only from _puzzlePieceTypes. An empty type
	/// list makes Random.Range return 0 and the indexing then throws.
	/// </summary>
	private PieceBaseBehaviour CreatePieceInstance(bool isNew = false) {

		PieceBaseBehaviour pbInstance = _piecesObjectPool.GetGameObject().GetComponent<PieceBaseBehaviour>();
		pbInstance.transform.parent = gameObject.transform;
		pbInstance.PGraphic.EnableSkillEffectAnimation(true);

		if(isNew){
			
			// Dynamic set
			if(_tutorialPieceSequence == null || _tutorialPieceSequence.Count == 0) {
				// _specialPiecesToDropQueue exists only after SetupPuzzle has run with the flag
				// on, so enabling the flag later would reach a null queue here.
				if(_enableSpecialPiecesToDrop && _specialPiecesToDropQueue.Count > 0){
					pbInstance.Type = _specialPiecesToDropQueue.Dequeue();
				}else{
					pbInstance.Type = _puzzleNewPieceTypes[UnityEngine.Random.Range(0, _puzzleNewPieceTypes.Count)];
				}
			}else {
				pbInstance.Type = _tutorialPieceSequence[0];
				_tutorialPieceSequence.RemoveAt(0);
			}
		}else {
			pbInstance.Type = _puzzlePieceTypes[UnityEngine.Random.Range(0, _puzzlePieceTypes.Count)];	
		}
		
		pbInstance.IsColored = _isPieceTypeColoured[(int)pbInstance.Type];
		
		if(PiecesPointBoost[(int)pbInstance.Type] > 0){
			pbInstance.PGraphic.EnableSkillEffectAnimation(true);
		}else{
			pbInstance.PGraphic.EnableSkillEffectAnimation(false);
		}
		
		return pbInstance;
	}
	#endregion
	
	#region SCORE
	private void AddScore(float piecesAmmount, PieceBaseBehaviour.PieceType type = PieceBaseBehaviour.PieceType.None) {
		_piecesProcessedForScore += piecesAmmount;
		// Score is rounded up per match, e.g. 3 pieces times a 1.5 factor gives 4.5, which becomes
		// 5.
		_score += (int)Mathf.Ceil(piecesAmmount * GetFactor());
	}
	
	/// <summary>
	/// The chain length selects the combo multiplier. When it is above the table count, the entry
	/// keyed Count-1 is used. A chain of 0 gives a factor of 1.
	/// </summary>
	private float GetFactor() {
		if(_matchChainCounter > CacheManager.puzzleComboDM.Count) {
			return CacheManager.puzzleComboDM[(CacheManager.puzzleComboDM.Count-1).ToString()].multiplier;
		}else if(_matchChainCounter > 0) {
			// Combo entries are keyed by the chain number as a string, e.g. chain 3 reads key "3".
			// Every value from 1 up to Count must be present as a key.
			string scoreCombo = _matchChainCounter.ToString(); 
			return CacheManager.puzzleComboDM[scoreCombo].multiplier;
		}
		
		return 1;
	}
	
	private int GetPartialPiecesBattleScore(float totalPieces) {
		return (int)(Mathf.Ceil(totalPieces * GetFactor())*_characterFactor);
	}
	#endregion
	
	#region MATCHES
	public void AddPiecesToRemoveQueue(PuzzleSubset pieces) {
		List<PuzzleSubset> matches = new List<PuzzleSubset>();
		matches.Add(pieces);
		AddPiecesToRemoveQueue(matches);
	}
	
	public void AddPiecesToRemoveQueue(List<PuzzleSubset> matches) {
		if(matches == null || matches.Count == 0) {
			return;
		}

		for(int i = 0; i < matches.Count; i++) {
			
			// Adding more pieces when is on FURY MODE
			if(_isFuryMode && _isFuryEnabled){
				AddFuryPieces(matches[i]);
			}

			for(int j = 0; j < matches[i].TotalPieces; j++) {
				if(matches[i].Subset[j] != null) {
					if(_piecesMatrix[matches[i].Subset[j].Col, matches[i].Subset[j].Row] != null){
						if(matches[i].Subset[j].IsReadyForAction) {
							matches[i].Subset[j].State = PieceBaseBehaviour.PieceState.DoingAction;
						}
					}
				}
			}

		}
		
		// Remove the pieces
		StartCoroutine(RemoveProcessCoroutine(matches));
	}
	
	/// <summary>
	/// Runs over several frames. It waits while the queue is frozen, waits again for the marked
	/// duration, and only after that counts the chain, scores the pieces and hands the group to the
	/// remove queue.
	/// </summary>
	private IEnumerator RemoveProcessCoroutine(List<PuzzleSubset> matches) {
		float totalPieces = 0;
		float partialTotalPieces = 0;
		
		// Lista de piezas que se piensan remover
		List<PieceBaseBehaviour> removedPieces = new List<PieceBaseBehaviour>();
		
		//Freeze match for Tutorial
		while(_freezeQueue) {
			yield return new WaitForSeconds(0.5f);
		}
		
		yield return new WaitForSeconds(_markedDuration);


    if(_isFuryMode){
      Singleton<AudioManager>.instance.PlaySfx(_audioFuryMatch);
    }else{
      // The match sound steps up with the fury combo and stays on the last clip once the combo
      // passes the clip count (14 clips are loaded).
      if(_furyComboCounter < _audioMatch.Count){
        Singleton<AudioManager>.instance.PlaySfx(_audioMatch[_furyComboCounter]);
      }else{
        Singleton<AudioManager>.instance.PlaySfx(_audioMatch[_audioMatch.Count-1]);
      }
    }

		_matchChainCounter++;

		if(_maxMatchChainCounter < _matchChainCounter) {
			_maxMatchChainCounter = _matchChainCounter;
		}
		
		// mientras mas grande es el combo se suma fuego
		_furyComboCounter++;

		// Allow the pieces to wait their time
		_removeQueue.Enqueue(matches);
		
		for(int i = 0; i < matches.Count; i++) {
		
			// En caso de que el puzzle tenga tutorial, le avisa al tutorial que hizo match
			if(_cbProcessMatch != null){
				_cbProcessMatch(matches[i]);
			}

			_matchesCounter++;
			
			if(matches[i].Type == PuzzleSubset.SubsetType.SpecialMatch) {
				for(int j = 0; j < matches[i].TotalPieces; j++) {
					if(matches[i].Subset[j] != null) {
						if(matches[i].Subset[j].State == PieceBaseBehaviour.PieceState.DoingAction) {

							if(matches[i].Subset[j].IsSpecial){
								if(matches[i].Subset[j].Type == PieceBaseBehaviour.PieceType.SpecialBomb) {
									Feedback.ShowExplosion(matches[i].Subset[j].transform.localPosition, ExplosionFx.Fx.Bomb);
								}else if(matches[i].Subset[j].Type == PieceBaseBehaviour.PieceType.SpecialCrossBomb) {
									Feedback.ShowExplosion(matches[i].Subset[j].transform.localPosition, ExplosionFx.Fx.CrossBomb);
								}else if(matches[i].Subset[j].Type == PieceBaseBehaviour.PieceType.SpecialHorizontalLineDestroyer) {
									Feedback.ShowExplosion(matches[i].Subset[j].transform.localPosition, ExplosionFx.Fx.LineH);
								}else if(matches[i].Subset[j].Type == PieceBaseBehaviour.PieceType.SpecialVerticalLineDestroyer) {
									Feedback.ShowExplosion(matches[i].Subset[j].transform.localPosition, ExplosionFx.Fx.LineV);
								}else {
									// normal
									Feedback.ShowExplosion(matches[i].Subset[j].transform.localPosition, ExplosionFx.Fx.Normal);
								}
							}

							// Flying score son removidos en ShowSingleScore
							Feedback.ShowSingleScore(matches[i].Subset[j]);
							
							matches[i].Subset[j].State = PieceBaseBehaviour.PieceState.WaitingToBeRemoved;

							totalPieces = totalPieces + matches[i].Subset[j].ChainFactor;
							partialTotalPieces = partialTotalPieces + matches[i].Subset[j].ChainFactor;
							
							// Return to default chain local factor
							matches[i].Subset[j].SetDefaultChainPosition();

							_piecesCounter[(int)matches[i].Subset[j].Type]++;

							removedPieces.Add(matches[i].Subset[j]);
						}
					}
				}
			} else {

				// Aqui se RECORRE las piezas que forman subconjuntos (match de 4 y 5 piezas)
				for(int j = 0; j < matches[i].TotalPieces; j++) {
					if(matches[i].Subset[j] != null) {
						if(matches[i].Subset[j].State == PieceBaseBehaviour.PieceState.DoingAction) {
							Feedback.ShowExplosion(matches[i].Subset[j].transform.localPosition, (IsFuryMode)? ExplosionFx.Fx.Fury:ExplosionFx.Fx.Normal);
							Feedback.ShowSingleScore(matches[i].Subset[j]);
							
							matches[i].Subset[j].State = PieceBaseBehaviour.PieceState.WaitingToBeRemoved;
							totalPieces = totalPieces + matches[i].Subset[j].ChainFactor;
							partialTotalPieces = partialTotalPieces + matches[i].Subset[j].ChainFactor;

							// Return to default chain local factor
							matches[i].Subset[j].SetDefaultChainPosition();

							_piecesCounter[(int)matches[i].Subset[j].Type]++;
							
							removedPieces.Add(matches[i].Subset[j]);
						}
					}
				}
			}
			
			// Agrega score de este match con lo acomulado del while anterior
			AddScore(totalPieces, matches[i].MatchPieceType);
			totalPieces = 0;

			Feedback.ShowFoodFlyup(matches[i].Center);
			
			if(_matchChainCounter > 1) {
				Feedback.ShowScoreFlyup(matches[i].Center, _matchChainCounter);
			}
			
			partialTotalPieces = 0;
			
			// Handlers get the running list of removed pieces after every subset. With several
			// subsets, earlier pieces are reported again.
			for(int j = 0; j < _removePiecesHandlers.Count; j++){
				_removePiecesHandlers[j](removedPieces, false);
			}
		}
		
		yield return 0;
	}
	
	private void GenerateFlyUp(Vector3 position) {
		if(_matchChainCounter <= 1) {
			return;	
		}
	}
	
	private void MakeSwap(PieceBaseBehaviour piece1, PieceBaseBehaviour piece2) {
		piece1.State = PieceBaseBehaviour.PieceState.Swapping;
		piece2.State = PieceBaseBehaviour.PieceState.Swapping;

		PuzzleSwap swap = new PuzzleSwap(_piecesMatrix, piece1, piece2);
		_swapList.Add(swap);
		swap.Swap();
	}
	
	/// <summary>
	/// Each swap is checked against the whole board after it is applied. If LookForMatches finds
	/// nothing anywhere, the swap is reverted, so a swap counts as a turn whenever any match exists
	/// on the board, not only one made by the swapped pieces.
	/// </summary>
	private void ResolveSwapQueue() {
		if(_swapList.Count > 0){
			// Agregado para evitar error de modificacion de lista al recorrerla
			List<PuzzleSwap> doneSwapsList = new List<PuzzleSwap>();
			
			// Recorrido de swaps antes de cambiar de piezas (mueve)
			foreach(PuzzleSwap swap in _swapList) {
				if(swap.GetState() == PuzzleSwap.State.AfterSwap) {
					swap.ApplySwap();
					swap.Piece1.State = PieceBaseBehaviour.PieceState.Normal;
					swap.Piece2.State = PieceBaseBehaviour.PieceState.Normal;
					
					// Si no hay matches en por lo menos una de las piezas que hicieron Swap
					if(_pzCore.LookForMatches().Count == 0) {
						swap.Piece1.State = PieceBaseBehaviour.PieceState.Swapping;
						swap.Piece2.State = PieceBaseBehaviour.PieceState.Swapping;
						swap.Revert();
					} else {
						_turnCount++;
						swap.Done();
					}
				} else if(swap.GetState() == PuzzleSwap.State.AfterRevert) {
					swap.ApplyRevert();
				}
				
				// Si el swap se marca como DONE se mete en la lista de realizados y se remueve del puzzle
				if(swap.GetState() == PuzzleSwap.State.Done) {
					doneSwapsList.Add(swap);
					swap.Piece1.State = PieceBaseBehaviour.PieceState.Normal;
					swap.Piece2.State = PieceBaseBehaviour.PieceState.Normal;
					
				}
			}
			
			foreach(PuzzleSwap swap in doneSwapsList){
				_swapList.Remove(swap);
			}
			doneSwapsList.Clear();
		}
	}
	
	
	// Verifica si hay matches de 3 dados 2 swaps activos
	private void AddMatchesToRemoveQueue() {
		AddPiecesToRemoveQueue(_pzCore.LookForMatches());
	}
	
	/// <summary>
	/// Only one queued match group is handled per frame. If any of its pieces is still busy (not
	/// ready for action), the group goes back to the end of the queue and this frame stops.
	/// </summary>
	private void ResolveRemoveQueue() {
		if(_removeQueue.Count > 0){
			
			// Recorrido por los swaps realizados
			List<PuzzleSubset> match = _removeQueue.Dequeue();
			
			// Si el state del swap no es de WaitToRemove se regresa al queue
			for(int i = 0; i < match.Count; i++) {
				for(int j = 0; j < match[i].TotalPieces; j++) {
					if(match[i].Subset[j] != null && match[i].Subset[j].State != PieceBaseBehaviour.PieceState.WaitingToBeRemoved) {
						if(match[i].Subset[j].IsReadyForAction) {
							// Pieces that are idle but were never marked WaitingToBeRemoved are
							// dropped from the subset, so they stay on the board.
							match[i].Subset.Remove(match[i].Subset[j]);
						} else {
							_removeQueue.Enqueue(match);
							return;
						}
					}
				}
			}
			
			// Need to link the removed pieces with its neighbors
			for(int i = 0; i < match.Count; i++) {
				for(int j = 0; j < match[i].TotalPieces; j++) {
					if(match[i].Subset[j] != null){
						if(_piecesMatrix[match[i].Subset[j].Col, match[i].Subset[j].Row] != null
							&& _piecesMatrix[match[i].Subset[j].Col, match[i].Subset[j].Row].State == PieceBaseBehaviour.PieceState.WaitingToBeRemoved) {
							// Set EMPTY the removed pieces
							_piecesMatrix[match[i].Subset[j].Col, match[i].Subset[j].Row] = null;
							// Marks the column to fall
							_columnMustFallFlags[match[i].Subset[j].Col] = true;
							// Release the pieces removed
							if(match[i].Subset[j].gameObject != null) {
								_piecesObjectPool.Release(match[i].Subset[j].gameObject);
							}
						}
					}
				}
				
				// Reloads the pieces that generates a special piece
				// Check LookForMatches for more information
				if(_piecesMatrix[match[i].LastCol, match[i].LastRow] == null && match[i].SpecialPieceType != PieceBaseBehaviour.PieceType.None) {
					
					_piecesMatrix[match[i].LastCol, match[i].LastRow] = _piecesObjectPool.GetGameObject().GetComponent<PieceBaseBehaviour>();
					_piecesMatrix[match[i].LastCol, match[i].LastRow].gameObject.name = "used";
					_piecesMatrix[match[i].LastCol, match[i].LastRow].transform.parent = gameObject.transform;
					_piecesMatrix[match[i].LastCol, match[i].LastRow].Init(this, match[i].LastCol, match[i].LastRow, GetSlot(match[i].LastCol, match[i].LastRow), true);
					_piecesMatrix[match[i].LastCol, match[i].LastRow].IsColored = _isPieceTypeColoured[(int)match[i].SpecialPieceType];
					_piecesMatrix[match[i].LastCol, match[i].LastRow].Type = match[i].SpecialPieceType;
					_piecesMatrix[match[i].LastCol, match[i].LastRow].IsLocked = _isPuzzleLocked;
				}
			}
			
			// The chain timer restarts only when the queue has drained. While groups are still
			// pending it is stopped, so a running cascade never resets the chain counter halfway
			// through.
			if(_removeQueue.Count == 0) {
				_chainResetTimer.RestartTimer();
			} else {
				_chainResetTimer.StopTimer();
			}
		}
	}
	
	private void RefillColumns() {
		for(int i = 0; i < _totalCol; i++) {
			// A column is rebuilt only after all of its pieces are Normal or Selected, so pieces
			// still animating are never moved mid-action.
			if(_columnMustFallFlags[i] && IsColumnReadyToFall(i)) {
				AffectAbove(i);
				RefillWithPieces (i);
				_columnMustFallFlags[i] = false;
			}
		}
	}
	
	private bool IsColumnReadyToFall(int col) {
		for(int i = 0; i < _totalRow; i++) {
			if(_piecesMatrix[col, i] != null && _piecesMatrix[col, i].State != PieceBaseBehaviour.PieceState.Normal
				&& _piecesMatrix[col, i].State != PieceBaseBehaviour.PieceState.Selected) {
				return false;	
			}
		}
		
		return true;
	}
	
	private void ResolveColumnFall() {
		for(int i = 0; i < _totalCol; i ++) {
			for(int j = 0; j < _totalRow; j++) {
				if(_piecesMatrix[i, j] != null && _piecesMatrix[i, j].State == PieceBaseBehaviour.PieceState.WaitingToFall) {
					_piecesMatrix[i, j].State = PieceBaseBehaviour.PieceState.Falling;
				}
			}
		}
	}
	
	/// <summary>
	/// Compacts one column downward starting from its lowest empty cell. Every non-null piece above
	/// that cell is packed down in order and marked WaitingToFall. The break is needed because
	/// after one pass every gap in the column is above the packed pieces.
	/// </summary>
	private void AffectAbove(int col){
		// Mueve todas las columnas que tengan una pieza vacia que es llenada al pasar del primer estado null
		for(int i = 0; i < _totalRow; i++){
			if(_piecesMatrix[col, i] == null){
				int localRow = 0;
				for(int j = i+1; j < _totalRow; j++){
					if(_piecesMatrix[col, j] != null) {
						// Traslado de pieza abajo
						_piecesMatrix[col, i+localRow] = _piecesMatrix[col, j];
						
						// Se le avisa que debe de caer
						_piecesMatrix[col, i+localRow].State = PieceBaseBehaviour.PieceState.WaitingToFall;
						_piecesMatrix[col, i+localRow].SetPosition(col, i+localRow, GetSlot(col, i+localRow), false);
						
						// Limpia la referencia de la pieza.
						_piecesMatrix[col, j] = null;
						
						localRow++;
					}
				}
				break;
			}
		}
	}
	
	/// <summary>
	/// Fills the empty top cells of a column. The Nth new piece starts N rows above the board (row
	/// _totalRow+N), so the new pieces fall in stacked rather than overlapping.
	/// </summary>
	private void RefillWithPieces(int col) {
		int localRow = 0;
		for(int i = 0; i < _totalRow; i++) {
			if(_piecesMatrix[col, i] == null) {
				_piecesMatrix[col, i] = CreatePieceInstance(true);
				_piecesMatrix[col, i].Init(this, col, i, GetSlot(col, i), false);
				_piecesMatrix[col, i].IsColored = _isPieceTypeColoured[(int)_piecesMatrix[col, i].Type];
				_piecesMatrix[col, i].State = PieceBaseBehaviour.PieceState.WaitingToFall;
				_piecesMatrix[col, i].transform.localPosition = GetSlot(col, (_totalRow+localRow));
				_piecesMatrix[col, i].IsLocked = _isPuzzleLocked;

				localRow++;
			}
		}
	}
	#endregion
	
	#region FURY
	
	// Chequeo para APAGAR el puzzle
	private void CheckOutOfMoves() {
		// Out of moves is a one-way flag while the puzzle runs. It is set once the board is
		// settled, has no specials left and the core finds no possible move, and only
		// ResetPuzzleLoopInstances clears it.
		if(_isOutOfMoves == false && NothingHappens() && SpecialPiecesOnGame.Count == 0 && !_pzCore.ArePossibles()) {
			_isOutOfMoves = true;
		}
	}
	
	private void CheckFuryMode() {
		// Fury starts only when the counter is exactly equal to the minimum. If the counter jumps
		// past that value within one frame, fury does not start. Restarting the fury timer while
		// fury is already on extends it.
		if(_furyComboCounter == _furyMinimumCombo && _isFuryEnabled){
			// Only play the AudioFuryModeTransition when there is no furyMode STARTED
			if(!_isFuryMode){
				Singleton<AudioManager>.instance.PlaySfx(_audioFuryModeTransition);
			}
			
			_isFuryMode = true;
			
			_furyTimer.RestartTimer();
			
			_furyTimesCounter++;
		}
	}
	
	// Agrega Elementos por bloques extra
	private void AddFuryPieces(PuzzleSubset match) {
		
		// No se modifica los especiales si se forman?
		if(match.Type == PuzzleSubset.SubsetType.SpecialMatch) return;
		
		// Backup para agregar todos a la lista del match 4 o 5
		List<PieceBaseBehaviour> peacesInFury = new List<PieceBaseBehaviour>();
		
		// Recorrido de los X Pieces en Match
		for(int i = 0; i < match.TotalPieces; i++) {
			// Se obtiene la col y row de Subset[i]
			int col = match.Subset[i].Col;
			int row = match.Subset[i].Row;
			
			// En caso de poder mover y no ser especial incluye las piezas referentes a estes indices
			// IMPORTANTE: Si el index es 0 debe de ser incluido, por eso el rango es de -1 a 1
			for(int ii = -1; ii <= 1; ii++) {
				for(int jj = -1; jj <= 1; jj++) {
					PieceBaseBehaviour pbb = GetPieceFromMatrix(col+ii, row+jj);
					if(pbb != null && pbb.IsReadyForAction && !pbb.IsSpecial && pbb.IsRemovable && pbb.IsRemovableByFuryMode) {
						// Se agrega a la lista de llegada
						peacesInFury.Add(pbb);
					}
				}
			}
		}
		
		match.AddPieces(peacesInFury);
	}
	
	/// <summary>
	/// Ending fury also clears the combo and restarts the chain timer, so the chain counter is
	/// reset afterwards as well.
	/// </summary>
	private void FuryTimerCallback() {
		// Reset combo
		_furyComboCounter = 0;
		_isFuryMode = false;
		
		_chainResetTimer.RestartTimer();
	}
	#endregion
	
	#region TIMERS
	private void InitTimers() {
		_chainResetTimer = gameObject.AddComponent<SimpleTimer>();
		_chainResetTimer.SetTimer(_chainDuration, ChainResetTimerCallback, false);
		
		_hintTimer = gameObject.AddComponent<SimpleTimer>();
		_hintTimer.SetTimer(_hintDelay, HintTimerCallback, false);
		
		_furyTimer = gameObject.AddComponent<SimpleTimer>();
		_furyTimer.SetTimer(_furyModeDuration, FuryTimerCallback, false);
	}
	
	/// <summary>
	/// The hint timer restarts itself, so a hint shows again every delay period until the player
	/// selects a piece, which restarts the timer.
	/// </summary>
	private void HintTimerCallback() {
		if(_isHintEnabled) {
			List<PieceBaseBehaviour> piecesList = _pzCore.LookForHint();
			if(piecesList != null) {
				for(int i = 0; i < piecesList.Count; i++) {
					UnityEngine.Debug.Log(i);
					piecesList[i].Highlight();
				}
			}
		}
		
		// Se vuelve a reiniciar el Timer
		_hintTimer.RestartTimer();
	}
	
	/// <summary>
	/// While fury is active the chain is never reset. It resets on the next timeout once fury has
	/// ended.
	/// </summary>
	private void ChainResetTimerCallback() {
		if(_isFuryMode == false) {
			// AUDIO ON WHEN THE CHAIN IS OVER
			if(_matchChainCounter > _furyMinimumCombo && _skipComboEndSound == false) {
				UnityEngine.Debug.LogWarning("FURY AUDIO END!");
			}
			
			_matchChainCounter = 0;
			_furyComboCounter = 0;
		}
	}
	#endregion
	
	#region Specials

  private float _specialPiecesToDropDelay = 5f;
  private Queue<PieceBaseBehaviour.PieceType> _specialPiecesToDropQueue = null;

  /// <summary>
  /// Queues one random special type on each tick, with the five types equally likely. While the
  /// puzzle is not running the queue is emptied, and the timer is always restarted so the ticks
  /// keep going.
  /// </summary>
  private void SpecialPiecesToDropCallback(){
    if(IsPuzzleRunning){
      Log.Warning("SpecialPiecesToDropCallback");
      switch(UnityEngine.Random.Range(0, 5)){
        case 0:
          _specialPiecesToDropQueue.Enqueue(PieceBaseBehaviour.PieceType.SpecialBomb);
        break;
        case 1:
          _specialPiecesToDropQueue.Enqueue(PieceBaseBehaviour.PieceType.SpecialCrossBomb);
        break;
        case 2:
          _specialPiecesToDropQueue.Enqueue(PieceBaseBehaviour.PieceType.SpecialCycleBlock);
        break;
        case 3:
          _specialPiecesToDropQueue.Enqueue(PieceBaseBehaviour.PieceType.SpecialHorizontalLineDestroyer);
        break;
        case 4:
          _specialPiecesToDropQueue.Enqueue(PieceBaseBehaviour.PieceType.SpecialVerticalLineDestroyer);
        break;
      }

      Log.Warning("SpecialPiecesToDropCallback TOTAL: " + _specialPiecesToDropQueue.Count);
    }else{
      _specialPiecesToDropQueue.Clear();
    }

    _specialPiecesToDropTimer.RestartTimer();
  }

	private int _furyTimesCounter;
	private int _maxMatchChainCounter;
	private int _matchesCounter;
	private bool _skipComboEndSound;
	private int _furyMinimumCombo;
	private float _furyModeDuration;
	private float _chainDuration;
	private float _hintDelay; 
	
	// Para las piezas definidas por el usuario en mtch
	private List<PieceBaseBehaviour.PieceType> _tutorialPieceSequence;
	private bool _enableSpecialPiecesToDrop;
	private SimpleTimer _specialPiecesToDropTimer;

	private List<PieceBaseBehaviour> _specialsPiecesOnGame;
	
	//Scoring
	private int _score = 0;
	private float _piecesProcessedForScore = 0;
	private float[] _piecesPointBoost; // Esta variable dice cuantos puntos por pieza se agrega dependiendo de que pieza se trate
	private int _characterFactor = 0;
		
	//Audio
	private	List<AudioClip> _audioMatch;
  private AudioClip _audioFuryMatch;

  private AudioClip _audioSelect; 
  private AudioClip _audioSwap;
  private AudioClip _audioFuryModeTransition;
  private AudioClip _audioSpecialLine;
  private AudioClip _audioSpecialBomb;
  private AudioClip _audioSpecialCycleBlock;
  private AudioClip _audioSkillTap;
  private AudioClip _audioComboEnd;
	
	public System.EventArgs e = null;
  private void InitSfx() {
    // Audio
    _audioMatch = new List<AudioClip>();
    _audioMatch.Add((AudioClip)Resources.Load(ResourcesPath.SfxBasicMatch1, typeof(AudioClip)));
    _audioMatch.Add((AudioClip)Resources.Load(ResourcesPath.SfxBasicMatch2, typeof(AudioClip)));
    _audioMatch.Add((AudioClip)Resources.Load(ResourcesPath.SfxBasicMatch3, typeof(AudioClip)));
    _audioMatch.Add((AudioClip)Resources.Load(ResourcesPath.SfxBasicMatch4, typeof(AudioClip)));
    _audioMatch.Add((AudioClip)Resources.Load(ResourcesPath.SfxBasicMatch5, typeof(AudioClip)));
    _audioMatch.Add((AudioClip)Resources.Load(ResourcesPath.SfxBasicMatch6, typeof(AudioClip)));
    _audioMatch.Add((AudioClip)Resources.Load(ResourcesPath.SfxBasicMatch7, typeof(AudioClip)));
    _audioMatch.Add((AudioClip)Resources.Load(ResourcesPath.SfxBasicMatch8, typeof(AudioClip)));
    _audioMatch.Add((AudioClip)Resources.Load(ResourcesPath.SfxBasicMatch9, typeof(AudioClip)));
    _audioMatch.Add((AudioClip)Resources.Load(ResourcesPath.SfxBasicMatch10, typeof(AudioClip)));
    _audioMatch.Add((AudioClip)Resources.Load(ResourcesPath.SfxBasicMatch11, typeof(AudioClip)));
    _audioMatch.Add((AudioClip)Resources.Load(ResourcesPath.SfxBasicMatch12, typeof(AudioClip)));
    _audioMatch.Add((AudioClip)Resources.Load(ResourcesPath.SfxBasicMatch13, typeof(AudioClip)));
    _audioMatch.Add((AudioClip)Resources.Load(ResourcesPath.SfxBasicMatch14, typeof(AudioClip)));

    _audioFuryMatch = (AudioClip)Resources.Load(ResourcesPath.SfxFuryMatch, typeof(AudioClip));             
    _audioSelect = (AudioClip)Resources.Load(ResourcesPath.SfxSelect, typeof(AudioClip));             
    _audioSwap = (AudioClip)Resources.Load(ResourcesPath.SfxSwipePiece, typeof(AudioClip));             
    _audioFuryModeTransition = (AudioClip)Resources.Load(ResourcesPath.SfxFuryModeTransition, typeof(AudioClip));     
    _audioSpecialLine = (AudioClip)Resources.Load(ResourcesPath.SfxSpecialLine, typeof(AudioClip));     
    _audioSpecialBomb = (AudioClip)Resources.Load(ResourcesPath.SfxSpecialBomb, typeof(AudioClip));          
    _audioSpecialCycleBlock = (AudioClip)Resources.Load(ResourcesPath.SfxSpecialCycleBlock, typeof(AudioClip));  
    _audioSkillTap = (AudioClip)Resources.Load(ResourcesPath.SfxSkillTap, typeof(AudioClip));                 
    _audioComboEnd = (AudioClip)Resources.Load(ResourcesPath.SfxComboEnd, typeof(AudioClip));                 

    _skipComboEndSound = false;
  }
	
	#region EVENTS
	private List<RemovePiecesDelegate> _removePiecesHandlers = new List<RemovePiecesDelegate>();

	// Update the Battles
	public event RemovePiecesDelegate RemovePiecesEvent {
		add {
			_removePiecesHandlers.Add(value);
		}
		remove{
			_removePiecesHandlers.Remove(value);
		}
	}
	
	public delegate void RemovePiecesDelegate(List<PieceBaseBehaviour> piecesList, bool replaced); 
	public delegate void cbProcessMatch(PuzzleSubset match);
	#endregion
	#endregion
	
	#region DEBUG
	
	// Debug Prints
	// - Gizmos
	
	private void ShowDebugInfo() {
		name = "Puzzle SpQ : " + _swapList.Count + " RmQ : " + _removeQueue.Count + " Spl : " + SpecialPiecesOnGame.Count;  
	}
	
	void OnDrawGizmos() {
		float _pieceHeight = _vDistance/_totalRow;
		float _pieceWidth = _hDistance/_totalCol;
		Vector3 parentPos = transform.parent.position;
		Vector3 v0 = parentPos + new Vector3(-(_hDistance/2), -(_vDistance/2), 0);
		Vector3 v1 = parentPos + new Vector3((_hDistance/2), -(_vDistance/2), 0);
		Vector3 v2 = parentPos + new Vector3(-(_hDistance/2), (_vDistance/2), 0);
		
		// Cols
		for(int i = 0; i <= _totalCol; i++) {
			if(i == 0 || i == _totalCol) {
				Gizmos.color = Color.yellow;
			} else {
				Gizmos.color = Color.magenta;
			}
			
			Gizmos.DrawLine(v0 + new Vector3(_pieceWidth*i, 0, 0), v2 + new Vector3(_pieceWidth*i, 0, 0));
		}
		
		// Rows
		for(int j = 0; j <= _totalRow; j++) {
			if(j == 0 || j == _totalRow) {
				Gizmos.color = Color.yellow;
			} else {
				Gizmos.color = Color.magenta;
			}
			
			Gizmos.DrawLine(v0 + new Vector3(0, _pieceHeight*j, 0), v1 + new Vector3(0, _pieceHeight*j, 0));
		}
	}
	#endregion
}

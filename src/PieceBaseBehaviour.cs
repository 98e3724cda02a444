using UnityEngine;
using System;
using System.Collections;
using System.Reflection;
using Holoville.HOTween.Plugins.Core;

/// <summary>
/// Holds board position, state and match flags; type-specific behaviour is delegated to an IPiece
/// chosen by Type.
/// </summary>
public class PieceBaseBehaviour : MonoBehaviour {

	public enum PieceState {
		Entering,
		Normal,
		Selected,
		Swapping,
		Moved,
		DoingAction,
		WaitingToBeRemoved,
		WaitingToFall,
		Falling,
		Ending,
	
	}
			
	public enum PieceType {
		None = 0,
		PieceFla,
		PieceWat,
		PieceBio,
		PieceHig,
		PieceTox,
		SpecialSkillFla,
		SpecialSkillWat,
		SpecialSkillBio,
		SpecialSkillBat,
		SpecialSkillHig,
		SpecialSkillTox,
		SpecialHorizontalLineDestroyer,
		SpecialVerticalLineDestroyer,
		SpecialBomb,
		SpecialCrossBomb,
		SpecialCycleBlock,
		SpecialDeadBlock,
		PieceBoss,
		PieceBlack,
	}	
	
	private const float _highlightDuration = 2.0f;
	
	[SerializeField] private PieceType _type;
	[SerializeField] private PieceGraphicBehaviour _pGraphic;
	[SerializeField] private PieceState _state;
	
	//has face attachment
	bool _hasFace = true;
	/// <summary>
	/// Setting this reruns UpdateState, so the current state's behaviour is applied again.
	/// </summary>
	public bool HasFace {
		get { return _hasFace; }
		set {
			_hasFace = value;
			UpdateState();
		}
	}
	
	bool _isSpecial;
	public bool IsSpecial {
		get { return _isSpecial; }
		set { _isSpecial = value;}
	}

	bool _isLocked;
	public bool IsLocked {
		get { return _isLocked; }
		set { _isLocked = value;}
	}

	bool _matchedCol;
	public bool MatchedCol {
		get { return _matchedCol; }
		set { _matchedCol = value;}
	}

	bool _matchedRow;
	public bool MatchedRow {
		get { return _matchedRow; }
		set { _matchedRow = value;}
	}
	
	long _wasMovedTime;
	public long WasMovedTime {
		get { return _wasMovedTime; }
		set { _wasMovedTime = value;}
	}	
	
	public PieceGraphicBehaviour PGraphic {
		get { return _pGraphic; }
	}
	
	PuzzleManager _pzManager;
	public PuzzleManager PzManager {
		get { return _pzManager; }
	}
	
    public PieceType Type {
        get { return _type; }
        set { _type = value; ApplyType (); } 
    }



   	public bool IsColored {
   		get { return _isColored; }
   		set { _isColored = value; UpdateState(); }
   	}
   	
   	public bool IsWildcard {
   		get { return _isWildcard; }
   		set { _isWildcard = value; }
   	}
   	
   	public bool IsRemovable {
   		get { return _isRemovable; }
   		set { _isRemovable = value; }
   	}
       
    public Vector3 Slot {
       get { return _slot; }
    }

    public PieceState State {
        get { return _state; }
        set { _state = value; UpdateState(); } 
    }

    public int Col {
        get { return _col; }
    }

    public int Row {
        get { return _row; }
    }

	bool _isMatchable;
	
	bool _isWildcard;
	
	bool _isColored;
	
	bool _isRemovable;
	
	bool _isRemovableByFuryMode;

	bool _isHighlighted;
	
	bool _isSelectionAllowed;

	Vector3 _slot;
		
	int _col;
	
	int _row;
	
	bool _isReadyForAction;
	
	bool _isUsedInChainReaction;
	
	MethodInfo _stateCallbackMethod;
	
	object _instanceCallback;
	
	object[] _argsCallback;
	
	bool _isNeverMatchable;
	
	
	ExplosionFx _fx;	
	
	int _chainPosition;
	
	
	/// <summary>
	/// Defaults must be set before ApplyType, because ApplyType enters Normal and that reads these
	/// flags.
	/// </summary>
	private void Awake() {
		if (_pGraphic == null) {
			Debug.LogError ("P Action and P Graphic must not be empty!");
		}
		
		_isReadyForAction = false;
		_isColored = true;
		_isSelectionAllowed = true;
		_isNeverMatchable = false;
		_isWildcard = false;
		_isSpecial = false;
		_matchedCol = false;
		_matchedRow = false;
		_wasMovedTime = 0;
		
		ApplyType();
		
		
        gameObject.name = "Piece " + _type;
    }
    
    ////////////////////////////////////////////////////////////////////////////////
    // Initialization
    ////////////////////////////////////////////////////////////////////////////////
    public void Init (PuzzleManager pzManager, int col, int row, Vector3 slot, bool placeInSlot = false) {
    	// Clears the match flags so a reused piece does not carry marks from an earlier match.
    	_pzManager = pzManager;
    	_matchedCol = false;
    	_matchedRow = false;
        
        SetPosition (col, row, slot, placeInSlot);
    }

    public void SetPosition(int col, int row, Vector3 slot, bool placeInSlot = false) {
		_col = col;
		_row = row;
		_slot = slot;
		
		// Without placeInSlot the piece stays where it is and the movement component moves it to
		// the new slot.
		if (placeInSlot) {
       		gameObject.transform.localPosition = _slot;
       	}
	}

	public void SetAuxiliaryFunction(PieceState state, object instance, string methodName, object[] args) {
		_instanceCallback = instance;
		_argsCallback = args;
		
		System.Type type = _instanceCallback.GetType();
		// GetMethod finds public methods only. A null result makes ExecuteAuxiliaryFunction do
		// nothing. A null instance throws here.
		_stateCallbackMethod = type.GetMethod(methodName);
	}

	public void ExecuteAuxiliaryFunction() {
		if (_stateCallbackMethod != null) {
			_stateCallbackMethod.Invoke(_instanceCallback, _argsCallback);
		}
	}

	void UpdateState() {
		// Nothing happens until a behaviour exists, for example while Type is still None.
		if (_pAction == null) {
			return;
		}

        switch (_state) {
			case PieceState.Entering:
				_pAction.Entering(this);
	            _isReadyForAction = false;
	            _isMatchable = true;
				break;
			case PieceState.Normal:
				// The timestamp in ticks records when the piece last settled.
				_wasMovedTime = DateTime.Now.Ticks;
				
				_pAction.Normal(this);
	            _isReadyForAction = true;
	            _isMatchable = true;
				break;
			case PieceState.Selected:
                _pAction.Selected(this);
	            _isReadyForAction = true;
	            _isMatchable = true;
				break;
			case PieceState.Swapping:
                _pAction.Swapping(this);
	            _isReadyForAction = false;
	            _isMatchable = false;
				break;
			case PieceState.Moved:
                _pAction.Moved(this);
	            _isReadyForAction = false;
	            _isMatchable = false;
				break;				
			case PieceState.DoingAction:
                _pAction.DoingAction(this);
	            _isReadyForAction = false;
	            _isMatchable = false;
				break;
			case PieceState.WaitingToBeRemoved:
                _pAction.WaitingToBeRemoved(this);
	            _isReadyForAction = false;
	            _isMatchable = false;
				break;
			case PieceState.WaitingToFall:
                _pAction.WaitingToFall(this);
	            _isReadyForAction = false;
	            _isMatchable = false;
				break;
			case PieceState.Falling:
                _pAction.Falling(this);
	            _isReadyForAction = false;
	            _isMatchable = false;
				break;
			case PieceState.Ending:
                _pAction.Ending(this);
	            _isReadyForAction = false;
	            _isMatchable = false;
				break;
		}
		
	}
	
    
    private IPiece _pAction;
  
    void ApplyType() {
    	// The outgoing behaviour is told before being replaced, so it can release attachments such
    	// as effects.
    	if (_pAction != null) {
    		_pAction.OnPreTypeChange(this);
    	}
    	
		switch(_type) {
			case PieceType.None:
				// None keeps the previous behaviour and skips the Init and Normal steps below.
				return;
			case PieceType.PieceBio:
				_pAction = new PieceBio();
				break;
			case PieceType.PieceFla:
				_pAction = new PieceFla();
				break;				
			case PieceType.PieceHig:
				_pAction = new PieceHig();
				break;
			case PieceType.PieceTox:
				_pAction = new PieceTox();
				break;		
			case PieceType.PieceWat:
				_pAction = new PieceWat();
				break;		
			case PieceType.PieceBoss:
				_pAction = new PieceBoss();
				break;		
			case PieceType.PieceBlack:
				_pAction = new PieceBlack();
				break;		
				
			case PieceType.SpecialCycleBlock:
				_pAction = new SpecialCycleBlock();
				break;
			case PieceType.SpecialBomb:
				_pAction = new SpecialBomb();
				break;
			case PieceType.SpecialCrossBomb:
				_pAction = new SpecialCrossBomb();
				break;
			case PieceType.SpecialHorizontalLineDestroyer:
				_pAction = new SpecialHorizontalLineDestroyer();
				break;
			case PieceType.SpecialVerticalLineDestroyer:
				_pAction = new SpecialVerticalLineDestroyer();
				break;
			case PieceType.SpecialDeadBlock:
				_pAction = new SpecialDeadBlock();
				break;				
				
			case PieceType.SpecialSkillBat:
				_pAction = new SpecialSkillBat();
				break;
			case PieceType.SpecialSkillBio:
				_pAction = new SpecialSkillBio();
				break;
			case PieceType.SpecialSkillFla:
				_pAction = new SpecialSkillFla();
				break;
			case PieceType.SpecialSkillHig:
				_pAction = new SpecialSkillHig();
				break;
			case PieceType.SpecialSkillTox:
				_pAction = new SpecialSkillTox();
				break;
			case PieceType.SpecialSkillWat:
				_pAction = new SpecialSkillWat();
				break;
		}
		
		// Init runs before entering Normal, and Normal sets IsMatchable back to true.
		_pAction.Init(this);
        State = PieceState.Normal;
	}

	public void SendData(params int[] data) {
		_pAction.SendData (this, data);
	}
	
    public bool IsMatchable {
        get { return _isMatchable; }
        set { _isMatchable = value; }
    }

    public bool IsNeverMatchable {
        get { return _isNeverMatchable; }
        set { _isNeverMatchable = value; }
    }
    
    /// <summary>
    /// IsNeverMatchable overrides IsMatchable.
    /// </summary>
    public bool IsMatchAllowed {
    	get { 
    		if (_isNeverMatchable == true) return false;
    		
    		return _isMatchable; 
    	}
    }
    
    public float ChainFactor {
    	get { 
    		// Position 0 means no chain, so the factor is 1. Position 3 reads the multiplier
    		// stored under the key "3".
    		if (_chainPosition == 0) {
    			return 1;
    		}
    		
    		return CacheManager.puzzleChainDM[""+_chainPosition].multiplier; 
    	}
    }
    
    public int ChainPosition {
    	get { return _chainPosition; }
    	set { _chainPosition = value; }
    }
    
    /// <summary>
    /// Resets the chain position so ChainFactor returns 1 again.
    /// </summary>
    public void SetDefaultChainPosition() {
    	_chainPosition = 0;
    }

    public bool HasAttachments {
    	get { return _pAction.HasAttachments; }
    	set { _pAction.HasAttachments = value; }
    }
    
    
    public bool IsReadyForAction {
    	get { return _isReadyForAction; }
    	set { _isReadyForAction = value; }
    }

    public bool IsRemovableByFuryMode {
    	get { return _isRemovableByFuryMode; }
    	set { _isRemovableByFuryMode = value; }
    }
    
    public bool IsSelectionAllowed {
    	get { return _isSelectionAllowed; }
    	set { _isSelectionAllowed = value; }
    }
    
    public bool IsUsedInChainReaction {
    	get { return _isUsedInChainReaction; }
    	set { _isUsedInChainReaction = value; }
    }

    public void ChainReaction(PieceBaseBehaviour p, PieceSpecial.RemobablePicesList pieces, int chainPosition) {
    	_pAction.ChainReaction (p, pieces, chainPosition);
    }

	public void Highlight() {
		// The guard stops overlapping countdowns. A repeated call while highlighted is ignored.
		if (_isHighlighted == false) {
			_isHighlighted = true;
			
			StartCoroutine( HighlightCountDown() );
		}
	}
	
	private IEnumerator HighlightCountDown() {
		_pGraphic.PlayAnimation (PieceGraphicBehaviour.PieceAnimation.Highlighted);
		
		yield return new WaitForSeconds(_highlightDuration);
		
		_isHighlighted = false;
		
		// After 2 s the current state is reapplied, restoring that state's animation.
		UpdateState ();
	}
	
	//static tools
	public static PieceType GetTypeById(int id) {
		// Ids 1 to 5 map to the five colour pieces. Any other id gives None.
		switch (id) {
			case 1:
				return PieceType.PieceFla;
			case 2:
				return PieceType.PieceWat;
			case 3:
				return PieceType.PieceBio;
			case 4:
				return PieceType.PieceTox;
			case 5:
				return PieceType.PieceHig;
		}
		
		return PieceType.None;
	}
	
	public static Color GetPieceTypeColor(PieceType type) {
		switch (type) {
			case PieceType.PieceWat:
				return new Color (0.000f, 0.584f, 1.000f);
			case PieceType.PieceFla:
				return new Color (1.000f, 0.227f, 0.000f);
			case PieceType.PieceBio:
				return new Color (0.373f, 1.000f, 0.255f);
			case PieceType.PieceHig:
				return new Color (1.000f, 0.847f, 0.000f);
			case PieceType.PieceTox:
				return new Color (0.737f, 0.000f, 1.000f);
		}
		
		// Every type outside the five colour pieces gets mid grey.
		return  new Color (0.5f,0.5f,0.5f);
	}

	public void AttachFx(ExplosionFx.Fx fx) {
		_fx = PzManager.Feedback.GenerateInstance();
		// Parenting makes the effect follow the piece. The zero position places it at the piece's
		// centre.
		_fx.gameObject.transform.parent = gameObject.transform;
		_fx.PlaySpriteAnim(Vector3.zero, fx, null, true);
	}
	
	public void RemoveFx() {
		// Safe to call when no effect is attached.
		if (_fx != null) {
			GameObject.Destroy (_fx.gameObject);
		}
	}
}

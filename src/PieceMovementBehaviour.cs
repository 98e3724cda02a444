/*
 * Moves a piece's transform to its PieceBaseBehaviour slot and advances the piece's state on
 * arrival. Each physics step first checks whether the transform is on the slot. If it is not and
 * no movement is running, it starts a tween for Swapping or enables gravity for Falling. The step
 * then integrates the fall, and finally turns Swapping into Moved and Falling into Normal once the
 * piece is in place.
 */
using Holoville.HOTween;
using Holoville.HOTween.Core;
using UnityEngine;

[RequireComponent(typeof(PieceBaseBehaviour))]
public class PieceMovementBehaviour : MonoBehaviour {
	
	/// <summary>
	/// Tolerance for being on the slot, checked on x and y only.
	/// </summary>
	private const float _deltaPos = 0.00001f;
	
	private const float _startVelocity = -480.0f;
	private const float _maxVelocity = 1500.0f;
	private const float _gravity = -3450.0f;
	
	private const float _swapDuration = 0.15f;
	
	
	private float _velocity = 0;
	private float _time = 0;
	
	private bool _enableGravity = false;
	private bool _isMoving = false;
	private bool _isInPosition = false;
	
	private PieceBaseBehaviour _pBase = null;
	
	public bool IsMoving {
		get { return _isMoving; }
	}

	private void Awake() {
		_pBase = (PieceBaseBehaviour)GetComponent(typeof(PieceBaseBehaviour));
	}

	private void FixedUpdate() {
		UpdatePosition();
		UpdateFallMovement();
		UpdateFinalPieceState();
	}
	
	private void UpdatePosition() {
		_isInPosition = 
			Mathf.Abs (_pBase.Slot.x - gameObject.transform.localPosition.x) < _deltaPos &&
			Mathf.Abs (_pBase.Slot.y - gameObject.transform.localPosition.y) < _deltaPos;
			
		// Movement starts only once per trip; _isMoving stays true until the position check
		// succeeds.
		if ( _isInPosition ) {
			_isMoving = false;
		} else if ( !_isMoving ) {

			if ( _pBase.State == PieceBaseBehaviour.PieceState.Swapping ) {
				SwapMovement();
				_isMoving = true;
			} else if ( _pBase.State == PieceBaseBehaviour.PieceState.Falling ) {
				FallMovement();
				_isMoving = true;
			}
		}
	}
	
	private void UpdateFinalPieceState() {
		if ( _pBase.State == PieceBaseBehaviour.PieceState.Swapping && _isInPosition && !_isMoving ) {
			_pBase.State = PieceBaseBehaviour.PieceState.Moved;
		} else if ( _pBase.State == PieceBaseBehaviour.PieceState.Falling && _isInPosition && !_isMoving ) {
			_pBase.State = PieceBaseBehaviour.PieceState.Normal;
		}
	}
	
	private void SwapMovement() {
		// NOTE: Prefer HOTween over animations, as animations get heavier on the CPU and get too unpredictable with high loads.
		Sequence mySequence = new Sequence( new SequenceParms().Loops(1, LoopType.Yoyo) );
		// Tweens localPosition to the slot linearly over 0.15 s. The sequence has a single loop,
		// so the yoyo never plays back.
		mySequence.Append( HOTween.To( gameObject.transform, _swapDuration, new TweenParms().Prop("localPosition", _pBase.Slot).Ease(EaseType.Linear) ) );
		mySequence.Play();
	}
	
	private void FallMovement() {
		_enableGravity = true;
	}
	
	/// <summary>
	/// Velocity is clamped to ±1500. At t = 0.3 s, for example, -480 - 3450·0.3 = -1515, which is
	/// clamped to -1500. Inside FixedUpdate, Time.deltaTime is the fixed step.
	/// </summary>
	private void UpdateFallMovement() {
		if ( _enableGravity ) {
			_time += Time.deltaTime;
			// v = v0 + gt
			_velocity = _startVelocity + ( _gravity * _time );

			if (_velocity > _maxVelocity) {
				_velocity = _maxVelocity;
			} else if (_velocity < -_maxVelocity) {
				_velocity = -_maxVelocity;
			}
			
			Vector3 posDelta = new Vector3(0.0f, _velocity * Time.deltaTime, 0.0f);

			Vector3 newPos = transform.localPosition + posDelta;
			transform.localPosition = newPos;
			
			// Falling only goes down. Once y reaches or passes the slot, the piece snaps onto it
			// and _time resets, so the next fall starts at the starting speed.
			if ( newPos.y <= _pBase.Slot.y ) {
				_time = 0.0f;
				transform.localPosition = _pBase.Slot;
				_enableGravity = false;
			}
		}
	}
}

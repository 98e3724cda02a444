/*
 * Runs the object along a repeating one-way slide. Init fixes a start and an end point (keeping
 * the object's own z) and enables it. Update then starts a 1.4-second linear tween to the end, and
 * the completion callback snaps the object back to the start so the next Update starts another
 * pass. Enable(false) deactivates the object and stops new passes, and OnDestroy kills the running
 * sequence.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;

public class ArrowDraggingBehaviour : MonoBehaviour {

	private bool _isDestroyed = false;
	private bool _init = false;
	private bool _playMovement = false;

	private Sequence _seq;

	private Vector3 _initialPosition = Vector3.zero;
	private Vector3 _finalPosition = Vector3.zero;

	void Awake () {
	
	}

	void Update () {

		// A pass starts only when none is running, because the completion callback clears
		// _playMovement; equal start and end points never start a pass.
		if(_init && !_playMovement && _initialPosition != _finalPosition){
			_playMovement = true;
			SequenceParms parms = new SequenceParms().OnComplete(delegate() {
				transform.position = _initialPosition;
				_playMovement = false;	
			});
			if(_seq != null){
				_seq.Kill();
			}
			_seq = new Sequence(parms);
			_seq.Append(HOTween.To(transform, 1.4f, new TweenParms()
			           .Prop("position", _finalPosition)
			           .Ease(EaseType.Linear)));
			_seq.Play();
		}
	}

	void OnDestroy () {

		if(!_isDestroyed){
			_init = false;
			if(_seq != null){
				_seq.Kill();
			}
			_isDestroyed = true;
		}
	}

	public void Init(Vector3 initialPosition, Vector3 finalPosition){

		if(_seq != null){
			_seq.Kill();
		}

		_initialPosition = new Vector3(initialPosition.x, initialPosition.y, transform.position.z);
		_finalPosition = new Vector3(finalPosition.x, finalPosition.y, transform.position.z);

		//Inicia en la posición inicial
		transform.position = _initialPosition;

		Enable(true);
	}

	public void Enable(bool enabled){
		// Enabling clears the flag so the next Update starts a pass; disabling sets it so no pass
		// starts.
		_playMovement = !enabled;
		gameObject.SetActive(enabled);
		_init = enabled;
	}
}

/*
 * Drives the spinning row of gacha items and stops it on a chosen item. Init creates ten items and
 * sets the row moving right at constant speed. Each Update runs the current state's step, then
 * sets every item's velocity. StopMachine switches to Stopping, which slows the row, picks the
 * item to reveal, gives it the requested rarity and halts once it reaches x 0. The following
 * states play the stop and reveal animations, then invoke the callback passed to StopMachine.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class GachaMachine : MonoBehaviour 
{
	public enum State
	{
		None,
		Running,
		Stopping,
		Stopped,
		DisplayingGacha,
		GachaAnimation
	};

	const int _totalItems 				= 10;
	const int _separation 				= 200;
	
	const float _startVelocity			= 1000;
	/// <summary>
	/// Deceleration ends once speed reaches 400, this value.
	/// </summary>
	const float _boundaryVelocity		= _startVelocity/2.5f;

	const float _deltaTeleport			= 1000;

	[SerializeField] private GameObject 		_gachaItemPrefab = null;
	
	List<GachaItem> 		_gachaItems;
	State 					_machineState;
	CharacterDataModel.RarityType 			_gachaItemtype;

	bool _gachaAssigned;
	float _velocity; 
	int _gachaAssignedIndex;
	Action _cb;
    private AudioClip _sfxMachineLoop;
    private AudioClip _sfxSpinDown;
    private AudioClip _sfxBoxImpact;
    private AudioManager.RepeatingSfx _machineLoopAudioSource;

    private void Start()
	{
		Init();
	}

	private void Update()
	{
		switch (_machineState) 
		{
		case State.Running:
			RunningState ();
			break;
		case State.Stopping:
			StoppingState ();
			break;
		case State.Stopped:
			StoppedState ();
			break;
		case State.DisplayingGacha:
			DisplayingGachaState();
			break;
		}

		UpdatePosition ();
	}

	public void StopMachine(CharacterDataModel.RarityType gachaItemtype, Action cb)
	{
        _machineLoopAudioSource.Stop(0f);
        Singleton<AudioManager>.instance.PlaySfx(_sfxSpinDown); 
		_machineState = State.Stopping;
		_cb = cb;
		_gachaItemtype = gachaItemtype;
	}

	#region Private Methods
	private void Init()
	{
        InitSfx();

		_gachaItems = new List<GachaItem> ();
		for(int i = 0; i < _totalItems; ++i)
		{
			GachaItem gachaItem = Instantiate(_gachaItemPrefab.GetComponent<GachaItem>()) as GachaItem;
			gachaItem.gameObject.transform.parent = gameObject.transform;
			// Items are laid out leftward from the machine's local position, 200 units apart.
			gachaItem.gameObject.transform.localPosition = gameObject.transform.localPosition + new Vector3(i * -_separation, 0);
			gachaItem.SetType();
			gachaItem.SetState(GachaItem.AnimationState.gacha_01, true);
			_gachaItems.Add(gachaItem);
		}

		_machineState = State.Running;
		_velocity = _startVelocity;

        _machineLoopAudioSource = Singleton<AudioManager>.instance.PlayRepeatingSfx(_sfxMachineLoop);
	}

    private void InitSfx()
    {
        _sfxMachineLoop = Resources.Load(ResourcesPath.SfxMachineLoop, typeof(AudioClip)) as AudioClip;
        _sfxSpinDown = Resources.Load(ResourcesPath.SfxSpinDown, typeof(AudioClip)) as AudioClip;
        _sfxBoxImpact = Resources.Load(ResourcesPath.SfxBoxImpact, typeof(AudioClip)) as AudioClip;
    }

	#region State 
	private void RunningState()
	{

	}

	private void StoppingState()
	{
		if (_velocity > _boundaryVelocity)
		{
		    // Speed falls by 1000 per second. It stops falling on the first frame at or below 400
		    // and holds there until the chosen item arrives.
		    _velocity -= _startVelocity * Time.deltaTime;
		}
		else if(_velocity <= _boundaryVelocity)
		{
			if(!_gachaAssigned)
			{
				// This picks the leftmost item (any x below 2000) and forces the requested rarity
				// on it, only once.
				float index = 2000;
				for(int i = 0; i < _totalItems; ++i)
				{
					if(_gachaItems[i].gameObject.transform.localPosition.x < index)
					{
						_gachaAssignedIndex = i;
						index = _gachaItems[i].gameObject.transform.localPosition.x;
					}
				}

				_gachaItems[_gachaAssignedIndex].IsTheGacha = true;
				_gachaItems[_gachaAssignedIndex].SetType(_gachaItemtype);
				_gachaAssigned = true;
			}
			else
			{
				// The row halts on the first frame the chosen item is at x 0 or more.
				if(_gachaItems[_gachaAssignedIndex].gameObject.transform.localPosition.x >= 0)
				{
					_velocity = 0;
					_machineState = State.Stopped;
				}
			}
		}
	}

	private void StoppedState()
	{
		for(int i = 0; i < _totalItems; ++i)
		{
			_gachaItems[i].SetState(GachaItem.AnimationState.gacha_03, false);
		}
		// Each of these states advances on its next frame, so the stop animation is set once and
		// the reveal starts once.
		_machineState = State.DisplayingGacha;

	}

	private void DisplayingGachaState()
	{
		// The state changes before the coroutine starts, so the next frame does not start it
		// again.
		_machineState = State.GachaAnimation;
		StartCoroutine (GachaAnimation());
	}

	private IEnumerator GachaAnimation()
	{
		yield return new WaitForSeconds(2);
		// After two seconds the chosen item moves 50 units toward negative z and plays its final
		// state once; then the impact sound plays and the callback fires.
		_gachaItems[_gachaAssignedIndex].transform.localPosition += new Vector3(0, 0, -50);
		_gachaItems[_gachaAssignedIndex].SetState(GachaItem.AnimationState.gacha_04, false);
		Singleton<AudioManager>.instance.PlaySfx(_sfxBoxImpact);
		_cb ();
	}

	#endregion // State
	
	private void UpdatePosition()
	{
		for(int i = 0; i < _totalItems; ++i)
		{
			// This runs every frame in every state; at velocity zero the items stay in place.
			_gachaItems[i].rigidbody.velocity = new Vector3(_velocity, 0f, 0);
			if(_gachaItems[i].gameObject.transform.localPosition.x > _deltaTeleport)
			{
				// Items past x 1000 wrap to the left, keeping their overshoot (1012 becomes -988),
				// and roll a new random rarity.
				_gachaItems[i].gameObject.transform.localPosition = new Vector3(-_deltaTeleport + (_gachaItems[i].gameObject.transform.localPosition.x - _deltaTeleport), 0, 0);
				_gachaItems[i].SetType();
			}
		}
	}
	#endregion // Private Methods
}

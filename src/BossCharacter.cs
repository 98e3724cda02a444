/*
 * Plays a boss sprite's expression clips from two enums: an expression (State) and a Mood. Start
 * calls StartBossAnim, which resets to Normal and Good and starts a loop that, every two seconds,
 * has a 40% chance to swap between the expressions the mood allows. ChangeMood runs a timed
 * Surprised, Angry, Normal sequence instead. Every write to CurrentState plays the matching clip
 * at once, and every write to ForceState stops all coroutines on this object.
 */
using System;
using System.Collections;


using UnityEngine;

public class BossCharacter : MonoBehaviour 
{
	public enum State : int
	{
		Angry = 0,
		Happy,
		Normal,
		Sad,
		Surprised,
	}
	
	public enum Mood : int
	{
		Good = 0,
		Neutral,
		Bad            
	}

	[SerializeField]
	private tk2dSpriteAnimator _anim;

	[SerializeField]
	protected State _currentState;

	/// <summary>
	/// Clip names are this prefix plus the state name, so Angry plays "BossType0_Angry".
	/// </summary>
	public string _animPrefix = "BossType0_";

	[SerializeField]
	protected Mood _currentMood;
	
	[SerializeField]
	protected bool _forceState = true;
	
	public bool ForceState
	{
		get
		{
			return this._forceState;
		}
		set
		{
			this._forceState = value;
			StopAllCoroutines();
		}
	}
	
	public void StopAnimating()
	{
		_anim.Stop();
	}
	
	void Start () 
	{
		StartBossAnim();
	}
    public void StartBossAnim()
    {
        StopAllCoroutines();
        this.CurrentState = State.Normal;
        _currentMood = Mood.Good;
        // The ForceState setter stops all coroutines, so this line must come before StartCoroutine
        // or the new loop would be killed straight away.
        this.ForceState = false;
        
        StartCoroutine(UpdateStates());
    }

    public State CurrentState
	{
		get
		{
			return this._currentState;
		}
		set
		{
			this._currentState = value;
			ApplyState();
		}
	}
    public void ChangeMood()
    {
        // Neutral is not Bad, so a TransitionMood started here takes its Surprised-then-Angry
        // branch.
        _currentMood = Mood.Neutral;
        StopCoroutine("TransitionMood");
        StartCoroutine(TransitionMood());
    }

	
	private void ApplyState()
	{
        _anim.Play(_animPrefix + _currentState.ToString());
	}
	
	protected IEnumerator TransitionMood()
	{
		// From a Bad mood, only the two-second wait and the reset run. Otherwise the whole
		// sequence takes 1 + 2 = 3 seconds and ends at Good and Normal.
		if(_currentMood != Mood.Bad)
		{
			this.CurrentState = State.Surprised;
			yield return new WaitForSeconds(1.0f);
			_currentMood = Mood.Bad;
			this.CurrentState = State.Angry;
		}
		yield return new WaitForSeconds(2.0f);
		_currentMood = Mood.Good;
		this.CurrentState = State.Normal;
	}
	
	protected virtual void ChangeState()
	{
		// A Good mood toggles Normal and Happy, and a Bad mood toggles Sad and Angry. Neutral, or
		// any other pairing, leaves the state unchanged.
		if(_currentMood == Mood.Good && _currentState == State.Normal)
		{
			this.CurrentState = State.Happy;
		}
		else if(_currentMood == Mood.Good && _currentState == State.Happy)
		{
			this.CurrentState = State.Normal;
		}
		else if(_currentMood == Mood.Bad && _currentState == State.Sad)
		{
			this.CurrentState = State.Angry;
		}
		else if(_currentMood == Mood.Bad && _currentState == State.Angry)
		{
			this.CurrentState = State.Sad;
		}
	}
	
	private IEnumerator UpdateStates()
	{
		while(true)
		{
			if(!_forceState)
			{
				// Integer Range excludes its upper bound, so values 0 to 9 give 4 hits in 10,
				// which is a 40% chance per tick.
				int change = UnityEngine.Random.Range(0, 10);
				if(change < 4)
				{
					ChangeState();
				}
			}
			yield return new WaitForSeconds(2.0f);
		}
	}
}

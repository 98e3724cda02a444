/*
 * Runs a three-phase loading animation behind a black fade: the intro fades the black sprite in
 * while playing Loading_In, then Loading_Loop repeats until IsReady is set and the loop has lasted
 * MINIMUN_LOOP_TIME, then the sprite fades out while Loading_Out plays and IsDone is set. Each
 * Spine animation name is the current State's name, so the enum names must match the animation
 * names. The intro also sets SceneTransitionManager.readyToTransitionOut once the in animation
 * completes.
 */
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using UnityEngine;

public class ThingiesLoadingBehaviour : MonoBehaviour
{
	public enum State
	{
		None,
		Loading_In,
		Loading_Loop,
		Loading_Out,
		Finish
	}

	#region Editor Fields
	[SerializeField]
	private tk2dSpineAnimation _spineAnimation;
	
	[SerializeField]
	private tk2dSprite _blackSprite;

	private const float FADE_DURATION = 1f;
	private const float MINIMUN_LOOP_TIME = 1f;
	#endregion
	
	private State _currentState = State.None;
	
	private bool _isReady;

	private bool _isDone;

	private float _timeElapsed;

	public State CurrentState
	{
		get { return _currentState; }
	}

	public bool IsDone
	{
		get { return _isDone; }
	}

	public bool IsReady
	{
		set { _isReady = value; }
	}

	private void Awake()
	{
		_blackSprite.Alpha = 0.0f;
	}

	private void Start()
	{
		StartCoroutine(IntroCoroutine());
	}

	private void Update()
	{
		if(_currentState == State.Loading_Loop)
		{
			// Only time in the loop phase counts toward the minimum, so time spent in the intro
			// does not shorten the loop.
			_timeElapsed += Time.deltaTime;
		}
	
		// Key A restarts the intro and key S marks the behaviour ready.
		if(Input.GetKeyUp(KeyCode.A))
		{
			Log.Warning("Ready to int");
			StartCoroutine(IntroCoroutine());
		}

		if(Input.GetKeyUp(KeyCode.S))
		{
			Log.Warning("Ready to out");
			_isReady = true;
		}
	}

	public void Destroy()
	{

	}
	
	private IEnumerator IntroCoroutine()
	{
		_currentState = State.Loading_In;

		
		Sequence seq = new Sequence(new SequenceParms().Loops(1, LoopType.Yoyo));
		
		seq.Append(
			HOTween.To(_blackSprite,FADE_DURATION,new TweenParms().Prop("Alpha", 1).Ease(EaseType.Linear))
		);

		seq.Play();

		_spineAnimation.loop = false;
		_spineAnimation.animationSpeed = 1f;
		_spineAnimation.animationName = _currentState.ToString();

		// Waits for the fade first, then for the non-looping in animation to finish, so the phase
		// ends at whichever is later.
		yield return new WaitForSeconds(FADE_DURATION);

		while(!_spineAnimation.state.IsComplete())
		{
			yield return 0;
		}

		StartCoroutine(LoopCoroutine());

		SceneTransitionManager.readyToTransitionOut = true;

		yield break;
	}

	private IEnumerator LoopCoroutine()
	{
		_currentState = State.Loading_Loop;

		_spineAnimation.loop = true;
		_spineAnimation.animationSpeed = 1f;
		_spineAnimation.animationName = _currentState.ToString();
		
		// Both conditions must hold: e.g. ready after 0.4 s of loop still waits until 1 s has
		// passed.
		while(!_isReady || _timeElapsed < MINIMUN_LOOP_TIME)
		{
			yield return 0;
		}
		
		StartCoroutine(OutCoroutine());

		yield break;
	
	}

	private IEnumerator OutCoroutine()
	{
		_currentState = State.Loading_Out;

		Sequence seq = new Sequence(new SequenceParms().Loops(1, LoopType.Yoyo));
		
		seq.Append(
			HOTween.To(_blackSprite,FADE_DURATION,new TweenParms().Prop("Alpha", 0).Ease(EaseType.Linear))
			);

		_spineAnimation.loop = false;
		_spineAnimation.animationSpeed = 1f;
		_spineAnimation.animationName = _currentState.ToString();		

		seq.Play();

		yield return new WaitForSeconds(FADE_DURATION);

		while(!_spineAnimation.state.IsComplete())
		{
			yield return 0;
		}

		// Set only after both the fade-out and the out animation end; the loading popup's hide
		// polls this flag.
		_isDone = true;

		yield break;
	}
}

/*
 * Drives one PvP level node on the map. Init stores the id and applies the visual state.
 * HasToAnimate runs the coroutine matching a level event, so callers can yield until it ends.
 * Visibility and touchability always change together through SetLevelActive, and touch feedback is
 * a short elastic scale tween built on demand.
 */
using UnityEngine;
using Holoville.HOTween;
using System.Collections;

public class LevelPvpBehaviour : MonoBehaviour
{
	public string ID;

	[SerializeField]
	private tk2dSprite _baseImage;
	[SerializeField]
	private tk2dSpriteAnimator _baseAnimation;

	private LevelData.State _state = LevelData.State.Lock;
	private float _targetScale;
	private float _scaleTime = 0.3f;

	public void Init(string id, int score, LevelData.State state, int lvlNum, int lvlMaxScore)
	{
		ID = id;

		_state = state;
		SetState();
	}

	#region Animations

	public void SetAsPreviousLevelToBeAnimated()
	{
		SetLevelActive(true);
		gameObject.transform.localScale = Vector3.one;
	}

	public void SetAsCurrentLevelToBeAnimated()
	{
		SetLevelActive(false);
		gameObject.transform.localScale = Vector3.zero;
	}

	public void SetAsNextLevelToBeAnimated()
	{
	}

	/// <summary>
	/// Each case starts the animation as a nested coroutine and waits for it, so a caller yielding
	/// on this resumes only after the animation finishes; an event with no case finishes at once.
	/// </summary>
	public IEnumerator HasToAnimate(LevelData.LevelEvent anim)
	{
		switch(anim)
		{
		case LevelData.LevelEvent.OnLock:
			yield return StartCoroutine(AnimateOnLock());
			break;
		case LevelData.LevelEvent.OnUnlock:
			yield return StartCoroutine(AnimateOnUnlock());
			break;
		case LevelData.LevelEvent.OnTouch:
			yield return StartCoroutine(AnimateOnTouch());
			break;
		case LevelData.LevelEvent.OnRelease:
			yield return StartCoroutine(AnimateOnTouchRelease());
			break;
		case LevelData.LevelEvent.OnCurrentLevel:
			yield return StartCoroutine(AnimateOnCurrentLevel());
			break;
		case LevelData.LevelEvent.OnComplete:
			yield return StartCoroutine(AnimateOnComplete());
			break;
		}
	}

	private IEnumerator AnimateOnUnlock()
	{
		yield return new WaitForSeconds(0.1f);

		SetLevelActive(true);
		// Speed and time are reset before playing because AnimateOnLock leaves the same clip set
		// to run backwards from its end.
		animation["AnimUI_StagePop"].speed = 1.0f;
		animation["AnimUI_StagePop"].time = 0.0f;
		animation.Play("AnimUI_StagePop");
		while(animation.isPlaying)
		{
			yield return 0;
		}

		yield return 1;
	}

	private IEnumerator AnimateOnTouch()
	{
		// The target must be set before OnTouchSequence, which reads _targetScale when it builds
		// the tween; touch grows the node to 1.25 and release returns it to 1.0.
		_targetScale = 1.25f;
		OnTouchSequence().Play();
		yield return 1;
	}

	private IEnumerator AnimateOnTouchRelease()
	{
		_targetScale = 1.0f;
		OnTouchSequence().Play();
		yield return 1;
	}

	private IEnumerator AnimateOnCurrentLevel()
	{
		_baseAnimation.gameObject.SetActive(true);
		
		
		_baseAnimation.Play();
		
		yield return 1;
	}

	private IEnumerator AnimateOnComplete()
	{
		yield return 1;
	}

	private IEnumerator AnimateOnLock()
	{
		yield return new WaitForSeconds(0.1f);

		// Negative speed starting at the clip length plays the pop clip in reverse, back to its
		// first frame.
		animation["AnimUI_StagePop"].speed = -1.0f;
		animation["AnimUI_StagePop"].time = animation["AnimUI_StagePop"].length;
		animation.Play("AnimUI_StagePop");
		while(animation.isPlaying)
		{
			yield return 0;
		}
		
		yield return 1;
	}

	private Sequence OnTouchSequence()
	{
		SequenceParms seqparms = new SequenceParms();

		Sequence seq = new Sequence(seqparms);
		
		seq.Append( HOTween.To(gameObject.transform, _scaleTime,
		                       new TweenParms().Prop("localScale", Vector3.one * _targetScale)
		                       .Ease(EaseType.EaseOutElastic)));
		return seq;
	}

	#endregion

	private void SetState()
	{
		// Lock and Complete hide the node, while Unlock and CurrentPosition show it; any other
		// state leaves it as it was.
		switch(_state)
		{
		case LevelData.State.Lock:
			SetLevelActive(false);
			break;
		case LevelData.State.Unlock:
			SetLevelActive(true);
			break;
		case LevelData.State.CurrentPosition:
			SetLevelActive(true);
			break;
		case LevelData.State.Complete:
			SetLevelActive(false);
			break;
		}
	}

	private void SetLevelActive(bool onoff)
	{
		// A hidden node also loses its collider, so raycasts stop hitting it.
		_baseImage.renderer.enabled = onoff;
		gameObject.collider.enabled = onoff;
	}

	public enum State
	{
		Lock = 0,
		unlock = 1,
		CurrentPosition = 2,
		Complete = 3,
		CompletePerfect = 4,
	}
}

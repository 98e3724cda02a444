/*
 * Plays the resource icon flights. Each Use coroutine flies icons from a fixed anchor on this
 * camera to a given position, and each Add coroutine flies them from a given position to the
 * anchor. Crystals, food and stamina each have their own animation object and anchor; characters
 * only have an Add flight. Every coroutine blocks UI input while
 * ResourceAnimationBehaviour.DoAnimation runs and unblocks when it ends.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Camera behaviour.
/// </summary>
public class ResourceAnimationCameraBehaviour : MonoBehaviour
{
	[SerializeField]
	private GameObject _crystalAnimationAnchorPoint;
		
	[SerializeField]
	private ResourceAnimationBehaviour _crystalsAnimation;

	[SerializeField]
	private GameObject _foodAnimationAnchorPoint;
	
	[SerializeField]
	private ResourceAnimationBehaviour _foodsAnimation;

	[SerializeField]
	private GameObject _staminaAnimationAnchorPoint;
	
	[SerializeField]
	private ResourceAnimationBehaviour _staminasAnimation;
	
	[SerializeField]
	private GameObject _characterAnimationAnchorPoint;
	
	[SerializeField]
	private ResourceAnimationBehaviour _characterAnimation;
	
	
	private void Start()
	{

	}

	private void Update()
	{

	}
	
	public IEnumerator UseCrystalCoroutine(Vector3 finalPosition, int resourceCount)
	{
		// Input stays blocked for the whole flight. It is released only after the inner animation
		// coroutine finishes.
		UIBlocker.StartBlockingInput();

		// Both positions must be set before DoAnimation starts, because DoAnimation reads them
		// when it begins.
		_crystalsAnimation.InitialPosition = _crystalAnimationAnchorPoint.transform.position;
		_crystalsAnimation.FinalPosition = finalPosition;
		// Yielding on the started coroutine waits until every icon has flown and shrunk away, and
		// only then goes on to unblock input.
		yield return StartCoroutine(_crystalsAnimation.DoAnimation(resourceCount));
		
		UIBlocker.StopBlockingInput();
	}
	
	public IEnumerator AddCrystalCoroutine(Vector3 initialPosition, int resourceCount)
	{
		UIBlocker.StartBlockingInput();

		// The reverse of UseCrystalCoroutine: icons start at the given point and end at the
		// crystal anchor.
		_crystalsAnimation.InitialPosition = initialPosition;
		_crystalsAnimation.FinalPosition = _crystalAnimationAnchorPoint.transform.position;
		yield return StartCoroutine(_crystalsAnimation.DoAnimation(resourceCount));
		
		UIBlocker.StopBlockingInput();
	}

	public IEnumerator UseFoodCoroutine(Vector3 finalPosition, int resourceCount)
	{
		UIBlocker.StartBlockingInput();

		_foodsAnimation.InitialPosition = _foodAnimationAnchorPoint.transform.position;
		_foodsAnimation.FinalPosition = finalPosition;
		yield return StartCoroutine(_foodsAnimation.DoAnimation(resourceCount));
		
		UIBlocker.StopBlockingInput();
	}

	public IEnumerator AddFoodCoroutine(Vector3 initialPosition, int resourceCount)
	{
		UIBlocker.StartBlockingInput();

		_foodsAnimation.InitialPosition = initialPosition;
		_foodsAnimation.FinalPosition = _foodAnimationAnchorPoint.transform.position;
		yield return StartCoroutine(_foodsAnimation.DoAnimation(resourceCount));
		
		UIBlocker.StopBlockingInput();
	}
	
	public IEnumerator UseStaminaCoroutine(Vector3 finalPosition, int resourceCount)
	{
		UIBlocker.StartBlockingInput();

		_staminasAnimation.InitialPosition = _staminaAnimationAnchorPoint.transform.position;
		_staminasAnimation.FinalPosition = finalPosition;
		yield return StartCoroutine(_staminasAnimation.DoAnimation(resourceCount));
		
		UIBlocker.StopBlockingInput();
	}

	public IEnumerator AddStaminaCoroutine(Vector3 initialPosition, int resourceCount)
	{
		UIBlocker.StartBlockingInput();

		_staminasAnimation.InitialPosition = initialPosition;
		_staminasAnimation.FinalPosition = _staminaAnimationAnchorPoint.transform.position;
		yield return StartCoroutine(_staminasAnimation.DoAnimation(resourceCount));
		
		UIBlocker.StopBlockingInput();
	}
	
	/// <summary>
	/// Uses the character animation object and anchor. There is no matching Use flight for
	/// characters.
	/// </summary>
	public IEnumerator AddCharacterCoroutine(Vector3 initialPosition, int resourceCount)
	{
		UIBlocker.StartBlockingInput();
		
		_characterAnimation.InitialPosition = initialPosition;
		_characterAnimation.FinalPosition = _characterAnimationAnchorPoint.transform.position;
		yield return StartCoroutine(_characterAnimation.DoAnimation(resourceCount));
		
		UIBlocker.StopBlockingInput();
	} 
}

using System.Collections;
using UnityEngine;
using Holoville.HOTween;

/// <summary>
/// Behaviour for icons that appear on the scene in certain situations.
/// </summary>
public class ResourceAnimationBehaviour : MonoBehaviour
{
	#region Variables
	/// <summary>
	/// List of resources icon that will appear.
	/// </summary>
	[SerializeField]
	private GameObject[] _resourcesGameObjects;

	/// <summary>
	/// Scale settings: Normal and resize.
	/// </summary>
	private Vector3 _scaleNormal = new Vector3(0.7f, 0.7f, 0.7f);
	private Vector3 _scaleResize = new Vector3(0.08f, 0.08f, 0.08f);

	/// <summary>
	/// Positions that the resource icons will appear/travel to.
	/// </summary>
	private Vector3 _initialPosition = Vector3.zero;
	private Vector3 _finalPosition = Vector3.zero;
	
	/// <summary>
	/// Finish the ResourceAnimationCoroutine.
	/// </summary>
	private bool[] _finishAnimations;
	#endregion

	/// <summary>
	/// Sets the initial position where the resoure icon will appear.
	/// </summary>
	public Vector3 InitialPosition
	{
		set { _initialPosition = value; }
	}

	/// <summary>
	/// Sets the final position where the resoure icon will appear.
	/// </summary>
	public Vector3 FinalPosition
	{
		set { _finalPosition = value; }
	}

	/// <summary>
	/// MonoBehaviour interface.
	/// </summary>
	private void Start()
	{
		EnableResources(false);
	}

	/// <summary>
	/// Visually shows a resource icon appearing from the initial position until the final position (on the HUD).
	/// </summary>
	/// <param name="resourcesNumber">Number of resource icons should appear.</param>
	public IEnumerator DoAnimation(int resourcesNumber)
	{
		_initialPosition.z = 0;
		_finalPosition.z = 0;
		
		if(_resourcesGameObjects.Length == 0)
		{
			Log.Warning("ResourceAnimationBehaviour. DoAnimation method. You need to assign resources object to do the animation.");
			yield break;
		}
		
		// Sized to the whole icon pool, but only the first resourcesNumber entries are waited on
		// below.
		_finishAnimations = new bool[_resourcesGameObjects.Length];
		int count = 0;
		
		// At most as many icons as the array holds are animated, and each one is launched 0.2 s
		// after the previous one.
		for(int i = 0; i < _resourcesGameObjects.Length && i < resourcesNumber; ++i)
		{
			_resourcesGameObjects[i].transform.localScale = _scaleNormal;
			_finishAnimations[i] = false;
				
			_resourcesGameObjects[i].transform.position = _initialPosition;
			_resourcesGameObjects[i].SetActive(true);
				
			SequenceParms sequenceParms = new SequenceParms().OnComplete(delegate
			{
				// Uses the shared completion counter rather than i, so icons are shrunk in the
				// order their moves finish; with equal 0.5 s tweens that matches launch order.
				CompleteAnimation(_resourcesGameObjects[count], count);
				++count;
			});
			
			Sequence _seq = new Sequence(sequenceParms);
			_seq.Append(HOTween.To(_resourcesGameObjects[i].transform, 0.5f, new TweenParms()
				.Prop("position", _finalPosition)
				.Ease(EaseType.Linear)));
			
			_seq.Play();
			
			yield return new WaitForSeconds(0.2f);
		}
		
		//wait until all animations are done
		for(int i = 0; i < _finishAnimations.Length && i < resourcesNumber; ++i)
		{
			while(_finishAnimations[i] == false)
			{
				yield return 0;
			}
		}
		
		yield return 1;
	}
	
	/// <summary>
	/// Shrinks the animated resource icon while it is disappearing.
	/// </summary>
	/// <param name='gameObject'>Resource icon.</param>
	private void CompleteAnimation(GameObject gameObject, int count)
	{
		StartCoroutine(CompleteAnimationCoroutine(gameObject, count));
	}

	private IEnumerator CompleteAnimationCoroutine(GameObject gameObject, int count)
	{
		SequenceParms sequenceParms = new SequenceParms().OnComplete(delegate
		{
			gameObject.SetActive(false);		
			_finishAnimations[count] = true;	
		});
			
		Sequence _seq = new Sequence(sequenceParms);
		
		// Shrink to zero over 0.1 s; the icon is then deactivated and its finish flag set.
		_seq.Append(HOTween.To(gameObject.transform, 0.1f, new TweenParms()
			.Prop("localScale", Vector3.zero)
			.Ease(EaseType.Linear)));
		
		// The shrink starts 0.05 s after the move ends.
		yield return new WaitForSeconds(0.05f);
		
		_seq.Play();
	}
	
	private void EnableResources(bool enabled)
	{
		for(int i = 0; i < _resourcesGameObjects.Length; ++i)
		{
			_resourcesGameObjects[i].SetActive(enabled);
		}
	}
}

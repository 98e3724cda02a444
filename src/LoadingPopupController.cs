/*
 * Drives one loading overlay: on Awake it fades its sprites in and registers with
 * LoadingPopupManager, destroying itself if registration is refused. Init records the loading type
 * and instantiates the matching animation prefab under the loading object, except for invisible,
 * which adds none. Destroy(Action) runs the hide sequence for that type, either waiting for the
 * thingies animation or fading sprites out, resumes input blocking after puzzleToBattle, then
 * calls the callback and destroys the game object.
 */
using System;
using System.Collections;
using Holoville.HOTween;
using UnityEngine;

public class LoadingPopupController : MonoBehaviour 
{
	#region Editor Fields

	[SerializeField]
	private GameObject _barContiner;

	[SerializeField]
	private GameObject _barSprite;

	[SerializeField]
	private GameObject _loadingSprite;

	[SerializeField]
	private tk2dTextMesh _textLabel;

	[SerializeField]
	private tk2dTextMesh _tipLabel;

	[SerializeField]
	private BoxCollider _overlay;

	[SerializeField]
	private GameObject _loadingObject;

	[SerializeField]
	private Transform _transparentLoadingPrefab;

	[SerializeField]
	private Transform _puzzleToBattleLoadingPrefab;

	[SerializeField]
	private Transform _thingiesLoadingPrefab;

	[SerializeField]
	private Transform _titleLoadingPrefab;

	#endregion

	/// <summary>
	/// Private static and assigned nowhere else in this class, so every instance uses a 1-second
	/// fade and always fades in.
	/// </summary>
	private static float _animationTime = 1f;
	private static bool _fadeIn = true;
	
	//PRIVATE
	private LoadingPopupManager.LoadingType _loadingType;
	/// <summary>
	/// Set by Init; if Destroy runs without Init, hiding skips every type-specific step and only
	/// removes text and the object.
	/// </summary>
	private bool created = false;
	//CoRutine
	private Sequence _seqShow;
	private Sequence _seqHide;

	private void Awake()
	{
		if (_fadeIn)
			StartCoroutine(ShowCoroutine());
		
		_barContiner.SetChildrenActiveRecursively(false);
		
		if (!LoadingPopupManager.RegisterLoadingPopupController(this))
			Destroy(this.gameObject);
	}

	public void Destroy(Action destroyCallback)
	{
		StartCoroutine(HideCoroutine(destroyCallback));
	}

	public void Init(LoadingPopupManager.LoadingType loadingType)
	{
		created = true;
		_loadingType = loadingType;

		Transform obj;
		Transform objPrefab;
		
		switch(loadingType)
		{
			case LoadingPopupManager.LoadingType.transparent:
				objPrefab = _transparentLoadingPrefab;
				break;
			case LoadingPopupManager.LoadingType.puzzleToBattle:
				// puzzleToBattle turns off the overlay collider and pauses UI input blocking;
				// HideCoroutine resumes blocking for this type after its fade.
				_overlay.enabled = false;
				UIBlocker.PauseBlockingInput();
				objPrefab = _puzzleToBattleLoadingPrefab;
				break;	
			case LoadingPopupManager.LoadingType.thingies:
				objPrefab = _thingiesLoadingPrefab;
				break;
			case LoadingPopupManager.LoadingType.title:
				objPrefab = _titleLoadingPrefab;
				break;
			case LoadingPopupManager.LoadingType.invisible:
				// Returns before any prefab is instantiated.
				return;
			default:
				objPrefab = _thingiesLoadingPrefab;
				break;
		}
		
		obj = Instantiate(objPrefab) as Transform;
		obj.parent = _loadingObject.transform;
		// Local position and scale are copied from the prefab after reparenting so the child keeps
		// its authored placement under _loadingObject.
		obj.localPosition = new Vector3(objPrefab.localPosition.x, objPrefab.localPosition.y, objPrefab.localPosition.z);
		obj.localScale = objPrefab.localScale;
	}

	private IEnumerator ShowCoroutine()
	{
		_seqShow = new Sequence();
		foreach(tk2dBaseSprite sprite in GetComponentsInChildren<tk2dBaseSprite>()){
			// Every fade is inserted at time 0, so all sprites reach full alpha together over
			// _animationTime.
			_seqShow.Insert(0, HOTween.To(sprite, _animationTime, "Alpha", 1));
		}
		_seqShow.Play();
		yield return StartCoroutine(_seqShow.WaitForCompletion());
	}

	private IEnumerator HideCoroutine(Action destroyCallback)
	{
		// Text meshes are removed at once instead of faded.
		foreach(tk2dTextMesh text in GetComponentsInChildren<tk2dTextMesh>())
			Destroy(text.gameObject);

		if(created && _loadingType != LoadingPopupManager.LoadingType.transparent)
		{
			if(_loadingType == LoadingPopupManager.LoadingType.thingies)
			{
				// The thingies behaviour is told it may play its out phase, and hiding waits until
				// it reports done.
				ThingiesLoadingBehaviour thingiesLoadingBehaviour = _loadingObject.GetComponentInChildren<ThingiesLoadingBehaviour>();
				thingiesLoadingBehaviour.IsReady = true;
				while(!thingiesLoadingBehaviour.IsDone)
				{
					yield return 0;
				}
			}
			else if(_loadingType != LoadingPopupManager.LoadingType.invisible)
			{
				_barContiner.SetChildrenActiveRecursively(false);

				// Killing the show sequence and each sprite's tweens first keeps an unfinished
				// fade-in from running against the fade-out.
				if(_seqShow != null)
					_seqShow.Kill();

				_seqHide = new Sequence();
				foreach(tk2dBaseSprite sprite in GetComponentsInChildren<tk2dBaseSprite>())
				{
					HOTween.Kill(sprite);
					_seqHide.Insert(0, HOTween.To(sprite, _animationTime, "Alpha", 0));
				}
				_seqHide.Play();
				yield return StartCoroutine(_seqHide.WaitForCompletion());
			}

			if(_loadingType == LoadingPopupManager.LoadingType.puzzleToBattle)
			{
				UIBlocker.ContinueBlockingInput();
			}
		}
		
		// The callback runs before the object is destroyed.
		if(destroyCallback != null)
			destroyCallback();
		
		Destroy(gameObject);
	}
}

/*
 * Runs the gacha popup: it fades in its sprites, slides in the panel, stops the spinning machine
 * on the drawn character's rarity, then flashes, fades out and closes. Start loads the character
 * definition alongside the fade-in, calls the model's init callback and runs the panel intro.
 * StopMachine passes the character's rarity and EndAnimationCallBack to GachaMachine, which calls
 * back after its reveal. GachaMachineCallback then runs the flash, the fade-out, the finish
 * callback and the close, in that order. When the tutorial is unfinished, its step is flagged at
 * the end of the intro, on stopping and on destroy.
 */
using UnityEngine;
using System.Collections;
using System;
using Holoville.HOTween;

public class GachaAnimationController : PopupController 
{
	/// <summary>
	/// definitionId names the character to look up. initCallback runs after the fade-in, and
	/// finishCallback runs after the fade-out, just before closing.
	/// </summary>
	public class Model : PopupDataModel
	{
		public string definitionId;
		public Action initCallback = null;
		public Action finishCallback = null;
	}

	static float _animationTime = .25f; // TIME in s

	[SerializeField] private GameObject 		_gachaPanel = null;
	[SerializeField] private GachaMachine 		_gachaMachine = null;
	[SerializeField] private tk2dSprite 		_whiteFlash = null;
	[SerializeField] private GameObject 		_background = null;
	[SerializeField] private GameObject			_backgroundColor = null;
	[SerializeField] private tk2dCamera 		_camera = null;
	[SerializeField] private GameObject 		_gachaButton = null;
	[SerializeField] private BlackLayer 		_blackLayer = null;
	[SerializeField] private GameObject 		_tutorialArrow = null;

	protected override void Awake() 
	{
		InitSfx();
		// The flash starts invisible and inactive; WhiteFlashSequence activates it and raises its
		// alpha.
		_whiteFlash.Alpha = 0f;
		_whiteFlash.gameObject.SetActive(false);
		base.Awake ();
	}

	protected override IEnumerator Start()
	{
		base.Start ();
		_localModel = model as Model;

		// Configure is not awaited, so the character lookup overlaps the fade-in; only StopMachine
		// later reads _characterDm.
		StartCoroutine(Configure());

		_gachaMachine.gameObject.SetActive(true);
		_gachaPanel.gameObject.SetActive(true);
		_background.gameObject.SetActive(true);
		_backgroundColor.gameObject.SetActive(true);

		yield return StartCoroutine(ShowCoroutine());

		_localModel.initCallback();

		yield return StartCoroutine(IntroPanel());

		if(!TutorialState.IsDone) TutorialState.FinishStep = true;
	}

	protected void EndAnimationCallBack()
	{
		StartCoroutine(GachaMachineCallback());
	}

	protected IEnumerator GachaMachineCallback()
	{
		// A one second pause keeps the machine's reveal on screen before the flash covers it.
		yield return new WaitForSeconds(1);

		yield return StartCoroutine(WhiteFlashSequence());

		yield return StartCoroutine(HideCoroutine());

		if(_localModel.finishCallback != null)
		{
			_localModel.finishCallback();
		}

		OnCloseButton();

		yield return 1;
	}

	#region Private Methods 
	protected IEnumerator Configure()
	{
		// The response delegate captures this flag and the loop below polls it each frame. The
		// coroutine ends at once when the character is cached, or on the frame after the response
		// arrives.
		bool hasCharacter = false;

		string characterId = _localModel.definitionId;
		if(CacheManager.characterDM.ContainsKey(characterId))
		{
			_characterDm = CacheManager.characterDM[characterId];
			hasCharacter = true;
		}
		else
		{
			DataModelQueue.GetSingle<CharacterDataModel>(characterId, delegate(CharacterDataModel response)
			{ 
				// The response is cached under its own id only if that key is absent, so Add never
				// meets a duplicate key.
				if(!CacheManager.characterDM.ContainsKey(response.id))
				{
					CacheManager.characterDM.Add(response.id, response);
				}
				
				_characterDm = response;
				hasCharacter = true;
			});
		}

		while(!hasCharacter)
		{
			yield return 0;
		}
	}

	private IEnumerator ShowCoroutine()
	{
		Sequence seq = new Sequence();

		// Every child sprite fades to full alpha together over 0.25 s, with all tweens starting at
		// time zero.
		tk2dSprite[] sprites = GetComponentsInChildren<tk2dSprite>();
		foreach(tk2dSprite sprite in sprites)
		{
			seq.Insert(0f, HOTween.To(sprite, _animationTime, "Alpha", 1));
		}
		
		seq.Play();
		yield return StartCoroutine(seq.WaitForCompletion());
	}

	private IEnumerator HideCoroutine()
	{
		Sequence seq = new Sequence();
		
		tk2dSprite[] sprites = GetComponentsInChildren<tk2dSprite>();
		foreach(tk2dSprite sprite in sprites)
		{
			// Tweens still running on a sprite are killed first so they cannot fight the fade-out.
			HOTween.Kill(sprite);
			seq.Insert(0f, HOTween.To(sprite, _animationTime, "Alpha", 0));
		}

		tk2dTextMesh[] texts = GetComponentsInChildren<tk2dTextMesh>();
		foreach (tk2dTextMesh text in texts)
		{
			// Text meshes are destroyed immediately instead of being faded.
			Destroy(text.gameObject);
		}
		
		seq.Play();
		yield return StartCoroutine(seq.WaitForCompletion());
	}

	private void InitSfx()
	{
		_sfxTada = Resources.Load(ResourcesPath.SfxTaDa, typeof(AudioClip)) as AudioClip;
	}

	private void StopMachine()
	{
		// The guard means the machine receives a rarity and callback only once.
		if(!_isStopped)
		{
			if(!TutorialState.IsDone) TutorialState.FinishStep = true;
			// This relies on Configure having already filled _characterDm.
			_gachaMachine.StopMachine(_characterDm.rarity, EndAnimationCallBack);
			_isStopped = true;
		}
	}

	protected override void OnDestroy()
	{
		if(!TutorialState.IsDone) TutorialState.FinishStep = true;

		base.OnDestroy();
		
		if(!_isDestroyed)
		{
			_isDestroyed = true;
		}
	}
	#endregion // Private Methods 

	#region Animations
	private IEnumerator IntroPanel()
	{
		yield return new WaitForSeconds(2);

		float duration = 0.15F;
		// After two seconds the panel moves to local y 0 over 0.15 s with linear easing, keeping
		// its x and z.
		Vector3 endPos = new Vector3(_gachaPanel.transform.localPosition.x, 0f, _gachaPanel.transform.localPosition.z);
		
		Sequence seq = new Sequence(new SequenceParms().Loops(1, LoopType.Yoyo));
		seq.Append	(HOTween.To(_gachaPanel.transform, duration, new TweenParms().Prop("localPosition", endPos).Ease(EaseType.Linear)));
		seq.Play();

		yield return 0;
	}

	private IEnumerator WhiteFlashSequence()
	{
		float duration = 0.3F;
		Vector3 endPos = new Vector3(_gachaPanel.transform.localPosition.x, -400f, _gachaPanel.transform.localPosition.z);
		
		Sequence seq = new Sequence(new SequenceParms().Loops(1, LoopType.Yoyo));
		
		_whiteFlash.gameObject.SetActive(true);
		
		_whiteFlash.gameObject.transform.position = new Vector3(0f,0f,-250f);
		
		// Flash alpha to 1, camera zoom to 1.5 and the panel down to y -400 all run together over
		// 0.3 s.
		seq.Append	(HOTween.To(_whiteFlash, 		duration, new TweenParms().Prop("Alpha", 1).Ease(EaseType.Linear)));
		seq.Insert	(0f, HOTween.To(_camera, 		duration, new TweenParms().Prop("ZoomFactor", 1.5f).Ease(EaseType.Linear)));
		seq.Insert	(0f, HOTween.To(_gachaPanel.transform, duration, new TweenParms().Prop("localPosition", endPos).Ease(EaseType.Linear)));
		
		seq.Play	();
		
		yield return StartCoroutine(seq.WaitForCompletion());

		// With the flash opaque, the machine, panel and backgrounds are hidden behind it and the
		// tada sound plays. HideCoroutine later fades the flash out along with the other sprites.
		_gachaMachine.gameObject.SetActive(false);
		_gachaPanel.gameObject.SetActive(false);
		_background.gameObject.SetActive(false);
		_backgroundColor.gameObject.SetActive(false);
		Singleton<AudioManager>.instance.PlaySfx(_sfxTada);

		yield return 0;
	}
	#endregion // Animations

	#region BlackLayer
	public void EnableBlackLayer()
	{
		StartCoroutine(InstantiateBlackscreenCoroutine());
	}
	
	public void DisableBlackLayer()
	{
		StartCoroutine(DisableBlackLayerCoroutine());
	}
	
	public IEnumerator InstantiateBlackscreenCoroutine()
	{
		// The black layer is parented to this popup on layer 14 and placed 20 units lower in z
		// than the popup.
		_blayerInstance = (BlackLayer)Instantiate(_blackLayer);
		_blayerInstance.transform.parent = gameObject.transform;
		_blayerInstance.gameObject.layer = 14;
		
		_blayerInstance.transform.position = new Vector3(0f, 0f, gameObject.transform.position.z - 20);
		yield return StartCoroutine(_blayerInstance.ShowLayerCoroutine());

		var pos = _gachaButton.transform.position;
		// Once the layer is shown, the button moves 115 units toward negative z. The tutorial
		// arrow is then created as the button's child, so it follows the button.
		_gachaButton.transform.position = new Vector3(pos.x, pos.y, pos.z - 115);

		_arrowInstance = (GameObject)Instantiate(_tutorialArrow);
		_arrowInstance.gameObject.layer = 14;
		_arrowInstance.transform.parent = _gachaButton.transform;
		_arrowInstance.transform.Rotate(0,0,289);
		_arrowInstance.transform.localPosition = new Vector3(pos.x, pos.y+150, pos.z);
	}
	
	public IEnumerator DisableBlackLayerCoroutine()
	{
		// Each instance is null-checked, so this can run even if EnableBlackLayer never did.
		if(_arrowInstance != null)
		{
			Destroy(_arrowInstance);
		}

		if(_blayerInstance != null)
		{
			yield return StartCoroutine(_blayerInstance.HideLayerCoroutine());
		}
	}
	#endregion // BlackLayer

	private bool 					_isDestroyed = false;
	private bool 					_isStopped = false;
	private Model 					_localModel = null;
	private CharacterDataModel    	_characterDm;
	private AudioClip 				_sfxTada;
	private BlackLayer              _blayerInstance;
	private GameObject              _arrowInstance;
}

/*
 * Base behaviour for popups. Awake takes the current popup data model from PopupManager, or builds
 * a default one, then fills the title, message and button labels, can create a dimming overlay,
 * and starts the open transition. The open and close transitions fade every child sprite with
 * HOTween or, when the object has an Animation component, play that clip forward or in reverse.
 * The buttons hand the model to PopupManager.DestroyPopup. Dispose runs the close transition,
 * destroys the object and reports the model as disposed.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Holoville.HOTween;

public class PopupController : MonoBehaviour {

	/// <summary>
	/// Seconds for the open fade; the overlay fade during closing also uses this value.
	/// </summary>
	private const float OPEN_TRANSITION_TIME = 0.3f;
	private const float CLOSE_TRANSITION_TIME = 0.3f;
	private const int BASIC_DEPTH = 3;
	/// <summary>
	/// The popup's z is -(100 + id * 70), e.g. id 2 sits at -240 and its overlay at -239.95,
	/// slightly behind it.
	/// </summary>
	private const int BASE_POSITION_CONSTANT = 100;
	private const int DEPTH_DELTA_CONSTANT = 70;

	[SerializeField] private bool _setDefaultSounds = true;

	[SerializeField] private tk2dTextMesh _title;
	[SerializeField] private tk2dTextMesh _message;

	[SerializeField] private GameObject _leftButton;
	[SerializeField] private tk2dTextMesh _leftLabel;

	[SerializeField] private GameObject _rightButton;
	[SerializeField] private tk2dTextMesh _rightLabel;

	[SerializeField] private AudioClip _openSound;
	[SerializeField] private AudioClip _closeSound;

	[SerializeField] protected List<UIButton> _buttons;

	[SerializeField] protected GameObject _closeButton;

	/// <summary>
	/// When PopupManager has no open popup, a default model with id 1 and no fades is used, and
	/// this controller is not registered.
	/// </summary>
	protected PopupDataModel model;

	/// <summary>
	/// Set once the open transition ends; Start and CloseCoroutine wait on it, so closing never
	/// overlaps opening.
	/// </summary>
	protected bool _transitionInReady;
	protected bool _transitionOutReady;

	protected Animation _fadeInAnimation;

	private GameObject overlay;

	/// <summary>
	/// OnUIOpenReady fires one frame after the open transition ends, and OnUICloseReady one frame
	/// after the close transition; either may be null.
	/// </summary>
	public Action OnUIOpenReady;
	public Action OnUICloseReady;

	public bool isFadeAnimationRunning = false;

	protected virtual void Awake()
	{
		_fadeInAnimation = GetComponent<Animation>();

		// Buttons found among the children are appended to any assigned in the inspector, so a
		// button listed in both places appears twice.
		foreach (var button in GetComponentsInChildren<UIButton>())
		{
			_buttons.Add(button);
		}

        //gets current popup data model
		if (PopupManager.PopupCount != 0)
		{
			model = PopupManager.CurrentPopupDM;
		}

		if(model==null){
			model = new PopupDataModel ();
			model.id = 1; // base level
			model.fadeInAnimation = false;
			model.fadeOutAnimation = false;
		}
		else
		{
			//register popup controller
			PopupManager.RegisterPopupController(this);
		}

		CreateOverlay();

		// Sprites start transparent so the fade-in tween can raise them; with an Animation
		// component, the clip controls visibility instead.
		if (model.fadeInAnimation && _fadeInAnimation == null)
		{
			foreach (var sprite in GetComponentsInChildren<tk2dBaseSprite>())
			{
				sprite.Alpha = 0f;
			}
		}

		if (_setDefaultSounds)
		{
			if (_openSound == null)
			{
				_openSound = (AudioClip) Resources.Load(ResourcesPath.SfxOpenPopup, typeof(AudioClip));
			}

			if (_closeSound == null)
			{
				_closeSound = (AudioClip) Resources.Load(ResourcesPath.SfxClosePopup, typeof(AudioClip));
			}
		}

		if (_title != null)
		{
			_title.text = model.title != null ? model.title : string.Empty;
			_title.Commit();
		}
		if (_message != null)
		{
			_message.text = model.message != null ? model.message : string.Empty;
			_message.Commit();
		}
		if (_leftLabel != null)
		{
			_leftLabel.text = model.leftLabel != null ? model.leftLabel : string.Empty;
			_leftLabel.Commit();
		}
		if (_rightLabel != null)
		{
			_rightLabel.text = model.rightLabel != null ? model.rightLabel : string.Empty;
			_rightLabel.Commit();
		}
		// With no left label, the left button is hidden and the right button is centred on x; this
		// requires _rightButton to be assigned.
		if (_leftButton != null && string.IsNullOrEmpty(model.leftLabel))
		{
			_leftButton.SetActive(false);
			_rightButton.transform.localPosition = new Vector3(0, _rightButton.transform.localPosition.y, _rightButton.transform.localPosition.z);
		}

		if (_closeButton != null)
		{
			_closeButton.SetChildrenActiveRecursively(model.enableCloseButton);
		}

        //plays transition in animation
		StartCoroutine(OpenCoroutine());

		// By this point the open coroutine has already run up to its first yield.
		AdjustCameraAndPosition();
	}

	protected virtual IEnumerator Start()
	{
		// Subclasses that override Start can yield on base.Start() to wait until the open
		// transition finishes.
		while (!_transitionInReady)		{
			yield return 0;
		}
		yield return 1;
	}

	protected virtual void Update()
	{
		//back button
		if (UIBlocker.IsBlockingInput() || LoadingPopupManager.Displayed || model != PopupManager.CurrentPopupDM || !model.enableBackButton || ButtonManager.instance.ButtonPress)
			return;

		if(!TutorialState.IsDone)
			return;
		
		// In Unity, Escape also reports the Android back key; it is handled only for the topmost
		// popup whose model enables the back button, when input is not blocked and the tutorial is
		// done.
		if (Input.GetKeyDown(KeyCode.Escape)) {
			OnBackButton ();
		}
	}

	private void CreateOverlay()
	{
		// Without an overlay the field stays null, so every other use of overlay is also guarded
		// by enableOverlay.
		if (!model.enableOverlay) return;

		overlay = (GameObject)Instantiate(Resources.Load("VisibleOverlay", typeof(GameObject)));
		overlay.transform.localPosition = new Vector3(0, 0, -((BASE_POSITION_CONSTANT + ((model.id * DEPTH_DELTA_CONSTANT)) - 0.05f)));
		overlay.layer = this.gameObject.layer;
	}

	public virtual void OnBackButton()
	{
		OnCloseButton();
	}

	public void EnableButtons()
	{
		foreach (var button in _buttons)
		{
			button.enabled = true;
		}
	}

	public void DisableButtons()
	{
		foreach (var button in _buttons)
		{
			button.enabled = false;
		}
	}

	public virtual void OnLeftButton()
	{	
		// Ignores presses while the left button is hidden, e.g. when no left label was given.
		if (!_leftButton.activeInHierarchy) return;
		PopupManager.DestroyPopup(model);
		if (model.leftAction != null)
		{
			model.leftAction();
		}
	}

	public virtual void OnRightButton()
	{
		PopupManager.DestroyPopup(model);
		if (model.rightAction != null)
		{
			model.rightAction();
		}
	}

	public virtual void OnCloseButton()
	{
		// Destroy goes before callback because it can instantiate a new
        // popup and cause 'OnDestroy' to be called after the new one is shown
		PopupManager.DestroyPopup(model);
		if (model.leftAction != null)
		{
			model.leftAction();
		}
	}

	protected virtual void AdjustCameraAndPosition()
	{
        // Subclasses can override this to position themselves differently; the base sets x and y
        // to zero and takes depth from the model id.
        transform.localPosition = new Vector3(0, 0, -(BASE_POSITION_CONSTANT + (model.id * DEPTH_DELTA_CONSTANT)));
	}

    //destroys popup after transition out animation is complete
	public virtual void Dispose()
	{
		StartCoroutine(DisposeCoroutine());
	}

	private IEnumerator DisposeCoroutine()
	{
		yield return StartCoroutine(CloseCoroutine());

		// Unity's null check skips Destroy when the object was already destroyed during the close
		// transition.
		if (gameObject != null) Destroy(gameObject);

		PopupManager.RegisterPopupDisposed(model);
	}

	protected virtual IEnumerator OpenCoroutine(bool finishTransition = true)
	{
		if (model.playOpenSound)
		{
			AudioManager.instance.PlaySfx(_openSound);
		}

		isFadeAnimationRunning = true;

		// Without fadeInAnimation the fades are skipped and _transitionInReady is set in the same
		// frame.
		if (model.fadeInAnimation)
		{
			Sequence overlaySeq = new Sequence ();
			if (model.enableOverlay)
			{

				var overlaySprite = overlay.GetComponent<tk2dTiledSprite>();
				HOTween.Kill(overlaySprite);
				overlaySeq.Insert(0f, HOTween.To(overlaySprite, OPEN_TRANSITION_TIME, "Alpha", 1));
				overlaySeq.Play();

			}
			
			if (_fadeInAnimation == null)
			{
				var hasSprites = false;

				var seq = new Sequence ();

				foreach (var baseSprite in GetComponentsInChildren<tk2dBaseSprite>())
				{
					hasSprites = true;
					HOTween.Kill(baseSprite);
					seq.Insert(0f, HOTween.To(baseSprite, OPEN_TRANSITION_TIME, "Alpha", 1));
				}
				
				if (hasSprites)
				{
                    //play open popup sequence
					seq.Play();
					// Text meshes are not tweened, so they are switched on only after the sprites
					// have faded in for the full open time.
					yield return new WaitForSeconds(OPEN_TRANSITION_TIME);
                    
					foreach (var textMesh in GetComponentsInChildren<tk2dTextMesh>())
					{
						textMesh.gameObject.SetActive(true);
					}
					
					while (!seq.isComplete)
					{
						yield return 0;
					}					
				}
			}
			else
			{
				_fadeInAnimation.Play();
				while (_fadeInAnimation.isPlaying)
				{
					yield return 0;
				}
			}
			if (model.enableOverlay)
			{
				while (!overlaySeq.isComplete)
				{
					yield return 0;
				}
			}
		}

		// Subclasses can pass false to run the visuals and set _transitionInReady themselves
		// later.
		if (finishTransition)
		{
			_transitionInReady = true;
		}

		yield return 1;

		if (OnUIOpenReady != null)
			OnUIOpenReady ();

		isFadeAnimationRunning = false;
	}

	protected virtual IEnumerator CloseCoroutine()
	{
		if (model.playCloseSound)
		{
			AudioManager.instance.PlaySfx(_closeSound);
		}

		isFadeAnimationRunning = true;

        //while open transition hasn't finished, wait
		while (!_transitionInReady)
		{
			yield return 0;
		}
		
		if (model.fadeOutAnimation)
		{
			Sequence overlaySeq = new Sequence ();
			if (model.enableOverlay)
			{
				var overlaySprite = overlay.GetComponent<tk2dTiledSprite>();
				HOTween.Kill(overlaySprite);
				overlaySeq.Insert(0f, HOTween.To(overlaySprite, OPEN_TRANSITION_TIME, "Alpha", 0));
				overlaySeq.Play();
			}
			
			if (_fadeInAnimation == null)
			{
				bool hasSprites = false;
				// Text is hidden at once because it is not faded with the sprites; any text mesh
				// also counts toward hasSprites.
				foreach (var textMesh in GetComponentsInChildren<tk2dTextMesh>())
				{
					hasSprites = true;
					textMesh.gameObject.SetActive(false);
				}

				Sequence seq = new Sequence ();			
				foreach (var baseSprite in GetComponentsInChildren<tk2dBaseSprite>())
				{
					hasSprites = true;
					HOTween.Kill(baseSprite);
					seq.Insert(0f, HOTween.To(baseSprite, CLOSE_TRANSITION_TIME, "Alpha", 0));
				}

				if (hasSprites)
				{
					seq.Play();
					yield return new WaitForSeconds(CLOSE_TRANSITION_TIME);
					
					while (!seq.isComplete)
					{
						yield return 0;
					}
					_transitionOutReady = true;
				}
			}
			else
			{
				// Plays the open clip backwards from its end, so the close mirrors the open; the
				// clip must be named AnimUI_PopupIn.
				_fadeInAnimation.animation["AnimUI_PopupIn"].speed = -1;
				_fadeInAnimation.animation["AnimUI_PopupIn"].time = _fadeInAnimation.animation["AnimUI_PopupIn"].length;
				
				_fadeInAnimation.Play();
				while (_fadeInAnimation.isPlaying)
				{
					yield return 0;
				}
			}
			if (model.enableOverlay)
			{
				while (!overlaySeq.isComplete)
				{
					yield return 0;
				}
			}
		}
		yield return 1;

		if (OnUICloseReady != null)
			OnUICloseReady();

		isFadeAnimationRunning = false;
	}

	protected virtual void OnDestroy()
	{
		// The overlay was instantiated as its own root object, so it must be destroyed separately
		// from the popup.
		if (model.enableOverlay)
		{
			Destroy(overlay);
		}
	}

	private IEnumerator DestroyAfterSeconds(float time)
	{
		yield return new WaitForSeconds(time);
		PopupManager.DestroyPopup(model);
	}
}

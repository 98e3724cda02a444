/*
 * Popup that runs the tutorial steps of one scene through a SecretaryDialogueController. Configure
 * reads the current step from TutorialState, rebuilds the dialogue only when its position changes
 * and starts typing. Update watches TutorialState flags to show the tap icon or close the step.
 * Closing either ends the popup on the last step of the scene or calls the model's finishCB;
 * OnDestroy also calls finishCB once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TutorialDialoguePopUpController : PopupController
{
	private const float WAIT_FOR_CLOSE = 2.0f;

	public class Model : PopupDataModel
	{
		public System.Action finishCB;
	}
	
	[SerializeField]
	private Collider _overlayCollider;
	[SerializeField]
	private Transform _dialoguePrefab;
	[SerializeField]
	private GameObject _dialoguePositionTop;
	[SerializeField]
	private GameObject _dialoguePositionMiddle;
    [SerializeField]
    private GameObject _dialoguePositionBotton;
    [SerializeField]
    private UIButton _skipButton;
	
	private bool _start = false;
	private bool _disableSkipButton = false;
    private bool _isDestroyed = false;
	
	private Model _localModel;
	private string _stepSecretaryMessage = string.Empty;
	private string _stepSecretaryAnimation = string.Empty;
	private bool _closeButtonPress = false;
	private bool _waitForTap = false;
	
	private TutorialState.StepType _stepType = TutorialState.StepType.None;
	private TutorialState.DialoguePosition _dialoguePosition = TutorialState.DialoguePosition.New;
	
	private SceneTransitionManager.Scene _stepScene;
	
	private SecretaryDialogueController _secretaryDialogueController;
	
	protected override IEnumerator Start()
	{	
		_localModel = model as Model;
		
		Configure ();
		
		_start = true;
		yield return StartCoroutine (base.Start());		
	}
    
	protected override void Update()
    {
        base.Update();
        
		if (_start)
		{
			// Once a dialogue step finishes typing, the tap icon is shown a single time;
			// _waitForTap blocks repeats until OnCloseButton clears it.
			if (_stepType == TutorialState.StepType.Dialogue && TutorialState.FinishShowDialogue && _waitForTap == false)
			{
				_waitForTap = true;
				_secretaryDialogueController.TapIcon.SetActive(true);
			}
			
			// An Action step finishes at once: it becomes None and raises FinishStep, which the
			// next check then handles in the same frame.
			if (_stepType == TutorialState.StepType.Action)
			{
				_stepType = TutorialState.StepType.None;
				TutorialState.FinishStep = true;
			}
	
			if (TutorialState.FinishStep &&
				_stepType != TutorialState.StepType.Dialogue &&
				_closeButtonPress == false)
			{
				TutorialState.FinishStep = false;
				OnCloseButton();
			}
		}
    }
	
	public void Configure ()
	{
		// if tutorial is skippable then enabled
        bool enableSkip = AppConfig.currentEnvironmentType == AppConfig.EnvironmentType.Production ? false : !AppConfig.disableSkipTutorialButton;
      
        _skipButton.gameObject.SetActive(enableSkip);
        
		TutorialState.DialoguePosition localDialogPosition = _dialoguePosition;
		
		_stepSecretaryMessage = TutorialState.CurrentStepText;
		_stepSecretaryAnimation = TutorialState.CurrentStepSecretaryAnimation.ToString();
		
		_stepType = TutorialState.CurrentStepType;
		_dialoguePosition = TutorialState.CurrentStepDialoguePosition;
		
		_stepScene = TutorialState.CurrentStepScene;
		
		_overlayCollider.enabled = (_stepType != TutorialState.StepType.WaitAfterDialogue);
		
		// The previous position starts as New, so the first Configure builds the dialogue when the
		// step's position differs; later steps rebuild it only on a position change and otherwise
		// reuse the controller.
		if (localDialogPosition != _dialoguePosition)
		{
			if (_secretaryDialogueController != null)
			{
				Destroy(_secretaryDialogueController.gameObject);
			}
			
			Transform dialogue = Instantiate(_dialoguePrefab) as Transform;
			
			// A position other than Top, Middle or Bottom leaves the new dialogue unparented.
			switch (_dialoguePosition)
			{
			case TutorialState.DialoguePosition.Top:
				dialogue.parent = _dialoguePositionTop.transform;
				break;
			case TutorialState.DialoguePosition.Middle:
				dialogue.parent = _dialoguePositionMiddle.transform;
				break;
			case TutorialState.DialoguePosition.Bottom:
				dialogue.parent = _dialoguePositionBotton.transform;
				break;
			}
			
			dialogue.localPosition = Vector3.zero;
			dialogue.localScale = _dialoguePrefab.localScale;
			
			_secretaryDialogueController = dialogue.GetComponent<SecretaryDialogueController>();
		}
		
		_secretaryDialogueController.Init();
		
		_secretaryDialogueController.ConfigureSecretary(_stepSecretaryAnimation);
		_secretaryDialogueController.ConfigureSecretaryDialogue(_stepSecretaryMessage);
		_secretaryDialogueController.ConfigurePosition(_dialoguePosition);
		
		_secretaryDialogueController.AnimRunning = true;
		
		_closeButtonPress = false;
	}
	
	public void DisableDialogueContainer()
	{
		_secretaryDialogueController.DialogueContainer.SetActive(false);
	}
	
	public void EnableOverlayCollider(bool option)
	{
		_overlayCollider.enabled = option;
	}
	
	private void HurryUpFinish()
	{
		// The first tap while typing sets hurry-up and lifts any pause so the next Update draws
		// the full text. A later tap closes once the text is finished, except in WaitAfterDialogue
		// steps, and _closeButtonPress stops a second close.
		if ( _secretaryDialogueController.HurryUpText == false && _secretaryDialogueController.AnimRunning == true)
		{
			_secretaryDialogueController.HurryUpText = true;
			
			_secretaryDialogueController.PauseDialogue = false;
		}
		else
		{
			// if is waiting the event to finish pop up do nothing
			if ( _stepType == TutorialState.StepType.WaitAfterDialogue )
				return;
			// if we've finished the dialog close the pop up
			if ( TutorialState.FinishShowDialogue == true &&
				_closeButtonPress == false)
			{
				TutorialState.FinishShowDialogue = false;
				_closeButtonPress = true;
				OnCloseButton();
			}
		}
	}
	
	public override void OnCloseButton()
	{
		_waitForTap = false;
        _secretaryDialogueController.TapIcon.SetActive(false);
		
		// I am in the last step of scene and I have to finish the pop up
		if ( TutorialState.CurrentStep == TutorialState.Step.InventoryDialogue7 ||
			TutorialState.GetStepScene(TutorialState.CurrentStep + 1) != _stepScene )
		{
            _start = false;
            _secretaryDialogueController.StopTapAnimation();
            base.OnCloseButton();
		}
		else
		{
			_secretaryDialogueController.AnimRunning = false;
			
			_localModel.finishCB();
		}
	}
	
	private void SkipTutorialButton()
	{
        Log.Warning(".........Skip Tutorial.........");
		TutorialState.SkipTutorial();
	}

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // _isDestroyed makes this block run once; finishCB is called here too, so _localModel must
        // have been set by Start.
        if (!_isDestroyed)
        {
            _start = false;
            if (_secretaryDialogueController != null)
            {
                Destroy(_secretaryDialogueController.gameObject);
            }
            _localModel.finishCB();
            _isDestroyed = true;
        }
    }
}

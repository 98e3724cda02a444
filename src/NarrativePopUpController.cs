using System;
using UnityEngine;
using System.Collections;

public class NarrativePopUpController : PopupController
{
	[SerializeField]
	private Transform _dialoguePrefab;
	[SerializeField]
	private Transform _digitCharacterPrefab;
	[SerializeField]
	private GameObject _topLeftDialogueAnchorPoint;
	[SerializeField]
	private GameObject _topRightDialogueAnchorPoint;
	[SerializeField]
	private GameObject _bottomLeftDialogueAnchorPoint;
	[SerializeField]
	private GameObject _bottomRightDialogueAnchorPoint;
	[SerializeField]
	private GameObject _topLeftCharacterAnchorPoint;
	[SerializeField]
	private GameObject _topRightCharacterAnchorPoint;
	[SerializeField]
	private GameObject _bottomLeftCharacterAnchorPoint;
	[SerializeField]
	private GameObject _bottomRightCharacterAnchorPoint;

	private Model _localModel;
	private bool _start;
	private bool _isDestroyed;

	private DialogueController _dialogueController;
	private CharacterController _characterController;
			
	public new class Model : PopupDataModel
	{
		public NarrativeDataModel narrativeData;
		public Action finishCB;
	}

	/// <summary>
	/// _localModel must be cast before Configure, which reads narrativeData from it. A model of
	/// another type leaves it null.
	/// </summary>
	protected override IEnumerator Start ()
	{
		_localModel = model as Model;
		
		Configure();
		
		yield return StartCoroutine(base.Start());
	}
	
	// Update is called once per frame
	protected override void Update ()
	{
		base.Update();
	}
	
	/// <summary>
	/// Configures the popup from the model's NarrativeDataModel
	/// </summary>
	public void Configure()
	{
		Transform dialoguePosition;
		// These defaults serve TopRight: dialogue on the right, character on the opposite left
		// anchor. Unlisted positions also keep them.
		Transform dialogueParent = _topRightDialogueAnchorPoint.transform;
		Transform characterParent = _topLeftCharacterAnchorPoint.transform;
		Quaternion rotation = Quaternion.identity;
		switch (_localModel.narrativeData.position)
		{
		case NarrativeDataModel.DialoguePosition.TopRight:
			break;
		case NarrativeDataModel.DialoguePosition.TopLeft:
			// Modificamos la posicion del dialogo y el inetrior
			// Con el character se le pasa un localRotation
			dialogueParent = _topLeftDialogueAnchorPoint.transform;
			characterParent = _topRightCharacterAnchorPoint.transform;
			// Left-side dialogues put the character on the right and pass this rotation to it as
			// its localRotation.
			rotation = new Quaternion(0, 180, 0, 0);
			break;
		case NarrativeDataModel.DialoguePosition.BottomRight:
			dialogueParent = _bottomRightDialogueAnchorPoint.transform;
			characterParent = _bottomLeftCharacterAnchorPoint.transform;
			break;
		case NarrativeDataModel.DialoguePosition.BottomLeft:
			// Modificamos la posicion del dialogo y el inetrior
			// Con el character se le pasa un localRotation
			dialogueParent = _bottomLeftDialogueAnchorPoint.transform;
			characterParent = _bottomRightCharacterAnchorPoint.transform;
			rotation = new Quaternion(0, 180, 0, 0);
			break;
		}
		
		dialoguePosition = Instantiate(_dialoguePrefab) as Transform;
        // Reparenting keeps the world transform, so position and scale are reset afterwards to sit
        // at the anchor with the prefab's own scale.
        dialoguePosition.parent = dialogueParent;
        dialoguePosition.localPosition = Vector3.zero;
        dialoguePosition.localScale = _dialoguePrefab.localScale;
        
        _dialogueController = dialoguePosition.GetComponent<DialogueController>();
        
        // Only Digit gets a character. Other types leave _characterController unset.
        switch (_localModel.narrativeData.character)
	    {
	    case NarrativeDataModel.CharacterType.DIGIT:
	        ConfigureCharacter(_digitCharacterPrefab, characterParent, rotation);
	        break;
	    default:
	        break;
	    }
        
        // El config del dialogueController
        _dialogueController.ConfigureSecretaryDialogue(_localModel.narrativeData.name);
        // Init comes after ConfigureSecretaryDialogue because it resets the letter count and
        // restarts typing on the new message.
        _dialogueController.Init();
	}
	
	/// <summary>
	/// Shows new animation and dialogue
	/// </summary>
	public void ShowNewDialogue(NarrativeDataModel narrative)
	{
		_dialogueController.ConfigureSecretaryDialogue(narrative.name);
		_dialogueController.Init();
	}
	
	/// <summary>
	/// Install the character in the popup
	/// </summary>
	private void ConfigureCharacter(Transform characterPrefab, Transform characterParent, Quaternion rotation)
	{
		Transform characterInstance;

		characterInstance = Instantiate(characterPrefab) as Transform;
        characterInstance.parent = characterParent;
        characterInstance.localPosition = new Vector3(0, 0, -10);
        // Scale always comes from the Digit prefab, whichever prefab was passed.
        characterInstance.localScale = _digitCharacterPrefab.localScale;
        characterInstance.localRotation  = rotation;

        _characterController = characterInstance.GetComponent<CharacterController>();
        _characterController.Init(_localModel.narrativeData.animation);
	}

	/// <summary>
	/// If the dialogue is still running we put the dialogue text completed, else
	/// we close de Narrative PopUp if there are no more dialogues or we go to the next dialogue.
	/// </summary>
	private void HurryUpFinish()
	{
		// A tap while letters are still typing completes the text. A tap after that, or while a
		// hurry is pending, ends this dialogue.
		if (!_dialogueController.HurryUpText && _dialogueController.AnimRunning)
		{
			_dialogueController.HurryUpText = true;
		}
		else
		{
			// finishCB runs in both branches. The popup closes only when NarrativeManager has
			// nothing left; otherwise it stays open.
			if (NarrativeManager.instance.Count == 0)
			{
				_localModel.finishCB.Invoke();
				OnCloseButton();
			}
			else
			{
				_localModel.finishCB.Invoke();
			}		
		}
	}
	
	// -----------------------------------------------
	// OnDestroy
	// -----------------------------------------------
	protected override void OnDestroy()
	{
		base.OnDestroy();
				
		if (!_isDestroyed)
		{
			_isDestroyed = true;
		}	
	}
}

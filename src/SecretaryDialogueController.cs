/*
 * Types a tutorial message one character at a time, beside a secretary animation and a tap icon. A
 * step calls Init, then ConfigureSecretary, ConfigureSecretaryDialogue and ConfigurePosition, and
 * sets AnimRunning. Update then advances the text until the whole message shows, sets
 * TutorialState.FinishShowDialogue and stops. Pauses come from TutorialState.TextPause, and
 * HurryUpText jumps straight to the full message.
 */
using UnityEngine;
using System.Collections;

public class SecretaryDialogueController : MonoBehaviour
{
	/// <summary>
	/// Since _timer is always above float.MinValue, this default delay lets one character through
	/// every frame.
	/// </summary>
	public const float NORMAL_SECONDS_BETWEEN_LETTERS = float.MinValue;
	
	[SerializeField]
	private tk2dSpineAnimation _secretary;
	[SerializeField]
    private GameObject _dialogueContainer;
	[SerializeField]
	private tk2dTextMesh _dialogueText;
	[SerializeField]
	private GameObject _lineInteractionIcon;
	[SerializeField]
	private GameObject _piecesSwapIcon;
	[SerializeField]
	private GameObject _skillInteractionIcon;
	[SerializeField]
	private GameObject _skillProgressBarIcon;
	[SerializeField]
	private Animation _tapIconAnimation;
	
	private float _timer;
	private float _updateMessageTimer = NORMAL_SECONDS_BETWEEN_LETTERS;
	private bool _pauseDialogue;
	private bool _hurryUpText;
	private bool _animRunning;
	
	private int _characterNumber;
	private string _stepSecretaryMessage;
	
	public bool AnimRunning 
	{
		get { return _animRunning; } 
		set { _animRunning = value; }
	}
	
	public bool HurryUpText 
	{
		get { return _hurryUpText; } 
		set { _hurryUpText = value; }
	}
	
	public float UpdateMessageTimer
	{
		get { return _updateMessageTimer; } 
		set { _updateMessageTimer = value; }
	}
	
	public GameObject DialogueContainer
	{
		get { return _dialogueContainer; }
	}
	
	public GameObject TapIcon
	{
		get { return _tapIconAnimation.gameObject; }
	}
	
	public bool PauseDialogue
	{
		set { _pauseDialogue = value; }
	}
	
	void Awake ()
	{
		_tapIconAnimation.wrapMode = WrapMode.Loop;
		_tapIconAnimation.gameObject.SetActive(false);
		
		_lineInteractionIcon.SetChildrenActiveRecursively(false);
		_piecesSwapIcon.SetChildrenActiveRecursively(false);
		_skillInteractionIcon.SetChildrenActiveRecursively(false);
		_skillProgressBarIcon.SetChildrenActiveRecursively(false);
	}

	void Start ()
	{
	}
	
	void Update()
	{
		if (_animRunning && ! _pauseDialogue)
		{
			UpdateAssistantMessage();
		}
	}
	
	public void Init()
	{
		_hurryUpText = false;
		_animRunning = false;
		
		_characterNumber = 0;
		
		_updateMessageTimer = NORMAL_SECONDS_BETWEEN_LETTERS;
		
		_lineInteractionIcon.SetChildrenActiveRecursively(false);
		_piecesSwapIcon.SetChildrenActiveRecursively(false);
		_skillInteractionIcon.SetChildrenActiveRecursively(false);
		_skillProgressBarIcon.SetChildrenActiveRecursively(false);
	}
	
	public void ConfigureSecretary (string stepSecretaryAnimation)
	{
		// The literal "None" hides the secretary; any other value is used as the animation name.
		if (stepSecretaryAnimation == "None")
		{	
			_secretary.gameObject.SetChildrenActiveRecursively(false);			
		}
		else
		{
			_secretary.gameObject.SetChildrenActiveRecursively(true);
			_secretary.animationName = stepSecretaryAnimation;
		}
	}
	
	public void ConfigureSecretaryDialogue (string stepSecretaryMessage)
	{
		_stepSecretaryMessage = stepSecretaryMessage;
		
		// An empty message hides the box; otherwise the text is cleared so typing starts blank.
		if (stepSecretaryMessage == string.Empty)
		{	
			_dialogueContainer.SetActive(false);			
		}
		else
		{
			_dialogueContainer.SetActive(true);
			_dialogueText.text = string.Empty;
			_dialogueText.Commit();
		}
	}
	
	public void ConfigurePosition(TutorialState.DialoguePosition dialoguePosition)
	{
		switch(dialoguePosition)
		{
			case TutorialState.DialoguePosition.Top:
				// Only Top moves and flips the secretary, setting y to 0 and x rotation to 180;
				// Middle and Bottom leave it as it is.
				_secretary.transform.localPosition = new Vector3(_secretary.transform.localPosition.x, 0f, _secretary.transform.localPosition.z);
                _secretary.transform.rotation = Quaternion.Euler(180f, _secretary.transform.rotation.eulerAngles.y, _secretary.transform.rotation.eulerAngles.z);
				break;
			case TutorialState.DialoguePosition.Middle:
				break;
			case TutorialState.DialoguePosition.Bottom:
				break;
			default: 
				break;
		}
	}
	
	public void StopTapAnimation()
	{
		_tapIconAnimation.wrapMode = WrapMode.Once;
		_tapIconAnimation.Stop();
		_tapIconAnimation.enabled = false;
		_tapIconAnimation.gameObject.SetActive(false);
	    // The tap icon object is destroyed here, so TapIcon cannot be shown again on this
	    // controller.
	    Destroy (_tapIconAnimation.gameObject);
	}
	
	private IEnumerator DoPauseInMessage (float pauseValue)
	{
		yield return new WaitForSeconds(pauseValue);
		_pauseDialogue = false;
	}
	
	private void UpdateAssistantMessage ()
	{		
		_timer += Time.deltaTime;
		
		if (_timer > _updateMessageTimer)
		{
			// A non-zero pause for this index halts typing for that many seconds and skips one
			// character without redrawing; _timer is not reset, so the next character comes as
			// soon as the pause ends.
			float textPause = TutorialState.TextPause(_characterNumber);
			if ( textPause != 0 )
			{
				_pauseDialogue = true;
				
				StartCoroutine(DoPauseInMessage(textPause));
				
				_characterNumber++;
			}
			else
			{
				if (_hurryUpText)
				{
					// Hurry-up jumps to the full length, so the whole message is drawn on this
					// tick.
					_characterNumber = _stepSecretaryMessage.Length;
					_hurryUpText = false;
				}
				else
				{
					_characterNumber++;
				}
				
				_timer = 0.0f;
				
				// The message ends one tick after its last character shows. For "Hi", ticks show
				// "H" and "Hi", and the third tick, with index 3 above length 2, sets
				// FinishShowDialogue.
				if (_characterNumber <= _stepSecretaryMessage.Length)
				{
					string toShowMessage = _stepSecretaryMessage.Substring(0,_characterNumber);
					_dialogueText.text = toShowMessage;
					_dialogueText.Commit();
				}
				else
				{
					TutorialState.FinishShowDialogue = true;
					_animRunning = false;
				}
			}
		}
	}
}

/*
 * Reveals a message in a tk2d text mesh one character at a time while AnimRunning is set, then
 * shows a pulsing tap icon. A caller first passes the message to ConfigureSecretaryDialogue, which
 * shows or hides the container and clears the text, then calls Init to restart the reveal. Update
 * advances it each frame, and setting HurryUpText makes the next step show the whole message.
 */
using UnityEngine;

public class DialogueController : MonoBehaviour 
{
	public const float NORMAL_SECONDS_BETWEEN_LETTERS = float.MinValue;
	
	[SerializeField]
	private GameObject _dialogueContainer;
	[SerializeField]
	private tk2dTextMesh _dialogueText;
	[SerializeField]
	private Animation _tapIconAnimation;

	private float _timer;
	private bool _hurryUpText;
	private bool _animRunning;
	private int _characterNumber;
	private string _message;
	/// <summary>
	/// The timer only grows from zero, so against float.MinValue the check passes on every Update
	/// and one character appears per frame.
	/// </summary>
	private float _updateMessageTimer = NORMAL_SECONDS_BETWEEN_LETTERS;

	public bool HurryUpText
	{
		get { return _hurryUpText;}
		set
		{
			_hurryUpText = value;
		}
	}

	public bool AnimRunning
	{
		get { return _animRunning;}
		set
		{
			_animRunning = value;
		}
	}

	void Awake()
	{
		_tapIconAnimation.wrapMode = WrapMode.PingPong;
		_tapIconAnimation.gameObject.SetActive(false);
	}

	// Use this for initialization
	void Start () 
	{
		
	}
	// Update is called once per frame
	void Update ()
	{
		if (_animRunning)
		{
			UpdateAssistantMessage();
		}
	}

	private void UpdateAssistantMessage()
	{
		_timer += Time.deltaTime;
		
		if(_timer > _updateMessageTimer)
		{
			if (_hurryUpText)
			{
				_characterNumber = _message.Length;
				_hurryUpText = false;
			}
			else
			{
				_characterNumber++;
			}
			_timer = 0;
			
			// For "Hi", the frames show "H", then "Hi"; the third frame gives 3, past the length,
			// so the reveal stops and the tap icon appears. An empty message stops on the first
			// frame.
			if(_characterNumber <= _message.Length)
			{
				string dialogueText = _message.Substring(0, _characterNumber);
				_dialogueText.text = dialogueText;
				_dialogueText.Commit();
			}
			else
			{
				_animRunning = false;
				_tapIconAnimation.gameObject.SetActive(true);
			}
		}
	}

	/// <summary>
	/// The message must already be set, because Update reads _message.Length once this turns the
	/// reveal on.
	/// </summary>
	public void Init()
	{
		_hurryUpText = false;
		_animRunning = true;
		_characterNumber = 0;
		_updateMessageTimer = NORMAL_SECONDS_BETWEEN_LETTERS;
		_tapIconAnimation.gameObject.SetActive(false);
	}

	public void ConfigureSecretaryDialogue(string message)
	{
		_message = message;
		
		if(message == string.Empty)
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
}

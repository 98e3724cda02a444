// Stand-in for 2D Toolkit's tk2dButton, in the modified shape the game's buttons derive from (virtual Awake, Start, Update and
// Enabled; Id, Sprite, ResetSubscriptions). A press starts when the host's touch or mouse goes down over the button's
// collider, seen through viewCamera; released over it, it shows the pressed sprite, sends messageName to targetObject and
// raises ButtonPressedEvent. There is no audio device here: the button sounds are held, not played.
using System.Collections;
using UnityEngine;

public class tk2dButton : MonoBehaviour
{
	public Camera viewCamera;

	public string buttonDownSprite = "button_down";
	public string buttonUpSprite = "button_up";
	public string buttonPressedSprite = "button_up";

	public AudioClip buttonDownSound = null;
	public AudioClip buttonUpSound = null;
	public AudioClip buttonPressedSound = null;

	public GameObject targetObject = null;
	public string messageName = "";

	public float targetScale = 1.1f;
	public float scaleTime = 0.05f;
	public float pressedWaitTime = 0.3f;

	public delegate void ButtonHandlerDelegate(tk2dButton source);

	public event ButtonHandlerDelegate ButtonPressedEvent;

	private tk2dBaseSprite _sprite;
	private bool _buttonDown;
	private bool _enabled = true;

	public string Id { get; set; }

	public tk2dBaseSprite Sprite
	{
		get { return _sprite; }
	}

	public virtual void Awake()
	{
		_sprite = GetComponent<tk2dBaseSprite>();
	}

	/// <summary>
	/// With no viewCamera set, takes the nearest ancestor's camera, then the tk2d camera, then Camera.main.
	/// </summary>
	public virtual void Start()
	{
		if (viewCamera == null)
		{
			Transform node = transform;
			// Only a camera an object holds: the walk makes no blank one on a placeholder.
			while (node != null && node.gameObject.Held(typeof(Camera)) == null)
			{
				node = node.parent;
			}
			if (node != null)
			{
				viewCamera = (Camera)node.gameObject.Held(typeof(Camera));
			}
			if (viewCamera == null && tk2dCamera.Instance != null)
			{
				viewCamera = tk2dCamera.Instance.camera;
			}
			if (viewCamera == null)
			{
				viewCamera = Camera.main;
			}
		}
	}

	public virtual void Update()
	{
		if (!_enabled || _buttonDown || viewCamera == null)
		{
			return;
		}

		for (int i = 0; i < Input.touchCount; i++)
		{
			Touch touch = Input.GetTouch(i);
			if (touch.phase == TouchPhase.Began && IsOver(touch.position))
			{
				StartCoroutine(coHandleButtonPress(touch.fingerId));
				return;
			}
		}

		if (Input.touchCount == 0 && Input.GetMouseButtonDown(0) && IsOver(Input.mousePosition))
		{
			StartCoroutine(coHandleButtonPress(-1));
		}
	}

	public virtual void Enabled(bool enable)
	{
		_enabled = enable;
	}

	public void ResetSubscriptions()
	{
		ButtonPressedEvent = null;
	}

	private bool IsOver(Vector3 screenPosition)
	{
		RaycastHit hit;
		return collider != null && collider.Raycast(viewCamera.ScreenPointToRay(screenPosition), out hit, Mathf.Infinity);
	}

	/// <summary>
	/// Follows the press of finger fingerId (-1: the mouse) until it is released: the pointer counts as pressing while it
	/// is over the button. A release over the button fires the press.
	/// </summary>
	protected IEnumerator coHandleButtonPress(int fingerId)
	{
		_buttonDown = true;
		Vector3 defaultScale = transform.localScale;
		yield return StartCoroutine(coScale(defaultScale, 1.0f, targetScale));
		ShowSprite(buttonDownSprite);

		bool pressed = true;
		while (true)
		{
			Vector3 position;
			if (!PointerHeld(fingerId, out position))
			{
				break;
			}
			bool over = IsOver(position);
			if (over != pressed)
			{
				pressed = over;
				ShowSprite(pressed ? buttonDownSprite : buttonUpSprite);
			}
			yield return null;
		}

		if (pressed)
		{
			ShowSprite(buttonPressedSprite);
			if (targetObject != null && !string.IsNullOrEmpty(messageName))
			{
				targetObject.SendMessage(messageName);
			}
			if (ButtonPressedEvent != null)
			{
				ButtonPressedEvent(this);
			}
			yield return new WaitForSeconds(pressedWaitTime);
		}

		yield return StartCoroutine(coScale(defaultScale, targetScale, 1.0f));
		ShowSprite(buttonUpSprite);
		_buttonDown = false;
	}

	private bool PointerHeld(int fingerId, out Vector3 position)
	{
		position = Input.mousePosition;
		if (fingerId == -1)
		{
			return Input.GetMouseButton(0);
		}
		for (int i = 0; i < Input.touchCount; i++)
		{
			Touch touch = Input.GetTouch(i);
			if (touch.fingerId == fingerId)
			{
				position = touch.position;
				return touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled;
			}
		}
		return false;
	}

	private IEnumerator coScale(Vector3 defaultScale, float startScale, float endScale)
	{
		float t = 0;
		while (t < scaleTime)
		{
			transform.localScale = defaultScale * Mathf.Lerp(startScale, endScale, t / scaleTime);
			t += Time.deltaTime;
			yield return null;
		}
		transform.localScale = defaultScale * endScale;
	}

	private void ShowSprite(string spriteName)
	{
		if (_sprite != null && _sprite.Collection != null)
		{
			int id = _sprite.Collection.GetSpriteIdByName(spriteName, -1);
			if (id != -1)
			{
				_sprite.spriteId = id;
			}
		}
	}
}

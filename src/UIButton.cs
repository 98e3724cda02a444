/*
 * Replaces tk2dButton's input with its own tap detection. Update does nothing while UIBlocker
 * blocks input (unless paused), while the collider is outside the view camera's frustum, while
 * ButtonManager reports a press, or while touch is disabled. With exactly one touch, a tap fires
 * ProcessButton only if it began and ended over this collider with nothing in front, with the same
 * finger id, within TIME_TO_DISMISS of accumulated time and DISTANCE_TO_RELEASE pixels. Awake
 * caches child text and sprite colors so Enabled can gray them and restore them.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(BoxCollider))]
[RequireComponent(typeof(Animation))]
public class UIButton: tk2dButton
{
    private const float DISTANCE_TO_RELEASE = 50f;
    private const float TIME_TO_DISMISS = 1f;

    private const float DEFAULT_TARGET_SCALE = 1.1f;
    private const float DEFAULT_SCALE_TIME = 0.1f;
    private const float DEFAULT_PRESSED_WAIT_TIME = 0f;

    [SerializeField]
    private tk2dTextMesh[] _textsButton;

    [SerializeField]
    private tk2dBaseSprite[] _iconsButton;

	[SerializeField]
	private bool _isTouchEnabled = true;

    private Animation _animation;

    private Vector3 _initialTouchPosition;
    private float _timePressed = 0f;
    private int _touchId = 0;
    private bool _detected = false;

    [SerializeField]
    private bool _useDefaultValues = true;

    private Color _grayColor = new Color(90f / 255, 90f / 255, 90f / 255, 1);
    private Color[] _normalTextsColor;
    private Color[] _normalIconsColor;

	public bool IsTouchEnabled {
		get { return _isTouchEnabled; }
	}

	/// <summary>
	/// Returns null past the end; a negative index throws.
	/// </summary>
	public tk2dBaseSprite IconButton(int index) {
		if (index >= _iconsButton.Length)
			return null;

		return _iconsButton[index];
	}

    public override void Awake()
    {
        base.Awake();

        // Falls back to a default click sound from Resources when none is assigned.
        if(buttonPressedSound == null)
        {
            buttonPressedSound = Resources.Load(ResourcesPath.SfxButtonClickUp, typeof(AudioClip)) as AudioClip;
        }

        // Empty inspector arrays are filled from the children, and GetComponentsInChildren
        // includes this object itself.
        if (this._textsButton.Length == 0)
        {
            this._textsButton = base.GetComponentsInChildren<tk2dTextMesh>();
        }
		
		if (this._iconsButton.Length == 0)
        {
            this._iconsButton = base.GetComponentsInChildren<tk2dBaseSprite>();
        }

        // Colors are captured here, before any Enabled(false) call can gray them.
        this._normalTextsColor = new Color[this._textsButton.Length];
        for (int i = 0; i < this._normalTextsColor.Length; i++)
        {
            this._normalTextsColor[i] = this._textsButton[i].color;
        }

       this._normalIconsColor = new Color[this._iconsButton.Length];
        for (int i = 0; i < this._normalIconsColor.Length; i++)
        {
            this._normalIconsColor[i] = this._iconsButton[i].color;
        }
    }

    public override void Start()
    {
        base.Start();
        this._animation = base.GetComponent<Animation>(); 

        // Each press event also plays the required Animation component.
        ButtonPressedEvent += new ButtonHandlerDelegate(buttonCallback);
        
        // Unless turned off, the inspector's scale and wait settings are replaced by the class
        // constants.
        if (this._useDefaultValues)
        {
            this.SetDefaultValues();
        }
    }
	
	public override void Update ()
	{
        if (UIBlocker.IsBlockingInput() && !UIBlocker.IsPausedBlockingInput())
		   return;
		
		// Only logs; a missing camera still reaches IsVisibleFromCamera below.
		if(viewCamera == null) { 
			Log.Error("Button needs to have a camera assigned"); 
			}

		if (!IsVisibleFromCamera()) {
			return;
		}

        if (Singleton<ButtonManager>.instance.ButtonPress)
        {
            return;
        }

		if (_isTouchEnabled) {
			HandleTouchInput();
		}	
	}

	private void HandleTouchInput() {
		// A second finger suspends tap handling for that frame.
		if(Input.touchCount == 1)
		{
			if(Input.GetTouch(0).phase == TouchPhase.Began)
			{
				bool isPosInButtonArea = CheckoutTouchObject(Input.GetTouch(0).position);
				if(isPosInButtonArea)
				{
					// Only touches that begin over the button record a start position and finger
					// id.
					this._initialTouchPosition = Input.GetTouch(0).position;
					this._touchId = Input.GetTouch(0).fingerId;
				}
			}

			if(Input.GetTouch(0).phase == TouchPhase.Ended)
			{
				bool isTheCorrectObject = CheckoutTouchObject(Input.GetTouch(0).position);
				bool isMoveInAllowedRange = CheckDistance(Input.GetTouch(0).position);
				if (isTheCorrectObject) {
					// Example: a finger that begins on the button, moves 30 pixels and lifts after
					// 0.4 s fires; one that moves 60 pixels or stays 1.2 s does not.
					if (Input.GetTouch(0).fingerId == this._touchId && this._timePressed <= TIME_TO_DISMISS && isMoveInAllowedRange)
					{
						StartCoroutine(ProcessButton(this._touchId));
					}
				}

				// State is reset on every touch end, whether it hit or not.
				ResetVariables() ;
			}

			// Time accumulates each frame with one touch down, whether or not that touch began on
			// the button.
			this._timePressed += Time.deltaTime;
		}
	}

	private void HandleMouseInput() {
		if(Input.GetMouseButtonDown(0) && !this._detected)
		{
			bool isPosInButtonArea = CheckoutTouchObject(Input.mousePosition);
			if(isPosInButtonArea)
			{
				this._initialTouchPosition = Input.mousePosition;
				this._detected = true;
			}
		}

		if(Input.GetMouseButtonUp(0))
		{
			bool isTheCorrectObject = CheckoutTouchObject(Input.mousePosition);
			bool isMoveInAllowedRange = CheckDistance(Input.mousePosition);
			if (isTheCorrectObject && this._timePressed <= TIME_TO_DISMISS && isMoveInAllowedRange)
			{
				StartCoroutine(ProcessButton(-1));
			}

			ResetVariables() ;
		}

		if(this._detected)
		{
			this._timePressed += Time.deltaTime;
		}
	}

    virtual protected IEnumerator ProcessButton(int finger)
    {
        // Runs tk2dButton's press handling for the given finger; subclasses override this to act
        // before it.
        yield return StartCoroutine(coHandleButtonPress(finger));
    }

    private bool IsVisibleFromCamera()
	{
		// Tests the collider's bounds against the view camera's frustum planes.
		Plane[] planes = GeometryUtility.CalculateFrustumPlanes(viewCamera);
		return GeometryUtility.TestPlanesAABB(planes, this.gameObject.collider.bounds);
	}

    private bool CheckDistance(Vector3 position)
    {
        // Distance in screen pixels, ignoring z.
        float distance =  Vector2.Distance(_initialTouchPosition, position);
        if (distance <= DISTANCE_TO_RELEASE)
        {
            return true;
        }

        return false;
    }
	
	private bool CheckoutTouchObject(Vector3 position) {
		Ray ray = viewCamera.ScreenPointToRay(position);
		RaycastHit hit;

	    // The ray is first tested against this collider only; any other collider hit on the same
	    // ray up to 0.01 short of that point means something in front covers the button.
	    if (collider.Raycast(ray, out hit, 100000000))
	    {
	        if (Physics.Raycast(ray, hit.distance - 0.01f))
	            return false;

	        return true;
	    }

	    return false;
	}

    private void ResetVariables()
    {
        this._initialTouchPosition = new Vector3();
        this._timePressed = 0f;
        this._touchId = 0;
        this._detected = false;
    }

    private void buttonCallback(tk2dButton source)
    {
        if (base.animation != null)
        {
            this._animation.Play();
        }
    }

    private void SetDefaultValues()
    {
        this.targetScale = UIButton.DEFAULT_TARGET_SCALE;
        this.scaleTime = UIButton.DEFAULT_SCALE_TIME;
        this.pressedWaitTime = UIButton.DEFAULT_PRESSED_WAIT_TIME;
    }

	public override void Enabled (bool enable)
	{
		base.Enabled(enable);
		this._isTouchEnabled = enable;

        // Texts and icons take the shared gray when disabled and the colors cached in Awake when
        // enabled; Commit applies each text mesh change.
        for (int i = 0; i < this._normalTextsColor.Length; i++)
        {
            if (enable)
            {
                this._textsButton[i].color = this._normalTextsColor[i];
            }
            else
            {
                this._textsButton[i].color = this._grayColor;
            }

            this._textsButton[i].Commit();
        }

        for (int i = 0; i < this._normalIconsColor.Length; i++)
        {
            if (enable)
            {
                this._iconsButton[i].color = this._normalIconsColor[i];
            }
            else
            {
                this._iconsButton[i].color = this._grayColor;
            }
        }
	}

    public void ChangeTextButton(string text)
    {
        // Only the first text mesh is changed.
        if (this._textsButton[0] == null)
        {
            return;
        }

        this._textsButton[0].text = text;
        this._textsButton[0].Commit();
    }

   public int Alpha
	{
		set {
			// Sets alpha on the button's own sprite and every icon; texts keep their alpha.
			Sprite.Alpha = value;

			foreach (tk2dBaseSprite icon in _iconsButton) {
				icon.Alpha = value;
			}
		}
	}
}

/*
 * Detects a press that starts on the target object and stays on it for a short time, using mouse
 * button 0 or a single touch. Each enabled frame casts a ray from the pointer through the view
 * camera. Down events start timing, up events clear state, and then the timer advances. StartDrag
 * turns true once the press has lasted LONG_PRESS_TIME and the ray still hits the target.
 */
using UnityEngine;

public class LongPressButton : MonoBehaviour
{
	/// <summary>
	/// Seconds of held press, summed from Time.deltaTime, that must pass before StartDrag is set.
	/// </summary>
	private const float LONG_PRESS_TIME = 0.1f;

	[SerializeField]
	private Camera _viewCamera;

	[SerializeField]
	private GameObject _touchObject;

	private Ray _ray;

	[SerializeField]
	private LayerMask _pressLayer = 0;

	private bool _enable = true;

	private bool _startDrag;

	private float _touchedTime;

	private bool _startTiming;

	public bool Enable
	{
		get
		{
			return _enable;
		}
		set
		{
			_enable = value;
		}
	}

	public GameObject TouchObject
	{
		get
		{
			return _touchObject;
		}
		set
		{
			_touchObject = value;
		}
	}

	public bool StartDrag
	{
		get
		{
			return _startDrag;
		}
	}

	public Camera ViewCamera
	{
		get
		{
			return _viewCamera;
		}
		set
		{
			_viewCamera = value;
		}
	}

	public virtual void Awake()
	{
	}

	/// <summary>
	/// Without an assigned camera, this uses the nearest camera up the parent chain, then the
	/// tk2dCamera instance's camera, then Camera.main.
	/// </summary>
	public virtual void Start()
	{
		if (_viewCamera == null)
		{
			Transform transform = base.transform;
			while (transform && transform.camera == null)
			{
				transform = transform.parent;
			}
			if ((bool)transform && transform.camera != null)
			{
				_viewCamera = transform.camera;
			}
			if (_viewCamera == null && (bool)tk2dCamera.Instance)
			{
				_viewCamera = tk2dCamera.Instance.camera;
			}
			if (_viewCamera == null)
			{
				_viewCamera = Camera.main;
			}
		}
	}

	public virtual void Update()
	{
		if (_enable)
		{
			MouseHandler();
			TouchHandler();
			// Runs after both handlers, so LongPressAction compares against the time summed
			// through the previous frame.
			StartTimeCount();
		}
	}

	public int GetInstanceIdPress()
	{
		RaycastHit hitInfo;
		// Uses the ray last set by a handler. Only colliders on _pressLayer count, and -1 means
		// nothing was hit.
		GameObject gameObject = ((!Physics.Raycast(_ray, out hitInfo, float.PositiveInfinity, _pressLayer)) ? null : hitInfo.collider.gameObject);
		return (!(gameObject == null)) ? gameObject.GetInstanceID() : (-1);
	}

	private void StartTimeCount()
	{
		if (_startTiming)
		{
			_touchedTime += Time.deltaTime;
		}
		if (!_startTiming)
		{
			_touchedTime = 0f;
		}
	}

	private void MouseHandler()
	{
		_ray = _viewCamera.ScreenPointToRay(Input.mousePosition);
		if (Input.GetMouseButtonDown(0))
		{
			DownAction();
		}
		if (Input.GetMouseButtonUp(0))
		{
			UpAction();
		}
		LongPressAction();
	}

	private void TouchHandler()
	{
		if (Input.touchCount == 1)
		{
			_ray = _viewCamera.ScreenPointToRay(Input.GetTouch(0).position);
			if (Input.GetTouch(0).phase == TouchPhase.Began)
			{
				DownAction();
			}
			if (Input.GetTouch(0).phase == TouchPhase.Canceled || Input.GetTouch(0).phase == TouchPhase.Ended)
			{
				UpAction();
			}
			LongPressAction();
		}
	}

	private void DownAction()
	{
		if (GetInstanceIdPress() == _touchObject.GetInstanceID())
		{
			_startTiming = true;
		}
		else
		{
			ResetVariables();
		}
	}

	private void UpAction()
	{
		ResetVariables();
	}

	private void LongPressAction()
	{
		// The ray must still hit the target. Once StartDrag is set, timing stops, so StartDrag
		// stays true until an up event or a down elsewhere clears it.
		if (_startTiming && _touchedTime >= LONG_PRESS_TIME && GetInstanceIdPress() == _touchObject.GetInstanceID())
		{
			_startDrag = true;
			_startTiming = false;
		}
	}

	private void ResetVariables()
	{
		_startTiming = false;
		_startDrag = false;
	}
}

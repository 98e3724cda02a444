/*
 * Turns single-finger touches on the map into level-node feedback and selection. A touch that
 * begins on a collider with LevelData plays the touch animation, and lifting the finger within
 * range of that node selects it through MapController. The controller turns processing on with
 * InitScene and gates it with IsTouchEnabled, and it reads IsTouchinNode so that map panning
 * pauses while a node is held.
 */
using UnityEngine;

public class MapLevelInteraction : MonoBehaviour
{
	/// <summary>
	/// Screen distance in pixels beyond which a held touch no longer counts as being on its node.
	/// </summary>
	private const float DELTA_DISTANCE_FROM_NODE = 200f;

	private bool _isTouchEnabled;
	private bool _initScene;
	private bool _isTouchingNode;
	private Camera _touchCamera;

	private LevelData _levelData;
	private GameObject _touchedObjectCache;
	private string _selectedLevel;
	private MapController _controller;

	public Camera TouchCamera
	{
		set
		{
			_touchCamera = value;
		}
	}

	public bool InitScene
	{
		set
		{
			_initScene = value;
		}
	}

	public bool IsTouchEnabled
	{
		set
		{
			_isTouchEnabled = value;
		}
		get
		{
			return _isTouchEnabled;
		}
	}

	public string SelectedLevel
	{
		get
		{
			return _selectedLevel;
		}
	}

	public bool IsTouchinNode
	{
		get
		{
			return _isTouchingNode;
		}
	}


	void Update () 
	{
		if (UIBlocker.IsBlockingInput())
		{
			return;
		}

		// Open popups block touches only after the tutorial; during the tutorial touches still
		// pass through.
		if ((PopupManager.PopupCount > 0) && TutorialState.IsDone)
		{
			return;
		}

		if (_initScene)
		{
			TouchHandler();
		}
	}

	private void Start()
	{
		_controller = gameObject.GetComponent<MapController>();
	}

	private void TouchHandler()
	{
		if(Input.touchCount == 1)
		{
			if (_isTouchEnabled)
			{
				if (_touchCamera != null)
				{
					if (_touchedObjectCache != null)
					{
						// On every frame after the touch began, drifting past the limit releases
						// the node and clears the cache, so lifting the finger there selects
						// nothing; for example, a node drawn at (500, 400) with the finger at
						// (701, 400) gives 201 > 200.
						if (Input.GetTouch(0).phase != TouchPhase.Began)
						{
							if (CheckDistanceToNode())
							{
								HandleTouchGoesAway();
							}
						}
					}
					
					if(Input.GetTouch(0).phase == TouchPhase.Began)
					{
						Ray touchRay = _touchCamera.ScreenPointToRay(Input.GetTouch(0).position);
						RaycastHit rayHit;
						
						if(Physics.Raycast(touchRay, out rayHit))
						{
							_touchedObjectCache = rayHit.collider.gameObject;

							if(_touchedObjectCache != null)
							{
								HandleTouchedObject(_touchedObjectCache);
							}
						}
					}

					if(Input.GetTouch(0).phase == TouchPhase.Ended)
					{
						if(_touchedObjectCache != null)
						{
							// Selection needs the finger to end within 200 pixels of the node, and
							// the node is then released.
							if (!CheckDistanceToNode())
							{
								HandleSelectedObject(_touchedObjectCache);
								HandleTouchGoesAway();
							}
						}
						else
						{
							HandleTouchGoesAway();
						}
					}
				}
			}
		}
	}

	private void MouseHandler()
	{
		if(Input.GetMouseButtonDown(0))
		{
			if (_isTouchEnabled)
			{
				if (_touchCamera != null)
				{
					Ray touchRay = _touchCamera.ScreenPointToRay(Input.mousePosition);
					RaycastHit rayHit;
					
					if(Physics.Raycast(touchRay, out rayHit))
					{
						_touchedObjectCache = rayHit.collider.gameObject;
						
						if(_touchedObjectCache != null)
						{
							_levelData = _touchedObjectCache.GetComponentInChildren<LevelData>();

							HandleSelectedObject(_touchedObjectCache);
						}
					}
				}
			}
		}
	}


	private bool CheckDistanceToNode()
	{
		float distance = Vector2.Distance(_touchCamera.WorldToScreenPoint(_touchedObjectCache.transform.position), Input.GetTouch(0).position);

		if (distance > DELTA_DISTANCE_FROM_NODE)
		{
			return true;
		}

		return false;
	}

	private void HandleTouchedObject(GameObject levelObj)
	{
		// Only hits with a LevelData in their children count as nodes; other colliders stay cached
		// but get no animation or selection.
		_levelData = levelObj.GetComponentInChildren<LevelData>();

		if(_levelData != null)
		{
			_isTouchingNode = true;
			StartCoroutine(_levelData.CallLevelAnimation(LevelData.LevelEvent.OnTouch));
		}
	}

	private void HandleTouchGoesAway()
	{
		if(_levelData != null)
		{
			StartCoroutine(_levelData.CallLevelAnimation(LevelData.LevelEvent.OnRelease));
		}
		
		_touchedObjectCache = null;
		_levelData = null;
		_isTouchingNode = false;
	}

	private void HandleSelectedObject(GameObject levelObj)
	{
		if(_levelData != null)
		{
			_selectedLevel = _levelData.GetLevelID();
			CheckLevelSelected();
		}
	}

	private void CheckLevelSelected()
	{
		_controller.CheckLevelSelected();
	}
}

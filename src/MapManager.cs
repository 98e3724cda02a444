using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using UnityEngine;

/// <summary>
/// Moves the visual map under the map camera: panned by the player's drag, or slid so that a level
/// sits in the middle of the view. The map's borders stop a drag at the edge of the view once they
/// are on screen, and near the edges (the pre-borders on screen) a drag moves the map more slowly.
/// </summary>
public class MapManager : MonoBehaviour
{
	private const float MOVEMENT_TIME = 1.5f;

	private const float BOUNCE_FACTOR = 0.3f;

	private Camera _mapCamera;

	private bool _isGameStarted;

	private bool _isMapMoving;

	private List<EdgeVisibleBehaviour.BorderSide> _restrictedSides = new List<EdgeVisibleBehaviour.BorderSide>();

	private List<EdgeBounceBehaviour.BorderSide> _bounceSides = new List<EdgeBounceBehaviour.BorderSide>();

	private Dictionary<EdgeVisibleBehaviour.BorderSide, Vector2> _bordersPosition = new Dictionary<EdgeVisibleBehaviour.BorderSide, Vector2>();

	public Camera MapCamera
	{
		get { return _mapCamera; }
		set { _mapCamera = value; }
	}

	public bool IsMapMoving
	{
		get { return _isMapMoving; }
	}

	/// <summary>
	/// Drags move the map only once the game has started.
	/// </summary>
	public void InitGame(bool start)
	{
		_isGameStarted = start;
	}

	/// <summary>
	/// Puts the given level in the middle of the view at once; with no level the map stays where
	/// the scene placed it.
	/// </summary>
	public IEnumerator SetMapFirstPosition(GameObject level)
	{
		if (level != null)
		{
			transform.position += (Vector3)(ViewCenter() - (Vector2)level.transform.position);
		}
		yield return 0;
	}

	/// <summary>
	/// Slides the map until the current level sits in the middle of the view.
	/// </summary>
	public void StartMovementAnimation()
	{
		GameObject level = GetComponent<LevelManager>().CurrentLevel;
		if (level == null)
		{
			return;
		}
		Vector3 target = transform.position + (Vector3)(ViewCenter() - (Vector2)level.transform.position);
		_isMapMoving = true;
		Sequence movement = new Sequence(new SequenceParms().OnComplete(() => _isMapMoving = false));
		movement.Append(HOTween.To(transform, MOVEMENT_TIME, new TweenParms().Prop("position", target).Ease(EaseType.EaseInOutSine)));
		movement.Play();
	}

	public void SetMapPosition(Vector2 deltaTranslation)
	{
		if (!_isGameStarted || _isMapMoving)
		{
			return;
		}
		Vector2 delta = deltaTranslation;
		if (delta.x > 0 && _bounceSides.Contains(EdgeBounceBehaviour.BorderSide.LeftBounce) || delta.x < 0 && _bounceSides.Contains(EdgeBounceBehaviour.BorderSide.RightBounce))
		{
			delta.x *= BOUNCE_FACTOR;
		}
		if (delta.y > 0 && _bounceSides.Contains(EdgeBounceBehaviour.BorderSide.BottomBounce) || delta.y < 0 && _bounceSides.Contains(EdgeBounceBehaviour.BorderSide.TopBounce))
		{
			delta.y *= BOUNCE_FACTOR;
		}

		// A border on screen may come as far as the edge of the view and no further.
		Vector2 viewMin = _mapCamera.ScreenToWorldPoint(Vector3.zero);
		Vector2 viewMax = _mapCamera.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0));
		if (IsRestricted(EdgeVisibleBehaviour.BorderSide.LeftBorder))
		{
			delta.x = Mathf.Min(delta.x, viewMin.x - _bordersPosition[EdgeVisibleBehaviour.BorderSide.LeftBorder].x);
		}
		if (IsRestricted(EdgeVisibleBehaviour.BorderSide.RightBorder))
		{
			delta.x = Mathf.Max(delta.x, viewMax.x - _bordersPosition[EdgeVisibleBehaviour.BorderSide.RightBorder].x);
		}
		if (IsRestricted(EdgeVisibleBehaviour.BorderSide.BottomBorder))
		{
			delta.y = Mathf.Min(delta.y, viewMin.y - _bordersPosition[EdgeVisibleBehaviour.BorderSide.BottomBorder].y);
		}
		if (IsRestricted(EdgeVisibleBehaviour.BorderSide.TopBorder))
		{
			delta.y = Mathf.Max(delta.y, viewMax.y - _bordersPosition[EdgeVisibleBehaviour.BorderSide.TopBorder].y);
		}
		transform.position += new Vector3(delta.x, delta.y, 0);
	}

	public void SetBordersPosition(EdgeVisibleBehaviour.BorderSide side, Vector2 position)
	{
		_bordersPosition[side] = position;
	}

	public void RestrictMove(EdgeVisibleBehaviour.BorderSide side)
	{
		if (!_restrictedSides.Contains(side))
		{
			_restrictedSides.Add(side);
		}
	}

	public void UnRestrictMove(EdgeVisibleBehaviour.BorderSide side)
	{
		_restrictedSides.Remove(side);
	}

	public void BounceMove(EdgeBounceBehaviour.BorderSide side)
	{
		if (!_bounceSides.Contains(side))
		{
			_bounceSides.Add(side);
		}
	}

	public void NonBounceMove(EdgeBounceBehaviour.BorderSide side)
	{
		_bounceSides.Remove(side);
	}

	private bool IsRestricted(EdgeVisibleBehaviour.BorderSide side)
	{
		return _restrictedSides.Contains(side) && _bordersPosition.ContainsKey(side);
	}

	private Vector2 ViewCenter()
	{
		return _mapCamera.ScreenToWorldPoint(new Vector3(Screen.width / 2f, Screen.height / 2f, 0));
	}
}

/*
 * Tracks one map border marker: after Init, each frame it sends its x/y world position to the
 * MapManager under its side. When its renderer leaves or enters the camera view, it calls
 * UnRestrictMove or RestrictMove for that side.
 */
using UnityEngine;

public class EdgeVisibleBehaviour : MonoBehaviour
{
	public enum BorderSide
	{
		TopBorder,
		BottomBorder,
		RightBorder,
		LeftBorder
	}
	
	public BorderSide _borderSide;
	
	private MapManager _mapManagerInstance;
	
	private Vector2 Position;
	
	private bool _init = false;

	public void Init(MapManager mapManagerInstance)
	{
		_mapManagerInstance = mapManagerInstance;
		_init = true;
	}
	
	private void Update()
	{
		if (_init)
		{
			Position = new Vector2(transform.position.x, transform.position.y);
			_mapManagerInstance.SetBordersPosition(_borderSide, Position);
		}
	}
	
	private void OnBecameInvisible()
	{
		if (_init)
		{
			_mapManagerInstance.UnRestrictMove(_borderSide);
		}
	}
	
	private void OnBecameVisible()
	{
		if (_init)
		{
			_mapManagerInstance.RestrictMove(_borderSide);
		}
	}
}

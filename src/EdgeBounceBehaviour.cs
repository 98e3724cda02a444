/*
 * Tells the MapManager when this edge marker's renderer leaves or enters the camera view, calling
 * NonBounceMove or BounceMove with its configured side; anything before Init is ignored.
 */
using UnityEngine;

public class EdgeBounceBehaviour : MonoBehaviour
{	
	public enum BorderSide
	{
		TopBounce,
		BottomBounce,
		RightBounce,
		LeftBounce
	}
	
	public BorderSide _borderSide;	
	
	private MapManager _mapManagerInstance;
	
	private bool _init = false;
	
	public void Init(MapManager mapManagerInstance)
	{
		_mapManagerInstance = mapManagerInstance;
		_init = true;
	}
	
	private void OnBecameInvisible()
	{
		if (_init)
		{
			_mapManagerInstance.NonBounceMove(_borderSide);	
		}
	}
	
	private void OnBecameVisible()
	{
		if (_init)
		{
			_mapManagerInstance.BounceMove(_borderSide);
		}
	}
}

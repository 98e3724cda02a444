using System;
using UnityEngine;

/// <summary>
/// The first finger on the screen: whether it is down, the object under it and its swipe from
/// where it first touched.
/// </summary>
public class TouchInputManager : Singleton<TouchInputManager>
{
	private Vector2 _startPosition;

	public void Init()
	{
		_startPosition = Vector2.zero;
	}

	public bool isTouched()
	{
		if (Input.touchCount == 0)
			return false;
		Touch touch = Input.GetTouch(0);
		if (touch.phase == TouchPhase.Began)
		{
			_startPosition = touch.position;
		}
		return touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled;
	}

	/// <summary>
	/// The object whose collider is under the finger, or null.
	/// </summary>
	public GameObject GetTouchedObject()
	{
		Ray ray = Camera.main.ScreenPointToRay(Input.GetTouch(0).position);
		RaycastHit hitInfo;
		return Physics.Raycast(ray, out hitInfo) ? hitInfo.collider.gameObject : null;
	}

	/// <summary>
	/// Screen distance from where the finger first touched.
	/// </summary>
	public float GetSwipeDistance()
	{
		return Vector2.Distance(_startPosition, Input.GetTouch(0).position);
	}

	/// <summary>
	/// Direction of the swipe in degrees, 0 to 360 counter-clockwise from the right (90 is up).
	/// </summary>
	public float GetSwipeAngle()
	{
		Vector2 swipe = Input.GetTouch(0).position - _startPosition;
		float angle = (float)(Math.Atan2(swipe.y, swipe.x) * 180.0 / Math.PI);
		return angle < 0f ? angle + 360f : angle;
	}
}

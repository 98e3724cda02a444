// Stand-in for TouchKit's TKPanRecognizer: follows up to maximumNumberOfTouches fingers and raises its event with the move since the last one.
using System;
using System.Collections.Generic;
using UnityEngine;

public class TKPanRecognizer
{
	public int maximumNumberOfTouches = 2;
	public Vector2 deltaTranslation;
	public event Action<TKPanRecognizer> gestureRecognizedEvent;

	readonly List<int> fingers = new List<int>();
	Vector2 previous;

	// Called by TouchKitManager each frame with the frame's touches.
	internal void Process(List<Touch> touches)
	{
		bool fingersChanged = false;
		foreach (Touch touch in touches)
		{
			if (touch.phase == TouchPhase.Began && fingers.Count < maximumNumberOfTouches)
			{
				fingers.Add(touch.fingerId);
				fingersChanged = true;
			}
			else if ((touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) && fingers.Remove(touch.fingerId))
			{
				fingersChanged = true;
			}
		}
		Vector2 sum = Vector2.zero;
		int count = 0;
		foreach (Touch touch in touches)
		{
			if (fingers.Contains(touch.fingerId))
			{
				sum += touch.position;
				count++;
			}
		}
		if (count == 0)
		{
			return;
		}
		Vector2 center = sum / count;
		// A finger coming or going moves the centre without a pan: measure again from here.
		if (!fingersChanged)
		{
			deltaTranslation = center - previous;
			if (deltaTranslation != Vector2.zero && gestureRecognizedEvent != null)
			{
				gestureRecognizedEvent(this);
			}
		}
		previous = center;
	}
}

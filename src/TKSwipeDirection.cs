using System;

/// <summary>
/// Expected directions in a swipe gesture.
/// </summary>
[Flags]
public enum TKSwipeDirection
{
	Left = 1,
	Right = 2,
	Up = 4,
	Down = 16,
	
	/// <summary>
	/// Composites are bitwise unions, so test a direction with a mask, not equality.
	/// </summary>
	Horizontal = Left | Right,
	Vertical = Up | Down,
	All = Left | Right | Up | Down
}

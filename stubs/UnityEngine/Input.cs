// Stand-in for UnityEngine.Input: touches, mouse, keys and gyro hold what the host sets (Host.SetTouches/SetMouse/SetKey).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled
	}

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public TouchPhase phase;
	}

	public enum KeyCode
	{
		Return = 13,
		Escape = 27,
		A = 97,
		P = 112,
		S = 115
	}

	public class Gyroscope
	{
		public bool enabled;
	}

	public static class Input
	{
		internal static Touch[] touches = new Touch[0];
		internal static Vector3 mouse;
		internal static bool[] buttons = new bool[3], lastButtons = new bool[3];
		internal static HashSet<KeyCode> keys = new HashSet<KeyCode>(), lastKeys = new HashSet<KeyCode>();
		static Gyroscope gyroscope = new Gyroscope();

		public static bool multiTouchEnabled = true;

		public static int touchCount
		{
			get { return touches.Length; }
		}

		public static Touch GetTouch(int index)
		{
			return touches[index];
		}

		public static Vector3 mousePosition
		{
			get { return mouse; }
		}

		public static bool GetMouseButton(int button)
		{
			return buttons[button];
		}

		public static bool GetMouseButtonDown(int button)
		{
			return buttons[button] && !lastButtons[button];
		}

		public static bool GetMouseButtonUp(int button)
		{
			return !buttons[button] && lastButtons[button];
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return keys.Contains(key) && !lastKeys.Contains(key);
		}

		public static bool GetKeyUp(KeyCode key)
		{
			return !keys.Contains(key) && lastKeys.Contains(key);
		}

		public static Gyroscope gyro
		{
			get { return gyroscope; }
		}

		// End of a frame: what was held becomes the previous state for the Down/Up edges.
		internal static void EndFrame()
		{
			lastButtons = (bool[])buttons.Clone();
			lastKeys = new HashSet<KeyCode>(keys);
		}

		internal static void Reset()
		{
			touches = new Touch[0];
			mouse = Vector3.zero;
			buttons = new bool[3];
			lastButtons = new bool[3];
			keys.Clear();
			lastKeys.Clear();
		}
	}
}

// Stand-in for UnityEngine.TouchScreenKeyboard: no on-screen keyboard here; it holds the text, and what the host sets.
namespace UnityEngine
{
	public class TouchScreenKeyboard
	{
		public string text;
		public bool active;
		public bool done;

		public static TouchScreenKeyboard Open(string text)
		{
			return new TouchScreenKeyboard { text = text, active = true };
		}
	}
}

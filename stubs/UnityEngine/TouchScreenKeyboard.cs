// Stand-in for UnityEngine.TouchScreenKeyboard: no on-screen keyboard here; it holds whether it is active and done, as the host sets.
namespace UnityEngine
{
	public class TouchScreenKeyboard
	{
		public bool active;
		public bool done;
	}
}

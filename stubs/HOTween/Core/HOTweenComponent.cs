// Stand-in for HOTween's hidden driver object (Holoville.HOTween.Core): moves every running tween on the engine's frame.
using UnityEngine;

namespace Holoville.HOTween.Core
{
	public class HOTweenComponent : MonoBehaviour
	{
		void Update()
		{
			HOTween.Update(Time.deltaTime);
		}
	}
}

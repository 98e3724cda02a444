// Stand-in for HOTween's Vector3 plugin (Holoville.HOTween.Plugins): moves a Vector3 (positions, scales).
using UnityEngine;
using Holoville.HOTween.Plugins.Core;

namespace Holoville.HOTween.Plugins
{
	public class PlugVector3 : ABSTweenPlugin
	{
		Vector3 from;
		Vector3 to;

		internal override void Startup()
		{
			from = (Vector3)GetMember();
			to = (Vector3)endValue;
		}

		internal override void SetValue(float t)
		{
			SetMember(from + (to - from) * t);
		}
	}
}

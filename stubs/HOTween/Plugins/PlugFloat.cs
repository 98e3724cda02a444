// Stand-in for HOTween's float plugin (Holoville.HOTween.Plugins): moves a float (the end value may be any number).
using System;
using Holoville.HOTween.Plugins.Core;

namespace Holoville.HOTween.Plugins
{
	public class PlugFloat : ABSTweenPlugin
	{
		float from;
		float to;

		internal override void Startup()
		{
			from = (float)GetMember();
			to = Convert.ToSingle(endValue);
		}

		internal override void SetValue(float t)
		{
			SetMember(from + (to - from) * t);
		}
	}
}

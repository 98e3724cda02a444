// Stand-in for HOTween's Tweener (Holoville.HOTween): moves one field or property of its target to an end value with an ease.
using System;
using UnityEngine;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins;
using Holoville.HOTween.Plugins.Core;

namespace Holoville.HOTween
{
	public class Tweener : ABSTweenComponent
	{
		internal readonly object target;
		internal readonly float duration;
		readonly EaseType easeType;
		readonly ABSTweenPlugin plugin;
		float elapsed;
		bool started;

		internal Tweener(object target, float duration, TweenParms parms)
		{
			this.target = target;
			this.duration = duration;
			easeType = parms.easeType;
			plugin = ABSTweenPlugin.For(target, parms.propName, parms.endValue);
		}

		internal override void Update(float elapsed)
		{
			this.elapsed += elapsed;
			GoTo(this.elapsed);
			if (this.elapsed >= duration)
			{
				isComplete = true;
			}
		}

		internal override void KillTarget(object target)
		{
			if (this.target == target)
			{
				Kill();
			}
		}

		// Sets the value at the given time; the start value is taken the first time the tween moves.
		internal void GoTo(float time)
		{
			if (destroyed || plugin == null)
			{
				return;
			}
			UnityEngine.Object unityTarget = target as UnityEngine.Object;
			if (unityTarget is not null && unityTarget == null)
			{
				Kill();
				return;
			}
			if (!started)
			{
				plugin.Startup();
				started = true;
			}
			float t = duration > 0 ? Mathf.Clamp01(time / duration) : 1f;
			plugin.SetValue(Ease(t));
		}

		float Ease(float t)
		{
			switch (easeType)
			{
			case EaseType.EaseInOutSine:
				return -0.5f * ((float)Math.Cos(Math.PI * t) - 1f);
			case EaseType.EaseInExpo:
				return t == 0f ? 0f : (float)Math.Pow(2, 10 * (t - 1));
			case EaseType.EaseOutElastic:
				if (t == 0f || t == 1f)
				{
					return t;
				}
				return (float)(Math.Pow(2, -10 * t) * Math.Sin((t - 0.075) * (2 * Math.PI) / 0.3) + 1);
			case EaseType.EaseInCirc:
				return -((float)Math.Sqrt(1 - t * t) - 1f);
			default:
				return t;
			}
		}
	}
}

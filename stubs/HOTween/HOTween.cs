// Stand-in for HOTween's HOTween class (Holoville.HOTween): makes tweens and kills them; a hidden driver object moves them each frame.
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween.Core;

namespace Holoville.HOTween
{
	public class HOTween
	{
		static readonly List<ABSTweenComponent> tweens = new List<ABSTweenComponent>();
		static HOTweenComponent driver;

		public static Tweener To(object target, float duration, string propName, object endValue)
		{
			return To(target, duration, new TweenParms().Prop(propName, endValue));
		}

		public static Tweener To(object target, float duration, TweenParms parms)
		{
			Tweener tweener = new Tweener(target, duration, parms);
			AddTween(tweener);
			return tweener;
		}

		public static void Kill()
		{
			foreach (ABSTweenComponent tween in tweens)
			{
				tween.Kill();
			}
		}

		public static void Kill(object target)
		{
			foreach (ABSTweenComponent tween in tweens)
			{
				tween.KillTarget(target);
			}
		}

		internal static void AddTween(ABSTweenComponent tween)
		{
			// A world reset destroys the driver: the tweens of the old world go with it.
			if (driver == null)
			{
				tweens.Clear();
				GameObject go = new GameObject("HOTween");
				Object.DontDestroyOnLoad(go);
				driver = go.AddComponent<HOTweenComponent>();
			}
			if (!tweens.Contains(tween))
			{
				tweens.Add(tween);
			}
		}

		internal static void RemoveTween(ABSTweenComponent tween)
		{
			tweens.Remove(tween);
		}

		internal static void Update(float elapsed)
		{
			foreach (ABSTweenComponent tween in tweens.ToArray())
			{
				if (!tween.destroyed)
				{
					tween.Update(elapsed);
				}
				if (tween.destroyed || tween.isComplete)
				{
					tweens.Remove(tween);
				}
			}
		}
	}
}

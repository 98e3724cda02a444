// Stand-in for HOTween's Sequence (Holoville.HOTween): a timeline of tweens and callbacks that plays, loops (yoyo), completes and can be killed.
using System;
using System.Collections.Generic;
using Holoville.HOTween.Core;

namespace Holoville.HOTween
{
	public class Sequence : ABSTweenComponent
	{
		class Item
		{
			public float start;
			public Tweener tweener;
			public Action callback;
		}

		readonly List<Item> items = new List<Item>();
		readonly SequenceParms parms;
		float duration;
		int loop;
		float position;
		bool playing;

		public Sequence() : this(new SequenceParms())
		{
		}

		public Sequence(SequenceParms parms)
		{
			this.parms = parms;
		}

		public void Append(Tweener tweener)
		{
			Insert(duration, tweener);
		}

		public void Insert(float time, Tweener tweener)
		{
			// The sequence drives the tweener from now on.
			HOTween.RemoveTween(tweener);
			Add(new Item { start = time, tweener = tweener });
			duration = Math.Max(duration, time + tweener.duration);
		}

		public void AppendCallback(Action callback)
		{
			Add(new Item { start = duration, callback = callback });
		}

		public void Play()
		{
			if (playing || isComplete || destroyed)
			{
				return;
			}
			playing = true;
			HOTween.AddTween(this);
		}

		void Add(Item item)
		{
			int i = items.Count;
			while (i > 0 && items[i - 1].start > item.start)
			{
				i--;
			}
			items.Insert(i, item);
		}

		internal override void Update(float elapsed)
		{
			float remaining = elapsed;
			while (!destroyed)
			{
				float from = position;
				position = Math.Min(duration, position + remaining);
				remaining -= position - from;
				if (parms.yoyo && loop % 2 == 1)
				{
					GoBackTo(duration - from, duration - position);
				}
				else
				{
					GoForwardTo(from, position);
				}
				if (position < duration)
				{
					return;
				}
				loop++;
				if (parms.loops >= 0 && loop >= parms.loops)
				{
					isComplete = true;
					if (parms.onComplete != null)
					{
						parms.onComplete();
					}
					return;
				}
				position = 0f;
				if (remaining <= 0f)
				{
					return;
				}
			}
		}

		void GoForwardTo(float from, float to)
		{
			foreach (Item item in items.ToArray())
			{
				if (destroyed)
				{
					return;
				}
				if (item.callback != null)
				{
					if ((item.start > from || from == 0f) && item.start <= to)
					{
						item.callback();
					}
				}
				else if (item.start <= to && item.start + item.tweener.duration >= from)
				{
					item.tweener.GoTo(to - item.start);
				}
			}
		}

		void GoBackTo(float from, float to)
		{
			for (int i = items.Count - 1; i >= 0; i--)
			{
				Item item = items[i];
				if (item.tweener != null && item.start <= from && item.start + item.tweener.duration >= to)
				{
					item.tweener.GoTo(Math.Max(0f, to - item.start));
				}
			}
		}

		internal override void KillTarget(object target)
		{
			foreach (Item item in items)
			{
				if (item.tweener != null)
				{
					item.tweener.KillTarget(target);
				}
			}
		}
	}
}

// Stand-in for HOTween's SequenceParms (Holoville.HOTween): a sequence's loops and its completion callback.
using System;

namespace Holoville.HOTween
{
	public class SequenceParms
	{
		internal int loops = 1;
		internal bool yoyo;
		internal Action onComplete;

		public SequenceParms Loops(int loops, LoopType loopType)
		{
			this.loops = loops;
			yoyo = loopType == LoopType.Yoyo;
			return this;
		}

		public SequenceParms OnComplete(Action onComplete)
		{
			this.onComplete = onComplete;
			return this;
		}
	}
}

// Stand-in for HOTween's ABSTweenComponent (Holoville.HOTween.Core): what Tweener and Sequence share (complete, kill, wait).
using System.Collections;

namespace Holoville.HOTween.Core
{
	public abstract class ABSTweenComponent
	{
		internal bool destroyed;

		public bool isComplete { get; protected set; }

		public void Kill()
		{
			destroyed = true;
		}

		// For a coroutine: ends when the tween completes, or is killed and so never will.
		public IEnumerator WaitForCompletion()
		{
			while (!isComplete && !destroyed)
			{
				yield return null;
			}
		}

		internal abstract void Update(float elapsed);

		internal abstract void KillTarget(object target);
	}
}

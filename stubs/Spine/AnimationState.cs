// Stand-in for the Spine runtime's (old) AnimationState (namespace Spine): the clip playing, its time, and whether a one-shot clip has ended.
namespace Spine
{
	public class AnimationState
	{
		// The skeleton data that holds each clip's length is art, missing here: every clip lasts this long.
		public const float ClipDuration = 1f;

		internal string animationName;
		internal bool loop;

		public float Time { get; set; }

		internal void SetAnimation(string animationName, bool loop)
		{
			this.animationName = animationName;
			this.loop = loop;
			Time = 0f;
		}

		internal void Update(float delta)
		{
			Time += delta;
		}

		public void ClearAnimation()
		{
			animationName = null;
		}

		public bool IsComplete()
		{
			return !loop && Time >= ClipDuration;
		}
	}
}

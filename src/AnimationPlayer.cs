using System.Collections;
using UnityEngine;

/// <summary>
/// Plays a creature's named animations on its spine animation: looping, or once and waited on.
/// </summary>
public class AnimationPlayer : MonoBehaviour
{
	[SerializeField]
	private tk2dSpineAnimation _spineAnimation;

	public void PlayAnimation(string animationName, bool loop)
	{
		// Cleared first so that playing the current animation again starts it over.
		_spineAnimation.state.ClearAnimation();
		_spineAnimation.state.Time = 0;
		_spineAnimation.loop = loop;
		_spineAnimation.animationName = animationName;
	}

	public IEnumerator PlayAnimationCoroutine(string animationName)
	{
		PlayAnimation(animationName, false);
		while (!IsAnimationComplete())
		{
			yield return 0;
		}
	}

	public bool IsAnimationComplete()
	{
		return _spineAnimation.state.IsComplete();
	}

	public void ChangeAnimationSpeed(float speed)
	{
		_spineAnimation.animationSpeed = speed;
	}

	public void Enabled(bool enabled)
	{
		_spineAnimation.enabled = enabled;
	}
}

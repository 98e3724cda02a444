using System.Collections;
using UnityEngine;

/// <summary>
/// An effect made of legacy animations and sprite animations under one object, played together.
/// </summary>
public class MixedAnimationPlayer : MonoBehaviour
{
	public IEnumerator StartAnimationCoroutine()
	{
		Animation[] animations = GetComponentsInChildren<Animation>();
		tk2dSpriteAnimator[] animators = GetComponentsInChildren<tk2dSpriteAnimator>();
		foreach (Animation animation in animations)
		{
			animation.Play();
		}
		foreach (tk2dSpriteAnimator animator in animators)
		{
			animator.Play();
		}
		// Waits a frame so every clip has started, then until the last one ends.
		yield return 0;
		bool playing = true;
		while (playing)
		{
			playing = false;
			foreach (Animation animation in animations)
			{
				playing |= animation.isPlaying;
			}
			foreach (tk2dSpriteAnimator animator in animators)
			{
				playing |= animator.Playing;
			}
			if (playing)
			{
				yield return 0;
			}
		}
	}
}

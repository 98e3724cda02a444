// Stand-in for 2D Toolkit's tk2dSpriteAnimation (a library of clips), tk2dSpriteAnimationClip and tk2dSpriteAnimationFrame.
using UnityEngine;

public class tk2dSpriteAnimationFrame
{
	public tk2dSpriteCollectionData spriteCollection;
	public int spriteId;
}

public class tk2dSpriteAnimationClip
{
	/// <summary>
	/// Only Loop and Once exist here; 2D Toolkit's WrapMode also has others, such as PingPong.
	/// </summary>
	public enum WrapMode
	{
		Loop,
		Once
	}

	public string name;
	public tk2dSpriteAnimationFrame[] frames = new tk2dSpriteAnimationFrame[0];
	public float fps = 30.0f;
	public WrapMode wrapMode = WrapMode.Once;
}

public class tk2dSpriteAnimation : MonoBehaviour
{
	public tk2dSpriteAnimationClip[] clips = new tk2dSpriteAnimationClip[0];

	public tk2dSpriteAnimationClip GetClipByName(string name)
	{
		foreach (tk2dSpriteAnimationClip clip in clips)
		{
			if (clip != null && clip.name == name)
			{
				return clip;
			}
		}
		return null;
	}
}

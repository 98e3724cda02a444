// Stand-in for 2D Toolkit's tk2dSpriteAnimator: plays clips of its library over Time, showing each frame's sprite; a Once clip
// ends after frames / fps seconds and raises AnimationCompleted. A clip name the library lacks (its art is not here) plays
// as a clip with no frames, which ends on the next update.
using System;
using UnityEngine;

[RequireComponent(typeof(tk2dSprite))]
public class tk2dSpriteAnimator : MonoBehaviour
{
	public tk2dSpriteAnimation Library;
	public int DefaultClipId;

	public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip> AnimationCompleted;

	private tk2dSpriteAnimationClip _currentClip;
	private float _clipTime;
	private int _currentFrame;
	private bool _playing;
	private bool _paused;

	public tk2dBaseSprite Sprite
	{
		get { return GetComponent<tk2dBaseSprite>(); }
	}

	public tk2dSpriteAnimationClip CurrentClip
	{
		get { return _currentClip; }
	}

	public int CurrentFrame
	{
		get { return _currentFrame; }
	}

	public bool Playing
	{
		get { return _playing; }
	}

	public bool Paused
	{
		get { return _paused; }
		set { _paused = value; }
	}

	public bool IsPlaying(string name)
	{
		return _playing && _currentClip != null && _currentClip.name == name;
	}

	public void Play()
	{
		tk2dSpriteAnimationClip clip = null;
		if (Library != null && DefaultClipId >= 0 && DefaultClipId < Library.clips.Length)
		{
			clip = Library.clips[DefaultClipId];
		}
		Play(clip ?? new tk2dSpriteAnimationClip());
	}

	public void Play(string name)
	{
		tk2dSpriteAnimationClip clip = (Library != null) ? Library.GetClipByName(name) : null;
		if (clip == null)
		{
			clip = new tk2dSpriteAnimationClip();
			clip.name = name;
		}
		Play(clip);
	}

	public void Play(tk2dSpriteAnimationClip clip)
	{
		_currentClip = clip;
		_clipTime = 0;
		_playing = true;
		_paused = false;
		SetFrame(0);
	}

	public void Stop()
	{
		_playing = false;
	}

	public void Pause()
	{
		_paused = true;
	}

	private void Update()
	{
		if (!_playing || _paused)
		{
			return;
		}

		_clipTime += Time.deltaTime;
		int frame = (int)(_clipTime * _currentClip.fps);
		int length = _currentClip.frames.Length;
		if (_currentClip.wrapMode == tk2dSpriteAnimationClip.WrapMode.Loop && length > 0)
		{
			SetFrame(frame % length);
		}
		else if (frame < length)
		{
			SetFrame(frame);
		}
		else
		{
			_playing = false;
			if (AnimationCompleted != null)
			{
				AnimationCompleted(this, _currentClip);
			}
		}
	}

	private void SetFrame(int frame)
	{
		_currentFrame = frame;
		if (frame < _currentClip.frames.Length)
		{
			tk2dSpriteAnimationFrame f = _currentClip.frames[frame];
			tk2dBaseSprite sprite = Sprite;
			if (f.spriteCollection != null)
			{
				sprite.Collection = f.spriteCollection;
			}
			sprite.spriteId = f.spriteId;
		}
	}
}

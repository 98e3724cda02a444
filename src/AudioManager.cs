using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the music, the looping effects and the volumes. Sound output is a device this build does
/// not have, so nothing is heard: a one-shot effect leaves nothing behind, music and loops are kept
/// as playing until stopped.
/// </summary>
public class AudioManager : Singleton<AudioManager>
{
	/// <summary>
	/// A looping effect, playing until Stop.
	/// </summary>
	public class RepeatingSfx
	{
		public AudioClip clip;

		public void Stop(float fadeTime = 0f)
		{
			instance._repeatingSfx.Remove(this);
		}
	}

	private List<RepeatingSfx> _repeatingSfx = new List<RepeatingSfx>();
	private AudioClip _music;
	private bool _musicPlaying;
	private float _musicVolume = 1f;
	private float _sfxVolume = 1f;
	private float _musicPitch = 1f;

	public float MusicVolume
	{
		get { return _musicVolume; }
		set { _musicVolume = value; }
	}

	public float SfxVolume
	{
		get { return _sfxVolume; }
		set { _sfxVolume = value; }
	}

	public float MusicPitch
	{
		get { return _musicPitch; }
		set { _musicPitch = value; }
	}

	/// <summary>
	/// The clip already playing keeps playing; another clip replaces it.
	/// </summary>
	public void PlayMusic(AudioClip clip, bool loop)
	{
		if (_musicPlaying && clip == _music)
			return;
		_music = clip;
		_musicPlaying = clip != null;
	}

	public void StopMusic()
	{
		_musicPlaying = false;
	}

	public void PlaySfx(AudioClip clip)
	{
	}

	public RepeatingSfx PlayRepeatingSfx(AudioClip clip, float fadeTime = 0f)
	{
		RepeatingSfx sfx = new RepeatingSfx{ clip = clip };
		_repeatingSfx.Add(sfx);
		return sfx;
	}

	/// <summary>
	/// Stops the loops of clip; one-shots have already gone out.
	/// </summary>
	public void StopSfx(AudioClip clip)
	{
		_repeatingSfx.RemoveAll(sfx => sfx.clip == clip);
	}
}

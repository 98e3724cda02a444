using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Plays the game's sound through AudioSources of its own: the music on one, each looping effect on
/// one, the one-shot effects on one. The music's volume and pitch are its source's, the effects'
/// volume is that of the one-shot source and of every loop's. The volumes are kept on the device as
/// the other settings are (USER_PROFILE, as UserProfileManager keeps push_notification) and read
/// back when it starts.
/// </summary>
public class AudioManager : Singleton<AudioManager>
{
	/// <summary>
	/// A looping effect on a source of its own, playing until Stop.
	/// </summary>
	public class RepeatingSfx
	{
		public AudioSource source;

		public void Stop(float fadeTime = 0f)
		{
			source.Stop();
			Destroy(source);
			instance._repeatingSfx.Remove(this);
		}
	}

	private List<RepeatingSfx> _repeatingSfx = new List<RepeatingSfx>();
	private AudioSource _music;
	private AudioSource _sfx;

	private void Awake()
	{
		_music = gameObject.AddComponent<AudioSource>();
		_sfx = gameObject.AddComponent<AudioSource>();
	}

	public float MusicVolume
	{
		get { return _music.volume; }
		set { _music.volume = value; Settings.SetValue<float>("music_volume", value); }
	}

	public float SfxVolume
	{
		get { return _sfx.volume; }
		set { SetSfxVolume(value); Settings.SetValue<float>("sfx_volume", value); }
	}

	private void SetSfxVolume(float volume)
	{
		_sfx.volume = volume;
		foreach (RepeatingSfx sfx in _repeatingSfx)
			sfx.source.volume = volume;
	}

	private static KeyValueStorage Settings
	{
		get { return KeyValueStorage.Instance(KeyValueStorage.Storage.USER_PROFILE); }
	}

	/// <summary>
	/// The manager can start before the boot opens the device's storage (a scene's music asks for
	/// it first), so the kept volumes are read once it is open; a volume never set stays at 1.
	/// </summary>
	private IEnumerator Start()
	{
		while (Settings.Db == null)
			yield return null;
		_music.volume = Stored("music_volume", _music.volume);
		SetSfxVolume(Stored("sfx_volume", _sfx.volume));
	}

	private static float Stored(string key, float volume)
	{
		string text = Settings.GetValue<string>(key);
		return text == null ? volume : float.Parse(text, CultureInfo.InvariantCulture);
	}

	public float MusicPitch
	{
		get { return _music.pitch; }
		set { _music.pitch = value; }
	}

	/// <summary>
	/// The clip already playing keeps playing; another clip replaces it.
	/// </summary>
	public void PlayMusic(AudioClip clip, bool loop)
	{
		if (_music.isPlaying && clip == _music.clip)
			return;
		_music.clip = clip;
		_music.loop = loop;
		_music.Play();
	}

	public void StopMusic()
	{
		_music.Stop();
	}

	public void PlaySfx(AudioClip clip)
	{
		_sfx.PlayOneShot(clip);
	}

	public RepeatingSfx PlayRepeatingSfx(AudioClip clip, float fadeTime = 0f)
	{
		RepeatingSfx sfx = new RepeatingSfx{ source = gameObject.AddComponent<AudioSource>() };
		sfx.source.clip = clip;
		sfx.source.loop = true;
		sfx.source.volume = _sfx.volume;
		sfx.source.Play();
		_repeatingSfx.Add(sfx);
		return sfx;
	}

	/// <summary>
	/// Stops the loops of clip, and the one-shots' source (the intro's soundtrack, a one-shot, is
	/// stopped when its video ends).
	/// </summary>
	public void StopSfx(AudioClip clip)
	{
		foreach (RepeatingSfx sfx in _repeatingSfx.FindAll(s => s.source.clip == clip))
			sfx.Stop();
		_sfx.Stop();
	}
}

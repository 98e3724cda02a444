using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Keeps the music, the looping effects and the volumes. Sound output is a device this build does
/// not have, so nothing is heard: a one-shot effect leaves nothing behind, music and loops are kept
/// as playing until stopped. The volumes are kept on the device as the other settings are
/// (USER_PROFILE, as UserProfileManager keeps push_notification) and read back when it starts.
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
		set { _musicVolume = value; Settings.SetValue<float>("music_volume", value); }
	}

	public float SfxVolume
	{
		get { return _sfxVolume; }
		set { _sfxVolume = value; Settings.SetValue<float>("sfx_volume", value); }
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
		_musicVolume = Stored("music_volume", _musicVolume);
		_sfxVolume = Stored("sfx_volume", _sfxVolume);
	}

	private static float Stored(string key, float volume)
	{
		string text = Settings.GetValue<string>(key);
		return text == null ? volume : float.Parse(text, CultureInfo.InvariantCulture);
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

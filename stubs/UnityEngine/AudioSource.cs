// Stand-in for UnityEngine's AudioSource, which stands for the sound device: it keeps what it is told (clip, loop,
// volume, pitch, playing) and plays nothing.
namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public float volume = 1f;
		public float pitch = 1f;

		public bool isPlaying { get; private set; }

		public void Play()
		{
			isPlaying = clip != null;
		}

		// A one-shot goes out at once and leaves nothing to keep.
		public void PlayOneShot(AudioClip clip)
		{
		}

		public void Stop()
		{
			isPlaying = false;
		}
	}
}

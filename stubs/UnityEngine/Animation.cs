// Stand-in for UnityEngine.Animation: a clip plays for its length (one second for the missing clips) and ends, or loops.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode
	{
		Default = 0,
		Once = 1,
		Loop = 2,
		PingPong = 4
	}

	public class AnimationState
	{
		internal bool playing;
		float baseTime;
		float since;
		float clipSpeed = 1f;

		public float length = 1f;
		public WrapMode wrapMode = WrapMode.Default;
		public string name;

		internal bool Ends(WrapMode owner)
		{
			WrapMode mode = wrapMode != WrapMode.Default ? wrapMode : owner;
			return mode != WrapMode.Loop && mode != WrapMode.PingPong;
		}

		public float time
		{
			get { return playing ? baseTime + (Time.time - since) * clipSpeed : baseTime; }
			set
			{
				baseTime = value;
				since = Time.time;
			}
		}

		public float speed
		{
			get { return clipSpeed; }
			set
			{
				time = time;
				clipSpeed = value;
			}
		}

		internal void Start()
		{
			time = time;
			playing = true;
		}
	}

	public class Animation : Behaviour
	{
		[System.NonSerialized]
		Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		string defaultClip = "";

		public WrapMode wrapMode = WrapMode.Default;

		public AnimationState this[string name]
		{
			get
			{
				AnimationState state;
				// Unity returns null for an unknown name; here a new state is made.
				if (!states.TryGetValue(name, out state))
					states[name] = state = new AnimationState { name = name };
				return state;
			}
		}

		public bool isPlaying
		{
			get
			{
				foreach (AnimationState state in states.Values)
					if (Playing(state))
						return true;
				return false;
			}
		}

		// A clip that does not loop stops, rewound, once its time leaves 0..length.
		bool Playing(AnimationState state)
		{
			// Clips are not stepped per frame: a finished one stops and rewinds only when
			// isPlaying reads it.
			if (!state.playing)
				return false;
			float t = state.time;
			if (state.Ends(wrapMode) && (t > state.length || t < 0f))
			{
				state.playing = false;
				state.time = 0f;
			}
			return state.playing;
		}

		public bool Play()
		{
			return Play(defaultClip);
		}

		public bool Play(string animation)
		{
			foreach (AnimationState other in states.Values)
				if (other.name != animation)
					other.playing = false;
			this[animation].Start();
			return true;
		}

		public void CrossFade(string animation)
		{
			// Switches at once, with no fade as in Unity.
			Play(animation);
		}

		public void Stop(string name)
		{
			AnimationState state;
			if (states.TryGetValue(name, out state))
			{
				state.playing = false;
				state.time = 0f;
			}
		}

		public void Stop()
		{
			foreach (AnimationState state in states.Values)
			{
				state.playing = false;
				state.time = 0f;
			}
		}
	}
}

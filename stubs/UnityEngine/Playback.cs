// The engine stand-in: audio, animation and particle playback; each position is worked out from the clock when asked, without a frame hook.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	// A position that runs at a speed while started, with Time.time or, for sound, which Time.timeScale does not slow,
	// with Time.realtimeSinceStartup.
	internal struct PlayClock
	{
		float m_Base, m_Stamp, m_Speed;
		bool m_Running, m_Real;

		public static PlayClock New(bool real = false) { PlayClock c = new PlayClock(); c.m_Speed = 1f; c.m_Real = real; return c; }

		float Now { get { return m_Real ? Time.realtimeSinceStartup : Time.time; } }

		public float raw { get { return m_Base + (m_Running ? (Now - m_Stamp) * m_Speed : 0f); } }
		public bool running { get { return m_Running; } }
		public float speed { get { return m_Speed; } set { Rebase(); m_Speed = value; } }

		void Rebase() { m_Base = raw; m_Stamp = Now; }
		public void Set(float t) { m_Base = t; m_Stamp = Now; }
		public void Run(bool on) { Rebase(); m_Running = on; }
	}

	public class AudioClip : Object
	{
		internal float length;
	}

	public class AudioSource : Behaviour
	{
		[NonSerialized] PlayClock m_Clock = PlayClock.New(true);
		bool m_Paused;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get { return m_Clock.speed; } set { m_Clock.speed = value; } }
		public float panStereo { get; set; }
		public bool loop { get; set; }

		float length { get { return clip != null ? clip.length : 0f; } }

		// Playing until the clip's length has passed, or for ever when looping.
		public bool isPlaying { get { return m_Clock.running && clip != null && (loop || Math.Abs(m_Clock.raw) < length); } }

		public float time
		{
			get
			{
				float t = m_Clock.raw, len = length;
				if (len <= 0f) return 0f;
				if (loop) return Mathf.Clamp(t - (float)Math.Floor(t / len) * len, 0f, len);
				return Mathf.Clamp(t, 0f, len);
			}
		}

		public void Play() { m_Paused = false; m_Clock.Set(0f); m_Clock.Run(true); }
		public void Stop() { m_Paused = false; m_Clock.Run(false); m_Clock.Set(0f); }
		public void Pause() { if (isPlaying) { m_Paused = true; m_Clock.Run(false); } }
		public void UnPause() { if (m_Paused) { m_Paused = false; m_Clock.Run(true); } }
	}

	public class AnimationClip : Object
	{
		public float frameRate { get; internal set; } = 30f;
		public float length { get; internal set; }
	}

	public class AnimationState
	{
		PlayClock m_Clock = PlayClock.New();

		internal AnimationState(AnimationClip clip, string name) { this.clip = clip; this.name = name; }

		public AnimationClip clip { get; private set; }
		public string name { get; private set; }
		public WrapMode wrapMode { get; set; }
		public float length { get { return clip != null ? clip.length : 0f; } }
		public float speed { get { return m_Clock.speed; } set { m_Clock.speed = value; } }

		bool Ends { get { return wrapMode != WrapMode.Loop && wrapMode != WrapMode.ClampForever; } }

		// Advances with the clock while playing; a clip that does not loop stops at its length.
		public float time
		{
			get { float t = m_Clock.raw; return Ends && m_Clock.running && t > length ? length : t; }
			set { m_Clock.Set(value); }
		}

		internal bool playing { get { return m_Clock.running && (!Ends || m_Clock.raw < length); } }

		internal void Start() { if (!playing) m_Clock.Set(0f); m_Clock.Run(true); }
		internal void Stop() { m_Clock.Run(false); m_Clock.Set(0f); }
	}

	public class Animation : Behaviour, IEnumerable
	{
		// The clips are what Instantiate copies; the states are made from them on first use.
		internal List<AnimationClip> m_Clips = new List<AnimationClip>();
		internal List<string> m_ClipNames = new List<string>();
		internal AnimationClip clip;
		[NonSerialized] List<AnimationState> m_States;

		public bool playAutomatically { get; set; } = true;

		internal void AddClip(AnimationClip c, string name)
		{
			m_Clips.Add(c);
			m_ClipNames.Add(name);
			if (m_States != null) m_States.Add(new AnimationState(c, name));
		}

		// As in Unity, the default clip starts by itself when playAutomatically is set (here on first use).
		List<AnimationState> States
		{
			get
			{
				if (m_States == null)
				{
					m_States = new List<AnimationState>();
					for (int i = 0; i < m_Clips.Count; i++) m_States.Add(new AnimationState(m_Clips[i], m_ClipNames[i]));
					AnimationState s = playAutomatically && clip != null ? m_States.Find(x => x.clip == clip) : null;
					if (s != null) s.Start();
				}
				return m_States;
			}
		}

		public AnimationState this[string name] { get { return States.Find(s => s.name == name); } }

		public AnimationClip GetClip(string name) { AnimationState s = this[name]; return s != null ? s.clip : null; }

		public bool IsPlaying(string name) { AnimationState s = this[name]; return s != null && s.playing; }

		public bool Play(string name)
		{
			AnimationState s = this[name];
			if (s == null) return false;
			foreach (AnimationState o in States) if (o != s) o.Stop();
			s.Start();
			return true;
		}

		/// <summary>
		/// fadeLength is ignored here: the named state starts at once and the others stop, whereas
		/// Unity blends between them over that time.
		/// </summary>
		public void CrossFade(string name, float fadeLength) { Play(name); }

		/// <summary>
		/// Does nothing here, whereas Unity applies the playing states at their current times.
		/// </summary>
		public void Sample() { }

		public IEnumerator GetEnumerator() { return States.GetEnumerator(); }
	}

	public class ParticleSystem : Component
	{
		[NonSerialized] PlayClock m_Clock = PlayClock.New();
		bool m_Paused;
		internal float duration = 5f;

		// As with Unity's play-on-awake, it plays from when it is made.
		public ParticleSystem() { m_Clock.Run(true); }

		public bool loop { get; internal set; }
		public bool enableEmission { get; set; } = true;
		public float playbackSpeed { get { return m_Clock.speed; } set { m_Clock.speed = value; } }
		public ParticleSystemSimulationSpace simulationSpace { get; set; }

		public bool isPlaying { get { return m_Clock.running && (loop || m_Clock.raw < duration); } }
		public bool isPaused { get { return m_Paused; } }
		public bool isStopped { get { return !isPlaying && !m_Paused; } }

		public float time
		{
			get
			{
				float t = m_Clock.raw;
				if (duration <= 0f) return 0f;
				return loop ? t - (float)Math.Floor(t / duration) * duration : Mathf.Clamp(t, 0f, duration);
			}
		}

		public void Play()
		{
			if (!m_Paused && !isPlaying) m_Clock.Set(0f);
			m_Paused = false;
			m_Clock.Run(true);
		}

		public void Pause() { if (isPlaying) { m_Paused = true; m_Clock.Run(false); } }
		public void Stop() { m_Paused = false; m_Clock.Run(false); m_Clock.Set(0f); }
	}
}

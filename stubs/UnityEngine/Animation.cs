// Stand-in for UnityEngine.Animation, AnimationState, AnimationClip and their enums (Unity is not on this machine):
// animates nothing; a played clip counts as playing for its length (at its speed, in Time), then stops.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum AnimationBlendMode { Blend = 0, Additive = 1 }
	public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }

	public class Motion : Object { }

	public class AnimationClip : Motion
	{
		public float length;
		public WrapMode wrapMode;
	}

	public class TrackedReference
	{
		public static implicit operator bool(TrackedReference _r) { return _r != null; }
	}

	public class AnimationState : TrackedReference
	{
		internal Animation m_owner;
		internal bool m_queued;

		public AnimationClip clip;
		public string name;
		public bool enabled;
		public float speed = 1f;
		public float time;
		public float weight;
		public WrapMode wrapMode;
		public AnimationBlendMode blendMode;

		public float length { get { return clip.length; } }

		// from its start (from its end when played backwards)
		internal void Start()
		{
			enabled = true;
			m_queued = false;
			time = speed < 0 ? length : 0f;
		}

		internal void Stop()
		{
			enabled = false;
			m_queued = false;
			time = 0f;
		}

		internal bool Loops
		{
			get
			{
				WrapMode w = wrapMode != WrapMode.Default ? wrapMode : m_owner.wrapMode != WrapMode.Default ? m_owner.wrapMode : clip.wrapMode;
				return w == WrapMode.Loop || w == WrapMode.PingPong || w == WrapMode.ClampForever;
			}
		}
	}

	public class Animation : Behaviour, IEnumerable
	{
		public AnimationClip clip;
		public bool playAutomatically = true;
		public WrapMode wrapMode;
		[SerializeField] AnimationClip[] m_Animations = new AnimationClip[0];	// its clips, as a prefab sets them
		List<AnimationState> m_states;

		// a state per clip, made on first use
		List<AnimationState> States
		{
			get
			{
				if (m_states == null)
				{
					m_states = new List<AnimationState>();
					foreach (AnimationClip c in m_Animations) AddClip(c, c.name);
				}
				return m_states;
			}
		}

		public AnimationState this[string _name] { get { return States.Find(s => s.name == _name); } }

		public void AddClip(AnimationClip _clip, string _name)
		{
			AnimationState state = this[_name];
			if (state == null) States.Add(state = new AnimationState { m_owner = this, name = _name });
			state.clip = _clip;
			state.wrapMode = _clip.wrapMode;
			if (clip == null) clip = _clip;
		}

		public bool isPlaying { get { return States.Exists(s => s.enabled); } }

		public bool Play() { return clip != null && Play(clip.name); }

		// stops the others; a playing clip goes on
		public bool Play(string _name)
		{
			AnimationState state = this[_name];
			if (state == null) return false;
			foreach (AnimationState s in States)
				if (s != state) s.Stop();
			if (!state.enabled) state.Start();
			return true;
		}

		public AnimationState PlayQueued(string _name) { return PlayQueued(_name, QueueMode.CompleteOthers); }

		// after the playing clips end, or now beside them
		public AnimationState PlayQueued(string _name, QueueMode _queue)
		{
			AnimationState state = this[_name];
			if (state == null) return null;
			if (_queue == QueueMode.PlayNow || !isPlaying) state.Start();
			else state.m_queued = true;
			return state;
		}

		public void Blend(string _name)
		{
			AnimationState state = this[_name];
			if (state != null && !state.enabled) state.Start();
		}

		// poses the object as its enabled states give at their times (nothing here: it animates nothing)
		public void Sample() { }

		public void Stop() { foreach (AnimationState s in States) s.Stop(); }
		public void Stop(string _name) { AnimationState s = this[_name]; if (s != null) s.Stop(); }

		public IEnumerator GetEnumerator() { return States.ToArray().GetEnumerator(); }

		// one frame: playing states move on and stop past their ends unless they loop; then the queued ones start
		internal void Advance(float _dt)
		{
			foreach (AnimationState s in States)
				if (s.enabled)
				{
					s.time += _dt * s.speed;
					if ((s.time > s.length || s.time < 0) && !s.Loops) s.Stop();
				}
			if (!isPlaying)
				foreach (AnimationState s in States)
					if (s.m_queued) s.Start();
		}

		void OnEnable()
		{
			if (playAutomatically && clip != null && !isPlaying) Play();
		}
	}
}

// Stand-in for UnityEngine.AnimationCurve and Keyframe (Unity is not on this machine): keyframes joined by cubic Hermite
// segments over their tangents; before the first and after the last key the curve clamps, loops or ping-pongs.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[Serializable]
	public struct Keyframe
	{
		public float time;
		public float value;
		public float inTangent;
		public float outTangent;

		public Keyframe(float _time, float _value, float _inTangent, float _outTangent) { time = _time; value = _value; inTangent = _inTangent; outTangent = _outTangent; }
	}

	[Serializable]
	public class AnimationCurve
	{
		List<Keyframe> m_keys = new List<Keyframe>(); // sorted by time

		public WrapMode preWrapMode = WrapMode.Clamp;
		public WrapMode postWrapMode = WrapMode.Clamp;

		public AnimationCurve() { }
		public AnimationCurve(params Keyframe[] _keys) { keys = _keys; }

		public Keyframe[] keys
		{
			get { return m_keys.ToArray(); }
			set { m_keys.Clear(); foreach (Keyframe k in value) AddKey(k); }
		}
		public int length { get { return m_keys.Count; } }

		// returns the key's index, or -1 when a key is already at that time
		public int AddKey(Keyframe _key)
		{
			int i = 0;
			while (i < m_keys.Count && m_keys[i].time < _key.time) i++;
			if (i < m_keys.Count && m_keys[i].time == _key.time) return -1;
			m_keys.Insert(i, _key);
			return i;
		}
		public void RemoveKey(int _index) { m_keys.RemoveAt(_index); }

		// a straight line from (_t0, _v0) to (_t1, _v1)
		public static AnimationCurve Linear(float _t0, float _v0, float _t1, float _v1)
		{
			float slope = _t1 != _t0 ? (_v1 - _v0) / (_t1 - _t0) : 0;
			return new AnimationCurve(new Keyframe(_t0, _v0, 0, slope), new Keyframe(_t1, _v1, slope, 0));
		}

		public float Evaluate(float _time)
		{
			if (m_keys.Count == 0) return 0;
			Keyframe first = m_keys[0], last = m_keys[m_keys.Count - 1];
			float span = last.time - first.time;
			if (_time < first.time || _time > last.time)
			{
				WrapMode mode = _time < first.time ? preWrapMode : postWrapMode;
				if (span <= 0 || (mode != WrapMode.Loop && mode != WrapMode.PingPong))
					return _time < first.time ? first.value : last.value;
				_time = first.time + (mode == WrapMode.Loop ? Mathf.Repeat(_time - first.time, span) : Mathf.PingPong(_time - first.time, span));
			}
			int i = 1;
			while (i < m_keys.Count - 1 && m_keys[i].time < _time) i++;
			if (m_keys.Count == 1) return first.value;
			Keyframe k0 = m_keys[i - 1], k1 = m_keys[i];
			float dt = k1.time - k0.time;
			if (dt <= 0 || float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return _time < k1.time ? k0.value : k1.value;
			float s = (_time - k0.time) / dt, s2 = s * s, s3 = s2 * s;
			return (2 * s3 - 3 * s2 + 1) * k0.value + (s3 - 2 * s2 + s) * dt * k0.outTangent + (-2 * s3 + 3 * s2) * k1.value + (s3 - s2) * dt * k1.inTangent;
		}
	}
}

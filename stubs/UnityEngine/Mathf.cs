// Stand-in for UnityEngine.Mathf (Unity is not on this machine): float maths over System.Math.
using System;

namespace UnityEngine
{
	public static class Mathf
	{
		public const float PI = (float)Math.PI;
		public const float Deg2Rad = PI / 180f;
		public const float Rad2Deg = 180f / PI;

		public static float Abs(float _f) { return Math.Abs(_f); }
		public static int Abs(int _i) { return Math.Abs(_i); }
		public static float Sqrt(float _f) { return (float)Math.Sqrt(_f); }
		public static float Sin(float _f) { return (float)Math.Sin(_f); }
		public static float Cos(float _f) { return (float)Math.Cos(_f); }

		public static float Min(float _a, float _b) { return _a < _b ? _a : _b; }
		public static int Min(int _a, int _b) { return _a < _b ? _a : _b; }
		public static float Max(float _a, float _b) { return _a > _b ? _a : _b; }
		public static int Max(int _a, int _b) { return _a > _b ? _a : _b; }
		public static float Clamp(float _v, float _min, float _max) { return _v < _min ? _min : _v > _max ? _max : _v; }
		public static int Clamp(int _v, int _min, int _max) { return _v < _min ? _min : _v > _max ? _max : _v; }
		public static float Clamp01(float _v) { return Clamp(_v, 0, 1); }

		// halves go to the even number
		public static float Round(float _f) { return (float)Math.Round(_f); }
		public static int CeilToInt(float _f) { return (int)Math.Ceiling(_f); }

		public static float Lerp(float _a, float _b, float _t) { return _a + (_b - _a) * Clamp01(_t); }
		// _t wrapped into [0, _length)
		public static float Repeat(float _t, float _length) { return Clamp(_t - (float)Math.Floor(_t / _length) * _length, 0, _length); }
		// _t going back and forth between 0 and _length
		public static float PingPong(float _t, float _length) { _t = Repeat(_t, _length * 2); return _length - Math.Abs(_t - _length); }
	}
}

// Stand-in for UnityEngine.Vector4 (Unity is not on this machine): a 4D vector with real maths.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Vector4
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public Vector4(float _x, float _y, float _z, float _w) { x = _x; y = _y; z = _z; w = _w; }

		public static Vector4 zero { get { return new Vector4(0, 0, 0, 0); } }

		public float sqrMagnitude { get { return x * x + y * y + z * z + w * w; } }

		public static Vector4 operator -(Vector4 _a, Vector4 _b) { return new Vector4(_a.x - _b.x, _a.y - _b.y, _a.z - _b.z, _a.w - _b.w); }
		// equal when closer than 1e-5, as in Unity
		public static bool operator ==(Vector4 _a, Vector4 _b) { return (_a - _b).sqrMagnitude < 1e-10f; }
		public static bool operator !=(Vector4 _a, Vector4 _b) { return !(_a == _b); }


		public override bool Equals(object _o) { return _o is Vector4 v && x.Equals(v.x) && y.Equals(v.y) && z.Equals(v.z) && w.Equals(v.w); }
		public override int GetHashCode() { return HashCode.Combine(x, y, z, w); }
		public override string ToString() { return string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w); }
	}
}

// Stand-in for UnityEngine.Matrix4x4 (Unity is not on this machine): a 4x4 transform matrix (column vectors) with real maths.
using System;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public struct Matrix4x4
	{
		[InlineArray(16)]
		struct Cells { float m_first; }

		Cells m_cells; // row-major: [row * 4 + column]

		public float this[int _row, int _column]
		{
			get { return m_cells[_row * 4 + _column]; }
			set { m_cells[_row * 4 + _column] = value; }
		}

		public static Matrix4x4 identity { get { return Scale(Vector3.one); } }

		public static Matrix4x4 Scale(Vector3 _s)
		{
			Matrix4x4 m = new Matrix4x4();
			m[0, 0] = _s.x; m[1, 1] = _s.y; m[2, 2] = _s.z; m[3, 3] = 1;
			return m;
		}

		public static Matrix4x4 Translate(Vector3 _t)
		{
			Matrix4x4 m = identity;
			m[0, 3] = _t.x; m[1, 3] = _t.y; m[2, 3] = _t.z;
			return m;
		}

		// the columns are the rotated unit axes
		public static Matrix4x4 Rotate(Quaternion _q)
		{
			Matrix4x4 m = identity;
			Vector3[] axes = { _q * Vector3.right, _q * Vector3.up, _q * Vector3.forward };
			for (int c = 0; c < 3; c++)
			{
				m[0, c] = axes[c].x; m[1, c] = axes[c].y; m[2, c] = axes[c].z;
			}
			return m;
		}

		// translation * rotation * scale
		public static Matrix4x4 TRS(Vector3 _pos, Quaternion _q, Vector3 _s) { return Translate(_pos) * Rotate(_q) * Scale(_s); }

		public static Matrix4x4 operator *(Matrix4x4 _a, Matrix4x4 _b)
		{
			Matrix4x4 m = new Matrix4x4();
			for (int r = 0; r < 4; r++)
				for (int c = 0; c < 4; c++)
					m[r, c] = _a[r, 0] * _b[0, c] + _a[r, 1] * _b[1, c] + _a[r, 2] * _b[2, c] + _a[r, 3] * _b[3, c];
			return m;
		}


		public override string ToString()
		{
			string s = "";
			for (int r = 0; r < 4; r++)
				s += string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:F5}\t{1:F5}\t{2:F5}\t{3:F5}\n", this[r, 0], this[r, 1], this[r, 2], this[r, 3]);
			return s;
		}
	}
}

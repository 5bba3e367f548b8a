// Stand-in for UnityEngine.Transform (Unity is not on this machine): a real hierarchy of local position, rotation
// and scale; world values are computed through the parents.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform m_parent;
		internal readonly List<Transform> m_children = new List<Transform>();
		internal Vector3 m_localPosition = Vector3.zero;
		internal Quaternion m_localRotation = Quaternion.identity;
		internal Vector3 m_localScale = Vector3.one;

		internal Transform() { }

		public Vector3 localPosition { get { return m_localPosition; } set { m_localPosition = value; } }
		public Quaternion localRotation { get { return m_localRotation; } set { m_localRotation = value; } }
		public Vector3 localScale { get { return m_localScale; } set { m_localScale = value; } }
		public Vector3 localEulerAngles { get { return m_localRotation.eulerAngles; } set { m_localRotation = Quaternion.Euler(value); } }

		public Vector3 position
		{
			get { return m_parent == null ? m_localPosition : m_parent.TransformPoint(m_localPosition); }
			set { m_localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation; }
			set { m_localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 lossyScale { get { return m_parent == null ? m_localScale : Mul(m_parent.lossyScale, m_localScale); } }

		public Vector3 TransformPoint(Vector3 _p)
		{
			Vector3 p = m_localPosition + m_localRotation * Mul(m_localScale, _p);
			return m_parent == null ? p : m_parent.TransformPoint(p);
		}

		public Vector3 InverseTransformPoint(Vector3 _p)
		{
			Vector3 p = Quaternion.Inverse(m_localRotation) * ((m_parent == null ? _p : m_parent.InverseTransformPoint(_p)) - m_localPosition);
			return new Vector3(Div(p.x, m_localScale.x), Div(p.y, m_localScale.y), Div(p.z, m_localScale.z));
		}
		static float Div(float _a, float _b) { return _b == 0 ? 0 : _a / _b; }
		static Vector3 Mul(Vector3 _a, Vector3 _b) { return new Vector3(_a.x * _b.x, _a.y * _b.y, _a.z * _b.z); }

		// ---- hierarchy -----------------------------------------------------------------------------------------------

		// keeps the world position, rotation and scale, as in Unity
		public Transform parent
		{
			get { return m_parent; }
			set { SetParent(value, true); }
		}

		public void SetParent(Transform _parent, bool _worldPositionStays)
		{
			if (_parent == m_parent) return;
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			gameObject.ChangeHierarchy(() =>
			{
				if (m_parent != null) m_parent.m_children.Remove(this);
				m_parent = _parent;
				if (_parent != null) _parent.m_children.Add(this);
			});
			if (!_worldPositionStays) return;
			position = pos;
			rotation = rot;
			Vector3 ps = _parent == null ? Vector3.one : _parent.lossyScale;
			m_localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
		}

		public Transform root { get { return m_parent == null ? this : m_parent.root; } }
		public int childCount { get { return m_children.Count; } }
		/// <summary>
		/// An index out of range throws the List's ArgumentOutOfRangeException, not the
		/// UnityException that Unity raises for a child out of bounds.
		/// </summary>
		public Transform GetChild(int _index) { return m_children[_index]; }

		// a child by name, or a path of names separated by '/'
		public Transform Find(string _name)
		{
			Transform t = this;
			foreach (string part in _name.Split('/'))
			{
				t = t.m_children.Find(c => c.gameObject.m_name == part);
				if (t == null) return null;
			}
			return t;
		}

		/// <summary>
		/// This iterates a copy of the children taken when the loop starts, so reparenting or
		/// destroying children inside the loop skips none. Unity's enumerator reads the live child
		/// list by index.
		/// </summary>
		public IEnumerator GetEnumerator() { return m_children.ToArray().GetEnumerator(); }
	}
}

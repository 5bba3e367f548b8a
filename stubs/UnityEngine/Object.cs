// Stand-in for UnityEngine.Object, HideFlags and ScriptableObject (Unity is not on this machine): Unity's null test
// (a destroyed object == null), names, ids, Instantiate as a deep copy of a hierarchy, Destroy at the end of the frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	[Flags]
	public enum HideFlags
	{
		HideInHierarchy = 1,
		DontSaveInEditor = 4,
		NotEditable = 8,
		DontSave = 52,
		HideAndDontSave = 61,
	}

	public class Object
	{
		static int s_nextId;

		internal string m_name = "";
		internal bool m_destroyed;
		readonly int m_id = ++s_nextId;

		public HideFlags hideFlags { get; set; }

		// a component shares its GameObject's name
		public string name
		{
			get { return this is Component c ? c.gameObject.m_name : m_name; }
			set { if (this is Component c) c.gameObject.m_name = value; else m_name = value; }
		}

		public int GetInstanceID() { return m_id; }

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		static bool IsNull(Object _o) { return (object)_o == null || _o.m_destroyed; }

		public static bool operator ==(Object _a, Object _b)
		{
			bool na = IsNull(_a), nb = IsNull(_b);
			return na || nb ? na && nb : ReferenceEquals(_a, _b);
		}
		public static bool operator !=(Object _a, Object _b) { return !(_a == _b); }
		public static implicit operator bool(Object _o) { return !IsNull(_o); }
		// two objects are the same object (destroyed ones too, so that lists remove the right one); a destroyed one equals null
		public override bool Equals(object _o) { return _o == null ? IsNull(this) : ReferenceEquals(this, _o); }
		public override int GetHashCode() { return m_id; }

		// ---- Destroy -----------------------------------------------------------------------------------------------

		// at the end of the current frame (of the next one, between frames)
		public static void Destroy(Object _obj) { Destroy(_obj, 0f); }
		public static void Destroy(Object _obj, float _t)
		{
			if (_obj) Host.s_toDestroy.Add(new KeyValuePair<Object, float>(_obj, Time.time + _t));
		}

		public static void DestroyImmediate(Object _obj)
		{
			if (!_obj) return;
			if (_obj is GameObject go) go.DestroyNow();
			else if (_obj is Transform) Debug.LogError("Can't destroy Transform component of '" + _obj.name + "'.");
			else if (_obj is Component c) c.Leave();
			else _obj.m_destroyed = true;
		}

		// ---- Instantiate ----------------------------------------------------------------------------------------------

		public static Object Instantiate(Object _original)
		{
			Transform tr = _original is GameObject g ? g.transform : _original is Component c ? c.transform : null;
			return tr == null ? Clone(_original) : Instantiate(_original, tr.position, tr.rotation);
		}

		// a GameObject or a component's GameObject: copies its whole hierarchy, at the root of the scene;
		// references between the copied objects point at the copies
		public static Object Instantiate(Object _original, Vector3 _position, Quaternion _rotation)
		{
			GameObject srcRoot = _original is GameObject g ? g : _original is Component c ? c.gameObject : null;
			if (srcRoot == null) return Clone(_original);

			var map = new Dictionary<Object, Object>();
			GameObject root = CreateCopies(srcRoot, null, map);
			root.m_name = srcRoot.m_name + "(Clone)";
			foreach (var pair in map)
				if (pair.Key is Component src && !(src is Transform))
					CopyFields(src, pair.Value, map, 0);
			root.transform.m_localPosition = _position;
			root.transform.m_localRotation = _rotation;
			root.transform.m_localScale = srcRoot.transform.m_localScale;
			if (root.m_activeSelf) root.Activate();
			return map[_original];
		}

		static GameObject CreateCopies(GameObject _src, Transform _parent, Dictionary<Object, Object> _map)
		{
			var go = new GameObject(_src.m_name, _parent);
			go.m_activeSelf = _src.m_activeSelf;
			go.layer = _src.layer;
			go.tag = _src.tag;
			go.hideFlags = _src.hideFlags;
			Transform st = _src.transform, t = go.transform;
			t.m_localPosition = st.m_localPosition;
			t.m_localRotation = st.m_localRotation;
			t.m_localScale = st.m_localScale;
			_map[_src] = go;
			_map[st] = t;
			foreach (Component sc in _src.m_components)
				if (!(sc is Transform))
				{
					Component cc = (Component)Activator.CreateInstance(sc.GetType(), true);
					go.Attach(cc);
					if (sc is Behaviour sb) ((Behaviour)cc).m_enabled = sb.m_enabled;
					_map[sc] = cc;
				}
			foreach (Transform child in st.m_children)
				CreateCopies(child.gameObject, t, _map);
			return go;
		}

		// another Object (a material, a mesh, a ScriptableObject...): a field by field copy
		static Object Clone(Object _original)
		{
			Object copy = (Object)Activator.CreateInstance(_original.GetType(), true);
			CopyFields(_original, copy, new Dictionary<Object, Object>(), 0);
			copy.m_name = _original.m_name + "(Clone)";
			copy.hideFlags = _original.hideFlags;
			if (copy is ScriptableObject so) Host.Enable(so);
			return copy;
		}

		// the fields that Unity saves: public or [SerializeField], not static/readonly/[NonSerialized], of a savable type;
		// the stand-in's own engine types keep all their fields
		internal static void CopyFields(object _src, object _dst, Dictionary<Object, Object> _map, int _depth)
		{
			for (Type t = _src.GetType(); t != null && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				bool engine = t.Namespace == "UnityEngine";
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsNotSerialized || !engine && (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true)) || !IsSavable(f.FieldType)))
						continue;
					f.SetValue(_dst, CopyValue(f.GetValue(_src), _map, _depth));
				}
			}
		}

		static bool IsSavable(Type _t)
		{
			if (_t.IsArray) return _t.GetArrayRank() == 1 && IsSavable(_t.GetElementType());
			if (_t.IsGenericType && _t.GetGenericTypeDefinition() == typeof(List<>)) return IsSavable(_t.GetGenericArguments()[0]);
			return _t.IsPrimitive || _t.IsEnum || _t == typeof(string) || typeof(Object).IsAssignableFrom(_t)
				|| (_t.IsSerializable && !typeof(Delegate).IsAssignableFrom(_t) && !typeof(IEnumerable).IsAssignableFrom(_t))
				|| (_t.IsValueType && _t.Namespace == "UnityEngine");
		}

		static object CopyValue(object _v, Dictionary<Object, Object> _map, int _depth)
		{
			if (_v == null || _v is string || _v.GetType().IsPrimitive || _v.GetType().IsEnum) return _v;
			if (_v is Object o) return _map.TryGetValue(o, out Object copy) ? copy : o;
			if (_v is Array a)
			{
				Array na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), _map, _depth), i);
				return na;
			}
			if (_v is IDictionary d)
			{
				IDictionary nd = (IDictionary)Activator.CreateInstance(_v.GetType());
				foreach (DictionaryEntry e in d) nd[CopyValue(e.Key, _map, _depth)] = CopyValue(e.Value, _map, _depth);
				return nd;
			}
			if (_v is IList l && _v.GetType().IsGenericType)
			{
				IList nl = (IList)Activator.CreateInstance(_v.GetType());
				foreach (object e in l) nl.Add(CopyValue(e, _map, _depth));
				return nl;
			}
			if (_v.GetType().Namespace == "UnityEngine" && _v.GetType().IsValueType) return _v;
			// Unity saves plain objects by value, to a depth of 7
			if (_depth >= 7) return null;
			Type t = _v.GetType();
			object n = t.IsValueType ? _v : t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
			CopyFields(_v, n, _map, _depth + 1);
			return n;
		}
	}

	// Stand-in for UnityEngine.ScriptableObject: a data object outside the scene.
	public class ScriptableObject : Object
	{
	}
}

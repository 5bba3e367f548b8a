// Stand-in for UnityEngine.GameObject, Component, Behaviour and MonoBehaviour (Unity is not on this machine):
// components on objects in a hierarchy, activation with Awake/OnEnable/OnDisable, coroutines, OnDestroy.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_components = new List<Component>();
		internal bool m_activeSelf = true;
		internal readonly bool m_prefab;	// a template loaded by Resources: out of the scene, never woken
		readonly Transform m_transform;

		/// <summary>
		/// Any int is kept here, while Unity accepts only layers 0 to 31 and logs an error for any
		/// other value.
		/// </summary>
		public int layer { get; set; }
		public string tag { get; set; } = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string _name) : this(_name, null) { }
		internal GameObject(string _name, Transform _parent)
		{
			m_name = _name;
			m_transform = new Transform();
			Attach(m_transform);
			m_transform.m_parent = _parent;
			if (_parent != null) _parent.m_children.Add(m_transform);
			m_prefab = Host.s_prefabBuilding > 0;
			if (!m_prefab) Host.s_objects.Add(this);
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return m_transform; } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }

		internal void Attach(Component _c)
		{
			_c.m_gameObject = this;
			m_components.Add(_c);
		}

		// ---- components ----------------------------------------------------------------------------------------------

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type _type)
		{
			foreach (RequireComponent rc in _type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
					if (req != null && GetComponent(req) == null) AddComponent(req);
			Component c = (Component)Activator.CreateInstance(_type, true);
			if (c is MonoBehaviour) Host.FillSerialized(c);
			Attach(c);
			if (activeInHierarchy) Host.Wake(c);
			return c;
		}

		public Component GetComponent(Type _type)
		{
			foreach (Component c in m_components)
				if (_type.IsInstanceOfType(c) && !c.m_destroyed) return c;
			return null;
		}
		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }

		public T[] GetComponents<T>() where T : Component
		{
			var list = new List<T>();
			foreach (Component c in m_components)
				if (c is T t && !c.m_destroyed) list.Add(t);
			return list.ToArray();
		}

		// itself first, then its children, depth first; active objects only
		public T GetComponentInChildren<T>() where T : Component
		{
			T[] all = GetComponentsInChildren<T>(false);
			return all.Length > 0 ? all[0] : null;
		}
		public T[] GetComponentsInChildren<T>() where T : Component { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool _includeInactive) where T : Component
		{
			var list = new List<T>();
			foreach (GameObject go in Subtree())
				if (_includeInactive || go.activeInHierarchy)
					foreach (Component c in go.m_components)
						if (c is T t && !c.m_destroyed) list.Add(t);
			return list.ToArray();
		}

		// itself, then each child's subtree in turn (depth first, as Unity wakes and lists them)
		internal List<GameObject> Subtree()
		{
			var list = new List<GameObject>();
			AddSubtree(list);
			return list;
		}

		void AddSubtree(List<GameObject> _list)
		{
			_list.Add(this);
			foreach (Transform child in m_transform.m_children)
				child.gameObject.AddSubtree(_list);
		}

		// ---- activation ----------------------------------------------------------------------------------------------

		public bool activeSelf { get { return m_activeSelf; } }
		public bool activeInHierarchy
		{
			get { return m_activeSelf && !m_destroyed && (m_transform.m_parent == null || m_transform.m_parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool _value)
		{
			if (m_activeSelf != _value) ChangeHierarchy(() => m_activeSelf = _value);
		}

		// runs _change (activation or parent), then wakes/enables the objects under this one that became active and
		// disables those that became inactive
		internal void ChangeHierarchy(Action _change)
		{
			List<GameObject> subtree = Subtree();
			var wasActive = new bool[subtree.Count];
			for (int i = 0; i < subtree.Count; i++) wasActive[i] = subtree[i].activeInHierarchy;
			_change();
			for (int i = 0; i < subtree.Count; i++)
			{
				bool now = subtree[i].activeInHierarchy;
				if (now == wasActive[i]) continue;
				foreach (Component c in subtree[i].m_components.ToArray())
					if (now) Host.Wake(c);
					else Host.Sleep(c);
			}
		}

		internal void Activate()
		{
			foreach (GameObject go in Subtree())
				if (go.activeInHierarchy)
					foreach (Component c in go.m_components.ToArray()) Host.Wake(c);
		}

		// ---- destruction ---------------------------------------------------------------------------------------------

		internal void DestroyNow()
		{
			if (m_destroyed) return;
			Transform parent = m_transform.m_parent;
			List<GameObject> subtree = Subtree();
			foreach (GameObject go in subtree)
				foreach (Component c in go.m_components.ToArray())
					c.Leave();
			foreach (GameObject go in subtree)
			{
				go.m_destroyed = true;
				Host.s_objects.Remove(go);
			}
			if (parent != null) parent.m_children.Remove(m_transform);
			m_transform.m_parent = null;
		}
	}

	public class Component : Object
	{
		internal GameObject m_gameObject;
		internal bool m_awake;

		public GameObject gameObject { get { return m_gameObject; } }
		public Transform transform { get { return m_gameObject.transform; } }
		public Renderer renderer { get { return m_gameObject.renderer; } }
		public Camera camera { get { return m_gameObject.camera; } }
		public Animation animation { get { return m_gameObject.animation; } }

		public Component GetComponent(Type _type) { return m_gameObject.GetComponent(_type); }
		public T GetComponent<T>() where T : Component { return m_gameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T>() where T : Component { return m_gameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool _includeInactive) where T : Component { return m_gameObject.GetComponentsInChildren<T>(_includeInactive); }

		// OnDisable and OnDestroy (for a woken component), then off its object
		internal void Leave()
		{
			if (m_destroyed) return;
			Host.Sleep(this);
			if (m_awake) Host.Send(this, "OnDestroy");
			m_destroyed = true;
			m_gameObject.m_components.Remove(this);
		}
	}

	public class Behaviour : Component
	{
		internal bool m_enabled = true;
		internal bool m_live;	// OnEnable sent, OnDisable not yet

		public bool enabled
		{
			get { return m_enabled; }
			set
			{
				m_enabled = value;
				if (value) { if (m_awake && !m_destroyed && m_gameObject.activeInHierarchy) Host.Wake(this); }
				else if (m_live) { m_live = false; Host.Send(this, "OnDisable"); }
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_started;

		/// <summary>
		/// Starts even when the object is inactive, while Unity refuses to start a coroutine on an
		/// inactive object and logs an error.
		/// </summary>
		public Coroutine StartCoroutine(IEnumerator _routine)
		{
			var co = new Coroutine(this, _routine);
			Host.s_coroutines.Add(co);
			co.Step();
			return co;
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine co in Host.s_coroutines)
				if (co.m_owner == this) co.m_done = true;
		}
	}
}

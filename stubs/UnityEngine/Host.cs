// The stand-in engine's host (not Unity's API): runs frames of the MonoBehaviour life cycle, feeds input, holds the
// scenes that Application.LoadLevelAdditiveAsync loads. Used by the start (run/) and by the tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Host
	{
		internal static readonly List<GameObject> s_objects = new List<GameObject>();
		internal static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		internal static readonly List<KeyValuePair<Object, float>> s_toDestroy = new List<KeyValuePair<Object, float>>();
		internal static readonly Dictionary<string, Action> s_scenes = new Dictionary<string, Action>();
		internal static readonly HashSet<KeyCode> s_keys = new HashSet<KeyCode>(), s_keysDown = new HashSet<KeyCode>(), s_keysUp = new HashSet<KeyCode>();
		internal static readonly Dictionary<string, float> s_axes = new Dictionary<string, float>();
		internal static readonly bool[] s_mouse = new bool[3], s_mouseDown = new bool[3];
		internal static int s_prefabBuilding;	// > 0 while Resources builds a prefab: its objects are templates
		internal static bool s_inFrame;
		internal static int s_framesDone;

		public static Vector3 mousePosition;
		/// <summary>
		/// A folder under the system temp path, while Unity gives a per-platform folder belonging
		/// to the application.
		/// </summary>
		public static string persistentDataPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "unity-stand-in");
		public static bool quitRequested;

		public static string resourcesPath
		{
			get { return Resources.root; }
			set { Resources.root = value; }
		}

		// ---- the frame -----------------------------------------------------------------------------------------------

		public static void Frame()
		{
			s_inFrame = true;
			// Each frame lasts timeScale/60 seconds of game time and sends FixedUpdate exactly
			// once, while Unity measures the frame's real length and sends FixedUpdate as many
			// times as its fixed timestep fits, which may be none or several.
			Time.s_deltaTime = Time.timeScale / 60f;
			Time.s_time += Time.s_deltaTime;
			Time.s_frameCount++;

			Each(null, b => { if (!b.m_started) { b.m_started = true; Run(b, "Start"); } });
			Each("FixedUpdate", null);
			Each("Update", null);
			foreach (GameObject go in AllGameObjects())
				if (go.activeInHierarchy)
					foreach (Animation a in go.GetComponents<Animation>())
						if (a.enabled) a.Advance(Time.s_deltaTime);
			foreach (Coroutine co in s_coroutines.ToArray())
				if (!co.m_done && co.m_steppedFrame != Time.s_frameCount && co.Ready()) co.Step();
			s_coroutines.RemoveAll(co => co.m_done);
			Each("LateUpdate", null);
			Each("OnGUI", null);

			foreach (var pair in s_toDestroy.ToArray())
				if (pair.Value <= Time.s_time + Time.c_epsilon)
				{
					s_toDestroy.Remove(pair);
					Object.DestroyImmediate(pair.Key);
				}
			s_keysDown.Clear(); s_keysUp.Clear();
			Array.Clear(s_mouseDown, 0, 3);
			s_inFrame = false;
			s_framesDone = Time.s_frameCount;
		}

		// to every enabled behaviour of an active object (started ones for a message), in creation order,
		// if it still is when its turn comes
		static void Each(string _message, Action<MonoBehaviour> _call)
		{
			var list = new List<MonoBehaviour>();
			foreach (GameObject go in AllGameObjects())
				foreach (Component c in go.m_components)
					if (c is MonoBehaviour b && b.m_live) list.Add(b);
			foreach (MonoBehaviour b in list)
				if (b.m_live && !b.m_destroyed)
				{
					if (_call != null) _call(b);
					else if (b.m_started) Send(b, _message);
				}
		}

		internal static GameObject[] AllGameObjects() { return s_objects.ToArray(); }

		// a loaded ScriptableObject
		internal static void Enable(ScriptableObject _so) { Send(_so, "OnEnable"); }

		// Awake once, then OnEnable if the behaviour is enabled
		internal static void Wake(Component _c)
		{
			if (_c.m_destroyed || _c.m_gameObject.m_prefab) return;
			if (!_c.m_awake)
			{
				_c.m_awake = true;
				Run(_c, "Awake");
			}
			if (_c is Behaviour b && b.m_enabled && !b.m_live && !b.m_destroyed && b.m_gameObject.activeInHierarchy)
			{
				b.m_live = true;
				Run(b, "OnEnable");
			}
		}

		// OnDisable, and its coroutines stop, when its object leaves
		internal static void Sleep(Component _c)
		{
			if (_c is Behaviour b && b.m_live)
			{
				b.m_live = false;
				Send(b, "OnDisable");
			}
			if (_c is MonoBehaviour mb) mb.StopAllCoroutines();
		}

		// ---- messages by name ----------------------------------------------------------------------------------------

		static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> s_methods = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();

		// calls the parameterless method of that name (private ones too), as Unity does; an exception is logged
		internal static object Send(object _target, string _method)
		{
			var key = new KeyValuePair<Type, string>(_target.GetType(), _method);
			if (!s_methods.TryGetValue(key, out MethodInfo m))
			{
				for (Type t = _target.GetType(); m == null && t != null && t != typeof(MonoBehaviour) && t != typeof(Object); t = t.BaseType)
					m = t.GetMethod(_method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				s_methods[key] = m;
			}
			if (m == null) return null;
			try
			{
				return m.Invoke(_target, null);
			}
			catch (TargetInvocationException e)
			{
				Console.Error.WriteLine("Exception in " + _target.GetType().Name + "." + _method + ": " + e.InnerException);
				return null;
			}
		}

		// a message that may be a coroutine (Start, Awake, OnEnable returning IEnumerator)
		static void Run(Component _c, string _method)
		{
			object r = Send(_c, _method);
			if (r is IEnumerator e && _c is MonoBehaviour mb) mb.StartCoroutine(e);
		}

		internal static void SendToAll(string _method)
		{
			foreach (GameObject go in AllGameObjects())
				foreach (Component c in go.m_components.ToArray())
					if (c is MonoBehaviour) Send(c, _method);
		}

		// ---- serialized fields ---------------------------------------------------------------------------------------

		// as Unity leaves a new component or asset: its serialized fields (public or [SerializeField]) that the code
		// leaves null hold an empty array, list or string, or a new instance of their [Serializable] class
		internal static void FillSerialized(object _target, int _depth = 0)
		{
			if (_depth > 7) return;
			for (Type t = _target.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || f.GetValue(_target) != null) continue;
					Type ft = f.FieldType;
					if (ft == typeof(string)) f.SetValue(_target, "");
					else if (ft.IsArray) f.SetValue(_target, Array.CreateInstance(ft.GetElementType(), 0));
					else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(_target, Activator.CreateInstance(ft));
					else if (ft.IsClass && !ft.IsAbstract && ft.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(ft)
						&& !typeof(Delegate).IsAssignableFrom(ft) && ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
					{
						object value = Activator.CreateInstance(ft, true);
						FillSerialized(value, _depth + 1);
						f.SetValue(_target, value);
					}
				}
		}

		// ---- scenes --------------------------------------------------------------------------------------------------

		public static void RegisterScene(string _name, Action _build) { s_scenes[_name] = _build; }

		// ---- input ---------------------------------------------------------------------------------------------------

		public static void SetKey(KeyCode _key, bool _down)
		{
			if (_down == s_keys.Contains(_key)) return;
			if (_down) { s_keys.Add(_key); s_keysDown.Add(_key); }
			else { s_keys.Remove(_key); s_keysUp.Add(_key); }
		}

		public static void SetMouseButton(int _button, bool _down)
		{
			if (_down == s_mouse[_button]) return;
			s_mouse[_button] = _down;
			if (_down) s_mouseDown[_button] = true;
		}

		public static void SetAxis(string _axis, float _value) { s_axes[_axis] = _value; }

		public static void PressGuiButton(string _label) { GuiInput.Press(_label); }
		public static void TypeText(string _text) { GuiInput.Type(_text); }

		// ---- reset ---------------------------------------------------------------------------------------------------

		public static void Reset()
		{
			foreach (GameObject go in AllGameObjects())
				if (go.transform.m_parent == null) go.DestroyNow();
			s_objects.Clear();
			s_coroutines.Clear();
			s_toDestroy.Clear();
			s_scenes.Clear();
			s_keys.Clear(); s_keysDown.Clear(); s_keysUp.Clear();
			s_axes.Clear();
			GuiInput.Clear();
			Array.Clear(s_mouse, 0, 3); Array.Clear(s_mouseDown, 0, 3);
			mousePosition = Vector3.zero;
			quitRequested = false;
			Time.s_time = 0; Time.s_frameCount = 0; Time.s_deltaTime = 1f / 60f; Time.timeScale = 1;
			s_framesDone = 0;
			s_inFrame = false;
		}
	}

	// ---- coroutines ------------------------------------------------------------------------------------------------

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_seconds;
		public WaitForSeconds(float _seconds) { m_seconds = _seconds; }
	}

	// a coroutine: stepped once a frame after Update, when what it waits for is over
	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour m_owner;
		internal readonly string m_method;
		readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		internal bool m_done;
		internal int m_steppedFrame;
		object m_wait;
		float m_resumeTime;

		internal Coroutine(MonoBehaviour _owner, IEnumerator _routine)
		{
			m_owner = _owner;
			m_method = _routine.GetType().Name.Split('>')[0].TrimStart('<');
			m_stack.Push(_routine);
		}

		internal bool Ready()
		{
			if (m_owner.m_destroyed) { m_done = true; return false; }
			if (m_wait is WaitForSeconds) return Time.time + Time.c_epsilon >= m_resumeTime;
			if (m_wait is Coroutine co) return co.m_done;
			if (m_wait is AsyncOperation op) return op.isDone;
			if (m_wait is WWW www) return www.isDone;
			return true;
		}

		internal void Step()
		{
			m_steppedFrame = Time.frameCount;
			while (m_stack.Count > 0)
			{
				IEnumerator top = m_stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Console.Error.WriteLine("Exception in coroutine " + m_method + " of " + m_owner.GetType().Name + ": " + e);
					m_done = true;
					return;
				}
				if (m_done) return;
				if (!more) { m_stack.Pop(); continue; }
				m_wait = top.Current;
				if (m_wait is IEnumerator nested) { m_stack.Push(nested); continue; }
				if (m_wait is WaitForSeconds w) m_resumeTime = Time.time + w.m_seconds;
				return;
			}
			m_done = true;
			// a coroutine that waits for this one goes on at once, as in Unity
			foreach (Coroutine co in Host.s_coroutines.ToArray())
				if (co.m_wait == this && !co.m_done && co.Ready()) co.Step();
		}
	}

	// a scene loading; done after the frame in which it was asked
	public class AsyncOperation : YieldInstruction
	{
		internal int m_doneAfterFrame;
		public bool isDone { get { return Host.s_framesDone >= m_doneAfterFrame; } }
	}

	// ---- time, screen, application ---------------------------------------------------------------------------------

	public static class Time
	{
		internal static float s_deltaTime = 1f / 60f, s_time;
		internal static int s_frameCount;
		internal const float c_epsilon = 1e-4f;	// a wait of n frames' worth of seconds ends after n frames, despite float sums

		public static float deltaTime { get { return s_deltaTime; } }
		public static float time { get { return s_time; } }
		public static int frameCount { get { return s_frameCount; } }
		public static float timeScale { get; set; } = 1f;
	}

	public static class Screen
	{
		/// <summary>
		/// A fixed 1280 by 720 here, while Unity reports the real screen or window size.
		/// </summary>
		public static int width { get { return 1280; } }
		public static int height { get { return 720; } }
		public static bool showCursor { get; set; } = true;
	}

	public static class Application
	{
		public static int targetFrameRate { get; set; } = -1;
		public static string persistentDataPath { get { return Host.persistentDataPath; } }

		/// <summary>
		/// The scene's builder runs inside this call, before it returns, while Unity loads the
		/// level in the background over later frames.
		/// </summary>
		public static AsyncOperation LoadLevelAdditiveAsync(string _name)
		{
			if (Host.s_scenes.TryGetValue(_name, out Action build)) build();
			else Debug.LogError("Level '" + _name + "' couldn't be loaded because it has not been registered (Host.RegisterScene)");
			return new AsyncOperation { m_doneAfterFrame = Host.s_inFrame ? Time.frameCount : Time.frameCount + 1 };
		}

		/// <summary>
		/// Only sets quitRequested and sends OnApplicationQuit at once, while Unity closes the
		/// player and ignores the call in the editor.
		/// </summary>
		public static void Quit()
		{
			Host.quitRequested = true;
			Host.SendToAll("OnApplicationQuit");
		}

		/// <summary>
		/// Only prints the URL, while Unity opens it with the system's browser or handler.
		/// </summary>
		public static void OpenURL(string _url) { Console.WriteLine("OpenURL: " + _url); }
	}
}

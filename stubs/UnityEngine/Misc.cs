// Stand-in for the rest of UnityEngine's types that the game names (Unity is not on this machine): the attributes,
// AudioSource/AudioClip (no sound) and ParticleSystem (no particles) hold their values, Collider/CharacterController (no physics: Move moves the
// transform) and WWW (fetches the URL with System.Net.Http).
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	// ---- attributes ------------------------------------------------------------------------------------------------

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0, m_Type1, m_Type2;
		public RequireComponent(Type _type) { m_Type0 = _type; }
	}

	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
	public abstract class PropertyAttribute : Attribute { }
	public sealed class MultilineAttribute : PropertyAttribute
	{
		public readonly int lines;
		public MultilineAttribute() { lines = 3; }
	}

	// ---- audio -----------------------------------------------------------------------------------------------------

	public class AudioClip : Object
	{
		public float length;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool playOnAwake = true;
		public bool loop;
		public float volume = 1f;
		float m_startTime = -1f;

		// plays for the clip's length (or on and on when it loops)
		public bool isPlaying
		{
			get { return m_startTime >= 0 && clip != null && (loop || Time.time - m_startTime < clip.length); }
		}

		public void Play() { m_startTime = Time.time; }
		public void Stop() { m_startTime = -1f; }

		void OnEnable()
		{
			if (playOnAwake && clip != null) Play();
		}
	}

	// ---- particles -------------------------------------------------------------------------------------------------

	// emits nothing: holds its colour and whether it plays and emits
	public class ParticleSystem : Component
	{
		public Color startColor = Color.white;
		public bool enableEmission = true;
		public bool playOnAwake = true;
		public bool isPlaying { get; private set; }

		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
		public void Clear() { }	// no particles are out

		void Awake()
		{
			if (playOnAwake) Play();
		}
	}

	// ---- physics ---------------------------------------------------------------------------------------------------

	public class Collider : Component
	{
	}

	public class CharacterController : Collider
	{
		public Vector3 center;
		public float height = 2f;

		// no collisions to meet: the move is made whole
		public void Move(Vector3 _motion) { transform.position = transform.position + _motion; }
	}

	// ---- web -------------------------------------------------------------------------------------------------------

	// a GET of the URL, started at once; a coroutine may wait for it (yield return www). The host's frames take no
	// real time: asked whether it is done, it waits for the answer (or the timeout), which comes within the frame
	public class WWW : IDisposable
	{
		static readonly HttpClient s_client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		readonly Task<string> m_task;

		public WWW(string _url)
		{
			m_task = s_client.GetStringAsync(_url);
		}

		public bool isDone { get { return ((IAsyncResult)m_task).AsyncWaitHandle.WaitOne(); } }
		public string text { get { return m_task.IsCompletedSuccessfully ? m_task.Result : ""; } }
		public string error
		{
			get
			{
				if (!m_task.IsCompleted) return null;
				return m_task.IsFaulted ? m_task.Exception.GetBaseException().Message : m_task.IsCanceled ? "timed out" : null;
			}
		}

		public void Dispose() { }
	}
}

// Stand-in for UnityEngine.Camera (Unity is not on this machine): draws nothing; an orthographic camera whose
// screen/viewport/world conversions are computed from its transform, its size and its viewport rect on a 1280x720 screen.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TransparencySortMode
	{
		Default = 0,
		Perspective = 1,
		Orthographic = 2,
	}

	public class Camera : Behaviour
	{
		float m_aspect = -1f;

		public bool orthographic { get; set; } = true;
		public bool isOrthoGraphic { get { return orthographic; } set { orthographic = value; } }
		public float orthographicSize { get; set; } = 5f;
		public float nearClipPlane { get; set; } = 0.3f;
		public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
		public TransparencySortMode transparencySortMode { get; set; }
		public Color backgroundColor { get; set; }

		// the width over the height of its viewport unless set
		public float aspect
		{
			get { return m_aspect > 0 ? m_aspect : (float)pixelWidth / pixelHeight; }
			set { m_aspect = value; }
		}

		public Rect pixelRect
		{
			get { Rect r = rect; return new Rect(r.x * Screen.width, r.y * Screen.height, r.width * Screen.width, r.height * Screen.height); }
		}
		public int pixelWidth { get { return (int)pixelRect.width; } }
		public int pixelHeight { get { return (int)pixelRect.height; } }

		// viewport (0..1 over its rect, z = distance in front of the camera) to the world
		public Vector3 ViewportToWorldPoint(Vector3 _p)
		{
			Vector3 local = new Vector3((_p.x * 2f - 1f) * orthographicSize * aspect, (_p.y * 2f - 1f) * orthographicSize, _p.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 WorldToViewportPoint(Vector3 _p)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (_p - transform.position);
			return new Vector3(local.x / (orthographicSize * aspect) * 0.5f + 0.5f, local.y / orthographicSize * 0.5f + 0.5f, local.z);
		}

		public Vector3 ViewportToScreenPoint(Vector3 _p)
		{
			Rect r = pixelRect;
			return new Vector3(r.x + _p.x * r.width, r.y + _p.y * r.height, _p.z);
		}

		public Vector3 ScreenToViewportPoint(Vector3 _p)
		{
			Rect r = pixelRect;
			return new Vector3((_p.x - r.x) / r.width, (_p.y - r.y) / r.height, _p.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 _p) { return ViewportToWorldPoint(ScreenToViewportPoint(_p)); }
		public Vector3 WorldToScreenPoint(Vector3 _p) { return ViewportToScreenPoint(WorldToViewportPoint(_p)); }

		// the first enabled camera tagged "MainCamera"
		public static Camera main
		{
			get
			{
				foreach (Camera c in allCameras)
					if (c.gameObject.tag == "MainCamera") return c;
				return null;
			}
		}

		// the enabled cameras of active objects
		public static Camera[] allCameras
		{
			get
			{
				var list = new List<Camera>();
				foreach (GameObject go in Host.AllGameObjects())
					if (go.activeInHierarchy)
						foreach (Camera c in go.GetComponents<Camera>())
							if (c.enabled) list.Add(c);
				return list.ToArray();
			}
		}
	}
}

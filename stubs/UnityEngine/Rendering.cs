// Stand-in for Unity's drawing types (Unity is not on this machine): Renderer, MeshRenderer, MeshFilter, Mesh,
// Material, MaterialPropertyBlock, Shader, Texture, Texture2D, TextMesh, Graphics, Gizmos. Nothing is drawn: they
// hold their values.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Seven values without UpperCenter and LowerCenter, so from MiddleLeft on the numbers differ
	/// from Unity's nine-value TextAnchor.
	/// </summary>
	public enum TextAnchor { UpperLeft, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerRight }
	public enum TextAlignment { Center }

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();
		internal static readonly Dictionary<string, float> s_globalFloats = new Dictionary<string, float>();

		public static void SetGlobalFloat(string _name, float _value) { s_globalFloats[_name] = _value; }

		public static Shader Find(string _name)
		{
			// Any name yields a shader, made and kept on first request, whereas Unity returns null
			// for a shader it cannot find.
			if (!s_shaders.TryGetValue(_name, out Shader s)) s_shaders[_name] = s = new Shader { m_name = _name };
			return s;
		}
	}

	public class Texture : Object
	{
		public int width { get; set; }
		public int height { get; set; }
	}

	public class Texture2D : Texture { }

	public class Material : Object
	{
		public Shader shader;
		public Color color = Color.white;
		public Texture mainTexture;

		internal Material() { }
		public Material(Shader _shader) { shader = _shader; }
		public Material(Material _source)
		{
			m_name = _source.m_name;
			shader = _source.shader;
			color = _source.color;
			mainTexture = _source.mainTexture;
		}
	}

	public class MaterialPropertyBlock
	{
		internal readonly List<KeyValuePair<string, Color>> m_colors = new List<KeyValuePair<string, Color>>();

		public void AddColor(string _name, Color _value) { m_colors.Add(new KeyValuePair<string, Color>(_name, _value)); }
		public void Clear() { m_colors.Clear(); }
	}

	public class Mesh : Object
	{
		/// <summary>
		/// These are fields, so reading one hands out the mesh's own array and writing into it
		/// changes the mesh, unlike Unity, whose getters return copies.
		/// </summary>
		public Vector3[] vertices = new Vector3[0];
		public Vector3[] normals = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public Color[] colors = new Color[0];
		public int[] triangles = new int[0];
		internal Vector3 m_boundsMin, m_boundsMax;

		public void Clear()
		{
			vertices = new Vector3[0];
			normals = new Vector3[0];
			uv = new Vector2[0];
			colors = new Color[0];
			triangles = new int[0];
		}

		public void RecalculateBounds()
		{
			m_boundsMin = m_boundsMax = vertices.Length > 0 ? vertices[0] : Vector3.zero;
			foreach (Vector3 v in vertices)
			{
				m_boundsMin = new Vector3(Math.Min(m_boundsMin.x, v.x), Math.Min(m_boundsMin.y, v.y), Math.Min(m_boundsMin.z, v.z));
				m_boundsMax = new Vector3(Math.Max(m_boundsMax.x, v.x), Math.Max(m_boundsMax.y, v.y), Math.Max(m_boundsMax.z, v.z));
			}
		}

		// the normalized sum of the normals of the triangles around each vertex
		public void RecalculateNormals()
		{
			var n = new Vector3[vertices.Length];
			for (int i = 0; i + 2 < triangles.Length; i += 3)
			{
				int a = triangles[i], b = triangles[i + 1], c = triangles[i + 2];
				Vector3 face = Vector3.Cross(vertices[b] - vertices[a], vertices[c] - vertices[a]);
				n[a] = n[a] + face; n[b] = n[b] + face; n[c] = n[c] + face;
			}
			for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
			normals = n;
		}
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;

		public Mesh mesh
		{
			// This returns the shared mesh itself, unlike Unity, which duplicates an assigned
			// shared mesh on first access to mesh.
			get { if (sharedMesh == null) sharedMesh = new Mesh(); return sharedMesh; }
			set { sharedMesh = value; }
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial;
		[NonSerialized] bool m_ownMaterial;

		// its own copy of the shared material, made on first use, as in Unity
		public Material material
		{
			get
			{
				if (!m_ownMaterial && sharedMaterial != null)
				{
					sharedMaterial = new Material(sharedMaterial) { m_name = sharedMaterial.name + " (Instance)" };
					m_ownMaterial = true;
				}
				return sharedMaterial;
			}
			set { sharedMaterial = value; m_ownMaterial = true; }
		}
	}

	public class MeshRenderer : Renderer { }

	public class TextMesh : Component
	{
		public string text = "";
		public TextAnchor anchor;
		public TextAlignment alignment;
	}

	public static class Graphics
	{
		public static void DrawMesh(Mesh _mesh, Vector3 _position, Quaternion _rotation, Material _material, int _layer)
		{
			DrawMesh(_mesh, Matrix4x4.TRS(_position, _rotation, Vector3.one), _material, _layer);
		}
		public static void DrawMesh(Mesh _mesh, Matrix4x4 _matrix, Material _material, int _layer)
		{
			DrawMesh(_mesh, _matrix, _material, _layer, null, 0, null);
		}
		// nothing is drawn
		public static void DrawMesh(Mesh _mesh, Matrix4x4 _matrix, Material _material, int _layer, Camera _camera, int _submeshIndex, MaterialPropertyBlock _properties) { }
	}

	// gizmos are drawn in the editor only
	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static void DrawWireCube(Vector3 _center, Vector3 _size) { }
	}
}

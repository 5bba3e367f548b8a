// Stand-in for 2D Toolkit's sprites (tk2dBaseSprite, tk2dSprite), as extended for this game (Visible, sizew,
// HasMesh, vertex and texture coordinate access, DrawAt). There is no art: a sprite holds its id, colour and scale,
// and its mesh is a unit quad (vertices 0..3: bottom-left, bottom-right, top-left, top-right) scaled by scale, its
// texture coordinates the unit square's corners. Nothing is drawn.
using UnityEngine;

public class tk2dBaseSprite : MonoBehaviour
{
	[SerializeField] Color m_color = Color.white;
	[SerializeField] Vector3 m_scale = Vector3.one;
	[SerializeField] int m_spriteId;
	[SerializeField] bool m_visible = true;
	Vector3[] m_vertices;
	Vector2[] m_uvs;

	public Color color { get { return m_color; } set { m_color = value; } }
	public Vector3 scale { get { return m_scale; } set { m_scale = value; Build(); } }
	public int spriteId { get { return m_spriteId; } set { m_spriteId = value; } }

	// Shown or hidden (its renderer is switched with it).
	public bool Visible
	{
		get { return m_visible; }
		set { m_visible = value; if (renderer != null) renderer.enabled = value; }
	}

	// Uniform size factor: the width scale, set on both axes.
	public float sizew { get { return m_scale.x; } set { scale = new Vector3(value, value, m_scale.z); } }

	public bool HasMesh { get { return m_vertices != null; } }

	protected virtual void Awake() { Build(); }

	// Rebuilds the quad from the scale.
	public virtual void Build()
	{
		float hw = 0.5f * m_scale.x, hh = 0.5f * m_scale.y;
		m_vertices = new Vector3[] { new Vector3(-hw, -hh, 0f), new Vector3(hw, -hh, 0f), new Vector3(-hw, hh, 0f), new Vector3(hw, hh, 0f) };
		m_uvs = new Vector2[] { new Vector2(0f, 0f), new Vector2(1f, 0f), new Vector2(0f, 1f), new Vector2(1f, 1f) };
	}

	public int GetVertexNum() { return m_vertices.Length; }
	public Vector3 GetVertex(int _index) { return m_vertices[_index]; }
	public void SetVertex(int _index, Vector3 _vertex) { m_vertices[_index] = _vertex; }
	public Vector2 GetUV(int _index) { return m_uvs[_index]; }
	public void SetUV(int _index, Vector2 _uv) { m_uvs[_index] = _uv; }

	// Draws the sprite's mesh once more with this matrix, on _layer, this frame.
	public void DrawAt(Matrix4x4 _matrix, MaterialPropertyBlock _properties, Camera _camera, int _layer)
	{
		MeshFilter filter = GetComponent<MeshFilter>();
		Graphics.DrawMesh(filter != null ? filter.sharedMesh : null, _matrix, renderer != null ? renderer.sharedMaterial : null, _layer, _camera, 0, _properties);
	}
}

public class tk2dSprite : tk2dBaseSprite
{
}

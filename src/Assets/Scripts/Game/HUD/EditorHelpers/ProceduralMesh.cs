/*
 * Collects the vertices, uvs and triangles of quads in lists, then copies them into the mesh in
 * apply. initData must run before any other method, since the lists start null, and mesh must be
 * set before apply or setColor. Each quad adds four corners and two triangles, and every vertex
 * gets the same colour.
 */
using System.Collections.Generic;
using UnityEngine;

// A mesh built from quads (the editor's minimap): quads are added, then applied to the mesh; one colour for all.
public class ProceduralMesh
{
	public Mesh mesh;

	private List<Vector3> m_vertices;
	private List<Vector2> m_uvs;
	private List<int> m_triangles;
	private Color m_color = Color.white;

	public void initData()
	{
		m_vertices = new List<Vector3>();
		m_uvs = new List<Vector2>();
		m_triangles = new List<int>();
	}

	public void clear()
	{
		m_vertices.Clear();
		m_uvs.Clear();
		m_triangles.Clear();
	}

	// A quad at _rect moved by _offset, textured with _uvRect.
	public void addQuad(Rect _rect, Rect _uvRect, Vector2 _offset)
	{
		int first = m_vertices.Count;
		m_vertices.Add(new Vector3(_rect.xMin + _offset.x, _rect.yMin + _offset.y, 0.0f));
		m_vertices.Add(new Vector3(_rect.xMin + _offset.x, _rect.yMax + _offset.y, 0.0f));
		m_vertices.Add(new Vector3(_rect.xMax + _offset.x, _rect.yMax + _offset.y, 0.0f));
		m_vertices.Add(new Vector3(_rect.xMax + _offset.x, _rect.yMin + _offset.y, 0.0f));
		m_uvs.Add(new Vector2(_uvRect.xMin, _uvRect.yMin));
		m_uvs.Add(new Vector2(_uvRect.xMin, _uvRect.yMax));
		m_uvs.Add(new Vector2(_uvRect.xMax, _uvRect.yMax));
		m_uvs.Add(new Vector2(_uvRect.xMax, _uvRect.yMin));
		// The two triangles (0,1,2) and (0,2,3) share the diagonal from the first corner to the
		// third. The corners go bottom-left, top-left, top-right, bottom-right, which is clockwise
		// when y points up.
		m_triangles.Add(first);
		m_triangles.Add(first + 1);
		m_triangles.Add(first + 2);
		m_triangles.Add(first);
		m_triangles.Add(first + 2);
		m_triangles.Add(first + 3);
	}

	public void apply()
	{
		mesh.Clear();
		mesh.vertices = m_vertices.ToArray();
		mesh.uv = m_uvs.ToArray();
		mesh.triangles = m_triangles.ToArray();
		mesh.colors = _colors();
		mesh.RecalculateBounds();
	}

	public void setColor(Color _color)
	{
		m_color = _color;
		// Only the colours change, and the mesh keeps its geometry; the array has one entry per
		// vertex held in the lists.
		mesh.colors = _colors();
	}

	private Color[] _colors()
	{
		Color[] colors = new Color[m_vertices.Count];
		for (int i = 0; i < colors.Length; ++i)
		{
			colors[i] = m_color;
		}
		return colors;
	}
}

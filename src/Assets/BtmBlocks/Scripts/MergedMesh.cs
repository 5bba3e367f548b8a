/*
 * Accumulates vertex, UV and triangle arrays from several pieces into one serializable set and
 * then writes them into a Unity Mesh. Each append offsets the new vertices and rebases their
 * triangle indices past the existing vertices, so the pieces stay independent within one mesh.
 */
using System;
using UnityEngine;

[System.Serializable]
public class MergedMesh
{
    public Vector3[] vertices;
    public Vector2[] uvs;
    public int[] triangles;

    public MergedMesh()
    {
        vertices = new Vector3[0];
        uvs = new Vector2[0];
        triangles = new int[0];
    }

    public bool hasContent
    {
        get { return !vertices.IsNullOrEmpty(); }
    }

    public void clear()
    {
        // After clear the arrays are null, and append reads their Length, so it requires non-null
        // arrays.
        vertices = null;
        uvs = null;
        triangles = null;
    }

    /// <summary>
    /// _addedUVs must hold at least as many entries as _addedVertices. Triangle indices are shifted
    /// by the old vertex count. For example, with 4 existing vertices, an added triangle [0,1,2] is
    /// stored as [4,5,6].
    /// </summary>
    public void append(Vector3[] _addedVertices, Vector2[] _addedUVs, int[] _addedTriangles, Vector3 _offset)
    {
        int oldVertexCount = vertices.Length;
        int addedVertexCount = _addedVertices.Length;
        int oldTriangleCount = triangles.Length;
        int addedTriangleCount = _addedTriangles.Length;
        
        // resize the array with new size
        System.Array.Resize(ref vertices, oldVertexCount + addedVertexCount);
        System.Array.Resize(ref uvs, oldVertexCount + addedVertexCount);

        for (int i = 0; i < addedVertexCount; i++)
        {
            vertices[oldVertexCount + i] = _addedVertices[i] + _offset;
            uvs[oldVertexCount + i] = _addedUVs[i];
        }

        // handle triangles
        System.Array.Resize(ref triangles, oldTriangleCount + addedTriangleCount);
        for (int i = 0; i < addedTriangleCount; i++)
        {
            triangles[oldTriangleCount + i] = oldVertexCount + _addedTriangles[i];
        }
    }

    public void append(Vector3[] _addedVertices, Vector2[] _addedUVs, int[] _addedTriangles)
    {
        append(_addedVertices, _addedUVs, _addedTriangles, Vector3.zero);
    }

    public void append(MergedMesh _other)
    {
        append(_other.vertices, _other.uvs, _other.triangles, Vector3.zero);
    }

    public void apply(Mesh _mesh)
    {
        // Clearing first keeps old triangle indices from pointing past a shorter new vertex array
        // during assignment, and bounds are recomputed once the new geometry is in place.
        _mesh.Clear();
        _mesh.vertices = vertices;
        _mesh.uv = uvs;
        _mesh.triangles = triangles;
        _mesh.RecalculateBounds();
    }
}

using UnityEngine;

// The tiles of a playground ground (the void blocks, the ghost switches): one cell sized quad per cell, textured
// with the tile of its neighbour mask (the 8 neighbours of the same kind, 0 to 255) in a 16 x 16 tile atlas.
// A tile is split in m_patternSize x m_patternSize parts so that the ground pattern runs on from cell to cell.
public class PlaygroundPalette : ScriptableObject
{
	private const int	AtlasTileCount		= 16;

	public int			m_patternSize		= 1;

	private static readonly Vector3[]	QuadVertices	= new Vector3[]
	{
		new Vector3(-0.5f * BtmGridUtil.CellUnitarySize, -0.5f * BtmGridUtil.CellUnitarySize, 0f),
		new Vector3(-0.5f * BtmGridUtil.CellUnitarySize,  0.5f * BtmGridUtil.CellUnitarySize, 0f),
		new Vector3( 0.5f * BtmGridUtil.CellUnitarySize,  0.5f * BtmGridUtil.CellUnitarySize, 0f),
		new Vector3( 0.5f * BtmGridUtil.CellUnitarySize, -0.5f * BtmGridUtil.CellUnitarySize, 0f),
	};
	private static readonly int[]		QuadTriangles	= new int[] { 0, 1, 2, 0, 2, 3 };

	// the quad of the cell (_co, _li) as the mesh of _meshFilter, around its transform
	public void computeOffsettedMesh(int _co, int _li, int _neighborsMask, MeshFilter _meshFilter)
	{
		MergedMesh quad = new MergedMesh();
		computeOffsettedMesh(_co, _li, _neighborsMask, quad, Vector2.zero);

		Mesh mesh = _meshFilter.sharedMesh;
		if (mesh == null)
		{
			mesh = new Mesh();
			_meshFilter.sharedMesh = mesh;
		}
		quad.apply(mesh);
	}

	// the quad of the cell (_co, _li) added to _mergedMesh, _offset cells away from its origin
	public void computeOffsettedMesh(int _co, int _li, int _neighborsMask, MergedMesh _mergedMesh, Vector2 _offset)
	{
		int pattern = Mathf.Max(m_patternSize, 1);
		float tileSize = 1f / AtlasTileCount;
		float partSize = tileSize / pattern;

		float u = (_neighborsMask % AtlasTileCount) * tileSize + (((_co % pattern) + pattern) % pattern) * partSize;
		float v = (_neighborsMask / AtlasTileCount) * tileSize + (((_li % pattern) + pattern) % pattern) * partSize;

		Vector2[] uvs = new Vector2[]
		{
			new Vector2(u, v),
			new Vector2(u, v + partSize),
			new Vector2(u + partSize, v + partSize),
			new Vector2(u + partSize, v),
		};

		_mergedMesh.append(QuadVertices, uvs, QuadTriangles, new Vector3(_offset.x, _offset.y, 0f) * BtmGridUtil.CellUnitarySize);
	}
}

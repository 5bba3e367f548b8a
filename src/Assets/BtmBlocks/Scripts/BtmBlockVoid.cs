/*
 * Builds and depth-sorts a void block's mesh from which of its eight surrounding cells hold
 * matching voids. In edit mode each unmerged block encodes its neighbors as a bitmask and asks the
 * palette for the matching mesh. It pins some shapes to a fixed foreground or background depth,
 * and refreshes adjacent voids when it starts or is destroyed. In play mode one block can instead
 * absorb many cells of a screen: startMerge, then mergeCell or mergeCellAndRegister per cell, then
 * endMerge, which writes back and front accumulators into two owned meshes. Pipe linking
 * unregisters a merged block and afterwards has its layer recompute it.
 */
using UnityEngine;

public class BtmBlockVoid : BtmBlockBase
{
	/// <summary>
	/// Indexed [x+1, y+1] with x the column offset and y the row offset. Each of the eight
	/// surrounding cells has its own bit and the centre is 0, so summed bits give a unique mask
	/// from 0 to 255: left column 1,2,4, middle 8,16, right 32,64,128.
	/// </summary>
	private static readonly int[,] meshMask = new int[,]
	{
		{ 1, 8, 32 },
		{ 2, 0, 64 },
		{ 4, 16, 128 },
	};

#region mesh mask constants
	/// <summary>
	/// Masks are compared as exact values in switches, so a shape matches only when its neighbor
	/// set is exactly this one. For example allNeighborsButLeft (31) lacks the whole x+1 column,
	/// and allNeighborsButTop (214) lacks the y-1 row.
	/// </summary>
	private const int allNeighbors			= 1+2+4+8+16+32+64+128;
	private const int allNeighborsButLeft	= 1+2+4+8+16;
	private const int allNeighborsButRight	= 8+16+32+64+128;
	private const int allNeighborsButBottom = 1+2+8+32+64;
	private const int allNeighborsButTop	= 2+4+16+64+128;

	private const int customMask1			= 8+64;
	private const int customMask2			= 8+64+32+2+1+4;
	private const int customMask3			= 8+64+32+1+2+4+16;
	private const int customMask4			= 1+2+32+8+4+16;
	private const int customMask5			= 128+16+4+2+1+64;
	private const int customMask6			= 2+4+16+32+128+64;
	private const int customMask7			= 4+1+2+8+128+64+16;
	private const int customMask8			= 4+2+16+32+8+128+1;
	private const int customMask9			= 32+1+2+128+8+64;
	private const int customMask10			= 32+16+8+64+128+1;
	private const int customMask11			= 32+4+16+128+8+64;
	private const int customMask12			= 8+128+64+32+16+2+1;
	private const int customMask13			= 2+4+16+16+32+128+64+8;
	private const int customMask14			= 2+4+16+128+32+64+8;
	private const int customMask15			= 8+64+32+1;
	private const int customMask16			= 16+128+8+1+4+2;
	private const int customMask17			= 2+4+64+16;
	private const int customMask18			= 2+8+64;
	private const int customMask19			= 1+2+4+16+64;
	private const int customMask20			= 128+64+8+32;
	private const int customMask21			= 2+4+16;
	private const int customMask22			= 2+4+16+1;
	private const int customMask23			= 8+64+32;
	private const int customMask24			= 4+2+16+64+128+8;
	private const int customMask25			= 2+8+64+1;
	private const int customMask26			= 2+4+16+128;
	private const int customMask27			= 8+16+64+32;
	private const int customMask28			= 128+64+32+1+8;
	private const int customMask29			= 4+2+16+32+64+128+1;
	private const int customMask30			= 2+4+16+128+1;
	private const int customMask31			= 8+16+64+128;
	private const int customMask32			= 1+2+128+16+64+8;
#endregion
	
	private const float	BackgroundDepth		= 20.0f; // put with a background pipe material
	private const float ForegroundDepth		= -4.0f; // put with a foreground pipe material

    public PlaygroundPalette palette;

    public MeshFilter meshFilter;
    public MeshFilter meshFilterFront;

    /// <summary>
    /// Set by _searchForFixedDepth; while true the void keeps its fixed z and skips the base depth
    /// recomputation.
    /// </summary>
    private bool needSpecialSorting;

	public override void Start()
	{
		base.Start();
        // Merged voids build their mesh through the merge methods instead.
        if (!isMerged)
        {
            _updateMesh();
            _editModePropagate(); // since several voids (blocks) can actually form a single mesh, main are responsible to manage co-neighbors
            if (needSpecialSorting && m_stickBehavior != null)
	            m_stickBehavior.UpdateStickCropAndCustomOffset();
		}
		
		// Disabled after setup so Unity stops calling its per-frame methods; further mesh work
		// comes from explicit calls and pipe events.
		enabled = false;
	}



    public bool SpecialSorting
    {
        get
        {
            return needSpecialSorting;
        }
    }

    /// <summary>
    /// Skips the base computation for special shapes so the z written by _searchForFixedDepth isn't
    /// overwritten.
    /// </summary>
    protected override void _recomputeDepthPositionning()
    {
        if( !needSpecialSorting )
            base._recomputeDepthPositionning();
    }

    /// <summary>
    /// Sets a bit for each surrounding cell on the same layer whose actor has this block's ID;
    /// empty cells and negative coordinates count as absent. The centre is looked up too but adds
    /// 0. Example: matching voids only at offsets (0,-1) and (1,0) give 8+64 = 72.
    /// </summary>
    private int getNeighborsMask()
    {
        int globalCoID = GlobalCoID;
        int globalLiID = GlobalLiID;
        int neighbors = 0;

        for (int x = -1; x <= 1; x++)
        {
            int neighborX = globalCoID + x;
            for (int y = -1; y <= 1; y++)
            {
                int neighborY = globalLiID + y;
                if (neighborX < 0 || neighborY < 0)
                    continue;

                var actor = m_level.GetActorAt(m_layer, neighborY, neighborX);
                if (actor == null || actor.ID != ID)
                    continue;
                neighbors += meshMask[x + 1, y + 1];
            }
        }
        return neighbors;
    }


    /// <summary>
    /// Inverted rule used for merging: a bit is set unless the cell holds an actor with a different
    /// ID, so empty cells and negative coordinates count as neighbors. A cell surrounded only by
    /// empty cells therefore yields 255, allNeighbors.
    /// </summary>
    private int getNeighborsMask(int _baseX, int _baseY)
    {
        int neighbors = 0;

		for (int x = -1; x <= 1; x++)
        {
            int neighborX = _baseX + x;
	        for (int y = -1; y <= 1; y++)
            {
                int neighborY = _baseY + y;
				if (neighborY >= 0 && neighborX >= 0)
                {
                    var actor = m_level.GetActorAt(m_layer, neighborY, neighborX);
                    if (actor != null && actor.ID != ID)
	                    continue;
				}
				neighbors += meshMask[x + 1, y + 1];
            }
        }
        return neighbors;
    }

    protected void _updateMesh()
    {
        // Merged voids are only expected here in edit mode, and they return without touching
        // meshFilter.
        if (isMerged)
        {
			DebugExt.AssertError( m_level.IsInEditMode(), "don't _updateMesh a merged void in play mode" );
            return;
        }

        int coID = GlobalCoID;
        int liID = GlobalLiID;

        int neighbors = getNeighborsMask();
		// Depth is chosen from the same mask that picks the mesh, so shape and z agree.
		_searchForFixedDepth(neighbors);
        palette.computeOffsettedMesh(coID, liID, neighbors, meshFilter);
        // Only endMerge turns the front filter on.
        if( !isMerged )
            meshFilterFront.gameObject.SetActive(false);
    }

    /// <summary>
    /// Sorts the exact mask into three groups: listed shapes pinned to ForegroundDepth (-4), listed
    /// shapes pinned to BackgroundDepth (20), and everything else, including allNeighbors, left to
    /// the normal depth logic. Example: mask 72 is customMask1, so needSpecialSorting becomes true
    /// and VisualBase z becomes -4.
    /// </summary>
    private void _searchForFixedDepth(int neighbors)
    {
        float fixedDepth = 0.0f;
		switch (neighbors)
		{
			case customMask1:
			case customMask2:
			case customMask3:
			case customMask7:
			case customMask9:
			case customMask10:
			case customMask11:
			case customMask12:
			case customMask13:	// impossible
			case customMask14:
			case customMask15:
			case customMask18:
			case customMask20:
			case customMask23:
			case customMask24:
			case customMask25:
			case customMask27:
			case customMask28:
			case customMask31:
			case customMask32:
			case allNeighborsButRight:
			case allNeighborsButBottom:
				needSpecialSorting = true;
					fixedDepth = ForegroundDepth;
				break;

			case allNeighbors:
				needSpecialSorting = false;
				break;
			
			case customMask4:
			case customMask5:
			case customMask6:
			case customMask8:
			case customMask16:
			case customMask17:
			case customMask19:
			case customMask21:
			case customMask22:
			case customMask26:
			case customMask29:
			case customMask30:
			case allNeighborsButLeft:
			case allNeighborsButTop:
				needSpecialSorting = true;
				fixedDepth = BackgroundDepth;
				break;
			default:
				needSpecialSorting = false;
				break;
		}

		// Only z changes; when no fixed depth applies, the position isn't written here at all.
		if( needSpecialSorting )
		{
			Vector3 pos = VisualBase.position;
			pos.z = fixedDepth;
			VisualBase.position = pos;
		}
    }

    /// <summary>
    /// Refreshes just the eight adjacent cells: the called _updateMesh doesn't propagate again, so
    /// a change reaches exactly one ring. A neighbor qualifies by sharing this block's ID or its
    /// Material, and is then treated as a BtmBlockVoid.
    /// </summary>
    protected void _editModePropagate()
    {
		if (m_level == null || !m_level.IsInEditMode())
			return;
			
		for (int y = -1; y <= 1; y++)
		for (int x = -1; x <= 1; x++)
		{
			if (x == 0 && y == 0)
				continue;
				
			ActorBase actor = m_level.GetActorAt(m_layer, GlobalLiID + y, GlobalCoID + x);
			if (actor == null)
				continue;
			if (actor.ID != ID && !(actor.Material == Material))
				continue;
			((BtmBlockVoid)actor)._updateMesh();
		}
    }

    /// <summary>
    /// Same neighbor filter as _editModePropagate, but reapplies depth only; neighbors with special
    /// sorting ignore it through the override.
    /// </summary>
    protected void _editModeRecomputeDepth()
	{
		if (m_level == null || !m_level.IsInEditMode())
			return;
			
		for (int y = -1; y <= 1; y++)
		for (int x = -1; x <= 1; x++)
		{
			if (x == 0 && y == 0)
				continue;
				
			ActorBase actor = m_level.GetActorAt(m_layer, GlobalLiID + y, GlobalCoID + x);
			if (actor == null)
				continue;			
			if (actor.ID != ID && !(actor.Material == Material))
				continue;
			((BtmBlockVoid)actor)._recomputeDepthPositionning();
		}
	}


	/// <summary>
	/// Only the VoidGlitch material stops cannon projectiles.
	/// </summary>
	public override bool DestroyCanonProjectile()
	{
		return Material == eMaterial.VoidGlitch;
	}
	
	/// <summary>
	/// Neighbors are refreshed first, then this block's meshes and pipe subscriptions are released
	/// before the base teardown.
	/// </summary>
	protected override void OnDestroy()
    {
		_editModePropagate(); // since several voids (blocks) can actually form a single mesh, main are responsible to manage co-neighbors
		_editModeRecomputeDepth();
    	// The meshes are created with HideAndDontSave, so Unity doesn't release them on its own;
    	// they are destroyed explicitly here.
    	destroyMesh();
		unregisterPipeEvents();
        base.OnDestroy();
    }
	
	public override bool CanBeSaved()
	{
		// Cells where the grid reports a border void are excluded from saving.
		return !BtmGridUtil.IsBorderVoidAt(m_level, GlobalLiID, GlobalCoID);
	}
	
	public override bool CanBeGrouped()
	{
		return !isMerged;
	}


#region serialization
	public override bool useArchive
	{
		get { return false; }
	}
#endregion


#region mesh merging (play mode only)
    MergedMesh mergedMeshBack;
    MergedMesh mergedMeshFront;
    Mesh meshBack, meshFront;

    /// <summary>
    /// Becomes true in startMerge and nothing in this class clears it, so a merged block stays
    /// merged for its lifetime.
    /// </summary>
    private bool isMerged
    {
        get { return (mergedMeshBack != null); }
    }

    /// <summary>
    /// Must precede any mergeCell, which writes into the two accumulators created here. Pipe events
    /// are hooked first, and the screen's local cell (0,0) is merged before the others.
    /// </summary>
    public void startMerge(BtmLayer _layer)
    {
		registerPipeEvents();
        mergedMeshBack = new MergedMesh();
        mergedMeshFront = new MergedMesh();
        mergeCell(_layer, 0, 0);
         
        name = "Void merged "+_layer.screen.ID;
    }

    /// <summary>
    /// Converts local to global coordinates (the helper takes row before column) and builds the
    /// mask with the permissive rule. Only allNeighborsButBottom and allNeighborsButRight go to the
    /// front accumulator; every other shape goes to the back one. The local (x, y) offset places
    /// the cell's geometry relative to the merged object.
    /// </summary>
    public void mergeCell(BtmLayer _layer, int _localX, int _localY)
    {
        int coID, liID;
		BtmGridUtil.LocalCellIDtoGlobalCellID(_layer.screen, _localY, _localX, out liID, out coID);
        int neighbors = getNeighborsMask(coID, liID);
		MergedMesh mergedMesh;
		switch( neighbors )
		{
		case allNeighbors:
		case allNeighborsButTop:
		case allNeighborsButLeft:
			mergedMesh = mergedMeshBack;
			break;
		case allNeighborsButBottom:
		case allNeighborsButRight:
			mergedMesh = mergedMeshFront;
			break;
		 default:
			mergedMesh = mergedMeshBack;
			break;
		}
        Vector2 offset = new Vector2(_localX, _localY);
        palette.computeOffsettedMesh(coID, liID, neighbors, mergedMesh, offset);
    }

    public void mergeCellAndRegister(BtmLayer _layer, int _localX, int _localY)
    {
        mergeCell(_layer, _localX, _localY);
        registerCell(_layer, _localX, _localY);
    }

    /// <summary>
    /// The back mesh is always written; the front filter is shown only when some cell went to the
    /// front accumulator, and its mesh is touched only then.
    /// </summary>
    public void endMerge()
    {
        apply(mergedMeshBack, ref meshBack, meshFilter);
       
        bool createFrontMesh = mergedMeshFront.hasContent;
        meshFilterFront.gameObject.SetActive(createFrontMesh);
        if (createFrontMesh)
        {
            apply(mergedMeshFront, ref meshFront, meshFilterFront);
        }
    }

    /// <summary>
    /// Creates the mesh lazily on first use and binds it as the filter's shared mesh; later calls
    /// rewrite the same Mesh. Clearing the accumulator afterwards lets a later rebuild start empty.
    /// </summary>
    private void apply(MergedMesh _mergedMesh, ref Mesh _mesh, MeshFilter _meshFilter)
    {
        if (!_mesh)
        {
            _mesh = new Mesh();
            _mesh.hideFlags = HideFlags.HideAndDontSave;
            _meshFilter.sharedMesh = _mesh;
        }
        _mergedMesh.apply(_mesh);
        _mergedMesh.clear();
    }

    private void destroyMesh()
    {
        if (meshBack) Destroy(meshBack);
        if (meshFront) Destroy(meshFront);
    }

    public void registerCell(BtmLayer _layer, int _x, int _y)
    {
        _layer.RegisterVoidActor(this, _x, _y );
    }

	private void registerPipeEvents()
	{
		// Removing first keeps repeated calls from subscribing twice, since removing an absent
		// handler does nothing.
		unregisterPipeEvents();
		BtmMain.onPreLinkPipe += onPreLinkPipe;
		BtmMain.onPostLinkPipe += onPostLinkPipe;
	}

	private void unregisterPipeEvents()
	{
		BtmMain.onPreLinkPipe -= onPreLinkPipe;
		BtmMain.onPostLinkPipe -= onPostLinkPipe;
	}

    private void onPreLinkPipe()
    {// we must temporarily unregister since each void cell could trigger a mesh-fusion
		if (!isMerged) return;

		// The layer is fetched before Unregister, and the void is also removed from the layer's
		// void registry.
		var layer = getLayer();
    	Unregister();
		layer.UnregisterVoidActor(this);
    }

    private void onPostLinkPipe()
    {
		if (!isMerged) return;

       	// Reverses onPreLinkPipe: registers again, then has the layer recompute the merge for this
       	// void.
       	Register();
		var layer = getLayer();
		layer.computeVoidMerged(this);
    }

#endregion
}

/*
 * Holds the actors of one layer of a level screen and indexes them for editing, lookup and saving.
 * The physics layer keeps actors in a line-by-column grid sized to the full screen, void border
 * included. Every other layer keeps a plain list. Each method branches on which of the two the
 * constructor created. Actors enter through RegisterActor, are found by cell, written out as
 * Data.Layer items by Save and rebuilt by Load. On the physics layer, CreateVoid fills the empty
 * border: first single void blocks on its innermost ring, then one merged void block that takes in
 * the outer cells that are still empty.
 */
using System;
using System.Collections.Generic;
using Factory;
using Data = Factory.Data;
using UnityEngine;

public class BtmLayer
{
    public enum eBtmLayerType
    {
        BLT_Physics,
        BLT_Player,
        BLT_Background1,
        BLT_Foreground1,
    }

    /// <summary>
    /// Count of layer kinds, taken from the enum names, so it is 4 for the values listed above.
    /// </summary>
    public static int NumLayer = Enum.GetNames(typeof(eBtmLayerType)).Length;

    protected BtmLevelScreen m_screen = null;
    protected eBtmLayerType m_type = eBtmLayerType.BLT_Physics;

    /// <summary>
    /// Only one of m_actorGrid and m_actorGridList is created, depending on RequireGrid. Methods
    /// test m_actorGrid for null to pick their path.
    /// </summary>
    protected BtmGrid<ActorBase> m_actorGrid;
    protected List<ActorBase> m_actorGridList;
    protected GameObject m_root;
    protected Transform m_rootTR;
    /// <summary>
    /// Scratch cell ID that is overwritten by every conversion below, so its value means nothing
    /// between calls.
    /// </summary>
    protected BtmCellID m_helperID;

    /// <summary>
    /// Raised by RegisterActor and lowered by UnregisterActor. Void blocks registered through
    /// RegisterVoidActor don't change it, so a layer holding only voids doesn't report RequireSave.
    /// </summary>
    protected int m_registerCount;
    public bool RequireGrid { get { return m_type == eBtmLayerType.BLT_Physics; } }
    public IEnumerable<ActorBase> Grid { get { return RequireGrid ? (IEnumerable<ActorBase>)m_actorGrid : (IEnumerable<ActorBase>)m_actorGridList; } }

    public bool RequireSave { get { return m_registerCount > 0; } }

    public List<ActorBase> actorGridList { get { return m_actorGridList; } }
    public eBtmLayerType Type { get { return m_type; } }

    public BtmLevel Level { get { return m_screen.Level; } }

    public BtmLevelScreen screen { get { return m_screen; } }
    public Transform Root { get { return m_rootTR; } }

    public BtmLayer(eBtmLayerType _type, BtmLevelScreen _screen)
    {
        _constructor(_type, _screen);
    }

    protected void _constructor(eBtmLayerType _type, BtmLevelScreen _screen)
    {
        m_type = _type;
        m_screen = _screen;
        // The root object is named after the layer type and parented under the screen root, so
        // every actor attached to this layer sits under it.
        m_root = new GameObject(m_type.ToString());
        m_rootTR = m_root.transform;
        m_rootTR.parent = _screen.Root;

        // The grid is built as FullScreenH lines by FullScreenW columns, and all grid calls below
        // pass line before column.
        if (RequireGrid)
            m_actorGrid = new BtmGrid<ActorBase>(_screen.Level.FullScreenH, _screen.Level.FullScreenW);
        else
            m_actorGridList = new List<ActorBase>();
    }

    public void CreateVoid()
    {
        // Void blocks exist only on the grid layer; calling this on a list layer throws.
        if (m_actorGrid == null)
            throw new NotImplementedException();

        int w = m_screen.Level.ScreenVoidWidth;
        int h = m_screen.Level.ScreenVoidHeight;
        // Returns only when both void sizes are zero or less. A border on just one axis still runs
        // both passes, and each pass skips the axis whose size is not positive.
        if (w <= 0 && h <= 0)
            return;

        // The outline must come first: its blocks occupy the innermost ring, so the merge pass
        // afterwards only reaches cells outside it.
        createVoidOutline();
        // Here, void has been instantiate at coord outlined
        createVoidMerged();
    }

    private void createVoidOutline()
    {
        int w = m_screen.Level.ScreenVoidWidth;
        int h = m_screen.Level.ScreenVoidHeight;
        int mapH = m_screen.Level.FullScreenH;
        int mapW = m_screen.Level.FullScreenW;

        // NORTH-SOUTH
        if (h > 0)
        {
            int toI = Mathf.Max(0, w - 1);
            for (int x = toI; x < m_actorGrid.ColumnCount - toI; x++)
            {
                // This loop runs once, for y = h - 1, the innermost void line; the mirrored line
                // mapH - y - 1 is the innermost line on the far side.
                for (int y = h - 1; y < h; y++)
                {
                    if (m_actorGrid.GetElemAt(y, x) == null)
                        createVoidActor(x, y);

                    int yy = mapH - y - 1;
                    if (m_actorGrid.GetElemAt(yy, x) == null)
                        createVoidActor(x, yy);
                }
            }
        }

        // WEST-EAST
        if (w > 0)
        {
            // Likewise runs once, for the innermost void column x = w - 1 and its mirror mapW - x
            // - 1. Lines start at h so the corners filled by the north-south pass are not visited
            // again.
            for (int x = w - 1; x < w; x++)
            {
                for (int y = h; y < m_actorGrid.LineCount - h; y++)
                {
                    if (m_actorGrid.GetElemAt(y, x) == null)
                        createVoidActor(x, y);

                    int xx = mapW - x - 1;
                    if (m_actorGrid.GetElemAt(y, xx) == null)
                        createVoidActor(xx, y);
                }
            }
        }
    }

    private void createVoidMerged()
    {
        // The merged block is created at cell (0, 0). It must be a BtmBlockVoid, otherwise the
        // merge is abandoned with an error log.
        BtmBlockVoid mergedVoid = createVoidActor(0, 0) as BtmBlockVoid;
        if (!mergedVoid)
        {
            Debug.LogError("wrong type!");
            return;
        }

        computeVoidMerged(mergedVoid);
    }

    public void computeVoidMerged(BtmBlockVoid mergedVoid)
    {
        mergedVoid.startMerge(this);

        int w = m_screen.Level.ScreenVoidWidth;
        int h = m_screen.Level.ScreenVoidHeight;
        int mapH = m_screen.Level.FullScreenH;
        int mapW = m_screen.Level.FullScreenW;

        // NORTH-SOUTH
        if (h > 0)
        {
            for (int x = 0; x < m_actorGrid.ColumnCount; x++)
            {
                // The bound h - 1 leaves out line h - 1, which belongs to the outline pass; the
                // same holds for w - 1 below.
                for (int y = 0; y < h - 1; y++)
                {
                    if (m_actorGrid.GetElemAt(y, x) == null)
                        mergedVoid.mergeCellAndRegister(this, x, y);

                    int yy = mapH - y - 1;
                    if (m_actorGrid.GetElemAt(yy, x) == null)
                        mergedVoid.mergeCellAndRegister(this, x, yy);
                }
            }
        }

        // WEST-EAST
        if (w > 0)
        {
            for (int x = 0; x < w - 1; x++)
            {
                for (int y = 0; y < m_actorGrid.LineCount; y++)
                {
                    if (m_actorGrid.GetElemAt(y, x) == null)
                        mergedVoid.mergeCellAndRegister(this, x, y);

                    int xx = mapW - x - 1;
                    if (m_actorGrid.GetElemAt(y, xx) == null)
                        mergedVoid.mergeCellAndRegister(this, xx, y);
                }
            }
        }

        mergedVoid.endMerge();
    }

    /// <summary>
    /// Turns a local cell into the world position of its centre, with cells one unit wide. Example:
    /// minBounds (-6, -5) and cell (2, 3) give (-3.5, -1.5). Line index grows with world y.
    /// </summary>
    private ActorBase createVoidActor(int _x, int _y)
    {
        Vector2 minBounds = m_screen.GetMinBounds();
        float xx = minBounds.x + _x * 1f + 0.5f;
        float yy = minBounds.y + _y * 1f + 0.5f;

        return BtmFactory.CreateActor((int)BtmBlockPalette.PaletteSlot.Ground, xx, yy, m_screen.Level, this, true);
    }

    /// <summary>
    /// Parents the actor and tags its layer without adding it to the grid or list and without
    /// touching m_registerCount.
    /// </summary>
    public void AttachActorToRoot(ActorBase _actor)
    {
        _actor.SetRoot(m_rootTR);
        _actor.LayerID = m_type;
    }

    public void RegisterActor(ActorBase _actor)
    {
        _actor.SetRoot(m_rootTR);
        _actor.LayerID = m_type;
        if(m_actorGrid != null)
        {
            // The actor's global cell is converted to this screen's local cell before indexing,
            // because the grid covers only one screen.
            m_helperID.x = _actor.GlobalCellIDx;
            m_helperID.y = _actor.GlobalCellIDy;
            BtmGridUtil.GlobalCellIDtoLocalCellID(Level, ref m_helperID);
            m_actorGrid.Register(_actor, m_helperID.y, m_helperID.x);
        }
        else
        {
            m_actorGridList.Add(_actor);
        }
        m_registerCount++;
    }

    /// <summary>
    /// Indexes a void block at a local cell directly, with no coordinate conversion and no count
    /// update. This is used by the merge, where one block occupies many cells.
    /// </summary>
    public void RegisterVoidActor(BtmBlockVoid _actor, int _cellX, int _cellY)
    {
        m_actorGrid.Register(_actor, _cellY, _cellX);
    }

    public void UnregisterVoidActor(BtmBlockVoid _actor)
    {
        // A merged void can occupy many cells, so it is removed by a scan of the whole grid rather
        // than by one position.
        m_actorGrid.UnregisterBruteForce(_actor);
    }

    /// <summary>
    /// Mirrors RegisterActor, but reads the actor's GlobalCoID and GlobalLiID as its global cell
    /// before converting to local.
    /// </summary>
    public void UnregisterActor(ActorBase _block)
    {
        if (m_actorGrid != null)
        {
            m_helperID.x = _block.GlobalCoID;
            m_helperID.y = _block.GlobalLiID;
            BtmGridUtil.GlobalCellIDtoLocalCellID(Level, ref m_helperID);
            m_actorGrid.Unregister(_block, m_helperID.y, m_helperID.x);
        }
        else
        {
            m_actorGridList.Remove(_block);
        }
        m_registerCount--;
    }

    /// <summary>
    /// On the grid layer, the world position is mapped to a global cell, then to a local cell, and
    /// whatever occupies that cell is destroyed. The list layer compares global cells directly,
    /// takes the first actor in list order that allows deletion, and ignores _bEditorCallback.
    /// </summary>
    public bool DeleteActorAt(float _x, float _y, bool _bEditorCallback)
    {
        if(m_actorGrid != null)
        {
            BtmGridUtil.GetCellID(_x, _y, out m_helperID);
            BtmGridUtil.GlobalCellIDtoLocalCellID(Level, ref m_helperID);
            return _destroyActorAt(m_helperID.y, m_helperID.x, _bEditorCallback);
        }
        else
        {
            ActorBase actorToDelete = null;
            if (m_actorGridList.Count > 0)
            {
                BtmGridUtil.GetCellID(_x, _y, out m_helperID);
                foreach (ActorBase actor in m_actorGridList)
                {
                    if (m_helperID.y == actor.GlobalCellIDy && m_helperID.x == actor.GlobalCellIDx && actor.CanBeDeleted)
                    {
                        actorToDelete = actor;
                        break;
                    }
                }
                if (actorToDelete != null)
                {
                    m_actorGridList.Remove(actorToDelete);
                    actorToDelete.DestroyEditor();
                    return true;
                }
            }
        }
        return false;
    }

    // Used to notify the screen of no save required
    public bool ContainsActorToSave()
    {
        // Returns true as soon as one actor both needs saving and agrees to be saved. An empty
        // grid or list gives false.
        if(m_actorGrid != null)
        {
            ActorBase actor;
            for (int i = 0, iMax = m_actorGrid.LineCount; i < iMax; i++)
            {
                for (int j = 0, jMax = m_actorGrid.ColumnCount; j < jMax; j++)
                {
                    actor = m_actorGrid.GetElemAt(i, j);
                    if (actor != null && actor.RequireSave && actor.CanBeSaved())
                        return true;
                }
            }
        }
        else if (m_actorGridList.Count > 0)
        {
            foreach (ActorBase actor in m_actorGridList)
            {
                if (actor.RequireSave && actor.CanBeSaved())
                    return true;
            }
        }
        return false;
    }
    // ==== GET =====

    public ActorBase GetActorAt(int _li, int _co, FilterActorSearch _filterActorSearch)
    {
        if (m_actorGrid != null)
        {
            return m_actorGrid.GetElemAt(_li, _co);
        }
        else if (m_actorGridList.Count > 0)
        {
            return _findInList(_li, _co, _filterActorSearch);
        }
        return null;
    }

    public ActorBase GetActorAtSafe(int _li, int _co, FilterActorSearch _filterActorSearch = null)
    {
        // Out-of-range indices return null, where GetActorAt would read past the grid.
        if (_li < 0 || _co < 0 || _li >= Level.FullScreenH || _co >= Level.FullScreenW)
            return null;
        return GetActorAt(_li, _co, _filterActorSearch);
    }

    public int GetAltitudeAt(int _li, int _co)
    {
        bool bContinue = false;
        int result = 0;
        int li = _li;
        if(m_actorGrid != null)
        {
            while (!bContinue && li >= 0)
            {
                if (m_actorGrid.GetElemAt(li, _co) == null)
                {
                    result++;
                    li--;
                }
                else
                    bContinue = true;
            }
        }
        else
        {
            Debug.LogWarning("Impossible to get altitude on a none grid based layer");
        }
        return result;
    }

    public void Resize(int _oldW, int _oldH, int _newW, int _newH)
    {
    }

    /// <summary>
    /// Adds the screen offsets to turn the local cell into a global one, then returns the first
    /// visible, searchable actor in list order that overlaps it and passes the optional filter.
    /// </summary>
    protected ActorBase _findInList(int _li, int _co, FilterActorSearch _filterActorSearch)
    {
        if(m_actorGridList.Count > 0)
        {
            BtmCellID id;
            id.x = _co + m_screen.OffsetCo;
            id.y = _li + m_screen.OffsetLi;

            ActorBase found = null;
            foreach (ActorBase actor in m_actorGridList)
            {
                if (actor.Visible && actor.CanBeFoundInSearchQuery)
                {
                    if (actor.Overlap(id.y, id.x, false))
                    {
                        if (_filterActorSearch == null || _filterActorSearch(actor))
                        {
                            found = actor;
                            break;
                        }
                    }
                }
            }
            return found;
        }
        return null;
    }

    // ==== IO =====

    public void Load(Data.Layer _data, float _xbase, float _ybase)
    {
        foreach(Data.Item item in _data.items)
        {
            float xx, yy;
            // The co of the item alone decides the mode for both axes. Below _xbase the item is
            // placed relative to the bases, otherwise at its own cell. Example: bases (20, 10) and
            // item co 3, li 4 give (23.5, 14.5); co 25, li 4 gives (25.5, 4.5).
            if(item.co < _xbase)
            {
                xx = _xbase + item.co * 1f + 0.5f;
                yy = _ybase + item.li * 1f + 0.5f;
            }
            else
            {
                xx = item.co * 1f + 0.5f;
                yy = item.li * 1f + 0.5f;
            }

            ActorBase actor = BtmFactory.CreateActor((int)item.id, xx, yy, m_screen.Level, this, true);

            // The factory builds the actor from the item id; item.load then applies the rest of
            // the saved data to it.
            item.load(actor);
        }
    }

    public void Save(Data.Screen _screenData)
    {
        // These differences between the saved layout and the editing layout become a shift per
        // screen. Example: a save void height of 3 against 2 and a save height of 20 against a
        // playable 18 give 1 + 2 = 3, and for screen ID.y = 1 deltaLi = 3 * 2 = 6.
        int deltaH = m_screen.Level.ScreenVoidHeightForSave - m_screen.Level.ScreenVoidHeight;
        int deltaW = m_screen.Level.ScreenVoidWidthForSave - m_screen.Level.ScreenVoidWidth;

        int deltaScreenH = m_screen.Level.ScreenHforSave - m_screen.Level.PlayableScreenH;
        int deltaScreenW = m_screen.Level.ScreenWforSave - m_screen.Level.PlayableScreenW;

        // Saving is skipped when the saved screen would be smaller than the playable one.
        if (deltaScreenH < 0 || deltaScreenW < 0)
            return;

        int deltaLi = (deltaH + deltaScreenH) * (m_screen.ID.y + 1); // must add one, because first level screen is counted with previous screen padding
        int deltaCo = (deltaW + deltaScreenW) * (m_screen.ID.x + 1); // must add one, because first level screen is counted with previous screen padding


        List<Data.Item> items = new List<Data.Item>();
        if (RequireGrid)
        {
            for (int i = 0, iMax = m_actorGrid.LineCount; i < iMax; i++)
            {
                for (int j = 0, jMax = m_actorGrid.ColumnCount; j < jMax; j++)
                {
                    ActorBase block = m_actorGrid.GetElemAt(i, j);
                    // Grid actors are asked with their local line and column through CanBeSavedAt;
                    // list actors use CanBeSaved without a position.
                    if (!block || !block.RequireSave || !block.CanBeSavedAt(i, j))
                        continue;

                    items.Add(new Data.Item(block, deltaLi, deltaCo));
                }
            }
        }
        else
        {
            foreach (ActorBase actor in m_actorGridList)
            {
                if (!actor || !actor.RequireSave || !actor.CanBeSaved())
                    continue;

                items.Add(new Data.Item(actor, deltaLi, deltaCo));
            }
        }
        // A layer with nothing to save adds no Data.Layer entry to the screen data.
        if (items.Count > 0)
        {
            Data.Layer layer = new Data.Layer();
            _screenData.layers.Add(layer);
            layer.id = m_type;
            layer.items = items;
        }
    }

    public void ShiftElement(float _dx, float _dy)
    {
        if (m_actorGrid != null)
        {
            ActorBase block;
            for (int i = 0, iMax = m_actorGrid.LineCount; i < iMax; i++)
            {
                for (int j = 0, jMax = m_actorGrid.ColumnCount; j < jMax; j++)
                {
                    block = m_actorGrid.GetElemAt(i, j);
                    if (block != null)
                    {
                        block.ShiftScreen(_dx, _dy);
                    }
                }
            }
        }
        else
        {
            foreach(ActorBase actor in m_actorGridList)
            {
                actor.ShiftScreen(_dx, _dy);
            }
        }
    }

    /// <summary>
    /// Copies the actors of another layer into this one through the level's editor instantiation.
    /// Grid actors keep their local line and column, and their permission check uses the source
    /// cell plus the source screen's offsets. List actors are placed at the local cell of their
    /// world position as computed with this layer's level.
    /// </summary>
    public void CopyContentEditor(BtmLayer _other)
    {
        if(_other.m_actorGrid != null)
        {
            ActorBase block;
            int deltaOffsetX = _other.m_screen.OffsetCo;
            int deltaOffsetY = _other.m_screen.OffsetLi;
            for (int i = 0, iMax = _other.m_actorGrid.LineCount; i < iMax; i++)
            {
                for (int j = 0, jMax = _other.m_actorGrid.ColumnCount; j < jMax; j++)
                {
                    block = _other.m_actorGrid.GetElemAt(i, j);
                    if (block != null && block.CanDoEditorCopyFrom(i+deltaOffsetY, j+deltaOffsetX))
                        _copyActorEditor(block, i, j);
                }
            }
        }
        else
        {
            foreach(ActorBase actor in _other.m_actorGridList)
            {
                BtmGridUtil.GetCellID(actor.x, actor.y, out m_helperID);
                BtmGridUtil.GlobalCellIDtoLocalCellID(Level, ref m_helperID);
                if (actor.CanDoEditorCopyFrom(actor.GlobalLiID, actor.GlobalCoID))
                    _copyActorEditor(actor, m_helperID.y, m_helperID.x);
            }
        }
    }

    protected void _copyActorEditor(ActorBase _block, int _li, int _co)
    {
        m_helperID.x = _co + m_screen.ID.x * Level.FullScreenW;
        m_helperID.y = _li + m_screen.ID.y * Level.FullScreenH;
        float xx, yy;
        BtmGridUtil.SnapToGrid(ref m_helperID, out xx, out yy);
        
        m_screen.Level.EditorInstanciateAt(m_screen, _block, m_screen.Level, this, xx, yy, m_helperID.y, m_helperID.x);
    }

    // =============================

    public void ClearContent()
    {
        if(m_actorGrid != null)
        {
            ActorBase block;
            for (int i = 0, iMax = m_actorGrid.LineCount; i < iMax; i++)
            {
                for (int j = 0, jMax = m_actorGrid.ColumnCount; j < jMax; j++)
                {
                    block = m_actorGrid.GetElemAt(i, j);
                    if (block != null)
                    {
                        block.DestroyEditor();
                        // The cell is nulled only if DestroyEditor left something in it, so the
                        // grid ends up empty either way.
                        if (m_actorGrid.GetElemAt(i, j) != null)
                            m_actorGrid.SetElemAt(null, i, j);
                    }
                }
            }
        }
        else if(m_actorGridList.Count > 0)
        {
            // Iterates over a copy, so that removals from m_actorGridList during DestroyEditor
            // don't break the enumeration; the list is emptied afterwards.
            List<ActorBase> backup = new List<ActorBase>(m_actorGridList);
            foreach(ActorBase actor in backup)
            {
                actor.DestroyEditor();
            }
            m_actorGridList.Clear();
        }
    }

    protected bool _destroyActorAt(int _li, int _co, bool _bEditorCallback)
    {
        ActorBase actor = m_actorGrid.GetElemAt(_li, _co);
        if (actor != null)
        {
            // The editor callback, when requested, runs before the actor is destroyed. Returns
            // false for an empty cell.
            if (_bEditorCallback)
                actor.OnEditiorDestroyed();
            actor.DestroyEditor();
            return true;
        }
        return false;
    }

    public bool GetFirstEmptyBlockID(ref BtmCellID _localCellID, bool _bIncludeVoid)
    {
        if (m_actorGrid != null)
        {
            int i = 0;
            int iMax = m_actorGrid.LineCount;
            int j = 0;
            int jMax = m_actorGrid.ColumnCount;

            if (!_bIncludeVoid)
            {
                i += m_screen.Level.ScreenVoidHeight;
                iMax -= m_screen.Level.ScreenVoidHeight;
                j += m_screen.Level.ScreenVoidWidth;
                jMax -= m_screen.Level.ScreenVoidWidth;
            }

            ActorBase block;
            for (int ii = i; ii < iMax; ii++)
            {
                for (int jj = j; jj < jMax; jj++)
                {
                    block = m_actorGrid.GetElemAt(ii, jj);
                    if (block == null)
                    {
                        _localCellID.x = jj;
                        _localCellID.y = ii;
                        return true;
                    }
                }
            }
        }
        else
        {
            throw new NotImplementedException();
        }
        return false;
    }
}

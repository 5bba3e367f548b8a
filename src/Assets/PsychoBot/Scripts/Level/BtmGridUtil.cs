/*
 * Converts between world positions, global cell IDs, screen IDs and screen-local cell IDs.
 * Negative coordinates go through floor division and floor modulo (_floorDiv, _floorMod), so cells
 * left of or below the origin get negative IDs, and local IDs stay in [0, size). BtmCellID carries
 * the column in x and the line in y, so the overloads that take it swap into (li, co) order.
 * Screen sizes come from the level, while the cell size is a constant.
 */
using UnityEngine;

//=====================================================================
// Grid arithmetic of a level. A cell is CellUnitarySize wide; global cell (li, co) spans
// [co, co + 1[ x [li, li + 1[ cells from the world origin, its centre is where actors snap.
// Screens follow each other without gap: a screen is FullScreenW x FullScreenH cells, void border included,
// and screen (x, y) of the level starts at global cell (y * FullScreenH, x * FullScreenW).
//=====================================================================
public class BtmGridUtil
{
    /// <summary>
    /// Every conversion multiplies or divides by this value; at 1, world units and cell units
    /// coincide.
    /// </summary>
    public const float          CellUnitarySize                     = 1.0f;

    //=========================================================================
    public static void GetCellID(float _x, float _y, out int _globalLi, out int _globalCo)
    //=========================================================================
    {
        // Floor rather than a cast: a cast truncates toward zero, so x = -0.5 would land in column
        // 0 instead of -1.
        _globalLi   = (int)System.Math.Floor(_y / CellUnitarySize);
        _globalCo   = (int)System.Math.Floor(_x / CellUnitarySize);
    }
    //=========================================================================
    public static void GetCellID(float _x, float _y, out BtmCellID _globalCellID)
    //=========================================================================
    {
        // The line goes into y and the column into x.
        GetCellID(_x, _y, out _globalCellID.y, out _globalCellID.x);
    }
    //=========================================================================
    public static BtmCellID GetCellID(float _x, float _y)
    //=========================================================================
    {
        BtmCellID cellID;
        GetCellID(_x, _y, out cellID);
        return cellID;
    }

    //=========================================================================
    public static void SnapToGrid(int _globalLi, int _globalCo, out float _x, out float _y)
    //=========================================================================
    {
        _x          = (_globalCo + 0.5f) * CellUnitarySize;
        _y          = (_globalLi + 0.5f) * CellUnitarySize;
    }
    //=========================================================================
    public static void SnapToGrid(ref BtmCellID _globalCellID, out float _x, out float _y)
    //=========================================================================
    {
        SnapToGrid(_globalCellID.y, _globalCellID.x, out _x, out _y);
    }
    //=========================================================================
    public static Vector2 SnapToGrid(BtmCellID _globalCellID)
    //=========================================================================
    {
        Vector2 position;
        SnapToGrid(_globalCellID.y, _globalCellID.x, out position.x, out position.y);
        return position;
    }

    //=========================================================================
    // Bounds of the cell, what an actor collides against when the cell is void
    //=========================================================================
    public static void GetCollideBounds(int _globalLi, int _globalCo, out Vector2 _min, out Vector2 _max)
    //=========================================================================
    {
        // The cell runs from its origin to one cell further: cell (2, 3) spans x 3..4 and y 2..3.
        _min.x      = _globalCo * CellUnitarySize;
        _min.y      = _globalLi * CellUnitarySize;
        _max.x      = _min.x + CellUnitarySize;
        _max.y      = _min.y + CellUnitarySize;
    }

    //=========================================================================
    public static void GetScreenIdFromGlobalCellID(BtmLevel _level, int _globalLi, int _globalCo, out int _screenLi, out int _screenCo)
    //=========================================================================
    {
        _screenLi   = _floorDiv(_globalLi, _level.FullScreenH);
        _screenCo   = _floorDiv(_globalCo, _level.FullScreenW);
    }

    //=========================================================================
    public static void GetSCreenCenter(ref BtmCellID _screenID, float _screenWidth, float _screenHeight, out float _x, out float _y)
    //=========================================================================
    {
        // The sizes are in world units: screen x = 1 with a width of 20 gives x = 30.
        _x          = (_screenID.x + 0.5f) * _screenWidth;
        _y          = (_screenID.y + 0.5f) * _screenHeight;
    }

    //=========================================================================
    public static void GlobalCellIDtoLocalCellID(BtmLevel _level, ref BtmCellID _cellID)
    //=========================================================================
    {
        // With FullScreenW = 20, global column -3 becomes local column 17.
        _cellID.x   = _floorMod(_cellID.x, _level.FullScreenW);
        _cellID.y   = _floorMod(_cellID.y, _level.FullScreenH);
    }
    //=========================================================================
    public static void GlobalCellIDtoLocalCellID(BtmLevel _level, int _globalCo, int _globalLi, out BtmCellID _localCellID)
    //=========================================================================
    {
        // Packs the column into x and the line into y, then reuses the ref overload.
        _localCellID.x  = _globalCo;
        _localCellID.y  = _globalLi;
        GlobalCellIDtoLocalCellID(_level, ref _localCellID);
    }

    //=========================================================================
    public static void LocalCellIDtoGlobalCellID(BtmLevelScreen _screen, ref BtmCellID _cellID)
    //=========================================================================
    {
        // Adds the screen's offsets with no bounds check on the local cell.
        _cellID.x   += _screen.OffsetCo;
        _cellID.y   += _screen.OffsetLi;
    }
    //=========================================================================
    public static void LocalCellIDtoGlobalCellID(BtmLevelScreen _screen, int _localLi, int _localCo, out int _globalLi, out int _globalCo)
    //=========================================================================
    {
        _globalLi   = _localLi + _screen.OffsetLi;
        _globalCo   = _localCo + _screen.OffsetCo;
    }

    //=========================================================================
    // True in the void border around the playable part of each screen
    //=========================================================================
    public static bool IsBorderVoidAt(BtmLevel _level, int _globalLi, int _globalCo)
    //=========================================================================
    {
        // The position inside its own screen, void border included.
        int localLi = _floorMod(_globalLi, _level.FullScreenH);
        int localCo = _floorMod(_globalCo, _level.FullScreenW);

        return localLi < _level.ScreenVoidHeight || localLi >= _level.FullScreenH - _level.ScreenVoidHeight
            || localCo < _level.ScreenVoidWidth  || localCo >= _level.FullScreenW - _level.ScreenVoidWidth;
    }

    //=========================================================================
    private static int _floorDiv(int _value, int _size)
    //=========================================================================
    {
        // Negative values are biased by size - 1 before C#'s truncating division: with size 12, -1
        // gives -12/12 = -1, -12 gives -23/12 = -1, and -13 gives -24/12 = -2. The size must be
        // positive.
        return (_value >= 0) ? _value / _size : (_value - _size + 1) / _size;
    }
    //=========================================================================
    private static int _floorMod(int _value, int _size)
    //=========================================================================
    {
        // The remainder that matches floor division, always in [0, size): -1 with size 12 gives -1
        // - (-1 * 12) = 11.
        return _value - _floorDiv(_value, _size) * _size;
    }
}

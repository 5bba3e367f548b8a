/*
 * Represents one segment of a door's chain. It records its owning door, its position in the chain
 * (ItemID) and the direction the chain was growing. The owning door sets these fields and reads
 * them back to find the next cell. Segments are excluded from saving, because the door rebuilds
 * them from its own item count.
 */
using UnityEngine;

public class BtmBlockDoorItem : BtmBlockBase
{
    protected BtmBlockDoorBase m_baseOwner;
    protected int m_itemId;
    protected eDirection m_expandDir;
    protected int m_expandDirx;
    protected int m_expandDiry = 1;

    public int ExpandDirX
    {
        get { return m_expandDirx; }
    }

    public int ExpandDirY
    {
        get { return m_expandDiry; }
    }

    public int ItemID
    {
        get { return m_itemId; }
        set { m_itemId = value; }
    }

    public BtmBlockDoorBase BaseOwner
    {
        get { return m_baseOwner; }
        set { m_baseOwner = value; }
    }

    /// <summary>
    /// Maps a step vector to a direction, with x taking priority. A zero vector falls through to
    /// North.
    /// </summary>
    public void SetExpandDir(int _dirx, int _diry)
    {
        if (_dirx > 0)
        {
            SetExpandDir(eDirection.East);
        }
        else if (_dirx < 0)
        {
            SetExpandDir(eDirection.West);
        }
        else if (_diry < 0)
        {
            SetExpandDir(eDirection.South);
        }
        else
        {
            SetExpandDir(eDirection.North);
        }
    }

    /// <summary>
    /// Only a changed direction updates the stored step, which comes from the Neighbour row for
    /// that direction, and plays the link animation keyed by bit 1 &lt;&lt; direction.
    /// </summary>
    public void SetExpandDir(eDirection _expandDir)
    {
        if (m_expandDir != _expandDir)
        {
            m_expandDir = _expandDir;
            int negIndex = (int)_expandDir;

            m_expandDirx = ActorBase.Neighbour[negIndex, 0];
            m_expandDiry = ActorBase.Neighbour[negIndex, 1];

            Play(ActorBase.AnimLinkDictionnary[1 << (int)_expandDir], false);
        }
    }

    // -- Savable

    public override bool CanBeSaved()
    {
        return false;
    }

    public override bool useArchive
    {
        get { return false; }
    }
}

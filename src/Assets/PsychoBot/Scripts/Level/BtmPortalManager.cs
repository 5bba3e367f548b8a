/*
 * Keeps the level's portals and, once a frame after the updates, hands the current player to the
 * first live exit portal that stands on the player's global cell. Nothing happens while the level
 * is in edit mode, or unless the player is visible and its move handler reports grid alignment
 * this frame. Add ignores a portal that is already listed, so each portal is checked once, and
 * Remove drops it. onGUI writes one label per portal with its kind and global cell.
 */
using System.Collections.Generic;
using UnityEngine;

//=====================================================================
// The portals of a level: each frame, a player reaching the cell of an exit portal is grabbed by it;
// in edit mode, the portals are listed on screen.
public class BtmPortalManager
//=====================================================================
{
    protected BtmLevel          m_level;
    /// <summary>
    /// Portals are checked in the order they were added, so when two exits share a cell the one
    /// added first gets the player.
    /// </summary>
    protected List<Portal>      m_portals                           = new List<Portal>(4);

    //=========================================================================
    public BtmPortalManager(BtmLevel _level)
    //=========================================================================
    {
        m_level = _level;
    }

    //=========================================================================
    public void Add(Portal _portal)
    //=========================================================================
    {
        if (!m_portals.Contains(_portal))
        {
            m_portals.Add(_portal);
        }
    }

    //=========================================================================
    public void Remove(Portal _portal)
    //=========================================================================
    {
        m_portals.Remove(_portal);
    }

    //=========================================================================
    public void LateUpdateManaged()
    //=========================================================================
    {
        if (m_level.IsInEditMode())
        {
            return;
        }

        Psychobot player = m_level.Main.PlayerManager.CurrentPlayer;
        // The exit check is made only on frames where the move handler reports grid alignment,
        // never while the player is between cells.
        if (player == null || !player.Visible || player.MoveHandler == null || !player.MoveHandler.GridAlignedThisFrame)
        {
            return;
        }

        for (int i = 0; i < m_portals.Count; ++i)
        {
            // Plain portals fail this cast and are skipped, so only an exit reacts to the player.
            PortalExit exit = m_portals[i] as PortalExit;
            if (exit != null && exit.isAlive && exit.GlobalLiID == player.GlobalLiID && exit.GlobalCoID == player.GlobalCoID)
            {
                exit.OnPlayerReached(player);
                // At most one exit takes the player per frame.
                return;
            }
        }
    }

    //=========================================================================
    public void onGUI()
    //=========================================================================
    {
        for (int i = 0; i < m_portals.Count; ++i)
        {
            Portal portal = m_portals[i];
            GUILayout.Label(string.Format("{0} ({1}, {2})", portal is PortalExit ? "Exit" : "Portal", portal.GlobalLiID, portal.GlobalCoID));
        }
    }
}

/*
 * Rebuilds the slime glue each time a screen of its own level is shown, through the static
 * screen-change event of BtmLevel. The glue of the previous screen is destroyed first, and no new
 * glue is made unless the level's ground skin is VoidSlime. Each VoidSlime ground cell of the
 * screen gets one SlimeStick the first time one of its four neighbours is not void ground, and the
 * side facing each such neighbour is shown. Dispose unsubscribes and destroys the glue; without
 * it, the static event keeps calling this manager.
 */
using UnityEngine;
using System.Collections.Generic;

//=====================================================================
// The slime glue of a slime ground (ground skin VoidSlime): when a screen is shown, each ground cell
// of its border shows the glue (SlimeStick) on its sides that touch a block of the screen.
//=====================================================================
public class BtmSlimeGroundStickManager : System.IDisposable
{
    protected BtmLevel              m_level                             = null;
    protected List<SlimeStick>      m_sticks                            = new List<SlimeStick>(50);

    //=========================================================================
    public BtmSlimeGroundStickManager(BtmLevel _level)
    //=========================================================================
    {
        m_level = _level;
        // The event is static and fires for screens of any level, so the handler checks the level
        // itself.
        BtmLevel.onScreenChanged += _onScreenChanged;
    }

    //=========================================================================
    protected void _onScreenChanged(BtmLevelScreen _previousScreen, BtmLevelScreen _nextScreen)
    //=========================================================================
    {
        // Screens of other levels are ignored, so the glue of this level stays as it is.
        if (_nextScreen == null || _nextScreen.Level != m_level)
        {
            return;
        }

        _clearSticks();
        if (m_level.GroundSkin != BtmBlockPalette.PaletteSlot.VoidSlime)
        {
            return;
        }

        BtmLayer physics = _nextScreen.GetLayer(BtmLayer.eBtmLayerType.BLT_Physics);
        for (int li = 0; li < m_level.FullScreenH; ++li)
        {
            for (int co = 0; co < m_level.FullScreenW; ++co)
            {
                ActorBase ground = physics.GetActorAt(li, co, null);
                // a merged ground covers many cells: only the cells of its own actor can show glue
                if (ground == null || ground.Material != eMaterial.VoidSlime || !ground.Overlap(li + _nextScreen.OffsetLi, co + _nextScreen.OffsetCo, false))
                {
                    continue;
                }

                SlimeStick stick = null;
                for (int dir = 0; dir < 4; ++dir)
                {
                    // Neighbour holds the column step in [dir, 0] and the line step in [dir, 1].
                    ActorBase neighbour = physics.GetActorAtSafe(li + ActorBase.Neighbour[dir, 1], co + ActorBase.Neighbour[dir, 0]);
                    if (neighbour == null || neighbour.IsConsideredAsVoidGround())
                    {
                        continue;
                    }
                    // One stick per ground cell serves all its glued sides, so a cell with only
                    // void ground around it makes none.
                    if (stick == null)
                    {
                        stick = new SlimeStick(ground.VisualBase != null ? ground.VisualBase : ground.transform);
                        m_sticks.Add(stick);
                    }
                    stick.Show(dir, true);
                }
            }
        }
    }

    //=========================================================================
    protected void _clearSticks()
    //=========================================================================
    {
        foreach (SlimeStick stick in m_sticks)
        {
            stick.Destroy();
        }
        m_sticks.Clear();
    }

    //=========================================================================
    public void Dispose()
    //=========================================================================
    {
        BtmLevel.onScreenChanged -= _onScreenChanged;
        _clearSticks();
    }
}

using UnityEngine;
using System.Collections.Generic;

//=====================================================================
// The portals the robots of a level come out of: its player spawns. In edit mode the manager follows
// the spawns of the current screen and labels each with the robot it brings in.
//=====================================================================
public class BtmPortalManager
{
    protected BtmLevel              m_level                             = null;
    protected List<PlayerSpawn>     m_screenSpawns                      = new List<PlayerSpawn>(6);

    //=========================================================================
    public BtmPortalManager(BtmLevel _level)
    //=========================================================================
    {
        m_level = _level;
    }

    //=========================================================================
    public void LateUpdateManaged()
    //=========================================================================
    {
        m_screenSpawns.Clear();

        BtmLevelScreen screen = m_level.CurrentScreen;
        if (screen == null || !m_level.IsInEditMode())
        {
            return;
        }

        for (int i = 0; i < BtmLayer.NumLayer; ++i)
        {
            foreach (ActorBase actor in screen.GetLayer((BtmLayer.eBtmLayerType)i).Grid)
            {
                PlayerSpawn spawn = actor as PlayerSpawn;
                if (spawn != null && !m_screenSpawns.Contains(spawn))
                {
                    m_screenSpawns.Add(spawn);
                }
            }
        }
    }

    //=========================================================================
    public void onGUI()
    //=========================================================================
    {
        Camera camera = Camera.main;
        if (camera == null)
        {
            return;
        }

        foreach (PlayerSpawn spawn in m_screenSpawns)
        {
            if (spawn == null)
            {
                continue;
            }
            Vector3 screenPos = camera.WorldToScreenPoint(spawn.position);
            GUI.Label(new Rect(screenPos.x - 40.0f, Screen.height - screenPos.y - 10.0f, 80.0f, 20.0f), spawn.PlayerID + (spawn.FacingRight ? " >" : " <"));
        }
    }
}

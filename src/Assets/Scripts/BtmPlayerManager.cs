using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The players (Psychobot) of the levels:
/// * created from the palette model, one per PlayerSpawn id, they live from level to level
/// * the current player is the one the input moves and the camera follows
/// </summary>
public class BtmPlayerManager
{
    protected BtmMain m_main;
    protected Psychobot[] m_players = new Psychobot[(int)PlayerSpawn.ePlayerID.Undetermined];
    protected Psychobot m_currentPlayer = null;

    public BtmPlayerManager(BtmMain _main)
    {
        m_main = _main;

        // the first player always exists (the editor and the HUD use its inventory):
        // created with the main, it has started when the first level is loaded
        GetPlayer((int)PlayerSpawn.ePlayerID.One);
    }

    public Psychobot CurrentPlayer
    {
        get { return m_currentPlayer; }
    }

    /// <summary>
    /// A visible player can't move, collect nor reject anymore: only the undo helps
    /// </summary>
    public bool AnyPlayerStuck
    {
        get
        {
            for (int i = 0; i < m_players.Length; ++i)
            {
                Psychobot player = m_players[i];
                if (player != null && player.Visible && player.MoveHandler != null && player.MoveHandler.IsStuck())
                {
                    return true;
                }
            }
            return false;
        }
    }

    public bool AnyPlayerInRewindIncompatibleState()
    {
        for (int i = 0; i < m_players.Length; ++i)
        {
            if (m_players[i] != null && m_players[i].IsInRewindIncompatibleState())
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The player of a PlayerSpawn id, created the first time
    /// </summary>
    public Psychobot GetPlayer(int _id)
    {
        if (_id < 0 || _id >= m_players.Length)
        {
            return null;
        }

        if (m_players[_id] == null)
        {
            m_players[_id] = _createPlayer();
            if (m_currentPlayer == null)
            {
                m_currentPlayer = m_players[_id];
            }
        }
        return m_players[_id];
    }

    public Psychobot GetPlayerAt(int _globalLi, int _globalCo)
    {
        for (int i = 0; i < m_players.Length; ++i)
        {
            Psychobot player = m_players[i];
            if (player != null && player.Visible && player.Level != null
                && player.GlobalLiID == _globalLi && player.GlobalCoID == _globalCo)
            {
                return player;
            }
        }
        return null;
    }

    public void ChangePlayer(Psychobot _player)
    {
        if (m_currentPlayer != _player)
        {
            m_currentPlayer = _player;
            m_currentPlayer.ControlFocus();
        }
    }

    public void HidePlayers()
    {
        for (int i = 0; i < m_players.Length; ++i)
        {
            if (m_players[i] != null)
            {
                m_players[i].Visible = false;
            }
        }
    }

    public void OnLevelLoaded()
    {
        // one player per spawn (and the first one): created now, they start before the spawns of the level place them
        int count = Mathf.Max(1, m_main.Level.PlayerSpawnCount());
        for (int i = 0; i < count; ++i)
        {
            GetPlayer(i);
        }

        for (int i = 0; i < m_players.Length; ++i)
        {
            Psychobot player = m_players[i];
            if (player != null)
            {
                player.enabled = true;
                player.LevelLoaded();
            }
        }

        // a level without spawn shows the current player where it is
        if (m_currentPlayer != null)
        {
            m_currentPlayer.MakeSureVisible();
        }
    }

    public void OnLevelUnloaded()
    {
        for (int i = 0; i < m_players.Length; ++i)
        {
            if (m_players[i] != null)
            {
                m_players[i].LevelUnloaded();
            }
        }
    }

    protected Psychobot _createPlayer()
    {
        int id = (int)BtmBlockPalette.PaletteSlot.Psychobot;
        Psychobot model = BtmFactory.GetActorModel(id) as Psychobot;
        if (model == null)
        {
            Debug.LogError("No Psychobot model in the block palette (ID " + id + ")");
            return null;
        }

        Psychobot player = Object.Instantiate(model) as Psychobot;
        player.name = model.name;
        player.ID = id;
        player.LayerID = BtmLayer.eBtmLayerType.BLT_Player;
        player.Level = m_main.Level;
        player.SetRoot(null);
        player.AllowRegister(true);
        // unseen until a spawn makes it appear
        player.SetHiddenScale();
        return player;
    }
}

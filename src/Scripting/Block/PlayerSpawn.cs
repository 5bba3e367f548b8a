using UnityEngine;

public class PlayerSpawn : InvisibleBlockBase {
	public enum ePlayerID{
		One,
		Two,
		Three,
        Four,
        Five,
        Six,
        Undetermined,
	}

    protected Psychobot m_player;
    [HideInInspector][SerializeField] protected bool m_bFacingRight = true;
	[HideInInspector][SerializeField] protected ePlayerID m_playerID = ePlayerID.Undetermined;


    /// <summary>
    /// Gets a value indicating whether this <see cref="PlayerSpawn"/> is facing right.
    /// </summary>
    /// <value><c>true</c> if facing right; otherwise, <c>false</c>.</value>
    [BtmEditorData( "FacingRight", "Is the player is facing right when spawned" )]
    public bool FacingRight {
        get {
            return this.m_bFacingRight;
        }
        set {
            this.m_bFacingRight = value;
        }
    }

    /// <summary>
    /// Gets or sets the player I.
    /// </summary>
    /// <value>The player I.</value>
    [BtmEditorLiveTweakData( "PlayerID", "The player spawned" )]
    public ePlayerID PlayerID {
        get {
            return this.m_playerID;
        }
        set {
            this.m_playerID = value;
            // Any defined ID lets the level settle other spawns holding the same ID.
            if (this.m_level != null && this.m_playerID != ePlayerID.Undetermined) {
                this.m_level.PlayerSpawnUndetermineConflictingSpawn(this);
            }
        }
    }

	public override void Start()
    {
        base.Start();

		// A lone spawn always becomes player one; among several, this one takes One when no spawn
		// has it yet. Both go through the setter, so conflicts are settled.
		if (m_playerID != ePlayerID.One)
		{
			// accept any player spawn to be considered as player one
			if (m_level.PlayerSpawnCount() == 1)
			{
				// an undefined id is considered as the player one
				PlayerID = ePlayerID.One;
			}
			else if (!m_level.PlayerSpawnContainsPlayerId(ePlayerID.One))
			{
				PlayerID = ePlayerID.One;
			}
		}
        // Spawns still without an ID get one from the level.
        if (this.PlayerID == ePlayerID.Undetermined)
        {
            m_level.PlayerSpawnAutoID(this);
        }

		// Only players of a determined ID are placed in play; in the editor the player is just
		// hidden.
		if (m_level.IsInEditMode())
        {
            // hide the player in edit mode
            m_player = m_level.Main.PlayerManager.GetPlayer((int)m_playerID);
            if (m_player != null)
            {
                m_player.Visible = false;
            }
        }
        else if (m_level.Mode == BtmLevel.LevelMode.Play && m_playerID != ePlayerID.Undetermined)
        {
            // manage the spawn in game
            m_player = m_level.Main.PlayerManager.GetPlayer((int)m_playerID);
            if (m_player != null)
            {
                m_player.x = this.x;
                m_player.y = this.y;
                m_player.Visible = true;
                m_player.MakePoseT();
                m_player.forceFacingRight(this.FacingRight);
				// Only player one becomes the current player and moves the camera; it is
				// registered again after its x and y changed.
				if (m_playerID == ePlayerID.One)
				{
					m_level.Main.PlayerManager.ChangePlayer(m_player);
	                m_player.RepositionnateCamera();
	                m_player.Unregister();
	                m_player.Register();
				}
                m_player.MakePortalAppeareance();
            }
        }
    }

    public override bool CanDoEditorCopyFrom(int _li, int _co)
    {
        return false;
    }

    public override void Init()
    {
        if (this.m_level != null)
        {
			// Added before the conflict check so the level sees this spawn among its spawns.
			m_level.PlayerSpawnAdd(this);
			m_level.PlayerSpawnUndetermineConflictingSpawn(this);
        }
    }

	public override void OnEditiorInstanciated()
	{
		base.OnEditiorInstanciated();
		// Placing a spawn in the editor removes every other spawn whenever this is not the only
		// one.
		if (this.m_level.PlayerSpawnCount() != 1)
		{
			// delete erverything there is to delte but this
			this.m_level.PlayerSpawnEditorDestroyAllButThis(this);
		}
	}

	public override void OnEditiorDestroyed()
	{
		base.OnEditiorDestroyed();
		m_level.PlayerSpawnRemove(this);
	}
}

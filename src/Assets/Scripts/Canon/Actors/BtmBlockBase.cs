/*
 * Runs each block's per-frame state machine. A block stands, shakes before a fall or an
 * attraction, moves cell by cell (falling, sliding, magnet flying), flies into a mouth, is held by
 * an inventory or canon, or is destroyed. Update drives a lone block, or its whole group on the
 * frame the group grants, so members start and stop together. Every cell reached goes through
 * _onMoveGridAlign, which reports to the level and offers the block to the block manager's move
 * handlers; the move then goes on only if every member can follow, otherwise all stop. Sticking is
 * re-checked at rest, deferred to LateUpdateManaged for grouped blocks. Save, PreLoad and Load
 * archive frames for the rewind.
 */
using UnityEngine;

// A block of the playground: it stands, falls cell by cell when nothing holds it, slides when shot, flies to magnets,
// is drawn into a mouth (robot, canon), sticks to its neighbours by material into a group that moves as one.
// What a material allows (fall, stick, collect, magnet, slide destroy) is read from the level's material palette.
public class BtmBlockBase : ActorBase, IArchivable
{
    /// <summary>
    /// The Is...State helpers below sort these values into standing, falling, sliding, moving and
    /// removing sets; code that tests a kind of state should use them rather than single values.
    /// </summary>
    public enum eBlockState
    {
        BS_Unkown = 0,          // not in a level yet
        BS_Standing,
        BS_Electrified,         // standing, charged by an electric link
        BS_ShakeFalling,        // nothing under it: shakes, then falls
        BS_Falling,
        BS_Sliding,             // shot by the robot
        BS_CanonSliding,        // shot by a canon
        BS_ShakeAttracting,     // shakes before flying to a magnet or to a mouth
        BS_MagnetFlying,
        BS_MagnetStanding,      // held by a magnet
        BS_MouthAttracting,     // flies to the mouth that draws it
        BS_MouthAttracted,      // inside an inventory or a canon
        BS_Destroying,
    }

    /// <summary>
    /// One block's state at one frame for the rewind, filled by Save and put back by Load. It holds
    /// no state time, attractor, group or magnet direction: Load resets those and rebuilds the
    /// group from the neighbours.
    /// </summary>
    public class FrameArchive
    {
        public Vector3      position;
        public BtmCellID    m_globalCellID;
        public eBlockState  m_state;
        public eBlockState  m_stateOld;
        public eMaterial    m_material;
        public bool         m_bAlive;
        public bool         m_bVisible;
        public bool         m_bStickN;
        public bool         m_bStickS;
        public bool         m_bStickE;
        public bool         m_bStickW;
        public int          m_dirx;
        public int          m_diry;
        public float        m_moveTime;
        public float        m_moveTimePerCell;
        public Vector2      m_moveFrom;
        public float        materialBehaviorHelper;

        public static int sizeOf
        {
            get
            {
                // Kept in step with the fields above by hand, a bool counting one byte: 12 + 8 +
                // 12 + 6 + 8 + 16 + 4 = 66 bytes per frame. A field added to FrameArchive needs
                // its size added here.
                return 12       // position
                    + 8         // m_globalCellID
                    + 4 + 4 + 4 // states, material
                    + 6         // alive, visible, sticks
                    + 4 + 4     // dirs
                    + 4 + 4 + 8 // move
                    + 4;        // materialBehaviorHelper
            }
        }
    }

    /// <summary>
    /// Start moves a block out of BS_Unkown into BS_Standing once it is in a level; a block that
    /// already has a state keeps it.
    /// </summary>
    protected eBlockState       m_state             = eBlockState.BS_Unkown;
    protected eBlockState       m_stateOld          = eBlockState.BS_Unkown;
    /// <summary>
    /// Seconds in the current state, reset by _goToState. _updateMembers adds to it only for states
    /// that are not moving ones, since moves count their time in m_moveTime. The shake delays and
    /// the mouth flight are timed from it.
    /// </summary>
    protected float             m_stateTime         = 0.0f;
    /// <summary>
    /// Direction of the current move, one cell per step: dirx is added to the column, diry to the
    /// row, so a fall is (0, -1).
    /// </summary>
    protected int               m_dirx              = 0;
    protected int               m_diry              = 0;
    /// <summary>
    /// m_moveTime over m_moveTimePerCell is how far across the current cell the block has gone:
    /// with 0.2 s per cell, after 0.1 s the block is half way.
    /// </summary>
    protected float             m_moveTime          = 0.0f;
    protected float             m_moveTimePerCell   = 1.0f;
    /// <summary>
    /// Snapped centre of the cell the current step started from; _advance interpolates from it and
    /// IsMovingThroughCell reads its cell.
    /// </summary>
    protected Vector2           m_moveFrom          = Vector2.zero;
    /// <summary>
    /// Shared by every member of the group; null for a lone block, which then acts as a group of
    /// one through _memberCount and _member.
    /// </summary>
    protected BtmBlockGroup     m_group             = null;
    protected bool              m_bShaking          = false;
    /// <summary>
    /// Set when sticking must wait until every block has moved this frame; LateUpdateManaged
    /// consumes it.
    /// </summary>
    protected bool              m_bDeferredGroupCheck = false;
    protected ActorBase         m_attractor         = null;     // the mouth drawing the block; null when a magnet draws it
    protected int               m_magnetDirx        = 0;
    protected int               m_magnetDiry        = 0;
    /// <summary>
    /// Time.frameCount of the last MagnetMove on the group. A held block falls back to standing
    /// once more than one frame passes without a draw: drawn at frame 100, still held at 101,
    /// standing at 102.
    /// </summary>
    protected int               m_magnetFrame       = -1;
    /// <summary>
    /// The actor in the next cell that this block's slide destroyed; _isCellFreeFor does not count
    /// it as an obstacle. It only lasts for the check that follows, as _startCell and _stopMove
    /// clear it.
    /// </summary>
    protected ActorBase         m_slideDestroyed    = null;
    /// <summary>
    /// One instance reused every time a cell is reached and passed to the block manager's move
    /// handlers.
    /// </summary>
    protected MoveInfo          m_moveInfo          = new MoveInfo();

    #region state

    /// <summary>
    /// Standing covers the electrified and magnet-held blocks too: all stay on their cell.
    /// </summary>
    public static bool IsStandingState(eBlockState _state)
    {
        return _state == eBlockState.BS_Standing || _state == eBlockState.BS_Electrified || _state == eBlockState.BS_MagnetStanding;
    }

    public static bool IsFallingState(eBlockState _state)
    {
        return _state == eBlockState.BS_ShakeFalling || _state == eBlockState.BS_Falling;
    }

    /// <summary>
    /// A magnet flight counts as a slide: it breaks what is ahead like a shot does and ends by
    /// hitting what stops it.
    /// </summary>
    public static bool IsSlidingState(eBlockState _state)
    {
        return _state == eBlockState.BS_Sliding || _state == eBlockState.BS_CanonSliding || _state == eBlockState.BS_MagnetFlying;
    }

    public static bool IsCanonState(eBlockState _state)
    {
        return _state == eBlockState.BS_CanonSliding;
    }

    /// <summary>
    /// Blocks in these states are out of the level grid or leaving it: they are not magnet-drawn,
    /// collected again, nor registered after a rewind.
    /// </summary>
    public static bool IsRemovingState(eBlockState _state)
    {
        return _state == eBlockState.BS_MouthAttracting || _state == eBlockState.BS_MouthAttracted || _state == eBlockState.BS_Destroying;
    }

    /// <summary>
    /// The states whose cell-by-cell progress is driven by _updateMove; shaking states are not
    /// moving ones.
    /// </summary>
    public static bool IsMovingState(eBlockState _state)
    {
        return _state == eBlockState.BS_Falling || IsSlidingState(_state);
    }

    [BtmEditorLiveDebugViewData("Block State")]
    public eBlockState State { get { return m_state; } }
    public eBlockState StateOld { get { return m_stateOld; } }
    public int Dirx { get { return m_dirx; } }
    public int Diry { get { return m_diry; } }
    public BtmBlockGroup Group { get { return m_group; } set { m_group = value; } }
    public bool Standing { get { return IsStandingState(m_state); } }
    public bool Shaking { get { return m_bShaking; } }
    public bool Magnet { get { return m_state == eBlockState.BS_MagnetStanding || m_state == eBlockState.BS_MagnetFlying; } }
    public bool CanonRejecting { get { return IsCanonState(m_state); } }
    public bool IsCollectable { get { return _materialPalette.CanBeCollected(Material); } }
    public bool IsBeamCollectable { get { return _materialPalette.CanBeBeamCollected(Material); } }

    // after a rewind: back in the level grid unless out of the level
    public bool ShouldRegister { get { return m_level != null && gameObject.activeSelf && !IsRemovingState(m_state); } }

    /// <summary>
    /// The level's palette, or the factory's palette when the block has no level, so material rules
    /// still answer outside a level.
    /// </summary>
    protected BtmMaterialPalette _materialPalette
    {
        get { return ((m_level != null) ? m_level.ActorPalette : BtmFactory.GetPalette()).m_materialPalette; }
    }

    public void GoToState(eBlockState _state)
    {
        _goToState(_state);
    }

    /// <summary>
    /// A call with the current state does nothing, so the state time isn't reset and no hook fires
    /// again. Otherwise the old state, new state and time are set first so the hooks below see
    /// them.
    /// </summary>
    protected void _goToState(eBlockState _state)
    {
        if (m_state == _state)
            return;

        eBlockState previousState = m_state;
        m_stateOld = previousState;
        m_state = _state;
        m_stateTime = 0.0f;

        // Leaving the shakes for any other state puts the visual back at rest; going from one
        // shake state to the other keeps the offset.
        if (m_bShaking && _state != eBlockState.BS_ShakeFalling && _state != eBlockState.BS_ShakeAttracting)
            ReinitShakeOffset();

        if (m_level != null)
        {
            // Keeps the block manager's moving-block list in step with the state; a block flying
            // to a mouth is listed too, though not a moving state.
            if (IsMovingState(_state) || _state == eBlockState.BS_MouthAttracting)
                m_level.BlockManager.AddMovingBlock(this);
            else
                m_level.BlockManager.RemoveMovingBlock(this);
        }

        // The material behavior is told last, once the state and the manager's list are up to
        // date.
        _onStateChange(previousState, _state);
    }

    protected virtual void _onStateChange(eBlockState _previousState, eBlockState _nextState)
    {
        if (m_materialBehavior != null)
            m_materialBehavior.OnStateChange(_previousState, _nextState);
    }

    public override bool IsInCanonState() { return IsCanonState(m_state); }
    public override bool IsAttracted() { return m_state == eBlockState.BS_MouthAttracting || m_state == eBlockState.BS_MouthAttracted; }
    public override BtmBlockGroup GetGroup() { return m_group; }

    #endregion

    #region material rules

    protected override bool _canStickSplash() { return _materialPalette.CanReceiveStickSplash(Material); }

    protected virtual bool CanFallOverride() { return true; }

    protected virtual bool CanMagnetAttractOverride(eDirection _direction) { return true; }

    public virtual bool CanBeGrouped() { return true; }

    /// <summary>
    /// Refused out of a level, while the block is being removed or while it counts as static; then
    /// the material decides, and a subclass may refuse a given direction.
    /// </summary>
    public bool CanMagnetAttract(eDirection _direction)
    {
        if (m_level == null || IsRemovingState(m_state) || IsConsideredAsStatic(false))
            return false;
        if (!_materialPalette.CanBeMagnetAttracted(Material))
            return false;
        return CanMagnetAttractOverride(_direction);
    }

    /// <summary>
    /// The block must be in a level, alive, not being removed and of a collectable material; the
    /// material behavior may still refuse.
    /// </summary>
    public override bool IsPlayerCollectable()
    {
        if (m_level == null || !isAlive || IsRemovingState(m_state) || !IsCollectable)
            return false;
        if (m_materialBehavior != null && !m_materialBehavior.IsPlayerCollectable())
            return false;
        return true;
    }

    public override bool IsPlayerCanPassThrough() { return _materialPalette.CanPlayerPassThrough(Material); }

    /// <summary>
    /// _from is the sliding block: a canon shot uses the canon rule, a robot's shot or a magnet
    /// flight the plain slide rule. The destruction is asked for at the end of the frame, and true
    /// lets the slider record this actor so its cell counts as free.
    /// </summary>
    public override bool SlideDestroy(ActorBase _from)
    {
        BtmMaterialPalette palette = _materialPalette;
        bool bDestroy = _from.IsInCanonState() ? palette.CanBeDestroyedByCanonSlide(Material) : palette.CanBeDestroyedBySlide(Material);
        if (bDestroy)
        {
            GppDestroyEndFrame();
        }
        return bDestroy;
    }

    /// <summary>
    /// Falling needs all three: not static, no subclass veto and a material that falls.
    /// </summary>
    protected bool _canFall()
    {
        return !IsConsideredAsStatic(true) && CanFallOverride() && _materialPalette.CanFall(Material);
    }

    #endregion

    #region MonoBehaviour

    public override void Init()
    {
        base.Init();
        _register();
    }

    public override void Start()
    {
        base.Start();
        // Only a block in a level that has never had a state starts standing and sticks to its
        // neighbours.
        if (m_level != null && m_state == eBlockState.BS_Unkown)
        {
            _goToState(eBlockState.BS_Standing);

            // the level's groups are made as it starts: no blink for them
            bool bDiscard = BtmBlockGroup.DiscardBlockHilight;
            // The flag is saved and restored rather than set back to false, so an outer caller
            // that set it keeps it.
            BtmBlockGroup.DiscardBlockHilight = true;
            CheckGroupAffect();
            BtmBlockGroup.DiscardBlockHilight = bDiscard;
        }
    }

    protected override void Update()
    {
        base.Update();

        if (m_level == null || m_level.IsInEditMode())
            return;

        // Frozen time of zero (pause, freeze) stops every block update, moves included.
        float dt = BtmTime.frozenDeltaTime;
        if (dt <= 0.0f)
            return;

        // A grouped block runs the group only when TakeMoveFrame grants it, since _updateMembers
        // then works on every member of the group.
        if (m_group == null)
        {
            _updateMembers(dt);
        }
        else if (m_group.TakeMoveFrame())
        {
            m_group.UpdateHilight(dt);
            _updateMembers(dt);
        }
    }

    // the block (or its whole group, the members leading the move first) goes on with its state
    protected void _updateMembers(float _dt)
    {
        eBlockState state = m_state;
        if (IsMovingState(state))
        {
            _updateMove(_dt);
            return;
        }

        // Each member runs its own state update; one of them may change the state of the whole
        // group, as _updateStanding does when it starts a fall.
        for (int i = 0; i < _memberCount(); ++i)
        {
            BtmBlockBase member = _member(i);
            if (member.m_state != state)
                continue; // the group changed state this frame: it goes on next frame
            member.m_stateTime += _dt;
            member._updateDependingState(_dt);
        }
    }

    /// <summary>
    /// Moving states are handled by _updateMove; BS_MouthAttracted, BS_Destroying and BS_Unkown
    /// need no per-frame work.
    /// </summary>
    protected void _updateDependingState(float _dt)
    {
        switch (m_state)
        {
            case eBlockState.BS_Standing:
            case eBlockState.BS_Electrified:
                _updateStanding();
                break;
            case eBlockState.BS_MagnetStanding:
                _updateMagnetStanding();
                break;
            case eBlockState.BS_ShakeFalling:
                _updateShakeFalling();
                break;
            case eBlockState.BS_ShakeAttracting:
                _updateShakeAttracting();
                break;
            case eBlockState.BS_MouthAttracting:
                _updateMouthAttracting();
                break;
        }
    }

    // end of frame: the block sticks to its neighbours once every block has moved
    public virtual void LateUpdateManaged()
    {
        if (m_bDeferredGroupCheck)
        {
            m_bDeferredGroupCheck = false;
            CheckGroupAffect();
        }
    }

    #endregion

    #region gravity, moves

    // nothing holds the block (nor its group): it shakes before falling
    protected void _updateStanding()
    {
        // A magnet-held block is not checked for a fall while it is held.
        if (m_level == null || m_level.IsInEditMode() || !Standing || m_state == eBlockState.BS_MagnetStanding)
            return;

        // Members resting on another member of their own group don't block the fall, as
        // _getObstacle skips group members; only the cells below that are outside the group count.
        if (_canGroupMoveInDir(0, -1, true))
        {
            _setMembersState(eBlockState.BS_ShakeFalling);
        }
    }

    protected void _updateShakeFalling()
    {
        // The support is tested again every frame: a block put back under the group cancels the
        // fall and the group stands again.
        if (!_canGroupMoveInDir(0, -1, true))
        {
            _setMembersState(eBlockState.BS_Standing);
            return;
        }

        BtmGameplayTable table = BtmGameplayTable.Current;
        SetShakeOffset(Mathf.Sin(m_stateTime * table.BlockFreqShake) * table.BlockAmplitudeShake, 0.0f);
        // After BlockTimeShake seconds the group falls, one cell every BlockTimeFall seconds;
        // _startMove sets every member to falling, so the other members skip their own shake
        // update this frame.
        if (m_stateTime >= table.BlockTimeShake)
        {
            _startMove(eBlockState.BS_Falling, 0, -1, table.BlockTimeFall);
        }
    }

    /// <summary>
    /// Each step runs in order: every member advances; when the cell is reached each member reports
    /// it and may be taken over; the rest then either go on to the next cell together or all stop.
    /// </summary>
    protected void _updateMove(float _dt)
    {
        eBlockState moveState = m_state;
        int dirx = m_dirx;
        int diry = m_diry;

        // Sorted again at every step, as a priority magnet draw can change the direction from one
        // move to the next.
        if (m_group != null)
            m_group.SortAlongMove(dirx, diry);

        // The members share the move's time, so they reach the cell together; one aligned member
        // is enough to run the alignment of all.
        bool bAligned = false;
        for (int i = 0; i < _memberCount(); ++i)
        {
            BtmBlockBase member = _member(i);
            // A member taken over earlier (a handler changed its state) no longer follows the
            // group's move.
            if (member.m_state == moveState)
                bAligned |= member._advance(_dt);
        }

        if (!bAligned)
            return;

        // In a group, sticking waits for LateUpdateManaged so members don't stick to neighbours
        // while other blocks are still moving this frame.
        bool bDeferredGroupHandling = m_group != null;
        for (int i = 0; i < _memberCount(); ++i)
        {
            BtmBlockBase member = _member(i);
            if (member.m_state == moveState)
                member._onMoveGridAlign(dirx, diry, bDeferredGroupHandling);
        }

        // a handler or a reaction took a member over: the move of the others ends here too
        bool bChanged = m_state != moveState;
        for (int i = 0; i < _memberCount(); ++i)
        {
            if (_member(i).m_state != moveState)
                bChanged = true;
        }

        // A fall doesn't break what is below it; only slides and magnet flights break what is
        // ahead.
        if (!bChanged && moveState != eBlockState.BS_Falling)
            _slideDestroyAhead(dirx, diry);

        // Going on restarts every member at its new cell with a move time of zero; the part of the
        // frame past the cell is dropped, _advance having clamped t to 1.
        if (!bChanged && _canGroupMoveInDir(dirx, diry, moveState == eBlockState.BS_Falling))
        {
            for (int i = 0; i < _memberCount(); ++i)
                _member(i)._startCell();
        }
        else
        {
            // Otherwise every member still in the move stops on its cell and hits what is ahead.
            for (int i = 0; i < _memberCount(); ++i)
            {
                BtmBlockBase member = _member(i);
                if (member.m_state == moveState)
                    member._stopMove(moveState, dirx, diry);
            }
        }
    }

    // one frame of the move across the cell; true when the next cell is reached
    protected bool _advance(float _dt)
    {
        // With 0.2 s per cell, after 0.25 s t is clamped to 1 and the cell is reached; a time per
        // cell of zero or less reaches the cell in one frame.
        m_moveTime += _dt;
        float t = (m_moveTimePerCell > 0.0f) ? m_moveTime / m_moveTimePerCell : 1.0f;
        bool bAligned = t >= 1.0f;
        if (bAligned)
            t = 1.0f;

        float cell = BtmGridUtil.CellUnitarySize;
        // With a cell size of 1, moving right from x = 2, halfway gives x = 2.5.
        x = m_moveFrom.x + m_dirx * cell * t;
        y = m_moveFrom.y + m_diry * cell * t;
        ForceSyncTransform();
        return bAligned;
    }

    // start the move of the block and its group from their cells
    protected void _startMove(eBlockState _state, int _dirx, int _diry, float _timePerCell)
    {
        // Direction and time per cell are set before the state change so the state hooks and the
        // material behavior see the new move.
        for (int i = 0; i < _memberCount(); ++i)
        {
            BtmBlockBase member = _member(i);
            member.m_dirx = _dirx;
            member.m_diry = _diry;
            member.m_moveTimePerCell = _timePerCell;
            member._goToState(_state);
            member._startCell();
            if (member.m_materialBehavior != null)
                member.m_materialBehavior.CheckMaterialMove();
        }
    }

    /// <summary>
    /// Snaps the block to the centre of the cell it is now on and restarts the step from there; a
    /// contact end with no direction ends the contacts of the cell left.
    /// </summary>
    protected void _startCell()
    {
        float cellx;
        float celly;
        BtmGridUtil.SnapToGrid(GlobalLiID, GlobalCoID, out cellx, out celly);
        x = cellx;
        y = celly;
        ForceSyncTransform();
        m_moveFrom.x = cellx;
        m_moveFrom.y = celly;
        m_moveTime = 0.0f;
        m_slideDestroyed = null;
        PropagateContactEndMessage(0, 0);
    }

    // the move ends on the current cell: what stopped it is hit, the neighbours are touched
    protected void _stopMove(eBlockState _moveState, int _dirx, int _diry)
    {
        // Ends the move exactly on the cell centre, whatever was left of the step.
        float cellx;
        float celly;
        BtmGridUtil.SnapToGrid(GlobalLiID, GlobalCoID, out cellx, out celly);
        x = cellx;
        y = celly;
        ForceSyncTransform();
        m_slideDestroyed = null;

        // A magnet flight ends held by the magnet; every other move ends standing, and the next
        // frame may start a fall.
        _goToState(_moveState == eBlockState.BS_MagnetFlying ? eBlockState.BS_MagnetStanding : eBlockState.BS_Standing);

        // What stopped the block is told about it; only a sideways hit pushes the hit block, so a
        // fall or a vertical flight onto a block only stops there.
        ActorBase hit = _getObstacle(GlobalLiID + _diry, GlobalCoID + _dirx);
        if (hit != null)
        {
            hit.OnStopBlock(this, _dirx, _diry);
            BtmBlockBase hitBlock = hit as BtmBlockBase;
            if (hitBlock != null && _dirx != 0)
                hitBlock.OnTrySlideInDir(_dirx);
        }

        PropagateContactBeginMessage(_dirx, _diry);
        // A grouped block sticks at the end of the frame, once every member has stopped; a lone
        // block sticks now.
        if (m_group != null)
        {
            m_bDeferredGroupCheck = true;
            m_level.BlockManager.AddDeferredGroupHandling(this);
        }
        else
        {
            CheckGroupAffect();
        }
    }

    // a shot or a push: the block (and its group) slides while the way is free
    protected void _tryStartSlide(eBlockState _state, int _dirx, int _diry, float _timePerCell)
    {
        // What the shot can break is broken first so that its cell counts as free in the check
        // that follows.
        _slideDestroyAhead(_dirx, _diry);
        if (_canGroupMoveInDir(_dirx, _diry, false))
        {
            _startMove(_state, _dirx, _diry, _timePerCell);
        }
        else
        {
            // A blocked shot leaves the block standing where it was put: it hits the obstacle,
            // touches its neighbours and sticks.
            ActorBase hit = _getObstacle(GlobalLiID + _diry, GlobalCoID + _dirx);
            if (hit != null)
                hit.OnStopBlock(this, _dirx, _diry);
            PropagateContactBeginMessage(_dirx, _diry);
            CheckGroupAffect();
        }
    }

    // the leading members of a slide break what the slide can break in front of them
    protected void _slideDestroyAhead(int _dirx, int _diry)
    {
        // Each member looks at its own next cell in its layer; empty cells, itself and the group's
        // own members are skipped.
        for (int i = 0; i < _memberCount(); ++i)
        {
            BtmBlockBase member = _member(i);
            ActorBase ahead = m_level.GetActorAt(member.m_layer, member.GlobalLiID + _diry, member.GlobalCoID + _dirx);
            if (ahead == null || ahead == member || member._isGroupMember(ahead))
                continue;
            if (ahead.SlideDestroy(member))
                member.m_slideDestroyed = ahead;
        }
    }

    // can the block and its group go one cell in the direction? (_bGravity: every member must be one that falls)
    protected bool _canGroupMoveInDir(int _dirx, int _diry, bool _bGravity)
    {
        // Each member is checked against its own next cell; one refusal stops the whole group.
        // With _bGravity false, only a static member prevents the move.
        for (int i = 0; i < _memberCount(); ++i)
        {
            BtmBlockBase member = _member(i);
            if (_bGravity ? !member._canFall() : member.IsConsideredAsStatic(false))
                return false;
            if (!member._isCellFreeFor(member.GlobalLiID + _diry, member.GlobalCoID + _dirx))
                return false;
        }
        return true;
    }

    protected bool _isCellFreeFor(int _li, int _co)
    {
        // A cell with no screen is outside the level and never free.
        if (m_level.GetScreenAtSafe(_li, _co) == null)
            return false;

        ActorBase obstacle = _getObstacle(_li, _co);
        if (obstacle != null && obstacle != m_slideDestroyed)
            return false;

        // A cell another moving block is heading for is taken too, so two blocks don't move into
        // the same cell.
        return !m_level.BlockManager.IsCellTargetedByMovingBlock(this, _li, _co);
    }

    // what is in the cell and is not of the block's group: a block, the robot, a slime
    // (the invisible blocks of the player layer, spawn, trigger, exit portal, are passed over)
    protected ActorBase _getObstacle(int _li, int _co)
    {
        ActorBase actor = m_level.GetActorAt(m_layer, _li, _co);
        if (actor != null && actor != this && !_isGroupMember(actor))
            return actor;

        // The player layer is searched only for characters: _isCharacter is the search filter, and
        // a character there blocks even when a block of the own layer was skipped as a group
        // member.
        actor = m_level.GetActorAt(BtmLayer.eBtmLayerType.BLT_Player, _li, _co, _isCharacter);
        if (actor != null && actor != this)
            return actor;

        return null;
    }

    protected static bool _isCharacter(ActorBase _actor)
    {
        return _actor is Character;
    }

    public bool IsMovingThroughCell(int _li, int _co)
    {
        if (!IsMovingState(m_state))
            return false;

        int li;
        int co;
        BtmGridUtil.GetCellID(m_moveFrom.x, m_moveFrom.y, out li, out co);
        // Both the cell left and the cell entered count: leaving row 4, column 2 with a direction
        // of (1, 0) covers (4, 2) and (4, 3).
        return (li == _li && co == _co) || (li + m_diry == _li && co + m_dirx == _co);
    }

    // the block reaches a cell while moving (or is put on one: _dirx = _diry = 0)
    protected virtual bool _onMoveGridAlign(int _dirx, int _diry, bool _bDeferredGroupHandling)
    {
        // Returns what the block manager's move handlers answer; _updateMove ignores the return
        // value and notices a takeover by the state change instead.
        if (m_level == null)
            return false;

        // Reported to the level before the material behavior and the handlers act, with the state
        // the block reached the cell in.
        m_level.AddActorGridAlignedThisFrame(this, _dirx, _diry, m_state);

        if (m_materialBehavior != null)
        {
            m_materialBehavior.OnMoveAcrossGridCell();
            m_materialBehavior.OnGridAlignMove(_dirx, _diry);
        }

        if (_bDeferredGroupHandling)
        {
            m_bDeferredGroupCheck = true;
            m_level.BlockManager.AddDeferredGroupHandling(this);
        }
        else
        {
            CheckGroupAffect();
        }

        // The move info carries the direction and the state the block had on reaching the cell,
        // before the handlers can change it.
        m_moveInfo.Set(_dirx, _diry, m_state);
        return m_level.BlockManager.HandleBlockMove(this, m_moveInfo);
    }

    public bool OnGridAlignMoveCheck(int _dirx, int _diry, bool _bDeferredGroupHandling)
    {
        return _onMoveGridAlign(_dirx, _diry, _bDeferredGroupHandling);
    }

    // a slide against this block pushes on it (a slime block gives the way to its slime)
    public virtual void OnTrySlideInDir(int _dirx)
    {
    }

    #endregion

    #region magnet

    // a magnet (or a fan's wind) draws the block and its group; while moving, only a priority draw turns it
    public void MagnetMove(int _dirx, int _diry, bool _bPriorityToChangeDir)
    {
        if (m_level == null || IsRemovingState(m_state))
            return;

        // Every member is marked drawn this frame, so a held group stays held as long as a magnet
        // draws any of its blocks.
        for (int i = 0; i < _memberCount(); ++i)
            _member(i).m_magnetFrame = Time.frameCount;

        // A flight already going the same way, or any move without priority, keeps its course; a
        // block shaking before an attraction ignores the draw; standing, held and shake-falling
        // blocks take it.
        switch (m_state)
        {
            case eBlockState.BS_MagnetFlying:
                if (!_bPriorityToChangeDir || (m_dirx == _dirx && m_diry == _diry))
                    return;
                break;
            case eBlockState.BS_ShakeAttracting:
                return;
            case eBlockState.BS_Falling:
            case eBlockState.BS_Sliding:
            case eBlockState.BS_CanonSliding:
                if (!_bPriorityToChangeDir)
                    return;
                break;
            case eBlockState.BS_Standing:
            case eBlockState.BS_Electrified:
            case eBlockState.BS_MagnetStanding:
            case eBlockState.BS_ShakeFalling:
                break;
            // Unknown, mouth and destroyed states are ignored.
            default:
                return;
        }

        // Clearing the attractor makes a shake that ends fly toward the magnet rather than into a
        // mouth.
        for (int i = 0; i < _memberCount(); ++i)
        {
            BtmBlockBase member = _member(i);
            member.m_magnetDirx = _dirx;
            member.m_magnetDiry = _diry;
            member.m_attractor = null;
        }

        // With the way free, a moving or held group turns or flies at once, while a standing or
        // shake-falling one shakes for BlockTimeShakeAttracting first.
        if (_canGroupMoveInDir(_dirx, _diry, false))
        {
            if (IsMovingState(m_state) || m_state == eBlockState.BS_MagnetStanding)
                _startMove(eBlockState.BS_MagnetFlying, _dirx, _diry, BtmGameplayTable.Current.BlockTimeMagnetFly);
            else
                _setMembersState(eBlockState.BS_ShakeAttracting);
        }
        else if (m_state != eBlockState.BS_MagnetStanding)
        {
            // A blocked group is held where it is; it stays held only while draws keep coming, as
            // _updateMagnetStanding shows.
            _setMembersState(eBlockState.BS_MagnetStanding);
        }
    }

    // no magnet draws the block any more: it stands (and may fall)
    protected void _updateMagnetStanding()
    {
        // The difference is in frames: one frame without a draw is allowed, the second releases
        // the group.
        if (Time.frameCount - m_magnetFrame > 1)
            _setMembersState(eBlockState.BS_Standing);
    }

    protected void _updateShakeAttracting()
    {
        BtmGameplayTable table = BtmGameplayTable.Current;
        SetShakeOffset(Mathf.Sin(m_stateTime * table.BlockFreqShake) * table.BlockAmplitudeShake, 0.0f);

        // The shake lasts BlockTimeShakeAttracting seconds before the block flies to a mouth or a
        // magnet.
        if (m_stateTime < table.BlockTimeShakeAttracting)
            return;

        // A mouth draw: if DirectAttrack refuses (the block is no longer collectable), the block
        // is left standing.
        if (m_attractor != null)
        {
            ActorBase attractor = m_attractor;
            m_attractor = null;
            _goToState(eBlockState.BS_Standing);
            DirectAttrack(attractor);
        }
        else if (_canGroupMoveInDir(m_magnetDirx, m_magnetDiry, false))
        {
            // A magnet draw: the flight starts when the way is free; otherwise the group is held.
            _startMove(eBlockState.BS_MagnetFlying, m_magnetDirx, m_magnetDiry, table.BlockTimeMagnetFly);
        }
        else
        {
            _setMembersState(eBlockState.BS_MagnetStanding);
        }
    }

    #endregion

    #region mouth attraction, inventory

    public override bool ShakeAttrack(ActorBase _attractor)
    {
        // Only a collectable block at rest can start shaking toward a mouth; false tells the
        // caller nothing started.
        if (!IsPlayerCollectable() || !Standing)
            return false;

        // The block leaves its group first, so only it shakes and flies; the rest of the group
        // regroups.
        RemoveFromAnyGroup();
        m_attractor = _attractor;
        _goToState(eBlockState.BS_ShakeAttracting);
        return true;
    }

    public override void CancelShakeAttrack()
    {
        // A magnet's shake has no attractor and is left running; only a mouth's draw is cancelled.
        if (m_state == eBlockState.BS_ShakeAttracting && m_attractor != null)
        {
            m_attractor = null;
            _goToState(eBlockState.BS_Standing);
        }
    }

    // the block leaves the level and flies to the mouth of _attractor (an IAttractor), which collects it on arrival
    public override bool DirectAttrack(ActorBase _attractor)
    {
        // A repeated call from the same mouth changes nothing and still succeeds.
        if (m_state == eBlockState.BS_MouthAttracting && m_attractor == _attractor)
            return true;
        if (!IsPlayerCollectable() || !(_attractor is IAttractor))
            return false;

        // The mouth's attraction source is the block's position now, the start of its flight.
        RemoveFromAnyGroup();
        m_attractor = _attractor;
        ((IAttractor)_attractor).SetAttractionSource(x, y);
        PropagateContactEndMessage(0, 0);
        // The block leaves the level grid as it starts flying, so its cell is free for others at
        // once.
        Unregister();
        _goToState(eBlockState.BS_MouthAttracting);
        return true;
    }

    protected void _updateMouthAttracting()
    {
        IAttractor attractor = m_attractor as IAttractor;
        // The second test uses Unity's object-to-bool check, which is false for a destroyed
        // attractor.
        if (attractor == null || !m_attractor)
        {
            // the mouth is gone: the block falls back on the cell it flies over
            float cellx;
            float celly;
            // The block is put back on the centre of the cell under its current position,
            // registered and standing.
            BtmGridUtil.SnapToGrid(GlobalLiID, GlobalCoID, out cellx, out celly);
            Uncollect(true, cellx, celly);
            return;
        }

        BtmGameplayTable table = BtmGameplayTable.Current;
        float timeAttract = table.BlockTimeAttrackMouth;
        // Seconds left before arrival. With BlockTimeAttrackMouth 0.5 and 0.2 s flown: 0.3 s left,
        // lerp 0.6, progress 0.4.
        float timeCondition = Mathf.Max(timeAttract - m_stateTime, 0.0f);
        float lerp = Mathf.Clamp(timeCondition / timeAttract, 0.0f, 1.0f);
        float scale;

        if (table.UseMouthAttractionCurves)
        {
            // The curves place the block between source and anchor and give its scale from the
            // progress, 1 - lerp.
            float t = table.MouthAttractionSpeedCurve.Evaluate(1.0f - lerp);
            x = Mathf.Lerp(attractor.GetAttractionSourceX(), attractor.GetAnchorX(this), t);
            y = Mathf.Lerp(attractor.GetAttractionSourceY(), attractor.GetAnchorY(this), t);
            scale = table.MouthAttractionScaleCurve.Evaluate(1.0f - lerp);
        }
        else
        {
            // Without curves the block closes a fraction 1 - lerp of the remaining distance each
            // frame; at lerp 0.6 it goes 40% of the way and its scale is 0.2 + 0.8 × 0.6 = 0.68.
            x += (attractor.GetAnchorX(this) - x) * (1.0f - lerp);
            y += (attractor.GetAnchorY(this) - y) * (1.0f - lerp);
            scale = Mathf.Lerp(0.2f, 1.0f, lerp);
        }
        sx = scale;
        sy = scale;
        ForceSyncTransform();

        if (timeCondition <= 0.0f)
        {
            // The attractor is cleared before Collect, which decides what happens to the block
            // next.
            m_attractor = null;
            attractor.Collect(this, 0, 0);
        }
    }

    // into an inventory: out of the level grid and of its group
    public override void Collect()
    {
        // The block comes out of its group and the grid, and gets back the unit scale it lost
        // while flying.
        RemoveFromAnyGroup();
        Unregister();
        m_attractor = null;
        sx = 1.0f;
        sy = 1.0f;
        _goToState(eBlockState.BS_MouthAttracted);
    }

    // back into the level, at (_x, _y) when _restorePos
    public override void Uncollect(bool _restorePos = false, float _x = -1.0f, float _y = -1.0f)
    {
        m_attractor = null;
        if (_restorePos)
        {
            x = _x;
            y = _y;
        }
        sx = 1.0f;
        sy = 1.0f;
        ForceSyncTransform();

        // Out of a level only the position and scale are put back.
        if (m_level == null)
            return;

        // Registration is turned on again if it was off, so Register does put the block back into
        // the level grid.
        if (!m_bAllowRegister)
            AllowRegister(true);
        Register();
        _goToState(eBlockState.BS_Standing);
    }

    // shot from (_startx, _starty): slides until something stops it
    public override void Reject(float _startx, float _starty, int _dirx, int _diry, bool _bCanonReject)
    {
        x = _startx;
        y = _starty;
        ForceSyncTransform();
        if (m_level == null)
            return;

        // Registered at the shot's start and made standing, so the slide begins from a block at
        // rest on its cell.
        Register();
        if (!Standing)
            _goToState(eBlockState.BS_Standing);

        // A subclass can react to the shot's direction before the slide starts; a blocked shot
        // leaves the block standing at the start.
        OnTrySlideInDir(_dirx);
        BtmGameplayTable table = BtmGameplayTable.Current;
        if (_bCanonReject)
            _tryStartSlide(eBlockState.BS_CanonSliding, _dirx, _diry, table.CanonTimeReject);
        else
            _tryStartSlide(eBlockState.BS_Sliding, _dirx, _diry, table.BlockTimeReject);
    }

    #endregion

    #region IActorHandler (a canon holds and shoots the block)

    /// <summary>
    /// Taken by a canon as by an inventory: out of group and grid, unit scale, held state.
    /// </summary>
    protected override void _OnHandlingBegin()
    {
        RemoveFromAnyGroup();
        Unregister();
        m_attractor = null;
        sx = 1.0f;
        sy = 1.0f;
        _goToState(eBlockState.BS_MouthAttracted);
    }

    protected override void _OnHandlingEnd(int _dirx, int _diry)
    {
        ForceSyncTransform();
        // The release direction is kept on the block, which stands and is back in the grid.
        m_dirx = _dirx;
        m_diry = _diry;
        _goToState(eBlockState.BS_Standing);
        Register();
    }

    protected override void _OnHandlingImpulse(eDirection _direction, float _speed)
    {
        Register();
        int dirId = (int)_direction;
        // The Neighbour table gives the cell step of a direction: column 0 is the column step,
        // column 1 the row step.
        _tryStartSlide(eBlockState.BS_CanonSliding, Neighbour[dirId, 0], Neighbour[dirId, 1], BtmGameplayTable.Current.CanonTimeReject);
    }

    #endregion

    #region contacts

    public override void OnContact(ActorBase _actorContact, int _dirx, int _diry)
    {
        base.OnContact(_actorContact, _dirx, _diry);
        if (m_materialBehavior != null)
            m_materialBehavior.OnContact(_actorContact);
    }

    // a TNT blow destroys the blocks whose material the palette marks DestroyedByTNT (wood's behavior decides first)
    public override void OnElementContact(ActorBase _sourceOrNil, eElement _element, int _dirx, int _diry)
    {
        base.OnElementContact(_sourceOrNil, _element, _dirx, _diry);
        // Only an alive block in a level is destroyed by the blow.
        if (_element == eElement.TNTBlow && m_level != null && isAlive && CanBeDestroyedByTNT)
            GppDestroy();
    }

    public override void HandleMoveContinue(ActorBase _actor, int _dirx, int _diry)
    {
        base.HandleMoveContinue(_actor, _dirx, _diry);
        if (m_materialBehavior != null)
            m_materialBehavior.HandleMoveContinue(_actor);
    }

    #endregion

    #region group

    /// <summary>
    /// A lone block counts as a group of one, so every member loop works unchanged without a group.
    /// </summary>
    protected int _memberCount() { return (m_group != null) ? m_group.Count : 1; }
    protected BtmBlockBase _member(int _id) { return (m_group != null) ? m_group.GetBlock(_id) : this; }

    /// <summary>
    /// False whenever this block has no group, even for another ungrouped block.
    /// </summary>
    protected bool _isGroupMember(ActorBase _actor)
    {
        BtmBlockBase block = _actor as BtmBlockBase;
        return m_group != null && block != null && block.m_group == m_group;
    }

    protected void _setMembersState(eBlockState _state)
    {
        for (int i = 0; i < _memberCount(); ++i)
            _member(i)._goToState(_state);
    }

    /// <summary>
    /// Both sides must agree for the same material, as _canStickInDir asks each block in turn.
    /// </summary>
    protected virtual bool _canSameMaterialStickInDir(BtmBlockBase _other, int _dirId)
    {
        return _other.Material == Material && _materialPalette.CanStick(Material);
    }

    // slime glues other materials: by its material, or by a slime splash on that side
    protected virtual bool _canDifferentMaterialStickInDir(ActorBase _other, int _dirId)
    {
        // The other block's material must accept glue; then this block glues either by its
        // material or by a splash on the side facing the other.
        BtmMaterialPalette palette = _materialPalette;
        if (!palette.CanStickOtherMaterials(_other.Material))
            return false;
        return palette.CanStickWithOtherMaterial(Material) || IsStickingInDir(_dirId);
    }

    protected bool _canStickInDir(BtmBlockBase _other, int _dirId)
    {
        // Direction ids index Neighbour; the other block sees this one from the opposite side.
        int oppositeDirId = OppositeDirId(_dirId);
        if (_other.Material == Material)
            return _canSameMaterialStickInDir(_other, _dirId) && _other._canSameMaterialStickInDir(this, oppositeDirId);
        // With different materials one gluing side is enough: a block whose material takes glue
        // sticks to a neighbour that glues, whichever of the two does.
        return _canDifferentMaterialStickInDir(_other, _dirId) || _other._canDifferentMaterialStickInDir(this, oppositeDirId);
    }

    // the block at rest joins the groups of the neighbours at rest it sticks to
    public void CheckGroupAffect()
    {
        // Out of a level, dead, moving, leaving, shaking toward a mouth or ungroupable: the block
        // doesn't stick.
        if (m_level == null || !isAlive || !_canStickNow() || !CanBeGrouped())
            return;

        // Each of the four neighbours in the block's own layer is tried; the neighbour must meet
        // the same conditions.
        for (int dirId = 0; dirId < 4; ++dirId)
        {
            BtmBlockBase other = m_level.GetActorAt(m_layer, GlobalLiID + Neighbour[dirId, 1], GlobalCoID + Neighbour[dirId, 0]) as BtmBlockBase;
            if (other == null || other == this || !other.isAlive || !other._canStickNow() || !other.CanBeGrouped())
                continue;
            // A neighbour already in this group is skipped, so no group is merged with itself.
            if (m_group != null && other.m_group == m_group)
                continue;
            if (_canStickInDir(other, dirId))
                _joinGroup(other);
        }
    }

    // blocks stick while at rest on their cell (a level being built is not started yet)
    protected bool _canStickNow()
    {
        return !IsMovingState(m_state) && !IsRemovingState(m_state) && m_state != eBlockState.BS_ShakeAttracting;
    }

    protected void _joinGroup(BtmBlockBase _other)
    {
        // Two lone blocks make a new group; a lone block joins the other's group; two groups are
        // merged. For example a lone block next to a grouped one joins that group.
        if (m_group == null && _other.m_group == null)
        {
            BtmBlockGroup group = new BtmBlockGroup();
            group.Add(this);
            group.Add(_other);
        }
        else if (m_group == null)
        {
            _other.m_group.Add(this);
        }
        else if (_other.m_group == null)
        {
            m_group.Add(_other);
        }
        else
        {
            m_group.Merge(_other.m_group);
        }
    }

    // the block leaves its group; what is left of the group sticks again by neighbours
    public void RemoveFromAnyGroup()
    {
        // The group is emptied and every remaining member re-checks its neighbours, so a group cut
        // in two by the removal becomes two groups: removing the middle block of a line of three
        // leaves the two ends apart.
        if (m_group == null)
            return;

        BtmBlockGroup group = m_group;
        group.Remove(this);
        m_group = null;

        // The members are copied out first, as the group is cleared before they regroup.
        BtmBlockBase[] others = new BtmBlockBase[group.Count];
        for (int i = 0; i < others.Length; ++i)
        {
            others[i] = group.GetBlock(i);
            others[i].m_group = null;
        }
        group.Clear();

        // Highlighting is turned off while they regroup, so regrouping doesn't make them blink.
        bool bDiscard = BtmBlockGroup.DiscardBlockHilight;
        BtmBlockGroup.DiscardBlockHilight = true;
        for (int i = 0; i < others.Length; ++i)
        {
            others[i].CheckGroupAffect();
        }
        BtmBlockGroup.DiscardBlockHilight = bDiscard;
    }

    /// <summary>
    /// Draws the block's visual again, moved by the offset, with the highlight material; a block
    /// with other visuals may override it.
    /// </summary>
    public virtual void DrawGroupStickHilight(Vector3 _highlightOffset, Material _hilightMaterial)
    {
        if (VisualBase != null)
            _drawGroupHilight(VisualBase.gameObject, _highlightOffset, _hilightMaterial);
    }

    protected void _drawGroupHilight(GameObject _visual, Vector3 _highlightOffset, Material _hilightMaterial)
    {
        // Only a visual with a mesh is drawn; without one nothing shows.
        MeshFilter meshFilter = _visual.GetComponent<MeshFilter>();
        if (meshFilter != null && meshFilter.sharedMesh != null)
        {
            Transform tr = _visual.transform;
            Graphics.DrawMesh(meshFilter.sharedMesh, tr.position + _highlightOffset, tr.rotation, _hilightMaterial, _visual.layer);
        }
    }

    // depth of the slime glue on side _dir
    public virtual void SetCustomStickOffset(SlimeStick _visuals, int _dir)
    {
        // The default depth of the glue on every side; a block shaped otherwise may override it.
        _visuals.SetCustomOffset(_dir, StickBehavior.DefaultStickOffset);
    }

    // the editor draws a path turning through the block: only oriented blocks follow it
    public virtual void SetPathCreatedDir(ePathCreatedDir _direction)
    {
    }

    #endregion

    #region shake

    public void SetShakeOffset(float _x, float _y)
    {
        m_bShaking = true;
        ShakeX = _x;
        ShakeY = _y;
    }

    public void ReinitShakeOffset()
    {
        m_bShaking = false;
        ShakeX = 0.0f;
        ShakeY = 0.0f;
    }

    #endregion

    #region ActorBase

    /// <summary>
    /// A block is registered once while m_bRegistered is set; a block not allowed to register is
    /// only put under the level's root.
    /// </summary>
    protected override void _register()
    {
        if (m_level != null)
        {
            if (m_bAllowRegister)
            {
                if (!m_bRegistered)
                {
                    m_level.RegisterActor(this);
                    m_bRegistered = true;
                }
            }
            else
            {
                m_transform.parent = m_level.Root;
            }
        }
    }

    /// <summary>
    /// Unregistering does nothing when registration was never allowed or already undone.
    /// </summary>
    protected override void _unregister()
    {
        if (m_bAllowRegister && m_bRegistered)
        {
            m_level.UnregisterActor(this);
            m_bRegistered = false;
        }
    }

    /// <summary>
    /// The visual sits at the shake offset, with a depth from the level's depth sorter for the
    /// block's layer, or the block's own depth out of a level.
    /// </summary>
    protected override void _recomputeDepthPositionning()
    {
        if (VisualBase != null)
        {
            if (m_level != null)
            {
                Vector3 depthPos = m_position;
                DepthSorter.ComputeDepth((int)m_layer, ref depthPos, 0.0f, 0.0f);
                m_shakePosition.z = depthPos.z;
            }
            else
            {
                m_shakePosition.z = m_position.z;
            }
            VisualBase.localPosition = m_shakePosition;
        }
    }

    protected override void OnGppDestroy()
    {
        // Leaving the group lets the remaining members regroup; the destroyed state also takes the
        // block out of the moving-block list.
        RemoveFromAnyGroup();
        _goToState(eBlockState.BS_Destroying);
        base.OnGppDestroy();
    }

    protected override void OnGppUndestroy()
    {
        base.OnGppUndestroy();
        _goToState(eBlockState.BS_Standing);
    }

    /// <summary>
    /// A block destroyed by Unity leaves the manager's moving-block list, so the manager holds no
    /// destroyed block.
    /// </summary>
    protected override void OnDestroy()
    {
        if (m_level != null && m_level.BlockManager != null)
            m_level.BlockManager.RemoveMovingBlock(this);
        base.OnDestroy();
    }

    /// <summary>
    /// Out of its group and the moving-block list before the actor itself is removed.
    /// </summary>
    public override void DestroyImmediate()
    {
        RemoveFromAnyGroup();
        if (m_level != null)
            m_level.BlockManager.RemoveMovingBlock(this);
        base.DestroyImmediate();
    }

    #endregion

    #region IArchivable

    /// <summary>
    /// A block that is always static never changes, so it isn't archived.
    /// </summary>
    public virtual bool useArchive { get { return !AlwaysStatic; } }
    public virtual System.Type archiveType { get { return typeof(FrameArchive); } }
    public virtual int sizeOf { get { return FrameArchive.sizeOf; } }

    /// <summary>
    /// The group, attractor and magnet draw aren't saved: Load rebuilds the group from the saved
    /// stick flags and neighbours.
    /// </summary>
    public virtual object Save()
    {
        FrameArchive frame = new FrameArchive();
        frame.position = m_position;
        frame.m_globalCellID = m_globalCellID;
        frame.m_state = m_state;
        frame.m_stateOld = m_stateOld;
        frame.m_material = Material;
        frame.m_bAlive = isAlive;
        frame.m_bVisible = m_bVisible;
        frame.m_bStickN = StickN;
        frame.m_bStickS = StickS;
        frame.m_bStickE = StickE;
        frame.m_bStickW = StickW;
        frame.m_dirx = m_dirx;
        frame.m_diry = m_diry;
        frame.m_moveTime = m_moveTime;
        frame.m_moveTimePerCell = m_moveTimePerCell;
        frame.m_moveFrom = m_moveFrom;
        if (m_materialBehavior != null)
            m_materialBehavior.Save(frame);
        return frame;
    }

    // out of the grid and of its group before the frame is put back (the rewind registers it again after)
    public virtual void PreLoad()
    {
        // The block leaves the grid, its group and the moving-block list before the frame is put
        // back, so no stale link remains.
        Unregister();
        RemoveFromAnyGroup();
        if (m_level != null)
            m_level.BlockManager.RemoveMovingBlock(this);
    }

    public virtual void Load(object _frame)
    {
        FrameArchive frame = (FrameArchive)_frame;
        Material = frame.m_material;
        position = frame.position;
        m_globalCellID = frame.m_globalCellID;
        // The transform follows the saved position without registration; the rewind registers the
        // block again afterwards.
        ForceSyncTransformWithoutRegisterSync();

        StickN = frame.m_bStickN;
        StickS = frame.m_bStickS;
        StickE = frame.m_bStickE;
        StickW = frame.m_bStickW;

        // The state is written directly, not through _goToState, so no hook fires; the
        // moving-block list is updated further down.
        m_state = frame.m_state;
        // the frame holds neither the mouth nor the magnet's way that drew the shaking block: it stands (a magnet draws it again)
        if (m_state == eBlockState.BS_ShakeAttracting)
            m_state = eBlockState.BS_Standing;
        m_stateOld = frame.m_stateOld;
        // A restored shake or fall restarts its timing: a shaking block waits its full delay
        // again.
        m_stateTime = 0.0f;
        m_dirx = frame.m_dirx;
        m_diry = frame.m_diry;
        m_moveTime = frame.m_moveTime;
        m_moveTimePerCell = frame.m_moveTimePerCell;
        m_moveFrom = frame.m_moveFrom;
        m_attractor = null;
        ReinitShakeOffset();
        sx = 1.0f;
        sy = 1.0f;

        // The saved alive flag drives whether the object is active.
        if (gameObject.activeSelf != frame.m_bAlive)
            gameObject.SetActive(frame.m_bAlive);
        m_bVisible = frame.m_bVisible;

        // A restored moving block rejoins the moving list; every block regroups at the end of the
        // frame, once all blocks have their frame back.
        if (m_level != null)
        {
            if (IsMovingState(m_state))
                m_level.BlockManager.AddMovingBlock(this);

            // sticks again to its neighbours once all the frame is back
            m_bDeferredGroupCheck = true;
            m_level.BlockManager.AddDeferredGroupHandling(this);
        }

        if (m_materialBehavior != null)
            m_materialBehavior.Load(frame);
    }

    /// <summary>
    /// A disabled component gets no Update, so the block's state machine stops until Unpause.
    /// </summary>
    public void Pause()
    {
        enabled = false;
    }

    public void Unpause()
    {
        enabled = true;
    }

    #endregion
}

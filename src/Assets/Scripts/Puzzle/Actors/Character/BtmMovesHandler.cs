using System;
using UnityEngine;

/// <summary>
/// Moves of a Psychobot on the grid, driven by the input (keys of the input profile, clicks of the touch scheme):
/// * tween moves cell to cell (OnTweenMoveStart, OnTweenSingleMoveDone, OnTweenMovesDone), the level is told at each grid alignment
/// * collecting: the first collectable block in the facing direction is attracted into the inventory (TryCollect when it arrives)
/// * rejecting: the selected block of the inventory is shot in a direction (keys, or dragged from the dock and dropped over the playground)
/// * being attracted and shot by a canon (DirectAttrack, handling callbacks, impulse)
/// * portals: appearance at the level start, grab by the exit portal which finishes the level
/// </summary>
public class BtmMovesHandler
{
    public enum MovesHandlerState
    {
        eMHS_Empty,             // no level
        eMHS_Waiting,           // grid aligned, waiting for the input
        eMHS_Moving,            // tween from cell to cell
        eMHS_Collecting,        // a block flies to the mouth
        eMHS_Attracting,        // attracted by a canon
        eMHS_Handled,           // inside a canon (or another actor handling it)
        eMHS_Impulse,           // shot by a canon: flies until stopped
        eMHS_PortalAppearing,   // level start
        eMHS_PortalExiting,     // grabbed by the exit portal
    }

    protected enum MoveChain
    {
        None,
        Input,      // as long as a move key is held
        Target,     // toward a clicked cell
        Impulse,    // until blocked
    }

    // seconds of the portal appearance and of the exit portal grab when the portal gives none
    protected const float PortalTime = 0.5f;

    protected Psychobot m_owner;
    protected BtmLevel m_level;
    protected MovesHandlerState m_state = MovesHandlerState.eMHS_Empty;
    protected BtmGrabHandler m_grabHandler;

    // current tween
    protected Vector2 m_moveFrom;
    protected Vector2 m_moveTo;
    protected float m_moveTime;
    protected float m_moveDuration;
    protected int m_moveDirx;
    protected int m_moveDiry;
    protected bool m_bMovePaused = false;

    // moves chained after the current one
    protected MoveChain m_chain = MoveChain.None;
    protected BtmCellID m_chainTarget;
    protected float m_impulseCellTime;

    // facing direction (collect and reject with the keys)
    protected int m_faceDirx = 1;
    protected int m_faceDiry = 0;

    /// <summary>
    /// -1 matches no frame, so GridAlignedThisFrame is false until the first alignment.
    /// </summary>
    protected int m_gridAlignedFrame = -1;
    protected float m_idleTime = 0f;

    protected BtmBlockBase m_collectTarget = null;

    protected ActorBase m_attractor = null;
    protected float m_stateTime = 0f;

    protected PortalExit m_portal = null;
    protected Vector2 m_portalFrom;
    protected PortalEntrance m_portalEntrance = null;

    protected ActorBase m_draggedActor = null;

    protected bool m_bHidden = false;
    protected bool m_bClickOnPlayground = false;

    // depth offset of the robot in the depth sorting of its layer
    protected const float DepthOffset = -0.5f;

    public BtmMovesHandler(Psychobot _owner)
    {
        m_owner = _owner;
        m_grabHandler = new BtmGrabHandler(this, _owner);
    }

    #region accessors
    public MovesHandlerState State
    {
        get { return m_state; }
    }

    public BtmGrabHandler GrabHandler
    {
        get { return m_grabHandler; }
    }

    /// <summary>
    /// The robot arrived on a cell this frame
    /// </summary>
    public bool GridAlignedThisFrame
    {
        // True only during the frame of the last alignment.
        get { return m_gridAlignedFrame == Time.frameCount; }
    }

    /// <summary>
    /// The robot flies, shot by a canon: the canon it meets takes it
    /// </summary>
    public bool IsCanonStateRelated
    {
        get { return m_state == MovesHandlerState.eMHS_Impulse; }
    }

    /// <summary>
    /// The robot can take the input focus (so no other actor takes the clicks)
    /// </summary>
    public bool canBeFocused
    {
        get { return m_state == MovesHandlerState.eMHS_Waiting || m_state == MovesHandlerState.eMHS_Moving; }
    }

    public int FaceDirx
    {
        get { return m_faceDirx; }
    }

    public int FaceDiry
    {
        get { return m_faceDiry; }
    }
    #endregion

    #region life
    public void Start()
    {
        m_faceDirx = m_owner.facingRight ? 1 : -1;
        m_faceDiry = 0;
        _initLevel();
    }

    public void LevelLoaded()
    {
        _initLevel();
    }

    protected void _initLevel()
    {
        m_level = m_owner.Level;
        _stopChain();
        m_collectTarget = null;
        m_attractor = null;
        m_portal = null;
        m_draggedActor = null;
        m_bMovePaused = false;
        // In play mode with a spawn, the scale is left to the portal appearance.
        if (m_level != null && (m_level.Mode != BtmLevel.LevelMode.Play || m_level.PlayerSpawnCount() == 0))
        {
            // no portal appearance: out of the play mode, or no spawn
            m_owner.SetVisibleScale();
        }
        _goToState(m_level != null ? MovesHandlerState.eMHS_Waiting : MovesHandlerState.eMHS_Empty);
    }

    public void OnEditModeChanged()
    {
        _stopChain();
        m_collectTarget = null;
        m_attractor = null;
        m_draggedActor = null;
        if (m_level != null)
        {
            // A tween cut halfway is dropped: the robot goes to the cell its position falls in.
            _snapToCell(m_owner.GlobalCellIDy, m_owner.GlobalCellIDx);
            _goToState(MovesHandlerState.eMHS_Waiting);
        }
    }

    public void Update()
    {
        if (m_level == null)
        {
            return;
        }

        // the robot's own time: it goes on while the game time is frozen for its moves
        float dt = Time.deltaTime;
        m_stateTime += dt;

        switch (m_state)
        {
            case MovesHandlerState.eMHS_Waiting:
                _updateWaiting(dt);
                break;
            case MovesHandlerState.eMHS_Moving:
            case MovesHandlerState.eMHS_Impulse:
                _updateMove(dt);
                break;
            case MovesHandlerState.eMHS_Collecting:
                _updateCollecting();
                break;
            case MovesHandlerState.eMHS_Attracting:
                _updateAttracting();
                break;
            case MovesHandlerState.eMHS_PortalAppearing:
                _updatePortalAppearing();
                break;
            case MovesHandlerState.eMHS_PortalExiting:
                _updatePortalExiting();
                break;
        }

        // The grab hint runs only while waiting and shown; any other state clears the hilight.
        m_grabHandler.Update(m_state == MovesHandlerState.eMHS_Waiting && !m_bHidden);
    }
    #endregion

    #region states
    protected void _goToState(MovesHandlerState _state)
    {
        // Re-entering the same state changes nothing: m_stateTime is not reset.
        if (m_state == _state)
        {
            return;
        }

        m_state = _state;
        m_stateTime = 0f;

        // Any state but Waiting resets the idle time and wakes the robot.
        if (m_state != MovesHandlerState.eMHS_Waiting)
        {
            m_idleTime = 0f;
            if (m_owner.SnoreFeedback != null && m_owner.SnoreFeedback.Snoring)
            {
                m_owner.SnoreFeedback.StopSnore();
            }
        }

        // The blocker is declared on every entry into a blocking state.
        if (IsBlockingInput() && m_level != null)
        {
            m_level.DeclareInputBlocker(m_owner);
        }
    }

    public bool IsBlockingInput()
    {
        switch (m_state)
        {
            // inside a canon the robot does not block: the canon takes the input focus to shoot it
            case MovesHandlerState.eMHS_Attracting:
            case MovesHandlerState.eMHS_Impulse:
            case MovesHandlerState.eMHS_PortalAppearing:
            case MovesHandlerState.eMHS_PortalExiting:
                return true;
        }
        return false;
    }

    /// <summary>
    /// The rewind records only grid aligned robots: none of the transitions can be undone to
    /// </summary>
    public bool IsInRewindIncompatibleState()
    {
        switch (m_state)
        {
            case MovesHandlerState.eMHS_Collecting:
            case MovesHandlerState.eMHS_Attracting:
            case MovesHandlerState.eMHS_Handled:
            case MovesHandlerState.eMHS_Impulse:
            case MovesHandlerState.eMHS_PortalAppearing:
            case MovesHandlerState.eMHS_PortalExiting:
                return true;
        }
        return false;
    }

    /// <summary>
    /// Nothing left to do but undo: no free cell around, and nothing to collect
    /// </summary>
    public bool IsStuck()
    {
        if (m_state != MovesHandlerState.eMHS_Waiting || m_level == null)
        {
            return false;
        }

        int li = m_owner.GlobalCellIDy;
        int co = m_owner.GlobalCellIDx;
        // The direction ids from N to E are taken as the four directions.
        for (int dir = ActorBase.N; dir <= ActorBase.E; ++dir)
        {
            int dirx, diry;
            ActorBase.DxDyFromDirId(dir, out dirx, out diry);
            // Lines grow upward: the up key gives diry 1, and that is added to the line.
            if (_canMoveTo(li + diry, co + dirx, dirx, diry))
            {
                return false;
            }
            if (FindCollectTarget(dirx, diry) != null)
            {
                return false;
            }
        }
        return true;
    }
    #endregion

    #region input
    protected void _updateWaiting(float _dt)
    {
        m_idleTime += _dt;
        if (m_owner.SnoreFeedback != null && !m_owner.SnoreFeedback.Snoring
            && BtmGameplayTable.Current.PsychobotUseSnooze && m_idleTime > BtmGameplayTable.Current.PsychobotSnoozeTime)
        {
            m_owner.SnoreFeedback.StartSnore();
        }

        // no input while the level is still loading (the spawn has not placed the robot yet)
        if (m_level.State != BtmLevel.LevelState.Active
            || m_owner != m_level.Main.PlayerManager.CurrentPlayer || Manager.input.paused || !m_level.InputFocusAllowed(m_owner))
        {
            return;
        }

        BtmInputProfile action = Manager.action;

        // One axis at a time: left wins over right, and horizontal over vertical, so left and up
        // held together give (-1, 0).
        int dirx = action.isMoveLeft ? -1 : (action.isMoveRight ? 1 : 0);
        int diry = dirx != 0 ? 0 : (action.isMoveDown ? -1 : (action.isMoveUp ? 1 : 0));
        if (dirx != 0 || diry != 0)
        {
            // The chain is set before the move, so _tryMove and _moveDuration see it as Input.
            m_chain = MoveChain.Input;
            _tryMove(dirx, diry);
            return;
        }

        // Collect and reject act when the key is released, not when it is pressed.
        if (action.collect.isJustUp)
        {
            _tryCollectInDir(m_faceDirx, m_faceDiry);
            return;
        }

        if (action.reject.isJustUp)
        {
            InitiateInventoryRejecting(m_faceDirx, m_faceDiry, null);
            return;
        }

        if (Manager.input.controlScheme == ControlScheme.Touch)
        {
            // a click that starts on the dock drags a block, it is not for the playground
            if (Manager.input.InputJustDown)
            {
                // Whether the click is for the playground is decided at the press, so a release
                // after a drag from the dock is ignored.
                m_bClickOnPlayground = !m_owner.Inventory.IsManipulatingBlock();
            }
            if (Manager.input.InputJustUp && m_bClickOnPlayground)
            {
                m_bClickOnPlayground = false;
                _onClick(Manager.input.InputWorldPositionX, Manager.input.InputWorldPositionY);
            }
        }
    }

    /// <summary>
    /// A click on the playground: on a collectable block in line, collect it; else walk toward the cell
    /// </summary>
    protected void _onClick(float _x, float _y)
    {
        int li, co;
        BtmGridUtil.GetCellID(_x, _y, out li, out co);

        int fromLi = m_owner.GlobalCellIDy;
        int fromCo = m_owner.GlobalCellIDx;
        int dli = li - fromLi;
        int dco = co - fromCo;

        // A click on the robot's own cell does nothing.
        if (dli == 0 && dco == 0)
        {
            return;
        }

        int dirx = 0;
        int diry = 0;
        // Ties go horizontal: a click 2 columns right and 2 lines up gives dirx 1.
        if (Mathf.Abs(dco) >= Mathf.Abs(dli))
        {
            dirx = dco > 0 ? 1 : -1;
        }
        else
        {
            diry = dli > 0 ? 1 : -1;
        }

        // Only a click in line can collect, and only on the exact cell of the first collectable
        // block.
        if (dli == 0 || dco == 0)
        {
            BtmBlockBase target = FindCollectTarget(dirx, diry);
            if (target != null && target.GlobalLiID == li && target.GlobalCoID == co)
            {
                _face(dirx, diry);
                _tryCollect(target);
                return;
            }
        }

        m_chain = MoveChain.Target;
        // x holds the column and y the line.
        m_chainTarget.x = co;
        m_chainTarget.y = li;
        // When no first step is possible, the click does nothing.
        if (!_continueChain(fromLi, fromCo))
        {
            _stopChain();
        }
    }

    public void OnControlFocus()
    {
        if (m_level != null && canBeFocused)
        {
            m_level.AskInputFocus(m_owner);
        }
    }
    #endregion

    #region moves
    protected void _face(int _dirx, int _diry)
    {
        m_faceDirx = _dirx;
        m_faceDiry = _diry;
        if (_dirx != 0)
        {
            // A vertical facing keeps the left or right look it had.
            m_owner.facingRight = _dirx > 0;
        }
    }

    /// <summary>
    /// A cell the robot can enter: in a screen, no other player, and no actor, or one it passes through or enters
    /// </summary>
    protected bool _canMoveTo(int _li, int _co, int _dirx, int _diry)
    {
        if (m_level.GetScreenAtSafe(_li, _co) == null)
        {
            return false;
        }

        Psychobot player = m_level.Main.PlayerManager.GetPlayerAt(_li, _co);
        if (player != null && player != m_owner)
        {
            return false;
        }

        ActorBase actor = m_level.GetActorAt(BtmLayer.eBtmLayerType.BLT_Physics, _li, _co);
        if (actor != null && actor != m_owner)
        {
            // A cell with an actor can be entered only if the robot enters the actor from this
            // direction, or passes through it.
            return actor.IsActorCanEnter(m_owner, ActorBase.DirIdFromDirxDiry(_dirx, _diry)) || actor.IsPlayerCanPassThrough();
        }

        return true;
    }

    protected bool _tryMove(int _dirx, int _diry)
    {
        // An impulse keeps the robot's facing.
        if (m_chain != MoveChain.Impulse)
        {
            _face(_dirx, _diry);
        }

        int li = m_owner.GlobalCellIDy;
        int co = m_owner.GlobalCellIDx;
        if (!_canMoveTo(li + _diry, co + _dirx, _dirx, _diry))
        {
            // turned without moving: the undo keeps the new facing
            m_owner.PatchLastFrameFacing();
            return false;
        }

        m_moveDirx = _dirx;
        m_moveDiry = _diry;
        BtmGridUtil.SnapToGrid(li, co, out m_moveFrom.x, out m_moveFrom.y);
        BtmGridUtil.SnapToGrid(li + _diry, co + _dirx, out m_moveTo.x, out m_moveTo.y);
        m_moveTime = 0f;
        m_moveDuration = _moveDuration();

        // Only the first move of a chain marks the key frame: the next cells start while the state
        // is still Moving or Impulse, so only the cell where the chain started is marked.
        if (m_state != MovesHandlerState.eMHS_Moving && m_state != MovesHandlerState.eMHS_Impulse)
        {
            // the undo comes back to the cell the robot leaves (a push marks its own key frame)
            if (m_chain != MoveChain.Impulse)
            {
                BtmRewind.instance.MarkLastFrameAsKeyFrame();
            }
            m_owner.OnTweenMoveStart();
        }
        return true;
    }

    protected float _moveDuration()
    {
        if (m_chain == MoveChain.Impulse)
        {
            return m_impulseCellTime;
        }

        float duration = m_owner.MoveConsumeTime;
        if (m_chain == MoveChain.Target)
        {
            // slower on the last cells before the clicked one
            int cellsLeft = Mathf.Abs(m_chainTarget.x - m_owner.GlobalCellIDx) + Mathf.Abs(m_chainTarget.y - m_owner.GlobalCellIDy);
            if (cellsLeft <= m_owner.MoveCellDecelThreshold)
            {
                duration *= m_owner.MoveCellDecelFactor;
            }
        }
        return duration;
    }

    public void OnTweenMoveStart()
    {
        _goToState(m_chain == MoveChain.Impulse ? MovesHandlerState.eMHS_Impulse : MovesHandlerState.eMHS_Moving);
    }

    protected void _updateMove(float _dt)
    {
        if (m_bMovePaused)
        {
            return;
        }

        m_moveTime += _dt;
        // A zero duration, as with an impulse of speed 0, ends the tween on its first frame.
        float t = m_moveDuration > 0f ? Mathf.Clamp(m_moveTime / m_moveDuration, 0f, 1f) : 1f;
        m_owner.x = Mathf.Lerp(m_moveFrom.x, m_moveTo.x, t);
        m_owner.y = Mathf.Lerp(m_moveFrom.y, m_moveTo.y, t);
        m_owner.ForceSyncTransform();

        _followCamera(m_owner.CamFollowSpeed);

        // The clamp makes t reach exactly 1; the time left over past the end is not carried into
        // the next cell.
        if (t >= 1f)
        {
            m_owner.OnTweenSingleMoveDone();
        }
    }

    public void OnTweenSingleMoveDone()
    {
        if (m_chain != MoveChain.Impulse)
        {
            // Impulse cells do not count as player moves.
            m_level.IncreaseMoveCount(1);
        }
        // The level is told of the alignment before the actor check; that can change the state,
        // which the test below catches.
        _gridAlign();

        int li = m_owner.GlobalCellIDy;
        int co = m_owner.GlobalCellIDx;

        // an actor to enter (pipe, ...) takes the robot
        ActorBase actor = m_level.GetActorAt(BtmLayer.eBtmLayerType.BLT_Physics, li, co);
        if (actor != null && actor != m_owner && actor.IsActorCanEnter(m_owner, ActorBase.DirIdFromDirxDiry(m_moveDirx, m_moveDiry)))
        {
            // The chain stops before HandleEnter. If the actor refuses, the robot falls through
            // with no chain and ends as a finished move.
            _stopChain();
            if (actor.HandleEnter(m_owner))
            {
                _goToState(MovesHandlerState.eMHS_Handled);
                return;
            }
        }

        if (m_state != MovesHandlerState.eMHS_Moving && m_state != MovesHandlerState.eMHS_Impulse)
        {
            // the grid alignment changed the state (exit portal, canon)
            return;
        }

        // The next tween starts without leaving Moving, so there is no Waiting frame between
        // cells.
        if (_continueChain(li, co))
        {
            return;
        }

        m_owner.OnTweenMovesDone();
    }

    protected bool _continueChain(int _li, int _co)
    {
        switch (m_chain)
        {
            case MoveChain.Input:
                {
                    BtmInputProfile action = Manager.action;
                    int dirx = action.isMoveLeft ? -1 : (action.isMoveRight ? 1 : 0);
                    int diry = dirx != 0 ? 0 : (action.isMoveDown ? -1 : (action.isMoveUp ? 1 : 0));
                    // Paused input or a released key stops the chain on this cell.
                    if ((dirx != 0 || diry != 0) && !Manager.input.paused && _tryMove(dirx, diry))
                    {
                        return true;
                    }
                }
                break;

            case MoveChain.Target:
                {
                    int dco = m_chainTarget.x - _co;
                    int dli = m_chainTarget.y - _li;
                    // Horizontal first: a click path is L-shaped. When the horizontal step is
                    // blocked, the vertical one is tried.
                    if (dco != 0 && _tryMove(dco > 0 ? 1 : -1, 0))
                    {
                        return true;
                    }
                    if (dli != 0 && _tryMove(0, dli > 0 ? 1 : -1))
                    {
                        return true;
                    }
                }
                break;

            case MoveChain.Impulse:
                if (_tryMove(m_moveDirx, m_moveDiry))
                {
                    return true;
                }
                break;
        }
        return false;
    }

    public void OnTweenMovesDone()
    {
        _stopChain();
        _goToState(MovesHandlerState.eMHS_Waiting);

        // the robot stops: the actors around it (a canon facing it) may take it
        m_owner.PropagateCustomMessage(BtmLayer.eBtmLayerType.BLT_Physics);
    }

    protected void _stopChain()
    {
        m_chain = MoveChain.None;
    }

    protected void _gridAlign()
    {
        m_gridAlignedFrame = Time.frameCount;
        m_level.NotifyPlayerGridAlign(m_owner, m_owner.GlobalCellIDy, m_owner.GlobalCellIDx);
    }

    protected void _snapToCell(int _li, int _co)
    {
        float x, y;
        BtmGridUtil.SnapToGrid(_li, _co, out x, out y);
        m_owner.x = x;
        m_owner.y = y;
        m_owner.ForceSyncTransform();
    }

    protected void _followCamera(float _speed)
    {
        if (m_owner == m_level.Main.PlayerManager.CurrentPlayer)
        {
            m_level.Main.MainCamera.CenterOnItemWithScreenTickness(m_owner.CamFollow, m_level, m_owner.x, m_owner.y, _speed);
        }
    }

    /// <summary>
    /// Stop the current move: back to the cell the move started from.
    /// _bForce: also the collecting and the impulse, _bFeedback: the shield flashes toward the source
    /// </summary>
    public void BreakMove(int _dirx, int _diry, ActorBase _sourceOrNil, eElement _element, bool _bForce, bool _bFeedback)
    {
        if (m_level == null)
        {
            return;
        }

        // Collecting and impulse are broken only when forced; the other states are left as they
        // are.
        bool bMoving = m_state == MovesHandlerState.eMHS_Moving || (_bForce && m_state == MovesHandlerState.eMHS_Impulse);
        bool bCollecting = _bForce && m_state == MovesHandlerState.eMHS_Collecting;

        if (bMoving)
        {
            int li, co;
            // The robot goes back to the cell the tween started from, not to the nearest one.
            BtmGridUtil.GetCellID(m_moveFrom.x, m_moveFrom.y, out li, out co);
            _stopChain();
            _snapToCell(li, co);
            _gridAlign();
            _goToState(MovesHandlerState.eMHS_Waiting);
        }
        else if (bCollecting)
        {
            m_collectTarget = null;
            _goToState(MovesHandlerState.eMHS_Waiting);
        }

        // The shield flashes even when no move was broken.
        if (_bFeedback && _sourceOrNil != null && _element != eElement.Neutral && m_owner.Shield != null)
        {
            m_owner.Shield.Impulse(_sourceOrNil);
        }
    }

    public void PauseCurrentMove()
    {
        m_bMovePaused = true;
    }

    public void UnPauseCurrentMove()
    {
        m_bMovePaused = false;
    }

    public void OnStopBlock(BtmBlockBase _block, int _dirx, int _diry)
    {
        // a block stopped against the robot: the move goes no further than the current cell
        if (m_chain != MoveChain.Impulse)
        {
            _stopChain();
        }
    }

    public void Teleport(int _globalLi, int _globalCo)
    {
        _stopChain();
        m_owner.Unregister();
        _snapToCell(_globalLi, _globalCo);
        m_owner.Register();
        _goToState(MovesHandlerState.eMHS_Waiting);
        // Called once the robot is Waiting, so its Moving test does not apply; it re-snaps and
        // moves the camera.
        OnDebugRepositionnate();
        _gridAlign();
    }

    /// <summary>
    /// The robot was put somewhere: on the cell there, the camera on it at once
    /// </summary>
    public void OnDebugRepositionnate()
    {
        if (m_level == null)
        {
            return;
        }

        _stopChain();
        int li, co;
        // The nearest cell to where the robot now is.
        BtmGridUtil.GetCellID(m_owner.x, m_owner.y, out li, out co);
        _snapToCell(li, co);
        if (m_state == MovesHandlerState.eMHS_Moving)
        {
            _goToState(MovesHandlerState.eMHS_Waiting);
        }
        _followCamera(0f);
    }

    public void RecomputeDepth()
    {
        if (m_owner.VisualBase == null)
        {
            return;
        }

        Vector3 position = m_owner.position;
        if (m_level != null)
        {
            // Without a level the z of the position is kept as it is.
            DepthSorter.ComputeDepth((int)m_owner.LayerID, ref position, DepthOffset, DepthOffset);
        }
        m_owner.VisualBase.localPosition = new Vector3(m_owner.ShakeX, m_owner.ShakeY, position.z);
    }
    #endregion

    #region collect
    /// <summary>
    /// The first block in the direction, within the collect range, that the robot can collect (fences are collected through)
    /// </summary>
    public BtmBlockBase FindCollectTarget(int _dirx, int _diry)
    {
        ActorBase actor = m_level.GetFirstActorInDirection(m_owner.GlobalCellIDy, m_owner.GlobalCellIDx, _dirx, _diry, m_owner,
            m_owner.ManualCollectRange, _isCollectThrough, true, true);

        BtmBlockBase block = actor as BtmBlockBase;
        if (block == null || !block.IsCollectable || !block.IsPlayerCollectable())
        {
            return null;
        }

        if (m_owner.OnlyCollectOnStableBlocks && !block.Standing)
        {
            return null;
        }

        // A full inventory still collects the meta game materials.
        if (m_owner.Inventory.IsFull() && !ActorBase.IsMaterialMetaGameCollectable(block.Material))
        {
            return null;
        }

        return block;
    }

    protected bool _isCollectThrough(ActorBase _actor)
    {
        return _actor.IsPlayerCanCollectThrough();
    }

    protected void _tryCollectInDir(int _dirx, int _diry)
    {
        BtmBlockBase block = FindCollectTarget(_dirx, _diry);
        if (block == null)
        {
            // The blink is shown only when the inventory is full, whatever made the search fail.
            if (m_owner.Inventory.IsFull())
            {
                m_owner.Inventory.NoGrabBlink();
            }
            return;
        }
        _tryCollect(block);
    }

    protected void _tryCollect(BtmBlockBase _block)
    {
        // The source is recorded first: a block with no room goes back there in TryCollect.
        m_owner.SetAttractionSource(_block.x, _block.y);
        // The key frame and the Collecting state happen only if the block takes the attraction.
        if (_block.DirectAttrack(m_owner))
        {
            // the undo comes back to before the block flew
            BtmRewind.instance.MarkLastFrameAsKeyFrame();
            m_collectTarget = _block;
            _goToState(MovesHandlerState.eMHS_Collecting);
        }
    }

    protected void _updateCollecting()
    {
        // the block stopped flying to the mouth (destroyed, ...)
        if (m_collectTarget == null || !m_collectTarget.isAlive || !m_collectTarget.IsAttracted())
        {
            m_collectTarget = null;
            _goToState(MovesHandlerState.eMHS_Waiting);
        }
    }

    /// <summary>
    /// A block reached the mouth: into the inventory
    /// </summary>
    public void TryCollect(BtmBlockBase _block, int _dirx, int _diry)
    {
        if (_block != null)
        {
            // The block leaves the level before AddItem; on failure its level is set back before
            // Uncollect.
            _block.Collect();
            _block.Level = null;

            if (m_owner.Inventory.AddItem(_block))
            {
                if (BtmMain.onCollectBlock != null)
                {
                    BtmMain.onCollectBlock(_block);
                }
            }
            else
            {
                // no room: the block goes back where it came from
                _block.Level = m_level;
                _block.Uncollect(true, m_owner.GetAttractionSourceX(), m_owner.GetAttractionSourceY());
                m_owner.Inventory.NoGrabBlink();
            }
        }

        if (m_collectTarget == _block)
        {
            m_collectTarget = null;
        }

        // Any arrival ends the Collecting state, even that of a block that was not the target.
        if (m_state == MovesHandlerState.eMHS_Collecting)
        {
            _goToState(MovesHandlerState.eMHS_Waiting);
        }
    }
    #endregion

    #region reject
    /// <summary>
    /// Shoot an inventory actor (the selected one when null) from the next cell in the direction
    /// </summary>
    public bool InitiateInventoryRejecting(int _dirx, int _diry, ActorBase _actor)
    {
        // Only from Waiting, and with a non-zero direction.
        if (m_state != MovesHandlerState.eMHS_Waiting || (_dirx == 0 && _diry == 0))
        {
            return false;
        }

        BtmAlimentaryStack inventory = m_owner.Inventory;
        if (_actor == null)
        {
            _actor = inventory.SelectedActor();
        }
        if (_actor == null || inventory.FindActor(_actor, false) < 0)
        {
            return false;
        }

        _face(_dirx, _diry);

        int li = m_owner.GlobalCellIDy + _diry;
        int co = m_owner.GlobalCellIDx + _dirx;
        // The start cell must be in a screen and hold neither a physics actor nor a player.
        if (m_level.GetScreenAtSafe(li, co) == null
            || m_level.GetActorAt(BtmLayer.eBtmLayerType.BLT_Physics, li, co) != null
            || m_level.Main.PlayerManager.GetPlayerAt(li, co) != null)
        {
            m_owner.Inventory.NoGrabBlink();
            return false;
        }

        // The key frame is marked before the block leaves the inventory.
        BtmRewind.instance.MarkLastFrameAsKeyFrame();

        inventory.RemoveItem(_actor);

        float x, y;
        BtmGridUtil.SnapToGrid(li, co, out x, out y);

        // on its start cell first: the level root is the one of the screen of that cell (not of the dock nor of the drag)
        _actor.x = x;
        _actor.y = y;
        _actor.Level = m_level;
        _actor.LayerID = BtmLayer.eBtmLayerType.BLT_Physics;
        _actor.AttachToLevelRoot();
        // The scale and z of the dock or of the drag are reset.
        _actor.sx = 1f;
        _actor.sy = 1f;
        _actor.z = 0f;
        _actor.Visible = true;
        _actor.Uncollect(true, x, y);
        _actor.Reject(x, y, _dirx, _diry, false);
        return true;
    }

    public void InventoryActorMovingOverPlayground(ActorBase _actor)
    {
        if (m_draggedActor != _actor)
        {
            m_draggedActor = _actor;
            m_owner.Inventory.PrepareReject();
        }
    }

    public void InventoryActorMovingOverPlaygroundStop()
    {
        if (m_draggedActor != null)
        {
            m_draggedActor = null;
            m_owner.Inventory.RejectDone();
        }
    }

    /// <summary>
    /// A block of the dock dropped over the playground: shot toward where it was dropped
    /// </summary>
    public void InventoryActorDroppedOverPlayground(ActorBase _actor)
    {
        // The drag stops first, so RejectDone is called even for a drop on the robot's own cell.
        InventoryActorMovingOverPlaygroundStop();

        int li, co;
        BtmGridUtil.GetCellID(Manager.input.InputWorldPositionX, Manager.input.InputWorldPositionY, out li, out co);
        int dli = li - m_owner.GlobalCellIDy;
        int dco = co - m_owner.GlobalCellIDx;
        if (dli == 0 && dco == 0)
        {
            return;
        }

        // Ties go horizontal, as for clicks.
        if (Mathf.Abs(dco) >= Mathf.Abs(dli))
        {
            InitiateInventoryRejecting(dco > 0 ? 1 : -1, 0, _actor);
        }
        else
        {
            InitiateInventoryRejecting(0, dli > 0 ? 1 : -1, _actor);
        }
    }
    #endregion

    #region canon
    /// <summary>
    /// A canon attracts the robot
    /// </summary>
    public bool DirectAttrack(ActorBase _attractor)
    {
        // Never while being drawn into the exit portal or while handled.
        if (m_level == null || m_state == MovesHandlerState.eMHS_PortalExiting || m_state == MovesHandlerState.eMHS_Handled)
        {
            return false;
        }

        _stopChain();
        // An interrupted tween is dropped: the robot snaps to the cell of its position.
        _snapToCell(m_owner.GlobalCellIDy, m_owner.GlobalCellIDx);
        m_collectTarget = null;
        m_attractor = _attractor;

        BtmMain.Instance.RejectCanonShieldManager.StopShield(m_owner);
        BtmMain.Instance.RejectCanonShieldManager.StartAttractionShield(0.1f, m_owner, _attractor);

        _goToState(MovesHandlerState.eMHS_Attracting);
        return true;
    }

    protected void _updateAttracting()
    {
        IAttractor attractor = m_attractor as IAttractor;
        if (attractor == null)
        {
            _goToState(MovesHandlerState.eMHS_Waiting);
            return;
        }

        float timeAttract = BtmGameplayTable.Current.BlockTimeAttrackMouth;
        // lerp goes from 1 to 0 over BlockTimeAttrackMouth; with 0.4 s, after 0.1 s timeCondition
        // is 0.3 and lerp 0.75, so the curves are read at 0.25.
        float timeCondition = Mathf.Max(timeAttract - m_stateTime, 0f);
        float lerp = Mathf.Clamp(timeCondition / timeAttract, 0f, 1f);

        // The deltas are taken before the robot moves this frame; the shield gets these.
        float deltaX = attractor.GetAnchorX(m_owner) - m_owner.x;
        float deltaY = attractor.GetAnchorY(m_owner) - m_owner.y;
        float scale;

        if (BtmGameplayTable.Current.UseMouthAttractionCurves)
        {
            float t = BtmGameplayTable.Current.MouthAttractionSpeedCurve.Evaluate(1f - lerp);
            m_owner.x = Mathf.Lerp(attractor.GetAttractionSourceX(), attractor.GetAnchorX(m_owner), t);
            m_owner.y = Mathf.Lerp(attractor.GetAttractionSourceY(), attractor.GetAnchorY(m_owner), t);
            scale = BtmGameplayTable.Current.MouthAttractionScaleCurve.Evaluate(1f - lerp);
        }
        else
        {
            // Each frame the robot covers a fraction (1 - lerp) of the distance left, so the pull
            // speeds up, and the scale shrinks from 1 to 0.2.
            m_owner.x += deltaX * (1f - lerp);
            m_owner.y += deltaY * (1f - lerp);
            scale = Mathf.Lerp(0.2f, 1f, lerp);
        }
        m_owner.ForceSyncTransform();

        BtmMain.Instance.RejectCanonShieldManager.UpdateAttractionShield(m_owner, scale, deltaX, deltaY);

        if (timeCondition <= 0f)
        {
            BtmMain.Instance.RejectCanonShieldManager.StopAttractionShield(m_owner, false);
            // The robot is Handled before Collect is called, and Update has no case for Handled:
            // nothing moves it until OnHandlingEnd or OnHandlingImpulse.
            m_attractor = null;
            _goToState(MovesHandlerState.eMHS_Handled);
            attractor.Collect(m_owner, 0, 0);
        }
    }

    /// <summary>
    /// The actor handling the robot let it go, at its new place
    /// </summary>
    public void OnHandlingEnd(int _dirx, int _diry)
    {
        // A zero direction keeps the facing.
        if (_dirx != 0 || _diry != 0)
        {
            _face(_dirx, _diry);
        }
        m_owner.ForceSyncTransform();
        _goToState(MovesHandlerState.eMHS_Waiting);
        _gridAlign();
    }

    /// <summary>
    /// Shot: flies cell by cell at _speed cells a second until blocked
    /// </summary>
    public void OnHandlingImpulse(eDirection _direction, float _speed)
    {
        int dirx, diry;
        ActorBase.DxDyFromDirId((int)_direction, out dirx, out diry);
        m_chain = MoveChain.Impulse;
        // Worked number: speed 4 gives 0.25 s per cell; a speed of 0 or below gives 0, so each
        // cell is crossed at once.
        m_impulseCellTime = _speed > 0f ? 1f / _speed : 0f;
        // The chain is Impulse before the move, so the robot does not turn and no key frame is
        // marked. If the first cell is blocked, it ends as a finished move, back to Waiting.
        if (!_tryMove(dirx, diry))
        {
            OnTweenMovesDone();
        }
    }
    #endregion

    #region portals
    /// <summary>
    /// The robot comes out of a portal at its cell (level start)
    /// </summary>
    public void MakePortalAppeareance()
    {
        _stopChain();
        _snapToCell(m_owner.GlobalCellIDy, m_owner.GlobalCellIDx);
        // Hidden scale first; the scale then grows from 0.
        m_owner.SetHiddenScale();

        if (m_owner.PortalEntrancePrefab != null)
        {
            m_portalEntrance = UnityEngine.Object.Instantiate(m_owner.PortalEntrancePrefab, m_owner.transform.position, Quaternion.identity) as PortalEntrance;
        }

        _goToState(MovesHandlerState.eMHS_PortalAppearing);
    }

    protected float _portalEntranceTime
    {
        get { return m_portalEntrance != null ? m_portalEntrance.Duration : PortalTime; }
    }

    protected void _updatePortalAppearing()
    {
        float t = Mathf.Clamp(m_stateTime / _portalEntranceTime, 0f, 1f);
        // The scale goes from 0 to 2 over the entrance time; at half the time it is 1.
        m_owner.VisualBase.localScale = new Vector3(2.0f * t, 2.0f * t, 0.0001f);

        if (t >= 1f)
        {
            m_owner.SetVisibleScale();
            m_portalEntrance = null;
            _goToState(MovesHandlerState.eMHS_Waiting);
            _gridAlign();
        }
    }

    /// <summary>
    /// The exit portal draws the robot in; when it is in, the level is finished
    /// </summary>
    public void ExitPortalGrab(PortalExit _portal)
    {
        // Ignored once exiting or once the level is finished, so LevelFinished is reached once.
        if (m_state == MovesHandlerState.eMHS_PortalExiting || m_level == null || m_level.State == BtmLevel.LevelState.Finished)
        {
            return;
        }

        _stopChain();
        m_collectTarget = null;
        m_portal = _portal;
        // The start point is kept, so the pull starts from where the robot was grabbed.
        m_portalFrom = new Vector2(m_owner.x, m_owner.y);
        _goToState(MovesHandlerState.eMHS_PortalExiting);
    }

    protected void _updatePortalExiting()
    {
        float duration = m_portal != null ? m_portal.GrabDuration : PortalTime;
        float t = duration > 0f ? Mathf.Clamp(m_stateTime / duration, 0f, 1f) : 1f;

        if (m_portal != null)
        {
            m_owner.x = Mathf.Lerp(m_portalFrom.x, m_portal.x, t);
            m_owner.y = Mathf.Lerp(m_portalFrom.y, m_portal.y, t);
            m_owner.ForceSyncTransform();
        }
        // The robot shrinks from 2 to 0, even with no portal to move toward.
        m_owner.VisualBase.localScale = new Vector3(2.0f * (1f - t), 2.0f * (1f - t), 0.0001f);

        if (t >= 1f)
        {
            m_portal = null;
            // In Empty the state switch does nothing and the grab hint is off.
            _goToState(MovesHandlerState.eMHS_Empty);
            m_owner.Visible = false;
            BtmMain.Instance.LevelFinished();
        }
    }
    #endregion

    #region visibility
    public void Show()
    {
        m_bHidden = false;
    }

    public void Hide()
    {
        m_bHidden = true;
        // The hilight is cleared at once, not on the next Update.
        m_grabHandler.Update(false);
        InventoryActorMovingOverPlaygroundStop();
    }
    #endregion
}

/*
 * Drives the player-controlled robot actor. Most movement, input and contact reactions are handed
 * to a BtmMovesHandler that Start creates, and tween, portal, teleport and inventory-drag events
 * are forwarded to it, mostly with a guard for when the handler does not exist yet. The block
 * inventory, the alimentary stack and its HUD are static, so all instances share one set.
 * _createCommon builds that set lazily, and a loaded level rebuilds it when it asks for a
 * different slot count. Outside edit mode, each Update first runs the reset-beam cleaning step,
 * and while cleaning is active the stack and move updates are skipped. The rewind system saves and
 * restores position, cell, facing and visibility through FrameArchive objects, with Pause and
 * Unpause bracketing a restore.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// * Manage the movement of the active Psychobot Character
/// * Access to the BtmBlockInventory : block inventory accessor
/// * Access to the BtmAlimentaryStack: Stack manager of the collected block by an active player
/// </summary>
public class Psychobot
    : Character
    , IAttractor
    , IArchivable
{
    public PortalEntrance PortalEntrancePrefab;
    public CircleTrailItem CircleTrailPrefab;
    public PsychobotShield ShieldPrefab;
    public DecalShadow DecalShadowPrefab;
    private PsychobotAnimationPlayer m_animationPlayer;
    /// <summary>
    /// Hidden in the inspector but serialized, so the follow mode persists with the object; it is
    /// read and written through CamFollow.
    /// </summary>
    [HideInInspector][SerializeField] protected BtmCamera.eFollowType m_camFollow;

    /// <summary>
    /// Set by RepositionnateCamera when it is called before Start has created the move handler;
    /// Start then performs the deferred reposition and clears the flag.
    /// </summary>
    protected bool m_bNeedCameraUpdate;

    protected BtmMovesHandler m_moveHandler;

    public enum eBtmBlockManipulationMode
    {
        SwipeAndTouch
    }

    private PsychobotShield m_shieldInstance;
    private DecalShadow     m_shadowInstance;

    public SnoreAnimationPlayer SnoreFeedback;

    public eBtmBlockManipulationMode BlockManipulationMode;
    
    public PsychobotAnimationPlayer AnimationPlayer
    {
        get { return m_animationPlayer; }
    }

    public float EyeX
    {
        get { return AnimationPlayer.animationBoneEye.position.x; }
    }

    public float EyeY
    {
        get { return AnimationPlayer.animationBoneEye.position.y; }
    }

    public PsychobotAnimationBridge animationBridge { private set; get; }

	/// <summary>
	/// Checked by _unregister. LevelLoaded turns it off around a test-mode re-register so that
	/// cycle sends no physics contact-end message.
	/// </summary>
	private bool propagateUnregisterContactEnd = true;
    
    public bool PropagateUnregisterContactEnd
    {
        get { return propagateUnregisterContactEnd; }
        set { propagateUnregisterContactEnd = value; }
    }

    /// <summary>
    /// This getter and the tuning getters below read the gameplay table on every access instead of
    /// caching, so table changes apply immediately.
    /// </summary>
    public float CamFollowSpeed
    {
        get { return BtmMain.Instance.GameplayTable.CameraScreenSpeedTransition; }
    }

    [BtmEditorLiveTweakData("CamFollow")]
    public BtmCamera.eFollowType CamFollow
    {
        get { return m_camFollow; }
        set
        {
            // Only a real change triggers the handler reposition, so assigning the current mode
            // again does nothing.
            if (m_camFollow != value)
            {
                m_camFollow = value;
                if (m_moveHandler != null)
                {
                    m_moveHandler.OnDebugRepositionnate();
                }
            }
        }
    }

    [BtmEditorLiveDebugViewData("Move State")]
    public BtmMovesHandler.MovesHandlerState MovesHandlerState
    {
        get
        {
            // Reports eMHS_Empty until Start has created the handler.
            if (m_moveHandler != null)
            {
                return m_moveHandler.State;
            }

            return BtmMovesHandler.MovesHandlerState.eMHS_Empty;
        }
    }

    public PsychobotShield Shield
    {
        get
        {
            return m_shieldInstance;
        }
    }

	/// <summary>
	/// Scratch cell that _unregister fills from the current position, to compare against the stored
	/// global cell.
	/// </summary>
	protected BtmCellID m_hackMoveDelta = BtmCellID.zero;

    public BtmMovesHandler MoveHandler
    {
        get
        {
            return m_moveHandler;
        }
    }

    public float MoveConsumeTime
    {
        get { return BtmMain.Instance.GameplayTable.PsychobotMoveConsumeTime; }
    }

    public int MoveCellDecelThreshold
    {
        get { return BtmMain.Instance.GameplayTable.PsychobotMoveCellDecelThreshold; }
    }

    public float MoveCellDecelFactor
    {
        get { return BtmMain.Instance.GameplayTable.PsychobotMoveCellDecelFactor; }
    }

    public float CanonTimeReject
    {
        get { return BtmMain.Instance.GameplayTable.CanonTimeReject; }
    }

    public int ManualCollectRange
    {
        get { return BtmMain.Instance.GameplayTable.PsychobotManualCollectRange; }
    }

    public override void SetRoot(Transform _parent)
    {
        //Don't set the parent
        transform.parent = null;
    }

    public int MaxAltitude = 99;

    public int MaxItemInInventory = 6;

    public int MaxUndoPathCell = 99;

    protected Color m_currentColor = Color.white;
   
    public bool CanFall = true;

    public float FallingTime = 0.1f;

    public bool UseGravity = true;

    public bool AllowMatch3inLevel = true;

    public int MinMatchToDestroyBlock = 3;
    public float TransitionTimeBetweenScreens = 0.5f; 
    public bool OnlyCollectOnStableBlocks = true;
    public bool OnlyMatch3OnStableBlocks = true;
    public bool BlockStick = true;
    public bool AdaptativeCollectRange = true;
    /// <summary>
    /// Static, so one inventory is shared by every instance and kept across levels; _createCommon
    /// builds it only once.
    /// </summary>
    protected static BtmBlockInventory m_inventory = null;

    public BtmAlimentaryStack Inventory
    {
        // Creates the shared inventory and stack on first access, so callers that run before Start
        // still get a stack.
        get
        {
            if (m_alimentaryStack == null)
            {
                _createCommon();
            }
            return m_alimentaryStack;
        }
    }

    /// <summary>
    /// Makes LevelUnloaded clear the shared inventory only once per load cycle; LevelLoaded resets
    /// it.
    /// </summary>
    protected static bool m_inventoryCleanDone = false;
    protected static BtmAlimentaryStack m_alimentaryStack = null;
    protected static BtmHudAlimentaryStack m_alimentaryStackHUD = null;

    protected override void _register()
    {
        // Computed before base._register changes the registration state, so the extra work below
        // runs only on a call that actually registers.
        bool bWillRegister = m_bAllowRegister && !m_bRegistered;

        base._register();

        if (bWillRegister)
        {            
            PropagateContactBeginMessage(BtmLayer.eBtmLayerType.BLT_Physics);

            if (Level != null)
            {
                Level.AddActorGridAlignedThisFrame(this, 0, 0);
            }
        }
    }


    protected override void _unregister()
    {
        if (!m_bAllowRegister || !m_bRegistered)
        {
            return;
        }

        //Hack to correctly handle MoveHandler moveDelta from level loaded game objects
        BtmGridUtil.GetCellID(m_position.x, m_position.y, out m_hackMoveDelta);
        // If the position lies in a different cell than the stored global cell, the difference
        // becomes the pending move delta. For example, stored cell (3,5) and position in cell
        // (4,5) give m_moveDx 1 and m_moveDy 0.
        if (m_globalCellID != m_hackMoveDelta)
        {
            m_moveDx = m_hackMoveDelta.x - m_globalCellID.x;
            m_moveDy = m_hackMoveDelta.y - m_globalCellID.y;
        }

        base._unregister();

        // The contact-end message goes out after the base unregister, unless LevelLoaded has
        // suppressed it.
        if (PropagateUnregisterContactEnd)
        {
            PropagateContactEndMessage(BtmLayer.eBtmLayerType.BLT_Physics);
        }
    }

    protected override void _recomputeDepthPositionning()
    {
        // Depth ordering is left entirely to the move handler, so nothing happens before Start.
        if (m_moveHandler != null)
        {
            m_moveHandler.RecomputeDepth();
        }
    }

	public override void Awake()
	{
        base.Awake();
	}

	public override void Start()
	{
        // The inventory comes first, then the handler, then any deferred camera reposition, then
        // shield and shadow. The shadow setup reads m_animationPlayer, which only
        // _onAnimatedModelInstanciated assigns.
        _createCommon();

        m_moveHandler = new BtmMovesHandler(this);
        m_moveHandler.Start();

        if (m_bNeedCameraUpdate)
        {
            m_moveHandler.OnDebugRepositionnate();
            m_bNeedCameraUpdate = false;
        }

        // Shield and shadow are parented under VisualBase at local z -0.1, so they follow the
        // visual's position and scale.
        m_shieldInstance = Instantiate(ShieldPrefab, Vector3.zero, Quaternion.identity) as PsychobotShield;
        m_shieldInstance.transform.parent = VisualBase.transform;
        m_shieldInstance.transform.localPosition = new Vector3(0.0f, 0.0f, -0.1f);

        m_shadowInstance = Instantiate(DecalShadowPrefab, Vector3.zero, Quaternion.identity) as DecalShadow;
        m_shadowInstance.transform.parent = VisualBase.transform;
        m_shadowInstance.transform.localPosition = new Vector3(0.0f, 0.0f, -0.1f);

        m_shadowInstance.owner = this;
        m_shadowInstance.additionnalIdleTransform = m_animationPlayer.animationBoneBody;

	    m_shieldInstance.Owner = this;
	}
	
    /// <summary>
    /// Create the inventory
    /// </summary>
    protected void _createCommon()
    {
        // Only the first call builds anything. Later calls do nothing even if MaxItemInInventory
        // has changed; _resizeInventory handles size changes.
        if (m_inventory == null)
        {
            m_inventory = new BtmBlockInventory(this);
            _createAlimentaryStack();
        }
    }

    /// <summary>
    /// Resize the inventory
    /// </summary>
    protected void _resizeInventory(int _newSize)
    {
        // Stored before _createCommon, so a first-time creation already uses the new size.
        MaxItemInInventory = _newSize;

        _createCommon();

        // Rebuilds only on a size mismatch. For example, a 6-slot HUD and a level asking for 4
        // slots clears the stack, destroys the HUD and builds a 4-slot HUD and stack over the same
        // inventory. Asking for 6 keeps the current contents.
        if (m_alimentaryStackHUD.SlotNum != _newSize)
        {
            m_alimentaryStack.Clear(true, true);

            m_alimentaryStackHUD.Destroy();

            _createAlimentaryStack();
        }
    }

    /// <summary>
    /// Connect alimentary Stack to its hud
    /// Connect AlimentaryStack to inventory
    /// </summary>
    protected void _createAlimentaryStack()
    {
        // The HUD must exist before the stack, which takes it in its constructor. Both depend on
        // m_inventory already being created.
        m_alimentaryStackHUD = new BtmHudAlimentaryStack(BtmMain.Instance.Hud, MaxItemInInventory);

        m_alimentaryStack = new BtmAlimentaryStack(this, m_inventory, m_alimentaryStackHUD);
    }

    public void LevelLoaded()
    {
        // Re-arms the one-time inventory clear for the next LevelUnloaded.
        m_inventoryCleanDone = false;

        m_level = BtmMain.Instance.Level;

        // In test mode, a visible robot is unregistered and registered again against the new
        // level, with the contact-end message suppressed for that cycle.
        if (Visible && m_level.Mode == BtmLevel.LevelMode.Test)
        {
            PropagateUnregisterContactEnd = false;
            Unregister();
            PropagateUnregisterContactEnd = true;
            Register();
        }

        // May rebuild the HUD and empty the stack if the level's inventory size differs from the
        // current one.
        _resizeInventory(m_level.InventoryMaxSize);

        if (m_moveHandler != null)
        {
            m_moveHandler.LevelLoaded();
        }

        if (m_alimentaryStackHUD != null)
        {
            m_alimentaryStackHUD.UpdateVisibility(true);
        }
    }

    public void MakePortalAppeareance()
    {   
        m_moveHandler.MakePortalAppeareance();
    }

    public void MakeSureVisible()
    {
        // Forces visibility only when the level has no player spawns and is not being edited.
        if (m_level != null &&
            m_level.PlayerSpawnCount() == 0 && !m_level.IsInEditMode())
        {
            Visible = true;
            MakePoseT();
        }
    }

    public bool InitiateInventoryRejecting(int _dirx, int _diry, ActorBase _actor)
    {
        // Without a handler, no rejection can start and false is returned.
        if (m_moveHandler != null)
        {
            return m_moveHandler.InitiateInventoryRejecting(_dirx, _diry, _actor);
        }
        return false;
    }
    
    public void RepositionnateCamera()
    {
        // If the handler does not exist yet, the request is remembered and Start serves it.
        if (m_moveHandler != null)
        {
            m_moveHandler.OnDebugRepositionnate();
            m_bNeedCameraUpdate = false;
            return;
        }

        m_bNeedCameraUpdate = true;
    }
    
    public void Teleport(int _globalLi, int _globalCo)
    {
        m_moveHandler.Teleport(_globalLi, _globalCo);
    }

    public void ExitPortalGrab(PortalExit _portal)
    {
        m_moveHandler.ExitPortalGrab(_portal);
    }

    public void LevelUnloaded()
    {
        // The robot is hidden and unregistered before the shared inventory is cleared, and the
        // level reference is dropped last.
        Visible = false;
        Unregister();

        if (!m_inventoryCleanDone)
        {
            m_inventoryCleanDone = true;
            m_inventory.Clear();
            m_alimentaryStack.Clear(true, true);
        }

        Level = null;
    }
    
    public void DebugRepositionnate(float _x, float _y)
    {
        // Writes the position directly, then lets the handler recompute from it.
        x = _x;
        y = _y;

        if (m_moveHandler != null)
        {
            m_moveHandler.OnDebugRepositionnate();
        }
    }
    
    public void ControlFocus()
    {
        if (m_moveHandler != null)
        {
            m_moveHandler.OnControlFocus();
        }
    }
 
    public void OnTweenMoveStart()
    {
        if (m_moveHandler != null)
        {
            m_moveHandler.OnTweenMoveStart();
        }
    }
    
    public void OnTweenMovesDone()
    {
        if (m_moveHandler != null)
        {
            m_moveHandler.OnTweenMovesDone();
        }
    }

    public void OnTweenSingleMoveDone()
    {
        if (m_moveHandler != null)
        {
            m_moveHandler.OnTweenSingleMoveDone();
        }
    }
	
    public bool IsInRewindIncompatibleState()
    {
        // Without a handler, the robot never blocks rewind.
        if (m_moveHandler != null)
        {
            return m_moveHandler.IsInRewindIncompatibleState();
        }
        return false;
    }
    
    public override bool IsBlockingInput()
    {
        // Falls back to the base answer until the handler exists.
        if (m_moveHandler != null)
        {
            return m_moveHandler.IsBlockingInput();
        }
        return base.IsBlockingInput();
    }

    public override bool DirectAttrack(ActorBase _attractor)
    {
        return m_moveHandler.DirectAttrack(_attractor);
    }

    public override void OnStopBlock(BtmBlockBase _block, int _dirx, int _diry)
    {
        m_moveHandler.OnStopBlock(_block, _dirx, _diry);
        // Counts as a side canon hit only when the block is in a canon state and the horizontal
        // direction is nonzero. For example, _dirx 1 and _diry 0 gives true, while _dirx 0 gives
        // false.
        bool isImpactingFromSideCanon = BtmBlockBase.IsCanonState(_block.State) && _dirx != 0;
        Shield.Impulse(_block, isImpactingFromSideCanon);
    }

    public override void OnElementContact(ActorBase _sourceOrNil, eElement _element, int _dirx, int _diry)
    {
        if (_element == eElement.LaserBeam || _element == eElement.HighVoltageBeam)
        {
            //LaserBeam or HighVoltageBeam is the most strong triger ever : will break move no matter what
            m_moveHandler.BreakMove(_dirx, _diry, _sourceOrNil, _element, true, true);
        }
        else if (_element == eElement.ResetBeam)
        {
            // The reset beam only records its source here; Update does the actual cleaning on a
            // later pass.
            _handleResetBeam(_sourceOrNil, _dirx, _diry);
        }
    }

    protected enum InventoryResetState
    {
        None,
        Cleaning
    }

    /// <summary>
    /// Together these two fields detect the first frame of contact: resetBeamActorSource holds this
    /// frame's beam source and the Last field holds the previous frame's.
    /// </summary>
    private ActorBase resetBeamActorSourceLast;
    private ActorBase resetBeamActorSource;

    private InventoryResetState m_inventoryState = InventoryResetState.None;
    /// <summary>
    /// Seconds left before the next stack slot is hidden.
    /// </summary>
    private float resetTimeLeftUntilNextItem;

    /// <summary>
    /// Returns true while cleaning runs, which tells Update to skip the stack and move updates.
    /// Cleaning starts only on the first frame of contact, and only if the stack has visible items;
    /// once started, it continues even after contact ends. With 3 visible items and a slot time T,
    /// one item hides at once, then one every T, and after the last one a further T passes before
    /// the stack is cleared and the move resumes.
    /// </summary>
    private bool alimentatryStackCleaningUpdate()
    {
        // Start Inventory Cleaning
        if (resetBeamActorSource != null && resetBeamActorSourceLast == null && m_alimentaryStack.HasVisibleItem())
        {
            if (m_inventoryState == InventoryResetState.None)
            {
                resetTimeLeftUntilNextItem = 0.0f;
                m_inventoryState = InventoryResetState.Cleaning;

                float snapX, snapY;
                // Snaps to the current cell before pausing, so the robot stands on the grid during
                // cleaning.
                BtmGridUtil.SnapToGrid(GlobalLiID, GlobalCoID, out snapX, out snapY);
                x = snapX;
                y = snapY;

                m_moveHandler.PauseCurrentMove();
            }
        }

        if (m_inventoryState == InventoryResetState.Cleaning)// Update Current Cleaning        
        {
            resetTimeLeftUntilNextItem -= Time.deltaTime;

            if (m_alimentaryStack.HasVisibleItem())
            {
                if (resetTimeLeftUntilNextItem <= 0.0f)
                {
                    m_alimentaryStack.HideNextVisibleSlotWithFx(FeedbackBank.block.cleanerBlockConsume);

                    resetTimeLeftUntilNextItem = BtmGameplayTable.Current.CleanerInventorySlotCleanTime;
                }
            }
            else if (resetTimeLeftUntilNextItem <= 0.0f)
            {
                m_alimentaryStack.Clear(false, false);

                m_moveHandler.UnPauseCurrentMove();
                m_inventoryState = InventoryResetState.None;
            }
        }

        // This frame's contact shifts into the last slot and is reset, so a beam must report
        // contact every frame. A beam that stays on never restarts cleaning.
        resetBeamActorSourceLast = resetBeamActorSource;
        resetBeamActorSource     = null;

        return m_inventoryState != InventoryResetState.None;
    }

    private void _handleResetBeam(ActorBase _sourceOrNil, int _dirx, int _diry)
    {
        if (_sourceOrNil != null &&
            m_moveHandler.State != BtmMovesHandler.MovesHandlerState.eMHS_Waiting &&
            !m_moveHandler.GridAlignedThisFrame)
        {
            //Only if we are stopped do we want to display the retraction anim feedback
            //If not stopped, we dont want to start the animation at all. 
            //     If we did it would mean if we touch a reset beam while walking (ignoring it), we would have really weird behaviour overwriting the beam contact with an inventory full contact
            return;
        }

        // A null source is stored too and reads as no contact this frame.
        resetBeamActorSource = _sourceOrNil;
    }
    
    protected override void _onVisibilityChanged(bool _newVisibility)
    {
        if (_newVisibility)
        {
            Show();
        }
        else
        {
            Hide();
        }
    }

    protected override void _OnHandlingHide()
    {
        // Plays out the last animation node, hides the handler, then marks the actor invisible.
        AnimationPlayer.StopLastUberNode(StopMode.PlayOut);
        m_moveHandler.Hide();
        Visible = false;
    }

    private tk2dSprite[] allSprites;

    /// <summary>
    /// Called by the named named "PsychobotPose" prefab
    /// Used for T Shirt (Title Screen main Menu and credits screen)
    /// </summary>
    public void MakePoseT()
    {
        m_animatedModelInstance.transform.localScale = Vector3.one;
        m_animatedModelInstance.transform.localEulerAngles = Vector3.zero;

        // The sprite list is cached on the first call, so sprites added to the model later are not
        // included.
        if (allSprites == null)
        {
            allSprites = m_animatedModelInstance.GetComponentsInChildren<tk2dSprite>();
        }
        for (int i = 0; i < allSprites.Length; i++)
        {
            allSprites[i].color = allSprites[i].color.a(1);
        }

        AnimationPlayer.Play(AnimationPlayer.nodeIdle, false);
	}

    protected override void _OnHandlingShow()
    {
        Visible = true;
        AnimationPlayer.Play(AnimationPlayer.nodeIdle, false);
    }

    protected override void _OnHandlingEnd(int _dirx, int _diry)
    {
        m_moveHandler.OnHandlingEnd(_dirx, _diry);
    }

    protected override void _OnHandlingImpulse(eDirection _direction, float _speed)
    {
        m_moveHandler.OnHandlingImpulse(_direction, _speed);
    }

    /// <summary>
    /// Client can tell player can pass through another player
    /// </summary>
    public override bool IsPlayerCanPassThrough()
    {
        return false;
    }

    public override void DestroyImmediate()
    {
        // Does not destroy the object; it only detaches and hides it.
        gameObject.transform.parent = null;
        Visible = false;
    }

    GameObject m_animationLessModelRoot;

    protected override void _onAnimatedModelInstanciated()
    {
        SetVisibleScale();

        // Only a model with exactly one child gets an animation-less root; _setVisible then
        // toggles that child instead of the whole game object.
        if (m_animatedModelInstance.transform.childCount == 1)
        {
            m_animationLessModelRoot = m_animatedModelInstance.transform.GetChild(0).gameObject;
        }

        m_animationPlayer = m_animatedModelInstance.GetComponent<PsychobotAnimationPlayer>();
        m_animationPlayer.enabled = false;

        animationBridge = m_animatedModelInstance.GetComponent<PsychobotAnimationBridge>();
        animationBridge.m_actor = this;
    }

    public void SetHiddenScale()
    {
        VisualBase.transform.localScale = Vector3.zero;
    }

    public void SetVisibleScale()
    {
        // The near-zero z scale flattens the visual along depth while x and y are doubled.
        VisualBase.transform.localScale = new Vector3(2.0f, 2.0f, 0.0001f);

    }

    public void OnEditModeChanged()
    {
        if (m_moveHandler != null)
        {
            m_moveHandler.OnEditModeChanged();
        }
        // The stack is cleared on every edit-mode change, even when no handler exists.
        m_alimentaryStack.Clear(true, true);
    }
	
    protected override void Update()
    {
        // Nothing updates without a level or while the level is in edit mode.
        if (m_level == null || m_level.IsInEditMode())
        {
            return;
        }

        base.Update();

        if(alimentatryStackCleaningUpdate())
        {
            return;
        }

        // Only the current player's robot drives the shared stack, so other instances do not
        // update it.
        if (this == BtmMain.Instance.PlayerManager.CurrentPlayer)
        {
            m_alimentaryStack.Update();
        }

        m_moveHandler.Update();
    }

    public bool IsCanonCollectable()
    {
        // Canon collection is also refused while reset-beam cleaning is in progress.
        return
            MoveHandler.IsCanonStateRelated
            && m_inventoryState == InventoryResetState.None;
    }


    public void TryCollect(BtmBlockBase _block, int _dirx, int _diry)
    {
        m_moveHandler.TryCollect(_block, _dirx, _diry);
    }

    /// <summary>
    /// Every vertex color of the mesh is overwritten with the one color, and the array is written
    /// back so the mesh sees the change.
    /// </summary>
    protected void _setColor(Mesh _mesh, Color _color)
    {
        Color[] colors = _mesh.colors;
        for (int i = 0; i < colors.Length; i++)
        {
            colors[i] = _color;
        }
        _mesh.colors = colors;
    }

    protected void Hide()
    {
        _setVisible(false);
    }

    protected void Show()
    {
        _setVisible(true);

        // force on unity on ios ...
        sx = Math.Sign(sx);
        sy = Math.Sign(sy);

        // After the sign step above, each scale is -1, 0 or 1; for example, sx 2.0 becomes 1 and
        // -0.5 becomes -1. The transform is then synced and the actor registered.
        _syncTransform(true);

        Register();
    }

    protected void _setVisible(bool _bValue)
    {
        // Toggles the single child root when one was found, so the actor's own game object stays
        // active.
        if (m_animationLessModelRoot != null)
        {
            m_animationLessModelRoot.SetActive(_bValue);
        }
        else
        {
            gameObject.SetActive(_bValue);
        }

        if (m_moveHandler != null)
        {
            if (_bValue)
            {
                m_moveHandler.Show();
            }
            else
            {
                m_moveHandler.Hide();
            }
        }

        // The shield is forced hidden only when hiding, while the shadow follows both show and
        // hide.
        if (!_bValue && Shield != null)
        {
            Shield.ForceHide();
        }

        if (m_shadowInstance != null)
        {
            m_shadowInstance.visible = _bValue;
        }
    }

    public void InventoryActorMovingOverPlayground(ActorBase actor)
    {
        m_moveHandler.InventoryActorMovingOverPlayground(actor);
    }

    public void InventoryActorMovingOverPlaygroundStop()
    {
        m_moveHandler.InventoryActorMovingOverPlaygroundStop();
    }

    public void InventoryActorDroppedOverPlayground(ActorBase actor)
    {
        m_moveHandler.InventoryActorDroppedOverPlayground(actor);
    }

    #region IAttractor implementation
    public float GetAnchorX(ActorBase _requester)
    {
        // The anchor is the eye bone's world position, so attracted items head toward the eye.
        return EyeX;
    }

    public float GetAnchorY(ActorBase _requester)
    {
        return EyeY;
    }

    /// <summary>
    /// Set through SetAttractionSource; this class only stores it and returns it.
    /// </summary>
    private Vector2 m_collectOrigin = Vector2.zero;

    public void SetAttractionSource(float _x, float _y)
    {
        m_collectOrigin.x = _x;
        m_collectOrigin.y = _y;
    }

    public float GetAttractionSourceX()
    {
        return m_collectOrigin.x;
    }

    public float GetAttractionSourceY()
    {
        return m_collectOrigin.y;
    }

    public void Collect(ActorBase _actor, int _dirx, int _diry)
    {
        // An actor that is not a BtmBlockBase is passed on as null.
        TryCollect(_actor as BtmBlockBase, _dirx, _diry);
    }

    #endregion IAttractor implementation

    #region Rewind
    /// <summary>
    /// Snapshot of one rewind frame: world position, grid cell, facing and visibility.
    /// </summary>
    public class FrameArchive
    {
        public Vector3 position;
        public BtmCellID m_globalCellID;
        public bool facingRight;
        public bool visible;
        public static int sizeOf
        {
            get
            {
                return 28;
            }
        }
    }

    public bool useArchive
    {
        get
        {
            return true;
        }
    }

    public System.Type archiveType
    {
        get
        {
            return typeof(FrameArchive);
        }
    }

    public int sizeOf
    {
        get
        {
            return FrameArchive.sizeOf;
        }
    }

    public object Save()
    {
        FrameArchive archive = new FrameArchive();
        archive.position = transform.position;
        archive.m_globalCellID = m_globalCellID;
        archive.facingRight = facingRight;
        archive.visible = this.Visible;

        // The archive is pinned so PatchLastFrameFacing can amend its facing later.
        BtmRewind.instance.PinFrame(this, archive);

        return archive;
    }


    public void PreLoad()
    {
        // Unregisters before a load; Load itself does not call Register.
        Unregister();
    }

    public void Load(object _frame)
    {
        FrameArchive archive = (FrameArchive)_frame;
        transform.position = archive.position;
        m_globalCellID = archive.m_globalCellID;
        facingRight = archive.facingRight;
        this.Visible = archive.visible;

    }

    public void Pause()
    {
        // Disabling the component stops Update. The current move is broken with zero direction and
        // the neutral element.
        this.enabled = false;
        m_moveHandler.BreakMove(0, 0, null, eElement.Neutral, false, false);
    }

    public void Unpause()
    {
        // Snaps to the restored cell, syncs the transform and zeroes any pending move delta. It
        // then runs one handler update before Update is re-enabled.
        float x, y;
        BtmGridUtil.SnapToGrid(ref m_globalCellID, out x, out y);
        this.x = x;
        this.y = y;

        _syncTransform(true);
        m_moveDx = 0.0f;
        m_moveDy = 0.0f;
        m_moveHandler.Update();
        this.enabled = true;
    }
    #endregion

    public override bool NeedInputFocus()
    {
        // Focus eligibility comes from the handler, so this needs Start to have run.
        return m_moveHandler.canBeFocused;
    }

    internal void PatchLastFrameFacing()
    {
        // Overwrites facing in the pinned frame with the current facing; does nothing if no frame
        // is pinned.
        object frame = BtmRewind.instance.GetPinnedFrame(this);
        if (frame != null)
        {
            FrameArchive archive = (FrameArchive)frame;
            archive.facingRight = facingRight;
        }
    }
}

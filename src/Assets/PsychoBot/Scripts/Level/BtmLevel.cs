/*
 * Holds one level as a 100 by 100 grid of screens, each a block grid of FullScreenW by FullScreenH
 * cells, and answers the grid questions the game asks: which screen or actor sits at a global
 * cell, what overlaps what, and how far a move may go before it hits an actor or void. Update runs
 * the level-state audio, the tick manager and input focus. LateUpdate applies deferred activation,
 * the editor and the managers, then clears per-frame lists, runs queued destroys and releases
 * input focus. Load builds screens from saved data and Save writes them back.
 */
using System.Collections.Generic;
using UnityEngine;

//=====================================================================
public class BtmLevel : System.IDisposable, Subject<BtmBlockSwitch>
//=====================================================================
{
    /// <summary>
    /// Chosen at construction; Edit makes IsInEditMode true until an editor exists, and
    /// DebugRepositionnateOnFirstEmptyBlock does nothing in Play.
    /// </summary>
    public enum LevelMode
    {
        Play,
        Test,
        Edit
    }

    /// <summary>
    /// GamePackage levels cannot be edited (CanEdit is false) and ignore the F5/F6 editor keys in
    /// _checkInput; Community levels allow both.
    /// </summary>
    public enum LevelType
    {
        GamePackage,
        Community
    }

    /// <summary>
    /// Activated is true for both Active and Finished, so only Unactive counts as not activated.
    /// </summary>
    public enum LevelState
    {
        Unactive,
        Active,
        Finished
    }

    /// <summary>
    /// Default playable size in cells, used until CreateDefaultScreen or Load sets the real size.
    /// </summary>
    public const int            DefaultScreenBlockWidth             = 17;
    public const int            DefaultScreenBlockHeight            = 11;
    /// <summary>
    /// Fraction of the level volume removed per second once Finished: starting from 1.0, the factor
    /// reaches 0 after 1 / 0.5 = 2 seconds of unscaled-by-pause time.
    /// </summary>
    private const float         AttenuationSpeed                    = 0.5f;
    public static bool          KeepRatio                           = true;

    protected string            m_name                              = "unnamed";
    protected bool              m_bLoading                          = false;
    /// <summary>
    /// Playable cell size of one screen, without the void border on each side.
    /// </summary>
    protected int               m_screenW                           = DefaultScreenBlockWidth;
    protected int               m_screenH                           = DefaultScreenBlockHeight;
    protected BtmCamera         m_mainCamera                        = null;
    protected GameObject        m_root                              = null;
    protected Transform         m_transformRoot                     = null;
    protected BtmEditor         m_editor                            = null;
    protected BtmWorldGrid      m_worldGrid                         = null;
    /// <summary>
    /// Screens addressed as [row, column] with row = ID.y and column = ID.x; every loop and range
    /// check in this class assumes indices 0 to 99.
    /// </summary>
    protected BtmGrid<BtmLevelScreen> m_screenGrid                  = null;
    protected BtmLevelScreen    m_currentScreen                     = null;
    protected BtmMain           m_main                              = null;
    /// <summary>
    /// Scratch cell ID reused by ExitEditModeDeferred and DebugRepositionnateOnFirstEmptyBlock; its
    /// contents only mean something within one call.
    /// </summary>
    protected BtmCellID         m_helperCellID;

    //Managers
    protected BtmBlockManager   m_blockManager                      = null;
    protected BtmPortalManager  m_portalManager                     = null;
    protected BtmTickManager    m_tickManager                       = null;
    protected BtmSlimeGroundStickManager m_slimeGroundStickManager  = null;
    protected SwitchLinkFeedbackManager m_switchLinkFeedbackManager = null;

    //Screen forSave stuff
    protected int               m_lastEditedScreenLiID              = -1;
    /// <summary>
    /// Screen indices written by Save as editScrLi/editScrCo and used by OnLevelLoaded to reopen
    /// the last edited screen; -1 means none.
    /// </summary>
    protected int               m_lastEditedScreenCoID              = -1;
    /// <summary>
    /// Width of the void border added on each side of a screen, so a full screen is m_screenW + 2 *
    /// m_screenVoidWidth cells wide.
    /// </summary>
    protected int               m_screenVoidWidth                   = 0;
    protected int               m_screenVoidHeight                  = 0;
    /// <summary>
    /// Sizes written by Save; zero or less means the getter falls back to the live value and stores
    /// it.
    /// </summary>
    protected int               m_screenWforSave                    = 0;
    protected int               m_screenHforSave                    = 0;
    protected bool              m_ignoreEmptyScreens                = false;
    protected int               m_screenVoidWidthForSave            = 0;
    protected int               m_screenVoidHeightForSave           = 0;
    /// <summary>
    /// Move limit compared with MoveCount in MoveParDone; the default -1 makes MoveParDone false,
    /// since it also needs MoveCount above 0.
    /// </summary>
    private int                 m_movePar                           = -1;
    /// <summary>
    /// In-game inventory capacity, loaded and saved; m_inventoryEditorSize is what InventoryMaxSize
    /// reports while editing.
    /// </summary>
    private int                 m_inventoryMaxSize                  = 6;
    private int                 m_inventoryEditorSize               = 6;


    /// <summary>
    /// Screen indices of the extreme screens; x and y can come from different screens, because
    /// _recomputeBounds tracks each axis on its own.
    /// </summary>
    protected BtmCellID         m_boundMinID;
    protected BtmCellID         m_boundMaxID;
    /// <summary>
    /// Cleared by every _recomputeBounds run, so BoundMin and BoundMax return whatever the last
    /// recompute produced until something forces another.
    /// </summary>
    protected bool              m_bBoundsDirty                      = true;
    protected Vector2           m_boundMin                          = Vector2.zero;
    protected Vector2           m_boundMax                          = Vector2.zero;
    protected BtmLevel.LevelMode m_mode;
    protected BtmLevel.LevelType m_type;

    protected BtmBlockPalette   m_actorPalette                                      = null;
    protected BtmBlockPalette.PaletteSlot m_groundSkin              = BtmBlockPalette.PaletteSlot.VoidWater;
    /// <summary>
    /// Integer copy of m_groundSkin kept in step by the GroundSkin setter and exposed as SkinID.
    /// </summary>
    protected int               m_groundSkinID                      = (int)BtmBlockPalette.PaletteSlot.VoidWater;
    protected int               m_subSkinID                         = 0;

    public  static int          ResizeMask;


    /// <summary>
    /// The one actor currently receiving input; changed only through _setInputFocus so the end and
    /// begin callbacks fire.
    /// </summary>
    protected ActorBase         m_actorInputFocus                   = null;
    /// <summary>
    /// Set by ReleaseInputFocus when release is wanted at end of frame; consumed as the last step
    /// of LateUpdate.
    /// </summary>
    protected bool              m_bReleaseInputFocus                = false;

    private LevelState          m_levelState                        = LevelState.Unactive;

    #region Events
    /// <summary>
    /// First parameter previous screen, second new screen
    /// </summary>
    public static System.Action<BtmLevelScreen, BtmLevelScreen> onScreenChanging;

    /// <summary>
    /// First parameter previous screen, second new screen
    /// </summary>
    public static System.Action<BtmLevelScreen, BtmLevelScreen> onScreenChanged;

    #endregion

    /// <summary>
    /// Read by RequestReturnToPsychobotIcon; set and cleared by ShowCenterCamButton and
    /// HideCenterCamButton.
    /// </summary>
    protected bool              showCenterCamButtonRequested        = false;

    /// <summary>
    /// Level volume factor, reset to 1 on every state entry and lowered each frame only while
    /// Finished.
    /// </summary>
    private float               m_soundAttenuationFactor            = 1.0f;

    /// <summary>
    /// Only one key block is tracked; AddKeyBlock destroys the previous one.
    /// </summary>
    private BtmBlockKey         m_keyBlock                          = null;
    private bool                m_bAllowInputFocus                  = true;
    /// <summary>
    /// Objects holding input focus off; an entry leaves the list on the first unpaused Update in
    /// which it no longer blocks.
    /// </summary>
    private List<IInputBlocker> m_inputBlockers                     = new List<IInputBlocker> (10);
    /// <summary>
    /// Scratch list for removals, so m_inputBlockers is not modified while it is being iterated.
    /// </summary>
    private List<IInputBlocker> m_inputBlockersDone                 = new List<IInputBlocker> (10);
    /// <summary>
    /// Four parallel lists: entry i of each describes the same grid-alignment event, and all four
    /// are appended and cleared together.
    /// </summary>
    protected List<ActorBase>   m_actorGridAlignedThisFrame         = new List<ActorBase>    (100);
    protected List<int>         m_actorGridAlignedThisFrameDx       = new List<int>          (100);
    protected List<int>         m_actorGridAlignedThisFrameDy       = new List<int>          (100);
    protected List<BtmBlockBase.eBlockState> m_actorGridAlignedThisFrameState = new List<BtmBlockBase.eBlockState>(100);

    /// <summary>
    /// One slot per BtmBlockMemory.MemoryType, indexed by the enum's integer value, so that value
    /// must stay within 0 to 2.
    /// </summary>
    protected BtmBlockMemory[]  m_memoryBlocks                      = new BtmBlockMemory[3];

    /// <summary>
    /// Actors queued by GppDefferedDestroyAdd and destroyed in LateUpdate, also while paused.
    /// </summary>
    protected List<ActorBase>   m_toDestroy                         = new List<ActorBase>(20);

    protected List<IPsychobotShockListerner> m_psychobotShockOberser= new List<IPsychobotShockListerner> (10);

    protected List<Observer<BtmBlockSwitch>>   m_switchObservers    = new List<Observer<BtmBlockSwitch>>        (10);

    protected List<BtmBlockSwitch> m_switches                       = new List<BtmBlockSwitch>                  (10);

    protected List<PlayerSpawn> m_playerSpawns                      = new List<PlayerSpawn>                     (10);

    /// <summary>
    /// Set by ActivateThisFrame and consumed in LateUpdate, so activation happens after the frame's
    /// Update work.
    /// </summary>
    private bool                m_activateThisFrame                 = false;

    public int                  slimeKillCount;
    public int                  rewindUseCount;

    private List<IPlayerGridAlignedListerner> m_playerGridAlignedListeners = new List<IPlayerGridAlignedListerner>(10);

    /// <summary>
    /// Filter for the overlap queries: returning true lets the actor be considered.
    /// </summary>
    public delegate bool        AllowOverlapFilterDelegate(ActorBase _actorToConsider);
    /// <summary>
    /// Returning false makes CollideWithLayer treat that cell as holding no actor.
    /// </summary>
    public delegate bool        CollideAgainstAllowed(ActorBase _actor);
    public delegate void        OnCollide(ActorBase _actor);
    /// <summary>
    /// Returning true rejects the actor in GetFirstActorInDirection.
    /// </summary>
    public delegate bool        IsActorFilteredDelegate(ActorBase _actor);
    public delegate void        OverlapCallback(ActorBase _overlappingActor);

    /// <summary>
    /// Moves added by IncreaseMoveCount and compared with m_movePar by MoveParDone.
    /// </summary>
    private int m_moveCount;

    //=========================================================================
    public BtmLevel(BtmMain _main, BtmCamera _mainCamera, GameObject _root, BtmLevel.LevelMode _startMode, BtmLevel.LevelType _type)
    //=========================================================================
    {
        // The managers receive this level before construction finishes, so their constructors see
        // a level with no screens, no editor and no current screen.
        m_actorPalette              = BtmFactory.GetPalette();
        m_main                      = _main;
        m_mainCamera                = _mainCamera;
        m_root                      = _root;
        m_transformRoot             = _root.transform;
        m_type                      = _type;
        // Fixed 100 by 100 screen grid; the hard-coded 100 in the loops and range checks of this
        // class must match these dimensions.
        m_screenGrid                = new BtmGrid<BtmLevelScreen>(100, 100);
        m_blockManager              = new BtmBlockManager(this);
        m_portalManager             = new BtmPortalManager(this);
        m_tickManager               = new BtmTickManager(this);
        m_slimeGroundStickManager   = new BtmSlimeGroundStickManager(this);
        m_switchLinkFeedbackManager = new SwitchLinkFeedbackManager(this);
        m_worldGrid                 = new BtmWorldGrid();
        m_mode                      = _startMode;
        // Forced so _onEnterState runs even though the field already holds Unactive, which resets
        // the audio attenuation at start.
        this.GoToState(LevelState.Unactive, true);
    }

    //=========================================================================
    public BtmBlockPalette.PaletteSlot GroundSkin
    //=========================================================================
    {
        get
        {
            return m_groundSkin;
        }
        set
        {
            m_groundSkin = value;
            // Keeps the integer returned by SkinID in step with the enum slot.
            m_groundSkinID = (int)m_groundSkin;
        }
    }
    //=========================================================================
    public int SkinID
    //=========================================================================
    {
        get
        {
            return m_groundSkinID;
        }
    }
    //=========================================================================
    public int SubSkinID
    //=========================================================================
    {
        get
        {
            return m_subSkinID;
        }
        set
        {
            m_subSkinID = value;
        }
    }
    
    //=========================================================================
    public bool Loading
    //=========================================================================
    {
        get
        {
            return m_bLoading;
        }
    }
    //=========================================================================
    public BtmBlockPalette ActorPalette
    //=========================================================================
    {
        get
        {
            return m_actorPalette;
        }
        set
        {
            m_actorPalette = value;
        }
    }
    //=========================================================================
    public BtmLevel.LevelType Type
    //=========================================================================
    {
        get
        {
            return m_type;
        }
        set
        {
            m_type = value;
        }
    }
    //=========================================================================
    public BtmLevelScreen CurrentScreen
    //=========================================================================
    {
        get
        {
            return m_currentScreen;
        }
    }
    //=========================================================================
    public Transform Root
    //=========================================================================
    {
        get
        {
            return m_transformRoot;
        }
    }
    //=========================================================================
    public string Name
    //=========================================================================
    {
        get
        {
            return m_name;
        }
        set
        {
            m_name = value;
        }
    }
    //=========================================================================
    public BtmBlockManager BlockManager
    //=========================================================================
    {
        get
        {
            return m_blockManager;
        }
    }
    //=========================================================================
    public BtmPortalManager PortalManager
    //=========================================================================
    {
        get
        {
            return m_portalManager;
        }
    }
    //=========================================================================
    public BtmTickManager TickManager
    //=========================================================================
    {
        get
        {
            return m_tickManager;
        }
    }
    //=========================================================================
    public BtmSlimeGroundStickManager SlimeGroundManager
    //=========================================================================
    {
        get
        {
            return m_slimeGroundStickManager;
        }
    }
    //=========================================================================
    public SwitchLinkFeedbackManager SwitchFeedbackLinkManager
    //=========================================================================
    {
        get
        {
            return m_switchLinkFeedbackManager;
        }
    }
    //=========================================================================
    public Psychobot Player
    //=========================================================================
    {
        get
        {
            // Read through the main object, so this is whichever player BtmMain holds at the time,
            // not state of the level.
            return m_main.MainPlayer;
        }
    }
    //=========================================================================
    public BtmMain Main
    //=========================================================================
    {
        get
        {
            return m_main;
        }
    }
    //=========================================================================
    public BtmEditor editor
    //=========================================================================
    {
        get
        {
            return m_editor;
        }
    }
    //=========================================================================
    public int     PlayableScreenW
    //=========================================================================
    {
        get
        {
            return m_screenW;
        }
    }
    //=========================================================================
    public int     PlayableScreenH
    //=========================================================================
    {
        get
        {
            return m_screenH;
        }
    }
    //=========================================================================
    public int     FullScreenW
    //=========================================================================
    {
        get
        {
            // Full width including the void border on both sides, e.g. 17 playable cells with a
            // void width of 1 give 17 + 1 * 2 = 19; the global-to-local cell conversions in this
            // class divide or take modulo by this.
            return m_screenW + ScreenVoidWidth * 2;
        }
    }
    //=========================================================================
    public int     FullScreenH
    //=========================================================================
    {
        get
        {
            return m_screenH + ScreenVoidHeight * 2;
        }
    }

    //=========================================================================
    public int     ScreenWforSave
    //=========================================================================
    {
        get
        {
            // Falls back to the playable width when no save width was set and stores it, so once
            // filled, later changes to m_screenW are not picked up here.
            if (m_screenWforSave <= 0)
            {
                m_screenWforSave = this.PlayableScreenW;
            }
            return m_screenWforSave;
        }
        set
        {
            m_screenWforSave = value;
        }
    }

    //=========================================================================
    public int     ScreenHforSave
    //=========================================================================
    {
        get
        {
            if (m_screenHforSave <= 0)
            {
                m_screenHforSave = this.PlayableScreenH;
            }
            return m_screenHforSave;
        }
        set
        {
            m_screenHforSave = value;
        }
    }
    //=========================================================================
	public int MovePar
	//=========================================================================
	{
		get
		{
            return m_movePar;
		}
		set
		{
            m_movePar = value;
		}
	}
    //=========================================================================
	public int InventoryMaxSize
	//=========================================================================
	{
		get
		{
            // While editing, the editor size is reported instead of the in-game size; the setter
            // still writes only the in-game size, so in edit mode a read after a set can return
            // another value.
            return this.IsInEditMode() ? m_inventoryEditorSize : m_inventoryMaxSize;
		}
		set
		{
            m_inventoryMaxSize = value;
		}
	}
    //=========================================================================
	public int InventoryMaxSizeInGame
	//=========================================================================
	{
		get
		{
            return m_inventoryMaxSize;
		}
		set
		{
            m_inventoryMaxSize = value;
		}
	}
    //=========================================================================
    public bool    IgnoreEmptyScreens
    //=========================================================================
    {
        get
        {
            return m_ignoreEmptyScreens;
        }
        set
        {
            m_ignoreEmptyScreens = value;
        }
    }
    //=========================================================================
    public int     ScreenVoidWidthForSave
    //=========================================================================
    {
        get
        {
            // A stored 0 means unset (the setter clamps to at least 0), so the live void width is
            // copied in on first read.
            if (m_screenVoidWidthForSave <= 0)
            {
                m_screenVoidWidthForSave = m_screenVoidWidth;
            }
            return m_screenVoidWidthForSave;
        }
        set
        {
            m_screenVoidWidthForSave = Mathf.Max(value, 0);
        }
    }
    //=========================================================================
    public int     ScreenVoidHeightForSave
    //=========================================================================
    {
        get
        {
            if (m_screenVoidHeightForSave <= 0)
            {
                m_screenVoidHeightForSave = m_screenVoidHeight;
            }
            return m_screenVoidHeightForSave;
        }
        set
        {
            m_screenVoidHeightForSave = Mathf.Max(value, 0);
        }
    }
    //=========================================================================
    public int     ScreenVoidWidth
    //=========================================================================
    {
        get
        {
            return m_screenVoidWidth;
        }
        set
        {
            // Clamped to non-negative, and the save value follows, so a void set at runtime is
            // also what Save writes.
            m_screenVoidWidth = Mathf.Max(value, 0);
            this.ScreenVoidWidthForSave = m_screenVoidWidth;
        }
    }
    //=========================================================================
    public int     ScreenVoidHeight
    //=========================================================================
    {
        get
        {
            return m_screenVoidHeight;
        }
        set
        {
            m_screenVoidHeight = Mathf.Max(value, 0);
            this.ScreenVoidHeightForSave = m_screenVoidHeight;
        }
    }
    //=========================================================================
    public BtmCellID BoundMinID
    //=========================================================================
    {
        get
        {
            // Forces a full recompute that skips editor-empty screens other than the current one;
            // because the dirty flag is cleared, BoundMin and BoundMax then return this same
            // result.
            _recomputeBounds(true, true);
            return m_boundMinID;
        }
    }
    //=========================================================================
    public BtmCellID BoundMaxID
    //=========================================================================
    {
        get
        {
            _recomputeBounds(true, true);
            return m_boundMaxID;
        }
    }
    //=========================================================================
    public Vector2 BoundMin
    //=========================================================================
    {
        get
        {
            // Recomputes only when dirty and includes empty screens, so after a BoundMinID or
            // BoundMaxID read it returns the values computed for those.
            _recomputeBounds(false);
            return m_boundMin;
        }
    }
    //=========================================================================
    public Vector2 BoundMax
    //=========================================================================
    {
        get
        {
            _recomputeBounds(false);
            return m_boundMax;
        }
    }
    //=========================================================================
    public BtmLevel.LevelMode Mode
    //=========================================================================
    {
        get
        {
            return m_mode;
        }
    }

    //=========================================================================
    public void CreateDefaultScreen(int _width, int _height)
    //=========================================================================
    {
        // The playable size is set before the screen is created and the camera centered on it; the
        // void width keeps its current value.
        m_screenW           = _width;
        m_screenH           = _height;
        
        BtmLevelScreen screen = _createScreenAt(0, 0);
        // Becomes current instantly; with no previous screen the screen-change events receive null
        // as the previous screen.
        this.ChangeScreen(screen, true);
        _centerCamera();

        // Marked non-empty so bound computations that exclude empty screens still count it.
        screen.EditorEmpty = false;
        screen.CreateBackgroundIfUnexisting(true);
        screen.CreateVoid();
    }

    //=========================================================================
    public void CreateEditor()
    //=========================================================================
    {
        // Replaces any existing editor; the flag says whether it starts active.
        m_editor = new BtmEditor(this, m_mode == BtmLevel.LevelMode.Edit);
    }

    //=========================================================================
    private bool isPaused
    //=========================================================================
    {
        get
        {
            // Pause is read from Unity's global time scale, not from a flag of the level.
            return Time.timeScale == 0.0f;
        }
    }

    //=========================================================================
    public void Update()
    //=========================================================================
    {
        // Runs even while paused, though with Time.deltaTime scaled to 0 the fade does not advance
        // then.
        _updateDependingState();
        if (this.isPaused == false)
        {
		    // Ticks, blocker pruning and focus picking all stop while timeScale is 0.
		    m_tickManager.Update();
            _updateAllowInputFocus();
            _updateInputFocus();
        }
    }
    //=========================================================================
    public void LateUpdate()
    //=========================================================================
    {
        // Deferred activation moves only an Unactive level to Active, so a Finished level is not
        // reactivated by this flag.
        if (m_activateThisFrame)
        {
            m_activateThisFrame = false;
            if (!Activated)
            {
                GoToState(LevelState.Active);
            }
        }
		// While paused only queued destroys run, so actors queued before the pause are still
		// removed; editor, managers, input and the per-frame lists wait.
		if (this.isPaused)
        {
            _destroyDeffered();
            return;
        }
        

        // m_editor is used without a check here, so CreateEditor or Load must have run before the
        // first unpaused LateUpdate.
        _checkInput();
        m_editor.Update();
        m_blockManager.LateUpdateManaged();
        m_portalManager.LateUpdateManaged();
        m_switchLinkFeedbackManager.LateUpdateManaged();
        // Cleared after the managers' late updates so they can read the grid alignments recorded
        // during this frame.
        _clearActorGridAlignedThisFrameDeferred();
        _destroyDeffered();
        // Released last so the focus holder keeps focus through all of this frame's updates.
        _releaseInputFocusDeffered();
    }


    //=========================================================================
    public LevelState State
    //=========================================================================
    {
		get { return m_levelState; }
    }
    //=========================================================================
    public void GoToState(LevelState _state, bool _bForce = false)
    //=========================================================================
    {
		// Same-state requests are ignored unless forced. The field is written before the hooks
		// run, so State already reports the new state inside _onLeaveState and _onEnterState.
		if(_bForce || m_levelState != _state)
		{
            LevelState original = m_levelState;
			m_levelState = _state;

            _onLeaveState(original);
			_onEnterState(_state);
		}
    }
    //=========================================================================
    protected void _onEnterState(BtmLevel.LevelState _state)
    //=========================================================================
    {
        // Every state entry restores full level volume; only Finished then starts lowering it in
        // _updateDependingState.
        m_soundAttenuationFactor = 1.0f;
        Manager.audio.LevelAttenuationFactor = 1.0f;

        switch (_state)
        {
        case (LevelState.Finished):
            {
                Manager.audio.MusicPlayer.StopAmbiantTrack();
            }
            break;
        }

    }
    //=========================================================================
    protected void _onLeaveState(BtmLevel.LevelState _state)
    //=========================================================================
    {
    }
    //=========================================================================
    private void _updateDependingState()
    //=========================================================================
    {
        switch (m_levelState)
        {
            case (LevelState.Finished):
            {
                // Drops by AttenuationSpeed per second, clamped to 0..1; the audio receives
                // MathfExt.Smooth of this linear value rather than the value itself.
                m_soundAttenuationFactor = Mathf.Clamp(m_soundAttenuationFactor - Time.deltaTime * AttenuationSpeed, 0.0f, 1.0f);
                Manager.audio.LevelAttenuationFactor = MathfExt.Smooth(m_soundAttenuationFactor);
            }
            break;
        }
    }
    //=========================================================================
    public bool IsInsideVisibleScreen(float x , float y)
    //=========================================================================
    {
        return Manager.feedback.IsInsideVisibleScreen(x, y);
    }

    //=========================================================================
    public bool IsInputFocus(ActorBase _actor)
    //=========================================================================
    {
        if (m_actorInputFocus == _actor)
        {
            return true;
        }

        return false;
    }
    //=========================================================================
    public bool InputFocusAllowed(ActorBase _actor)
    //=========================================================================
    {
        // True when focus is free or already held by this actor; AllowInputFocus is not considered
        // here.
        if (m_actorInputFocus == _actor || m_actorInputFocus == null)
        {
            return true;
        }

        return false;
    }

    //=========================================================================
    public void AskInputFocus(ActorBase _actor)
    //=========================================================================
    {
        // If input focus is blocked, _setInputFocus turns this request into a release of the
        // current focus.
        _setInputFocus(_actor);
    }

    //=========================================================================
    public void ReleaseInputFocus(ActorBase _actor, bool _bEndOfFrame = true)
    //=========================================================================
    {
        // Only the current holder can release. By default the release waits until the end of
        // LateUpdate, where focus is cleared from whoever holds it at that point.
        if (m_actorInputFocus == _actor)
        {
            if (_bEndOfFrame)
            {
                m_bReleaseInputFocus = true;
            }
            else
            {
                _setInputFocus(null);
            }
        }
    }

    //=========================================================================
    protected bool AllowInputFocus
    //=========================================================================
    {
        set
        {
            // Acts only on a change; turning it off takes focus away from the current holder at
            // once.
            if (m_bAllowInputFocus != value)
            {
                m_bAllowInputFocus = value;
                if (value == false)
                {
                    _setInputFocus(null);
                }
            }
        }
        get
        {
            return m_bAllowInputFocus;
        }
    }
    //=========================================================================
    private void _updateAllowInputFocus()
    //=========================================================================
    {
        // The first pass only collects blockers that stopped blocking; removal happens in the
        // second pass so the list is not changed while it is indexed.
        for (int i = 0; i < m_inputBlockers.Count; ++i)
        {
            IInputBlocker inputBlocker = m_inputBlockers[i];
            
            if (!inputBlocker.IsBlockingInput())
            {
                m_inputBlockersDone.Add(inputBlocker);
            }
        }

        for (int i = 0; i < m_inputBlockersDone.Count; ++i)
        {
            IInputBlocker inputBlocker = m_inputBlockersDone[i];
            m_inputBlockers.Remove(inputBlocker);
        }

        m_inputBlockersDone.Clear();

        // Focus is allowed only when no blocker remains.
        this.AllowInputFocus = m_inputBlockers.Count == 0;
    }

    //=========================================================================
    public void DeclareInputBlocker(IInputBlocker _inputBlocker)
    //=========================================================================
    {
        // Declaring the same blocker twice keeps a single entry.
        if (!m_inputBlockers.Contains(_inputBlocker))
        {
            m_inputBlockers.Add(_inputBlocker);
        }

        // Focus is cut immediately instead of waiting for the next Update; a blocker that is not
        // blocking yet is dropped by the next Update.
        if (_inputBlocker.IsBlockingInput())
        {
            AllowInputFocus = false;
        }
    }

    //=========================================================================
    public void ClearInputBlocker()
    //=========================================================================
    {
        m_inputBlockers.Clear();
        AllowInputFocus = true;
    }

    //=========================================================================
    protected void _setInputFocus(ActorBase _actor)
    //=========================================================================
    {
        // A grant while focus is disallowed becomes a release; the inner call passes null, so it
        // cannot recurse again.
        if(_actor != null && this.AllowInputFocus == false)
        {
            _setInputFocus(null);
            return;
        }
        
        if (m_actorInputFocus != _actor)
        {
            ActorBase oldActor      = m_actorInputFocus;
            // The field changes before the callbacks, so OnInputFocusEnd and OnInputFocusBegin
            // both see the new holder; the old actor is told before the new one.
            m_actorInputFocus       = _actor;

            if (oldActor != null)
            {
                oldActor.OnInputFocusEnd();
            }

            if (_actor != null)
            {
                _actor.OnInputFocusBegin();
            }
        }
    }

    //=========================================================================
    protected void _releaseInputFocusDeffered()
    //=========================================================================
    {
        if (m_bReleaseInputFocus)
        {
            m_bReleaseInputFocus = false;
            _setInputFocus(null);
        }
    }
    //=========================================================================
    public void ChangeScreen(BtmLevelScreen _nextScreen, bool _bInstant)
    //=========================================================================
    {
        // Null or already-current screens are ignored.
        if( _nextScreen != null && _nextScreen != m_currentScreen )
		{
            // onScreenChanging fires only for instant changes, onScreenChanged for every change;
            // both run before m_currentScreen is updated, so handlers reading CurrentScreen still
            // see the previous screen.
            if (_bInstant && onScreenChanging != null)
            {              
                onScreenChanging(m_currentScreen, _nextScreen);
            }

            if (onScreenChanged != null)
            {
                onScreenChanged(m_currentScreen, _nextScreen);
            }

            m_currentScreen = _nextScreen;
            this._centerCamera();
        }
    }
    //=========================================================================
    private BtmLevelScreen _getNextNotNulScreen(BtmCellID _fromId, int _dirx, int _diry)
    //=========================================================================
    {
        // Scans screen rows and columns from _fromId in the given direction; an axis with
        // direction 0 gets a step of 100, which leaves that loop after one pass. E.g. from x 3, y
        // 5 with dirx 1, diry 0 it checks row 5, columns 3 to 99, and returns the first existing
        // screen; a start outside 0..99 returns null at once.
        for (int i = _fromId.y; i < 100 && i >= 0; i += (_diry != 0 ? _diry : 100))
        {
            for (int j = _fromId.x; j < 100 && j >= 0; j += (_dirx != 0 ? _dirx : 100))
            {
                BtmLevelScreen s = m_screenGrid.GetElemAt(i, j);
                if (s != null)
                {
                    return s;
                }
            }
        }

        return null;
    }
    //=========================================================================
    public void ShiftScreen(int _shiftx, int _shifty, bool _createIfNotExisting, bool _bFindNextNotNulSCreen)
    //=========================================================================
    {
        // Requires a current screen. These are screen indices in the 100 by 100 grid, not cells.
        BtmCellID id    = m_currentScreen.ID;
        id.x    += _shiftx;
        id.y    += _shifty;

        // When asked, jumps over missing screens to the first existing one in the shift direction;
        // if none exists the plain shifted index is kept.
        if (_bFindNextNotNulSCreen && (_shiftx != 0 || _shifty != 0))
        {
            BtmLevelScreen next = _getNextNotNulScreen(id, _shiftx, _shifty);
            if (next != null)
            {
                id = next.ID;
            }
        }

        int shifty      = 0;
        int shiftx      = 0;
        // A negative target cannot be stored, so the whole grid is shifted to bring it to index 0.
        // E.g. current screen at x 0 shifted by -1 gives id.x -1: every screen moves one column
        // right, and the clamp below turns -1 into 0, the freed column.
        if (id.x < 0)
        {
            shiftx     = -id.x;
        }
        if (id.y < 0)
        {
            shifty     = -id.y;
        }
        
        if (shifty != 0 || shiftx != 0)
        {
            m_screenGrid.ShiftElem(shifty, shiftx);
            // After the grid shift each screen is given its new grid position so its ID matches
            // its slot again.
            for (int i = 0; i < 100; ++i)
            {
                for (int j = 0; j < 100; ++j)
                {
                    BtmLevelScreen s = m_screenGrid.GetElemAt(i, j);
                    if (s != null)
                    {
                        s.ShiftScreenID(j, i);
                    }
                }
            }
        }

        // The clamp also caps targets past 99 at the last row or column.
        id.x = Mathf.Clamp(id.x, 0, 99);
        id.y = Mathf.Clamp(id.y, 0, 99);

        BtmLevelScreen nextScreen = m_screenGrid.GetElemAt(id.y, id.x);

        // New screens are flagged editor-empty, so bound queries that skip empty screens ignore
        // them unless current.
        if (nextScreen == null && _createIfNotExisting)
        {
            nextScreen = _createScreenAt(id.x, id.y);
            nextScreen.EditorEmpty = true;
        }

        // Bounds are forced afterwards because a shift or a new screen changes them.
        _setNextScene(nextScreen, true);
        _recomputeBounds(true);
    }

    //=========================================================================
    public Psychobot GetPlayerAt(int _globalLi, int _globalCo)
    //=========================================================================
    {
        // Players that are hidden or not registered are reported as absent.
        Psychobot psychobot = m_main.PlayerManager.GetPlayerAt(_globalLi, _globalCo);
        if (psychobot != null && psychobot.Visible && psychobot.Registered)
        {
            return psychobot;
        }

        return null;
    }

    //=========================================================================
    public Slime GetSlimeAt(int _globalLi, int _globalCo)
    //=========================================================================
    {
        // Slimes are looked up on the player layer; the filter lets the screen return only a
        // Slime, and the cast yields null otherwise.
        return GetActorAt(BtmLayer.eBtmLayerType.BLT_Player, _globalLi, _globalCo, _filterSlime) as Slime;
    }

    //=========================================================================
    protected bool _filterSlime(ActorBase actor)
    //=========================================================================
    {
        if( actor is Slime)
        {
            return true;
        }
        return false;
    }

    //=========================================================================
    public void ShowCenterCamButton()
    //=========================================================================
    {
        showCenterCamButtonRequested = true;
    }
    //=========================================================================
    public void HideCenterCamButton()
    //=========================================================================
    {
        showCenterCamButtonRequested = false;
    }

    //=========================================================================
    public bool RequestReturnToPsychobotIcon()
    //=========================================================================
    {
        return showCenterCamButtonRequested;
    }

    //=========================================================================
    public bool CanEdit
    //=========================================================================
    {
        get
        {
            // Every level type except GamePackage can be edited.
            return Type != BtmLevel.LevelType.GamePackage;
        }
    }

    //=========================================================================
    public ActorBase EditorInstanciateAt(BtmLevelScreen _screen, ActorBase _model, BtmLevel _level, BtmLayer _layer, float _x, float _y, int _globalLi, int _globalCo)
    //=========================================================================
    {
        // Returns null when no editor exists instead of failing.
        if (m_editor == null)
        {
            return null;
        }

        return m_editor.InstanciateAt(_screen, _model, _level, _layer, _x, _y, _globalLi, _globalCo);
    }

    //=========================================================================
    public void EditorDestroyAt(BtmLayer.eBtmLayerType _layerType, int _globalLi, int _globalCo, ActorBase _avoidDestroyOrNil)
    //=========================================================================
    {
        m_editor.EditorDestroyAt(_layerType, _globalLi, _globalCo, _avoidDestroyOrNil);
    }


    //=========================================================================
    public ActorBase GetOverlappingActor(ActorBase _actorToOverlap, BtmLayer.eBtmLayerType _layer, int _globalLi, int _globalCo, int _kernelSize, float _inflateFactorAABB, AllowOverlapFilterDelegate _filterOrNil)
    //=========================================================================
    {
        // The kernel must be odd to centre on the cell: 2 becomes 3, a window of -1..1 around it.
        if (_kernelSize % 2 == 0)
        {
            _kernelSize++;
        }

        // True when searching another layer than the actor's own; only then is the centre cell
        // queried again in the kernel loop.
        bool    bDontAskPlayer              = _actorToOverlap.LayerID != _layer;
        ActorBase overlappingActorFounded   = null;
        BtmLevelScreen screen               = GetScreenAtSafe(_globalLi, _globalCo);
        if (screen != null)
        {
            // Global cell to local cell: e.g. with FullScreenH 11, global row 25 is local row 25 %
            // 11 = 3.
            int localCellIDli               = _globalLi % FullScreenH;
            int localCellIDco               = _globalCo % FullScreenW;
            // The centre cell is tried first; the window is scanned only if that yields nothing,
            // and the first hit in row-then-column order is returned.
            overlappingActorFounded         = _getOverlappingActor(_actorToOverlap, screen, _layer, localCellIDli, localCellIDco, _inflateFactorAABB, _inflateFactorAABB, _filterOrNil);
            if (overlappingActorFounded == null)
            {
                int halfKernel              = _kernelSize / 2;
                for (int i = -halfKernel; i <= halfKernel; ++i)
                {
                    for (int j = -halfKernel; j <= halfKernel; ++j)
                    {
                        if (bDontAskPlayer || j != 0 || i != 0)
                        {
                            // Offsets are added to local indices without wrapping, so cells past
                            // the screen edge are still asked of this same screen.
                            overlappingActorFounded    = _getOverlappingActor(_actorToOverlap, screen, _layer, localCellIDli + i, localCellIDco + j, _inflateFactorAABB, _inflateFactorAABB, _filterOrNil);
                            if (overlappingActorFounded != null)
                            {
                                return overlappingActorFounded;
                            }
                        }
                    }
                }
            }
        }

        return overlappingActorFounded;
    }
    //=========================================================================
    public void OverlapActor(ActorBase _actorToOverlap, BtmLayer.eBtmLayerType _layer, int _globalLi, int _globalCo, int _kernelSize, float _inflateFactorAABBx, float _inflateFactorAABBy, AllowOverlapFilterDelegate _filterOrNil, OverlapCallback _overlapCallback)
    //=========================================================================
    {
        // Same odd-kernel rule as GetOverlappingActor, but every overlapping actor in the window
        // is reported through the callback rather than only the first.
        if (_kernelSize % 2 == 0)
        {
            _kernelSize++;
        }

        bool    bDontAskPlayer              = _actorToOverlap.LayerID != _layer;
        ActorBase overlappingActorFounded   = null;
        BtmLevelScreen screen               = GetScreenAtSafe(_globalLi, _globalCo);
        if (screen != null)
        {
            int localCellIDli               = _globalLi % FullScreenH;
            int localCellIDco               = _globalCo % FullScreenW;
            int halfKernel                  = _kernelSize / 2;

            for (int i = -halfKernel; i <= halfKernel; ++i)
            {
                for (int j = -halfKernel; j <= halfKernel; ++j)
                {
                    // The centre cell is skipped when searching the actor's own layer.
                    if (bDontAskPlayer || j != 0 || i != 0)
                    {
                        overlappingActorFounded    = _getOverlappingActor(_actorToOverlap, screen, _layer, localCellIDli + i, localCellIDco + j, _inflateFactorAABBx, _inflateFactorAABBy, _filterOrNil);
                        if (overlappingActorFounded != null)
                        {
                            // _overlapCallback must not be null; it can run several times, once
                            // per overlapping cell.
                            _overlapCallback(overlappingActorFounded);
                        }
                    }
                }
            }
        }

    }
    //=========================================================================
    protected ActorBase _getOverlappingActor(ActorBase _actorToOverlap, BtmLevelScreen _screen, BtmLayer.eBtmLayerType _layer, int _localLi, int _localCo, float _inflateFactorAABBx, float _inflateFactorAABBy, AllowOverlapFilterDelegate _filterOrNil)
    //=========================================================================
    {
        // The queried actor never counts as overlapping itself; the filter runs before the Overlap
        // test.
        ActorBase actorToOverlap = _screen.GetActorAt(_layer, _localLi, _localCo, null);
        if (actorToOverlap != null && actorToOverlap != _actorToOverlap)
        {
            if (_filterOrNil == null || _filterOrNil(actorToOverlap) == true)
            {
                if (actorToOverlap.Overlap(_actorToOverlap, _inflateFactorAABBx, _inflateFactorAABBy) == true)
                {
                    return actorToOverlap;
                }
            }
        }
        return null;
    }

    //=========================================================================
    public ActorBase GetIsometricActorAt(BtmLayer.eBtmLayerType _layer, float _globalx, float _globaly)
    //=========================================================================
    {
        int globalCellIDli;
        int globalCellIDco;
        BtmGridUtil.GetCellID(_globalx, _globaly, out globalCellIDli, out globalCellIDco);
        
        BtmLevelScreen screen = GetScreenAtSafe(globalCellIDli, globalCellIDco);
        if (screen != null)
        {
            int localCellIDli = globalCellIDli % FullScreenH;
            int localCellIDco = globalCellIDco % FullScreenW;

            ActorBase act;
            // Searches the 3 by 3 cells around the point, row +1 first, then 0 and -1, columns
            // left to right; the first actor whose box, inflated by 0.9 for always-static actors
            // and 1.25 otherwise, contains the point wins, so a neighbour reaching over the
            // pressed cell can be picked.
            for (int y = 1; y >= -1; --y)
            {
                for (int x = -1; x <= 1; ++x)
                {
                    act = screen.GetActorAt(_layer, localCellIDli + y, localCellIDco + x, null);
                    if (act != null)
                    {
                        // find sub actor
                        act = act.GetSubActorAt(globalCellIDli + y, globalCellIDco + x);
                    }

                    if (act != null)
                    {
                        if (act.Overlap(_globalx, _globaly, act.AlwaysStatic ? 0.9f : 1.25f, act.AlwaysStatic ? 0.9f : 1.25f))
                        {
                            return act;
                        }
                    }
                }
            }
        }

        return null;
    }
    //=========================================================================
    public ActorBase GetActorAround(BtmLayer.eBtmLayerType _layer, ActorBase _around, eDirection _dir, FilterActorSearch _filterActorSearch = null)
    //=========================================================================
    {
        // Neighbour[dir, 0] is the column offset and Neighbour[dir, 1] the row offset for the
        // direction.
        return GetActorAt(_layer, _around.GlobalLiID + ActorBase.Neighbour[(int)_dir, 1], _around.GlobalCoID + ActorBase.Neighbour[(int)_dir, 0], _filterActorSearch);
    }

    //=========================================================================
	public ActorBase GetActorAt(BtmLayer.eBtmLayerType _layer, float _x, float _y, FilterActorSearch _filterActorSearch)
    //=========================================================================
	{
        int cellIDli;
        int cellIDco;
        BtmGridUtil.GetCellID(_x, _y, out cellIDli, out cellIDco);
        return GetActorAt(_layer, cellIDli, cellIDco, _filterActorSearch);
	}
    //=========================================================================
	public ActorBase GetActorAt(BtmLayer.eBtmLayerType _layer, int _globalLi, int _globalCo, FilterActorSearch _filterActorSearch = null)
    //=========================================================================
	{
        // Returns null for cells whose screen is missing or outside the grid; otherwise the lookup
        // is done in screen-local cells.
        BtmLevelScreen screen = GetScreenAtSafe(_globalLi, _globalCo);
        if (screen != null)
        {
            int localCellIDli = _globalLi % FullScreenH;
            int localCellIDco = _globalCo % FullScreenW;
            return screen.GetActorAt(_layer, localCellIDli, localCellIDco, _filterActorSearch);
        }

        return null;
	}
    //=========================================================================
    public BtmLevelScreen GetScreenAtSafeOrCreate(int _globalLi, int _globalCo)
    //=========================================================================
    {
        int id_li, id_co;
        BtmGridUtil.GetScreenIdFromGlobalCellID(this, _globalLi, _globalCo, out id_li, out id_co);
        // Inside the grid a missing screen is created on demand; outside it returns null.
        if (id_li >= 0 && id_co >= 0 && id_li < 100 && id_co < 100)
        {
            BtmLevelScreen screen = m_screenGrid.GetElemAt(id_li, id_co);
            if (screen == null)
            {
                // _createScreenAt takes the column first, then the row.
                return _createScreenAt(id_co, id_li);
            }
            else
            {
                return screen;
            }
        }

        return null;
    }

    //=========================================================================
    public BtmLevelScreen GetScreenAtSafe(float _x, float _y)
    //=========================================================================
    {
        BtmCellID cellId;
        BtmGridUtil.GetCellID(_x, _y, out cellId);
        // BtmCellID.y is the row and .x the column.
        return this.GetScreenAtSafe(cellId.y, cellId.x);
    }

    //=========================================================================
    public BtmLevelScreen GetScreenAtSafe(int _globalLi, int _globalCo)
    //=========================================================================
    {
        int id_li, id_co;
        BtmGridUtil.GetScreenIdFromGlobalCellID(this, _globalLi, _globalCo, out id_li, out id_co);
        if (id_li >= 0 && id_co >= 0 && id_li < 100 && id_co < 100)
        {
            return m_screenGrid.GetElemAt(id_li, id_co);
        }

        return null;
    }
    //=========================================================================
    public BtmLevelScreen GetScreenAt(int _screenLi, int _screenCo)
    //=========================================================================
    {
        // No 0..99 check here, unlike the Safe variants; the indices go straight to the grid.
        return m_screenGrid.GetElemAt(_screenLi, _screenCo);
    }
    //=========================================================================
    public BtmLevelScreen GetScreenAtLocalIDSafe(int _screenLiID, int _screenCoID)
    //=========================================================================
    {
        // Takes screen indices, not cells.
        if (_screenCoID < 0 || _screenCoID >= 100)
        {
            return null;
        }
        if (_screenLiID < 0 || _screenLiID >= 100)
        {
            return null;
        }

        return m_screenGrid.GetElemAt(_screenLiID, _screenCoID);
    }
    //=========================================================================
    public BtmLevelScreen GetScreenAtLocalIDSafe(BtmCellID _id)
    //=========================================================================
    {
        return GetScreenAtLocalIDSafe(_id.y, _id.x);
    }
    //=========================================================================
    public void PasteScreenInCurrentScreen(BtmLevelScreen _copyScreen)
    //=========================================================================
    {
        BtmLevelScreen currentScreen = CurrentScreen;
        // Pasting a screen onto itself is skipped.
        if(currentScreen != null && _copyScreen != null && currentScreen != _copyScreen)
        {
            currentScreen.CopyContentEditor(_copyScreen);
        }
    }
    //=========================================================================
    public void ClearScreenContaining(int _globalLi, int _globalCo)
    //=========================================================================
    {
        // Integer division gives the screen index: with FullScreenW 19, global column 40 is screen
        // column 40 / 19 = 2. The screen stays in the grid; only its content is cleared.
        int li = _globalLi / FullScreenH;
        int co = _globalCo / FullScreenW;

        if (li < 100 && co < 100)
        {
            BtmLevelScreen screen = m_screenGrid.GetElemAt(li, co);
            if (screen != null)
            {
                screen.ClearContent();
            }
        }
    }
    //=========================================================================
    public void UpdateBoundsByCollidingEmptyScreens(ref Vector2 _minBounds, ref Vector2 _maxBounds, float _minx, float _miny, float _maxx, float _maxy)
    //=========================================================================
    {
        // Shrinks the rectangle by half a cell on each side so an edge lying exactly on a cell
        // border maps to the cell inside.
        float offset    = 0.5f;
        _minx += offset;
        _miny += offset;
        _maxx -= offset;
        _maxy -= offset;

        int cellIdminLi;
        int cellIdminCo;
        BtmGridUtil.GetCellID(_minx, _miny, out cellIdminLi, out cellIdminCo);
        int cellIdmaxLi;
        int cellIdmaxCo;
        BtmGridUtil.GetCellID(_maxx, _maxy, out cellIdmaxLi, out cellIdmaxCo);

        int id_liMin;
        int id_coMin;
        BtmGridUtil.GetScreenIdFromGlobalCellID(this, cellIdminLi, cellIdminCo, out id_liMin, out id_coMin);

        int id_liMax;
        int id_coMax;
        BtmGridUtil.GetScreenIdFromGlobalCellID(this, cellIdmaxLi, cellIdmaxCo, out id_liMax, out id_coMax);

        
        // Range of existing-screen indices inside the rectangle; the start values remain when no
        // screen was found, and then no bound is touched.
        int liMin = int.MaxValue;
        int liMax = int.MinValue;
        int coMin = int.MaxValue;
        int coMax = int.MinValue;

        for (int i = id_liMin; i <= id_liMax; ++i)
        {
            for (int j = id_coMin; j <= id_coMax; ++j)
            {
                BtmLevelScreen screen = this.GetScreenAtLocalIDSafe(i, j);
                if (screen != null)
                {
                    if (i < liMin)
                    {
                        liMin = i;
                    }
                    if (i > liMax)
                    {
                        liMax = i;
                    }
                    if (j < coMin)
                    {
                        coMin = j;
                    }
                    if (j > coMax)
                    {
                        coMax = j;
                    }
                }
            }
        }

        // Each bound only moves inward: the min edge is raised to the start of the first existing
        // screen and the max edge lowered to the end of the last one. E.g. FullScreenH 11 and
        // liMin 2 give y 22, which replaces a min of 20 but not one of 25.
        if (liMin != int.MaxValue)
        {
            float y = liMin * 1.0f * this.FullScreenH;
            if (y > _minBounds.y)
            {
                _minBounds.y        = y;
            }
        }

        if (liMax != int.MinValue)
        {
            float y = (liMax + 1) * 1.0f * this.FullScreenH;
            if (y < _maxBounds.y)
            {
                _maxBounds.y        = y;
            }
        }

        if (coMin != int.MaxValue)
        {
            float x = coMin * 1.0f * this.FullScreenW;
            if (x > _minBounds.x)
            {
                _minBounds.x        = x;
            }
        }

        if (coMax != int.MinValue)
        {
            float x = (coMax + 1) * 1.0f * this.FullScreenW;
            if (x < _maxBounds.x)
            {
                _maxBounds.x        = x;
            }
        }
    }

    //=========================================================================
    public void Destroy()
    //=========================================================================
    {
        this.Dispose();
    }
    //=========================================================================
    public void Clear()
    //=========================================================================
    {
        // Clears every screen's content but keeps the screens in the grid.
        for (int i = 0; i < 100; ++i)
        {
            for (int j = 0; j < 100; ++j)
            {
                BtmLevelScreen screen = m_screenGrid.GetElemAt(i, j);
                if (screen != null)
                {
                    screen.ClearContent();
                }
            }
        }
    }

    //=========================================================================
    public bool IsInEditMode()
    //=========================================================================
    {
        // Before an editor exists the start mode decides; afterwards only the editor's Active flag
        // does.
        if (m_editor == null)
        {
            return m_mode == BtmLevel.LevelMode.Edit;
        }
        return m_editor.Active;
    }

    //=========================================================================
    public void EnterEditMode()
    //=========================================================================
    {
        // The main object reloads the level and players are hidden before the editor and the main
        // player are told of the mode change.
        m_main.HotReloadLoadLevel();
        m_main.PlayerManager.HidePlayers();
        m_editor.OnEnterEditMode();
        m_main.MainPlayer.OnEditModeChanged();
    }

    //=========================================================================
    public void ExitEditMode(BtmLevel.LevelMode _startMode)
    //=========================================================================
    {
        // The current screen's indices are stored before saving so Save writes them and
        // OnLevelLoaded can reopen that screen.
        if (this.m_currentScreen != null)
        {
            m_lastEditedScreenLiID = m_currentScreen.ID.y;
            m_lastEditedScreenCoID = m_currentScreen.ID.x;
        }
        else
        {
            m_lastEditedScreenLiID = -1;
            m_lastEditedScreenCoID = -1;
        }
        m_main.SaveLevel(this.Name);
        // The mode switch itself is handed to the main object to run later.
        m_main.ExitEditModeDeferred(_startMode);
    }

    //=========================================================================
    public void ExitEditModeDeferred(BtmLevel.LevelMode _startMode)
    //=========================================================================
    {
        if (_startMode != BtmLevel.LevelMode.Edit)
        {
            // The player stays where it is only if it lies inside the current screen on an empty
            // physics cell; otherwise it is moved to the first empty block.
            bool bSetAtFirst = true;
            if (m_currentScreen.Contains(m_main.MainPlayer.x, m_main.MainPlayer.y))
            {
                BtmGridUtil.GetCellID(m_main.MainPlayer.x, m_main.MainPlayer.y, out m_helperCellID);
                BtmGridUtil.GlobalCellIDtoLocalCellID(this, ref m_helperCellID);
                ActorBase actorAtPlayerPos = m_currentScreen.GetLayer(BtmLayer.eBtmLayerType.BLT_Physics).GetActorAtSafe(m_helperCellID.y, m_helperCellID.x, null);
                if (actorAtPlayerPos == null)
                {
                    bSetAtFirst = false;
                }
            }
            if (bSetAtFirst)
            {
                // This does nothing when the level's start mode is Play.
                this.DebugRepositionnateOnFirstEmptyBlock(false);
            }
            m_main.MainPlayer.Visible = true;
        }

        m_editor.OnExitEditMode(_startMode);
        m_main.MainPlayer.OnEditModeChanged();
    }

    //=========================================================================
    public void DebugRepositionnateOnFirstEmptyBlock(bool _bIncludeVoid)
    //=========================================================================
    {
        // Uses the level's start mode, so the player is never moved in Play levels. The found
        // local cell is converted to a global cell, then snapped to a world position.
        if (this.Mode != LevelMode.Play)
        {
            if (m_currentScreen.GetFirstEmptyBlockID(BtmLayer.eBtmLayerType.BLT_Physics, ref m_helperCellID, _bIncludeVoid))
            {
                BtmGridUtil.LocalCellIDtoGlobalCellID(m_currentScreen, ref m_helperCellID);
                float worldPositionx;
                float worldPositiony;
                BtmGridUtil.SnapToGrid(ref m_helperCellID, out worldPositionx, out worldPositiony);
                m_main.MainPlayer.DebugRepositionnate(worldPositionx, worldPositiony);
            }
        }
    }

    //=========================================================================
    public bool IsPlayerAt(int _globalLi, int _globalCo)
    //=========================================================================
    {
        return m_main.MainPlayer.GlobalLiID == _globalLi && m_main.MainPlayer.GlobalCoID == _globalCo;
    }

    //=========================================================================
    public bool RegisterActor(ActorBase _actor)
    //=========================================================================
    {
        int screen_liID;
        int screen_coID;
        // The owning screen is found from the actor's global cell; the method returns false on
        // every path, also after registering.
        BtmGridUtil.GetScreenIdFromGlobalCellID(this, _actor.GlobalCellIDy, _actor.GlobalCellIDx, out screen_liID, out screen_coID);
        BtmLevelScreen screen  = m_screenGrid.GetElemAt(screen_liID, screen_coID);
        if (screen != null)
        {
            screen.RegisterActorAA(_actor);
        }
        else
        {	
			Debug.LogError("No Screen found");
        }

        return false;
    }

//=========================================================================
    public void AttachActorToRoot(ActorBase _actor)
//=========================================================================
    {
        int screen_liID;
        int screen_coID;
        BtmGridUtil.GetScreenIdFromGlobalCellID(this, _actor.GlobalCellIDy, _actor.GlobalCellIDx, out screen_liID, out screen_coID);
        BtmLevelScreen screen  = m_screenGrid.GetElemAt(screen_liID, screen_coID);
        if (screen != null)
        {
            screen.AttachActorToRoot(_actor);
        }
        else
        {
			Debug.LogError("No Screen found");
        }
    }
    //=========================================================================
    public bool UnregisterActor(ActorBase _actor)
    //=========================================================================
    {
        int screen_liID;
        int screen_coID;
        // The screen is used without a null check, so the actor's cell must lie in an existing
        // screen.
        BtmGridUtil.GetScreenIdFromGlobalCellID(this, _actor.GlobalLiID, _actor.GlobalCoID, out screen_liID, out screen_coID);
        BtmLevelScreen screen  = m_screenGrid.GetElemAt(screen_liID, screen_coID);
        screen.UnregisterActorAA(_actor);
        return false;
    }
    //=========================================================================
    public bool CollideWithLayer(BtmLayer.eBtmLayerType _layer, ActorBase _actor, ref float _dx, ref float _dy, OnCollide _xCollideOrNil, OnCollide _yCollideOrNil, bool _bCollideXvoid, bool _bCollideYvoid, CollideAgainstAllowed _collideAgainstAllowedOrNil)
    //=========================================================================
    {
        bool bCollide = false;
        bool bCollideXfound = false;
        bool bCollideYfound = false;

        // Sweep test: the collider box is stretched in the direction of travel, so the cell range
        // covers both the start and the end position.
        Vector2 actorMinBounds  = _actor.m_collider.minBounds;
        Vector2 actorMaxBounds  = _actor.m_collider.maxBounds;

        if (_dx < 0)
        {
            actorMinBounds.x    += _dx;
        }
        else
        {
            actorMaxBounds.x    += _dx;
        }

        if (_dy < 0)
        {
            actorMinBounds.y    += _dy;
        }
        else
        {
            actorMaxBounds.y    += _dy;
        }

        BtmCellID minCellBounds;
        BtmGridUtil.GetCellID(actorMinBounds.x, actorMinBounds.y, out minCellBounds);
        BtmCellID maxCellBounds;
        BtmGridUtil.GetCellID(actorMaxBounds.x, actorMaxBounds.y, out maxCellBounds);

        // The unstretched box is what is compared with obstacles; _dx and _dy are shortened in
        // place by each hit, so later cells are tested against the already clipped move.
        Vector2 actorToCollideBoundsMin = _actor.m_collider.minBounds;
        Vector2 actorToCollideBoundsMax = _actor.m_collider.maxBounds;


        ActorBase currentActor;
        Vector2 actorToCollideAgainstBoundsMin;
        Vector2 actorToCollideAgainstBoundsMax;

        // Rows are visited from the top of the swept range downward, columns left to right.
        for (int i = maxCellBounds.y; i >= minCellBounds.y; i--)
        {
            for (int j = minCellBounds.x; j <= maxCellBounds.x; j++)
            {
                currentActor = GetActorAt(_layer, i, j);

                // A disallowed actor is treated as an empty cell, which lets that cell be tested
                // as void below.
                if ( _collideAgainstAllowedOrNil != null && currentActor != null && !_collideAgainstAllowedOrNil(currentActor) )
                {
                    currentActor = null;
                }

                if (currentActor != null)
                {
                    actorToCollideAgainstBoundsMin  = currentActor.m_collider.minBounds;
                    actorToCollideAgainstBoundsMax  = currentActor.m_collider.maxBounds;
                    bCollide |= _collideActorOrVoid(
                                                true, true,
                                                _actor, ref actorToCollideBoundsMin, ref actorToCollideBoundsMax,
                                                currentActor, ref actorToCollideAgainstBoundsMin, ref actorToCollideAgainstBoundsMax, 
                                                ref _dx, ref _dy, 
                                                _xCollideOrNil, _yCollideOrNil,
                                                ref bCollideXfound, ref bCollideYfound);
                }
                else if (_layer == BtmLayer.eBtmLayerType.BLT_Physics && i > 0 ) // can't collide void at first line
                {
                    // A physics cell counts as void only if the cell at row i - 1 has no allowed
                    // actor either; its box comes from the grid, and the callbacks receive null as
                    // the actor.
                    if (_bCollideXvoid || _bCollideYvoid)
                    {
                        ActorBase hiddenActor = GetActorAt(_layer, i - 1, j);

                        if (_collideAgainstAllowedOrNil != null && hiddenActor != null && !_collideAgainstAllowedOrNil(hiddenActor))
                        {
                            hiddenActor = null;
                        }

                        if (hiddenActor == null)
                        {
                            BtmGridUtil.GetCollideBounds(i, j, out actorToCollideAgainstBoundsMin, out actorToCollideAgainstBoundsMax);
                            bCollide    |= _collideActorOrVoid(_bCollideXvoid, _bCollideYvoid, _actor, ref actorToCollideBoundsMin, ref actorToCollideBoundsMax, currentActor, ref actorToCollideAgainstBoundsMin, ref actorToCollideAgainstBoundsMax, ref _dx, ref _dy, _xCollideOrNil, _yCollideOrNil, ref bCollideXfound, ref bCollideYfound);
                        }
                    }
                }
            }
        }

        // True if any cell shortened _dx or _dy.
        return bCollide;
    }
    //=========================================================================
    protected bool _collideActorOrVoid(bool _bCollideX, bool _bCollideY, ActorBase _actorToCollide, ref Vector2 _actorToCollideBoundsMin, ref Vector2 _actorToCollideBoundsMax, ActorBase _actorToCollideAgainst, ref Vector2 _actorToCollideAgainstBoundsMin, ref Vector2 _actorToCollideAgainstBoundsMax, ref float _dx, ref float _dy, OnCollide _xCollideOrNil, OnCollide _yCollideOrNil, ref bool bCollideXfound, ref bool bCollideYfound)
    //=========================================================================
    {
        bool bCollide = false;

        // Each axis is checked on its own against the same box, and either may be switched off by
        // the flags.
        if (_bCollideX)
        {
            // Check Horizontal Collision
            if (_dx != 0.0f)
            {
                if (_dx > 0.0f)
                {
                    // Moving right: the gap between the obstacle's min x and the actor's max x
                    // must lie in [0, _dx). E.g. actor max x 3.0, obstacle min x 3.2, _dx 0.5: the
                    // gap 0.2 qualifies and _dx becomes 0.2, provided the y ranges overlap.
                    float diff = _actorToCollideAgainstBoundsMin.x - _actorToCollideBoundsMax.x;
                    if (diff >= 0.0f && diff < _dx)
                    {
                        // The actor's min y must lie in [min, max) of the obstacle, or its max y
                        // in (min, max].
                        if ((_actorToCollideBoundsMin.y >= _actorToCollideAgainstBoundsMin.y && _actorToCollideBoundsMin.y < _actorToCollideAgainstBoundsMax.y) ||
                            (_actorToCollideBoundsMax.y > _actorToCollideAgainstBoundsMin.y && _actorToCollideBoundsMax.y <= _actorToCollideAgainstBoundsMax.y))
                        {
                            {
                                _dx                 = diff;
                                bCollideXfound      = bCollide = true;

                                if (_xCollideOrNil != null)
                                {
                                    _xCollideOrNil(_actorToCollideAgainst);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Moving left: the gap is zero or negative and must be greater than _dx, e.g.
                    // a gap of -0.1 with _dx -0.4 clips _dx to -0.1.
                    float diff = _actorToCollideAgainstBoundsMax.x - _actorToCollideBoundsMin.x;
                    if (diff <= 0.0f && diff > _dx)
                    {
                        if ((_actorToCollideBoundsMin.y >= _actorToCollideAgainstBoundsMin.y && _actorToCollideBoundsMin.y < _actorToCollideAgainstBoundsMax.y) ||
                           (_actorToCollideBoundsMax.y > _actorToCollideAgainstBoundsMin.y && _actorToCollideBoundsMax.y <= _actorToCollideAgainstBoundsMax.y))
                        {
                            {
                                _dx                 = diff;
                                bCollideXfound      = bCollide = true;

                                if (_xCollideOrNil != null)
                                {
                                    _xCollideOrNil(_actorToCollideAgainst);
                                }
                            }
                        }
                    }
                }
            }
        }


        if (_bCollideY)
        {
            // Check Vertical Collision
            if (_dy != 0.0f)
            {
                if (_dy > 0.0f)
                {
                    // Same rule on y; unlike the x case, the x-overlap test uses closed ranges, so
                    // boxes that only touch at an x edge still collide.
                    float diff = _actorToCollideAgainstBoundsMin.y - _actorToCollideBoundsMax.y;
                    if (diff >= 0.0f && diff < _dy)
                    {
                        if ((_actorToCollideBoundsMin.x >= _actorToCollideAgainstBoundsMin.x && _actorToCollideBoundsMin.x <= _actorToCollideAgainstBoundsMax.x) ||
                            (_actorToCollideBoundsMax.x >= _actorToCollideAgainstBoundsMin.x && _actorToCollideBoundsMax.x <= _actorToCollideAgainstBoundsMax.x))
                        {
                            _dy             = diff;
                            bCollideYfound  = bCollide = true;

                            if (_yCollideOrNil != null)
                            {
                                _yCollideOrNil(_actorToCollideAgainst);
                            }
                        }
                    }
                }
                else
                {
                    float diff = _actorToCollideAgainstBoundsMax.y - _actorToCollideBoundsMin.y;
                    if (diff <= 0.0f && diff > _dy)
                    {
                        if ((_actorToCollideBoundsMin.x >= _actorToCollideAgainstBoundsMin.x && _actorToCollideBoundsMin.x <= _actorToCollideAgainstBoundsMax.x) ||
                            (_actorToCollideBoundsMax.x >= _actorToCollideAgainstBoundsMin.x && _actorToCollideBoundsMax.x <= _actorToCollideAgainstBoundsMax.x))
                        {
                            _dy             = diff;
                            bCollideYfound  = bCollide = true;

                            if (_yCollideOrNil != null)
                            {
                                _yCollideOrNil(_actorToCollideAgainst);
                            }
                        }
                    }
                }
            }
        }
        return bCollide;
    }

    //=========================================================================
    public int GetActorGridAlignedThisFrameListCount()
    //=========================================================================
    {
        return m_actorGridAlignedThisFrame.Count;
    }
    //=========================================================================
    public void GetActorGridAlignedThisFrameList(int _id, out ActorBase _actor, out int _dirx, out int _diry, out BtmBlockBase.eBlockState _state)
    //=========================================================================
    {
        // Reads entry _id of the four parallel lists; entries exist only between recording and the
        // clear in LateUpdate.
        _actor          = m_actorGridAlignedThisFrame[_id];
        _dirx           = m_actorGridAlignedThisFrameDx[_id];
        _diry           = m_actorGridAlignedThisFrameDy[_id];
        _state          = m_actorGridAlignedThisFrameState[_id];
    }

    //=========================================================================
    public void AddActorGridAlignedThisFrame(ActorBase _actor, int _dirx, int _diry, BtmBlockBase.eBlockState _state = BtmBlockBase.eBlockState.BS_Unkown)
    //=========================================================================
    {
        // All four lists are appended together so one index keeps addressing the same event.
        m_actorGridAlignedThisFrame.Add(_actor);
        m_actorGridAlignedThisFrameDx.Add(_dirx);
        m_actorGridAlignedThisFrameDy.Add(_diry);
        m_actorGridAlignedThisFrameState.Add(_state);
    }

    //=========================================================================
    protected void _clearActorGridAlignedThisFrameDeferred()
    //=========================================================================
    {
        m_actorGridAlignedThisFrame.Clear();
        m_actorGridAlignedThisFrameDx.Clear();
        m_actorGridAlignedThisFrameDy.Clear();
        m_actorGridAlignedThisFrameState.Clear();
    }

    //=========================================================================
    public void EditorDestroyAllMemoryBlocks()
    //=========================================================================
    {
        // Editor-only: in any other mode the memory blocks are left alone.
        if (!IsInEditMode())
        {
            return;
        }

        for (int i = 0; i < m_memoryBlocks.Length; ++i)
        {
            if (m_memoryBlocks[i] != null)
            {
                m_memoryBlocks[i].DestroyImmediate();
                m_memoryBlocks[i] = null;
            }
        }
    }

    //=========================================================================
    public void EditorDestroyKeyBlock()
    //=========================================================================
    {
        if (!IsInEditMode())
        {
            return;
        }

        if (m_keyBlock != null)
        {
            m_keyBlock.DestroyImmediate();
            m_keyBlock = null;
        }
    }

    //=========================================================================
    public void AddMemoryBlock(BtmBlockMemory btmBlockMemory)
    //=========================================================================
    {
        // The block's memory type selects its slot, and any block already in that slot is
        // destroyed immediately before being replaced.
        int index = (int)btmBlockMemory.MemoryType;
        if (m_memoryBlocks[index] != null)
        {
            m_memoryBlocks[index].DestroyImmediate();
        }

        m_memoryBlocks[index] = btmBlockMemory;
    }

    //=========================================================================
    public void AddKeyBlock(BtmBlockKey btmBlockKey)
    //=========================================================================
    {
        if (m_keyBlock != null)
        {
            m_keyBlock.DestroyImmediate();
        }

        m_keyBlock = btmBlockKey;
    }

    //=========================================================================
    public bool AllCollectableInInventory()
    //=========================================================================
    {
        // A tracked block that still has a Level counts as not collected; empty slots and blocks
        // whose Level is null count as collected, so a level without collectables returns true.
        for (int i = 0; i < 3; ++i)
        {
            if (m_memoryBlocks[i] != null && m_memoryBlocks[i].Level != null)
            {
                return false;
            }
        }
        if (m_keyBlock != null && m_keyBlock.Level != null)
        {
            return false;
        }

        return true;
    }

    //=========================================================================
    public void GppDefferedDestroyAdd(ActorBase _actorToDestroy)
    //=========================================================================
    {
        // Each actor is queued at most once, so GppDestroy runs only once per actor per flush.
        if (!m_toDestroy.Contains(_actorToDestroy))
        {
            m_toDestroy.Add(_actorToDestroy);
        }
    }

    //=========================================================================
    protected void _destroyDeffered()
    //=========================================================================
    {
        if (m_toDestroy.Count > 0)
        {
            // Actors must not queue further destroys from inside GppDestroy, since this list is
            // being enumerated.
            foreach (ActorBase actor in m_toDestroy)
            {
                actor.GppDestroy();
            }

            m_toDestroy.Clear();
        }
    }

    //=========================================================================
    public void RegisterObserver(IPsychobotShockListerner _listerner)
    //=========================================================================
    {
        // No duplicate check: a listener added twice is notified twice.
        m_psychobotShockOberser.Add(_listerner);
    }
    //=========================================================================
    public void UnregisterObserver(IPsychobotShockListerner _listerner)
    //=========================================================================
    {
        m_psychobotShockOberser.Remove(_listerner);
    }
    //=========================================================================
    public void NotifyPsychobotShockObservers(Psychobot _psy)
    //=========================================================================
    {
        for (int i = 0; i < m_psychobotShockOberser.Count; ++i)
        {
            m_psychobotShockOberser[i].OnShock(_psy);
        }
    }

    //=========================================================================
    public List<BtmBlockSwitch> Switches
    //=========================================================================
    {
        get
        {
            // The live list is returned, so callers can change it.
            return m_switches;
        }
    }

    //=========================================================================
    public void AddSwitch(BtmBlockSwitch _switch)
    //=========================================================================
    {
        m_switches.Add(_switch);
    }

    //=========================================================================
    public void RegisterObserver(Observer<BtmBlockSwitch> _observer)
    //=========================================================================
    {
        m_switchObservers.Add(_observer);
    }
    //=========================================================================
    public void UnregisterObserver(Observer<BtmBlockSwitch> _observer)
    //=========================================================================
    {
        m_switchObservers.Remove(_observer);
    }
    //=========================================================================
    public void NotifyObservers(BtmBlockSwitch _subject)
    //=========================================================================
    {
        // Observers must not register or unregister during notification, because List enumeration
        // throws when the list changes.
        foreach (Observer<BtmBlockSwitch> o in m_switchObservers)
        { o.Notify(_subject); }
    }

    //=========================================================================
    public void PlayerSpawnAdd(PlayerSpawn _spawn)
    //=========================================================================
    {
        m_playerSpawns.Add(_spawn);
    }

    //=========================================================================
    public int PlayerSpawnCount()
    //=========================================================================
    {
        return m_playerSpawns.Count;
    }

    //=========================================================================
    public void PlayerSpawnEditorDestroyAllButThis(PlayerSpawn _spawn)
    //=========================================================================
    {
        if (m_playerSpawns.Count > 0)
        {
            // we need to copy m_playerSpawns because each Spawn Destroy will remove it from this list on event callback Unregister
            List<PlayerSpawn> cloned = new List<PlayerSpawn>(m_playerSpawns);
            foreach (PlayerSpawn spawn in cloned)
            {
                // Skips the kept spawn and spawns whose bool conversion is false; the rest are
                // destroyed through the editor at their own cell.
                if (spawn != _spawn && (bool)spawn)
                {
                    m_editor.EditorDestroyAt(spawn.LayerID, spawn.GlobalLiID, spawn.GlobalCoID, null);
                }
            }
            // The list ends holding only the kept spawn, even if it was not in it before; with an
            // empty list nothing happens and the spawn is not added.
            m_playerSpawns.Clear();
            PlayerSpawnAdd(_spawn);
        }
    }
    //=========================================================================
    public bool PlayerSpawnContainsPlayerId(PlayerSpawn.ePlayerID _id)
    //=========================================================================
    {
        if (m_playerSpawns.Count > 0)
        {
            foreach (PlayerSpawn spawn in m_playerSpawns)
            {
                if (spawn.PlayerID == _id)
                {
                    return true;
                }
            }
        }
        return false;
    }

    //=========================================================================
    public void PlayerSpawnRemove(PlayerSpawn _spawn)
    //=========================================================================
    {
        m_playerSpawns.Remove(_spawn);
    }

    //=========================================================================
    public void PlayerSpawnUndetermineConflictingSpawn(PlayerSpawn _referenceSpawn)
    //=========================================================================
    {
        // The reference spawn keeps its ID and every other spawn with the same ID loses it; an
        // Undetermined reference changes nothing.
        if (m_playerSpawns.Count > 0 && _referenceSpawn.PlayerID != PlayerSpawn.ePlayerID.Undetermined)
        {
            foreach (PlayerSpawn spawn in m_playerSpawns)
            {
                if (spawn != _referenceSpawn && spawn.PlayerID == _referenceSpawn.PlayerID)
                {
                    spawn.PlayerID = PlayerSpawn.ePlayerID.Undetermined;
                }
            }
        }
    }

    //=========================================================================
    public void PlayerSpawnAutoID(PlayerSpawn _referenceSpawn)
    //=========================================================================
    {
        // Only an Undetermined spawn gets an ID: the first value from System.Enum.GetValues that
        // no other spawn uses. If every value is taken it stays Undetermined.
        if (_referenceSpawn.PlayerID == PlayerSpawn.ePlayerID.Undetermined)
        {
            bool hasConflict            = false;
            foreach( PlayerSpawn.ePlayerID id in System.Enum.GetValues(typeof(PlayerSpawn.ePlayerID)))
            {
                if( id != PlayerSpawn.ePlayerID.Undetermined )
                {
                    hasConflict = false;
                    foreach (PlayerSpawn spawn in m_playerSpawns)
                    {
                        if (spawn != _referenceSpawn && spawn.PlayerID == id)
                        {
                            hasConflict = true;
                            break;
                        }
                    }

                    if( !hasConflict )
                    {
                        _referenceSpawn.PlayerID = id;
                        break;
                    }
                }
            }
        }
    }

    //=========================================================================
    public BtmLevelScreen GetLastScreenInDirection(int _globalLiID, int _globalCoID, int _dirx, int _diry)
    //=========================================================================
    {
        BtmLevelScreen previousScreen   = null;
        BtmLevelScreen currentScreen    = null;

        int nextGlobalLiID              = _globalLiID;
        int nextGlobalCoID              = _globalCoID;

        // Steps are whole screens measured in cells, e.g. dirx 1 with FullScreenW 19 advances 19
        // columns per step.
        int dirLi                       = _diry * this.FullScreenH;
        int dirCo                       = _dirx * this.FullScreenW;

        while (true)
        {
            currentScreen               = GetScreenAtSafe(nextGlobalLiID, nextGlobalCoID);
            nextGlobalLiID              += dirLi;
            nextGlobalCoID              += dirCo;

            // Stops at the first missing screen or when the same screen comes back, which with a
            // zero direction happens after one step; returns the last screen seen, or null if the
            // start has none.
            if (currentScreen != null && currentScreen != previousScreen)
            {
                previousScreen          = currentScreen;
            }
            else
            {
                break;
            }
        }

        return previousScreen;
    }
    //=========================================================================
    public ActorBase GetFirstActorInDirection(int _globalLiID, int _globalCoID, int _dirx, int _diry, ActorBase _exclude, int _maxRangeOrZero, IsActorFilteredDelegate _isFilterActorOrNil, bool _bExcludeStartPoint = true, bool _bExludePlayerLayer = false, ActorBase _originActorOrNil = null)
    //=========================================================================
    {
        ActorBase found     = null;
        // By default the start cell is skipped by stepping once in the direction.
        if (_bExcludeStartPoint)
        {
            _globalLiID     += _diry;
            _globalCoID     += _dirx;
        }

        BtmLevelScreen currentScreen    = this.GetScreenAtSafe(_globalLiID, _globalCoID);
        BtmCellID currRayCastPos;
        // currRayCastPos holds local coordinates inside currentScreen and is wrapped when the ray
        // leaves the screen.
        BtmGridUtil.GlobalCellIDtoLocalCellID(this, _globalCoID, _globalLiID, out currRayCastPos);
        bool bNewScreen                 = false;
        while (currentScreen != null && found == null)
        {
            // With an origin actor the ray has width: the cell and its two neighbours across the
            // direction (the offsets swap dirx and diry) are probed, and an actor counts only if
            // OverlapRay with tolerance 0.05 accepts it against the origin.
            if (_originActorOrNil != null)
            {
                found = currentScreen.GetActorAt(BtmLayer.eBtmLayerType.BLT_Physics, currRayCastPos.y, currRayCastPos.x);
                if (found != null && !found.OverlapRay(_originActorOrNil, _dirx, _diry, 0.05f))
                {
                    found = null;
                }
                
                if (found == null)
                {
                    found = currentScreen.GetActorAt(BtmLayer.eBtmLayerType.BLT_Physics, currRayCastPos.y + _dirx, currRayCastPos.x + _diry);
                    if (found != null && !found.OverlapRay(_originActorOrNil, _dirx, _diry, 0.05f))
                    {
                        found = null;
                    }
                }

                if (found == null)
                {
                    found = currentScreen.GetActorAt(BtmLayer.eBtmLayerType.BLT_Physics, currRayCastPos.y - _dirx, currRayCastPos.x - _diry);
                    if (found != null && !found.OverlapRay(_originActorOrNil, _dirx, _diry, 0.05f))
                    {
                        found = null;
                    }
                }
            }
            else
            {
                found = currentScreen.GetActorAt(BtmLayer.eBtmLayerType.BLT_Physics, currRayCastPos.y, currRayCastPos.x);
            }


            // The player layer is probed only in the centre cell and only when the physics layer
            // gave nothing.
            if (found == null && _bExludePlayerLayer == false)
            {
                found = currentScreen.GetActorAt(BtmLayer.eBtmLayerType.BLT_Player, currRayCastPos.y, currRayCastPos.x);
            }

            if (found != null)
            {
                if (found == _exclude)
                {
                    found = null;
                }
                if (found != null && _maxRangeOrZero > 0)
                {
                    // Distance along the ray from the possibly stepped start: e.g. start column 5,
                    // dirx 1, actor at column 9 gives 4, rejected when the range is 3. A rejected
                    // actor does not stop the ray, which carries on past it.
                    if (Mathf.Abs((_globalLiID - found.GlobalLiID) * _diry) + Mathf.Abs((_globalCoID - found.GlobalCoID) * _dirx) > _maxRangeOrZero)
                    {
                        found = null;
                    }
                }
                // The filter returns true to reject.
                if (found != null && _isFilterActorOrNil != null && _isFilterActorOrNil(found))
                {
                    found = null;
                }
            }

            if (found == null)
            {
                currRayCastPos.x    += _dirx;
                currRayCastPos.y    += _diry;

                // Leaving the screen wraps to the opposite edge and continues in the neighbouring
                // screen; the loop ends when there is none.
                if (currRayCastPos.x < 0)
                {
                    bNewScreen      = true;
                    currRayCastPos.x = this.FullScreenW - 1;
                }
                else if (currRayCastPos.x >= this.FullScreenW)
                {
                    bNewScreen      = true;
                    currRayCastPos.x    = 0;
                }

                if (currRayCastPos.y < 0)
                {
                    bNewScreen      = true;
                    currRayCastPos.y = this.FullScreenH - 1;
                }
                else if (currRayCastPos.y >= this.FullScreenH)
                {
                    bNewScreen      = true;
                    currRayCastPos.y    = 0;
                }

                if (bNewScreen)
                {
                    currentScreen   = this.GetNeighbourScreen(currentScreen, _dirx, _diry);
                    bNewScreen      = false;
                }
            }
        }

        return found;
    }
    //=========================================================================
    public BtmLevelScreen GetNeighbourScreen(BtmLevelScreen _screen, int _dirx, int _diry)
    //=========================================================================
    {
        // Uses the grid's safe lookup with screen indices, not cells.
        return m_screenGrid.GetElemAtSafe(_screen.ID.y + _diry, _screen.ID.x + _dirx);
    }

    //=========================================================================
    protected void _updateInputFocus()
    //=========================================================================
    {
        if (Manager.input.paused)
        {
            return;
        }

        // On a press the physics actor under the pointer gets focus if it needs it; pressing
        // elsewhere leaves the current focus unchanged.
        if (Manager.input.InputJustDown)
        {
            ActorBase actor = GetIsometricActorAt(BtmLayer.eBtmLayerType.BLT_Physics, Manager.input.InputWorldPositionX, Manager.input.InputWorldPositionY);
            if (actor != null && actor.NeedInputFocus())
            {
                _setInputFocus(actor);
            }
        }

        // The holder is updated every unpaused frame, including the frame it received focus.
        if (m_actorInputFocus != null)
        {
            m_actorInputFocus.OnInputFocusUpdate();
        }
    }

    //=========================================================================
    protected void _recomputeBounds(bool _bForce, bool _bExcludeEmptyScreen = false)
    //=========================================================================
    {
        // Seeded inverted, min from MaxVector2 and max from MinVector2, so each screen's bounds
        // widen them; each axis is tracked alone, so the ID fields can mix screens.
        if (m_bBoundsDirty || _bForce)
        {
            m_boundMax      = BtmUtil.MinVector2;
            m_boundMin      = BtmUtil.MaxVector2;

            for(int i = 0; i < 100; ++i)
            {
                for (int j = 0; j < 100; ++j)
                {
                    BtmLevelScreen screen = m_screenGrid.GetElemAt(i, j);
                    if (screen != null)
                    {
                        // Editor-empty screens are skipped when asked, except the current screen,
                        // which is always included.
                        if (_bExcludeEmptyScreen && screen.EditorEmpty && screen != CurrentScreen)
                        {
                            continue;
                        }

                        Vector2 sMin    = screen.GetMinBounds();
                        Vector2 sMax    = screen.GetMaxBounds();

                        if (sMin.x < m_boundMin.x)
                        {
                            m_boundMin.x    = sMin.x;
                            m_boundMinID.x  = screen.ID.x;
                        }
                        if (sMin.y < m_boundMin.y)
                        {
                            m_boundMin.y    = sMin.y;
                            m_boundMinID.y  = screen.ID.y;
                        }

                        if (sMax.x > m_boundMax.x)
                        {
                            m_boundMax.x    = sMax.x;
                            m_boundMaxID.x  = screen.ID.x;
                        }
                        if (sMax.y > m_boundMax.y)
                        {
                            m_boundMax.y    = sMax.y;
                            m_boundMaxID.y  = screen.ID.y;
                        }
                    }
                }
            }
            m_bBoundsDirty = false;
        }
    }


    //=========================================================================
    protected void _checkInput()
    //=========================================================================
    {
        // GamePackage levels never toggle the editor from the keyboard.
        if (Type == BtmLevel.LevelType.GamePackage)
        {
            return;
        }

        // F5 or the toggleEdit action leaves the editor into Test mode and F6 into Play mode;
        // entering always requests Edit.
        if (Input.GetKeyDown(KeyCode.F5) || Manager.action.toggleEdit.isPressed)
        {
            m_editor.ToggleEdit();
            if (m_editor.Active)
            {
                m_main.NextLevelMode = BtmLevel.LevelMode.Edit;
            }
            else
            {
                m_main.NextLevelMode = BtmLevel.LevelMode.Test;
            }
        }
        else if (Input.GetKeyDown(KeyCode.F6))
        {
            m_editor.ToggleEdit();
            if (m_editor.Active)
            {
                m_main.NextLevelMode = BtmLevel.LevelMode.Edit;
            }
            else
            {
                m_main.NextLevelMode = BtmLevel.LevelMode.Play;
            }
        }
    }

    //=========================================================================
    public void ToggleEdit(bool _bPlay)
    //=========================================================================
    {
        // Same as the key handling, with _bPlay choosing Play or Test when leaving the editor.
        if (m_editor != null)
        {
            m_editor.ToggleEdit();
            if (m_editor.Active)
            {
                m_main.NextLevelMode = BtmLevel.LevelMode.Edit;
            }
            else
            {
                m_main.NextLevelMode = _bPlay ? BtmLevel.LevelMode.Play : BtmLevel.LevelMode.Test;
            }
        }
    }
    //=========================================================================
    public void ToggleEdit()
    //=========================================================================
    {
        // Toggles the editor without setting the main object's next level mode.
        if (m_editor != null)
        {
            m_editor.ToggleEdit();
        }
    }
    //=========================================================================
    protected BtmLevelScreen _createScreenAt(int _co, int _li)
    //=========================================================================
    {
        // Returns the existing screen if the slot is filled; arguments are column first, row
        // second.
        BtmLevelScreen screen  = m_screenGrid.GetElemAt(_li, _co);
        if (screen == null)
        {
            screen = new BtmLevelScreen(this, _co, _li);
            m_screenGrid.SetElemAt(screen, _li, _co);
        }

        return screen;
    }

    //=========================================================================
    protected void _centerCamera()
    //=========================================================================
    {
        m_mainCamera.CenterOnScreen(m_currentScreen, 0);
    }
    //=========================================================================
    protected void _setNextScene(BtmLevelScreen _nextScreen, bool _bInstant)
    //=========================================================================
    {
        // Only instant changes are applied; a non-instant request does nothing.
        if( _nextScreen == null || _nextScreen == m_currentScreen)
        {
            return;
        }

        if(_bInstant)
        {
            ChangeScreen(_nextScreen, true);
            _centerCamera();
        }
    }

    //=========================================================================
    protected void _destroyContent()
    //=========================================================================
    {
        TransformExtensions.destroyChildrenImmediate(m_transformRoot);
    }

    //=========================================================================
    protected void _destroyManager()
    //=========================================================================
    {
        m_blockManager.Dispose();
        m_slimeGroundStickManager.Dispose();
        m_switchLinkFeedbackManager.Destroy();
    }

    #region Load & Save


    //=========================================================================
    public void Load(Factory.Data.Level _data)
    //=========================================================================
    {
        // True while screens are being built, exposed through Loading.
        m_bLoading = true;

        m_screenW = _data.screenw;
        m_screenH = _data.screenh;

        // Void sizes go through the setters so the save values follow; they must be set before
        // _onScreenSizeDetermined, which reads FullScreenW and FullScreenH.
        this.ScreenVoidWidth = _data.voidw;
        this.ScreenVoidHeight = _data.voidh;
        this.GroundSkin = _data.groundSkin;
        this.SubSkinID = _data.subGroundSkin;
        m_lastEditedScreenLiID = _data.editScrLi;
        m_lastEditedScreenCoID = _data.editScrCo;

        m_inventoryMaxSize = _data.inventorySize;
        m_movePar = _data.movePar;

        BtmGameplayTable.Current.m_defaultBackgroundPalette.ApplyPlayGroundBackgroundColors(this.GroundSkin, m_subSkinID);
        _onScreenSizeDetermined();
        // A new editor is made on every load, replacing any earlier one.
        m_editor = new BtmEditor(this, m_mode == BtmLevel.LevelMode.Edit);

        // All screens load their data before any builds its void; the second pass finds each
        // screen again by its position.
        foreach (Factory.Data.Screen screenData in _data.screens)
        {
            BtmLevelScreen screen = _createScreenAt(screenData.co, screenData.li);
            screen.Load(screenData);
        }

        foreach (Factory.Data.Screen screenData in _data.screens)
        {
            BtmLevelScreen screen = _createScreenAt(screenData.co, screenData.li);
            screen.CreateVoid();
        }

        m_bLoading = false;

        // An already set current screen is kept; otherwise the first screen in row-major order is
        // used, or a new one at (0, 0) for a level without screens.
        if (this.CurrentScreen == null)
        {
            BtmLevelScreen first = _getFirstScreen();
            if (first == null)
            {
                first = this._createScreenAt(0, 0);
            }
            ChangeScreen(first, true);
        }
        _recomputeBounds(true);
    }

    //=========================================================================
    public void Save(Factory.Data.Level _data)
    //=========================================================================
    {
        // The ForSave values are written, not the live ones; each falls back to the live value
        // when unset.
        _data.screenw               = ScreenWforSave;
        _data.screenh               = ScreenHforSave;
        _data.voidw                 = ScreenVoidWidthForSave;
        _data.voidh                 = ScreenVoidHeightForSave;
        _data.groundSkin            = GroundSkin;
        _data.subGroundSkin         = SubSkinID;
        _data.editScrLi             = m_lastEditedScreenLiID;
        _data.editScrCo             = m_lastEditedScreenCoID;
        // The in-game inventory size is saved, never the editor size.
        _data.inventorySize         = InventoryMaxSizeInGame;
        _data.movePar               = m_movePar;

        _data.screens               = new List<Factory.Data.Screen>();
        for (int y = 0; y < 100; ++y)
        {
            for (int x = 0; x < 100; ++x)
            {
                BtmLevelScreen screen   = GetScreenAt(x, y);
                if (screen == null)
                {
                    continue;
                }

                // Screens that do not report RequireSave are left out of the data.
                if (!screen.RequireSave)
                {
                    continue;
                }

                Factory.Data.Screen screenData = new Factory.Data.Screen();
                _data.screens.Add(screenData);
                screen.Save(screenData);
            }
        }
    }

    //=========================================================================
    public void OnLevelLoaded()
    //=========================================================================
    {
        // Blockers from before the load are discarded and focus is allowed again.
        m_inputBlockers.Clear();
        AllowInputFocus = true;
        m_editor.OnLevelLoaded();

        if (this.m_mode == LevelMode.Edit)
        {
            // Returns to the last edited screen; with -1 indices the lookup gives null and
            // ChangeScreen ignores it.
            BtmLevelScreen screen = GetScreenAtLocalIDSafe(m_lastEditedScreenLiID, m_lastEditedScreenCoID);
            ChangeScreen(screen, true);
            Manager.audio.MusicPlayer.StopTrack();
        }
        else
        {
            Manager.audio.MusicPlayer.PlayTracklist(this);
            Manager.audio.MusicPlayer.PlayAmbiantTracklist(this);
        }
  
    }

    //=========================================================================
    protected BtmLevelScreen _getFirstScreen()
    //=========================================================================
    {
        for (int i = 0; i < 100; ++i)
        {
            for (int j = 0; j < 100; ++j)
            {
                BtmLevelScreen screen = m_screenGrid.GetElemAt(i, j);
                if (screen != null)
                {
                    return screen;
                }
            }
        }
        return null;
    }

    //=========================================================================
    protected void _onScreenSizeDetermined()
    //=========================================================================
    {
        DepthSorter.ChangeScreenSize(FullScreenW, FullScreenH);
    }

    //=========================================================================
    public void CheckGroupAffect()
    //=========================================================================
    {
        // Calls CheckGroupAffect on every block in the physics layer of every screen; entries
        // whose bool conversion is false, such as empty cells, are skipped.
        for (int i = 0; i < 100; ++i)
        {
            for (int j = 0; j < 100; ++j)
            {
                BtmLevelScreen screen = GetScreenAt(j, i);

                if (screen != null)
                {
                    BtmLayer layer      = screen.GetLayer(BtmLayer.eBtmLayerType.BLT_Physics);
                    foreach (BtmBlockBase block in layer.Grid)
                    {
                        if (!block)
                        {
                            continue;
                        }

                        block.CheckGroupAffect();
                    }
                }
            }
        }
    }

    #endregion

    //=========================================================================
    public void NotifyPlayerGridAlign(Psychobot _psychobot, int _li, int _co)
    //=========================================================================
    {
        // The player is recorded as grid-aligned this frame with no direction and an unknown block
        // state, then each listener is told its cell.
        AddActorGridAlignedThisFrame(_psychobot, 0, 0, BtmBlockBase.eBlockState.BS_Unkown);

        for (int i = 0; i < m_playerGridAlignedListeners.Count; ++i)
        {
            IPlayerGridAlignedListerner listerner = m_playerGridAlignedListeners[i];
            listerner.OnPlayerGridAlign(_psychobot, _li, _co);
        }
    }

    //=========================================================================
    public void Register(IPlayerGridAlignedListerner _playerGridAlignedListerner)
    //=========================================================================
    {
        // No duplicate check: a listener added twice is told twice.
        m_playerGridAlignedListeners.Add(_playerGridAlignedListerner);
    }
    //=========================================================================
    public void UnRegister(IPlayerGridAlignedListerner _playerGridAlignedListerner)
    //=========================================================================
    {
        m_playerGridAlignedListeners.Remove(_playerGridAlignedListerner);
    }

    //=========================================================================
    public void IncreaseMoveCount(int amount)
    //=========================================================================
    {
        m_moveCount += amount;
    }

    //=========================================================================
    public void IncreaseMoveHack()
    //=========================================================================
    {
        // Adds 10000 moves, which makes MoveParDone false unless the par is at least the new
        // count.
        IncreaseMoveCount(10000);
    }

    //=========================================================================
    public int MoveCount
    //=========================================================================
    {
        get { return m_moveCount; }
    }

    //=========================================================================
    #region IDisposable

    //=========================================================================
    public void Dispose()
    //=========================================================================
    {
        // After disposal the editor and screen grid are null, so the level must not be updated,
        // queried or disposed again.
        Manager.audio.MusicPlayer.StopAmbiantTrack();
        _destroyContent();
        _destroyManager();
        m_editor.Destroy();
        m_editor = null;
        m_screenGrid = null;
    }

    #endregion

	//=========================================================================
    public bool MoveParDone
	//=========================================================================
	{
		get
		{
			// True only after at least one move, with no more moves than the par, and with all
			// memory blocks or the bonus key in the player's inventory. E.g. par 12: 12 moves
			// pass, 13 do not; the default par of -1 never passes.
			return MoveCount > 0 && MoveCount <= MovePar && (Player.Inventory.HasAllMemoryBlocks() || Player.Inventory.HasBonusKey());
		}
	}


    //=========================================================================
    public void onGUI()
    //=========================================================================
    {
        if (IsInEditMode())
        {
            m_portalManager.onGUI();
        }
    }

	//=========================================================================
	#region Bindings

	//=========================================================================
	public bool Activated
	//=========================================================================
	{
		get
		{
			// Finished also counts as activated.
			return m_levelState != LevelState.Unactive;
		}
	}
	//=========================================================================
	public void ActivateThisFrame()
	//=========================================================================
	{
		// Activation waits for LateUpdate; calling this twice in one frame has the same effect as
		// once.
		m_activateThisFrame = true;
	}
	#endregion

}

/*
 * Owns the current level and the managers around it, runs their per-frame updates, and routes
 * level loading, finishing, menus and pausing. Start builds the camera, HUD, depth sorter and menu
 * manager, then the player and shield managers, then preloads the main menu. The HUD needs the
 * camera, and later level loading uses both, so that order matters. LoadLevel tears down the old
 * level and builds a fresh one; in Play or Test mode the level root stays inactive for two frames
 * before Update activates it and raises onLevelLoaded. m_chapter records whether a chapter is
 * being played, which switches save, title and next-level behaviour, and menus load as additive
 * scenes through LoadableScene coroutines.
 */
using System;
using System.Collections;
using UnityEngine;
using Action = System.Action;

[ExecuteInEditMode]
public class BtmMain : MonoBehaviour {

	public RejectArrows TempRejectArrows;
    public BtmLayerPalette m_editorLayerPalette = null;
    public BtmGameplayTable m_gameplayTable = null;


    /// <summary>
    /// Only valid after Start has run init3, because m_playerManager is created there; before that
    /// this throws a null reference.
    /// </summary>
    public Psychobot MainPlayer {
        get {return m_playerManager.CurrentPlayer;}
    }

    public RejectCanonShieldManager RejectCanonShieldManager{ get { return m_canonRejectShieldManager;} }
    public BtmPlayerManager PlayerManager { get { return m_playerManager; } }
    public BtmCamera MainCamera { get { return m_camera; } }
    public BtmGameplayTable GameplayTable { get { return m_gameplayTable; } }

    public TextMesh m_textMeshDebug = null;
    public TextMesh m_PrefabText = null;
    public BtmCamera m_MainCamera = null;
    public BtmRewind m_Rewind = null;


    /// <summary>
    /// where mode the level should start next time it is loaded
    /// </summary>
    public BtmLevel.LevelMode NextLevelMode { set { m_levelMode = value; } }


    // ........................................................ //

    // shader accessor
    protected ShaderTweaker m_shaderTweaker = null;

    protected BtmLevel m_level = null;
    protected GameObject m_levelDataRoot = null;
    /// <summary>
    /// Frame countdown before a loaded level is activated. At 0 the level is live and updated every
    /// frame; LoadLevel sets it to 2 for Play and Test modes and to 0 for Edit.
    /// </summary>
    protected int m_numFrameBeforeActivateLevel = 0;

    // level manager managers
    protected BtmMenuManager m_menuManager = null;
    protected BtmInputManager m_inputManager = null;

    protected DepthSorter m_depthSorter = null;
    protected BtmPlayerManager m_playerManager = null;
    protected RejectCanonShieldManager m_canonRejectShieldManager = null;

    protected BtmCamera m_camera = null;
    protected BtmHud m_hud = null;

    // test
    protected bool m_bHotReload = false;
    /// <summary>
    /// Both flags are only consumed in LateUpdate, so a hot reload or edit-mode exit requested
    /// during a frame happens at the end of that frame.
    /// </summary>
    protected bool m_bHotEditorExit = false;

    /// <summary>
    /// Mode used by the deferred reload in LateUpdate; it is set by NextLevelMode,
    /// HotReloadLoadLevel and ExitEditModeDeferred.
    /// </summary>
    protected BtmLevel.LevelMode m_levelMode;

	/// <summary>
	/// Assigned in Awake, so the last instance to wake replaces any earlier one.
	/// </summary>
	protected static BtmMain m_Instance = null;
	
	// level sequence-related stuff
	protected BtmLevelChapter m_chapter;
	public UILabel levelTitle;
	[Multiline]
	public string levelTitleFormat;
	public AnimationGroup levelTitleAnim;

    /// <summary>
    /// These static events stay null until something subscribes, and every raise below checks for
    /// null first.
    /// </summary>
    public static Action onLevelLoading;
    public static Action onLevelLoaded;
    public static Action onLevelUnloaded;
    public static Action onEnterPlayMode;
    public static Action onEnterEditMode;
    public static Action onPreLinkPipe;
    public static Action onPostLinkPipe;
    public static Action<LevelInfo, BtmAlimentaryStack, BtmLevel> onLevelFinished;
    /// <summary>
    /// Invoked when BtmAttractRobotBase.CollectBlockInInventory is called
    /// </summary>
    public static Action<ActorBase> onCollectBlock;
    public static Action onPauseForMenu;
    public static Action onUnpauseForMenu;
    public static Action onEnterMainMenu;
    public static Action onExitMainMenu;
    
    /// <summary>
    /// Number of frames between forced GC.Collect calls, checked in LateUpdate; 30 collects on
    /// every frame whose frameCount is a multiple of 30, and 0 or less disables it.
    /// </summary>
    public int m_GarbageCollectingFreq = 30;

	public LoadableScene mainMenuScene;
	public GalleryTab defaultMainMenuTab;
	public LoadableScene ingameMenuScene;
	public LoadableScene levelEndScene;

	public bool levelFade = true;
	public float levelFadeDuration = 1.0f;
	public Color levelFadeColor = Color.black;

    public string buildVersionNumber = "0";

	/// <summary>
	/// Tab opened when toggleIngameMenu opens the pause menu from the unpaused state.
	/// </summary>
	public GalleryTab defaultPauseTab = GalleryTab.Options;

	/// <summary>
	/// Throws until init1 has created m_levelDataRoot.
	/// </summary>
	public Transform LevelRootTR {
		get { return m_levelDataRoot.transform; }
	}
	
	/// <summary>
	/// The BtmMain instance.
	/// </summary>
	public static BtmMain Instance {
		get { return m_Instance; }
	}
	
	/// <summary>
	/// HUD
	/// </summary>
	public BtmHud Hud {
		get { return m_hud; }
	}
	
	public BtmMenuManager MenuManager {
		get { return m_menuManager; }
	}
	
	public BtmLevel Level {
		get { return m_level; }
	}
	
	void Awake() {
		// Set in Awake rather than Start so other objects can already reach the instance from
		// their own Start.
		m_Instance = this;
	}

    // Use this for initialization
    void Start() {
		Debug.Log("Start Main");
        // The order is required: init1 creates the camera and HUD, init2 needs the menu manager
        // from init1, and postInit starts a scene load that assumes everything else exists.
        init1();
        init2();
        init3();
		postInit();
    }

    private void init1() {
		// The save is loaded first so profile data is in place before any menu or level reads it.
		BtmGameSave.load(GameplayTable.m_defaultChapters, GameplayTable.achievements);
		
        m_levelDataRoot = new GameObject("lvl_root");

		m_camera = m_MainCamera;   // (/!\ must init) 
		m_camera.Init(this);
		m_hud = new BtmHud(this, m_camera);
		// Sizes the camera for the default screen size in blocks; _onLevelLoading resizes it again
		// to each loaded level's playable size.
		m_camera.AdjustSize( m_hud, BtmLevel.DefaultScreenBlockWidth, BtmLevel.DefaultScreenBlockHeight);

		m_depthSorter = new DepthSorter(this);
        m_menuManager = new BtmMenuManager(this);
		
	}

	private void init2() {
        // Also re-applied at the start of every Update.
        Application.targetFrameRate = 60;
		
		m_shaderTweaker = this.GetComponent< ShaderTweaker >();
		
		m_menuManager.AddMenu(BtmMenuManager.CreateMenu<BtmMenuSaveLoad>());
        m_menuManager.AddMenu(BtmMenuManager.CreateMenu<BtmMenuTweak>());
	}
	
	private void init3() {
        // Created last; MainPlayer, LevelFinished and the unload and load hooks all depend on
        // these managers.
        m_playerManager = new BtmPlayerManager(this);
        m_canonRejectShieldManager = new RejectCanonShieldManager(this);
	}

    private void postInit()
    {
		// Only loads the title screen scene; activating it is a separate step done by
		// activateMainMenu.
		preloadMainMenu(MainMenuScreen.Title, false);
    }
	
	/// <summary>
	/// Always starts at the chapter's first level, index 0.
	/// </summary>
	public void PlayChapter(BtmLevelChapter _chapter)
	{
		m_chapter = _chapter;
		string _levelName = m_chapter.GetLevelName(0);
		LoadLevel(_levelName, BtmLevel.LevelMode.Play, BtmLevel.LevelType.GamePackage);
	}
	
	/// <summary>
	/// Looks the chapter and level up by index in the default chapters and uses the level asset's
	/// name as the level name.
	/// </summary>
	public void PlayLevel(int _iChapter, int _iLevel)
	{
		m_chapter = GameplayTable.m_defaultChapters.Chapters[_iChapter];
		TextAsset t = m_chapter.Levels[_iLevel];
		LoadLevel(t.name, BtmLevel.LevelMode.Play, BtmLevel.LevelType.GamePackage);
	}
	
	public void LoadChapterLevel(BtmLevelChapter _chapter, string _levelName) {
		m_chapter = _chapter;
		LoadLevel(_levelName, BtmLevel.LevelMode.Play, BtmLevel.LevelType.GamePackage);
	}


	void OnApplicationQuit() {
		Debug.Log("OnApplicationQuit");
		// Writes the save on quit, in addition to the save done in LevelFinished.
		BtmGameSave.save();
	}

    void OnDestroy() { }

    void Update() {
        Application.targetFrameRate = 60;    // OnGUI kills the framerate on complex levels

        Manager.input.update(Time.deltaTime);  // we need to call it at the beginning of an update so we don't miss any keypress

        //=================

        m_menuManager.Update();
        m_camera.Update();
        m_hud.Update();


        //=================

        if(m_level != null) {
			// Example: LoadLevel sets 2; the next Update drops it to 1, the one after drops it to
			// 0 and activates the root and level, so m_level.Update first runs on the third frame.
			if(m_numFrameBeforeActivateLevel > 0) {
				--m_numFrameBeforeActivateLevel;   // we wait a little amount of frame after the level is unloaded (everything gets destroyed) -prevent crash because of c# execution order randomness
				if(m_numFrameBeforeActivateLevel == 0) {   // timeout
					m_levelDataRoot.SetActive(true);
					m_level.ActivateThisFrame();
					_onLevelLoaded();
				}
			}else {
				// LoadLevel sets this flag to true, and it is cleared only once the level is
				// actually running or no level exists, so it stays true for the whole wait.
				Manager.feedback.SkipOneshotAndStartLoop = false;
				m_level.Update();
			}
        }else {
            Manager.feedback.SkipOneshotAndStartLoop = false;
        }

    }

    void LateUpdate() {

        if(m_shaderTweaker != null)
            m_shaderTweaker.UpdateTimers();

        //=================

        if(m_level != null) {
            m_level.LateUpdate();

            if(m_bHotReload || m_bHotEditorExit) {
                m_bHotReload = false;

                // The screen ID is kept before LoadLevel destroys the level, so the same screen
                // can be found again in the rebuilt level.
                BtmCellID id = m_level.CurrentScreen.ID;

                LoadLevel(m_level.Name, m_levelMode, m_level.Type);

                BtmLevelScreen screen = m_level.GetScreenAtLocalIDSafe(id);
                m_level.ChangeScreen(screen, true);

                if(m_bHotEditorExit) {
                    m_bHotEditorExit = false;
                    // The edit-mode exit is applied after the reload and screen restore, using the
                    // mode stored by ExitEditModeDeferred.
                    m_level.ExitEditModeDeferred(m_levelMode);
                }
            }

        }

        // Example: with frequency 30, frames 30, 60, 90 and so on force a collection.
        if( m_GarbageCollectingFreq > 0 && Time.frameCount % m_GarbageCollectingFreq == 0) {
            GC.Collect();
        }
    }
	
	/// <summary>
	/// Creates an empty template level of the given type.
	/// The level is still completely empty at this point, i.e. no screens.
	/// </summary>
	/// <param name="_startMode">Start mode.</param>
	/// <param name="_type">Type.</param>
    public void CreateDefaultLevel(BtmLevel.LevelMode _startMode, BtmLevel.LevelType _type) {
        // The previous level is destroyed here without raising the unload events, unlike
        // UnloadLevel.
        if(m_level != null) {
            m_level.Destroy();
            m_level = null;
        }

        m_level = new BtmLevel(this, m_camera, m_levelDataRoot, _startMode, _type);
    }
	
	/// <summary>
	/// Creates a regular level of the given name and type.
	/// </summary>
	/// <param name="_type">Type.</param>
	/// <param name="_name">Name.</param>
    public void CreateNewLevel( BtmLevel.LevelType _type, string _name = null) {
        // New levels always start in Edit mode with one 11 by 7 screen and a void border of 3
        // blocks on each axis, for both play and saving.
        CreateDefaultLevel( BtmLevel.LevelMode.Edit, _type);
        m_level.Name = string.IsNullOrEmpty (_name) ? "unnamed" : _name;
        m_level.ScreenVoidWidth = 3;
        m_level.ScreenVoidWidthForSave = 3;
        m_level.ScreenVoidHeight = 3;
        m_level.ScreenVoidHeightForSave = 3;
        m_level.ScreenWforSave = 11;
        m_level.ScreenHforSave = 7;

        m_level.CreateDefaultScreen(11, 7);
		m_level.CreateEditor();

        // No wait is needed, so Update runs the level from the next frame on.
        m_numFrameBeforeActivateLevel = 0;
		
        // Loading and loaded are raised back to back because nothing here is deferred.
        _onLevelLoading();
        _onLevelLoaded();
    }

    /// <summary>
    /// Renames the current level before saving it; does nothing when no level exists.
    /// </summary>
    public void SaveLevel(string _name) {
        if(m_level != null) {
            m_level.Name = _name;
            BtmLevelFactory.SaveLevel(m_level);
        }
    }

    public void ReloadLevel(BtmLevel.LevelMode _mode, bool _bReloadFeedback = false) {
        if(m_level != null) {
            LoadLevel(m_level.Name, _mode, m_level.Type, _bReloadFeedback);
        }
    }

	/// <summary>
	/// A level has been finished by the player.
	/// 
	/// In case a chapter is playing, the single level is saved and the level end screen is loaded.
	/// In case no chapter is being played, the same level is reloaded.
	/// </summary>
	public void LevelFinished() {
		// Requires a current level and, on the chapter path, a current player.
		m_level.GoToState(BtmLevel.LevelState.Finished);
		
		LevelFadeIn();
		
		if (m_chapter != null) {
			// The profile is updated before saving so the written save already holds this result;
			// the end menu and the onLevelFinished event come after.
			LevelInfo info = getLevelInfo();
			BtmGameProfile.current.onLevelFinished(info, MainPlayer.Inventory, m_level);
			BtmGameSave.save();
			
			loadLevelEndMenu(info, MainPlayer.Inventory);
			if (onLevelFinished != null) onLevelFinished(info, MainPlayer.Inventory, m_level);
		} else {
			Debug.LogWarning("Reloading same level");
			// Without a chapter the same level is reloaded in Play mode, and LevelFadeOut runs
			// after the LevelFadeIn started above.
			LoadLevel(m_level.Name, BtmLevel.LevelMode.Play, m_level.Type);
			LevelFadeOut();
		}
    }
	
	/// <summary>
	/// animate the level fade.
	/// this method does nothing if level fading is disabled.
	/// 
	/// <param name="_instant">Whether to perform the fade instantly - skips fading.</param>
	/// </summary>
	public void LevelFadeOut(bool _instant = false) {
		if (levelFade) {
			// An instant fade passes a duration of 0.
			MainCamera.FadeOut( _instant ? 0f : levelFadeDuration, null, levelFadeColor);
		}
	}
	
	public void LevelFadeIn(bool _instant = false) {
		if (levelFade) {
			MainCamera.FadeIn( _instant ? 0f : levelFadeDuration, null, levelFadeColor);
		}
	}

	/// <summary>
	/// Display the default for the level's title.
	/// </summary>
	public void LevelStartSequenceShowTitle() {
		// Sets the label text before playing its animation.
		levelTitle.text = GetLevelTitle();
		levelTitleAnim.play();
	}
	
	/// <summary>
	/// Create the string pattern for the level's title : Chapter X  + level name
	/// </summary>
	public string GetLevelTitle() {
		return GetLevelTitle(levelTitleFormat);
	}
   	
	/// <summary>
	/// Create the string pattern for the level's title with the given pattern
	/// </summary>
	/// <param name="_format">Format.</param>
	public string GetLevelTitle(string _format) {
		// Without a chapter the format is ignored and the raw level name is returned; m_level must
		// not be null.
		if (m_chapter == null) {
			return m_level.Name;
		}
		LevelInfo info = getLevelInfo();
		string levelLabelFormat = info.chapterSave.gameChapter.levelLabelFormat;
		// Example: levelIndex 2 gives the chapter's label format the value 3, and that label plus
		// the friendly level name fill _format.
		return _format.format(levelLabelFormat.format(info.levelIndex + 1), m_chapter.GetFriendlyName(m_level.Name));
	}
	
	/// <summary>
	/// Saves the current move count as the new par only in Play mode once every collectable is in
	/// the inventory, and only if it beats the old par or no par is set yet. Example: 12 moves
	/// against a par of 15 saves 12, and any count saves when the par is -1.
	/// </summary>
	private void _autoSaveMovePar() {
		if (m_level != null && m_level.Mode == BtmLevel.LevelMode.Play) {
			if (m_level.AllCollectableInInventory()) {
				if (m_level.MoveCount < m_level.MovePar || m_level.MovePar < 0) {
					Debug.LogWarning("Saving new Move Par for the level : new " + m_level.MoveCount + ", old " + m_level.MovePar);
					BtmLevelFactory.SaveMovePar(m_level, m_level.MoveCount);
				}
			}
		}
	}

	/// <summary>
	/// Loads the next level in the current chapter if playing a chapter,
	/// otherwise does nothing.
	/// </summary>
	public void LoadNextChapterLevel() {
        _LoadChapterLevel(1);
    }

    /// <summary>
    /// _step is an offset from the current level's index in the chapter. When GetLevelName gives
    /// null, as past the end, or the current level is not in the chapter, it goes to the main
    /// menu's Play screen instead.
    /// </summary>
    private void _LoadChapterLevel(int _step) {
        if(m_chapter == null) {
            Debug.LogWarning("_LoadNextChapterLevel but I don't have a chapter");
            return;
        }

        int index = m_chapter.findLevelIndex(m_level.Name);

        if(index >= 0) {
            int nextIndex = index + _step;
            string nextLvlName = m_chapter.GetLevelName(nextIndex);
            if(nextLvlName != null) {
                LoadLevel(nextLvlName, BtmLevel.LevelMode.Play, BtmLevel.LevelType.GamePackage);
            } else {
                goToMainMenu(MainMenuScreen.Play);
            }
        }else {
			DebugExt.LogWarning("level '{0}' not found in current chapter", m_level.Name);
            goToMainMenu(MainMenuScreen.Play);
        }
    }
	
    public void LoadLevel(string _name, BtmLevel.LevelMode _startMode, BtmLevel.LevelType _type, bool _bReloadFeedback = false) {
		// make sure the camera is not zoomed back to the default zoom (i.e. 4 meters wide)
		{
			MainCamera.CenteringAllowed = true;
		}
		
        // Unloading first raises the unload events for the old level; CreateDefaultLevel would
        // destroy it without them.
        UnloadLevel();
        if (_bReloadFeedback == true) {
            Manager.feedback.play(FeedbackBank.gui.guiRetry);
        }
        // Cleared again by Update once the new level is running.
        Manager.feedback.SkipOneshotAndStartLoop = true;
        CreateDefaultLevel(_startMode, _type); // to set all members 
        m_level.Name = _name;
        BtmLevelFactory.LoadLevel(m_level, null);

        switch(_startMode) {
            case BtmLevel.LevelMode.Play:
            case BtmLevel.LevelMode.Test: {
                    // we should have this to wait level to be fully loaded 
                    // before playing
                    m_numFrameBeforeActivateLevel = 2;

                    // Keeps the freshly loaded objects inactive until the countdown in Update
                    // turns the root back on.
                    m_levelDataRoot.SetActive(false);
                    _onLevelLoading();
                } break;

            case BtmLevel.LevelMode.Edit: {
                    m_numFrameBeforeActivateLevel = 0;
                    _onLevelLoading();
                    _onLevelLoaded();
                } break;

            default:
                // By this point the new level has already been created and loaded.
                throw new ArgumentOutOfRangeException("_startMode");
        }
		
		// A level that is not part of the current chapter drops the chapter, so titles, saves and
		// next-level loading treat it as standalone.
		if (m_chapter != null && m_chapter.findLevelIndex(_name) == -1) {
			m_chapter = null;
		}
		
		if (m_chapter != null) {
			// Reported to the profile only when the level belongs to the kept chapter.
			BtmGameProfile.current.onLevelStarted(m_chapter.id, m_level.Name);
		}
    }

    public void UnloadLevel() {
        if(m_level != null) {
            _onLevelUnloaded();

            m_level.Destroy();
            m_level = null;
        }
    }

    /// <summary>
    /// Deferred: LateUpdate reloads the current level in Edit mode at the end of the frame.
    /// </summary>
    public void HotReloadLoadLevel() {
        m_bHotReload = true;
        m_levelMode = BtmLevel.LevelMode.Edit;
    }

    /// <summary>
    /// LateUpdate reloads the level, restores its screen, then hands this mode to the level's own
    /// ExitEditModeDeferred.
    /// </summary>
    public void ExitEditModeDeferred(BtmLevel.LevelMode _startMode) {
        m_levelMode = _startMode;
        m_bHotEditorExit = true;
    }

	#region level start sequence
	public bool levelStartSequencePlaying { get; private set; }
	
	/// <summary>
	/// Input stays paused until onEndStartSequence.
	/// </summary>
	public void onStartStartSequence() {
		levelStartSequencePlaying = true;
		Manager.input.paused = true;
	}
	
	public void onEndStartSequence() {
		Manager.input.paused = false;
		levelStartSequencePlaying = false;
	}
	#endregion

	#region level end sequence
	public bool levelEndSequencePlaying { get; private set; }
	
	public void onStartEndSequence() {
		levelEndSequencePlaying = true;
	}
	
	public void onEndEndSequence() {
		levelEndSequencePlaying = false;
	}
	#endregion
	
	
	#region Events
    /// <summary>
    /// Internal managers are told before external listeners of onLevelUnloaded.
    /// </summary>
    private void _onLevelUnloaded() {
        m_playerManager.OnLevelUnloaded();
        m_canonRejectShieldManager.OnLevelUnloaded();
		
		if (onLevelUnloaded != null) onLevelUnloaded();
    }

    private void _onLevelLoading() {
        // Resizes the camera to the new level's playable screen size before the player manager and
        // the level react.
        m_camera.AdjustSize(m_hud, m_level.PlayableScreenW, m_level.PlayableScreenH);

        m_playerManager.OnLevelLoaded();
        m_level.OnLevelLoaded();

        _dbgTextVisible(false);
		
		if (onLevelLoading != null) onLevelLoading();
    }

    private void _onLevelLoaded() {
		if (onLevelLoaded != null) onLevelLoaded();
    }

    // ........................................ //

    private void _dbgTextPositionnate() {
        // Unity's object test is false both when no object is assigned and when it has been
        // destroyed.
        if(!m_textMeshDebug) {
            return;
        }

        m_textMeshDebug.transform.parent = m_camera.m_HudCamera.transform;

        Vector3 pos = m_camera.m_HudCamera.ViewportToWorldPoint(Vector3.zero);
        // Viewport (0,0) is the HUD camera's bottom-left corner; the z value sits just past the
        // near clip plane so the text is drawn.
        pos.z = m_camera.m_HudCamera.transform.position.z + m_camera.m_HudCamera.nearClipPlane + 0.01f;
        m_textMeshDebug.transform.position = pos;
    }

    private void _dbgTextVisible(bool _bVisible) {
        if(!m_textMeshDebug) {
            return;
        }

        m_textMeshDebug.renderer.enabled = _bVisible;
    }

    private void _dbgTextSetText(string _text) {
        if(!m_textMeshDebug) {
            return;
        }

        m_textMeshDebug.text = _text;
    }

    void OnGUI() {
        if(m_level != null) {
            m_level.onGUI();
        }
    }
	#endregion

    /// <summary>
    /// True while the rewind component reports itself paused.
    /// </summary>
    public bool Rewinding { get { return m_Rewind.Paused; } }

	#region menu dispatcher
	private void goToMainMenu(MainMenuScreen _screen, bool _comingFromIngame = false) {
		StartCoroutine(goToMainMenuCoroutine(_screen, _comingFromIngame));
	}

	/// <summary>
	/// Waits for the preload to finish, then activates the menu, which also unloads the current
	/// level.
	/// </summary>
	private IEnumerator goToMainMenuCoroutine(MainMenuScreen _screen, bool _comingFromIngame) {
		yield return preloadMainMenu(_screen, _comingFromIngame);
		activateMainMenu();
	}

	/// <summary>
	/// The start screen and tab settings are written before the load starts. If the scene is
	/// already loaded, load returns null and a caller yielding on it waits only one frame.
	/// </summary>
	public Coroutine preloadMainMenu(MainMenuScreen _screen, bool _comingFromIngame = false) {
		MainMenu.startScreen = _screen;
		MainMenu.comingFromIngame = _comingFromIngame;
		MenuScreenGallery.startTab = defaultMainMenuTab;
		return mainMenuScene.load();
	}

	public void activateMainMenu() {
		mainMenuScene.activate();
		// The level is removed once the menu is active.
		UnloadLevel();
	}

	public void unloadMainMenu() {
		mainMenuScene.unload();
		// The manager check is Unity's object test, so an unset or destroyed menu is skipped.
		if(Manager.mainMenu) Manager.mainMenu.unload();
		if (onExitMainMenu != null) onExitMainMenu();
	}

	public void loadIngameMenu(GalleryTab _tab, BtmBlockPalette.PaletteSlot _faceblockBlock = BtmBlockPalette.PaletteSlot.invalid) {
		StartCoroutine(loadIngameMenuCoroutine(_tab, _faceblockBlock));
	}

	/// <summary>
	/// The picture index is used as the start page for the picture tabs, with buttons disabled.
	/// </summary>
	public void loadIngameMenu(GalleryTab _tab, int _pictureIndex) {
		DebugExt.Log("load IGM for '{0}' picture '{1}'", _tab, _pictureIndex);
		int page = _pictureIndex;
		bool _disableButtons = true;
		StartCoroutine(loadIngameMenuCoroutine(_tab, BtmBlockPalette.PaletteSlot.invalid, page, _disableButtons));
	}

	/// <summary>
	/// The state stays Pausing while the scene loads and the menu shows, and becomes Paused only
	/// after show finishes, so toggleIngameMenu ignores toggles in between.
	/// </summary>
	private IEnumerator loadIngameMenuCoroutine(GalleryTab _tab, BtmBlockPalette.PaletteSlot _faceblockBlock = BtmBlockPalette.PaletteSlot.invalid, int _pictureIndex = 0, bool _disableButtons = false) {
		pauseForMenu();
		MenuScreenGallery.startTab = _tab;
		MenuTabFaceblock.startBlock = _faceblockBlock;
		MenuTabMaya.startPage = _pictureIndex;
		MenuTabRobot.startPage = _pictureIndex;
		yield return ingameMenuScene.load();
		
		yield return Manager.ingameMenu.show(_disableButtons);
		
		pauseState = PauseState.Paused;
	}

	public void unloadIngameMenu() {
		ingameMenuScene.unload();
		if(Manager.ingameMenu) Manager.ingameMenu.unload();
		// unpauseForMenu returns the state to NotPaused and releases input.
		unpauseForMenu();
	}

	private void loadLevelEndMenu(LevelInfo _levelInfo, BtmAlimentaryStack _inventory) {
		ScreenLevelEnd.init(_levelInfo, _inventory);
		// The load coroutine is not waited on here.
		levelEndScene.load();
	}

	public void unloadLevelEndMenu() {
		levelEndScene.unload();
		if(Manager.levelEnd) Manager.levelEnd.unload();
	}

	public void retry() {
		ReloadLevel(BtmLevel.LevelMode.Play, true);
	}

	
	enum PauseState {
		NotPaused,
		Pausing,
		Paused,
		Unpausing,
		PausedForDebug,
	}
	/// <summary>
	/// True for every state except NotPaused, including the Pausing and Unpausing transitions.
	/// </summary>
	public bool paused { get { return pauseState != PauseState.NotPaused; } }
	PauseState pauseState = PauseState.NotPaused;

	private void pauseForMenu() {
		pauseState = PauseState.Pausing;
		Manager.input.paused = true;
		if (onPauseForMenu != null) onPauseForMenu();
	}

	private void unpauseForMenu() {
		pauseState = PauseState.NotPaused;
		Manager.input.paused = false;
		if (onUnpauseForMenu != null) onUnpauseForMenu();
	}
	
	public void toggleIngameMenu() {
		// Only the two settled states act; a toggle during Pausing or Unpausing does nothing.
		switch (pauseState)
		{
		case PauseState.NotPaused:
			loadIngameMenu(defaultPauseTab);
			break;
		case PauseState.Paused:
			StartCoroutine(hideIngameMenuCoroutine());
			break;
		}
	}

	private IEnumerator hideIngameMenuCoroutine() {
		DebugExt.AssertError(Manager.ingameMenu, "game is paused but ingameMenu is null??");
		if (!Manager.ingameMenu) yield break;
		// The state stays Unpausing after hide; only unpauseForMenu sets it back to NotPaused.
		pauseState = PauseState.Unpausing;
		yield return Manager.ingameMenu.hide();
	}
	#endregion

	#region save-related stuff
	/// <summary>
	/// Get access to the save.
	/// Only works if a chapter is being played.
	/// </summary>
	/// <returns>the ChapterSave, if a chapter is being played</returns>
	public ChapterSave getChapterSave() {
		// Null when no chapter is being played.
		if (m_chapter == null) return null;
		return BtmGameProfile.current.getChapter(m_chapter.id);
	}
	
	/// <summary>
	/// Get access to the save.
	/// Only works if a chapter is being played.
	/// </summary>
	/// <returns>the LevelSave, if a chapter is being played</returns>
	public LevelSave getLevelSave() {
		// Null when no chapter is being played or no level exists.
		if (m_chapter == null || m_level == null) return null;
		return BtmGameProfile.current.getLevel(m_chapter.id, m_level.Name);
	}
	
	/// <summary>
	/// Get access to the save and to redundant data.
	/// Only works if a chapter is being played.
	/// </summary>
	/// <returns>a LevelInfo containing the LevelSave, if a chapter is being played</returns>
	public LevelInfo getLevelInfo() {
		// Null in the same cases as getLevelSave; LevelFinished and GetLevelTitle only call it
		// with a chapter set.
		if (m_chapter == null || m_level == null) return null;
		return BtmGameProfile.current.getLevelInfo(m_chapter, m_level);
	}
	#endregion
}

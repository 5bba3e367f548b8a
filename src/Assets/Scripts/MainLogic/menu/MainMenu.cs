/*
 * Runs the main menu as a small state machine over five screens. Awake registers the menu,
 * activates every screen, resets the transition animations and raises BtmMain.onEnterMainMenu. The
 * first screen is set in Awake when returning from a level and otherwise in Start. Each move
 * between screens plays one AnimationGroup, forward or reversed, and marks both screens as in
 * transition; Update then watches for the animation's end to settle focus.
 */
using System;
using System.Collections;
using UnityEngine;


public class MainMenu : BaseMonoBehaviour
{
    /// <summary>
    /// Set from outside before loading. When true, the initial screen is chosen during Awake and
    /// the ingame-to-play animation runs, and the flag is cleared afterwards.
    /// </summary>
    public static bool comingFromIngame;
    /// <summary>
    /// Must hold one of the five handled screens when setInitialScreen runs; Unknown reaches the
    /// default case in goToScreen and throws.
    /// </summary>
    public static MainMenuScreen startScreen = MainMenuScreen.Unknown;
    private MainMenuScreen currentScreen;
    /// <summary>
    /// Non-null only while a non-instant transition plays; it blocks other transitions and is
    /// polled in Update.
    /// </summary>
    private AnimationGroup currentAnim;

    public MenuScreenTitle screenTitle;
    public MenuScreen screenMain;
    public MenuScreenPlay screenPlay;
    public MenuScreenGallery screenGallery;
    public MenuScreen screenCommunity;

    /// <summary>
    /// Indexed by casting MainMenuScreen to int, so its order must match the enum values passed to
    /// setScreenState.
    /// </summary>
    private MenuScreen[] screens;
    private bool initialScreenSet = false;

    public AnimationGroup screenTitleToMain;
    public AnimationGroup screenMainToPlay;
    public AnimationGroup screenIngameToPlay;
    public AnimationGroup screenMainToGallery;
    public AnimationGroup screenMainToCommunity;
    public AnimationGroup animsToResetOnStart;

    public AudioNodes defaultBackgroundMusic;
    [NonSerialized]
    public AudioNodes backgroundMusic;

    private void initScreens()
    {
        screens = new MenuScreen[]
        {
            screenTitle,
            screenMain,
            screenPlay,
            screenGallery,
            screenCommunity,
        };

        foreach (MenuScreen screen in screens)
        {
            screen.gameObject.SetActive(true);
        }

        screenMainToCommunity.goToStart();
        screenMainToGallery.goToStart();
        screenMainToPlay.goToStart();
        screenTitleToMain.goToStart();
        animsToResetOnStart.goToStart();

        // Returning from a level sets the screen right away instead of waiting for Start.
        if(comingFromIngame)
        {
        	screenIngameToPlay.goToStart();
        	setInitialScreen();
    	}
    }

    private void setInitialScreen()
    {
		// Stops Awake and Start from both jumping to startScreen.
		if(initialScreenSet)
		{
			return;
		}
		else
		{
	        initialScreenSet = true;
	        setScreenState(MainMenuScreen.Title, MenuScreenState.Focused);
	        goToScreen(startScreen, _instant: true);
        }
	}

    private void setScreenState(MainMenuScreen _screen, MenuScreenState _value)
    {
        MenuScreen screenObject = screens[(int)_screen];
        // Empty screen slots are skipped.
        if (screenObject)
        {
            screenObject.focusState = _value;
        }
    }

    protected void Awake()
    {
        Manager.mainMenu = this;
        backgroundMusic = defaultBackgroundMusic;
        initScreens();

        if (BtmMain.onEnterMainMenu != null)
        {
            BtmMain.onEnterMainMenu();
        }
    }

    protected void Start()
    {
        setInitialScreen();
    }

    public void unload()
    {
        Destroy(gameObject);
        Manager.mainMenu = null;
    }

    /// <summary>
    /// Settles focus after a non-instant move: the screen being left drops to Unfocused and the
    /// destination becomes Focused. Clearing currentAnim frees the next transition.
    /// </summary>
    protected void Update()
    {
        // work around the lack of end of animation callback
        if (currentAnim != null && !currentAnim.isPlaying)
        {
            foreach (MenuScreen screen in screens)
            {
                if (screen && screen.focusState == MenuScreenState.Transition)
                {
                    screen.focusState = MenuScreenState.Unfocused;
                }
            }

            setScreenState(currentScreen, MenuScreenState.Focused);

            currentAnim = null;
        }
    }

    /// <summary>
    /// Instant moves chain through Main. For example, Play from Title first runs goToScreen(Main),
    /// which jumps from Title to Main with screenTitleToMain skipped to its end, then jumps from
    /// Main to Play. Non-instant moves allow only one hop and return false for any other pair.
    /// </summary>
    public bool goToScreen(MainMenuScreen _screen, bool _instant = false)
    {
        if(_instant)
        {
            switch (_screen)
            {
                case MainMenuScreen.Title:
                    screenTitle.playIntro(reverse: false);
                break;

                case MainMenuScreen.Main:
                    screenTitle.playIntro(reverse: true);
                    screenTitle.teleportProfile();
                    goToScreenInternal(MainMenuScreen.Main, _instant: true);
                break;

                case MainMenuScreen.Play:
                    goToScreen(MainMenuScreen.Main, _instant: true);
                    goToScreenInternal(MainMenuScreen.Play, _instant: true);


                    // The extra ingame-to-play animation runs after the instant jump, and only
                    // when returning from a level.
                    if (comingFromIngame)
                    {
                        StartCoroutine(playScreenIngameToPlay());
                    }
                break;

                case MainMenuScreen.Gallery:
                case MainMenuScreen.Community:
                    goToScreen(MainMenuScreen.Main, _instant: true);
                    goToScreenInternal(_screen, _instant: true);
                break;

                default:
                    throw new ArgumentOutOfRangeException();
            }

            // In chained moves this runs once per hop, so the last call, for the requested screen,
            // decides the music.
            applyBackgroundMusic(_screen);
            return true;
        }
        else
        {
            // Music is switched before the transition is tried.
            applyBackgroundMusic(_screen);
            return goToScreenInternal(_screen);
        }
    }
    
    void applyBackgroundMusic(MainMenuScreen _screen)
    {
        // On the Play screen the music follows profile completion, with 0 when no profile is
        // loaded; every other screen plays backgroundMusic.
        if(_screen==MainMenuScreen.Play)
        {
            //play background that responds to the progression level
            FeedbackBank.gui.helperPlayBackgroundMusicDependingProgression
            (
                BtmGameProfile.current != null? 
                BtmGameProfile.current.completion : 
                0f
            );
        }
        else
        {
            Manager.audio.MusicPlayer.PlayTrack(backgroundMusic, false);
        }

    }

    public void resumeBackgroundMusic()
    {
        applyBackgroundMusic(currentScreen);
    }

    /// <summary>
    /// Keeps the current screen in Transition for the animation's length, then focuses it and
    /// clears comingFromIngame so later visits to Play skip this animation.
    /// </summary>
    IEnumerator playScreenIngameToPlay()
    {
        setScreenState(currentScreen, MenuScreenState.Transition);
        screenIngameToPlay.goToStart();
        screenIngameToPlay.play();
        yield return waitForSeconds(screenIngameToPlay.length);
        setScreenState(currentScreen, MenuScreenState.Focused);
        comingFromIngame = false;
    }

    /// <summary>
    /// The allowed moves are Title to Main and Main to Play, Gallery or Community. Each is reversed
    /// by playing the same animation backwards, and any other pair logs an error and returns false.
    /// </summary>
    private bool goToScreenInternal(MainMenuScreen _screen, bool _instant = false)
    {
        switch (currentScreen)
        {
            case MainMenuScreen.Title:
                switch (_screen)
                {
                    case MainMenuScreen.Main:
                        return play(screenTitleToMain, reverse: false, _screen: MainMenuScreen.Main, _instant: _instant);
				}
                break;

		case MainMenuScreen.Main:
                switch (_screen)
                {
                    case MainMenuScreen.Title:
                        if (play(screenTitleToMain, reverse: true, _screen: MainMenuScreen.Title, _instant: _instant))
                        {
                            screenTitle.backToTitle();
                            return true;
                        }
                        return false;

                    case MainMenuScreen.Gallery:
                        return play(screenMainToGallery, reverse: false, _screen: MainMenuScreen.Gallery, _instant: _instant);

                    case MainMenuScreen.Community:
                        return play(screenMainToCommunity, reverse: false, _screen: MainMenuScreen.Community, _instant: _instant);

                    case MainMenuScreen.Play:
                        return play(screenMainToPlay, reverse: false, _screen: MainMenuScreen.Play, _instant: _instant);
                }
                break;

            case MainMenuScreen.Play:
                switch (_screen)
                {
                    case MainMenuScreen.Main:
                        return play(screenMainToPlay, reverse: true, _screen: MainMenuScreen.Main, _instant: _instant);
                }
                break;

            case MainMenuScreen.Gallery:
                switch (_screen)
                {
                    case MainMenuScreen.Main:
                        return play(screenMainToGallery, reverse: true, _screen: MainMenuScreen.Main, _instant: _instant);
                }
                break;

            case MainMenuScreen.Community:
                switch (_screen)
                {
                    case MainMenuScreen.Main:
                        return play(screenMainToCommunity, reverse: true, _screen: MainMenuScreen.Main, _instant: _instant);
                }
                break;

            default:
                throw new ArgumentOutOfRangeException();
        }

        DebugExt.LogError("cannot go from screen {0} to {1}", currentScreen, _screen);
        return false;
    }

    /// <summary>
    /// When the animation is accepted, an instant move unfocuses the old screen and marks the new
    /// one FocusedInstant. Otherwise both stay in Transition until Update sees the animation end.
    /// </summary>
    private bool play(AnimationGroup _anim, bool reverse, MainMenuScreen _screen, bool _instant)
    {
        if (play(_anim, reverse, _instant))
        {
            if (_instant)
            {
                setScreenState(currentScreen, MenuScreenState.Unfocused);
                currentScreen = _screen;
                setScreenState(currentScreen, MenuScreenState.FocusedInstant);
            }
            else
            {
                setScreenState(currentScreen, MenuScreenState.Transition);
                currentScreen = _screen;
                setScreenState(currentScreen, MenuScreenState.Transition);
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// A different animation already playing blocks a normal transition, while an instant one logs
    /// an assertion error and goes ahead by skipping to its end. Replaying the same animation is
    /// allowed. Instant moves leave currentAnim null because there is no end to wait for.
    /// </summary>
    private bool play(AnimationGroup _anim, bool reverse, bool _instant)
    {
        if (currentAnim != null && currentAnim != _anim)
        {
            DebugExt.AssertError(!_instant, "asking to teleport to '{1}' while already playing '{0}', may lead to unexpected state...", currentAnim, _anim);
            if (!_instant)
            {
                return false;
            }
        }
        
        _anim.play(reverse: reverse, skipToEnd: _instant);
        currentAnim = _instant ? null : _anim;
        return true;
    }
}

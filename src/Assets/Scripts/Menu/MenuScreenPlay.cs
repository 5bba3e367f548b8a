/*
 * Runs the level-select screen: it starts levels, plays cinematics and shows a letter overlay.
 * Each launch runs as a coroutine that clears MenuManager.allowInput, hides the level list, runs
 * animHideAll and animOpenPanels around the scene work, then turns input back on. On a profile
 * that has not seen the intro, the intro cinematic plays first and the level follows without
 * hiding the list a second time. The letter overlay is a small state machine over letterVisible
 * and letterInTransition, and both flags block this screen's input while either is set.
 */
using System.Collections;
using UnityEngine;

public class MenuScreenPlay : MenuScreen
{
    public SimpleScreenButton buttonBack;

    public MenuLevelList levelList;
    public AnimationGroupWithDelay animHideAll;
    public AnimationGroupWithDelay animOpenPanels;
    public GameObject letterRoot;
    public UILabel letterContent;
    public string[] letterKeys;
    public AnimationGroupWithDelay animShowLetter;
    public float delayAfterIntro = 0.5f;

    /// <summary>
    /// letterVisible is set once the letter text is filled in and cleared only when hiding ends,
    /// while letterInTransition spans each open or close animation so the two coroutines never
    /// overlap.
    /// </summary>
    private bool letterVisible;
    private bool letterInTransition;
    private MenuChapter letterChapter;

    /// <summary>
    /// Combines screen focus, the global menu gate and the letter state, and Update uses it both to
    /// skip base.Update and to disable the back button.
    /// </summary>
    public bool allowInput
    {
        get
        {
            if (!focused) return false;
            if (!MenuManager.allowInput) return false;
            if (letterVisible || letterInTransition) return false;
            return true;
        }
    }

    protected void Awake()
    {
        initLetter();
    }

    protected override void Update()
    {
        // Runs before the input gate, because allowInput is false while the letter is visible and
        // the close check must still be reached.
        updateLetter();
        buttonBack.button.enabled = allowInput;

        if (!allowInput) return;
        base.Update();

        if (buttonBack.isClicked)
        {
            Manager.mainMenu.goToScreen(MainMenuScreen.Main);
            return;
        }
    }

    public void playLevel(int _iChapter, int _iLevel)
    {
        StartCoroutine(playLevelCoroutine(_iChapter, _iLevel));
    }

    private IEnumerator playLevelCoroutine(int _iChapter, int _iLevel)
    {
        MenuManager.allowInput = false;
        BtmMain main = BtmMain.Instance;
        // With no BtmMain instance, no level loads: only the hide and open animations play, then
        // input returns.
        if (!main)
        {
            Debug.Log("play level " + _iLevel);
            levelList.hide(false);
            yield return animHideAll.playAndWait();
            yield return animOpenPanels.playAndWait();
            MenuManager.allowInput = true;
            yield break;
        }

        if (!BtmGameProfile.current.introViewed)
        {
            BtmLevelChapter introChapter = MetaGame.table.introCinematic;
            yield return StartCoroutine(playCinematicSequence(introChapter.cinematicScene, false));
            yield return waitForSeconds(delayAfterIntro);
            // Passes false for _hideAll because playCinematicSequence has already hidden the list
            // and played animHideAll.
            yield return StartCoroutine(playLevelSequence(_iChapter, _iLevel, false));
        }
        else
        {
            yield return StartCoroutine(playLevelSequence(_iChapter, _iLevel));
        }
        MenuManager.allowInput = true;
    }

    public void playCinematic(LoadableScene _cinematicScene)
    {
        StartCoroutine(playCinematicCoroutine(_cinematicScene));
    }

    private IEnumerator playCinematicCoroutine(LoadableScene _cinematicScene)
    {
        MenuManager.allowInput = false;
        yield return StartCoroutine(playCinematicSequence(_cinematicScene));
        yield return waitForSeconds(delayAfterIntro);
        levelList.show();
        yield return animHideAll.playAndWait(true);
        MenuManager.allowInput = true;
    }

    private IEnumerator playCinematicSequence(LoadableScene _cinematicScene, bool _resumeBackgroundMusicWhenDone = true)
    {
        _cinematicScene.load();
        levelList.hide(false);
        yield return animHideAll.playAndWait();
        yield return _cinematicScene.loading;
        _cinematicScene.activate();
        yield return animOpenPanels.playAndWait();

        var cinematic = _cinematicScene.root.getRegisteredObject<Cinematic>();
        bool interrupted = false;
        // Ends the wait early by the panel animation's length so the closing panels finish with
        // the cinematic, e.g. startTime 10, totalDuration 30 and length 2 give an end time of 38.
        float endTime = cinematic.startTime + cinematic.totalDuration - animOpenPanels.length;
        while (Time.time < endTime)
        {
            // Escape, Start, Back or B skips the rest, but interrupt is only called after the
            // panels have closed.
            if (Input.GetKeyUp(KeyCode.Escape)
                || Manager.action.isPressed(XboxInput.ButtonStart)
                || Manager.action.isPressed(XboxInput.ButtonBack)
                || Manager.action.isPressed(XboxInput.ButtonB))
            {
                interrupted = true;
                break;
            }
            yield return null;
        }
        yield return animOpenPanels.playAndWait(true);
        if (interrupted) cinematic.interrupt();
        // The intro path passes false, so the menu music is not resumed right before the level
        // starts.
        if (_resumeBackgroundMusicWhenDone) Manager.mainMenu.resumeBackgroundMusic();
        // The intro and credits checks compare scene objects by reference, not by value.
        if (ReferenceEquals(_cinematicScene, MetaGame.table.introCinematic.cinematicScene))
        {
            BtmGameProfile.current.introViewed = true;
            BtmGameProfile.current.checkUnlock(false);
        }
        if (ReferenceEquals(_cinematicScene, MetaGame.table.creditsCinematic.cinematicScene))
        {
            BtmGameSave.achievements.watchTheCredits.achieve();
        }
    }

    private IEnumerator playLevelSequence(int _iChapter, int _iLevel, bool _hideAll = true)
    {
        // Parallel
        BtmMain main = BtmMain.Instance;
        main.onStartStartSequence();
        main.LevelFadeIn(true);

        if (_hideAll)
        {
            levelList.hide(false);
            yield return animHideAll.playAndWait();
        }
        // The level is loaded after the hide animation, and the panels open 0.1 seconds later.
        main.PlayLevel(_iChapter, _iLevel);

        // Cutscene done, fade out fade piece (before the animation finished)
        yield return waitForSeconds(0.1f);
        yield return animOpenPanels.playAndWait();

        main.LevelFadeOut(false);
        main.LevelStartSequenceShowTitle();
        main.onEndStartSequence();
        // The main menu is unloaded last, after the start sequence has been closed.
        main.unloadMainMenu();
    }

    private void initLetter()
    {
        animShowLetter.goToStart();
        letterRoot.SetActive(false);
    }

    private void updateLetter()
    {
        if (letterVisible && !letterInTransition && Manager.menu.isJustUp) hideLetter();
    }

    public void showLetter(
        int _iLetter,
        MenuChapter _letterChapter
        )
    {
        Debug.Assert(!letterInTransition);
        StartCoroutine(showLetterCoroutine(_iLetter, _letterChapter));
    }

    private IEnumerator showLetterCoroutine(
        int _iLetter,
        MenuChapter _letterChapter
        )
    {
        letterInTransition = true;
        letterChapter = _letterChapter;
        // The chapter's open animation finishes before any letter content is shown.
        yield return letterChapter.openLetter();

        letterVisible = true;
        // _iLetter indexes letterKeys directly, so a value outside the array throws.
        letterContent.text = Localization.instance.Get(letterKeys[_iLetter]);
        letterRoot.SetActive(true);

        // Waits one frame after letterRoot is activated, then plays the show animation.
        yield return null;

        yield return animShowLetter.playAndWait();
        letterInTransition = false;
    }

    private void hideLetter()
    {
        Debug.Assert(!letterInTransition);
        StartCoroutine(hideLetterCoroutine());
    }

    private IEnumerator hideLetterCoroutine()
    {
        letterInTransition = true;

        // The Unity object check skips closeLetter when no chapter is set or it has been
        // destroyed.
        if (letterChapter) letterChapter.closeLetter();

        yield return StartCoroutine(animShowLetter.playReversedCoroutine());

        // Resets the animation to its start after the reversed play, the same state initLetter
        // sets in Awake, so the next show plays from the beginning.
        animShowLetter.goToStart();
        letterRoot.SetActive(false);
        letterVisible = false;
        letterInTransition = false;
    }
}

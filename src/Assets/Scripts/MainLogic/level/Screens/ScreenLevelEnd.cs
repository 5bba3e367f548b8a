/*
 * Drives the end-of-level results screen. The static init call copies the rewards from the level
 * info and inventory into a shared LevelEndData before the screen object wakes. Start then runs a
 * coroutine that picks music, plays the reward animations for a Big Mama, bonus or normal level,
 * shows the buttons and queues picture popups. Before each reward animation it stores a feedback
 * in the static feedbackMemoryBlock, which animation events read through
 * ScreenLevelEndAnimationBridge. The retry, main menu and next buttons hand control back to
 * BtmMain through coroutines that load the next state while the page hides.
 */
using System;
using System.Collections;
using UnityEngine;

public class ScreenLevelEnd : BaseMonoBehaviour
{
	/// <summary>
	/// Snapshot of what the finished level awarded. Exactly one of Big Mama, bonus or normal
	/// applies, and normal means neither flag is set.
	/// </summary>
	[Serializable]
	private class LevelEndData
	{
		public bool isBigMamaLevel = false;
		[DependsOnNot("isBigMamaLevel")] public bool isBonusLevel = false;

		/// <summary>
		/// The attribute names the private isNormalLevel property by string, so a rename of that
		/// property must be matched here.
		/// </summary>
		[DependsOn("isNormalLevel")] public bool unlockMemoryBlock1 = false;
		[DependsOn("isNormalLevel")] public bool unlockMemoryBlock2 = false;
		[DependsOn("isNormalLevel")] public bool unlockMemoryBlock3 = false;
		[DependsOn("isNormalLevel")] public bool unlockMemoryBar = false;
		[DependsOn("isNormalLevel")] public bool unlockBarChallenge = false;
		[DependsOn("isBonusLevel")] public bool unlockBonusBlock = false;

		public bool nextIsBonusLevel = false;

		/// <summary>
		/// -1 means no picture was unlocked; any other value is the picture index handed to the
		/// popup.
		/// </summary>
		public int mayaPictureUnlocked = -1;
		public int robotPictureUnlocked = -1;

        private bool isNormalLevel { get { return !isBigMamaLevel && !isBonusLevel; } }
	}

	public SimpleScreenButton buttonRetry;
	public SimpleScreenButton buttonMainMenu;
	public SimpleScreenButton buttonNext;

    public UILabel levelTitle;
    public GameObject[] normalLevelDisabledObjects;
    public GameObject[] bonusLevelDisabledObjects;

	public AnimationNode animHideAll;
	public AnimationGroupWithDelay animClosePanels;
	public AnimationGroupWithDelay animShowPage;

	public AnimationGroupWithDelay animMemoryBlock1;
	public AnimationGroupWithDelay animMemoryBlock1Missing;
	public AnimationGroupWithDelay animMemoryBlock2;
	public AnimationGroupWithDelay animMemoryBlock2Missing;
	public AnimationGroupWithDelay animMemoryBlock3;
	public AnimationGroupWithDelay animMemoryBlock3Missing;
	public AnimationGroupWithDelay animMemoryBar;
	public AnimationGroupWithDelay animBonusBlock;
	public AnimationGroupWithDelay animBonusBlockMissing;
	public AnimationGroupWithDelay animBigMama1;
	public AnimationGroupWithDelay animBigMama2;
	public AnimationGroupWithDelay animBigMama3;
	public AnimationGroupWithDelay animLevelComplete;
	public AnimationGroupWithDelay animBarChallengeComplete;

	public AnimationGroupWithDelay animShowButtons;

	public AnimationGroupWithDelay animHidePage;
	public AnimationGroupWithDelay animOpenPanels;

    /// <summary>
    /// Shared between the static init and the instance, so init must run before Start; while it is
    /// null, playLevelEndSequence throws on its first read.
    /// </summary>
    private static LevelEndData data = null;

    public FeedbackOneshot[] feedbackMemoryBlockLevels;
    public FeedbackOneshot[] feedbackBigMamaEyesLevels;
    public FeedbackOneshot feedbackBigMamaAllEyes = null;
    public FeedbackOneshot feedbackMemoryBlockMissing = null;
    public FeedbackOneshot feedbackBonusBlock = null;
    public FeedbackOneshot feedbackBonusBlockMissing = null;
    /// <summary>
    /// Static so ScreenLevelEndAnimationBridge can read it from animation events; the sequence sets
    /// it just before each animation that fires the event.
    /// </summary>
    public static FeedbackOneshot feedbackMemoryBlock = null;
	public PicturePopup mayaPicturePopup;
	public float mayaPicturePopupDelay;
	public PicturePopup robotPicturePopup;

    public AudioNodes BackgroundMusicsItem0;
    public AudioNodes BackgroundMusicsItem1;
    public AudioNodes BackgroundMusicsItem2;
    public AudioNodes BackgroundMusicsItemAll;

    /// <summary>
    /// For Big Mama chapters only nextIsBonusLevel and unlockBarChallenge are set; isBonusLevel,
    /// the block flags and both picture indices keep their defaults.
    /// </summary>
    public static void init(LevelInfo _levelInfo, BtmAlimentaryStack _inventory)
	{
		data = new LevelEndData();
		data.isBigMamaLevel = _levelInfo.chapterSave.isBigMamaChapter;

		if (data.isBigMamaLevel)
        {
            // Both flags are forced: nextIsBonusLevel routes the Next button to the main menu, and
            // unlockBarChallenge also makes the sequence play animBarChallengeComplete.
            data.nextIsBonusLevel = true;
            data.unlockBarChallenge = true; // to force enabling the next button
		}
		else
		{
            data.isBonusLevel = _levelInfo.isBonusLevel;

			if (_levelInfo.isBonusLevel)
			{
				data.unlockBonusBlock = _inventory.HasBonusKey();
                // On a bonus level the bar challenge counts as done only when the bonus key was
                // collected.
                data.unlockBarChallenge = data.unlockBonusBlock;
			}
			else
			{
				data.unlockMemoryBlock1 = _inventory.GetMemoryBlock(0);
				data.unlockMemoryBlock2 = _inventory.GetMemoryBlock(1);
				data.unlockMemoryBlock3 = _inventory.GetMemoryBlock(2);
				// Blocks are read by index 0 to 2; the bar comes from HasAllMemoryBlocks, and the
				// challenge follows the bar.
				data.unlockMemoryBar = _inventory.HasAllMemoryBlocks();
				data.unlockBarChallenge = data.unlockMemoryBar;
			}

			data.nextIsBonusLevel = _levelInfo.nextIsBonusLevel;

			// Only the first Maya picture unlocked this level is kept; an empty list gives -1.
			data.mayaPictureUnlocked = _levelInfo.mayaPicturesUnlocked.Count > 0 ?
                _levelInfo.mayaPicturesUnlocked[0] : -1;
			data.robotPictureUnlocked = _levelInfo.robotPictureUnlocked;
		}
	}

    public void unload()
    {
        // Destroys the whole root hierarchy, not just this object, and clears the global reference
        // so nothing calls into the destroyed screen.
        Destroy(transform.root.gameObject);
        Manager.levelEnd = null;
    }

	protected void Awake()
	{
        Manager.levelEnd = this; // our prefab handler is not yet the one who's running
		buttonRetry.button.onClick += onButtonRetry;
		buttonMainMenu.button.onClick += onButtonMainMenu;
		buttonNext.button.onClick += onButtonNext;
		// The event is static, so the handler is removed in OnDestroy. MainMenu.Awake raises it,
		// which unloads this screen.
		BtmMain.onEnterMainMenu += onEnterMainMenu;
	}

	protected void OnDestroy()
	{
		BtmMain.onEnterMainMenu -= onEnterMainMenu;
	}

	/// <summary>
	/// Turned off for the reward sequence and after any click, then turned on again just before
	/// animShowButtons plays.
	/// </summary>
	private void enableButtons(bool _enabled)
	{
		buttonRetry.enabled = _enabled;
		buttonMainMenu.enabled = _enabled;
		buttonNext.enabled = _enabled;
	}

	protected void Start()
	{
		StartCoroutine(playLevelEndSequence());
	}

	/// <summary>
	/// Runs once from Start. Music is chosen from data before any animation plays, and the buttons
	/// stay off until the level-complete and optional bar-challenge animations finish.
	/// </summary>
	private IEnumerator playLevelEndSequence()
	{
        if (BtmMain.Instance)
        {
            levelTitle.text = BtmMain.Instance.GetLevelTitle();
            BtmMain.Instance.onStartEndSequence(); // Stop boss
        }

        playBackgroundMusic();
		enableButtons(false);

        // Bonus and normal levels each hide their own list of objects. Big Mama levels use the
        // normal list because isBonusLevel stays false for them.
        if (data.isBonusLevel)
        {
            foreach (GameObject go in bonusLevelDisabledObjects)
            {
                go.SetActive(false);
            }
        }
        else
        {
            foreach (GameObject go in normalLevelDisabledObjects)
            {
                go.SetActive(false);
            }
        }

		// Both are reset to their start pose, so the page stays hidden until animShowPage plays
		// after the panels close.
		animHideAll.goToStart();
		animShowPage.goToStart();

		yield return animClosePanels.playAndWait();

		yield return animShowPage.playAndWait();

		// The three eye animations play one after another, each with its level's feedback. After a
		// short pause, 3 and 2 restart and the sequence waits on 1 while the all-eyes feedback is
		// current.
		if (data.isBigMamaLevel)
		{
            feedbackMemoryBlock = feedbackBigMamaEyesLevels[0];
			yield return animBigMama1.playAndWait();
            feedbackMemoryBlock = feedbackBigMamaEyesLevels[1];
			yield return animBigMama2.playAndWait();
            feedbackMemoryBlock = feedbackBigMamaEyesLevels[2];
			yield return animBigMama3.playAndWait();
			yield return waitForSeconds(.1f);
            feedbackMemoryBlock = feedbackBigMamaAllEyes;
			animBigMama3.stop();
			animBigMama3.play();
			animBigMama2.play();
			yield return animBigMama1.playAndWait();
		}
		else if (data.isBonusLevel)
		{
			if (data.unlockBonusBlock)
			{
                feedbackMemoryBlock = feedbackBonusBlock;
                yield return animBonusBlock.playAndWait();
			}
			else
			{
                feedbackMemoryBlock = feedbackBonusBlockMissing;
                yield return animBonusBlockMissing.playAndWait();
			}
		}
		else
		{
            // rewardLevel counts the blocks found so far, so feedback escalates with each found
            // block whatever its slot; e.g. finding blocks 2 and 3 uses levels 0 and 1. Block 3
            // does not advance it because nothing follows.
            int rewardLevel = 0;

			if (data.unlockMemoryBlock1)
			{
                feedbackMemoryBlock = feedbackMemoryBlockLevels[rewardLevel]; rewardLevel++;
				yield return animMemoryBlock1.playAndWait();
			}
			else
			{
                feedbackMemoryBlock = feedbackMemoryBlockMissing;
                yield return animMemoryBlock1Missing.playAndWait();
			}

			if (data.unlockMemoryBlock2)
			{
                feedbackMemoryBlock = feedbackMemoryBlockLevels[rewardLevel]; rewardLevel++;
				yield return animMemoryBlock2.playAndWait();
			}
			else
			{
                feedbackMemoryBlock = feedbackMemoryBlockMissing;
                yield return animMemoryBlock2Missing.playAndWait();
			}

			if (data.unlockMemoryBlock3)
			{
                feedbackMemoryBlock = feedbackMemoryBlockLevels[rewardLevel];
				yield return animMemoryBlock3.playAndWait();
			}
			else
			{
                feedbackMemoryBlock = feedbackMemoryBlockMissing;
                yield return animMemoryBlock3Missing.playAndWait();
			}

			if (data.unlockMemoryBar)
			{
				yield return animMemoryBar.playAndWait();
			}
		}

		yield return animLevelComplete.playAndWait();

        if (data.unlockBarChallenge)
        {
            yield return animBarChallengeComplete.playAndWait();
        }

		enableButtons(true);
		yield return animShowButtons.playAndWait();

        if (BtmMain.Instance)
        {
            BtmMain.Instance.onEndEndSequence();
        }

		// Popups run in their own coroutine, so this sequence can end while they wait.
		if (data.mayaPictureUnlocked != -1 || data.robotPictureUnlocked != -1)
		{
			StartCoroutine(picturesUnlockedNotificationCoroutine());
		}
	}

	private bool ingameMenuVisible
	{
		get
		{
			return BtmMain.Instance ? BtmMain.Instance.ingameMenuScene.loaded : false;
		}
	}

	/// <summary>
	/// Shows the Maya popup first. When a robot picture is also pending, it waits until that popup
	/// closes and the in-game menu is not shown, then waits mayaPicturePopupDelay before the robot
	/// popup.
	/// </summary>
	private IEnumerator picturesUnlockedNotificationCoroutine()
	{
		if (data.mayaPictureUnlocked != -1)
		{
			Debug.Log("unlocked Maya picture " + data.mayaPictureUnlocked);
			mayaPicturePopup.onUnlockPicture(data.mayaPictureUnlocked);

			if (data.robotPictureUnlocked != -1)
			{
				while (mayaPicturePopup.visible || ingameMenuVisible)
				{
					yield return null;
				}

				yield return waitForSeconds(mayaPicturePopupDelay);
			}
		}

		if (data.robotPictureUnlocked != -1)
		{
			Debug.Log("unlocked robot picture " + data.robotPictureUnlocked);
			robotPicturePopup.onUnlockPicture(data.robotPictureUnlocked);
		}
	}

    /// <summary>
    /// Picks a track by how many memory blocks were found: 0 gives Item0, 1 gives Item1, 2 gives
    /// Item2, and 3 or a collected bonus block gives ItemAll. Big Mama levels and bonus levels
    /// without the key therefore play Item0.
    /// </summary>
    void playBackgroundMusic()
    {
        AudioNodes currentAudioNodes = BackgroundMusicsItem0;

        if (data.unlockBonusBlock)
        {
            currentAudioNodes = BackgroundMusicsItemAll;
        }
        else
        {
            int times = 0;
            if (data.unlockMemoryBlock1)
            {
                times++;
            }
            if (data.unlockMemoryBlock2)
            {
                times++;
            }
            if (data.unlockMemoryBlock3)
            {
                times++;
            }

            switch (times)
            {
                case 1:
                    currentAudioNodes = BackgroundMusicsItem1;
                    break;
                case 2:
                    currentAudioNodes = BackgroundMusicsItem2;
                    break;
                case 3:
                    currentAudioNodes = BackgroundMusicsItemAll;
                    break;
            }
        }

        Manager.audio.MusicPlayer.PlayTrack(currentAudioNodes, true);
    }

    /// <summary>
    /// Without a BtmMain instance only the panel animation plays and nothing is reloaded.
    /// </summary>
    private void onButtonRetry()
    {
        enableButtons(false);

        if (BtmMain.Instance)
        {
            StartCoroutine(onButtonRetryCoroutine());
        }
        else
        {
            Debug.Log("onButtonRetry");
            animOpenPanels.play();
        }
    }

    /// <summary>
    /// The reload starts before the page hides. The hide and panel-open animations run together,
    /// and the fade-out, title and unload follow only once both finish.
    /// </summary>
    private IEnumerator onButtonRetryCoroutine()
    {
        BtmMain.Instance.onStartStartSequence(); // Normal boss OnStart
        BtmMain.Instance.ReloadLevel(BtmLevel.LevelMode.Play);
        yield return StartCoroutine(waitForSimultaneous(animHidePage.playCoroutine(), //level end close page
                                                        animOpenPanels.playCoroutine() )); //level end open panels

        BtmMain.Instance.LevelFadeOut();
        BtmMain.Instance.LevelStartSequenceShowTitle();
        BtmMain.Instance.unloadLevelEndMenu();
        BtmMain.Instance.onEndStartSequence(); // Normal boss OnEnd
    }

    private void onButtonMainMenu()
    {
        enableButtons(false);

        if (BtmMain.Instance)
        {
            StartCoroutine(onButtonMainMenuCoroutine());
        }
        else
        {
            Debug.Log("onButtonMainMenu");
        }
    }

    private IEnumerator onButtonMainMenuCoroutine()
    {
    	// Preloading starts first so loading overlaps the hide animation; the main menu is
    	// activated only after both finish.
    	Coroutine loading = BtmMain.Instance.preloadMainMenu(MainMenuScreen.Play, true);
		yield return animHidePage.playAndWait();
		yield return loading;
		BtmMain.Instance.activateMainMenu();
    }

    /// <summary>
    /// Raised from MainMenu.Awake, so entering the main menu by any path removes this screen.
    /// </summary>
    private void onEnterMainMenu()
    {
        BtmMain.Instance.unloadLevelEndMenu();
    }

    /// <summary>
    /// Checked in order: an open in-game menu is toggled instead of advancing, a following bonus
    /// level sends the player to the main menu, and otherwise the next chapter level loads.
    /// </summary>
    private void onButtonNext()
    {
        if (ingameMenuVisible)
        {
            BtmMain.Instance.toggleIngameMenu();
        }
        else if (data.nextIsBonusLevel)
        {
            onButtonMainMenu();
        }
        else
        {
            enableButtons(false);

            if (BtmMain.Instance)
            {
                StartCoroutine(onButtonNextCoroutine());
            }
            else
            {
                Debug.Log("onButtonNext");
                animOpenPanels.play();
            }
        }
    }

    /// <summary>
    /// Same order as the retry coroutine, but it loads the next chapter level instead of reloading.
    /// </summary>
    private IEnumerator onButtonNextCoroutine()
    {
        BtmMain.Instance.onStartStartSequence(); // Normal boss OnStart
        BtmMain.Instance.LoadNextChapterLevel();
        yield return StartCoroutine(waitForSimultaneous(
                                    animHidePage.playCoroutine(), //level end close page
                                    animOpenPanels.playCoroutine()));//level end open panels

        BtmMain.Instance.LevelFadeOut();
        BtmMain.Instance.LevelStartSequenceShowTitle();
        BtmMain.Instance.unloadLevelEndMenu();
        BtmMain.Instance.onEndStartSequence(); // Normal boss OnEnd
    }
}

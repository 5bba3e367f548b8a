using UnityEngine;

/// <summary>
/// A chapter of the play screen's list (made from a prefab of the chapter table): a game chapter's level buttons, or the
/// one button of a cinematic or a letter. Its buttons work while the chapter is unlocked and the screen takes input.
/// </summary>
public class MenuChapter : BaseMonoBehaviour
{
    public SimpleScreenButton[] buttons;
    public GameObject[] lockedObjects;
    public GameObject[] unlockedObjects;
    public AnimationGroupWithDelay animLetter;

    private MenuScreenPlay screen;
    private BtmLevelChapter chapter;
    private int iChapter;
    private int iLetter;

    /// <summary>The chapter _iChapter of the chapter table; _iLetter is its index among the letters.</summary>
    public void init(MenuScreenPlay _screen, int _iChapter, int _iLetter, ChapterState _state)
    {
        screen = _screen;
        iChapter = _iChapter;
        iLetter = _iLetter;
        chapter = MetaGame.table.Chapters[_iChapter];

        bool unlocked = _state == ChapterState.Unlocked || _state == ChapterState.Repaired;
        foreach (GameObject obj in lockedObjects) obj.SetActive(!unlocked);
        foreach (GameObject obj in unlockedObjects) obj.SetActive(unlocked);
        foreach (SimpleScreenButton button in buttons) button.enabled = unlocked;
        if (animLetter) animLetter.goToStart();
    }

    protected void Update()
    {
        if (!screen.allowInput) return;

        for (int i = 0; i < buttons.Length; ++i)
        {
            if (buttons[i].isClicked)
            {
                onButtonClicked(i);
                return;
            }
        }
    }

    private void onButtonClicked(int _iButton)
    {
        switch (chapter.type)
        {
            case ChapterType.Game:
                screen.playLevel(iChapter, _iButton);
                break;

            case ChapterType.Cinematic:
                screen.playCinematic(chapter.cinematicScene);
                break;

            case ChapterType.Letter:
                screen.showLetter(iLetter, this);
                break;
        }
    }

    /// <summary>The letter opens; wait for the returned instruction.</summary>
    public YieldInstruction openLetter()
    {
        return animLetter.playAndWait();
    }

    public void closeLetter()
    {
        animLetter.play(reverse: true);
    }
}

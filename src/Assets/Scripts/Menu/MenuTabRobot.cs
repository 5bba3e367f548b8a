using UnityEngine;

/// <summary>
/// The gallery's robots: a page per robot chapter (a MenuPageRobot), showing the chapter locked, unlocked or its robot
/// repaired, and its memory blocks.
/// </summary>
public class MenuTabRobot : BaseMenuTab
{
    /// <summary>The robot whose page opens first (set by the picture pop-up), for one opening of the screen.</summary>
    public static int startPage;

    protected override int firstPage
    {
        get { return startPage; }
    }

    public override void onScreenAwake(MenuScreenGallery _screen)
    {
        base.onScreenAwake(_screen);
        startPage = 0;
    }

    protected override void setupPage(int _iPage)
    {
        pages[_iPage].GetComponent<MenuPageRobot>().setup(getRobotChapter(_iPage));
    }

    /// <summary>The save of the _iRobot-th robot chapter of the chapter table.</summary>
    private static ChapterSave getRobotChapter(int _iRobot)
    {
        foreach (BtmLevelChapter chapter in MetaGame.table.Chapters)
        {
            ChapterSave save = BtmGameProfile.current.getChapter(chapter.id);
            if (!save.isRobotChapter) continue;
            if (_iRobot == 0) return save;
            --_iRobot;
        }
        return null;
    }
}

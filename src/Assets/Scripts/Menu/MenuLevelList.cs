using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The chapters of the play screen, one after the other, as the profile has them: a hidden chapter is left out, a game
/// chapter shows its broken robot (its solved robot once repaired), a cinematic or a letter its place on the timeline.
/// </summary>
public class MenuLevelList : BaseMonoBehaviour
{
    public MenuScreenPlay screen;
    public Transform chapterRoot;
    public Vector3 chapterSpacing = new Vector3(160f, 0f, 0f);
    public AnimationGroup animShow;

    private readonly List<MenuChapter> chapters = new List<MenuChapter>();

    protected void Start()
    {
        build();
        animShow.goToEnd();
    }

    /// <summary>The chapters again (the profile may have changed), and the list appears.</summary>
    public void show()
    {
        build();
        animShow.play(reverse: false);
    }

    public void hide(bool _instant)
    {
        animShow.play(reverse: true, skipToEnd: _instant);
    }

    private void build()
    {
        foreach (MenuChapter item in chapters) Destroy(item.gameObject);
        chapters.Clear();

        BtmLevelChapter[] table = MetaGame.table.Chapters;
        int iLetter = 0;
        for (int i = 0; i < table.Length; ++i)
        {
            BtmLevelChapter chapter = table[i];
            ChapterSave save = BtmGameProfile.current.getChapter(chapter.id);
            int letterIndex = iLetter;
            if (chapter.isLetter) ++iLetter;
            if (save.state == ChapterState.Hidden) continue;

            MenuChapter prefab = !chapter.isGame ? chapter.timelinePrefab
                                 : save.state == ChapterState.Repaired ? chapter.solvedRobotPrefab
                                 : chapter.brokenRobotPrefab;
            var item = (MenuChapter) Instantiate(prefab);
            item.transform.parent = chapterRoot;
            item.transform.localPosition = chapterSpacing*chapters.Count;
            item.init(screen, i, letterIndex, save.state);
            chapters.Add(item);
        }
    }
}

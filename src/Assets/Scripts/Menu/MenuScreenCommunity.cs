/*
 * Community screen. The back button returns to the main menu. When showGUI is set and the screen
 * is focused, an immediate-mode GUI window lists community levels found on disk or, on a debug
 * page, every packaged level. Play, Edit and New level ask BtmMain to load or create the level,
 * and then the main menu is unloaded. Both pages share one name filter but keep separate scroll
 * positions, which are passed by ref to the common list drawer.
 */
using System;
using System.IO;
using UnityEngine;

public class MenuScreenCommunity : MenuScreen
{
    public SimpleScreenButton buttonBack;
    public bool showGUI;

    private enum Page
    {
        Community,
        DebugAllLevels,
    }

    /// <summary>
    /// The page count and pageTitles follow the order of the Page enum, so a new page needs a title
    /// at the same index.
    /// </summary>
    private static readonly int pageCount = Enum.GetValues(typeof(Page)).Length;
    private static readonly string[] pageTitles = new[] {"Community Levels", "All Levels (DEBUG)"};

    private string newLevelName = "unnamed";
    private Page page = Page.Community;

    private Rect menu;
    private Vector2 communityScroll;
    public Color debugAllLevelsColor = Color.red;
    private Vector2 debugAllLevelsScroll;
    private string levelNameFilter = string.Empty;
    private LevelsTableList levelTableList;

    protected void Awake()
    {
        initButton(buttonBack);
    }

    protected void Update()
    {
        if (!focused) return;
        base.Update();

        if (buttonBack.isClicked)
        {
            Manager.mainMenu.goToScreen(MainMenuScreen.Main);
            return;
        }
    }

    protected void OnGUI()
    {
        if (!showGUI) return;
        if (!focused) return;
        drawLevelPages();
    }

    private void onPlayLevel(
        BtmLevel.LevelType _type,
        string level
        )
    {
        BtmMain.Instance.LoadLevel(level, BtmLevel.LevelMode.Play, _type, false);
        BtmMain.Instance.unloadMainMenu();
    }

    private void onEditLevel(
        BtmLevel.LevelType _type,
        string level
        )
    {
        BtmMain.Instance.LoadLevel(level, BtmLevel.LevelMode.Edit, _type, false);
        BtmMain.Instance.unloadMainMenu();
    }

    private void onNewLevel()
    {
        BtmMain.Instance.CreateNewLevel(BtmLevel.LevelType.Community, newLevelName);
        BtmMain.Instance.unloadMainMenu();
    }

    private void drawLevelPages()
    {
        // Narrow screens get a thinner border. At 800 pixels wide the ratio is 0.05, so the window
        // starts at x 40 and is 720 wide. At 1920 the ratio is 0.2, giving x 384 and width 1152.
        float borderRatio = Screen.width < 1024 ? 0.05f : 0.2f;
        float menuRatio = 1 - borderRatio*2;
        menu.x = Screen.width*borderRatio;
        menu.y = Screen.height*borderRatio;
        menu.width = Screen.width*menuRatio;
        menu.height = Screen.height*menuRatio;
        int iPage = (int) page;

        GUILayout.BeginArea(menu, pageTitles[iPage], GUI.skin.window);
        switch (page)
        {
            case Page.Community: drawCommunity(); break;
            case Page.DebugAllLevels: drawDebugAllLevels(); break;
            default: throw new ArgumentOutOfRangeException();
        }
        // The button shows the next page's title and wraps around: with two pages, page 1 leads
        // back to page 0.
        int iNextPage = iPage < pageCount - 1 ? iPage + 1 : 0;
        if (GUILayout.Button(pageTitles[iNextPage])) page = (Page) iNextPage;
        GUILayout.EndArea();
    }

    private void drawCommunity()
    {
        // Community
        GUILayout.BeginHorizontal();
        GUILayout.Space(50);
        GUILayout.BeginVertical();
        {
            // The directory is read again on every OnGUI call, so new level files appear without a
            // refresh.
            var levelDir = new DirectoryInfo(BtmLevelFactory.CommunityLevelsPath);
            if (levelDir.Exists)
            {
                FileInfo[] files = levelDir.GetFiles("*.txt");
                if (files.Length > 0)
                {
                    string[] names = Array.ConvertAll(files, f => f.Name.removeExtension());
                    drawLevelList(names, BtmLevel.LevelType.Community, ref communityScroll);
                }
                else
                {
                    GUILayout.Label("No community level found.");
                }
            }
            else
            {
                // The missing directory is created here, and the list is drawn from the next GUI
                // pass once the directory exists.
                GUILayout.Label("Directory not found: " + levelDir.FullName + ". Creating.");
                levelDir.Create();
            }

            GUILayout.FlexibleSpace();
            GUILayout.BeginHorizontal();
            {
                // The typed text persists across frames and becomes the name that onNewLevel
                // passes to CreateNewLevel.
                newLevelName = GUILayout.TextField(newLevelName);
                if (GUILayout.Button("New level", GUILayout.Width(150))) onNewLevel();
            }
            GUILayout.EndHorizontal();
        }
        GUILayout.EndVertical();
        GUILayout.Space(50);
        GUILayout.EndHorizontal();
    }

    private void drawDebugAllLevels()
    {
        GUILayout.BeginHorizontal();
        GUILayout.Space(50);
        GUILayout.BeginVertical();
        {
            // Resource hack!
            if (!levelTableList)
                levelTableList = Resources.Load("levelsTable/levelsListHelper") as LevelsTableList;

            // All levels
            GUIExt.BeginColor(debugAllLevelsColor);
            drawLevelList(levelTableList.levelNames, BtmLevel.LevelType.GamePackage, ref debugAllLevelsScroll);
            GUIExt.EndColor();
        }
        GUILayout.EndVertical();
        GUILayout.Space(50);
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        {
            if (GUILayout.Button("Unlock ALL LEVELS")) BtmGameProfile.current.unlockAll_cheat();
            if (GUILayout.Button("Reinit Profile")) BtmGameSave.clearCurrentProfile();
        }
        GUILayout.EndHorizontal();
        GUILayout.FlexibleSpace();
    }

    private void drawLevelList(string[] levels, BtmLevel.LevelType _type, ref Vector2 _scroll)
    {
        levelNameFilter = GUILayout.TextField(levelNameFilter);
        // Every space-separated word must appear in the name, ignoring case. An empty filter
        // splits into one empty word, which IndexOf finds at 0 in every name, so all levels show.
        // The filter "for 2" keeps "Forest_02" and drops "Forest_01".
        string[] words = levelNameFilter.Split(' ');
        levels =
            Array.FindAll(
                levels, l => Array.TrueForAll(words, w => l.IndexOf(w, System.StringComparison.OrdinalIgnoreCase) >= 0));

        _scroll = GUILayout.BeginScrollView(_scroll, GUILayout.ExpandHeight(true));
        foreach (string level in levels)
        {
            GUILayout.BeginHorizontal();
            {
                GUILayout.Label(level);
                if (GUILayout.Button("Play", GUILayout.Width(50))) onPlayLevel(_type, level);

                // Edit is offered only for community levels; packaged levels can only be played.
                if (_type == BtmLevel.LevelType.Community && GUILayout.Button("Edit", GUILayout.Width(50)))
                    onEditLevel(_type, level);
            }
            GUILayout.EndHorizontal();
        }
        GUILayout.EndScrollView();
    }
}

/*
 * Gallery screen with seven tabs. Each tab is a TabData that pairs a tab button with a BaseMenuTab
 * controller and select and hover animations. Awake wires the buttons into the tabs, hands the
 * screen to every controller, sets each tab to unfocused and then focuses startTab instantly. On
 * each focused frame it handles the back button and tab switching by shoulder input, hover or
 * click. It forwards previous and next page clicks to the current controller unless that
 * controller takes the input. Controllers are notified in OnDestroy.
 */
using System;
using UnityEngine;

public class MenuScreenGallery : MenuScreen
{
    public SimpleScreenButton buttonBack;
    public SimpleScreenButton buttonPrevPage;
    public SimpleScreenButton buttonNextPage;

    public ScreenButton buttonBlock;
    public ScreenButton buttonMaya;
    public ScreenButton buttonRobot;
    public ScreenButton buttonMusic;
    public ScreenButton buttonAchievement;
    public ScreenButton buttonOptions;
    public ScreenButton buttonHelp;

    public TabData tabBlock;
    public TabData tabMaya;
    public TabData tabRobot;
    public TabData tabMusic;
    public TabData tabAchievement;
    public TabData tabOptions;
    public TabData tabHelp;

    public FeedbackOneshot changePageFeedback;

    public UILabel pageNumber1;
    public UILabel pageNumber2;
    public string pageNumberFormat = "- {0} / {1} -";

    [Angle]
    public float pageNumberAngleRandom = 0.087266462599716f;

    private TabData[] tabs;

    private TabData currentTabData { get { return tabs[(int) currentTab]; } }
    private GalleryTab currentTab;
    /// <summary>
    /// This is static so it can be set before the screen wakes; Awake opens on this tab.
    /// </summary>
    public static GalleryTab startTab;

    private const GalleryTab minTab = GalleryTab.Block;
    private const GalleryTab maxTab = GalleryTab.Help;

    public MenuSprite iconNew;

    protected void Awake()
    {
        // Init tabs.
        tabBlock.button = buttonBlock;
        tabMaya.button = buttonMaya;
        tabRobot.button = buttonRobot;
        tabMusic.button = buttonMusic;
        tabAchievement.button = buttonAchievement;
        tabOptions.button = buttonOptions;
        tabHelp.button = buttonHelp;
        // The array order gives each tab's index. currentTabData and checkChangeTab read it as a
        // GalleryTab value, so it must match the enum order from Block to Help.
        tabs = new[] {tabBlock, tabMaya, tabRobot, tabMusic, tabAchievement, tabOptions, tabHelp};
        foreach (TabData tab in tabs) initButton(tab.button);

        // Init buttons.
        if (buttonBack) initButton(buttonBack);
        initButton(buttonPrevPage);
        initButton(buttonNextPage);

        for (int i = 0; i < tabs.Length; ++i)
        {
            TabData tab = tabs[i];
            // init unfocuses every tab instantly, so focusing startTab below starts from a known
            // state.
            tab.init(this);
        }

        currentTab = startTab;
        currentTabData.focus(true);
        initCurrentTab();
        updateIconNew();
    }

    protected void OnDestroy()
    {
        for (int i = 0; i < tabs.Length; ++i)
        {
            TabData tab = tabs[i];
            if (tab.controller) tab.controller.onScreenDestroy();
        }
    }

    protected override void Update()
    {
        if (!focused) return;
        base.Update();

        if (Manager.mainMenu && buttonBack && buttonBack.isClicked)
        {
            Manager.mainMenu.goToScreen(MainMenuScreen.Main);
            return;
        }

        checkChangeTab();

        // When this returns true, the page buttons stay off for this frame. The else branch turns
        // them back on once checkInput returns false.
        if (currentTabData.controller.checkInput())
        {
            // If tab is loading, it absorbs inputs to change pages.
            buttonPrevPage.button.enabled = false;
            buttonNextPage.button.enabled = false;
        }
        else
        {
            enableChangePageButtonsIfNeeded();
            if (buttonPrevPage.isClicked) currentTabData.controller.goToPrevPage();
            else if (buttonNextPage.isClicked) currentTabData.controller.goToNextPage();
        }
    }

    private void checkChangeTab()
    {
        if (!MenuManager.allowInput) return;

        if (Manager.action.tabLeft.isJustUp)
        {
            // Tab-left from Block wraps to Help, and tab-right from Help wraps to Block.
            if (currentTab == minTab) goToTab(maxTab);
            else goToTab(currentTab - 1);
        }
        else if (Manager.action.tabRight.isJustUp)
        {
            if (currentTab == maxTab) goToTab(minTab);
            else goToTab(currentTab + 1);
        }
        else
        {
            for (int i = 0; i < tabs.Length; ++i)
            {
                TabData tab = tabs[i];
                var tabType = (GalleryTab) i;
                if (tabType == currentTab) continue; // Can't change to self.

                // Hover animations run only for the other tabs. The current tab keeps the hover
                // end state it got from focus.
                if (tab.button.isMouseEnter) tab.onMouseEnter();
                else if (tab.button.isMouseExit) tab.onMouseExit();
                if (tab.button.isClicked) goToTab(tabType);
            }
        }
    }

    public void goToTab(GalleryTab _newTab)
    {
        // The old tab is unfocused before the new one is focused, both animated, and then the page
        // buttons are refreshed.
        if (_newTab == currentTab) return;
        currentTabData.unfocus();
        currentTab = _newTab;
        currentTabData.focus();
        initCurrentTab();
    }

    private void initCurrentTab()
    {
        enableChangePageButtonsIfNeeded();
    }

    private void enableChangePageButtonsIfNeeded()
    {
        bool enablePageButtons = currentTabData.controller.pageCount >= 1;
        buttonPrevPage.button.enabled = enablePageButtons;
        buttonNextPage.button.enabled = enablePageButtons;
    }

    public void setPageNumbers(int _iDoublePage, int _doublePageCount)
    {
        // With a double-page count of 3 at index 0, count is 4 and the labels read "- 1 / 8 -" and
        // "- 2 / 8 -". Each label also gets a random tilt within plus or minus
        // pageNumberAngleRandom. With one double page or fewer, both labels are cleared.
        if (_doublePageCount > 1)
        {
            int count = _doublePageCount + 1;
            pageNumber1.text = pageNumberFormat.format(_iDoublePage*2 + 1, count*2);
            pageNumber2.text = pageNumberFormat.format(_iDoublePage*2 + 2, count*2);

            pageNumber1.transform.localAngle(UnityEngine.Random.Range(-pageNumberAngleRandom, pageNumberAngleRandom));
            pageNumber2.transform.localAngle(UnityEngine.Random.Range(-pageNumberAngleRandom, pageNumberAngleRandom));
        }
        else
        {
            pageNumber1.text = string.Empty;
            pageNumber2.text = string.Empty;
        }
    }

    public void updateIconNew()
    {
        if (iconNew)
        {
            // This is true when at least one controller reports its new icon as visible.
            bool anyNewItem = !Array.TrueForAll(tabs, t => !t.controller.iconNewVisible);
            iconNew.gameObject.SetActive(anyNewItem);
        }
    }

    #region Nested type: TabData

    [Serializable]
    public class TabData
    {
        public BaseMenuTab controller;
        [NonSerialized] public ScreenButton button;
        public AnimationGroup select;
        public AnimationGroup mouseOver;

        public void init(MenuScreenGallery _screen)
        {
            controller.onScreenAwake(_screen);
            unfocus(true);
        }

        /// <summary>
        /// focus and unfocus play the select animation with opposite flags, optionally instantly.
        /// They snap the hover animation to its end or its start, so the selected tab keeps its
        /// hover look.
        /// </summary>
        public void focus(bool _instant = false)
        {
            controller.focused = true;
            select.play(false, _instant);
            onMouseEnter();
        }

        public void unfocus(bool _instant = false)
        {
            controller.focused = false;
            select.play(true, _instant);
            onMouseExit();
        }

        public void onMouseEnter()
        {
            mouseOver.goToEnd();
        }

        public void onMouseExit()
        {
            mouseOver.goToStart();
        }
    }

    #endregion
}

using UnityEngine;

/// <summary>
/// A tab of the gallery screen and its pages, one shown at a time while the tab is focused, turned by the screen's page
/// buttons or the gamepad's page buttons. The pages are set up one a frame after the screen wakes: until then the tab is
/// loading and keeps the page buttons.
/// </summary>
public class BaseMenuTab : BaseMonoBehaviour
{
    public GameObject[] pages;

    protected MenuScreenGallery screen;
    protected int currentPage;
    private int pagesSetUp;
    private bool _focused;

    public bool focused
    {
        get { return _focused; }
        set
        {
            _focused = value;
            showCurrentPage();
        }
    }

    /// <summary>The pages after the first one: the page turns there are.</summary>
    public int pageCount
    {
        get { return pages.Length - 1; }
    }

    /// <summary>Something new waits in the tab (the gallery shows its "new" icon).</summary>
    public virtual bool iconNewVisible
    {
        get { return false; }
    }

    /// <summary>The page shown when the screen opens.</summary>
    protected virtual int firstPage
    {
        get { return 0; }
    }

    public virtual void onScreenAwake(MenuScreenGallery _screen)
    {
        screen = _screen;
        pagesSetUp = 0;
        currentPage = Mathf.Clamp(firstPage, 0, pageCount);
        foreach (GameObject page in pages) page.SetActive(false);
    }

    /// <summary>The screen goes: the tab lets it go.</summary>
    public virtual void onScreenDestroy()
    {
        screen = null;
    }

    /// <summary>
    /// The tab's input, each frame while it is focused: sets up its next page, or turns pages with the gamepad.
    /// Returns true while it is loading.
    /// </summary>
    public bool checkInput()
    {
        if (pagesSetUp < pages.Length)
        {
            setupPage(pagesSetUp);
            ++pagesSetUp;
            showCurrentPage();
            return true;
        }

        if (MenuManager.allowInput && Manager.action && pageCount >= 1)
        {
            if (Manager.action.pageLeft.isJustUp) goToPrevPage();
            else if (Manager.action.pageRight.isJustUp) goToNextPage();
        }
        return false;
    }

    public void goToNextPage()
    {
        goToPage(currentPage < pageCount ? currentPage + 1 : 0);
    }

    public void goToPrevPage()
    {
        goToPage(currentPage > 0 ? currentPage - 1 : pageCount);
    }

    private void goToPage(int _iPage)
    {
        if (_iPage == currentPage) return;
        currentPage = _iPage;
        Manager.feedback.play(screen.changePageFeedback);
        showCurrentPage();
    }

    private void showCurrentPage()
    {
        for (int i = 0; i < pages.Length; ++i)
        {
            bool shown = focused && i == currentPage && i < pagesSetUp;
            pages[i].SetActive(shown);
            if (shown) onPageShown(i);
        }
        if (focused && screen) screen.setPageNumbers(currentPage, pageCount);
    }

    /// <summary>Fills the page from the profile (a plain tab's pages are ready as they are).</summary>
    protected virtual void setupPage(int _iPage) {}

    /// <summary>The player sees the page.</summary>
    protected virtual void onPageShown(int _iPage)
    {
        if (screen) screen.updateIconNew();
    }
}

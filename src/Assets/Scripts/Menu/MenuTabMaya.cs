using UnityEngine;

/// <summary>
/// The gallery's pictures of Maya: a page per picture (a MenuPageGallery), unlocked by the memory blocks collected
/// (the chapter table's mayaUnlocks).
/// </summary>
public class MenuTabMaya : BaseMenuTab
{
    /// <summary>The picture whose page opens first (set by the picture pop-up), for one opening of the screen.</summary>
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
        bool unlocked = BtmGameProfile.current.memoryBlockCount >= MetaGame.table.mayaUnlocks[_iPage];
        pages[_iPage].GetComponent<MenuPageGallery>().setup(unlocked);
    }
}

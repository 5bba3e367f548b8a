using UnityEngine;

/// <summary>
/// The gallery's faceblocks: a page per block type (a FaceblockPage), locked until the block is collected. A collected
/// block is new until its page is seen; the profile is saved when the screen goes if pages were seen.
/// </summary>
public class MenuTabFaceblock : BaseMenuTab
{
    /// <summary>The block whose page opens first (set by the faceblock pop-up), for one opening of the screen.</summary>
    public static BtmBlockPalette.PaletteSlot startBlock = BtmBlockPalette.PaletteSlot.invalid;

    private bool viewedChanged;

    private FaceblockPage getPage(int _iPage)
    {
        return pages[_iPage].GetComponent<FaceblockPage>();
    }

    private FaceblockState getState(int _iPage)
    {
        return BtmGameProfile.current.faceblocks[getPage(_iPage).blockType];
    }

    protected override int firstPage
    {
        get
        {
            for (int i = 0; i < pages.Length; ++i)
            {
                if (getPage(i).blockType == startBlock) return i;
            }
            return 0;
        }
    }

    public override bool iconNewVisible
    {
        get
        {
            for (int i = 0; i < pages.Length; ++i)
            {
                if (getState(i) == FaceblockState.Unlocked) return true;
            }
            return false;
        }
    }

    public override void onScreenAwake(MenuScreenGallery _screen)
    {
        base.onScreenAwake(_screen);
        startBlock = BtmBlockPalette.PaletteSlot.invalid;
    }

    public override void onScreenDestroy()
    {
        base.onScreenDestroy();
        if (viewedChanged) BtmGameSave.save();
        viewedChanged = false;
    }

    protected override void setupPage(int _iPage)
    {
        getPage(_iPage).setup(getState(_iPage));
    }

    protected override void onPageShown(int _iPage)
    {
        if (getState(_iPage) == FaceblockState.Unlocked)
        {
            BtmGameProfile.current.faceblocks[getPage(_iPage).blockType] = FaceblockState.Viewed;
            viewedChanged = true;
        }
        base.onPageShown(_iPage);
    }
}
